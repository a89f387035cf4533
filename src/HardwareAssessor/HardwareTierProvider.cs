/*
 * Builds one cached hardware assessment from IHardwareInfoModule data: a CPU tier, a memory tier
 * and a list of minimum-requirement failures. The constructor wraps GetHardwareAssessmentAsync in
 * a Lazy, so the queries run only on the first read of HardwareTierAssessmentTask, and every later
 * reader shares that same task. The assessment starts the RAM, OS, disk and WHPX queries together,
 * then grades CPU and RAM. It passes all gathered values to CheckMinimumRequirements, which judges
 * the install and app-data drives through IsDriveHdd and FindDiskEntry.
 */
using Google.Hpe.Utils;
using Google.Play.Games.Service.HardwareInfo.API;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PInvokeDiskEntry = Google.Hpe.HardwareInfo.DiskEntry;
using Logger = Google.Play.Games.Logging.Logger;
using PInvokeCpuEntry = Google.Hpe.HardwareInfo.CpuEntry;
using PInvokeOperatingSystem = Google.Hpe.HardwareInfo.OperatingSystem;
using TriState = Google.Hpe.HardwareInfo.TriState;
using MediaType = Google.Hpe.HardwareInfo.MediaType;
namespace Google.Play.Games.HardwareAssessor
{

/// <summary>
/// Implementation for `IHardwareTierProvider`. Provides hardware tier assessments from raw data
/// provided by `IHardwareInfoModule`.
/// </summary>
public sealed class HardwareTierProvider : IHardwareTierProvider
{
    private readonly IHardwareInfoModule _hardwareInfoModule;
    /// <summary>
    /// Holds the single shared assessment task; a faulted task is cached as well, so a failure is
    /// not retried.
    /// </summary>
    private readonly Lazy<Task<IHardwareTierProvider.HardwareTierAssessment>> _assessmentTask;

    /// <summary>
    /// Constructs a `HardwareTierProvider`.
    /// </summary>
    public HardwareTierProvider(IHardwareInfoModule hardwareInfoModule)
    {
        _hardwareInfoModule = Require.NotNull(hardwareInfoModule);
        _assessmentTask = new Lazy<Task<IHardwareTierProvider.HardwareTierAssessment>>(GetHardwareAssessmentAsync);
    }

    /// <summary>
    /// The first access starts the assessment; later accesses return the same task, whether
    /// pending, finished or faulted.
    /// </summary>
    public Task<IHardwareTierProvider.HardwareTierAssessment> HardwareTierAssessmentTask => _assessmentTask.Value;

    private async Task<IHardwareTierProvider.HardwareTierAssessment> GetHardwareAssessmentAsync()
    {
        _log.Debug($"GetHardwareAssessment() called");
        // All four async queries are started before any is awaited, so they can run concurrently.
        Task<int> ramTask = _hardwareInfoModule.GetRamSizeMbAsync();
        Task<PInvokeOperatingSystem> osTask = _hardwareInfoModule.GetOperatingSystemAsync();
        Task<IReadOnlyCollection<PInvokeDiskEntry>> diskEntriesTask = _hardwareInfoModule.GetDiskEntriesAsync();
        Task<TriState> whpxTask = _hardwareInfoModule.GetIsWhpxPresentAsync();
        // A null CPU result becomes a default entry, so the tier and requirement checks can read
        // its fields without null checks.
        PInvokeCpuEntry cpuEntry = _hardwareInfoModule.GetCpuInfo() ?? new PInvokeCpuEntry();

        int ramSizeMb = await ramTask.ConfigureAwait(false);
        _log.Debug($"GetHardwareAssessment() returned");

        IHardwareTierProvider.HardwareTierAssessment result = new IHardwareTierProvider.HardwareTierAssessment {
            CpuTier = CpuTier(cpuEntry),
            MemTier = MemTier(ramSizeMb)
        };

        result.FailReasons = CheckMinimumRequirements(
            cpuEntry,
            ramSizeMb,
            await osTask.ConfigureAwait(false),
            await diskEntriesTask.ConfigureAwait(false),
            _hardwareInfoModule.GetInstallFolderDriveLetter(),
            _hardwareInfoModule.GetUserAppDataFolderDriveLetter(),
            (await whpxTask.ConfigureAwait(false)) == TriState.Yes).ToList();
        
        return result;
    }

    private static readonly Logger _log = Logger.ForEnclosingType();

    private static Tier CpuTier(PInvokeCpuEntry cpuEntry)
    {
        uint numCores = cpuEntry.NumCores;
        uint numLogicalProcessors = cpuEntry.NumLogicalProcessors;

        // Logical processors can lift a CPU to Diamond on their own: 4 cores with 12 logical
        // processors is Diamond, while 6 cores with 8 logical processors is only Gold.
        if (numLogicalProcessors >= 12 ||
            numCores >= 8)
        {
            return Tier.Diamond;
        }
        else if (numCores >= 6)
        {
            return Tier.Gold;
        }
        else if (numCores >= 4)
        {
            return Tier.Silver;
        }
        else
        {
            return Tier.Unsupported;
        }
    }

    private static Tier MemTier(int ramSizeMb)
    {
        // Memory has only two grades, so 8191 MB is already Unsupported.
        if (ramSizeMb >= 8192)
        {
            return Tier.Diamond;
        }
        else
        {
            return Tier.Unsupported;
        }
    }

    /// <summary>
    /// Yields at most one reason per check, in this order: cores, RAM, OS, storage, CPU generation.
    /// </summary>
    private static
    IEnumerable<MinimumRequirementFailReason> CheckMinimumRequirements(
            PInvokeCpuEntry cpuEntry,
            int ramSizeMb,
            PInvokeOperatingSystem operatingSystem,
            IReadOnlyCollection<PInvokeDiskEntry> diskEntries,
            string installFolderDriveLetter,
            string userAppDataFolderDriveLetter,
            bool isWhpxPresent)
    {
        uint numCores = cpuEntry.NumCores;
        if (numCores < SystemCompatibilityAssessor.MinPerformantPhysicalCores)
        {
            if (numCores < SystemCompatibilityAssessor.MinPhysicalCores)
            {
                yield return MinimumRequirementFailReason.NotEnoughPhysicalCores;
            }
            else
            {
                yield return MinimumRequirementFailReason.PhysicalCoreCountNotPerformant;
            }
        }

        if (ramSizeMb < 8192)
        {
            // Below 4096 MB always fails; from 4096 to 6143 MB it fails only if either drive is an
            // HDD, e.g. 5000 MB on SSDs yields RamAmountNotPerformant but on an HDD yields
            // NotEnoughRam; 6144 to 8191 MB is only not performant.
            if (ramSizeMb < 4096 ||
                (ramSizeMb < 6144 &&
                 (IsDriveHdd(
                      diskEntries,
                      userAppDataFolderDriveLetter) ||
                  IsDriveHdd(diskEntries, installFolderDriveLetter))))
            {
                yield return MinimumRequirementFailReason.NotEnoughRam;
            }
            else
            {
                yield return MinimumRequirementFailReason.RamAmountNotPerformant;
            }
        }

        // Check os version; build 19041 is Windows 10 version 2004.
        if (operatingSystem != null &&
                operatingSystem.MajorVersion > 0 &&
                operatingSystem.MajorVersion < 10)
        {
            yield return MinimumRequirementFailReason.OsVersionTooLow;
        }
        else if (operatingSystem != null &&
                operatingSystem.MajorVersion == 10 &&
                operatingSystem.Build < 19041)
        {
            yield return MinimumRequirementFailReason.OsVersionTooLow;
        }

        // Check storage type.
        if (IsDriveHdd(diskEntries, userAppDataFolderDriveLetter) ||
            IsDriveHdd(diskEntries, installFolderDriveLetter))
        {
            yield return MinimumRequirementFailReason.SlowestDriveTypeIsHdd;
        }

        // Check CPU generation.
        if (!IsCpuGenerationSupported(cpuEntry, isWhpxPresent))
        {
            yield return MinimumRequirementFailReason.CpuGenerationNotSupported;
        }
    }

    private static bool IsCpuGenerationSupported(
        PInvokeCpuEntry cpuEntry, bool isWhpxPresent)
    {
        // Without WHPX the CPU must report SLAT as Yes; both No and unknown fail.
        if (!isWhpxPresent &&
            cpuEntry.HasSecondLevelAddressTranslation !=
                    TriState.Yes)
        {
            return false;
        }

        // Missing family or model data passes; otherwise only family 6 is restricted, needing
        // model 37 or above and excluding 46, e.g. models 30 and 46 fail, 58 passes.
        return !cpuEntry.HasProcessorFamily || !cpuEntry.HasProcessorModel ||
                (cpuEntry.ProcessorFamily != 6 ||
                        (cpuEntry.ProcessorModel >= 37 &&
                        cpuEntry.ProcessorModel != 46));
    }

    internal static bool
    IsDriveHdd(
        IReadOnlyCollection<PInvokeDiskEntry> diskEntries,
        string driveLetter)
    {
        // Returns false rather than throwing when the drive letter is not found, after logging a
        // warning.
        PInvokeDiskEntry diskEntry = FindDiskEntry(diskEntries, driveLetter);
        if (diskEntry is not null)
        {
            return diskEntry.Media == MediaType.HDD;
        }

        _log.Warn($"Couldn't determine the disk entry for the drive", $"[{driveLetter}]");
        return false;
    }

    internal static PInvokeDiskEntry
    FindDiskEntry(
        IReadOnlyCollection<PInvokeDiskEntry> diskEntries,
        string driveLetter)
    {
        // Returns the first entry whose DriveLetters contains the letter, or null if none does.
        return diskEntries.FirstOrDefault(
            d => d.DriveLetters.Contains(driveLetter));
    }
}
} // namespace Google.Play.Games.HardwareAssessor
