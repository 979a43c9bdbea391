using System;
using System.Collections.Generic;
using UnityEngine;

namespace Tweening
{
    /// <summary>
    ///     Takes the exceptions that the game catches, reports them to Unity's console and keeps them for the debug stats.
    /// </summary>
    public class ErrorManager
    {
        private readonly List<Exception> myExceptions = new List<Exception>();

        public void registerException(Exception exception, string context = "")
        {
            if (!string.IsNullOrEmpty(context))
                Debug.LogError(context);
            Debug.LogException(exception);
            lock (myExceptions)
                myExceptions.Add(exception);
        }

        /// <summary>Every exception registered so far.</summary>
        public List<Exception> getAllExceptions()
        {
            lock (myExceptions)
                return new List<Exception>(myExceptions);
        }
    }
}
