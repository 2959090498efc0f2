/*
 * Plays the tutorial voice lines one at a time. SpeakLine cuts off any line still playing and
 * starts the new one on its own instance, and CurrentlySpeaking reports whether that latest
 * instance is playing. The clips must be loaded by LoadContent before SpeakLine is called.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace ArrowInTheKnee
{
    class TutorialNarrator
    {
        private SoundEffectInstance _currentSpeakingLine;

        public bool CurrentlySpeaking
        {
            get
            {
                // Returns false before any line has been created, which holds throughout when
                // effects were off from the start.
                if (null == _currentSpeakingLine)
                {
                    return false;
                }

                return (_currentSpeakingLine.State == SoundState.Playing);
            }
        }

        public SoundEffect welcomeDemo;
        public SoundEffect welcomeFullGame;
        public SoundEffect powerShotNeeded;
        public SoundEffect kneeShotNeeded;
        public SoundEffect tutorialFinished;
        public SoundEffect howToAim;
        public SoundEffect howToPowerShot;
        public SoundEffect howToKneeShot;

        public void SpeakLine(SoundEffect line)
        {
            // The old line is stopped even when effects are off, so turning sound off silences the
            // narration at the next line.
            if (CurrentlySpeaking)
            {
                _currentSpeakingLine.Stop();
            }

            if (GameOptions.SfxEnabled)
            {
                // A fresh instance per line, so CurrentlySpeaking tracks only the latest line. The
                // previous line's instance is released first.
                if (null != _currentSpeakingLine)
                {
                    _currentSpeakingLine.Dispose();
                }
                _currentSpeakingLine = line.CreateInstance();
                _currentSpeakingLine.Play();
            }
        }

        public void LoadContent(ContentManager content)
        {
            welcomeDemo = content.Load<SoundEffect>("Sounds\\NarratorWelcomeDemo");
            welcomeFullGame = content.Load<SoundEffect>("Sounds\\NarratorWelcomeFullGame");
            powerShotNeeded = content.Load<SoundEffect>("Sounds\\NarratorPowerShotNeeded");
            kneeShotNeeded = content.Load<SoundEffect>("Sounds\\NarratorKneeShotNeeded");
            tutorialFinished = content.Load<SoundEffect>("Sounds\\NarratorTutorialFinished");
            howToAim = content.Load<SoundEffect>("Sounds\\NarratorHowToAim");
            howToPowerShot = content.Load<SoundEffect>("Sounds\\NarratorHowToPowerShot");
            howToKneeShot = content.Load<SoundEffect>("Sounds\\NarratorHowToKneeShot");
        }
    }
}
