/*
 * Measures elapsed real time with Unity's Time.realtimeSinceStartup: StartTimer records a start,
 * StopTimer stores and returns the span, and LogElapsed logs a labeled lap.
 */
using UnityEngine;

namespace Tweening {
    public class StopwatchTimer {
        private readonly string myName;
        private float myTimeStart;
        private float myTimeStop;
        private float myTimeDiff;

        public StopwatchTimer(string name) {
            myName = name;
        }

        public void StartTimer() {
            myTimeStart = Time.realtimeSinceStartup;
        }

        public float LastDuration() {
            return myTimeDiff;
        }

        public float StopTimer() {
            myTimeStop = Time.realtimeSinceStartup;
            myTimeDiff = myTimeStop - myTimeStart;
            return myTimeDiff;
        }

        /// <summary>
        /// Moves the start to now after logging, so successive calls report laps: with a start at
        /// 1.0 and calls at 1.5 and 2.25, it logs 0.5 and then 0.75.
        /// </summary>
        public float LogElapsed(string label) {
            myTimeStop = Time.realtimeSinceStartup;
            myTimeDiff = myTimeStop - myTimeStart;
            Debug.Log(myName + " : " + label + " : " + myTimeDiff);
            myTimeStart = myTimeStop;
            return myTimeDiff;
        }
    }
}
