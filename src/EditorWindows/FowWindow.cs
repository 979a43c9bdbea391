/*
 * Draggable panel that shows a fog-of-war component editor for the single selected entity. Its
 * position is kept in the level editor config under two keys. On creation it is read back with a
 * computed default, clamped to the camera view while dragging, and recomputed on ResetPosition.
 * Reset rebuilds the property list from the current selection, reusing one panel created in
 * onCreated.
 */
using ni.camera;
using ni.game.based;
using App;
using CameraEffects;
using Editor;
using Tweening;

namespace EditorWindows
{
  public class FowWindow : PropertyListPanel
  {
    private FogOfWarComponent myFOWComponentPanel;

    protected override void onCreated() {
      base.onCreated();

      // Stored values win. Otherwise the window sits two window widths right of the camera's
      // top-left corner and half a window height below it.
      float xPosition = LevelEditorConfig.GetFloat(xPositionConfigKey, CameraUtils.getLeftTopPoint().x + getWindowSize().x*2);
      float yPosition = LevelEditorConfig.GetFloat(yPositionConfigKey, CameraUtils.getLeftTopPoint().y - getWindowSize().y/2);

      transform.position = new UnityEngine.Vector3(xPosition, yPosition, transform.position.z);

      // Writing back at once stores the default position on first open; each SetFloat also saves
      // the file.
      LevelEditorConfig.SetFloat(xPositionConfigKey, xPosition);
      LevelEditorConfig.SetFloat(yPositionConfigKey, yPosition);

      // Created once and reused on every Reset; it stays hidden until an entity is bound to it.
      myFOWComponentPanel = BaseObject.createObject<FogOfWarComponent>();
      addChild(myFOWComponentPanel);
      myFOWComponentPanel.setActive(false);
    }

    public override void ClearProperties() {
      base.ClearProperties();

      // Panels are hidden before the list is cleared, so reused panels do not stay visible.
      foreach (FoldableComponent componentPanel in myPropertyList) {
        componentPanel.setActive(false);
      }
      myPropertyList.Clear();
    }

    public override void Reset() {
      ClearProperties();

      // Layout starts again from this y on every rebuild.
      myCurrentComponentY = 2.5f;

      Entity selectedEntity = SelectionManager.GetSingleSelected();
      if (selectedEntity != null) {
        // The panel is only listed when BindEntity accepts the entity, so an entity it rejects
        // leaves the window empty.
        if (myFOWComponentPanel.BindEntity(selectedEntity)) {
          AddProperty(myFOWComponentPanel);
        }
      }
    }

    protected override void onDrag(UnityEngine.Vector3 dragPoint, UnityEngine.Vector3 mousePos) {
      // x is clamped between the camera's left and right edges, and y between its bottom and top,
      // so the window cannot be dragged off screen.
      float xPos = GameContext.getCamera().ScreenToWorldPoint(mousePos).x;
      if (xPos > CameraUtils.getRightTopPoint().x)
        xPos = CameraUtils.getRightTopPoint().x;
      else if (xPos < CameraUtils.getLeftTopPoint().x)
        xPos = CameraUtils.getLeftTopPoint().x;

      float yPos = GameContext.getCamera().ScreenToWorldPoint(mousePos).y;
      if (yPos > CameraUtils.getRightTopPoint().y)
        yPos = CameraUtils.getRightTopPoint().y;
      else if (yPos < CameraUtils.getLeftBottomPoint().y)
        yPos = CameraUtils.getLeftBottomPoint().y;

      transform.position = new UnityEngine.Vector3(xPos, yPos, transform.position.z);

      // Each drag event saves the config file twice, once per SetFloat.
      LevelEditorConfig.SetFloat(xPositionConfigKey, xPos);
      LevelEditorConfig.SetFloat(yPositionConfigKey, yPos);
    }

    public void ResetPosition() {
      float xPosition = CameraUtils.getLeftTopPoint().x + getWindowSize().x*2;
      float yPosition = CameraUtils.getLeftTopPoint().y - getWindowSize().y/2;

      transform.position = new UnityEngine.Vector3(xPosition, yPosition, transform.position.z);

      LevelEditorConfig.SetFloat(xPositionConfigKey, xPosition);
      LevelEditorConfig.SetFloat(yPositionConfigKey, yPosition);
    }

    /// <summary>
    /// Field initializers run at construction, so these keys are set before onCreated reads them.
    /// </summary>
    private string xPositionConfigKey = "FOWWindowPositionX";
    private string yPositionConfigKey = "FOWWindowPositionY";
  }
}
