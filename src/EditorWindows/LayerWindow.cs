/*
 * Editor window for per-layer state. Each layer has a freeze checkbox, a hide checkbox, an
 * optional current-layer checkbox and a three-letter content indicator. On creation it restores
 * the chosen layer for the current level from the config, loads LayerState and sets the checkboxes
 * from it. It then wires listeners that update LayerState, deselect entities on affected layers
 * and record per-level flags in the config. Config keys are built as "Level" plus the level number
 * plus a suffix. LayerChangedEvent refreshes the indicators of the old and new layer, and
 * RefreshLayerChecks redoes the restore step without adding listeners.
 */
using ni.game.based;
using ni.game.based.text;
using ni.game.based.ui;
using ni.utils.str;
using App;
using Collections;
using Editor;
using EditorEvents;
using Tweening;

namespace EditorWindows
{
  public class LayerWindow : LevelEditorWindow
  {
    private NIButton myCloseWindowButton;

    private NICheckbox myAutoSelectLayerCheckbox;

    protected override void onCreated() {
      base.onCreated();

      listenEvents<LayerChangedEvent>(handleLayerChanged);

      myCloseWindowButton = getChildByName<NIButton>("CloseButton");
      if (myCloseWindowButton != null) {
        myCloseWindowButton.addListener(handleButtonWindowPressed);
      }

      myAutoSelectLayerCheckbox = getChildByName<NICheckbox>("AutoSelectLayerCheckbox");
      if (myAutoSelectLayerCheckbox != null) {
        // The auto-select option defaults to on when the key is missing.
        myAutoSelectLayerCheckbox.setChecked(LevelEditorConfig.GetBool("AutoSelectLayer", true));
        myAutoSelectLayerCheckbox.addListener(handleAutoSelectLayerTogglePressed);
      }

      // The string stays empty when the level object is not an EELevelObject, and then the chosen
      // layer is not restored. For level 3 the key read is "Level3_ChosenLayer".
      string currentLevel = string.Empty;
      EELevelObject levelObject = LevelObject.getLevelObject() as EELevelObject;
      if (levelObject != null) {
        currentLevel = levelObject.getLevelNum().ToString();
      }
      if (!string.IsNullOrEmpty(currentLevel)) {
        LayerState.SetCurrentLayer(LevelEditorConfig.GetInt("Level" + currentLevel + "_ChosenLayer", 0), false);
      }

      LayerState.LoadLayerState();
      for (int i = 0; i < GameSettings.LayersNumber(); ++i) {
        // The delegates capture this per-iteration copy. The for variable i is shared across
        // iterations, so capturing it would hand every handler its final value.
        int currentLayer = i;
        // Child names follow the layer index, e.g. "layer0FreezeCheck". The freeze, hide and
        // number children must exist, because they are used without null checks.
        myFreezeLayerChecks[i] = getChildByName<NICheckbox>("layer" + i.ToString() + "FreezeCheck");
        myHideLayerChecks[i] = getChildByName<NICheckbox>("layer" + i.ToString() + "HideCheck");
        myIndicators[i] = getChildByName<TextObjectTMP>("layer" + i.ToString() + "Number");

        myFreezeLayerChecks[i].setChecked(LayerState.IsFrozen(i));
        myFreezeLayerChecks[i].addListener(delegate(NIButtonBase button) {
          string levelNum = LevelObject.getLevelObject().getLevelNum().ToString();
          bool freeze = myFreezeLayerChecks[currentLayer].isChecked();
          changeLayerFreeze(currentLayer, freeze, levelNum);
          // changeLayerFreeze stores its flag with save=false, so this Save writes the file once
          // per click.
          LevelEditorConfig.Save();
        }); 

        // The hide checkbox shows the inverse of visibility: checked means the layer is hidden.
        myHideLayerChecks[i].setChecked(!LayerState.IsVisible(i));
        myHideLayerChecks[i].addListener(delegate(NIButtonBase button) {
          string levelNum = LevelObject.getLevelObject().getLevelNum().ToString();
          bool hide = myHideLayerChecks[currentLayer].isChecked();
          changeLayerHidden(currentLayer, hide, levelNum);
          LevelEditorConfig.Save();
        });

        // Current-layer checkboxes are optional, so they get a listener only when found.
        myCurrentLayerCheckboxes[i] = getChildByName<NICheckbox>("currentLayerCheckbox" + i);
        if (myCurrentLayerCheckboxes[i] != null) {
          myCurrentLayerCheckboxes[i].addListener(delegate(NIButtonBase button) {
            string levelNum = LevelObject.getLevelObject().getLevelNum().ToString();
            LayerState.SetCurrentLayer(currentLayer, true);
            LevelEditorConfig.SetInt("Level" + levelNum + "_ChosenLayer", currentLayer);
            LevelEditorConfig.Save();
          });
        }
      }

      // The master checkbox's state is applied to every layer, which also updates each layer's own
      // checkbox. The file is saved once after the loop.
      getChildByName<NICheckbox>("FreezeAllCheck").addListener(delegate(NIButtonBase button) {
        string levelNum = LevelObject.getLevelObject().getLevelNum().ToString();
        for (int i = 0; i < myFreezeLayerChecks.Length; ++i) {
          bool freeze = ((NICheckbox)button).isChecked();
          changeLayerFreeze(i, freeze, levelNum);
        }
        LevelEditorConfig.Save();
      });

      getChildByName<NICheckbox>("HideAllCheck").addListener(delegate(NIButtonBase button) {
        string levelNum = LevelObject.getLevelObject().getLevelNum().ToString();
        for (int i = 0; i < myHideLayerChecks.Length; ++i) {
          bool hide = ((NICheckbox)button).isChecked();
          changeLayerHidden(i, hide, levelNum);
        }
        LevelEditorConfig.Save();
      });
    }

    private void handleLayerChanged(LayerChangedEvent layerChanged) {
      updateObjectLayersIndicators(LevelObject.getLevelObject() as EELevelObject, layerChanged.myOldLayer, layerChanged.myNewLayer);
    }

    private void updateObjectLayersIndicators(EELevelObject levelObject, int oldLayer, int newLayer) {
      updateObjectLayersIndicators(levelObject, oldLayer);
      updateObjectLayersIndicators(levelObject, newLayer);
    }

    /// <summary>
    /// -1 means no layer and is skipped. Each entity counts in the first matching category: a spot
    /// component comes first, then decor ObjectTransform, and anything else counts as an object. A
    /// layer holding one decor and one spot shows "d_s". The scan stops early once all three are
    /// found, and an empty layer shows "___" with the off color.
    /// </summary>
    private void updateObjectLayersIndicators(EELevelObject levelObject, int layer) {
      if (layer != -1) {
        IIndexedCollection<ForwardingEntity> layerEntities = levelObject.getEntities(layer);
        if (layerEntities.size() > 0) {
          bool hasDecor = false;
          bool hasObjects = false;
          bool hasSpots = false;

          // The on color marks any layer that holds at least one entity, whatever its kinds.
          myCurrentLayerCheckboxes[layer].getRenderer().color = myIndicatorOnColor;

          for (int i = 0; i < layerEntities.size(); i++) {
            ForwardingEntity levelEntity = layerEntities.get(i);
            if (levelEntity.GetComponent<SpotComponent>(SpotComponent.index) != null) {
              hasSpots = true;
            } else if (levelEntity.GetComponent<ObjectTransform>(ObjectTransform.index) != null && levelEntity.GetComponent<ObjectTransform>(ObjectTransform.index).IsDecor()) {
              hasDecor = true;
            } else {
              hasObjects = true;
            }

            if (hasDecor && hasObjects && hasSpots) {
              break;
            }
          }

          string text = "";
          if (hasDecor) {
            text += "d";
          } else {
            text += "_";
          }

          if (hasObjects) {
            text += "o";
          } else {
            text += "_";
          }

          if (hasSpots) {
            text += "s";
          } else {
            text += "_";
          }
          
          myIndicators[layer].setTextAsIs(text);

          return;
        }

        myCurrentLayerCheckboxes[layer].getRenderer().color = myIndicatorOffColor;
        myIndicators[layer].setTextAsIs("___");
      }
    }

    /// <summary>
    /// Repeats the restore step of onCreated against the current config and level. It then also
    /// recomputes every layer's indicator, which onCreated leaves to layer change events.
    /// </summary>
    public void RefreshLayerChecks() {
      myAutoSelectLayerCheckbox.setChecked(LevelEditorConfig.GetBool("AutoSelectLayer", true));

      string currentLevel = string.Empty;
      EELevelObject levelObject = LevelObject.getLevelObject() as EELevelObject;
      if (levelObject != null) {
        currentLevel = levelObject.getLevelNum().ToString();
      }
      if (!string.IsNullOrEmpty(currentLevel)) {
        LayerState.SetCurrentLayer(LevelEditorConfig.GetInt("Level" + currentLevel + "_ChosenLayer", 0), false);
      }

      LayerState.LoadLayerState();
      for (int i = 0; i < GameSettings.LayersNumber(); ++i) {
        myFreezeLayerChecks[i].setChecked(LayerState.IsFrozen(i));
        myHideLayerChecks[i].setChecked(!LayerState.IsVisible(i));

        updateObjectLayersIndicators(levelObject, i);
      }
    }

    /// <summary>
    /// Marks only the checkbox whose index equals LayerState's current layer.
    /// </summary>
    public override void Reset() {
      for (int i = 0; i < GameSettings.LayersNumber(); ++i) {
        if (myCurrentLayerCheckboxes[i] != null) {
          myCurrentLayerCheckboxes[i].setChecked(i == LayerState.GetCurrentLayer());
        }
      }
    }

    /// <summary>
    /// Sets the checkbox itself so that the hide-all path keeps the per-layer checks in step.
    /// Hiding also deselects that layer's entities. The config flag is stored without saving, and
    /// is skipped when no level number is known.
    /// </summary>
    private void changeLayerHidden(int layer, bool hide, string levelNum) {
      myHideLayerChecks[layer].setChecked(hide);
      LayerState.SetVisible(layer, !hide);
      if (hide) {
        SelectionManager.DeselectByIndex(layer, DebugTools.GetLevelEditor(), true);
      }
      if (!string.IsNullOrEmpty(levelNum)) {
        LevelEditorConfig.SetBool("Level" + levelNum + "_HideLayer" + layer, hide, false);
      }
    }

    /// <summary>
    /// Mirrors changeLayerHidden for freezing: freezing deselects the layer's entities, and the
    /// flag is written unsaved under "Level&lt;n&gt;_FreezeLayer&lt;layer&gt;".
    /// </summary>
    private void changeLayerFreeze(int layer, bool freeze, string levelNum) {
      myFreezeLayerChecks[layer].setChecked(freeze);
      LayerState.SetFrozen(layer, freeze);
      if (freeze) {
        SelectionManager.DeselectByIndex(layer, DebugTools.GetLevelEditor(), true);
      }
      if (!string.IsNullOrEmpty(levelNum)) {
        LevelEditorConfig.SetBool("Level" + levelNum + "_FreezeLayer" + layer, freeze, false);
      }
    }

    /// <summary>
    /// Only a button whose action is "CLOSE_WINDOW" destroys the window.
    /// </summary>
    private void handleButtonWindowPressed(NIButtonBase button) {
      if (button.BUTTON_ACTION == "CLOSE_WINDOW") {
        destroy();
      }
    }

    private void handleAutoSelectLayerTogglePressed(NIButtonBase button) {
      // SetBool's default save=true writes the file straight away.
      LevelEditorConfig.SetBool("AutoSelectLayer", myAutoSelectLayerCheckbox.isChecked());
    }

    /// <summary>
    /// All four arrays are sized by LayersNumber at construction, and index i is layer i.
    /// </summary>
    private readonly NICheckbox[] myFreezeLayerChecks = new NICheckbox[GameSettings.LayersNumber()];
    private readonly NICheckbox[] myHideLayerChecks = new NICheckbox[GameSettings.LayersNumber()];
    private readonly NICheckbox[] myCurrentLayerCheckboxes = new NICheckbox[GameSettings.LayersNumber()];
    private readonly TextObjectTMP[] myIndicators = new TextObjectTMP[GameSettings.LayersNumber()];

    private static readonly UnityEngine.Color myIndicatorOnColor = StringUtils.fromHex("aacbea");
    private static readonly UnityEngine.Color myIndicatorOffColor = StringUtils.fromHex("aaaaaaaa");
  }
}
