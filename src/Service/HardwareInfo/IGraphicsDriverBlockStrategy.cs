using Google.Hpe.HardwareInfo;

namespace Google.Play.Games.Service.HardwareInfo
{
    /// <summary>
    /// The policy that keeps Vulkan off drivers that are known not to run it.
    /// </summary>
    public interface IGraphicsDriverBlockStrategy
    {
        bool IsDeviceDriverBlocklisted(VulkanDeviceProperties device, DxgiAdapterInfo adapter);
    }
}
