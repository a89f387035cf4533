namespace Google.Play.Games.HardwareAssessor
{
    /// <summary>
    /// The graphics performance tier of a single GPU adapter.
    /// </summary>
    public class GpuTier
    {
        /// <summary>
        /// Holds one adapter's tier as matched to a reported GPU by LUID.
        /// </summary>
        public GpuTier(long adapterLuid, Tier adapterTier, bool driverTooOldForVulkan)
        {
            AdapterLuid = adapterLuid;
            AdapterTier = adapterTier;
            DriverTooOldForVulkan = driverTooOldForVulkan;
        }

        /// <summary>
        /// The locally unique identifier of the adapter.
        /// </summary>
        public long AdapterLuid { get; }

        /// <summary>
        /// The graphics tier of the adapter.
        /// </summary>
        public Tier AdapterTier { get; }

        /// <summary>
        /// Whether the adapter's driver is too old for Vulkan.
        /// </summary>
        public bool DriverTooOldForVulkan { get; }

        /// <summary>
        /// Produces a compact diagnostic form, for example (luid=1234 tier=Gold olddriver=False).
        /// </summary>
        public override string ToString() =>
            $"(luid={AdapterLuid} tier={AdapterTier} olddriver={DriverTooOldForVulkan})";
    }
}
