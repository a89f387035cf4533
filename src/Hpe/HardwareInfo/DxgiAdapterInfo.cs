namespace Google.Hpe.HardwareInfo
{
    /// <summary>
    /// One adapter as DXGI lists it.
    /// </summary>
    public class DxgiAdapterInfo
    {
        public string Name { get; set; }
        public long Luid { get; set; }
        public uint DeviceId { get; set; }
        public uint VendorId { get; set; }
        public string Vendor { get; set; }
        public ulong DedicatedSystemMemory { get; set; }
        public ulong DedicatedVideoMemory { get; set; }
        public bool Software { get; set; }

        /// <summary>
        /// Whether the adapter shares the system memory (a unified memory architecture).
        /// </summary>
        public bool Uma { get; set; }

        /// <summary>
        /// The user-mode driver version, such as "31.0.15.3623".
        /// </summary>
        public string DriverVersion { get; set; }
        public uint OutputCount { get; set; }
    }
}
