// Stand-in for the host's clock: the system time.
using System;
using Google.Hpe.Utils.Timing;

namespace Stubs
{
    public sealed class SystemClock : IClock
    {
        public DateTimeOffset Now => DateTimeOffset.Now;
    }
}
