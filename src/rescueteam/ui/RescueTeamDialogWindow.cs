/*
 * Runs a two-sided dialog window: a background mesh, left and right character meshes, and a left
 * and a right text box, each made of a text object and a Multiline frame. initialize applies one
 * DialogFrame. It sets the background if one is given and shows or hides each character by whether
 * it has a resource. It then shows the left text if present, otherwise the right text, otherwise
 * neither box. On the first frame, changes apply at once. On any later frame they are animated:
 * characters shrink out, swap mesh and drop back in, while text boxes flip out and grow back with
 * a fade. Every tween is stored in a field so isAnyTweenWorking can report running animations and
 * destroyTweens can stop them.
 */
using System;
using ni.game;
using ni.game.based;
using ni.game.based.text;
using ni.game.briefings;
using ni.game.logic;
using ni.ui;
using ni.utils.color;
using ni.utils.str;
using Tweening;
using Collections;
using UnityEngine;
using Object = System.Object;

namespace rescueteam.ui
{
    public class RescueTeamDialogWindow : BaseDialogWindow
    {
        /// <summary>
        /// Found by child name in onCreated; only BackScreen, BackLeft and BackRight are
        /// null-checked before use.
        /// </summary>
        private MeshAnimatorObject myBackScreen;
        private MeshAnimatorObject myLeftBack;
        private MeshAnimatorObject myLeftCharacter;
        private MeshAnimatorObject myRightBack;
        private MeshAnimatorObject myRightCharacter;

        private TextObjectTMP myDialogTextLeft;
        private NIContainer myTextBoxLeftContainer;
        private Multiline myTextBoxLeft;
        
        private TextObjectTMP myDialogTextRight;
        private NIContainer myTextBoxRightContainer;
        private Multiline myTextBoxRight;

        /// <summary>
        /// Character tweens are built once on first need and then rewound and reused. Text box
        /// tweens are rebuilt on every animated text change.
        /// </summary>
        private ITweener myLeftCharacterZoomOutTween;
        private ITweener myLeftCharacterZoomInTween;
        private ITweener myTextBoxZoomOutTween;
        private ITweener myTextBoxZoomInTween;
        private ITweener myTextBoxAlphaTween;

        private ITweener myRightCharacterZoomOutTween;
        private ITweener myRightCharacterZoomInTween;

        /// <summary>
        /// Full length of one frame transition. Each character phase and the text box flip-out take
        /// half of it (0.42 s), and each fade takes a quarter (0.21 s).
        /// </summary>
        public const float zoomTimeInSeconds = 0.84f;

        /// <summary>
        /// Side targeted by the previous setCharacterText call; the next animated change fades and
        /// flips this side out. It starts false, so the first animated change treats the right box
        /// as the old one.
        /// </summary>
        private bool myLastTextBoxWasLeft;
        
        protected override void onCreated()
        {
            base.onCreated();

            getChildByName<BaseObject>("FogSprite").setActive(false);
            
            myBackScreen = getChildByName<MeshAnimatorObject>("BackScreen");
            myLeftBack = getChildByName<MeshAnimatorObject>("BackLeft");
            myLeftCharacter = getChildByName<MeshAnimatorObject>("Character0");

            myRightBack = getChildByName<MeshAnimatorObject>("BackRight");
            myRightCharacter = getChildByName<MeshAnimatorObject>("Character1");
            
            
            // Character0 and Character1 are dereferenced without a null check, so the window's
            // children must include both.
            if(myLeftBack != null)
                myLeftBack.myMeshAnimator.setDarken(false, false);
            myLeftCharacter.myMeshAnimator.setDarken(false, false);

            if(myRightBack != null)
                myRightBack.myMeshAnimator.setDarken(false, false);
            myRightCharacter.myMeshAnimator.setDarken(false, false);
            
            myTextBoxLeftContainer = getChildByName<NIContainer>("TextBoxLeftContainer");
            myTextBoxLeft = getChildByName<Multiline>("TextBoxLeft");
            myDialogTextLeft = getChildByName<TextObjectTMP>("DialogTextLeft");
            myDialogTextLeft.darkenText(false);
            // Both boxes start fully transparent until a frame supplies text.
            setTextBoxAlpha(0, isLeftText: true);
            
            myTextBoxRightContainer = getChildByName<NIContainer>("TextBoxRightContainer");
            myTextBoxRight = getChildByName<Multiline>("TextBoxRight");
            myDialogTextRight = getChildByName<TextObjectTMP>("DialogTextRight");
            // Only the right text gets this X-scale change by -1; the left text keeps its scale.
            myDialogTextRight.transform.localScale = ComponentUtils.ScaleX(myDialogTextRight.transform.localScale, -1f);
            myDialogTextRight.darkenText(false);
            setTextBoxAlpha(0, isLeftText: false);
        }

        /// <summary>
        /// An empty background resource leaves the previous background in place. When a frame has
        /// both texts, only the left one is shown and the right text is ignored.
        /// </summary>
        public override void initialize(DialogFrame frame)
        {
            if (!Str.isNullOrEmpty(frame.myBackgroundRes))
            {
                setBackRes(frame.myBackgroundRes);
            }

            if (!Str.isNullOrEmpty(frame.myLeftRes))
            {
                setLeftCharacterRes(frame.myLeftRes);
                setLeftCharacterActive(true);
            }
            else
            {
                setLeftCharacterActive(false);
            }

            if (!Str.isNullOrEmpty(frame.myRightRes))
            {
                setRightCharacterRes(frame.myRightRes);
                setRightCharacterActive(true);
            }
            else
            {
                setRightCharacterActive(false);
            }


            if (!string.IsNullOrEmpty(frame.myLeftText))
            {
                setCharacterText(frame.myLeftText, isLeftText: true);
            }
            else if (!string.IsNullOrEmpty(frame.myRightText))
            {
                setCharacterText(frame.myRightText, isLeftText: false);
            }
            else
            {
                hideTextBox();
            }
        }

        /// <summary>
        /// Sets the same alpha on the text and its frame for one side. Each part is checked for
        /// null and isAlive, so a fade tween that ticks after a part is gone skips that part.
        /// </summary>
        public void setTextBoxAlpha(float value, bool isLeftText)
        {
            if (isLeftText)
            {
                if (myDialogTextLeft != null && myDialogTextLeft.isAlive())
                {
                    myDialogTextLeft.setAlpha(value);
                }
                if (myTextBoxLeft != null && myTextBoxLeft.isAlive())
                {
                    myTextBoxLeft.setAlpha(value);
                }
            }
            else
            {
                if (myDialogTextRight != null && myDialogTextRight.isAlive())
                {
                    myDialogTextRight.setAlpha(value);
                }
                if (myTextBoxRight != null && myTextBoxRight.isAlive())
                {
                    myTextBoxRight.setAlpha(value);
                }
            }
        }

        public void setBackRes(Str resName)
        {
            if (myBackScreen != null)
                myBackScreen.setMesh(resName);
        }

        /// <summary>
        /// The base dialog code can read this as the frame transition length; it is also the base
        /// for every tween duration in this class.
        /// </summary>
        public override float getShowFrameTime()
        {
            return zoomTimeInSeconds;
        }

        public void setLeftCharacterRes(Str resName)
        {
            // Compares Str references, not contents, so only the exact same instance skips the
            // change.
            if (ReferenceEquals(myLeftCharacter.getResName(), resName))
                return;
            
            // Needs currentDialog to be set. Frame 0 swaps the mesh instantly; every later frame
            // animates the swap.
            if (currentDialog.getCurrentFrame() > 0)
            {
                myLeftCharacterZoomOutTween ??=
                    TweenFactory.BuildTransformStretchTween(
                        myLeftCharacter.transform, false, getShowFrameTime() / 2);
                    
                // Removing and rewinding before re-adding makes a repeated call restart the shrink
                // from the beginning.
                TweenManager.removeTween(myLeftCharacterZoomOutTween);
                myLeftCharacterZoomOutTween.Rewind();
                    
                // The callback is replaced on every call so it captures the newest resName. It
                // swaps the mesh at the midpoint and only then starts the zoom-in.
                myLeftCharacterZoomOutTween.SetCallback(() =>
                {
                    myLeftCharacter.setMesh(resName);
                    myLeftCharacter.myMeshAnimator.setDarken(false, false);
                    TweenManager.addTween(myLeftCharacterZoomInTween);
                });
                TweenManager.addTween(myLeftCharacterZoomOutTween);
                    
                // Building this after the zoom-out is queued is fine, because the callback reads
                // this field when it fires, not when the lambda was created.
                myLeftCharacterZoomInTween ??=
                    TweenFactory.BuildTransformDropTween(
                        myLeftCharacter.transform, false, getShowFrameTime() / 2);

                // Only reset here; the zoom-out callback is what adds it to the TweenManager.
                TweenManager.removeTween(myLeftCharacterZoomInTween);
                myLeftCharacterZoomInTween.Rewind();
                    
            }
            else
            {
                myLeftCharacter.setMesh(resName);
                myLeftCharacter.myMeshAnimator.setDarken(false, false);
            }
        }
        
        public void setRightCharacterRes(Str resName)
        {
            // Mirrors setLeftCharacterRes for the right character, with its own pair of reusable
            // tweens.
            if (ReferenceEquals(myRightCharacter.getResName(), resName))
                return;
            
            if (currentDialog.getCurrentFrame() > 0)
            {
                myRightCharacterZoomOutTween ??=
                    TweenFactory.BuildTransformStretchTween(
                        myRightCharacter.transform, false, getShowFrameTime() / 2);
                TweenManager.removeTween(myRightCharacterZoomOutTween);
                myRightCharacterZoomOutTween.Rewind();
                    
                myRightCharacterZoomOutTween.SetCallback(() =>
                {
                    myRightCharacter.setMesh(resName);
                    myRightCharacter.myMeshAnimator.setDarken(false, false);
                    TweenManager.addTween(myRightCharacterZoomInTween);
                });
                TweenManager.addTween(myRightCharacterZoomOutTween);
                    
                myRightCharacterZoomInTween ??=
                    TweenFactory.BuildTransformDropTween(
                        myRightCharacter.transform, false, getShowFrameTime() / 2);

                TweenManager.removeTween(myRightCharacterZoomInTween);
                myRightCharacterZoomInTween.Rewind();
            }
            else
            {
                myRightCharacter.setMesh(resName);
                myRightCharacter.myMeshAnimator.setDarken(false, false);
            }
        }
        
        public void setLeftCharacterActive(bool isActive)
        {
            myLeftCharacter.setActive(isActive);
        }
        
        public void setRightCharacterActive(bool isActive)
        {
            myRightCharacter.setActive(isActive);
        }

        /// <summary>
        /// The text grow-in is a TweenGroup, so its two flip steps are covered through
        /// myTextBoxZoomInTween.
        /// </summary>
        public override bool isAnyTweenWorking()
        {
            return TweenManager.isTweenRunning(myLeftCharacterZoomOutTween) ||
                   TweenManager.isTweenRunning(myLeftCharacterZoomInTween) ||
                   TweenManager.isTweenRunning(myTextBoxZoomOutTween) ||
                   TweenManager.isTweenRunning(myTextBoxZoomInTween) ||
                    TweenManager.isTweenRunning(myRightCharacterZoomOutTween) ||
                    TweenManager.isTweenRunning(myRightCharacterZoomInTween) ||
                    TweenManager.isTweenRunning(myTextBoxAlphaTween);
        }

        /// <summary>
        /// Stops and then destroys each tween that has been created; fields never assigned are
        /// skipped.
        /// </summary>
        public override void destroyTweens()
        {
            if (myLeftCharacterZoomOutTween != null)
            {
                myLeftCharacterZoomOutTween.Stop(false);
                myLeftCharacterZoomOutTween.destroy(false);
            }

            if (myLeftCharacterZoomInTween != null)
            {
                myLeftCharacterZoomInTween.Stop(false);
                myLeftCharacterZoomInTween.destroy(false);
            }

            if (myTextBoxZoomOutTween != null)
            {
                myTextBoxZoomOutTween.Stop(false);
                myTextBoxZoomOutTween.destroy(false);
            }

            if (myTextBoxZoomInTween != null)
            {
                myTextBoxZoomInTween.Stop(false);
                myTextBoxZoomInTween.destroy(false);
            }

            if (myRightCharacterZoomOutTween != null)
            {
                myRightCharacterZoomOutTween.Stop(false);
                myRightCharacterZoomOutTween.destroy(false);
            }

            if (myRightCharacterZoomInTween != null)
            {
                myRightCharacterZoomInTween.Stop(false);
                myRightCharacterZoomInTween.destroy(false);
            }

            if (myTextBoxAlphaTween != null)
            {
                myTextBoxAlphaTween.Stop(false);
                myTextBoxAlphaTween.destroy(false);
            }
        }

        /// <summary>
        /// Animated path, each step 0.84 s based: the old box flips from 1 to 0.1 over 0.42 s while
        /// fading 1 to 0 over 0.21 s. The callback then fills the new box, grows it 0.1 to 1.09
        /// over 0.336 s and 1.09 to 1 over 0.084 s (0.42 s total), and fades it 0 to 1 over 0.21 s.
        /// </summary>
        public void setCharacterText(string text, bool isLeftText)
        {
            if (currentDialog.getCurrentFrame() > 0)
            {
                myTextBoxZoomOutTween = TweenFactory.BuildTransformFlipTween(myLastTextBoxWasLeft? myTextBoxLeftContainer.transform:myTextBoxRightContainer.transform,
                    1f, 0.1f, false, getShowFrameTime() / 2);

                myTextBoxZoomOutTween.SetCallback(() =>
                {
                    _setDialogText(text, isLeftText);
                    ITweener[] tweens = new ITweener[]
                    {
                        TweenFactory.BuildTransformFlipTween(isLeftText? myTextBoxLeftContainer.transform:myTextBoxRightContainer.transform, 0.1f, 1.09f, false,
                            getShowFrameTime() / 10 * 4),
                        TweenFactory.BuildTransformFlipTween(isLeftText? myTextBoxLeftContainer.transform:myTextBoxRightContainer.transform, 1.09f, 1, false,
                            getShowFrameTime() / 10)
                    };

                    // The grow-in steps are grouped so the overshoot to 1.09 and the settle to 1
                    // play as one tracked tween.
                    myTextBoxZoomInTween = new TweenGroup(tweens, false);
                    TweenManager.addTween(myTextBoxZoomInTween);

                    myTextBoxAlphaTween = createAlphaTween(getShowFrameTime() / 4, 0, 1, isLeftText);
                    TweenManager.addTween(myTextBoxAlphaTween);
                });

                TweenManager.addTween(myTextBoxZoomOutTween);
                
                // This fade-out runs alongside the flip-out instead of after it.
                myTextBoxAlphaTween = createAlphaTween(getShowFrameTime() / 4, 1, 0, myLastTextBoxWasLeft);
                TweenManager.addTween(myTextBoxAlphaTween);
            }
            else
            {
                _setDialogText(text, isLeftText);
                setTextBoxAlpha(1, isLeftText);
            }

            // Updated straight away, before the flip-out callback fires, so a second call during
            // the flip treats this new side as the one to hide.
            myLastTextBoxWasLeft = isLeftText;
        }

        /// <summary>
        /// Localizes the text key and formats it with the active player's name as {0}; any other
        /// placeholder in the localized string would make string.Format throw. Then sizes frame
        /// part 2 to the text height minus 1.64, clamped at 0: a height of 3.0 gives 1.36, and 1.2
        /// gives 0. The text is placed at minus half the frame height and the frame at plus half.
        /// </summary>
        private void _setDialogText(string text, bool isLeftText)
        {
            if (isLeftText)
            {
                myDialogTextLeft.setTextAsIs(string.Format(GameContext.locale.Localize(text), GameContext.userProfile.getActivePlayerName()));
            
                float textHeight = myDialogTextLeft.getTextHeight();
                myTextBoxLeft.setPartHeight(2, Mathf.Max(textHeight - 1.64f, 0));
                myTextBoxLeft.applyModifications();
            
                myDialogTextLeft.transform.localPosition =
                    ComponentUtils.changeY(myDialogTextLeft.transform.localPosition, -myTextBoxLeft.getWindowHeight() / 2);
                myTextBoxLeft.transform.localPosition =
                    ComponentUtils.changeY(myTextBoxLeft.transform.localPosition, myTextBoxLeft.getWindowHeight() / 2);
                // Hides the opposite box so only the box holding the new text can be visible.
                setTextBoxAlpha(0, isLeftText: false);
            }
            else
            {
                myDialogTextRight.setTextAsIs(string.Format(GameContext.locale.Localize(text), GameContext.userProfile.getActivePlayerName()));
        
                float textHeight = myDialogTextRight.getTextHeight();
                myTextBoxRight.setPartHeight(2, Mathf.Max(textHeight - 1.64f, 0));
                myTextBoxRight.applyModifications();
            
                myDialogTextRight.transform.localPosition =
                    ComponentUtils.changeY(myDialogTextRight.transform.localPosition, -myTextBoxRight.getWindowHeight() / 2);
                myTextBoxRight.transform.localPosition =
                    ComponentUtils.changeY(myTextBoxRight.transform.localPosition, myTextBoxRight.getWindowHeight() / 2);
                setTextBoxAlpha(0, isLeftText: true);
            }
        }
        
        /// <summary>
        /// Used when a frame has no text on either side.
        /// </summary>
        private void hideTextBox()
        {
            setTextBoxAlpha(0, isLeftText: true);
            setTextBoxAlpha(0, isLeftText: false);
        }
        
        /// <summary>
        /// Linear fade between the two alphas for one side. The boxed tween value is cast back to
        /// float on every tick. The tween is returned unstarted; callers add it to the
        /// TweenManager.
        /// </summary>
        private ITweener createAlphaTween(float duration, float fromValue, float toValue, bool isLeftText)
        {
            return new FloatTween(duration, fromValue, toValue, EaseFunctions2.Linear, value =>
            {
                float newValue = (float) value;
                setTextBoxAlpha(newValue, isLeftText);
            }, false);
        }
    }
}
