// Joined from 016_ElvaRo/src/WPF/BindableCharting/GCF.LanneRen.cs:108/125-131 (the same generation's chart fields): the deployment-key
// storage that 015 LightningChart.5.cs SetDeploymentKey/HasDeploymentKeyChanges and LightningChart.cs StartLicenseCheck read and
// write (declared in no 015/023 file). rbjbp is the 015 name of 016 m_iSetDeploymentKeyCount (SetDeploymentKey raises it on a
// real change, HasDeploymentKeyChanges = 016 IsDeploymentKeyChanged tests it). Storage only: the key is still validated by
// LicenseChecker.IsDeployable in SetDeploymentKey and by LicenseChecker.Validate in StartLicenseCheck.
// Also the engine-error notice state LanneRen.2.cs UpdateEngineErrorNotice reads (= 016 LightningChart.cs CheckVisualErrorReport,
// line for line): rbivx = 016 m_iEngineInitFailCount (LightningChart.Fields.cs:154; 016 sets it nowhere either), rbivy = 016
// m_strEngineErrorMsg (GCF.LanneRen.cs:54, its twin literal); rbivz = 016 m_strLimitedFrameRate (GCF.LanneRen.cs:58, twin literal; LightningChart.cs
// DrawError appends it where 016 LanneRen.2:713 does).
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
