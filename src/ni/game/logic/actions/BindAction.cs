/*
 * Binds or unbinds the target entity to a game object descriptor, and reports each change with an
 * EntityBindActionEvent carrying the entity, the direction and the target signature. The direction
 * comes from the JSON "action" name, because ActionFabric registers this class for both bind and
 * unbind.
 */
using App;
using Audio;
using Editor;
using EditorEvents;
using ni.events;
using ni.game.logic.actions;
using ni.game.logic.features;
using ni.serialization;
using ni.utils;
using ni.utils.str;
using Tweening;

namespace ni.game.logic.actions
{
    public class EntityBindActionEvent : AbstractEvent
    {
        public readonly Entity myEntity;
        public readonly bool myIsBind;
        public readonly Str myTargetSignature;

        public EntityBindActionEvent(Entity entity, bool isBind, Str targetSignature)
        {
            myEntity = entity;
            myIsBind = isBind;
            myTargetSignature = targetSignature;
        }
    }

    public class BindAction : ActionBase
    {
        private bool myIsBind = true;
        private Str myTargetSignature;

        public override ActionBase createInstance()
        {
            return new BindAction();
        }

        public override void loadFromJson(JsonSerializer json)
        {
            base.loadFromJson(json);

            // Only "bind" selects binding; "unbind" or any other name selects unbinding.
            if (json.getString("action", "") == "bind")
            {
                myIsBind = true;
            }
            else
            {
                myIsBind = false;
            }

            myTargetSignature = json.getStr("targetSignature");
        }

        public override void process(FeatureBase feature, ForwardingEntity entity, ActionCallback complete)
        {
            base.process(feature, entity, complete);

            if (EntityUtils.isEntityValid(entity) && checkAllConditions(entity))
            {
                if (myIsBind)
                {
                    GameContext.gameObjectDescriptorManager.bindEntity(entity, myTargetSignature, true);
                    GameContext.eventRouter.fireEvent(new EntityBindActionEvent(entity, myIsBind, myTargetSignature));
                }
                else
                {
                    // Unbinding needs an existing bindings component that has a descriptor;
                    // otherwise nothing happens and no event fires.
                    EntityBindings bindings = entity.GetComponent<EntityBindings>(EntityBindings.index);
                    if (bindings != null && bindings.myGameObjectDescriptor != null)
                    {
                        bindings.myGameObjectDescriptor.unbind(entity);
                        GameContext.eventRouter.fireEvent(new EntityBindActionEvent(entity, myIsBind, myTargetSignature));
                    }
                }
            }

            complete();
        }
    }
}
