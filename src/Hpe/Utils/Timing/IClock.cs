/*
 * Gives the current time; Logger stamps each line with it.
 */
using System;

namespace Google.Hpe.Utils.Timing
{
    public interface IClock
    {
        DateTimeOffset Now { get; }
    }
}
