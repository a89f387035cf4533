// Stand-in for the driver currentness policy: compares an adapter's driver with its vendor's
// newest one in the machine description ("latestDriverVersions").
using System;
using System.Linq;
using Google.Hpe.HardwareInfo;
using Google.Play.Games.Service.HardwareInfo;

namespace Stubs
{
    public sealed class GraphicsDriverCurrentnessStrategy : IGraphicsDriverCurrentnessStrategy
    {
        private record LatestDriver(uint VendorId, string DriverVersion);

        public DriverCurrentnessStatus GetDriverCurrentnessStatus(DxgiAdapterInfo adapter)
        {
            var latest = MachineDescription.ReadList<LatestDriver>("latestDriverVersions")
                .FirstOrDefault(driver => driver.VendorId == adapter.VendorId);
            if (latest == null || !Version.TryParse(adapter.DriverVersion, out var installed) ||
                !Version.TryParse(latest.DriverVersion, out var newest))
            {
                return DriverCurrentnessStatus.Unknown;
            }

            return installed >= newest
                ? DriverCurrentnessStatus.DriverUpToDate
                : DriverCurrentnessStatus.DriverOutOfDate;
        }
    }
}
