using System;

namespace Contracts
{
    /// <summary>
    /// Event triggered when a link property is changed.
    /// </summary>
    public class LinkEventArgs : EventArgs
    {
        /// <summary>
        /// Fields are set only in the constructor and exposed read-only, so a handler cannot change
        /// which link it was told about.
        /// </summary>
        private IResourceRecord _source;
        private IResourceRecord _target;
        /// <summary>
        /// Stored as given; no check is made that this is a valid link property.
        /// </summary>
        private int _propType;

        /// <summary>
        /// Initializes a new instance of the LinkEventArgs class with specified source, target and property.
        /// </summary>
        public LinkEventArgs(IResourceRecord source, IResourceRecord target, int propType)
        {
            _source = source;
            _target = target;
            _propType = propType;
        }

        /// <summary>
        /// Gets the source (source) resource.
        /// </summary>
        public IResourceRecord Source => _source;

        /// <summary>
        /// Gets the target (destination) resource.
        /// </summary>
        public IResourceRecord Target => _target;

        /// <summary>
        /// Gets the link property that is being changed.
        /// </summary>
        public int PropType => _propType;
    }
}
