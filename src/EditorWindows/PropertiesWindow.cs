/*
 * Shows the editable properties of the selected level entity as a column of panels. onCreated
 * builds every panel once, hidden, as a child of this window. Reset clears the column, then for a
 * single selection shows the title, decor checkbox, descriptor indicator and each panel whose bind
 * call accepts the entity. Panels are stacked downwards from a fixed top through
 * myCurrentComponentY. With more than one entity selected, only the multiple-selection panel is
 * shown. Panels are reused rather than recreated, and ClearProperties hides whatever the previous
 * Reset showed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using ni.game.based;
using ni.game.based.ui;
using ni.game.based.text;
using ni.game.spots;

using App;
using Tweening;
using Editor;
using EditorEvents;
using EditorPanels;
using CameraEffects;

/**
* @brief Editor Properties Window.
**/
namespace EditorWindows
{
    public class PropertiesWindow : LevelEditorWindow
    {
        /// <summary>
        /// Created once in onCreated and rebound to the selection on every Reset.
        /// </summary>
        private DescriptorIndicator myDescriptorIndicatorPanel;

        private LayerComponent myLayerComponentPanel;
        private DotsListComponent myDotsListPanel;
        private GlobalDotComponent myGlobalDotPanel;
        private LocalDotsPropertiesWindow myLocalDotPanel;
        /// <summary>
        /// Public so the main editor window can forward calls to it.
        /// </summary>
        public MeshAnimatorComponentPanel myMeshAnimatorComponentPanel;
        private TagsEditorPanel myTagsComponentPanel;
        private NameComponentPanel myNameComponentPanel;
        private TransformEditorPanel myTransformPropertiesPanel;

        private MultipleSelectedFlipPanel myMultipleSelectedObjectsPanel;

        private NICheckbox myDecorCheckbox;
        private TextObjectTMP myDecorLabel;

        protected override void onCreated()
        {
            base.onCreated();

            myDecorCheckbox = getChildByName<NICheckbox>("DecorCheckbox");
            // Hidden until a single entity is selected.
            myDecorCheckbox.setActive(false);

            myDecorLabel = getChildByName<TextObjectTMP>("DecorLabel");
            myDecorLabel.setActive(false);

            //Descriptor Indicator placeholders
            myDescriptorIndicatorPanel = BaseObject.createObject<DescriptorIndicator>(null, true);
            addChild(myDescriptorIndicatorPanel);
            myDescriptorIndicatorPanel.setActive(false);

            //Layer component placeholders
            myLayerComponentPanel = BaseObject.createObject<LayerComponent>(null, true);
            addChild(myLayerComponentPanel);
            myLayerComponentPanel.setActive(false);

            //Mesh Animator extra panel
            myMeshAnimatorComponentPanel = BaseObject.createObject<MeshAnimatorComponentPanel>(null, true);
            addChild(myMeshAnimatorComponentPanel);
            myMeshAnimatorComponentPanel.setActive(false);

            //Dots properties placeholders
            myDotsListPanel = BaseObject.createObject<DotsListComponent>(null, true);
            addChild(myDotsListPanel);
            myDotsListPanel.setActive(false);

            myGlobalDotPanel = BaseObject.createObject<GlobalDotComponent>(null, true);
            addChild(myGlobalDotPanel);
            myGlobalDotPanel.setActive(false);

            myLocalDotPanel = BaseObject.createObject<LocalDotsPropertiesWindow>(null, true);
            addChild(myLocalDotPanel);
            myLocalDotPanel.setActive(false);
            
            //Tags component placeholders
            myTagsComponentPanel = BaseObject.createObject<TagsEditorPanel>(null, true);
            addChild(myTagsComponentPanel);
            myTagsComponentPanel.setActive(false);

            //Name component placeholders
            myNameComponentPanel = BaseObject.createObject<NameComponentPanel>(null, true);
            addChild(myNameComponentPanel);
            myNameComponentPanel.setActive(false);

            //Transform properties placeholders
            myTransformPropertiesPanel = BaseObject.createObject<TransformEditorPanel>(null, true);
            addChild(myTransformPropertiesPanel);
            myTransformPropertiesPanel.setActive(false);

            //Multiple selected objects properties placeholders
            myMultipleSelectedObjectsPanel = BaseObject.createObject<MultipleSelectedFlipPanel>(null, true);
            addChild(myMultipleSelectedObjectsPanel);
            myMultipleSelectedObjectsPanel.setActive(false);
        }

        /// <summary>
        /// Besides hiding everything, removes the decor checkbox listeners so that each Reset
        /// attaches a handler for the current selection only.
        /// </summary>
        public override void ClearProperties()
        {
            base.ClearProperties();

            setTextAsIs("TitleText", string.Empty);

            myDecorCheckbox.setActive(false);
            myDecorCheckbox.removeAllListeners();

            myDecorLabel.setActive(false);

            myDescriptorIndicatorPanel.setActive(false);

            //Hide common properties
            foreach(FoldableComponent property in myPropertyList)
            {
                property.setActive(false);
            }
            // Emptied after hiding, so it lists only panels of the current selection; its count
            // also restarts the z step used when stacking.
            myPropertyList.Clear();
        }

        public override void Reset()
        {
            ClearProperties();

            // Top of the column. Each panel is placed at this y and then lowers it by its own
            // height.
            myCurrentComponentY = 4.3f;

            Entity entity = SelectionManager.GetSingleSelected();
            // The order of the checks below is the top-to-bottom order of the panels. A panel is
            // added only when its bind call returns true.
            if (entity != null)
            {
                //Name and decor checkbox panel
                fillPropertiesFromOneSelectedObject();

                //Descriptor Indicator placeholders
                fillDescriptorIndicators();

                //Transform Properties
                if(myTransformPropertiesPanel.BindEntity(entity))
                {
                    AddProperty(myTransformPropertiesPanel);
                }

                //Layer Component
                if(myLayerComponentPanel.TryLoadSelectionLayer(entity))
                {
                    AddProperty(myLayerComponentPanel);
                }

                //Dots placeholders
                fillDotsPropertyPlaceholders();

                //Name Component
                if(myNameComponentPanel.LoadEntity(entity))
                {
                    AddProperty(myNameComponentPanel);
                }

                //Mesh Animator extra panel
                if(myMeshAnimatorComponentPanel.ShowEntity(entity))
                {
                    AddProperty(myMeshAnimatorComponentPanel);
                }

                //Tags Component
                if(myTagsComponentPanel.read(entity))
                {
                    AddProperty(myTagsComponentPanel);
                }
            }
            else if(SelectionManager.GetSelectedCount() > 1)
            {
                ShowMultipleSelection();
            } 
        }

        public void updateDescriptorIndicators()
        {
            myDescriptorIndicatorPanel.GetWindowWidth();
        }

        private void fillDescriptorIndicators()
        {
            myDescriptorIndicatorPanel.GetWindowWidth();
            // Placed on the decor checkbox's row at x 0.46, with z -0.1.
            myDescriptorIndicatorPanel.transform.localPosition = new Vector3(0.46f, myDecorCheckbox.transform.localPosition.y, -0.1f);
            myDescriptorIndicatorPanel.setActive(true);
        }

        private void fillDotsList()
        {
            Entity entity = SelectionManager.GetSingleSelected();
            if(entity != null)
            {
                // Only entities with a DotComponent get the dots list.
                if(entity.HasIndex(DotComponent.index))
                {
                    DotComponent dots = entity.GetComponent<DotComponent>(DotComponent.index);
                    if(dots != null)
                    {
                        myDotsListPanel.RefreshDots(dots.CollectDots(new List<Dot>()));
                        // z is -0.1 plus 0.01 for each panel already listed, so the third panel
                        // added gets -0.1 + 2 × 0.01 = -0.08.
                        myDotsListPanel.transform.localPosition = new Vector3(0.0f, myCurrentComponentY, -0.1f + myPropertyList.Count * 0.01f);
                        myPropertyList.Add(myDotsListPanel);
                        myDotsListPanel.setActive(true);
                        myCurrentComponentY -= myDotsListPanel.GetPanelHeight();
                    }
                }
            }
        }

        public void updateSelectedDotPosition()
        {
            myLocalDotPanel.updateSelectedDotPosition();
        }

        private void fillDotsPropertyPlaceholders()
        {
            fillDotsList();

            Dot selectedDot = DebugTools.GetLevelEditor().mySelectedDot;
            // Needs both a selected dot and a DotComponent on the selection. GetSingleSelected is
            // dereferenced without a check, so this is reached only from the single-selection
            // branch of Reset.
            if(selectedDot != null && SelectionManager.GetSingleSelected().HasIndex(DotComponent.index))
            {
                myGlobalDotPanel.BindDot(selectedDot);
                myGlobalDotPanel.transform.localPosition = new Vector3(0.0f, myCurrentComponentY, -0.1f + myPropertyList.Count * 0.01f);
                myPropertyList.Add(myGlobalDotPanel);
                myGlobalDotPanel.setActive(true);
                myCurrentComponentY -= myGlobalDotPanel.GetPanelHeight();

                myLocalDotPanel.OnDotSelected(selectedDot);
                myLocalDotPanel.transform.localPosition = new Vector3(0.0f, myCurrentComponentY, -0.1f + myPropertyList.Count * 0.01f);
                myPropertyList.Add(myLocalDotPanel);
                myLocalDotPanel.setActive(true);
                myCurrentComponentY -= myLocalDotPanel.GetPanelHeight();
            }
        }

        /// <summary>
        /// Reads NameComponent and ObjectTransform without null checks, so the single selection
        /// must have both.
        /// </summary>
        private void fillPropertiesFromOneSelectedObject()
        {
            Entity selectedEntity = SelectionManager.GetSingleSelected();
            NameComponent nameComponent = selectedEntity.GetComponent<NameComponent>(NameComponent.index);
            ObjectTransform transform = selectedEntity.GetComponent<ObjectTransform>(ObjectTransform.index);

            setTextAsIs("TitleText", nameComponent.GameObjectType().String);

            myDecorCheckbox.setActive(true);
            myDecorLabel.setActive(true);

            myDecorCheckbox.setChecked(transform.IsDecor());
            // The handler captures this entity and its transform, so it keeps editing that entity
            // until ClearProperties removes it.
            myDecorCheckbox.addListener((NIButtonBase button) =>
            {
                transform.SetIsDecor(myDecorCheckbox.isChecked());
                ObjectTransform objectTransform = selectedEntity.GetComponent<ObjectTransform>(ObjectTransform.index);
                // Fires a LayerChangedEvent with -1 and the object's current layer, then refreshes
                // the main panel state.
                LayerChangedEvent changeDecorEvent = new LayerChangedEvent(objectTransform.GetBaseObject(), -1, objectTransform.GetLayer());
                GameContext.eventRouter.fireEvent(changeDecorEvent);
                LevelEditor2.levelEditorMainWindow.UpdateMainPanelState();
            });
        }

        /// <summary>
        /// Checks the count again because it is public. It stacks at the current y like the other
        /// panels.
        /// </summary>
        public void ShowMultipleSelection()
        {
            if(SelectionManager.GetSelectedCount() > 1)
            {
                myMultipleSelectedObjectsPanel.transform.localPosition = new Vector3(0.0f, myCurrentComponentY, -0.1f + myPropertyList.Count * 0.01f);
                myPropertyList.Add(myMultipleSelectedObjectsPanel);
                myMultipleSelectedObjectsPanel.SetPanelActive(true);
                myCurrentComponentY -= myMultipleSelectedObjectsPanel.GetPanelHeight();
            }
        }

        /// <summary>
        /// Updates only the transform panel through updatePosition, without rebuilding the column.
        /// </summary>
        public void updateTransformProperty()
        {
            if(myTransformPropertiesPanel != null)
            {
                myTransformPropertiesPanel.updatePosition();
            }
        }
    }
}
