namespace Google.Hpe.HardwareInfo
{
    /// <summary>
    /// The storage medium of a disk.
    /// </summary>
    public enum MediaType
    {
        Unknown,
        HDD,
        SSD
    }
}
