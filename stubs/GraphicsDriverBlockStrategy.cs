// Stand-in for the driver block-list policy: a driver is blocked when its version is in the
// machine description's "blocklistedDriverVersions".
using Google.Hpe.HardwareInfo;
using Google.Play.Games.Service.HardwareInfo;

namespace Stubs
{
    public sealed class GraphicsDriverBlockStrategy : IGraphicsDriverBlockStrategy
    {
        public bool IsDeviceDriverBlocklisted(VulkanDeviceProperties device, DxgiAdapterInfo adapter) =>
            MachineDescription.ReadList<string>("blocklistedDriverVersions").Contains(adapter.DriverVersion);
    }
}
