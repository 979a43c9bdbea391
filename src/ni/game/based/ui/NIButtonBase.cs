using Audio;
using EditorEvents;
using ni.game.gameresources.events;
using ni.serialization;
using ni.utils.str;
using Tweening;

namespace ni.game.based.ui
{
    /// <summary>
    ///     The editor's button: a state (up, hover, down, disabled) that the mouse changes; a left press and
    ///     release on it calls its listeners and fires an ActionEvent of its BUTTON_ACTION.
    /// </summary>
    public class NIButtonBase : BaseObject
    {
        public delegate void onButtonPressed(NIButtonBase button);

        /// <summary>The action told to the game (ActionEvent) when the button is pressed; none when empty.</summary>
        public string BUTTON_ACTION = string.Empty;

        protected Str myClickSound = GameSettings.DefaultButtonClickSound;
        protected Str myHoverSound = GameSettings.DefaultButtonHoverSound;

        private onButtonPressed myListeners;
        private NIButtonStates myState = NIButtonStates.Up;
        private bool myIsPressed;
        private bool myIsHoverable = true;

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

        public void addListener(onButtonPressed listener)
        {
            myListeners += listener;
        }

        public void removeAllListeners()
        {
            myListeners = null;
        }

        /// <summary>Whether the mouse over the button shows its hover state.</summary>
        public void setHoverable(bool isHoverable)
        {
            myIsHoverable = isHoverable;
        }

        public NIButtonStates getCurrentState()
        {
            return myState;
        }

        public void setState(NIButtonStates state)
        {
            myState = state;
            onSetState(state);
        }

        /// <summary>Shows the state.</summary>
        protected virtual void onSetState(NIButtonStates state)
        {
        }

        /// <summary>An enabled button shows its up state, a disabled one its disabled state, and takes no presses.</summary>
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
                setState(isMouseHovered() && myIsHoverable ? NIButtonStates.hover : NIButtonStates.Up);
                if (isMouseHovered())
                {
                    press();
                }
            }
        }

        /// <summary>The press: the click sound, the listeners, then the button's action.</summary>
        protected virtual void press()
        {
            playSound(myClickSound);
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
            if (isEnabled() && myIsHoverable)
            {
                setState(myIsPressed ? NIButtonStates.down : NIButtonStates.hover);
                playSound(myHoverSound);
            }
        }

        private void onHoverLeave()
        {
            if (isEnabled())
            {
                setState(NIButtonStates.Up);
            }
        }

        /// <summary>Plays a button sound (hover, click), when the button has one.</summary>
        internal static void playSound(Str sound)
        {
            if (!Str.isNullOrEmpty(sound))
            {
                GameContext.audioManager.playSound(sound.String, false);
            }
        }
    }
}
