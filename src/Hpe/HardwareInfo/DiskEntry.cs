using System.Collections.Generic;

namespace Google.Hpe.HardwareInfo
{
    /// <summary>
    /// One physical disk and the drive letters of its volumes, such as "C:".
    /// </summary>
    public class DiskEntry
    {
        public string Name { get; set; }
        public BusType Bus { get; set; }
        public MediaType Media { get; set; }
        public ulong DiskSizeBytes { get; set; }
        public List<string> DriveLetters { get; set; } = new List<string>();
    }
}
