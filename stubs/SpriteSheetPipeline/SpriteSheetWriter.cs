// Stand-in for the XNA 4.0 sprite-sheet sample's content pipeline side: the writer.
// Format, read by SpriteSheetRuntime.SpriteSheetReader (compiled into the game assembly
// ArrowInTheKnee): the texture as an object, then the frame count, then for each frame its
// name, x, y, width and height.
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;

namespace SpriteSheetPipeline
{
    [ContentTypeWriter]
    public class SpriteSheetWriter : ContentTypeWriter<SpriteSheetContent>
    {
        protected override void Write(ContentWriter output, SpriteSheetContent value)
        {
            output.WriteObject(value.Texture);
            output.Write(value.Names.Count);
            for (int i = 0; i < value.Names.Count; i++)
            {
                output.Write(value.Names[i]);
                output.Write(value.Rectangles[i].X);
                output.Write(value.Rectangles[i].Y);
                output.Write(value.Rectangles[i].Width);
                output.Write(value.Rectangles[i].Height);
            }
        }

        public override string GetRuntimeType(TargetPlatform targetPlatform)
        {
            return "SpriteSheetRuntime.SpriteSheet, ArrowInTheKnee";
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            return "SpriteSheetRuntime.SpriteSheetReader, ArrowInTheKnee";
        }
    }
}
