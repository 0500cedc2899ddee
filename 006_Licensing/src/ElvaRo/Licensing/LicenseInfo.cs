namespace ElvaRo.Licensing
{
    /// <summary>
    /// What LicenseHandler reads of the developer licence installed on this machine: its feature
    /// lists (null when none is installed) and the days an evaluation licence has left.
    /// </summary>
    public class LicenseInfo
    {
        public ElvaRo.Licensing.FeatureList[] featureLists;

        public int RemainingUsageDays { get; internal set; }
    }
}
