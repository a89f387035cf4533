/*
 * Lists the physical disks, each with its bus, media and drive letters.
 */
using System.Collections.Generic;
using Google.Hpe.HardwareInfo;

namespace Google.Play.Games.Service.HardwareInfo
{
    public interface IDiskInfoNativeProvider
    {
        IReadOnlyCollection<DiskEntry> GetDiskInfo();
    }
}
