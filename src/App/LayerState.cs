/*
 * Keeps editor-wide per-layer flags in static lists: which layer is current, which layers are
 * visible and which are frozen, and pushes those flags onto the level's entities. Setting a
 * layer's frozen or visible flag stores it and then walks that layer's entities, removing or
 * adding colliders and toggling their active state. Moving the selection to another layer
 * reapplies the target layer's flags to each moved entity. LoadLayerState reads per-level settings
 * and routes them through SetFrozen and SetVisible, so the level object must already be an
 * EELevelObject or nothing is stored.
 */
using System.Collections.Generic;
using Collections;
using Editor;
using EditorEvents;
using ni.game.based;
using Tweening;

namespace App
{
	public static class LayerState
	{
		/// <summary>
		/// Index of the layer that new operations target; no range check is made here.
		/// </summary>
		private static int _currentLayer = 0;
		/// <summary>
		/// Indexed by layer number; ResetLayerFlags sets every layer to true (shown).
		/// </summary>
		private static readonly ActionList<bool> _layersVisibilityArray = new ActionList<bool>(8);
		/// <summary>
		/// Indexed by layer number; true means the layer's entities have their colliders removed.
		/// </summary>
		private static readonly ActionList<bool> _layersFreezingArray = new ActionList<bool>(8);

		public static int GetCurrentLayer()
		{
			return _currentLayer;
		}
		
		/// <summary>
		/// Passing false only updates the index; otherwise the additional window is rebuilt, but
		/// only when the layers window is the one open.
		/// </summary>
		public static void SetCurrentLayer(int layer, bool toWriteSelectionIndex = true)
		{
			_currentLayer = layer;
			
			if (toWriteSelectionIndex)
			{
				if (LevelEditor2.levelEditorMainWindow.GetCurrentAdditionalWindowType() == ni.leveleditor.AdditionalWindowType.LAYERS)
					LevelEditor2.levelEditorMainWindow.recreateAdditionalWindow();
			}
		}
		
		public static void ResetLayerFlags()
		{
            // Covers layers 0 through LayersNumber()-1.
            for (int i = 0; i < GameSettings.LayersNumber(); i++)
            {
                _layersVisibilityArray.set(i, true);
                _layersFreezingArray.set(i, false);
            }
		}

		public static bool IsFrozen(int layer)
		{
			return _layersFreezingArray.get(layer);
		}

		public static bool IsCurrentFrozen()
		{
			return IsFrozen(_currentLayer);
		}

		public static bool IsCurrentActive()
		{
			// Both conditions must hold: a visible but frozen layer gives false.
			return !IsFrozen(_currentLayer) && IsVisible(_currentLayer);
		}

		public static void MoveSelectionToLayer(int layer)
		{
			List<ForwardingEntity> itemsToSort = SelectionManager.GetSelectedObjects();
			// Entities are re-layered in the order set by the decor comparator.
			itemsToSort.Sort(ObjectTransform.myDecorComparator);
			
			EELevelObject el = (EELevelObject) LevelObject.getLevelObject();
			for (int i = 0; i < itemsToSort.Count; i++)
			{
				el.changeEntityLayer(layer, itemsToSort[i]);
				
				// Each moved entity takes the target layer's flags, so moving into a frozen layer
				// strips its colliders and moving into a hidden layer deactivates it.
				SetEntityCollider(itemsToSort[i], IsFrozen(layer));
				SetEntityVisible(itemsToSort[i], IsVisible(layer));
			}

			// Only a single-item move rebuilds the additional window.
			if (itemsToSort.Count == 1)
				LevelEditor2.levelEditorMainWindow.recreateAdditionalWindow();
		}

		public static void LoadLayerState()
		{
			var levelNumber = LevelObject.getLevelObject().getLevelNum().ToString();
			for (int i = 0; i < GameSettings.LayersNumber(); i++)
			{
				// Keys look like "Level3_FreezeLayer0" for level 3, layer 0; a missing key
				// defaults to frozen.
				var freeze = LevelEditorConfig.GetBool("Level" + levelNumber + "_FreezeLayer" + i, true);
				SetFrozen(i, freeze);
			}

			for (int i = 0; i < GameSettings.LayersNumber(); i++)
			{
				var hide = LevelEditorConfig.GetBool("Level" + levelNumber + "_HideLayer" + i, false);
				// The stored value is a hide flag, so it is inverted; a missing key means visible.
				SetVisible(i, !hide);
			}
		}

		public static void SetFrozen(int layer, bool value)
		{
			var el = LevelObject.getLevelObject() as EELevelObject;
			// Returning here skips storing the flag as well, leaving the array unchanged.
			if (el == null)
				return;
			
			_layersFreezingArray.set(layer, value);
			
			var entities = el.getEntities(layer);
			
			for (int i = entities.size() - 1; i >= 0; i--)
        		SetEntityCollider(entities.get(i), value);
		}

		/// <summary>
		/// Frozen removes colliders from the base object and from the spot, unfrozen adds them; an
		/// entity with neither component is left untouched.
		/// </summary>
		public static void SetEntityCollider(ForwardingEntity decor, bool isFrozen)
		{			
			var visualComponent = decor.GetComponent<ObjectTransform>(ObjectTransform.index);
			if (visualComponent != null)
			{
				var baseObject = visualComponent.GetBaseObject();
				if (isFrozen)
				{
					baseObject.removeCollider();
				}
				else
				{
					baseObject.addCollider();
				}
			}
			
			var spotComponent = decor.GetComponent<SpotComponent>(SpotComponent.index);
			if (spotComponent != null)
			{
				var spot = spotComponent.mySpot;
				if (isFrozen)
				{
					spot.removeCollider();
				}
				else
				{
					spot.addCollider();
				}
			}
		}

		public static bool IsVisible(int layer)
		{
			return _layersVisibilityArray.get(layer);
		}
		
		public static bool IsCurrentVisible()
		{
			return IsVisible(_currentLayer);
		}
		
		public static void SetVisible(int layer, bool visibility)
		{
			var el = LevelObject.getLevelObject() as EELevelObject;
			if (el == null)
				return;
			
			_layersVisibilityArray.set(layer, visibility);
			
			var entities = el.getEntities(layer);
			
			for (int i = entities.size() - 1; i >= 0; i--)
        		SetEntityVisible(entities.get(i), visibility);
		}

		public static void SetEntityVisible(ForwardingEntity decor, bool visibility)
		{
			// Spot entities return early, so their ObjectTransform is not toggled; spots also stay
			// hidden when the global show-spots setting is false, even on a visible layer.
			var spotComponent = decor.GetComponent<SpotComponent>(SpotComponent.index);
			if (spotComponent != null)
			{
				var spot = spotComponent.mySpot;
				spot.setActive(visibility && LevelEditorConfig.GetBool("GlobalShowSpotsCheckbox", true));
				return;
			}
			
			var visualComponent = decor.GetComponent<ObjectTransform>(ObjectTransform.index);
					
			if (visualComponent != null)
			{
				visualComponent.GetBaseObject().setActive(visibility);
			}
		}

		/// <summary>
		/// Activates every entity on every layer without touching _layersVisibilityArray, so
		/// IsVisible still reports the stored flags.
		/// </summary>
		public static void ShowAllEntities()
		{
			var el = LevelObject.getLevelObject() as EELevelObject;
			if (el == null)
				return;
			
			for (int i = 0; i < GameSettings.LayersNumber(); i++)
			{
				var entities = el.getEntities(i);
			
				for (int j = entities.size() - 1; j >= 0; j--)
					SetEntityVisible(entities.get(j), true);
			}
		}
	}
}
