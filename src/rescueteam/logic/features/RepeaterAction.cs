/*
 * Schedules a repeating run of nested actions on the entity and reads the repeat count from a
 * level string. That string is a ';'-separated list of name+number pairs, and the first pair whose
 * name equals var supplies the number handed to the scheduler together with the delay. process
 * calls complete straight away and does not wait for the scheduled runs.
 */
using System;

using ni.game.logic;
using ni.game.units;
using ni.game.logic.actions;
using ni.game.logic.features;
using ni.serialization;
using ni.utils.str;
using ni.utils.math;
using ni.game.based;

using EditorEvents;
using Collections;
using Tweening;
using Audio;

namespace rescueteam.logic.features
{
    public class RepeaterAction : ActionBase
    {
        readonly ActionList<ActionBase> myActions = new ActionList<ActionBase>(8);

        Str myLevelString;
        Str myVar;
        /// <summary>
        /// This delay is passed to Schedule. It is 300 unless delayBetween is set.
        /// </summary>
        int delayBetweenRepeat = 300;

        public override void loadFromJson(JsonSerializer json)
        {
            base.loadFromJson(json);

            myLevelString = json.getStr("levelString");
            myVar = json.getStr("var");
            delayBetweenRepeat = json.getInt("delayBetween", 300);

            JsonSerializer.Array actionsJson = json.getArray("actions");
            if (actionsJson != null)
            {
                for (int i = 0; i < actionsJson.size(); i++)
                {
                    JsonSerializer j = actionsJson.getItem(i);
                    myActions.add(ActionFabric.loadFromJson(j));
                }
            }
        }


        public override ActionBase createInstance()
        {
            return new RepeaterAction();
        }

        public override void process(FeatureBase feature, ForwardingEntity entity, ActionCallback complete)
        {
            base.process(feature, entity, complete);

            if (checkAllConditions(entity))
            {
                Str levelWaveTimingString = LevelObject.getLevelObject().getLevelString(myLevelString);

                if(levelWaveTimingString != Str.Empty)
                {
                    string[] varPairs = levelWaveTimingString.String.Split(';');

                    foreach(string s in varPairs)
                    {
                        string[] varValue = s.Split('+');

                        // Given "wave+5;boss+2" and var "boss", the split yields "boss" and "2",
                        // so 2 is parsed and passed as the last argument of Schedule. The break
                        // means later pairs with the same name are ignored.
                        if(varValue[0] == myVar.ToString())
                        {
                            GameContext.gameplayProcessor.Schedule(delayBetweenRepeat, delegate () {
                                // Each scheduled run ignores the completion of the nested actions.
                                ActionBase.processAllActions(feature, myActions, entity, delegate () { });
                            }, "RepeaterAction", true, NIMathUtils.ParseToInt(varValue[1]));

                            break;
                        }
                    }
                }
            }

            complete();
        }
    }
}
