namespace Google.Hpe.HardwareInfo
{
    /// <summary>
    /// The hypervisor that runs, or is to run, the guest.
    /// </summary>
    public enum HypervisorType
    {
    }
}
