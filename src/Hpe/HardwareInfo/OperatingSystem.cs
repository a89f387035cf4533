namespace Google.Hpe.HardwareInfo
{
    public class OperatingSystem
    {
        public int MajorVersion { get; set; }

        /// <summary>
        /// The build number, such as 19041 for Windows 10 version 2004.
        /// </summary>
        public int Build { get; set; }
    }
}
