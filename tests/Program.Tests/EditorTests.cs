using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Editor;
using EditorEvents;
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
        ///     (ctrl+Z), and the level saved. Ctrl+P makes the tree a composite, box. Reload asks once (yes reloads it); box, placed
        ///     from the composite category (ctrl+click), is saved and found after a reload; before that save the developer's own
        ///     shortcut (customshortcuts) moves layer 0 up in the Layers window, so the level's objects are saved in layer 1 (layer 0
        ///     empty), which is unfrozen after the reload; the tree moved again, Exit asks once whether to save (no) and goes to the level.
        /// </summary>
        [Fact]
        public void LevelEditorMovesClonesDeletesUndoesAndSavesTheLevel()
        {
            string folder = DebugToolsTests.developerCopy(("DebugMode", "true"), ("FastRunLevelNumber", "1"));
            // Written into the copy only, this binds Ctrl+PageUp to moving a layer up. placeBox
            // presses it so the objects are saved in layer 1.
            File.WriteAllText(Path.Combine(folder, "Assets/Resources/Common/Config/customshortcuts.txt"),
                "{\"shortcuts\": [{\"shortcut\": \"Ctrl+PageUp\", \"shortcutAction\": \"editor.swaplayer.up\"}]}", new UTF8Encoding(true));
            // ItemButton2 of AdditionalWindowSelector opens the Layers window. "where MA: box"
            // prints the reloaded box's position, asserted below.
            const string placeBox = "click CategoriesDropDownList/DropdownButton\nclick CategoriesDropDownList/ItemButton1\nhover MA: thermometer\nkey LeftControl+Mouse0\n"
                + "click AdditionalWindowSelector/DropdownButton\nclick AdditionalWindowSelector/ItemButton2\nkey LeftControl+PageUp\n"
                + "click SaveButton\nframes 200\nclick ReloadButton\nframes 30\nclick Action_button\nframes 200\nwhere MA: box\nclick layer1FreezeCheck\n";
            // Six dumps: after the move, after the third additional window opens, after the save,
            // at the reload question, at the exit question, and in the level.
            string screen = Host.run("frames 300\nclick StartButton\nframes 60\nkey F12\nframes 200\nclick ShowRenderingCheckbox\nclick ShowFowCheckbox\n"
                + "click AdditionalWindowSelector/DropdownButton\nclick AdditionalWindowSelector/ItemButton2\nclick layer0FreezeCheck\n"
                + "click MA: tree\nkey RightArrow\nframes 5\nscreen\nkey LeftControl+P\nframes 5\nclick TextField\nkey B\nkey O\nkey X\nkey Return\nclick Action_button\nframes 30\n"
                + "click AdditionalWindowSelector/DropdownButton\nclick AdditionalWindowSelector/ItemButton3\nscreen\n"
                + "click EnableFOWCheckbox\nclick AddFOWLayerButton\nkey LeftAlt+RightArrow\nkey Delete\nkey LeftControl+Z\nframes 200\nclick SaveButton\nframes 200\nscreen\n"
                + "click ReloadButton\nframes 30\nscreen\nclick Action_button\nframes 200\n" + placeBox + "click MA: tree\nkey RightArrow\nframes 5\nclick ExitButton\nframes 30\nscreen\nclick Cancel_button\nframes 200\nscreen\n", folder: folder);
            // The copy holds the only saved level, so it is read before the folder goes.
            string level = File.ReadAllText(Path.Combine(folder, "Assets/Resources/Common/Data/Levels/level001.txt"));
            Directory.Delete(folder, true);

            // Layer 0 is saved empty because the swap moved the objects to layer 1.
            Assert.Matches("\"layers\": \\[\\s*\\{\\s*\"objects\": \\[\\]", level);
            Assert.Contains("window PropertiesWindow\n  gridground\n    TitleText: tree\n", screen);
            Assert.Contains("        PositionXSpin\n          Text: 3.01\n", screen);
            Assert.Contains("window RenderingWindow\n  gridground\n  RendererEditorPanel\n", screen);
            Assert.Contains("window FowWindow\n  gridground\n  FogOfWarComponent\n", screen);
            Assert.Contains("    ResetToDefaultsButton\n  MeshAnimatorGlobalPanel\n", screen);
            // Five of the six dumps are in the editor; the last is the level.
            Assert.Equal(5, Regex.Matches(screen, "window EditorMainPanel\n").Count);
            string[] confirmations = screen.Split("window ConfirmationWindowMesh\n");
            // Three pieces mean reload and exit each asked once.
            Assert.Equal(3, confirmations.Length);
            // The piece after the exit question: Cancel left the editor for the level.
            Assert.Contains("window LevelMainUIWindow\n", confirmations[2]);
            Assert.DoesNotContain("window LevelEditorWindow2\n", confirmations[2]);
            // The lazy match takes each tree's first x after its name. The undone delete keeps the
            // clone. The last move came after the final save and is not in the file, so 3.01
            // stays.
            Assert.Equal(new[] { "3.01", "3.11" }, Regex.Matches(level, "\"name\": \"tree\"(?s:.*?)\"x\": ([0-9.]+)").Select(m => m.Groups[1].Value));
            // Four "alphas" entries: the tree and its clone, each with two fog of war layers.
            Assert.Equal(4, Regex.Matches(level, "\"alphas\": ").Count);
            Assert.Contains("MA: box at ", screen);
            Assert.Contains("\"name\": \"box\"", level);
        }

        /// <summary>
        ///     In debug mode Shift+F12 opens the mesh-animator editor in an empty scene, the main menu gone. The tree, named in its new
        ///     object's field, becomes a part of a new object; from the library the editor's lists offer (category level, its first
        ///     item: the crate) a ctrl+click adds a second part; the sequences panel (its button on the properties' panel, that button on
        ///     the main panel) adds a sequence; the object is saved under the name the field holds, tree (the importer lists it in
        ///     meshAnimator.txt). After a restart level 1 starts with that tree, made of the plain tree and the crate, and the editor
        ///     opened from the level loads tree with both parts (the layers panel) and both sequences.
        /// </summary>
        [Fact]
        public void MeshAnimatorEditorAddsAPartFromItsListsAndSavesUnderTheFilledInNameThatLevelOneAndTheEditorLoadAfterARestart()
        {
            string folder = DebugToolsTests.developerCopy(("DebugMode", "true"));
            // The Backspaces empty the name field before "tree" is typed. loadTree serves both
            // runs.
            const string loadTree = "key LeftShift+F12\nframes 150\nclick NewObjectNameInputField\n" + "key Backspace\nkey Backspace\nkey Backspace\nkey Backspace\nkey Backspace\n"
                + "key Backspace\nkey Backspace\nkey Backspace\nkey Backspace\nkey T\nkey R\nkey E\nkey E\nkey Return\nclick NewObjectButton\nframes 30\n";
            string saved = Host.run("frames 200\nclick CreatePlayer_button\nframes 30\n" + loadTree + "click LibraryButton\nclick CategoriesDropDownList/DropdownButton\n"
                + "click CategoriesDropDownList/ItemButton1\nclick ObjectsDropDownList/DropdownButton\nclick ObjectsDropDownList/ItemButton0\nhover ObjectEditorCanvas\nkey LeftControl+Mouse0\n"
                + "click ShowPropertiesButton\nframes 5\nclick SequencesButton\nframes 5\nclick NewSequenceButton\nframes 5\nclick SaveButton\nframes 30\nscreen\n", folder: folder);
            string animation = Path.Combine(folder, "Assets/Resources/Common/Animation/");
            string registry = File.ReadAllText(animation + "meshAnimator.txt");
            string tree = File.ReadAllText(animation + "custom/treeMA.txt");
            // A second run on the same copy is the restart: it reads what the first run saved.
            string loaded = Host.run(LevelTests.ToLevel + "click StartButton\nframes 60\nscreen\n" + loadTree + "click LayersButton\nframes 5\nscreen\n", folder: folder);
            Directory.Delete(folder, true);

            Assert.DoesNotContain("window MainMenuWindow\n", saved);
            Assert.Contains("window SequencesWindow\n", saved);
            Assert.Contains("ItemText: newSequence\n", saved);
            Assert.Contains("\"Animation/custom/tree\"", registry);
            Assert.Contains("\"object\": \"tree\"", tree);
            Assert.Contains("\"object\": \"crate\"", tree);
            Assert.Contains("\"name\": \"newSequence/0\"", tree);
            Assert.Contains("LevelNumberText: Level 1\n", loaded);
            string sequences = loaded.Substring(loaded.IndexOf("window SequencesWindow\n"));
            Assert.Contains("ItemText: idle0\n", sequences);
            Assert.Contains("ItemText: newSequence\n", sequences);
            string layers = loaded.Substring(loaded.IndexOf("window LayersWindow\n"));
            Assert.Contains("ItemText: tree\n", layers);
            Assert.Contains("ItemText: crate\n", layers);
        }

        [Fact]
        public void CompositeEditorMakesAnObjectOfALoadedAnimatorAndAnAddedPart()
        {
            // The game's registry is loaded first, so the objects registered below join it.
            AnimatorRegistry.loadRegistry();
            AnimatorRegistry.loadObjectsData();
            const string frames = "\"fps\":10,\"frames\":[{\"w\":1,\"h\":1,\"cu\":1,\"cv\":1},{\"w\":1,\"h\":1,\"cu\":1,\"cv\":1}]";
            AnimatorRegistry.registerNewObject(JsonSerializer.createFromText("{\"name\":\"editorBody\",\"t\":\"units\",\"sequences\":[{\"name\":\"idle0\"," + frames + "},{\"name\":\"walk\"," + frames + "}]}"));
            AnimatorRegistry.registerNewObject(JsonSerializer.createFromText("{\"name\":\"editorHat\",\"sequences\":[{\"name\":\"idle0\"," + frames + "}]}"));
            var editor = new CompositeAnimatorEditor(null);
            editor.LoadAnimator(Str.create("editorBody"));
            editor.AddPart(Str.create("editorHat"), Str.create("hat"), PartTypeEnum.Up, false);
            // two more parts selected together and deleted with the Delete key leave the object as it was
            editor.AddToSelection((ForwardingEntity)editor.AddPart(Str.create("editorHat"), Str.create("brim"), PartTypeEnum.Up, false));
            editor.AddToSelection((ForwardingEntity)editor.AddPart(Str.create("editorHat"), Str.create("band"), PartTypeEnum.Up, false));
            editor.HandleKeyDown(new ni.ui.KeyDownEvent(KeyCode.Delete));
            Assert.DoesNotContain(editor.GetPartNames(), name => name.String == "brim" || name.String == "band");
            AnimatorObjectSerializer exported = editor.ExportAnimator(Str.create("editorHero"), null, false);
            // ClearAll runs before the exported object is registered, so the hero below comes from
            // the serializer.
            editor.ClearAll();

            AnimatorRegistry.registerNewObject(exported.Serializer);
            var hero = (MeshAnimator)AnimatorRegistry.createFromResource(Str.create("editorHero"));
            // The category, units, comes from the loaded body's "t".
            Assert.Equal("units", AnimatorRegistry.getCategory(Str.create("editorHero")));
            // Both sequences of the body, idle0 and walk.
            Assert.Equal(2, hero.getSequences().size());
            // The loaded animator keeps its own name as the first part. The added part goes by its
            // part name, hat.
            Assert.Equal(new[] { "editorBody", "hat" }, hero.getParts().ConvertAll(part => part.mySequenceName.String));
            Assert.Equal(PartTypeEnum.Up, hero.getPart(Str.create("hat")).PartType);
        }

        [Fact]
        public void ImporterTurnsATexturePackerAtlasIntoObjectsAndCompositesTheRegistryMakes()
        {
            // The importer works from the current directory, so the old one is saved here and
            // restored below.
            string root = Directory.GetCurrentDirectory();
            string project = DebugToolsTests.developerCopy();
            Directory.CreateDirectory(project + "/Assets/Resources/Common/Animation/units");
            // Each frame is 50 by 100 pixels in a 200 by 100 atlas, its pivot at the bottom
            // centre.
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
                // Reloaded so the registry holds what the importer just wrote.
                AnimatorRegistry.loadRegistry();
                AnimatorRegistry.loadObjectsData();
                hero = (MeshAnimator)AnimatorRegistry.createFromResource(Str.create("hero"));
            }
            finally
            {
                Directory.SetCurrentDirectory(root);
                // Reloaded from the repository so later tests see the game's own registry, not the
                // copy's.
                AnimatorRegistry.loadRegistry();
                Directory.Delete(project, true);
            }

            // heroUp's frame makes hero a composite of its base and an upper part, which shows only in the sequences it has
            Assert.Equal("units", AnimatorRegistry.getCategory(Str.create("hero")));
            Assert.Equal(new[] { "hero$base", "hero$up" }, hero.getParts().ConvertAll(part => part.mySequenceName.String));
            Assert.Equal(PartTypeEnum.Up, hero.getPart(Str.create("hero$up")).PartType);
            Frame[] walk = ((MeshAnimator)hero.getPart(Str.create("hero$base"))).getSequence(Str.create("walk")).myFrames;
            // hero_walk_0001 and _0002 make the two walk frames.
            Assert.Equal(2, walk.Length);
            // hero_walk_0002 starts at pixel 100 of 200, giving u 0.5. Its 50 by 100 pixels give a
            // size of 0.5 by 1.
            Assert.Equal(new Vector2(0.5f, 0f), walk[1].myUV);
            Assert.Equal(new Vector2(0.5f, 1f), walk[1].mySize);
            hero.setSequence(Str.create("walk"));
            // heroUp has only idle0, so its part hides in walk.
            Assert.False(hero.getPart(Str.create("hero$up")).Visible);
            hero.setSequence(Str.create("idle0"));
            Assert.True(hero.getPart(Str.create("hero$up")).Visible);
        }

        /// <summary>
        ///     The tween bench put on a new GameObject of the scene, a panel of the main menu its cube: its buttons laid out in rows,
        ///     "add current to chain" pressed counts one tween in its chain, and "play current tween" pressed moves the panel to
        ///     the right while the tween plays.
        /// </summary>
        [Fact]
        public void TweenBenchOnAGameObjectTakesItsButtonPressesAndPlaysItsTween()
        {
            string output = Host.run("frames 200\nadd Tweening.TweenEditor cube=MA: panel\nframes 1\nscreen\nclick add current to chain\nclick play current tween\n"
                + "frames 30\nwhere MA: panel\nframes 30\nwhere MA: panel\nframes 100\nscreen\n");
            string[] screens = output.Split("label Current Chain Length: ");
            // Split on the chain-length label: two dumps, so three pieces.
            Assert.Equal(3, screens.Length);
            Assert.Contains("button play current tween\n", screens[1]);
            Assert.StartsWith("0\n", screens[1]);
            Assert.StartsWith("1\n", screens[2]);
            // The panel's x comes from the two "where" lines, 30 frames apart while the tween
            // plays.
            int[] x = Regex.Matches(output, "MA: panel at (-?[0-9]+) ").Select(m => int.Parse(m.Groups[1].Value)).ToArray();
            Assert.Equal(2, x.Length);
            Assert.True(x[1] > x[0]);
        }
    }
}
