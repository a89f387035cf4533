/*
 * Checks SystemCompatibilityAssessor in two ways. One runs end to end, from a patched sample
 * machine through HardwareTierProvider and the module's system spec. The other calls the assessor
 * directly with a hand-built spec, machine tiers and virtualization assessment, then reads back
 * the set of minimum-requirement fail reasons. The direct helper reloads the shared sample
 * description on each call, because that is how its cpuFeatures argument reaches the assessment.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Google.Hpe.HardwareInfo;
using Google.Play.Games.HardwareAssessor;
using Stubs;
using Xunit;
using static Google.Play.Games.HardwareAssessor.MinimumRequirementFailReason;

namespace HardwareAssessor.Tests
{
    public class SystemCompatibilityAssessorTests
    {
        [Fact]
        public async Task AssessesAMachineWithLittleRamAndAnHddAndItsLaunchBlockers()
        {
            // A 4 GiB (4294967296 bytes) memory list and an install folder on D: replace the
            // sample's values. The test expects these to produce NotEnoughRam and
            // SlowestDriveTypeIsHdd.
            var module = new TestMachine(
                @"{""memory"": [{""capacityBytes"": 4294967296}], ""installFolderDriveLetter"": ""D:""}").Module;
            var hardwareTiers = await new HardwareTierProvider(module).HardwareTierAssessmentTask;

            // The two predicates answer no to every processor lookup and every board lookup.
            var assessment = SystemCompatibilityAssessor.Assess(_ => false, (_, _, _) => false,
                hardwareTiers, await module.GetSystemSpecAsync(), new HardwareCompatibilityLib());

            Assert.Contains(NotEnoughRam, assessment.MinReqFailReasons);
            Assert.Contains(SlowestDriveTypeIsHdd, assessment.MinReqFailReasons);
            // The fail reasons force the machine to Unsupported while the GPU tier stays Diamond.
            Assert.Equal(Tier.Unsupported, assessment.MachineTier.MachineTier);
            Assert.Equal(Tier.Diamond, assessment.MachineTier.GpuTier);
            Assert.Equal(VirtualizationRiskLevel.KnownGood, assessment.VirtualizationAssessment.VirtualizationState);

            var adapters = (await module.GetGpuAdaptersAsync()).ToList();
            // With all adapters there is no blocker; without the first adapter the only blocker is
            // DisplayNotFound.
            Assert.Empty(SystemCompatibilityAssessor.AssessLaunchBlockers(adapters));
            Assert.Equal(new[] { DisplayNotFound },
                SystemCompatibilityAssessor.AssessLaunchBlockers(adapters.Skip(1).ToList()));
        }

        /// <summary>
        /// Every row carries the AMD frame-buffer and biometric BIOS risks. With Hyper-V off,
        /// KnownBad and Risky map to their own reasons, an unlisted value (99) is handled like
        /// Risky, LowRisk adds no Hyper-V reason, and AmdNotSupportedYet appears each time. With
        /// Hyper-V on, no reason is added at all.
        /// </summary>
        [Theory]
        [InlineData(HyperVRiskLevel.KnownBad, false, HyperVDisabledAndKnownBad, AmdNotSupportedYet)]
        [InlineData(HyperVRiskLevel.Risky, false, HyperVDisabledAndRisky, AmdNotSupportedYet)]
        [InlineData((HyperVRiskLevel)99, false, HyperVDisabledAndRisky, AmdNotSupportedYet)]
        [InlineData(HyperVRiskLevel.Risky, true)]
        [InlineData(HyperVRiskLevel.LowRisk, false, AmdNotSupportedYet)]
        public void TurnsHyperVRisksIntoFailReasons(HyperVRiskLevel riskLevel, bool hyperVEnabled,
            params MinimumRequirementFailReason[] expected)
        {
            var virt = new VirtualizationAssessment(riskLevel,
                new List<HyperVBiosRisk>
                {
                    HyperVBiosRisk.AmdUmaFrameBufferSizeTooSmall, HyperVBiosRisk.WindowsEnhancedBiometricSecurity
                },
                VirtualizationRiskLevel.KnownGood);

            // Both sides are sorted because the result is a set with no defined order.
            Assert.Equal(expected.OrderBy(r => r),
                Assess(virt, hyperVEnabled: hyperVEnabled).OrderBy(r => r));
        }

        [Fact]
        public void AddsTheMachineWideFailReasons()
        {
            // Hyper-V is KnownGood with no BIOS risks, so only the machine-wide checks can add
            // reasons.
            var virt = new VirtualizationAssessment(HyperVRiskLevel.KnownGood, new List<HyperVBiosRisk>(),
                VirtualizationRiskLevel.KnownBad);
            Assert.Equal(new[] { HardwareVirtualizationDisabled }, Assess(virt));
            // CanBeEnabled is not treated as a failure; only KnownBad virtualization is.
            Assert.Empty(Assess(virt with { VirtualizationState = VirtualizationRiskLevel.CanBeEnabled }));

            var ok = virt with { VirtualizationState = VirtualizationRiskLevel.KnownGood };
            Assert.Equal(new[] { UserNotAdministrator }, Assess(ok, isAdministrator: false));
            Assert.Equal(new[] { GpuTierBelowRequired }, Assess(ok, gpuTier: Tier.Unsupported));
            // An Unknown GPU tier does not count as below the requirement.
            Assert.Empty(Assess(ok, gpuTier: Tier.Unknown));
            // A CPU reporting only SSE3 and SSSE3 fails the generation check.
            Assert.Equal(new[] { CpuGenerationNotSupported },
                Assess(ok, cpuFeatures: @"[""SSE3"", ""SSSE3""]"));
            // Passed-in fail reasons are carried over, and a duplicate collapses into one entry of
            // the set.
            Assert.Equal(new[] { NotEnoughRam }, Assess(ok, failReasons: new[] { NotEnoughRam, NotEnoughRam }));
        }

        private static ISet<MinimumRequirementFailReason> Assess(VirtualizationAssessment virt,
            bool hyperVEnabled = false, bool isAdministrator = true, Tier gpuTier = Tier.Gold,
            string cpuFeatures = null, MinimumRequirementFailReason[] failReasons = null)
        {
            // The reload runs on every call, so a cpuFeatures patch from one call does not remain
            // for the next; null leaves the plain sample.
            TestMachine.Describe(cpuFeatures == null ? null : $@"{{""cpuFeatures"": {cpuFeatures}}}");
            var spec = new SystemSpec { HyperVEnabled = hyperVEnabled, IsAdministrator = isAdministrator };
            // Every tier except the GPU one is fixed at Gold, and the per-card list is empty.
            var tiers = new MachineTierAssessment(Tier.Gold, Tier.Gold, Tier.Gold, gpuTier, new List<GpuTier>());
            return SystemCompatibilityAssessor.Assess(failReasons ?? new MinimumRequirementFailReason[0], spec,
                tiers, virt, new HardwareCompatibilityLib()).MinReqFailReasons;
        }
    }
}
