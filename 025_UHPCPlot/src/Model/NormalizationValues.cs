namespace UHPC_Plot.Model
{
    /// <summary>
    /// The name GraphControl uses for the NORMALIZATION value of an axis that is not normalised.
    /// </summary>
    public static class NormalizationValues
    {
        public const Enums.NORMALIZATION Off = Enums.NORMALIZATION.NONE;
    }
}
