/*
 * Tutorial box loaded from the tutorial window layout that shows text, an optional mouse icon with
 * blinking "click to continue" text, and a checkbox that hides tutorials. Callers set text, target
 * position, distance and the mouse-icon flag before onSetup runs, since onSetup reads them.
 * onSetup finds the named children, links the checkbox to the user profile, starts the blink
 * tween, fills and resizes the text, then places the box. Placement picks the screen corner
 * farthest from the target, steps from the target toward it by the target distance, then clamps
 * the box inside the camera bounds.
 */
using ni.game.based;
using ni.game.based.text;
using ni.ui;
using ni.ui.tooltip;
using ni.utils.str;
using TMPro;
using UnityEngine;
using Tweening;
using Collections;
using ni.game.based.ui;
using ni.utils;
using ni.camera;
using ni.events;
using ni.utils.math;
using ni.animation.mesh;
using ni.manuscript.expressions.functions;

namespace ni.game.tutorial
{
    public class BaseTutorialWindow : TooltipBase
    {
        protected Vector2 myTargetPosition = Vector2.zero;
        protected string myText;
        protected TextObjectTMP myTutorialText;
        protected Vector3 myOriginalTutorialTextPosition;
        protected NICheckboxMesh myHideTutorialsCheckbox;
        protected TextObjectTMP myClickToContinueText;
        protected TextObjectTMP myHideTutorialsText;
        private ITweener myClickToContinueTextTween;
        private static readonly Str str_TutorialBoxPath = Str.create("Data/Windows/Tutorial");
        
        protected MeshAnimatorObject myMouseIcon;
        private bool myIsShowMouseIcon = true;
        /// <summary>
        /// At the default 0 the direction is scaled to nothing, so the box centre starts on the
        /// target itself.
        /// </summary>
        protected float myTargetToBoxDistance;
        protected MeshAnimator myTooltipMainWindowAsMeshAnimator;
        
        protected override BaseObject getContent()
        {
            UIWindowBaseObject aWindow = GameContext.windowManager.createAsControl<UIWindowBaseObject>(str_TutorialBoxPath.String);
            aWindow.loadFromFile(str_TutorialBoxPath);
            return aWindow;
        }

        protected override void onCreated()
        {
            base.onCreated();
            registerForUpdates();
            // The blink tween is taken out of the tween manager when the window is destroyed.
            addDestroyHandler(new HookHandler(() => TweenManager.removeTween(myClickToContinueTextTween)));
        }

        public void setBoxText(string text)
        {
            myText = text;
        }

        public void setTargetDistance(float distance)
        {
            myTargetToBoxDistance = distance;
        }

        public void setTargetPosition(Vector2 position)
        {
            myTargetPosition = position;
        }

        public void setShowMouseIcon(bool isVisible)
        {
            myIsShowMouseIcon = isVisible;
        }
        
        protected Vector2 getHideTutorialsCheckboxSize()
        {
            if (myHideTutorialsCheckbox != null)
            {
                return myHideTutorialsCheckbox.calculateMaxAABB().size;
            }

            return Vector2.zero;
        }

        protected override void onSetup(BaseObject tooltipOwner)
        {
            myTooltipMainWindowAsMeshAnimator = getChildByName<MeshAnimator>("TooltipMainWindow");
			
            myHideTutorialsCheckbox = getChildByName<NICheckboxMesh>("HideTutorialsCheckbox");

            if (myHideTutorialsCheckbox != null)
            {
                // Checked means hints hidden, so the box starts as the inverse of the profile
                // flag, which defaults to GameSettings.ShowHints; a toggle stores the inverse of
                // the new state and saves.
                myHideTutorialsCheckbox.setChecked(!GameContext.userProfile.hasFlagValue("CURRENT_HINT_CHECKBOX_STATE", GameSettings.ShowHints));
                myHideTutorialsCheckbox.addListener(delegate
                {
                    GameContext.userProfile.putBoolValue("CURRENT_HINT_CHECKBOX_STATE", !myHideTutorialsCheckbox.isChecked());
                    GameContext.userProfile.save(false);
                });
            
                // WaitForClick.isWaitingAllowed is false only while the pointer is over the
                // checkbox.
                myHideTutorialsCheckbox.addOnHoverEnterDelegate(() => { WaitForClick.isWaitingAllowed = false; });
                myHideTutorialsCheckbox.addOnHoverLeaveDelegate(() => { WaitForClick.isWaitingAllowed = true; });
            
                // TutorialManager.addObject registers with the fog screen window, so one must be
                // open; false skips the pulse tween.
                TutorialManager.addObject(myHideTutorialsCheckbox.getEntity(), false);
            }

            myMouseIcon = getChildByName<MeshAnimatorObject>("MouseIcon");
            if (myMouseIcon != null)
            {
                myMouseIcon.setActive(myIsShowMouseIcon);
            }
            
            myClickToContinueText = getChildByName<TextObjectTMP>("ClickToContinueText");
            myHideTutorialsText = getChildByName<TextObjectTMP>("HideTutorialsText");
            
            // This child is used without a null check, so the layout must contain
            // ClickToContinueText.
            myClickToContinueText.setActive(myIsShowMouseIcon);
            if (myIsShowMouseIcon)
            {
                // Built once and reused on later setups, but added to the tween manager on each
                // setup.
                if (myClickToContinueTextTween == null)
                {
                    myClickToContinueTextTween = new TweenGroup(TweenFactory.BuildAlphableFadeTween(myClickToContinueText, false, 1.0f, 0.0f, 1.0f, null), false).Play(true);
                }
                TweenManager.addTween(myClickToContinueTextTween);
            }
            
            myTutorialText = getChildByName<TextObjectTMP>("TutorialText");
            if (myTutorialText != null)
            {
                // Recorded before resizeBox runs, which happens only when text was set.
                myOriginalTutorialTextPosition = myTutorialText.transform.localPosition;
                if (!string.IsNullOrEmpty(myText))
                {
                    myTutorialText.setText(myText);

                    resizeBox();
                }
            }

            setBoxPosition();
            if (myTooltipMainWindowAsMeshAnimator != null)
            {
                MoveAnimator.moveTo(myTooltipMainWindowAsMeshAnimator, myTooltipMainWindowAsMeshAnimator.transform.localPosition, null);
            }
        }

        /// <summary>
        /// Size comes from the main window animator when present, otherwise from the base tooltip.
        /// </summary>
        public override float getWindowWidth()
        {
            if (myTooltipMainWindowAsMeshAnimator != null)
            {
                return myTooltipMainWindowAsMeshAnimator.getWindowWidth();
            }

            return base.getWindowWidth();
        }

        public override float getWindowHeight()
        {
            if (myTooltipMainWindowAsMeshAnimator != null)
            {
                return myTooltipMainWindowAsMeshAnimator.getWindowHeight();
            }

            return base.getWindowHeight();
        }

        protected virtual void resizeBox()
        {
        }

        /// <summary>
        /// The candidates are the four centres that put the box flush in a screen corner; the one
        /// with the largest squared distance to the target wins, and ties keep the earlier corner.
        /// </summary>
        public virtual Vector2 getOutermostPoint(Vector2 target)
        {
            Vector2 _windowSize = getWindowSize() / 2;
            var _points = new[]
            {
                new Vector2(CameraUtils.getMinX() + _windowSize.x, CameraUtils.getMinY() + _windowSize.y),
                new Vector2(CameraUtils.getMinX() + _windowSize.x, CameraUtils.getMaxY() - _windowSize.y),
                new Vector2(CameraUtils.getMaxX() - _windowSize.x, CameraUtils.getMinY() + _windowSize.y),
                new Vector2(CameraUtils.getMaxX() - _windowSize.x, CameraUtils.getMaxY() - _windowSize.y)
            };

            Vector2 _result = _points[0];
            float _maxDistance = 0;

            for (int _i = 0; _i < _points.Length; _i++)
            {
                float _lengthSqr = (target - _points[_i]).sqrMagnitude;
                if (_lengthSqr > _maxDistance)
                {
                    _maxDistance = _lengthSqr;
                    _result = _points[_i];
                }
            }

            return _result;
        }

        protected Vector2 getWindowSize()
        {
            return new Vector2(getWindowWidth(), getWindowHeight());
        }

        private void setBoxPosition()
        {
            Vector2 _boxPosition = getOutermostPoint(myTargetPosition);
            
            // Example: target (0,0), chosen corner (3,4) and distance 2 give direction (0.6,0.8)
            // and box centre (1.2,1.6); a target exactly on the corner gives a zero direction and
            // the box stays on the target.
            Vector2 _positionToClamp = _boxPosition - myTargetPosition;
            _positionToClamp = _positionToClamp.normalized * myTargetToBoxDistance;
            _boxPosition = myTargetPosition + _positionToClamp;
            
            setBoxPosition(_boxPosition.x, _boxPosition.y);
        }

        /// <summary>
        /// x and y are a centre; they become the top-left corner, rounded to two decimals and
        /// clamped to x in [minX, maxX - width] and y in [minY + height, maxY].
        /// </summary>
        public virtual void setBoxPosition(float x, float y)
        {
            Vector2 _size = getWindowSize();
            
            // Example: centre (1.2,1.6) with size (2,1) becomes corner (0.2,2.1) before clamping.
            x = Mathf.Clamp(NIMathUtils.roundXdigits(x - _size.x / 2, 2), CameraUtils.getMinX(), CameraUtils.getMaxX() - _size.x);
            y = Mathf.Clamp(NIMathUtils.roundXdigits(y + _size.y / 2, 2), CameraUtils.getMinY() + _size.y, CameraUtils.getMaxY());
            
            transform.position = new Vector3(x, y, transform.position.z);
        }
    }
}
