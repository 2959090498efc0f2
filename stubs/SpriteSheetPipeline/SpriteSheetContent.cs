// Stand-in for the XNA 4.0 sprite-sheet sample's content pipeline side: the build-time types.
// The importer reads the frame list into SpriteSheetSource, the processor packs it into a
// SpriteSheetContent, and the writer stores that for SpriteSheetRuntime.SpriteSheetReader.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;

namespace SpriteSheetPipeline
{
    /// <summary>One frame image as imported, before packing.</summary>
    public class SpriteSheetSourceFrame
    {
        /// <summary>Frame name: the image file name without its extension, e.g. "AdvP1".</summary>
        public string Name;
        public TextureContent Texture;
    }

    /// <summary>What the importer produces: the frames in the order the list names them.</summary>
    public class SpriteSheetSource
    {
        public readonly List<SpriteSheetSourceFrame> Frames = new List<SpriteSheetSourceFrame>();
    }

    /// <summary>What the processor produces: the packed texture and where each frame lies in it.</summary>
    public class SpriteSheetContent
    {
        public Texture2DContent Texture;
        public readonly List<string> Names = new List<string>();
        public readonly List<Rectangle> Rectangles = new List<Rectangle>();
    }
}
