using System;
using Tweening;

namespace ni.game.based
{
    /// <summary>
    ///     Makes the objects of type T for the WindowManager, which registers a fabric by window path
    ///     so that a window file opens as the class that drives it.
    /// </summary>
    public class BaseObjectFabric<T> : IBaseObjectFabric where T : BaseObject
    {
        private readonly bool myIsPersistent;
        private readonly bool myNeedLoadFromFile;

        /// <param name="isPersistent">the objects outlive the unloading of levels and windows</param>
        /// <param name="needLoadFromFile">the objects are read from the window file registered with the fabric</param>
        public BaseObjectFabric(bool isPersistent, bool needLoadFromFile)
        {
            myIsPersistent = isPersistent;
            myNeedLoadFromFile = needLoadFromFile;
        }

        public bool needLoadFromFile()
        {
            return myNeedLoadFromFile;
        }

        /// <summary>A new T, its onCreated left for when it is read (or for the caller).</summary>
        public BaseObject createInstance()
        {
            T instance = BaseObject.createObject<T>(null, false);
            if (myIsPersistent)
            {
                GameContext.addPersistentObject(instance);
            }
            return instance;
        }

        public Type getType()
        {
            return typeof(T);
        }

        public void destroyInstance(BaseObject bo)
        {
            bo.destroy();
        }
    }
}
