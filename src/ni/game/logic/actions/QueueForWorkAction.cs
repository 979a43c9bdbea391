/*
 * Requests work on an entity by firing an AddEntityToQueueEvent for the ActorWorkFeature that owns
 * this action. Before firing, isPathFree checks that every actor role that uses spots can reach
 * the entity. If a path is blocked or the feature cannot do actions, a CantDoActionsEvent is fired
 * instead. Unless blockCancel is set, a right click on the entity's mesh fires a
 * CancelWorkOnItemEvent for the same request. The completion callback is invoked right away in
 * every case, not when the work finishes.
 */
using System.Collections.Generic;
using Audio;
using Editor;
using EditorEvents;
using ni.ai.b3.nodes;
using ni.algo.graph;
using ni.game.logic.features;
using ni.game.logic.workqueue;
using ni.game.spots;
using ni.serialization;
using ni.utils;
using ni.utils.str;
using Tweening;

namespace ni.game.logic.actions
{
    public class QueueForWorkAction : ActionBase
    {
        private Str myCheckPathDot;
        /// <summary>
        /// When true, no right-click cancel listener is installed.
        /// </summary>
        private bool myBlockCancel;

        public override ActionBase createInstance()
        {
            return new QueueForWorkAction();
        }

        public override void loadFromJson(JsonSerializer actionJson)
        {
            base.loadFromJson(actionJson);
            myCheckPathDot = actionJson.getStr("checkPathDot");
            myBlockCancel = actionJson.getBool("blockCancel", false);
        }

        public override void process(FeatureBase feature, ForwardingEntity entityToWorkOn, ActionCallback complete)
        {
            base.process(feature, entityToWorkOn, complete);
            if (!EntityUtils.isEntityValid(entityToWorkOn))
            {
                complete.Invoke();
                return;
            }

            if (checkAllConditions(entityToWorkOn))
            {
                // Built before the checks, so the failure event, the queue event and the cancel
                // event all carry the same request object.
                var workRequest = createWorkRequest(feature, entityToWorkOn);
                // The feature must be an ActorWorkFeature or the cast throws InvalidCastException.
                // The path check runs first, and canDoActions is asked only when all paths are
                // free.
                if (!isPathFree((ActorWorkFeature) feature, entityToWorkOn) || !feature.canDoActions(null))
                {
                    //can't do because of some reason, quitting
                    GameContext.eventRouter.fireEvent(new CantDoActionsEvent(workRequest));
                    GameContext.getLogger(null)?.log("Cannot do action, due to lack of resources or path is blocked;");

                    complete.Invoke();
                    return;
                }

                if (!myBlockCancel)
                {
                    var objectTransform = entityToWorkOn.GetComponent<ObjectTransform>(ObjectTransform.index);
                    var meshAnimator = objectTransform.GetBaseObject();
                    // A collider is added first so the mesh can receive the right click.
                    meshAnimator.addCollider();
                    //add RButtonListener to avoid entity to be taken for work
                    meshAnimator.setRBClickListener(new ActionCallback(() =>
                    {
                        GameContext.eventRouter.fireEvent(
                            new CancelWorkOnItemEvent(entityToWorkOn, workRequest));
                        var nameComponent = entityToWorkOn.GetComponent<NameComponent>(NameComponent.index);
                        if (nameComponent != null) {
                            nameComponent.FireNameEvents("RbuttonClick");
                        }
                        // Clearing the listener makes the cancel one-shot: a second right click
                        // fires nothing.
                        meshAnimator.setRBClickListener(null);
                    }));
                }

                GameContext.eventRouter.fireEvent(workRequest);
            }

            complete.Invoke();
        }

        /// <summary>
        /// Subclasses can override this to queue a different event; it receives the feature and
        /// entity as given to process.
        /// </summary>
        protected virtual AddEntityToQueueEvent createWorkRequest(FeatureBase feature, ForwardingEntity entityToWorkOn)
        {
            return new AddEntityToQueueEvent((ActorWorkFeature) feature, entityToWorkOn);
        }

        /// <summary>
        /// Returns true for an empty role list. Roles whose descriptor ignores spots are skipped.
        /// For the other roles, the first one that fails draws its path with showImpassablePath and
        /// ends the loop with false.
        /// </summary>
        private bool isPathFree(ActorWorkFeature feature, ForwardingEntity entityToWorkOn)
        {
            List<Str> actorRoles = feature.getActorRoles();
            for (int i = 0; i < actorRoles.Count; ++i)
            {
                if (GameContext.gameObjectDescriptorManager.getDescriptor(actorRoles[i]).isIgnoreSpots())
                {
                    continue;
                }

                WorkerBaseFeature outFeature;
                List<Node<SpotNode>> actorPath = WorkerBaseFeature.findPathTo(entityToWorkOn, out outFeature,
                    actorRoles[i], feature.searchPathToDot, true, myCheckPathDot);
                List<ForwardingEntity> outOccupiedBy = null;
                if (actorPath == null || outFeature == null ||
                    !WorkerBaseFeature.isPathPassable(actorPath, out outOccupiedBy))
                {
                    // A path blocked only by the target entity itself counts as free.
                    // outOccupiedBy is still null when no path or feature was found, so those
                    // cases always fail.
                    if (outOccupiedBy != null && outOccupiedBy.Count == 1 && outOccupiedBy[0] == entityToWorkOn)
                    {
                        //occupied by itself is okay
                        continue;
                    }

                    WorkerBaseFeature.showImpassablePath(actorPath, outFeature);
                    return false;
                }
            }

            return true;
        }
    }
}
