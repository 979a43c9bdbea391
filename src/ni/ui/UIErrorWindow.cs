/*
 * A window that destroys itself when its child NIButton named CloseButton is pressed; the listener
 * is added only if that child is found.
 */
using ni.game.based.ui;

namespace ni.ui {
    public class UIErrorWindow : UIWindowBaseObject {
        protected override void onCreated() {
            base.onCreated();
            NIButton closeBtn = getChildByName<NIButton>("CloseButton");
            if (closeBtn != null) {
                closeBtn.addListener((NIButtonBase evt) => {
                    destroy();
                });
            }
        }
    }
}
