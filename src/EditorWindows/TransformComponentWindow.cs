/*
 * Binds five spin controls to the transform component of the entity passed to TrySetEntity, which
 * copies the transform's values into the spins. Later spin edits go through change, which applies
 * them and fires an EditorEvent only while a transform is held. reset drops the transform, so
 * edits after it do nothing until the next successful TrySetEntity. The three overridden key
 * methods give the config keys this window's position and active state are kept under.
 */
using App;
using Editor;
using EditorEvents;
using ni.game.based.ui;
using Tweening;

namespace EditorWindows
{
    /// <summary>
    ///     The mesh-animator editor's window of the selected object's transform: position, scale and angle
    ///     (PositionXSpin, PositionYSpin, ScaleXSpin, ScaleYSpin, XYAngleSpin) read from and written to its
    ///     transform data.
    /// </summary>
    public class TransformComponentWindow : PropertiesWindowBase
    {
        private NISpinControl myPositionXSpin;
        private NISpinControl myPositionYSpin;
        private NISpinControl myScaleXSpin;
        private NISpinControl myScaleYSpin;
        private NISpinControl myXYAngleSpin;
        private ObjectTransform myTransform;

        public override string PositionXKey() { return "TransformComponentWindowX"; }
        public override string PositionYKey() { return "TransformComponentWindowY"; }
        public override string ActiveKey() { return "TransformComponentWindowActive"; }

        protected override void onCreated()
        {
            base.onCreated();
            myPositionXSpin = getChildByName<NISpinControl>("PositionXSpin");
            myPositionYSpin = getChildByName<NISpinControl>("PositionYSpin");
            myScaleXSpin = getChildByName<NISpinControl>("ScaleXSpin");
            myScaleYSpin = getChildByName<NISpinControl>("ScaleYSpin");
            myXYAngleSpin = getChildByName<NISpinControl>("XYAngleSpin");
            // Each delegate reads the field when it runs rather than when it is made, so an edit
            // goes to whichever transform is held when it arrives.
            myPositionXSpin.setOnValueChangeDelegate(value => change(() => myTransform.x = value));
            myPositionYSpin.setOnValueChangeDelegate(value => change(() => myTransform.y = value));
            myScaleXSpin.setOnValueChangeDelegate(value => change(() => myTransform.SetScaleX(value)));
            myScaleYSpin.setOnValueChangeDelegate(value => change(() => myTransform.SetScaleY(value)));
            // The angle is normalized before it is stored, but the spin itself keeps the raw value
            // it was given.
            myXYAngleSpin.setOnValueChangeDelegate(value => change(() => myTransform.SetXYAngle(ObjectTransform.NormalizeAngle(value))));
        }

        private void change(System.Action apply)
        {
            // Edits that arrive with no transform held, before a successful TrySetEntity or after
            // reset, are dropped and fire no event.
            if (myTransform != null)
            {
                apply();
                GameContext.eventRouter.fireEvent(new EditorEvent());
            }
        }

        /// <summary>Shows the entity's transform; false when it has none.</summary>
        public bool TrySetEntity(Entity entity)
        {
            // The field is replaced even when the entity has no transform, so a failed call also
            // stops later edits from reaching the previous one.
            myTransform = entity.GetComponent<ObjectTransform>(ObjectTransform.index);
            if (myTransform == null)
            {
                return false;
            }
            myPositionXSpin.setValue(myTransform.x, false);
            myPositionYSpin.setValue(myTransform.y, false);
            myScaleXSpin.setValue(myTransform.GetScaleX(), false);
            myScaleYSpin.setValue(myTransform.GetScaleY(), false);
            myXYAngleSpin.setValue(myTransform.GetXYAngle(), false);
            return true;
        }

        public override void reset()
        {
            base.reset();
            myTransform = null;
        }
    }
}
