namespace Google.Hpe.HardwareInfo
{
    /// <summary>
    /// Whether any GPU of the machine can render with Vulkan.
    /// </summary>
    public enum VulkanSupport
    {
        Unsupported,
        Supported
    }
}
