using EditorEvents;
using Tweening;

namespace ni.game.based.ui
{
    /// <summary>
    ///     The editor's checkbox: a press toggles it before its listeners hear of it; sprites after the
    ///     four state sprites show it checked.
    /// </summary>
    public class NICheckbox : NIButton
    {
        private bool myIsChecked;

        protected override void onBaseObjectConstructed(ForwardingEntity thisEntity)
        {
            base.onBaseObjectConstructed(thisEntity);
            myClickSound = GameSettings.DefaultCheckboxClickSound;
            myHoverSound = GameSettings.DefaultCheckboxHoverSound;
        }

        public bool isChecked()
        {
            return myIsChecked;
        }

        public void setChecked(bool isChecked)
        {
            myIsChecked = isChecked;
            onSetState(getCurrentState());
        }

        protected override int getSpriteIndex(NIButtonStates state)
        {
            return (myIsChecked ? 4 : 0) + (int)state;
        }

        protected override void press()
        {
            setChecked(!myIsChecked);
            base.press();
        }
    }
}
