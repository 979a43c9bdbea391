/*
 * Base for dialog windows that step through a Dialog's frames on left clicks. setCurrentDialog
 * stores the dialog and runs onSetCurrentDialogDelegate. On frame 0 that delegate starts click
 * listening after GameSettings.DialogClickDelay, and on later frames it starts listening at once.
 * A skip button, if present, finishes the dialog. A destroy handler cancels the pending start job
 * and removes the click listener.
 */
using Audio;
using ni.events;
using ni.game.based.ui;
using ni.game.briefings;
using ni.game.tutorial;
using Tweening;
using UnityEngine;

namespace ni.ui
{
    public class BaseDialogWindow : UIWindowBaseObject
    {
        protected NIButtonMesh mySkipButton;
        protected Dialog currentDialog;
        public ActionCallback onSetCurrentDialogDelegate;
        private ScheduledJob myStartListenClickJob;
        private IListenerHolder myMouseClickEventListenerHolder;

        protected override void onCreated()
        {
            base.onCreated();
            this.mySkipButton = this.getChildByName<NIButtonMesh>("SkipButton");
            if (this.mySkipButton != null)
            {
                this.mySkipButton.addListener((NIButtonBaseMesh.onButtonPressed) (btn =>
                {
                    // Skipping is ignored when there is no dialog or it has already finished;
                    // tweens are stopped before the dialog is finished.
                    if (this.currentDialog == null || this.currentDialog.myIsFinished)
                        return;
                    this.destroyTweens();
                    this.currentDialog.finish();
                }));
                this.mySkipButton.myMeshAnimator.setDarken(false);
                TutorialManager.closeFogScreen();
            }
            this.onSetCurrentDialogDelegate = (ActionCallback) (() =>
            {
                if (this.currentDialog == null)
                    return;
                if (this.currentDialog.getCurrentFrame() == 0)
                {
                    // On frame 0, clicks are not listened to until the delayed job fires, so a
                    // click within that time does not advance the dialog.
                    this.myStartListenClickJob = GameContext.jobProcessor.Schedule(GameSettings.DialogClickDelay, (VoidAction) (() => this.startListenClick()), "StartListenClickJob", false, 0);
                }
                else
                {
                    this.startListenClick();
                }
            });
            this.addDestroyHandler((HookHandler) (() =>
            {
                if (this.myStartListenClickJob != null)
                    GameContext.jobProcessor.Cancel(this.myStartListenClickJob);
                if (this.myMouseClickEventListenerHolder == null)
                    return;
                this.myMouseClickEventListenerHolder.unlisten();
            }));
        }

        public virtual void initialize(DialogFrame frame)
        {
        }

        public void setCurrentDialog(Dialog dialog)
        {
            this.currentDialog = dialog;
            if (this.onSetCurrentDialogDelegate == null)
                return;
            this.onSetCurrentDialogDelegate();
        }

        private void startListenClick()
        {
            // Listening is set up at most once; later calls, whether from the delayed job or a new
            // dialog, keep the existing listener.
            if (this.myMouseClickEventListenerHolder != null)
                return;
            this.myMouseClickEventListenerHolder = this.listenEvents<MouseClickEvent>((EventCallback<MouseClickEvent>) (evt =>
            {
                // A click advances the dialog only if it is a left click, the dialog allows the
                // next frame, isActiveDeeply holds and the skip button is not being pressed.
                if (!evt.isLeftButtonClick || this.currentDialog == null || !this.currentDialog.canStartNextFrame() || !this.isActiveDeeply() || (this.mySkipButton != null && this.mySkipButton.isPressed()))
                    return;
                GameContext.audioManager.playSound("ui/button_click", false, 8, false);
                // The dialog's pending job is cancelled before the next frame starts.
                this.currentDialog.cancelJob();
                this.currentDialog.startNextFrame();
            }));
        }

        public virtual bool isAnyTweenWorking() => false;

        public virtual float getShowFrameTime() => 0.0f;

        public virtual void destroyTweens()
        {
        }
    }
}
