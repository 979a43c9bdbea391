/*
 * Shows a popup when a CollectibleFoundEvent arrives. The title is picked by the event's plant
 * flag, and the description is fixed. The popup pauses gameplay and blocks manuscript execution
 * until the OK button is pressed or a level completes, and a static guard keeps it to one popup at
 * a time. The two icon helpers fill numbered icon children from a CraftCompletedEvent's part and
 * result names. onShow and onHide run the same scale-pop and slide tweens as the other
 * found-popups, and the file also defines the event class.
 */
namespace rescueteam.ui
{
    using Tweening;
    using Collections;
    using ni.events;
    using ni.game.based;
    using ni.game.based.text;
    using ni.game.based.ui;
    using ni.game.gameresources.events;
    using ni.game.logic;
    using ni.game.tutorial;
    using ni.manuscript;
    using ni.ui;
    using ni.utils.str;
    using UnityEngine;

    public class CollectibleFoundWindow : UIWindowBaseObject
    {
        /// <summary>
        /// Public static guard shared by all instances: set when the popup shows, cleared in
        /// cancelShow.
        /// </summary>
        public static bool isWindowShown;
        private ITweener myTween1;
        private ITweener myTween2;
        public Vector3 myPositionOffset = Vector3.zero;

        private NIButtonMesh myOkButton;

        private IListenerHolder myActionEventListenerHolder;
        private IListenerHolder myCollectibleFoundEventListenerHolder;

        protected override void onCreated()
        {
            base.onCreated();

            // On level completion the popup hides from a 0 ms job instead of inside the event
            // dispatch.
            myActionEventListenerHolder = GameContext.eventRouter.registerListener<ActionEvent>(delegate (ActionEvent evt)
            {
                if (evt.ACTION == "levelCompleted")
                {
                    GameContext.jobProcessor.Schedule(0, delegate
                    {
                        this.cancelShow();
                    }, "CancelShowCraftCompleteWindowJob");
                }
            });

            myCollectibleFoundEventListenerHolder = GameContext.eventRouter.registerListener<CollectibleFoundEvent>(delegate (CollectibleFoundEvent evt)
            {
                // Events that arrive while a popup is up, gameplay is paused or a tutorial is
                // active are dropped.
                if (!isWindowShown && !GameTime.IsGameplayPaused() && !TutorialManager.isTutorialActive())
                {
                    ManuscriptEngine.allowExecution(false);
                    // Undone by cancelShow, which unpauses and re-allows execution.
                    GameTime.SetPausedBySystemTopWindow(true);

                    var windowTitle = this.getChildByName<TextObjectTMP>("WindowTitleText");

                    // The plant flag picks the plant title key, and any other collectible gets the
                    // animal key.
                    if (evt.myIsPlant)
                    {
                        windowTitle.setText("%rare_plant_found%");
                    }
                    else
                    {
                        windowTitle.setText("%rare_animal_found%");
                    }

                    var titleText = this.getChildByName<TextObjectTMP>("TitleText");
                    // The OK button gets one more listener on every accepted event; the cancelShow
                    // guard turns the extra calls into no-ops.
                    this.myOkButton = this.getChildByName<NIButtonMesh>("OkButton");

                    titleText.setText("%Collectible_desc%");

                    if (this.myOkButton != null)
                    {
                        this.myOkButton.addListener(delegate
                        {
                            this.cancelShow();
                        });
                    }

                    this.showNow();
                    isWindowShown = true;
                }
            });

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
                this.myCollectibleFoundEventListenerHolder.unlisten();
            }, null);
        }

        /// <summary>
        /// Sets Icon0-Icon2 from the first element of myPartNames[0..2], mapped through
        /// LogicHelper.getIcon2Name, and Icon3 from the result name. Missing children are skipped,
        /// but an index past the end of myPartNames throws.
        /// </summary>
        private void setupIconsForThree(DisplayObject chosenOne, CraftCompletedEvent evt)
        {
            var icon = chosenOne.getChildByName<MeshAnimatorObject>("Icon0");

            if (icon != null)
            {
                Str iconName = LogicHelper.getIcon2Name(evt.myPartNames[0].getFirst());

                icon.setMesh(iconName);
            }

            var firstBlockIcon = chosenOne.getChildByName<MeshAnimatorObject>("Icon1");

            if (firstBlockIcon != null)
            {
                Str iconName = LogicHelper.getIcon2Name(evt.myPartNames[1].getFirst());

                firstBlockIcon.setMesh(iconName);
            }

            var secondBlockIcon = chosenOne.getChildByName<MeshAnimatorObject>("Icon2");

            if (secondBlockIcon != null)
            {
                Str iconName = LogicHelper.getIcon2Name(evt.myPartNames[2].getFirst());

                secondBlockIcon.setMesh(iconName);
            }

            var resultIcon = chosenOne.getChildByName<MeshAnimatorObject>("Icon3");

            if (resultIcon != null)
            {
                Str iconName = LogicHelper.getIcon2Name(evt.myResultName);

                resultIcon.setMesh(iconName);
            }
        }

        /// <summary>
        /// Same as setupIconsForThree with four parts: Icon0-Icon3 come from myPartNames[0..3] and
        /// Icon4 from the result, so four part entries are needed when those children exist.
        /// </summary>
        private void setupIconsForFour(DisplayObject chosenOne, CraftCompletedEvent evt)
        {
            var icon = chosenOne.getChildByName<MeshAnimatorObject>("Icon0");

            if (icon != null)
            {
                Str iconName = LogicHelper.getIcon2Name(evt.myPartNames[0].getFirst());

                icon.setMesh(iconName);
            }

            var firstBlockIcon = chosenOne.getChildByName<MeshAnimatorObject>("Icon1");

            if (firstBlockIcon != null)
            {
                Str iconName = LogicHelper.getIcon2Name(evt.myPartNames[1].getFirst());

                firstBlockIcon.setMesh(iconName);
            }

            var secondBlockIcon = chosenOne.getChildByName<MeshAnimatorObject>("Icon2");

            if (secondBlockIcon != null)
            {
                Str iconName = LogicHelper.getIcon2Name(evt.myPartNames[2].getFirst());

                secondBlockIcon.setMesh(iconName);
            }

            var thirdBlockIcon = chosenOne.getChildByName<MeshAnimatorObject>("Icon3");

            if (thirdBlockIcon != null)
            {
                Str iconName = LogicHelper.getIcon2Name(evt.myPartNames[3].getFirst());

                thirdBlockIcon.setMesh(iconName);
            }

            var resultIcon = chosenOne.getChildByName<MeshAnimatorObject>("Icon4");

            if (resultIcon != null)
            {
                Str iconName = LogicHelper.getIcon2Name(evt.myResultName);

                resultIcon.setMesh(iconName);
            }
        }

        protected override void onShow()
        {
            // Pop-in from scale 0.6 up to 1.06 over 0.5, then down to 1.0 over 0.1.
            this.transform.localScale = new Vector3(0.6f, 0.6f, this.transform.localScale.z);

            var endValue = -0.3f;
            ComponentUtils.setPositionY(this.transform, endValue);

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
                // Slides from Y offset -0.3 to 0 over 0.5. With myPositionOffset.y 0.2, the window
                // moves from -0.1 to 0.2.
                this.myTween2 = new FloatTween(0.5f, endValue, 0, null, delegate (object value)
                {
                    this.transform.localPosition = new Vector3(this.myPositionOffset.x, this.myPositionOffset.y + ((float)value), this.myPositionOffset.z);
                }, false);
            }

            myTween2.Rewind();
            TweenManager.addTween(myTween2);
        }

        /// <summary>
        /// Removing the tweens stops them while hidden; the OK button is re-enabled for the next
        /// show.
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

            if (this.myOkButton != null)
            {
                myOkButton.setEnabled(true);
            }
        }

        public void cancelShow()
        {
            // Acts only while shown, so the hide and unpause happen once however many callers
            // fire.
            if (isWindowShown)
            {
                this.hideNow();
                isWindowShown = false;
                GameTime.SetPausedBySystemTopWindow(false);
                ManuscriptEngine.allowExecution(true);
            }
        }
    }

    /// <summary>
    /// Raised when a collectible is found. CollectibleFoundWindow reads only myIsPlant.
    /// </summary>
    public class CollectibleFoundEvent : AbstractEvent
    {
        public Str myCollectibleName;
        public bool myIsPlant;

        public CollectibleFoundEvent(Str collectibleName, bool isPlant)
        {
            myCollectibleName = collectibleName;
            myIsPlant = isPlant;
        }
    }
}
