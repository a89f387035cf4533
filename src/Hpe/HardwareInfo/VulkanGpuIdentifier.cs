namespace Google.Hpe.HardwareInfo
{
    /// <summary>
    /// Ties a Vulkan device to its DXGI adapter; a LUID of 0 means the driver gave none.
    /// </summary>
    public struct VulkanGpuIdentifier
    {
        public long Luid { get; set; }
    }
}
