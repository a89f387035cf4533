/*
 * Tests the hardware tier assessment: first the sample machine, then single patches to it, each
 * with its expected CPU tier and minimum requirement fail reasons.
 */
using System.Linq;
using System.Threading.Tasks;
using Google.Play.Games.HardwareAssessor;
using Xunit;
using static Google.Play.Games.HardwareAssessor.MinimumRequirementFailReason;

namespace HardwareAssessor.Tests
{
    public class HardwareTierProviderTests
    {
        [Fact]
        public async Task RatesTheSampleMachine()
        {
            var assessment = await new HardwareTierProvider(new TestMachine().Module).HardwareTierAssessmentTask;

            Assert.Equal(Tier.Diamond, assessment.CpuTier);
            Assert.Equal(Tier.Diamond, assessment.MemTier);
            Assert.Empty(assessment.FailReasons);
        }

        /// <summary>
        /// Patches and their expectations: 1 physical core is Unsupported with
        /// NotEnoughPhysicalCores, 2 is Unsupported as not performant, 4 is Silver and 6 is Gold.
        /// 3221225472 bytes (3 GB) is NotEnoughRam and 5368709120 (5 GB) is not performant, but 5
        /// GB with the user app data folder on D: is NotEnoughRam. Either folder on D: adds
        /// SlowestDriveTypeIsHdd, while E: adds nothing. Windows major 6 or build 18363 is too low,
        /// and a missing OS passes. No SLAT fails only when WHPX is absent. Models 36 and 46 fail,
        /// and family 23 model 8 passes.
        /// </summary>
        [Theory]
        [InlineData(@"{""cpu"": {""physicalCoreCount"": 1, ""logicalCoreCount"": 2}}", Tier.Unsupported,
            NotEnoughPhysicalCores)]
        [InlineData(@"{""cpu"": {""physicalCoreCount"": 2, ""logicalCoreCount"": 4}}", Tier.Unsupported,
            PhysicalCoreCountNotPerformant)]
        [InlineData(@"{""cpu"": {""physicalCoreCount"": 4, ""logicalCoreCount"": 8}}", Tier.Silver)]
        [InlineData(@"{""cpu"": {""physicalCoreCount"": 6, ""logicalCoreCount"": 6}}", Tier.Gold)]
        [InlineData(@"{""memory"": [{""capacityBytes"": 3221225472}]}", Tier.Diamond, NotEnoughRam)]
        [InlineData(@"{""memory"": [{""capacityBytes"": 5368709120}]}", Tier.Diamond, RamAmountNotPerformant)]
        [InlineData(@"{""memory"": [{""capacityBytes"": 5368709120}], ""userAppDataFolderDriveLetter"": ""D:""}",
            Tier.Diamond, NotEnoughRam, SlowestDriveTypeIsHdd)]
        [InlineData(@"{""memory"": [{""capacityBytes"": 6442450944}], ""installFolderDriveLetter"": ""D:""}",
            Tier.Diamond, RamAmountNotPerformant, SlowestDriveTypeIsHdd)]
        [InlineData(@"{""installFolderDriveLetter"": ""E:""}", Tier.Diamond)]
        [InlineData(@"{""operatingSystem"": {""majorVersion"": 6}}", Tier.Diamond, OsVersionTooLow)]
        [InlineData(@"{""operatingSystem"": {""build"": 18363}}", Tier.Diamond, OsVersionTooLow)]
        [InlineData(@"{""operatingSystem"": null}", Tier.Diamond)]
        [InlineData(@"{""cpu"": {""hasSecondLevelAddressTranslation"": false}, ""whpxPresent"": ""No""}",
            Tier.Diamond, CpuGenerationNotSupported)]
        [InlineData(@"{""cpu"": {""hasSecondLevelAddressTranslation"": false}}", Tier.Diamond)]
        [InlineData(@"{""cpu"": {""model"": 36}}", Tier.Diamond, CpuGenerationNotSupported)]
        [InlineData(@"{""cpu"": {""model"": 46}}", Tier.Diamond, CpuGenerationNotSupported)]
        [InlineData(@"{""cpu"": {""family"": 23, ""model"": 8}}", Tier.Diamond)]
        public async Task ChecksTheMinimumRequirements(string patch, Tier cpuTier,
            params MinimumRequirementFailReason[] failReasons)
        {
            var assessment = await new HardwareTierProvider(new TestMachine(patch).Module).HardwareTierAssessmentTask;

            Assert.Equal(cpuTier, assessment.CpuTier);
            // Fail reasons are sorted on both sides, so their order does not matter.
            Assert.Equal(failReasons.OrderBy(r => r), assessment.FailReasons.OrderBy(r => r));
        }
    }
}
