namespace Audio
{
    /// <summary>
    ///     Holds one item of a PriorityWorkQueue.
    /// </summary>
    public class QueueHandle
    {
        private object myItem;

        public QueueHandle(object item)
        {
            myItem = item;
        }

        public object current()
        {
            return myItem;
        }

        /// <summary>Puts another item, of the same rank, in this item's place.</summary>
        public void setValue(object item)
        {
            // Nothing re-sorts the queue here, so an item of a different rank leaves it out of
            // order.
            myItem = item;
        }
    }
}
