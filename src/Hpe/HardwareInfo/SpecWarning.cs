namespace Google.Hpe.HardwareInfo
{
    /// <summary>
    /// A finding of a pre-install check that does not block installing.
    /// </summary>
    public enum SpecWarning
    {
    }
}
