/*
 * Materializes a sequence into a new list and wraps it as a read-only view.
 */
using System.Collections.Generic;
using System.Linq;

namespace Google.Play.Games.Service.HardwareInfo.Impl
{
    internal static class EnumerableExtension
    {
        public static IReadOnlyCollection<T> ToReadOnlyCollection<T>(
            this IEnumerable<T> enumerable)
        {
            return enumerable.ToList().AsReadOnly();
        }
    }
}
