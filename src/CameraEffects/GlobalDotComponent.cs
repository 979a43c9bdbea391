/*
 * Editor panel for a selected dot's global or local status. onCreated loads the panel layout,
 * caches its named controls and subscribes to dot-move events; BindDot then attaches the
 * checkboxes and reset buttons to one dot, replacing handlers left by an earlier binding. Toggling
 * the global checkbox moves the dot between local and global storage, saves the registry and
 * refreshes the editor's spot display. On each move event the label is re-evaluated to show
 * whether the dot has been modified.
 */
using App;
using Editor;
using ni.game.based.ui;
using ni.game.spots;
using ni.ui;
using ni.utils.str;
using Tweening;
using UnityEngine;

namespace CameraEffects
{
	public class GlobalDotComponent : FoldableComponent
	{
		private static readonly Str strEditorGlobalDotPanelPath = Str.create("Data/windows/EditorGlobalDotPanel");
		
		private NICheckbox myLockDotMovingCheckbox;
		private NICheckbox myGlobalDotCheckbox;
		private ni.game.based.text.TextObjectTMP myGlobalDotLabel;
		private ni.game.based.text.TextObjectTMP myGlobalDotData;
		private NIButton myResetGlobalButton;
		private NIButton myResetZeroButton;

		protected override void onCreated()
		{
			// The named controls below are looked up only after the panel is loaded and added as a
			// child.
			myPanel = GameContext.windowManager.createAsControl<UIWindowBaseObject>("GlobalDotPanel");
			myPanel.loadFromFile(strEditorGlobalDotPanelPath);
			addChild(myPanel);

			myLockDotMovingCheckbox = getChildByName<NICheckbox>("LockDotMovingCheckbox");
			myGlobalDotCheckbox = getChildByName<NICheckbox>("GlobalDotCheckbox");
			myGlobalDotLabel = getChildByName<ni.game.based.text.TextObjectTMP>("GlobalDotLabel");
			myGlobalDotData = getChildByName<ni.game.based.text.TextObjectTMP>("GlobalDotData");
			myResetGlobalButton = getChildByName<NIButton>("ResetGlobalButton");
			myResetZeroButton = getChildByName<NIButton>("ResetZeroButton");

			listenEvents<DotMovedEvent>(_handleDotMoved);
		}

		public void BindDot(Dot dot)
		{
			if (myLockDotMovingCheckbox != null)
			{
				myLockDotMovingCheckbox.setChecked(LevelEditor2.IsLockMovingInEditor(dot));
				// Clearing listeners first stops repeated BindDot calls from leaving handlers that
				// still act on a previously bound dot.
				myLockDotMovingCheckbox.removeAllListeners();
				myLockDotMovingCheckbox.addListener(b =>
				{
					LevelEditor2.SetLockMovingInEditor(dot, myLockDotMovingCheckbox.isChecked());
					DotComponent.SaveDot(dot, false);
				});
			}

			if (myGlobalDotCheckbox != null)
			{
				myGlobalDotCheckbox.setChecked(DotComponent.HasGlobalDot(dot));
				myGlobalDotCheckbox.removeAllListeners();
				myGlobalDotCheckbox.addListener(b =>
				{
					if (myGlobalDotCheckbox.isChecked())
					{
						DotComponent.RemoveLocalDot(dot);
						dot.myIsLocalDot = false;
						DotComponent.PublishDot(dot);
					}
					else
					{
						DotComponent.RemoveGlobalDot(dot);
						dot.myIsLocalDot = true;
						DotComponent.SaveLocalDot(dot);
					}

					DebugTools.GetLevelEditor().UpdateSpotPosition((Entity) SelectionManager.GetSingleSelected(), dot);
					// The reset-to-global button is enabled only while the dot is global.
					myResetGlobalButton.setEnabled(myGlobalDotCheckbox.isChecked());
					DotComponent.SaveRegistry();
					LevelEditor2.levelEditorMainWindow.recreateAdditionalWindow();
					DebugTools.GetLevelEditor().updateSpotForDotColor(dot);
				});
				// The reset buttons are rebound only inside this branch, so without the global
				// checkbox they keep their earlier handlers.
				myResetGlobalButton.removeAllListeners();
				myResetGlobalButton.addListener(b =>
				{
					var level = SelectionManager.GetSingleSelected();
					// Nothing happens without a single selection, or when no global dot shares
					// this dot's id.
					if (level != null)
					{
						Dot globalDot = DotComponent.GetGlobalDotById(dot.myId);
						if (globalDot != null)
						{
							dot.myPosition = globalDot.myPosition;
							dot.myAngle = globalDot.myAngle;
							DebugTools.GetLevelEditor().UpdateSpotPosition((Entity) level, dot);
							DebugTools.GetLevelEditor().updateSpotForDotColor(dot);
							DebugTools.GetLevelEditor().updateSelectedDotPosition();
						}
					}
				});
				myResetZeroButton.removeAllListeners();
				myResetZeroButton.addListener(b =>
				{
					var level = SelectionManager.GetSingleSelected();
					if (level != null)
					{
						// Resets the dot to the origin with angle 0, then refreshes the spot the
						// same way as the global reset.
						dot.myPosition = Vector3.zero;
						dot.myAngle = 0;
						DebugTools.GetLevelEditor().UpdateSpotPosition((Entity) level, dot);
						DebugTools.GetLevelEditor().updateSpotForDotColor(dot);
						DebugTools.GetLevelEditor().updateSelectedDotPosition();
					}
				});
			}

			setEnableStatus(dot);
			// The data text is shown only for dots that have a global entry.
			myGlobalDotData.setTextAsIs(DotComponent.HasGlobalDot(dot) ? dot.myData.String : string.Empty);
			myResetGlobalButton.setActive(DotComponent.HasGlobalDot(dot));
		}

		private void setEnableStatus(Dot dot)
		{
			if (DotComponent.IsDotModified(dot))
			{
				myGlobalDotLabel.setTextAsIs("Global dot (moved)");
			}
			else
			{
				myGlobalDotLabel.setTextAsIs("Global dot");
			}
		}

		private void _handleDotMoved(DotMovedEvent e)
		{
			// Skipped outside editor mode or when the panel is not active; the event's own dot is
			// used, not the dot given to BindDot.
			if (!GameContext.isEditorMode() || !isActiveDeeply())
				return;

			setEnableStatus(e.dot);
		}
	}
}
