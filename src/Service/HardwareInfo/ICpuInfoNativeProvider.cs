/*
 * Hands back the native CPU description as one CpuInfoRetrieverCpp.CpuInfo value.
 */
using Google.Hpe.HardwareInfo.HardwareInfoSourceNative;

namespace Google.Play.Games.Service.HardwareInfo
{
    public interface ICpuInfoNativeProvider
    {
        CpuInfoRetrieverCpp.CpuInfo GetCpuInfo();
    }
}
