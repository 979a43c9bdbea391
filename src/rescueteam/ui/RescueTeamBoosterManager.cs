/*
 * Runs the booster strip of a level tasks panel and also holds a small change-player window
 * subclass. Each booster slot, numbered from 1, is a set of named child objects looked up once in
 * initialize. After setRescueTeamLevel, initBoosters reads the level's boosters and starts a chain
 * of progress bars that fill one after another. When a slot's bar is full, its bright button is
 * shown; pressing it starts the booster with a per-second countdown that hides the active overlay
 * at zero. Hovering a slot shows a shared tooltip after a short delay, and resetBoosters takes the
 * strip back down between levels.
 */
namespace rescueteam.ui
{
	using System.Collections.Generic;

	using UnityEngine;

	using App;
	using Audio;
	using Editor;
	using Tweening;

	using ni.animation.mesh;
	using ni.game.based;
	using ni.game.based.text;
	using ni.game.based.ui;
	using ni.game.gameresources.events;
	using ni.game.logic;
	using ni.game.tutorial;
	using ni.ui;
	using ni.utils.math;
	using ni.utils.str;

	//=========================================================================================================
	public class RescueTeamBoosterManager
	{
	//=========================================================================================================
		private static readonly Str str_dpbonusbtn1 = Str.create("dpbonusbtn1");
		
		private static readonly Str str_icobonus0 = Str.create("icobonus0");
		private static readonly Str str_icobonus1 = Str.create("icobonus1");
		private static readonly Str str_icobonus2 = Str.create("icobonus2");
		
	//---------------------------------------------------------------------------------------------------------
		private readonly MeshAnimatorObject[] myBonuses = new MeshAnimatorObject[GameConfig.BoostersCount() + 1];
		private readonly MeshAnimatorObject[] myBonusBacks = new MeshAnimatorObject[GameConfig.BoostersCount() + 1];
		private readonly MeshAnimatorObject[] myBonusIcons = new MeshAnimatorObject[GameConfig.BoostersCount() + 1];
		
		private readonly MeshAnimatorObject[] myBonusActives = new MeshAnimatorObject[GameConfig.BoostersCount() + 1];
		/// <summary>
		/// The hover delegate last attached to each object is kept so that the next
		/// initializeBoosterUI can remove it before adding a new one.
		/// </summary>
		private readonly ActionCallback[] myBonusActivesRaycastEnterDelegates = new ActionCallback[GameConfig.BoostersCount() + 1];
		
		private readonly NIButtonMesh[] myBonusButtons = new NIButtonMesh[GameConfig.BoostersCount() + 1];
		private readonly ActionCallback[] myBonusButtonsRaycastEnterDelegates = new ActionCallback[GameConfig.BoostersCount() + 1];
		
		private readonly NIButtonMesh[] myBonusButtonsDark = new NIButtonMesh[GameConfig.BoostersCount() + 1];
		private readonly ActionCallback[] myBonusButtonsDarkRaycastEnterDelegates = new ActionCallback[GameConfig.BoostersCount() + 1];
		
		private readonly ScheduledJob[] myBonusProgressJobs = new ScheduledJob[GameConfig.BoostersCount() + 1];
		
		private readonly Multiline[] myBonusMultilineProgressbars = new Multiline[GameConfig.BoostersCount() + 1];
		private readonly ScheduledJob[] myBonusMultilineProgressJobs = new ScheduledJob[GameConfig.BoostersCount() + 1];
		
		private readonly MeshAnimatorObject[] myBonusTimerBacks = new MeshAnimatorObject[GameConfig.BoostersCount() + 1];
		private readonly TextObjectTMP[] myBonusTimers = new TextObjectTMP[GameConfig.BoostersCount() + 1];
		private readonly ScheduledJob[] myBonusTimerJobs = new ScheduledJob[GameConfig.BoostersCount() + 1];
		
		/// <summary>
		/// Cleared to Str.Empty for every entry, including slot 0, by resetBoosters.
		/// </summary>
		private readonly Str[] myUsedActiveBonuses = new Str[GameConfig.BoostersCount() + 1];
		
		private LevelTasksPanel myLevelTasksPanel;
		private RescueTeamLevel myRescueTeamLevel;
		/// <summary>
		/// Width of part 2 of the first progress bar as laid out, read once and used as the empty
		/// width for every bar.
		/// </summary>
		private float myBonusMultilineProgressbarMinWidth;
		
		/// <summary>
		/// Static, so it is shared by all instances and replaced by each call to initialize.
		/// </summary>
		private static InfoTooltip myBonusInfoTooltip;
		/// <summary>
		/// Pending one-shot jobs for showing and auto-hiding the tooltip; both are set back to null
		/// when cancelled.
		/// </summary>
		private ScheduledJob myShowBonusInfoTooltipJob;
		private ScheduledJob myHideBonusInfoTooltipJob;
		
		/// <summary>
		/// Slot whose progress bar is running; 0 means none, which lets the next
		/// restartBonusMultilineProgressbar call claim the bar.
		/// </summary>
		private int myActiveBonusMultilineProgressbarIndex;
		
		/// <summary>
		/// While false, the progress job shifts its start and finish times forward by the elapsed
		/// time, so the bar pauses instead of jumping ahead.
		/// </summary>
		private bool myIsHorizontalProgressbarEnabled;
		
		/// <summary>
		/// Boosters of the current level in slot order, with cumulative unlock times in
		/// milliseconds; set by initBoosters and set to null by resetBoosters.
		/// </summary>
		private List<BoosterTimePair> myBoosterTimePairList;
		
	//---------------------------------------------------------------------------------------------------------
		public void initialize(LevelTasksPanel levelTasksPanel)
		{
			myLevelTasksPanel = levelTasksPanel;

			// The same leave handler is shared by every slot; it hides the tooltip only when the
			// pointer is over UI.
			ActionCallback hideBonusInfoTooltipCallback = delegate()
			{
				if (ComponentUtils.isMouseAboveUI())
				{
					hideBonusInfoTooltip();
				}
			};
			
			// Child objects are found by name plus slot number, so panel prefabs must use names
			// such as "BonusButton2" or "TimerText2".
			for (int i = 1; i <= GameConfig.BoostersCount(); i++)
			{
				myBonuses[i] = myLevelTasksPanel.getChildByName<MeshAnimatorObject>("Bonus" + i);
				myBonusBacks[i] = myLevelTasksPanel.getChildByName<MeshAnimatorObject>("BonusBack" + i);
				myBonusIcons[i] = myLevelTasksPanel.getChildByName<MeshAnimatorObject>("BonusIcon" + i);
				myBonusButtons[i] = myLevelTasksPanel.getChildByName<NIButtonMesh>("BonusButton" + i);
				myBonusButtonsDark[i] = myLevelTasksPanel.getChildByName<NIButtonMesh>("BonusButtonDark" + i);
				myBonusMultilineProgressbars[i] = myLevelTasksPanel.getChildByName<Multiline>("BonusMultilineProgress" + i);
				
				myBonusActives[i] = myLevelTasksPanel.getChildByName<MeshAnimatorObject>("BonusActive" + i);
				myBonusTimerBacks[i] = myLevelTasksPanel.getChildByName<MeshAnimatorObject>("BonusTimerBack" + i);
				myBonusTimers[i] = myLevelTasksPanel.getChildByName<TextObjectTMP>("TimerText" + i);

				// Copies the loop variable so each lambda keeps its own slot number.
				int index = i;
				if (myBonusButtons[i] != null)
				{
					myBonusButtons[i].addOnRaycastLeaveDelegate(hideBonusInfoTooltipCallback);
					// Any state change of the bright or dark button updates the icon so it tracks
					// that button's frame.
					myBonusButtons[i].addOnSetStateDelegate((previousState, currentState) =>
						                                        updateBonusIconFrameAndSequence(index));
				}
				else
				{
					// Slots without a bright button take the leave handler on the active overlay
					// instead; that overlay must exist in this case.
					myBonusActives[i].addOnRaycastLeaveDelegate(hideBonusInfoTooltipCallback);
				}
				if (myBonusButtonsDark[i] != null)
				{
					myBonusButtonsDark[i].addOnRaycastLeaveDelegate(hideBonusInfoTooltipCallback);
					myBonusButtonsDark[i].addOnSetStateDelegate((previousState, currentState) =>
						                                            updateBonusIconFrameAndSequence(index));
				}
			}
			
			// Reads the first slot's bar, so slot 1 must have a progress bar.
			myBonusMultilineProgressbarMinWidth = myBonusMultilineProgressbars[1].getPartWidth(2);

			myBonusInfoTooltip = BaseObject.createObject<InfoTooltip>(null, true);
			myBonusInfoTooltip.myText = "BonusInfoTooltip";
			Vector3 pos = myBonusInfoTooltip.myPositionOffset;
			// Raises the tooltip 0.3 units above its default offset.
			myBonusInfoTooltip.myPositionOffset = ComponentUtils.WithY(pos, pos.y + 0.3f);
			
			myBonusInfoTooltip.setup(null);

			myLevelTasksPanel.addChild(myBonusInfoTooltip);
		}

		//-------------------------------------------------
		public void hideBonusInfoTooltip()
		{
			// Cancels the pending jobs first so a queued show cannot make the tooltip visible
			// again after it is hidden.
			cancelBonusInfoTooltipJobs();
			
			if (myBonusInfoTooltip != null)
			{
				myBonusInfoTooltip.setActive(false);
			}
		}

		//-------------------------------------------------
		public void cancelBonusInfoTooltipJobs()
		{
			if (myShowBonusInfoTooltipJob != null)
			{
				GameContext.gameplayProcessor.Cancel(myShowBonusInfoTooltipJob);
				myShowBonusInfoTooltipJob = null;
			}
			if (myHideBonusInfoTooltipJob != null)
			{
				GameContext.gameplayProcessor.Cancel(myHideBonusInfoTooltipJob);
				myHideBonusInfoTooltipJob = null;
			}
		}

		//-------------------------------------------------
		private void updateBonusIconFrameAndSequence(int index)
		{
			// A visible bright button gives sequence 1 with the bright button's frame; otherwise
			// sequence 0 with the dark button's frame. This keeps the icon in step with whichever
			// button is shown.
			if (myBonusIcons[index] != null)
			{
				if (myBonusButtons[index] != null && myBonusButtons[index].isActive())
				{
					myBonusIcons[index].setSequence(1);
					myBonusIcons[index].setFrame(myBonusButtons[index].getFrame());
				}
				else
				{
					myBonusIcons[index].setSequence(0);
					myBonusIcons[index].setFrame(myBonusButtonsDark[index].getFrame());
				}
			}
		}

		//-------------------------------------------------
		public void setRescueTeamLevel(RescueTeamLevel rescueTeamLevel)
		{
			myRescueTeamLevel = rescueTeamLevel;
		}

		//-------------------------------------------------
		public void resetBoosters()
		{
			// Deactivates slots and cancels their progress jobs. Passing false to
			// setBonusButtonAvailable fires no events, so it does not read the booster list, which
			// is cleared in the loop.
			hideBonusInfoTooltip();

			for (int i = 1; i <= GameConfig.BoostersCount(); i++)
			{
				if (myBonuses[i] != null)
				{
					myBonuses[i].setActive(false);
				}

				setBonusButtonAvailable(i, false);

				if (myBonusMultilineProgressbars[i] != null)
				{
					myBonusMultilineProgressbars[i].setActive(false);
				}

				if (myBonusProgressJobs[i] != null)
				{
					GameContext.gameplayProcessor.Cancel(myBonusProgressJobs[i]);
					myBonusProgressJobs[i] = null;
				}

				if (myBonusMultilineProgressJobs[i] != null)
				{
					GameContext.gameplayProcessor.Cancel(myBonusMultilineProgressJobs[i]);
					myBonusMultilineProgressJobs[i] = null;
				}
				
				myBoosterTimePairList = null;
			}

			// Loops over the full array length, including slot 0.
			for (int i = 0; i < myUsedActiveBonuses.Length; i++)
			{
				myUsedActiveBonuses[i] = Str.Empty;
			}
		}

		//-------------------------------------------------
		private void setBonusButtonAvailable(int index, bool isAvailable)
		{
			// The bright button stays enabled even when hidden; whether a press does anything is
			// decided by isBonusButtonAvailable.
			if (myBonusButtons[index] != null)
			{
				myBonusButtons[index].setActive(isAvailable);
				myBonusButtons[index].setEnabled(true);
			}

			if (myBonusButtonsDark[index] != null)
			{
				// Exactly one of the bright and dark buttons is shown, if both exist.
				myBonusButtonsDark[index].setActive(!isAvailable);
			}
			
			updateBonusIconFrameAndSequence(index);
			
			if (isAvailable)
			{
				GameContext.eventRouter.fireEvent(new BoosterAvailableEvent());
				// Slot i maps to list entry i - 1, so this needs a booster list loaded by
				// initBoosters and at least index entries in it. For example, slot 2 fires
				// "boosteravailable:" plus the name of entry 1.
				GameContext.eventRouter.fireEvent(new ActionEvent("boosteravailable:" + myBoosterTimePairList[index - 1].boosterName.String));
			}
		}

		//-------------------------------------------------
		public void initBoosters()
		{
			// Slots past the list's count are left as they are; for example, with 2 boosters and
			// BoostersCount() of 3, slot 3 is not touched.
			myBoosterTimePairList = myRescueTeamLevel.getBoosterNamesAndTimes();
			for (int i = 1; i <= GameConfig.BoostersCount(); i++)
			{
				if (i <= myBoosterTimePairList.Count)
				{
					initializeBoosterUI(i, myBoosterTimePairList[i - 1].boosterName);
					
					setBonusButtonAvailable(i, false);

					myBonusActives[i].setActive(false);
					if (myBonusTimerBacks[i] != null)
					{
						myBonusTimerBacks[i].setActive(false);
					}
					
					// Slots 1 and 2 use sequence 2 when they hold the last booster and sequence 1
					// otherwise. For example, with 2 boosters slot 1 gets 1 and slot 2 gets 2;
					// with 1 booster slot 1 gets 2.
					if (i == 1 || i == 2)
					{
						if (i >= myBoosterTimePairList.Count)
						{
							myBonuses[i].setSequence(2);
							myBonusBacks[i].setSequence(2);
						}
						else
						{
							myBonuses[i].setSequence(1);
							myBonusBacks[i].setSequence(1);
						}
					}

					updateBonusIconFrameAndSequence(i);
				}
			}

			myIsHorizontalProgressbarEnabled = true;
			// Turns on the flag before starting the chain, so the first bar begins filling at
			// once.
			restartHorizontalProgressbar();
		}

		//-------------------------------------------------
		private void setBoosterActive(int index, bool isActive)
		{
			if (myBonusActives[index] != null)
			{
				// Four cases: showing plays the cached show tween and starts the overlay
				// animation; hiding stops the animation and plays the hide tween; a state that
				// already matches is just set; the timer back always follows isActive.
				AnimationComponent activeBonusRenderComponent = myBonusActives[index].myMeshAnimator.getEntity().GetComponent<AnimationComponent>(AnimationComponent.index);
				if (!myBonusActives[index].isActive() && isActive)
				{
					myBonusActives[index].setActive(true);
					
					TweenController tweenComponentRanksButtonBack = myBonusActives[index].getEntity().GetComponent<TweenController>(TweenController.index);
					// Each tween is built once, stored on the entity's TweenController under its
					// key, and rewound and replayed on later calls.
					ITweener tweenVariablerRanksButtonBack = tweenComponentRanksButtonBack.FindTween(SystemStrings.str_show);
					if (tweenVariablerRanksButtonBack == null)
					{
						tweenVariablerRanksButtonBack = TweenFactory.BuildLiveEntityAlphaScaleSequence(myBonusActives[index].getEntity(), 0.3f, 1f, true, true);
						tweenComponentRanksButtonBack.AddTween(SystemStrings.str_show, tweenVariablerRanksButtonBack);
					}
					
					tweenVariablerRanksButtonBack.Rewind();
					
					TweenManager.addTween(tweenVariablerRanksButtonBack);
					
					// Sets the overlay animation to 30 frames per second before it starts playing.
					myBonusActives[index].myMeshAnimator.setCurrentSequenceFPS(30f);
					activeBonusRenderComponent.StartPlaying();
				}
				else if (myBonusActives[index].isActive() && !isActive)
				{
					activeBonusRenderComponent.Stop(null, SequenceSwitchType.Normal);
					
					TweenController tweenComponentRanksButtonBack = myBonusActives[index].getEntity().GetComponent<TweenController>(TweenController.index);
					ITweener tweenVariablerRanksButtonBack = tweenComponentRanksButtonBack.FindTween(SystemStrings.str_hide);
					if (tweenVariablerRanksButtonBack == null)
					{
						const float fromScale = 1.2f;
						tweenVariablerRanksButtonBack = TweenFactory.BuildLiveEntityAlphaScaleSequence(myBonusActives[index].getEntity(), fromScale, 0f, true, true);
						// The overlay is deactivated only when the hide tween ends. Its scale is
						// then set to 1.2, the hide tween's start scale, so it holds that size
						// until shown again.
						tweenVariablerRanksButtonBack.SetCallback(delegate
						{
							myBonusActives[index].setActive(false);
							myBonusActives[index].myMeshAnimator.transform.localScale = new Vector3(fromScale, fromScale, 0f);
						});
						tweenComponentRanksButtonBack.AddTween(SystemStrings.str_hide, tweenVariablerRanksButtonBack);
					}
					
					tweenVariablerRanksButtonBack.Rewind();
					
					TweenManager.addTween(tweenVariablerRanksButtonBack);
				}
				else
				{
					myBonusActives[index].setActive(isActive);
				}
			}

			if (myBonusTimerBacks[index] != null)
			{
				myBonusTimerBacks[index].setActive(isActive);
			}
		}

		//-------------------------------------------------
		private void initializeBoosterUI(int boosterButtonIndex, Str boosterName)
		{
			// Slot 0 is never set up, which matches arrays indexed from 1.
			if (boosterButtonIndex > 0)
			{
				MeshAnimatorObject bonus = myBonuses[boosterButtonIndex];
				bonus.setActive(true);

				// On hover over UI, the tooltip is scheduled to appear after 200 ms. When it
				// appears, it shows the localized "%<name>_desc%" text anchored to the slot and
				// schedules its own hide after GameConfig.BoosterInfoPopupLifetime.
				ActionCallback bonusButtonsRaycastEnterDelegate = delegate
				{
					if (ComponentUtils.isMouseAboveUI())
					{
						const int delay = 200;
						if (delay != -1)
						{
							myShowBonusInfoTooltipJob = GameContext.gameplayProcessor.Schedule(delay, delegate
							{
								// The panel may have been destroyed during the delay, in which
								// case nothing is shown.
								if (!myLevelTasksPanel.isAlive())
								{
									return ;
								}
								
								// Clears the show job reference, which has just fired, and any
								// older hide job before a new hide job is scheduled.
								cancelBonusInfoTooltipJobs();
								
								myBonusInfoTooltip.initialize("%" + boosterName +  "_desc%", bonus);
							
								myBonusInfoTooltip.setActive(true);
								
								myHideBonusInfoTooltipJob = GameContext.gameplayProcessor.Schedule(GameConfig.BoosterInfoPopupLifetime, delegate
								{
									hideBonusInfoTooltip();
								}, "HideBonusInfoTooltipJob", false, 0);
							}, "ShowBonusInfoTooltipJob", false, 0);
						}
					}
				};

				// A press counts only while the bright button shows the dpbonusbtn1 resource. It
				// then locks the slot, shows the overlay, starts the countdown with the level's
				// booster time, and fires a BoosterEvent.
				NIButtonBaseMesh.onButtonPressed bonusCallback = delegate(NIButtonBaseMesh b)
				{
					if (isBonusButtonAvailable(b))
					{
						setBonusButtonAvailable(boosterButtonIndex, false);
						setBoosterActive(boosterButtonIndex, true);
						restartBonusTimer(boosterButtonIndex, myRescueTeamLevel.getBoosterTimeInMilliseconds(boosterName));
						GameContext.eventRouter.fireEvent(new BoosterEvent(boosterName, true, true));
					}
				};

				// Removes the previous hover delegate before a new one is added, so calling
				// initBoosters again does not add handlers on top of old ones.
				if (myBonusButtonsRaycastEnterDelegates[boosterButtonIndex] != null)
				{
					myBonusButtons[boosterButtonIndex].removeOnRaycastEnterDelegate(myBonusButtonsRaycastEnterDelegates[boosterButtonIndex]);
					if (myBonusButtonsDark[boosterButtonIndex] != null)
					{
						myBonusButtonsDark[boosterButtonIndex].removeOnRaycastEnterDelegate(myBonusButtonsRaycastEnterDelegates[boosterButtonIndex]);
					}
					if (myBonusActives[boosterButtonIndex] != null)
					{
						myBonusActives[boosterButtonIndex].removeOnRaycastEnterDelegate(myBonusButtonsRaycastEnterDelegates[boosterButtonIndex]);
					}
				}
				
				if (myBonusButtons[boosterButtonIndex] != null)
				{
					if (myBonusButtonsRaycastEnterDelegates[boosterButtonIndex] != null)
					{
						myBonusButtons[boosterButtonIndex].removeOnRaycastEnterDelegate(myBonusButtonsRaycastEnterDelegates[boosterButtonIndex]);
					}
					
					// Hover goes to the bright button, or to the active overlay when there is no
					// bright button, and also to the dark button below.
					myBonusButtons[boosterButtonIndex].addOnRaycastEnterDelegate(bonusButtonsRaycastEnterDelegate);
					myBonusButtonsRaycastEnterDelegates[boosterButtonIndex] = bonusButtonsRaycastEnterDelegate;
				}
				else
				{
					if (myBonusActivesRaycastEnterDelegates[boosterButtonIndex] != null)
					{
						myBonusActives[boosterButtonIndex].removeOnRaycastEnterDelegate(myBonusActivesRaycastEnterDelegates[boosterButtonIndex]);
					}
					
					myBonusActives[boosterButtonIndex].addOnRaycastEnterDelegate(bonusButtonsRaycastEnterDelegate);
					myBonusActivesRaycastEnterDelegates[boosterButtonIndex] = bonusButtonsRaycastEnterDelegate;
				}
				
				if (myBonusButtonsDark[boosterButtonIndex] != null)
				{
					if (myBonusButtonsDarkRaycastEnterDelegates[boosterButtonIndex] != null)
					{
						myBonusButtonsDark[boosterButtonIndex].removeOnRaycastEnterDelegate(myBonusButtonsDarkRaycastEnterDelegates[boosterButtonIndex]);
					}
				
					myBonusButtonsDark[boosterButtonIndex].addOnRaycastEnterDelegate(bonusButtonsRaycastEnterDelegate);
					myBonusButtonsDarkRaycastEnterDelegates[boosterButtonIndex] = bonusButtonsRaycastEnterDelegate;
				}

				if (myBonusButtons[boosterButtonIndex] != null)
				{
					// Clears earlier press listeners so only this slot's current booster handles a
					// press.
					myBonusButtons[boosterButtonIndex].removeAllListeners();
					myBonusButtons[boosterButtonIndex].addListener(bonusCallback);
				}
				
				if (myBonusIcons[boosterButtonIndex] != null)
				{
					// Saves the frame before the mesh is swapped and restores it after, so the
					// icon keeps its bright or dark state.
					int frame = myBonusIcons[boosterButtonIndex].getFrame();
					myBonusIcons[boosterButtonIndex].setMesh(getBonusIcon(boosterName));
					myBonusIcons[boosterButtonIndex].setFrame(frame);
					// Darkens the icon while the tutorial is in darken mode.
					if (TutorialManager.isDarkenMode)
					{
						myBonusIcons[boosterButtonIndex].setDarken();
					}
				}
			}
		}

		//-------------------------------------------------
		private void restartBonusTimer(int index, int timeInMilliseconds)
		{
			// Stops any countdown already running for this slot before a new one starts.
			if (myBonusTimerJobs[index] != null)
			{
				GameContext.gameplayProcessor.Cancel(myBonusTimerJobs[index]);
			}

			if (myBonusTimerBacks[index] != null)
			{
				myBonusTimerBacks[index].setActive(timeInMilliseconds > 0);
			}

			if (myBonusTimers[index] != null)
			{
				// Whole seconds, rounded down. For example, 5500 ms shows "5", and after five
				// ticks "0" is shown and the booster is deactivated.
				int time = timeInMilliseconds / 1000;
				myBonusTimers[index].setText("" + time);

				// Runs every 1000 ms and cancels itself once the count reaches zero.
				myBonusTimerJobs[index] = GameContext.gameplayProcessor.Schedule(1000, delegate
				                                                         {
				                                                         	time--;
				                                                         	if (time >= 0)
				                                                         	{
				                                                         		myBonusTimers[index].setText("" + time);
				                                                         	}
				                                                         	if (time == 0)
				                                                         	{
				                                                         		GameContext.gameplayProcessor.Cancel(myBonusTimerJobs[index]);
				                                                         		setBoosterActive(index, false);
				                                                         	}
				                                                         },
				                                                   "UpdateBoosterTimerJob" + index, true, 0);
			}
		}

		//-------------------------------------------------
		private void restartHorizontalProgressbar()
		{
			// Resets the active slot so that bar 1 claims it. The calls for later slots then see
			// another slot active, so they hide their bars and cancel their jobs. Only bar 1 runs
			// until it finishes and starts bar 2.
			myActiveBonusMultilineProgressbarIndex = 0;
			for (int i = 1; i <= myBoosterTimePairList.Count; i++)
			{
				restartBonusMultilineProgressbar(i);
			}
		}

		//-------------------------------------------------
		private void restartBonusMultilineProgressbar(int index)
		{
			if (myBonusMultilineProgressbars[index] != null)
			{
				// Another bar is running, so this one is hidden and stopped; only one bar fills at
				// a time.
				if (myActiveBonusMultilineProgressbarIndex > 0 && myActiveBonusMultilineProgressbarIndex != index)
				{
					myBonusMultilineProgressbars[index].setActive(false);

					if (myBonusMultilineProgressJobs[index] != null)
					{
						GameContext.gameplayProcessor.Cancel(myBonusMultilineProgressJobs[index]);
						myBonusMultilineProgressJobs[index] = null;
					}

					return;
				}

				myActiveBonusMultilineProgressbarIndex = index;

				myBonusMultilineProgressbars[index].setActive(true);
				// Starts from the minimum width so the bar looks empty.
				myBonusMultilineProgressbars[index].setPartWidth(2, myBonusMultilineProgressbarMinWidth);
				myBonusMultilineProgressbars[index].applyModifications();

				if (myBonusMultilineProgressJobs[index] != null)
				{
					GameContext.gameplayProcessor.Cancel(myBonusMultilineProgressJobs[index]);
				}

				// Wall-clock start and finish times taken from GameTime. For example, if slot 2
				// unlocks 20 s after slot 1, finishTime is startTime + 20.
				float maxWidth = getBonusMultilineProgressbarMaxWidth(index);
				float startTime = GameTime.GetRealtimeSinceStartup(true);
				float finishTime = startTime + getBonusMultilineProgressbarTimeInSeconds(index);
				int index1 = index;
				float currentTime = startTime;

				// Checks progress every 100 ms. The lambda captures startTime, finishTime and
				// currentTime, so changing them in one tick carries over to the next.
				myBonusMultilineProgressJobs[index] = GameContext.gameplayProcessor.Schedule(100, delegate
				{
				                                                                   	float prevTime = currentTime;
				                                                                   	currentTime = GameTime.GetRealtimeSinceStartup(true);

				                                                                   	if (!myIsHorizontalProgressbarEnabled)
				                                                                   	{
				                                                                   		// Moves the whole window forward by the time since
				                                                                   		// the last tick; the fill ratio stays the same while
				                                                                   		// progress is disabled.
				                                                                   		float deltaTime = currentTime - prevTime;
				                                                                   		startTime += deltaTime;
				                                                                   		finishTime += deltaTime;
				                                                                   		return;
				                                                                   	}

				                                                                   	if (myBonusMultilineProgressbars[index1] != null)
				                                                                   	{
				                                                                   		float ratio;
				                                                                   		// A zero duration counts as full at once, which
				                                                                   		// avoids dividing by zero.
				                                                                   		if (NIMathUtils.equal(finishTime - startTime, 0))
				                                                                   		{
				                                                                   			ratio = 1;
				                                                                   		}
				                                                                   		else ratio = (currentTime - startTime) / (finishTime - startTime);

				                                                                   		// For example, 5 s into a 20 s segment on bar 2
				                                                                   		// gives a ratio of 0.25 and a width of 0.25 * 0.29 =
				                                                                   		// 0.0725, which is then raised to the minimum width
				                                                                   		// if smaller.
				                                                                   		float width = Mathf.Clamp(ratio * maxWidth,
				                                                                   			myBonusMultilineProgressbarMinWidth, maxWidth);
				                                                                   		myBonusMultilineProgressbars[index1].setPartWidth(2, width);
				                                                                   		myBonusMultilineProgressbars[index1].applyModifications();

				                                                                   		if (currentTime >= finishTime)
				                                                                   		{
				                                                                   			GameContext.gameplayProcessor.Cancel(myBonusMultilineProgressJobs[index1]);
				                                                                   			myBonusMultilineProgressJobs[index1] = null;
				                                                                   			// Shows the bright button and fires the availability
				                                                                   			// events for this slot.
				                                                                   			setBonusButtonAvailable(index1, true);

				                                                                   			// Starts the next bar while more boosters remain.
				                                                                   			// With 3 boosters, bar 1 starts bar 2 and bar 2
				                                                                   			// starts bar 3; bar 3 ends the chain because 3 <= 2
				                                                                   			// is false.
				                                                                   			if (index1 <= myBoosterTimePairList.Count - 1)
				                                                                   			{
				                                                                   				// Clears the active slot so the next bar can claim
				                                                                   				// it instead of being hidden.
				                                                                   				myActiveBonusMultilineProgressbarIndex = 0;
				                                                                   				restartBonusMultilineProgressbar(index1 + 1);
				                                                                   			}
				                                                                   		}
				                                                                   	}
				}, "BonusProgressJob" + index, true, 0);
			}
		}
			
		//-------------------------------------------------
		private bool isBonusMultilineProgressbarInProgress(int index)
		{
			// True from the time a bar is scheduled until it finishes or is cancelled.
			return myBonusMultilineProgressJobs[index] != null;
		}
			
		//-------------------------------------------------
		private bool isBonusButtonAvailable(NIButtonBaseMesh button)
		{
			// The bright button's resource name tells whether the slot can be used; the dark
			// button does not get this press listener.
			return button.getResName() == str_dpbonusbtn1;
		}
			
		//-------------------------------------------------
		private Str getBonusIcon(Str bonusName)
		{
			// Maps each known booster to one of three icon meshes; any other name gets icobonus0.
			switch (bonusName.String)
			{
				case "booster.gather": return str_icobonus1;
				case "booster.remove.blockers": return str_icobonus0;
				case "booster.upgrade.production": return str_icobonus2;
				case "booster.wood": return str_icobonus0;
				case "booster.stone": return str_icobonus1;
				case "booster.runspeed": return str_icobonus2;
				case "booster.jobspeed": return str_icobonus0;
				case "booster.produce": return str_icobonus0;
			    case "booster.productionspeed": return str_icobonus1;
				case "booster.worker.runspeed": return str_icobonus2;
                case "booster.worker.jobspeed": return str_icobonus0;
                case "booster.worker.add": return str_icobonus1;
			}
			return str_icobonus0;
		}

		//-------------------------------------------------
		private float getBonusMultilineProgressbarTimeInSeconds(int index)
		{
			// timeToEnable values are cumulative milliseconds, so each bar's duration is the gap
			// since the previous unlock. For example, unlocks at 10000, 30000 and 60000 give bars
			// of 10 s, 20 s and 30 s. Slots past the list or above 3 give 0, so they complete on
			// their first tick.
			if (index <= myBoosterTimePairList.Count)
			{
				switch (index)
				{
					case 1: return myBoosterTimePairList[0].timeToEnable / 1000f;
					case 2: return (myBoosterTimePairList[1].timeToEnable - myBoosterTimePairList[0].timeToEnable) / 1000f;
					case 3: return (myBoosterTimePairList[2].timeToEnable - myBoosterTimePairList[1].timeToEnable) / 1000f;
				}
			}
			return 0;
		}
			
		//-------------------------------------------------
		private float getBonusMultilineProgressbarMaxWidth(int index)
		{
			// Full width of part 2 for each bar: 0.9 for the first and 0.29 for the second and
			// third.
			switch (index)
			{
				case 1: return 0.9f;
				case 2: return 0.29f;
				case 3: return 0.29f;
			}
			return 0f;
		}

		//-------------------------------------------------
		public void setCentralBoosterPositions(int boostersCount)
		{
			// Changes only the x position of each slot. With 2 or 3 boosters, slots are 1.23 units
			// apart; one booster sits at 0.43, which is also the middle slot when there are three.
			// Other counts leave positions unchanged.
			switch (boostersCount)
			{
				case 1:
					{
						myBonuses[1].transform.localPosition = ComponentUtils.WithX(myBonuses[1].transform.localPosition, 0.43f);
					};
					break;
				case 2:
					{
						myBonuses[1].transform.localPosition = ComponentUtils.WithX(myBonuses[1].transform.localPosition, -0.02f);
						myBonuses[2].transform.localPosition = ComponentUtils.WithX(myBonuses[2].transform.localPosition, 1.21f);
					};
					break;
				case 3:
					{
						myBonuses[1].transform.localPosition = ComponentUtils.WithX(myBonuses[1].transform.localPosition, -0.8f);
						myBonuses[2].transform.localPosition = ComponentUtils.WithX(myBonuses[2].transform.localPosition, 0.43f);
						myBonuses[3].transform.localPosition = ComponentUtils.WithX(myBonuses[3].transform.localPosition, 1.66f);
					};
					break;
			}
		}
	}

	////=========================================================================================================
	public class RescueTeamChangePlayerWindow : ChangePlayerWindow
	{
		//-------------------------------------------------
		protected override void setConstants()
		{
			// Supplies the names of child objects, window paths, button resources and the item
			// template that the base ChangePlayerWindow uses. Active and inactive profiles use
			// different button resources but the same font style, and player name items are placed
			// with no gap.
			mySlideAreaName = "NISlideAreaNew";
			mySelectPlayerButtonName = "SelectPlayerButton";
			myDeletePlayerButtonName = "DeletePlayerButton";
			myCreatePlayerButtonName = "CreatePlayerButton";
			myDeletePlayerWindowPath = GameSettings.DeletePlayerWindowPath;
			myCreatePlayerWindowPath1 = GameSettings.CreatePlayerWindowPath1;
			myInfoWindowPath = GameSettings.InfoWindowPath();
			myProfileActiveButtonName = Str.create("btn16");
			myProfileNotActiveButtonName = Str.create("btn15");
			myProfileActiveFontStyleName = Str.create("ArialBoldWhite24");
			myProfileNotActiveFontStyleName = Str.create("ArialBoldWhite24");
			myPlayerNameItemTemplatePath = "Data/Windows/PlayerNameItem";
			myPlayerNameItemGap = 0;
		}
	}
}
