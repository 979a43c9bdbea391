using System;

namespace Hooks
{
    /// <summary>
    /// Exception object thrown by Resource library methods when an invalid resource ID is specified.
    /// </summary>
    public class InvalidResourceIdException : Contracts.ResourceException
    {
        private int _resourceID;

        #region Construction

        /// <summary>
        /// Initializes a new instance of the InvalidResourceIdException class for the specified resource ID.
        /// </summary>
        /// <param name="resourceID">The ID of the resource which was not found.</param>
        public InvalidResourceIdException(int resourceID) : base("Invalid resource ID " + resourceID)
        {
            // With the standard message, an ID of 42 gives "Invalid resource ID 42".
            _resourceID = resourceID;
        }

        /// <summary>
        /// Uses the caller's message instead of the standard one. The ID is still recorded so
        /// handlers can read ResourceId.
        /// </summary>
        public InvalidResourceIdException(int resourceID, string message) : base(message)
        {
            _resourceID = resourceID;
        }

        #endregion

        /// <summary>
        /// Returns the ID of the resource which was not found.
        /// </summary>
        public int ResourceId => _resourceID;
    }
}
