using App;
using ni.serialization;

namespace EditorEvents
{
    /// <summary>
    ///     The base of entity components: the entity that owns it, reset for reuse, release, and
    ///     the component's part of the entity's description.
    /// </summary>
    public abstract class ComponentKey
    {
        private Entity myOwner;

        public Entity GetOwner()
        {
            return myOwner;
        }

        internal void setOwner(Entity owner)
        {
            myOwner = owner;
        }

        /// <summary>The component's registered index.</summary>
        public int GetIndex()
        {
            return ComponentMetaRegistry.Register(GetType()).GetIndex();
        }

        /// <summary>Back to the state of a new component.</summary>
        public virtual void Reset()
        {
        }

        /// <summary>Called when the component leaves its entity.</summary>
        public virtual void OnRelease()
        {
        }

        public virtual void serialize(JsonSerializer serializer)
        {
        }

        public virtual void unSerialize(JsonSerializer serializer)
        {
        }
    }
}
