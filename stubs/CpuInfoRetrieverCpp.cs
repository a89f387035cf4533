// Stand-in for the native CPU library (CPUID and the processor's power information): it reads
// the CPU from the machine description and fails, as the library does, when there is none.
using System;
using Stubs;

namespace Google.Hpe.HardwareInfo.HardwareInfoSourceNative
{
    public static class CpuInfoRetrieverCpp
    {
        public struct CpuInfo
        {
            public string ManufacturerId;
            public string BrandName;
            public uint PhysicalCoreCount;
            public uint LogicalCoreCount;
            public uint CurrentClockSpeedMhz;
            public uint MaxClockSpeedMhz;
            public bool IsVirtualizationEnabled;
            public bool HasSecondLevelAddressTranslation;
            public string Id;
            public uint Family;
            public uint Model;
        }

        public static void GetCpuInfo(ref CpuInfo cpuInfo)
        {
            cpuInfo = MachineDescription.Read<CpuInfo?>("cpu")
                ?? throw new InvalidOperationException("The machine has no CPU to query.");
        }
    }
}
