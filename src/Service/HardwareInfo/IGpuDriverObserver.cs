using System.Collections.Generic;
using Google.Hpe.HardwareInfo;

namespace Google.Play.Games.Service.HardwareInfo
{
    /// <summary>
    /// Is told the GPU adapters each time they are read successfully.
    /// </summary>
    public interface IGpuDriverObserver
    {
        void UpdateGpuDriversData(IReadOnlyCollection<GpuAdapter> gpuAdapters);
    }
}
