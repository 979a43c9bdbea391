/*
 * Makes an entity wander around the spot it stood on when the action ran, until it finishes work
 * on an item. Each leg picks a random point on a circle of the configured radius around that
 * original spot. When the path ends, a scheduled callback either starts the next leg or stops. The
 * stop signal is a flag on the entity's blackboard, set by a one-shot FinishWorkOnItemEvent
 * listener. complete is called at once, so the wandering outlives the action.
 */
using System;

using ni.game.based;
using ni.game.logic;
using ni.game.units;
using ni.game.logic.actions;
using ni.game.logic.features;
using ni.serialization;
using ni.utils.math;
using ni.utils.str;

using EditorEvents;
using Editor;
using Tweening;
using Audio;
using ni.game.logic.workqueue;
using ni.events;

namespace rescueteam.logic.features
{
    public class RunAroundAction : ActionBase
    {
        bool isSpeedChanged = false;
        float mySpeed;
        float myRadius;
        int myDelay;

        static readonly Str strRunAroundCancelFlag = Str.create("runAroundCancelFlag");

        public override void loadFromJson(JsonSerializer actionJson)
        {
            base.loadFromJson(actionJson);
            myRadius = actionJson.getFloat("radius", 0.5f);
            myDelay = actionJson.getInt("delay", 500);

            // isSpeedChanged stores _getFloat's result, and only when it is true is the entity's
            // speed provider replaced.
            isSpeedChanged = actionJson._getFloat("speed", out mySpeed, 0.0f);
        }

        public override ActionBase createInstance()
        {
            return new RunAroundAction();
        }

        public override void process(FeatureBase feature, ForwardingEntity entity, ActionCallback complete)
        {
            base.process(feature, entity, complete);

            if (isSpeedChanged)
            {
                entity.GetComponent<ValueProviderComponent>(ValueProviderComponent.index).getValue = delegate () {
                    return mySpeed;
                };
            }

            ObjectTransform tdc = entity.GetComponent<ObjectTransform>(ObjectTransform.index);
            // The layer is carried as z, so every checkpoint stays on the entity's layer.
            runAroundPosition(entity, new UnityEngine.Vector3(tdc.x, tdc.y, tdc.GetLayer()));

            BlackboardComponent bbc = entity.GetComponent<BlackboardComponent>(BlackboardComponent.index);

            IListenerHolder finishWorkOnItemEventListenerHolder = null;
            // The holder variable is declared first so the delegate can unregister itself after
            // the first event for this entity.
            finishWorkOnItemEventListenerHolder = GameContext.eventRouter.registerListener(delegate (FinishWorkOnItemEvent evt) {
                if(evt.myEntity == entity) {
                    bbc.myBlackboard.set(strRunAroundCancelFlag, true);
                    finishWorkOnItemEventListenerHolder.unlisten();
                }
            });

            complete();
        }

        void runAroundPosition(ForwardingEntity entity, UnityEngine.Vector3 sourcePosition)
        {
            // For example, an angle of π/2 with radius 0.5 gives offsets (0, 0.5).
            float rndAngle = NIMathUtils.rndFloat() * (float)(Math.PI *2);
            float xOffset = (float)Math.Cos(rndAngle) * myRadius;
            float yOffset = (float)Math.Sin(rndAngle) * myRadius;

            // Offsets are always added to the original sourcePosition, passed unchanged into each
            // new leg, so every target lies within the radius of the starting spot.
            UnityEngine.Vector3 endPosition = new UnityEngine.Vector3(sourcePosition.x + xOffset, sourcePosition.y + yOffset, sourcePosition.z);

            BlackboardComponent bbc = entity.GetComponent<BlackboardComponent>(BlackboardComponent.index);
            PathFollowerComponent pathFollowerComponent = entity.GetComponent<PathFollowerComponent>(PathFollowerComponent.index);
            pathFollowerComponent.Reset();
            pathFollowerComponent.isFollowing = true;
            pathFollowerComponent.myCheckpoints.Add(endPosition);
            pathFollowerComponent.onFinish = delegate () {
                GameContext.gameplayProcessor.Schedule(myDelay, delegate () {
                    // The flag is checked only after a leg ends and the delay passes, so the
                    // current leg is finished before the entity stops. Removing the flag lets a
                    // later run of this action start fresh.
                    if(!bbc.myBlackboard.getValue<bool>(strRunAroundCancelFlag)) { 
                        runAroundPosition(entity, sourcePosition);
                    } else {
                        bbc.myBlackboard.remove(strRunAroundCancelFlag);
                    }
                    
                }, strRunAroundCancelFlag.String, false);
            };
        }
    }
}
