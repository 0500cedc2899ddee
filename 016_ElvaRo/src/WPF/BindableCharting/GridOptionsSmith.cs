#region Using directives

using System;
using System.Collections.Generic;
using System.ComponentModel;

using ElvaRo.WPF.BindableCharting.Axes;

#endregion

namespace ElvaRo.WPF.BindableCharting
{
	/// <summary>
	/// Control grid options of <see cref="ChartViewSmith"/>. <see cref="GridOptionsSmith"/> can be accessed via <see cref="ViewSmith.GridOptions"/>.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
	[Description("Grid options of Smith view.")]
	public class GridOptionsSmith : GridOptionsRound
	{
        /// <summary>
        /// User-defined gridline values.
        /// </summary>
		protected GridOptionsSmithExtraLineList m_CustomGridVals;

        /// <summary>
        /// Gridline list needs updating whenever this flag is set.
        /// </summary>
        internal bool m_bIsGridlineSettingsDirty = true;

        /// <summary>
        /// Source of the gridlines. Gridlines can be rendered from the X or Y axis, or both.
        /// </summary>
        internal GridLineSource m_GridSource = GridLineSource.Both;

        /// <summary>
        /// Are the labels visible.
        /// </summary>
        internal bool m_bLabelsVisible = true;

#region Constructors

        /// <summary>
		/// Create new instance.
		/// </summary>
		public GridOptionsSmith()
        {
        }

		/// <summary>
		/// Create new instance.
		/// </summary>
		/// <param name="owner"></param>
		public GridOptionsSmith(IChartNode owner) : base(owner)
		{
			// Only the owner constructor creates the custom gridline list; the parameterless one
			// leaves it null, which GenerateGridlines and UpdateSettings both tolerate.
			Init();
		}

#endregion

        protected override void Dispose(bool disposing)
        {
            // The list is emptied only on an explicit dispose, but the reference is dropped either
            // way so a finalizer pass never touches it.
            if (disposing && m_CustomGridVals != null)
                m_CustomGridVals.Clear();
            m_CustomGridVals = null;
            base.Dispose(disposing);
        }

#region Private and Internal methods

        /// <summary>
        /// Update gridlines
        /// </summary>
        internal override bool SetSubNodeOwners(IChartNodeInt node)
        {
            // Start from the previous dirty state so a flag set by NotifyPropertyChange since the
            // last update is still reported.
            bool bTmConfigRendered = m_bIsGridlineSettingsDirty;
            // The base result is folded in too, so a base change alone makes this call report
            // true.
            bTmConfigRendered |= base.SetSubNodeOwners(node);
            // Null entries in the list are skipped rather than failing the whole update.
            if (m_CustomGridVals != null)
                foreach (var b in m_CustomGridVals)
                    if (null != b)
                        bTmConfigRendered |= b.SetSubNodeOwners(this);
                
            // The dirty flag is cleared here only when neither the old flag, the base nor any
            // extra line reported a change.
            m_bIsGridlineSettingsDirty = bTmConfigRendered;
            return bTmConfigRendered;
        }

        /// <summary>
        /// Mark gridlines changed when base class or extraline changes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="prop"></param>
        /// <param name="flags"></param>
        /// <param name="propertyName"></param>
        internal override void ChildPropertyChanged(object sender, object prop, uint flags, string propertyName)
        {
            // Any change routed through here, including from an extra line, forces the gridlines
            // to be regenerated; the sender is replaced by this object when passed on.
            m_bIsGridlineSettingsDirty = true;
            base.ChildPropertyChanged(this, prop, flags, propertyName);
        }

        /// <summary>
        /// Replaces custom gridline list with given new custom gridline list.
        /// </summary>
        private void SetCustomGridVals(GridOptionsSmithExtraLineList value)
        {
            // The old list is cleared before being replaced, so a caller holding the previous list
            // sees it emptied.
            if (m_CustomGridVals != null)
                m_CustomGridVals.Clear();
            // Null is never stored; it becomes an empty list so readers can iterate without a null
            // check.
            if (value == null)
                m_CustomGridVals = new GridOptionsSmithExtraLineList();
            else
                m_CustomGridVals = value;
        }

        private void SetSource(GridLineSource value)
        {
            // Notifies only on a real change; the Source setter notifies again regardless.
            if (m_GridSource != value)
            {
                m_GridSource = value;
                ChildPropertyChanged(this, this, 0, "");
            }
        }

#endregion

#region Private and Internal fields and properties

        /// <summary>
        /// Initializes the list of user-defined gridlines.
        /// </summary>
        private void Init()
        {
            // Starts with an empty list so the CustomGridLines getter does not return null for
            // owned instances.
            m_CustomGridVals = new GridOptionsSmithExtraLineList();
        }
#endregion

#region Public properties

        /// <summary>
        /// Manual gridlines. Setting null replaces the list with an empty one.
        /// </summary>
        [Description("List of manually defined gridlines..")]
        [Category("Chart")]
        public GridOptionsSmithExtraLineList CustomGridLines
        {
            get { return m_CustomGridVals; }
            set
            {
                SetCustomGridVals(value);
                // ConfigurationChanged is raised even when the same list is assigned again.
                ChildPropertyChanged(this, this, 0, "");
            }
        }
        
        /// <summary>
        /// Source of gridlines. Can be e.g., X or Y axis.
        /// </summary>
        [Description("Source of the rendered gridlines.")]
        [Category("Chart")]
        public GridLineSource Source
        {
            get { return m_GridSource; }
            set
            {
                SetSource(value);
                // Raises a second notification even if SetSource found no change and skipped its
                // own.
                ChildPropertyChanged(this, this, 0, "");
            }
        }
        

        /// <summary>
        /// Are the labels visible.
        /// </summary>
        [Description("Grid labels visible.")]
        [Category("Chart")]
        public bool LabelsVisible
        {
            get { return m_bLabelsVisible; }
            set
            {
                m_bLabelsVisible = value;
                // Notifies with a null property name, unlike most setters here which pass an empty
                // string.
                ChildPropertyChanged(this, this, 0, null);
            }
        }
#endregion

        
    }
}
