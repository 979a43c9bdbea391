using System;

namespace Contracts
{
    /// <summary>
    /// Event triggered when a link property is changed.
    /// </summary>
    public class LinkIndexEventArgs : EventArgs
    {
        private IResourceRecord _resource;
        /// <summary>
        /// Position of the changed link among the resource's links.
        /// </summary>
        private int _index;
        private int _propID;

        /// <summary>
        /// All values are stored as given. A null resource or a negative index is not rejected
        /// here.
        /// </summary>
        public LinkIndexEventArgs(IResourceRecord resource, int index, int propID)
        {
            _resource = resource;
            _index = index;
            _propID = propID;
        }

        /// <summary>
        /// The resource whose link has changed.
        /// </summary>
        public IResourceRecord Resource => _resource;

        /// <summary>
        /// The index of the changed link.
        /// </summary>
        public int Index => _index;

        /// <summary>
        /// The changed link property.
        /// </summary>
        public int PropId => _propID;
    }
}
