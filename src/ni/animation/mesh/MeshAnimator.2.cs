using ni.serialization;
using ni.ui;
using UnityEngine;

namespace ni.animation.mesh
{
    /// <summary>
    ///     The animator's modes: Normal draws its frames as they are; Window is a box sized in code; Multiline draws
    ///     each frame cut into parts ({"mode": "Multiline", "multilineWidths", "multilineHeights", "multilineUVX",
    ///     "multilineUVY"} in its data), stretched as a Multiline's are; FOW holds the editor's fog of war.
    /// </summary>
    public partial class MeshAnimator
    {
        public enum Mode
        {
            Normal,
            Window,
            Multiline,
            FOW
        }

        private Mode myMode = Mode.Normal;
        private float[] myMultilineWidths = new float[4];
        private float[] myMultilineHeights = new float[4];
        private float[] myMultilineUVX = { 0f, 1f / 3f, 2f / 3f, 1f };
        private float[] myMultilineUVY = { 0f, 1f / 3f, 2f / 3f, 1f };

        public Mode getMode()
        {
            return myMode;
        }

        public void _sys_setMode(Mode mode)
        {
            myMode = mode;
            showFrame(myFrameIndex);
        }

        /// <summary>The widths and heights of the parts (from index 1).</summary>
        public void _sys_setMultilineInfo(float[] widths, float[] heights)
        {
            myMultilineWidths = widths;
            myMultilineHeights = heights;
        }

        /// <summary>Where the frame is cut: parts of its picture across, and down from its top.</summary>
        public void _sys_setMultilineUVs(float[] uvx, float[] uvy)
        {
            myMultilineUVX = uvx;
            myMultilineUVY = uvy;
        }

        public float getPartWidth(int part)
        {
            return myMultilineWidths[part];
        }

        public void setPartWidth(int part, float width)
        {
            myMultilineWidths[part] = width;
        }

        public void setPartHeight(int part, float height)
        {
            myMultilineHeights[part] = height;
        }

        public override float getWindowWidth()
        {
            return myMode == Mode.Multiline ? sum(myMultilineWidths) : base.getWindowWidth();
        }

        public override float getWindowHeight()
        {
            return myMode == Mode.Multiline ? sum(myMultilineHeights) : base.getWindowHeight();
        }

        /// <summary>In Multiline mode the middle column stretches to make the picture that wide.</summary>
        public override void setWindowWidth(float width)
        {
            base.setWindowWidth(width);
            if (myMode == Mode.Multiline)
            {
                int middle = myMultilineWidths.Length / 2;
                myMultilineWidths[middle] = Mathf.Max(0f, width - sum(myMultilineWidths) + myMultilineWidths[middle]);
                showFrame(myFrameIndex);
            }
        }

        public override void setWindowHeight(float height)
        {
            base.setWindowHeight(height);
            if (myMode == Mode.Multiline)
            {
                int middle = myMultilineHeights.Length / 2;
                myMultilineHeights[middle] = Mathf.Max(0f, height - sum(myMultilineHeights) + myMultilineHeights[middle]);
                showFrame(myFrameIndex);
            }
        }

        private static float sum(float[] sizes)
        {
            float total = 0f;
            for (int i = 1; i < sizes.Length; i++)
            {
                total += sizes[i];
            }
            return total;
        }

        /// <summary>Draws the frame again with the parts' sizes as they are now.</summary>
        protected override void onApplyModifications()
        {
            showFrame(myFrameIndex);
        }

        private void showMultiline(Frame picture)
        {
            float[] uvx;
            float[] uvy;
            Multiline.cutFrame(picture, myMultilineUVX, myMultilineUVY, out uvx, out uvy);
            Multiline.buildMesh(myMesh, myMultilineWidths.Length - 1, myMultilineHeights.Length - 1, myMultilineWidths, myMultilineHeights, uvx, uvy);
        }

        private void unSerializeMode(JsonSerializer serializer)
        {
            if (!serializer.hasKey("mode"))
            {
                return;
            }
            myMode = serializer.getEnum<Mode>("mode");
            myMultilineWidths = Multiline.readFloats(serializer, "multilineWidths", myMultilineWidths);
            myMultilineHeights = Multiline.readFloats(serializer, "multilineHeights", myMultilineHeights);
            myMultilineUVX = Multiline.readFloats(serializer, "multilineUVX", myMultilineUVX);
            myMultilineUVY = Multiline.readFloats(serializer, "multilineUVY", myMultilineUVY);
        }
    }
}
