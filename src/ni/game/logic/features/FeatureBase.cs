/*
 * Drives one configurable gameplay feature: loadFromJson reads its name, texts, cost strings and
 * action list, and bind then turns each entry of the JSON "conditions" array into live triggers on
 * an entity (click, hover, timer, path, profile and resource checks). The conditions from one bind
 * share a ConditionBlock, so whichever trigger fires checks all of them before doActions runs the
 * action list. Each trigger registers a cleanup callback through EntityBindings.AddUnbind, and
 * these callbacks mark the blackboard with the unbind key. Per-entity timer state lives on the
 * blackboard as a map from feature id to TimerTween, and progress bars are stored there under a
 * per-feature key. loadFromJson must run before bind or getTime, because both reread the stored
 * JSON.
 */
using System;
using System.Collections.Generic;

using App;
using Audio;
using Collections;
using Editor;
using EditorEvents;
using Tweening;

using ni.algo.graph;
using ni.animation;
using ni.animation.mesh;
using ni.events;
using ni.game.based;
using ni.game.gameresources.events;
using ni.game.logic.actions;
using ni.game.logic.workqueue;
using ni.game.spots;
using ni.serialization;
using ni.ui;
using ni.utils;
using ni.utils.calc;
using ni.utils.math;
using ni.utils.str;

using UnityEngine;

namespace ni.game.logic.features {
	public class FeatureBase {
		/// <summary>
		/// Taken from the static counter when the instance is created, so the first feature gets 0
		/// and the next gets 1. It keys this feature's TimerTween in the blackboard map and is part
		/// of the progress bar key.
		/// </summary>
		protected readonly int myId = _idGenerator++;
		protected static int _idGenerator = 0;

		/// <summary>
		/// Kept after loading because bind and getTime read the "conditions" array from it again.
		/// </summary>
		protected JsonSerializer myFeatureJson;

		protected Str myRole;
		/// <summary>
		/// Blackboard key for this feature's progress bar, set in loadFromJson as "workProgressBar"
		/// plus the id, e.g. id 3 gives "workProgressBar3".
		/// </summary>
		protected Str myStrWorkProgressBar = Str.Empty;
		protected readonly ActionList<ActionBase> myActions = new ActionList<ActionBase>(8);
		/// <summary>
		/// Name/amount pairs that canDoActions checks and spendCost and refundCost apply; refilled
		/// from a level string by updateCostFromVar.
		/// </summary>
		private readonly List<CalcVarBase> myCost = new List<CalcVarBase>();
		/// <summary>
		/// Checked only by isEnoughSpecialValues; spendCost and refundCost do not touch this list.
		/// </summary>
		private readonly List<CalcVarBase> mySpecialCost = new List<CalcVarBase>();
		protected Str myCostVarName = Str.Empty;
		protected Str myDefaultCostStr = Str.Empty;
		protected Str mySpecialCostStr = Str.Empty;
		private Str myDefaultDescription = Str.Empty;
		private Str myDescriptionVar = Str.Empty;

		private Str myName;

		private bool mySync;

		//indicator is object that will be show for player near with target/features/buildings which will say that now available picking work
		public Str myIndicator;
		/// <summary>
		/// Decides in setupIndicator whether the indicator is re-evaluated; getIndicatorMA
		/// overwrites it with notUpdated for the red and green indicators.
		/// </summary>
		protected Str myIndicatorType;

		private Str mySwitchVar;
		private Str myRepeatsVar;
		private Str myButtonBlockedDescription;

		private Str myDescription;
		private Str mySpecialDescription;
		private string myPresentationName;
		private Str myIconName;

		//timer
		private bool myTimerRepeatable;
		protected Str myTimerProgressBarCondition = Str.Empty;
		public Str myTimerProgressBarType = Str.Empty;
		public Str myTimerProgressBarResName = Str.Empty;
		/// <summary>
		/// Passed to each TimerTween when createTimerTween builds it.
		/// </summary>
		protected float myTimerCoeff = 1.0F;
		/// <summary>
		/// Base timer duration, filled by getTimeFromCondition during bind.
		/// </summary>
		private float myTime;
		/// <summary>
		/// Spread around myTime used by getTimeForTimerTween; zero means a fixed duration.
		/// </summary>
		private int myDeltaTime;
		/// <summary>
		/// When set, getTime reads this logic variable every call instead of using myTime.
		/// </summary>
		private Str myTimeVarName;

		/// <summary>
		/// Blackboard key holding a map from feature id to TimerTween; the one map is shared by
		/// every feature bound to the entity.
		/// </summary>
		private static readonly Str str_feature_timerTween = Str.create("feature_timerTween");
		/// <summary>
		/// Blackboard key for the hover cleanup delegate of a hover progress bar; it is one slot
		/// per entity, so a later set replaces an earlier delegate.
		/// </summary>
		private static readonly Str str_removeProgressBarDelegate = Str.create("removeProgressBarDelegate");
		/// <summary>
		/// Built in loadFromJson as the name plus ".unbinded"; the unbind callbacks set it on the
		/// blackboard and bind removes it at the end.
		/// </summary>
		protected Str myUnbindKey;

		public Str unbindKey => myUnbindKey;

		private int myMinLevel;

		public bool Sync => mySync;

		/// <summary>
		/// Receives the result of checking all conditions; in click handling its return value
		/// replaces that result.
		/// </summary>
		public delegate bool FeatureHookDelegate(Entity entity, FeatureBase feature, bool allConditionsCheckState);

		/// <summary>
		/// Static, so one hook applies to the click handling of every feature.
		/// </summary>
		public static FeatureHookDelegate myClickConditionHook;

		/// <summary>
		/// Applied by getCost to the stored cost list, whose result is used for checking, spending
		/// and refunding.
		/// </summary>
		public delegate List<CalcVarBase> CostFilterDelegate(List<CalcVarBase> baseCost);

		private bool myRepeatableInMenu;
		public CostFilterDelegate myCostFilterDelegate;

		public int id => myId;

		public float timerCoeff {
			get => myTimerCoeff;
			set => myTimerCoeff = value;
		}

		public float time {
			get => myTime;

			set => myTime = value;
		}

		public bool repeatableInMenu => myRepeatableInMenu;

		public static readonly Str str_progressBarTypeDigits = Str.create("digits");

		/// <summary>
		/// Reads all settings from the feature JSON and keeps the JSON for bind. Actions are
		/// created by ActionFabric in array order and run in that order by doActions.
		/// </summary>
		public virtual void loadFromJson(JsonSerializer featureJson) {
			myStrWorkProgressBar = Str.create("workProgressBar" + myId);
			myFeatureJson = featureJson;

			myName = myFeatureJson.getStr("name");
			// E.g. name "mine" gives the key "mine.unbinded".
			myUnbindKey = Str.create(getName() + ".unbinded");

			myIndicator = myFeatureJson.getStr("indicator");
			myIndicatorType = myFeatureJson.getStr("indicatorType", SystemStrings.str_default);
			myDefaultDescription = myFeatureJson.getStr("description");
			myPresentationName = myFeatureJson.getString("presentationName", "");
			myRole = myFeatureJson.getStr("role");
			myIconName = myFeatureJson.getStr("iconName");
			mySwitchVar = myFeatureJson.getStr("switchvar");
			myRepeatsVar = myFeatureJson.getStr("repeatsvar");
			myButtonBlockedDescription = myFeatureJson.getStr("buttonBlockedDescription");
			myMinLevel = myFeatureJson.getInt("minLevel", 0);
			myRepeatableInMenu = myFeatureJson.getBool("repeatableInMenu", false);
			mySync = myFeatureJson.getBool("sync", false);

			JsonSerializer.Array actionsArray = myFeatureJson.getArray("actions");

			if (actionsArray != null) {
				for (int i = 0; i < actionsArray.size(); i++) {
					JsonSerializer actionJson = actionsArray.getItem(i);
					myActions.add(ActionFabric.loadFromJson(actionJson));
				}
			}

			mySpecialDescription = myFeatureJson.getStr("specialDescription");
			myDescriptionVar = myFeatureJson.getStr("descriptionVar");
			myCostVarName = myFeatureJson.getStr("costVar");
			myDefaultCostStr = myFeatureJson.getStr("cost");
			mySpecialCostStr = myFeatureJson.getStr("specialCost");

			// myDescription is set only from a non-empty description, so without one it stays null
			// until setDescription or updateDescriptionFromVar.
			if (!Str.isNullOrEmpty(myDefaultDescription)) {
				myDescription = myDefaultDescription;
			}

			// The format is "name=amount" pairs joined by ';', e.g. "gold=10;wood=2.5" gives gold
			// 10 and wood 2.5. Each item needs a '=' so that costParam[1] exists.
			if (!Str.isNullOrEmpty(myDefaultCostStr)) {
				foreach (var item in myDefaultCostStr.split(';')) {
					var costParam = item.split('=');
					myCost.Add(new CalcVarFloat(costParam[0], NIMathUtils.ParseToFloat(costParam[1].ToString()), 0f, ""));
				}
			}

			// Same "name=amount;..." format as the default cost.
			if (!Str.isNullOrEmpty(mySpecialCostStr))
				foreach (var item in mySpecialCostStr.split(';')) {
					var costParam = item.split('=');
					mySpecialCost.Add(new CalcVarFloat(costParam[0], NIMathUtils.ParseToFloat(costParam[1].ToString()), 0f, ""));
				}
		}

		/// <summary>
		/// Returns false when any ';' item is empty, splits into fewer than two parts on splitter,
		/// or has a key containing '+' or '='. E.g. "gold=5" with '=' passes and "gold" fails; null
		/// or empty input returns true. Items are always split on ';', whatever splitter is.
		/// </summary>
		private bool isValidJson(Str strFromJson, char splitter) {
			if (!Str.isNullOrEmpty(strFromJson))
				foreach (var str in strFromJson.split(';')) {
					if (Str.isNullOrEmpty(str)) {
						return false;
					}

					var parts = str.split(splitter);
					if (parts.Length < 2 || parts[0].ToString().Contains("+") || parts[0].ToString().Contains("=")) {
						return false;
					}
				}

			return true;
		}

		public int getMinLevel() {
			return myMinLevel;
		}

		public bool checkSwitchVar() {
			return LogicHelper.checkSwitchVar(mySwitchVar);
		}

		public bool checkRepeatsVar() {
			return LogicHelper.checkRepeatsVar(myRepeatsVar);
		}

		public Str getSwitchVar() {
			return mySwitchVar;
		}

		public void setSwitchVar(Str newValue)
		{
			mySwitchVar = newValue;
		}

		public Str getButtonBlockedDescription() {
			return myButtonBlockedDescription;
		}

		public string getIndicator() {
			return myIndicator.String;
		}

		public Str getIndicatorType() {
			return myIndicatorType;
		}

		public Str getDescription() {
			return myDescription;
		}

		public Str getSpecialDescription() {
			return mySpecialDescription;
		}

		public void setDescription(Str description) {
			this.myDescription = description;
		}

		public void setDescription(string description) {
			this.myDescription = Str.create(description);
		}

		public string getPresentationName() {
			return myPresentationName;
		}

		public Str getIconName() {
			return myIconName;
		}

		public void setTimerCoeff(float coeff) {
			myTimerCoeff = coeff;
		}

		public Str getName() {
			return myName;
		}

		/// <summary>
		/// Resolves the timer duration in order: the stored time variable, then a non-zero myTime,
		/// then the first usable timer condition in the JSON. For such a condition, "$name" reads
		/// variable name, a customTime with a non-empty level string uses that string, and
		/// otherwise "time" is used. A customTime whose level string is empty yields nothing, so
		/// the loop moves on and may end at 0.
		/// </summary>
		public float getTime() {
			if (!Str.isNullOrEmpty(myTimeVarName))
				return TypeConvert.asFloat(GameContext.logicManager.getVariable(myTimeVarName).getValue());

			if (myTime != 0) {
				return myTime;
			}

			JsonSerializer.Array conditionsArray = myFeatureJson.getArray("conditions");

			for (int i = 0; i < conditionsArray.size(); i++) {
				JsonSerializer condition = conditionsArray.getItem(i);
				Str conditionType = condition.getStr("type");

				if (conditionType == SystemStrings.str_timer) {
					string timeAlt = condition.getString("time", "");

					// E.g. "$craftTime" reads the logic variable "craftTime".
					if (timeAlt.StartsWith("$")) {
						return TypeConvert.asFloat(GameContext.logicManager.getVariable(Str.create(timeAlt.Substring(1)))
							.getValue());
					}

					Str timeStr = condition.getStr("customTime");

					if (!Str.isNullOrEmpty(timeStr)) {
						Str timeInLO = LevelObject.getLevelObject().getLevelString(timeStr);

						if (timeInLO != Str.Empty) {
							return TypeConvert.asFloat(timeInLO.ToString());
						}
					}
					else {
						return condition.getFloat("time", 0);
					}
				}
			}

			return 0;
		}

		/// <summary>
		/// Without a filter this returns the live list, so a caller changing it changes the
		/// feature's cost.
		/// </summary>
		public List<CalcVarBase> getCost() {
			if (myCostFilterDelegate != null) {
				return myCostFilterDelegate(myCost);
			}

			return myCost;
		}

		public void clearCost() {
			myCost.Clear();
		}

		/// <summary>
		/// Copies the entries into the feature's own list, replacing the previous cost.
		/// </summary>
		public void setCost(List<CalcVarBase> newCost) {
			myCost.Clear();
			myCost.AddRange(newCost);
		}

		public List<CalcVarBase> getSpecialCost() {
			return mySpecialCost;
		}

		/// <summary>
		/// Returns the first action of that type in load order, or null when none matches.
		/// </summary>
		public ActionBase getActionByType(Str actionType) {
			for (int i = 0; i < myActions.size(); i++) {
				if (myActions.get(i).getType() == actionType) {
					return myActions.get(i);
				}
			}

			return null;
		}

		public virtual List<ActionBase> getActionsByType(Str actionType) {
			List<ActionBase> actions = new List<ActionBase>();

			for (int i = 0; i < myActions.size(); i++) {
				if (myActions.get(i).getType() == actionType) {
					actions.Add(myActions.get(i));
				}
			}

			return actions;
		}

		/// <summary>
		/// Each cost item is compared with the player variable of the same name, and equal values
		/// pass. E.g. a cost of gold 10 passes with 10 and fails with 9.5. Only after all filtered
		/// costs pass are the special costs checked.
		/// </summary>
		public virtual bool canDoActions(Entity entity = null) {
			List<CalcVarBase> cost = getCost();

			for (int i = 0; i < cost.Count; i++) {
				CalcVarBase costItem = cost[i];
				float playerValue = TypeConvert.asFloat(GameContext.logicManager.getVariable(costItem.getName()).getValue());

				if (playerValue < TypeConvert.asFloat(costItem.getValue()))
					return false;
			}

			return isEnoughSpecialValues();
		}

		public bool isEnoughSpecialValues() {
			for (int i = 0; i < mySpecialCost.Count; i++) {
				CalcVarBase costItem = mySpecialCost[i];
				float playerValue = TypeConvert.asFloat(GameContext.logicManager.getVariable(costItem.getName()).getValue());

				if (playerValue < TypeConvert.asFloat(costItem.getValue()))
					return false;
			}

			return true;
		}

		/// <summary>
		/// Reports whether workers can reach the entity. With an actor-work feature that has no
		/// actors yet, the generic worker role must find a passable path. With actors, every actor
		/// role must find one. Without that feature the result is true.
		/// </summary>
		protected bool checkPath(ForwardingEntity entity) {
			ActorWorkFeature actorWorkFeature =
				(ActorWorkFeature) entity.GetComponent<EntityBindings>(EntityBindings.index).myGameObjectDescriptor.getFeature(
					SystemStrings.str_actorWork);

			WorkerBaseFeature worker;
			List<ForwardingEntity> blockedEntities = null;

			if (actorWorkFeature != null && actorWorkFeature.getTotalActorsCount() == 0) {
				List<Node<SpotNode>> path = WorkerBaseFeature.findPathTo(entity, out worker,
					SystemStrings.str_worker, true, true, null);

				if (path == null || worker == null || WorkerBaseFeature.isPathPassable(path, out blockedEntities) == false) {
					// A path whose only blocker is the target entity itself counts as reachable.
					if (blockedEntities != null && blockedEntities.Count == 1 && blockedEntities[0] == entity)
						return true;

					return false;
				}

				return true;
			}

			if (actorWorkFeature != null) {
				List<Str> listOfRoles = actorWorkFeature.getActorRoles();

				for (int i = 0; i < listOfRoles.Count; i++) {
					var path = WorkerBaseFeature.findPathTo(entity, out worker, listOfRoles[i], true, true, null);

					if (path == null || worker == null || WorkerBaseFeature.isPathPassable(path, out blockedEntities) == false) {
						if (blockedEntities != null && blockedEntities.Count == 1 && blockedEntities[0] == entity)
							continue;

						return false;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Sets the animator to trueSequence or falseSequence. The default test is true when the
		/// blackboard holds an acceptedForWork entry, or otherwise when canDoActions passes; the
		/// &amp;&amp; binds before the ||.
		/// </summary>
		protected void updateHighlight(ForwardingEntity entity, MeshAnimator animator, Str trueSequence, Str falseSequence,
			BoolFunc conditionDelegate = null) {
			if (animator.isAlive() == false) {
				return;
			}

			bool isEnableHighlight;

			if (conditionDelegate == null) {
				BlackboardComponent blackboardComponent = entity.GetComponent<BlackboardComponent>(BlackboardComponent.index);

				isEnableHighlight =
					blackboardComponent != null && blackboardComponent.myBlackboard.get(
						SystemStrings.str_acceptedForWork) != null ||
					canDoActions();
			}
			else {
				isEnableHighlight = conditionDelegate();
			}

			animator.setSequence(isEnableHighlight ? trueSequence : falseSequence, SequenceSwitchType.Normal);
		}

		/// <summary>
		/// this procedure combines CanDoAnyActions+SpendCost
		/// </summary>
		public bool canDoActionsAndSpend() {
			// The cost is deducted only after the affordability check passes.
			if (canDoActions()) {
				spendCost();
				return true;
			}

			return false;
		}

		/// <summary>
		/// Subtracts each filtered cost amount from the matching logic variable without checking
		/// that enough is left; callers use canDoActions first, as canDoActionsAndSpend does.
		/// </summary>
		public void spendCost() {
			List<CalcVarBase> cost = getCost();

			for (int i = 0; i < cost.Count; i++) {
				CalcVarBase costItem = cost[i];
				CalcVarBase playerVariable = GameContext.logicManager.getVariable(costItem.getName());

				playerVariable.dec(TypeConvert.asFloat(costItem.getValue()));
			}
		}

		/// <summary>
		/// Adds back the cost as getCost returns it at refund time, which may differ from what was
		/// spent if the cost changed in between.
		/// </summary>
		public void refundCost() {
			List<CalcVarBase> cost = getCost();

			for (int i = 0; i < cost.Count; i++) {
				CalcVarBase costItem = cost[i];
				CalcVarBase playerVariable = GameContext.logicManager.getVariable(costItem.getName());

				playerVariable.inc(TypeConvert.asFloat(costItem.getValue()));
			}
		}

		/// <summary>
		/// A null callback becomes a no-op so processAllActions always has one to call. The
		/// DoActionsEvent is fired after processAllActions has been called.
		/// </summary>
		public virtual void doActions(ForwardingEntity entity, ActionCallback completed = null) {
			if (completed == null)
				completed = () => { };

			ActionBase.processAllActions(this, myActions, entity, completed);

			GameContext.eventRouter.fireEvent(new DoActionsEvent(this, myActions, entity));
		}

		public virtual bool hasActions() {
			return myActions.isEmpty() == false;
		}

		/// <summary>
		/// Refreshes cost, description and change-variable actions from level strings before
		/// wiring, so conditions test current values. Every wired condition joins the same
		/// ConditionBlock, and a trigger checks the whole block. The unbind marker is cleared and
		/// BindFeatureEvent fired only after all conditions are processed.
		/// </summary>
		public virtual void bind(ForwardingEntity entity) {
			EntityBindings gameObjectDescriptorComponent = entity.GetComponent<EntityBindings>(EntityBindings.index);

			if (myCostVarName != Str.Empty) {
				updateCostFromVar();
			}

			if (myDescriptionVar != Str.Empty) {
				updateDescriptionFromVar();
			}

			updateChangeVariableActionsFromVar();

			//indicator is visual image that will set near target/feature/ent if this feature avaible to pick and work

			if (!Str.isNullOrEmpty(myIndicator)) {
				setupIndicator(entity, gameObjectDescriptorComponent, myIndicator);
			}

			BlackboardComponent blackboardComponent = entity.GetComponent<BlackboardComponent>(BlackboardComponent.index);

			// bind features and call actions
			JsonSerializer.Array conditionsArray = myFeatureJson.getArray("conditions");

			if (conditionsArray != null) {
				ConditionBlock cb = new ConditionBlock();

				for (int i = 0; i < conditionsArray.size(); i++) {
					JsonSerializer condition = conditionsArray.getItem(i);
					Str conditionType = condition.getStr("type");

					// processBlackboardCondition returns true when its comparison does not hold,
					// and then break stops the remaining conditions from being wired; conditions
					// before it stay wired. E.g. var "state", value "done", blackboard "idle"
					// returns true and stops the loop.
					if (conditionType == SystemStrings.str_blackboard) {
						if (!processBlackboardCondition(condition, blackboardComponent))
							continue;

						break;
					}

					if (conditionType == SystemStrings.str_isEnoughResources) {
						processIsEnoughResourcesCondition(cb, conditionType);
					}
					else if (conditionType == SystemStrings.str_checkPath) {
						processCheckPathCondition(entity, condition, cb, conditionType, gameObjectDescriptorComponent,
							blackboardComponent);
					}
					else if (conditionType == SystemStrings.str_click) {
						processClickCondition(entity, cb, conditionType, gameObjectDescriptorComponent,
							blackboardComponent);
					}
					else if (conditionType == SystemStrings.str_hoverEnter || conditionType == SystemStrings.str_hoverEnterOnce) {
						processHoverEnterCondition(entity, cb, conditionType, gameObjectDescriptorComponent,
							blackboardComponent);
					}
					else if (conditionType == SystemStrings.str_hoverLeave) {
						processHoverLeaveCondition(entity, cb, conditionType, gameObjectDescriptorComponent,
							blackboardComponent);
					}
					else if (conditionType == SystemStrings.str_timer) {
						processTimerCondition(entity, cb, conditionType, condition, blackboardComponent,
							gameObjectDescriptorComponent);
					}
					else if (conditionType == SystemStrings.str_checkProfile) {
						processCheckProfileCondition(condition, cb, conditionType);
					}
					else if (conditionType == SystemStrings.str_extraModeAvailable) {
						processExtraModeAvailableCondition(condition, cb, conditionType);
					}
					else if (conditionType == SystemStrings.str_autorun) {
						doActions(entity);
					}
				}
			}

			// Removes the marker the unbind callbacks set, so a bound feature has no unbind entry.
			blackboardComponent.myBlackboard.remove(myUnbindKey);

			GameContext.eventRouter.fireEvent(new BindFeatureEvent(entity, this));
		}

		/// <summary>
		/// Adds a lazily checked condition on an integer in the user profile. With gameModePrefix
		/// the current game mode string is prepended, e.g. mode "hard" and variable "wins" read
		/// "hardwins". It passes when the value is at least value, or below it when revert is set.
		/// </summary>
		private static void processCheckProfileCondition(JsonSerializer condition, ConditionBlock conditionBlock,
			Str conditionType) {
			bool gameModePrefix = condition.getBool("gameModePrefix", false);
			Str variable = condition.getStr("variable");
			int value = condition.getInt("value", 0);
			bool isRevert = condition.getBool("revert", false);

			Condition cond = new Condition(conditionBlock, () => {
				Str varName;

				if (gameModePrefix) {
					varName = Str.create(GameContext.gameMode().String + variable.String);
				}
				else {
					varName = variable;
				}

				if (!isRevert) {
					return GameContext.userProfile.getIntValue(varName.String) >= value;
				}
				else {
					return GameContext.userProfile.getIntValue(varName.String) < value;
				}
			});

			cond.type = conditionType;
		}

		/// <summary>
		/// Passes when LogicHelper.isExtraModeAvailable equals the configured value, which defaults
		/// to true.
		/// </summary>
		private static void processExtraModeAvailableCondition(JsonSerializer condition, ConditionBlock conditionBlock,
			Str conditionType) {
			bool value = condition.getBool("value", true);

			Condition cond = new Condition(conditionBlock, () => LogicHelper.isExtraModeAvailable() == value);
			cond.type = conditionType;
		}

		/// <summary>
		/// Fills myTime, and for "$name" also myTimeVarName, which makes getTime read the variable
		/// live later on. A customTime whose level string is empty falls back to "time", default 0.
		/// </summary>
		private void getTimeFromCondition(JsonSerializer condition) {
			string timeAlt = condition.getString("time", "");

			if (timeAlt.StartsWith("$")) {
				myTimeVarName = Str.create(timeAlt.Substring(1));
				myTime = TypeConvert.asFloat(GameContext.logicManager.getVariable(myTimeVarName).getValue());

				return;
			}

			Str timeStr = condition.getStr("customTime");

			if (!Str.isNullOrEmpty(timeStr)) {
				Str timeInLO = LevelObject.getLevelObject().getLevelString(timeStr);

				if (timeInLO != Str.Empty) {
					myTime = NIMathUtils.ParseToFloat(timeInLO.ToString());
					return;
				}

				myTime = condition.getFloat("time", 0);
			}
			else {
				myTime = condition.getFloat("time", 0);
			}
		}

		/// <summary>
		/// The Condition has no predicate of its own; it joins the block so the timer's completion
		/// checks the other conditions. The repeat and progress bar settings go into fields shared
		/// by the whole feature. Checkpoints are sorted by their value and each runs its own action
		/// list; two checkpoints with the same value make SortedDictionary.Add throw.
		/// </summary>
		private void processTimerCondition(ForwardingEntity entity, ConditionBlock conditionBlock, Str conditionType,
			JsonSerializer condition, BlackboardComponent blackboardComponent,
			EntityBindings gameObjectDescriptorComponent) {
			Condition cond = new Condition(conditionBlock, null);
			cond.type = conditionType;

			myTimerRepeatable = condition.getBool("repeat", false);
			myTimerProgressBarCondition = condition.getStr("progressBarCondition");
			myTimerProgressBarType = condition.getStr("progressBarType");
			myTimerProgressBarResName = condition.getStr("progressBarResName");

			getTimeFromCondition(condition);

			myDeltaTime = condition.getInt("deltaTime", 0);

			SortedDictionary<float, ActionCallback> timerCheckpoints = new SortedDictionary<float, ActionCallback>();
			JsonSerializer.Array timerCheckpointsArray = condition.getArray("checkpoints");

			if (timerCheckpointsArray != null) {
				for (int j = 0; j < timerCheckpointsArray.size(); j++) {
					JsonSerializer timerCheckpoint = timerCheckpointsArray.getItem(j);
					ActionList<ActionBase> checkpointActions = new ActionList<ActionBase>(8);
					float key = timerCheckpoint.getFloat("value", 0);
					JsonSerializer.Array valuesArray = timerCheckpoint.getArray("actions");

					if (valuesArray != null) {
						for (int k = 0; k < valuesArray.size(); k++) {
							JsonSerializer actionJson = valuesArray.getItem(k);
							checkpointActions.add(ActionFabric.loadFromJson(actionJson));
						}
					}

					timerCheckpoints.Add(key,
						() => {
							ActionBase.processAllActions(this, checkpointActions, entity, () => { });
						});
				}
			}

			// On completion the actions run only if all conditions pass. A non-repeating timer is
			// then removed from the blackboard together with its progress bar, whether the actions
			// ran or not.
			createTimerTween(entity, myTimerRepeatable, timerCheckpoints, () => {
				bool check = cond.checkAllConditions();

				if (check) {
					doActions(entity);
				}

				if (myTimerRepeatable == false) {
					removeTimer(blackboardComponent, myId, myStrWorkProgressBar);
				}
			});

			// On unbind the blackboard is marked and this feature's timer is stopped and removed.
			gameObjectDescriptorComponent.AddUnbind(this, () => {
				blackboardComponent.myBlackboard.set(myUnbindKey, SystemStrings.str_unbinded);

				cancelTimerTween(entity);
			});
		}

		/// <summary>
		/// A collider is added so hover events reach the animator. The check runs in a job
		/// scheduled with delay 0 instead of inside the hover callback.
		/// </summary>
		private void processHoverLeaveCondition(ForwardingEntity entity, ConditionBlock conditionBlock, Str conditionType,
			EntityBindings gameObjectDescriptorComponent, BlackboardComponent blackboardComponent) {
			MeshAnimationComponent spriteAnimatorComponent = entity.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index);
			BaseObject meshAnimator = spriteAnimatorComponent.Animator();

			meshAnimator.addCollider(null);

			Condition cond = new Condition(conditionBlock, null);
			cond.type = conditionType;

			ActionCallback hoverDelegate = () => {
				GameContext.jobProcessor.Schedule(0, () => {
					bool check = cond.checkAllConditions();

					if (check) {
						doActions(entity);
					}
				}, "actions", false, 0);
			};

			meshAnimator.addOnHoverLeaveDelegate(hoverDelegate);

			gameObjectDescriptorComponent.AddUnbind(this, () => {
				blackboardComponent.myBlackboard.set(myUnbindKey, SystemStrings.str_unbinded);

				meshAnimator.removeOnHoverLeaveDelegate(hoverDelegate);
			});
		}

		private void processHoverEnterCondition(ForwardingEntity entity, ConditionBlock conditionBlock, Str conditionType,
			EntityBindings gameObjectDescriptorComponent, BlackboardComponent blackboardComponent) {
			MeshAnimationComponent spriteAnimatorComponent = entity.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index);
			BaseObject meshAnimator = spriteAnimatorComponent.Animator();

			meshAnimator.addCollider(null);

			Condition cond = new Condition(conditionBlock, null);
			cond.type = conditionType;

			ActionCallback hoverDelegate = null;

			// Declared as null first so the lambda can refer to itself and remove itself. An
			// ActionEvent named after the animator is fired on every hover, before the conditions
			// are checked. The "once" variant removes itself after the first hover, even when the
			// conditions fail.
			hoverDelegate = () => {
				GameContext.eventRouter.fireEvent(new ActionEvent("hoverEnterCondition:" + meshAnimator.getName()));

				GameContext.jobProcessor.Schedule(0, () => {
					bool check = cond.checkAllConditions();

					if (check) {
						doActions(entity);
					}
				}, "actions", false, 0);

				if (conditionType == SystemStrings.str_hoverEnterOnce) {
					meshAnimator.removeOnHoverEnterDelegate(hoverDelegate);
				}
			};

			meshAnimator.addOnHoverEnterDelegate(hoverDelegate);

			gameObjectDescriptorComponent.AddUnbind(this, () => {
				blackboardComponent.myBlackboard.set(myUnbindKey, SystemStrings.str_unbinded);

				meshAnimator.removeOnHoverEnterDelegate(hoverDelegate);
			});
		}

		/// <summary>
		/// A left click logs the feature and the current sequence, then checks all conditions; when
		/// myClickConditionHook is set, its answer decides whether the actions run. Unbind removes
		/// the collider and the listener, clears the right-click listener and sets myIsUpdate on
		/// ObjectReference.
		/// </summary>
		private void processClickCondition(ForwardingEntity entity, ConditionBlock conditionBlock, Str conditionType,
			EntityBindings gameObjectDescriptorComponent, BlackboardComponent blackboardComponent) {
			MeshAnimationComponent spriteAnimatorComponent = entity.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index);
			MeshAnimator meshAnimator = spriteAnimatorComponent.Animator();

			meshAnimator.addCollider(null);

			Condition cond = new Condition(conditionBlock, null);
			cond.type = conditionType;

			ActionCallback leftButtonClickListenerHolder = () => {
				GameContext.getLogger(LogLevel.player)?.log("blue",
					"feature click " + getName() + " : " + GetType() + " - " + meshAnimator.name + " sequence " +
					meshAnimator.getSequenceName(meshAnimator.getCurrentSequenceIndex())
				);

				bool allConditionsCheckResult = cond.checkAllConditions();
				bool hookAllow = allConditionsCheckResult;

				if (myClickConditionHook != null) {
					hookAllow = myClickConditionHook(entity, this, allConditionsCheckResult);
				}

				if (hookAllow) {
					doActions(entity);
				}
			};

			meshAnimator.addLBClickListener(leftButtonClickListenerHolder);

			gameObjectDescriptorComponent.AddUnbind(this, () => {
				blackboardComponent.myBlackboard.set(myUnbindKey, SystemStrings.str_unbinded);

				meshAnimator.removeCollider();
				meshAnimator.removeLBClickListener(leftButtonClickListenerHolder);
				meshAnimator.setRBClickListener(null);

				entity.GetComponent<ObjectReference>(ObjectReference.index).myIsUpdate = true;
			});
		}

		/// <summary>
		/// The condition looks up the first entity with targetRole and tests for a passable path
		/// from it to this entity. Three triggers try it: ActionEvent "SpotUnblocked" or
		/// "gameplay:started", any EntityBindActionEvent, and one job scheduled with delay 0. The
		/// holder variables are declared before registering so the lambdas capture them and see
		/// later assignments.
		/// </summary>
		private void processCheckPathCondition(ForwardingEntity entity, JsonSerializer condition, ConditionBlock conditionBlock,
			Str conditionType, EntityBindings gameObjectDescriptorComponent,
			BlackboardComponent blackboardComponent) {
			Str targetRole = condition.getStr("targetRole");

			Condition cond = new Condition(conditionBlock, () => {
				List<ForwardingEntity> targets = GameContext.gameObjectDescriptorManager.getEntitiesWithRole(targetRole);

				if (targets != null && targets.Count != 0) {
					if (WorkerBaseFeature.isPathPassable(WorkerBaseFeature.findPath(targets[0], entity, null, true, false))) {
						return true;
					}
				}

				return false;
			});

			cond.type = conditionType;

			IListenerHolder holderActionEvent = null;
			IListenerHolder holderBindEvent = null;

			holderActionEvent = GameContext.eventRouter.registerListener(
				delegate(ActionEvent evt) {
					if (evt.ACTION == "SpotUnblocked" || evt.ACTION == "gameplay:started") {
						if (executeCheckPath(entity, cond, holderActionEvent, holderBindEvent)) {
							holderActionEvent = null;
							holderBindEvent = null;
						}
					}
				});

			holderBindEvent = GameContext.eventRouter.registerListener(
				delegate(EntityBindActionEvent evt) {
					if (executeCheckPath(entity, cond, holderActionEvent, holderBindEvent)) {
						holderBindEvent = null;
						holderBindEvent = null;
					}
				});

			ScheduledJob functionJob = GameContext.gameplayProcessor.Schedule(0, () => {
				if (executeCheckPath(entity, cond, holderActionEvent, holderBindEvent)) {
					holderBindEvent = null;
					holderBindEvent = null;
				}
			}, "checkPath", false, 0);

			gameObjectDescriptorComponent.AddUnbind(this, () => {
				blackboardComponent.myBlackboard.set(myUnbindKey, SystemStrings.str_unbinded);

				if (holderActionEvent != null)
					holderActionEvent.unlisten();

				if (holderBindEvent != null)
					holderBindEvent.unlisten();

				GameContext.gameplayProcessor.Cancel(functionJob);
			});
		}

		/// <summary>
		/// Takes the holder values as they are at call time and runs the actions only when the
		/// conditions pass and both holders are non-null, unlistening both first. After a success
		/// the callers clear a captured holder, so later triggers return false before reaching
		/// doActions.
		/// </summary>
		private bool executeCheckPath(ForwardingEntity entity, Condition cond, IListenerHolder holderActionEvent,
			IListenerHolder holderBindEvent) {
			if (cond.checkAllConditions()) {
				if (holderActionEvent != null) {
					holderActionEvent.unlisten();
				}
				else {
					return false;
				}

				if (holderBindEvent != null) {
					holderBindEvent.unlisten();
				}
				else {
					return false;
				}

				doActions(entity);

				return true;
			}

			return false;
		}

		/// <summary>
		/// The predicate calls canDoActions when the block is checked, so it uses the cost at that
		/// moment.
		/// </summary>
		private void processIsEnoughResourcesCondition(ConditionBlock conditionBlock, Str conditionType) {
			Condition cond = new Condition(conditionBlock, () => {
				if (canDoActions()) {
					return true;
				}

				return false;
			});

			cond.type = conditionType;
		}

		/// <summary>
		/// Returns true when the configured comparison fails: with op "!=" when the values are
		/// equal, otherwise when they differ. A blackboard value that is not a string is read as
		/// null.
		/// </summary>
		private static bool processBlackboardCondition(JsonSerializer condition, BlackboardComponent blackboardComponent) {
			Str varName = condition.getStr("var");
			string varValue = blackboardComponent.myBlackboard.get(varName) as string;

			if (condition.getString("op", "") == "!=") {
				if (varValue == condition.getString("value", ""))
					return true;
			}
			else {
				if (varValue != condition.getString("value", ""))
					return true;
			}

			return false;
		}

		/// <summary>
		/// "red" and "green" load the default indicator resource on idle0 or idle1 and set the
		/// feature's indicator type to notUpdated, so setupIndicator never re-evaluates them. Any
		/// other name is loaded as a resource and starts on idle0.
		/// </summary>
		private MeshAnimator getIndicatorMA(Str name) {
			if (name == SystemStrings.str_red) {
				MeshAnimator redIndicator = (MeshAnimator) AnimatorRegistry.createFromResource(
					SystemStrings.str_indicatorDefaultName, true, false, false);

				redIndicator.setSequence(SystemStrings.str_idle0, SequenceSwitchType.Normal);

				myIndicatorType = SystemStrings.str_notUpdated;

				return redIndicator;
			}

			if (name == SystemStrings.str_green) {
				MeshAnimator greenIndicator = (MeshAnimator) AnimatorRegistry.createFromResource(
					SystemStrings.str_indicatorDefaultName, true, false, false);

				greenIndicator.setSequence(SystemStrings.str_idle1, SequenceSwitchType.Normal);

				myIndicatorType = SystemStrings.str_notUpdated;

				return greenIndicator;
			}

			MeshAnimator indicator = (MeshAnimator) AnimatorRegistry.createFromResource(name, true, false, false);

			indicator.setSequence(SystemStrings.str_idle0, SequenceSwitchType.Normal);

			return indicator;
		}

		/// <summary>
		/// Attaches the indicator as a part of the entity's base object. Unless the type is decor
		/// or notUpdated, the highlight is re-evaluated on "SpotUnblocked" or "registerWorkerRole"
		/// events and by a repeating job every 250. The repair type lights when the entity is
		/// marked or affordable; other types also need a reachable path.
		/// </summary>
		public void setupIndicator(ForwardingEntity entity, EntityBindings gameObjectDescriptorComponent,
			Str indicatorName) {
			MeshAnimator indicator = getIndicatorMA(indicatorName);
			ObjectTransform spriteAnimatorComponent = entity.GetComponent<ObjectTransform>(ObjectTransform.index);
			BaseObject meshAnimator = spriteAnimatorComponent.GetBaseObject();

			meshAnimator.addPart(SystemStrings.str_indicator, indicator, Vector3.zero, PartTypeEnum.indicator, true);

			IListenerHolder indicatorListener = null;
			ScheduledJob updateIndicatorJob = null;

			if (myIndicatorType != SystemStrings.str_decor && myIndicatorType != SystemStrings.str_notUpdated) {
				BoolFunc condition = null;

				if (myIndicatorType == SystemStrings.str_repair) {
					condition = () => EntityUtils.isMarked(entity) || canDoActions(entity);
				}
				else {
					condition = () => EntityUtils.isMarked(entity) || (canDoActions(entity) && checkPath(entity));
				}

				indicatorListener = GameContext.eventRouter.registerListener(
					delegate(ActionEvent evt) {
						if (evt.ACTION.Equals("SpotUnblocked") ||
						    evt.ACTION.Equals("registerWorkerRole")) {
							updateHighlight(entity, indicator, SystemStrings.str_idle1, SystemStrings.str_idle0, condition);
						}
					});

				updateIndicatorJob = GameContext.gameplayProcessor.Schedule(250, () => {
					updateHighlight(entity, indicator, SystemStrings.str_idle1, SystemStrings.str_idle0, condition);
				}, "updateBuildingIndicator", true, 0);
			}

			ITweener showAndHideIndicatorTween = null;

			// The help type starts invisible and loops through a wait, a 0.5 fade in, a second
			// wait and a 0.5 fade out.
			if (myIndicatorType == SystemStrings.str_help) {
				indicator.setAlpha(0);

				// Random.value lies in 0..1, so each wait is between 1 and 4.
				float showOffsetTime = 1 + UnityEngine.Random.value * 3;
				float hideOffsetTime = 1 + UnityEngine.Random.value * 3;

				showAndHideIndicatorTween = new TweenGroup(
					new ITweener[] {
						new FloatTween(hideOffsetTime, 0, 1, null, (value) => { }, false),
						TweenFactory.BuildAlphableFadeTween(indicator, true, 0, 1, 0.5f, null),
						new FloatTween(showOffsetTime, 0, 1, null, (value) => { }, false),
						TweenFactory.BuildAlphableFadeTween(indicator, true, 1, 0, 0.5f, null)
					}, false).Play(true);

				TweenManager.addTween(showAndHideIndicatorTween);
			}

			// Cleanup undoes the listener, tween, job and part, in that order.
			gameObjectDescriptorComponent.AddUnbind(this, () => {
				if (indicatorListener != null)
					indicatorListener.unlisten();

				if (showAndHideIndicatorTween != null)
					TweenManager.removeTween(showAndHideIndicatorTween);

				GameContext.gameplayProcessor.Cancel(updateIndicatorJob);

				meshAnimator.removePart(indicator);

				// Destruction is put into a job scheduled with delay 0, which checks that the
				// indicator is still alive first.
				GameContext.gameplayProcessor.Schedule(0, () => {
					if (indicator.isAlive())
						indicator.destroy();
				}, "destroy indicator", false, 0);
			});
		}

		/// <summary>
		/// A non-empty level string replaces the cost; otherwise the default cost string does. If
		/// both are empty, myCost keeps whatever it had, including values from setCost.
		/// </summary>
		public void updateCostFromVar() {
			Str costStr = LevelObject.getLevelObject().getLevelString(myCostVarName);

			if (costStr != Str.Empty) {
				myCost.Clear();

				foreach (var item in costStr.split(';')) {
					var costParam = item.split('=');
					myCost.Add(new CalcVarFloat(costParam[0], NIMathUtils.ParseToFloat(costParam[1].ToString()), 0f, ""));
				}

				return;
			}

			if (myDefaultCostStr != Str.Empty) {
				myCost.Clear();

				foreach (var item in myDefaultCostStr.split(';')) {
					var costParam = item.split('=');
					myCost.Add(new CalcVarFloat(costParam[0], NIMathUtils.ParseToFloat(costParam[1].ToString()), 0f, ""));
				}
			}
		}

		/// <summary>
		/// A non-empty level string wins; otherwise the default description is restored, which may
		/// be null.
		/// </summary>
		public void updateDescriptionFromVar() {
			Str descriptionStr = LevelObject.getLevelObject().getLevelString(myDescriptionVar);

			if (descriptionStr != Str.Empty) {
				myDescription = descriptionStr;
				return;
			}

			myDescription = myDefaultDescription;
		}

		/// <summary>
		/// Each changeVariables action that declares a custom variable pulls its values from the
		/// level object; the cast assumes every action of that type is a ChangeVariablesAction.
		/// </summary>
		public void updateChangeVariableActionsFromVar() {
			List<ActionBase> variableActions = getActionsByType(SystemStrings.str_changeVariables);

			for (int i = 0; i < variableActions.Count; i++) {
				ChangeVariablesAction action = (ChangeVariablesAction) variableActions[i];

				if (action.hasCustomVariable())
					action.setCustomVariables(LevelObject.getLevelObject());
			}
		}

		/// <summary>
		/// "always" shows a visible bar and "hover" a hidden bar that fades in and out with hover;
		/// any other value creates no bar. For hover, the delegates are detached by a cleanup
		/// stored on the blackboard, which removeProgressBar runs when the timer ends and the
		/// unbind callback runs on unbind.
		/// </summary>
		protected void setupTimerProgressBar(ForwardingEntity entity, Str timerCondition) {
			ObjectTransform spriteAnimatorComponent = entity.GetComponent<ObjectTransform>(ObjectTransform.index);

			EntityBindings gameObjectDescriptorComponent =
				entity.GetComponent<EntityBindings>(EntityBindings.index);

			BlackboardComponent blackboardComponent = entity.GetComponent<BlackboardComponent>(BlackboardComponent.index);

			if (timerCondition.Equals(SystemStrings.str_timerProgressBarAlways)) {
				BaseObject progressBar = createProgressBar(this, entity, blackboardComponent, myStrWorkProgressBar);

				progressBar.setAlpha(1);
			}
			else if (timerCondition.Equals(SystemStrings.str_timerProgressBarHover)) {
				BaseObject progressBar = createProgressBar(this, entity, blackboardComponent, myStrWorkProgressBar);

				progressBar.setAlpha(0);

				BaseObject meshAnimator = spriteAnimatorComponent.GetBaseObject();

				meshAnimator.addCollider(null);

				ActionCallback hoverEnterDelegate = () => {
					GameContext.jobProcessor.Schedule(0, () => {
						// The opposite fade is destroyed before this one starts so the two never
						// run at once.
						EntityUtils.destroyTweenFromTweenComponent(progressBar.getEntity(),
							SystemStrings.str_tweenHideProgressBar);

						TweenManager.addTween(setupShowProgressBarTween(progressBar));
					}, "show PBar", false, 0);
				};

				meshAnimator.addOnHoverEnterDelegate(hoverEnterDelegate);

				ActionCallback hoverLeaveDelegate = () => {
					GameContext.jobProcessor.Schedule(0, () => {
						EntityUtils.destroyTweenFromTweenComponent(progressBar.getEntity(),
							SystemStrings.str_tweenShowProgressBar);

						TweenManager.addTween(setupHideProgressBarTween(progressBar));
					}, "hide PBar", false, 0);
				};

				meshAnimator.addOnHoverLeaveDelegate(hoverLeaveDelegate);

				ActionCallback removeProgressBarDelegate = () => {
					EntityUtils.destroyTweenFromTweenComponent(progressBar.getEntity(),
						SystemStrings.str_tweenHideProgressBar);

					EntityUtils.destroyTweenFromTweenComponent(progressBar.getEntity(),
						SystemStrings.str_tweenShowProgressBar);

					meshAnimator.removeOnHoverEnterDelegate(hoverEnterDelegate);
					meshAnimator.removeOnHoverLeaveDelegate(hoverLeaveDelegate);
				};

				blackboardComponent.myBlackboard.set(str_removeProgressBarDelegate, removeProgressBarDelegate);

				gameObjectDescriptorComponent.AddUnbind(this, () => {
					if (blackboardComponent.myBlackboard.get(str_removeProgressBarDelegate) != null) {
						((ActionCallback) blackboardComponent.myBlackboard.get(str_removeProgressBarDelegate))();
						blackboardComponent.myBlackboard.remove(str_removeProgressBarDelegate);
					}
				});

				// If the pointer is already over the object, the bar is shown at once instead of
				// waiting for the next hover event.
				if (meshAnimator.isMouseHoveredDeeply()) {
					hoverEnterDelegate();
				}
			}
		}

		/// <summary>
		/// When the lookup returns no tween, a 0.3 fade from the current alpha to 1 is built and
		/// stored on the entity's tween component. The tween is taken out of TweenManager and
		/// rewound so the caller can add it again from its start.
		/// </summary>
		private ITweener setupShowProgressBarTween(BaseObject progressBar) {
			ITweener tween = EntityUtils.getTweenFromTweenComponent(progressBar.getEntity(),
				SystemStrings.str_tweenHideProgressBar);

			if (tween == null) {
				tween = new FloatTween(0.3f, progressBar.getAlpha(), 1, EaseFunctions.QuadOut,
					(value) => { progressBar.setAlpha((float) value); }, true);

				EntityUtils.addTweenToTweenComponent(progressBar.getEntity(),
					SystemStrings.str_tweenShowProgressBar,
					tween, true);
			}

			TweenManager.removeTween(tween);

			tween.Rewind();

			return tween;
		}

		/// <summary>
		/// Same pattern as the show tween, fading from the current alpha to 0 with a smooth ease.
		/// </summary>
		private ITweener setupHideProgressBarTween(BaseObject progressBar) {
			ITweener tween = EntityUtils.getTweenFromTweenComponent(progressBar.getEntity(),
				SystemStrings.str_tweenHideProgressBar);

			if (tween == null) {
				tween = new FloatTween(0.3f, progressBar.getAlpha(), 0, EaseFunctions.Smooth,
					(value) => { progressBar.setAlpha((float) value); }, true);

				EntityUtils.addTweenToTweenComponent(progressBar.getEntity(),
					SystemStrings.str_tweenHideProgressBar,
					tween, true);
			}

			TweenManager.removeTween(tween);

			tween.Rewind();

			return tween;
		}

		/// <summary>
		/// Deactivates the bar, returns a ProgressBarControl to its pool, drops the blackboard
		/// entry and runs and removes the hover cleanup delegate. When no bar is stored, nothing
		/// happens, and the delegate stays as well.
		/// </summary>
		private static void removeProgressBar(BlackboardComponent blackboardComponent, Str strWorkProgressBar) {
			BaseObject bar = blackboardComponent.myBlackboard.get(strWorkProgressBar) as BaseObject;

			if (bar != null) {
				bar.setActive(false);

				if (bar is ProgressBarControl) {
					ProgressBarControl.pushToPool((ProgressBarControl) bar);
				}

				blackboardComponent.myBlackboard.remove(strWorkProgressBar);

				if (blackboardComponent.myBlackboard.get(str_removeProgressBarDelegate) != null) {
					((ActionCallback) blackboardComponent.myBlackboard.get(str_removeProgressBarDelegate))();
					blackboardComponent.myBlackboard.remove(str_removeProgressBarDelegate);
				}
			}
		}

		/// <summary>
		/// Called from the TimerTween progress callback; does nothing when the bar is absent or of
		/// another type.
		/// </summary>
		protected static void updateProgressBar(BlackboardComponent blackboardComponent,
			float currentWorkPercentage, Str strWorkProgressBar) {
			BaseObject bar = blackboardComponent.myBlackboard.get(strWorkProgressBar) as BaseObject;

			if (bar != null) {
				if (bar is ProgressBarControl) {
					((ProgressBarControl)bar).setValue(currentWorkPercentage, false);
				}
				else if (bar is DigitalProgressControl) {
					((DigitalProgressControl)bar).setValue(currentWorkPercentage);
				}
			}
		}

		/// <summary>
		/// The digits type with a resource name gives a digital control placed 0.1 above the mesh
		/// bounds. Otherwise a pooled default bar is used at the object's origin. Both use a z
		/// relative to the entity. ApplyTransform runs first so the bounds read are current, and
		/// the bar is stored on the blackboard before it is attached.
		/// </summary>
		private static BaseObject createProgressBar(FeatureBase feature, ForwardingEntity entity,
			BlackboardComponent blackboardComponent, Str progressBarId) {
			BaseObject progressBar = null;

			ObjectTransform spriteAnimatorComponent = entity.GetComponent<ObjectTransform>(ObjectTransform.index);

			spriteAnimatorComponent.ApplyTransform();

			Vector3 pos = Vector3.zero;

			if (!Str.isNullOrEmpty(feature.myTimerProgressBarType) && !Str.isNullOrEmpty(feature.myTimerProgressBarResName)) {
				if (feature.myTimerProgressBarType == str_progressBarTypeDigits) {
					progressBar = createDigitalProgressControl(feature.myTimerProgressBarResName, feature.getTimeForTimerTween());

					float yOffset = entity.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index).Animator().getBoundsMaxY(spriteAnimatorComponent) + 0.1f;

					pos = new Vector3(0, yOffset, ProgressBarControl.PROGRESSBAR_Z - spriteAnimatorComponent.z);
				}
			}

			if (progressBar == null) {
				progressBar = createDefaultProgressBar();

				pos = new Vector3(0, 0, ProgressBarControl.PROGRESSBAR_Z - spriteAnimatorComponent.z);
			}

			blackboardComponent.myBlackboard.set(progressBarId, progressBar);

			spriteAnimatorComponent.GetBaseObject().addChild(progressBar, pos, false);

			return progressBar;
		}

		/// <summary>
		/// The initial value is maxTime divided by 1000, e.g. 5000 gives 5, and the display starts
		/// at 0.
		/// </summary>
		private static BaseObject createDigitalProgressControl(Str resName, float maxTime) {
			DigitalProgressControl progressBar = AnimatorRegistry.createFromResource<DigitalProgressControl>(resName, false, false, null, false);

			progressBar.setSequence(progressBar.getDefaultSequence(), SequenceSwitchType.Normal);
			progressBar.setInitialValue(maxTime / 1000.0F);
			progressBar.setValue(0);

			return progressBar;
		}

		private static BaseObject createDefaultProgressBar() {
			ProgressBarControl progressBar =
				ProgressBarControl.getFromPool(SystemStrings.str_unitWorkProgressBarControl);

			progressBar.setActive(true);

			return progressBar;
		}

		public bool isTimerRepeatable()
		{
			return myTimerRepeatable;
		}

		public bool hasTimerTween(ForwardingEntity entity) {
			BlackboardComponent blackboardComponent = entity.GetComponent<BlackboardComponent>(BlackboardComponent.index);

			return getTimerTweenForFeature(blackboardComponent, myId) != null;
		}

		/// <summary>
		/// With a spread, the duration is drawn by randomNormal between the bounds, and the
		/// fractional part of myTime is dropped first. E.g. myTime 3000.7 and delta 500 give bounds
		/// 2500 and 3500.
		/// </summary>
		public float getTimeForTimerTween() {
			if (myDeltaTime != 0) {
				return NIMathUtils.randomNormal((int) myTime - myDeltaTime, (int) myTime + myDeltaTime);
			}

			return myTime;
		}

		/// <summary>
		/// The duration is picked once per tween. The tween is started and registered under this
		/// feature's id before the progress bar is created, and its updates go to the bar through
		/// the blackboard key.
		/// </summary>
		protected void createTimerTween(ForwardingEntity entity,
			bool isRepeatable,
			SortedDictionary<float, ActionCallback> timerCheckpoints,
			ActionCallback tweenCompletedDelegate) {
			BlackboardComponent blackboardComponent = entity.GetComponent<BlackboardComponent>(BlackboardComponent.index);

			TimerTween tween = new TimerTween(
				getTimeForTimerTween(),
				(value) => { updateProgressBar(blackboardComponent, value, myStrWorkProgressBar); },
				tweenCompletedDelegate,
				isRepeatable,
				myTimerCoeff,
				timerCheckpoints);

			tween.start();

			addTimer(blackboardComponent, myId, tween);

			setupTimerProgressBar(entity, myTimerProgressBarCondition);
		}

		/// <summary>
		/// Clearing the repeat flag keeps a stopped repeating timer from counting as repeating; the
		/// bar and the map entry are removed too.
		/// </summary>
		public void cancelTimerTween(ForwardingEntity entity) {
			BlackboardComponent blackboardComponent = entity.GetComponent<BlackboardComponent>(BlackboardComponent.index);
			TimerTween tween = getTimerTweenForFeature(blackboardComponent, myId);

			if (tween != null) {
				tween.stop();
				tween.myTimerRepeatable = false;

				removeTimer(blackboardComponent, myId, myStrWorkProgressBar);
			}
		}

		/// <summary>
		/// Unlike the entity overload, this leaves the repeat flag alone. A null bar key removes
		/// only the map entry.
		/// </summary>
		public void cancelTimerTween(BlackboardComponent blackboardComponent, int id, Str strWorkProgressBar = null) {
			TimerTween tween = getTimerTweenForFeature(blackboardComponent, id);

			if (tween != null) {
				tween.stop();

				removeTimer(blackboardComponent, id, strWorkProgressBar);
			}
		}

		/// <summary>
		/// Reuses the existing TimerTween, restoring the repeat flag that cancelTimerTween cleared,
		/// and recreates the progress bar that cancelling removed. Nothing happens when no tween is
		/// registered.
		/// </summary>
		public void restartTimerTween(ForwardingEntity entity) {
			BlackboardComponent blackboardComponent = entity.GetComponent<BlackboardComponent>(BlackboardComponent.index);
			TimerTween tween = getTimerTweenForFeature(blackboardComponent, myId);

			if (tween != null) {
				bool repeatable = tween.myTimerRepeatable;

				cancelTimerTween(entity);

				tween.myTimerRepeatable = repeatable;

				tween.start();

				addTimer(blackboardComponent, myId, tween);

				setupTimerProgressBar(entity, myTimerProgressBarCondition);
			}
		}

		/// <summary>
		/// The callbacks added through AddUnbind during bind are held by EntityBindings; this hands
		/// the feature to its UnbindFeature.
		/// </summary>
		public virtual void unbind(ForwardingEntity entity) {
			EntityBindings gameObjectDescriptorComponent = entity.GetComponent<EntityBindings>(EntityBindings.index);

			gameObjectDescriptorComponent.UnbindFeature(this);
		}

		/// <summary>
		/// The map is created on first use; setting an id that is already present replaces its
		/// tween.
		/// </summary>
		protected void addTimer(BlackboardComponent blackboardComponent, int id, TimerTween job) {
			KeyValueMap<int, TimerTween> _object =
				blackboardComponent.myBlackboard.get(str_feature_timerTween) as KeyValueMap<int, TimerTween>;

			if (_object == null) {
				_object = new KeyValueMap<int, TimerTween>();
				blackboardComponent.myBlackboard.set(str_feature_timerTween, _object);
			}

			_object.set(id, job);
		}

		/// <summary>
		/// The progress bar goes first when a key is given. An emptied map is removed from the
		/// blackboard, so later lookups find no map and return null.
		/// </summary>
		protected static void removeTimer(BlackboardComponent blackboardComponent, int id, Str strWorkProgressBar) {
			if (!Str.isNullOrEmpty(strWorkProgressBar)) {
				removeProgressBar(blackboardComponent, strWorkProgressBar);
			}

			KeyValueMap<int, TimerTween> _object =
				blackboardComponent.myBlackboard.get(str_feature_timerTween) as KeyValueMap<int, TimerTween>;

			if (_object != null) {
				_object.remove(id);

				if (_object.size() == 0) {
					blackboardComponent.myBlackboard.remove(str_feature_timerTween);
				}
			}
		}

		/// <summary>
		/// Same as the overload above, but no progress bar is touched.
		/// </summary>
		protected static void removeTimer(BlackboardComponent blackboardComponent, int id) {
			KeyValueMap<int, TimerTween> _object =
				blackboardComponent.myBlackboard.get(str_feature_timerTween) as KeyValueMap<int, TimerTween>;

			if (_object != null) {
				_object.remove(id);

				if (_object.size() == 0) {
					blackboardComponent.myBlackboard.remove(str_feature_timerTween);
				}
			}
		}

		/// <summary>
		/// Returns null when the entity's blackboard holds no timer map.
		/// </summary>
		public static TimerTween getTimerTweenForFeature(BlackboardComponent blackboardComponent, int id) {
			KeyValueMap<int, TimerTween> _object =
				blackboardComponent.myBlackboard.get(str_feature_timerTween) as KeyValueMap<int, TimerTween>;

			if (_object != null) {
				return _object.get(id);
			}

			return null;
		}
	}
}
