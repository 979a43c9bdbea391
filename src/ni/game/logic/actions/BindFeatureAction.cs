/*
 * Binds or unbinds a named feature on the target entity through
 * GameObjectDescriptorManager.bindFeature when the entity is valid and the conditions pass;
 * complete is always called.
 */
using Audio;
using EditorEvents;
using ni.utils.str;
using ni.game.logic.features;
using ni.serialization;
using ni.utils;

namespace ni.game.logic.actions
{
    public class BindFeatureAction : ActionBase
    {
        private bool myIsBind = true;
        private Str myFeatureName;

        public override ActionBase createInstance()
        {
            return new BindFeatureAction();
        }


        public override void loadFromJson(JsonSerializer actionJson)
        {
            base.loadFromJson(actionJson);
            // "bindFeature" selects binding; the unbindFeature name, or any other name, selects
            // unbinding.
            if (actionJson.getString("action", "") == "bindFeature")
            {
                myIsBind = true;
            }
            else
            {
                myIsBind = false;
            }

            myFeatureName = actionJson.getStr("featureName");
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
                GameObjectDescriptorManager.bindFeature(entity, myFeatureName, myIsBind);
            }
            
            complete();
        }
    }
}
