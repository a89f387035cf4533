// Stand-in for the Vulkan driver: enumerates the physical devices of the machine description
// ("vulkanDevices"); the best rendering GPU is the one the driver marks preferred.
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Google.Hpe.HardwareInfo;
using Google.Play.Games.Service.HardwareInfo;

namespace Stubs
{
    public sealed class VulkanDevicePropertiesProvider : IVulkanDevicePropertiesProvider
    {
        public Task<IEnumerable<VulkanDeviceProperties>> GetVulkanDevicePropertiesAsync(
            CancellationToken cancellationToken) =>
            Task.FromResult<IEnumerable<VulkanDeviceProperties>>(
                MachineDescription.ReadList<VulkanDeviceProperties>("vulkanDevices"));

        public Task<VulkanGpuIdentifier> GetBestRenderingGpuAsync(CancellationToken cancellationToken) =>
            Task.FromResult(MachineDescription.ReadList<VulkanDeviceProperties>("vulkanDevices")
                .FirstOrDefault(device => device.Preferred)?.UniqueIdentifier ?? default);
    }
}
