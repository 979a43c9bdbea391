/*
 * Properties window that rebuilds its list of panels from the current selection. For one selected
 * entity it titles itself with the entity's type and can show three panels. A mesh animator panel
 * appears when that component exists, a transform panel when ObjectTransform exists, and an object
 * selector unless the type is the spot string. For several selected entities it shows one
 * multi-selection panel instead. The four panels are created once in onCreated, hidden and then
 * reused, so Reset relies on onCreated having run. The apply and reset buttons act on these panels
 * and then round-trip the level through a temporary save with ReloadOnSceneLoad.
 */
using ni.events;
using ni.game.based;
using ni.game.based.ui;
using ni.game.logic;
using ni.utils.str;
using App;
using Editor;
using EditorPanels;
using Tweening;

namespace LevelEditor.Properties
{
  public class PropertiesWindow : global::EditorWindows.PropertiesWindow
  {
    private NIButton myApplyButton;
    private NIButton myResetButton;
    private NIButton myResetToDefaultsButton;

    private Str myCurrentObjectType;

    private MeshAnimatorGlobalPanel myMeshAnimatorPanel;
    private TransformEditorPanel2 myTransformGlobalPropertiesPanel;
    private ObjectSelectorGlobalPanel myObjectSelectorPanel;

    private MultipleSelectedObjectsPanel myMultipleSelectedObjectsGlobalPanel;

    protected override void onCreated() {
      base.onCreated();

      myApplyButton = getChildByName<NIButton>("ApplyButton");
      // Calls apply on every non-null panel currently listed, then reloads the level.
      myApplyButton.addListener(delegate(NIButtonBase button) {
        foreach (FoldableComponent propertyGroup in myPropertyList) {
          if (propertyGroup != null) {
            propertyGroup.apply();
          }
        }

        ReloadOnSceneLoad();
      });

      myResetToDefaultsButton = getChildByName<NIButton>("ResetToDefaultsButton");
      // With one entity selected, it calls one method on each of three panels and reloads. With
      // several selected, it only calls RemoveCategories on the multi-selection panel and does not
      // reload.
      myResetToDefaultsButton.addListener(delegate(NIButtonBase button) {
        if (SelectionManager.GetSingleSelected() != null) {
          if (myMeshAnimatorPanel != null)
            myMeshAnimatorPanel.GetWindowWidth();

          if (myTransformGlobalPropertiesPanel != null)
            myTransformGlobalPropertiesPanel.FinishChanges();

          if (myObjectSelectorPanel != null)
            myObjectSelectorPanel.ApplyFoldState();

          ReloadOnSceneLoad();
        } else if (SelectionManager.GetSelectedCount() > 1) {
          if (myMultipleSelectedObjectsGlobalPanel != null)
            myMultipleSelectedObjectsGlobalPanel.RemoveCategories();
        }
      });

      myResetButton = getChildByName<NIButton>("ResetButton");
      // Calls a method on the transform and selector panels when they exist, then reloads.
      myResetButton.addListener(delegate(NIButtonBase button) {
        if (myTransformGlobalPropertiesPanel != null)
          myTransformGlobalPropertiesPanel.GetWindowWidth();

        if (myObjectSelectorPanel != null)
          myObjectSelectorPanel.ResetScale();

        ReloadOnSceneLoad();
      });

      myMeshAnimatorPanel = BaseObject.createObject<MeshAnimatorGlobalPanel>();
      addChild(myMeshAnimatorPanel);
      myMeshAnimatorPanel.setActive(false);

      myMultipleSelectedObjectsGlobalPanel = BaseObject.createObject<MultipleSelectedObjectsPanel>();
      addChild(myMultipleSelectedObjectsGlobalPanel);
      myMultipleSelectedObjectsGlobalPanel.setActive(false);

      myTransformGlobalPropertiesPanel = BaseObject.createObject<TransformEditorPanel2>();
      addChild(myTransformGlobalPropertiesPanel);
      myTransformGlobalPropertiesPanel.setActive(false);

      myObjectSelectorPanel = BaseObject.createObject<ObjectSelectorGlobalPanel>();
      addChild(myObjectSelectorPanel);
      myObjectSelectorPanel.setActive(false);
    }

    /// <summary>
    /// Saves the level to a temporary file and loads it back. The temporary file is deleted when
    /// the next SceneLoadedEvent arrives. The holder is declared before assignment so the delegate
    /// can capture it, and the delegate unlistens first so it runs only once.
    /// </summary>
    public void ReloadOnSceneLoad() {
      DebugTools.GetLevelEditor().SaveTempLevel();
      DebugTools.GetLevelEditor().LoadTempLevel();

      IListenerHolder listenerHolder = null;
      listenerHolder = GameContext.eventRouter.registerListener<SceneLoadedEvent>(delegate(SceneLoadedEvent @event) {
        listenerHolder.unlisten();
        DebugTools.GetLevelEditor().DeleteTempLevel();
      });
    }

    public override void Reset() {
      // Panels stack downward from this y, and each stacked panel subtracts its height.
      myCurrentComponentY = 4.45f;

      ClearProperties();

      myCurrentObjectType = Str.Empty;


      if (SelectionManager.GetSingleSelected() != null) {
        NameComponent nameComponent = SelectionManager.GetSingleSelected().GetComponent<NameComponent>(NameComponent.index);
        // Assumes the selected entity has a NameComponent.
        myCurrentObjectType = nameComponent.GameObjectType();

        ShowMeshAnimatorPanel();

        createTransformicProperties();

        createObjectSelector();
      } else if (SelectionManager.GetSelectedCount() > 1) {
        setTextAsIs("TitleText", "Selected: " + SelectionManager.GetSelectedCount());

        myMultipleSelectedObjectsGlobalPanel.GetWindowWidth();
        // z is -0.1 plus 0.01 per panel already listed, so the third panel (count 2) gets -0.08.
        myMultipleSelectedObjectsGlobalPanel.transform.localPosition = new UnityEngine.Vector3(0, myCurrentComponentY, -0.1f + (myPropertyList.Count ) * 0.01f);

        myPropertyList.Add(myMultipleSelectedObjectsGlobalPanel);

        myMultipleSelectedObjectsGlobalPanel.setActive(true);

        // The running y is reduced by the mesh animator panel's height here.
        myCurrentComponentY -= myMeshAnimatorPanel.GetPanelHeight();
      }
    }

    protected void ShowMeshAnimatorPanel() {
      setTextAsIs("TitleText", myCurrentObjectType.String);

      MeshAnimationComponent meshAnimatorComponent = SelectionManager.GetSingleSelected().GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index);
      if (meshAnimatorComponent != null) {
        myMeshAnimatorPanel.ShowMeshAnimator(meshAnimatorComponent);

        myMeshAnimatorPanel.transform.localPosition = new UnityEngine.Vector3(0, myCurrentComponentY, -0.1f + (myPropertyList.Count ) * 0.01f);

        myPropertyList.Add(myMeshAnimatorPanel);

        myMeshAnimatorPanel.setActive(true);

        myCurrentComponentY -= myMeshAnimatorPanel.GetPanelHeight();
      }
    }

    private void createTransformicProperties() {
      ObjectTransform transformicComponent = SelectionManager.GetSingleSelected().GetComponent<ObjectTransform>(ObjectTransform.index);
      if (transformicComponent != null) {
        myTransformGlobalPropertiesPanel.LoadTransform(myCurrentObjectType, transformicComponent);

        // The transform panel sits at a fixed y of 1.45 rather than the running y.
        myTransformGlobalPropertiesPanel.transform.localPosition = new UnityEngine.Vector3(0, 1.45f, -0.1f + (myPropertyList.Count ) * 0.01f);

        myPropertyList.Add(myTransformGlobalPropertiesPanel);

        myTransformGlobalPropertiesPanel.setActive(true);
      } else {
        // Without ObjectTransform the panel is taken out of the list and hidden.
        myPropertyList.Remove(myTransformGlobalPropertiesPanel);

        myTransformGlobalPropertiesPanel.setActive(false);
      }
    }

    private void createObjectSelector() {
      // This compares references, not text: only the exact str_spot instance hides the selector.
      if (!object.ReferenceEquals(myCurrentObjectType, SystemStrings.str_spot)) {
        myObjectSelectorPanel.ShowObjectType(myCurrentObjectType);

        myObjectSelectorPanel.transform.localPosition = new UnityEngine.Vector3(0, 0, -0.1f + (myPropertyList.Count ) * 0.01f);

        myPropertyList.Add(myObjectSelectorPanel);

        myObjectSelectorPanel.setActive(true);
      } else {
        myPropertyList.Remove(myObjectSelectorPanel);

        myObjectSelectorPanel.setActive(false);
      }
    }
  }
}
