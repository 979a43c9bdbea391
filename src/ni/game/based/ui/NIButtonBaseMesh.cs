using Audio;
using EditorEvents;
using ni.game.gameresources.events;
using ni.serialization;
using ni.utils.str;
using Tweening;
using UnityEngine;

namespace ni.game.based.ui
{
    /// <summary>
    ///     A button drawn by an animator object, one frame per state (up, hover, down, disabled): a left
    ///     press and release on it calls its listeners and fires an ActionEvent of its BUTTON_ACTION.
    /// </summary>
    public class NIButtonBaseMesh : MeshAnimatorObject
    {
        public delegate void onButtonPressed(NIButtonBaseMesh button);

        public delegate void OnSetStateDelegate(NIButtonStates previousState, NIButtonStates currentState);

        /// <summary>The action told to the game (ActionEvent) when the button is pressed; none when empty.</summary>
        public string BUTTON_ACTION = string.Empty;

        protected Str myClickSound = GameSettings.DefaultButtonClickSound;
        protected Str myHoverSound = GameSettings.DefaultButtonHoverSound;

        private onButtonPressed myListeners;
        private OnSetStateDelegate myOnSetStateDelegate;
        private NIButtonStates myState = NIButtonStates.Up;
        private bool myIsPressed;

        protected override void onBaseObjectConstructed(ForwardingEntity thisEntity)
        {
            base.onBaseObjectConstructed(thisEntity);
            addOnHoverEnterDelegate(onHoverEnter);
            addOnHoverLeaveDelegate(onHoverLeave);
        }

        protected override void _unSerializeImpl(JsonSerializer serializer, bool callOnCreate)
        {
            base._unSerializeImpl(serializer, false);
            BUTTON_ACTION = serializer.getString("BUTTON_ACTION", BUTTON_ACTION);
            if (callOnCreate)
            {
                onCreated();
            }
        }

        /// <summary>Shows the animator object of that name at the current state's frame; its box takes the mouse.</summary>
        public override void setMesh(Str resName)
        {
            base.setMesh(resName);
            registerHoverBox();
            setState(myState);
        }

        public void addListener(onButtonPressed listener)
        {
            myListeners += listener;
        }

        public void removeAllListeners()
        {
            myListeners = null;
        }

        public void addOnSetStateDelegate(OnSetStateDelegate onSetState)
        {
            myOnSetStateDelegate += onSetState;
        }

        public NIButtonStates getCurrentState()
        {
            return myState;
        }

        /// <summary>Shows the state's frame; the state delegates learn of a change.</summary>
        public void setState(NIButtonStates state)
        {
            NIButtonStates previousState = myState;
            myState = state;
            if (myMeshAnimator != null)
            {
                setFrame((int)state);
            }
            if (previousState != state && myOnSetStateDelegate != null)
            {
                myOnSetStateDelegate(previousState, state);
            }
        }

        /// <summary>Whether the left button went down on this button and is not yet released.</summary>
        public bool isPressed()
        {
            return myIsPressed;
        }

        /// <summary>An enabled button shows its up frame, a disabled one its disabled frame, and takes no presses.</summary>
        protected override void _sys_setEnabled()
        {
            setState(isEnabled() ? NIButtonStates.Up : NIButtonStates.disabled);
        }

        protected override void onMouseDown(bool isRButton = false)
        {
            base.onMouseDown(isRButton);
            if (!isRButton && isEnabled())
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
            if (isEnabled())
            {
                setState(isMouseHovered() ? NIButtonStates.hover : NIButtonStates.Up);
                if (isMouseHovered())
                {
                    press();
                }
            }
        }

        /// <summary>The press: the click sound, the listeners, then the button's action.</summary>
        protected virtual void press()
        {
            NIButtonBase.playSound(myClickSound);
            if (myListeners != null)
            {
                myListeners(this);
            }
            if (!string.IsNullOrEmpty(BUTTON_ACTION))
            {
                GameContext.eventRouter.fireEvent(new ActionEvent(BUTTON_ACTION, this));
            }
        }

        private void onHoverEnter()
        {
            if (isEnabled())
            {
                setState(myIsPressed ? NIButtonStates.down : NIButtonStates.hover);
                NIButtonBase.playSound(myHoverSound);
            }
        }

        private void onHoverLeave()
        {
            if (isEnabled())
            {
                setState(NIButtonStates.Up);
            }
        }
    }
}
