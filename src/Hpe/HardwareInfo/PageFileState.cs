namespace Google.Hpe.HardwareInfo
{
    /// <summary>
    /// Who sizes the page file.
    /// </summary>
    public enum PageFileState
    {
        Unknown,
        SystemManaged,
        Custom,
        None
    }
}
