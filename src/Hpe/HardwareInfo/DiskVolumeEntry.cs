/*
 * Holds one volume's drive letter with its total and free space in bytes.
 */
namespace Google.Hpe.HardwareInfo
{
    /// <summary>
    /// One mounted volume.
    /// </summary>
    public class DiskVolumeEntry
    {
        public string DriveLetter { get; set; }
        public ulong CapacityBytes { get; set; }
        public ulong FreeSpaceBytes { get; set; }
    }
}
