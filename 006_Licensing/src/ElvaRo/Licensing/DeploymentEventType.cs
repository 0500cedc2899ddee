namespace ElvaRo.Licensing
{
    /// <summary>
    /// What a DeploymentInfo reports about a deployment key: it was taken, or it was not (with
    /// DeploymentInfo.ErrorCode). The flavours name the two values differently; each name is kept.
    /// </summary>
    public enum DeploymentEventType
    {
        Activated = 0,
        Success = 0,
        DeploymentTrue = 0,
        Begin = 0,
        EnableLicense = 0,
        NotActivated = 1,
        Failed = 1,
        Error = 1,
        DeploymentFalse = 1,
        End = 1,
        DisableLicense = 1
    }
}
