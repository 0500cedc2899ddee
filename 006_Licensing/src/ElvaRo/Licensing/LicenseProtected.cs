namespace ElvaRo.Licensing
{
    /// <summary>
    /// The status a CustomLicense and LicenseChecker.Validate report. The values are those of the
    /// charts' AlfErrorLevel: Ok, NoLicenseAvailable and NotActivatedToThisMachine.
    /// </summary>
    public enum LicenseProtected
    {
        Ok = 0,
        Unlicensed = 1,
        LicenseNotValidForThisMachine = 13
    }
}
