/*
 * Keeps rolling timing statistics for display as text. Update is meant to run once per update tick
 * and FinishDrawingFrame once per drawn frame. The three public Stopwatches are only read and
 * reset here, so their readings come from whatever code starts and stops them around update,
 * collision and draw work. Frames drawn are counted in half-second windows to get frames per
 * second. Every 250 ms window, ResetAverages turns each stopwatch's total into a per-frame average
 * in milliseconds, stores the formatted strings that the properties return, and zeroes the
 * counters and stopwatches for the next window.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Diagnostics;

namespace ArrowInTheKnee
{
    public static class PerformanceCounter
    {
        private const int NumFramesToAverage = 30;
        private static int _frameRate = 0;

        private static float _updateAverage = 0f;
        private static float _collisionAverage = 0f;
        private static float _drawAverage = 0f;
        private static int _updateFramesAveraged = 0;
        private static int _drawFramesAveraged = 0;
        private static TimeSpan _timeForEachSample = TimeSpan.FromMilliseconds(250);
        private static TimeSpan _timeSinceLastSample = TimeSpan.Zero;

        public static Stopwatch UpdateTimer = new Stopwatch();
        public static Stopwatch CollisionTimer = new Stopwatch();
        public static Stopwatch DrawTimer = new Stopwatch();

        private static int _frameCounter = 0;
        private static TimeSpan _elapsedTimeFPS = TimeSpan.Zero;

        private static string _framesPerSecondText = "";
        private static string _updateAverageText = "";
        private static string _collisionAverageText = "";
        private static string _drawAverageText = "";

        public static string FramesPerSecond { get { return _framesPerSecondText; } private set { _framesPerSecondText = value; } }
        public static string UpdateAverage { get { return _updateAverageText; } private set { _updateAverageText = value; } }
        public static string CollisionAverage { get { return _collisionAverageText; } private set { _collisionAverageText = value; } }
        public static string DrawAverage { get { return _drawAverageText; } private set { _drawAverageText = value; } }

        public static void Update(GameTime gameTime)
        {
            _elapsedTimeFPS += gameTime.ElapsedGameTime;

            // The frame rate comes from half-second windows, so doubling the count gives frames
            // per second: 29 frames drawn gives "FPS: 58". Subtracting 0.5 s, rather than zeroing,
            // carries any overshoot into the next window.
            if (_elapsedTimeFPS > TimeSpan.FromSeconds(0.5))
            {
                _elapsedTimeFPS -= TimeSpan.FromSeconds(0.5);
                _frameRate = _frameCounter * 2;
                _frameCounter = 0;
            }

            _timeSinceLastSample += gameTime.ElapsedGameTime;
            _updateFramesAveraged++;
            
            // Unlike the frame rate window, any overshoot past 250 ms is discarded when the timer
            // is zeroed.
            if (_timeSinceLastSample > _timeForEachSample)
            {
                ResetAverages();
                _timeSinceLastSample = TimeSpan.Zero;
            }
        }

        public static void FinishDrawingFrame()
        {
            _drawFramesAveraged++;
            _frameCounter++;
        }

        public static void ResetAverages()
        {
            // ElapsedMilliseconds is a whole number, so each window loses precision below a
            // millisecond: 40 ms over 16 update frames gives "Update: 2.5". With no frames
            // counted, the float division gives infinity or NaN instead of throwing.
            _updateAverage = (float)UpdateTimer.ElapsedMilliseconds / _updateFramesAveraged;
            _collisionAverage = (float)CollisionTimer.ElapsedMilliseconds / _updateFramesAveraged;
            _drawAverage = (float)DrawTimer.ElapsedMilliseconds / _drawFramesAveraged;

            FramesPerSecond = "FPS: " + _frameRate;
            UpdateAverage = "Update: " + _updateAverage.ToString("F1");
            CollisionAverage = "Collision: " + _collisionAverage.ToString("F1");
            DrawAverage = "Draw: " + _drawAverage.ToString("F1");

            _updateAverage = 0f;
            _collisionAverage = 0f;
            _drawAverage = 0f;
            _updateFramesAveraged = 0;
            _drawFramesAveraged = 0;

            // Stopwatch.Reset also stops each timer, so a timer still running at this point is
            // left stopped at zero.
            UpdateTimer.Reset();
            CollisionTimer.Reset();
            DrawTimer.Reset();
        }
    }
}
