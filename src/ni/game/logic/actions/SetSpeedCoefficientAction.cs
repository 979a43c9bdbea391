/*
 * Sets the level-wide speed logic coefficient for a role through
 * EELevelObject.setSpeedLogicCoefficient.
 */
using Audio;
using EditorEvents;
using ni.game.based;
using ni.game.logic.features;
using ni.serialization;
using ni.utils;
using ni.utils.str;

namespace ni.game.logic.actions
{
    public class SetSpeedCoefficientAction : ActionBase
    {
        private Str myRole;
        private float myValue;

        public override ActionBase createInstance()
        {
            return new SetSpeedCoefficientAction();
        }

        public override void loadFromJson(JsonSerializer json)
        {
            base.loadFromJson(json);
            myRole = json.getStr("role");
            // A missing "value" gives 0.
            myValue = json.getFloat("value", 0);
        }

        public override void process(FeatureBase feature, ForwardingEntity entity, ActionCallback complete)
        {
            base.process(feature, entity, complete);

            // Applied whenever the entity is valid, without consulting checkAllConditions;
            // complete runs in either case.
            if (EntityUtils.isEntityValid(entity))
            {
                EELevelObject.setSpeedLogicCoefficient(myRole, myValue);
            }

            complete.Invoke();
        }
    }
}
