using System;

namespace Contracts
{
    /// <summary>
    /// Event triggered when a new resource is created.
    /// </summary>
    public class ResourceEventArgs : EventArgs
    {
        private IResourceRecord _resource;

        /// <summary>
        /// The resource is stored as given; a null argument is not rejected.
        /// </summary>
        public ResourceEventArgs(IResourceRecord resource)
        {
            _resource = resource;
        }

        /// <summary>
        /// The resource which was just created.
        /// </summary>
        public IResourceRecord Resource => _resource;
    }
}
