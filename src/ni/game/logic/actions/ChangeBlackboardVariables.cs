/*
 * Applies a semicolon-separated list of integer operations to an entity's blackboard when the
 * action's conditions pass for that entity. loadFromJson stores the operation text once. process
 * then splits the text into entries, picks one operator for each entry, and hands it to
 * processOperation. That method parses the right-hand number and writes the result under the
 * left-hand name.
 */
using Audio;
using Collections;
using Editor;
using EditorEvents;
using ni.serialization;
using ni.utils;
using ni.utils.math;
using ni.utils.str;
using Tweening;

namespace ni.game.logic.actions
{
    public class ChangeBlackboardVariables : ActionBase
    {
        /// <summary>
        /// Raw "variables" text such as "gold+5;lives=3"; it is empty when the key is absent.
        /// </summary>
        private string myVariablesString;

        public override ActionBase createInstance()
        {
            return new ChangeBlackboardVariables();
        }

        public override void loadFromJson(JsonSerializer json)
        {
            base.loadFromJson(json);
            myVariablesString = json.getString("variables", "");
        }

        public override void process(features.FeatureBase feature, ForwardingEntity entity, ActionCallback complete)
        {
            base.process(feature, entity, complete);


            // complete() is called even when the conditions fail.
            if (checkAllConditions(entity))
            {
                BlackboardComponent blackboardComponent = entity.GetComponent<BlackboardComponent>(BlackboardComponent.index);
                processAllOperations(blackboardComponent.myBlackboard, myVariablesString);
            }

            complete();
        }

        private void processAllOperations(KeyValueMap<Str, object> blackboard, string variablesString)
        {
            string[] operations = variablesString.Split(';');

            foreach (string operation in operations)
            {
                // Operators are tested in order. '+' wins first, and '-' is chosen only when no
                // '=' or '*' appears. So "x=-3" assigns -3 and "x*-2" multiplies by -2. Entries
                // with no operator, including the empty one after a trailing ';', are skipped.
                if (operation.Contains("+"))
                {
                    processOperation(operation, '+', blackboard);
                }
                else if (operation.Contains("-") && !operation.Contains("=") && !operation.Contains("*"))
                {
                    processOperation(operation, '-', blackboard);
                }
                else if (operation.Contains("="))
                {
                    processOperation(operation, '=', blackboard);
                }
                else if (operation.Contains("*"))
                {
                    processOperation(operation, '*', blackboard);
                }
            }
        }

        private void processOperation(string expression, char op, KeyValueMap<Str, object> blackboard)
        {
            string[] opArray = expression.Split(op);
            Str keyVarName = Str.create(opArray[0]);

            int value;
            // Only the text between the first and second operator is parsed, so "a+1+2" adds 1. An
            // invalid number logs and leaves the variable unchanged.
            if (NIMathUtils.TryParse(opArray[1], out value) == false)
            {
                GameContext.getLogger(LogLevel.debug)?.log("red", "value is invalid in expression: " + expression);
                return;
            }

            // A missing key starts at 0, so "a-4" on an absent key stores -4. The cast requires an
            // existing value to be a boxed int.
            int bbValue = 0;
            if (blackboard.containsKey(keyVarName))
            {
                bbValue = (int) blackboard.get(keyVarName);
            }

            switch (op)
            {
                case '+':
                    blackboard.set(keyVarName, bbValue + value);
                    return;
                case '*':
                    blackboard.set(keyVarName, bbValue * value);
                    return;
                case '-':
                    blackboard.set(keyVarName, bbValue - value);
                    return;
                case '=':
                    blackboard.set(keyVarName, value);
                    return;
            }
        }
    }
}
