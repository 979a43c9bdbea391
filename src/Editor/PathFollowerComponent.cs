/*
 * Holds the state for moving an entity along checkpoints: the checkpoint positions, the current
 * checkpoint index, a following flag, a finish spot, and callbacks for "at place" and "finish".
 * Reset clears all of these.
 */
using System.Collections.Generic;
using App;
using Audio;
using EditorEvents;
using ni.game.spots;
using UnityEngine;

namespace Editor
{
    public class PathFollowerComponent : ComponentKey
    {
        #region Variables

        public readonly List<Vector3> myCheckpoints = new List<Vector3>();
        public bool isFollowing;
        public int myCurrentCheckpoint;
        private SpotNode myFinishSpot;

        public BoolFunc myAtPlace;
        public ActionCallback onFinish;
        public static readonly int index = ComponentMetaRegistry.Register(typeof(PathFollowerComponent)).GetIndex();
        #endregion

        public SpotNode FinishSpot
        {
            get
            {
                return myFinishSpot;
            }
            set
            {
                // A terminator node cannot be a finish spot, and setting one throws LoadException.
                if (value.isTerminator())
                {
                    throw new LoadException("SpotNode must be not terminator");
                }

                myFinishSpot = value;
            }
        }

        public override void Reset()
        {
            myAtPlace = null;
            onFinish = null;
            myFinishSpot = null;
            isFollowing = false;
            myCurrentCheckpoint = 0;
            myCheckpoints.Clear();
        }

        /// <summary>
        /// Nothing is done on release; the fields are cleared only by Reset.
        /// </summary>
        public override void OnRelease()
        {
        }
    }
}
