using System.Collections.Generic;

namespace Google.Hpe.HardwareInfo
{
    /// <summary>
    /// The installed programs that are known not to work beside this one.
    /// </summary>
    public class IncompatibleSoftware
    {
        public IReadOnlyList<string> Names { get; set; }
    }
}
