namespace Google.Hpe.Metrics.SysEventCode
{
    /// <summary>
    /// The recorder events of the native CPU and disk queries.
    /// </summary>
    public enum SimpleRecorderEvents
    {
        SPD_NATIVE_CALL_PENDING,
        SPD_NATIVE_CALL_SUCCESS,
        SPD_NATIVE_CALL_ERROR,
        SPD_NATIVE_DISK_PROVIDER_PENDING,
        SPD_NATIVE_DISK_PROVIDER_SUCCESS,
        SPD_NATIVE_DISK_PROVIDER_ERROR
    }
}
