// Written from its callers (no 015/023 file declares it; the Bindable flavour's twin is 016 LicenseStatus.cs): the values
// LightningChart.cs DrawError compares with the int licence status (= 016 LanneRen.2 licence notice switch). Values from the
// case bodies, not the names: no licence code produces a status (Validate returns null, GetCustomLicenseStatus gives 0 with no
// licence), so 0 selects the case that draws the no-licence notice.
namespace ElvaRo.WPF.Charting
{
    internal static class LicenseState
    {
        /// <summary>0: no licence; its case draws the no-licence notice (016 NoLicense body).</summary>
        internal const int NoLicenseAvailable = 0;

        /// <summary>1: its case is 016's ValidLicense body (error level, debugger and frame-rate notices).</summary>
        internal const int Evaluation = 1;

        /// <summary>
        /// Its case is 016's LicensedToEvaluation body. No licence code gives this value; negative, so it never
        /// passes a status &gt; 0 test and differs from the other cases.
        /// </summary>
        internal const int Full = -1;
    }
}
