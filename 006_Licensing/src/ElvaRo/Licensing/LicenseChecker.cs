namespace ElvaRo.Licensing
{
    /// <summary>
    /// The licence check the components call. No key passes it: Validate grants no licence and no
    /// feature, and IsDeployable accepts no deployment key, so each caller takes its own
    /// unlicensed path.
    /// </summary>
    public static class LicenseChecker
    {
        /// <summary>
        /// The length of a feature number array that Validate creates: 255 groups of 8.
        /// </summary>
        internal const int FeatureNumberCount = 255 * 8;

        /// <summary>
        /// Asks LicenseManager for the component's licence: the deployment key is activated when
        /// one is given, else the licence stored on this machine is checked. The result reports
        /// why no licence was granted (a LicenseProtected value in errorLevel), sets every feature
        /// number to 0 and returns null. No key is activated, so the deployment handler is not called.
        /// </summary>
        public static ElvaRo.Licensing.CustomLicense Validate(System.Type componentType, ElvaRo.Licensing.LicenseInstance instance,
            byte[] licenseData, out int errorLevel, out System.DateTime expiration, ref byte[] featureNumbers,
            ElvaRo.Licensing.DeploymentHandler deploymentHandler = null, bool forceCheck = false)
        {
            string deploymentKey = instance != null ? instance.DeploymentKey : null;
            int code = string.IsNullOrEmpty(deploymentKey)
                ? LicenseManager.ExecuteAction(LicenseAction.Check, null)
                : LicenseManager.ExecuteAction(LicenseAction.Activate, deploymentKey);

            errorLevel = (ServerResponse)(code & 65535) == ServerResponse.WrongMachine
                ? (int)ElvaRo.Licensing.LicenseProtected.LicenseNotValidForThisMachine
                : (int)ElvaRo.Licensing.LicenseProtected.Unlicensed;
            expiration = System.DateTime.MinValue;

            if (featureNumbers == null)
            {
                featureNumbers = new byte[FeatureNumberCount];
            }
            else
            {
                System.Array.Clear(featureNumbers, 0, featureNumbers.Length);
            }
            return null;
        }

        /// <summary>
        /// Whether the key is a deployment key. None is: no key can be made for this checker.
        /// </summary>
        public static bool IsDeployable(string deploymentKey)
        {
            return false;
        }
    }
}
