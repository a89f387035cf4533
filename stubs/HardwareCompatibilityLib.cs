// Stand-in for the native CPU feature library: the CPU has the extensions listed in the machine
// description's "cpuFeatures".
using Google.Hpe.HardwareInfo;

namespace Stubs
{
    public sealed class HardwareCompatibilityLib : IHardwareCompatibilityLib
    {
        public bool IsCpuFeatureSupported(string feature) =>
            MachineDescription.ReadList<string>("cpuFeatures").Contains(feature);
    }
}
