// Stand-in for the Windows WMI and OS queries of Retriever: each reads the host's answer from the
// machine description (Stubs.MachineDescription).
using System.Collections.Generic;
using System.Linq;
using Google.Hpe.HardwareInfo.HardwareInfoSourceNative;
using Stubs;

namespace Google.Hpe.HardwareInfo
{
    public static partial class Retriever
    {
        public static IEnumerable<CpuEntry> GetCpuEntriesFromWmi()
        {
            // Win32_Processor gives no family and model in the CPUID sense, so they stay unset.
            if (MachineDescription.Read<CpuInfoRetrieverCpp.CpuInfo?>("cpu") is not { } cpu)
            {
                yield break;
            }

            yield return new CpuEntry
            {
                CpuManufacturerString = cpu.ManufacturerId,
                CpuManufacturer = CpuEntryUtil.ParseCpuManufacturer(cpu.ManufacturerId),
                CpuVersion = cpu.BrandName ?? "",
                NumCores = cpu.PhysicalCoreCount,
                NumLogicalProcessors = cpu.LogicalCoreCount,
                CurrentClockSpeedMhz = cpu.CurrentClockSpeedMhz,
                MaxClockSpeedMhz = cpu.MaxClockSpeedMhz,
                IsVirtualizationEnabled = cpu.IsVirtualizationEnabled ? TriState.Yes : TriState.No,
                HasSecondLevelAddressTranslation =
                    cpu.HasSecondLevelAddressTranslation ? TriState.Yes : TriState.No,
                ProcessorId = cpu.Id
            };
        }

        public static IEnumerable<MemoryEntry> GetMemoryEntriesFromWmi() =>
            MachineDescription.ReadList<MemoryEntry>("memory");

        public static IEnumerable<DiskEntry> GetDiskEntriesFromWmi() =>
            MachineDescription.ReadList<DiskEntry>("disks");

        /// <summary>
        /// The volumes on the given drive letter; all of them for null.
        /// </summary>
        public static IEnumerable<DiskVolumeEntry> GetDiskVolumeEntriesFromWmi(string driveLetter) =>
            MachineDescription.ReadList<DiskVolumeEntry>("volumes")
                .Where(volume => driveLetter == null || volume.DriveLetter == driveLetter);

        public static bool TryGetMotherboardEntryFromWmi(out MotherboardEntry motherboardEntry)
        {
            motherboardEntry = MachineDescription.Read<MotherboardEntry>("motherboard");
            return motherboardEntry != null;
        }

        public static BiosEntry GetBiosEntryFromWmi() => MachineDescription.Read<BiosEntry>("bios");

        public static BiosType GetBiosType() => MachineDescription.Read<BiosType>("biosType");

        public static ComputerSystem GetComputerSystemEntryFromWmi() =>
            MachineDescription.Read<ComputerSystem>("computerSystem");

        public static IEnumerable<AudioDeviceEntry> GetAudioEntryFromWmi() =>
            MachineDescription.ReadList<AudioDeviceEntry>("audioDevices");

        public static IEnumerable<PageFileSettingEntry> GetPageFileSettingEntriesFromWmi() =>
            MachineDescription.ReadList<PageFileSettingEntry>("pageFiles");

        public static PageFileState GetPageFileState()
        {
            var computerSystem = GetComputerSystemEntryFromWmi();
            if (computerSystem == null)
            {
                return PageFileState.Unknown;
            }

            if (computerSystem.AutomaticManagedPageFile == TriState.Yes)
            {
                return PageFileState.SystemManaged;
            }

            return GetPageFileSettingEntriesFromWmi().Any() ? PageFileState.Custom : PageFileState.None;
        }

        public static OperatingSystem GetOperatingSystem() =>
            MachineDescription.Read<OperatingSystem>("operatingSystem");

        /// <summary>
        /// The installed memory, the sum of the modules.
        /// </summary>
        public static int GetRamSizeMb() =>
            (int)(GetMemoryEntriesFromWmi().Aggregate(0UL, (sum, module) => sum + module.CapacityBytes)
                / (1024 * 1024));

        public static TriState IsWhpxPresent() => MachineDescription.Read<TriState>("whpxPresent");

        public static IncompatibleSoftware GetIncompatibleSoftware() =>
            new IncompatibleSoftware { Names = MachineDescription.ReadList<string>("incompatibleSoftware") };
    }
}
