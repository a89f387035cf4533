/*
 * Exposes each part of the machine's hardware through its own getter. Most getters are
 * asynchronous and take a cancellation token that defaults to none, while the CPU and the two
 * drive letters are read synchronously. In the example one HardwareInfoModuleScope sits behind
 * this interface. It goes to the tier provider and the hardware details retriever, and the example
 * reads the system spec and the GPU adapters from it for the compatibility and launch-blocker
 * checks.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Google.Hpe.HardwareInfo;

namespace Google.Play.Games.Service.HardwareInfo.API
{
    /// <summary>
    /// The machine's hardware, each part queried once and then cached.
    /// </summary>
    public interface IHardwareInfoModule
    {
        /// <summary>
        /// Null when neither the native source nor WMI describes the CPU.
        /// </summary>
        CpuEntry GetCpuInfo();

        /// <summary>
        /// One entry per memory module.
        /// </summary>
        Task<IReadOnlyCollection<MemoryEntry>> GetMemoryEntriesAsync(CancellationToken token = default);

        Task<IReadOnlyCollection<GpuAdapter>> GetGpuAdaptersAsync(CancellationToken token = default);

        /// <summary>
        /// Takes an adapter's LUID, as found in GpuAdapter.Luid.
        /// </summary>
        Task<bool> GetDxgiFlipModelSupportedAsync(long luid, CancellationToken token = default);

        Task<OperatingSystem> GetOperatingSystemAsync(CancellationToken token = default);

        /// <summary>
        /// Megabytes, the unit Retriever.GetSystemSpec takes for RAM.
        /// </summary>
        Task<int> GetRamSizeMbAsync(CancellationToken token = default);

        Task<IncompatibleSoftware> GetIncompatibleSoftwareAsync(CancellationToken token = default);

        /// <summary>
        /// Retriever.GetSystemSpec turns only Yes into HyperVEnabled, so Unknown reads as Hyper-V
        /// off.
        /// </summary>
        Task<TriState> GetIsWhpxPresentAsync(CancellationToken token = default);

        Task<PageFileState> GetPageFileStateAsync(CancellationToken token = default);

        Task<bool> SetAutomaticManagedPageFileAsync(bool enable, CancellationToken token = default);

        Task<VulkanSupport> GetVulkanSupportAsync(CancellationToken token = default);

        Task<SystemSpec> GetSystemSpecAsync(CancellationToken token = default);

        /// <summary>
        /// A LUID of 0 in the result means the driver gave none.
        /// </summary>
        Task<VulkanGpuIdentifier> GetBestRenderingGpuAsync(CancellationToken token = default);

        Task<IReadOnlyCollection<DiskEntry>> GetDiskEntriesAsync(CancellationToken token = default);

        /// <summary>
        /// Drive letters come in the form "C:", matching DiskEntry and DiskVolumeEntry.
        /// </summary>
        string GetInstallFolderDriveLetter();

        string GetUserAppDataFolderDriveLetter();

        Task<MotherboardEntry> GetMotherboardEntryAsync(CancellationToken token = default);

        Task<BiosType> GetBiosTypeAsync(CancellationToken token = default);

        Task<BiosEntry> GetBiosEntryAsync(CancellationToken token = default);

        Task<ComputerSystem> GetComputerSystemAsync(CancellationToken token = default);

        Task<IReadOnlyCollection<AudioDeviceEntry>> GetAudioDeviceEntriesAsync(CancellationToken token = default);

        /// <summary>
        /// A size the host did not report stays unset, as its Has flag shows.
        /// </summary>
        Task<IReadOnlyCollection<PageFileSettingEntry>> GetPageFileSettingEntriesAsync(CancellationToken token = default);

        Task<IReadOnlyCollection<DiskVolumeEntry>> GetDiskVolumeEntriesAsync(CancellationToken token = default);
    }
}
