using System;

namespace Contracts
{
    /// <summary>
    /// Event triggered when a property of a resource is changed.
    /// </summary>
    public class PropertyEventArgs : EventArgs
    {
        private IResourceRecord _resource;
        private int _propID;

        /// <summary>
        /// A special value for PropID indicating that a batch of properties have changed (in which case the actual
        /// changes are sent as a separate message).
        /// </summary>
        public const int PROP_BATCH = -1;

        /// <summary>
        /// A special value for PropID indicating that the resource is newly-created one.
        /// </summary>
        public const int PROP_NEWRESOURCE = -2;

        /// <summary>
        /// propID is either a real property ID or one of the negative markers PROP_BATCH or
        /// PROP_NEWRESOURCE. Handlers should test for those markers before treating it as a
        /// property ID.
        /// </summary>
        public PropertyEventArgs(IResourceRecord resource, int propID)
        {
            _resource = resource;
            _propID = propID;
        }

        /// <summary>
        /// The resource which was updated.
        /// </summary>
        public IResourceRecord Resource => _resource;

        /// <summary>
        /// The property which was updated.
        /// </summary>
        public int PropId => _propID;
    }
}
