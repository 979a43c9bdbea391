/*
 * Makes a worker throw a newly created object at the entity it was asked to work on, then reacts
 * to what was hit. process spawns an entity of the given role at the worker, flies it along a
 * 21-checkpoint arc to targetDot on the work entity, and tweens its scale up from 0.2 while
 * spinning it. When the flight ends, an electrobug target is led to the thrown object and plays an
 * animation exchange that ends by calling complete. Any other target gets the nested action lists,
 * and a barrier17 target is also moved above the thrown object. complete is deferred to the
 * arrival handler unless the conditions fail or there is no work request.
 */
using System;

using ni.game.logic;
using ni.game.logic.actions;
using ni.game.logic.features;
using ni.serialization;
using ni.utils.str;

using EditorEvents;
using Editor;
using Collections;
using Tweening;
using App;
using Audio;
using UnityEngine;
using ni.animation.mesh;
using ni.tween;
using ni.events;
using ni.game.units;
using ni.game.spots;
using ni.game.logic.workqueue;
using ni.utils;

namespace rescueteam.logic.features
{
    public class ThrowObject : ActionBase
    {
        static readonly Str lightningName = Str.create("barrier17");
        static readonly Str electrobugName = Str.create("electrobug");
        static readonly Str trapName = Str.create("trap");

        /// <summary>
        /// This is the speed the thrown object's value provider returns during flight. It is 0.04
        /// unless speed is set.
        /// </summary>
        private float mySpeed = 0.04f;
        private float myXOffset;
        private float myYOffset;
        private float myZOffset;
        private Str targetDot;
        private Str myRole;
        /// <summary>
        /// The scale the tween reaches; the object starts at 0.2.
        /// </summary>
        private float myScaleX = 0.6f;
        private float myScaleY = 0.6f;
        private bool isRotating = true;

        ActionList<ActionBase> myActions = new ActionList<ActionBase>(8);
        ActionList<ActionBase> myActionsOnTarget = new ActionList<ActionBase>(8);

        public override void loadFromJson(JsonSerializer json)
        {
            base.loadFromJson(json);
            mySpeed = json.getFloat("speed", 0.04f);
            myXOffset = json.getFloat("xOffset", 0f);
            myYOffset = json.getFloat("yOffset", 0f);
            myZOffset = json.getFloat("zOffset", 0f);
            targetDot = json.getStr("targetDot");
            myScaleX = json.getFloat("scaleX", 0.6f);
            myScaleY = json.getFloat("scaleY", 0.6f);
            myRole = json.getStr("role");
            isRotating = json.getBool("isRotating", true);

            JsonSerializer.Array actionsJson = json.getArray("actionsAtPlace");
            if (actionsJson != null)
            {
                for (int i = 0; i < actionsJson.size(); i++)
                {
                    JsonSerializer j = actionsJson.getItem(i);

                    myActions.add(ActionFabric.loadFromJson(j));
                }
            }

            JsonSerializer.Array actionsJsonOnTarget = json.getArray("actionsAtPlaceOnTarget");
            if (actionsJsonOnTarget != null)
            {
                for (int i = 0; i < actionsJsonOnTarget.size(); i++)
                {
                    JsonSerializer j = actionsJsonOnTarget.getItem(i);

                    myActionsOnTarget.add(ActionFabric.loadFromJson(j));
                }
            }
        }

        public override ActionBase createInstance()
        {
            return new ThrowObject();
        }

        public override void process(FeatureBase feature, ForwardingEntity entity, ActionCallback complete)
        {
            base.process(feature, entity, complete);

            if (checkAllConditions(entity))
            {
                WorkerState workerState = entity.GetComponent<WorkerState>(WorkerState.index);
                BlackboardComponent bbcOwner = entity.GetComponent<BlackboardComponent>(BlackboardComponent.index);
                AddEntityToQueueEvent ev = workerState.myWorkRequest;
                
                if (ev != null)
                {
                    ForwardingEntity newEntity = GameContext.gameObjectDescriptorManager.createAndBindEntity(myRole, false);

                    newEntity.GetComponent<NameComponent>(NameComponent.index).SetNameComponentData(myObjName);

                    GameContext.gameObjectDescriptorManager.bindEntity(newEntity);

                    ObjectTransform workTdc = ev.myEntity.GetComponent<ObjectTransform>(ObjectTransform.index);
                    ObjectTransform tdcNew = newEntity.GetComponent<ObjectTransform>(ObjectTransform.index);

                    tdcNew.SetLayer(workTdc.GetLayer());
                    MeshAnimationComponent macNew = newEntity.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index);

                    // Scale is forced to 0.2 and read back, so each delta is the configured scale
                    // minus 0.2. With scaleX 0.6, deltaScaleX is 0.4.
                    tdcNew.SetScale(0.2f, 0.2f);
                    float oldScaleX = tdcNew.GetScaleX();
                    float oldScaleY = tdcNew.GetScaleY();
                    float deltaScaleX = myScaleX - oldScaleX;
                    float deltaScaleY = myScaleY - oldScaleY;
                    float oldAngle = tdcNew.GetXYAngle();
                    // With a starting angle of 0, deltaAngle is 360, so the angle goes from -360
                    // at k = 1 to 0 at k = 0, which is one full turn.
                    float deltaAngle = 360f - oldAngle;

                    // Places the object relative to the worker, with Str.Empty as the dot name and
                    // the configured x, y and z offsets.
                    UnitsManager.placeEntityAtDot(newEntity, Str.Empty, entity, false, myXOffset, myYOffset, myZOffset);

                    UnityEngine.Vector3 target = DotComponent.GetDotPosition((Entity)ev.myEntity, targetDot);

                    // The target keeps the dot's x and y but takes the thrown object's layer as z,
                    // read after placement.
                    UnityEngine.Vector3 finish = new UnityEngine.Vector3(target.x, target.y, tdcNew.GetLayer() );
                    flyToTarget(newEntity, tdcNew.GetPosition2D(), finish);

                    // k is the tween value. At k = 1 the scale is 0.2 and at k = 0 it is
                    // scaleX/scaleY. For example, k = 0.5 with scaleX 0.6 gives 0.2 + 0.4 × 0.5 =
                    // 0.4.
                    ITweener tween = new FloatTween(1.5f, 1, 0, EaseFunctions2.Linear, delegate (object value) {
                        float k = (float)value;
                        
                        float newScaleX = oldScaleX + deltaScaleX * (1 - k);
                        float newScaleY = oldScaleY + deltaScaleY * (1 - k);
                        tdcNew.SetScale(newScaleX,newScaleY);

                        if(isRotating) {
                            float newAngle = oldAngle - deltaAngle * k;
                            tdcNew.SetXYAngle(newAngle);
                        }
                    }, true);

                    // If the thrown object's animator is destroyed while the tween is still
                    // running, the tween is stopped and destroyed so its callback no longer sets
                    // that transform.
                    macNew.Animator().addDestroyHandler(delegate ()
                    {
                        if (tween.IsRunning())
                        {
                            tween.Stop(false);
                            tween.destroy(false);
                        }

                    }, null);

                    macNew.Animator().addCollider(null);

                    TweenManager.addTween(tween);

                    // Everything that follows the flight, including the action's completion, runs
                    // from this handler.
                    newEntity.GetComponent<PathFollowerComponent>(PathFollowerComponent.index).onFinish = delegate () {
                        if (!tween.IsRunning())
                        {
                            tween.Stop(false);
                            tween.destroy(false);
                        }

                        ForwardingEntity workEntity = ev.myEntity;

                        // Targets are told apart by their NameComponent name. For electrobug, the
                        // thrown object and the bug are stored on the worker's blackboard under
                        // trap and electrobug, and sendElectroBug takes over complete.
                        // actionsAtPlace are not run in this branch.
                        if (workEntity.GetComponent<NameComponent>(NameComponent.index).Name == electrobugName) {
                            bbcOwner.myBlackboard.set(trapName, newEntity);
                            bbcOwner.myBlackboard.set(electrobugName, workEntity);
                            sendElectroBug(workEntity, newEntity, complete);
                        }
                        else {
                            // For barrier17, the target is flown to just above the thrown object,
                            // which is stored on the worker's blackboard under barrier17 before
                            // the action lists run.
                            if (workEntity.GetComponent<NameComponent>(NameComponent.index).Name == lightningName){
                                flyLightning(workEntity, tdcNew);
                                bbcOwner.myBlackboard.set(lightningName, newEntity);
                            }
                            // complete goes with the actions run on the thrown object. The
                            // target's actions get an empty callback and are not waited for.
                            ActionBase.processAllActions(feature, myActions, newEntity, complete);
                            ActionBase.processAllActions(feature, myActionsOnTarget, ev.myEntity, delegate () { });
                        }

                    };

                    // This return skips the complete below, which is deferred to the arrival
                    // handler.
                    return;
                }
            }
      
            // This line is reached when the conditions fail or the worker has no work request.
            complete();
        }

        /// <summary>
        /// Builds an arced path of 20 evenly spaced steps from start to finish, plus the finish
        /// itself, each at the object's layer. The arc height h is 0 when the horizontal distance
        /// is under 0.4, and otherwise that distance minus 0.01. Speed is fixed through the
        /// entity's value provider.
        /// </summary>
        void flyToTarget(ForwardingEntity entity, UnityEngine.Vector2 startPosition, UnityEngine.Vector3 finishPosition) {
            entity.GetComponent<ValueProviderComponent>((ComponentKey)GameContext.entityEngine.getComponentKey<ValueProviderComponent>()).getValue = delegate ()
            {
                return mySpeed;
            };

            PathFollowerComponent pathFollowerComponent = entity.GetComponent<PathFollowerComponent>((ComponentKey)GameContext.entityEngine.getComponentKey<PathFollowerComponent>());
            ObjectTransform tdc = entity.GetComponent<ObjectTransform>(ObjectTransform.index);

            pathFollowerComponent.isFollowing = true;

            // For example, start x 0 and finish x 2 give h = 1.99.
            float h = Math.Abs(finishPosition.x - startPosition.x) < 0.4 ? 0 : -0.01f + Math.Abs(finishPosition.x - startPosition.x);

            UnityEngine.Vector2 fullStep = new UnityEngine.Vector2(finishPosition.x - startPosition.x, finishPosition.y - startPosition.y);

            int steps = 20;
            float xStep = fullStep.x / steps;
            float yStep = fullStep.y / steps;
            for (int i = 1; i <= steps / 2; i++)
            {
                // On the rising half the y offset is h·i/40, which peaks at h/4 on step 10; for h
                // = 1.99 that is about 0.4975.
                float y = startPosition.y + yStep * i + h * i / steps / 2;
                UnityEngine.Vector3 position = new UnityEngine.Vector3(startPosition.x + xStep * i, y, tdc.GetLayer());
                pathFollowerComponent.myCheckpoints.Add(position);
                // Logs an error if a checkpoint's z falls outside the range 0 to 29.
                if(position.z < 0 || position.z > 29) {
                    UnityEngine.Debug.LogError("hi");
                }
            }

            for (int i = steps / 2 + 1; i <= steps; i++)
            {
                // The falling half mirrors the rise with h·(20 − i)/40, so the offset returns to 0
                // at step 20, where x and y equal the finish.
                float y = startPosition.y + yStep * i + h * (steps-i) / steps / 2; 
                UnityEngine.Vector3 position = new UnityEngine.Vector3(startPosition.x + xStep * i, y, tdc.GetLayer());
                pathFollowerComponent.myCheckpoints.Add(position);
                if (position.z < 0 || position.z > 29)
                {
                    UnityEngine.Debug.LogError("hi");
                }
            }

            pathFollowerComponent.myCheckpoints.Add(finishPosition);
            if (finishPosition.z < 0 || finishPosition.z > 29)
            {
                UnityEngine.Debug.LogError("hi");
            }
        }

        /// <summary>
        /// Sends the lightning target to a point 0.4 above the thrown object, on the object's
        /// layer, at a fixed speed of 0.04.
        /// </summary>
        void flyLightning(ForwardingEntity lightning, ObjectTransform tdcTrap){
            lightning.GetComponent<ValueProviderComponent>((ComponentKey)GameContext.entityEngine.getComponentKey<ValueProviderComponent>()).getValue = delegate ()
            {
                return 0.04f;
            };

            PathFollowerComponent pathFollowerComponent = lightning.GetComponent<PathFollowerComponent>((ComponentKey)GameContext.entityEngine.getComponentKey<PathFollowerComponent>());
            pathFollowerComponent.isFollowing = true;

            UnityEngine.Vector3 position = new UnityEngine.Vector3(tdcTrap.x, tdcTrap.y +0.4f, tdcTrap.GetLayer());
            pathFollowerComponent.myCheckpoints.Add(position);
        }

        /// <summary>
        /// Moves the electrobug to a point 0.5 from the trap on the bug's side. It then plays the
        /// trap's work1, the bug's work1 and the trap's return to work0, calling complete only at
        /// the very end. For example, with the bug at (3, 0) and the trap at (0, 0), the gap is
        /// (0.5, 0) and the bug stops at (0.5, 0).
        /// </summary>
        void sendElectroBug(ForwardingEntity electrobugEntity, ForwardingEntity newEntity, ActionCallback complete)
        {
            ObjectTransform tdcTrap = newEntity.GetComponent<ObjectTransform>(ObjectTransform.index);

            UnityEngine.Vector3 trapPosition = tdcTrap.GetPosition3D();

            electrobugEntity.GetComponent<ValueProviderComponent>((ComponentKey)GameContext.entityEngine.getComponentKey<ValueProviderComponent>()).getValue = delegate ()
            {
                return 0.04f;
            };

            ObjectTransform tdcEB = electrobugEntity.GetComponent<ObjectTransform>(ObjectTransform.index);

            // The difference is normalized in 3D and then cast to Vector2, which drops z, so any
            // layer difference between bug and trap shortens the x/y gap.
            UnityEngine.Vector2 gap = 0.5f * (tdcEB.GetPosition3D() - trapPosition).normalized;

            PathFollowerComponent pathFollowerComponent = electrobugEntity.GetComponent<PathFollowerComponent>((ComponentKey)GameContext.entityEngine.getComponentKey<PathFollowerComponent>());

            pathFollowerComponent.isFollowing = true;
            UnityEngine.Vector3 position = new UnityEngine.Vector3(trapPosition.x + gap.x, trapPosition.y + gap.y, tdcTrap.GetLayer());
            pathFollowerComponent.myCheckpoints.Add(position);

            pathFollowerComponent.onFinish = delegate () {

                MeshAnimationComponent macEB = electrobugEntity.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index);

                MeshAnimationComponent macTrap = newEntity.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index);
                AnimationComponent trapDtc = newEntity.GetComponent<AnimationComponent>(AnimationComponent.index);

                MeshAnimator maTrap = macTrap.Animator();
                maTrap.setInSequenceLength(SystemStrings.str_work1, 450);
                // The end hook is installed before work1 is started below, so it is in place when
                // that sequence ends.
                maTrap.getSequence(SystemStrings.str_work1).endOfAnimationHook = delegate () {
                    macEB.Animator().setSequence(SystemStrings.str_work1, SequenceSwitchType.Normal);
                    // Once the trap's animation stops, the trap is forced back to work0 and played
                    // again, and only then is the action completed.
                    trapDtc.Stop(delegate () {

                        maTrap.setSequence(SystemStrings.str_work0, SequenceSwitchType.Force);
                        trapDtc.StartPlaying();

                        complete();
                            
                    }, SequenceSwitchType.Normal);
                };

                maTrap.setSequence(SystemStrings.str_work1, SequenceSwitchType.Normal);
                
            };
        }

    }
}
