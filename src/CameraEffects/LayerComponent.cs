/*
 * Editor panel that shows and changes the layer of the single selected entity. Changing the spin
 * control makes the chosen layer current, moves the entity there and applies that layer's frozen
 * and visible flags, as LayerState.MoveSelectionToLayer does for each moved entity.
 * TryLoadSelectionLayer and LayerChangedEvent write the layer back into the control.
 */
using App;
using EditorEvents;
using ni.events;
using ni.game.based;
using ni.game.based.ui;
using ni.utils.str;
using Editor;
using Tweening;

namespace CameraEffects
{
	public class LayerComponent : FoldableComponent
	{
		private static readonly Str strEditorLayerComponentPanelPath = Str.create("Data/windows/EditorLayerComponentPanel");
		
		private NISpinControl myLayerSpinControl;
		
		protected override void onCreated()
		{
            myComponentPanelName = "LayerComponent";
			myPanel = GameContext.windowManager.createAsControl<ni.ui.UIWindowBaseObject>(myComponentPanelName);
			myPanel.loadFromFile(strEditorLayerComponentPanelPath);
			addChild(myPanel);
			base.onCreated();

			myLayerSpinControl = getChildByName<NISpinControl>("LayerSpinControl");
            // With 8 layers the control allows 0 to 7.
            myLayerSpinControl.setMaxValue(GameSettings.LayersNumber() - 1);
            myLayerSpinControl.setOnValueChangeDelegate(delegate(float value)
			{
				// The spin value is truncated to an int layer index.
				var layer = (int) value;
				var entity = SelectionManager.GetSingleSelected();
				
				LayerState.SetCurrentLayer(layer);
				
				var la = (EELevelObject) LevelObject.getLevelObject();
				la.changeEntityLayer(layer, entity);

				LayerState.SetEntityCollider(entity, LayerState.IsFrozen(layer));
				LayerState.SetEntityVisible(entity, LayerState.IsVisible(layer));
			});
			listenEvents<LayerChangedEvent>(_handleLayerChanged);
		}

        public bool TryLoadSelectionLayer(Entity level)
        {
            if (ApplyFoldState())
				return true;
			
            // Entities without an ObjectTransform return false and leave the control unchanged.
            var objectTransform = level.GetComponent<ObjectTransform>(ObjectTransform.index);
            if (objectTransform != null)
			{
				myLayerSpinControl.setValue(objectTransform.GetLayer(), false);

				return true;
			}

            return false;
        }

		private void _handleLayerChanged(LayerChangedEvent e)
		{
			// Layer events are ignored when there is no single selection.
			if (SelectionManager.GetSingleSelected() == null)
				return;
			
			myLayerSpinControl.setValue(e.myNewLayer, false);
		}
	}
}
