namespace Google.Play.Games.HardwareAssessor
{
    /// <summary>
    /// The overall graphics performance tier of the machine.
    /// </summary>
    public enum Tier : int
    {
        Unknown = -1,
        /// <summary>
        /// The graphics tier for the machine or GPU is unsupported.
        /// </summary>
        Unsupported,

        /// <summary>
        /// The graphics tier for the machine or GPU is Silver.
        /// </summary>
        Silver,

        /// <summary>
        /// The graphics tier for the machine or GPU is Gold.
        /// </summary>
        Gold,

        /// <summary>
        /// The graphics tier for the machine or GPU is Diamond.
        /// </summary>
        Diamond
    }
}
