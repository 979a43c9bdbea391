using ni.utils.math;
using UnityEngine;

namespace App
{
    /// <summary>
    ///     Represents a map based on <see href="http://www.roguebasin.com/index.php?title=BSP_Dungeon_generation">BSP</see>
    ///     tree.
    /// </summary>
    public class BspGenerator
    {
        // height of the tree
        private readonly int myHeight;

        // minimum room size
        private readonly int myMinRoomSize;

        // Max size of a node/room is not dependent of the height of a node
        private readonly int myMaxRoomSize;

        /// <summary>
        /// One generator shared by every node, so the same seed gives the same tree only if the
        /// order of random calls stays the same.
        /// </summary>
        private readonly FastRandom myRandom;

        // width of the tree
        private readonly int myWidth;

        private BspNode myRootBspTree;

        /// <summary>
        ///     Builds a new bsp tree generator
        /// </summary>
        /// <param name="seed">the seed value for pseudo-random generation</param>
        /// <param name="width"> width of the allocated space </param>
        /// <param name="height"> height of the allocated space </param>
        /// <param name="minRoomSize">minimum width and height of a room</param>
        /// <param name="maxRoomSize">maximum width and height of a room</param>
        public BspGenerator(int seed, int width, int height, int minRoomSize, int maxRoomSize)
        {
            // Invalid sizes throw ParseException here, so a generator with unusable bounds is
            // never built.
            if (width <= 0)
            {
                throw new ParseException("width must be positive");
            }

            if (height <= 0)
            {
                throw new ParseException("height must be positive");
            }

            if (minRoomSize <= 0)
            {
                throw new ParseException("minRoomSize must be positive");
            }

            if (maxRoomSize <= 0)
            {
                throw new ParseException("maxRoomSize must be positive");
            }

            // Equal bounds are allowed. A larger minimum would leave no legal room size.
            if (minRoomSize > maxRoomSize)
            {
                throw new ParseException("minRoomSize must be less or equal to maxRoomSize");
            }

            myWidth = width;
            myHeight = height;
            myMinRoomSize = minRoomSize;
            myMaxRoomSize = maxRoomSize;

            // Seeding here, not in Generate, means a second Generate call continues the sequence
            // and builds a different tree.
            myRandom = new FastRandom();
            myRandom.setSeed(seed);
        }

        /// <summary>
        ///     Generates bsp tree according to the object's properties
        /// </summary>
        /// <returns>a bsp tree</returns>
        public BspNode Generate()
        {
            // Each call replaces the previous tree. The root covers (0, 0) to (width, height).
            myRootBspTree = new BspNode(myRandom, new Rect(0f, 0f, myWidth, myHeight));
            SplitRecursively(myRootBspTree);

            // Must run after all splitting, because rooms are only made in the nodes that are
            // still leaves.
            myRootBspTree.CreateRooms();

            return myRootBspTree;
        }

        private void SplitRecursively(BspNode node)
        {
            // only leaves can be split into two children
            if (node.IsLeaf())
            {
                // a node small enough to be a room may randomly stay unsplit,
                // a node bigger than maxRoomSize is always split
                if (node.GetRect().width <= myMaxRoomSize && node.GetRect().height <= myMaxRoomSize && myRandom.randomNormal(0, 100) <= 25)
                {
                    return;
                }

                // is it possible to split this node ?
                if (!node.TrySplit(myMinRoomSize, myMaxRoomSize))
                {
                    // no. Too small.
                    return;
                }

                // ok, we have two children. Let's split them as well
                SplitRecursively(node.GetLeft());
                // Recursion depth grows with the number of splits. Each split leaves both children
                // at least minRoomSize along the cut axis.
                SplitRecursively(node.GetRight());
            }
        }
    }
}
