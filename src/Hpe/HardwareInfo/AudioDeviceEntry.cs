/*
 * Holds one sound device's name, maker, status, error code and driver details as plain settable
 * properties, with no logic of its own.
 */
namespace Google.Hpe.HardwareInfo
{
    /// <summary>
    /// One sound device and its driver.
    /// </summary>
    public class AudioDeviceEntry
    {
        public string DeviceName { get; set; }
        public string Manufacturer { get; set; }
        public string Status { get; set; }
        public uint StatusInfo { get; set; }
        public uint ConfigManagerErrorCode { get; set; }
        public string DriverName { get; set; }
        public string DriverVersion { get; set; }
        public string DriverProviderName { get; set; }
    }
}
