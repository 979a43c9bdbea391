using System.Collections.Generic;
using ni.utils.math;
using UnityEngine;

namespace App
{
    /// <summary>
    ///     Represents a leaf in the <see href="http://www.roguebasin.com/index.php?title=BSP_Dungeon_generation">BSP</see>
    ///     tree.
    /// </summary>
    public class BspNode
    {
        /// <summary>
        /// Static counter shared by every tree and never reset, so ids keep rising across trees.
        /// </summary>
        private static int _idGenerator;
        private readonly Rect myRect;

        private readonly List<Rect> myCorridors = new List<Rect>();

        private readonly int myId;

        private BspNode myLeft;

        private FastRandom myRandom;

        private BspNode myRight;

        /// <summary>
        /// An x of -1 marks "no room yet". FindRoom tests for exactly this value.
        /// </summary>
        private Rect myRoom = new Rect(-1, -1, 0, 0);

        public BspNode(FastRandom random, Rect rect)
        {
            myRect = rect;
            myId = _idGenerator;
            _idGenerator++;
            myRandom = random;
        }

        public List<Rect> GetCorridors()
        {
            return myCorridors;
        }

        public BspNode GetLeft()
        {
            return myLeft;
        }

        public BspNode GetRight()
        {
            return myRight;
        }

        public Rect GetRect()
        {
            return myRect;
        }

        public Rect GetRoom()
        {
            return myRoom;
        }

        public int GetId()
        {
            return myId;
        }

        /// <summary>
        ///     check if the node is a leaf that can be split into two children
        /// </summary>
        /// <returns></returns>
        public bool IsLeaf()
        {
            return myLeft == null && myRight == null;
        }

        /// <summary>
        ///     split the current node into two sub-nodes
        /// </summary>
        /// <param name="minRoomSize"> the minimum size accepted for a node </param>
        /// <param name="maxRoomSize"> the maximum size accepted for a node </param>
        /// <returns></returns>
        public bool TrySplit(int minRoomSize, int maxRoomSize)
        {
            if (!IsLeaf()) // leaf check
            {
                return false;
            }

            bool vertical;
            // if the area's width is a lot higher that it's height, we'll split horizontally.
            // Otherwise we'll split vertically
            float widthRatio = myRect.width / myRect.height;
            float heightRatio = myRect.height / myRect.width;
            if (widthRatio > heightRatio && widthRatio >= 1.25)
            {
                vertical = false;
            }
            else if (widthRatio < heightRatio && heightRatio >= 1.25)
            {
                vertical = true;
            }
            else
            {
                // Areas whose sides differ by less than a 1.25 ratio pick the cut axis at random.
                vertical = myRandom.randomNormal(0, 100) > 50;
            }

            // check if the node size is not too small
            if (Mathf.Min(myRect.height, myRect.width) / 2 < minRoomSize)
            {
                return false;
            }

            if (vertical)
            {
                // split of the area vertically
                int ySplit = myRandom.randomNormal(minRoomSize, (int) (myRect.height - minRoomSize));
                // The two children tile the parent exactly, with no gap and no overlap.
                myLeft = new BspNode(myRandom, new Rect(myRect.x, myRect.y, myRect.width, ySplit));
                myRight = new BspNode(myRandom, new Rect(myRect.x, myRect.y + ySplit, myRect.width, myRect.height - ySplit));
            }
            else
            {
                // split of the area horizontally
                int xSplit = myRandom.randomNormal(minRoomSize, (int) (myRect.width - minRoomSize));
                myLeft = new BspNode(myRandom, new Rect(myRect.x, myRect.y, xSplit, myRect.height));
                myRight = new BspNode(myRandom, new Rect(myRect.x + xSplit, myRect.y, myRect.width - xSplit, myRect.height));
            }


            return true;
        }

        /// <summary>
        ///     create the corridors and room
        /// </summary>
        public void CreateRooms()
        {
            // Post-order: children get their rooms before ConnectRooms, which needs FindRoom to
            // return real rooms.
            if (myLeft != null)
            {
                myLeft.CreateRooms();
            }

            if (myRight != null)
            {
                myRight.CreateRooms();
            }

            if (myLeft != null && myRight != null)
            {
                ConnectRooms(myLeft, myRight);
            }

            if (IsLeaf())
            {
                //create one room. We find a random area between
                // 1/2 * rect.width and rect.width - 2
                int roomWidth = myRandom.randomNormal(Mathf.Max(1, (int) myRect.width / 2), Mathf.Max(1, (int) myRect.width - 2));
                int roomHeight = myRandom.randomNormal(Mathf.Max(1, (int) myRect.height / 2), Mathf.Max(1, (int) myRect.height - 2));

                // Leaves a one-cell margin where it fits. Example: width 10 and room 8 force
                // offset 1, so the room spans cells 1 to 8. A room as wide as the area gets offset
                // 0.
                int roomXOffset = myRandom.randomNormal(Mathf.Min(1, (int) myRect.width - roomWidth), Mathf.Max(Mathf.Min(1, (int) myRect.width - roomWidth), (int) myRect.width - roomWidth - 1));
                int roomYOffset = myRandom.randomNormal(Mathf.Min(1, (int) myRect.height - roomHeight), Mathf.Max(Mathf.Min(1, (int) myRect.height - roomHeight), (int) myRect.height - roomHeight - 1));
                // The offsets are relative to this node, so the room is shifted into absolute map
                // coordinates.
                myRoom = new Rect(myRect.x + roomXOffset, myRect.y + roomYOffset, roomWidth, roomHeight);
            }
        }

        /// <summary>
        ///     Finds the nearest rooms of the two node and create corridors
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        public void ConnectRooms(BspNode left, BspNode right)
        {
            // Find a corridor between 2 nodes
            Rect leftCorridorBase = left.FindRoom();
            // The corridors are stored on this parent node, not on the children. Each side uses
            // the first room its subtree yields.
            Rect rightCorridorBase = right.FindRoom();

            // random point in one room and another random point in another room
            Vector2
                first = new Vector2(
                    myRandom.randomNormal(Mathf.Min((int) leftCorridorBase.x + 1, (int) leftCorridorBase.xMax - 1), (int) leftCorridorBase.xMax - 1),
                    myRandom.randomNormal(Mathf.Min((int) leftCorridorBase.y + 1, (int) leftCorridorBase.yMax - 1), (int) leftCorridorBase.yMax - 1)),
                second = new Vector2(
                    myRandom.randomNormal(Mathf.Min((int) rightCorridorBase.x + 1, (int) rightCorridorBase.xMax - 1), (int) rightCorridorBase.xMax - 1),
                    myRandom.randomNormal(Mathf.Min((int) rightCorridorBase.y + 1, (int) rightCorridorBase.yMax - 1), (int) rightCorridorBase.yMax - 1));

            // After the swap first.x <= second.x, so differenceX is never positive.
            if (first.x > second.x) // order coordinates
            {
                Vector2 swap = first;
                first = second;
                second = swap;
            }

            int differenceX = (int) (first.x - second.x);
            int differenceY = (int) (first.y - second.y);

            // The horizontal piece is |differenceX| + 1 wide so it covers both end columns.
            if (differenceX != 0)
            {
                // line not flat
                if (myRandom.randomNormal(0, 100) > 50)
                {
                    // horizontal corridor
                    myCorridors.Add(new Rect(first.x, first.y, Mathf.Abs(differenceX) + 1, 1));
                    // vertical corridor
                    if (differenceY < 0)
                    {
                        myCorridors.Add(new Rect(second.x, first.y, 1, Mathf.Abs(differenceY)));
                    }
                    else
                    {
                        myCorridors.Add(new Rect(second.x, first.y, 1, -Mathf.Abs(differenceY)));
                    }
                }
                else
                {
                    // vertical corridor
                    if (differenceY < 0)
                    {
                        myCorridors.Add(new Rect(first.x, first.y, 1, Mathf.Abs(differenceY)));
                    }
                    else
                    {
                        myCorridors.Add(new Rect(first.x, second.y, 1, Mathf.Abs(differenceY)));
                    }

                    // horizontal corridor
                    myCorridors.Add(new Rect(first.x, second.y, Mathf.Abs(differenceX) + 1, 1));
                }
            }
            else
            {
                // line flat (or column)
                if (differenceY < 0)
                {
                    // The run starts at the point with the smaller y and extends upward by
                    // |differenceY|.
                    myCorridors.Add(new Rect((int) first.x, (int) first.y, 1, Mathf.Abs(differenceY)));
                }
                else
                {
                    myCorridors.Add(new Rect((int) second.x, (int) second.y, 1, Mathf.Abs(differenceY)));
                }
            }
        }

        /// <summary>
        ///     returns the room in the sub-tree of the node
        /// </summary>
        public Rect FindRoom()
        {
            // A leaf returns its room even if it still holds the -1 marker. Parents skip such
            // results and try the next subtree.
            if (IsLeaf())
            {
                return myRoom;
            }

            // recursive search
            if (myLeft != null)
            {
                Rect leftMost = myLeft.FindRoom();
                if (leftMost.x != -1)
                {
                    return leftMost;
                }
            }

            if (myRight != null)
            {
                Rect rightMost = myRight.FindRoom();
                if (rightMost.x != -1)
                {
                    return rightMost;
                }
            }

            // A zero rect at the origin when neither subtree gave a room. After CreateRooms every
            // leaf has a room.
            return new Rect();
        }
    }
}
