/*
 * Foldable panel of spin controls and buttons that edits the position, scale and angles of one
 * entity's ObjectTransform. onCreated loads the layout and finds the controls. BindEntity fills
 * the controls from the transform and installs delegates that write each edit back and then fire
 * an EditorEvent. Scale and angles are shown relative to per-type registry data: the displayed
 * scale is the stored scale divided by the registry scale, and displayed angles subtract the
 * registry angle. OnFoldChanged locks or unlocks every control, and updatePosition re-reads the
 * position after outside changes.
 */
using ni.game.based.ui;
using ni.utils.str;
using Editor;
using App;
using Tweening;
using EditorEvents;
using SystemStrings = ni.game.logic.SystemStrings;
using ni.animation.mesh;
using Mathf = UnityEngine.Mathf;
using UnityEngine;

namespace EditorPanels
{
public class TransformEditorPanel : FoldableComponent
{
    private NISpinControl myPositionXControl;
    private NISpinControl myPositionYControl;
    private NISpinControl myScaleXControl;
    private NISpinControl myScaleYControl;
    private NISpinControl myXYAngleControl;
    private NISpinControl myXZAngleControl;
    private NIButton myFlipXButton;
    private NIButton myFlipYButton;
    private NIButton myCenterButton;

    private static readonly Str strEditorTransformPropertiesPanel = Str.create("Data/windows/EditorTransformPropertiesPanel");

    /// <summary>
    /// Transform of the most recently bound entity; every delegate and listener writes through this
    /// field rather than through a captured copy.
    /// </summary>
    private ObjectTransform myTransformDataComponentOfObject;

    protected override void onCreated()
    {
        // The panel window is loaded and attached before base.onCreated and before the
        // getChildByName lookups below, which search this component's children.
        myComponentPanelName = "TransformDataComponent";
        myPanel = GameContext.windowManager.createAsControl<ni.ui.UIWindowBaseObject>(myComponentPanelName);
        myPanel.loadFromFile(strEditorTransformPropertiesPanel);
        addChild(myPanel, Vector3.zero);

        base.onCreated();

        myPositionXControl = getChildByName<NISpinControl>("PositionXSpin");
        myPositionYControl = getChildByName<NISpinControl>("PositionYSpin");
        myScaleXControl = getChildByName<NISpinControl>("ScaleXSpin");
        myScaleYControl = getChildByName<NISpinControl>("ScaleYSpin");
        myXYAngleControl = getChildByName<NISpinControl>("XYAngleSpin");
        myXZAngleControl = getChildByName<NISpinControl>("XZAngleSpin");
        myFlipXButton = getChildByName<NIButton>("FlipXButton");
        myFlipYButton = getChildByName<NIButton>("FlipYButton");
        myCenterButton = getChildByName<NIButton>("CenterButton");
    }

    /// <summary>
    /// Folding (n true) makes the spin controls read-only and disables the three buttons; unfolding
    /// reverses both.
    /// </summary>
    public override void OnFoldChanged(bool n)
    {
        base.OnFoldChanged(n);
        myPositionXControl.setReadOnly(n);
        myPositionYControl.setReadOnly(n);
        myScaleXControl.setReadOnly(n);
        myScaleYControl.setReadOnly(n);
        myXYAngleControl.setReadOnly(n);
        myXZAngleControl.setReadOnly(n);
        myFlipXButton.setEnabled(!n);
        myFlipYButton.setEnabled(!n);
        myCenterButton.setEnabled(!n);
    }

    /// <summary>
    /// Returns true without binding when ApplyFoldState returns true, and returns false when the
    /// entity has no ObjectTransform. The mesh animation component may be null; the scale handlers
    /// check it before use.
    /// </summary>
    public bool BindEntity(Entity entity)
    {
        if (ApplyFoldState())
            return true;

        ObjectTransform transformDataComponentOfObject = entity.GetComponent<ObjectTransform>(ObjectTransform.index);
		var tempMeshAnimator = entity.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index);
        if (transformDataComponentOfObject != null)
        {
            myTransformDataComponentOfObject = transformDataComponentOfObject;
            myPositionXControl.setValue(myTransformDataComponentOfObject.x, true);
            myPositionXControl.setOnValueChangeDelegate((value) =>
            {
                myTransformDataComponentOfObject.x = value;
                GameContext.eventRouter.fireEvent(new EditorEvent());
            });
            myPositionYControl.setValue(myTransformDataComponentOfObject.y, true);
            myPositionYControl.setOnValueChangeDelegate((value) =>
            {
                myTransformDataComponentOfObject.y = value;
                GameContext.eventRouter.fireEvent(new EditorEvent());
            });
            // Registry transform data for the entity's game object type; the NameComponent is read
            // without a null check.
            var temp = entity.GetComponent<NameComponent>(NameComponent.index).GameObjectType();
            var regItem = ObjectTransform.GetOrCreateTransformData(temp);
            // The displayed value is multiplied back by the registry scale; for example, 2 with a
            // registry ScaleX of 0.5 stores 1. On a mesh-animator type with a tiled renderer,
            // tiling and the shader are refreshed before the scale is written.
            myScaleXControl.setOnValueChangeDelegate(value =>
            {
                var scaleX = value * regItem.ScaleX;
                if (tempMeshAnimator != null
                    && tempMeshAnimator.Animator().getAnimatorType() == SystemStrings.str_meshAnimator
                    && tempMeshAnimator.Animator().rendererHolder.isTiled())
                {
                    tempMeshAnimator.Animator().rendererHolder.tiling();
                    tempMeshAnimator.Animator().rendererHolder.updateShader();
                }
                myTransformDataComponentOfObject.SetScaleX(scaleX);
                GameContext.eventRouter.fireEvent(new EditorEvent());
            });
            // The displayed value inverts the delegate's conversion; for example, a stored 1 over
            // a registry 0.5 shows 2.
            myScaleXControl.setValue(myTransformDataComponentOfObject.GetScaleX() / regItem.ScaleX, false);
            myScaleYControl.setOnValueChangeDelegate(value =>
            {
                var scaleY = value * regItem.ScaleY;
                if (tempMeshAnimator != null
                    && tempMeshAnimator.Animator().getAnimatorType() == SystemStrings.str_meshAnimator
                    && tempMeshAnimator.Animator().rendererHolder.isTiled())
                {
                    tempMeshAnimator.Animator().rendererHolder.tiling();
                    tempMeshAnimator.Animator().rendererHolder.updateShader();
                }
                myTransformDataComponentOfObject.SetScaleY(scaleY);
                GameContext.eventRouter.fireEvent(new EditorEvent());
            });
            myScaleYControl.setValue(myTransformDataComponentOfObject.GetScaleY() / regItem.ScaleY, false);
            // The displayed XY angle is the stored angle minus the registry angle, normalized and
            // rounded when shown; for example, a stored 100 with a registry 90 gives the
            // difference 10 before normalizing.
            var xyAngle = ObjectTransform.NormalizeAngle(transformDataComponentOfObject.GetXYAngle() - regItem.XYAngle);
            // The update delegate normalizes the entered value, shows it, stores it with the
            // registry angle added back, and returns the normalized value to the control.
            myXYAngleControl.setOnValueUpdateDelegate(value =>
            {
                value = ObjectTransform.NormalizeAngle(value);
                myXYAngleControl.setValue(value, false);
                myTransformDataComponentOfObject.SetXYAngle(value + regItem.XYAngle);
                GameContext.eventRouter.fireEvent(new EditorEvent());
                return value;
            });
            myXYAngleControl.setValue(Mathf.Round(xyAngle), true);
            // Only decor objects can edit the XZ angle. For any other object the control is
            // hidden, and binding itself resets the stored XZ angle to 0.
            if (myTransformDataComponentOfObject.IsDecor()) {
                myXZAngleControl.setActive(true);
                var xzAngle = ObjectTransform.NormalizeAngle(transformDataComponentOfObject.GetXZAngle() - regItem.XZAngle);
                myXZAngleControl.setOnValueUpdateDelegate(value =>
                {
                    value = ObjectTransform.NormalizeAngle(value);
                    myXZAngleControl.setValue(value, false);
                    myTransformDataComponentOfObject.SetXZAngle(value + regItem.XZAngle);
                    GameContext.eventRouter.fireEvent(new EditorEvent());
                    return value;
                });
                myXZAngleControl.setValue(Mathf.Round(xzAngle), true);
            } else
            {
                myXZAngleControl.setValue(0f, false);
                myTransformDataComponentOfObject.SetXZAngle(0f);
                myXZAngleControl.setActive(false);
            }
            // Listeners are removed first, so rebinding to another entity does not leave earlier
            // handlers attached to the buttons.
            myFlipXButton.removeAllListeners();
            myFlipXButton.addListener(button =>
            {
                // Flipping negates the displayed scale and mirrors both angles (an XY angle of 30
                // becomes 330), then rebuilds the entity's spots from its dots through the level
                // editor.
                var scaleX = myTransformDataComponentOfObject.GetScaleX() / regItem.ScaleX;
                scaleX = -scaleX;
                myScaleXControl.setValue(scaleX, true);
                myXYAngleControl.setValue(360f - myXYAngleControl.getValue(), true);
                myXZAngleControl.setValue(360f - myXZAngleControl.getValue(), true);
                SpotEditorUtils.RebuildSpotsFromDots(entity, (ISpotManager)DebugTools.GetLevelEditor());
                GameContext.eventRouter.fireEvent(new EditorEvent());
            });
            myFlipYButton.removeAllListeners();
            myFlipYButton.addListener(button =>
            {
                // Works like flip X, except that only the XY angle is mirrored; the XZ angle is
                // left as is.
                var scaleY = myTransformDataComponentOfObject.GetScaleY() / regItem.ScaleY;
                scaleY = -scaleY;
                myScaleYControl.setValue(scaleY, true);
                myXYAngleControl.setValue(360f - myXYAngleControl.getValue(), true);
                SpotEditorUtils.RebuildSpotsFromDots(entity, (ISpotManager)DebugTools.GetLevelEditor());
                GameContext.eventRouter.fireEvent(new EditorEvent());
            });
            myCenterButton.removeAllListeners();
            myCenterButton.addListener(button =>
            {
                // Centering moves the position to 0,0 through the two position controls.
                myPositionXControl.setValue(0f, true);
                myPositionYControl.setValue(0f, true);
                GameContext.eventRouter.fireEvent(new EditorEvent());
            });
            return true;
        }
        return false;
    }

    /// <summary>
    /// Does nothing until a successful BindEntity has stored a transform; after that it re-reads x
    /// and y into the spinners.
    /// </summary>
    public void updatePosition()
    {
        if (myTransformDataComponentOfObject != null)
        {
            myPositionXControl.setValue(myTransformDataComponentOfObject.x, true);
            myPositionYControl.setValue(myTransformDataComponentOfObject.y, true);
        }
    }
}
}
