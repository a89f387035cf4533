/*
 * Checks Tier.Min: it returns the lower of two known tiers, returns the other tier when one side
 * is Unknown, and returns Unknown only when both sides are Unknown.
 */
using Google.Play.Games.HardwareAssessor;
using Xunit;

namespace HardwareAssessor.Tests
{
    public class TierExtensionsTests
    {
        [Fact]
        public void MinTakesTheLowerTierAndPassesOverUnknown()
        {
            Assert.Equal(Tier.Silver, Tier.Gold.Min(Tier.Silver));
            Assert.Equal(Tier.Unsupported, Tier.Unsupported.Min(Tier.Diamond));
            Assert.Equal(Tier.Gold, Tier.Unknown.Min(Tier.Gold));
            Assert.Equal(Tier.Silver, Tier.Silver.Min(Tier.Unknown));
            Assert.Equal(Tier.Unknown, Tier.Unknown.Min(Tier.Unknown));
        }
    }
}
