/*
 * Debug options window whose checkboxes mirror runtime and DebugConfig settings. onCreated finds
 * each checkbox by name, sets it from the current value and attaches a handler. The handlers write
 * the new state back to DebugConfig, the app, SpotManager, Unity's frame-rate settings or running
 * tweens. The three frame-rate boxes act as a group: checking one clears the other two, and
 * unchecking one re-checks it.
 */
using ni.game.based.ui;
using ni.utils.debug;
using ni.game.based;
using UnityEngine;
using ni.ui;
using Collections;
using Editor;
using EditorEvents;
using Tweening;

namespace EditorWindows
{
	public class DebugOptionsWindow : UIWindowBase
	{
		/// <summary>
		/// Holds the logs checkbox handler together with its owner window and last applied state.
		/// </summary>
		private sealed class LogsToggleState
		{
			/// <summary>
			/// Last state applied to the debug managers, set at creation and on every press.
			/// </summary>
			public bool isChecked;

			public DebugOptionsWindow Owner;

			public LogsToggleState()
			{
			}

			/// <summary>
			/// Saves the checkbox state under EnableLogs and applies it to the debug managers at
			/// once.
			/// </summary>
			internal void OnEnableLogsPressed(NIButtonBaseMesh n)
			{
				isChecked = Owner.myEnableLogsCheckbox.isChecked();
				DebugConfig.setBool("EnableLogs", Owner.myEnableLogsCheckbox.isChecked(), true);
				GameContext.setAllowDebugManagers(isChecked);
			}
		}

		private NICheckboxMesh myDebugStatsCheckbox;

		private NICheckboxMesh myMaxFPSCheckbox;

		private NICheckboxMesh my30FPSCheckbox;

		private NICheckboxMesh my60FPSCheckbox;

		private NICheckboxMesh myShowSpotsCheckbox;

		private NICheckboxMesh myShowTutorialsCheckbox;

		private NICheckboxMesh myShowComicsAndDialogsCheckbox;

		private NICheckboxMesh myEnableLogsCheckbox;

		private NICheckboxMesh myMovingIndicatorsCheckbox;

		private NIButtonMesh myUpdateButton;

		protected override void onCreated()
		{
			base.onCreated();
			myDebugStatsCheckbox = getChildByName<NICheckboxMesh>("DebugStatsCheckbox");
			if (myDebugStatsCheckbox != null)
			{
				myDebugStatsCheckbox.setChecked(GameContext.getApp().isDebugStatsShown());
				myDebugStatsCheckbox.addListener(OnDebugStatsPressed);
			}
			myShowSpotsCheckbox = getChildByName<NICheckboxMesh>("ShowSpotsCheckbox");
			if (myShowSpotsCheckbox != null)
			{
				myShowSpotsCheckbox.setChecked(SpotManager.isSpotsVisible());
				myShowSpotsCheckbox.addListener(OnShowSpotsPressed);
			}
			myShowTutorialsCheckbox = getChildByName<NICheckboxMesh>("ShowTutorialsCheckbox");
			if (myShowTutorialsCheckbox != null)
			{
				// When nothing is stored, tutorials default to off, while comics and moving
				// indicators default to on.
				myShowTutorialsCheckbox.setChecked(DebugConfig.getBool("AlwaysShowTutorials", false));
				myShowTutorialsCheckbox.addListener(OnShowTutorialsPressed);
			}
			myMaxFPSCheckbox = getChildByName<NICheckboxMesh>("FPSCheckbox0");
			// These three boxes are used without a null check, so the layout must contain them.
			// Each starts checked only if vsync is off and the target rate matches; -1 is Unity's
			// platform default, used here as the uncapped choice.
			myMaxFPSCheckbox.setChecked(QualitySettings.vSyncCount == 0 && Application.targetFrameRate == -1);
			myMaxFPSCheckbox.addListener(OnMaxFpsPressed);
			my30FPSCheckbox = getChildByName<NICheckboxMesh>("FPSCheckbox1");
			my30FPSCheckbox.setChecked(QualitySettings.vSyncCount == 0 && Application.targetFrameRate == 30);
			my30FPSCheckbox.addListener(OnThirtyFpsPressed);
			my60FPSCheckbox = getChildByName<NICheckboxMesh>("FPSCheckbox2");
			my60FPSCheckbox.setChecked(QualitySettings.vSyncCount == 0 && Application.targetFrameRate == 60);
			my60FPSCheckbox.addListener(OnSixtyFpsPressed);
			myShowComicsAndDialogsCheckbox = getChildByName<NICheckboxMesh>("ShowComicsAndDialogsCheckbox");
			if (myShowComicsAndDialogsCheckbox != null)
			{
				myShowComicsAndDialogsCheckbox.setChecked(DebugConfig.getBool("ShowComicsAndDialogs", true));
				myShowComicsAndDialogsCheckbox.addListener(OnShowComicsPressed);
			}
			myEnableLogsCheckbox = getChildByName<NICheckboxMesh>("EnableLogsCheckbox");
			if (myEnableLogsCheckbox != null)
			{
				LogsToggleState n = new LogsToggleState();
				n.Owner = this;
				// A saved value wins; with none stored, the current debug-manager flag is used. It
				// is applied right away, so opening the window keeps the two in step.
				n.isChecked = DebugConfig.getBool("EnableLogs", GameContext.isAllowDebugManagers());
				myEnableLogsCheckbox.setChecked(n.isChecked);
				GameContext.setAllowDebugManagers(n.isChecked);
				myEnableLogsCheckbox.addListener(n.OnEnableLogsPressed);
			}
			myMovingIndicatorsCheckbox = getChildByName<NICheckboxMesh>("MovingIndicatorsCheckbox");
			if (myMovingIndicatorsCheckbox != null)
			{
				myMovingIndicatorsCheckbox.setChecked(DebugConfig.getBool("EnableMovingIndicators", true));
				myMovingIndicatorsCheckbox.addListener(OnMovingIndicatorsPressed);
			}
			myUpdateButton = getChildByName<NIButtonMesh>("UpdateButton");
			if (myUpdateButton != null)
			{
				myUpdateButton.setActive(false);
			}
		}

		private void OnDebugStatsPressed(NIButtonBaseMesh n)
		{
			GameContext.getApp().showDebugStats(myDebugStatsCheckbox.isChecked());
		}

		private void OnShowSpotsPressed(NIButtonBaseMesh n)
		{
			// In editor mode spots cannot be hidden, so unchecking is undone.
			if (!GameContext.isEditorMode())
			{
				SpotManager.showSpots(myShowSpotsCheckbox.isChecked());
			}
			else
			{
				myShowSpotsCheckbox.setChecked(true);
			}
		}

		private void OnShowTutorialsPressed(NIButtonBaseMesh n)
		{
			DebugConfig.setBool("AlwaysShowTutorials", myShowTutorialsCheckbox.isChecked(), true);
		}

		private void OnMaxFpsPressed(NIButtonBaseMesh n)
		{
			if (myMaxFPSCheckbox.isChecked())
			{
				// vSyncCount must be 0, since Unity ignores targetFrameRate while vsync is on.
				QualitySettings.vSyncCount = 0;
				Application.targetFrameRate = -1;
				my30FPSCheckbox.setChecked(false);
				my60FPSCheckbox.setChecked(false);
			}
			else
			{
				// Unchecking the active rate is undone, so the chosen rate box stays checked.
				myMaxFPSCheckbox.setChecked(true);
			}
		}

		private void OnThirtyFpsPressed(NIButtonBaseMesh n)
		{
			if (my30FPSCheckbox.isChecked())
			{
				QualitySettings.vSyncCount = 0;
				Application.targetFrameRate = 30;
				myMaxFPSCheckbox.setChecked(false);
				my60FPSCheckbox.setChecked(false);
			}
			else
			{
				my30FPSCheckbox.setChecked(true);
			}
		}

		private void OnSixtyFpsPressed(NIButtonBaseMesh n)
		{
			if (my60FPSCheckbox.isChecked())
			{
				QualitySettings.vSyncCount = 0;
				Application.targetFrameRate = 60;
				myMaxFPSCheckbox.setChecked(false);
				my30FPSCheckbox.setChecked(false);
			}
			else
			{
				my60FPSCheckbox.setChecked(true);
			}
		}

		private void OnShowComicsPressed(NIButtonBaseMesh n)
		{
			DebugConfig.setBool("ShowComicsAndDialogs", myShowComicsAndDialogsCheckbox.isChecked(), true);
		}

		private void OnMovingIndicatorsPressed(NIButtonBaseMesh n)
		{
			// The new value is saved and also applied to the level already loaded, by adding or
			// removing each entity's indicator tween from the tween manager.
			bool p = myMovingIndicatorsCheckbox.isChecked();
			DebugConfig.setBool("EnableMovingIndicators", p, true);
			// Only an EELevelObject exposes per-layer entities; otherwise only the saved setting
			// changes.
			EELevelObject q = LevelObject.getLevelObject() as EELevelObject;
			if (q != null)
			{
				for (int s = 0; s < GameSettings.LayersNumber(); s++)
				{
					IIndexedCollection<ForwardingEntity> t = q.getEntities(s);
					for (int u = t.size() - 1; u >= 0; u--)
					{
						TweenController v = t.get(u).GetComponent<TweenController>(TweenController.index);
						if (v != null)
						{
							// Entities without a TweenController, or without a tween under the
							// indicator name, are skipped.
							ITweener w = v.FindTween(ni.game.logic.SystemStrings.str_indicator);
							if (w != null)
							{
								if (p)
								{
									TweenManager.addTween(w);
								}
								else
								{
									TweenManager.removeTween(w);
								}
							}
						}
					}
				}
			}
		}
	}
}
