namespace Google.Hpe.HardwareInfo
{
    /// <summary>
    /// The bus that a disk is attached through.
    /// </summary>
    public enum BusType
    {
        Unknown,
        Ata,
        Sata,
        Scsi,
        Usb,
        Nvme
    }
}
