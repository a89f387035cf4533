namespace Google.Hpe.HardwareInfo
{
    /// <summary>
    /// One GPU, joined from its DXGI adapter and, where the Vulkan driver lists it, its Vulkan
    /// device.
    /// </summary>
    public struct GpuAdapter
    {
        /// <summary>
        /// Why the driver registry was not, or not at first, used for the adapter.
        /// </summary>
        public enum GpuFallbackType
        {
            NotApplicable,
            NoRegistry,
            AfterRetrying
        }

        public string Name { get; set; }
        public long Luid { get; set; }
        public uint DeviceId { get; set; }

        /// <summary>
        /// Null when the Vulkan driver does not list the adapter.
        /// </summary>
        public VulkanDeviceProperties DeviceProperties { get; set; }
        public uint VendorId { get; set; }
        public string Vendor { get; set; }
        public ulong DedicatedSystemMemory { get; set; }
        public ulong DedicatedVideoMemory { get; set; }
        public bool Software { get; set; }
        public bool Uma { get; set; }
        public string DriverVersion { get; set; }
        public TriState Discrete { get; set; }
        public TriState Preferred { get; set; }
        public bool GuestAngleSupported { get; set; }
        public bool VulkanBlocklisted { get; set; }
        public bool GuestCompressionSupportedForNexus { get; set; }
        public DriverCurrentnessStatus DriverCurrentness { get; set; }
        public uint OutputCount { get; set; }
        public string NexusCabFile { get; set; }
        public GpuFallbackType FallbackType { get; set; }

        /// <summary>
        /// The Vulkan driver lists the adapter and its driver is not block-listed.
        /// </summary>
        public bool SupportsVulkan => DeviceProperties != null && !VulkanBlocklisted;

        /// <summary>
        /// The vendor, marked "(UMA)" for an adapter that shares the system memory.
        /// </summary>
        public string GetGpuManufacturerStringWithArchitecture() =>
            Uma ? $"{Vendor} (UMA)" : Vendor ?? "";
    }
}
