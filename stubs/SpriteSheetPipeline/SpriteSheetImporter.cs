// Stand-in for the XNA 4.0 sprite-sheet sample's content pipeline side: the importer.
// It reads an XML list of frame images, e.g.
//   <SpriteSheet>
//     <Frame>Bitmaps/AdvP1.png</Frame>
//   </SpriteSheet>
// (paths relative to the list file) and imports each image with MonoGame's TextureImporter.
// Each frame is named after its file name without the extension.
using System;
using System.IO;
using System.Xml;
using Microsoft.Xna.Framework.Content.Pipeline;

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

            XmlElement root = document.DocumentElement;
            if (root == null || root.Name != "SpriteSheet")
                throw new InvalidContentException("Expected a <SpriteSheet> root element.", new ContentIdentity(filename));

            string baseDirectory = Path.GetDirectoryName(Path.GetFullPath(filename));
            var textureImporter = new TextureImporter();
            var seen = new System.Collections.Generic.HashSet<string>(StringComparer.Ordinal);

            foreach (XmlNode node in root.ChildNodes)
            {
                if (node.NodeType != XmlNodeType.Element)
                    continue;
                if (node.Name != "Frame")
                    throw new InvalidContentException("Unexpected element <" + node.Name + ">; only <Frame> is allowed.", new ContentIdentity(filename));

                string relative = node.InnerText.Trim().Replace('\\', '/');
                string path = Path.GetFullPath(Path.Combine(baseDirectory, relative));
                string name = Path.GetFileNameWithoutExtension(path);

                if (!File.Exists(path))
                    throw new InvalidContentException("Frame image not found: " + relative, new ContentIdentity(filename));
                if (!seen.Add(name))
                    throw new InvalidContentException("Two frames are named \"" + name + "\".", new ContentIdentity(filename));

                // Rebuild the sheet whenever one of its images changes.
                context.AddDependency(path);

                var texture = (Microsoft.Xna.Framework.Content.Pipeline.Graphics.TextureContent)textureImporter.Import(path, context);
                result.Frames.Add(new SpriteSheetSourceFrame { Name = name, Texture = texture });
            }

            return result;
        }
    }
}
