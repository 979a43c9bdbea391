/*
 * Game action that trades logic variables: if every cost variable holds at least its amount, the
 * costs are subtracted, the results are added and a CheckCraftActionEvent reports both lists. The
 * recipe comes from the JSON keys cost and result, each a semicolon-separated list of name=amount
 * pairs. If any cost is not met, no variable changes.
 */
using System;
using ni.game.logic.actions;
using ni.game.logic.features;
using ni.serialization;
using ni.utils;
using ni.utils.math;
using ni.utils.str;
using EditorEvents;
using Audio;
using Collections;
using Tweening;

namespace rescueteam.logic.actions {
    public class CheckCraftAction : ActionBase {

        private System.Collections.Generic.List<Pair<Str, int>> myCost = new System.Collections.Generic.List<Pair<Str, int>>();
        private System.Collections.Generic.List<Pair<Str, int>> myResult = new System.Collections.Generic.List<Pair<Str, int>>();

        public override void loadFromJson(JsonSerializer json) {
            base.loadFromJson(json);

            string costStr = json.getString("cost", "");
            // A leading # means the text names an app string constant whose value holds the pairs.
            if (costStr.StartsWith("#")) {
                costStr = GameContext.getApp().getStrSourceConstant(costStr.Substring(1)).String;
            }

            if (!String.IsNullOrEmpty(costStr)) {
                string[] costs = costStr.Split(';');
                foreach (string cost in costs) {
                    // An entry must split into exactly two parts with a non-empty name, e.g.
                    // "wood=3;stone=2" yields two pairs, while "wood" or "=3" is skipped.
                    var arr = cost.Split('=');
                    if (arr.Length == 2 && !String.IsNullOrEmpty(arr[0])) {
                        this.myCost.Add(new Pair<Str, int>(Str.create(arr[0]), NIMathUtils.ParseToInt(arr[1])));
                    }
                }
            }

            string resStr = json.getString("result", "");
            if (resStr.StartsWith("#")) {
                resStr = GameContext.getApp().getStrSourceConstant(resStr.Substring(1)).String;
            }
            if (!String.IsNullOrEmpty(resStr)) {
                string[] ress = resStr.Split(';');
                foreach (string res in ress) {
                    var arr = res.Split('=');
                    if (arr.Length == 2 && !String.IsNullOrEmpty(arr[0])) {
                        this.myResult.Add(new Pair<Str, int>(Str.create(arr[0]), NIMathUtils.ParseToInt(arr[1])));
                    }
                }
            }
        }

        public override ActionBase createInstance() {
            return new CheckCraftAction();
        }

        public override void process(FeatureBase feature, ForwardingEntity entity, ActionCallback complete) {
            base.process(feature, entity, complete);

            if (!EntityUtils.isEntityValid(entity)) {
                complete.Invoke();
                return;
            }

            // All costs are checked before any is paid, so a partial trade never happens; e.g. a
            // cost of wood=3 with wood at 5 passes and leaves 2.
            if (checkCost()) {
                for (int i = 0; i < myCost.Count; i++) {
                    var cost = myCost[i];
                    GameContext.logicManager.getVariable(cost.getFirst()).dec(cost.getSecond());
                }

                for (int i = 0; i < myResult.Count; i++) {
                    var res = myResult[i];
                    GameContext.logicManager.getVariable(res.getFirst()).inc(res.getSecond());
                }
             
               // The event carries the action's own lists by reference, so a listener that changes
               // them also changes the recipe.
               GameContext.eventRouter.fireEvent(new CheckCraftActionEvent(myCost, myResult));
            } 

            complete.Invoke();
        }

        /// <summary>
        /// Returns false at the first variable below its amount; an empty cost list passes, so the
        /// results are then granted for free.
        /// </summary>
        private bool checkCost() {
            for (int i = 0; i < myCost.Count; i++) {
                var cost = myCost[i];
                if (GameContext.logicManager.getVariableValueAsInt(cost.getFirst()) < cost.getSecond()) {
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Event fired after a successful craft, carrying the paid costs and the granted results.
    /// </summary>
    public class CheckCraftActionEvent : ni.events.AbstractEvent {
        public readonly System.Collections.Generic.List<Pair<Str, int>> cost;
        public readonly System.Collections.Generic.List<Pair<Str, int>> result;

        public CheckCraftActionEvent(System.Collections.Generic.List<Pair<Str, int>> cost, System.Collections.Generic.List<Pair<Str, int>> result) {
            this.cost = cost;
            this.result = result;
        }
    }
}
