using System;

namespace Contracts
{
    /// <summary>
    /// Exception object thrown by Resource library methods on encountering an invalid request.
    /// </summary>
    public class ResourceException : Exception
    {
        #region Construction

        /// <summary>
        /// Initializes a new instance of the ResourceException class.
        /// </summary>
        /// <param name="message">The message string for the exception.</param>
        public ResourceException(string message) : base(message)
        {
        }

        #endregion
    }
}
