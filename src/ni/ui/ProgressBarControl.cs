using System.Collections.Generic;
using Editor;
using ni.animation;
using ni.animation.mesh;
using ni.game.based;
using ni.utils.str;
using Tweening;
using UnityEngine;

namespace ni.ui
{
    /// <summary>
    ///     A progress bar drawn by an animator object whose frames show it filling, from empty (first frame) to
    ///     full (last). Bars are kept in pools by resource name, under one holder object while unused.
    /// </summary>
    public class ProgressBarControl : MeshAnimator
    {
        /// <summary>The depth bars are shown at: in front of every layer of a level.</summary>
        public static readonly float PROGRESSBAR_Z = -ObjectTransform.LAYERS_DISTANCE * (GameSettings.LayersNumber() + 1);

        private static readonly Dictionary<Str, Stack<ProgressBarControl>> myPools = new Dictionary<Str, Stack<ProgressBarControl>>();
        private static BaseObject myHolder;

        private Str myResName;

        /// <summary>Shows the part done (0..1), or when reversed the part left.</summary>
        public void setValue(float value, bool isReversed)
        {
            value = Mathf.Clamp01(isReversed ? 1f - value : value);
            setFrame(Mathf.RoundToInt(value * (SequenceFrameCount - 1)));
        }

        /// <summary>A bar of that resource, from its pool or new.</summary>
        public static ProgressBarControl getFromPool(Str resName)
        {
            Stack<ProgressBarControl> pool;
            while (myPools.TryGetValue(resName, out pool) && pool.Count > 0)
            {
                ProgressBarControl pooled = pool.Pop();
                if (pooled.isAlive())
                {
                    return pooled;
                }
            }
            return create(resName);
        }

        private static ProgressBarControl create(Str resName)
        {
            ProgressBarControl progressBar = AnimatorRegistry.createFromResource<ProgressBarControl>(resName, true, true, typeof(ProgressBarControl));
            progressBar.myResName = resName;
            return progressBar;
        }

        /// <summary>Keeps an unused bar for later, under the holder.</summary>
        public static void pushToPool(ProgressBarControl progressBar)
        {
            getHolder().addChild(progressBar, Vector3.zero, false);
            Stack<ProgressBarControl> pool;
            if (!myPools.TryGetValue(progressBar.myResName, out pool))
            {
                pool = new Stack<ProgressBarControl>();
                myPools[progressBar.myResName] = pool;
            }
            pool.Push(progressBar);
        }

        /// <summary>Makes bars ahead of need.</summary>
        public static void growPool(int count, Str resName)
        {
            for (int i = 0; i < count; i++)
            {
                ProgressBarControl progressBar = create(resName);
                progressBar.setActive(false);
                pushToPool(progressBar);
            }
        }

        public static void setProgressBarControlsHolderPosition(float x, float y)
        {
            getHolder().transform.position = new Vector3(x, y, 0f);
        }

        private static BaseObject getHolder()
        {
            if (myHolder == null || !myHolder.isAlive())
            {
                myHolder = createObject<BaseObject>();
                myHolder.name = "ProgressBarControlsHolder";
            }
            return myHolder;
        }
    }
}
