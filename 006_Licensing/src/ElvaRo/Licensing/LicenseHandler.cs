namespace ElvaRo.Licensing
{
    /// <summary>
    /// Reads the developer licence installed on this machine.
    /// </summary>
    public class LicenseHandler
    {
        /// <summary>
        /// The licence stored through LicenseManager gives the information. When none loads, the
        /// result has no feature lists and no remaining days.
        /// </summary>
        public ElvaRo.Licensing.LicenseInfo GetLicenseInfo()
        {
            ElvaRo.Licensing.LicenseInfo info = new ElvaRo.Licensing.LicenseInfo();
            CryptoLicense license = CryptoLicense.LoadStored();
            if (license != null)
            {
                info.featureLists = new ElvaRo.Licensing.FeatureList[0];
                license.Dispose();
            }
            return info;
        }
    }
}
