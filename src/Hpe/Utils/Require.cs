using System;
using System.Runtime.CompilerServices;

namespace Google.Hpe.Utils
{
    public static class Require
    {
        /// <summary>
        /// Returns the value, or throws ArgumentNullException naming the argument when it is null.
        /// </summary>
        public static T NotNull<T>(T value, [CallerArgumentExpression(nameof(value))] string name = null)
            where T : class
        {
            return value ?? throw new ArgumentNullException(name);
        }
    }
}
