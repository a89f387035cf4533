/*
 * Holds the values of one GPU that the assessors read; Retriever builds it from a GpuAdapter.
 */
namespace Google.Hpe.HardwareInfo
{
    /// <summary>
    /// What the assessors read of one GPU.
    /// </summary>
    public class DisplayCardSpec
    {
        public string Name { get; set; }
        public long AdapterLuid { get; set; }
        public uint VendorId { get; set; }
        /// <summary>
        /// Whole megabytes, rounded down: Retriever divides the adapter's byte count by 1048576, so
        /// 1610612736 bytes gives 1536.
        /// </summary>
        public ulong DedicatedVideoMemoryMb { get; set; }
        /// <summary>
        /// True only when the adapter's Discrete is No, so an Unknown answer counts as not
        /// integrated.
        /// </summary>
        public bool IsIntegrated { get; set; }
        public bool SupportsVulkan { get; set; }
        public bool DriverTooOldForVulkan { get; set; }
    }
}
