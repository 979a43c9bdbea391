using ni.ui.controls;
using ni.utils.debug;
using ni.game.based;
using UnityEngine;
using Audio;
using Collections;
using Editor;
using EditorEvents;
using Tweening;

namespace EditorPanels
{
	/// <summary>
	/// Editor debug menu: three mutually exclusive frame-rate options plus debug toggles that
	/// persist through DebugConfig.
	/// </summary>
	public class DebugContextMenu : ContextMenuControl
	{
		/// <summary>
		/// The three checkboxes act as a radio group. Each handler acts only when its box becomes
		/// checked, so unchecking one leaves the frame settings as they are.
		/// </summary>
		private sealed class FpsHandlers
		{
			public CheckboxControl ThirtyFpsCheckbox;

			public CheckboxControl SixtyFpsCheckbox;

			public CheckboxControl _maxFps;

			public FpsHandlers()
			{
			}

			internal void OnMaxFpsToggled(ni.ui.controls.ButtonBaseControl n)
			{
				if (((CheckboxControl)n).isChecked())
				{
					// Unity ignores targetFrameRate while vSync is on, so vSync is turned off
					// first. A value of -1 removes the explicit cap.
					QualitySettings.vSyncCount = 0;
					Application.targetFrameRate = -1;
					// Even if setChecked(false) notifies listeners, the handlers ignore the
					// unchecked state, so this cannot bounce back.
					ThirtyFpsCheckbox.setChecked(false);
					SixtyFpsCheckbox.setChecked(false);
				}
			}

			internal void OnThirtyFpsToggled(ni.ui.controls.ButtonBaseControl n)
			{
				if (((CheckboxControl)n).isChecked())
				{
					QualitySettings.vSyncCount = 0;
					Application.targetFrameRate = 30;
					_maxFps.setChecked(false);
					SixtyFpsCheckbox.setChecked(false);
				}
			}

			internal void OnSixtyFpsToggled(ni.ui.controls.ButtonBaseControl n)
			{
				if (((CheckboxControl)n).isChecked())
				{
					QualitySettings.vSyncCount = 0;
					Application.targetFrameRate = 60;
					_maxFps.setChecked(false);
					ThirtyFpsCheckbox.setChecked(false);
				}
			}
		}

		/// <summary>
		/// A single instance serves every menu. Its delegates are cached in the static fields, so
		/// each menu reuses the same delegate objects.
		/// </summary>
		[System.Serializable]
		private sealed class DebugToggleHandlers
		{
			public static readonly DebugToggleHandlers Instance = new DebugToggleHandlers();

			public static ButtonBaseControl.onButtonPressed ShowSpotsHandler;

			public static ButtonBaseControl.onButtonPressed DebugStatsHandler;

			public static ButtonBaseControl.onButtonPressed ShowTutorialsHandler;

			public static ButtonBaseControl.onButtonPressed RecordPlayOrderHandler;

			public static ButtonBaseControl.onButtonPressed ShowComicsHandler;

			public static ButtonBaseControl.onButtonPressed EnableLogsHandler;

			public static ButtonBaseControl.onButtonPressed MovingIndicatorsHandler;

			public DebugToggleHandlers()
			{
			}

			internal void OnShowSpotsToggled(ButtonBaseControl n)
			{
				SpotManager.showSpots(((CheckboxControl)n).isChecked());
			}

			internal void OnDebugStatsToggled(ButtonBaseControl n)
			{
				bool o = ((CheckboxControl)n).isChecked();
				GameContext.getApp().showDebugStats(o);
			}

			internal void OnShowTutorialsToggled(ButtonBaseControl n)
			{
				bool o = ((CheckboxControl)n).isChecked();
				DebugConfig.setBool("AlwaysShowTutorials", o, true);
			}

			internal void OnRecordPlayOrderToggled(ButtonBaseControl n)
			{
				bool o = ((CheckboxControl)n).isChecked();
				DebugConfig.setBool("RecordPlayOrder", o, true);
			}

			internal void OnShowComicsToggled(ButtonBaseControl n)
			{
				bool o = ((CheckboxControl)n).isChecked();
				DebugConfig.setBool("ShowComicsAndDialogs", o, true);
			}

			internal void OnEnableLogsToggled(ButtonBaseControl n)
			{
				bool o = ((CheckboxControl)n).isChecked();
				DebugConfig.setBool("EnableLogs", o, true);
				GameContext.setAllowDebugManagers(o);
			}

			internal void OnMovingIndicatorsToggled(ButtonBaseControl n)
			{
				bool o = ((CheckboxControl)n).isChecked();
				DebugConfig.setBool("EnableMovingIndicators", o, true);
				// Only an EELevelObject level is touched; with any other level, or none, the flag
				// is just stored.
				EELevelObject r = LevelObject.getLevelObject() as EELevelObject;
				if (r != null)
				{
					for (int s = 0; s < GameSettings.LayersNumber(); s++)
					{
						IIndexedCollection<ForwardingEntity> u = r.getEntities(s);
						for (int v = u.size() - 1; v >= 0; v--)
						{
							ForwardingEntity w = u.get(v);
							TweenController x = w.GetComponent<TweenController>(TweenController.index);
							// Only entities with a TweenController and an indicator tween are
							// affected. The tween is added to or removed from TweenManager rather
							// than stopped.
							if (x != null)
							{
								ITweener r2 = x.FindTween(ni.game.logic.SystemStrings.str_indicator);
								if (r2 != null)
								{
									if (o)
									{
										TweenManager.addTween(r2);
									}
									else
									{
										TweenManager.removeTween(r2);
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Carries the requested active flag to the deferred job that updates myIsListen.
		/// </summary>
		private sealed class ActivationState
		{
			public bool isActive;

			public DebugContextMenu Owner;

			public ActivationState()
			{
			}

			internal void ApplyListening()
			{
				Owner.myIsListen = isActive;
			}
		}

		/// <summary>
		/// Set one scheduled job after onSetActive, so the click that opened the menu is not taken
		/// as a click outside it.
		/// </summary>
		private bool myIsListen;

		protected override void onCreated()
		{
			FpsHandlers n = new FpsHandlers();
			base.onCreated();
			// Initial states mirror the current settings; if vSync is on or another rate is set,
			// none of the three is checked.
			n._maxFps = addCheckboxItem("Max Fps", QualitySettings.vSyncCount == 0 && Application.targetFrameRate == -1, null);
			n.ThirtyFpsCheckbox = addCheckboxItem("30 Fps", QualitySettings.vSyncCount == 0 && Application.targetFrameRate == 30, null);
			n.SixtyFpsCheckbox = addCheckboxItem("60 Fps", QualitySettings.vSyncCount == 0 && Application.targetFrameRate == 60, null);
			// Listeners are attached only after all three fields are assigned, because each
			// handler unchecks the other two.
			n._maxFps.addListener(new ButtonBaseControl.onButtonPressed(n.OnMaxFpsToggled));
			n.ThirtyFpsCheckbox.addListener(new ButtonBaseControl.onButtonPressed(n.OnThirtyFpsToggled));
			n.SixtyFpsCheckbox.addListener(new ButtonBaseControl.onButtonPressed(n.OnSixtyFpsToggled));
			addCheckboxItem("Show spots", SpotManager.isSpotsVisible(), DebugToggleHandlers.ShowSpotsHandler ?? (DebugToggleHandlers.ShowSpotsHandler = new ButtonBaseControl.onButtonPressed(DebugToggleHandlers.Instance.OnShowSpotsToggled)));
			addCheckboxItem("Debug stats", GameContext.getApp().isDebugStatsShown(), DebugToggleHandlers.DebugStatsHandler ?? (DebugToggleHandlers.DebugStatsHandler = new ButtonBaseControl.onButtonPressed(DebugToggleHandlers.Instance.OnDebugStatsToggled)));
			addCheckboxItem("Show tutorials", DebugConfig.getBool("AlwaysShowTutorials", false), DebugToggleHandlers.ShowTutorialsHandler ?? (DebugToggleHandlers.ShowTutorialsHandler = new ButtonBaseControl.onButtonPressed(DebugToggleHandlers.Instance.OnShowTutorialsToggled)));
			addCheckboxItem("Запись порядка прохождения", DebugConfig.getBool("RecordPlayOrder", false), DebugToggleHandlers.RecordPlayOrderHandler ?? (DebugToggleHandlers.RecordPlayOrderHandler = new ButtonBaseControl.onButtonPressed(DebugToggleHandlers.Instance.OnRecordPlayOrderToggled)));
			addCheckboxItem("Show Comics And Dialogs", DebugConfig.getBool("ShowComicsAndDialogs", true), DebugToggleHandlers.ShowComicsHandler ?? (DebugToggleHandlers.ShowComicsHandler = new ButtonBaseControl.onButtonPressed(DebugToggleHandlers.Instance.OnShowComicsToggled)));
			// With no stored value, the checkbox starts from whether debug managers are currently
			// allowed.
			addCheckboxItem("Enable Logs", DebugConfig.getBool("EnableLogs", GameContext.isAllowDebugManagers()), DebugToggleHandlers.EnableLogsHandler ?? (DebugToggleHandlers.EnableLogsHandler = new ButtonBaseControl.onButtonPressed(DebugToggleHandlers.Instance.OnEnableLogsToggled)));
			addCheckboxItem("Moving Indicators", DebugConfig.getBool("EnableMovingIndicators", true), DebugToggleHandlers.MovingIndicatorsHandler ?? (DebugToggleHandlers.MovingIndicatorsHandler = new ButtonBaseControl.onButtonPressed(DebugToggleHandlers.Instance.OnMovingIndicatorsToggled)));
		}

		protected override void onSetActive(bool n)
		{
			ActivationState o = new ActivationState();
			o.Owner = this;
			o.isActive = n;
			base.onSetActive(o.isActive);
			GameContext.jobProcessor.Schedule(0, new VoidAction(o.ApplyListening), "isActive", false, 0);
		}

		protected override void onUpdateEvent()
		{
			base.onUpdateEvent();
			if (myIsListen && !isMouseHoveredDeeply() && GameContext.windowManager.isAnyClicked())
			{
				GameContext.jobProcessor.Schedule(0, new VoidAction(Close), "context menu", false, 0);
			}
		}

		private void Close()
		{
			setActive(false);
		}
	}
}
