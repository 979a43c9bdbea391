/*
 * Keeps two clocks fed by a real time passed in from outside. One is a real clock; the other is a
 * gameplay clock that runs at a settable scale and stops while any of seven pause flags is set.
 * SetRealtimeSinceStartup seeds both clocks, UpdateDeltaTime is then called with the current time
 * each frame to compute deltas, and readers query the stored values between those calls. Each
 * pause flag has a setter that logs the call and fires GameplayPauseEvent when that flag changes,
 * and IsGameplayPaused ORs the flags together. The epoch helpers read wall-clock UTC rather than
 * the frame clocks.
 */
using EditorEvents2;
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Tweening {
    public static class GameTime {
        private static float myDeltaTime;
        private static float myGameplayDeltaTime;
        /// <summary>
        /// The real clock and the gameplay clock; the gameplay one grows only by scaled, unpaused
        /// deltas, so it can fall behind or run ahead of the real one.
        /// </summary>
        private static float myRealtimeSinceStartup;
        private static float myRealtimeSinceStartupForGameplay;
        /// <summary>
        /// Gameplay time scale: 1 keeps gameplay in step with real time, and 0 freezes gameplay
        /// time without IsGameplayPaused reporting a pause.
        /// </summary>
        private static float myMultForGameplay = 1f;
        /// <summary>
        /// Independent pause sources: gameplay is paused while any one is true, so clearing one
        /// leaves the others in force.
        /// </summary>
        private static bool myPauseByApplicationPause;
        private static bool myPauseByApplicationFocus;
        private static bool myPauseByTutorial;
        private static bool myPauseBySystemTopWindow;
        private static bool myPauseByLevelLogic;
        private static bool myPauseByPauseWindow;
        private static bool myPauseByCheatManager;
        private static readonly DateTime epochStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Seeds both clocks to the same value; without it the first UpdateDeltaTime measures from
        /// zero and reports the whole startup time as a single delta.
        /// </summary>
        public static void SetRealtimeSinceStartup(float realtime) {
            myRealtimeSinceStartup = realtime;
            myRealtimeSinceStartupForGameplay = realtime;
        }

        /// <summary>
        /// Derives deltas from the time since the previous call. Example: clock 10.0, realtime
        /// 10.5, scale 2 gives delta 0.5, gameplay delta 1.0, and a gameplay clock that grows by
        /// 1.0. While paused, the real clock still advances, but the gameplay delta is 0 and the
        /// gameplay clock holds.
        /// </summary>
        public static void UpdateDeltaTime(float realtime) {
            myDeltaTime = realtime - myRealtimeSinceStartup;
            myRealtimeSinceStartup += myDeltaTime;
            if (!IsGameplayPaused())
            {
                myGameplayDeltaTime = myDeltaTime * myMultForGameplay;
                myRealtimeSinceStartupForGameplay += myGameplayDeltaTime;
                return;
            }

            myGameplayDeltaTime = 0;
        }

        public static float GetGameplayTimeScale() {
            return myMultForGameplay;
        }

        public static void SetGameplayTimeScale(float scale) {
            myMultForGameplay = scale;
        }

        public static float DeltaTime() {
            return myDeltaTime;
        }

        /// <summary>
        /// Re-checks the pause flags, so a pause set after the last UpdateDeltaTime already yields
        /// 0 within the same frame.
        /// </summary>
        public static float GameplayDeltaTime() {
            if (IsGameplayPaused())
                return 0;

            return myGameplayDeltaTime;
        }

        public static float RealtimeSinceStartup() {
            return myRealtimeSinceStartup;
        }

        public static float RealtimeSinceStartupForGameplay() {
            return myRealtimeSinceStartupForGameplay;
        }

        /// <summary>
        /// Uses wall-clock UTC, unaffected by the frame clocks, the time scale or pausing.
        /// </summary>
        public static double SecondsSinceEpoch() {
            return (DateTime.UtcNow - epochStart).TotalSeconds;
        }
        
        public static double MillisecondsSinceEpoch() {
            return (DateTime.UtcNow - epochStart).TotalMilliseconds;
        }
        
        public static bool IsPausedByApplicationPause() {
            return myPauseByApplicationPause;
        }
        
        public static bool IsPausedByApplicationFocus() {
            return myPauseByApplicationFocus;
        }
        
        public static bool IsPausedByTutorial() {
            return myPauseByTutorial;
        }
        
        public static bool IsPausedBySystemTopWindow() {
            return myPauseBySystemTopWindow;
        }
        
        public static bool IsPausedByLevelLogic() {
            return myPauseByLevelLogic;
        }
        
        public static bool IsPausedByPauseWindow() {
            return myPauseByPauseWindow;
        }
        
        public static bool IsPausedByCheatManager() {
            return myPauseByCheatManager;
        }

        /// <summary>
        /// Every setter logs each call but fires GameplayPauseEvent only when its own flag changes.
        /// The event therefore fires once per flag change, even if another flag already had
        /// gameplay paused.
        /// </summary>
        public static void SetPausedByApplicationPause(bool paused) {
            GameContext.getLogger(LogLevel.player)
                ?.log("blue",
                    "setPauseByApplicationPause, old value = " + myPauseByApplicationPause + ", new value = " + paused);
            if (myPauseByApplicationPause != paused) {
                myPauseByApplicationPause = paused;
                GameplayPauseEvent.Fire();
            }
        }

        public static void SetPausedByApplicationFocus(bool paused) {
            GameContext.getLogger(LogLevel.player)?.log("blue", "setPauseByApplicationFocus, old value = " + myPauseByApplicationFocus +
                                     ", new value = " + paused);
            if (myPauseByApplicationFocus != paused) {
                myPauseByApplicationFocus = paused;
                GameplayPauseEvent.Fire();
            }
        }

        public static void SetPausedByTutorial(bool paused) {
            GameContext.getLogger(LogLevel.player)
                ?.log("blue",
                    "setPauseByTutorial, old value = " + myPauseByTutorial + ", new value = " + paused);
            if (myPauseByTutorial != paused) {
                myPauseByTutorial = paused;
                GameplayPauseEvent.Fire();
            }
        }

        public static void SetPausedBySystemTopWindow(bool paused) {
            GameContext.getLogger(LogLevel.player)
                ?.log("blue",
                    "setPauseBySystemTopWindow, old value = " + myPauseBySystemTopWindow + ", new value = " + paused);
            if (myPauseBySystemTopWindow != paused) {
                myPauseBySystemTopWindow = paused;
                GameplayPauseEvent.Fire();
            }
        }

        public static void SetPausedByLevelLogic(bool paused) {
            GameContext.getLogger(LogLevel.player)
                ?.log("blue",
                    "setPauseByLevelLogic, old value = " + myPauseByLevelLogic + ", new value = " + paused);
            if (myPauseByLevelLogic != paused) {
                myPauseByLevelLogic = paused;
                GameplayPauseEvent.Fire();
            }
        }

        public static void SetPausedByPauseWindow(bool paused) {
            GameContext.getLogger(LogLevel.player)
                ?.log("blue",
                    "setPauseByPauseWindow, old value = " + myPauseByPauseWindow + ", new value = " + paused);
            if (myPauseByPauseWindow != paused) {
                myPauseByPauseWindow = paused;
                GameplayPauseEvent.Fire();
            }
        }

        public static void SetPausedByCheatManager(bool paused) {
            GameContext.getLogger(LogLevel.player)
                ?.log("blue",
                    "setPauseByCheatManager, old value = " + myPauseByCheatManager + ", new value = " + paused);
            if (myPauseByCheatManager != paused) {
                myPauseByCheatManager = paused;
                GameplayPauseEvent.Fire();
            }
        }

        /// <summary>
        /// True when any of the seven pause sources is set; the time scale plays no part.
        /// </summary>
        public static bool IsGameplayPaused() {
            return myPauseByApplicationPause || myPauseByApplicationFocus || myPauseByTutorial ||
                   myPauseBySystemTopWindow || myPauseByLevelLogic || myPauseByPauseWindow || myPauseByCheatManager;
        }

        /// <summary>
        /// Picks the gameplay or real delta, so shared code can run on either clock through one
        /// flag.
        /// </summary>
        public static float GetDeltaTime(bool forGameplay) {
            if (forGameplay)
                return GameplayDeltaTime();

            return DeltaTime();
        }

        public static float GetRealtimeSinceStartup(bool forGameplay) {
            if (forGameplay)
                return RealtimeSinceStartupForGameplay();

            return RealtimeSinceStartup();
        }
    }
}
