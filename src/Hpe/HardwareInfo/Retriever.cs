using System;
using System.Collections.Generic;
using System.Linq;

namespace Google.Hpe.HardwareInfo
{
    /// <summary>
    /// Gathers the host's answers into what the assessors read. The host queries themselves are
    /// in the other part of this class.
    /// </summary>
    public static partial class Retriever
    {
        /// <summary>
        /// The extensions that x86-64-v2 adds to the x86-64 baseline.
        /// </summary>
        private static readonly string[] _minimalCpuFeatures =
        {
            "CMPXCHG16B", "LAHF-SAHF", "POPCNT", "SSE3", "SSE4.1", "SSE4.2", "SSSE3"
        };

        public static bool IsMinimalCpuFeaturesSupported(IHardwareCompatibilityLib hardwareCompatibilityLib)
        {
            return _minimalCpuFeatures.All(hardwareCompatibilityLib.IsCpuFeatureSupported);
        }

        /// <summary>
        /// Builds the system spec. Parts the host could not give (null) leave their fields null.
        /// </summary>
        public static SystemSpec GetSystemSpec(
            OperatingSystem operatingSystem,
            ComputerSystem computerSystem,
            CpuEntry cpu,
            string userAppDataFolderDriveLetter,
            string installFolderDriveLetter,
            IReadOnlyCollection<DiskEntry> diskEntries,
            IReadOnlyCollection<DiskVolumeEntry> diskVolumeEntries,
            IReadOnlyCollection<GpuAdapter> gpuAdapters,
            MotherboardEntry motherboard,
            BiosEntry bios,
            BiosType biosType,
            int ramSizeMb,
            TriState isWhpxPresent)
        {
            return new SystemSpec
            {
                CardSpecs = gpuAdapters.Select(ToDisplayCardSpec).ToList(),
                Processor = cpu.CpuVersion,
                SystemManufacturer = computerSystem?.Manufacturer,
                SystemModel = computerSystem?.Model,
                MotherboardManufacturer = motherboard?.Manufacturer,
                MotherboardModel = motherboard?.Product,
                BiosDefaultVersion = bios?.Versions?.FirstOrDefault(),
                SystemBiosType = biosType,
                VirtualizationEnabled = cpu.IsVirtualizationEnabled == TriState.Yes,
                // WHPX is the platform API that Hyper-V offers, so it is present only while
                // Hyper-V is on.
                HyperVEnabled = isWhpxPresent == TriState.Yes,
                IsAdministrator = Environment.IsPrivilegedProcess
            };
        }

        private static DisplayCardSpec ToDisplayCardSpec(GpuAdapter adapter)
        {
            return new DisplayCardSpec
            {
                Name = adapter.Name,
                AdapterLuid = adapter.Luid,
                VendorId = adapter.VendorId,
                DedicatedVideoMemoryMb = adapter.DedicatedVideoMemory / (1024 * 1024),
                IsIntegrated = adapter.Discrete == TriState.No,
                SupportsVulkan = adapter.SupportsVulkan,
                // The block list holds the driver versions that are too old to run Vulkan.
                DriverTooOldForVulkan = adapter.VulkanBlocklisted
            };
        }
    }
}
