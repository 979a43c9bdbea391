/*
 * Holds the entities that have every component type of a set, kept as one bit per registered
 * component index; the engine asks matches whether an entity belongs, and uses sameComponents to
 * return an existing group instead of adding an equal one.
 */
using System;
using System.Collections.Generic;
using Collections;
using ni.utils.bits;

namespace App
{
    /// <summary>
    ///     A group of the entity engine: the entities that have all of a set of component types.
    /// </summary>
    public class Group
    {
        private readonly Bits myComponentBits = new Bits();
        private readonly int myIndex;
        internal readonly ActionList<Entity> myEntities = new ActionList<Entity>(16);
        internal readonly List<ISpotListener> myListeners = new List<ISpotListener>();

        internal Group(Type[] componentTypes, int index)
        {
            myIndex = index;
            for (int i = 0; i < componentTypes.Length; i++)
            {
                myComponentBits.set(ComponentMetaRegistry.Register(componentTypes[i]).GetIndex());
            }
        }

        public int GetIndex()
        {
            return myIndex;
        }

        public bool matches(Entity entity)
        {
            // Extra components don't matter: the entity passes when all of the group's bits are
            // set in its own.
            return entity.GetBits().containsAll(myComponentBits);
        }

        internal bool sameComponents(Group other)
        {
            // Containment both ways means the sets are equal, whatever order the types were given
            // in.
            return other.myComponentBits.containsAll(myComponentBits) && myComponentBits.containsAll(other.myComponentBits);
        }
    }
}
