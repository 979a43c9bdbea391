/*
 * Sends a worker that has a pending work request to its target, and runs two action lists when it
 * arrives. The target is the request's entity or, when blackboardEntity is set, the entity stored
 * on the worker's blackboard under that key. The worker moves either through UnitsManager's
 * dot-following or, with ignoreSpots, to a single direct checkpoint at the target's dot. The
 * action's complete is handed to the worker's arrival actions, so it fires only after the worker
 * reaches the target and those actions finish.
 */
using System;

using ni.game.logic;
using ni.game.units;
using ni.game.logic.actions;
using ni.game.logic.features;
using ni.serialization;
using ni.utils.str;
using ni.game.spots;
using ni.game.logic.workqueue;
using UnityEngine;
using ni.animation.mesh;
using ni.utils;

using Editor;
using EditorEvents;
using Collections;
using Tweening;
using App;
using Audio;

namespace rescueteam.logic.features
{
    public class SendWorkerAction : ActionBase
    {
        ActionList<ActionBase> myActions = new ActionList<ActionBase>(8);
        /// <summary>
        /// actionsAtPlace run on the worker, and actionsAtPlaceOnTarget run on the target entity.
        /// </summary>
        ActionList<ActionBase> myActionsOnTarget = new ActionList<ActionBase>(8);

        bool isIgnoreSpots;
        Str entityDot;
        Str blackboardEntity;

        public override void loadFromJson(JsonSerializer json)
        {
            base.loadFromJson(json);

            isIgnoreSpots = json.getBool("ignoreSpots", false);
            blackboardEntity = json.getStr("blackboardEntity");
            entityDot = json.getStr("dot");

            JsonSerializer.Array actionsJson = json.getArray("actionsAtPlace");
            if(actionsJson != null)
            {
                for(int i = 0; i < actionsJson.size(); i++)
                {
                    JsonSerializer j = actionsJson.getItem(i);

                    myActions.add(ActionFabric.loadFromJson(j));
                }
            }

            JsonSerializer.Array actionsJsonOnTarget = json.getArray("actionsAtPlaceOnTarget");
            if(actionsJsonOnTarget != null)
            {
                for(int i = 0; i < actionsJsonOnTarget.size(); i++)
                {
                    JsonSerializer j = actionsJsonOnTarget.getItem(i);

                    myActionsOnTarget.add(ActionFabric.loadFromJson(j));
                }
            }
        }

        public override ActionBase createInstance()
        {
            return new SendWorkerAction();
        }

        public override void process(FeatureBase feature, ForwardingEntity entity, ActionCallback complete)
        {
            base.process(feature, entity, complete);

            if (checkAllConditions(entity))
            {
                WorkerState workerState = entity.GetComponent<WorkerState>(WorkerState.index);
                MeshAnimationComponent mac = entity.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index);
                AddEntityToQueueEvent ev = workerState.myWorkRequest;

                if (ev != null)
                {
                    BlackboardComponent blackboardComponent = entity.GetComponent<BlackboardComponent>(BlackboardComponent.index);
                    ForwardingEntity targetEntity = Str.isNullOrEmpty(blackboardEntity) ? ev.myEntity : blackboardComponent.myBlackboard.getValue<ForwardingEntity>(blackboardEntity);
                    if (isIgnoreSpots)
                    {
                        sendIgnoringSpots(entity, targetEntity, entityDot);
                    }
                    else
                    {
                        UnitsManager.sendCharacterToFollowTarget(entity, targetEntity, entityDot);

                    }
                    mac.Animator().setSequence(SystemStrings.str_run0, SequenceSwitchType.Normal);
                    PathFollowerComponent pathFollowerComponent = entity.GetComponent<PathFollowerComponent>(PathFollowerComponent.index);

                    // The arrival test is delegated to WorkerBaseFeature.atPlace for this worker
                    // and target.
                    pathFollowerComponent.myAtPlace = delegate () {
                        return WorkerBaseFeature.atPlace(entity, pathFollowerComponent, targetEntity, true);
                    };

                    // On arrival the worker's actions start first and carry complete. The target's
                    // actions run alongside with an empty callback, so the action does not wait
                    // for them.
                    pathFollowerComponent.onFinish = delegate () {
                        ActionBase.processAllActions(feature, myActions, entity, complete);

                        if (!isIgnoreSpots) {
                            // Without ignoreSpots, the worker is turned toward the target's dot,
                            // looked up with a null name.
                            EntityUtils.rotateEntityToPoint(entity, (UnityEngine.Vector2)DotComponent.GetDotPosition((Entity)targetEntity, (Str)null));
                        }
                        ActionBase.processAllActions(feature, myActionsOnTarget, targetEntity, delegate () { });

                        // Because the entry is cleared after arrival, running this action again
                        // needs a new value stored under blackboardEntity.
                        blackboardComponent.myBlackboard.remove(blackboardEntity);
                    };

                    // Returns without calling complete, which is deferred to the arrival actions.
                    return;
                }
                // With no work request there is nothing to do, so complete is called at once.
                complete();
            }
            else
            {
                complete();
            }
        }

        /// <summary>
        /// Sets a single checkpoint at the target's dot and skips spot handling. A supplied Dot is
        /// used directly; otherwise the dot is looked up by name. The dot's own z is added to the
        /// target's layer, so layer 5 and dot z 2 give checkpoint z 7. If no dot is found by name,
        /// z stays 0.
        /// </summary>
        void sendIgnoringSpots(Entity character, Entity target, Str dotName, Dot dot = null)
        {
            UnityEngine.Vector3 dotPosition;
            int z = 0;
            if (dot != null) {
                dotPosition = DotComponent.ComputeDotWorldPosition(target, dot, null, false);
                z = (int)dot.myPosition.z;
            }
            else {
                dotPosition = DotComponent.GetDotPosition(target, dotName);
                Dot gotDot = DotComponent.FindDotOnEntity(target, dotName);
                if (gotDot != null) {
                    z = (int)gotDot.myPosition.z;
                }
            }

            // If the index lookup returns null, the component is looked up again through the
            // engine's component key.
            PathFollowerComponent pathFollowerComponent = character.GetComponent<PathFollowerComponent>(PathFollowerComponent.index) ?? character.GetComponent<PathFollowerComponent>((ComponentKey)GameContext.entityEngine.getComponentKey<PathFollowerComponent>());

            int myLayer = target.GetComponent<ObjectTransform>(ObjectTransform.index).GetLayer();

            pathFollowerComponent.Reset();
            pathFollowerComponent.isFollowing = true;
            pathFollowerComponent.myCheckpoints.Add(new UnityEngine.Vector3(dotPosition.x,dotPosition.y, myLayer + z));
        }
    }
}
