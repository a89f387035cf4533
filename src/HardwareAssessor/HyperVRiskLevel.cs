namespace Google.Play.Games.HardwareAssessor
{
    /// <summary>
    /// How safe it is to turn Hyper-V on.
    /// </summary>
    public enum HyperVRiskLevel
    {
        KnownGood,
        LowRisk,
        Risky,
        KnownBad
    }
}
