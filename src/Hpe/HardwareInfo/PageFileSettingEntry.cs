namespace Google.Hpe.HardwareInfo
{
    /// <summary>
    /// One page file's configured sizes; a size the host does not report stays unset.
    /// </summary>
    public class PageFileSettingEntry
    {
        private uint _initialSizeMb;
        private uint _maximumSizeMb;

        public uint InitialSizeMb
        {
            get => _initialSizeMb;
            set
            {
                _initialSizeMb = value;
                HasInitialSizeMb = true;
            }
        }

        public bool HasInitialSizeMb { get; private set; }

        public uint MaximumSizeMb
        {
            get => _maximumSizeMb;
            set
            {
                _maximumSizeMb = value;
                HasMaximumSizeMb = true;
            }
        }

        public bool HasMaximumSizeMb { get; private set; }
    }
}
