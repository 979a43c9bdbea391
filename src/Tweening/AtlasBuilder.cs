/*
 * Packs PNG textures into one atlas at most 1024 pixels per side and writes three outputs: the
 * atlas as a PNG, a JSON text file of per-image UV rectangles, and a generated enum of image
 * names. Callers queue single files with AddFile and folders with AddFolder, call ProcessFolders
 * to expand the folders into their PNG files, and then call BuildAtlas. Inside BuildAtlas, names,
 * textures and packed rectangles share one index throughout, which is how each rectangle is
 * matched back to its image.
 */
using App;
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using ni.serialization;
using ni.utils.generators;
using ni.utils.str;

namespace Tweening {
    public class AtlasBuilder {
        private List<string> myFolders = new List<string>();
        private List<string> myFiles = new List<string>();

        public void AddFolder(string folder) {
            myFolders.Add(folder);
        }

        public void AddFile(string file) {
            myFiles.Add(file);
        }

        /// <summary>
        /// Expands every queued folder, subfolders included, into PNG paths in myFiles; BuildAtlas
        /// reads only myFiles, so this must run first.
        /// </summary>
        public void ProcessFolders() {
            for (var index = 0; index < myFolders.Count; ++index)
                FileExplorerLauncher.collectFiles(myFiles, myFolders[index], "*.png", SearchOption.AllDirectories);
        }

        public void BuildAtlas(string outputFolder, string atlasName) {
            var names = new string[myFiles.Count];
            var textures = new Texture2D[myFiles.Count];
            for (var fileIndex = 0; fileIndex < myFiles.Count; ++fileIndex) {
                var file = myFiles[fileIndex];
                var folderPath = FileExplorerLauncher.getDirectoryName(file);
                // Textures load through the resource manager, so each file must sit in a subfolder
                // of Assets/Resources/Common/, and the prefix is cut by its length. For example,
                // Assets/Resources/Common/Icons/star.png gives folder Icons and resource key
                // Icons/star.
                folderPath = folderPath.Substring(
                    "Assets/Resources/Common/".Length);
                var fileName = FileExplorerLauncher.getFileNameWithoutExtension(file);
                names[fileIndex] = fileName;
                textures[fileIndex] = GameContext.resourceManager.GetResource<Texture2D>(Str.create(folderPath + "/" + fileName)).GetObject();
            }

            var serializer = new JsonSerializer();
            var uvArray = serializer.addArray("uv");
            var atlas = new Texture2D(1024, 1024);
            // PackTextures returns one rectangle per input texture in input order, in normalized
            // 0..1 UV units, with zero padding between images.
            var rects = atlas.PackTextures(textures, 0, 1024);
            atlas.name = atlasName;
            atlas.Apply();
            for (var rectIndex = 0; rectIndex < rects.Length; ++rectIndex) {
                var rect = rects[rectIndex];
                var item = uvArray.addItem();
                item.add("n", names[rectIndex]);
                item.add("x", rect.x);
                item.add("y", rect.y);
                item.add("w", rect.size.x);
                item.add("h", rect.size.y);
            }

            var textFile = new TextFile(outputFolder + "/" + atlas.name + ".txt");
            textFile.WriteAll(serializer.serializeWithoutIndent());
            // The enum is generated from the same names array that was written to the JSON, so
            // enum members and UV entries line up.
            EnumGenerator.generateEnum("AtlasEnum", "SandboxAtlasEnum", names);
            // FileMode.Create overwrites any existing atlas image of the same name.
            var stream = new FileStream(outputFolder + "/" + atlas.name + ".png", FileMode.Create);
            var writer = new BinaryWriter(stream);
            writer.Write(atlas.EncodeToPNG());
            writer.Close();
            stream.Close();
        }
    }
}
