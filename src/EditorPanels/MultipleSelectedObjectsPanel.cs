/*
 * Sets one AnimatorRegistry category for the base objects of all selected entities. GetWindowWidth
 * fills the category list and preselects the shared category, or blanks the text when categories
 * differ. It then registers a delegate that writes the chosen category for each selected object.
 * apply saves the registry, and RemoveCategories deletes the selected objects' categories and
 * saves at once.
 */
using System.Collections.Generic;
using App;
using Editor;
using EditorEvents;
using ni.game.based.ui;
using ni.ui;
using ni.utils.str;
using Tweening;

namespace EditorPanels
{
    public class MultipleSelectedObjectsPanel : FoldableComponent
    {
        private static readonly Str strEditorMeshAnimatorGlobalPropertiesPath = Str.create("Data/Windows/EditorMultipleSelectedObjectsGlobalPanel");

        private NIDropDownList myMoveToCategoryDropDownList;

        protected override void onCreated()
        {
            myComponentPanelName = "MultipleSelectedPanel";
            
            myPanel = GameContext.windowManager.createAsControl<UIWindowBaseObject>(myComponentPanelName);
            myPanel.loadFromFile(strEditorMeshAnimatorGlobalPropertiesPath);

            addChild(myPanel);

            base.onCreated();
            
            myMoveToCategoryDropDownList = getChildByName<NIDropDownList>("MoveToCategoryDropDownList");
        }
        
        public new void GetWindowWidth()
        {
            // When the base fold check returns true, the list and its delegate are left as they
            // were.
            if (ApplyFoldState())
            {
                return;
            }

            myMoveToCategoryDropDownList.initialize(ni.animation.AnimatorRegistry.getCategories());

            List<ForwardingEntity> selectedEntities = SelectionManager.GetSelectedObjects();
            
            bool setCategoryToSelector = true;
            // Reads the first selected entity, so at least one must be selected; the loop compares
            // each entity's category with that one and stops at the first mismatch.
            string category = ni.animation.AnimatorRegistry.getCategory(selectedEntities[0].GetComponent<ObjectTransform>(ObjectTransform.index).GetBaseObject().getName());
            for (int index = 0; index < selectedEntities.Count; index++)
            {
                if (category != ni.animation.AnimatorRegistry.getCategory(selectedEntities[index].GetComponent<ObjectTransform>(ObjectTransform.index).GetBaseObject().getName()))
                {
                    setCategoryToSelector = false;
                    
                    break;
                }
            }
            
            if (setCategoryToSelector)
            {
                myMoveToCategoryDropDownList.setSelectedItem(Str.create(category));
            }
            else
            {
                myMoveToCategoryDropDownList.setDropdownText(string.Empty);
            }
            
            // The delegate uses the list returned on this call rather than querying the selection
            // again when an item is chosen.
            myMoveToCategoryDropDownList.setOnSelectItemDelegate(delegate {
                for (int index = 0; index < selectedEntities.Count; index++)
                {
                    ni.animation.AnimatorRegistry.setObjectCategoryToRegistry(selectedEntities[index].GetComponent<ObjectTransform>(ObjectTransform.index).GetBaseObject().getName().String, myMoveToCategoryDropDownList.getSelectedItem().String);
                }
            });
        }

        public override void apply()
        {
            ni.animation.AnimatorRegistry.saveRegistry();
        }

        public void RemoveCategories()
        {
            List<ForwardingEntity> selectedEntities = SelectionManager.GetSelectedObjects();
            for (int index = 0; index < selectedEntities.Count; index++)
            {
                // Categories are removed per base object name, and the registry is saved
                // immediately instead of waiting for apply.
                ni.animation.AnimatorRegistry.removeObjectCategoryFromRegistry(selectedEntities[index].GetComponent<ObjectTransform>(ObjectTransform.index).GetBaseObject().getName().String);
            }
            
            ni.animation.AnimatorRegistry.saveRegistry();
        }
    }
}
