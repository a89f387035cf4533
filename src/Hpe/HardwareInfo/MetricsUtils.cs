/*
 * Maps the host's disk bus and media enums onto the hardware report's disk enums, one value per
 * call, through the Disk alias. Each switch ends in a discard arm, so a host value with no
 * counterpart maps to the report's Unknown instead of throwing.
 */
using Disk = Google.Play.Games.Metrics.HwDetails.Types.Disk;

namespace Google.Hpe.HardwareInfo
{
    /// <summary>
    /// Converts host values into the hardware report's.
    /// </summary>
    public static class MetricsUtils
    {
        /// <summary>
        /// The host's own Unknown also takes the discard arm.
        /// </summary>
        public static Disk.Types.InterfaceType ConvertToDiskInterfaceType(BusType bus)
        {
            return bus switch
            {
                BusType.Ata => Disk.Types.InterfaceType.Ata,
                BusType.Sata => Disk.Types.InterfaceType.Sata,
                BusType.Scsi => Disk.Types.InterfaceType.Scsi,
                BusType.Usb => Disk.Types.InterfaceType.Usb,
                BusType.Nvme => Disk.Types.InterfaceType.Nvme,
                _ => Disk.Types.InterfaceType.Unknown
            };
        }

        public static Disk.Types.MediaType ConvertToMediaType(MediaType media)
        {
            return media switch
            {
                MediaType.HDD => Disk.Types.MediaType.Hdd,
                MediaType.SSD => Disk.Types.MediaType.Ssd,
                _ => Disk.Types.MediaType.Unknown
            };
        }
    }
}
