/*
 * Button bar that opens six editor child windows and toggles each one. onCreated opens all six
 * windows hidden and disables every button. ShowAllPanels rebuilds the layers, sequences and parts
 * windows, enables their buttons and shows them, then calls RefreshSelection. RefreshSelection
 * also runs on every BaseObjectEvent; it resets the transform, mesh animator and renderer windows
 * and re-enables only those that accept the selected or main entity. SetVisible cascades to the
 * bar and all six windows.
 */
using ni.game.based.ui;
using ni.ui;
using ni.utils.str;
using App;
using Tweening;
using EditorEvents;

namespace EditorWindows
{
public class PropertiesButtonPanel : PropertiesWindowBase
{
    private LayersWindow myLayersWindow;
    private SequencesWindow mySequencesWindow;
    private TransformComponentWindow myTransformComponentWindow;
    private SequencePartsWindow myMeshAnimatorSequencePartsWindow;
    private MeshAnimatorComponentWindow myMeshAnimatorComponentWindow;
    private RendererComponentWindow myRendererComponentWindow;

    private NIButton myLayersButton;
    private NIButton mySequencesButton;
    private NIButton myPartsButton;
    private NIButton myMAButton;
    private NIButton myRendererButton;
    private NIButton myTransformButton;

    /// <summary>
    /// Keys under which PropertiesWindowBase stores this bar's position and open state.
    /// </summary>
    public override string PositionXKey() { return "PropetiesButtonPanelX"; }
    public override string PositionYKey() { return "PropetiesButtonPanelY"; }
    public override string ActiveKey() { return "PropetiesButtonPanelActive"; }

    public SequencesWindow GetSequencesWindow()
    {
        return mySequencesWindow;
    }
    
    public LayersWindow GetLayersWindow()
    {
        return myLayersWindow;
    }

    protected override void onCreated()
    {
        base.onCreated();

        // All six windows open as non-modal system-top windows and are hidden at once, so nothing
        // shows until ShowAllPanels or a selection enables it.
        myLayersWindow = GameContext.windowManager.openWindow<LayersWindow>(Str.create("Data/Windows/MAEditorComponents/MeshAnimatorEditorLayersWindow"), WindowType.SystemTopNoModal);
        mySequencesWindow = GameContext.windowManager.openWindow<SequencesWindow>(Str.create("Data/Windows/MAEditorComponents/MeshAnimatorEditorSequenceWindow"), WindowType.SystemTopNoModal);
        myTransformComponentWindow = GameContext.windowManager.openWindow<TransformComponentWindow>(Str.create("Data/Windows/MAEditorComponents/MAEditorTransformComponentWindow"), WindowType.SystemTopNoModal);
        myMeshAnimatorSequencePartsWindow = GameContext.windowManager.openWindow<SequencePartsWindow>(Str.create("Data/Windows/MAEditorComponents/MAEditorMeshAnimatorSequencePartsWindow"), WindowType.SystemTopNoModal);
        myMeshAnimatorComponentWindow = GameContext.windowManager.openWindow<MeshAnimatorComponentWindow>(Str.create("Data/Windows/MAEditorComponents/MAEditorMeshAnimatorComponentWindow"), WindowType.SystemTopNoModal);
        myRendererComponentWindow = GameContext.windowManager.openWindow<RendererComponentWindow>(Str.create("Data/Windows/MAEditorComponents/MAEditorRendererComponentWindow"), WindowType.SystemTopNoModal);
        myLayersWindow.SetVisible(false);
        mySequencesWindow.SetVisible(false);
        myTransformComponentWindow.SetVisible(false);
        myMeshAnimatorSequencePartsWindow.SetVisible(false);
        myMeshAnimatorComponentWindow.SetVisible(false);
        myRendererComponentWindow.SetVisible(false);

        // Each button toggles its window and starts disabled. ShowAllPanels enables the layers,
        // sequences and parts buttons; RefreshSelection enables the transform, mesh animator and
        // renderer buttons.
        myLayersButton = getChildByName<NIButton>("LayersButton");
        myLayersButton.addListener((button) =>
        {
            myLayersWindow.ToggleVisible();
        });
        myLayersButton.setEnabled(false);
        mySequencesButton = getChildByName<NIButton>("SequencesButton");
        mySequencesButton.addListener((button) =>
        {
            mySequencesWindow.ToggleVisible();
        });
        mySequencesButton.setEnabled(false);

        myPartsButton = getChildByName<NIButton>("PartsButton");
        myPartsButton.addListener((button) =>
        {
            myMeshAnimatorSequencePartsWindow.ToggleVisible();
        });
        myPartsButton.setEnabled(false);
        myMAButton = getChildByName<NIButton>("MeshAnimatorButton");
        myMAButton.addListener((button) =>
        {
            myMeshAnimatorComponentWindow.ToggleVisible();
        });
        myMAButton.setEnabled(false);
        myRendererButton = getChildByName<NIButton>("RendererButton");
        myRendererButton.addListener((button) =>
        {
            myRendererComponentWindow.ToggleVisible();
        });
        myRendererButton.setEnabled(false);
        myTransformButton = getChildByName<NIButton>("TransformButton");
        myTransformButton.addListener((button) =>
        {
            myTransformComponentWindow.ToggleVisible();
        });
        myTransformButton.setEnabled(false);
        listenEvents<BaseObjectEvent>(E_ObjectSelected);
    }
    
    /// <summary>
    /// Starts with ResetComponents so windows from the previous selection do not stay visible. The
    /// parts window loads data for any non-null entity. Each of the other three is enabled and
    /// shown only when its TrySetEntity or LoadRendererState call returns true, so a null entity
    /// leaves all three off.
    /// </summary>
    public void RefreshSelection()
    {
        ResetComponents();
        Entity entity = DebugTools.GetMeshAnimatorEditor().GetSelectedOrMainEntity();
        if (entity != null)
        {
            myMeshAnimatorSequencePartsWindow.LoadPartData(entity);
        }
        if (entity != null && myTransformComponentWindow.TrySetEntity(entity))
        {
            myTransformButton.setEnabled(true);
            myTransformComponentWindow.SetVisible(true);
        }
        if (entity != null && myMeshAnimatorComponentWindow.TrySetEntity(entity))
        {
            myMAButton.setEnabled(true);
            myMeshAnimatorComponentWindow.SetVisible(true);
        }
        if (entity != null && myRendererComponentWindow.LoadRendererState(entity))
        {
            myRendererButton.setEnabled(true);
            myRendererComponentWindow.SetVisible(true);
        }
    }

    /// <summary>
    /// Resets and hides only the three entity-dependent windows and disables their buttons; the
    /// layers, sequences and parts windows are left untouched.
    /// </summary>
    public void ResetComponents()
    {
        myTransformComponentWindow.reset();
        myMeshAnimatorComponentWindow.reset();
        myRendererComponentWindow.reset();
        myTransformComponentWindow.SetVisible(false);
        myMeshAnimatorComponentWindow.SetVisible(false);
        myRendererComponentWindow.SetVisible(false);
        myTransformButton.setEnabled(false);
        myMAButton.setEnabled(false);
        myRendererButton.setEnabled(false);
    }

    /// <summary>
    /// Passes the same flag to all six windows, each of which applies its own SetVisible rule.
    /// </summary>
    public override void SetVisible(bool visible)
    {
        base.SetVisible(visible);
        myLayersWindow.SetVisible(visible);
        mySequencesWindow.SetVisible(visible);
        myTransformComponentWindow.SetVisible(visible);
        myMeshAnimatorSequencePartsWindow.SetVisible(visible);
        myMeshAnimatorComponentWindow.SetVisible(visible);
        myRendererComponentWindow.SetVisible(visible);
    }

    /// <summary>
    /// The lists are rebuilt and the main entity loaded before the windows are shown.
    /// RefreshSelection runs last so the component windows match the current selection.
    /// </summary>
    public void ShowAllPanels()
    {
        GetLayersWindow().RebuildLayerItems();
        GetSequencesWindow().BuildSequenceList();
        myMeshAnimatorSequencePartsWindow.LoadMainEntity();
        myLayersButton.setEnabled(true);
        mySequencesButton.setEnabled(true);
        myPartsButton.setEnabled(true);

        GetLayersWindow().SetVisible(true);
        GetSequencesWindow().SetVisible(true);
        myMeshAnimatorSequencePartsWindow.SetVisible(true);
        RefreshSelection();
    }
    
    private void E_ObjectSelected(BaseObjectEvent evt)
    {
        RefreshSelection();
    }
}
}
