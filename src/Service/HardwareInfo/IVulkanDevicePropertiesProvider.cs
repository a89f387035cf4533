using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Google.Hpe.HardwareInfo;

namespace Google.Play.Games.Service.HardwareInfo
{
    /// <summary>
    /// Lists the physical devices that the Vulkan driver enumerates.
    /// </summary>
    public interface IVulkanDevicePropertiesProvider
    {
        Task<IEnumerable<VulkanDeviceProperties>> GetVulkanDevicePropertiesAsync(
            CancellationToken cancellationToken);

        /// <summary>
        /// The device to render on; a LUID of 0 when there is none.
        /// </summary>
        Task<VulkanGpuIdentifier> GetBestRenderingGpuAsync(CancellationToken cancellationToken);
    }
}
