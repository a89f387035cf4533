namespace Google.Play.Games.HardwareAssessor
{
    /// <summary>
    /// Why a machine does not, or does not well, meet the minimum requirements.
    /// </summary>
    public enum MinimumRequirementFailReason
    {
        NotEnoughPhysicalCores,
        PhysicalCoreCountNotPerformant,
        NotEnoughLogicalCores,
        CpuGenerationNotSupported,
        NotEnoughRam,
        RamAmountNotPerformant,
        OsVersionTooLow,
        SlowestDriveTypeIsHdd,
        HardwareVirtualizationDisabled,
        UserNotAdministrator,
        HyperVDisabledAndKnownBad,
        HyperVDisabledAndRisky,
        AmdNotSupportedYet,
        GpuTierBelowRequired,
        OutOfDateDriverVersion,
        DisplayNotFound
    }
}
