namespace Google.Hpe.HardwareInfo
{
    public class ComputerSystem
    {
        public string Manufacturer { get; set; }
        public string Model { get; set; }

        /// <summary>
        /// Whether Windows sizes the page file itself.
        /// </summary>
        public TriState AutomaticManagedPageFile { get; set; }
    }
}
