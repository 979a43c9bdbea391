/*
 * A window base that wires an optional back button to close the window and keeps an optional Logo
 * child. The back button is a child named BackButton, looked up both as an NIButton and as an
 * NIButtonMesh. onCreated looks up these children, hooks the listeners, then places the logo and
 * the back button. The same placing runs again on every screen-size change. The button's action
 * string picks a plain destroy or a shaded destroy, and subclasses can override that choice and
 * both placing methods.
 */
using EditorEvents2;
using ni.camera;
using ni.game.based;
using ni.game.based.ui;
using ni.serialization;
using ni.ui.std;
using ni.utils.str;
using Tweening;
using UnityEngine;

namespace ni.ui {
    public class UIWindowBase : UIWindowBaseObject {
        protected MeshAnimatorObject myLogo;
        private NIButton myBackButton;
        
        protected NIButtonMesh myBackButtonMesh; 

        protected override void onCreated() {
            base.onCreated();
            myBackButton = getChildByName<NIButton>("BackButton");
            myLogo = getChildByName<MeshAnimatorObject>("Logo");
            if (myLogo != null) {
                trySetStandartEditionLogo();
            }
            if (myBackButton != null) {
                myBackButton.addListener(onBtnPressed);
            }
            myBackButtonMesh = getChildByName<NIButtonMesh>("BackButton");
            if (myBackButtonMesh != null) {
                myBackButtonMesh.addListener(onBtnPressedMesh);
            }
            setLogoPosition();
            setBackButtonPosition();
        }

        private void onBtnPressed(NIButtonBase btn) {
            processBackButtonPress(btn.BUTTON_ACTION);
        }
        
        private void onBtnPressedMesh(NIButtonBaseMesh btn) {
            processBackButtonPress(btn.BUTTON_ACTION);
        }

        protected virtual void processBackButtonPress(string buttonAction)
        {
            // Any other action string leaves the window as it is.
            if (buttonAction == "CLOSE_WINDOW")
            {
                destroy();
            }
            else if (buttonAction == "CLOSE_WINDOW_WITH_SHADING")
            {
                UIHelper.destroyWindowWithShadingTween(this);
            }
        }

        public NIButtonMesh getBackButtonMesh() {
            return myBackButtonMesh;
        }
        
        protected void trySetStandartEditionLogo() {
            if (!GameSettings.CollectorsEdition())
            {
                // Outside the collector's edition, the logo's mesh is swapped for the resource of
                // the same name with "2" appended, e.g. "logo" becomes "logo2".
                myLogo.setMesh(Str.create(myLogo.getResName().String + "2"));
            }
        }

        public MeshAnimatorObject getLogo() => myLogo;

        protected virtual void setBackButtonPosition() {
            if (myBackButton != null) {
                // Pins the button to the left edge of the 16:9 area: its centre sits half its
                // width to the right of getMinX16x9, so its left side lines up with that edge.
                ComponentUtils.setWorldX(myBackButton.transform, CameraUtils.getMinX16x9() + myBackButton.getSize().x / 2);
            }
        }

        protected override void _unSerializeImpl(JsonSerializer serializer, bool callOnCreate)
        {
            base._unSerializeImpl(serializer, false);
            if (callOnCreate) {
                onCreated();
            }
        }

        protected override void onChangeScreenSize(GameEventOne evt) {
            base.onChangeScreenSize(evt);
            setLogoPosition();
            setBackButtonPosition();
        }

        protected virtual void setLogoPosition() {
        }
    }
}
