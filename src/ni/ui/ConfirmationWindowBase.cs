/*
 * A confirmation window with an action button and a cancel button, both found by child name. The
 * action button runs the delegate set by setActionDelegate and leaves closing to it. Cancel goes
 * through closeWindow, which runs the closed delegate and then destroys the window. Both message
 * texts are cleared on creation, so callers set the texts after opening it.
 */
using Audio;
using ni.game.based.ui;
using UnityEngine;

namespace ni.ui
{
    public class ConfirmationWindowBase : UIWindowBaseObject
    {
        protected ActionCallback myClosedDelegate;
        protected ActionCallback myActionDelegate;
        protected NIButton myActionButton;
        protected NIButton myCancelButton;

        protected override void onCreated()
        {
            base.onCreated();
            this.myActionButton = this.getChildByName<NIButton>("Action_button");
            // Either button may be absent, and a missing button is not wired.
            if (this.myActionButton != null)
                this.myActionButton.addListener((NIButtonBase.onButtonPressed) (btn =>
                {
                    if (this.myActionDelegate == null)
                        return;
                    this.myActionDelegate();
                }));
            this.myCancelButton = this.getChildByName<NIButton>("Cancel_button");
            if (this.myCancelButton != null)
                this.myCancelButton.addListener((NIButtonBase.onButtonPressed) (btn => this.closeWindow()));
            this.setFirstText(string.Empty);
            this.setSecondText(string.Empty);
        }

        public void setActionDelegate(ActionCallback actionDelegate) => this.myActionDelegate = actionDelegate;

        public void setClosedDelegate(ActionCallback closedDelegate) => this.myClosedDelegate = closedDelegate;

        protected void closeWindow()
        {
            // The closed delegate runs before the window is destroyed.
            if (this.myClosedDelegate != null)
                this.myClosedDelegate();
            this.destroy();
        }

        public void setFirstText(string text) => this.setText("FirstText", text);

        public void setSecondText(string text) => this.setText("SecondText", text);

        public void setActionButtonText(string text) => this.setText("ActionButtonText", text);

        public void setCancelButtonText(string text) => this.setText("CancelButtonText", text);
    }
}
