namespace Google.Hpe.HardwareInfo
{
    /// <summary>
    /// A yes or no answer that the host may be unable to give.
    /// </summary>
    public enum TriState
    {
        Unknown,
        Yes,
        No
    }
}
