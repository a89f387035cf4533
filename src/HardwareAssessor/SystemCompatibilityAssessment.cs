/*
 * Bundles the result of a compatibility assessment: the system spec, the virtualization and
 * machine-tier assessments, and a set of minimum-requirement failures, plus a settable hypervisor
 * choice, and renders them as one log-friendly line.
 */
using System.Collections.Generic;
using Google.Hpe.HardwareInfo;

namespace Google.Play.Games.HardwareAssessor
{
    public class SystemCompatibilityAssessment
    {
        public SystemCompatibilityAssessment(
            SystemSpec systemSpec,
            VirtualizationAssessment virt,
            MachineTierAssessment machineTier,
            ISet<MinimumRequirementFailReason> minReqFailReasons)
        {
            SystemSpec = systemSpec;
            VirtualizationAssessment = virt;
            MachineTier = machineTier;
            MinReqFailReasons = minReqFailReasons;
        }

        public SystemSpec SystemSpec { get; }
        public VirtualizationAssessment VirtualizationAssessment { get; }
        public MachineTierAssessment MachineTier { get; }
        public ISet<MinimumRequirementFailReason> MinReqFailReasons { get; }

        /// <summary>
        /// The only mutable member; the constructor leaves it at the enum's default until a caller
        /// assigns it.
        /// </summary>
        public HypervisorType CurrentOrDesiredHypervisor { get; set; }

        public override string ToString()
        {
            // An empty set yields an empty fails= field.
            var fails = string.Join(",", MinReqFailReasons);
            return $"(virt={VirtualizationAssessment} tier={MachineTier} fails={fails} " +
                $"desired_hypervisor={CurrentOrDesiredHypervisor})";
        }
    }
}
