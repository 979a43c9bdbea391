/*
 * Exercises game actions that ActionFabric builds from JSON and runs on animator entities,
 * checking both their effects and their completion callbacks. The static constructor registers the
 * two animator resources that createWalker and the tests build from. The run helper asserts that
 * an action calls its completion exactly once. The longest test copies the developer data and
 * rewrites the farm descriptor, level 1 and its level data. It then drives Host with a script and
 * reads the resource counters from the screen dumps. The remaining tests build objects in memory
 * and check marks, layers, camera indexes and bounds directly.
 */
using System.IO;
using System.Text;
using Editor;
using EditorEvents;
using ni.animation;
using ni.animation.mesh;
using ni.game.based;
using ni.game.logic.actions;
using ni.game.spots;
using ni.serialization;
using ni.utils;
using ni.utils.str;
using rescueteam.logic.actions;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    public class ActionsTests
    {
        /// <summary>
        /// Part name used to find the mark that addCheckmark attaches to the walker and that
        /// removeCheckmark takes off.
        /// </summary>
        private static readonly Str str_checkmark = Str.create("checkmark");

        static ActionsTests()
        {
            // One 1x1 frame, shared by every sequence registered below.
            const string frame = "\"frames\":[{\"w\":1,\"h\":1,\"cu\":1,\"cv\":1}]";
            // A resource named checkmark, which the checkmark test and the icon list of the
            // carousel test both refer to.
            AnimatorRegistry.registerNewObject(JsonSerializer.createFromText("{\"name\":\"checkmark\",\"sequences\":[{\"name\":\"idle0\"," + frame + "}]}"));
            // Four idle0 sequences numbered /0 to /3, so the walker has an idle sequence for each
            // suffix it may select.
            AnimatorRegistry.registerNewObject(JsonSerializer.createFromText("{\"name\":\"testWalker\",\"sequences\":["
                + "{\"name\":\"idle0/0\"," + frame + "},{\"name\":\"idle0/1\"," + frame + "},"
                + "{\"name\":\"idle0/2\"," + frame + "},{\"name\":\"idle0/3\"," + frame + "}]}"));
        }

        private static MeshAnimator createWalker()
        {
            // The cast relies on testWalker being built as a MeshAnimator, since the tests need
            // its parts, children and camera index.
            return (MeshAnimator)AnimatorRegistry.createFromResource(Str.create("testWalker"));
        }

        private static void run(string json, ForwardingEntity entity)
        {
            int completed = 0;
            // The callback counts completions; a count of 0 means the action never finished, and a
            // count of 2 means it finished twice.
            ActionFabric.loadFromJson(JsonSerializer.createFromText(json)).process(null, entity, () => completed++);
            Assert.Equal(1, completed);
        }

        [Fact]
        public void ActionsReachedFromALevelsDataEachLetTheNextOneRunOnce()
        {
            // a copy of level 1 whose farm runs at the start each action below, each followed by a food (the three whose conditions
            // fail share one): one that completes never stops the chain, one that completes twice runs the rest twice; a second tree
            // for the actions done on every object of a role, a level string for the repeater (two repeats)
            string folder = DebugToolsTests.developerCopy();
            string data = Path.Combine(folder, "Assets/Resources/Common/Data/");
            // Adds 1 to food; one is placed after each probed action, so the final food count
            // shows how often the chain went on.
            const string food = "{ \"action\": \"changeVariables\", \"variables\": \"food+1\" }";
            // Tracing the chain: food follows the tree delay (1), the three failing hasLabel
            // actions (2), the repeater (3), forceMoveToDot (4), the worker (5), the new crate
            // (6), the crate destroy (7) and the new tree (8), for eight in all. The file is
            // written with a UTF-8 byte order mark.
            File.WriteAllText(data + "Descriptors/farm.txt", "{ \"role\": \"farm\", \"name\": \"farm\", \"features\": [{ \"name\": \"probe\", "
                + "\"conditions\": [{ \"type\": \"autorun\" }], \"actions\": [\n"
                + "{ \"action\": \"processActionsForObject\", \"role\": \"tree\", \"actions\": [{ \"action\": \"delay\", \"time\": 100 }] }, " + food + ",\n"
                + "{ \"action\": \"playIdleAnimation\", \"sequence\": \"idle0\", \"conditions\": [{ \"type\": \"hasLabel\", \"label\": \"none\" }] },\n"
                + "{ \"action\": \"createParticleEffect\", \"conditions\": [{ \"type\": \"hasLabel\", \"label\": \"none\" }] },\n"
                + "{ \"action\": \"popCreateObject\", \"meshName\": \"crate\", \"conditions\": [{ \"type\": \"hasLabel\", \"label\": \"none\" }] }, " + food + ",\n"
                + "{ \"action\": \"repeater\", \"levelString\": \"waves\", \"var\": \"probe\", \"actions\": [{ \"action\": \"delay\", \"time\": 10 }] }, " + food + ",\n"
                + "{ \"action\": \"forceMoveToDot\", \"selfTarget\": true, \"xOffset\": 1 }, " + food + ",\n"
                + "{ \"action\": \"processActionsForObject\", \"role\": \"worker\", \"actions\": [{ \"action\": \"sendWorker\" }] }, " + food + ",\n"
                + "{ \"action\": \"popCreateObject\", \"meshName\": \"crate\" }, " + food + ",\n"
                + "{ \"action\": \"processActionsForObject\", \"role\": \"crate\", \"actions\": [{ \"action\": \"pushDestroy\" }] }, " + food + ",\n"
                + "{ \"action\": \"popCreateObject\", \"meshName\": \"tree\" }, " + food + "\n"
                + "] }] }", new UTF8Encoding(true));
            string level = data + "Levels/level001.txt";
            // Inserts a second tree at (3, 1) ahead of the existing one at (3, -1), so the tree
            // role has two objects.
            File.WriteAllText(level, File.ReadAllText(level).Replace("{ \"type\": \"meshAnimator\", \"name\": \"tree\", \"x\": 3, \"y\": -1,",
                "{ \"type\": \"meshAnimator\", \"name\": \"tree\", \"x\": 3, \"y\": 1 },\n{ \"type\": \"meshAnimator\", \"name\": \"tree\", \"x\": 3, \"y\": -1,"), new UTF8Encoding(true));
            string levelData = data + "Levels/level001_data.txt";
            // Puts waves = probe+2 into the level's strings; the repeater reads that string
            // through its levelString field.
            File.WriteAllText(levelData, File.ReadAllText(levelData).Replace("\"strings\": { ", "\"strings\": { \"waves\": \"probe+2\", "), new UTF8Encoding(true));

            // Splitting on the status panel header makes element 1 the first screen dump and
            // element 2 the second.
            string[] screens = Host.run(LevelTests.ToLevel + "click StartButton\nframes 60\nclick LevelBorder\nframes 60\nclick LevelBorder\nframes 240\nscreen\n"
                + "click MA: tree#3\nframes 30\nscreen\n", folder: folder).Split("window LevelStatusPanel\n");
            // the worker (no work asked) sent, both crates (the level's, one made) put back in the pool, the farm moved: each action once, eight food
            Assert.StartsWith("  gridground\n    LevelNumberText: Level 1\n    workers: 1|1\n    resourceIcon0\n    resourceText0: 0\n    resourceIcon1\n    resourceText1: 8\n", screens[1]);
            // the tree made at the farm, clicked, sends the worker to it
            Assert.StartsWith("  gridground\n    LevelNumberText: Level 1\n    workers: 0|1\n", screens[2]);
        }

        [Fact]
        public void ForceMoveToADeepDotShiftsTheLayerByTheDotsDepthOnEachRun()
        {
            // the walker moved twice to its own dot of depth 2: each run shifts its layer by 2, the second no more than the first
            MeshAnimator walker = createWalker();
            // The dot's z of 2 is the depth that each move is expected to add to the layer.
            walker.getEntity().GetComponent<DotComponent>(new DotComponent()).AddDot(new Dot { myData = Str.create("seat"), myPosition = new Vector3(0f, 1f, 2f) });
            ObjectTransform transform = walker.getEntity().GetComponent<ObjectTransform>(ObjectTransform.index);
            int layer = transform.GetLayer();
            ActionBase move = ActionFabric.loadFromJson(JsonSerializer.createFromText("{\"action\":\"forceMoveToDot\",\"selfTarget\":true,\"targetDot\":\"seat\"}"));
            // The same action object is processed twice, so the shift is checked for being applied
            // again instead of set once.
            move.process(null, walker.getEntity(), () => { });
            move.process(null, walker.getEntity(), () => { });
            // Two runs of depth 2 give layer + 2 + 2.
            Assert.Equal(layer + 4, transform.GetLayer());
        }

        [Fact]
        public void CheckmarkActionsPutTheMarkOnTheEntityAndTakeItOffAndADestroyedEntityTakesItAlong()
        {
            MeshAnimator walker = createWalker();
            run("{\"action\":\"addCheckmark\"}", walker.getEntity());
            // The part is kept so the test can check later that it died, even after it is gone
            // from the walker.
            BaseObject checkmark = walker.getPart(str_checkmark);
            Assert.True(EntityUtils.isMarked(walker.getEntity()));
            Assert.NotNull(checkmark);

            run("{\"action\":\"removeCheckmark\"}", walker.getEntity());
            Assert.False(EntityUtils.isMarked(walker.getEntity()));
            Assert.Null(walker.getPart(str_checkmark));
            // Removing the mark destroys the part object as well as detaching it.
            Assert.False(checkmark.isAlive());

            run("{\"action\":\"addCheckmark\"}", walker.getEntity());
            ForwardingEntity mark = walker.getPart(str_checkmark).getEntity();
            // The mark is a separate entity, and destroying the walker this way also kills it.
            EntityUtils.destroyGameplayEntity(walker.getEntity());
            Assert.False(walker.getEntity().isAlive());
            Assert.False(mark.isAlive());
        }

        [Fact]
        public void IconsCarouselRegisteredAsTheBootManagerDoesGoesRoundOverTheEntity()
        {
            // The carousel action is registered under its name first, because the fabric looks
            // actions up by that name.
            ActionFabric.registerAction(Str.create("createIconsCarousel"), new CreateIconsCarouselAction());
            MeshAnimator walker = createWalker();
            // Icons are separated by semicolons; two names give two child objects under
            // iconsCarousel.
            run("{\"action\":\"createIconsCarousel\",\"icons\":\"checkmark;checkmark\"}", walker.getEntity());
            BaseObject carousel = walker.getChildByName("iconsCarousel");
            Assert.NotNull(carousel);
            Assert.Equal(2, carousel.getChildren().Count);
            // The carousel is destroyed so it does not stay around for other tests.
            carousel.destroy();
        }

        [Fact]
        public void WorkerTurnsTowardsAPointAndToThePlayer()
        {
            MeshAnimator walker = createWalker();
            // Facing the point (0, 5) selects camera index 1, and setCamera then turns the walker
            // to index 3.
            EntityUtils.rotateEntityToPoint(walker.getEntity(), new Vector2(0f, 5f));
            Assert.Equal(1, walker.getCameraIndex());
            EntityUtils.setCamera(walker.getEntity());
            Assert.Equal(3, walker.getCameraIndex());
        }

        [Fact]
        public void BoundsPartsIntersectOnlyWhenBothObjectsHaveThem()
        {
            BaseObject target = createWithBounds(Vector3.zero);
            BaseObject worker = createWithBounds(new Vector3(1.5f, 0f, 0f));
            // Each bounds box is 2 wide and centred on its owner, so the boxes span x -1..1 and
            // 0.5..2.5. They overlap by 0.5, which is reported as an offset of -0.5.
            Assert.True(target.areBoundsIntersects(worker, out bool haveBounds, out Vector2 offset));
            Assert.True(haveBounds);
            Assert.Equal(-0.5f, offset.x, 3);
            Assert.Equal(0f, offset.y);

            // An object with no bounds part reports no intersection and clears haveBounds.
            Assert.False(target.areBoundsIntersects(BaseObject.createObject<BaseObject>(), out haveBounds, out offset));
            Assert.False(haveBounds);
        }

        private static BaseObject createWithBounds(Vector3 position)
        {
            BaseObject baseObject = BaseObject.createObject<BaseObject>();
            baseObject.transform.position = position;
            BaseObject bounds = BaseObject.createObject<BaseObject>();
            // The box is 2 x 2 in x and y and flat in z.
            bounds.setMaxAABB(new Bounds(Vector3.zero, new Vector3(2f, 2f, 0f)));
            baseObject.addPart(Str.create("bounds"), bounds, Vector3.zero, PartTypeEnum.bounds, true);
            return baseObject;
        }
    }
}
