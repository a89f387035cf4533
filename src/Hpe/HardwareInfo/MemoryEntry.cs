/*
 * Holds one memory module's capacity in bytes, configured clock speed and part number.
 */
namespace Google.Hpe.HardwareInfo
{
    /// <summary>
    /// One memory module.
    /// </summary>
    public class MemoryEntry
    {
        public ulong CapacityBytes { get; set; }
        public uint ConfiguredClockSpeed { get; set; }
        public string PartNumber { get; set; }
    }
}
