using System;
using UnityEngine;

namespace Tweening
{
    /// <summary>
    ///     Takes the exceptions that the game catches and reports them to Unity's console.
    /// </summary>
    public class ErrorManager
    {
        public void registerException(Exception exception, string context = "")
        {
            if (!string.IsNullOrEmpty(context))
                Debug.LogError(context);
            Debug.LogException(exception);
        }
    }
}
