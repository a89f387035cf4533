// Stand-in for the native disk library (the storage device queries): it lists the disks of the
// machine description.
using System.Collections.Generic;
using Stubs;

namespace Google.Hpe.HardwareInfo.HardwareInfoSourceNative
{
    public static class DiskInfoRetrieverCpp
    {
        public static IReadOnlyCollection<DiskEntry> GetDiskEntries() =>
            MachineDescription.ReadList<DiskEntry>("disks");
    }
}
