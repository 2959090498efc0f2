// Stand-in for the XNA 4.0 sprite-sheet sample's content pipeline side: the importer.
// It reads an XML list of frame images, e.g.
//   <SpriteSheet>
//     <Frame>Bitmaps/AdvP1.png</Frame>
//   </SpriteSheet>
// (paths relative to the list file) and imports each image with MonoGame's TextureImporter.
// Each frame is named after its file name without the extension.
using System.IO;
using System.Xml;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;

namespace SpriteSheetPipeline
{
    [ContentImporter(".xml", DisplayName = "Sprite Sheet Importer", DefaultProcessor = "SpriteSheetProcessor")]
    public class SpriteSheetImporter : ContentImporter<SpriteSheetSource>
    {
        public override SpriteSheetSource Import(string filename, ContentImporterContext context)
        {
            var result = new SpriteSheetSource();
            var document = new XmlDocument();
            document.Load(filename);

            string baseDirectory = Path.GetDirectoryName(Path.GetFullPath(filename));
            var textureImporter = new TextureImporter();

            foreach (XmlNode node in document.DocumentElement.SelectNodes("Frame"))
            {
                string path = Path.GetFullPath(Path.Combine(baseDirectory, node.InnerText.Trim()));

                // Rebuild the sheet whenever one of its images changes.
                context.AddDependency(path);

                var texture = (TextureContent)textureImporter.Import(path, context);
                result.Frames.Add(new SpriteSheetSourceFrame { Name = Path.GetFileNameWithoutExtension(path), Texture = texture });
            }

            return result;
        }
    }
}
