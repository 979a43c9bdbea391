/*
 * Keeps a static list of achievements and a per-gameplay-mode store of progress counters.
 * loadConfig creates a private LogicManager holding a userprofile.<name> mirror of each game
 * variable, each fed by a ListenerHolder, and then reads the achievement definitions. Achievements
 * with levelNum 0 trigger on the mirrors, the others on the game's own LogicManager. reset loads
 * counters and completed flags from the user profile, startListen and stopListen switch the
 * triggers, and save writes everything back on a scheduled job. Newly completed achievements wait
 * in a queue for display.
 */
using System.Collections.Generic;
using Hooks;
using ni.events;
using ni.game.gameresources.events;
using ni.game.logic;
using ni.game.logic.workqueue;
using ni.serialization;
using ni.utils.calc;
using ni.utils.math;
using ni.utils.str;
using Tweening;

namespace ni.game.achievements
{
	public class AchieveManager
	{
		private static IListenerHolder myRefundCostListenerHolder;

		/// <summary>
		/// Logs an error and returns null when the queue is empty, so callers check
		/// isShowQueueEmpty first.
		/// </summary>
		public static Achieve getAchieveToShow()
		{
			if (showAchievesQueue.Count > 0)
			{
				return showAchievesQueue.Dequeue();
			}
			GameContext.getLogger(LogLevel.error)?.log("red", "Queue to show is empty!");
			return null;
		}

		public static bool isShowQueueEmpty()
		{
			return showAchievesQueue.Count == 0;
		}

		public static void loadConfig(string currGameplayMode)
		{
			myHolders.Clear();

			myLogicManager = new LogicManager();
			myAchievements = new List<Achieve>();

			// One mirror is made per variable present in the game's LogicManager at this moment,
			// so that manager's variables must already be registered.
			List<CalcVarBase> variables = GameContext.logicManager.getVariables();

			foreach (var variable in variables)
			{
				Str variableUserProfile = Str.create("userprofile." + variable.getName().String);

				// Example: mode story and variable gold read the profile float
				// story_userprofile.gold.
				myLogicManager.addVariableFloat(variableUserProfile, Str.Empty, GameContext.userProfile.getFloat(currGameplayMode + "_" + variableUserProfile), "");
				myHolders.Add(new ListenerHolder(variable, myLogicManager.tryGetVariable(variableUserProfile)));
			}

			if (GameSettings.AchievesAllowed)
			{
				// The asset file path is tried first; the Config/Achievements resource is used
				// only when that yields null.
				JsonSerializer serializer = JsonSerializer.create(strConfigAchievements, true);
				if (serializer == null)
				{
					serializer = JsonSerializer.createFromTextFile(achievementsShortPath, false);
				}
				if (serializer != null)
				{
					JsonSerializer.Array achievements = serializer.getArray("achievements");
					if (achievements != null)
					{
						for (int i = 0; i < achievements.size(); i++)
						{
							JsonSerializer subSerializer = achievements.getItem(i);

							Achieve achieve;

							// This choice decides what the trigger watches: accumulated profile
							// counters for global achievements, or live level variables for
							// level-bound ones.
							if (subSerializer.getInt("levelNum", 0) == 0)
							{
								achieve = new Achieve(myLogicManager);
							}
							else
							{
								achieve = new Achieve(GameContext.logicManager);
							}

							achieve.unSerialize(subSerializer);

							myAchievements.Add(achieve);
						}
					}
				}
			}
		}

		public static int getAchievesCount()
		{
			return myAchievements.Count;
		}

		public static int getCompletedAchievesCount()
		{
			int count = 0;

			for (int i = 0; i < myAchievements.Count; i++)
			{
				if (myAchievements[i].getCompleted())
				{
					count++;
				}
			}

			return count;
		}

		public static Achieve getAchieve(int achieveId)
		{
			for (int i = 0; i < myAchievements.Count; i++)
			{
				if (myAchievements[i].getId() == achieveId)
				{
					return myAchievements[i];
				}
			}

			return null;
		}

		public static void reset(string currGameplayMode)
		{
			for (int i = 0; i < myHolders.Count; i++)
			{
				myHolders[i]._reset(currGameplayMode);
			}

			for (int i = 0; i < myAchievements.Count; i++)
			{
				// Example: mode story and id 5 read the flag story_ACHIEVE_COMPLETED_5.
				myAchievements[i].setCompleted(GameContext.userProfile.hasFlagValue(currGameplayMode + "_" + "ACHIEVE_COMPLETED_" + myAchievements[i].getId()));
			}
		}

		public static void setAchieveCompleted(int achieveId, bool isCompleted)
		{
			for (int i = 0; i < myAchievements.Count; i++)
			{
				Achieve achieve = myAchievements[i];
				if (achieve.getId() == achieveId)
				{
					achieve.setCompleted(isCompleted);

					// Only completion queues the achievement and fires a showAchieveWindow
					// ActionEvent; clearing the flag shows nothing.
					if (isCompleted)
					{
						showAchievesQueue.Enqueue(achieve);
						GameContext.eventRouter.fireEvent(new ActionEvent("showAchieveWindow", null));
					}
					break;
				}
			}
		}

		public static void reduceAchieveCounter(Str str, float value)
		{
			// Example: the resource wood targets userprofile.global.wood.incremented.counter, the
			// mirror of the counter that GameResource creates, and lowers it by the refunded
			// amount.
			Str valueName = Str.create("userprofile.global." + str + ".incremented.counter");

			for (int i = 0; i < myHolders.Count; i++)
			{
				ListenerHolder h = myHolders[i];
				if (h.myDestVar.getName() == valueName)
					h.myDestVar.dec(value);
			}
		}

		public static void startListen(int levelNum)
		{
			for (int i = 0; i < myAchievements.Count; i++)
			{
				if(myAchievements[i].isBlockedByLevelNum(levelNum))
					continue;

				if (myAchievements[i].getCompleted())
					continue;

				myAchievements[i].startListen();
			}

			// The refund listener is registered once and kept until stopListen, so a refund takes
			// back the counter progress of the resources it returns.
			if (myRefundCostListenerHolder == null)
			{
				myRefundCostListenerHolder = GameContext.eventRouter.registerListener<RefundCostEvent>((evt) => {
					for (int i=0;i< evt.RESOURCES.Count;++i)
                    {
						var r = evt.RESOURCES[i];
						AchieveManager.reduceAchieveCounter(r.getName(), r.getValue().asFloat());
					}
				});
			}
		}

		public static void stopListen()
		{
			for (int i = 0; i < myAchievements.Count; i++)
			{
				myAchievements[i].stopListen();
			}

			if (myRefundCostListenerHolder != null)
			{
				myRefundCostListenerHolder.unlisten();
				myRefundCostListenerHolder = null;
			}
		}

		public static void save(string currGameplayMode)
		{
			GameContext.asyncProcessor.ScheduleJob(0, () => { _save(currGameplayMode); }, "AchieveManager._save", false, 0);
		}
		
		private static void _save(string currGameplayMode)
		{
			List<CalcVarBase> variables = myLogicManager.getVariables();

			for (int i = 0; i < variables.Count; i++)
			{
				CalcVarBase variable = variables[i];
				float value = variable.getValue().asFloat();
				// Counters at zero are skipped, which leaves any value stored earlier under that
				// key unchanged.
				if (value != 0)
				{
					GameContext.userProfile.setFloat(currGameplayMode + "_" + variable.getName(), value);
				}
			}

			for (int i = 0; i < myAchievements.Count; i++)
			{
				Achieve achieve = myAchievements[i];

				// Only completed achievements are written here; nothing in this method clears a
				// stored flag.
				if (achieve.getCompleted())
				{
					GameContext.userProfile.putBoolValue(currGameplayMode + "_" + "ACHIEVE_COMPLETED_" + achieve.getId(), true);
				}
			}
		}
		
		private static readonly string strConfigAchievements = "Assets/DontCommit/Resources/Common/Config/Achievements.txt";
		private static readonly Str achievementsShortPath = Str.create("Config/Achievements");

		private static LogicManager myLogicManager = new LogicManager();
		private static List<Achieve> myAchievements = new List<Achieve>();
		private static List<ListenerHolder> myHolders = new List<ListenerHolder>();

		private static Queue<Achieve> showAchievesQueue = new Queue<Achieve>();

		/// <summary>
		/// Copies only positive changes of a game variable into its mirror. Example: a change from
		/// 10 to 15 adds 5, and a change from 15 to 12 adds nothing. The hook handler removes the
		/// value listener from the source variable.
		/// </summary>
		public class ListenerHolder : DestroyableHook
		{
			public ListenerHolder(CalcVarBase srcVar, CalcVarBase destVar) : base(null)
			{
				myDestVar = destVar;
				myId = srcVar.addValueListener(setValueListener);

				addHandler(delegate { srcVar.removeValueListener(myId); });
			}

			public void setValueListener(CalcVarBase calcVar, float oldValue, float newValue)
			{
				float delta = newValue - oldValue;
				if (delta > 0)
				{
					myDestVar.inc(delta);
				}
			}

			/// <summary>
			/// Reads the same key that _save writes: the mode, an underscore, then the mirror's
			/// name.
			/// </summary>
			public void _reset(string currGameplayMode)
			{
				float value = GameContext.userProfile.getFloat(currGameplayMode + "_" + myDestVar.getName());
				myDestVar.setValue(value);
			}

			public CalcVarBase myDestVar;

			private ulong myId;
		}
	}
}
