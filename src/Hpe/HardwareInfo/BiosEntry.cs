using System.Collections.Generic;

namespace Google.Hpe.HardwareInfo
{
    /// <summary>
    /// The firmware's maker and its version strings, the default one first.
    /// </summary>
    public class BiosEntry
    {
        public string Manufacturer { get; set; }
        public List<string> Versions { get; set; }
    }
}
