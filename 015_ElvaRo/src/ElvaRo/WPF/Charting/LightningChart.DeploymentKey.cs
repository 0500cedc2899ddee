// The deployment-key storage that SetDeploymentKey/HasDeploymentKeyChanges and StartLicenseCheck read and write.
// rbjbp counts the key changes (SetDeploymentKey raises it on a real change, HasDeploymentKeyChanges tests it).
// Storage only: the key is still validated by LicenseChecker.IsDeployable in SetDeploymentKey and by
// LicenseChecker.Validate in StartLicenseCheck.
// Also the engine-error notice state that LanneRen.LayoutAndGradients.cs UpdateEngineErrorNotice reads: rbivx the engine init fail
// count (nothing sets it), rbivy the engine error message, rbivz the limited frame rate text (DrawError appends it).
namespace ElvaRo.WPF.Charting
{
    public sealed partial class LightningChart
    {
        [System.NonSerialized]
        private static int rbjbp = 0;

        /// <summary>
        /// DeploymentKey starts empty and HasDeploymentKeyChanged starts false. Every chart shares
        /// these two fields, so reads and writes of them should hold DeploymentKeyLock.
        /// </summary>
        private static string DeploymentKey = string.Empty;
        private static bool HasDeploymentKeyChanged = false;
        /// <summary>
        /// Because this lock object is static, one lock guards the key for all chart instances in
        /// the process.
        /// </summary>
        private static object DeploymentKeyLock = new object();

        internal int rbivx;

        [System.NonSerialized]
        private static readonly string rbivy =
            "LanneRen(tm) could not initialize any of the requested rendering devices.";

        [System.NonSerialized]
        private static readonly string rbivz =
            "Framerate is seriously limited due to lack of development license. To run with full performance, run it outside Visual Studio and without debugger.";
    }
}
