/*
 * Argument checks that throw rather than return a result; the argument name passed in becomes the
 * exception's message or parameter name, and nothing happens when the check passes.
 */
using System;

namespace Autodesk.RevitServer.Management.Client
{
    internal static class Guard
    {
        public static void IsNull(object value, string argumentName)
        {
            if (value == null)
                throw new ArgumentNullException(argumentName);
        }

        public static void IsNullOrWhiteSpace(string value, string argumentName)
        {
            IsNull(value, argumentName);
            // Null has already thrown ArgumentNullException above, so only empty or whitespace
            // text such as "  " reaches this ArgumentException.
            if (string.IsNullOrWhiteSpace(value))
                throw new ArgumentException(argumentName);
        }

        public static void IsEmptyGuid(Guid value, string argumentName)
        {
            if (value == Guid.Empty) throw new ArgumentException(argumentName);
        }

        public static void IsEmptySet(object[] set, string argumentName)
        {
            IsNull(set, argumentName);
            if (set.Length == 0) throw new ArgumentException(argumentName);
        }

        public static void IsTrue(bool value, string argumentName)
        {
            // Throws when value is true, so callers pass the state that must not hold, such as a
            // flag that is already set.
            if (value) throw new InvalidOperationException(argumentName);
        }

        public static void IsVersionUndefined(ObjectModel.ProjectVersion v, string argumentName)
        {
            if (v == ObjectModel.ProjectVersion.Undefined)
                throw new ArgumentException(argumentName);
        }
    }
}
