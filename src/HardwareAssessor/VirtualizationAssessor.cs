/*
 * Turns a system spec into a virtualization assessment. It collects BIOS risks from two hardware
 * heuristics, grades the Hyper-V risk from those risks and the Hyper-V flag, and grades
 * virtualization from the enable flag, the BIOS type and an allow-list delegate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Google.Hpe.HardwareInfo;

namespace Google.Play.Games.HardwareAssessor
{
    public class VirtualizationAssessor
    {
        public VirtualizationAssessment Assess(
            SystemSpec spec,
            UmaBufferAllowListDelegate isCpuOnUmaBufferAllowList,
            VirtualizationAllowListDelegate canEnableVirtualization)
        {
            var hyperVBiosRisks = new List<HyperVBiosRisk>();
            if (HasAmdUmaFrameBufferSizeTooSmall(spec, isCpuOnUmaBufferAllowList))
            {
                hyperVBiosRisks.Add(HyperVBiosRisk.AmdUmaFrameBufferSizeTooSmall);
            }

            if (HasWindowsEnhancedBiometricSecurity(spec))
            {
                hyperVBiosRisks.Add(HyperVBiosRisk.WindowsEnhancedBiometricSecurity);
            }

            // Enabled Hyper-V is KnownGood even when risks were found; otherwise any risk makes it
            // Risky, and none leaves LowRisk. KnownBad is never produced here.
            var hyperVRiskLevel = HyperVRiskLevel.LowRisk;
            if (spec.HyperVEnabled)
            {
                hyperVRiskLevel = HyperVRiskLevel.KnownGood;
            }
            else if (hyperVBiosRisks.Count != 0)
            {
                hyperVRiskLevel = HyperVRiskLevel.Risky;
            }

            // When virtualization is off, a non-UEFI BIOS or a board the delegate rejects stays
            // KnownBad.
            var virtualizationRiskLevel = VirtualizationRiskLevel.KnownBad;
            if (spec.VirtualizationEnabled)
            {
                virtualizationRiskLevel = VirtualizationRiskLevel.KnownGood;
            }
            else if (spec.SystemBiosType == BiosType.Uefi &&
                canEnableVirtualization(spec.MotherboardManufacturer, spec.MotherboardModel,
                spec.BiosDefaultVersion))
            {
                virtualizationRiskLevel = VirtualizationRiskLevel.CanBeEnabled;
            }

            return new VirtualizationAssessment(hyperVRiskLevel, hyperVBiosRisks,
                virtualizationRiskLevel);
        }

        /// <summary>
        /// True when some integrated card has vendor id 0x1002 and under 1024 MB of dedicated
        /// memory, and the processor is not on the allow list. If no card matches, the delegate is
        /// not called.
        /// </summary>
        private bool HasAmdUmaFrameBufferSizeTooSmall(SystemSpec spec,
            UmaBufferAllowListDelegate isCpuOnUmaBufferAllowList)
        {
            return spec.CardSpecs.Any(cardSpec => cardSpec.IsIntegrated &&
                    cardSpec.VendorId == 0x1002 &&
                    cardSpec.DedicatedVideoMemoryMb < 1024) &&
                !isCpuOnUmaBufferAllowList(spec.Processor);
        }

        /// <summary>
        /// A case-insensitive substring test on both manufacturer and model; both must match.
        /// </summary>
        private bool HasWindowsEnhancedBiometricSecurity(SystemSpec spec)
        {
            return spec.SystemManufacturer.IndexOf("lenovo", StringComparison.OrdinalIgnoreCase) >= 0 &&
                spec.SystemModel.IndexOf("thinkpad", StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }
}
