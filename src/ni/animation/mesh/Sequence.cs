/*
 * Holds one mesh animation sequence: its frames, FPS and speed factor, a list of key frames, and
 * links to related sequences and end-of-animation callbacks. Every link and callback setter also
 * writes its value into each non-null Sequence in myCameras, so camera copies follow the sequence
 * they belong to. Key frames are looked up by frame number, by part object or by part name, and
 * matches are appended to a list the caller supplies. Removing key frames re-sorts the remaining
 * ones by frame and resets each of them.
 */
using UnityEngine;
using Collections;
using Audio;

namespace ni.animation.mesh
{
    public class Sequence
    {

        public ni.utils.str.Str mainSequenceName
        {
            get
            {
                return myMainSequenceName;
            }
            set
            {
                // Assigns the camera's backing field directly, so the name reaches only the direct
                // cameras and not any cameras those cameras hold.
                myMainSequenceName = value;
                if (myCameras != null)
                {
                    int size = myCameras.size();

                    for (int i = 0; i < size; i++)
                    {
                        if (myCameras.get(i) != null)
                        {
                            myCameras.get(i).myMainSequenceName = value;
                        }
                    }
                }
            }
        }

        public Sequence mainSequence
        {
            get
            {
                return myMainSequence;
            }
            set
            {
                // Like mainSequenceName, this writes the cameras' field rather than their
                // property, so it goes only one level deep.
                myMainSequence = value;
                if (myCameras != null)
                {
                    int size = myCameras.size();

                    for (int i = 0; i < size; i++)
                    {
                        if (myCameras.get(i) != null)
                        {
                            myCameras.get(i).myMainSequence = value;
                        }
                    }
                }
            }
        }

        public Sequence newSequence
        {
            get
            {
                return myNewSequence;
            }
            set
            {
                // Unlike the two main-sequence setters, this assigns through each camera's
                // property, so the value also cascades into that camera's own myCameras.
                myNewSequence = value;
                if (myCameras != null)
                {
                    int size = myCameras.size();

                    for (int i = 0; i < size; i++)
                    {
                        if (myCameras.get(i) != null)
                        {
                            myCameras.get(i).newSequence = value;
                        }
                    }
                }
            }
        }

        public Sequence delSequence
        {
            get
            {
                return myDelSequence;
            }
            set
            {
                // Assigned through the camera's property, so nested camera lists are updated as
                // well.
                myDelSequence = value;
                if (myCameras != null)
                {
                    int size = myCameras.size();

                    for (int i = 0; i < size; i++)
                    {
                        if (myCameras.get(i) != null)
                        {
                            myCameras.get(i).delSequence = value;
                        }
                    }
                }
            }
        }

        public Sequence inSequence
        {
            get
            {
                return myInSequence;
            }
            set
            {
                // Assigned through the camera's property, so nested camera lists are updated as
                // well.
                myInSequence = value;
                if (myCameras != null)
                {
                    int size = myCameras.size();

                    for (int i = 0; i < size; i++)
                    {
                        if (myCameras.get(i) != null)
                        {
                            myCameras.get(i).inSequence = value;
                        }
                    }
                }
            }
        }

        public Sequence outSequence
        {
            get
            {
                return myOutSequence;
            }
            set
            {
                // Assigned through the camera's property, so nested camera lists are updated as
                // well.
                myOutSequence = value;
                if (myCameras != null)
                {
                    int size = myCameras.size();

                    for (int i = 0; i < size; i++)
                    {
                        if (myCameras.get(i) != null)
                        {
                            myCameras.get(i).outSequence = value;
                        }
                    }
                }
            }
        }

        public ActionCallback endOfAnimationHook
        {
            get
            {
                return myEndOfAnimationHook;
            }
            set
            {
                // The same callback instance is shared by this sequence and all of its cameras,
                // down through nested camera lists.
                myEndOfAnimationHook = value;
                if (myCameras != null)
                {
                    int size = myCameras.size();

                    for (int i = 0; i < size; i++)
                    {
                        if (myCameras.get(i) != null)
                        {
                            myCameras.get(i).endOfAnimationHook = value;
                        }
                    }
                }
            }
        }

        public BoolFunc _sys_endOfAnimationDelegate
        {
            get
            {
                return myEndOfAnimation;
            }
            set
            {
                // Stored in myEndOfAnimation and pushed through each camera's property, so nested
                // cameras receive the same delegate.
                myEndOfAnimation = value;
                if (myCameras != null)
                {
                    int size = myCameras.size();

                    for (int i = 0; i < size; i++)
                    {
                        if (myCameras.get(i) != null)
                        {
                            myCameras.get(i)._sys_endOfAnimationDelegate = value;
                        }
                    }
                }
            }
        }

        public bool isOriginalSequence;
        public bool isFlippedSequence;
        public int myIndex;
        public float myFPS;
        public int myCopyCamera = -1;
        public float mySpeedCoeff = 1f;
        public Frame[] myFrames;
        public ActionList<Sequence> myCameras;
        private Sequence myInSequence;
        private Sequence myOutSequence;
        private Sequence myNewSequence;
        private Sequence myDelSequence;
        private BoolFunc myEndOfAnimation;
        private ActionCallback myEndOfAnimationHook;

        /// <summary>
        /// Kept sorted by frame number after removeKeyFrames; the lookup methods scan the whole
        /// list and do not rely on that order.
        /// </summary>
        public ActionList<KeyFrame> myKeyFrames;

        /// <summary>
        /// Returns 0 when there are no key frames; otherwise it scans for the largest myFrame, so
        /// frames 3, 10 and 7 give 10.
        /// </summary>
        public int getLastKeyFrameIndex()
        {
            if (myKeyFrames == null || myKeyFrames.size() == 0)
            {
                return 0;
            }

            int max = -1;
            int size = myKeyFrames.size();

            for (int i = 0; i < size; i++)
            {
                KeyFrame keyFrame = myKeyFrames.get(i);

                if (keyFrame.myFrame > max)
                {
                    max = keyFrame.myFrame;
                }
            }

            return max;
        }

        /// <summary>
        /// One comparer instance shared by all sequences for sorting key frames.
        /// </summary>
        static private readonly KeyFrameIndexComparator myKeyFrameIndexComparator = new KeyFrameIndexComparator();

        public void removeKeyFrames(int frameIndex)
        {
            if (myKeyFrames == null || myKeyFrames.size() == 0)
            {
                return;
            }

            int size = myKeyFrames.size();

            // Walks backwards so removeAt does not shift entries that have not been checked yet;
            // going forwards would skip the element after each removal.
            for (int i = size - 1; i >= 0; i--)
            {
                KeyFrame keyFrame = myKeyFrames.get(i);

                if (keyFrame.myFrame == frameIndex)
                {
                    myKeyFrames.removeAt(i);
                }
            }

            // Sorting and resetting run only when key frames exist, because of the early return
            // above, and they run even if nothing matched frameIndex.
            myKeyFrames.sort(myKeyFrameIndexComparator);
            _resetKeyFrames();
        }

        /// <summary>
        /// Appends every key frame on frameIndex to keyFrames without clearing it first; keyFrames
        /// must be non-null whenever this sequence has key frames.
        /// </summary>
        public void loadKeyFrames(int frameIndex, ActionList<KeyFrame> keyFrames)
        {
            if (myKeyFrames == null || myKeyFrames.size() == 0)
            {
                return;
            }

            int size = myKeyFrames.size();

            for (int i = 0; i < size; i++)
            {
                KeyFrame keyFrame = myKeyFrames.get(i);

                if (keyFrame.myFrame == frameIndex)
                {
                    keyFrames.add(keyFrame);
                }
            }
        }

        /// <summary>
        /// Matches by reference identity of the part object.
        /// </summary>
        public void loadKeyFrames(ni.game.based.BaseObject part, ActionList<KeyFrame> keyFrames)
        {
            if (myKeyFrames == null || myKeyFrames.size() == 0)
            {
                return;
            }

            int size = myKeyFrames.size();

            for (int i = 0; i < size; i++)
            {
                KeyFrame keyFrame = myKeyFrames.get(i);

                if (keyFrame.myPart == part)
                {
                    keyFrames.add(keyFrame);
                }
            }
        }

        /// <summary>
        /// Both conditions must hold: the same part object and the same frame.
        /// </summary>
        public void loadKeyFrames(int frameIndex, ni.game.based.BaseObject part, ActionList<KeyFrame> keyFrames)
        {
            if (myKeyFrames == null || myKeyFrames.size() == 0)
            {
                return;
            }

            int size = myKeyFrames.size();

            for (int i = 0; i < size; i++)
            {
                KeyFrame keyFrame = myKeyFrames.get(i);

                if (keyFrame.myPart == part && keyFrame.myFrame == frameIndex)
                {
                    keyFrames.add(keyFrame);
                }
            }
        }

        public void loadKeyFrames(int frameIndex, ni.utils.str.Str partName, ActionList<KeyFrame> keyFrames)
        {
            if (myKeyFrames == null || myKeyFrames.size() == 0)
            {
                return;
            }

            int size = myKeyFrames.size();

            for (int i = 0; i < size; i++)
            {
                KeyFrame keyFrame = myKeyFrames.get(i);

                // ReferenceEquals matches only the exact same Str instance; an equal name held in
                // a different Str object is not matched.
                if (object.ReferenceEquals(keyFrame.myPartName, partName) && keyFrame.myFrame == frameIndex)
                {
                    keyFrames.add(keyFrame);
                }
            }
        }

        /// <summary>
        /// Has no null check on myKeyFrames, so callers must make sure the list exists;
        /// removeKeyFrames calls it only after its own guard.
        /// </summary>
        public void _resetKeyFrames()
        {
            int size = myKeyFrames.size();

            for (int i = 0; i < size; i++)
            {
                myKeyFrames.get(i)._reset();
            }
        }

        public int myFramesCountForComposite;

        private ni.utils.str.Str myMainSequenceName;
        private Sequence myMainSequence;
    }
}
