namespace Google.Hpe.HardwareInfo
{
    public static class CpuEntryUtil
    {
        /// <summary>
        /// Maps the CPUID vendor string, such as "GenuineIntel", to its manufacturer.
        /// </summary>
        public static CpuManufacturer ParseCpuManufacturer(string manufacturerId)
        {
            return manufacturerId switch
            {
                "GenuineIntel" => CpuManufacturer.Intel,
                "AuthenticAMD" => CpuManufacturer.Amd,
                _ => CpuManufacturer.Unknown
            };
        }
    }
}
