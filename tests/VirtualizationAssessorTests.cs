/*
 * Checks VirtualizationAssessor.Assess. It takes a system spec, a processor allow-list predicate
 * and a board allow-list predicate, and reports a Hyper-V enabling risk level, the BIOS risks
 * behind it, and whether hardware virtualization can be turned on. One test uses the patched
 * sample machine; the others use hand-built specs.
 */
using System.Threading.Tasks;
using Google.Hpe.HardwareInfo;
using Google.Play.Games.HardwareAssessor;
using Stubs;
using Xunit;

namespace HardwareAssessor.Tests
{
    public class VirtualizationAssessorTests
    {
        [Fact]
        public async Task AssessesAMachineWithAnAmdIntegratedGpu()
        {
            // The patch marks WHPX as absent and CPU virtualization as disabled.
            var module = new TestMachine(@"{""whpxPresent"": ""No"", ""cpu"": {""isVirtualizationEnabled"": false}}").Module;
            // The edit lands after the module is built but before GetSystemSpecAsync, and the
            // expected frame-buffer risk shows that the spec picks it up.
            MachineDescription.Current["dxgiAdapters"][1]["vendorId"] = 0x1002;
            var spec = await module.GetSystemSpecAsync();
            string askedProcessor = null;

            // The processor predicate records the name it is asked about and answers no for any
            // non-null name. The board predicate matches only one manufacturer, model and BIOS
            // triple.
            var assessment = new VirtualizationAssessor().Assess(spec,
                processor => (askedProcessor = processor) == null,
                (manufacturer, model, bios) => (manufacturer, model, bios) == ("Dell Inc.", "0K0RRF", "DELL - 1072009"));

            Assert.Equal("Intel(R) Core(TM) i7-10700 CPU @ 2.90GHz", askedProcessor);
            Assert.Equal(HyperVRiskLevel.Risky, assessment.HyperVEnablingRiskLevel);
            Assert.Equal(new[] { HyperVBiosRisk.AmdUmaFrameBufferSizeTooSmall }, assessment.HyperVBiosRisks);
            Assert.Equal(VirtualizationRiskLevel.CanBeEnabled, assessment.VirtualizationState);
        }

        /// <summary>
        /// Each row has a single integrated card. Vendor 0x1002 with 512 MB on Dell gives Risky
        /// with the frame-buffer risk, and an allow-listed CPU turns that into LowRisk with no
        /// risks listed. 1024 MB or vendor 0x8086 gives LowRisk, while a LENOVO manufacturer gives
        /// Risky with the biometric risk. With Hyper-V already on, the level is KnownGood, yet both
        /// risks are still listed.
        /// </summary>
        [Theory]
        [InlineData(0x1002u, 512ul, "Dell", false, false, HyperVRiskLevel.Risky, HyperVBiosRisk.AmdUmaFrameBufferSizeTooSmall)]
        [InlineData(0x1002u, 512ul, "Dell", true, false, HyperVRiskLevel.LowRisk)]
        [InlineData(0x1002u, 1024ul, "Dell", false, false, HyperVRiskLevel.LowRisk)]
        [InlineData(0x8086u, 512ul, "Dell", false, false, HyperVRiskLevel.LowRisk)]
        [InlineData(0x8086u, 512ul, "LENOVO", false, false, HyperVRiskLevel.Risky, HyperVBiosRisk.WindowsEnhancedBiometricSecurity)]
        [InlineData(0x1002u, 512ul, "LENOVO", false, true, HyperVRiskLevel.KnownGood,
            HyperVBiosRisk.AmdUmaFrameBufferSizeTooSmall, HyperVBiosRisk.WindowsEnhancedBiometricSecurity)]
        public void RatesTheRiskOfTurningOnHyperV(uint vendorId, ulong videoMemoryMb, string manufacturer,
            bool cpuAllowListed, bool hyperVEnabled, HyperVRiskLevel riskLevel, params HyperVBiosRisk[] risks)
        {
            var spec = new SystemSpec
            {
                CardSpecs = new[]
                {
                    new DisplayCardSpec { IsIntegrated = true, VendorId = vendorId, DedicatedVideoMemoryMb = videoMemoryMb }
                },
                SystemManufacturer = manufacturer,
                SystemModel = "ThinkPad X1 Carbon",
                HyperVEnabled = hyperVEnabled
            };

            // The board predicate always answers no, so board allow-listing has no effect in these
            // rows.
            var assessment = new VirtualizationAssessor().Assess(spec, _ => cpuAllowListed, (_, _, _) => false);

            Assert.Equal(riskLevel, assessment.HyperVEnablingRiskLevel);
            Assert.Equal(risks, assessment.HyperVBiosRisks);
        }

        /// <summary>
        /// UEFI with an allow-listed board can be enabled. UEFI without allow-listing, or a Legacy
        /// BIOS even with it, is KnownBad.
        /// </summary>
        [Theory]
        [InlineData(BiosType.Uefi, true, VirtualizationRiskLevel.CanBeEnabled)]
        [InlineData(BiosType.Uefi, false, VirtualizationRiskLevel.KnownBad)]
        [InlineData(BiosType.Legacy, true, VirtualizationRiskLevel.KnownBad)]
        public void TellsWhetherVirtualizationCanBeTurnedOn(BiosType biosType, bool boardAllowListed,
            VirtualizationRiskLevel state)
        {
            var spec = new SystemSpec
            {
                CardSpecs = new DisplayCardSpec[0], SystemManufacturer = "Dell", SystemModel = "XPS",
                MotherboardManufacturer = "Dell", MotherboardModel = "0K0RRF", BiosDefaultVersion = "1.0",
                SystemBiosType = biosType
            };

            var assessment = new VirtualizationAssessor().Assess(spec, _ => false,
                (manufacturer, model, bios) => boardAllowListed && (manufacturer, model, bios) == ("Dell", "0K0RRF", "1.0"));

            Assert.Equal(state, assessment.VirtualizationState);
        }
    }
}
