/*
 * Base for draggable editor windows whose position and open state persist in LevelEditorConfig,
 * under keys from the three virtual key methods; the keys are empty unless overridden. The stored
 * open flag records the user's choice: ToggleVisible flips it, and SetVisible(true) activates the
 * window only when it is set.
 */
using ni.game.based.ui;
using ni.ui;
using ni.camera;
using UnityEngine;
using System.Collections.Generic;
using App;
using Editor;
using Tweening;

namespace EditorWindows
{
public class PropertiesWindowBase : UIWindowBaseObject
{
    protected List<FoldableComponent> myPropertyList = new List<FoldableComponent>();
    public NIButton myCloseButton;
    protected float myCurrentComponentY;

    public virtual string PositionXKey() { return string.Empty; }
    public virtual string PositionYKey() { return string.Empty; }
    public virtual string ActiveKey() { return string.Empty; }

    /// <summary>
    /// The position is restored first; the window is then activated only if its stored flag is
    /// true, and it defaults to hidden.
    /// </summary>
    protected override void onCreated()
    {
        base.onCreated();
        RestorePosition();
        setActive(LevelEditorConfig.GetBool(ActiveKey(), false));
        myCloseButton = getChildByName<NIButton>("CloseButton");
        if (myCloseButton != null)
        {
            myCloseButton.addListener(button => { ToggleVisible(); });
        }
    }

    public virtual void SetComponentsReadOnly(bool readOnly = true)
    {
        foreach (var t in myPropertyList)
        {
            t.OnFoldChanged(readOnly);
        }
    }

    /// <summary>
    /// By default the window sits at the camera's right edge minus its width, and at the top minus
    /// half its height. The result is written back at once, so the keys exist after the first run.
    /// </summary>
    private void RestorePosition()
    {
        var x = LevelEditorConfig.GetFloat(PositionXKey(), CameraUtils.getRightTopPoint().x - getWindowSize().x);
        var y = LevelEditorConfig.GetFloat(PositionYKey(), CameraUtils.getRightTopPoint().y - getWindowSize().y / 2);
        transform.position = new Vector3(x, y, transform.position.z);
        LevelEditorConfig.SetFloat(PositionXKey(), x, true);
        LevelEditorConfig.SetFloat(PositionYKey(), y, true);
    }

    public void ToggleVisible()
    {
        var temp = LevelEditorConfig.GetBool(ActiveKey(), false);
        LevelEditorConfig.SetBool(ActiveKey(), !temp, true);
        setActive(!temp);
        
    }

    /// <summary>
    /// Hiding never changes the stored flag, so a window hidden by its owner reappears on
    /// SetVisible(true) only if the user left it open.
    /// </summary>
    public virtual void SetVisible(bool visible)
    {
        if (visible)
        {
            if (LevelEditorConfig.GetBool(ActiveKey(), false))
            {
                setActive(visible);
            }
        }
        else
        {
            setActive(visible);
        }
    }

    /// <summary>
    /// The pointer's world position becomes the window position, clamped to the camera's left and
    /// right top x and its bottom and top y. The position is saved after every drag step.
    /// </summary>
    protected override void onDrag(Vector3 lastPosition, Vector3 currentPosition)
    {
        var tempVec = GameContext.getCamera().ScreenToWorldPoint(currentPosition);
        var x = tempVec.x;
        if (x > CameraUtils.getRightTopPoint().x)
            x = CameraUtils.getRightTopPoint().x;
        else if (x < CameraUtils.getLeftTopPoint().x)
            x = CameraUtils.getLeftTopPoint().x;

        var y = GameContext.getCamera().ScreenToWorldPoint(currentPosition).y;
        if (y > CameraUtils.getRightTopPoint().y)
            y = CameraUtils.getRightTopPoint().y;
        else if (y < CameraUtils.getLeftBottomPoint().y)
            y = CameraUtils.getLeftBottomPoint().y;
        transform.position = new Vector3(x, y, transform.position.z);
        LevelEditorConfig.SetFloat(PositionXKey(), x, true);
        LevelEditorConfig.SetFloat(PositionYKey(), y, true);
    }
}
}
