using EditorEvents;
using ni.animation;
using ni.animation.mesh;
using ni.game.based;
using ni.serialization;
using ni.utils.material;
using ni.utils.str;
using UnityEngine;

namespace ni.ui
{
    /// <summary>
    ///     A picture cut into size_x by size_y parts (corners, edges, middle) that stretches to any size: the
    ///     parts' widths and heights (myWidths[1..size_x], myHeights[1..size_y]) set its size, while each part
    ///     shows its cell of the texture (between myUVX[i - 1] and myUVX[i], and myUVY downwards from the top).
    ///     Its top-left corner lies at its position.
    /// </summary>
    public class Multiline : BaseObject
    {
        public int size_x = 3;
        public int size_y = 3;
        public float[] myWidths = new float[4];
        public float[] myHeights = new float[4];
        public float[] myUVX = { 0f, 1f / 3f, 2f / 3f, 1f };
        public float[] myUVY = { 0f, 1f / 3f, 2f / 3f, 1f };
        /// <summary>The cells as parts of an animator frame's picture (setTextureFromFrame).</summary>
        public float[] myUVXOriginal;
        public float[] myUVYOriginal;

        private Mesh myMesh;

        protected override void onBaseObjectConstructed(ForwardingEntity thisEntity)
        {
            myMesh = new Mesh();
            gameObject.AddComponent<MeshFilter>().mesh = myMesh;
            initializeRendererHolder();
            rendererHolder.allocMaterial("multiline", MaterialUtils.shaderHSBA);
        }

        /// <summary>Shows the texture at the path (under Resources/Common), blank when there is none.</summary>
        public void setTexture(Str path)
        {
            Texture texture = Resources.Load<Texture>("Common/" + path.String);
            rendererHolder.setTexture(texture != null ? texture : new Texture2D(1, 1));
            rendererHolder.updateShader();
        }

        /// <summary>Shows the atlas of an animator object, the cells (myUVXOriginal, myUVYOriginal) cut from one of its frames.</summary>
        public void setTextureFromFrame(Str resName, Str sequence, int frameIndex)
        {
            JsonSerializer objectJson = AnimatorRegistry.getJson(resName);
            Frame frame = AnimatorRegistry.readFrame(AnimatorRegistry.getSequenceSerializer(objectJson, sequence).getArray("frames"), frameIndex);
            setTexture(objectJson.getStr("atlas"));
            cutFrame(frame, myUVXOriginal, myUVYOriginal, out myUVX, out myUVY);
        }

        /// <summary>The texture coordinates of cells given as parts of a frame's picture (across, and down from its top).</summary>
        public static void cutFrame(Frame frame, float[] partsX, float[] partsY, out float[] uvx, out float[] uvy)
        {
            uvx = new float[partsX.Length];
            uvy = new float[partsY.Length];
            for (int i = 0; i < uvx.Length; i++)
            {
                uvx[i] = frame.myUV.x + partsX[i] * frame.myUVSize.x;
            }
            for (int j = 0; j < uvy.Length; j++)
            {
                uvy[j] = 1f - frame.myUV.y - frame.myUVSize.y + partsY[j] * frame.myUVSize.y;
            }
        }

        public float getPartWidth(int part)
        {
            return myWidths[part];
        }

        public void setPartWidth(int part, float width)
        {
            myWidths[part] = width;
        }

        public void setPartHeight(int part, float height)
        {
            myHeights[part] = height;
        }

        public override float getWindowWidth()
        {
            return sum(myWidths, size_x);
        }

        public override float getWindowHeight()
        {
            return sum(myHeights, size_y);
        }

        /// <summary>Stretches the middle column to make the picture that wide.</summary>
        public override void setWindowWidth(float width)
        {
            int middle = size_x / 2 + 1;
            myWidths[middle] = Mathf.Max(0f, width - getWindowWidth() + myWidths[middle]);
            buildMesh();
        }

        /// <summary>Stretches the middle row to make the picture that high.</summary>
        public override void setWindowHeight(float height)
        {
            int middle = size_y / 2 + 1;
            myHeights[middle] = Mathf.Max(0f, height - getWindowHeight() + myHeights[middle]);
            buildMesh();
        }

        /// <summary>The sizes of parts 1 to count.</summary>
        internal static float sum(float[] sizes, int count)
        {
            float total = 0f;
            for (int i = 1; i <= count; i++)
            {
                total += sizes[i];
            }
            return total;
        }

        public void buildMesh()
        {
            buildMesh(myMesh, size_x, size_y, myWidths, myHeights, myUVX, myUVY);
        }

        /// <summary>Makes the mesh: a quad per part, from the top-left corner rightwards and downwards.</summary>
        public static void buildMesh(Mesh mesh, int sizeX, int sizeY, float[] widths, float[] heights, float[] uvx, float[] uvy)
        {
            var vertices = new Vector3[sizeX * sizeY * 4];
            var uv = new Vector2[vertices.Length];
            var triangles = new int[sizeX * sizeY * 6];
            float top = 0f;
            for (int row = 1, quad = 0; row <= sizeY; row++)
            {
                float left = 0f;
                for (int column = 1; column <= sizeX; column++, quad++)
                {
                    int v = quad * 4;
                    float right = left + widths[column];
                    float bottom = top - heights[row];
                    vertices[v] = new Vector3(left, bottom, 0f);
                    vertices[v + 1] = new Vector3(left, top, 0f);
                    vertices[v + 2] = new Vector3(right, top, 0f);
                    vertices[v + 3] = new Vector3(right, bottom, 0f);
                    uv[v] = new Vector2(uvx[column - 1], 1f - uvy[row]);
                    uv[v + 1] = new Vector2(uvx[column - 1], 1f - uvy[row - 1]);
                    uv[v + 2] = new Vector2(uvx[column], 1f - uvy[row - 1]);
                    uv[v + 3] = new Vector2(uvx[column], 1f - uvy[row]);
                    int t = quad * 6;
                    triangles[t] = v;
                    triangles[t + 1] = v + 1;
                    triangles[t + 2] = v + 2;
                    triangles[t + 3] = v;
                    triangles[t + 4] = v + 2;
                    triangles[t + 5] = v + 3;
                    left = right;
                }
                top -= heights[row];
            }
            mesh.Clear();
            mesh.vertices = vertices;
            mesh.uv = uv;
            mesh.triangles = triangles;
            mesh.RecalculateBounds();
        }

        protected override void onApplyModifications()
        {
            buildMesh();
        }

        protected override void _unSerializeImpl(JsonSerializer serializer, bool callOnCreate)
        {
            base._unSerializeImpl(serializer, false);
            size_x = serializer.getInt("size_x", size_x);
            size_y = serializer.getInt("size_y", size_y);
            myWidths = readFloats(serializer, "myWidths", myWidths);
            myHeights = readFloats(serializer, "myHeights", myHeights);
            myUVX = readFloats(serializer, "myUVX", myUVX);
            myUVY = readFloats(serializer, "myUVY", myUVY);
            Str texture = serializer.getStr("texture");
            if (!Str.isNullOrEmpty(texture))
            {
                setTexture(texture);
            }
            buildMesh();
            if (callOnCreate)
            {
                onCreated();
            }
        }

        /// <summary>A list of numbers of the data, or the default when it has none.</summary>
        public static float[] readFloats(JsonSerializer serializer, string key, float[] defaultValue)
        {
            JsonSerializer.Array array = serializer.getArray(key);
            if (array == null)
            {
                return defaultValue;
            }
            var values = new float[array.size()];
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = (float)array.getNode(i);
            }
            return values;
        }
    }
}
