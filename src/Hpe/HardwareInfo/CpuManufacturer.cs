namespace Google.Hpe.HardwareInfo
{
    /// <summary>
    /// The CPU vendors that are told apart; any other vendor is Unknown.
    /// </summary>
    public enum CpuManufacturer
    {
        Unknown,
        Intel,
        Amd
    }
}
