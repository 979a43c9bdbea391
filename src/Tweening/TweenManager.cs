using System.Collections.Generic;

namespace Tweening
{
    /// <summary>
    ///     Runs the game's tweens: whoever owns the game loop calls update() once a frame, which
    ///     advances every added tween and drops the ones that have ended.
    /// </summary>
    public static class TweenManager
    {
        private static readonly List<ITweener> myTweens = new List<ITweener>();
        private static readonly List<ITweener> myUpdating = new List<ITweener>();

        /// <summary>Lets the tween run from where it is (Rewind it first to play it from the start).</summary>
        public static ITweener addTween(ITweener tween)
        {
            if (!myTweens.Contains(tween))
            {
                myTweens.Add(tween);
            }
            return tween;
        }

        /// <summary>Takes the tween out, leaving it where it is; adding it again lets it run on.</summary>
        public static void removeTween(ITweener tween)
        {
            myTweens.Remove(tween);
        }

        public static bool isTweenRunning(ITweener tween)
        {
            return tween != null && myTweens.Contains(tween) && tween.IsRunning();
        }

        public static int GetTweenCount()
        {
            return myTweens.Count;
        }

        public static void update()
        {
            myUpdating.AddRange(myTweens);
            foreach (ITweener tween in myUpdating)
            {
                // a completed delegate may have taken out a tween that comes later in this frame
                if (!myTweens.Contains(tween))
                {
                    continue;
                }
                tween.update();
                if (!tween.IsRunning())
                {
                    myTweens.Remove(tween);
                }
            }
            myUpdating.Clear();
        }

        /// <summary>Destroys and takes out the tweens that run on gameplay time (a level is unloading).</summary>
        public static void destroyGameplayTweens()
        {
            foreach (ITweener tween in myTweens.ToArray())
            {
                if (tween is FloatTween floatTween ? floatTween.isGameplay() : tween is TweenGroup group && group.isGameplay())
                {
                    myTweens.Remove(tween);
                    tween.destroy(true);
                }
            }
        }

        /// <summary>Destroys and takes out every tween.</summary>
        public static void destroyTweens()
        {
            ITweener[] tweens = myTweens.ToArray();
            myTweens.Clear();
            foreach (ITweener tween in tweens)
            {
                tween.destroy(true);
            }
        }
    }
}
