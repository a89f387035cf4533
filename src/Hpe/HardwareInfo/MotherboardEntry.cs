/*
 * Holds the motherboard's maker and product name as the host gives them.
 */
namespace Google.Hpe.HardwareInfo
{
    public class MotherboardEntry
    {
        public string Manufacturer { get; set; }
        public string Product { get; set; }
    }
}
