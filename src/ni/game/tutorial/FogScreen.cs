/*
 * UI window that re-aligns its transform to the screen edges through ComponentUtils on every
 * update.
 */
using ni.camera;
using ni.ui;
using Tweening;

namespace ni.game.tutorial
{
    public class FogScreen : UIWindowBaseObject
    {
        protected override void onUpdateEvent()
        {
            base.onUpdateEvent();
            ComponentUtils.adjustPositionToEdges(transform, 10f);
        }
    }
}
