// Stand-in for the install environment: the drive letters of the install and user app data
// folders, from the machine description.
using Google.Play.Games.Service.BattlestarEnvironment.API;

namespace Stubs
{
    public sealed class BattlestarEnvironment : IBattlestarEnvironment
    {
        public string InstallFolderDriveLetter =>
            MachineDescription.Read<string>("installFolderDriveLetter");

        public string UserAppDataFolderDriveLetter =>
            MachineDescription.Read<string>("userAppDataFolderDriveLetter");
    }
}
