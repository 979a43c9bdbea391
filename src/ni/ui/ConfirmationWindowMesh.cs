/*
 * Wires NIButtonMesh children named Action_button and Cancel_button to the same action delegate
 * and closeWindow path that the base class uses for NIButton children with those names.
 */
using ni.game.based.ui;
using UnityEngine;

namespace ni.ui
{
    public class ConfirmationWindowMesh : ConfirmationWindowBase
    {
        protected NIButtonMesh myActionButtonMesh;
        protected NIButtonMesh myCancelButtonMesh;

        protected override void onCreated()
        {
            base.onCreated();
            this.myActionButtonMesh = this.getChildByName<NIButtonMesh>("Action_button");
            if (this.myActionButtonMesh != null)
                this.myActionButtonMesh.addListener((NIButtonBaseMesh.onButtonPressed) (btn =>
                {
                    // A press does nothing until setActionDelegate has supplied a delegate.
                    if (this.myActionDelegate == null)
                        return;
                    this.myActionDelegate();
                }));
            this.myCancelButtonMesh = this.getChildByName<NIButtonMesh>("Cancel_button");
            if (this.myCancelButtonMesh != null)
                this.myCancelButtonMesh.addListener((NIButtonBaseMesh.onButtonPressed) (btn => this.closeWindow()));
            this.setFirstText(string.Empty);
            this.setSecondText(string.Empty);
        }
    }
}
