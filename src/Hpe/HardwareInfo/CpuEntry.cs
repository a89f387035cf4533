namespace Google.Hpe.HardwareInfo
{
    /// <summary>
    /// One processor as the host describes it.
    /// </summary>
    public class CpuEntry
    {
        private uint _processorFamily;
        private uint _processorModel;

        public string CpuManufacturerString { get; set; }
        public CpuManufacturer CpuManufacturer { get; set; }

        // Empty rather than null, so an entry that knows nothing still fills a report.
        public string CpuVersion { get; set; } = "";
        public uint NumCores { get; set; }
        public uint NumLogicalProcessors { get; set; }
        public uint CurrentClockSpeedMhz { get; set; }
        public uint MaxClockSpeedMhz { get; set; }
        public TriState IsVirtualizationEnabled { get; set; }
        public TriState HasSecondLevelAddressTranslation { get; set; }
        public string ProcessorId { get; set; }

        public uint ProcessorFamily
        {
            get => _processorFamily;
            set
            {
                _processorFamily = value;
                HasProcessorFamily = true;
            }
        }

        /// <summary>
        /// Whether the family was set; only the native source reports it.
        /// </summary>
        public bool HasProcessorFamily { get; private set; }

        public uint ProcessorModel
        {
            get => _processorModel;
            set
            {
                _processorModel = value;
                HasProcessorModel = true;
            }
        }

        public bool HasProcessorModel { get; private set; }
    }
}
