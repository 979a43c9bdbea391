/*
 * Shows a popup announcing one achievement taken from AchieveManager's show queue. The popup
 * closes after a configured delay, on an OK click, or right after a level completes. A gameplay
 * job polls the queue every 2500 ms. Its handle is kept in a static field, so all instances share
 * it. When no popup is up, gameplay is not paused and no tutorial runs, the job passes the next
 * achievement to showAchieve, and it cancels itself once the queue is empty. showAchieve fills the
 * texts and icon, blocks manuscript execution, shows the window and starts the auto-hide timer;
 * cancelShow undoes those steps, while onShow and onHide start and stop the scale-pop and slide
 * tweens.
 */
namespace rescueteam.ui
{
    using Audio;
    using Tweening;
    using Collections;
    using ni.camera;
    using ni.events;
    using ni.game.achievements;
    using ni.game.based;
    using ni.game.based.text;
    using ni.game.based.ui;
    using ni.game.gameresources.events;
    using ni.game.tutorial;
    using ni.manuscript;
    using ni.ui;
    using ni.utils.str;
    using UnityEngine;

    public class AchieveFoundWindow : UIWindowBaseObject
    {
        /// <summary>
        /// Static, so the "popup is up" guard is shared by every instance: showAchieve sets it,
        /// cancelShow clears it, and the polling job checks it.
        /// </summary>
        private static bool isWindowShown;
        /// <summary>
        /// Static handle of the polling job. Null means nothing is scheduled, which is how
        /// createShowJob avoids scheduling a second job.
        /// </summary>
        private static ScheduledJob myShowQueueJob;
        /// <summary>
        /// Static handle of the auto-hide timer from showAchieve; it is replaced each time a new
        /// achievement is shown.
        /// </summary>
        private static ScheduledJob myCancelShowAchieveTooltipJob;
        /// <summary>
        /// Base position for the slide tween: the window sits at this offset plus the tweened Y
        /// value.
        /// </summary>
        public Vector3 myPositionOffset = Vector3.zero;
        private MeshAnimatorObject myAchieveIcon;
        private TextObjectTMP myCollectedAchievesText;
        private TextObjectTMP myAchieveName;
        private TextObjectTMP myAchieveDesc;
        private TextObjectTMP myClickToContinueText;
        /// <summary>
        /// Original counter label text, read once and used later as a string.Format template whose
        /// first placeholder receives "completed/total".
        /// </summary>
        private string myCollectedString;
        private ITweener myTween1;
        private ITweener myTween2;
        private NIButtonMesh myOkButton;
        private IListenerHolder myActionEventListenerHolder;
        private ITweener myClickToContinueTextTween;

        /// <summary>
        /// Vertical gap, in local units, left between the bottom of the name text and the
        /// description.
        /// </summary>
        private const float lineSpacing = .01f;

        protected override void onCreated()
        {
            base.onCreated();

            // showAchieve uses the name and description texts without null checks, so the window's
            // children must include them; the icon, counter, click text and OK button are all
            // optional.
            this.myAchieveName = this.getChildByName<TextObjectTMP>("AchieveName");
            this.myAchieveDesc = this.getChildByName<TextObjectTMP>("AchieveDesc");
            this.myAchieveIcon = this.getChildByName<MeshAnimatorObject>("AchieveIcon");

            this.myCollectedAchievesText = this.getChildByName<TextObjectTMP>("CollectedAchievesText");

            if (this.myCollectedAchievesText != null)
            {
                // The template is read here, before showAchieve overwrites the label with
                // filled-in text; read later, the placeholder would already be gone.
                this.myCollectedString = this.myCollectedAchievesText.getText();
            }

            this.myClickToContinueText = this.getChildByName<TextObjectTMP>("ClickToContinueText");

            this.myOkButton = this.getChildByName<NIButtonMesh>("OkButton");

            if (this.myOkButton != null)
            {
                this.myOkButton.addListener(delegate
                {
                    this.cancelShow();
                });
            }

            // Action routing: gameplay start rebuilds the polling job from scratch,
            // "showAchieveWindow" starts it only if none is running, and "levelCompleted" hides
            // the popup from a 0 ms job instead of inside the event dispatch.
            this.myActionEventListenerHolder = GameContext.eventRouter.registerListener<ActionEvent>(delegate (ActionEvent evt)
            {
                string EVT_ACTION;
                switch (EVT_ACTION = evt.ACTION)
                {
                    case "gameplay:started":
                        // Destroying first clears the handle, so createShowJob's null check passes
                        // and a fresh job replaces any job left from an earlier session.
                        this.destroyShowJob();
                        this.createShowJob();
                        return;
                    case "showAchieveWindow":
                        this.createShowJob();
                        return;
                    case "levelCompleted":
                        GameContext.jobProcessor.Schedule(0, delegate
                        {
                            this.cancelShow();
                        }, "CancelShowAchieveFoundWindowJob");
                        return;
                    default:
                        return;
                }
            });

            // Teardown destroys both show tweens, stops the action listener and cancels the shared
            // polling job.
            this.addDestroyHandler(delegate
            {
                if (myTween1 != null)
                {
                    this.myTween1.destroy(false);
                }

                if (myTween2 != null)
                {
                    this.myTween2.destroy(false);
                }

                this.myActionEventListenerHolder.unlisten();
                this.destroyShowJob();
            }, null);
        }

        private void createShowJob()
        {
            if (myShowQueueJob == null)
            {
                // Each run waits while a popup is up, gameplay is paused or a tutorial is active.
                // Otherwise it shows one queued achievement, and it cancels itself through
                // destroyShowJob when the queue is empty.
                myShowQueueJob = GameContext.gameplayProcessor.Schedule(2500, delegate
                {
                    if (!isWindowShown && !GameTime.IsGameplayPaused() && !TutorialManager.isTutorialActive())
                    {
                        if (AchieveManager.isShowQueueEmpty())
                        {
                            this.destroyShowJob();
                        }
                        else
                        {
                            this.showAchieve(AchieveManager.getAchieveToShow());
                        }
                    }
                }, "ShowAchievesQueueJob", true, 0);
            }
        }

        private void destroyShowJob()
        {
            // The handle is cancelled and then nulled, so the next createShowJob schedules a new
            // job.
            GameContext.gameplayProcessor.Cancel(myShowQueueJob);
            myShowQueueJob = null;
        }

        protected override void onShow()
        {
            // Starting state for the pop-in: X and Y scale 0.6 with Z kept. myTween1 grows it to
            // 1.06 over 0.5 and then settles it to 1.0 over 0.1.
            this.transform.localScale = new Vector3(0.6f, 0.6f, this.transform.localScale.z);

            var endValue = -0.3f;
            // Sets Y to the slide's start value at once, so the window does not flash at its old
            // position before the tween's first update.
            ComponentUtils.setPositionY(this.transform, endValue);

            // The tweens are built on the first show and reused after that; Rewind restarts them
            // from their start values on every show.
            if (this.myTween1 == null)
            {
                this.myTween1 = new TweenGroup(new ITweener[] { new FloatTween(0.5f, 0.6f, 1.06f, EaseExponential.Standard, delegate (object value)
                {
                    float result = (float)value;
                    this.transform.localScale = new Vector3(result, result, this.transform.localScale.z);
                }, false), new FloatTween(0.1f, 1.06f, 1f, EaseFunctions2.QuadInOut, delegate (object value)
                {
                    float result = (float)value;
                    this.transform.localScale = new Vector3(result, result, this.transform.localScale.z);
                }, false) }, false);
            }

            myTween1.Rewind();
            TweenManager.addTween(myTween1);

            if (this.myTween2 == null)
            {
                // Slides the Y offset from -0.3 to 0 over 0.5. With myPositionOffset (0, 0.2, 0),
                // the window's Y goes from -0.1 to 0.2.
                this.myTween2 = new FloatTween(0.5f, endValue, 0, null, delegate (object value)
                {
                    this.transform.localPosition = new Vector3(this.myPositionOffset.x, this.myPositionOffset.y + ((float)value), this.myPositionOffset.z);
                }, false);
            }

            myTween2.Rewind();
            TweenManager.addTween(myTween2);

            if (this.myClickToContinueText != null)
            {
                if (this.myClickToContinueTextTween == null)
                {
                    // Created and started once; later shows only re-register this same instance
                    // with the TweenManager.
                    myClickToContinueTextTween = new TweenGroup(TweenFactory.BuildAlphableFadeTween(this.myClickToContinueText, false, 1f, 0f, 1f, null), false).Play(true);
                }

                TweenManager.addTween(myClickToContinueTextTween);
            }
        }

        /// <summary>
        /// Removing the tweens stops them driving the transform while the window is hidden. The OK
        /// button is re-enabled for the next show.
        /// </summary>
        protected override void onHide()
        {
            if (myTween1 != null)
            {
                TweenManager.removeTween(myTween1);
            }

            if (myTween2 != null)
            {
                TweenManager.removeTween(myTween2);
            }

            if (myClickToContinueTextTween != null)
            {
                TweenManager.removeTween(myClickToContinueTextTween);
            }

            if (this.myOkButton != null)
            {
                myOkButton.setEnabled(true);
            }
        }

        public void showAchieve(Achieve achieve)
        {
            // Manuscript execution stays blocked while the popup is up; cancelShow allows it
            // again.
            ManuscriptEngine.allowExecution(false);

            this.myAchieveName.setText(achieve.getNameKey());
            this.myAchieveDesc.setText(achieve.getDescriptionKey());

            var nameHeight = this.myAchieveName.getTextHeight();

            // The description goes just under the name: Y = -nameHeight - 0.01, with Z -0.01. A
            // name 0.12 high puts the description at Y -0.13.
            this.myAchieveDesc.transform.localPosition = new Vector3(0f, -nameHeight - lineSpacing, -0.01f);

            if (this.myCollectedAchievesText != null)
            {
                // Fills the template's placeholder with "completed/total". For example, 3
                // completed of 20 inserts "3/20".
                this.myCollectedAchievesText.setTextAsIs(string.Format(this.myCollectedString, AchieveManager.getCompletedAchievesCount() + "/" + AchieveManager.getAchievesCount()));
            }

            if (this.myAchieveIcon != null)
            {
                this.myAchieveIcon.setMesh(achieve.getIcon());
            }

            GameContext.audioManager.playSound("achiev_recieved", false, 8, false);

            this.showNow();
            isWindowShown = true;

            // Any earlier auto-hide timer is cancelled, so it cannot close this newly shown
            // achievement early.
            if (myCancelShowAchieveTooltipJob != null)
            {
                GameContext.jobProcessor.Cancel(myCancelShowAchieveTooltipJob);
            }

            // The popup hides after GameConfig.TimeToShowAchieveFoundPopup unless cancelShow runs
            // sooner.
            myCancelShowAchieveTooltipJob = GameContext.jobProcessor.Schedule(GameConfig.TimeToShowAchieveFoundPopup, delegate
            {
                cancelShow();
            }, "CancelShowAchieveTooltipJob", false, 0);
        }

        /// <summary>
        /// Does nothing unless the popup is up, so the OK button, the timer and level completion
        /// can all call it without doubling the hide or unpause.
        /// </summary>
        public void cancelShow()
        {
            if (isWindowShown)
            {
                if (myCancelShowAchieveTooltipJob != null)
                {
                    GameContext.jobProcessor.Cancel(myCancelShowAchieveTooltipJob);
                    myCancelShowAchieveTooltipJob = null;
                }

                this.hideNow();
                isWindowShown = false;
                GameTime.SetPausedBySystemTopWindow(false);
                ManuscriptEngine.allowExecution(true);
            }
        }
    }
}
