/*
 * Immutable record of the Hyper-V enabling risk, the BIOS risks behind it and the virtualization
 * state, with a compact string form for logs.
 */
using System.Collections.Generic;

namespace Google.Play.Games.HardwareAssessor
{
    public record VirtualizationAssessment(
        HyperVRiskLevel HyperVEnablingRiskLevel,
        List<HyperVBiosRisk> HyperVBiosRisks,
        VirtualizationRiskLevel VirtualizationState)
    {
        public override string ToString()
        {
            var risks = string.Join(",", HyperVBiosRisks);
            return $"(risk_level={HyperVEnablingRiskLevel} risks={risks} " +
                $"state={VirtualizationState})";
        }
    }
}
