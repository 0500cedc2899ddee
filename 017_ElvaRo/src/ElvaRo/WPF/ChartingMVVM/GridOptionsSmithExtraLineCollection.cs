using System.Collections.Specialized;

namespace ElvaRo.WPF.ChartingMVVM
{
    public class GridOptionsSmithExtraLineCollection : ChildObjectCollection<GridOptionsSmithExtraLine>
    {
        #region Constructor
        public GridOptionsSmithExtraLineCollection() : base()
        {
            // Edits to the list are reported with Change_Translation.
            m_updateType = 0u;
        }
        #endregion

        /// <summary>
        /// Requires Owner.Target to be a GridOptionsSmith; the grid's CustomGridLines
        /// callback sets it before enabling notifications.
        /// </summary>
        internal override void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            (this.Owner.Target as GridOptionsSmith).m_bIsGridlineSettingsDirty = true;
            base.OnCollectionChanged(sender, e);
        }
    }
}
