using Audio;
using ni.game.based;
using Tweening;
using UnityEngine;

namespace ni.ui
{
    /// <summary>
    ///     When a popup shows and hides: it shows the show timeout (ms) after it is asked to, fading in over the
    ///     show tween duration (s), and hides the hide timeout after it is asked to, unless asked to show again
    ///     meanwhile; a forced hide is at once.
    /// </summary>
    public class PopupTiming
    {
        private readonly BaseObject myPopup;
        private readonly int myShowTimeout;
        private readonly int myHideTimeout;
        private readonly float myShowTweenDuration;
        private ScheduledJob myShowJob;
        private ScheduledJob myHideJob;
        private ActionCallback myPendingHide;
        private FloatCallback myFadeIn;

        public PopupTiming(BaseObject popup, int showTimeout, int hideTimeout, float showTweenDuration)
        {
            myPopup = popup;
            myShowTimeout = showTimeout;
            myHideTimeout = hideTimeout;
            myShowTweenDuration = showTweenDuration;
        }

        /// <summary>Set while a show waits: what the popup shows must not change meanwhile.</summary>
        public bool LockUpdates
        {
            get { return myShowJob != null; }
        }

        /// <summary>
        ///     Shows the popup after the timeout (the popup's own when -1), fading it in when tweened; a hide that
        ///     was waiting is done at once.
        /// </summary>
        public void queueShowPopup(ActionCallback show, ActionCallback hide, int showTimeOut = -1, bool isTweened = true)
        {
            cancelShow();
            if (myHideJob != null)
            {
                cancelHide();
                hide();
            }
            myShowJob = GameContext.jobProcessor.Schedule(showTimeOut < 0 ? myShowTimeout : showTimeOut, delegate
            {
                myShowJob = null;
                show();
                if (isTweened && myShowTweenDuration > 0f)
                {
                    fadeIn();
                }
            }, "ShowPopupJob");
        }

        /// <summary>Hides the popup after the timeout (the popup's own when -1), or at once when forced; a waiting show is dropped.</summary>
        public void queueHidePopup(bool forcedHide, ActionCallback hide, int hideTimeOut = -1)
        {
            cancelShow();
            if (forcedHide)
            {
                cancelHide();
                hide();
                return;
            }
            if (myHideJob != null)
            {
                return;
            }
            myPendingHide = hide;
            myHideJob = GameContext.jobProcessor.Schedule(hideTimeOut < 0 ? myHideTimeout : hideTimeOut, delegate
            {
                myHideJob = null;
                myPendingHide();
            }, "HidePopupJob");
        }

        /// <summary>Drops what waits.</summary>
        public void destroy()
        {
            cancelShow();
            cancelHide();
        }

        private void cancelShow()
        {
            GameContext.jobProcessor.Cancel(myShowJob);
            myShowJob = null;
            if (myFadeIn != null)
            {
                GameContext.jobProcessor.RemoveFrameListener(myFadeIn);
                myFadeIn = null;
                setAlpha(1f);
            }
        }

        private void cancelHide()
        {
            GameContext.jobProcessor.Cancel(myHideJob);
            myHideJob = null;
        }

        private void fadeIn()
        {
            float time = 0f;
            setAlpha(0f);
            myFadeIn = elapsed =>
            {
                time += elapsed / 1000f;
                setAlpha(Mathf.Clamp01(time / myShowTweenDuration));
                if (time >= myShowTweenDuration)
                {
                    GameContext.jobProcessor.RemoveFrameListener(myFadeIn);
                    myFadeIn = null;
                }
            };
            GameContext.jobProcessor.AddFrameListener(myFadeIn);
        }

        private void setAlpha(float alpha)
        {
            myPopup.setAlpha(alpha);
            myPopup.forEachChildren<BaseObject>(child =>
            {
                child.setAlpha(alpha);
                return true;
            }, true);
        }
    }
}
