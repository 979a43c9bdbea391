using EditorEvents;
using ni.animation;
using ni.animation.mesh;
using ni.game.based;
using ni.game.logic.actions;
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
        private static readonly Str str_checkmark = Str.create("checkmark");

        static ActionsTests()
        {
            const string frame = "\"frames\":[{\"w\":1,\"h\":1,\"cu\":1,\"cv\":1}]";
            AnimatorRegistry.registerNewObject(JsonSerializer.createFromText("{\"name\":\"checkmark\",\"sequences\":[{\"name\":\"idle0\"," + frame + "}]}"));
            AnimatorRegistry.registerNewObject(JsonSerializer.createFromText("{\"name\":\"testWalker\",\"sequences\":["
                + "{\"name\":\"idle0/0\"," + frame + "},{\"name\":\"idle0/1\"," + frame + "},"
                + "{\"name\":\"idle0/2\"," + frame + "},{\"name\":\"idle0/3\"," + frame + "}]}"));
        }

        private static MeshAnimator createWalker()
        {
            return (MeshAnimator)AnimatorRegistry.createFromResource(Str.create("testWalker"));
        }

        private static void run(string json, ForwardingEntity entity)
        {
            int completed = 0;
            ActionFabric.loadFromJson(JsonSerializer.createFromText(json)).process(null, entity, () => completed++);
            Assert.Equal(1, completed);
        }

        [Fact]
        public void CheckmarkActionsPutTheMarkOnTheEntityAndTakeItOffAndADestroyedEntityTakesItAlong()
        {
            MeshAnimator walker = createWalker();
            run("{\"action\":\"addCheckmark\"}", walker.getEntity());
            BaseObject checkmark = walker.getPart(str_checkmark);
            Assert.True(EntityUtils.isMarked(walker.getEntity()));
            Assert.NotNull(checkmark);

            run("{\"action\":\"removeCheckmark\"}", walker.getEntity());
            Assert.False(EntityUtils.isMarked(walker.getEntity()));
            Assert.Null(walker.getPart(str_checkmark));
            Assert.False(checkmark.isAlive());

            run("{\"action\":\"addCheckmark\"}", walker.getEntity());
            ForwardingEntity mark = walker.getPart(str_checkmark).getEntity();
            EntityUtils.destroyGameplayEntity(walker.getEntity());
            Assert.False(walker.getEntity().isAlive());
            Assert.False(mark.isAlive());
        }

        [Fact]
        public void IconsCarouselRegisteredAsTheBootManagerDoesGoesRoundOverTheEntity()
        {
            ActionFabric.registerAction(Str.create("createIconsCarousel"), new CreateIconsCarouselAction());
            MeshAnimator walker = createWalker();
            run("{\"action\":\"createIconsCarousel\",\"icons\":\"checkmark;checkmark\"}", walker.getEntity());
            BaseObject carousel = walker.getChildByName("iconsCarousel");
            Assert.NotNull(carousel);
            Assert.Equal(2, carousel.getChildren().Count);
            carousel.destroy();
        }

        [Fact]
        public void WorkerTurnsTowardsAPointAndToThePlayer()
        {
            MeshAnimator walker = createWalker();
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
            Assert.True(target.areBoundsIntersects(worker, out bool haveBounds, out Vector2 offset));
            Assert.True(haveBounds);
            Assert.Equal(-0.5f, offset.x, 3);
            Assert.Equal(0f, offset.y);

            Assert.False(target.areBoundsIntersects(BaseObject.createObject<BaseObject>(), out haveBounds, out offset));
            Assert.False(haveBounds);
        }

        private static BaseObject createWithBounds(Vector3 position)
        {
            BaseObject baseObject = BaseObject.createObject<BaseObject>();
            baseObject.transform.position = position;
            BaseObject bounds = BaseObject.createObject<BaseObject>();
            bounds.setMaxAABB(new Bounds(Vector3.zero, new Vector3(2f, 2f, 0f)));
            baseObject.addPart(Str.create("bounds"), bounds, Vector3.zero, PartTypeEnum.bounds, true);
            return baseObject;
        }
    }
}
