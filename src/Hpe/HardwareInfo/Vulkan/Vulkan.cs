using System.Collections.Generic;
using System.Linq;

namespace Google.Hpe.HardwareInfo.Vulkan
{
    public static class Vulkan
    {
        /// <summary>
        /// Supported when at least one adapter can render with Vulkan.
        /// </summary>
        public static VulkanSupport VerifyPhysicalDeviceSupport(IReadOnlyCollection<GpuAdapter> adapters)
        {
            return adapters.Any(adapter => adapter.SupportsVulkan)
                ? VulkanSupport.Supported
                : VulkanSupport.Unsupported;
        }
    }
}
