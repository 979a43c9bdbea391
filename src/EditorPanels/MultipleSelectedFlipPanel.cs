/*
 * Serves a selection of several objects with two flip buttons that fire key events and a decor
 * checkbox that reads and sets the decor flag on each selected object's ObjectTransform.
 * SetPanelActive shows or hides the panel, and when showing it, syncs the checkbox and a warning
 * text. The warning appears only when the selection mixes decor and non-decor objects.
 */
using System.Collections.Generic;
using App;
using Editor;
using EditorEvents;
using ni.ui;
using ni.ui.controls;
using ni.utils.str;
using Tweening;
using UnityEngine;

namespace EditorPanels
{
    public class MultipleSelectedFlipPanel : FoldableComponent
    {
        private ButtonControl myFlipXButton;
        private ButtonControl myFlipYButton;

        private CheckboxControl myDecorCheckbox;
        
        private ni.game.based.text.TextObjectTMP myDecorWarningText; 
        
        private static readonly Str strEditorMultipleSelectedObjectsPanelPath = Str.create("Data/Windows/EditorMultipleSelectedObjectsPanel");


        protected override void onCreated()
        {
            myPanel = GameContext.windowManager.createAsControl<UIWindowBaseObject>(myComponentPanelName);
            myPanel.loadFromFile(strEditorMultipleSelectedObjectsPanelPath);

            addChild(myPanel);

            myFlipXButton = getChildByName<ButtonControl>("FlipXButton");
            
            if (myFlipXButton != null)
            {
                // Flipping is not done here: the X button fires a KeyDownEvent for Home and the Y
                // button one for End, leaving the work to whichever listener handles those keys.
                myFlipXButton.addListener(delegate
                {
                    GameContext.eventRouter.fireEvent<KeyDownEvent>(new KeyDownEvent(KeyCode.Home));
                });
            }
            
            myFlipYButton = getChildByName<ButtonControl>("FlipYButton");
            
            if (myFlipYButton != null)
            {
                myFlipYButton.addListener(delegate
                {
                    GameContext.eventRouter.fireEvent<KeyDownEvent>(new KeyDownEvent(KeyCode.End));
                });
            }

            myDecorCheckbox = getChildByName<CheckboxControl>("MultipleDecorCheckbox");
            myDecorCheckbox.addListener(onDecorUpdate);
            myDecorWarningText = getChildByName<ni.game.based.text.TextObjectTMP>("DecorWarningText");
        }
        
        /// <summary>
        /// When activating, at least one object must be selected, since updateDecorCheckBoxState
        /// reads the first one.
        /// </summary>
        public void SetPanelActive(bool toAddPanel)
        {
            setActive(toAddPanel);

            if (toAddPanel)
            {
                myDecorWarningText.setActive(updateDecorCheckBoxState());
            }
        }
        
        /// <summary>
        /// Returns true and unchecks the box as soon as any two selected objects differ in their
        /// decor flag; for example, flags true, true, false differ between the first and the third.
        /// Otherwise it checks the box to match the first object and returns false.
        /// </summary>
        private bool updateDecorCheckBoxState()
        {
            List<ForwardingEntity> selected = SelectionManager.GetSelectedObjects();

            for (int index = 0; index < selected.Count; index++)
            {
                ObjectTransform objectTransform = selected[index].GetComponent<ObjectTransform>(ObjectTransform.index);
                bool decor = objectTransform.IsDecor();

                for (int index2 = index + 1; index2 < selected.Count; index2++)
                {
                    objectTransform = selected[index2].GetComponent<ObjectTransform>(ObjectTransform.index);
                    
                    if (decor != objectTransform.IsDecor())
                    {
                        myDecorCheckbox.setChecked(false);
                        return true;
                    }
                }
            }

            myDecorCheckbox.setChecked(selected[0].GetComponent<ObjectTransform>(ObjectTransform.index).IsDecor());
            
            return false;
        }

        /// <summary>
        /// Writes the checkbox state to every selected object and fires a LayerChangedEvent with
        /// that object's layer for each one.
        /// </summary>
        private void onDecorUpdate(ButtonBaseControl control)
        {
            List<ForwardingEntity> selected = SelectionManager.GetSelectedObjects();
            bool isDecor = myDecorCheckbox.isChecked();
            for (int index = 0; index < selected.Count; index++)
            {
                ObjectTransform objectTransform = selected[index].GetComponent<ObjectTransform>(ObjectTransform.index);
                objectTransform.SetIsDecor(isDecor);
                GameContext.eventRouter.fireEvent(new LayerChangedEvent(null, -1, objectTransform.GetLayer()));
            }
        }
    }
}
