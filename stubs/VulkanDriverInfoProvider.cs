// Stand-in for the graphics driver registry: lists the installed drivers of the machine
// description ("vulkanDrivers").
using System.Collections.Generic;
using Google.Hpe.HardwareInfo;
using Google.Play.Games.Service.HardwareInfo;

namespace Stubs
{
    public sealed class VulkanDriverInfoProvider : IVulkanDriverInfoProvider
    {
        public IEnumerable<VulkanDriverInfo> GetVulkanDriverInfos() =>
            MachineDescription.ReadList<VulkanDriverInfo>("vulkanDrivers");
    }
}
