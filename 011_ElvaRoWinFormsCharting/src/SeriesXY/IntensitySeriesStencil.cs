/*
 * Holds two lists of stencil areas for an intensity series: additive areas act as a positive mask
 * and subtractive areas as a negative mask, and both stay linked into the chart node tree. Each
 * constructor calls Construct, so both lists start empty rather than null, though the property
 * setters may later store null. Reparenting and data changes are passed on to every area in both
 * lists: ChangeParentChartNode makes this stencil the parent of each area, and
 * MarkData_DataModified calls ProcessStencil on each. Dispose calls DisposeAllAndClear on both
 * lists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ElvaRo.WinForms.Charting.Maps;
using ElvaRo.WinForms.Charting.TypeConverters;

namespace ElvaRo.WinForms.Charting.SeriesXY
{
    /// <summary>
    /// IntensitySeriesStencil stencil. Use to mask drawable regions in/out.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("IntensitySeries stencil. Use to mask drawable regions in/out.")]
    public class IntensitySeriesStencil
        : ChartNode
    {

        #region Fields
        /// <summary>
        /// Back-reference to the owning series, left out of serialization; ChangeParentChartNode
        /// sets it again from m_Parent.
        /// </summary>
        [NonSerialized]
        internal IntensitySeriesBase IntensitySeriesBase = null;

        internal List<StencilArea> m_listAdditiveStencilData;
        internal List<StencilArea> m_listSubtractiveStencilData;
        #endregion


        #region Construction
        public IntensitySeriesStencil()
        {
            Construct();
        }

        public IntensitySeriesStencil( IntensitySeriesBase owner )
            : base(owner)
        {
            this.IntensitySeriesBase = owner;

            Construct();
        }


        protected override void Dispose( bool disposing )
        {
            if ( disposing )
            {
                if ( m_listAdditiveStencilData != null )
                {
                    // Release series stencil data.
                    m_listAdditiveStencilData.DisposeAllAndClear();
                }

                if ( m_listSubtractiveStencilData != null )
                {
                    // Release series stencil data.
                    m_listSubtractiveStencilData.DisposeAllAndClear();
                }

            }
            // Cleared whether or not disposing is true, so the stencil no longer references its
            // owner after any Dispose call.
            IntensitySeriesBase = null;

            base.Dispose( disposing ); 
        }

        /// <summary>
        /// Calls ProcessStencil on every area, additive list first and then subtractive; a list set
        /// to null through its property is skipped.
        /// </summary>
        internal void MarkData_DataModified()
        {
            if ( m_listAdditiveStencilData != null )
            {
                int nCount = m_listAdditiveStencilData.Count;
                for ( int n = 0; n < nCount; n++ )
                    m_listAdditiveStencilData[n].ProcessStencil();
            }

            if ( m_listSubtractiveStencilData != null )
            {
                int nCount = m_listSubtractiveStencilData.Count;
                for ( int n = 0; n < nCount; n++ )
                    m_listSubtractiveStencilData[n].ProcessStencil();
            }
        }

        #endregion


        #region IChartNode
        /// <summary>
        /// Returns true if the base call or any area reports a change; |= still runs every area
        /// after one returns true, e.g. base false, first area true, second false gives true with
        /// both areas reparented.
        /// </summary>
        internal override bool ChangeParentChartNode( IChartNodeInt oNewPropNode )
        {
            bool bModified = base.ChangeParentChartNode( oNewPropNode );
            // The as cast leaves this null when the new parent is not an IntensitySeriesBase.
            IntensitySeriesBase = ( m_Parent as IntensitySeriesBase );

            // "Send" to concrete stencil data.
            if ( m_listAdditiveStencilData != null )
            {
                int nCount = m_listAdditiveStencilData.Count;
                for ( int n = 0; n < nCount; n++ )
                    bModified |= m_listAdditiveStencilData[n].ChangeParentChartNode( this );
            }

            if ( m_listSubtractiveStencilData != null )
            {
                int nCount = m_listSubtractiveStencilData.Count;
                for ( int n = 0; n < nCount; n++ )
                    bModified |= m_listSubtractiveStencilData[n].ChangeParentChartNode( this );
            }

            return bModified;
        }
        #endregion


        #region Operations
        public override String ToString()
        {
            // Returns an empty string in place of the type name that object.ToString would give.
            return "";
        }
        #endregion


        #region Protected operations

        protected void Construct()
        {
            // This object can be created in different places in the code, so fields are constructed here (common)
            m_listAdditiveStencilData = new List<StencilArea>();
            m_listSubtractiveStencilData = new List<StencilArea>();
        }

        #endregion


        #region Public properties
        [Description( "Additive stencil areas. Used like positive mask." )]
        public List<StencilArea> AdditiveAreas
        {
            get { return m_listAdditiveStencilData; }
            set
            {
                // Stores the caller's list reference itself; null is accepted, and the other loops
                // skip a null list.
                m_listAdditiveStencilData = value;
                if ( m_listAdditiveStencilData != null )
                {
                    // Each area in the new list is reparented to this stencil so its parent link
                    // matches the list that holds it.
                    foreach ( StencilArea oArea in m_listAdditiveStencilData )
                    {
                        oArea.ChangeParentChartNode( this );
                    }
                }
                // Raises the change with this stencil as both sender and source after the
                // reparenting is done.
                ExecPropertyChanged(this, this, 0, "");
            }
        }

        [Description( "Subtractive stencil areas. Used like negative mask." )]
        public List<StencilArea> SubtractiveAreas
        {
            get { return m_listSubtractiveStencilData; }
            set
            {
                // Same handling as AdditiveAreas: the reference is stored as given, each area is
                // reparented to this stencil, then the change is raised.
                m_listSubtractiveStencilData = value;
                if ( m_listSubtractiveStencilData != null )
                {
                    foreach ( StencilArea oArea in m_listSubtractiveStencilData )
                    {
                        oArea.ChangeParentChartNode( this );
                    }
                }
                ExecPropertyChanged(this, this, 0, "");
            }
        }
        #endregion

    }
}
