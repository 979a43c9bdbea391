/*
 * Sets the level's darkness alpha to the "alpha" value, 0 when absent, if the entity is valid, the
 * conditions pass and a level object exists; complete is called on every path.
 */
using Audio;
using EditorEvents;
using ni.game.based;
using ni.game.logic.features;
using ni.serialization;
using ni.utils;

namespace ni.game.logic.actions
{
    public class ChangeDarknessAlphaAction : ActionBase
    {
        private float myAlpha;

        public override ActionBase createInstance()
        {
            return new ChangeDarknessAlphaAction();
        }

        public override void loadFromJson(JsonSerializer json)
        {
            base.loadFromJson(json);
            myAlpha = json.getFloat("alpha", 0.0f);
        }

        public override void process(FeatureBase feature, ForwardingEntity entity, ActionCallback complete)
        {
            base.process(feature, entity, complete);
            if (!EntityUtils.isEntityValid(entity))
            {
                complete();
                return;
            }

            if (checkAllConditions(entity))
            {
                LevelObject levelObject = LevelObject.getLevelObject();
                if (levelObject != null)
                {
                    levelObject.setDarknessAlpha(myAlpha);
                }
            }

            complete();
        }
    }
}
