using System;
using System.Collections.Generic;
using EditorEvents;
using ni.utils.bits;

namespace App
{
    /// <summary>
    ///     An entity of the entity engine: a table of components by registered index, with the bits
    ///     of the components it has and of the groups it belongs to. A ForwardingEntity wraps an inner
    ///     entity that holds the components; Unwrap gives the wrapper back from the inner one.
    /// </summary>
    public class Entity
    {
        private long myId;
        private Entity myInner;
        private Entity myOuter;
        private ComponentKey[] myComponents = new ComponentKey[16];
        private readonly Bits myBits = new Bits();
        private readonly Bits myMask = new Bits();
        private bool myIsReleased;
        internal EntityEngine myEngine;

        public Entity(long id)
        {
            myId = id;
        }

        public long getId()
        {
            return myId;
        }

        public void setId(long id)
        {
            myId = id;
        }

        /// <summary>The entity this one forwards to.</summary>
        public void setInner(Entity inner)
        {
            myInner = inner;
        }

        /// <summary>The entity that forwards to this one.</summary>
        public void setOuter(Entity outer)
        {
            myOuter = outer;
        }

        /// <summary>The entity holding the components.</summary>
        public virtual Entity GetEntity()
        {
            return myInner ?? this;
        }

        /// <summary>The outermost entity: the one the game holds.</summary>
        public Entity Unwrap()
        {
            return myOuter != null ? myOuter.Unwrap() : this;
        }

        public bool isAlive()
        {
            return !GetEntity().myIsReleased;
        }

        /// <summary>Brings the engine's groups up to date with the components.</summary>
        public virtual void Refresh()
        {
            Entity holder = GetEntity();
            Entity outer = Unwrap();
            if (outer.myEngine != null)
            {
                outer.myEngine.refresh(outer);
            }
            else if (holder.myEngine != null)
            {
                holder.myEngine.refresh(holder);
            }
        }

        /// <summary>The position of the entity among the engine's entities (-1 outside an engine).</summary>
        public virtual int GetIndex()
        {
            return myEngine != null ? myEngine.indexOf(this) : -1;
        }

        /// <summary>Adds the component (replacing one of its type).</summary>
        public virtual Entity WithComponent(ComponentKey component)
        {
            int index = component.GetIndex();
            if (index >= myComponents.Length)
            {
                Array.Resize(ref myComponents, Math.Max(index + 1, myComponents.Length * 2));
            }
            ComponentKey old = myComponents[index];
            if (old != null && old != component)
            {
                old.OnRelease();
            }
            component.setOwner(this);
            myComponents[index] = component;
            myBits.set(index);
            Refresh();
            return this;
        }

        /// <summary>The component of the given one's type: the entity's own, or the given one, added.</summary>
        public virtual ComponentKey GetComponent(ComponentKey component)
        {
            int index = component.GetIndex();
            if (HasIndex(index))
            {
                return myComponents[index];
            }
            WithComponent(component);
            return component;
        }

        public T GetComponent<T>(ComponentKey component) where T : ComponentKey
        {
            return (T)GetComponent(component);
        }

        /// <summary>The component at the registered index, or null.</summary>
        public T GetComponent<T>(int index) where T : ComponentKey
        {
            Entity holder = GetEntity();
            return index < holder.myComponents.Length ? holder.myComponents[index] as T : null;
        }

        /// <summary>The components, in the order of their registered indexes.</summary>
        public IEnumerable<ComponentKey> getComponents()
        {
            for (int i = 0; i < myComponents.Length; i++)
            {
                if (myComponents[i] != null)
                {
                    yield return myComponents[i];
                }
            }
        }

        public virtual ComponentKey GetComponentByType(Type type)
        {
            int index = ComponentMetaRegistry.Register(type).GetIndex();
            return index < myComponents.Length ? myComponents[index] : null;
        }

        /// <summary>
        ///     Lets all components go (released and reset, while the others are still there to be reached); the entity is
        ///     no longer alive.
        /// </summary>
        public virtual void Release()
        {
            for (int i = 0; i < myComponents.Length; i++)
            {
                if (myComponents[i] != null)
                {
                    myComponents[i].OnRelease();
                    myComponents[i].Reset();
                }
            }
            for (int i = 0; i < myComponents.Length; i++)
            {
                if (myComponents[i] != null)
                {
                    myComponents[i].setOwner(null);
                    myComponents[i] = null;
                }
            }
            myBits.clear();
            myIsReleased = true;
        }

        public virtual bool HasComponentType(Type type)
        {
            return GetComponentByType(type) != null;
        }

        public virtual bool HasFlag(ComponentRegistry registry)
        {
            return HasIndex(registry.GetIndex());
        }

        public virtual bool HasIndex(int index)
        {
            return myBits.get(index);
        }

        /// <summary>The bits of the components the entity has.</summary>
        public virtual Bits GetBits()
        {
            return myBits;
        }

        /// <summary>The bits of the engine groups the entity belongs to.</summary>
        public virtual Bits GetMask()
        {
            return myMask;
        }
    }
}
