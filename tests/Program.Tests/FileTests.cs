/*
 * Checks that persisted data reads back as written: a JsonSerializer tree through a TextFile and
 * as plain text, an object through JsonFileStore, lines through TextFile, and the key-value
 * settings of LevelEditorConfig and DebugConfig. Each test writes under a fresh random name and
 * deletes what it made. The two config tests are static state that outlives the test, so they
 * restore what they change and load again.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using App;
using ni.serialization;
using ni.utils.debug;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    public class FileTests
    {
        /// <summary>
        /// Plain holder with public fields for a string, an int and a float array, which
        /// JsonFileStore must save and load field by field.
        /// </summary>
        public class Settings
        {
            public string name;
            public int level;
            public float[] volumes;
        }

        [Fact]
        public void JsonWrittenToATextFileReadsBackWithItsTypesAndEscapes()
        {
            // Holds a quote, a backslash, a newline, a tab, a control character and a non-ASCII
            // letter, so the writer must escape or encode each one for the text to compare equal
            // after reading.
            const string text = "say \"hi\"\\ \n\tthen\u0001 é";
            var json = new JsonSerializer();
            json.add("text", text);
            json.add("count", 7);
            // 9000000000 is past the int maximum of 2147483647, so it has to come back intact
            // through getLong.
            json.add("big", 9000000000L);
            // 0.1f has no exact binary form and 1e-7f is small, so the exact Assert.Equal below
            // needs the written text to give back the same float.
            json.add("ratio", 0.1f);
            json.add("tiny", 1e-7f);
            json.add("on", true);
            json.addObject("inner").add("deep", -3);
            JsonSerializer.Array items = json.addArray("items");
            items.addItem().add("x", 1.5f);
            items.addItem().add("x", -2f);
            // The random folder does not exist yet, so the test also relies on WriteAll creating
            // it before the file is read.
            string path = Path.Combine(Path.GetTempPath(), "json-" + Path.GetRandomFileName(), "saved.txt");
            new TextFile(path).WriteAll(json.serialize());
            JsonSerializer fromFile = JsonSerializer.create(path);
            // The file has already been parsed, so it is deleted before the asserts and a failing
            // assert leaves nothing behind.
            Directory.Delete(Path.GetDirectoryName(path), true);

            foreach (JsonSerializer read in new[] { fromFile, JsonSerializer.createFromText(json.serializeWithoutIndent()) })
            {
                Assert.Equal(text, read.getString("text"));
                Assert.Equal(7, read.getInt("count"));
                Assert.Equal(9000000000L, read.getLong("big"));
                Assert.Equal(0.1f, read.getFloat("ratio"));
                Assert.Equal(1e-7f, read.getFloat("tiny"));
                Assert.True(read.getBool("on"));
                Assert.Equal(-3, read.getObject("inner").getInt("deep"));
                Assert.Equal(2, read.getArray("items").size());
                Assert.Equal(-2f, read.getArray("items").getItem(1).getFloat("x"));
            }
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
            // The text ends in a newline; the expected lines show that this yields no empty line
            // and that AppendLine adds after the written text.
            file.WriteAll("first é\nsecond\n");
            file.AppendLine("third");
            file.CloseWriter();
            var lines = new List<string>();
            file.ReadLines(line => lines.Add(line));

            // the game's data files are UTF-8 with a byte-order mark, read by the same reader
            string data = Path.Combine(folder, "data.txt");
            // UTF8Encoding(true) writes a byte-order mark; the expected string has none, so
            // ReadAll must drop it.
            File.WriteAllText(data, "{ \"name\": \"é\" }", new UTF8Encoding(true));
            string read = new TextFile(data).ReadAll();
            Directory.Delete(folder, true);
            Assert.Equal(new[] { "first é", "second", "third" }, lines);
            Assert.Equal("{ \"name\": \"é\" }", read);
        }

        [Fact]
        public void LevelEditorSettingsAreWrittenToItsConfigFileAndReadBack()
        {
            string root = Directory.GetCurrentDirectory();
            string folder = Path.Combine(Path.GetTempPath(), "editor-" + Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            // The test expects LevelEditorConfig's file under the current directory, so it
            // switches to an empty temp folder.
            Directory.SetCurrentDirectory(folder);
            try
            {
                LevelEditorConfig.Load();
                // The folder is empty and holds no stored key, so the given default 3 comes back.
                Assert.Equal(3, LevelEditorConfig.GetInt("Level1_ChosenLayer", 3));
                LevelEditorConfig.SetString("LastSelectedObjectCategory", "Units");
                LevelEditorConfig.SetBool("Level1_HideLayer2", true, false);
                LevelEditorConfig.SetInt("Level1_ChosenLayer", 2, false);
                // 1L << 40 is 1099511627776, past the int range, so it needs the long setter and
                // getter.
                LevelEditorConfig.SetLong("Stamp", 1L << 40, false);
                LevelEditorConfig.SetFloat("AdditionalWindowPositionX", -1.25f);
                LevelEditorConfig.Load();
                Assert.Equal("Units", LevelEditorConfig.GetString("LastSelectedObjectCategory"));
                Assert.True(LevelEditorConfig.GetBool("Level1_HideLayer2"));
                Assert.Equal(2, LevelEditorConfig.GetInt("Level1_ChosenLayer"));
                Assert.Equal(1L << 40, LevelEditorConfig.GetLong("Stamp"));
                Assert.Equal(-1.25f, LevelEditorConfig.GetFloat("AdditionalWindowPositionX"));
            }
            finally
            {
                // The directory is restored first, so the final Load rereads the original
                // directory's config and not the deleted folder's.
                Directory.SetCurrentDirectory(root);
                Directory.Delete(folder, true);
                LevelEditorConfig.Load();
            }
        }

        [Fact]
        public void DebugSettingsAreKeptInTheDataFolderAndReadBack()
        {
            string path = Path.Combine(Application.persistentDataPath, "debugConfig.txt");
            // Keeps the file's bytes, or null when there is no file, so the finally block can
            // restore it exactly.
            byte[] before = File.Exists(path) ? File.ReadAllBytes(path) : null;
            try
            {
                DebugConfig.setBool("ShowComicsAndDialogs", false);
                DebugConfig.setString("test.player", "Anna", false);
                DebugConfig.setInt("test.level", 12, false);
                DebugConfig.setFloat("test.speed", 2.5f);
                DebugConfig.load();
                // The default passed is true, so false can only come from the stored value.
                Assert.False(DebugConfig.getBool("ShowComicsAndDialogs", true));
                Assert.Equal("Anna", DebugConfig.getString("test.player"));
                Assert.Equal(12, DebugConfig.getInt("test.level"));
                Assert.Equal(2.5f, DebugConfig.getFloat("test.speed"));
            }
            finally
            {
                // A file the test created is deleted; otherwise the old bytes go back, and load
                // rereads them into the static config.
                if (before == null)
                    File.Delete(path);
                else
                    File.WriteAllBytes(path, before);
                DebugConfig.load();
            }
        }
    }
}
