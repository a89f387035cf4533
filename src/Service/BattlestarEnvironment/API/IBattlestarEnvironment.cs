namespace Google.Play.Games.Service.BattlestarEnvironment.API
{
    /// <summary>
    /// Where the program is installed and keeps its user data, as drive letters such as "C:".
    /// </summary>
    public interface IBattlestarEnvironment
    {
        string InstallFolderDriveLetter { get; }
        string UserAppDataFolderDriveLetter { get; }
    }
}
