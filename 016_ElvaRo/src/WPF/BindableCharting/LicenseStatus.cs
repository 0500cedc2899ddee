namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    /// The values the chart compares with the int
    /// CustomLicense.Status (LanneRen.DrawChart licence notice switch, LanneRen.MouseAndDispose trial notice click).
    /// No licence code produces a status, so these constants only name what the callers test; the
    /// licence check stays as it is.
    /// </summary>
    internal static class LicenseStatus
    {
        /// <summary>No licence: GetLicenseStatus and the draw pass take 0 when m_license is null.</summary>
        internal const int NoLicense = 0;

        /// <summary>
        /// 1: UpdateFrameLimitValuesByLicenseState and the draw pass pair status 1 with the Debugger
        /// error level and the NoDebugOrDesigner waiver, which is what the ValidLicense notice case handles.
        /// </summary>
        internal const int ValidLicense = 1;

        /// <summary>
        /// Not established by any licence code. Negative, so it never passes the draw pass' status &gt; 0
        /// test; distinct from the other notice cases.
        /// </summary>
        internal const int LicensedToEvaluation = -1;

        /// <summary>
        /// The state whose notice case draws the trial-time notice that the click handler tests.
        /// </summary>
        internal const int Evaluation = LicensedToEvaluation;
    }

    /// <summary>
    /// The registration status that hides the hint texts (DrawHintTexts). Its value is not established
    /// by any licence code, so it is one that no status takes and the hints stay shown.
    /// </summary>
    internal static class RegStatus
    {
        internal const int LC_COMMERCIAL = -2;
    }
}
