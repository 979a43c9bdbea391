using System.Collections.Generic;
using ni.serialization;
using ni.ui;
using UnityEngine;

namespace ni.animation.mesh
{
    /// <summary>
    ///     The animator's modes: Normal draws its frames as they are; Window is a box sized in code, its frame drawn
    ///     over the box cut in 3 x 3 parts (the corners keep the picture's halves, the middle stretches); Multiline draws
    ///     each frame cut into parts ({"mode": "Multiline", "multilineWidths", "multilineHeights", "multilineUVX",
    ///     "multilineUVY"} in its data), stretched as a Multiline's are; FOW draws the frame as a fine grid whose
    ///     vertices the fog layers darken (painted in the level editor, cleared by the level's actions).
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
        private static readonly float[] ourPanelCut = { 0f, 0.5f, 0.5f, 1f };
        /// <summary>The side of a fog grid cell, about.</summary>
        private const float FOW_CELL = 0.2f;
        /// <summary>Per fog layer, per grid vertex: 1 where the layer leaves the fog, down to 0 where it clears it.</summary>
        private readonly List<float[]> myFOWLayers = new List<float[]>();
        /// <summary>Per fog layer, how far it is not yet cleared (1 until clearFOWLayer takes it towards 0).</summary>
        private readonly List<float> myFOWUncleared = new List<float>();
        private Color32[] myFOWColors;

        public Mode getMode()
        {
            return myMode;
        }

        public void _sys_setMode(Mode mode)
        {
            myMode = mode;
            rendererHolder.useFOW = mode == Mode.FOW;
            rendererHolder.updateShader();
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
            }
            showPicture();
        }

        public override void setWindowHeight(float height)
        {
            base.setWindowHeight(height);
            if (myMode == Mode.Multiline)
            {
                int middle = myMultilineHeights.Length / 2;
                myMultilineHeights[middle] = Mathf.Max(0f, height - sum(myMultilineHeights) + myMultilineHeights[middle]);
            }
            showPicture();
        }

        public override void setWindowX(float x)
        {
            base.setWindowX(x);
            showPicture();
        }

        public override void setWindowY(float y)
        {
            base.setWindowY(y);
            showPicture();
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

        /// <summary>The picture of the frame shown now, null when the sequence has none.</summary>
        private Frame getPicture()
        {
            Sequence frames = getCurrentSequence();
            if (frames == null || frames.myFrames == null || frames.myFrames.Length == 0)
            {
                return null;
            }
            return frames.myFrames[Mathf.Min(myFrameIndex, frames.myFrames.Length - 1)];
        }

        /// <summary>Draws the frame shown now as the mode says (a composite draws none).</summary>
        private void showPicture()
        {
            Frame picture = getPicture();
            if (myComposite || picture == null)
            {
                return;
            }
            if (myMode == Mode.Multiline)
            {
                showMultiline(picture);
            }
            else if (myMode == Mode.Window)
            {
                showParts(picture, ourPanelCut, ourPanelCut, getPanelSizes(picture.mySize.x, getWindowWidth()), getPanelSizes(picture.mySize.y, getWindowHeight()), getWindowX(), getWindowY());
            }
            else if (myMode == Mode.FOW && myFOWColors != null)
            {
                float[] cutX = getFOWCut(picture.mySize.x);
                float[] cutY = getFOWCut(picture.mySize.y);
                showParts(picture, cutX, cutY, getPartSizes(cutX, picture.mySize.x), getPartSizes(cutY, picture.mySize.y), picture.vertices[1].x, -picture.vertices[1].y);
                applyFOWColors();
            }
            else
            {
                myMesh.vertices = picture.vertices;
                myMesh.uv = picture.uv;
                myMesh.triangles = triangles;
            }
        }

        /// <summary>Draws the picture cut in parts as a Multiline does, its top-left corner at (x, -y).</summary>
        private void showParts(Frame picture, float[] cutX, float[] cutY, float[] widths, float[] heights, float x, float y)
        {
            float[] uvx;
            float[] uvy;
            Multiline.cutFrame(picture, cutX, cutY, out uvx, out uvy);
            Multiline.buildMesh(myMesh, widths.Length - 1, heights.Length - 1, widths, heights, uvx, uvy);
            Vector3[] vertices = myMesh.vertices;
            for (int i = 0; i < vertices.Length; i++)
            {
                vertices[i] += new Vector3(x, -y, 0f);
            }
            myMesh.vertices = vertices;
        }

        /// <summary>A window side's parts: the corners each half the picture (less when the window is smaller), the middle the rest.</summary>
        private static float[] getPanelSizes(float pictureSize, float windowSize)
        {
            float corner = Mathf.Min(pictureSize, windowSize) / 2f;
            return new[] { 0f, corner, windowSize - 2f * corner, corner };
        }

        private static float[] getPartSizes(float[] cut, float size)
        {
            float[] sizes = new float[cut.Length];
            for (int i = 1; i < cut.Length; i++)
            {
                sizes[i] = (cut[i] - cut[i - 1]) * size;
            }
            return sizes;
        }

        /// <summary>Where a fog grid cuts a side of the picture: evenly, about every FOW_CELL.</summary>
        private static float[] getFOWCut(float size)
        {
            float[] cut = new float[Mathf.Max(1, Mathf.CeilToInt(size / FOW_CELL)) + 1];
            for (int i = 1; i < cut.Length; i++)
            {
                cut[i] = i / (float)(cut.Length - 1);
            }
            return cut;
        }

        /// <summary>Makes the fog grid over the frame shown now, without layers.</summary>
        public void _sys_setFOWInfo()
        {
            Frame picture = getPicture();
            myFOWLayers.Clear();
            myFOWUncleared.Clear();
            myFOWColors = new Color32[(getFOWCut(picture.mySize.x).Length - 1) * (getFOWCut(picture.mySize.y).Length - 1) * 4];
            showPicture();
        }

        /// <summary>The colours of the fog grid's vertices, for the editor to fill and give the mesh.</summary>
        public Color32[] getFOWColorsBuffer()
        {
            return myFOWColors;
        }

        public int getFOWColorLayersCount()
        {
            return myFOWLayers.Count;
        }

        public float[] getFOWColorLayer(int index)
        {
            return myFOWLayers[index];
        }

        /// <summary>Adds a layer that clears nothing yet.</summary>
        public void addFOWLayer()
        {
            float[] layer = new float[myFOWColors.Length];
            for (int i = 0; i < layer.Length; i++)
            {
                layer[i] = 1f;
            }
            myFOWLayers.Add(layer);
            myFOWUncleared.Add(1f);
        }

        public void removeFOWLayer(int index)
        {
            myFOWLayers.RemoveAt(index);
            myFOWUncleared.RemoveAt(index);
        }

        /// <summary>Clears the fog where the layer says, as far as <paramref name="uncleared"/> (1 nothing .. 0 all) leaves it.</summary>
        public void clearFOWLayer(int index, float uncleared)
        {
            myFOWUncleared[index] = uncleared;
            applyFOWColors();
        }

        /// <summary>Each vertex of the fog is as dark as the layer clearing it most leaves it.</summary>
        private void applyFOWColors()
        {
            for (int v = 0; v < myFOWColors.Length; v++)
            {
                float alpha = 1f;
                for (int l = 0; l < myFOWLayers.Count; l++)
                {
                    alpha = Mathf.Min(alpha, Mathf.Lerp(myFOWLayers[l][v], 1f, myFOWUncleared[l]));
                }
                myFOWColors[v] = new Color32(0, 0, 0, (byte)(alpha * 255f));
            }
            myMesh.colors32 = myFOWColors;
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
