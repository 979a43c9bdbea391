using App;
using Editor;
using EditorEvents;
using ni.game.based;
using ni.game.logic;
using ni.serialization;
using ni.utils.str;
using Tweening;

namespace ni.utils
{
    /// <summary>
    ///     Helpers on the game's entities: the components every scene entity has, their
    ///     description, their blackboard and named tweens, and how they are shown in logs.
    /// </summary>
    public static class EntityUtils
    {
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
    }
}
