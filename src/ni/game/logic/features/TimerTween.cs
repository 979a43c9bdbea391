/*
 * Drives a linear FloatTween from a start value to 1 over the base time times a speed coefficient.
 * Each tween update records the value, fires any checkpoint actions whose key has been passed, and
 * forwards the value to an optional external delegate. On completion it calls the completion
 * delegate, puts the checkpoints that fired back in place, and restarts when repeatable. start and
 * stop add the tween to TweenManager or take it out. Changes to speed or time rebuild the tween
 * and re-add it only while running.
 */
using Audio;
using Collections;
using Tweening;
using ni.utils;
using System.Collections.Generic;

namespace ni.game.logic.features
{
    public class TimerTween
    {
        private float myBaseTime;
        private float mySpeedCoeff = 1.0f;
        private FloatTween myTween;
        private float myCurrentValue;
        private float myNextCheckpointValue;
        private bool isRunning;

        public delegate void ExternalDelegate(float value);
        private ExternalDelegate myTweenExternalDelegate;
        private ActionCallback myTweenCompletedDelegate;

        public bool myTimerRepeatable;

        private SortedDictionary<float, ActionCallback> myCheckPointActions;
        private readonly SortedDictionary<float, ActionCallback> myCheckPointActionsBackup = new SortedDictionary<float, ActionCallback>();
        private readonly List<float> myItemsToRemove = new List<float>();

        public TimerTween(float time, ExternalDelegate externalActionDelegate, ActionCallback tweenCompletedDelegate, bool isTimerRepeatable, float speedCoeff=1.0f, SortedDictionary<float, ActionCallback> checkPointActions = null)
        {
            // The time is given in milliseconds and stored in seconds; for example, 5000 becomes
            // 5.
            myBaseTime = time / 1000.0f;
            mySpeedCoeff = speedCoeff;
            myTweenExternalDelegate = externalActionDelegate;
            myTweenCompletedDelegate = tweenCompletedDelegate;
            myTimerRepeatable = isTimerRepeatable;
            myCheckPointActions = checkPointActions ?? new SortedDictionary<float, ActionCallback>();
            initTween();
        }

        public float getCurrentValue()
        {
            return myCurrentValue;
        }

        public void setExternalDelegate(ExternalDelegate externalDelegate)
        {
            myTweenExternalDelegate = externalDelegate;
        }

        private void initTween(float initialValue=0.0f)
        {
            // The duration covers only the remaining fraction. For example, with a base of 10 s,
            // coefficient 1 and initial value 0.4, the tween runs 6 s from 0.4 to 1, keeping the
            // same rate.
            myTween = new FloatTween(myBaseTime * mySpeedCoeff * (1-initialValue), initialValue, 1, EaseFunctions2.Linear, tweenSetter, true);
            myTween.SetCallback(onTweenCompleted);
        }

        private void tweenSetter(object value)
        {
            myCurrentValue = (float)value;
            // Checkpoints are scanned only once the value reaches the next threshold. The
            // threshold starts at 0, so the first update always scans.
            if ((float)value >= myNextCheckpointValue)
            {
                executeCheckpoints((float)value);
            }
            if (myTweenExternalDelegate != null)
            {
                myTweenExternalDelegate((float)value);
            }
        }

        private void onTweenCompleted()
        {
            // The completion delegate runs before the checkpoint state resets and before a
            // repeatable timer restarts.
            myTweenCompletedDelegate();
            myNextCheckpointValue = 0.0f;
            // Rebuilds the active checkpoints from the backup of those that fired, so a repeating
            // timer fires them again in its next cycle.
            myCheckPointActions = new SortedDictionary<float, ActionCallback>(myCheckPointActionsBackup);
            myCheckPointActionsBackup.Clear();
            if (myTimerRepeatable)
            {
                initTween();
                start();
            }
        }

        private void executeCheckpoints(float value)
        {
            if (myCheckPointActions == null)
            {
                myNextCheckpointValue = 1.0f;
                return;
            }

            // Keys come in ascending order. Keys below the threshold are skipped, the first key
            // above the value becomes the new threshold, and the rest fire. For example, with
            // checkpoints 0.25 and 0.5 and value 0.3, 0.25 fires and the threshold becomes 0.5.
            foreach (var action in myCheckPointActions)
            {
                if (action.Key < myNextCheckpointValue)
                {
                    continue;
                }

                if (action.Key > value)
                {
                    myNextCheckpointValue = action.Key;
                    break;
                }

                action.Value();
                myItemsToRemove.Add(action.Key);
            }

            // Removal happens after the loop because a SortedDictionary cannot be modified while
            // it is enumerated; fired entries move to the backup.
            for (int i=0; i < myItemsToRemove.Count; i++)
            {
                myCheckPointActionsBackup.Add(myItemsToRemove[i], myCheckPointActions[myItemsToRemove[i]]);
                myCheckPointActions.Remove(myItemsToRemove[i]);
            }

            // With no checkpoints left, the threshold of 1 limits further scans to the final
            // update.
            if (myCheckPointActions.Count == 0)
            {
                myNextCheckpointValue = 1.0f;
            }
            myItemsToRemove.Clear();
        }

        /// <summary>
        /// The key is a fraction from 0 to 1 compared against tween progress. Adding a duplicate
        /// key throws, as SortedDictionary.Add does.
        /// </summary>
        public void addCheckpoint(float percentage, ActionCallback voidDelegate)
        {
            myCheckPointActions.Add(percentage, voidDelegate);
        }

        /// <summary>
        /// Rebuilding from the current value keeps progress while changing the rate for the
        /// remaining part.
        /// </summary>
        public void setSpeedCoeff(float coeff)
        {
            mySpeedCoeff = coeff;
            TweenManager.removeTween(myTween);
            initTween(myCurrentValue);
            if (isRunning)
            {
                TweenManager.addTween(myTween);
            }

        }

        public float getBaseTime()
        {
            return myBaseTime;
        }

        public float getTime()
        {
            return myBaseTime * mySpeedCoeff;
        }

        /// <summary>
        /// The value is stored as given, without the constructor's division by 1000, and the
        /// rebuilt tween starts again from 0.
        /// </summary>
        public void setTime(float time)
        {
            myBaseTime = time;
            if (myTween != null)
            {
                TweenManager.removeTween(myTween);
                initTween();
                if (isRunning)
                {
                    TweenManager.addTween(myTween);
                }
            }
        }

        public void setTweenCompletedDelegate(ActionCallback tweenCompletedDelegate)
        {
            myTweenCompletedDelegate = tweenCompletedDelegate;
        }

        public void start()
        {
            TweenManager.addTween(myTween);
            isRunning = true;
        }

        public void stop()
        {
            TweenManager.removeTween(myTween);
            isRunning = false;
        }
    }
}
