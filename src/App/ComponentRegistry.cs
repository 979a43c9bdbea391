namespace App
{
    /// <summary>
    ///     The registration of one component type: its index in entities' component tables.
    /// </summary>
    public class ComponentRegistry
    {
        private readonly int myIndex;

        public ComponentRegistry(int index)
        {
            myIndex = index;
        }

        public int GetIndex()
        {
            return myIndex;
        }
    }
}
