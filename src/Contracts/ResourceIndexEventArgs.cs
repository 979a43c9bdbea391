using System;

namespace Contracts
{
    /// <summary>
    /// Event triggered on insertion of a resource into a resource list.
    /// </summary>
    public class ResourceIndexEventArgs : EventArgs
    {
        private IResourceRecord _resource;
        private int _index;

        /// <summary>
        /// Both values are stored as given. No null or range check is made, so the index is trusted
        /// to the caller.
        /// </summary>
        public ResourceIndexEventArgs(IResourceRecord resource, int index)
        {
            _resource = resource;
            _index = index;
        }

        /// <summary>
        /// The inserted resource.
        /// </summary>
        public IResourceRecord Resource => _resource;

        /// <summary>
        /// The index where the resource was inserted.
        /// </summary>
        public int Index => _index;
    }
}
