using Google.Hpe.HardwareInfo;

namespace Google.Play.Games.Service.HardwareInfo
{
    /// <summary>
    /// The policy that tells whether an adapter's driver is the newest one.
    /// </summary>
    public interface IGraphicsDriverCurrentnessStrategy
    {
        DriverCurrentnessStatus GetDriverCurrentnessStatus(DxgiAdapterInfo adapter);
    }
}
