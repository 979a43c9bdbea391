using System.Collections.Generic;
using System.IO;
using System.Text;
using App;
using Xunit;

namespace Program.Tests
{
    public class FileTests
    {
        public class Settings
        {
            public string name;
            public int level;
            public float[] volumes;
        }

        [Fact]
        public void JsonFileStoreKeepsAnObjectsFields()
        {
            string path = Path.Combine(Path.GetTempPath(), "store-" + Path.GetRandomFileName() + ".json");
            var store = new JsonFileStore<Settings>(path);
            Assert.False(store.FileExists());
            store.Save(new Settings { name = "relax", level = 7, volumes = new[] { 0.5f, 1f } });
            Settings loaded = store.Load();
            File.Delete(path);
            Assert.Equal("relax", loaded.name);
            Assert.Equal(7, loaded.level);
            Assert.Equal(new[] { 0.5f, 1f }, loaded.volumes);
        }
        [Fact]
        public void TextFileWrittenAndAppendedReadsBackItsLines()
        {
            string folder = Path.Combine(Path.GetTempPath(), "text-" + Path.GetRandomFileName());
            var file = new TextFile(Path.Combine(folder, "logs", "log.txt"));
            file.WriteAll("first é\nsecond\n");
            file.AppendLine("third");
            file.CloseWriter();
            var lines = new List<string>();
            file.ReadLines(line => lines.Add(line));

            // the game's data files are UTF-8 with a byte-order mark, read by the same reader
            string data = Path.Combine(folder, "data.txt");
            File.WriteAllText(data, "{ \"name\": \"é\" }", new UTF8Encoding(true));
            string read = new TextFile(data).ReadAll();
            Directory.Delete(folder, true);
            Assert.Equal(new[] { "first é", "second", "third" }, lines);
            Assert.Equal("{ \"name\": \"é\" }", read);
        }
    }
}
