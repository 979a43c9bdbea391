using ni.animation.mesh;
using ni.game.based.ui;
using Tweening;
using UnityEngine;

namespace ni.ui.controls
{
    /// <summary>
    ///     A control that is itself an animator object, one frame per state (up, hover, down, disabled):
    ///     once initialized its box takes the mouse, and a left press and release on it calls its listeners.
    /// </summary>
    public class ButtonBaseControl : MeshAnimator
    {
        public delegate void onButtonPressed(ButtonBaseControl button);

        private onButtonPressed myListeners;
        private bool myIsPressed;

        /// <summary>Makes the control take the mouse: a box around its largest picture, hover states.</summary>
        public void initialize()
        {
            BoxCollider collider = ComponentUtils.getOrCreateComponent<BoxCollider>(this);
            Bounds bounds = calculateMaxAABB();
            collider.center = bounds.center;
            collider.size = new Vector3(bounds.size.x, bounds.size.y, 0f);
            registerHoverCollider(collider);
            addOnHoverEnterDelegate(delegate { setState(myIsPressed ? NIButtonStates.down : NIButtonStates.hover); });
            addOnHoverLeaveDelegate(delegate { setState(NIButtonStates.Up); });
            setState(NIButtonStates.Up);
        }

        public void addListener(onButtonPressed listener)
        {
            myListeners += listener;
        }

        protected void setState(NIButtonStates state)
        {
            setFrame((int)state);
        }

        protected override void onMouseDown(bool isRButton = false)
        {
            base.onMouseDown(isRButton);
            if (!isRButton)
            {
                myIsPressed = true;
                setState(NIButtonStates.down);
            }
        }

        protected override void onMouseUp(bool isRButton = false)
        {
            base.onMouseUp(isRButton);
            if (isRButton || !myIsPressed)
            {
                return;
            }
            myIsPressed = false;
            setState(isMouseHovered() ? NIButtonStates.hover : NIButtonStates.Up);
            if (isMouseHovered())
            {
                press();
            }
        }

        /// <summary>The press: the click sound, then the listeners.</summary>
        protected virtual void press()
        {
            NIButtonBase.playSound(GameSettings.DefaultButtonClickSound);
            if (myListeners != null)
            {
                myListeners(this);
            }
        }
    }
}
