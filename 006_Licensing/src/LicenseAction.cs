/// <summary>
/// The actions LicenseManager.ExecuteAction carries out.
/// </summary>
internal enum LicenseAction
{
    Check,
    Validate,
    Activate,
    Deactivate,
    Reset,
    WriteInfoFile,
    StoreDate,
    CheckDeploymentRecord
}
