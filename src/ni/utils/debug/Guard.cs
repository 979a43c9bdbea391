/*
 * Provides static assertion helpers that return silently when a condition holds and throw
 * otherwise. The exception type depends on the check: ArgumentNullException or ArgumentException
 * for arguments, NullReferenceException for members, local variables and the equality check.
 */
using System;

namespace ni.utils.debug {
    public abstract class Guard {
        /// <summary>
        /// Equality is decided by CompareTo returning 0, not by Equals; the message includes both
        /// the expected and the actual value.
        /// </summary>
        public static void LocalVariableEquals<T>(T variable, T expected) where T : IComparable {
            if (variable.CompareTo(expected) == 0) return;
            throw new NullReferenceException("Variable must be: " + (expected != null ? expected.ToString() : null) + " but there was: " + (variable != null ? variable.ToString() : null));
        }

        public static void NullArgument(object parameter, string parameterName) {
            if (parameter == null)
                throw new ArgumentNullException(parameterName);
        }

        public static void NullMember(object member, string memberName) {
            if (member == null)
                throw new NullReferenceException("Member '" + memberName + "' must not be null at this context");
        }

        public static void NullLocalVariable(object variable, string variableName) {
            if (variable == null)
                throw new NullReferenceException("Local variable '" + variableName + "' must not be null at this context");
        }

        /// <summary>
        /// Rejects both null and the empty string with a single ArgumentException; whitespace-only
        /// strings pass.
        /// </summary>
        public static void EmptyStringArgument(string parameter, string parameterName) {
            if (string.IsNullOrEmpty(parameter))
                throw new ArgumentException("'" + parameterName + "' parameter must be not null and not empty");
        }
    }
}
