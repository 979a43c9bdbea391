using System;

namespace App
{
    /// <summary>
    ///     Names the component types of an engine group; build gives the engine's group for them.
    /// </summary>
    public class GroupBuilder
    {
        private readonly EntityEngine myEngine;
        private readonly Type[] myComponentTypes;

        internal GroupBuilder(EntityEngine engine, Type[] componentTypes)
        {
            myEngine = engine;
            myComponentTypes = componentTypes;
        }

        public Group build()
        {
            return myEngine.getGroup(myComponentTypes);
        }
    }
}
