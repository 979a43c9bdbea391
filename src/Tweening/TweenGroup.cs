using System.Collections.Generic;
using ni.utils.str;

namespace Tweening
{
    /// <summary>
    ///     Runs its tweens one after another, each from where the one before it ended; completes
    ///     after the last one, or starts over from the first when looped.
    /// </summary>
    public class TweenGroup : ITweener
    {
        private readonly List<ITweener> myTweens = new List<ITweener>();
        private readonly bool myIsGameplay;
        private VoidHandler myCallback;
        private Str myName;
        private int myIndex;
        private bool myIsLooped;
        private bool myIsRunning = true;
        private bool myIsCompleted;

        public TweenGroup(ITweener[] tweens, bool isGameplay) : this(isGameplay)
        {
            myTweens.AddRange(tweens);
        }

        public TweenGroup(ITweener tween, bool isGameplay) : this(isGameplay)
        {
            myTweens.Add(tween);
        }

        public TweenGroup(bool isGameplay)
        {
            myIsGameplay = isGameplay;
        }

        public void add(ITweener tween)
        {
            myTweens.Add(tween);
        }

        /// <summary>Adds a step that calls the handler when the group reaches it.</summary>
        public void add(VoidHandler handler)
        {
            myTweens.Add(new DelayTween(0f, null, null, target => handler(), myIsGameplay));
        }

        public List<ITweener> tweens()
        {
            return new List<ITweener>(myTweens);
        }

        public bool isGameplay()
        {
            return myIsGameplay;
        }

        public Str GetName()
        {
            return myName;
        }

        public void SetName(Str name)
        {
            myName = name;
        }

        public void SetCallback(VoidHandler callback)
        {
            myCallback = callback;
        }

        public void SetSpeed(float speed)
        {
            foreach (ITweener tween in myTweens)
            {
                tween.SetSpeed(speed);
            }
        }

        /// <summary>Plays the group over and over when looped (it then never completes).</summary>
        public ITweener Play(bool looped)
        {
            myIsLooped = looped;
            return this;
        }

        public bool IsRunning()
        {
            return myIsRunning;
        }

        public bool IsCompleted()
        {
            return myIsCompleted;
        }

        public float GetProgress()
        {
            if (myTweens.Count == 0)
            {
                return myIsCompleted ? 1f : 0f;
            }
            float current = myIndex < myTweens.Count ? myTweens[myIndex].GetProgress() : 0f;
            return (myIndex + current) / myTweens.Count;
        }

        public void Rewind()
        {
            myIndex = 0;
            foreach (ITweener tween in myTweens)
            {
                tween.Rewind();
            }
            myIsRunning = true;
            myIsCompleted = false;
        }

        /// <summary>Advances the current tween; moves to the next one when it has ended.</summary>
        public void update(bool suppressCompletedDelegate = false)
        {
            if (!myIsRunning)
            {
                return;
            }

            if (myIndex < myTweens.Count)
            {
                ITweener tween = myTweens[myIndex];
                tween.update(suppressCompletedDelegate);
                if (tween.IsRunning())
                {
                    return;
                }
                myIndex++;
            }

            if (myIndex < myTweens.Count)
            {
                return;
            }
            if (myIsLooped)
            {
                Rewind();
                return;
            }
            myIsCompleted = true;
            Stop(suppressCompletedDelegate);
        }

        /// <summary>Stops the group where it is; the completed delegate fires unless suppressed.</summary>
        public void Stop(bool suppressCompletedDelegate = false)
        {
            if (!myIsRunning)
            {
                return;
            }

            myIsRunning = false;
            if (!suppressCompletedDelegate && myCallback != null)
            {
                myCallback();
            }
        }

        /// <summary>Stops the group, lets go of its completed delegate and destroys its tweens.</summary>
        public void destroy(bool suppressCompletedDelegate = false)
        {
            Stop(suppressCompletedDelegate);
            myCallback = null;
            foreach (ITweener tween in myTweens)
            {
                tween.destroy(true);
            }
        }

        /// <summary>This group, then a wait of the given duration that hands the target to onComplete.</summary>
        public ITweener Then(float duration, object target, InterpolateFunction interpolate = null, ObjectHandler onComplete = null)
        {
            return new TweenGroup(new ITweener[] { this, new DelayTween(duration, target, interpolate, onComplete, myIsGameplay) }, myIsGameplay);
        }
    }
}
