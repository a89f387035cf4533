/*
 * Exercises MachineTierAssessor.Assess with a hardware-tier assessment whose CPU and memory tiers
 * are both Diamond, so the GPU cards and the fail reasons are the only inputs that move the
 * results. Each card gets its own rating, the best card rating becomes GpuTier, and MachineTier is
 * the lowest of the CPU, memory and GPU tiers. Fail reasons can force individual tiers to
 * Unsupported.
 */
using System.Linq;
using Google.Hpe.HardwareInfo;
using Google.Play.Games.HardwareAssessor;
using Xunit;

namespace HardwareAssessor.Tests
{
    public class MachineTierAssessorTests
    {
        /// <summary>
        /// The defaults describe a discrete, Vulkan-capable card with a current driver and LUID 1,
        /// so each test spells out only what differs.
        /// </summary>
        private static DisplayCardSpec Card(string name, long luid = 1, bool integrated = false,
            bool vulkan = true, bool oldDriver = false) =>
            new DisplayCardSpec
            {
                Name = name, AdapterLuid = luid, IsIntegrated = integrated, SupportsVulkan = vulkan,
                DriverTooOldForVulkan = oldDriver
            };

        private static MachineTierAssessment Assess(params DisplayCardSpec[] cards) =>
            Assess(new MinimumRequirementFailReason[0], cards);

        /// <summary>
        /// Diamond for CPU and memory sits above Gold in the tier order, so in these tests the GPU
        /// tier caps MachineTier unless a fail reason intervenes.
        /// </summary>
        private static MachineTierAssessment Assess(MinimumRequirementFailReason[] failReasons,
            params DisplayCardSpec[] cards) =>
            MachineTierAssessor.Assess(
                new IHardwareTierProvider.HardwareTierAssessment
                {
                    CpuTier = Tier.Diamond, MemTier = Tier.Diamond, FailReasons = failReasons
                },
                new SystemSpec { CardSpecs = cards });

        [Fact]
        public void RatesEachCardByTableCleanedUpNameOrIntegratedVulkan()
        {
            // The first two cards are rated by name, and the second name contains "(R)". The third
            // has an unlisted name and is rated Silver only because it is integrated with Vulkan.
            // The fourth is integrated without Vulkan, so it stays Unknown.
            var assessment = Assess(
                Card("GeForce GTX 1060", 1),
                Card("Intel(R) UHD Graphics 630", 2),
                Card("Made-up iGPU", 3, integrated: true),
                Card("Made-up iGPU without Vulkan", 4, integrated: true, vulkan: false));

            Assert.Equal(new[] { Tier.Gold, Tier.Silver, Tier.Silver, Tier.Unknown },
                assessment.GpuTierInfo.Select(gpu => gpu.AdapterTier));
            // Per-card results keep the input order and carry each card's LUID.
            Assert.Equal(new long[] { 1, 2, 3, 4 }, assessment.GpuTierInfo.Select(gpu => gpu.AdapterLuid));
            Assert.Equal(Tier.Gold, assessment.GpuTier);
            // Gold is the lowest of Diamond, Diamond and Gold.
            Assert.Equal(Tier.Gold, assessment.MachineTier);
        }

        /// <summary>
        /// A core-count failure drops CpuTier and a RAM failure drops MemTier. An HDD drops only
        /// MachineTier. An OS-version failure changes none of the three, so the machine stays at
        /// the GPU's Gold.
        /// </summary>
        [Theory]
        [InlineData(MinimumRequirementFailReason.NotEnoughLogicalCores, Tier.Unsupported, Tier.Diamond, Tier.Unsupported)]
        [InlineData(MinimumRequirementFailReason.RamAmountNotPerformant, Tier.Diamond, Tier.Unsupported, Tier.Unsupported)]
        [InlineData(MinimumRequirementFailReason.SlowestDriveTypeIsHdd, Tier.Diamond, Tier.Diamond, Tier.Unsupported)]
        [InlineData(MinimumRequirementFailReason.OsVersionTooLow, Tier.Diamond, Tier.Diamond, Tier.Gold)]
        public void FailReasonsForceTiersToUnsupported(MinimumRequirementFailReason failReason,
            Tier cpuTier, Tier memTier, Tier machineTier)
        {
            var assessment = Assess(new[] { failReason }, Card("GeForce GTX 1060"));

            Assert.Equal((cpuTier, memTier, machineTier),
                (assessment.CpuTier, assessment.MemTier, assessment.MachineTier));
        }

        /// <summary>
        /// An empty string yields no cards and Unsupported, and so do two GeForce 210 cards. A lone
        /// old-driver GTX 1060 is also Unsupported, yet the same card paired with a GeForce 210
        /// comes out Gold. An unknown name with a non-integrated "Intel UHD 630" gives GpuTier
        /// Unknown but MachineTier Diamond, because Unknown is passed over when the lowest tier is
        /// taken.
        /// </summary>
        [Theory]
        [InlineData("", Tier.Unsupported, Tier.Unsupported)]
        [InlineData("GeForce 210,GeForce 210", Tier.Unsupported, Tier.Unsupported)]
        [InlineData("GeForce GTX 1060*", Tier.Unsupported, Tier.Unsupported)]
        [InlineData("GeForce GTX 1060*,GeForce 210", Tier.Gold, Tier.Gold)]
        [InlineData("Made-up GPU,Intel UHD 630", Tier.Unknown, Tier.Diamond)]
        [InlineData("Made-up GPU,GeForce GTX 1060", Tier.Gold, Tier.Gold)]
        public void PicksTheBestGpuTier(string cards, Tier gpuTier, Tier machineTier)
        {
            // A trailing * marks a card whose driver is too old for Vulkan.
            var assessment = Assess(cards.Split(',', System.StringSplitOptions.RemoveEmptyEntries)
                .Select(name => Card(name.TrimEnd('*'), oldDriver: name.EndsWith('*'))).ToArray());

            Assert.Equal(gpuTier, assessment.GpuTier);
            Assert.Equal(machineTier, assessment.MachineTier);
        }
    }
}
