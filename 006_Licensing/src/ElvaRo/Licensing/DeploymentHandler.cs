namespace ElvaRo.Licensing
{
    /// <summary>
    /// Receives what became of the deployment key that LicenseChecker.Validate was given.
    /// </summary>
    public delegate void DeploymentHandler(ElvaRo.Licensing.DeploymentInfo deploymentInfo);
}
