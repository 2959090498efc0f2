// Stand-in for the runtime side of the XNA sprite-sheet sample (SpriteSheetRuntime), which is on
// no package registry: one texture holding every frame, and each frame's rectangle by name. It
// reads what stubs/SpriteSheetPipeline writes: the texture, a frame count, then each frame's
// name, x, y, width and height.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SpriteSheetRuntime
{
    public class SpriteSheet
    {
        readonly Dictionary<string, Rectangle> _frames;

        public Texture2D Texture { get; private set; }

        internal SpriteSheet(Texture2D texture, Dictionary<string, Rectangle> frames)
        {
            Texture = texture;
            _frames = frames;
        }

        /// <summary>
        /// Where the named frame lies in the texture; an unknown name throws.
        /// </summary>
        public Rectangle SourceRectangle(string name)
        {
            return _frames[name];
        }
    }

    public class SpriteSheetReader : ContentTypeReader<SpriteSheet>
    {
        protected override SpriteSheet Read(ContentReader input, SpriteSheet existingInstance)
        {
            Texture2D texture = input.ReadObject<Texture2D>();
            int count = input.ReadInt32();
            var frames = new Dictionary<string, Rectangle>(count);

            for (int i = 0; i < count; i++)
            {
                string name = input.ReadString();
                frames[name] = new Rectangle(input.ReadInt32(), input.ReadInt32(), input.ReadInt32(), input.ReadInt32());
            }

            return new SpriteSheet(texture, frames);
        }
    }
}
