// The values that the chart's DrawError compares with the int licence status. Values from the case bodies, not the
// names: no licence code produces a status (Validate returns null, GetCustomLicenseStatus gives 0 with no
// licence), so 0 selects the case that draws the no-licence notice.
namespace ElvaRo.WPF.Charting
{
    internal static class LicenseState
    {
        /// <summary>0: no licence; its case draws the no-licence notice.</summary>
        internal const int NoLicenseAvailable = 0;

        /// <summary>1: its case draws the error level, debugger and frame-rate notices.</summary>
        internal const int Evaluation = 1;

        /// <summary>
        /// No licence code gives this value; negative, so it never
        /// passes a status &gt; 0 test and differs from the other cases.
        /// </summary>
        internal const int Full = -1;
    }
}
