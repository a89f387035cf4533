namespace Google.Play.Games.HardwareAssessor
{
    /// <summary>
    /// Provides comparison related operations on <seealso cref="Tier" />.
    /// </summary>
    public static class TierExtensions
    {
        /// <summary>
        /// Returns minimum of two tiers.
        /// In case of unknown tier, the other tier is returned.
        /// </summary>
        /// <param name="x">First tier</param>
        /// <param name="y">Second tier</param>
        /// <returns>
        /// Minimum of first and second tier.
        /// </returns>
        public static Tier Min(this Tier x, Tier y)
        {
            // Unknown means no information, so the other tier wins; two Unknowns give Unknown.
            if (Tier.Unknown == x)
            {
                return y;
            }
            if (Tier.Unknown == y)
            {
                return x;
            }
            // Relies on the enum ordering tiers from lowest to highest value.
            if (x >= y)
            {
                return y;
            }
            return x;
        }
    }
}
