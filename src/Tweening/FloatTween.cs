using ni.utils.str;

namespace Tweening
{
    /// <summary>
    ///     Tweens one float from a start to a finish value over a duration through an ease function,
    ///     handing each value to its setter. Gameplay tweens run on gameplay time (they stop while the
    ///     gameplay is paused, and TweenManager drops them when a level unloads); the others on real time.
    /// </summary>
    public class FloatTween : ITweener
    {
        private readonly float myDuration;
        private readonly float myStartValue;
        private readonly float myFinishValue;
        private readonly InterpolateFunction myEaseFunction;
        private readonly ObjectHandler myValueSetter;
        private readonly bool myIsGameplay;
        private VoidHandler myCallback;
        private Str myName;
        private float myTime;
        private float mySpeed = 1f;
        private bool myIsLooped;
        private bool myIsRunning = true;
        private bool myIsCompleted;

        /// <param name="ease">null moves the value linearly</param>
        public FloatTween(float duration, float startValue, float finishValue, InterpolateFunction ease, ObjectHandler valueSetter, bool isGameplay)
        {
            myDuration = duration;
            myStartValue = startValue;
            myFinishValue = finishValue;
            myEaseFunction = ease;
            myValueSetter = valueSetter;
            myIsGameplay = isGameplay;
        }

        /// <summary>A tween that does nothing and completes on its first update.</summary>
        public static FloatTween Empty()
        {
            return new FloatTween(0f, 0f, 0f, null, null, false);
        }

        public float duration()
        {
            return myDuration;
        }

        public float startValue()
        {
            return myStartValue;
        }

        public float finishValue()
        {
            return myFinishValue;
        }

        public InterpolateFunction easeFunction()
        {
            return myEaseFunction;
        }

        public ObjectHandler valueSetter()
        {
            return myValueSetter;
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
            mySpeed = speed;
        }

        /// <summary>Plays the tween over and over when looped (it then never completes).</summary>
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
            return myDuration > 0f ? myTime / myDuration : (myIsCompleted ? 1f : 0f);
        }

        public void Rewind()
        {
            myTime = 0f;
            myIsRunning = true;
            myIsCompleted = false;
        }

        /// <summary>Lets a stopped tween run on from where it stopped.</summary>
        public void Resume()
        {
            myIsRunning = !myIsCompleted;
        }

        /// <summary>Advances the tween by one frame's time and hands the new value to the setter.</summary>
        public virtual void update(bool suppressCompletedDelegate = false)
        {
            if (!myIsRunning)
            {
                return;
            }

            myTime += (myIsGameplay ? GameTime.GameplayDeltaTime() : GameTime.DeltaTime()) * mySpeed;
            if (myTime < myDuration)
            {
                applyValue();
            }
            else if (myIsLooped && myDuration > 0f)
            {
                myTime %= myDuration;
                applyValue();
            }
            else
            {
                myTime = myDuration;
                applyValue();
                myIsCompleted = true;
                Stop(suppressCompletedDelegate);
            }
        }

        /// <summary>Stops the tween where it is; the completed delegate fires unless suppressed.</summary>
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

        /// <summary>Stops the tween and lets go of its completed delegate.</summary>
        public void destroy(bool suppressCompletedDelegate = false)
        {
            Stop(suppressCompletedDelegate);
            myCallback = null;
        }

        /// <summary>This tween, then a wait of the given duration that hands the target to onComplete.</summary>
        public ITweener Then(float duration, object target, InterpolateFunction interpolate = null, ObjectHandler onComplete = null)
        {
            return new TweenGroup(new ITweener[] { this, new DelayTween(duration, target, interpolate, onComplete, myIsGameplay) }, myIsGameplay);
        }

        private void applyValue()
        {
            if (myValueSetter == null)
            {
                return;
            }

            float value;
            if (myDuration <= 0f)
            {
                value = myFinishValue;
            }
            else if (myEaseFunction == null)
            {
                value = myStartValue + (myFinishValue - myStartValue) * myTime / myDuration;
            }
            else
            {
                value = myEaseFunction(myTime, myStartValue, myFinishValue - myStartValue, myDuration);
            }
            myValueSetter(value);
        }
    }
}
