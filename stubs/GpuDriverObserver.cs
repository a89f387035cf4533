// Stand-in for the host's GPU driver observer: keeps the adapters it was last told.
using System.Collections.Generic;
using Google.Hpe.HardwareInfo;
using Google.Play.Games.Service.HardwareInfo;

namespace Stubs
{
    public sealed class GpuDriverObserver : IGpuDriverObserver
    {
        public IReadOnlyCollection<GpuAdapter> LastGpuAdapters { get; private set; }

        public void UpdateGpuDriversData(IReadOnlyCollection<GpuAdapter> gpuAdapters) =>
            LastGpuAdapters = gpuAdapters;
    }
}
