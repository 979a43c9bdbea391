/*
 * Turns the acting entity toward a dot on the first entity found with the configured role.
 */
using Audio;
using Editor;
using EditorEvents;
using ni.game.based;
using ni.serialization;
using ni.utils;
using ni.utils.str;
using Tweening;
using UnityEngine;

namespace ni.game.logic.actions
{
    public class RotateToTargetAction : ActionBase
    {
        private Str myTargetRole;
        private Str myTargetDot;

        public override ActionBase createInstance()
        {
            return new RotateToTargetAction();
        }

        public override void loadFromJson(JsonSerializer actionJson)
        {
            base.loadFromJson(actionJson);
            myTargetRole = actionJson.getStr("targetRole");
            myTargetDot = actionJson.getStr("targetDot");
        }

        public override void process(ni.game.logic.features.FeatureBase feature, ForwardingEntity entity, ActionCallback complete)
        {
            base.process(feature, entity, complete);
            if (!EntityUtils.isEntityValid(entity))
            {
                complete.Invoke();
                return;
            }

            if (checkAllConditions(entity))
            {
                // Only the first entity with the role is used. With none, the entity is not
                // rotated, but complete is still invoked.
                var targets = GameContext.gameObjectDescriptorManager.getEntitiesWithRole(myTargetRole);
                if (targets != null && targets.Count > 0)
                {
                    EntityUtils.rotateEntityToPoint(entity, DotComponent.GetDotPosition(targets[0], myTargetDot));
                }
            }

            complete.Invoke();
        }
    }
}
