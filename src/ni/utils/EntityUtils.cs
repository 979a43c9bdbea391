using System.Collections.Generic;
using App;
using Editor;
using EditorEvents;
using ni.animation;
using ni.animation.mesh;
using ni.game.based;
using ni.game.logic;
using ni.game.logic.features;
using ni.serialization;
using ni.utils.str;
using Tweening;
using UnityEngine;

namespace ni.utils
{
    /// <summary>
    ///     Helpers on the game's entities: the components every scene entity has, their
    ///     description, their blackboard and named tweens, their marks (checkmark, construction, click
    ///     actions), their orientation, and how they are shown in logs and in the editor.
    /// </summary>
    public static class EntityUtils
    {
        private static readonly Str str_checkmark = Str.create("checkmark");
        private static readonly Str str_underConstruction = Str.create("underConstruction");

        /// <summary>The orientation of an object facing the player (down the screen).</summary>
        private const float DIRECTION_AT_USER = 3f * Mathf.PI / 2f;

        /// <summary>Orders entities by the depth of their objects, the nearest first.</summary>
        public class TransformPositionComparer : IComparer<ForwardingEntity>
        {
            public int Compare(ForwardingEntity entity0, ForwardingEntity entity1)
            {
                float z0 = entity0.GetComponent<ObjectTransform>(ObjectTransform.index).GetBaseObject().transform.position.z;
                float z1 = entity1.GetComponent<ObjectTransform>(ObjectTransform.index).GetBaseObject().transform.position.z;
                return z0.CompareTo(z1);
            }
        }

        public static bool isEntityValid(Entity entity)
        {
            return entity != null && entity.isAlive();
        }

        /// <summary>The entity's type, name and id, as logs show it.</summary>
        public static string getEntityNameForLog(Entity entity)
        {
            if (entity == null)
            {
                return "null";
            }
            NameComponent name = entity.GetComponent<NameComponent>(NameComponent.index);
            string text = name == null ? "?" : name.GameObjectType() + (Str.isNullOrEmpty(name.NameComponentData) ? "" : " '" + name.NameComponentData + "'");
            return text + " #" + entity.Unwrap().GetEntity().getId();
        }

        /// <summary>
        ///     Gives the entity (a new one when null) the components every scene entity has and puts it
        ///     into the entity engine.
        /// </summary>
        public static ForwardingEntity createEntityWithCommonComponents(ForwardingEntity entity)
        {
            EntityEngine engine = GameContext.entityEngine;
            if (entity == null)
            {
                entity = engine.createEntity();
            }
            entity.GetComponent(engine.getComponentKey<NameComponent>());
            entity.GetComponent(engine.getComponentKey<ObjectTransform>());
            entity.GetComponent(engine.getComponentKey<ObjectReference>());
            entity.GetComponent(engine.getComponentKey<RendererComponent>());
            entity.GetComponent(engine.getComponentKey<GameplayTimeComponent>());
            entity.GetComponent(engine.getComponentKey<BlackboardComponent>());
            entity.GetComponent(engine.getComponentKey<TweenController>());
            entity.GetComponent(engine.getComponentKey<LabelComponent>());
            engine.addEntity(entity);
            return entity;
        }

        /// <summary>Writes the components' descriptions into one object, the name first.</summary>
        public static void serialize(Entity entity, JsonSerializer serializer)
        {
            NameComponent name = entity.GetComponent<NameComponent>(NameComponent.index);
            if (name != null)
            {
                name.serialize(serializer);
            }
            foreach (ComponentKey component in entity.GetEntity().getComponents())
            {
                if (component != name)
                {
                    component.serialize(serializer);
                }
            }
        }

        public static void unSerialize(Entity entity, JsonSerializer serializer)
        {
            NameComponent name = entity.GetComponent<NameComponent>(NameComponent.index);
            if (name != null)
            {
                name.unSerialize(serializer);
            }
            foreach (ComponentKey component in entity.GetEntity().getComponents())
            {
                if (component != name)
                {
                    component.unSerialize(serializer);
                }
            }
        }

        /// <summary>A new level entity made from this one's description, on its layer.</summary>
        public static ForwardingEntity cloneEntity(Entity entity)
        {
            var serializer = new JsonSerializer();
            serialize(entity, serializer);
            ObjectTransform transform = entity.GetComponent<ObjectTransform>(ObjectTransform.index);
            return EELevelObject.createEntity(serializer, transform != null ? transform.GetLayer() : 0);
        }

        public static object getObjectFromBlackboard(Entity entity, Str key)
        {
            BlackboardComponent blackboard = entity.GetComponent<BlackboardComponent>(BlackboardComponent.index);
            return blackboard != null ? blackboard.myBlackboard.get(key) : null;
        }

        public static void setBlackboardValue(Entity entity, Str key, object value)
        {
            entity.GetComponent<BlackboardComponent>(GameContext.entityEngine.getComponentKey<BlackboardComponent>()).myBlackboard.set(key, value);
        }

        public static void removeBlackboardEntry(Entity entity, Str key)
        {
            BlackboardComponent blackboard = entity.GetComponent<BlackboardComponent>(BlackboardComponent.index);
            if (blackboard != null)
            {
                blackboard.myBlackboard.remove(key);
            }
        }

        /// <summary>Keeps the tween under the name on the entity (replacing one of that name); runs it when asked.</summary>
        public static void addTweenToTweenComponent(Entity entity, Str name, ITweener tween, bool addToManager)
        {
            entity.GetComponent<TweenController>(GameContext.entityEngine.getComponentKey<TweenController>()).AddTween(name, tween);
            if (addToManager)
            {
                TweenManager.addTween(tween);
            }
        }

        public static ITweener getTweenFromTweenComponent(Entity entity, Str name)
        {
            TweenController tweens = entity.GetComponent<TweenController>(TweenController.index);
            return tweens != null ? tweens.FindTween(name) : null;
        }

        public static void destroyTweenFromTweenComponent(Entity entity, Str name)
        {
            TweenController tweens = entity.GetComponent<TweenController>(TweenController.index);
            if (tweens != null)
            {
                tweens.destroyTween(name);
            }
        }

        public static GameObjectDescriptor getGameObjectDescriptor(Entity entity)
        {
            EntityBindings bindings = entity.GetComponent<EntityBindings>(EntityBindings.index);
            return bindings != null ? bindings.myGameObjectDescriptor : null;
        }

        /// <summary>The role of the entity's descriptor (empty without one).</summary>
        public static Str getRole(Entity entity)
        {
            GameObjectDescriptor descriptor = getGameObjectDescriptor(entity);
            return descriptor != null ? descriptor.getRole() : Str.Empty;
        }

        public static void removeDarken(Entity entity)
        {
            RendererComponent renderer = entity.GetComponent<RendererComponent>(RendererComponent.index);
            if (renderer != null && renderer.rendererHolder != null)
            {
                renderer.rendererHolder._setDarken(false);
                renderer.rendererHolder.updateShader();
            }
        }

        /// <summary>Shows or hides the entity's scene object and tells the listeners.</summary>
        public static void showEntity(bool isShow, Entity entity)
        {
            ObjectTransform transform = entity.GetComponent<ObjectTransform>(ObjectTransform.index);
            if (transform != null && transform.GetBaseObject() != null)
            {
                transform.GetBaseObject().setActive(isShow);
            }
            GameContext.eventRouter.fireEvent(new EntityShowHideEvent(entity, isShow));
        }

        /// <summary>The entity's descriptor as the descriptor manager finds it by the entity's animator, sequence and name.</summary>
        public static GameObjectDescriptor getGameObjectDescriptorByKey(Entity entity)
        {
            return GameContext.gameObjectDescriptorManager.getGameObjectDescriptor((ForwardingEntity)entity.Unwrap());
        }

        /// <summary>The actor work ("actorWork") feature of the entity's descriptor, if any.</summary>
        public static ActorWorkFeature getActorWorkFeature(Entity entity)
        {
            GameObjectDescriptor descriptor = getGameObjectDescriptor(entity);
            return descriptor != null ? descriptor.getFeature(SystemStrings.str_actorWork) as ActorWorkFeature : null;
        }

        /// <summary>The name shown to the player: the entity's own locale name, else its descriptor's.</summary>
        public static string getLocalizedName(Entity entity)
        {
            NameComponent name = entity.GetComponent<NameComponent>(NameComponent.index);
            if (name != null && !Str.isNullOrEmpty(name.NameLocale()))
            {
                return name.NameLocale().String;
            }
            GameObjectDescriptor descriptor = getGameObjectDescriptor(entity);
            return descriptor != null ? descriptor.getLocalizedName() : string.Empty;
        }

        public static Str getMeshAnimatorName(Entity entity)
        {
            MeshAnimationComponent animation = entity.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index);
            return animation != null && animation.Animator() != null ? animation.Animator().getName() : Str.Empty;
        }

        /// <summary>The editor's description of the entity: name, descriptor, position and layer.</summary>
        public static string getEntityInfo(Entity entity)
        {
            string info = getEntityNameForLog(entity);
            GameObjectDescriptor descriptor = getGameObjectDescriptor(entity) ?? getGameObjectDescriptorByKey(entity);
            if (descriptor != null)
            {
                info += "\nrole: " + descriptor.getRole() + "\nkey: " + descriptor.getBindingKey();
            }
            ObjectTransform transform = entity.GetComponent<ObjectTransform>(ObjectTransform.index);
            if (transform != null)
            {
                info += "\nposition: " + transform.x.ToString("0.###") + ", " + transform.y.ToString("0.###") + "\nlayer: " + transform.GetLayer();
            }
            return info;
        }

        /// <summary>The length in seconds of the timer that the entity's feature of that name runs now (0 without one).</summary>
        public static float getTimerTweenTimeInSeconds(Entity entity, Str featureName)
        {
            GameObjectDescriptor descriptor = getGameObjectDescriptor(entity);
            FeatureBase feature = descriptor != null ? descriptor.getFeature(featureName) : null;
            BlackboardComponent blackboard = entity.GetComponent<BlackboardComponent>(BlackboardComponent.index);
            TimerTween timer = feature != null && blackboard != null ? FeatureBase.getTimerTweenForFeature(blackboard, feature.id) : null;
            return timer != null ? timer.getTime() : 0f;
        }

        /// <summary>The world point at the middle of what the entity's object draws.</summary>
        public static Vector2 getPositionByBounds(Entity entity)
        {
            BaseObject baseObject = entity.GetComponent<ObjectTransform>(ObjectTransform.index).GetBaseObject();
            return baseObject.transform.TransformPoint(baseObject.calculateMaxAABB().center);
        }

        /// <summary>
        ///     Puts a checkmark over the entity (at its "checkmark" dot, else over its top) and returns the
        ///     checkmark's entity; the entity keeps it in its blackboard.
        /// </summary>
        public static ForwardingEntity addCheckmark(Entity entity)
        {
            destroyCheckmark(entity, null);
            BaseObject owner = entity.GetComponent<ObjectTransform>(ObjectTransform.index).GetBaseObject();
            MeshAnimator checkmark = (MeshAnimator)AnimatorRegistry.createFromResource(str_checkmark, true);
            checkmark.setSequence(checkmark.getDefaultSequence());
            checkmark.transform.localScale *= GameSettings.CheckMarkScale;
            Vector3 position = DotComponent.FindDotOnEntity(entity, str_checkmark) != null
                ? owner.transform.InverseTransformPoint(DotComponent.GetDotPosition(entity, str_checkmark))
                : new Vector3(0f, owner.calculateMaxAABB().max.y, 0f);
            owner.addPart(str_checkmark, checkmark, new Vector3(position.x, position.y, -0.01f), PartTypeEnum.indicator, true);
            setBlackboardValue(entity, str_checkmark, checkmark.getEntity());
            return checkmark.getEntity();
        }

        /// <summary>Takes the checkmark (the entity's own when none is given) off the entity and destroys it.</summary>
        public static void destroyCheckmark(Entity entity, ForwardingEntity checkmark)
        {
            checkmark = checkmark ?? getObjectFromBlackboard(entity, str_checkmark) as ForwardingEntity;
            removeBlackboardEntry(entity, str_checkmark);
            if (!isEntityValid(checkmark))
            {
                return;
            }
            BaseObject checkmarkObject = checkmark.GetComponent<ObjectReference>(ObjectReference.index).myBaseObject;
            ObjectTransform transform = entity.GetComponent<ObjectTransform>(ObjectTransform.index);
            if (transform != null && transform.GetBaseObject() != null && checkmarkObject != null)
            {
                transform.GetBaseObject().removePart(checkmarkObject);
            }
            GameContext.entityEngine.destroyEntity(checkmark);
        }

        /// <summary>Whether a checkmark is on the entity.</summary>
        public static bool isMarked(Entity entity)
        {
            return isEntityValid(getObjectFromBlackboard(entity, str_checkmark) as Entity);
        }

        public static bool isUnderConstruction(Entity entity)
        {
            return getObjectFromBlackboard(entity, str_underConstruction) != null;
        }

        /// <summary>Marks the entity as being worked on (it is not offered for work or hovered meanwhile).</summary>
        public static void setUnderConstruction(Entity entity, bool isUnderConstruction)
        {
            if (isUnderConstruction)
            {
                setBlackboardValue(entity, str_underConstruction, true);
            }
            else
            {
                removeBlackboardEntry(entity, str_underConstruction);
            }
        }

        /// <summary>A click on the entity no longer runs its features' actions.</summary>
        public static void disableClickActions(Entity entity)
        {
            setBlackboardValue(entity, SystemStrings.str_clickActionsDisabled, true);
        }

        public static void enableClickActions(Entity entity)
        {
            removeBlackboardEntry(entity, SystemStrings.str_clickActionsDisabled);
        }

        public static bool isClickActionsDisabled(Entity entity)
        {
            return getObjectFromBlackboard(entity, SystemStrings.str_clickActionsDisabled) != null;
        }

        /// <summary>Destroys a gameplay entity: it leaves its descriptor and loses its checkmark; it plays the animation's sequence first when it has one.</summary>
        public static void destroyGameplayEntity(Entity entity, string animation = null)
        {
            if (!isEntityValid(entity))
            {
                return;
            }
            GameObjectDescriptor descriptor = getGameObjectDescriptor(entity);
            if (descriptor != null)
            {
                descriptor.unbind((ForwardingEntity)entity.Unwrap());
            }
            destroyCheckmark(entity, null);
            MeshAnimationComponent animationComponent = entity.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index);
            MeshAnimator animator = animationComponent != null ? animationComponent.Animator() : null;
            if (!string.IsNullOrEmpty(animation) && animator != null && animator.getSequence(Str.create(animation)) != null)
            {
                animator.setEndAnimationHook(() => GameContext.entityEngine.destroyEntity(entity));
                animator.setSequence(Str.create(animation), SequenceSwitchType.Force);
                return;
            }
            GameContext.entityEngine.destroyEntity(entity);
        }

        /// <summary>Turns the entity towards the point.</summary>
        public static void rotateEntityToPoint(Entity entity, Vector2 point)
        {
            Vector2 position = entity.GetComponent<ObjectTransform>(ObjectTransform.index).GetPosition2D();
            setOrientation(entity, point - position);
        }

        /// <summary>Turns the entity along the direction.</summary>
        public static void setOrientation(Entity entity, Vector2 direction)
        {
            getOrientation(entity).SetOrientationFromVector(direction);
            applyOrientation(entity);
        }

        /// <summary>Shows the entity from its animator's camera of that index.</summary>
        public static void setCamera(Entity entity, int cameraIndex)
        {
            MeshAnimator animator = entity.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index).Animator();
            getOrientation(entity).SetOrientationFromIndex(cameraIndex, animator.getCamerasCount());
            animator.setCameraIndex(cameraIndex);
        }

        /// <summary>Turns the entity to face the player.</summary>
        public static void setCamera(Entity entity)
        {
            getOrientation(entity).SetOrientation(DIRECTION_AT_USER);
            applyOrientation(entity);
        }

        /// <summary>
        ///     Turns a worker and what it works on as the work asks: the worker to the given camera or
        ///     towards the target's dot, the target towards the worker (or the worker's dot).
        /// </summary>
        public static void processRotation(Entity worker, Entity target, int orientationCamera, bool rotateTargetToActor, Str rotateActorToTargetDot, Str rotateTargetToActorDot)
        {
            if (orientationCamera >= 0)
            {
                setCamera(worker, orientationCamera);
            }
            else if (!Str.isNullOrEmpty(rotateActorToTargetDot))
            {
                rotateEntityToPoint(worker, DotComponent.GetDotPosition(target, rotateActorToTargetDot));
            }
            if (rotateTargetToActor)
            {
                rotateEntityToPoint(target, Str.isNullOrEmpty(rotateTargetToActorDot)
                    ? worker.GetComponent<ObjectTransform>(ObjectTransform.index).GetPosition2D()
                    : (Vector2)DotComponent.GetDotPosition(worker, rotateTargetToActorDot));
            }
        }

        private static OrientationComponent getOrientation(Entity entity)
        {
            return entity.GetComponent<OrientationComponent>(GameContext.entityEngine.getComponentKey<OrientationComponent>());
        }

        /// <summary>Shows the entity's orientation at once by its animator's camera.</summary>
        private static void applyOrientation(Entity entity)
        {
            MeshAnimationComponent animation = entity.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index);
            if (animation != null && animation.Animator() != null)
            {
                MeshAnimator animator = animation.Animator();
                animator.setCameraIndex(getOrientation(entity).GetIndex(animator.getCamerasCount()));
            }
        }
    }
}
