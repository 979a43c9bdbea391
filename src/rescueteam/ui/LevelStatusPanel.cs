/*
 * Drives the in-level HUD panel: resource counters with pop animations, a free/total worker
 * display, the pause button, and a time bar with three stars that fade as level time passes.
 * onCreated wires the pause button and listeners for level load, the pause window, level
 * completion and level unload. initialize binds each resource variable to its numbered text and
 * icon slot and registers the worker listeners the first time it runs. It then resets the stars
 * and schedules a job that drains the time bar and removes stars. That job is cancelled on level
 * completion or when the bar nears empty, and the near-empty case starts a blinking fade that
 * level unload removes.
 */
using ni.ui;
using ni.game;
using ni.game.based;
using ni.game.based.ui;
using ni.game.based.text;
using ni.game.logic;
using ni.game.logic.workqueue;
using ni.animation;
using ni.utils.calc;
using ni.utils.math;
using ni.utils.str;
using ni.camera;
using rescueteam.logic;
using System.Collections.Generic;
using UnityEngine;
using ni.events;
using ni.game.tutorial;
using Audio;
using Collections;
using EditorEvents2;
using Tweening;

namespace rescueteam.ui
{
	public class LevelStatusPanel : UIWindowBase
	{
		private string globalWorkers = "";
		private NIButtonMesh myPauseButton =null;
		private List<CalcVarBase> myVariables;
		/// <summary>
		/// One updater per bound resource slot; initialize appends to this list and does not clear
		/// it.
		/// </summary>
		private List<ResourceAmountUpdater> myListeners = new List<ResourceAmountUpdater>();
		private TextObjectTMP myWorkersTextObject = null;
		/// <summary>
		/// Kept so that initialize registers each worker listener only once across repeated calls.
		/// </summary>
		private IListenerHolder myWorkersBusyListenerHolder = null;
		private IListenerHolder myWorkersFreeListenerHolder = null;
		private NIProgressbarMesh myTimeProgressBar = null;
		private ITweener myTimeProgressBarBlinkingTween = null;
		private ScheduledJob myTimeProgressbarUpdateJob = null;
		private MeshAnimatorObject myStar1, myStar2, myStar3;
		/// <summary>
		/// One pop tween per resource name, created on the first change and reused, so repeated
		/// changes rewind the same tween instead of creating new ones.
		/// </summary>
		private Dictionary<Str, ITweener> myResourceTweens = new Dictionary<Str, ITweener>();
		/// <summary>
		/// Star count seen on the previous job tick, reset to 3 by initialize; a lower value from
		/// the level's star rule triggers the fade.
		/// </summary>
		private int myLastTimeStars;

		protected override void onCreated()
		{
			base.onCreated();

			clearHoverCollider();

			myWorkersTextObject = getChildByName<TextObjectTMP>("workers");
			myStar1 = getChildByName<MeshAnimatorObject>("star1");
			myStar2 = getChildByName<MeshAnimatorObject>("star2");
			myStar3 = getChildByName<MeshAnimatorObject>("star3");

			myPauseButton = getChildByName<NIButtonMesh>("PauseButton");
			// Presses are ignored while a tutorial is active; otherwise the button disables itself
			// and the level is marked as not in progress.
			myPauseButton.addListener(delegate (NIButtonBaseMesh btn)
			{
				if (!TutorialManager.isTutorialActive())
				{
					myPauseButton.setEnabled(false);
                    ni.game.based.LevelManager.InLevel = false;
				}
			});
            listenEvents<LevelLoadedEvent>(delegate(LevelLoadedEvent evt)
            {
                myPauseButton.setEnabled(true);
            });
            // The pause window's open state drives both the button and LevelManager.InLevel, so
            // closing the window re-enables pause and restores the in-level flag.
            listenEvents<PauseWindowEvent>(delegate (PauseWindowEvent evt)
            {
                myPauseButton.setEnabled(!evt.isOpen);
                LevelManager.InLevel = !evt.isOpen;
            });

			myTimeProgressBar = getChildByName<NIProgressbarMesh>("TimeProgressBar");

			// Only the levelCompleted trigger stops the time bar, leaving it at its last value.
			GameContext.eventRouter.registerListener(delegate (TriggerCompletedEvent action)
			{
				if (action.TRIGGER_ACTION == "levelCompleted")
				{
					cancelTimeProgressbarUpdateJob();
				}
			});

            // Unload removes the blinking tween if one exists and restores the bar's default
            // colour values, then pushes them to the shader.
            listenEvents<LevelUnLoadedEvent>(delegate(LevelUnLoadedEvent evt)
            {
				if (myTimeProgressBarBlinkingTween != null)
				{
					TweenManager.removeTween(myTimeProgressBarBlinkingTween);
				}
                if (myTimeProgressBar != null)
                {
                    myTimeProgressBar.myMeshAnimator.rendererHolder.setHSBA(RendererHolder.DefaultHSBA);
                    myTimeProgressBar.myMeshAnimator.rendererHolder.updateShader();
                }
            });
		}

		public void initialize()
		{
			myVariables = GameContext.logicManager.getVariables(SystemStrings.str_resource);

			for (int ic = 0; ic < myVariables.Count; ++ic)
			{
                CalcVarBase calcVar = myVariables[ic];

                // The resource order selects the slot index; a negative order leaves the resource
                // without a slot, and a slot is bound only if both its text and icon exist.
                int order = GameContext.getApp().getGameDataModel().getResourceOrder(calcVar.getName());
                if (order >= 0)
                {
                    TextObjectTMP resourceTextObject = getChildByName<TextObjectTMP>("resourceText" + order);
                    MeshAnimatorObject resourceIcon = getChildByName<MeshAnimatorObject>("resourceIcon"+order);
                    if ((resourceTextObject != null) && (resourceIcon!=null))
                    {
                        resourceIcon.setMesh(LogicHelper.getIconName(calcVar.getName()));
                        myListeners.Add(new ResourceAmountUpdater(this, calcVar, resourceTextObject, resourceIcon));
                    }
                }
			}

			if(myWorkersBusyListenerHolder==null)
            {
                myWorkersBusyListenerHolder = GameContext.eventRouter.registerListener(delegate (WorkerBusyEvent evt)
                {
                    if (evt.ROLE == SystemStrings.str_worker)
                        updateWorkersCount();
                });
			}
			if (myWorkersFreeListenerHolder==null)
            {
                myWorkersFreeListenerHolder = GameContext.eventRouter.registerListener(delegate (WorkerFreeEvent evt)
                {
                    updateWorkersCount();
                });
			}

			updateWorkersCount();

			// Position is recomputed here and on every screen size change.
			setPosition();

			myStar1.setAlpha(1);
			myStar2.setAlpha(1);
			myStar3.setAlpha(1);

            RescueTeamLevel level = LevelObject.getLevelObject() as RescueTeamLevel;
			if (myTimeProgressBar != null && level != null)
			{
				myTimeProgressBar.setMinValue(0);
				// The bar maximum is the level max time scaled by 1.1538461, e.g. a max time of
				// 130 gives about 150; the bar then starts full.
				myTimeProgressBar.setMaxValue(level.getLevelMaxTime() * 1.1538461f);
				myTimeProgressBar.setValue(myTimeProgressBar.getMaxValue(), true);
			}

			// Cancels any job from an earlier initialize before scheduling a new one.
			cancelTimeProgressbarUpdateJob();

			if (level != null)
			{
				myLastTimeStars = 3;

				// The delegate captures this level, so the job keeps using the level that was
				// current when initialize ran.
				myTimeProgressbarUpdateJob = GameContext.gameplayProcessor.Schedule(250, delegate
				{
					if (level != null && myTimeProgressBar != null)
					{
						float playedTime = GameContext.getLevelTime();
						// Remaining value is the maximum minus played time, e.g. max 150 with 60
						// played shows 90.
						float newValue = myTimeProgressBar.getMaxValue() - playedTime;

						// With max 150 the threshold is about 10, so the blink starts once 10 or
						// less remains.
						if (newValue <= 0.066666f * myTimeProgressBar.getMaxValue())		// осталось 6.66666666% времени
						{
							cancelTimeProgressbarUpdateJob();

							if (myTimeProgressBarBlinkingTween == null)
							{
								// The blinking group is built once and kept; later near-empty
								// ticks only rewind it and add it to the tween manager again.
								myTimeProgressBarBlinkingTween = new TweenGroup(TweenFactory.BuildAlphableFadeTween(myTimeProgressBar.myMeshAnimator.rendererHolder, false, 1f, 0f, 1f, null), false).Play(true);
							}

							myTimeProgressBarBlinkingTween.Rewind();
							TweenManager.addTween(myTimeProgressBarBlinkingTween);
						}

						// The value is still set on the tick that cancels the job, so the bar
						// shows the final remaining amount.
						myTimeProgressBar.setValue(newValue, false);

						int currentStars = RescueTeamLogicHelper.getLevelStarsAmount((int)playedTime, level);
						// Stars only decrease. The switch acts on the previous count: losing the
						// third star fades star1, losing the second fades star2 and hides star1,
						// losing the last fades star3 and hides the others, and from 0 all three
						// are hidden.
						if (currentStars < myLastTimeStars)
						{
							switch (myLastTimeStars)
							{
								case 3:
									TweenManager.addTween(TweenFactory.BuildAlphableFadeTween(myStar1, true, 1, 0, 0.5f, null));
									break;
								case 2:
									TweenManager.addTween(TweenFactory.BuildAlphableFadeTween(myStar2, true, 1, 0, 0.5f, null));
									myStar1.setAlpha(0);
									break;
								case 1:
									TweenManager.addTween(TweenFactory.BuildAlphableFadeTween(myStar3, true, 1, 0, 0.5f, null));
									myStar2.setAlpha(0);
									myStar1.setAlpha(0);
									break;
								case 0:
									myStar3.setAlpha(0);
									myStar2.setAlpha(0);
									myStar1.setAlpha(0);
									break;
							}

							myLastTimeStars = currentStars;
						}
					}
				}, "TimeProgressbarUpdateJob");
			}
		}

		private void updateWorkersCount()
		{
			if (myWorkersTextObject != null)
			{
				int freeCount = UnitWorkQueue.getFreeWorkersCount(SystemStrings.str_worker);
				int totalCount = UnitWorkQueue.getTotalWorkersCount(SystemStrings.str_worker);
				// Both counts are clamped to 0..99 and shown as free|total, e.g. 3 free out of 5
				// shows 3|5.
				myWorkersTextObject.setTextAsIs(StringUtils.formatInt(Mathf.Clamp(freeCount, 0, 99)) + "|" + StringUtils.formatInt(Mathf.Clamp(totalCount, 0, 99)));
			}
		}

		protected override void onChangeScreenSize(GameEventOne evt)
		{
			base.onChangeScreenSize(evt);

			setPosition();
		}

		public void setLevelNumberText(Str levelNumber)
		{
			setTextAsIs("LevelNumberText", string.Format(GameContext.locale.LocalizeKey(Str.create("%level_number%")), levelNumber));
		}

		public void cancelTimeProgressbarUpdateJob()
		{
			// Does nothing until a job has been scheduled.
			if (myTimeProgressbarUpdateJob != null)
			{
				GameContext.gameplayProcessor.Cancel(myTimeProgressbarUpdateJob);
			}
		}

		/// <summary>
		/// Binds one resource variable to a text and icon slot: the constructor shows the current
		/// value and subscribes to changes, and each change rewrites the text and replays the
		/// icon's pop tween.
		/// </summary>
		private class ResourceAmountUpdater
		{
			private TextObjectTMP myTextObject = null;
			private Str varName;
			private LevelStatusPanel myPanel;
			private MeshAnimatorObject myIcon = null;

			public ResourceAmountUpdater(LevelStatusPanel panel, CalcVarBase calcVar, TextObjectTMP textObject, MeshAnimatorObject resIcon)
			{
				varName = calcVar.getName();
				myPanel = panel;
				myTextObject = textObject;
				myIcon = resIcon;
				calcVar.addValueListener(varListenerHolder);
				// The workers resource also takes over the panel's workers text object, so
				// updateWorkersCount writes into this slot afterwards; its first value is clamped
				// to 0..99, while other resources start clamped to 0..999.
				if(varName==Str.create("workers"))
                {
					myPanel.myWorkersTextObject = myTextObject;
					myTextObject.setTextAsIs(StringUtils.formatInt(Mathf.Clamp(TypeConvert.asInt(calcVar.getValue().ToString() + myPanel.globalWorkers), 0, 99)));
				}
                else
					myTextObject.setTextAsIs(StringUtils.formatInt(Mathf.Clamp(TypeConvert.asInt(calcVar.getValue()), 0, 999)));
			}

			public void varListenerHolder(CalcVarBase calcVar, float oldValue, float newValue)
			{
				if (myTextObject != null)
				{
					// Changes are clamped to 0..999 for every resource, the workers resource
					// included.
					int newValueInt = Mathf.Clamp(TypeConvert.asInt(newValue), 0, 999);
					myTextObject.setTextAsIs(StringUtils.formatInt(newValueInt));
				}

				if(myIcon!=null)
                {
					ITweener tween;
					// Tweens are stored on the panel keyed by resource name, so every updater for
					// the same name shares one tween.
					if (!myPanel.myResourceTweens.ContainsKey(varName))
					{
						tween = TweenFactory.BuildTransformPopSequence(myIcon.transform, false);
						myPanel.myResourceTweens.Add(varName, tween);
                    }
                    else
						myPanel.myResourceTweens.TryGetValue(varName,out tween);
                    tween.Rewind();
					TweenManager.addTween(tween);
				}
			}
		}

		public void setPosition()
		{
			// Anchors the panel to the top-left of the camera view: x is the left edge plus half
			// the window width, capped at -3.5, and y is the top edge minus half the height, both
			// passed through truncate2digits. For example, left edge -8 and width 4 give -6.
			transform.localPosition = new UnityEngine.Vector3(Mathf.Min(-3.5f, NIMathUtils.truncate2digits(CameraUtils.getMinX() + getWindowSize().x / 2)), NIMathUtils.truncate2digits(CameraUtils.getMaxY() - getWindowSize().y / 2), -0.1f);
		}
	}
}
