using System.IO;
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
    }
}
