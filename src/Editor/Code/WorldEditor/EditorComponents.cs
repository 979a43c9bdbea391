/*
 * Keeps the editor's selected entities in one static list and fires a single SelectionChangedEvent
 * per select or deselect call, with a global switch that mutes those events. A fog-of-war editor
 * paints per-vertex values into layers held by an entity's mesh animator. FogOfWarComponent owns
 * one FogOfWarLayerPanel row per animator layer, and row i must match layer i. Each row calls back
 * to select, recolour or remove its layer, and each of these ends in ApplyFogColors rewriting the
 * mesh's vertex colours. While the brush is on, the component mutes selection events and shows all
 * entities.
 */
using System.Collections.Generic;
using App;
using CameraEffects;
using Collections;
using Editor;
using EditorEvents;
using EditorEvents2;
using EditorPanels;
using ni.animation.mesh;
using ni.game.based;
using ni.game.based.ui;
using ni.ui;
using ni.utils.str;
using Tweening;
using UnityEngine;

namespace App
{
    public static class SelectionManager
    {
        /// <summary>
        /// Insertion order is kept, so GetFirstSelected and GetSingleSelected return the
        /// earliest-added entity. An entity appears at most once because SelectObject checks
        /// Contains before adding.
        /// </summary>
        private static readonly List<ForwardingEntity> _selectedObjects = new List<ForwardingEntity>();

        /// <summary>
        /// Only gates the firing of SelectionChangedEvent; selection state, outlines and selectors
        /// still change while it is true. The fog-of-war brush sets it while painting, and
        /// FogOfWarComponent.reset clears it.
        /// </summary>
        public static bool SuppressEvents
        {
            get { return SelectionManager.mySuppressEvents; }
            set { SelectionManager.mySuppressEvents = value; }
        }


        private static bool mySuppressEvents = false;

        /// <summary>
        /// Drops every entity and its hover outline, but does not hide selectors or disable hover
        /// as DeselectObject does. Clearing an empty selection fires nothing.
        /// </summary>
        public static void ClearSelection()
        {
            // The count is taken before Clear so the event check below still knows whether
            // anything was removed.
            var count = SelectionManager._selectedObjects.Count;
            for (var i = 0;
                 i < count;
                 i++)
            {
                SelectionManager.setHoverOutline(SelectionManager._selectedObjects[i],
                    false);
            }

            SelectionManager._selectedObjects.Clear();

            if (count > 0 && !SelectionManager.mySuppressEvents)
                GameContext.eventRouter.fireEvent<SelectionChangedEvent>(new SelectionChangedEvent(
                    false));
        }


        public static int GetSelectedCount()
        {
            return SelectionManager._selectedObjects.Count;
        }


        public static bool IsSelected(ForwardingEntity aa)
        {
            return SelectionManager._selectedObjects.Contains(aa);
        }


        /// <summary>
        /// Returns a copy, so callers such as DeselectAll and DeselectByIndex can deselect while
        /// looping without changing the list they iterate.
        /// </summary>
        public static List<ForwardingEntity> GetSelectedObjects()
        {
            return new List<ForwardingEntity>(
                SelectionManager._selectedObjects);
        }


        /**
         * returns the first selected object or null, of no objects are selected
         */
        public static ForwardingEntity GetFirstSelected()
        {
            if (SelectionManager._selectedObjects.Count == 0)
                return null;
            return SelectionManager._selectedObjects[0];
        }


        /**
         * returns the first selected object if only one is selected, otherwise returns null
         */
        public static ForwardingEntity GetSingleSelected()
        {
            if (SelectionManager._selectedObjects.Count != 1)
                return null;
            return SelectionManager._selectedObjects[0];
        }


        /// <summary>
        /// Selectable only when the entity's layer is neither frozen nor hidden; the entity must
        /// have an ObjectTransform.
        /// </summary>
        public static bool CanSelect(ForwardingEntity aa)
        {
            var ab = aa.GetComponent<ObjectTransform>(
                ObjectTransform.index);

            return !LayerState.IsFrozen(ab.GetLayer())
                && LayerState.IsVisible(
                    ab.GetLayer());
        }


        /// <summary>
        /// Sets or clears the outline only when the ShowHoverHotzone editor setting is on, and
        /// otherwise does nothing. For an entity without a SpotComponent, the outline goes to the
        /// entity of the first hotzone part in its mesh animation, or to the entity itself when
        /// there is no such part. Such entities must have a MeshAnimationComponent.
        /// </summary>
        private static void setHoverOutline(ForwardingEntity aa, bool ab)
        {
            if (LevelEditorConfig.GetBool("ShowHoverHotzone", false))
            {
                var ac = aa.GetComponent<ObjectTransform>(
                    ObjectTransform.index);

                if (aa.GetComponent<SpotComponent>(
                        SpotComponent.index) ==
                    null)
                {
                    var ad = aa.GetComponent<MeshAnimationComponent>(
                        MeshAnimationComponent.index).Animator().getParts();

                    for (var ae = 0;
                         ae < ad.Count;
                         ae++)
                    {
                        if (ad[ae].mySequencePart.PartType ==
                            ni.game.based.PartTypeEnum.hotzone)
                        {
                            ac = ad[ae].mySequencePart.getEntity()
                                .GetComponent<ObjectTransform>(ObjectTransform.index);
                            break;
                        }
                    }
                }

                // The flag is followed by updateShader so the renderer picks up the outline
                // change.
                ac.GetBaseObject().rendererHolder.isOutline =
                    ab;
                ac.GetBaseObject().rendererHolder.updateShader();
            }
        }


        /// <summary>
        /// aa is the entity, ab the spot manager for its selector, ac skips the CanSelect layer
        /// check, and ad allows the change event. Returns true only when the entity was newly
        /// added. An entity that is already selected still gets its selector shown and hover
        /// enabled, but fires nothing.
        /// </summary>
        public static bool SelectObject(
            ForwardingEntity aa,
            ISpotManager ab,
            bool ac = false,
            bool ad = true)
        {
            var ae = false;

            if (ac ||
                SelectionManager.CanSelect(aa))
            {
                if (!SelectionManager._selectedObjects.Contains(
                        aa))
                {
                    SelectionManager._selectedObjects.Add(
                        aa);
                    SelectionManager.setHoverOutline(aa, true);

                    ae = true;
                }

                SpotEditorUtils.SetSelectorVisible(aa, true, ab);
                SpotEditorUtils.SetHoverEnabled(aa, true);
            }

            if (ae && ad && !SelectionManager.mySuppressEvents)
                GameContext.eventRouter.fireEvent<SelectionChangedEvent>(new SelectionChangedEvent(
                    true));

            return ae;
        }


        /// <summary>
        /// Selects each entity from last to first with per-item events off, then fires one event if
        /// any was newly added. Example: three entities, two of them already selected, give one
        /// event and return true; if all three were already selected, it returns false and fires
        /// nothing.
        /// </summary>
        public static bool SelectObjects(
            IIndexedCollection<ForwardingEntity> aa,
            ISpotManager ab,
            bool ac = false,
            bool ad = true)
        {
            var ae = false;
            for (var af = aa.size() - 1;
                 af >= 0;
                 af--)
            {
                if (SelectionManager.SelectObject(aa.get(af), ab, ac, false))
                    ae = true;
            }

            if (ae && ad && !SelectionManager.mySuppressEvents)
                GameContext.eventRouter.fireEvent<SelectionChangedEvent>(new SelectionChangedEvent(
                    true));

            return ae;
        }


        /// <summary>
        /// Hides the selector and disables hover even when the entity was not selected. ac controls
        /// both resetting the window manager's collider suppression and firing the event; batch
        /// callers pass false and do both once at the end.
        /// </summary>
        public static bool DeselectObject(
            ForwardingEntity aa,
            ISpotManager ab,
            bool ac = true)
        {
            SpotEditorUtils.SetSelectorVisible(aa, false, ab);
            SpotEditorUtils.SetHoverEnabled(aa, false);

            var ad =
                SelectionManager._selectedObjects.Remove(aa);
            SelectionManager.setHoverOutline(aa, false);

            if (ac)
                GameContext.windowManager.SuppressColliders = false;

            if (ad && ac && !SelectionManager.mySuppressEvents)
                GameContext.eventRouter.fireEvent<SelectionChangedEvent>(new SelectionChangedEvent(
                    false));

            return ad;
        }


        /// <summary>
        /// Works backwards over a copy of the selection, deselecting each entity without events,
        /// then fires at most one deselect event. Returns false on an empty selection.
        /// </summary>
        public static bool DeselectAll(
            ISpotManager ab,
            bool ac = true)
        {
            var ad = false;

            var ae =
                SelectionManager.GetSelectedObjects();

            for (var af = ae.Count - 1;
                 af >= 0;
                 af--)
            {
                if (SelectionManager.DeselectObject(ae[af], ab, false))
                    ad = true;
            }

            if (ac)
                GameContext.windowManager.SuppressColliders = false;

            if (ad && ac && !SelectionManager.mySuppressEvents)
                GameContext.eventRouter.fireEvent<SelectionChangedEvent>(new SelectionChangedEvent(
                    false));

            return ad;
        }


        /// <summary>
        /// aa is a layer number: only selected entities whose ObjectTransform layer equals it are
        /// deselected. Example: a selection on layers 1, 2 and 1 with aa = 1 leaves just the
        /// layer-2 entity selected.
        /// </summary>
        public static bool DeselectByIndex(
            int aa,
            ISpotManager ab,
            bool ac = true)
        {
            var ad = false;

            var ae =
                SelectionManager.GetSelectedObjects();

            for (var af = ae.Count - 1;
                 af >= 0;
                 af--)
            {
                if (ae[af].GetComponent<ObjectTransform>(ObjectTransform.index)
                        .GetLayer() == aa)
                {
                    if (SelectionManager.DeselectObject(ae[af], ab, false))
                        ad = true;
                }
            }

            if (ac)
                GameContext.windowManager.SuppressColliders = false;

            if (ad && ac && !SelectionManager.mySuppressEvents)
                GameContext.eventRouter.fireEvent<SelectionChangedEvent>(new SelectionChangedEvent(
                    false));

            return ad;
        }
    }
}

namespace EditorEvents2
{
    /**
     * fires on selection of objects - one event for whole selection, no
     * entity attached to it, as multiple objects might be selected
     */
    public class SelectionChangedEvent : ni.events.AbstractEvent
    {
        /// <summary>
        /// True when the call added entities, false when it removed or cleared them. Listeners must
        /// read the current selection from SelectionManager.
        /// </summary>
        public bool selected;

        public SelectionChangedEvent(bool b)
        {
            this.selected = b;
        }
    }


    /**
     * fires on folding of components
     */
    public class ComponentFoldedEvent : ni.events.AbstractEvent
    {
        /// <summary>
        /// Name of the component panel; the same string followed by _Folded is the
        /// LevelEditorConfig key that stores the fold state.
        /// </summary>
        public string name;

        public ComponentFoldedEvent(string str)
        {
            this.name = str;
        }
    }


    /**
     * fires on unfolding of components
     */
    public class ComponentUnfoldedEvent : ni.events.AbstractEvent
    {
        /// <summary>
        /// Name of the component panel being unfolded, the same name the FoldedPanel stores and
        /// shows in its label.
        /// </summary>
        public string name;

        public ComponentUnfoldedEvent(string str)
        {
            this.name = str;
        }
    }
}

namespace EditorPanels
{
    /// <summary>
    /// Collapsed row shown in place of a folded component: a wide unfold button, a small button and
    /// a label with the component's name.
    /// </summary>
    public class FoldedPanel : UIWindowBaseObject
    {
        private static readonly Str strEditorFoldedPanel = Str
            .create(
                "Data/windows/EditorFoldedComponentPanel");

        private NIButtonMesh myUnfoldingButton;

        private NIButtonMesh myUnfoldingButtonSmall;

        private ni.game.based.text.TextObjectTMP myLabel;

        private string myPanelName;


        /// <summary>
        /// n is the component panel name and o the width to fit. SetPanelName uses the label that
        /// onCreated looks up, so it runs after loadFromFile, and the control is named with a
        /// _Folded suffix.
        /// </summary>
        public static FoldedPanel CreateFoldedPanel(string n, float o)
        {
            var r = GameContext.windowManager
                .createAsControl<FoldedPanel>(n + "_Folded");
            r.loadFromFile(FoldedPanel.strEditorFoldedPanel);
            r.SetPanelName(n);
            r.ResizeToWidth(o);

            return r;
        }


        protected override void onCreated()
        {
            base.onCreated();

            this.myLabel =
                this.getChildByName<ni.game.based.text.TextObjectTMP>(
                    "ComponentLabel");

            this.myUnfoldingButton =
                this.getChildByName<NIButtonMesh>(
                    "UnfoldingButton");
            this.myUnfoldingButtonSmall =
                this.getChildByName<NIButtonMesh>(
                    "UnfoldingButtonSmall");

            // The small button gets no hover collider and no listener; only the wide button reacts
            // to presses.
            this.myUnfoldingButtonSmall.clearHoverCollider();
            this.myUnfoldingButton.addListener(this
                .onUnfoldPressed);
        }


        public float GetUnfoldingButtonHeight()
        {
            return this.myUnfoldingButton.getBoundsSize().y;
        }


        /// <summary>
        /// Sets the wide button's X scale to f divided by its current bounds width. The small
        /// button's x becomes f/2 minus half its own width; for example, f = 4 and a small button
        /// 0.5 wide give x = 1.75.
        /// </summary>
        public void ResizeToWidth(float f)
        {
            this.myUnfoldingButton.transform.localScale =
                ComponentUtils.WithX(this.myUnfoldingButton.transform
                        .localScale,
                    f / this.myUnfoldingButton.getBoundsSize()
                        .x);
            this.myUnfoldingButtonSmall.transform
                .localPosition =
                ComponentUtils.WithX(this.myUnfoldingButtonSmall.transform
                        .localPosition,
                    f / 2F - this.myUnfoldingButtonSmall.getBoundsSize()
                             .x / 2F);
        }


        public void SetPanelName(string n)
        {
            this.myLabel.setTextAsIs(n);
            this.myPanelName = n;
        }


        #region Events

        /// <summary>
        /// Stores the component as unfolded and fires ComponentUnfoldedEvent with its name. This
        /// panel's own visibility is not switched here; ApplyFoldState reads the stored flag.
        /// </summary>
        private void onUnfoldPressed(NIButtonBaseMesh pEvent)
        {
            LevelEditorConfig.SetBool(this.myPanelName + "_Folded", false, true);
            GameContext.eventRouter.fireEvent<ComponentUnfoldedEvent>(new ComponentUnfoldedEvent(
                this.myPanelName));
        }

        #endregion Events
    }
}


namespace CameraEffects
{
    /// <summary>
    /// Fog-of-war editor for one bound entity's mesh animator. Each layer is a per-vertex array of
    /// floats that the brush sets between 0 and 1. myCurrentLayer picks the layer that is painted
    /// and drawn on top.
    /// </summary>
    public class FogOfWarComponent : FoldableComponent
    {
        /// <summary>
        /// Vertical spacing between layer rows; each new row sits this far below the previous one.
        /// </summary>
        private const float componentHeight = 0.42F;

        private const float initialOffset = 0;

        /// <summary>
        /// Y position for the next layer row. It starts at 0 and goes down by componentHeight per
        /// row.
        /// </summary>
        private float currentOffset;

        private ni.game.based.ui.NICheckbox myEnableFOWCheckbox;

        private ni.game.based.ui.NICheckbox mySeeAllFOWCheckbox;

        private ni.game.based.ui.NICheckbox myBorderCheckbox;

        private ni.game.based.ui.NICheckbox myShowFinalCheckbox;

        private ni.game.based.ui.NICheckbox myBrushCheckbox;

        private ni.game.based.ui.NISpinControl myBrushSizeSpinControl;

        private ni.game.based.ui.NISpinControl myBorderSizeSpinControl;

        private ni.animation.RendererHolder myCurrentRendererHolder;

        private ni.animation.mesh.MeshAnimator myMeshAnimator;

        private ni.game.based.ui.NIButtonMesh myAddFOWLayerButton;

        private ni.game.based.DisplayObject myFOWLayerContainer;

        /// <summary>
        /// Row i belongs to animator layer i. ApplyFogColors indexes this list up to the animator's
        /// layer count, so the list must have at least that many rows.
        /// </summary>
        private readonly List<FogOfWarLayerPanel> myFOWLayerComponents = new List<FogOfWarLayerPanel>();

        /// <summary>
        /// Index of the layer the brush paints and ApplyFogColors draws last. It is set to the
        /// newest row on creation and to 0 after a removal.
        /// </summary>
        private int myCurrentLayer;

        /// <summary>
        /// Static, so one brush pointer is shared by every instance; createBrushPointer destroys
        /// the previous pointer before making a new one.
        /// </summary>
        private static ni.game.based.BaseObject myBrush;

        private static readonly Str strEditorFOWComponentPanelPath = Str
            .create(
                "Data/Windows/EditorFOWComponentPanel");

        /// <summary>
        /// Palette for new layers, picked by how many rows already exist; from the eighth row on,
        /// white is used.
        /// </summary>
        private static readonly Color[] fowColors = new[]
        {
            Color.black, Color.blue, Color.cyan, Color.green,
            Color.magenta, Color.red, Color.yellow
        };

        private const string str_MouseScrollWheel =
            "Mouse ScrollWheel";


        /// <summary>
        /// myPanel and myComponentPanelName are set before base.onCreated, because the base reads
        /// both to build the folded panel and clear the hover collider. Registering for updates
        /// lets onUpdateEvent drive the brush each frame.
        /// </summary>
        protected override void onCreated()
        {
            this.myComponentPanelName = "FOWComponent";
            this.registerForUpdates();

            this.myPanel =
                GameContext.windowManager.createAsControl<UIWindowBaseObject>(
                    this.myComponentPanelName);
            this.myPanel.loadFromFile(
                FogOfWarComponent.strEditorFOWComponentPanelPath);
            this.addChild(this.myPanel, default, false);

            base.onCreated();

            this.myBrushSizeSpinControl =
                this.getChildByName<ni.game.based.ui
                    .NISpinControl>(
                    "BrushSizeSpinControl");
            this.myBorderSizeSpinControl =
                this.getChildByName<ni.game.based.ui
                    .NISpinControl>(
                    "BorderSizeSpinControl");
            this.myEnableFOWCheckbox =
                this.getChildByName<ni.game.based.ui
                    .NICheckbox>(
                    "EnableFOWCheckbox");
            this.mySeeAllFOWCheckbox =
                this.getChildByName<ni.game.based.ui
                    .NICheckbox>(
                    "SeeAllFOWCheckbox");
            this.myBorderCheckbox =
                this.getChildByName<ni.game.based.ui
                    .NICheckbox>(
                    "BorderCheckbox");
            this.myShowFinalCheckbox =
                this.getChildByName<ni.game.based.ui
                    .NICheckbox>(
                    "showFinalCheckbox");
            this.myBrushCheckbox =
                this.getChildByName<ni.game.based.ui
                    .NICheckbox>(
                    "BrushCheckbox");
            this.myAddFOWLayerButton =
                this.getChildByName<NIButtonMesh>(
                    "AddFOWLayerButton");
            this.myFOWLayerContainer =
                this.getChildByName<ni.game.based.DisplayObject
                >(
                    "LayerContainer");

            this.myBrushSizeSpinControl.setOnValueChangeDelegate(
                this.onBrushSizeChanged);
            this.myBorderSizeSpinControl
                .setOnValueChangeDelegate(
                    this.onBorderSizeChanged);
            this.myEnableFOWCheckbox.addListener(this
                .onEnableFOWChanged);
            this.mySeeAllFOWCheckbox.addListener(this
                .onSeeAllFOWChanged);
            this.myBorderCheckbox.addListener(this
                .onBorderDebugOptionChanged);
            this.myShowFinalCheckbox.addListener(this
                .onShowFinalLayerChanged);
            this.myBrushCheckbox.addListener(this
                .onShowBrushOptionChanged);
            this.myAddFOWLayerButton.addListener(this
                .onAddFOWLayerPressed);
        }


        /// <summary>
        /// The brush can only be on while the animator is in FOW mode; otherwise the checkbox is
        /// cleared and nothing else changes. With the brush on, a pointer is created, selection
        /// events are muted and all entities are shown. With it off, events resume, the saved layer
        /// state is reloaded and the pointer is destroyed.
        /// </summary>
        private void updateState()
        {
            if (this.myMeshAnimator != null &&
                this.myMeshAnimator.getMode() !=
                ni.animation.mesh.MeshAnimator.Mode.FOW)
            {
                this.myBrushCheckbox.setChecked(false);
                return;
            }

            if (this.myBrushCheckbox.isChecked())
            {
                this.createBrushPointer(
                    (int) this.myBrushSizeSpinControl
                        .getValue());
                SelectionManager.SuppressEvents = true;
                LayerState.ShowAllEntities();
            }
            else
            {
                SelectionManager.SuppressEvents = false;
                LayerState.LoadLayerState();
                if (FogOfWarComponent.myBrush != null)
                {
                    FogOfWarComponent.myBrush.destroy();
                    FogOfWarComponent.myBrush = null;
                }
            }
        }


        /// <summary>
        /// Builds a fresh pointer: an inner circle of radius size/10, with an outer circle of
        /// radius (size + border)/10 parented to it, rotated -90 degrees on X. Example: size 10
        /// with border 5 gives radii 1.0 and 1.5, the full and fading zones that updateFOWAlpha
        /// uses.
        /// </summary>
        private void createBrushPointer(int size)
        {
            if (FogOfWarComponent.myBrush != null)
                FogOfWarComponent.myBrush.destroy();

            FogOfWarComponent.myBrush = BaseObject.createObject<BaseObject>
                (null, true);

            var circle1 = ni.utils.draw.DrawUtils.createCircle(
                size / 10F,
                0.01F);
            circle1.transform.SetParent(FogOfWarComponent.myBrush.transform);

            var circle = ni.utils.draw.DrawUtils.createCircle(
                (size + this.myBorderSizeSpinControl.getValue())
                / 10F,
                0.01f);
            circle.transform.SetParent(circle1.transform);

            circle1.transform.localRotation =
                Quaternion.Euler(-90F, 0F, 0F);
        }


        /// <summary>
        /// Rebuilds the vertex colours from scratch: every vertex starts as opaque black. Layers
        /// whose eye checkbox is checked are ignored and the rest are combined. The buffer is
        /// indexed by each layer's positions, so it must be at least as long as each layer.
        /// </summary>
        public void ApplyFogColors()
        {
            var fowColors = this.myMeshAnimator.getFOWColorsBuffer();

            for (var i = 0;
                 i < fowColors.Length;
                 i++)
                fowColors[i] = (Color32) Color.black;

            // Final view: each counted layer can only lower alpha, so alpha ends as the smallest
            // p*255 over them, truncated to a byte, and the colour stays black. Example: values
            // 0.5 and 0.2 at one vertex give alpha 51.
            if (this.myShowFinalCheckbox.isChecked())
            {
                var layerCount =
                    this.myMeshAnimator.getFOWColorLayersCount();
                for (var l = 0;
                     l < layerCount;
                     l++)
                {
                    if (this.myFOWLayerComponents[l].IsVisible)
                        continue;

                    var layer =
                        this.myMeshAnimator.getFOWColorLayer(l);
                    for (var j = 0;
                         j < layer.Length;
                         j++)
                    {
                        var p = layer[j];

                        if (fowColors[j].a > p * 255F)
                            fowColors[j].a = (byte) (p * 255F);
                    }
                }

                this.myMeshAnimator.getMesh().colors32 =
                    fowColors;
            }
            else
            {
                // Edit view: with see-all on, every other counted layer paints its own colour with
                // alpha p*255 where p < 1, later layers overwriting earlier ones. The current
                // layer is then painted over them.
                var currentcolor = Color.black;
                var preview = this.mySeeAllFOWCheckbox
                    .isChecked();
                if (preview)
                {
                    var layerCount =
                        this.myMeshAnimator.getFOWColorLayersCount();
                    for (var l = 0;
                         l < layerCount;
                         l++)
                    {
                        if (l != this.myCurrentLayer &&
                            !this.myFOWLayerComponents[l].IsVisible)
                        {
                            var layer =
                                this.myMeshAnimator
                                    .getFOWColorLayer(l);
                            for (var j = 0;
                                 j < layer.Length;
                                 j++)
                            {
                                var p = layer[j];

                                if (p < 1)
                                {
                                    fowColors[j] =
                                        this.myFOWLayerComponents[l].LayerColor;
                                    fowColors[j].a = (byte) (p * 255F);
                                }
                            }
                        }
                    }

                    // The current layer uses its own colour only in see-all mode; without see-all,
                    // currentcolor stays black.
                    if (!this.myFOWLayerComponents[
                            this.myCurrentLayer].IsVisible)
                        currentcolor = this.myFOWLayerComponents[
                            this.myCurrentLayer].LayerColor;
                }

                if (!this.myFOWLayerComponents[
                        this.myCurrentLayer].IsVisible)
                {
                    var layer = this.myMeshAnimator
                        .getFOWColorLayer(this.myCurrentLayer);
                    for (var j = 0;
                         j < layer.Length;
                         j++)
                    {
                        var p = layer[j];

                        if (p < 1)
                        {
                            fowColors[j] = currentcolor;
                            fowColors[j].a = (byte) (p * 255F);
                        }
                    }
                }


                this.myMeshAnimator.getMesh().colors32 =
                    fowColors;
            }
        }


        /// <summary>
        /// Adds a row coloured from the palette by the current row count, so with three rows the
        /// new one is green. dumb = true only builds a row for an animator layer that already
        /// exists; false also adds the layer to the animator.
        /// </summary>
        private void createFOWColorLayersFromData(bool dumb)
        {
            var layerCount =
                this.myFOWLayerComponents.Count;
            var color = Color.white;
            if (layerCount < FogOfWarComponent.fowColors.Length)
                color = FogOfWarComponent.fowColors[layerCount];


            this.createFOWColorLayer(color, dumb);
        }


        /// <summary>
        /// The new row becomes the current layer, takes index Count before it is added, and is
        /// placed at currentOffset. Example: the third row, index 2, sits at y = -0.84, and
        /// currentOffset then becomes -1.26.
        /// </summary>
        private void createFOWColorLayer(Color color,
            bool dumb = false)
        {
            this.myCurrentLayer =
                this.myFOWLayerComponents.Count;
            var component = FogOfWarLayerPanel.CreateLayerPanel(
                this.myFOWLayerComponents.Count, color,
                this);

            this.myFOWLayerComponents.Add(component);
            this.myFOWLayerContainer.addChild(component,
                new Vector3(0F, this.currentOffset),
                false);

            this.currentOffset -= FogOfWarComponent.componentHeight;

            if (!dumb)
            {
                this.myMeshAnimator.addFOWLayer();
                this.ApplyFogColors();
            }
        }


        /// <summary>
        /// Runs only while the brush checkbox is on, and returns early when the UI holds the mouse
        /// or the animator's window cannot take events. It uses myBrush, which updateState creates
        /// when the brush is turned on.
        /// </summary>
        protected override void onUpdateEvent()
        {
            base.onUpdateEvent();
            if (!this.myBrushCheckbox.isChecked())
                return;

            if (GameContext.windowManager.isMouseLockedByUI() ||
                !GameContext.windowManager.isWindowAccessibleForEvents(
                    this.myMeshAnimator))
            {
                return;
            }


            // Wheel up shrinks the brush by 1, down to a minimum of 1; wheel down grows it by 1,
            // up to 999. The pointer then follows the mouse in world x and y and keeps its own z.
            var factor = Input.GetAxis(
                FogOfWarComponent.str_MouseScrollWheel);

            if (factor > 0F)
            {
                var newVal = (int) this.myBrushSizeSpinControl
                    .getValue() - 1;
                if (newVal < 1)
                    newVal = 1;

                this.myBrushSizeSpinControl.setValue(newVal, true);
            }
            else if (factor < 0F)
            {
                var newVal = (int) this.myBrushSizeSpinControl
                    .getValue() + 1;
                if (newVal > 999)
                    newVal = 999;

                this.myBrushSizeSpinControl.setValue(newVal, true);
            }

            var mouse = ni.ui.WindowManager.getMousePoint();
            mouse = GameContext.getCamera().ScreenToWorldPoint(mouse);

            FogOfWarComponent.myBrush.transform.position = new Vector3(
                mouse.x, mouse.y,
                FogOfWarComponent.myBrush.transform.position.z);

            // Painting is skipped while the current layer's eye checkbox is checked. The left
            // button, when nothing is being dragged, lowers values under the brush; the right
            // button sets them back to 1.
            if (!this.myFOWLayerComponents[
                    this.myCurrentLayer].IsVisible)
            {
                if (BaseObject.DraggedObject == null &&
                    GameContext.windowManager.isLBPressed())
                    this.updateFOWAlpha(true);
                else if (GameContext.windowManager.isRBPressed())
                    this.updateFOWAlpha(false);
            }
        }


        /// <summary>
        /// Raycasts from the mouse and paints only if the window manager's top collision is absent
        /// or is the collider the ray hit. Vertices are transformed to world space before their
        /// distance to the hit point is measured.
        /// </summary>
        private void updateFOWAlpha(bool fadeIn)
        {
            var ray = GameContext.getCamera()
                .ScreenPointToRay(ni.ui.WindowManager
                    .getMousePoint());

            if (Physics.Raycast(ray,
                    out var rayHit))
            {
                var topHit =
                    GameContext.windowManager.getTopCollision()
                        .collider;
                if (topHit != null && topHit != rayHit.collider)
                {
                    return;
                }

                var alphas = this.myMeshAnimator
                    .getFOWColorLayer(this.myCurrentLayer);
                var mTransform = this.myMeshAnimator.transform;
                // Spin values are divided by 10 to give world radii. Example: brush 10 and border
                // 5 give brushSize 1.0, brushSizeWithBorder 1.5, borderThickness 0.5 and maxDist
                // 2.25, the squared outer radius compared against sqrMagnitude.
                var brushSize =
                    this.myBrushSizeSpinControl.getValue() / 10F;
                var brushSizeWithBorder =
                    (this.myBrushSizeSpinControl.getValue()
                     + this.myBorderSizeSpinControl
                         .getValue()) / 10F;

                var borderThickness = brushSizeWithBorder -
                                      brushSize;
                var maxDist = brushSizeWithBorder *
                              brushSizeWithBorder;

                var verts =
                    this.myMeshAnimator.getMesh().vertices;
                for (var i = 0;
                     i < verts.Length;
                     i++)
                {
                    var delta =
                        mTransform.TransformPoint(verts[i]) -
                        rayHit.point;

                    // Only vertices inside the outer radius change. alphas is indexed by vertex,
                    // so the layer needs a value for every mesh vertex.
                    if (delta.sqrMagnitude < maxDist)
                    {
                        var oldAlpha = alphas[i];
                        alphas[i] = 1f;

                        // Fading in sets 0 inside the inner radius. In the border it keeps the
                        // smaller of the old value and the fraction of the border crossed. With
                        // the numbers above, a vertex 1.25 away gets min(old, 0.5) and one 0.8
                        // away gets 0.
                        if (fadeIn)
                        {
                            var mag = delta.magnitude;

                            if (mag < brushSize)
                                oldAlpha = 0;
                            else
                            {
                                var dist = mag - brushSize;

                                oldAlpha = Mathf.Min(oldAlpha,
                                    dist / borderThickness);
                            }
                        }
                        else
                        {
                            oldAlpha = 1f;
                        }

                        alphas[i] = oldAlpha;
                    }
                }

                this.ApplyFogColors();
            }
        }


        /// <summary>
        /// Destroys and clears the layer rows, resets their layout offset and the renderer binding,
        /// and un-mutes selection events.
        /// </summary>
        public override void reset()
        {
            base.reset();
            this.currentOffset = 0;

            this.myCurrentRendererHolder = null;

            for (int i = 0, c = this.myFOWLayerComponents.Count
                  ; i < c; i++)
                this.myFOWLayerComponents[i].destroy();

            this.myFOWLayerComponents.Clear();

            SelectionManager.SuppressEvents = false;
        }


        /// <summary>
        /// Rebinds the panel to pEntity. Returns false when the entity lacks a mesh animation, a
        /// renderer, or a transform with a base object; myMeshAnimator is assigned before the later
        /// checks. When the component is folded, it returns true without loading settings or
        /// building rows.
        /// </summary>
        public bool BindEntity(App.Entity pEntity)
        {
            this.reset();

            var entityMeshAnimator =
                pEntity.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index);
            if (entityMeshAnimator == null)
                return false;

            this.myMeshAnimator = entityMeshAnimator.Animator();

            var entityRender = pEntity.GetComponent<RendererComponent>(RendererComponent.index);
            var entityVisuals = pEntity.GetComponent<ObjectTransform>(ObjectTransform.index);

            if (entityRender == null ||
                entityVisuals == null ||
                entityVisuals.GetBaseObject() == null ||
                entityRender.rendererHolder == null)
                return false;

            this.myCurrentRendererHolder =
                entityRender.rendererHolder;

            if (base.ApplyFoldState())
                return true;

            // Brush and border sizes come from the editor config with defaults 10 and 5. Every
            // checkbox except enable is reset, leaving only see-all checked.
            this.myBrushSizeSpinControl.setValue(
                LevelEditorConfig.GetInt("FOWBrushSize", 10), false);
            this.myBorderSizeSpinControl.setValue(
                LevelEditorConfig.GetInt("FOWBorderSize", 5), false);

            this.myEnableFOWCheckbox.setChecked(
                this.myMeshAnimator.getMode() ==
                ni.animation.mesh.MeshAnimator.Mode.FOW);
            this.myBrushCheckbox.setChecked(false);
            this.mySeeAllFOWCheckbox.setChecked(true);
            this.myBorderCheckbox.setChecked(false);
            this.myShowFinalCheckbox.setChecked(false);

            // create fow layers, according to the current data
            if (this.myMeshAnimator.getMode() ==
                ni.animation.mesh.MeshAnimator.Mode.FOW)
            {
                // Rebuilds one row per existing animator layer without adding animator layers, so
                // row i matches layer i; the last row built ends up as the current layer.
                var layerCount =
                    this.myMeshAnimator.getFOWColorLayersCount();
                for (var l = 0;
                     l < layerCount;
                     l++)
                    this.createFOWColorLayersFromData(true);

                this.ApplyFogColors();
            }

            return true;
        }


        /// <summary>
        /// Removes the row and the animator layer at index. refreshFOWLayerUI then re-packs
        /// positions and renumbers Index so delete buttons keep matching list positions. The
        /// current layer falls back to 0, and repainting is skipped when no rows remain, because
        /// ApplyFogColors reads the current row.
        /// </summary>
        public void RemoveLayer(int index)
        {
            this.myFOWLayerComponents[index].destroy();
            this.myFOWLayerComponents.RemoveAt(index);
            this.refreshFOWLayerUI();

            this.myMeshAnimator.removeFOWLayer(index);
            this.myCurrentLayer = 0;
            if (this.myFOWLayerComponents.Count > 0)
                this.ApplyFogColors();
        }


        /// <summary>
        /// Makes index the only checked row and the current layer, and turns the brush on.
        /// updateState then creates the pointer and mutes selection before the mesh is repainted.
        /// </summary>
        public void SelectLayer(int index)
        {
            for (var i = 0;
                 i < this.myFOWLayerComponents.Count;
                 i++)
                this.myFOWLayerComponents[i].Uncheck();

            this.myFOWLayerComponents[
                index].Check();
            this.myCurrentLayer = index;
            this.myBrushCheckbox.setChecked(true);
            this.updateState();
            this.ApplyFogColors();
        }


        public void updateLayerColor(int myIndex)
        {
            this.ApplyFogColors();
        }


        /// <summary>
        /// Example: after removing row 1 of three, the rows sit at 0 and -0.42 with Index 0 and 1,
        /// and currentOffset ends at -0.84 for the next row.
        /// </summary>
        private void refreshFOWLayerUI()
        {
            this.currentOffset = 0f;
            for (var i = 0;
                 i < this.myFOWLayerComponents.Count;
                 i++)
            {
                this.myFOWLayerComponents[i].transform
                        .localPosition =
                    new Vector3(0F, this.currentOffset);
                this.myFOWLayerComponents[i].Index = i;
                this.currentOffset -= FogOfWarComponent.componentHeight;
            }
        }


        #region Events

        /// <summary>
        /// Recreates the pointer at the new size only in FOW mode with a bound renderer; this also
        /// happens while the brush checkbox is off.
        /// </summary>
        private void onBrushSizeChanged(float value)
        {
            if (this.myMeshAnimator != null &&
                this.myMeshAnimator.getMode() ==
                ni.animation.mesh.MeshAnimator.Mode.FOW &&
                this.myCurrentRendererHolder != null)
            {
                this.createBrushPointer(
                    (int) this.myBrushSizeSpinControl
                        .getValue());
            }
        }


        /// <summary>
        /// The border width changes the outer circle, so the pointer is rebuilt from the current
        /// brush size.
        /// </summary>
        private void onBorderSizeChanged(float value)
        {
            if (this.myMeshAnimator != null &&
                this.myMeshAnimator.getMode() ==
                ni.animation.mesh.MeshAnimator.Mode.FOW)
            {
                this.createBrushPointer(
                    (int) this.myBrushSizeSpinControl
                        .getValue());
            }
        }


        /// <summary>
        /// FOW mode cannot be left from here: when it is already on, an error is logged and the
        /// checkbox is set back to checked. Otherwise, checking the box switches the animator to
        /// FOW, sets its FOW info and creates a black first layer if there are no rows.
        /// </summary>
        private void onEnableFOWChanged(
            ni.game.based.ui.NIButtonBase pOwner)
        {
            if (this.myMeshAnimator.getMode() ==
                ni.animation.mesh.MeshAnimator.Mode.FOW)
            {
                UnityEngine.Debug.LogError(
                    "Reverse from FOW does not implemented yet");
                this.myEnableFOWCheckbox.setChecked(
                    this.myMeshAnimator.getMode() ==
                    ni.animation.mesh.MeshAnimator.Mode.FOW);

                return;
            }

            if (this.myEnableFOWCheckbox.isChecked())
            {
                this.myMeshAnimator._sys_setMode(
                    ni.animation.mesh.MeshAnimator.Mode.FOW);
                this.myMeshAnimator._sys_setFOWInfo();

                // if this is the first Time that we enable FOW, we need to create
                // the first FOW layer
                if (this.myFOWLayerComponents.Count == 0)
                    this.createFOWColorLayer(Color.black, false);
            }
        }


        private void onSeeAllFOWChanged(
            ni.game.based.ui.NIButtonBase pOwner)
        {
            if (this.myMeshAnimator != null &&
                this.myMeshAnimator.getMode() ==
                ni.animation.mesh.MeshAnimator.Mode.FOW)
                this.ApplyFogColors();
        }


        /// <summary>
        /// Flips the renderer holder's debugFOW flag on each click rather than reading the
        /// checkbox, then rebuilds the shader.
        /// </summary>
        private void onBorderDebugOptionChanged(
            ni.game.based.ui.NIButtonBase pOwner)
        {
            if (this.myMeshAnimator != null &&
                this.myMeshAnimator.getMode() ==
                ni.animation.mesh.MeshAnimator.Mode.FOW)
            {
                var rh = this.myMeshAnimator.rendererHolder;
                rh.debugFOW = !rh.debugFOW;
                rh.updateShader();
            }
        }


        private void onShowFinalLayerChanged(
            ni.game.based.ui.NIButtonBase pOwner) =>
            this.ApplyFogColors();


        private void onShowBrushOptionChanged(
            ni.game.based.ui.NIButtonBase pOwner) =>
            this.updateState();


        /// <summary>
        /// A row with a palette colour and its new animator layer are added only in FOW mode.
        /// </summary>
        private void onAddFOWLayerPressed(
            ni.game.based.ui.NIButtonBaseMesh pOwner)
        {
            if (this.myMeshAnimator != null &&
                this.myMeshAnimator.getMode() ==
                ni.animation.mesh.MeshAnimator.Mode.FOW)
                this.createFOWColorLayersFromData(false);
        }

        #endregion Events
    }
}


namespace EditorPanels
{
    /// <summary>
    /// One row per fog layer: a label, a colour swatch, a picker, a delete button, a checkbox
    /// marking the current layer and an eye checkbox. Actions are forwarded to the owning
    /// FogOfWarComponent with Index.
    /// </summary>
    public class FogOfWarLayerPanel : UIWindowBaseObject
    {
        private static readonly Str strEditorFOWLayerComponent =
            Str.create(
                "Data/windows/EditorFOWLayerComponent");

        private FogOfWarComponent myFOWComponentPanel;

        private ni.game.based.text.TextObjectTMP myLayerLabel;

        private ni.game.based.ui.NICheckbox myFOWLayerCheck;

        private ni.game.based.ui.NICheckbox myEyeCheck;

        private MeshAnimatorObject myColorIndicator;

        private ni.game.based.ui.NIButton myColorPickerButton;

        private ni.game.based.ui.NIButtonMesh myDeleteButton;

        private Color myColor = Color.white;

        private int myIndex;


        /// <summary>
        /// Kept equal to the row's position in the owner's list by refreshFOWLayerUI; delete and
        /// select pass it to the owner.
        /// </summary>
        public int Index
        {
            get { return this.myIndex; }
            set { this.myIndex = value; }
        }


        public Color LayerColor
        {
            get { return this.myColor; }
        }


        /// <summary>
        /// True when the eye checkbox is checked. ApplyFogColors skips such layers, and painting is
        /// blocked while the current layer has it checked.
        /// </summary>
        public bool IsVisible
        {
            get { return this.myEyeCheck.isChecked(); }
        }


        /// <summary>
        /// n is the layer index, o the colour and r the owner. initialize needs the label and
        /// swatch that onCreated looks up, so it runs after loadFromFile.
        /// </summary>
        public static FogOfWarLayerPanel CreateLayerPanel(int n, Color o, FogOfWarComponent r)
        {
            var component = GameContext.windowManager
                .createAsControl<FogOfWarLayerPanel>(
                    "FOWLayerComponent");
            component.loadFromFile(
                FogOfWarLayerPanel.strEditorFOWLayerComponent);
            component.initialize(n, o, r);

            return component;
        }


        private void initialize(int n, Color o, FogOfWarComponent r)
        {
            this.myIndex = n;
            this.myFOWComponentPanel = r;

            // The label keeps the index given at creation; refreshFOWLayerUI changes Index but not
            // this text.
            this.myLayerLabel.setTextAsIs(
                "fow" + n.ToString());

            this.myColor = o;
            this.updateColorIndicator();
        }


        protected override void onCreated()
        {
            base.onCreated();

            this.myLayerLabel =
                this.getChildByName<ni.game.based.text.TextObjectTMP>(
                    "LayerLabel");
            this.myColorIndicator =
                this.getChildByName<MeshAnimatorObject>(
                    "ColorIndicator");
            this.myColorPickerButton =
                this.getChildByName<ni.game.based.ui.NIButton>(
                    "ColorPickerButton");
            this.myDeleteButton =
                this.getChildByName<NIButtonMesh>(
                    "DeleteButton");
            this.myFOWLayerCheck =
                this.getChildByName<ni.game.based.ui
                    .NICheckbox>(
                    "FOWLayerCheckbox");
            this.myEyeCheck =
                this.getChildByName<ni.game.based.ui
                    .NICheckbox>(
                    "eyeCheckbox");

            // A white texture makes the swatch show the plain colour set by updateColorIndicator.
            // The default white is used here until initialize supplies the layer colour.
            var whiteTexture =
                GameContext.resourceManager.GetResource<Texture>(
                    ni.game.logic.SystemStrings
                        .str_whitePixelPath);

            this.myColorIndicator.myMeshAnimator.rendererHolder
                .setTexture(whiteTexture.GetObject());
            this.updateColorIndicator();
            this.myFOWLayerCheck.getRenderer().color =
                new Color(211F, 211F, 211F);

            this.myColorPickerButton.addListener(this
                .onColorPickerPressed);
            this.myDeleteButton.addListener(this
                .onDeletePressed);
            this.myFOWLayerCheck.addListener(this
                .onLayerActivated);
            this.myEyeCheck.addListener(this
                .onEyeToggeled);
        }


        /// <summary>
        /// Pushes myColor to the swatch, rebuilds its shader and removes the swatch's collider.
        /// </summary>
        private void updateColorIndicator()
        {
            this.myColorIndicator.myMeshAnimator.rendererHolder
                .setColor(this.myColor);
            this.myColorIndicator.myMeshAnimator.rendererHolder
                .updateShader();
            this.myColorIndicator.myMeshAnimator
                .removeCollider();
        }


        public void Uncheck() =>
            this.myFOWLayerCheck.setChecked(false);


        public void Check() =>
            this.myFOWLayerCheck.setChecked(true);


        #region Events

        private void onColorPickerPressed(
            ni.game.based.ui.NIButtonBase pOwner)
        {
            ni.ui.ColorPickerWindow.create(
                this.myColor,
                this.onColorChosen);
        }
        /// <summary>
        /// Stores the picked colour, updates the swatch and asks the owner to repaint the mesh.
        /// </summary>
        private void onColorChosen(Color color)
        {
            this.myColor = color;
            this.updateColorIndicator();

            this.myFOWComponentPanel.updateLayerColor(
                this.myIndex);
        }


        private void onDeletePressed(
            ni.game.based.ui.NIButtonBaseMesh pOwner)
        {
            this.myFOWComponentPanel.RemoveLayer(
                this.myIndex);
        }


        /// <summary>
        /// A checked row cannot be unchecked by clicking it: unchecking re-checks it. Checking
        /// selects this layer, and SelectLayer unchecks the other rows.
        /// </summary>
        private void onLayerActivated(
            ni.game.based.ui.NIButtonBase pOwner)
        {
            if (this.myFOWLayerCheck.isChecked())
                this.myFOWComponentPanel
                    .SelectLayer(this.myIndex);
            else
                this.myFOWLayerCheck.setChecked(true);
        }


        /// <summary>
        /// Toggling the eye only changes which layers ApplyFogColors combines, so the mesh is
        /// repainted.
        /// </summary>
        private void onEyeToggeled(
            ni.game.based.ui.NIButtonBase pOwner) =>
            this.myFOWComponentPanel.ApplyFogColors();

        #endregion Events
    }
}
