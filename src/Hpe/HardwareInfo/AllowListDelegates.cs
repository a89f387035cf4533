namespace Google.Hpe.HardwareInfo
{
    /// <summary>
    /// Whether the processor is known to work although its integrated AMD GPU has a small frame
    /// buffer.
    /// </summary>
    public delegate bool UmaBufferAllowListDelegate(string processor);

    /// <summary>
    /// Whether virtualization can be turned on in the firmware of this board.
    /// </summary>
    public delegate bool VirtualizationAllowListDelegate(string manufacturer, string model,
        string biosVersion);
}
