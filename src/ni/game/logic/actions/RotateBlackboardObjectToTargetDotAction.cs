/*
 * Turns an entity stored in the acting entity's blackboard toward a dot on the acting entity.
 */
using Audio;
using Editor;
using EditorEvents;
using ni.game.based;
using ni.serialization;
using ni.utils;
using ni.utils.str;
using UnityEngine;

namespace ni.game.logic.actions
{
    public class RotateBlackboardObjectToTargetDotAction : ActionBase
    {
        private Str myVar;
        private Str myDot;

        public override ActionBase createInstance()
        {
            return new RotateBlackboardObjectToTargetDotAction();
        }

        public override void loadFromJson(JsonSerializer actionJson)
        {
            base.loadFromJson(actionJson);
            myVar = actionJson.getStr("var");
            myDot = actionJson.getStr("dot");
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
                var blackboard = entity.GetComponent<BlackboardComponent>(BlackboardComponent.index);
                if (blackboard != null)
                {
                    // The value under "var" must be a ForwardingEntity; anything else, or a
                    // missing entry, makes the action do nothing.
                    var entityToRotate = blackboard.myBlackboard.get(myVar) as ForwardingEntity;
                    if (entityToRotate != null)
                    {
                        if (!Str.isNullOrEmpty(myDot))
                        {
                            // The dot position comes from the acting entity, while the entity
                            // being rotated is the one taken from the blackboard.
                            EntityUtils.rotateEntityToPoint(entityToRotate,
                                DotComponent.GetDotPosition(entity, myDot));
                        }
                    }
                }
            }

            complete.Invoke();
        }
    }
}
