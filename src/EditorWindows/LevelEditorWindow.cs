/*
 * Base editor window with optional tab buttons that switch the main level editor window's
 * additional window among properties, globals and layers, each also enabling drag. Dragging moves
 * the window only horizontally, clamped to the camera view, and stores x in the level editor
 * config. A copy button puts the window's title text on the system clipboard.
 */
using ni.camera;
using ni.game.based.text;
using ni.game.based.ui;
using ni.leveleditor;
using App;
using Editor;
using Tweening;

namespace EditorWindows
{
  public class LevelEditorWindow : PropertyListPanel
  {
    protected override void onCreated() {
      base.onCreated();

      NIButton propertiesButton = getChildByName<NIButton>("PropertiesButton");
      if (propertiesButton != null) {
        // Each tab sets the additional window type first and then calls enableDrag on the main
        // window.
        propertiesButton.addListener(delegate(NIButtonBase button) {
          LevelEditor2.levelEditorMainWindow.SetAdditionalWindowType(AdditionalWindowType.PROPERTIES);
          LevelEditor2.levelEditorMainWindow.enableDrag();
        });
      }

      NIButton globalsButton = getChildByName<NIButton>("GlobalsButton");
      if (globalsButton != null) {
        globalsButton.addListener(delegate(NIButtonBase button) {
          LevelEditor2.levelEditorMainWindow.SetAdditionalWindowType(AdditionalWindowType.GLOBALS);
          LevelEditor2.levelEditorMainWindow.enableDrag();
        });
      }

      NIButton layersButton = getChildByName<NIButton>("LayersButton");
      if (layersButton != null) {
        layersButton.addListener(delegate(NIButtonBase button) {
          LevelEditor2.levelEditorMainWindow.SetAdditionalWindowType(AdditionalWindowType.LAYERS);
          LevelEditor2.levelEditorMainWindow.enableDrag();
        });
      }

      NIButton copyToClipboardButton = getChildByName<NIButton>("CopyToClipboardButton");
      if (copyToClipboardButton != null) {
        copyToClipboardButton.addListener(handleCopyToClipboardButtonPressed);
      }
    }

    /// <summary>
    /// Only x follows the mouse, clamped between the camera's left and right edges; y and z are
    /// kept. Every subclass that does not override onDrag stores its x under this same key.
    /// </summary>
    protected override void onDrag(UnityEngine.Vector3 dragPoint, UnityEngine.Vector3 mousePos) {
      float xPos = GameContext.getCamera().ScreenToWorldPoint(mousePos).x;
      if (xPos > CameraUtils.getRightTopPoint().x)
        xPos = CameraUtils.getRightTopPoint().x;
      else if (xPos < CameraUtils.getLeftTopPoint().x)
        xPos = CameraUtils.getLeftTopPoint().x;

      transform.position = ComponentUtils.WithX(transform.position, xPos);

      // SetFloat saves the config file on every drag event.
      LevelEditorConfig.SetFloat("AdditionalWindowPositionX", xPos);
    }

    /// <summary>
    /// Does nothing when there is no "TitleText" child.
    /// </summary>
    private void handleCopyToClipboardButtonPressed(NIButtonBase button) {
      TextObjectTMP titleTextObject = getChildByName<TextObjectTMP>("TitleText");
      if (titleTextObject != null) {
        UnityEngine.GUIUtility.systemCopyBuffer = titleTextObject.getText();
      }
    }
  }
}
