/*
 * Edits the name, locale name and labels of the single selected entity. Each edit box's delegate
 * trims the text and writes it to the entity's NameComponent or LabelComponent when both the
 * entity and that component exist, then saves a level-editor snapshot. The name box also refreshes
 * the main window's descriptor indicators. LoadEntity copies the stored values back into the
 * boxes.
 */
using System.Collections.Generic;
using System.Text;
using App;
using Editor;
using ni.game.based.ui;
using ni.ui;
using ni.utils.str;
using Tweening;

namespace EditorPanels
{
    public class NameComponentPanel : FoldableComponent
    {
        private static readonly Str strEditorNameComponentPanelPath = Str.create("Data/Windows/EditorNameComponentPanel");
        
        private NIEditBox myNameInputField;
        private NIEditBox myNameLocaleInputField;
        private NIEditBox myLabelsInputField;

        protected override void onCreated()
        {
            myComponentPanelName = "NameComponent";
            
            myPanel = GameContext.windowManager.createAsControl<UIWindowBaseObject>(myComponentPanelName);
            myPanel.loadFromFile(strEditorNameComponentPanelPath);
            addChild(myPanel);

            base.onCreated();
            
            myNameInputField = getChildByName<NIEditBox>("NameInputField");
            // The indicators are refreshed and the snapshot is saved whether or not a single
            // entity with a NameComponent was found.
            myNameInputField.setOnValueChangeDelegate(delegate(string s) {
                Entity entity = SelectionManager.GetSingleSelected();
                
                if (entity != null)
                {
                    NameComponent nameComponent = entity.GetComponent<NameComponent>(NameComponent.index);
                    if (nameComponent != null)
                    {
                        nameComponent.SetNameComponentData(Str.create(s.Trim()));
                    }
                }

                LevelEditor2.levelEditorMainWindow.updateDescriptorIndicators();
                DebugTools.GetLevelEditor().SaveSnapshot(true);
            });
            
            myNameLocaleInputField = getChildByName<NIEditBox>("NameLocaleInputField");
            // The locale name follows the same pattern, without the indicator refresh.
            myNameLocaleInputField.setOnValueChangeDelegate(delegate(string s) {
                Entity entity = SelectionManager.GetSingleSelected();
                
                if (entity != null)
                {
                    NameComponent nameComponent = entity.GetComponent<NameComponent>(NameComponent.index);
                    if (nameComponent != null)
                    {
                        nameComponent.NameLocale(Str.create(s.Trim()));
                    }
                }
                
                DebugTools.GetLevelEditor().SaveSnapshot(true);
            });
            
            myLabelsInputField = getChildByName<NIEditBox>("LabelsInputField");
            myLabelsInputField.setOnValueChangeDelegate(delegate(string s)
            {
                Entity entity = SelectionManager.GetSingleSelected();
                
                if (entity != null)
                {
                    LabelComponent labelComponent = entity.GetComponent<LabelComponent>(LabelComponent.index);
                    if (labelComponent != null)
                    {
                        // The whole trimmed text goes to LoadLabels as one string; LoadEntity
                        // shows the labels joined with ';'.
                        labelComponent.LoadLabels(s.Trim());
                    }
                }
                
                DebugTools.GetLevelEditor().SaveSnapshot(true);
            });
        }

        /// <summary>
        /// Returns true when the base fold check returns true, or when the entity has a
        /// NameComponent or a LabelComponent; the boxes for a missing component are cleared.
        /// </summary>
        public bool LoadEntity(Entity entity)
        {
            bool retVal = false;
            
            if (ApplyFoldState())
            {
                return true;
            }
            
            NameComponent nameComponent = entity.GetComponent<NameComponent>(NameComponent.index);
            
            if (nameComponent != null)
            {
                myNameInputField.setValue(nameComponent.NameComponentData.String, true);
                myNameLocaleInputField.setValue(nameComponent.NameLocale().String, true);
             
                retVal = true;
            }
            else
            {
                myNameInputField.setValue(string.Empty, false);
                myNameLocaleInputField.setValue(string.Empty, false);
            }
            
            LabelComponent labelsComponent = entity.GetComponent<LabelComponent>(LabelComponent.index);

            if (labelsComponent != null)
            {
                IReadOnlyList<Str> labels = labelsComponent.myLabels;
                
                if (labels.Count > 0)
                {
                    // Labels are joined with ';' and no trailing separator, so a, b and c become
                    // a;b;c.
                    StringBuilder labelsValue = new StringBuilder();
                    
                    for (int labelIndex = 0; labelIndex < labels.Count; labelIndex++)
                    {
                        labelsValue.Append(labels[labelIndex]);

                        if (labelIndex < labels.Count - 1)
                        {
                            labelsValue.Append(";");    
                        }
                    }
                    
                    myLabelsInputField.setValue(labelsValue.ToString(), false);
                }
                else
                {
                    myLabelsInputField.setValue(string.Empty, false);
                }
                
                retVal = true;
            }
            else
            {
                myLabelsInputField.setValue(string.Empty, false);
            }
                
            return retVal;
        }
    }
}
