namespace ElvaRo.Licensing
{
    /// <summary>
    /// One licensed feature of a LicenseInfo, on its platform.
    /// </summary>
    public class FeatureList
    {
        public ElvaRo.Licensing.Feature feature;
        public ElvaRo.Licensing.Platform platform;
    }
}
