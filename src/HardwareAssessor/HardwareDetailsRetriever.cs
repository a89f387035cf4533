/*
 * Builds a metrics HwDetails record for the current machine from an IHardwareInfoModule.
 * GetHardwareDetailsAsync starts every asynchronous module query up front, then awaits each result
 * and hands it to a private converter. Each converter maps the module's entries onto the matching
 * metrics message and puts empty strings in place of null text fields. GPU entries go through
 * GpuAdapterToHwGpu, which looks up a per-adapter tier in an optional compatibility assessment. It
 * then records driver currentness in one of three fields, chosen by whether a rendering GPU is
 * supplied; GetGpusWithDriverCurrentness reuses it to mark adapters as primary or secondary.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Google.Hpe.HardwareInfo;
using Google.Play.Games.Service.HardwareInfo.API;
using Metrics = Google.Play.Games.Metrics;
using System.Linq;
using static Google.Hpe.HardwareInfo.MetricsUtils;

namespace Google.Play.Games.HardwareAssessor
{
    /// <summary>
    /// Provides access to hardware details for the current machine.
    /// </summary>
    public static class HardwareDetailsRetriever
    {
        /// <summary>
        /// Get an <c>HwDetails</c> object which contains hardware details for the current machine.
        /// </summary>
        /// <param name="hardwareInfoModule">The hardware info module to use to access hardware details.</param>
        /// <param name="assessment">The machine's system compatibility assessment. <c>null</c> if not available.</param>
        /// <returns>
        /// An <c>HwDetails</c> instance containing hardware details for the current machine.
        /// </returns>
        public static async Task<Metrics::HwDetails> GetHardwareDetailsAsync(
            IHardwareInfoModule hardwareInfoModule,
            SystemCompatibilityAssessment assessment = null)
        {
            // Start asynchronous tasks to get hardware information
            Task<MotherboardEntry> motherboardEntryTask =
                hardwareInfoModule.GetMotherboardEntryAsync();
            Task<BiosType> biosTypeTask =
                hardwareInfoModule.GetBiosTypeAsync();
            Task<BiosEntry> biosEntryTask =
                hardwareInfoModule.GetBiosEntryAsync();
            Task<ComputerSystem> computerSystemTask =
                hardwareInfoModule.GetComputerSystemAsync();
            Task<IReadOnlyCollection<MemoryEntry>> memoryEntriesTask =
                hardwareInfoModule.GetMemoryEntriesAsync();
            Task<IReadOnlyCollection<DiskEntry>> diskEntriesTask =
                hardwareInfoModule.GetDiskEntriesAsync();
            Task<IReadOnlyCollection<GpuAdapter>> gpuAdaptersTask =
                hardwareInfoModule.GetGpuAdaptersAsync();
            Task<IReadOnlyCollection<AudioDeviceEntry>> audioDeviceEntriesTask =
                hardwareInfoModule.GetAudioDeviceEntriesAsync();
            Task<IReadOnlyCollection<PageFileSettingEntry>> pageFileSettingEntriesTask =
                hardwareInfoModule.GetPageFileSettingEntriesAsync();

            // Nothing is awaited until every query has been started, so the queries can run
            // concurrently; awaiting them afterwards in a fixed order does not make the work
            // sequential.
            var hwDetails = new Metrics::HwDetails();
            // Await results
            hwDetails.Motherboard = GetMotherboard(
                await motherboardEntryTask.ConfigureAwait(false));
            // An exception from any awaited task ends the method here, so a partly filled
            // hwDetails is never returned.
            hwDetails.System = GetSystem(
                await computerSystemTask.ConfigureAwait(false),
                await biosEntryTask.ConfigureAwait(false),
                await biosTypeTask.ConfigureAwait(false));
            // CPU info is read synchronously; a null result is replaced with an empty CpuEntry, so
            // GetCpus still emits one Cpu record.
            hwDetails.Cpus.AddRange(GetCpus(
                hardwareInfoModule.GetCpuInfo() ?? new CpuEntry()));
            hwDetails.Mems.AddRange(GetMems(
                await memoryEntriesTask.ConfigureAwait(false)));
            hwDetails.Disks.AddRange(GetDisks(
                await diskEntriesTask.ConfigureAwait(false)));
            // Passing the assessment lets each GPU carry its tier; with no rendering GPU, driver
            // currentness goes to DefaultDriverCurrentness.
            hwDetails.Gpus.AddRange(GetGpus(
                await gpuAdaptersTask.ConfigureAwait(false), assessment));
            hwDetails.AudioDevices.AddRange(GetAudioDevices(
                await audioDeviceEntriesTask.ConfigureAwait(false)));
            hwDetails.CustomPageFiles.AddRange(GetPageFiles(
                await pageFileSettingEntriesTask.ConfigureAwait(false)));

            return hwDetails;
        }

        /// <summary>
        /// Converts every adapter without an assessment, so no GpuTier is set; adapters named like
        /// renderingGpu get PrimaryDriverCurrentness and all others a secondary up-to-date or
        /// not-up-to-date value.
        /// </summary>
        public static IEnumerable<Metrics::HwDetails.Types.Gpu> GetGpusWithDriverCurrentness(GpuAdapter renderingGpu,
            IReadOnlyCollection<GpuAdapter> gpuAdapters)
        {
            // renderingGpu converts implicitly to a non-null GpuAdapter?, so the HasValue branch
            // in GpuAdapterToHwGpu is always taken.
            return gpuAdapters.Select(adapter => GpuAdapterToHwGpu(adapter, null, renderingGpu));
        }

        /// <summary>
        /// Wraps the single CpuEntry in a one-element sequence to fill the repeated Cpus field;
        /// only the manufacturer string is null-coalesced.
        /// </summary>
        private static IEnumerable<Metrics::HwDetails.Types.Cpu> GetCpus(CpuEntry cpuEntry) =>
            new List<Metrics::HwDetails.Types.Cpu>
            {
                new Metrics::HwDetails.Types.Cpu
                {
                    CpuManufacturer = cpuEntry.CpuManufacturerString ?? "",
                    CpuVersion = cpuEntry.CpuVersion,
                    NumCores = cpuEntry.NumCores,
                    NumLogicalProcessors = cpuEntry.NumLogicalProcessors
                }
            };

        /// <summary>
        /// One Memory record per entry, in input order; a null part number becomes an empty string.
        /// </summary>
        private static IEnumerable<Metrics::HwDetails.Types.Memory> GetMems(
            IReadOnlyCollection<MemoryEntry> memoryEntries) =>
            memoryEntries.Select(memoryDetail => new Metrics::HwDetails.Types.Memory
            {
                MemorySizeBytes = memoryDetail.CapacityBytes,
                ClockSpeed = memoryDetail.ConfiguredClockSpeed,
                PartNum = memoryDetail.PartNumber ?? ""
            });

        /// <summary>
        /// Bus and media values are translated by ConvertToDiskInterfaceType and ConvertToMediaType
        /// from the statically imported MetricsUtils, while Name and size are copied unchanged.
        /// </summary>
        private static IEnumerable<Metrics::HwDetails.Types.Disk> GetDisks(
            IReadOnlyCollection<DiskEntry> diskEntries) =>
            diskEntries.Select(diskEntry => new Metrics::HwDetails.Types.Disk
            {
                Model = diskEntry.Name,
                InterfaceType = ConvertToDiskInterfaceType(diskEntry.Bus),
                MediaType = ConvertToMediaType(diskEntry.Media),
                DiskSizeBytes = diskEntry.DiskSizeBytes
            });

        /// <summary>
        /// assessment supplies the tier and may be null; a null renderingGpu means no primary or
        /// secondary split is made.
        /// </summary>
        private static Metrics::HwDetails.Types.Gpu GpuAdapterToHwGpu(
            GpuAdapter adapter,
            SystemCompatibilityAssessment assessment,
            GpuAdapter? renderingGpu = null)
        {
            var hwGpu = new Metrics::HwDetails.Types.Gpu
            {
                GpuName = adapter.Name,
                GpuAdapterRamBytes = adapter.DedicatedSystemMemory,
                GpuDriverVersion = adapter.DriverVersion,
                GpuAdapterVramBytes = adapter.DedicatedVideoMemory,
                SupportsVulkan = adapter.SupportsVulkan,
                GpuManufacturer = adapter.GetGpuManufacturerStringWithArchitecture()
            };

            // The first GpuTierInfo entry whose AdapterLuid matches this adapter decides the tier.
            // A null assessment, a missing tier list, no matching LUID or Tier.Unknown all yield
            // UnknownTier. For example, a matching entry with Tier.Gold maps to MachineTier.Gold.
            var tier = assessment?.MachineTier?.GpuTierInfo?.FirstOrDefault(tier => tier.AdapterLuid == adapter.Luid)?.AdapterTier switch
            {
                Tier.Unsupported => Metrics::MachineTier.Unsupported,
                Tier.Silver => Metrics::MachineTier.Silver,
                Tier.Gold => Metrics::MachineTier.Gold,
                Tier.Diamond => Metrics::MachineTier.Diamond,
                _ => Metrics::MachineTier.UnknownTier
            };

            // UnknownTier is never written, so the GpuTier field keeps its default instead of
            // being set explicitly.
            if (tier != Metrics::MachineTier.UnknownTier)
            {
                hwGpu.GpuTier = tier;
            }

            if (renderingGpu.HasValue)
            {
                // Primary status is decided by name equality, not LUID, so every adapter sharing
                // the rendering GPU's name counts as primary.
                if (renderingGpu.Value.Name == hwGpu.GpuName)
                {
                    hwGpu.PrimaryDriverCurrentness = adapter.DriverCurrentness;
                }
                else
                {
                    // Secondary adapters collapse the status to two values: DriverUpToDate becomes
                    // SecondaryGpuUpToDate and any other status becomes SecondaryGpuNotUpToDate.
                    hwGpu.SecondaryDriverCurrentness = adapter.DriverCurrentness == DriverCurrentnessStatus.DriverUpToDate
                        ? Metrics::GraphicsDriverCurrentness.SecondaryGpuUpToDate
                        : Metrics::GraphicsDriverCurrentness.SecondaryGpuNotUpToDate;
                }
            }
            else
            {
                // Without a rendering GPU the raw status goes into the default field, and both the
                // primary and secondary fields stay unset.
                hwGpu.DefaultDriverCurrentness = adapter.DriverCurrentness;
            }

            return hwGpu;
        }

        /// <summary>
        /// No rendering GPU is passed, so these records use DefaultDriverCurrentness.
        /// </summary>
        private static IEnumerable<Metrics::HwDetails.Types.Gpu> GetGpus(
            IReadOnlyCollection<GpuAdapter> gpuAdapters,
            SystemCompatibilityAssessment assessment) =>
            gpuAdapters.Select(adapter => GpuAdapterToHwGpu(adapter, assessment));

        private static IEnumerable<Metrics::HwDetails.Types.AudioDevice> GetAudioDevices(
            IReadOnlyCollection<AudioDeviceEntry> audioDeviceEntries) =>
            audioDeviceEntries.Select(audioEntry => new Metrics::HwDetails.Types.AudioDevice
            {
                // Text fields fall back to empty strings; StatusInfo and ConfigManagerErrorCode
                // are copied unchanged.
                DeviceName = audioEntry.DeviceName ?? "",
                Manufacturer = audioEntry.Manufacturer ?? "",
                AudioDeviceStatus = audioEntry.Status ?? "",
                AudioDeviceStatusInfo = audioEntry.StatusInfo,
                ConfigManagerErrorCode = audioEntry.ConfigManagerErrorCode,
                DriverName = audioEntry.DriverName ?? "",
                DriverVersion = audioEntry.DriverVersion ?? "",
                DriverProviderName = audioEntry.DriverProviderName ?? ""
            });

        private static Metrics::HwDetails.Types.Motherboard GetMotherboard(MotherboardEntry motherboardEntry)
        {
            return new Metrics::HwDetails.Types.Motherboard
            {
                // motherboardEntry itself may be null, and both fields then become empty strings.
                Manufacturer = motherboardEntry?.Manufacturer ?? "",
                Product = motherboardEntry?.Product ?? ""
            };
        }

        private static Metrics::HwDetails.Types.System GetSystem(ComputerSystem computerSystem, BiosEntry biosEntry, BiosType biosType)
        {
            var system = new Metrics::HwDetails.Types.System
            {
                // AutomaticManagedPageFile is true only for TriState.Yes; any other TriState value
                // gives false.
                Manufacturer = computerSystem.Manufacturer ?? "",
                Model = computerSystem.Model ?? "",
                AutomaticManagedPageFile = computerSystem.AutomaticManagedPageFile == TriState.Yes
            };

            // Versions is added to the repeated BiosVersion field only when non-null, leaving the
            // field empty otherwise.
            if (biosEntry.Versions != null)
            {
                system.BiosVersion.Add(biosEntry.Versions);
            }

            system.BiosManufacturer = biosEntry.Manufacturer ?? "";
            // Only Legacy and Uefi map to named values; any other BiosType becomes
            // BiosTypeUnknown.
            system.BiosType = biosType switch
            {
                BiosType.Legacy => Metrics::HwDetails.Types.BiosType.Legacy,
                BiosType.Uefi => Metrics::HwDetails.Types.BiosType.Uefi,
                _ => Metrics::HwDetails.Types.BiosType.BiosTypeUnknown
            };

            return system;
        }

        /// <summary>
        /// One CustomPageFile per setting entry, in input order.
        /// </summary>
        private static List<Metrics::HwDetails.Types.CustomPageFile> GetPageFiles(
            IReadOnlyCollection<PageFileSettingEntry> pageFileSettingEntries) =>
            pageFileSettingEntries.Select(GetPageFile).ToList();

        private static Metrics::HwDetails.Types.CustomPageFile GetPageFile(PageFileSettingEntry entry)
        {
            var customPageFile = new Metrics::HwDetails.Types.CustomPageFile
            {
                // A page file counts as system managed only when a maximum size is present and
                // equals zero; an absent maximum gives false.
                IsSystemManaged = entry.HasMaximumSizeMb && entry.MaximumSizeMb == 0
            };
            // Sizes are set only when the entry reports them, so an absent size leaves the byte
            // field unset rather than zero.
            if (entry.HasInitialSizeMb)
            {
                // The L suffix keeps the megabyte-to-byte product in 64-bit arithmetic: 4096 MB
                // gives 4,294,967,296 bytes, which is beyond Int32 range.
                customPageFile.InitialSizeBytes = entry.InitialSizeMb * 1024L * 1024L;
            }
            if (entry.HasMaximumSizeMb)
            {
                customPageFile.MaxSizeBytes = entry.MaximumSizeMb * 1024L * 1024L;
            }

            return customPageFile;
        }
    }
}
