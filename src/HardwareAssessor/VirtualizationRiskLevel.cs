namespace Google.Play.Games.HardwareAssessor
{
    /// <summary>
    /// Whether hardware virtualization is on, or can be turned on.
    /// </summary>
    public enum VirtualizationRiskLevel
    {
        KnownGood,
        CanBeEnabled,
        KnownBad
    }
}
