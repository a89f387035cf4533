/*
 * Exposes the native disk enumeration through the provider interface, returning the retriever's
 * disk entries unchanged.
 */
using System.Collections.Generic;
using Google.Hpe.HardwareInfo;
using Google.Hpe.HardwareInfo.HardwareInfoSourceNative;

namespace Google.Play.Games.Service.HardwareInfo.Impl
{
    public class DiskInfoNativeProvider : IDiskInfoNativeProvider
    {
        public IReadOnlyCollection<DiskEntry> GetDiskInfo()
        {
            return DiskInfoRetrieverCpp.GetDiskEntries();
        }
    }
}
