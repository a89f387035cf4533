namespace Google.Play.Games.HardwareAssessor
{
    /// <summary>
    /// A firmware setting that can break the machine once Hyper-V is on.
    /// </summary>
    public enum HyperVBiosRisk
    {
        AmdUmaFrameBufferSizeTooSmall,
        WindowsEnhancedBiometricSecurity
    }
}
