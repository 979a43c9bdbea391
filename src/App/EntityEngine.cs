using System;
using System.Collections.Generic;
using Collections;
using Editor;
using EditorEvents;
using ni.game.based;

namespace App
{
    /// <summary>
    ///     The entity engine: its entities, the groups of entities by component types (kept up to date
    ///     as components come and go, with listeners told), and the systems updated every frame.
    /// </summary>
    public class EntityEngine : ISceneEventHandler
    {
        private static long myLastId;

        private readonly ActionList<Entity> myEntities = new ActionList<Entity>(64);
        private readonly List<Group> myGroups = new List<Group>();
        private readonly SystemManager mySystemManager;

        public EntityEngine()
        {
            mySystemManager = new SystemManager(this);
        }

        /// <summary>A new entity (a forwarding one over the entity holding its components), not yet in the engine.</summary>
        public ForwardingEntity createEntity()
        {
            long id = ++myLastId;
            return new ForwardingEntity(new Entity(id), id);
        }

        /// <summary>A new component of type T, to be added to an entity.</summary>
        public T getComponentKey<T>() where T : ComponentKey, new()
        {
            return new T();
        }

        public void addEntity(Entity entity)
        {
            entity = entity.Unwrap();
            if (entity.myEngine == this)
            {
                return;
            }
            entity.myEngine = this;
            myEntities.add(entity);
            refresh(entity);
        }

        /// <summary>Takes the entity out of the engine (and its groups); it keeps its components.</summary>
        public void removeEntity(Entity entity)
        {
            entity = entity.Unwrap();
            if (entity.myEngine == this)
            {
                for (int i = 0; i < myGroups.Count; i++)
                {
                    leaveGroup(entity, myGroups[i]);
                }
                myEntities.remove(entity);
                entity.myEngine = null;
            }
        }

        /// <summary>Takes the entity out of the engine and releases its components; its scene object is destroyed.</summary>
        public void destroyEntity(Entity entity)
        {
            entity = entity.Unwrap();
            if (!entity.isAlive())
            {
                return;
            }
            removeEntity(entity);
            ObjectReference reference = entity.GetComponent<ObjectReference>(ObjectReference.index);
            BaseObject baseObject = reference != null ? reference.myBaseObject : null;
            entity.Release();
            if (baseObject != null && baseObject.isAlive())
            {
                baseObject.destroy();
            }
        }

        public int indexOf(Entity entity)
        {
            return myEntities.indexOf(entity.Unwrap());
        }

        public GroupBuilder createFilter(params Type[] componentTypes)
        {
            return new GroupBuilder(this, componentTypes);
        }

        /// <summary>The group of the component types, made (and filled) on first call.</summary>
        internal Group getGroup(Type[] componentTypes)
        {
            var probe = new Group(componentTypes, myGroups.Count);
            for (int i = 0; i < myGroups.Count; i++)
            {
                if (myGroups[i].sameComponents(probe))
                {
                    return myGroups[i];
                }
            }
            myGroups.Add(probe);
            for (int i = 0; i < myEntities.size(); i++)
            {
                refresh(myEntities.get(i));
            }
            return probe;
        }

        public IGenericIndexed<Entity> getEntities(Group group)
        {
            return group.myEntities;
        }

        public IGenericIndexed<Entity> getEntities()
        {
            return myEntities;
        }

        /// <summary>Tells the listener of each entity entering and leaving the group.</summary>
        public void addCollectionListener(Group group, ISpotListener listener)
        {
            group.myListeners.Add(listener);
        }

        /// <summary>Puts the entity in the groups its components match and out of the others.</summary>
        internal void refresh(Entity entity)
        {
            for (int i = 0; i < myGroups.Count; i++)
            {
                Group group = myGroups[i];
                if (!group.matches(entity))
                {
                    leaveGroup(entity, group);
                }
                else if (!entity.GetMask().get(group.GetIndex()))
                {
                    entity.GetMask().set(group.GetIndex());
                    group.myEntities.add(entity);
                    for (int j = 0; j < group.myListeners.Count; j++)
                    {
                        group.myListeners[j].entityAdded(entity);
                    }
                }
            }
        }

        private static void leaveGroup(Entity entity, Group group)
        {
            if (entity.GetMask().get(group.GetIndex()))
            {
                entity.GetMask().clear(group.GetIndex());
                group.myEntities.remove(entity);
                for (int j = 0; j < group.myListeners.Count; j++)
                {
                    group.myListeners[j].entityRemoved(entity);
                }
            }
        }

        public void addSystem(IEntitySystem system)
        {
            mySystemManager.AddSystem<IEntitySystem>(system);
        }

        /// <summary>Updates the processing systems, in their execute order.</summary>
        public void update(float deltaTime)
        {
            IEntitySystem[] systems = mySystemManager.GetSystems().toArray();
            for (int i = 0; i < systems.Length; i++)
            {
                if (systems[i].isProcessing())
                {
                    systems[i].update(deltaTime);
                }
            }
        }

        public void OnSignal(IEntitySystem system)
        {
            system.Activate(this);
        }

        public void OnSignalCleared(IEntitySystem system)
        {
            system.Deactivate(this);
        }
    }
}
