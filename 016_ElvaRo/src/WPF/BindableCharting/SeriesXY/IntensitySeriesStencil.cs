/*
 * Holds two collections of stencil areas, additive and subtractive, for an intensity series that
 * owns this node. Both collections are dependency properties. Their change callbacks copy the new
 * collection into an internal field, move the weak owner link and the collection-changed
 * subscription from the old collection to the new one, re-parent every area to this node and
 * invalidate the chart. Construct sets fresh empty collections through those properties, so the
 * callbacks wire them up from the start. RefreshDrawData and SetSubNodeOwners read the fields and
 * forward the call to each area; Dispose disposes both lists and drops the owner.
 */
using System;
using System.Windows;
using System.ComponentModel;

using ElvaRo.WPF.BindableCharting.Maps;
using ElvaRo.WPF.BindableCharting.TypeConverters;
using ElvaRo.Common.InternalExtensions;

namespace ElvaRo.WPF.BindableCharting.SeriesXY
{
    /// <summary>
    /// IntensitySeries class for specifying styles for an Intensity Series.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("IntensitySeries stencil. Use to mask drawable regions in/out.")]
    public class IntensitySeriesStencil : ChartNode
    {
        /// <summary>Protected object. Do NOT use!</summary>
        [NonSerialized]
        internal IntensitySeriesBase m_ownerISB;

        /// <summary>Protected object. Do NOT use!</summary>
        internal StencilAreaCollection m_listAdditiveStencilData = new StencilAreaCollection();
        /// <summary>Protected object. Do NOT use!</summary>
        internal StencilAreaCollection m_listSubtractiveStencilData = new StencilAreaCollection();

        #region Constructor & Destructor & Clone

        /// <summary>Constructor.</summary>
        public IntensitySeriesStencil()
            : base()
        {
            // Runs after the base constructor so the property callbacks act on a fully built node.
            Construct();
        }
        /// <summary>A special constructor invoked automatically when creating new instances.</summary>
        public IntensitySeriesStencil(IntensitySeriesBase owner)
            : base(owner)
        {
            // Keeps a typed copy of the owner; SetSubNodeOwners later derives it again from
            // m_owner.
            m_ownerISB = owner;
            Construct();
        }

        /// <summary>Dispose unused resources.</summary>
        protected override void Dispose(bool disposing)
        {
            // Areas are disposed and cleared only on explicit disposal, but the owner link is
            // dropped in both paths.
            if (disposing)
            {
                // The field can be null because the property callback copies whatever value is
                // set, null included.
                if (m_listAdditiveStencilData != null)
                {
                    m_listAdditiveStencilData.DisposeAllAndClear();
                }
                if (m_listSubtractiveStencilData != null)
                {
                    m_listSubtractiveStencilData.DisposeAllAndClear();
                }
            }
            m_ownerISB = null;

            base.Dispose(disposing);
        }

        /// <summary>Protected object. Do NOT use!</summary>
        internal void RefreshDrawData()
        {
            // Forwards the refresh to every area in both lists, additive first and then
            // subtractive.
            if (m_listAdditiveStencilData != null)
            {
                // The count is read once, so the loop assumes the list does not change while it
                // runs.
                int nCount = m_listAdditiveStencilData.Count;
                for (int n = 0; n < nCount; n++)
                {
                    m_listAdditiveStencilData[n].RefreshDrawData();
                }
            }
            if (m_listSubtractiveStencilData != null)
            {
                int nCount = m_listSubtractiveStencilData.Count;
                for (int n = 0; n < nCount; n++)
                {
                    m_listSubtractiveStencilData[n].RefreshDrawData();
                }
            }
        }

        /// <summary>Protected object. Do NOT use!</summary>
        internal override bool SetSubNodeOwners(IChartNodeInt ownerNode)
        {
            // The result is the base result OR-ed with each area's result; for example, base false
            // and one area true gives true, so the tree is reported dirty.
            bool bIsSubTreeDirty = base.SetSubNodeOwners(ownerNode);
            // Becomes null when the owner is not an IntensitySeriesBase.
            m_ownerISB = m_owner as IntensitySeriesBase;

            if (m_listAdditiveStencilData != null)
            {
                int nCount = m_listAdditiveStencilData.Count;
                for (int n = 0; n < nCount; n++)
                {
                    // Each area is given this stencil as its owner, not the series itself.
                    bIsSubTreeDirty |= m_listAdditiveStencilData[n].SetSubNodeOwners(this);
                }
            }
            if (m_listSubtractiveStencilData != null)
            {
                int nCount = m_listSubtractiveStencilData.Count;
                for (int n = 0; n < nCount; n++)
                {
                    bIsSubTreeDirty |= m_listSubtractiveStencilData[n].SetSubNodeOwners(this);
                }
            }

            return bIsSubTreeDirty;
        }

        /// <summary>Overriden ToString method</summary>
        public override string ToString()
        {
            // Returns an empty string, whatever the contents of the areas.
            return "";
        }

        #endregion

        #region Properties

        /// <summary>
        /// Additive stencil areas. Used like positive mask.
        /// </summary>
        [Description("Additive stencil areas. Used like positive mask.")]
        public StencilAreaCollection AdditiveAreas
        {
            // Returns null when the property is unset or holds something other than a
            // StencilAreaCollection.
            get { return GetValue(AdditiveAreasProperty) as StencilAreaCollection; }
            set { SetValue(AdditiveAreasProperty, value); }
        }

        /// <summary>
        /// Subtractive stencil areas. Used like negative mask.
        /// </summary>
        [Description("Subtractive stencil areas. Used like negative mask.")]
        public StencilAreaCollection SubtractiveAreas
        {
            get { return GetValue(SubtractiveAreasProperty) as StencilAreaCollection; }
            set { SetValue(SubtractiveAreasProperty, value); }
        }

        /// <summary>Protected object. Do NOT use!</summary>
        public static readonly DependencyProperty AdditiveAreasProperty = DependencyProperty.Register
            ("AdditiveAreas", typeof(StencilAreaCollection),
            typeof(IntensitySeriesStencil), new PropertyMetadata(null, AdditiveAreasChanged));

        /// <summary>Protected object. Do NOT use!</summary>
        internal static void AdditiveAreasChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            IntensitySeriesStencil node = d as IntensitySeriesStencil;
            StencilAreaCollection col = e.NewValue as StencilAreaCollection;
            StencilAreaCollection oldCol = e.OldValue as StencilAreaCollection;

            // Compares references, so setting the same collection instance again changes nothing.
            if (oldCol != col)
            {
                // The field mirrors the property, so the loops in this class read the field and do
                // not need GetValue.
                node.m_listAdditiveStencilData = col;
                if (oldCol != null)
                {
                    // Detaches the replaced collection: it loses its owner and stops reporting its
                    // changes to this node.
                    oldCol.m_ownerWeakReference.Target = null;
                    oldCol.UnsubscribeFromCollectionChanged();
                }
                if (col != null)
                {
                    // The new collection takes this node as its weak owner and starts reporting
                    // changes.
                    col.m_ownerWeakReference.Target = node;
                    col.SubscribeToCollectionChanged();

                    // Areas already in the collection are re-parented here; areas added later
                    // depend on the collection-changed subscription.
                    var enm = col.GetEnumerator();
                    while (enm.MoveNext())
                    {
                        enm.Current.SetSubNodeOwners(node);
                    }
                }

                // The chart is redrawn after any real change, including a change to null.
                node.InvalidateChart();
            }
        }

        /// <summary>Protected object. Do NOT use!</summary>
        public static readonly DependencyProperty SubtractiveAreasProperty = DependencyProperty.Register
            ("SubtractiveAreas", typeof(StencilAreaCollection),
            typeof(IntensitySeriesStencil), new PropertyMetadata(null, SubtractiveAreasChanged));

        /// <summary>Protected object. Do NOT use!</summary>
        internal static void SubtractiveAreasChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            IntensitySeriesStencil node = d as IntensitySeriesStencil;
            StencilAreaCollection col = e.NewValue as StencilAreaCollection;
            StencilAreaCollection oldCol = e.OldValue as StencilAreaCollection;

            // Follows the same steps as the additive callback, but for the subtractive field.
            if (oldCol != col)
            {
                node.m_listSubtractiveStencilData = col;
                if (oldCol != null)
                {
                    oldCol.m_ownerWeakReference.Target = null;
                    oldCol.UnsubscribeFromCollectionChanged();
                }
                if (col != null)
                {
                    col.m_ownerWeakReference.Target = node;
                    col.SubscribeToCollectionChanged();

                    var enm = col.GetEnumerator();
                    while (enm.MoveNext())
                    {
                        enm.Current.SetSubNodeOwners(node);
                    }
                }

                node.InvalidateChart();
            }
        }

        /// <summary>Protected object. Do NOT use!</summary>
        protected void Construct()
        {
            // Set through the properties rather than the fields, so the callbacks replace the
            // initial field values and attach ownership and subscriptions.
            this.AdditiveAreas = new StencilAreaCollection();
            this.SubtractiveAreas = new StencilAreaCollection();
        }

        #endregion

        #region Node Clone

        /// <summary>Protected object. Do NOT use!</summary>
        protected override Freezable CreateInstanceCore()
        {
            // The new instance runs Construct, so a clone starts with its own empty collections
            // before the Freezable copy fills them in.
            return new IntensitySeriesStencil();
        }

        /// <summary>Protected object. Do NOT use!</summary>
        protected override void ClonePrivates(Freezable sourceFreezable)
        {
            base.ClonePrivates(sourceFreezable);
            // The clone shares the source's series owner reference, because that field is not a
            // dependency property and is not copied otherwise.
            m_ownerISB = (sourceFreezable as IntensitySeriesStencil).m_ownerISB;
        }

        #endregion
    }
}
