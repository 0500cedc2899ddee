namespace ElvaRo.Licensing
{
    /// <summary>
    /// A licence that LicenseChecker.Validate granted. Validate grants none, so callers hold null
    /// and take their unlicensed path.
    /// </summary>
    public sealed class CustomLicense
    {
        private CustomLicense()
        {
        }

        /// <summary>
        /// A LicenseProtected value.
        /// </summary>
        public int Status { get; private set; }

        public bool IsAcademic { get; private set; }

        public bool NoDebugOrDesignerRestrictionWhenDeploymentKeyAndNoDeveloperLicense { get; private set; }
    }
}
