using System.Collections.Generic;
using App;
using Editor;
using EditorEvents;
using ni.ai.b3;
using ni.algo.graph;
using ni.game.logic.workqueue;
using ni.game.spots;
using ni.utils.str;
using Tweening;
using UnityEngine;

namespace ni.game.units
{
    /// <summary>
    ///     Characters on the level: gives them a brain, sends them along the spots to a target or back
    ///     to their base, puts entities at a dot of another one.
    /// </summary>
    public static class UnitsManager
    {
        public static void insertBrain(ForwardingEntity entity, Node task)
        {
            entity.WithComponent(GameContext.entityEngine.getComponentKey<PathFollowerComponent>());
            entity.WithComponent(GameContext.entityEngine.getComponentKey<OrientationComponent>());
            entity.WithComponent(GameContext.entityEngine.getComponentKey<BrainComponent>());
            entity.GetComponent<BrainComponent>(BrainComponent.index).myBrain = new Blackboard(entity, task);
        }

        /// <summary>Has the entity's brain run the task from now on; gives it a brain when it has none.</summary>
        public static void setTaskToBrain(ForwardingEntity entity, Node task)
        {
            BrainComponent brain = entity.GetComponent<BrainComponent>(BrainComponent.index);
            if (brain == null || brain.myBrain == null)
            {
                insertBrain(entity, task);
                return;
            }
            brain.myBrain.setRootTask(task);
        }

        /// <summary>Sends the character along the spots to the target's dot (the given one, else the first named dotName).</summary>
        public static void sendCharacterToFollowTarget(ForwardingEntity entity, Entity target, Str dotName = null, Dot dot = null)
        {
            Vector3 position = dot != null ? DotComponent.ComputeDotWorldPosition(target, dot, null, false) : DotComponent.GetDotPosition(target, dotName);
            followSpots(entity, target, position);
        }

        public static void sendCharacterToBase(ForwardingEntity entity, Entity workerBase, Str dotName)
        {
            followSpots(entity, workerBase, DotComponent.GetDotPosition(workerBase, dotName));
            GameContext.eventRouter.fireEvent(new SendCharacterToBaseEvent(entity, workerBase));
        }

        /// <summary>Puts the entity on the target's layer, at its dot (or its pivot when superposePivots), shifted by the offsets.</summary>
        public static void placeEntityAtDot(Entity entity, Str dotName, Entity target, bool superposePivots = false, float xOffset = 0f, float yOffset = 0f, float zOffset = 0f)
        {
            ObjectTransform targetTransform = target.GetComponent<ObjectTransform>(ObjectTransform.index);
            Vector3 position = superposePivots ? targetTransform.GetPosition3D() : DotComponent.GetDotPosition(target, dotName);
            ObjectTransform transform = entity.GetComponent<ObjectTransform>(ObjectTransform.index);
            transform.SetLayer(targetTransform.GetLayer());
            transform.x = position.x + xOffset;
            transform.y = position.y + yOffset;
            transform.z = ObjectTransform.ComputeDepth(transform.GetLayer(), transform.y) + zOffset;
        }

        /// <summary>
        ///     Sets the entity's checkpoints: the spots from the one nearest to it to the one nearest to the
        ///     target (unless its descriptor ignores spots), then the position itself.
        /// </summary>
        private static void followSpots(ForwardingEntity entity, Entity target, Vector3 position)
        {
            PathFollowerComponent follower = entity.GetComponent<PathFollowerComponent>(PathFollowerComponent.index);
            follower.Reset();
            follower.isFollowing = true;

            EntityBindings bindings = entity.GetComponent<EntityBindings>(EntityBindings.index);
            if (bindings == null || bindings.myGameObjectDescriptor == null || !bindings.myGameObjectDescriptor.isIgnoreSpots())
            {
                List<Node<SpotNode>> path = WorkerBaseFeature.findPath(entity, target, null, true, true);
                for (int i = 0; path != null && i < path.Count; i++)
                {
                    SpotNode spot = path[i].getValue();
                    Vector3 spotPosition = spot.Position;
                    follower.myCheckpoints.Add(new Vector3(spotPosition.x, spotPosition.y, spot.myLayer));
                }
            }
            follower.myCheckpoints.Add(new Vector3(position.x, position.y, target.GetComponent<ObjectTransform>(ObjectTransform.index).GetLayer()));
        }
    }
}
