namespace App
{
    /// <summary>
    ///     A system of the entity engine: updated every engine update while it is processing, in the
    ///     order of EXECUTE_ORDER; activated when added to the engine, deactivated when removed.
    /// </summary>
    public abstract class IEntitySystem
    {
        public readonly int EXECUTE_ORDER;
        private bool myIsProcessing = true;

        protected IEntitySystem(int executeOrder)
        {
            EXECUTE_ORDER = executeOrder;
        }

        public virtual void Activate(EntityEngine engine)
        {
        }

        public virtual void Deactivate(EntityEngine engine)
        {
        }

        public abstract void update(float deltaTime);

        public bool isProcessing()
        {
            return myIsProcessing;
        }

        public void setProcessing(bool isProcessing)
        {
            myIsProcessing = isProcessing;
        }
    }
}
