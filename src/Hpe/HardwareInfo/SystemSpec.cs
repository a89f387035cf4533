/*
 * Carries what Retriever.GetSystemSpec gathers and the assessors read: one DisplayCardSpec per GPU
 * adapter, identity strings that stay null when the host gave none, and the firmware type and
 * flags.
 */
using System.Collections.Generic;

namespace Google.Hpe.HardwareInfo
{
    /// <summary>
    /// What the assessors read of the whole machine.
    /// </summary>
    public class SystemSpec
    {
        public IReadOnlyList<DisplayCardSpec> CardSpecs { get; set; }
        public string Processor { get; set; }
        public string SystemManufacturer { get; set; }
        public string SystemModel { get; set; }
        public string MotherboardManufacturer { get; set; }
        public string MotherboardModel { get; set; }
        public string BiosDefaultVersion { get; set; }
        public BiosType SystemBiosType { get; set; }
        /// <summary>
        /// False both when virtualization is off and when the host could not tell, since only
        /// TriState.Yes becomes true.
        /// </summary>
        public bool VirtualizationEnabled { get; set; }
        public bool HyperVEnabled { get; set; }
        public bool IsAdministrator { get; set; }
    }
}
