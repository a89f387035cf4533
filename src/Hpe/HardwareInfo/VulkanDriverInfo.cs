namespace Google.Hpe.HardwareInfo
{
    /// <summary>
    /// One installed graphics driver as the driver registry lists it.
    /// </summary>
    public class VulkanDriverInfo
    {
        public string DriverVersion { get; set; }
        public string CabFilePath { get; set; }
    }
}
