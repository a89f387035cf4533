/*
 * Holds an overall machine tier with its CPU, memory and GPU tiers and per-GPU details, printed on
 * one compact line.
 */
using System.Collections.Generic;

namespace Google.Play.Games.HardwareAssessor
{

public record MachineTierAssessment

    (Tier MachineTier, Tier CpuTier, Tier MemTier, Tier GpuTier, IList<GpuTier>
     GpuTierInfo)
{
    public override string ToString()
    {
        // GPU entries are joined by commas, so an empty list leaves gpuTierInfo= blank.
        string gpuInfo = string.Join(",", GpuTierInfo);
        return $"(machine={MachineTier} cpu={CpuTier} mem={MemTier} gpu={GpuTier}" +
               $" gpuTierInfo={gpuInfo})";
    }
}
} // namespace Google.Play.Games.HardwareAssessor
