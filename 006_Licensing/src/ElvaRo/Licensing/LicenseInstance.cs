namespace ElvaRo.Licensing
{
    /// <summary>
    /// The component a licence is checked for, with its deployment key and whether it runs in a
    /// designer.
    /// </summary>
    public sealed class LicenseInstance
    {
        public LicenseInstance(object owner, string deploymentKey, bool designTime)
        {
            this.Owner = owner;
            this.DeploymentKey = deploymentKey;
            this.DesignTime = designTime;
        }

        public object Owner { get; private set; }

        public string DeploymentKey { get; private set; }

        public bool DesignTime { get; private set; }
    }
}
