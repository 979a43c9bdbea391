using System;

namespace Contracts
{
    /// <summary>
    /// Event carrying a resource list together with its caption and column names.
    /// </summary>
    public class ResourceListEventArgs : EventArgs
    {
        private IResourceSet _resList;
        private string _caption;
        private string[] _columns;

        /// <summary>
        /// Caption and columns may be null; nothing here checks them.
        /// </summary>
        public ResourceListEventArgs(IResourceSet resList, string caption, string[] columns)
        {
            _resList = resList;
            _caption = caption;
            // The columns array is kept by reference, not copied. Later changes to it by the
            // caller or by a handler show through Columns.
            _columns = columns;
        }

        /// <summary>
        /// The resource list associated with the event.
        /// </summary>
        public IResourceSet ResourceList => _resList;

        /// <summary>
        /// The caption of the resource list.
        /// </summary>
        public string Caption => _caption;

        /// <summary>
        /// List of column names in the resource list.
        /// </summary>
        public string[] Columns => _columns;
    }
}
