/*
 * Moves the acting entity to a target found by role or by label. An alternative target list and
 * dot are used when the main choice fails. process picks the target by shortest passable path, or
 * at random among passable ones. It then gives the entity orientation, path following, a speed
 * provider and a path-following brain. The entity is sent straight to a point, to the first free
 * dot of the chosen name, or by dot name alone. The actionsAtPlace actions are wrapped in a
 * delegate stored in the entity's blackboard under that key, and complete is invoked at once.
 */
using System;
using System.Collections.Generic;
using App;
using Audio;
using Collections;
using Editor;
using EditorEvents;
using ni.ai.b3;
using ni.animation.mesh;
using ni.algo.graph;
using ni.events;
using ni.game.based;
using ni.game.logic.features;
using ni.game.logic.workqueue;
using ni.game.spots;
using ni.game.units;
using ni.serialization;
using ni.utils;
using ni.utils.math;
using ni.utils.str;
using Tweening;
using UnityEngine;

namespace ni.game.logic.actions
{
    public class SendCharacter : ActionBase
    {
        private Str myCharacterSequence;
        private Str myTarget;
        private Str myAlternative;
        private Str mySearchBy;
        private Str myTargetDot;
        private Str myAlternativeDot;
        private bool isSpeedChanged;
        private float mySpeed = 0.045f;
        private bool myIgnoreSpots;
        /// <summary>
        /// This initializer is overwritten by loadFromJson, where the default is false.
        /// </summary>
        private bool sendToFreeDot = true;
        private bool isClosestPath = true;
        private bool blockOrientation;
        /// <summary>
        /// When set, sendIgnoringSpots reads the destination from the entity's blackboard instead
        /// of from a dot.
        /// </summary>
        private bool myGetPositionFromBlackBoard;

        /// <summary>
        /// Actions to run at the destination, loaded from the actionsAtPlace array.
        /// </summary>
        private ActionList<ActionBase> myActions = new ActionList<ActionBase>(8);

        public override ActionBase createInstance()
        {
            return new SendCharacter();
        }

        public override void loadFromJson(JsonSerializer actionJson)
        {
            base.loadFromJson(actionJson);
            myCharacterSequence = actionJson.getStr("characterSequence");
            myTarget = actionJson.getStr("target");
            myAlternative = actionJson.getStr("alternative");
            // "searchBy" defaults to role; label is the only other accepted value.
            mySearchBy = actionJson.getStr("searchBy", SystemStrings.str_role);
            myTargetDot = actionJson.getStr("targetDot");
            myAlternativeDot = actionJson.getStr("alternativeDot");
            myIgnoreSpots = actionJson.getBool("ignoreSpots", false);
            sendToFreeDot = actionJson.getBool("sendToFreeDot", false);
            // mySpeed receives the value, or 0.045, through out; the returned flag goes to
            // isSpeedChanged.
            isSpeedChanged = actionJson._getFloat("speed", out mySpeed, 0.045f);
            isClosestPath = actionJson.getBool("closestPath", true);
            blockOrientation = actionJson.getBool("blockOrientation", false);
            myGetPositionFromBlackBoard = actionJson.getBool("getPositionFromBlackBoard", false);

            var complete = actionJson.getArray(SystemStrings.str_actionsAtPlace.String);
            if (complete != null)
            {
                for (var i = 0; i < complete.size(); i++)
                {
                    var arr = complete.getItem(i);
                    myActions.add(ActionFabric.loadFromJson(arr));
                }
            }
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
                List<ForwardingEntity> targets, alternativeTargets;
                // The main and alternative lists are read the same way. Any searchBy other than
                // role or label ends the action without moving the entity.
                if (mySearchBy == SystemStrings.str_role)
                {
                    targets = GameContext.gameObjectDescriptorManager.getEntitiesWithRole(myTarget);
                    alternativeTargets = GameContext.gameObjectDescriptorManager.getEntitiesWithRole(myAlternative);
                }
                else if (mySearchBy == SystemStrings.str_label)
                {
                    targets = LabelComponent.GetLabeledEntities(myTarget);
                    alternativeTargets = LabelComponent.GetLabeledEntities(myAlternative);
                }
                else
                {
                    complete.Invoke();
                    return;
                }

                var targetDot = myTargetDot;
                // When no main target exists, the alternative list and alternative dot take over
                // for the rest of the method. When both lists are empty, nothing is sent.
                if (targets == null || targets.Count == 0)
                {
                    if (alternativeTargets == null || alternativeTargets.Count == 0)
                    {
                        complete.Invoke();
                        return;
                    }

                    targetDot = myAlternativeDot;
                    targets = alternativeTargets;
                }

                ForwardingEntity target = null;

                // In closest mode, the target with the fewest path nodes among passable paths is
                // chosen. If none is passable, the alternatives are tried, and their dot is used
                // on success.
                if (isClosestPath)
                {
                    target = getEntityWithShortestPath(entity, targets);
                    if (target == null && alternativeTargets != null && alternativeTargets.Count != 0)
                    {
                        target = getEntityWithShortestPath(entity, alternativeTargets);
                        if (target != null)
                        {
                            targetDot = myAlternativeDot;
                        }
                    }
                }
                else
                {
                    //choose random
                    List<ForwardingEntity> goodTargets = getTargetsWithUnblockedPath(entity, targets);
                    // When no main target has an unblocked path, the alternatives are filtered
                    // instead. The alternative dot is chosen even if that list also turns out
                    // empty.
                    if (goodTargets.Count == 0 && alternativeTargets != null && alternativeTargets.Count > 0)
                    {
                        goodTargets = getTargetsWithUnblockedPath(entity, alternativeTargets);
                        targetDot = myAlternativeDot;
                    }

                    if (goodTargets.Count != 0)
                    {
                        // One of the passable targets is picked using NIMathUtils.randomNormal as
                        // the index.
                        var chosenTargetNumber = NIMathUtils.randomNormal(0, goodTargets.Count);
                        target = goodTargets[chosenTargetNumber];
                    }
                }

                // With no passable target, the first entry of targets is used anyway. targets is
                // non-empty here, because empty main and alternative lists already returned above.
                if (target == null)
                {
                    target = targets[0];
                }

                // An OrientationComponent is added only when blockOrientation is false.
                if (blockOrientation)
                {
                    entity.GetComponentByType(typeof(OrientationComponent));
                }
                else
                {
                    entity.WithComponent(GameContext.entityEngine.getComponentKey<OrientationComponent>());
                }

                entity.WithComponent(GameContext.entityEngine.getComponentKey<PathFollowerComponent>());
                // The speed lambda reads mySpeed on each call.
                entity.GetComponent<ValueProviderComponent>(GameContext.entityEngine.getComponentKey<ValueProviderComponent>()).getValue = () => { return mySpeed; };
                entity.WithComponent(GameContext.entityEngine.getComponentKey<BrainComponent>());
                // ignoreSpots takes precedence over sendToFreeDot; with neither set, only the
                // target dot name is passed.
                if (myIgnoreSpots)
                {
                    sendIgnoringSpots(entity, target, targetDot);
                }
                else if (sendToFreeDot)
                {
                    var busyDots = new List<Dot>();
                    var dotComponent = target.GetComponent<DotComponent>(DotComponent.index);
                    // Collects every dot of the target that matches targetDot; the list holds free
                    // and busy candidates alike.
                    dotComponent.AppendDotsByData(targetDot, busyDots);
                    var success = false;

                    for (int i = 0; i < busyDots.Count; i++)
                    {
                        // Takes the first dot not marked busy and marks it busy at once, so the
                        // next character sent here picks another. For example, with dot A busy and
                        // dots B and C free, the entity goes to B and B becomes busy.
                        if (!dotComponent.IsBusyDot(busyDots[i].myId))
                        {
                            GameContext.getLogger(LogLevel.debug)?.log("red",
                                "EntityVersion=" + entity.getId().ToString() + ".Set dot as busy. Dot ID=" +
                                busyDots[i].myId.ToString());
                            UnitsManager.sendCharacterToFollowTarget(entity, target, targetDot, busyDots[i]);
                            dotComponent.AddBusyDot(busyDots[i].myId);
                            success = true;
                            break;
                        }
                    }

                    // If every matching dot is busy, or none match, the entity is still sent, by
                    // dot name only.
                    if (!success)
                    {
                        UnitsManager.sendCharacterToFollowTarget(entity, target, targetDot);
                    }
                }
                else
                {
                    UnitsManager.sendCharacterToFollowTarget(entity, target, targetDot);
                }

                var subBrain = entity.GetComponent<BrainComponent>(BrainComponent.index);
                // A fresh brain running the path-following tree is created after the send.
                subBrain.myBrain = new Blackboard(entity);
                subBrain.myBrain.setRootTask(AIEngine.getBTree(SystemStrings.str_pathFollowing));
                var blackboardComponent = entity.GetComponent<BlackboardComponent>(BlackboardComponent.index);
                var actionsAtPlace = new ActionsAtPlace(feature, myActions);
                // Running this delegate processes myActions with the feature captured in
                // ActionsAtPlace and an empty completion callback.
                ActionCallback onPathEnd = delegate
                {
                    ActionBase.processAllActions(actionsAtPlace.Feature, actionsAtPlace.Actions, entity,
                        delegate
                        {
                        });
                };

                // Stored under the same key used for the JSON array, replacing any delegate a
                // previous send left there.
                blackboardComponent.myBlackboard.set(SystemStrings.str_actionsAtPlace, onPathEnd);

                var animationComponent = entity.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index);
                var meshAnimator = animationComponent.Animator();
                var currentSeq = meshAnimator.getCurrentSequenceName(false);
                // Without a configured sequence, run0 is set with Normal switching, and only if it
                // is not already playing. A configured sequence is set with Force when it differs
                // from the current one.
                if (Str.isNullOrEmpty(myCharacterSequence))
                {
                    if (currentSeq != SystemStrings.str_run0)
                    {
                        meshAnimator.setSequence(SystemStrings.str_run0, SequenceSwitchType.Normal);
                    }
                }
                else if (currentSeq != myCharacterSequence)
                {
                    meshAnimator.setSequence(myCharacterSequence, SequenceSwitchType.Force);
                }

                // Fired after the entity has been sent, carrying the chosen target.
                GameContext.eventRouter.fireEvent(new SendCharacterActionEvent(entity, target, this));
            }

            // Invoked immediately, not on arrival.
            complete.Invoke();
        }

        /// <summary>
        /// Sets a single checkpoint on the entity's PathFollowerComponent without spot-based path
        /// finding. The position comes from the blackboard, from an explicit dot, or from the named
        /// dot, in that order of precedence. process passes no dot, so the named-dot branch applies
        /// unless the blackboard option is on.
        /// </summary>
        private void sendIgnoringSpots(Entity character, Entity target, Str dotName, Dot dot = null)
        {
            Vector3 targetPosition;
            var zOffset = 0;
            if (myGetPositionFromBlackBoard)
            {
                var blackboardComponent = character.GetComponent<BlackboardComponent>(BlackboardComponent.index);
                // The key is the dot name followed by str_position; a missing key falls back to
                // the origin.
                var arrival = Str.create(dotName.String + SystemStrings.str_position.String);
                if (blackboardComponent.myBlackboard.containsKey(arrival))
                {
                    targetPosition = (Vector3) blackboardComponent.myBlackboard.get(arrival);
                }
                else
                {
                    targetPosition = Vector3.zero; //fallback
                }
            }
            else if (dot != null)
            {
                targetPosition = DotComponent.ComputeDotWorldPosition(target, dot, null, false);
                // The dot's z, truncated to an int, is added as an offset to the target's layer
                // below.
                zOffset = (int) dot.myPosition.z;
            }
            else
            {
                targetPosition = DotComponent.GetDotPosition(target, dotName);
                var targetDot = DotComponent.FindDotOnEntity(target, dotName);
                if (targetDot != null)
                {
                    zOffset = (int) targetDot.myPosition.z;
                }
            }

            var followPathComponent = character.GetComponent<PathFollowerComponent>(PathFollowerComponent.index);
            // Falls back to the entity engine's component key when the index lookup returns null.
            if (followPathComponent == null)
            {
                followPathComponent =
                    character.GetComponent<PathFollowerComponent>(GameContext.entityEngine.getComponentKey<PathFollowerComponent>());
            }

            // The layer is clamped from above only. For example, target layer 5 plus offset 2 with
            // 6 layers gives 7, which is clamped to 5.
            var layer = target.GetComponent<ObjectTransform>(ObjectTransform.index).GetLayer() + zOffset;
            if (layer >= GameSettings.LayersNumber())
            {
                layer = GameSettings.LayersNumber() - 1;
            }

            // Reset clears earlier checkpoints so the added one is the only destination; the
            // checkpoint's z holds the layer.
            followPathComponent.Reset();
            followPathComponent.isFollowing = true;
            followPathComponent.myCheckpoints.Add(new Vector3(targetPosition.x, targetPosition.y, layer));
        }

        /// <summary>
        /// Keeps, in their original order, the targets whose path from the entity is passable.
        /// </summary>
        private List<ForwardingEntity> getTargetsWithUnblockedPath(ForwardingEntity entity, List<ForwardingEntity> targets)
        {
            List<ForwardingEntity> goodTargets = new List<ForwardingEntity>();
            for (int i = 0; i < targets.Count; i++)
            {
                if (WorkerBaseFeature.isPathPassable(WorkerBaseFeature.findPath(entity, targets[i], null)))
                {
                    goodTargets.Add(targets[i]);
                }
            }

            return goodTargets;
        }

        /// <summary>
        /// Returns the target whose passable path has the fewest nodes, or null when none is
        /// passable or the list is empty. The strict comparison keeps the earlier target on ties:
        /// path lengths 4, 3 and 3 pick the second target.
        /// </summary>
        public static ForwardingEntity getEntityWithShortestPath(ForwardingEntity entity, List<ForwardingEntity> targets)
        {
            var minPath = int.MaxValue;
            ForwardingEntity res = null;
            for (int i = 0; i < targets.Count; i++)
            {
                var path = WorkerBaseFeature.findPath(entity, targets[i], null);
                if (WorkerBaseFeature.isPathPassable(path) && minPath > path.Count)
                {
                    minPath = path.Count;
                    res = targets[i];
                }
            }

            return res;
        }
    }

    /// <summary>
    /// Pairs the feature with the action list, so the delegate stored by SendCharacter can run the
    /// actions later with the feature that sent the character.
    /// </summary>
    public class ActionsAtPlace
    {
        private FeatureBase myFeature;
        private ActionList<ActionBase> myActions;

        public ActionsAtPlace(FeatureBase myFeature, ActionList<ActionBase> myActions)
        {
            this.myFeature = myFeature;
            this.myActions = myActions;
        }

        public ActionList<ActionBase> Actions
        {
            get { return myActions; }
        }

        public FeatureBase Feature
        {
            get { return myFeature; }
        }
    }

    /// <summary>
    /// Fired by SendCharacter after a send, carrying the moving entity, its chosen target and the
    /// action instance.
    /// </summary>
    public class SendCharacterActionEvent : AbstractEvent
    {
        public readonly Entity myEntity;
        public readonly Entity myTarget;
        public readonly SendCharacter myAction;

        public SendCharacterActionEvent(Entity entity, Entity target, SendCharacter action)
        {
            myEntity = entity;
            myTarget = target;
            myAction = action;
        }
    }
}
