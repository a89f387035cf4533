/*
 * Holds one Vulkan device as the driver lists it; GpuAdapter counts Vulkan as unsupported while
 * its reference to this is null.
 */
namespace Google.Hpe.HardwareInfo
{
    /// <summary>
    /// One physical device as the Vulkan driver lists it.
    /// </summary>
    public class VulkanDeviceProperties
    {
        public string DeviceName { get; set; }
        public uint DeviceId { get; set; }
        public uint VendorId { get; set; }
        public uint DriverVersion { get; set; }
        public bool Discrete { get; set; }
        public bool Preferred { get; set; }
        public bool GuestAngleSupported { get; set; }
        public bool GuestCompressionSupportedForNexus { get; set; }
        /// <summary>
        /// Its LUID ties the device to a DXGI adapter; 0 means none.
        /// </summary>
        public VulkanGpuIdentifier UniqueIdentifier { get; set; }
    }
}
