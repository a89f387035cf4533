namespace Google.Hpe.HardwareInfo
{
    /// <summary>
    /// The library that asks the processor which instruction set extensions it has.
    /// </summary>
    public interface IHardwareCompatibilityLib
    {
        /// <summary>
        /// Whether the CPU has the extension, named as "SSE4.2" or "POPCNT".
        /// </summary>
        bool IsCpuFeatureSupported(string feature);
    }
}
