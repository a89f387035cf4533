// Stand-in for the WMI page-file setter (Win32_ComputerSystem.AutomaticManagedPagefile): writes
// the flag into the machine description's "computerSystem".
using Google.Play.Games.Service.HardwareInfo.API;

namespace Stubs
{
    public sealed class PageFileWmiProvider : IPageFileWmiProvider
    {
        public bool SetAutomaticManagedPageFile(bool enable) =>
            MachineDescription.Write("computerSystem", "automaticManagedPageFile", enable ? "Yes" : "No");
    }
}
