/*
 * Shows one frame of a Comics object at a time, which must be assigned to currentComics before the
 * buttons do anything. initialize draws the current frame's background and text and sets the
 * buttons' enabled states. The next, back and skip buttons drive the Comics. Next completes the
 * comics on the last frame. Skip completes it at once on the last frame, and on earlier frames it
 * pauses the timer and asks for confirmation.
 */
using ni.events;
using ni.game.based;
using ni.game.based.text;
using ni.game.based.ui;
using ni.game.briefings;
using ni.utils.str;
using Tweening;
using UnityEngine;

namespace ni.ui
{
    public class ComicsWindow : UIWindowBaseObject
    {
        private MeshAnimatorObject myBackScreen;
        private TextObjectTMP myComicsText;
        private NIButtonMesh myNextButton;
        private NIButtonMesh myBackButton;
        private NIButtonMesh mySkipButton;
        public Comics currentComics;

        protected override void onCreated()
        {
            base.onCreated();
            this.myBackScreen = this.getChildByName<MeshAnimatorObject>("BackScreen");
            this.myComicsText = this.getChildByName<TextObjectTMP>("ComicsText");
            this.myNextButton = this.getChildByName<NIButtonMesh>("NextComicsButton");
            this.myNextButton.addListener((NIButtonBaseMesh.onButtonPressed) (btn =>
            {
                if (this.currentComics == null)
                    return;
                // The pressed button stays disabled until initialize runs again, which always
                // re-enables next and re-enables back only past the first frame.
                btn.setEnabled(false);
                // The last frame index is getFramesCount() - 1; with 5 frames, pressing next on
                // index 4 completes the comics.
                if (this.currentComics.getCurrentFrameIndex() >= this.currentComics.getFramesCount() - 1)
                    this.currentComics.complete();
                else
                    this.currentComics.startNextFrame();
            }));
            this.myBackButton = this.getChildByName<NIButtonMesh>("BackComicsButton");
            this.myBackButton.addListener((NIButtonBaseMesh.onButtonPressed) (btn =>
            {
                if (this.currentComics == null)
                    return;
                btn.setEnabled(false);
                this.currentComics.startPreviousFrame();
            }));
            this.mySkipButton = this.getChildByName<NIButtonMesh>("SkipComicsButton");
            this.mySkipButton.addListener((NIButtonBaseMesh.onButtonPressed) (btn =>
            {
                if (this.currentComics == null)
                    return;
                this.currentComics.setTimerPause(true);
                if (this.currentComics.getCurrentFrameIndex() >= this.currentComics.getFramesCount() - 1)
                {
                    this.currentComics.complete();
                }
                else
                {
                    // The confirmation opens with this window's own window type.
                    ConfirmationWindowMesh activatedMesh = GameContext.windowManager.openWindowWithFog<ConfirmationWindowMesh>(GameSettings.ConfirmationWindowPath(), this.getWindowType());
                    activatedMesh.setFirstText("%EXIT_COMICS?%");
                    activatedMesh.setActionButtonText("%YES_BTN%");
                    activatedMesh.setCancelButtonText("%NO_BTN%");
                    activatedMesh.setActionDelegate(() =>
                    {
                        // Yes closes the confirmation and completes the comics, or destroys this
                        // window if no comics is attached any more.
                        if (activatedMesh != null)
                            activatedMesh.destroy();
                        if (this.currentComics != null)
                            this.currentComics.complete();
                        else
                            this.destroy();
                    });
                    // Runs through closeWindow in ConfirmationWindowBase, which the cancel button
                    // calls, and resumes the paused timer.
                    activatedMesh.setClosedDelegate(() =>
                    {
                        if (this.currentComics == null)
                            return;
                        this.currentComics.setTimerPause(false);
                    });
                }
            }));
        }

        public void initialize()
        {
            if (this.currentComics == null)
                return;
            Str frameBackgroundRes = this.currentComics.getCurrentFrameBackgroundRes();
            // An empty background resource keeps the previous frame's background.
            if (!Str.isNullOrEmpty(frameBackgroundRes))
                this.myBackScreen.setMesh(frameBackgroundRes);
            string frameText = this.currentComics.getCurrentFrameText();
            this.myComicsText.setText(!string.IsNullOrEmpty(frameText) ? frameText : string.Empty);
            // Back is enabled only past the first frame, while next is always re-enabled.
            this.myBackButton.setEnabled(this.currentComics.getCurrentFrameIndex() > 0);
            this.myNextButton.setEnabled(true);
        }
    }
}
