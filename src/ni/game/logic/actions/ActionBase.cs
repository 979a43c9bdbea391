/*
 * Defines the base for data-driven actions. Each action is read from a JSON object, may carry
 * conditions checked against a target entity, and reports completion through a callback.
 * loadFromJson builds closures into myConditionBlock that read _entityForConditions.
 * checkAllConditions sets that field just before evaluating them, so a target must go through
 * checkAllConditions to be seen by the conditions. processAllActions runs a list either all at
 * once or one after another, each action waiting for the previous one's callback. Static helpers
 * turn "key=value;..." strings into blackboard writes for subclasses.
 */
using System;
using App;
using Audio;
using Collections;
using Editor;
using EditorEvents;
using ni.animation;
using ni.animation.mesh;
using ni.events;
using ni.game.based;
using ni.game.logic;
using ni.game.logic.features;
using ni.game.spots;
using ni.serialization;
using ni.utils;
using ni.utils.calc;
using ni.utils.math;
using ni.utils.str;
using Tweening;

namespace ni.game.logic.actions
{
    public class ActionBase
    {
        /// <summary>
        /// Condition type names recognised in the "conditions" array; apart from these and the
        /// statement check in SystemStrings, a type adds no condition.
        /// </summary>
        private static readonly Str str_hasLabel = Str.create("hasLabel");
        private static readonly Str str_BlackboardContainsKey = Str.create("blackboardContainsKey");
        private static readonly Str str_BlackboardNotContainsKey = Str.create("blackboardNotContainsKey");
        private static readonly Str str_collectorsEdition = Str.create("collectorsEdition");
        private static readonly Str str_standardEdition = Str.create("standardEdition");
        /// <summary>
        /// Set from "objName" in loadFromJson, Str.Empty when absent.
        /// </summary>
        protected Str myObjName;

        /// <summary>
        /// Assigned by ActionFabric only after loadFromJson has run, so it is still unset while
        /// loadFromJson executes.
        /// </summary>
        private Str myType;

        /// <summary>
        /// Raw strings read from "blackboard" and "newBlackboard", empty when those keys are
        /// absent; protected for subclasses.
        /// </summary>
        protected string myBlackboard = "";
        protected string myNewBlackboard = "";
        private ForwardingEntity myEntity;

        protected readonly ConditionBlock myConditionBlock = new ConditionBlock();

        /// <summary>
        /// Target entity the condition closures read; overwritten on every checkAllConditions call
        /// and left set afterwards.
        /// </summary>
        private ForwardingEntity _entityForConditions;

        public void setType(Str actionType)
        {
            myType = actionType;
        }

        public virtual Str getType()
        {
            return myType;
        }

        public Str getObjName()
        {
            return myObjName;
        }

        /// <summary>
        /// ActionFabric calls this on a registered prototype and loads the returned object, so each
        /// subclass overrides it to return its own type; one that didn't would be built as a plain
        /// ActionBase whose process does nothing.
        /// </summary>
        public virtual ActionBase createInstance()
        {
            return new ActionBase();
        }

        public virtual void loadFromJson(JsonSerializer actionJson)
        {
            myBlackboard = actionJson.getString("blackboard", "");
            myNewBlackboard = actionJson.getString("newBlackboard", "");
            myObjName = actionJson.getStr("objName", Str.Empty);

            // Each entry's "type" selects one closure; entries with an unrecognised type are
            // skipped without a log, and a missing array leaves the block empty.
            JsonSerializer.Array conditions = actionJson.getArray("conditions");
            if (conditions != null)
            {
                for (int i = 0; i < conditions.size(); i++)
                {
                    JsonSerializer entry = conditions.getItem(i);
                    var type = entry.getStr("type");
                    if (type == str_hasLabel)
                    {
                        Str label = entry.getStr("label");
                        // Passes when there is no target entity, otherwise only if the entity
                        // carries the label.
                        var condition = new Condition(myConditionBlock,
                            () =>
                            {
                                return _entityForConditions == null ||
                                       LabelComponent.IsLabeledWith(_entityForConditions, label);
                            })
                        {
                            type = type
                        };
                    }
                    else if (type == str_BlackboardContainsKey)
                    {
                        Str key = entry.getStr("key");
                        // Unlike hasLabel, this fails when no target entity is set.
                        var condition = new Condition(myConditionBlock,
                            () =>
                            {
                                return _entityForConditions != null &&
                                       EntityUtils.getObjectFromBlackboard(_entityForConditions, key) != null;
                            }) { type = type };
                    }
                    else if (type == str_BlackboardNotContainsKey)
                    {
                        Str key = entry.getStr("key");
                        // Passes with no target entity, or when the key is absent or maps to null.
                        var condition = new Condition(myConditionBlock,
                            () =>
                            {
                                return _entityForConditions == null ||
                                       EntityUtils.getObjectFromBlackboard(_entityForConditions, key) == null;
                            }) { type = type };
                    }
                    else if (type == str_collectorsEdition)
                    {
                        // Edition checks read GameSettings when evaluated, not when loaded, and
                        // ignore the target entity.
                        var condition = new Condition(myConditionBlock,
                            () => GameSettings.CollectorsEdition()) {type = type };
                    }
                    else if (type == str_standardEdition)
                    {
                        var condition = new Condition(myConditionBlock,
                            () => !GameSettings.CollectorsEdition()) { type = type };
                    }
                    else if (type == SystemStrings.str_isStatementValid)
                    {
                        processIsStatementValidCondition(myConditionBlock, type, entry);
                    }
                }
            }
        }

        /// <summary>
        /// Adds a numeric comparison condition. The left side comes from the target's blackboard
        /// when varStorage is the blackboard name, or from the logic manager's variables for the
        /// logicManager name; any other varStorage compares against 0. Example: op "&gt;=", value 3
        /// and a blackboard entry of 5 gives 5 &gt;= 3, true.
        /// </summary>
        private void processIsStatementValidCondition(ConditionBlock conditionBlock, Str conditionType,
            JsonSerializer condition)
        {
            Str varName = condition.getStr("var");
            string op = condition.getString("op", "");
            int value = condition.getInt("value", 0);
            Str varStorage = condition.getStr("varStorage");

            new Condition(conditionBlock, () =>
            {
                // Stays 0 when there is no target entity or the key is missing, so for example "<"
                // with value 1 then passes.
                int blackboardValue = 0;
                if (varStorage == SystemStrings.str_blackboard)
                {
                    if (_entityForConditions != null)
                    {
                        BlackboardComponent blackboard =
                            _entityForConditions.GetComponent<BlackboardComponent>(BlackboardComponent.index);
                        // A missing key only logs a warning and compares as 0; a present key is
                        // unboxed as int.
                        if (blackboard.myBlackboard.containsKey(varName))
                        {
                            blackboardValue = (int) blackboard.myBlackboard.get(varName);
                        }
                        else
                        {
                            GameContext.getLogger(LogLevel.debug)
                                ?.warn("red", "BB doesn't contain var:" + varName + ", defaulting to 0");
                        }
                    }
                }
                else if(varStorage == SystemStrings.str_logicManager)
                {
                    CalcVarBase logicVar = GameContext.logicManager.tryGetVariable(varName);
                    if (logicVar == null)
                    {
                        GameContext.getLogger(LogLevel.debug)?.log("red", "CalcVar doesn't exist: " + varName);
                        // A missing logic variable fails the condition outright instead of
                        // comparing against 0.
                        return false;
                    }

                    blackboardValue = TypeConvert.asInt(logicVar.getValue());
                }
               

                // Only >, <, ==, !=, >= and <= are understood; any other text, including an empty
                // op, logs and fails the condition.
                if (op.Length == 1)
                {
                    if (op[0] == '>')
                    {
                        return blackboardValue > value;
                    }
                    else if (op[0] == '<')
                    {
                        return blackboardValue < value;
                    }
                }
                else if (op.Length == 2)
                {
                    if (op[0] == '=' && op[1] == '=')
                    {
                        return value == blackboardValue;
                    }
                    else if (op[0] == '!' && op[1] == '=')
                    {
                        return value != blackboardValue;
                    }
                    else if (op[0] == '>' && op[1] == '=')
                    {
                        return blackboardValue >= value;
                    }
                    else if (op[0] == '<' && op[1] == '=')
                    {
                        return blackboardValue <= value;
                    }
                }

                GameContext.getLogger(LogLevel.debug)?.log("red", "op is invalid: " + op);

                return false;
            }) {type = conditionType};
        }

        /// <summary>
        /// Stores the target first because every condition closure reads _entityForConditions at
        /// evaluation time rather than capturing an entity at load time.
        /// </summary>
        public bool checkAllConditions(ForwardingEntity targetEntity)
        {
            _entityForConditions = targetEntity;
            return myConditionBlock.checkAllConditions();
        }

        /// <summary>
        /// Empty in the base. Overrides must call complete exactly once: iterateActions advances
        /// only from that callback, so a missing call stalls the chain and a second call would
        /// schedule the next action again.
        /// </summary>
        public virtual void process(FeatureBase feature, ForwardingEntity entity, ActionCallback complete)
        {
        }


        /// <summary>
        /// Callback handed to actions in sync mode, where their completion is not awaited.
        /// </summary>
        private static ActionCallback emptyDelegate = () => { };

        /// <summary>
        /// Applies a ';'-separated list such as
        /// "target=this;spawned=new;copy=$blackboard.hp;mode=run". forCreatedObject chooses whether
        /// the entries are written to entity's blackboard or to caller's.
        /// </summary>
        protected static void addBlackboardValue(Entity caller, Entity entity, string blackboardString,
            bool forCreatedObject)
        {
            string[] items = blackboardString.Split(';');
            foreach (string item in items)
            {
                _addBlackboardValue(caller, entity, item, forCreatedObject);
            }
        }

        private static void _addBlackboardValue(Entity caller, Entity newEntity, string blackboardString,
            bool forCreatedObject)
        {
            // Items that are not exactly a key and a value around a single '=' are dropped, as are
            // empty items left by a trailing ';'.
            string[] arr = parseBlackboard(blackboardString);

            if (arr != null)
            {
                BlackboardComponent blackboard;
                if (forCreatedObject)
                {
                    blackboard = newEntity.GetComponent<BlackboardComponent>(BlackboardComponent.index);
                }
                else
                {
                    blackboard = caller.GetComponent<BlackboardComponent>(BlackboardComponent.index);
                }


                // Nothing is written when the chosen entity has no blackboard.
                if (blackboard != null)
                {
                    object value;
                    // A $blackboard. reference copies the current value of the named key from the
                    // caller's blackboard, whichever blackboard is being written.
                    if (arr[1].IndexOf("$blackboard.") != -1)
                    {
                        string s = arr[1].Substring("$blackboard.".Length);
                        value = caller.GetComponent<BlackboardComponent>(BlackboardComponent.index).myBlackboard
                            .get(Str.create(s));
                    }
                    else if (arr[1] == "this")
                    {
                        // "this" stores the caller entity and "new" the created entity as objects;
                        // any other text is stored as the plain string, not converted to a number.
                        value = caller;
                    }
                    else if (arr[1] == "new")
                    {
                        value = newEntity;
                    }
                    else
                    {
                        value = arr[1];
                    }


                    blackboard.myBlackboard.set(Str.create(arr[0]), value);
                }
            }
        }

        /// <summary>
        /// Example: "hp=5" gives ["hp","5"]; "a=b=c" splits into three pieces and returns null, as
        /// do null and empty input.
        /// </summary>
        private static string[] parseBlackboard(string blackboard)
        {
            if (!string.IsNullOrEmpty(blackboard))
            {
                string[] res = blackboard.Split('=');
                if (res.Length == 2)
                {
                    return res;
                }
            }

            return null;
        }

        //need to always switch to gameplayProcessor to apply instant actions
        private static void iterateActions(FeatureBase feature, ActionList<ActionBase> actions, int index,
            ForwardingEntity entity, ActionCallback complete)
        {
            // Runs actions[index] and continues from its completion callback: the next action is
            // scheduled on the gameplay processor with zero delay, and complete is called after
            // the last one. If process throws synchronously, the exception is registered and
            // complete is called at once, so the remaining actions are not run.
            try
            {
                actions.get(index).process(feature, entity, () =>
                {
                    int nextIndex = index + 1;
                    if (nextIndex < actions.size())
                    {
                        GameContext.gameplayProcessor.Schedule(0, () =>
                            {
                                iterateActions(feature, actions, nextIndex, entity, complete);
                            },
                            "iterateActions", false, 0);
                    }
                    else
                    {
                        complete();
                    }
                });
            }
            catch (Exception e)
            {
                GameContext.errorManager.registerException(e, "");
                complete();
            }
        }

        public static void processAllActions(FeatureBase feature, ActionList<ActionBase> actions,
            ForwardingEntity entity, ActionCallback complete)
        {
            // An empty list completes immediately without reading feature.Sync.
            if (actions.size() == 0)
            {
                complete();
            }
            else if (feature.Sync)
            {
                // Sync mode runs every action in order within this call and ignores their
                // callbacks; a throwing action is registered and the loop continues, then complete
                // is called once.
                for (int i = 0; i < actions.size(); i++)
                {
                    try
                    {
                        actions.get(i).process(feature, entity, emptyDelegate);
                    }
                    catch (Exception e)
                    {
                        GameContext.errorManager.registerException(e, "");
                    }
                }

                complete();
            }
            else
            {
                // Async mode chains the actions through their callbacks, so complete fires after
                // the last one finishes.
                iterateActions(feature, actions, 0, entity, complete);
            }
        }

        /// <summary>
        /// Appends one action per item of the array under key, each built through ActionFabric so
        /// unknown names become NoAction; a missing key adds nothing.
        /// </summary>
        protected void loadActionsFromJson(JsonSerializer actionJson, string key, ActionList<ActionBase> array)
        {
            JsonSerializer.Array subactions = actionJson.getArray(key);
            if (subactions != null)
            {
                for (int i = 0; i < subactions.size(); i++)
                {
                    JsonSerializer subaction = subactions.getItem(i);
                    array.add(ActionFabric.loadFromJson(subaction));
                }
            }
        }
    }
}
