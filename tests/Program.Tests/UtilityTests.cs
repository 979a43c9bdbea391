/*
 * Covers several standalone utilities: the BSP map generator, the HTTP date parser, the atlas
 * builder, the triangle grid mesh and the screen mode switch. The BSP test walks the node tree to
 * gather leaf rooms and corridor rectangles, paints them onto a cell grid and flood-fills from the
 * first room to prove every room is connected. The atlas test builds a throwaway resource folder
 * under the temporary directory and works from there, restoring the current directory afterwards
 * because other tests read game data relative to the repository root.
 */
using System;
using System.Collections.Generic;
using System.IO;
using App;
using EditorEvents2;
using ni.game.based.grid;
using ni.serialization;
using ni.utils.str;
using StbImageSharp;
using Tweening;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    public class UtilityTests
    {
        /// <summary>
        /// Leaves are the nodes without children; inner nodes are descended left first, so leaves
        /// come out in left-to-right order.
        /// </summary>
        private static void CollectLeaves(BspNode node, List<BspNode> leaves)
        {
            if (node.IsLeaf())
            {
                leaves.Add(node);
                return;
            }
            CollectLeaves(node.GetLeft(), leaves);
            CollectLeaves(node.GetRight(), leaves);
        }

        /// <summary>
        /// Corridors are taken from every node, inner ones included; the null check ends the
        /// recursion below the leaves.
        /// </summary>
        private static void CollectCorridors(BspNode node, List<Rect> corridors)
        {
            if (node == null)
                return;
            corridors.AddRange(node.GetCorridors());
            CollectCorridors(node.GetLeft(), corridors);
            CollectCorridors(node.GetRight(), corridors);
        }

        /// <summary>
        /// Rects may have negative width or height, so the corners are reordered first; cells are
        /// truncated to whole numbers and marked half-open, so a rect from x 2 to 5 marks columns
        /// 2, 3 and 4.
        /// </summary>
        private static void Mark(bool[,] cells, Rect r)
        {
            int x0 = (int)Math.Min(r.xMin, r.xMax), x1 = (int)Math.Max(r.xMin, r.xMax);
            int y0 = (int)Math.Min(r.yMin, r.yMax), y1 = (int)Math.Max(r.yMin, r.yMax);
            for (int x = x0; x < x1; x++)
                for (int y = y0; y < y1; y++)
                    cells[x, y] = true;
        }

        [Fact]
        public void BspMapHasItsRoomsInsideTheBoundsJoinedByCorridors()
        {
            const int width = 80, height = 60;
            BspNode root = new BspGenerator(1234, width, height, 6, 16).Generate();
            var leaves = new List<BspNode>();
            CollectLeaves(root, leaves);
            Assert.True(leaves.Count > 4);

            var cells = new bool[width, height];
            foreach (BspNode leaf in leaves)
            {
                Rect node = leaf.GetRect(), room = leaf.GetRoom();
                Assert.True(room.width > 0 && room.height > 0);
                // Each room must lie within its node's rectangle and every node within the map,
                // which also keeps Mark's indices inside the cell array.
                Assert.True(room.xMin >= node.xMin && room.xMax <= node.xMax && room.yMin >= node.yMin && room.yMax <= node.yMax);
                Assert.True(node.xMin >= 0 && node.xMax <= width && node.yMin >= 0 && node.yMax <= height);
                Mark(cells, room);
            }
            var corridors = new List<Rect>();
            CollectCorridors(root, corridors);
            foreach (Rect corridor in corridors)
                Mark(cells, corridor);

            // every room is reached from the first one through rooms and corridors
            var seen = new bool[width, height];
            // An explicit stack keeps the fill over up to 4800 cells off the call stack;
            // out-of-map, already seen and unmarked cells are skipped when popped.
            var stack = new Stack<(int, int)>();
            Rect first = leaves[0].GetRoom();
            // The fill starts at the first room's minimum corner, which Mark has painted because
            // rooms have positive size.
            stack.Push(((int)first.x, (int)first.y));
            while (stack.Count > 0)
            {
                var (x, y) = stack.Pop();
                if (x < 0 || y < 0 || x >= width || y >= height || seen[x, y] || !cells[x, y])
                    continue;
                seen[x, y] = true;
                stack.Push((x + 1, y));
                stack.Push((x - 1, y));
                stack.Push((x, y + 1));
                stack.Push((x, y - 1));
            }
            foreach (BspNode leaf in leaves)
                Assert.True(seen[(int)leaf.GetRoom().x, (int)leaf.GetRoom().y]);
        }

        [Fact]
        public void BspGeneratorRefusesRoomSizesOutOfOrder()
        {
            // Out-of-order room sizes (10 then 5) and a zero width are both refused with
            // ParseException at construction.
            Assert.Throws<ParseException>(() => new BspGenerator(1, 50, 50, 10, 5));
            Assert.Throws<ParseException>(() => new BspGenerator(1, 0, 50, 3, 5));
        }

        [Fact]
        public void HttpDateWithNamedOrNumericZoneParsesToTheSameInstant()
        {
            var expected = new DateTime(1994, 11, 6, 13, 49, 37, DateTimeKind.Utc);
            // All four forms name one instant: 08:49:37 at EST or -0500 plus five hours, and
            // 15:49:37 at +0200 minus two, both give 13:49:37 UTC; the last has no weekday, a
            // two-digit year read as 1994 and a trailing comment.
            Assert.Equal(expected, HttpDateParser.ParseHttpDate("Sun, 06 Nov 1994 08:49:37 EST").ToUniversalTime());
            Assert.Equal(expected, HttpDateParser.ParseHttpDate("Sun, 06 Nov 1994 08:49:37 -0500").ToUniversalTime());
            Assert.Equal(expected, HttpDateParser.ParseHttpDate("Sun, 06 Nov 1994 15:49:37 +0200").ToUniversalTime());
            Assert.Equal(expected, HttpDateParser.ParseHttpDate("6 Nov 94 13:49:37 GMT (comment)").ToUniversalTime());
        }

        [Fact]
        public void AtlasBuilderPacksAFoldersImagesAndWritesWhereEachLies()
        {
            // the locale and the settings are read from the game's data, as at boot
            GameContext.locale.LoadLocale(Str.create("en"));
            // Both are read while the current directory is still the repository root, before the
            // switch to the temporary folder.
            _ = GameSettings.SourceFolder;
            string root = Directory.GetCurrentDirectory();
            string folder = Path.Combine(Path.GetTempPath(), "atlas-" + Path.GetRandomFileName());
            // The folder mirrors the game's Resources tree under a unique atlas name; blue goes
            // into a subfolder to show that subfolders are included.
            string icons = "Assets/Resources/Common/Atlas" + Path.GetFileName(folder) + "/icons";
            Directory.CreateDirectory(Path.Combine(folder, icons, "small"));
            Directory.CreateDirectory(Path.Combine(folder, "out"));
            Directory.SetCurrentDirectory(folder);
            try
            {
                // more than the atlas holds: all are scaled down alike
                var images = new Dictionary<string, (Color color, int w, int h)>
                    { ["red"] = (Color.red, 2, 2), ["blue"] = (Color.blue, 4, 2), ["green"] = (Color.green, 1026, 2) };
                foreach (var (name, (color, w, h)) in images)
                {
                    var image = new Texture2D(w, h);
                    for (int x = 0; x < w; x++)
                        image.SetPixel(x, 0, color);
                    File.WriteAllBytes(icons + (name == "blue" ? "/small/" : "/") + name + ".png", image.EncodeToPNG());
                }
                var builder = new AtlasBuilder();
                builder.AddFolder(icons);
                builder.ProcessFolders();
                builder.BuildAtlas("out", "sandbox");

                ImageResult atlas = ImageResult.FromMemory(File.ReadAllBytes("out/sandbox.png"), ColorComponents.RedGreenBlueAlpha);
                // Besides the atlas image the builder writes a JSON file whose uv array has one
                // entry per image: its name n and its x, y, w and h as fractions of the atlas.
                JsonSerializer.Array uv = JsonSerializer.create("out/sandbox.txt").getArray("uv");
                Assert.Equal(3, uv.size());
                for (int i = 0; i < uv.size(); i++)
                {
                    JsonSerializer item = uv.getItem(i);
                    var (color, w, h) = images[item.getString("n")];
                    Color32 expected = color;
                    float u = item.getFloat("x"), v = item.getFloat("y"), du = item.getFloat("w"), dv = item.getFloat("h");
                    // PNG rows run from the top while v counts from the bottom, so the row is
                    // flipped; on a 256 by 256 atlas, v 0.5 becomes row 255 - 128 = 127.
                    int x = (int)(u * atlas.Width), y = atlas.Height - 1 - (int)(v * atlas.Height);
                    Assert.Equal(new[] { expected.r, expected.g, expected.b, expected.a }, atlas.Data[((y * atlas.Width + x) * 4)..((y * atlas.Width + x) * 4 + 4)]);
                    // Each rectangle must lie inside the unit square and keep its image's aspect
                    // ratio, green's 1026 / 2 = 513 included, even after scaling down.
                    Assert.True(u >= 0 && v >= 0 && u + du <= 1 && v + dv <= 1);
                    Assert.Equal((float)w / h, du / dv);
                }
                // The builder also generates an enum source somewhere below the current folder;
                // blue is listed by its file name alone, without the small subfolder.
                string code = File.ReadAllText(Directory.GetFiles(".", "SandboxAtlasEnum.cs", SearchOption.AllDirectories)[0]);
                Assert.Contains("\t\tred,", code);
                Assert.Contains("if ( value == \"blue\" ) {", code);
            }
            finally
            {
                // The directory is restored before deleting, so the folder is no longer in use and
                // later tests read data from the repository root.
                Directory.SetCurrentDirectory(root);
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void TriangleGridCoversItsPatchWithEquilateralUpFacingTrianglesAtTheMapsHeights()
        {
            const int dim = 8, pointsX = 4, pointsZ = 5;
            var elevation = new float[dim * dim];
            for (int i = 0; i < elevation.Length; i++)
                elevation[i] = i / 1000f;
            var grid = new TrianglesGridMeshWithHeights();
            grid.buildMesh(pointsX, pointsZ, 2f, 3, 1, elevation, dim);
            Mesh mesh = grid.getMesh();
            Vector3[] vertices = mesh.vertices;
            int[] triangles = mesh.triangles;
            Assert.Equal(pointsX * pointsZ, vertices.Length);
            // Vertex pointsX + 1 = 5 expects height ((1+1)*8 + 3+1) * 0.2 = 4, which is sample 20
            // (0.02) times 200.
            Assert.Equal(((1 + 1) * dim + 3 + 1) * 0.2f, vertices[pointsX + 1].y, 4);

            var seen = new HashSet<(int, int, int)>();
            for (int t = 0; t < triangles.Length; t += 3)
            {
                Vector3 a = vertices[triangles[t]], b = vertices[triangles[t + 1]], c = vertices[triangles[t + 2]];
                foreach (var (p, q) in new[] { (a, b), (b, c), (c, a) })
                    Assert.Equal(2f, new Vector2(p.x - q.x, p.z - q.z).magnitude, 3);
                Assert.True(Vector3.Cross(b - a, c - a).y > 0);
                var corners = new List<int> { triangles[t], triangles[t + 1], triangles[t + 2] };
                corners.Sort();
                // Sorting the corners makes a triangle's key independent of its winding, so a
                // duplicate fails the Add; 4 by 5 points give 2 * 3 * 4 = 24 triangles.
                Assert.True(seen.Add((corners[0], corners[1], corners[2])));
            }
            Assert.Equal(2 * (pointsX - 1) * (pointsZ - 1), seen.Count);
        }

        [Fact]
        public void ScreenModeSwitchesAfterSomeFramesBetweenWindowAndFullScreen()
        {
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
            var host = new GameObject("boot");
            // A main camera and a boot manager are put in place for the switch and removed in
            // finally.
            GameContext.setBootManager(host.AddComponent<rescueteam.RescueTeamBootManager>());
            int switched = 0;
            var holder = GameContext.eventRouter.registerListener<GameEventOne>(e => switched++);
            float start = GameTime.RealtimeSinceStartup();
            var sizes = new List<(int, int, bool)>();
            try
            {
                foreach (bool fullscreen in new[] { false, true })
                {
                    GameContext.screenManager.ApplyScreenMode(fullscreen);
                    // The mode takes effect over later frames: twenty steps of 0.02 s, 0.4 s in
                    // all, let the job processor finish it before the size is read.
                    for (int i = 0; i < 20; i++)
                    {
                        start += 0.02f;
                        GameTime.UpdateDeltaTime(start);
                        GameContext.jobProcessor.Update();
                    }
                    sizes.Add((Screen.width, Screen.height, Screen.fullScreen));
                }
                // This third call, with a second argument of true, raises its event although no
                // frames follow, giving three events in all.
                GameContext.screenManager.ApplyScreenMode(true, true);
            }
            finally
            {
                holder.unlisten();
                GameContext.setBootManager(null);
                UnityEngine.Object.DestroyImmediate(host);
                UnityEngine.Object.DestroyImmediate(camera);
                // The resolution is set back to 1920 by 1080 windowed so later tests start from
                // the same screen.
                Screen.SetResolution(1920, 1080, false);
            }
            Assert.Equal(new[] { (1745, 981, false), (1920, 1080, true) }, sizes);
            Assert.Equal(3, switched);
        }
    }
}
