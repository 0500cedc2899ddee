// ConstantLine: members that nothing calls or reads: moved verbatim from ConstantLine.cs. The
// title bitmaps were created by no file in 015/023 and BitmapResource is declared in no part; FreeCachedResources
// overrides no base member and has no caller. The Dispose/FreeDrawData statements that released the bitmaps were replaced
// by the 016 ConstantLine bodies (method-level join: Dispose disposes the line and legend-icon draw data). Kept out of the
// build (exclude.txt); the README names them as uncalled members on names no part declares.
using System;

namespace ElvaRo.WPF.Charting.SeriesXY
{
    public partial class ConstantLine
    {
        /// <summary>
        /// Title device resources.
        /// </summary>
        [NonSerialized]
        internal BitmapResource m_pTitle;

        /// <summary>
        /// Shadow of Title device resources.
        /// </summary>
        [NonSerialized]
        internal BitmapResource m_pTitleShadow;

        /// <summary>
        /// Used by AllowCache. Typically frees device dependent resources.
        /// </summary>
        internal override void FreeCachedResources()
        {
            BitmapResource.ReleaseObj(ref m_pTitleShadow);
            base.FreeCachedResources();
        }
    }
}
