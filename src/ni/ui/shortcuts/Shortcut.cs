/*
 * Binds one key plus a Ctrl/Alt/Shift combination to an action, with an optional enabled check and
 * optional auto-repeat. Both constructors end in init, which also derives the modifier group that
 * ShortcutManager uses to file the shortcut. doAction runs the action once and, for repeatable
 * shortcuts, schedules jobs that keep calling _doAction. stop cancels that job once the pressed
 * keys no longer match, and it calls the end delegate.
 */
using System;
using App;
using Audio;
using Tweening;
using ni.utils.str;
using UnityEngine;

namespace ni.ui.shortcuts
{
    public class Shortcut
    {
        private bool myCtrl;
        private bool myAlt;
        private bool myShift;

        private ni.utils.str.Str myActionName;
        private KeyCode myKeyCode;

        private int myGroup;
        
        public Shortcut(KeyCode keyCode, Str shortcutActionName, bool ctrl, bool alt, bool shift, ActionCallback actionDelegate, BoolFunc enabledDelegate = null, bool repeatable = false, 
            ActionCallback endProcessDelegate = null)
        {
            myEndProcessDelegate = endProcessDelegate;

            myActionName = shortcutActionName;
            init(keyCode, ctrl, alt, shift, actionDelegate, enabledDelegate, repeatable);
        }

        public Shortcut(Str str, Str shortcutActionName, ActionCallback actionDelegate, BoolFunc enabledDelegate, bool repeatable = false)
        {
            myActionName = shortcutActionName;
            // The text is split on '+'. Its last part must be a KeyCode name, which Enum.Parse
            // converts or throws on. The other parts turn on a modifier only when they are exactly
            // "Ctrl", "Alt" or "Shift", so "Ctrl+Shift+A" gives key A with ctrl and shift set.
            string[] shortcutArray = str.String.Split('+');

            KeyCode keyCode = (KeyCode)Enum.Parse(typeof(KeyCode), shortcutArray[shortcutArray.Length - 1]);
            init(keyCode, Array.IndexOf(shortcutArray, "Ctrl") != -1, Array.IndexOf(shortcutArray, "Alt") != -1, Array.IndexOf(shortcutArray, "Shift") != -1, actionDelegate, enabledDelegate, repeatable);
        }

        void init(KeyCode keyCode, bool ctrl, bool alt, bool shift, ActionCallback actionDelegate, BoolFunc enabledDelegate, bool repeatable)
        {
            // A shortcut without an action is rejected here, so later code can call myAction
            // without a null check.
            if (actionDelegate == null)
            {
                throw new ParseException("Shortcut must have action");
            }
            myAction = actionDelegate;
            myEnabled = enabledDelegate;

            myKeyCode = keyCode;
            myCtrl = ctrl;
            myAlt = alt;
            myShift = shift;
            myGroup = ShortcutManager.calculateGroup(myCtrl, myAlt, myShift);
            myRepeatable = repeatable;
        }
        ScheduledJob myFunctionJob;

        public bool stop() {
            bool res;
            // The job is cancelled when the Ctrl state differs from myCtrl, when both the Alt and
            // the Shift state differ from theirs, or when the key is up. It returns true only when
            // a job was cancelled, and ShortcutManager keeps the shortcut in its repeat list
            // otherwise.
            if( ( myFunctionJob != null ) && (!GameContext.windowManager.isAnyControlPressed() == myCtrl || 
                    (!GameContext.windowManager.isAnyAltPressed() == myAlt && !GameContext.windowManager.isAnyShiftPressed() == myShift)  ||
                    !GameContext.windowManager.isKeyPressed(myKeyCode))) {
                GameContext.jobProcessor.Cancel(myFunctionJob);
                myFunctionJob = null;
                res = true;
            } else 
                res = false;

            // The end delegate runs on every stop call, whether or not a job was cancelled.
            if( myEndProcessDelegate != null ) {
                myEndProcessDelegate();
            }
            return res;   
        }

        public Str ActionName => myActionName;

        public KeyCode KeyCode => myKeyCode;

        public int Group => myGroup;

        ActionCallback myEndProcessDelegate;
        ActionCallback myAction;
        BoolFunc myEnabled;
        private bool myRepeatable;

        public bool Repeatable => myRepeatable;

        public bool isEnabled()
        {
            // A null enabled delegate means the shortcut is always enabled.
            return myEnabled == null || myEnabled();
        }

        private BoolFunc Enabled {
            set {
                myEnabled = value;
            }
            get {
                return myEnabled;
            }
        }
        
        /// <summary>
        /// Used by the repeat jobs. The enabled state is checked on every tick, and a disabled
        /// shortcut stops its own repetition instead of acting.
        /// </summary>
        void _doAction() {
            if( isEnabled() ) {
                try
                {
                    myAction();
                }
                catch (Exception ex)
                {
                    GameContext.errorManager.registerException(ex, "");
                }

            } else {
                stop();
            }
        }

        /// <summary>
        /// This does not check isEnabled itself; ShortcutManager checks it before calling.
        /// </summary>
        public void doAction() {    
            GameContext.getLogger(LogLevel.player)?.log("blue", "shortcut: "+myActionName);
            try
            {
                myAction();
            }
            catch (Exception ex)
            {
                GameContext.errorManager.registerException(ex, "");
            }

            if (myRepeatable)
            {
                // The first job runs once after the 1000 delay. It replaces myFunctionJob with a
                // job scheduled with the 10 interval and the flag set to true, then acts once, so
                // stop always cancels whichever job is current.
                myFunctionJob = GameContext.jobProcessor.Schedule(1000, () =>
                {
                    myFunctionJob = GameContext.jobProcessor.Schedule(10, () =>
                    {
                        _doAction();
                    }, "shortcut", true, 0);
                    _doAction();
                }, "shortcut", false, 0);
            }
        }
    }
}
