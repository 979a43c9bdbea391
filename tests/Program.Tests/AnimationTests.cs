/*
 * Tests MeshAnimator's window, fog-of-war and bounds behaviour on a picture made by createPicture.
 * That picture is one frame with the given pivot and size, prepared, put in an idle0 sequence at
 * 30 fps, and forced on as sequence 0. Each test changes the animator's mode or transform, then
 * reads the mesh or the bounds it produces.
 */
using Editor;
using ni.animation.mesh;
using ni.game.based;
using ni.serialization;
using ni.utils.str;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    public class AnimationTests
    {
        /// <summary>An animator showing one picture of the given size around the pivot.</summary>
        private static MeshAnimator createPicture(Vector2 pivot, Vector2 size)
        {
            var frame = new Frame { myPivot = pivot, mySize = size, myUV = Vector2.zero, myUVSize = Vector2.one };
            frame.prepare();
            var animator = BaseObject.createObject<MeshAnimator>();
            animator._sys_addSequence(Str.create("idle0"), new Sequence { myFPS = 30f, myFrames = new[] { frame } });
            animator.setSequence(0, SequenceSwitchType.Force);
            return animator;
        }

        [Fact]
        public void WindowResizedKeepsItsCornersAndStretchesItsMiddle()
        {
            MeshAnimator window = createPicture(new Vector2(1f, 1f), new Vector2(2f, 2f));
            window._sys_setMode(MeshAnimator.Mode.Window);
            window.setWindowWidth(5f);
            window.setWindowHeight(3f);

            // a quad per part (bottom-left, top-left, top-right, bottom-right), rows from the top
            Vector3[] vertices = window.getMesh().vertices;
            Vector2[] uv = window.getMesh().uv;
            // Nine parts of four vertices each make 36.
            Assert.Equal(36, vertices.Length);
            // Each corner of the 2-wide picture stays 1 wide, so a width of 5 leaves 3 for the
            // middle: x edges 0, 1, 4, 5.
            Assert.Equal(new[] { 0f, 1f, 4f, 5f }, new[] { vertices[1].x, vertices[2].x, vertices[6].x, vertices[10].x });
            // The rows split the same way downward: a height of 3 gives y edges 0, -1, -2, -3.
            Assert.Equal(new[] { 0f, -1f, -2f, -3f }, new[] { vertices[1].y, vertices[0].y, vertices[12].y, vertices[24].y });
            // Both side edges of the top middle quad sample u = 0.5, so the middle stretches one
            // column of the picture.
            Assert.Equal(new[] { 0.5f, 0.5f }, new[] { uv[5].x, uv[6].x });

            window.setWindowX(-1f);
            window.setWindowWidth(1f);
            vertices = window.getMesh().vertices;
            // A width of 1 is less than the two corners together, so each corner shrinks to 0.5
            // and the middle to nothing, all shifted to start at x = -1.
            Assert.Equal(new[] { -1f, -0.5f, -0.5f, 0f }, new[] { vertices[1].x, vertices[2].x, vertices[6].x, vertices[10].x });
        }

        [Fact]
        public void FogLayerClearsItsPaintedPlaceAndIsKeptInTheLevel()
        {
            MeshAnimator fog = createPicture(Vector2.zero, new Vector2(2f, 1f));
            fog._sys_setMode(MeshAnimator.Mode.FOW);
            fog._sys_setFOWInfo();
            fog.addFOWLayer();
            fog.addFOWLayer();
            // A 10 by 5 grid of quads with four vertices each makes 200.
            Assert.Equal(10 * 5 * 4, fog.getMesh().vertexCount);
            fog.getFOWColorLayer(1)[0] = 0f;

            fog.clearFOWLayer(1, 0.5f);
            Color32[] colors = fog.getMesh().colors32;
            Assert.Equal(127, colors[0].a);
            // The painted entry shows alpha 127 (0.5 of 255, rounded down), while an unpainted one
            // stays at 255.
            Assert.Equal(255, colors[1].a);

            var level = new JsonSerializer();
            fog.serializeExtra(level);
            MeshAnimator loaded = createPicture(Vector2.zero, new Vector2(2f, 1f));
            loaded.unSerializeExtra(level);
            Assert.Equal(MeshAnimator.Mode.FOW, loaded.getMode());
            Assert.Equal(2, loaded.getFOWColorLayersCount());
            // The reloaded layer still holds the painted 0.
            Assert.Equal(0f, loaded.getFOWColorLayer(1)[0]);
            Assert.Equal(1f, loaded.getFOWColorLayer(1)[1]);
        }

        [Fact]
        public void BoundsFollowTheMirroringScale()
        {
            MeshAnimator ear = createPicture(new Vector2(0.5f, 0f), new Vector2(2f, 1f));
            ObjectTransform transformData = ear.getEntity().GetComponent<ObjectTransform>(ObjectTransform.index);
            Assert.Equal(-0.5f, ear.getBoundsMinX(transformData));
            transformData.SetScaleX(-1f);
            // Pivot 0.5 on a width of 2 gives x from -0.5 to 1.5. A scale of -1 mirrors that to
            // -1.5 .. 0.5, and y (0 to 1) is unchanged.
            Assert.Equal(-1.5f, ear.getBoundsMinX(transformData));
            Assert.Equal(0.5f, ear.getBoundsMaxX(transformData));
            Assert.Equal(1f, ear.getBoundsMaxY(transformData));
        }
    }
}
