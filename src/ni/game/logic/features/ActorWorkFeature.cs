/*
 * Describes a job that needs workers of given roles. loadFromJson reads each actor entry into an
 * ActorData, which holds that actor's role, sequences, dots, its own pre-work actions and its
 * completion feature; the feature groups these by role along with a count per role. canDoActions
 * checks those counts against the worker queue once base checks pass. The getters hand the
 * per-role data, work time, progress-bar settings and target or cannot-queue action lists to the
 * callers that drive the work. On bind, an entity whose mesh animator is a selector gets a
 * repeating highlight job, started at once or after its required paths become passable, and
 * cancelled through an unbind callback.
 */
using UnityEngine;
using ni.animation;
using ni.animation.mesh;
using ni.events;
using ni.game.based;
using ni.game.logic.actions;
using ni.game.logic.workqueue;
using ni.serialization;
using ni.utils.math;
using ni.utils.str;
using System.Collections.Generic;
using ni.game.gameresources.events;
using Tweening;
using Collections;
using EditorEvents;
using Editor;
using App;
using Audio;

namespace ni.game.logic.features
{
	/// <summary>
	/// Configuration for one actor entry of a work feature, built by loadFromJson; the same
	/// instance is shared by every worker slot that the entry's actorsAmount expands into.
	/// </summary>
	public class ActorData
	{
		public Str myActorRole = Str.Empty;
		public Str myActorRunSequence = Str.Empty;
		public StrFunc myActorSequenceDelegate;
		public Str myActorSequenceOnFinish = Str.Empty;
		public Str myInteractionDot = Str.Empty;
		public Str myRotateActorToTargetDot = Str.Empty;
		/// <summary>
		/// -1 is also the value loadFromJson falls back to when orientationCamera is absent.
		/// </summary>
		public int myOrientationCamera = -1;
		public Str myRotateTargetToActorDot = Str.Empty;
		public bool myRotateTargetToActor = false;
		public ActionList<ActionBase> myActionsBeforeWorkWorker;
		public FeatureBase myWorkCompletedWorkerFeature;
		/// <summary>
		/// Filled in by ActorWorkFeature.loadFromJson from the feature's top-level result key, not
		/// from the actor entry, so every actor of one feature carries the same value.
		/// </summary>
		public Str myResult;
		private Str _actorSequence = Str.Empty;
		/// <summary>
		/// When a delegate is set it overrides the stored value on every read; assigning through
		/// the setter only changes the fallback.
		/// </summary>
		public Str myActorSequence
		{
			get
			{
				if(myActorSequenceDelegate != null)
				{
					return myActorSequenceDelegate();
				}
				return _actorSequence;
			}
			set { _actorSequence = value; }
		}

		/// <summary>
		/// Reads one element of the feature's actors array. Missing string keys fall back to
		/// getStr's default, except interactionDot, which defaults to the interaction dot name; the
		/// action list and the worker completion feature stay null when their keys are absent.
		/// </summary>
		public static ActorData loadFromJson(JsonSerializer child)
		{
			ActorData actorData = new ActorData();
			actorData.myActorRole = child.getStr("actor");
			actorData.myActorRunSequence = child.getStr("actorRunSequence");
			actorData.myActorSequence = child.getStr("actorSequence");
			actorData.myActorSequenceOnFinish = child.getStr("actorSequenceOnFinish");
			actorData.myInteractionDot = child.getStr("interactionDot", SystemStrings.str_interaction);
			actorData.myOrientationCamera = child.getInt("orientationCamera", -1);
			actorData.myRotateActorToTargetDot = child.getStr("rotateActorToTargetDot");
			actorData.myRotateTargetToActorDot = child.getStr("rotateTargetToActorDot");
			actorData.myRotateTargetToActor = child.getBool("rotateTargetToActor", false);
			JsonSerializer.Array actionsBeforeWorkWorker = child.getArray("actionsBeforeWorkWorker");
			if(actionsBeforeWorkWorker != null)
			{
				// Created only when the array exists, so a null list means no per-worker actions
				// and doActionsBeforeWorkWorker skips processing.
				actorData.myActionsBeforeWorkWorker = new ActionList<ActionBase>(8);
				for(int j = 0; j < actionsBeforeWorkWorker.size(); j++)
				{
					JsonSerializer subChildAction = actionsBeforeWorkWorker.getItem(j);
					actorData.myActionsBeforeWorkWorker.add(ActionFabric.loadFromJson(subChildAction));
				}
			}

			JsonSerializer feature = child.getObject("workCompletedWorker");
			if(feature != null)
			{
				actorData.myWorkCompletedWorkerFeature = FeatureFabric.loadFromJson(feature);
			}
			return actorData;
		}
	}

	public class ActorWorkFeature : FeatureBase
	{
		public int mySoundCount = 1;
		private readonly ActionList<string> mySoundPathOptions = new ActionList<string>(8);

		private readonly ActionList<ActionBase> myActionsBeforeWorkTarget = new ActionList<ActionBase>(8);
		private readonly ActionList<ActionBase> myCannotQueueActions = new ActionList<ActionBase>(8);

		public Str myProgressBarResource = SystemStrings.str_unitWorkProgressBarControl;
		private bool myShowPopup = true;
		public bool searchPathToDot = true;
		private readonly List<Str> myActorRoles = new List<Str>();
		/// <summary>
		/// Required workers per role; filled together with myActorRoles and myActorsData in
		/// loadFromJson.
		/// </summary>
		private readonly Dictionary<Str, int> myActorCounts = new Dictionary<Str, int>();
		/// <summary>
		/// Per role, one list entry per required worker: a role with actorsAmount 3 holds the same
		/// ActorData three times, so getActorData can index by worker number.
		/// </summary>
		private readonly Dictionary<Str, List<ActorData>> myActorsData = new Dictionary<Str, List<ActorData>>();

		private string mySoundPath;
		public StrFunc mySoundPathDelegate;

		public Str mySoundLabel;
		public int mySoundDelayBetweenSounds;
		public bool mySoundDuringAction;


		private FeatureBase myWorkCompletedFeature;
		private FeatureBase myReturnedToBaseFeature;
		private bool myShowProgressBar;
		private bool myProgressBarOverTarget;
		private bool myBlockUnbind;

		public int myWorkTime;
		public Str myWorkTimeVarName;
		/// <summary>
		/// Sum of actorsAmount over every actor entry across all roles.
		/// </summary>
		private int totalWorkersAmount;

		/// <summary>
		/// Resolution order is the delegate first, then a random pick from randomSoundPathOptions,
		/// then the single playSound path; the setter only changes that last fallback.
		/// </summary>
		public string soundPath
		{
			get
			{
				if(mySoundPathDelegate != null)
				{
					return mySoundPathDelegate().ToString();
				}
				if(mySoundPathOptions.size() > 0)
				{
					// Picks again on each read, so two reads may return different paths.
					int i = NIMathUtils.randomNormal(0, mySoundPathOptions.size());
					return mySoundPathOptions.get(i);
				}
				else
				{
					return mySoundPath;
				}
			}
			set { mySoundPath = value; }
		}

		public override void loadFromJson(JsonSerializer json)
		{
			base.loadFromJson(json);

			// workTime may be a number or a "$"-prefixed variable name; a value such as "$x"
			// stores x as the variable name and leaves myWorkTime at 0, so getWorkTime reads the
			// variable at call time.
			string workTime = json.getString("workTime", "");
			if(workTime.StartsWith("$"))
			{
				myWorkTimeVarName = Str.create(workTime.Substring(1));
			}
			else
			{
				// Non-variable values are read again as an int, with 0 when absent.
				myWorkTime = json.getInt("workTime", 0);
			}
			JsonSerializer.Array actors = json.getArray("actors");
			if(actors != null)
			{
				for(int i = 0; i < actors.size(); i++)
				{
					JsonSerializer actorChild = actors.getItem(i);
					ActorData actorData = ActorData.loadFromJson(actorChild);
					// Defaults to 1, so an entry without actorsAmount asks for a single worker.
					int actorsAmount = actorChild.getInt("actorsAmount", 1);
					actorData.myResult = json.getStr("result", Str.Empty);
					// Several entries may share a role; the list and count are created on the
					// first entry, and later entries append to the list and add to the count.
					if(!myActorsData.ContainsKey(actorData.myActorRole))
					{
						myActorsData.Add(actorData.myActorRole, new List<ActorData>());
						myActorCounts.Add(actorData.myActorRole, 0);
					}

					// For example, a role-A entry with actorsAmount 2 after an earlier role-A
					// entry of 1 gives a list [first, second, second] and a count of 3.
					for(int j = 0; j < actorsAmount; j++)
					{
						myActorsData[actorData.myActorRole].Add(actorData);
					}

					// Keeps roles in first-seen order without duplicates; canDoActions iterates
					// this list.
					if(!myActorRoles.Contains(actorData.myActorRole))
					{
						myActorRoles.Add(actorData.myActorRole);
					}

					myActorCounts[actorData.myActorRole] += actorsAmount;
					totalWorkersAmount += actorsAmount;
				}
			}

			JsonSerializer.Array actionsBeforeWorkTarget = json.getArray("actionsBeforeWorkTarget");
			if(actionsBeforeWorkTarget != null)
			{
				for(int j = 0; j < actionsBeforeWorkTarget.size(); j++)
				{
					JsonSerializer subChildAction = actionsBeforeWorkTarget.getItem(j);
					myActionsBeforeWorkTarget.add(ActionFabric.loadFromJson(subChildAction));
				}
			}
			// The array variable is reused for cannotQueueActions and later for
			// randomSoundPathOptions.
			actionsBeforeWorkTarget = json.getArray("cannotQueueActions");
			if(actionsBeforeWorkTarget != null)
			{
				for(int j = 0; j < actionsBeforeWorkTarget.size(); j++)
				{
					JsonSerializer subChildAction = actionsBeforeWorkTarget.getItem(j);
					myCannotQueueActions.add(ActionFabric.loadFromJson(subChildAction));
				}
			}

			// Stored inverted, so the progress bar shows unless hideProgressBar is true.
			myShowProgressBar = !json.getBool("hideProgressBar", false);
			myProgressBarOverTarget = json.getBool("progressBarOverTarget", false);
			myProgressBarResource = json.getStr("progressBarResource", SystemStrings.str_unitWorkProgressBarControl);
			myShowPopup = json.getBool("showPopup", true);

			JsonSerializer feature = json.getObject("workCompleted");
			if(feature != null)
			{
				myWorkCompletedFeature = FeatureFabric.loadFromJson(feature);
			}
			feature = json.getObject("returnedToBase");
			if(feature != null)
			{
				myReturnedToBaseFeature = FeatureFabric.loadFromJson(feature);
			}
			mySoundLabel = json.getStr("soundLabel", Str.create("loopSound"));
			mySoundPath = json.getString("playSound", "");
			actionsBeforeWorkTarget = json.getArray("randomSoundPathOptions");
			if(actionsBeforeWorkTarget != null)
			{
				for(int i = 0; i < actionsBeforeWorkTarget.size(); i++)
				{
					JsonSerializer child = actionsBeforeWorkTarget.getItem(i);
					// Each option contributes its playSound string, or an empty string when that
					// key is missing.
					mySoundPathOptions.add(child.getString("playSound", ""));
				}
			}

			mySoundDelayBetweenSounds = json.getInt("soundDelayBetween", 0);
			mySoundCount = json.getInt("soundCount", 1);
			mySoundDuringAction = json.getBool("soundDuringWork", false);

			myBlockUnbind = json.getBool("blockUnbind", false);

			searchPathToDot = json.getBool("searchPathToDot", true);
		}

		public bool isUnbindBlocked()
		{
			return myBlockUnbind;
		}
		/// <summary>
		/// Collects matches from the work-completed and returned-to-base features first, then from
		/// this feature's own actions, pre-work target actions and cannot-queue actions, in that
		/// order; per-worker actions and worker completion features in ActorData are not searched.
		/// </summary>
		public override List<ActionBase> getActionsByType(Str actionType)
		{
			List<ActionBase> actionsByType = new List<ActionBase>();
			if(myWorkCompletedFeature != null)
			{
				actionsByType.AddRange(myWorkCompletedFeature.getActionsByType(actionType));
			}
			if(myReturnedToBaseFeature != null)
			{
				actionsByType.AddRange(myReturnedToBaseFeature.getActionsByType(actionType));
			}
			for(int j = 0; j < myActions.size(); j++)
			{
				if(myActions.get(j).getType() == actionType)
				{
					actionsByType.Add(myActions.get(j));
				}
			}
			for(int j = 0; j < myActionsBeforeWorkTarget.size(); j++)
			{
				if(myActionsBeforeWorkTarget.get(j).getType() == actionType)
				{
					actionsByType.Add(myActionsBeforeWorkTarget.get(j));
				}
			}
			for(int j = 0; j < myCannotQueueActions.size(); j++)
			{
				if(myCannotQueueActions.get(j).getType() == actionType)
				{
					actionsByType.Add(myCannotQueueActions.get(j));
				}
			}
			return actionsByType;
		}

		/// <summary>
		/// A variable name set at load takes precedence, and its value is fetched from the logic
		/// manager on each call, so it follows runtime changes.
		/// </summary>
		public int getWorkTime()
		{
			if(!Str.isNullOrEmpty(myWorkTimeVarName))
			{
				return GameContext.logicManager.getVariableValueAsInt(myWorkTimeVarName);
			}
			return myWorkTime;
		}

		/// <summary>
		/// Uses the first ActorData of the role; the dictionary lookup throws KeyNotFoundException
		/// for a role the feature does not define.
		/// </summary>
		public FeatureBase getWorkCompletedWorkerFeature(Str actorRole)
		{
			return getActorData(actorRole).myWorkCompletedWorkerFeature;
		}

		public FeatureBase getWorkCompletedFeature()
		{
			return myWorkCompletedFeature;
		}
		public FeatureBase getReturnedToBaseFeature()
		{
			return myReturnedToBaseFeature;
		}
		/// <summary>
		/// Returns the first pre-work target action of the type, or null when none matches.
		/// </summary>
		public ActionBase getActionBeforeWorkTargetByType(Str actionType)
		{
			for(int j = 0; j < myActionsBeforeWorkTarget.size(); j++)
			{
				if(myActionsBeforeWorkTarget.get(j).getType() == actionType)
				{
					return myActionsBeforeWorkTarget.get(j);
				}
			}
			return null;
		}

		public bool isProgressBarVisible()
		{
			return myShowProgressBar;
		}

		public bool isPopupVisible()
		{
			return myShowPopup;
		}

		/// <summary>
		/// Skips everything, including base binding, while the current level number is below the
		/// feature's minimum level.
		/// </summary>
		public override void bind(ForwardingEntity entity)
		{
			if(getMinLevel() > LevelObject.getLevelObject().getLevelNum())
			{
				return;
			}

			EntityBindings componentQbTDC = entity.GetComponent<EntityBindings>(EntityBindings.index);

			Str bindingKey = componentQbTDC.myGameObjectDescriptor.getBindingKey();

			// The indicator is only overwritten when descriptor data exists for the entity's
			// binding key.
			GameObjectDescriptorData data = GameContext.gameObjectDescriptorManager.getGameObjectDescriptorData(bindingKey);
			if(data != null)
			{
				myIndicator = data.Indicator;
			}
			base.bind(entity);

			MeshAnimator entityMeshAnimator = entity.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index).Animator();
			Str name = entityMeshAnimator.getName();
			// Only selector mesh animators get the highlight refresh; other entities are bound
			// with no extra work.
			if(name == SystemStrings.str_selectorMAName || name == SystemStrings.str_selectorSmallMAName)
			{
				ActionCallback unbindSpots;
				ScheduledJob job = null;
				// Local function, so the scheduled job and the event listener share the same
				// captured entity and animator.
				void updateSelector() => updateHighlight(entity, entityMeshAnimator, SystemStrings.str_idle0, SystemStrings.str_idle2);
				IListenerHolder selectorUpdateListener = null;
				// When some required path is blocked, scheduling waits for a SpotUnblocked or
				// registerWorkerRole event after which all paths are passable; the listener then
				// removes itself so the job is scheduled once.
				if(!WorkerBaseFeature.isAllRequiredPathsPassable(entity, this))
				{
					selectorUpdateListener = GameContext.eventRouter.registerListener<ActionEvent>(evt =>
					{
						if(evt.ACTION.Equals("SpotUnblocked") || evt.ACTION.Equals("registerWorkerRole"))
						{
							if(WorkerBaseFeature.isAllRequiredPathsPassable(entity, this))
							{
								// Assigning the captured job lets the unbind callback cancel a job
								// that was started later from this listener.
								job = GameContext.gameplayProcessor.Schedule(250, updateSelector, "updateSelectorSequence", true);
								if(selectorUpdateListener != null)
								{
									selectorUpdateListener.unlisten();
								}
							}
						}
					});
				}
				else
				{
					job = GameContext.gameplayProcessor.Schedule(250, updateSelector, "updateSelectorSequence", true);
				}
				// The callback reads the captured variables at unbind time, so it stops a listener
				// still waiting and cancels whatever job has been scheduled by then.
				unbindSpots = () => {
					if(selectorUpdateListener != null)
					{
						selectorUpdateListener.unlisten();
					}
					GameContext.gameplayProcessor.Cancel(job);
				};
				componentQbTDC.AddUnbind(this, unbindSpots);
			}
		}

		/// <summary>
		/// Fires CantDoActionsEvent when the feature has no actions of its own, but still runs base
		/// processing afterwards.
		/// </summary>
		public override void doActions(ForwardingEntity entity, ActionCallback completed = null)
		{
			if(myActions.size() == 0)
			{
				GameContext.eventRouter.fireEvent(new CantDoActionsEvent(null));
			}
			base.doActions(entity, completed);
		}

		/// <summary>
		/// Outside simulation, each role's required count must not exceed that role's free workers;
		/// in simulation mode it is compared with total minus locked workers instead. For example,
		/// needing 2 of a role with 3 total and 2 locked fails in simulation, since only 1 remains.
		/// </summary>
		public override bool canDoActions(Entity entity = null)
		{
			if(base.canDoActions(entity))
			{
				if(!GameContext.getSimulationMode())
				{
					for(int i = 0; i < myActorRoles.Count; i++)
					{
						if(myActorCounts[myActorRoles[i]] > UnitWorkQueue.getFreeWorkersCount(myActorRoles[i]))
						{
							return false;
						}
					}
				}
				else
				{
					for(int i = 0; i < myActorRoles.Count; i++)
					{
						if(myActorCounts[myActorRoles[i]] > (UnitWorkQueue.getTotalWorkersCount(myActorRoles[i]) - UnitWorkQueue.getWorkersLockedCount(myActorRoles[i])))
						{
							return false;
						}
					}
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Runs the per-worker actions of the role's first ActorData with an empty completion
		/// callback; an unknown role throws from the dictionary lookup.
		/// </summary>
		public void doActionsBeforeWorkWorker(ForwardingEntity entity, Str actorRole)
		{
			ActionList<ActionBase> actionsBeforeWorkWorker = getActorData(actorRole).myActionsBeforeWorkWorker;
			if(actionsBeforeWorkWorker != null)
			{
				ActionBase.processAllActions(this, actionsBeforeWorkWorker, entity, () => { });
			}
		}

		/// <summary>
		/// A null callback is replaced by an empty one before the target actions are processed.
		/// </summary>
		public void doActionsBeforeWorkTarget(ForwardingEntity entity, ActionCallback complete = null)
		{
			if(complete == null)
			{
				complete = () =>
						   {

						   };
			}
			ActionBase.processAllActions(this, myActionsBeforeWorkTarget, entity, complete);
		}
		public void doActionsWhenCannotQueueForFork(ForwardingEntity entity)
		{
			ActionBase.processAllActions(this, myCannotQueueActions, entity, () => { });
		}

		/// <summary>
		/// actorNumber indexes the role's expanded list, so for a role loaded with count n the
		/// valid values run from 0 to n - 1.
		/// </summary>
		public ActorData getActorData(Str actorRole, int actorNumber = 0)
		{
			return myActorsData[actorRole][actorNumber];
		}
		public int getWorkersAmount(Str key)
		{
			return myActorCounts[key];
		}
		public int getTotalActorsCount()
		{
			return totalWorkersAmount;
		}
		/// <summary>
		/// These getters return the live list and dictionaries, not copies, so a caller that
		/// modifies them changes this feature's state.
		/// </summary>
		public List<Str> getActorRoles()
		{
			return myActorRoles;
		}
		public Dictionary<Str, int> getActorCounts()
		{
			return myActorCounts;
		}
		public Dictionary<Str, List<ActorData>> getActorsData()
		{
			return myActorsData;
		}
		public bool isProgressBarOverTarget()
		{
			return myProgressBarOverTarget;
		}
		public Str getProgressBarResourceName()
		{
			return myProgressBarResource;
		}
	}
}
