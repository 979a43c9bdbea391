/*
 * Edits the selector scale stored for an object type in the ObjectSelector registry.
 * ShowObjectType pushes the registry scale onto the selected entity's LabelComponent and binds the
 * two spin controls so that each edit updates both the registry item and that component. apply
 * saves the registry. ResetScale and the ApplyFoldState method restore the default scale, and
 * ApplyFoldState also saves.
 */
using App;
using Editor;
using ni.game.based.ui;
using ni.game.logic;
using ni.ui;
using ni.utils.str;
using Tweening;

namespace EditorPanels
{
    public class ObjectSelectorGlobalPanel : FoldableComponent
    {
        private NISpinControl myScaleXControl;
        private NISpinControl myScaleYControl;

        private Str myCurrentObjectType;
        
        private static readonly Str str_EditorObjectSelectorGlobalPropertiesPath = Str.create("Data/Windows/EditorObjectSelectorGlobalProperties");

        protected override void onCreated()
        {
            myComponentPanelName = "ObjectSelectorPanelGlobals";
            
            myPanel = GameContext.windowManager.createAsControl<UIWindowBaseObject>(myComponentPanelName);
            myPanel.loadFromFile(str_EditorObjectSelectorGlobalPropertiesPath);

            addChild(myPanel);

            base.onCreated();

            myScaleXControl = getChildByName<NISpinControl>("ScaleXSpin");
            myScaleYControl = getChildByName<NISpinControl>("ScaleYSpin");
        }

        public void ShowObjectType(Str objectType)
        {
            // base is required because this class hides ApplyFoldState with a void method.
            if (base.ApplyFoldState())
            {
                return;
            }

            LabelComponent labelComponent = getCurrentLabelComponent();

            myCurrentObjectType = objectType;
            
            // Both delegates capture this registry item and the label component found above, so
            // later edits go to them even if the selection changes.
            ObjectSelectorRegistryItem regItem = ObjectSelector.getObjectSelectorRegistryItem(myCurrentObjectType);

            if (labelComponent != null)
            {
                labelComponent.SetSelectorScaleX(regItem.ScaleX);
                labelComponent.SetSelectorScaleY(regItem.ScaleY);
            }
            
            myScaleXControl.setValue(regItem.ScaleX, false);
            myScaleXControl.setOnValueChangeDelegate(delegate(float f) {
                regItem.ScaleX = f;
                if (labelComponent != null)
                {
                    labelComponent.SetSelectorScaleX(f);
                }
            });
            
            myScaleYControl.setValue(regItem.ScaleY, false);
            myScaleYControl.setOnValueChangeDelegate(delegate(float f) {
                regItem.ScaleY = f;
                if (labelComponent != null)
                {
                    labelComponent.SetSelectorScaleY(f);
                }
            });
        }

        /// <summary>
        /// Returns null when no single entity is selected.
        /// </summary>
        private LabelComponent getCurrentLabelComponent()
        {
            Entity entity = SelectionManager.GetSingleSelected();
            if (entity != null)
            {
                return entity.GetComponent<LabelComponent>(LabelComponent.index);
            }
            
            return null;
        }

        public override void apply()
        {
            ni.game.logic.ObjectSelector.saveRegistry();
        }

        /// <summary>
        /// Sets the label's scale to 1 on both axes and resets the registry item of the type shown
        /// last; the registry is not saved here.
        /// </summary>
        public void ResetScale()
        {
            LabelComponent labelComponent = getCurrentLabelComponent();
            
            if (labelComponent != null)
            {
                labelComponent.SetSelectorScaleX(1);
                labelComponent.SetSelectorScaleY(1);
            }
            
            ObjectSelector.getObjectSelectorRegistryItem(myCurrentObjectType).setDefault();
        }

        /// <summary>
        /// Resets the scale and saves the registry in one step.
        /// </summary>
        public new void ApplyFoldState()
        {
            ResetScale();
            ni.game.logic.ObjectSelector.saveRegistry();
        }
    }
}
