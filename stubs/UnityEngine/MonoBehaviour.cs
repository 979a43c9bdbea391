// Stands in for Unity's UnityEngine.MonoBehaviour: a script whose declared messages (Awake, Start, Update, ...) the player loop calls.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        /// <summary>Every behaviour, in the order they were added (the player loop drops destroyed ones).</summary>
        internal static readonly List<MonoBehaviour> myAll = new List<MonoBehaviour>();
        private static readonly Dictionary<(Type, string), MethodInfo> myMessages = new Dictionary<(Type, string), MethodInfo>();

        internal bool myAwoken;
        internal bool myStarted;
        private bool myEnableSent;

        /// <summary>Calls the message method the script declares (public or private, here or in a base class), if any.</summary>
        internal void send(string message)
        {
            Type type = GetType();
            if (!myMessages.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                myMessages[(type, message)] = method;
            }
            if (method == null)
                return;
            try
            {
                method.Invoke(this, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        /// <summary>Awake once and OnEnable when the behaviour becomes active and enabled; OnDisable when it stops being so.</summary>
        internal void activeChanged(bool active)
        {
            if (active)
            {
                if (!myAwoken)
                {
                    myAwoken = true;
                    send("Awake");
                }
                if (!myEnableSent && isActiveAndEnabled && !myDestroyed)
                {
                    myEnableSent = true;
                    send("OnEnable");
                }
            }
            else if (myEnableSent)
            {
                myEnableSent = false;
                send("OnDisable");
            }
        }

        internal override void release()
        {
            if (myAwoken)
                send("OnDestroy");
            base.release();
        }
    }
}
