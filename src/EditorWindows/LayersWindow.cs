/*
 * Lists the layer parts of the mesh animator editor as one item per part name. The user can select
 * a part or move it one place within the name list. Every change goes through RebuildLayerItems,
 * both after a move and on refresh or reset events. A rebuild destroys all items, sorts the names,
 * recomputes part Z and creates fresh items. Items are locked whenever the editor has no active
 * frame.
 */
using App;
using Editor;
using EditorEvents;
using ni.game.based.ui;
using ni.utils.str;
using System.Collections.Generic;
using Tweening;

namespace EditorWindows
{
    public class LayersWindow : PropertiesWindowBase
    {

        private readonly List<PropertyListItem> myLayerPartItems = new List<PropertyListItem>();
        private CompositeAnimatorEditor myMeshAnimatorEditor;
        private ScrollableList myLayerPartContainer;

        /// <summary>
        /// Key strings handed to PropertiesWindowBase for this window's X, Y and active settings.
        /// </summary>
        public override string PositionXKey()
        {
            return "LayersWindowX";
        }

        public override string PositionYKey()
        {
            return "LayersWindowY";
        }

        public override string ActiveKey()
        {
            return "LayersWindowActive";
        }

        protected override void onCreated()
        {
            base.onCreated();

            // The editor is fetched once here and used by every rebuild and every item listener.
            myMeshAnimatorEditor = DebugTools.GetMeshAnimatorEditor();
            myLayerPartContainer = getChildByName<ScrollableList>("LayerPartContainerScroll");
            myLayerPartContainer.ClearItems();
            
            listenEvents<RefreshRequestEvent>(onRefreshRequestEvent);
            listenEvents<ResetRequestEvent>(onResetRequestEvent);
        }

        public override void SetComponentsReadOnly(bool readOnly = true)
        {
            base.SetComponentsReadOnly(readOnly);

            for (var i = 0; i < myLayerPartItems.Count; i++)
            {
                myLayerPartItems[i].SetLocked(readOnly);
            }
        }

        /// <summary>
        /// Items are created from the last name to the first, so the last name in the list is added
        /// to the container first.
        /// </summary>
        public void RebuildLayerItems()
        {
            ClearLayerItems();

            myMeshAnimatorEditor.SortPartNames();
            myMeshAnimatorEditor.updatePartsZ();

            var partNames = myMeshAnimatorEditor.GetPartNames();
            for (var i = partNames.Count - 1; i >= 0; i--)
            {
                // part and layerPartItem are declared inside the loop, so each listener below
                // captures the values from its own iteration.
                var part = myMeshAnimatorEditor.GetPartEntity(partNames[i]);
                var layerPartItem = GameContext.windowManager.createAsControl<PropertyListItem>("LayerPartItem");

                layerPartItem.loadFromFile(str_LayerPartItemPath);
                layerPartItem.SetItemText(partNames[i]);
                // Clicking a row unchecks every item, checks this one and adds its part to the
                // editor selection.
                layerPartItem.GetTotalHeight().addListener((NIButtonBase btn) => 
                {
                    for (int j = 0; j < myLayerPartItems.Count; j++)
                    {
                        myLayerPartItems[j].SetChecked(false);
                    }

                    layerPartItem.SetChecked(true);
                    myMeshAnimatorEditor.AddToSelection(part, true);
                });

                // The part named Main gets no move buttons; its two buttons are hidden instead of
                // wired.
                if (partNames[i].Equals(str_MainPartName))
                {
                    layerPartItem.GetDownButton().setActive(false);
                    layerPartItem.GetItemHeight().setActive(false);
                }
                else
                {
                    layerPartItem.GetDownButton().addListener((NIButtonBase btn) =>
                    {
                        // The position is looked up by the item's text, not by the loop index.
                        // Example: with names [Main, A, B], pressing this on B finds index 2 and
                        // swaps it with index 1, giving [Main, B, A]. At index 0 nothing happens.
                        var index = partNames.IndexOf(layerPartItem.GetItemText());
                        if (index > 0)
                        {
                            var prevIndex = index - 1;
                            var tempStr = partNames[prevIndex];
                            partNames[prevIndex] = partNames[index];
                            partNames[index] = tempStr;

                            // After the swap in the list returned by GetPartNames, Z values are
                            // recomputed and all items are rebuilt.
                            myMeshAnimatorEditor.updatePartsZ();
                            updateItemOrder();
                        }
                    });

                    layerPartItem.GetItemHeight().addListener((NIButtonBase btn) =>
                    {
                        var index = partNames.IndexOf(layerPartItem.GetItemText());
                        // Mirrors the other button by swapping with the next name, and does
                        // nothing for the last one. With [Main, A, B], pressing this on A gives
                        // [Main, B, A].
                        if (index < partNames.Count - 1)
                        {
                            var nextIndex = index + 1;
                            var tempStr = partNames[nextIndex];
                            partNames[nextIndex] = partNames[index];
                            partNames[index] = tempStr;

                            myMeshAnimatorEditor.updatePartsZ();
                            updateItemOrder();
                        }
                    });
                }

                myLayerPartItems.Add(layerPartItem);

                myLayerPartContainer.AddItem(layerPartItem, 0.45f);
            }

            // Items stay editable only while the editor has an active frame.
            SetComponentsReadOnly(!myMeshAnimatorEditor.HasActiveFrame());
        }

        public void updateItemOrder()
        {
            RebuildLayerItems();
        }

        static readonly Str str_MainPartName = Str.create("Main");

        public void ClearLayerItems()
        {
            // The container is emptied before the items are destroyed. The list is then cleared so
            // SetComponentsReadOnly and the click handlers see only the newly built items.
            myLayerPartContainer.ClearItems();

            for (var i = 0; i < myLayerPartItems.Count; i++)
            {
                myLayerPartItems[i].destroy();
            }
            myLayerPartItems.Clear();
        }

        static readonly Str str_LayerPartItemPath = Str.create("Data/Windows/MAEditorComponents/LayerPartItem");

        void onRefreshRequestEvent(RefreshRequestEvent evt)
        {
            RebuildLayerItems();
        }

        void onResetRequestEvent(ResetRequestEvent evt)
        {
            RebuildLayerItems();
        }
    }
}
