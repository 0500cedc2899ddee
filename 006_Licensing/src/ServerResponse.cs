/// <summary>
/// The low half of a packed LicenseManager result: the codes ExecuteAction returns, named as
/// ResultFactory.BuildInstallResult reports them.
/// </summary>
internal enum ServerResponse
{
    Ok = 0,
    GeneralError = 1,
    InvalidArgs = 2,
    InvalidLicense = 3,
    DevLicenseRequired = 4,
    LicenseDeactivated = 5,
    WrongMachine = 6,
    CouldNotReadLicense = 7,
    FailUnreg = 8,
    FailReg = 9,
    UpdateNotAvailable = 10,
    FileExecutableError = 11,
    FileError = 12,
    Unknown = 65535
}
