using EditorEvents;
using Tweening;

namespace ni.game.based.ui
{
    /// <summary>
    ///     A checkbox drawn by an animator object: a press toggles it before its listeners hear of it;
    ///     the animator's second sequence, when it has one, shows it checked.
    /// </summary>
    public class NICheckboxMesh : NIButtonBaseMesh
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
            if (myMeshAnimator != null && myMeshAnimator.getSequences().size() > 1)
            {
                setSequence(isChecked ? 1 : 0);
                setState(getCurrentState());
            }
        }

        protected override void press()
        {
            setChecked(!myIsChecked);
            base.press();
        }
    }
}
