// Out of the build: the first-commit ChildPropertyChanged of MapBackground.cs, kept verbatim. It calls Map.ApplyBackgrounds, declared in
// no part; MapBackground.cs holds 016's copy of the method (method-level join, first-commit body moved here).
using System;

namespace ElvaRo.WPF.ChartingMVVM.Maps
{
    public partial class MapBackground
    {
        /// <summary>
        /// Changes are forwarded only while attached; with no owner, the change is dropped. The
        /// owner's backgrounds are reapplied before the event goes up the chain, and this
        /// background is passed on as the sender.
        /// </summary>
        internal override void ChildPropertyChanged(object sender, object sender2, uint flags, string propertyStr)
        {
            if (m_owner != null)
            {
                // Re-read on every change, so m_owner follows the current Owner rather than the
                // cached one.
                m_owner = this.m_owner as Map;
                m_owner.ApplyBackgrounds(false);

                base.ChildPropertyChanged(this, sender2, flags, propertyStr);
            }
        }
    }
}
