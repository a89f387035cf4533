using System.Collections.Generic;
using Google.Hpe.HardwareInfo;

namespace Google.Play.Games.Service.HardwareInfo
{
    /// <summary>
    /// Lists the graphics drivers that the driver registry holds.
    /// </summary>
    public interface IVulkanDriverInfoProvider
    {
        IEnumerable<VulkanDriverInfo> GetVulkanDriverInfos();
    }
}
