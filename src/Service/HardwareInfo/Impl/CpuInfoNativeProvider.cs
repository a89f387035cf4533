/*
 * Fetches CPU information from a native retriever by filling a default-initialized struct passed
 * by reference and returning it.
 */
using Google.Hpe.HardwareInfo.HardwareInfoSourceNative;

namespace Google.Play.Games.Service.HardwareInfo.Impl
{
    public class CpuInfoNativeProvider : ICpuInfoNativeProvider
    {
        public CpuInfoRetrieverCpp.CpuInfo GetCpuInfo()
        {
            CpuInfoRetrieverCpp.CpuInfo cpuInfo = default;
            CpuInfoRetrieverCpp.GetCpuInfo(ref cpuInfo);
            return cpuInfo;
        }
    }
}
