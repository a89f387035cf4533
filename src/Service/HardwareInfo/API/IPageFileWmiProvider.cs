namespace Google.Play.Games.Service.HardwareInfo.API
{
    public interface IPageFileWmiProvider
    {
        /// <summary>
        /// Lets Windows size the page file, or stops it; false when the change was not made.
        /// </summary>
        bool SetAutomaticManagedPageFile(bool enable);
    }
}
