// Stand-in for the XNA 4.0 sprite-sheet sample's content pipeline side: the processor.
// It packs every frame into one Color texture (shelf packing: frames sorted by height, placed
// left to right in rows no wider than MaxWidth) and records each frame's rectangle. Frames are
// copied pixel for pixel, so a frame has exactly the pixels of its source image.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;

namespace SpriteSheetPipeline
{
    [ContentProcessor(DisplayName = "Sprite Sheet Processor")]
    public class SpriteSheetProcessor : ContentProcessor<SpriteSheetSource, SpriteSheetContent>
    {
        /// <summary>Widest the packed texture may be.</summary>
        public const int MaxWidth = 4096;

        /// <summary>Empty pixels around each frame, so filtering never pulls in a neighbour.</summary>
        public const int Padding = 2;

        public override SpriteSheetContent Process(SpriteSheetSource input, ContentProcessorContext context)
        {
            var bitmaps = new List<PixelBitmapContent<Color>>();
            foreach (SpriteSheetSourceFrame frame in input.Frames)
            {
                frame.Texture.ConvertBitmapType(typeof(PixelBitmapContent<Color>));
                bitmaps.Add((PixelBitmapContent<Color>)frame.Texture.Faces[0][0]);
            }

            // Shelf packing, tallest first; ties keep list order so the result is stable.
            int[] order = Enumerable.Range(0, bitmaps.Count)
                .OrderByDescending(i => bitmaps[i].Height)
                .ThenBy(i => i)
                .ToArray();

            var places = new Rectangle[bitmaps.Count];
            int x = 0, y = 0, shelfHeight = 0, sheetWidth = 1, sheetHeight = 1;
            foreach (int i in order)
            {
                int w = bitmaps[i].Width + 2 * Padding;
                int h = bitmaps[i].Height + 2 * Padding;
                if (x + w > MaxWidth)
                {
                    y += shelfHeight;
                    x = 0;
                    shelfHeight = 0;
                }
                places[i] = new Rectangle(x + Padding, y + Padding, bitmaps[i].Width, bitmaps[i].Height);
                x += w;
                shelfHeight = Math.Max(shelfHeight, h);
                sheetWidth = Math.Max(sheetWidth, x);
                sheetHeight = Math.Max(sheetHeight, y + shelfHeight);
            }

            // A new bitmap starts fully transparent (all zero), which is what the padding needs.
            var sheet = new PixelBitmapContent<Color>(sheetWidth, sheetHeight);
            for (int i = 0; i < bitmaps.Count; i++)
            {
                BitmapContent.Copy(bitmaps[i], new Rectangle(0, 0, bitmaps[i].Width, bitmaps[i].Height), sheet, places[i]);
            }

            var output = new SpriteSheetContent();
            output.Texture = new Texture2DContent();
            output.Texture.Mipmaps.Add(sheet);
            for (int i = 0; i < bitmaps.Count; i++)
            {
                output.Names.Add(input.Frames[i].Name);
                output.Rectangles.Add(places[i]);
            }
            return output;
        }
    }
}
