namespace Google.Hpe.HardwareInfo
{
    /// <summary>
    /// The firmware interface that the machine booted with.
    /// </summary>
    public enum BiosType
    {
        Unknown,
        Legacy,
        Uefi
    }
}
