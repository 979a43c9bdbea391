/*
 * Tests for the object tree, the entity engine and mesh animators. Trees are built from JSON by
 * loadTree and checked for child lookup, deep activity, destroy handlers and event listeners, and
 * written back with JsonSerializer and read again. The entity tests check component lookup by key,
 * index and instance, and group membership with listener calls. The animator tests register
 * sequences in AnimatorRegistry, create animators from them, and step them with update so that
 * intro, loop and outro frames can be traced from fps and frame counts. The last test writes a
 * composite animator with the serializer classes and registers it from the written file.
 */
using System.Collections.Generic;
using System.IO;
using App;
using Editor;
using EditorEvents;
using EditorEvents2;
using ni.animation;
using ni.animation.mesh;
using ni.game.based;
using ni.game.logic.actions;
using ni.serialization;
using ni.utils.str;
using Tweening;
using Xunit;

namespace Program.Tests
{
    public class SceneTests
    {
        /// <summary>
        /// A single one-unit frame description, repeated to build sequences of any length.
        /// </summary>
        private const string frame = "{\"w\":1,\"h\":1,\"cu\":1,\"cv\":1}";

        /// <summary>
        /// Builds an empty root and fills it from the JSON description, children and class names
        /// included.
        /// </summary>
        private static BaseObject loadTree(string json)
        {
            BaseObject root = BaseObject.createObject<BaseObject>(null, false);
            root.unSerialize(JsonSerializer.createFromText(json));
            return root;
        }

        [Fact]
        public void TreeFromItsDescriptionFindsChildrenHidesDeeplyAndLetsAllGoWhenDestroyed()
        {
            BaseObject root = loadTree("{\"name\":\"root\",\"children\":[{\"class\":\"ni.game.based.DisplayObject\",\"name\":\"panel\",\"x\":1.5,"
                + "\"children\":[{\"name\":\"label\"},{\"name\":\"off\",\"active\":false}]},{\"name\":\"label\",\"y\":-2}]}");
            BaseObject panel = root.getChildByName("panel");
            BaseObject deep = root.getChildByName("off");
            Assert.IsType<DisplayObject>(panel);
            Assert.Equal(1.5f, panel.transform.localPosition.x);
            // the nearest of two of a name
            Assert.Equal(-2f, root.getChildByName("label").transform.localPosition.y);
            // The inactive child off is still found, two levels down.
            Assert.NotNull(deep);

            BaseObject label = panel.getChildByName("label");
            root.setActive(false);
            Assert.False(label.isActiveDeeply());
            root.setActive(true);
            Assert.True(label.isActiveDeeply());
            // Reactivating root does not wake the off object, because its own active flag is
            // false.
            Assert.False(deep.isActiveDeeply());

            int handled = 0, heard = 0;
            root.addDestroyHandler(() => handled++);
            root.addDestroyHandler(() => handled += 10, Str.create("tween"));
            // Removing the handler named tween before destroy leaves only the unnamed one, so
            // handled ends at 1 rather than 11.
            Assert.NotNull(root.getHandlerAndRemove(Str.create("tween")));
            label.listenEvents<GameplayPauseEvent>(e => heard++);
            root.destroy();
            // The second destroy runs no handler again, since handled stays at 1.
            root.destroy();
            GameContext.eventRouter.fireEvent(new GameplayPauseEvent());
            Assert.Equal(1, handled);
            // The label's event listener is dropped with the tree, so the event fired after
            // destroy reaches no one.
            Assert.Equal(0, heard);
            Assert.False(label.isAlive());
            Assert.False(label.getEntity().isAlive());
        }

        [Fact]
        public void TreeWrittenAndReadBackKeepsItsSavedChildrenOnly()
        {
            BaseObject root = loadTree("{\"name\":\"root\",\"children\":[{\"class\":\"ni.game.based.DisplayObject\",\"name\":\"panel\",\"x\":1.5,"
                + "\"children\":[{\"name\":\"off\",\"active\":false}]}]}");
            // The child added in code is missing from the copy, which is why the copy has a single
            // child.
            root.addChild(BaseObject.createObject<BaseObject>(), UnityEngine.Vector3.zero, false);
            var saved = new JsonSerializer();
            root.serialize(saved);
            root.destroy();

            BaseObject copy = loadTree(saved.serialize());
            Assert.Single(copy.getChildren());
            BaseObject panel = copy.getChildByName("panel");
            Assert.IsType<DisplayObject>(panel);
            Assert.Equal(1.5f, panel.transform.localPosition.x);
            // The nested inactive child comes back inactive.
            Assert.False(copy.getChildByName("off").isActive());
            copy.destroy();
        }

        /// <summary>
        /// Records the group callbacks in the order they arrive, so the test can check added before
        /// removed.
        /// </summary>
        private class GroupListener : ISpotListener
        {
            public readonly List<string> calls = new List<string>();
            public void entityAdded(Entity entity) => calls.Add("added");
            public void entityRemoved(Entity entity) => calls.Add("removed");
        }

        [Fact]
        public void EntityGetsItsComponentsByKeyAndJoinsTheGroupsTheyMatch()
        {
            var engine = new EntityEngine();
            ForwardingEntity entity = engine.createEntity();
            engine.addEntity(entity);
            // Getting a component by its engine key creates it on first call. The static index and
            // a new instance of the type then return that same object.
            NameComponent name = entity.GetComponent<NameComponent>(engine.getComponentKey<NameComponent>());
            Assert.Same(name, entity.GetComponent<NameComponent>(NameComponent.index));
            Assert.Same(name, entity.GetComponent<NameComponent>(new NameComponent()));

            // a group made after the entity finds it once it has all the group's components
            Group named = engine.createFilter(typeof(NameComponent), typeof(ObjectTransform)).build();
            var listener = new GroupListener();
            engine.addCollectionListener(named, listener);
            Assert.Equal(0, engine.getEntities(named).size());
            // Adding the second component through its key puts the already existing entity into
            // the group built earlier.
            entity.GetComponent<ObjectTransform>(engine.getComponentKey<ObjectTransform>());
            Assert.Equal(1, engine.getEntities(named).size());
            // Building a filter with the same types in another order returns the same group
            // object.
            Assert.Same(named, engine.createFilter(typeof(ObjectTransform), typeof(NameComponent)).build());

            // Destroying the entity removes it from the group, fires removed after added, and
            // leaves no component to look up.
            engine.destroyEntity(entity);
            Assert.Equal(0, engine.getEntities(named).size());
            Assert.Equal(new[] { "added", "removed" }, listener.calls);
            Assert.False(entity.isAlive());
            Assert.Null(entity.GetComponent<NameComponent>(NameComponent.index));
        }

        [Fact]
        public void AnimatorFromTheRegistryPlaysTheIntroThenLoopsAtItsFps()
        {
            string frames(int n) => "[" + string.Join(",", System.Linq.Enumerable.Repeat(frame, n)) + "]";
            AnimatorRegistry.registerNewObject(JsonSerializer.createFromText("{\"name\":\"sceneRunner\",\"sequences\":["
                + "{\"name\":\"idle0\",\"frames\":" + frames(1) + "},{\"name\":\"walk\",\"fps\":10,\"frames\":" + frames(4) + "},"
                + "{\"name\":\"walkIn\",\"fps\":10,\"frames\":" + frames(2) + "}]}"));
            var runner = (MeshAnimator)AnimatorRegistry.createFromResource(Str.create("sceneRunner"));
            // A newly created animator starts on idle0.
            Assert.Equal("idle0", runner.getCurrentSequenceName().String);
            int loops = 0;
            runner.setEndAnimationHook(() => loops++);

            runner.setSequence(Str.create("walk"));
            var seen = new List<string>();
            // Tracing the times: 0.05 s falls in walkIn0 and 0.15 s in walkIn1. At 0.25 s the 0.2
            // s intro is over and walk is 0.05 s in, frame 0. At 0.45 s walk is 0.25 s in, frame
            // 2. At 0.65 s it is 0.45 s in, past one 0.4 s loop, so back at frame 0 with the end
            // hook run once.
            foreach (float dt in new[] { 0.05f, 0.1f, 0.1f, 0.2f, 0.2f })
            {
                runner.update(dt, dt);
                seen.Add(runner.getCurrentSequenceName().String + runner.getCurrentSequenceFrame());
            }
            Assert.Equal(new[] { "walkIn0", "walkIn1", "walk0", "walk2", "walk0" }, seen);
            Assert.Equal(1, loops);
            runner.destroy();
        }

        [Fact]
        public void ChangeMeshAnimatorPlaysTheOutroThenTheIntroStretchedToItsLength()
        {
            string frames(int n) => "[" + string.Join(",", System.Linq.Enumerable.Repeat(frame, n)) + "]";
            AnimatorRegistry.registerNewObject(JsonSerializer.createFromText("{\"name\":\"sceneWorker\",\"sequences\":["
                + "{\"name\":\"idle0\",\"frames\":" + frames(1) + "},{\"name\":\"idle0Out\",\"fps\":10,\"frames\":" + frames(2) + "},"
                + "{\"name\":\"work\",\"fps\":10,\"frames\":" + frames(2) + "},{\"name\":\"workIn\",\"fps\":10,\"frames\":" + frames(4) + "}]}"));
            var worker = (MeshAnimator)AnimatorRegistry.createFromResource(Str.create("sceneWorker"));
            int completed = 0;
            ActionFabric.loadFromJson(JsonSerializer.createFromText(
                "{\"action\":\"changeMeshAnimator\",\"sequence\":\"work\",\"inLength\":200,\"playOutAnimation\":true}"))
                .process(null, worker.getEntity(), () => completed++);
            var seen = new List<string> { worker.getCurrentSequenceName().String };
            // the outro takes 0.2 s; the intro, four frames at 10 fps, is made to last 0.2 s too
            foreach (float dt in new[] { 0.25f, 0.1f, 0.15f })
            {
                worker.update(dt, dt);
                seen.Add(worker.getCurrentSequenceName().String + worker.getCurrentSequenceFrame());
            }
            Assert.Equal(1, completed);
            // With 4 intro frames in 0.2 s, each frame lasts 0.05 s, so workIn2 is 0.1 s into the
            // intro. The last step passes the intro's end and reaches work frame 0. Work is still
            // playing after that.
            Assert.Equal(new[] { "idle0Out", "workIn0", "workIn2", "work0" }, seen);
            Assert.True(worker.DeltaTimeUpdaterComponent.IsPlaying());
            worker.destroy();
        }

        [Fact]
        public void CompositeWrittenByTheSerializersMovesItsPartByItsKeyFrames()
        {
            // One file holds two animator objects: the wheel with a plain two-frame sequence, and
            // the cart, which is a composite with the wheel as a part named wheel.
            var file = new AnimatorSerializer(Str.create("sceneCart"), "", AnimatorType.meshAnimator);
            var wheel = new AnimatorObjectSerializer(Str.create("sceneWheel"), "test", false, true);
            var roll = new AnimatorSequenceSerializer(wheel, "idle0", 10);
            roll.addFrame(new AnimatorFrameSerializer { W = 1f, H = 0.5f, CU = 1f, CV = 1f });
            roll.addFrame(new AnimatorFrameSerializer { W = 1f, H = 0.25f, CU = 1f, CV = 1f });
            wheel.addSequence(roll);
            file.addObject(wheel);
            var cart = new AnimatorObjectSerializer(Str.create("sceneCart"), "test", true, false);
            cart.addPart(new AnimatorPartSerializer("sceneWheel", "wheel", PartTypeEnum.normal));
            var move = new AnimatorSequenceSerializer(cart, "idle0", 10);
            // The cart's sequence is 5 frames long, with key frames at 0 and 4 setting the wheel's
            // X to 0 / 2 = 0 and 4 / 2 = 2.
            move.setCompositeFrameCount(5);
            foreach (int at in new[] { 0, 4 })
            {
                var key = new AnimatorKeyFrameSerializer(at, Str.create("wheel"), Str.create("idle0"), -1);
                new KeyParameter.TransformParameter { X = at / 2f }.serialize(key.Tweens.addItem());
                move.addKeyFrame(key);
            }
            cart.addSequence(move);
            file.addObject(cart);
            string path = Path.Combine(Path.GetTempPath(), "anim-" + Path.GetRandomFileName(), "cartMA.txt");
            file.writeToFile(path, true);
            // The objects are read into memory before the temporary directory is deleted, and each
            // is registered from there.
            JsonSerializer.Array objects = JsonSerializer.create(path).getArray("objects");
            Directory.Delete(Path.GetDirectoryName(path), true);
            for (int i = 0; i < objects.size(); i++)
                AnimatorRegistry.registerNewObject(objects.getItem(i));

            var loaded = (MeshAnimator)AnimatorRegistry.createFromResource(Str.create("sceneCart"));
            var part = (MeshAnimator)loaded.getPart(Str.create("wheel"));
            Assert.Equal(new[] { 0.5f, 0.25f }, System.Array.ConvertAll(part.getSequence(0).myFrames, f => f.mySize.y));
            Assert.Equal(5, loaded.SequenceFrameCount);
            // Frame 2 lies halfway between the key frames, so the wheel's X is halfway between 0
            // and 2, that is 1.
            loaded.setFrame(2);
            Assert.Equal(1f, part.transform.localPosition.x, 4);
            // 0.25 s at 10 fps moves on 2.5 frames from frame 2, reaching the key frame at 4,
            // where X is 2.
            loaded.update(0.25f, 0.25f);
            Assert.Equal(2f, part.transform.localPosition.x, 4);
            loaded.destroy();
        }
    }
}
