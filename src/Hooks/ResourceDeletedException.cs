using System;

namespace Hooks
{
    /// <summary>
    /// Exception object thrown by Resource library methods when an operation is performed on a deleted resource.
    /// </summary>
    public class ResourceDeletedException : Contracts.ResourceException
    {
        private int _resourceID;

        #region Construction

        /// <summary>
        /// Initializes a new instance of the ResourceDeletedException class.
        /// </summary>
        public ResourceDeletedException() : base("Attempt to perform an operation on a deleted resource")
        {
            // -1 marks that no resource ID is known. The message-only constructor uses the same
            // marker, so callers should test for -1.
            _resourceID = -1;
        }

        /// <summary>
        /// Initializes a new instance of the ResourceDeletedException class for the specified resource ID.
        /// </summary>
        /// <param name="resourceID">The ID of the resource which was deleted.</param>
        public ResourceDeletedException(int resourceID) : base("The resource with ID=" + resourceID + " has been deleted")
        {
            // For ID 7 the message reads "The resource with ID=7 has been deleted".
            _resourceID = resourceID;
        }

        /// <summary>
        /// Initializes a new instance of the ResourceDeletedException class with specified message.
        /// </summary>
        /// <param name="message">The message string for the exception.</param>
        public ResourceDeletedException(string message) : base(message)
        {
            // A message alone carries no ID, so ResourceId reports -1 here.
            _resourceID = -1;
        }

        #endregion

        /// <summary>
        /// Returns the ID of the resource which was deleted.
        /// </summary>
        public int ResourceId => _resourceID;
    }
}
