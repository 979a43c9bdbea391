using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Editor;
using ni.animation;
using ni.animation.mesh;
using ni.game.based;
using ni.serialization;
using ni.utils.str;
using Tweening;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    public class EditorTests
    {
        /// <summary>
        ///     The developer's way: in debug mode the game runs straight into level 1 (FastRunLevelNumber); F12 opens the level
        ///     in the editor, with its rendering and fog of war windows. Its layers start frozen: the Layers window unfreezes
        ///     layer 0; the tree selected shows its properties, its rendering and fog of war, and its globals; it is moved (an
        ///     arrow), given fog of war with a second layer, and cloned (alt+arrow); the clone is deleted, the deletion undone
        ///     (ctrl+Z), and the level saved.
        /// </summary>
        [Fact]
        public void LevelEditorMovesClonesDeletesUndoesAndSavesTheLevel()
        {
            string folder = DebugToolsTests.developerCopy(("DebugMode", "true"), ("FastRunLevelNumber", "1"));
            string screen = Host.run("frames 300\nclick StartButton\nframes 60\nkey F12\nframes 200\nclick ShowRenderingCheckbox\nclick ShowFowCheckbox\n"
                + "click AdditionalWindowSelector/DropdownButton\nclick AdditionalWindowSelector/ItemButton2\nclick layer0FreezeCheck\n"
                + "click MA: tree\nkey RightArrow\nframes 5\nscreen\nclick AdditionalWindowSelector/DropdownButton\nclick AdditionalWindowSelector/ItemButton3\nscreen\n"
                + "click EnableFOWCheckbox\nclick AddFOWLayerButton\nkey LeftAlt+RightArrow\nkey Delete\nkey LeftControl+Z\nframes 200\nclick SaveButton\nframes 200\nscreen\n", folder: folder);
            string level = File.ReadAllText(Path.Combine(folder, "Assets/Resources/Common/Data/Levels/level001.txt"));
            Directory.Delete(folder, true);

            Assert.Contains("window PropertiesWindow\n  gridground\n    TitleText: tree\n", screen);
            Assert.Contains("        PositionXSpin\n          Text: 3.01\n", screen);
            Assert.Contains("window RenderingWindow\n  gridground\n  RendererEditorPanel\n", screen);
            Assert.Contains("window FowWindow\n  gridground\n  FogOfWarComponent\n", screen);
            Assert.Contains("    ResetToDefaultsButton\n  MeshAnimatorGlobalPanel\n", screen);
            Assert.Equal(3, Regex.Matches(screen, "window EditorMainPanel\n").Count);
            Assert.Equal(new[] { "3.01", "3.11" }, Regex.Matches(level, "\"name\": \"tree\"(?s:.*?)\"x\": ([0-9.]+)").Select(m => m.Groups[1].Value));
            Assert.Equal(4, Regex.Matches(level, "\"alphas\": ").Count);
        }

        [Fact]
        public void CompositeEditorMakesAnObjectOfALoadedAnimatorAndAnAddedPart()
        {
            AnimatorRegistry.loadRegistry();
            AnimatorRegistry.loadObjectsData();
            const string frames = "\"fps\":10,\"frames\":[{\"w\":1,\"h\":1,\"cu\":1,\"cv\":1},{\"w\":1,\"h\":1,\"cu\":1,\"cv\":1}]";
            AnimatorRegistry.registerNewObject(JsonSerializer.createFromText("{\"name\":\"editorBody\",\"t\":\"units\",\"sequences\":[{\"name\":\"idle0\"," + frames + "},{\"name\":\"walk\"," + frames + "}]}"));
            AnimatorRegistry.registerNewObject(JsonSerializer.createFromText("{\"name\":\"editorHat\",\"sequences\":[{\"name\":\"idle0\"," + frames + "}]}"));
            var editor = new CompositeAnimatorEditor(null);
            editor.LoadAnimator(Str.create("editorBody"));
            editor.AddPart(Str.create("editorHat"), Str.create("hat"), PartTypeEnum.Up, false);
            AnimatorObjectSerializer exported = editor.ExportAnimator(Str.create("editorHero"), null, false);
            editor.ClearAll();

            AnimatorRegistry.registerNewObject(exported.Serializer);
            var hero = (MeshAnimator)AnimatorRegistry.createFromResource(Str.create("editorHero"));
            Assert.Equal("units", AnimatorRegistry.getCategory(Str.create("editorHero")));
            Assert.Equal(2, hero.getSequences().size());
            Assert.Equal(new[] { "editorBody", "hat" }, hero.getParts().ConvertAll(part => part.mySequenceName.String));
            Assert.Equal(PartTypeEnum.Up, hero.getPart(Str.create("hat")).PartType);
        }

        [Fact]
        public void ImporterTurnsATexturePackerAtlasIntoObjectsAndCompositesTheRegistryMakes()
        {
            string root = Directory.GetCurrentDirectory();
            string project = Path.Combine(Path.GetTempPath(), "rescueteam-import-" + Path.GetRandomFileName());
            Directory.CreateDirectory(project + "/Assets/Engine/Resources");
            Directory.CreateDirectory(project + "/Assets/Resources/Common/Animation/units");
            Directory.CreateDirectory(project + "/Assets/Resources/Common/Config");
            foreach (string config in Directory.GetFiles("Assets/Resources/Common/Config"))
                File.Copy(config, project + "/Assets/Resources/Common/Config/" + Path.GetFileName(config));
            string frame(string name, int x) => "{\"filename\":\"units/" + name + "\",\"frame\":{\"x\":" + x + ",\"y\":0,\"w\":50,\"h\":100},\"rotated\":false,"
                + "\"spriteSourceSize\":{\"x\":0,\"y\":0,\"w\":50,\"h\":100},\"sourceSize\":{\"w\":50,\"h\":100},\"pivot\":{\"x\":0.5,\"y\":0}}";
            File.WriteAllText(project + "/Assets/Resources/Common/Animation/units/hero.json", "{\"frames\":[" + frame("hero_idle0", 0) + ","
                + frame("hero_walk_0001", 50) + "," + frame("hero_walk_0002", 100) + "," + frame("heroUp_idle0", 150) + "],\"meta\":{\"image\":\"hero.png\",\"size\":{\"w\":200,\"h\":100}}}");
            MeshAnimator hero;
            // the importer runs in the developer's editor, the game's registry loaded (the composite editor's _sys_ object)
            AnimatorRegistry.loadRegistry();
            AnimatorRegistry.loadObjectsData();
            Directory.SetCurrentDirectory(project);
            try
            {
                AnimatorImporter.importAnimation(true);
                AnimatorRegistry.loadRegistry();
                AnimatorRegistry.loadObjectsData();
                hero = (MeshAnimator)AnimatorRegistry.createFromResource(Str.create("hero"));
            }
            finally
            {
                Directory.SetCurrentDirectory(root);
                AnimatorRegistry.loadRegistry();
                Directory.Delete(project, true);
            }

            // heroUp's frame makes hero a composite of its base and an upper part, which shows only in the sequences it has
            Assert.Equal("units", AnimatorRegistry.getCategory(Str.create("hero")));
            Assert.Equal(new[] { "hero$base", "hero$up" }, hero.getParts().ConvertAll(part => part.mySequenceName.String));
            Assert.Equal(PartTypeEnum.Up, hero.getPart(Str.create("hero$up")).PartType);
            Frame[] walk = ((MeshAnimator)hero.getPart(Str.create("hero$base"))).getSequence(Str.create("walk")).myFrames;
            Assert.Equal(2, walk.Length);
            Assert.Equal(new Vector2(0.5f, 0f), walk[1].myUV);
            Assert.Equal(new Vector2(0.5f, 1f), walk[1].mySize);
            hero.setSequence(Str.create("walk"));
            Assert.False(hero.getPart(Str.create("hero$up")).Visible);
            hero.setSequence(Str.create("idle0"));
            Assert.True(hero.getPart(Str.create("hero$up")).Visible);
        }

        [Fact]
        public void TweenBenchPlaysItsTweenOnTheCubeFrameByFrameThenPutsTheCubeBack()
        {
            var cube = new GameObject("cube");
            cube.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
            var bench = new GameObject("bench").AddComponent<TweenEditor>();
            bench.cube = cube.transform;
            PlayerLoop.Frame(1f / 60f);
            Assert.Contains("Current Chain Length: 0", PlayerLoop.guiLabels);

            typeof(TweenEditor).GetMethod("playTempTween", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(bench, null);
            Assert.Equal(-10f, cube.transform.position.x);
            for (int i = 0; i < 60; i++)
                PlayerLoop.Frame(1f / 60f);
            Assert.InRange(cube.transform.position.x, -1f, 1f);
            for (int i = 0; i < 62; i++)
                PlayerLoop.Frame(1f / 60f);
            Assert.Equal(-10f, cube.transform.position.x);
            Object.DestroyImmediate(bench.gameObject);
            Object.DestroyImmediate(cube);
        }
    }
}
