using System;
using System.Collections.Generic;
using App;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    public class UtilityTests
    {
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

        private static void CollectCorridors(BspNode node, List<Rect> corridors)
        {
            if (node == null)
                return;
            corridors.AddRange(node.GetCorridors());
            CollectCorridors(node.GetLeft(), corridors);
            CollectCorridors(node.GetRight(), corridors);
        }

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
            var stack = new Stack<(int, int)>();
            Rect first = leaves[0].GetRoom();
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
            Assert.Throws<ParseException>(() => new BspGenerator(1, 50, 50, 10, 5));
            Assert.Throws<ParseException>(() => new BspGenerator(1, 0, 50, 3, 5));
        }

        [Fact]
        public void HttpDateWithNamedOrNumericZoneParsesToTheSameInstant()
        {
            var expected = new DateTime(1994, 11, 6, 13, 49, 37, DateTimeKind.Utc);
            Assert.Equal(expected, HttpDateParser.ParseHttpDate("Sun, 06 Nov 1994 08:49:37 EST").ToUniversalTime());
            Assert.Equal(expected, HttpDateParser.ParseHttpDate("Sun, 06 Nov 1994 08:49:37 -0500").ToUniversalTime());
            Assert.Equal(expected, HttpDateParser.ParseHttpDate("Sun, 06 Nov 1994 15:49:37 +0200").ToUniversalTime());
            Assert.Equal(expected, HttpDateParser.ParseHttpDate("6 Nov 94 13:49:37 GMT (comment)").ToUniversalTime());
        }
    }
}
