/*
 * Decides which minimum requirements a machine fails before install or launch.
 * AssessLaunchBlockers checks a driver file's version against a fixed list and requires a GPU with
 * at least one display output. The first Assess overload derives machine-tier and virtualization
 * assessments from the hardware tier data and two allow-list delegates. It then hands them to the
 * second overload, which merges the tier's own failure reasons with CPU-feature, virtualization,
 * administrator, Hyper-V and GPU-tier checks into a deduplicated set. The class keeps no state
 * beyond its static read-only tables and logger.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Google.Hpe.HardwareInfo;
using Google.Play.Games.Logging;

namespace Google.Play.Games.HardwareAssessor
{
    public static class SystemCompatibilityAssessor
    {
        public const int MinPerformantMemoryGb = 8;

        public const int MinPhysicalCores = 2;

        public const int MinPerformantPhysicalCores = 4;

        private static readonly Logger _log = Logger.ForEnclosingType(null);

        /// <summary>
        /// ProductVersion strings of ahcache.sys that count as out of date; List.Contains compares
        /// exactly, so a version with extra text or different formatting does not match.
        /// </summary>
        private static readonly List<string> _outOfDateBadAhcacheVersions = new List<string>
        {
            "10.0.10586.0", "10.0.18362.1049", "10.0.18362.1171", "10.0.19041.1", "10.0.19041.1030"
        };

        /// <summary>
        /// Only BIOS risks listed here become failure reasons; other risks, such as the
        /// biometric-security one, stay in the assessment but add no reason.
        /// </summary>
        private static readonly IDictionary<HyperVBiosRisk, MinimumRequirementFailReason>
            _hyperVRiskToFailReason =
                new Dictionary<HyperVBiosRisk, MinimumRequirementFailReason>
                {
                    [HyperVBiosRisk.AmdUmaFrameBufferSizeTooSmall] =
                        MinimumRequirementFailReason.AmdNotSupportedYet
                };

        /// <summary>
        /// Returns a new list holding up to two reasons, driver check first, then display check; an
        /// empty list means no launch blocker was found.
        /// </summary>
        public static List<MinimumRequirementFailReason> AssessLaunchBlockers(
            IReadOnlyCollection<GpuAdapter> gpuAdapters)
        {
            var failReasons = new List<MinimumRequirementFailReason>();
            if (IsAhcacheOutOfDate())
            {
                _log.Info($"Known bad ahcache.sys version.");
                failReasons.Add(MinimumRequirementFailReason.OutOfDateDriverVersion);
            }

            if (!HasValidDisplay(gpuAdapters))
            {
                _log.Info($"No valid display found.");
                failReasons.Add(MinimumRequirementFailReason.DisplayNotFound);
            }

            return failReasons;
        }

        public static SystemCompatibilityAssessment Assess(
            UmaBufferAllowListDelegate isCpuOnUmaBufferAllowList,
            VirtualizationAllowListDelegate canEnableVirtualization,
            IHardwareTierProvider.HardwareTierAssessment hardwareTierAssessment,
            SystemSpec systemSpec,
            IHardwareCompatibilityLib hardwareCompatibilityLib)
        {
            _log.Debug($"Hardware assessment: {hardwareTierAssessment}");
            var machineTierAssessment = MachineTierAssessor.Assess(hardwareTierAssessment,
                systemSpec);
            var virtualizationAssessment = new VirtualizationAssessor().Assess(systemSpec,
                isCpuOnUmaBufferAllowList,
                canEnableVirtualization);
            // The tier assessment's own failure reasons seed the result set of the second
            // overload.
            return Assess(hardwareTierAssessment.FailReasons, systemSpec,
                machineTierAssessment, virtualizationAssessment, hardwareCompatibilityLib);
        }

        public static SystemCompatibilityAssessment Assess(
            IReadOnlyList<MinimumRequirementFailReason> failReasons,
            SystemSpec system,
            MachineTierAssessment tiers,
            VirtualizationAssessment virt,
            IHardwareCompatibilityLib hardwareCompatibilityLib)
        {
            // Copying into a HashSet keeps each reason at most once, even when the incoming list
            // already contains it.
            var reasons = new HashSet<MinimumRequirementFailReason>(failReasons);
            if (!Retriever.IsMinimalCpuFeaturesSupported(hardwareCompatibilityLib))
            {
                reasons.Add(MinimumRequirementFailReason.CpuGenerationNotSupported);
            }

            // Virtualization that is off but graded CanBeEnabled adds no reason; only the KnownBad
            // state does.
            if (!system.VirtualizationEnabled &&
                virt.VirtualizationState == VirtualizationRiskLevel.KnownBad)
            {
                reasons.Add(MinimumRequirementFailReason.HardwareVirtualizationDisabled);
            }

            if (!system.IsAdministrator)
            {
                reasons.Add(MinimumRequirementFailReason.UserNotAdministrator);
            }

            // Check Hyper-V status while taking existing risks into consideration.
            if (!system.HyperVEnabled)
            {
                // KnownGood and LowRisk add nothing; an unexpected enum value is logged and
                // treated like Risky.
                switch (virt.HyperVEnablingRiskLevel)
                {
                    case HyperVRiskLevel.KnownBad:
                        reasons.Add(MinimumRequirementFailReason.HyperVDisabledAndKnownBad);
                        break;
                    case HyperVRiskLevel.Risky:
                        reasons.Add(MinimumRequirementFailReason.HyperVDisabledAndRisky);
                        break;
                    case HyperVRiskLevel.KnownGood:
                    case HyperVRiskLevel.LowRisk:
                        break;
                    default:
                        _log.Error($"Unknown Hyper-V risk level " +
                            $"{virt.HyperVEnablingRiskLevel}");
                        reasons.Add(MinimumRequirementFailReason.HyperVDisabledAndRisky);
                        break;
                }

                // Example: risks [AmdUmaFrameBufferSizeTooSmall, WindowsEnhancedBiometricSecurity]
                // add only AmdNotSupportedYet, since only the first has a table entry; with
                // Hyper-V enabled, no risk is mapped.
                reasons.UnionWith(virt.HyperVBiosRisks.Where(_hyperVRiskToFailReason.ContainsKey)
                    .Select(r => _hyperVRiskToFailReason[r]));
            }

            // Unknown passes alongside the supported tiers; only Unsupported or an unexpected
            // value fails.
            switch (tiers.GpuTier)
            {
                case Tier.Unsupported:
                    reasons.Add(MinimumRequirementFailReason.GpuTierBelowRequired);
                    break;
                case Tier.Unknown:
                case Tier.Silver:
                case Tier.Gold:
                case Tier.Diamond:
                    break;
                default:
                    _log.Error($"Unexpected GPU tier {tiers.GpuTier}");
                    reasons.Add(MinimumRequirementFailReason.GpuTierBelowRequired);
                    break;
            }

            // Logged only; this check never adds a failure reason.
            if (IsNahimicOsdInstalled())
            {
                _log.Warn($"Detected potential NahimicOSD installation.");
            }

            return new SystemCompatibilityAssessment(system, virt, tiers, reasons);
        }

        /// <summary>
        /// A missing file counts as not out of date; any other exception, such as denied access,
        /// propagates to the caller of AssessLaunchBlockers.
        /// </summary>
        private static bool IsAhcacheOutOfDate()
        {
            var path = @"C:\Windows\System32\drivers\ahcache.sys";
            try
            {
                var version = FileVersionInfo.GetVersionInfo(path);
                _log.Info($"Current ahcache.sys version: {version}");
                return _outOfDateBadAhcacheVersions.Contains(version.ProductVersion);
            }
            catch (FileNotFoundException)
            {
                _log.Warn($"Could not get ahcache.sys version, `{path}` does not exist.");
                return false;
            }
        }

        /// <summary>
        /// Logs every adapter without stopping early and returns true when any has one or more
        /// outputs; an empty collection yields false, which becomes DisplayNotFound.
        /// </summary>
        private static bool HasValidDisplay(IReadOnlyCollection<GpuAdapter> gpuAdapters)
        {
            bool hasValidDisplay = false;
            foreach (var gpu in gpuAdapters)
            {
                _log.Info($"{gpu.Name} has {gpu.OutputCount} display(s).");
                hasValidDisplay |= gpu.OutputCount > 0;
            }

            return hasValidDisplay;
        }

        private static bool IsNahimicOsdInstalled()
        {
            var oemPath = @"C:\ProgramData\A-Volute";
            return Directory.Exists(oemPath);
        }
    }
}
