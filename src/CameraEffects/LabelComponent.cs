/*
 * Editor panel for a label's selector scale. onCreated loads the layout and wires two spin
 * controls to write X and Y scale onto the label component of the single selected entity.
 * TryLoadSelection copies that component's current scales back into the controls.
 */
using App;
using ni.game.based.ui;
using ni.utils.str;
using Tweening;

namespace CameraEffects
{
	public class LabelComponent : global::Editor.FoldableComponent
	{
		private static readonly Str strEditorLabelComponentPanelPath = Str.create("Data/windows/EditorLabelComponentPanel");
		
		private NISpinControl mySelectorScaleXSpinControl;
		private NISpinControl mySelectorScaleYSpinControl;

		protected override void onCreated()
		{
            myComponentPanelName = "LabelComponent";
			myPanel = GameContext.windowManager.createAsControl<ni.ui.UIWindowBaseObject>(myComponentPanelName);
			myPanel.loadFromFile(strEditorLabelComponentPanelPath);
			addChild(myPanel);
			// The base setup runs only after the panel is created and attached.
			base.onCreated();

			mySelectorScaleXSpinControl = this.getChildByName<NISpinControl>("ScaleXSpin");
			mySelectorScaleXSpinControl.setOnValueChangeDelegate(delegate(float value)
			{
				// The ?. skips selected entities without a label component; GetSingleSelected
				// itself is not null-checked.
				var label = SelectionManager.GetSingleSelected().GetComponent<global::Editor.LabelComponent>(global::Editor.LabelComponent.index);
				label?.SetSelectorScaleX(value);
			});
			mySelectorScaleYSpinControl = this.getChildByName<NISpinControl>("ScaleYSpin");
			mySelectorScaleYSpinControl.setOnValueChangeDelegate(delegate(float value)
			{
				var label = SelectionManager.GetSingleSelected().GetComponent<global::Editor.LabelComponent>(global::Editor.LabelComponent.index);
				label?.SetSelectorScaleY(value);
			});
		}

        public bool TryLoadSelection(Entity level)
        {
            // A true result here counts as success without loading any values.
            if (ApplyFoldState())
				return true;

            global::Editor.LabelComponent labelComponent = level.GetComponent<global::Editor.LabelComponent>(global::Editor.LabelComponent.index);
            if (labelComponent != null)
            {
                mySelectorScaleXSpinControl.setValue(labelComponent.GetSelectorScaleX(), false);
                mySelectorScaleYSpinControl.setValue(labelComponent.GetSelectorScaleY(), false);
                
                // The delegate is invoked only after both spin controls have been updated.
                if(labelComponent.onSelectorScaleChangedDelegate != null)
                    labelComponent.onSelectorScaleChangedDelegate();

                return true;
            }

            // False means the entity has no label component.
            return false;
        }
	}
}
