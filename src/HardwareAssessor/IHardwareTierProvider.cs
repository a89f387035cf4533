using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Google.Play.Games.HardwareAssessor
{
    /// <summary>
    /// Rates the machine's CPU and memory and lists the minimum requirements it fails.
    /// </summary>
    public interface IHardwareTierProvider
    {
        Task<HardwareTierAssessment> HardwareTierAssessmentTask { get; }

        public class HardwareTierAssessment
        {
            public Tier CpuTier { get; set; }
            public Tier MemTier { get; set; }
            public IReadOnlyList<MinimumRequirementFailReason> FailReasons { get; set; } =
                Array.Empty<MinimumRequirementFailReason>();

            public override string ToString() =>
                $"(cpu={CpuTier} mem={MemTier} fails={string.Join(",", FailReasons)})";
        }
    }
}
