/// <summary>
/// The high half of a packed LicenseManager result: the codes ExecuteAction and ValidateOnline
/// report, named as ResultFactory.BuildInstallResult reports them.
/// </summary>
internal enum ActivationError
{
    None = 0,
    Success = 0,
    Fail = 1,
    NoNetwork = 2,
    CouldNotReadLicense = 3,
    NoResponse = 4,
    NetworkAuthFailed = 5,
    NoServerConnection = 6,
    DeactivatedByRemote = 10,
    AlreadyActivatedOnThisMachine = 12,
    DisabledByCreator = 13,
    ReadWrongMachineCode = 14,
    LicenseDisabled = 15,
    MachineMismatch = 16,
    MachineInvalid = 17,
    MachineStateUnknown = 18,
    NetworkError = 19,
    ActivationLimitReached = 20,
    ActivationFailed = 21,
    ValidationFailed = 22,
    Unknown = 65535
}
