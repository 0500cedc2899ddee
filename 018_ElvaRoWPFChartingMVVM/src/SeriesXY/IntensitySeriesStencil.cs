/*
 * Keeps two sets of stencil areas for an intensity series, an additive set that works as a
 * positive mask and a subtractive set that works as a negative mask, and exposes them as
 * dependency properties. Assigning either property runs a change callback that copies the new
 * collection into the matching field, detaches the old collection, attaches the new one, makes
 * this stencil the owner of each area and invalidates the chart. Construct runs from both
 * constructors and assigns fresh empty collections, so those callbacks fill the fields.
 * SetSubNodeOwners passes ownership down to the areas, and Dispose disposes both collections.
 */
using System;
using System.Linq;
using System.Windows;

namespace ElvaRo.WPF.ChartingMVVM.SeriesXY
{
    /// <summary>
    /// IntensitySeries stencil. Use to mask drawable regions in/out.
    /// </summary>
    [Serializable]
    [System.ComponentModel.TypeConverter(typeof(ElvaRo.WPF.ChartingMVVM.TypeConverters.GeneralTypeConverter))]
    [System.ComponentModel.Description("IntensitySeries stencil. Use to mask drawable regions in/out.")]
    public class IntensitySeriesStencil : ChartNode
    {
        #region --- InternalVars ---

        /// <summary>
        /// Excluded from serialization, so after deserialization it stays null until
        /// SetSubNodeOwners or a constructor assigns it.
        /// </summary>
        [NonSerialized()]
        internal IntensitySeriesBase m_owner;

        /// <summary>
        /// These fields mirror the AdditiveAreas and SubtractiveAreas values. The change callbacks
        /// overwrite them, so Construct replaces these initial collections, and they can hold null
        /// if a property is set to null.
        /// </summary>
        internal Maps.StencilAreaCollection m_listAdditiveStencilData = new Maps.StencilAreaCollection();
        internal Maps.StencilAreaCollection m_listSubtractiveStencilData = new Maps.StencilAreaCollection();

        #endregion


        #region --- Constructors & Dispose ---

        /// <summary>
        /// Initializes a new instance of IntensitySeriesStencil.
        /// </summary>
        public IntensitySeriesStencil() : base() { this.Construct(); }

        /// <summary>
        /// Initializes a new instance of IntensitySeriesStencil that is owned by an intensity series.
        /// </summary>
        public IntensitySeriesStencil(IntensitySeriesBase owner) : base(owner)
        {
            // The owner is stored before Construct runs, so it is already set when the property
            // callbacks fire.
            m_owner = owner;
            this.Construct();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The null checks cover a property that was set to null, which leaves its field
                // null.
                if (m_listAdditiveStencilData != null) m_listAdditiveStencilData.DisposeAllAndClear();
                if (m_listSubtractiveStencilData != null) m_listSubtractiveStencilData.DisposeAllAndClear();
            }
            // The owner reference is dropped even when disposing is false.
            m_owner = null;
            base.Dispose(disposing);
        }

        #endregion


        #region --- Internal ---

        /// <summary>
        /// Returns true if the base call or any area reports that the chart needs invalidating.
        /// Each result is combined with |=, so one true from any area makes the whole result true.
        /// </summary>
        internal override bool SetSubNodeOwners(IChartNodeInt owner)
        {
            bool invalidate = base.SetSubNodeOwners(owner);
            m_owner = this.m_owner as IntensitySeriesBase;

            if (m_listAdditiveStencilData != null)
            {
                // The count is read once into i before the loop; each area gets this stencil, not
                // the series, as its owner.
                for (int i = m_listAdditiveStencilData.Count, j = 0; j < i; j++) invalidate |= m_listAdditiveStencilData[j].SetSubNodeOwners(this);
            }
            if (m_listSubtractiveStencilData != null)
            {
                for (int i = m_listSubtractiveStencilData.Count, j = 0; j < i; j++) invalidate |= m_listSubtractiveStencilData[j].SetSubNodeOwners(this);
            }

            return invalidate;
        }

        #endregion


        #region --- Public ---

        public override string ToString()
        {
            return "";
        }

        #endregion


        #region --- Private Static ---

        /// <summary>
        /// Change callback for AdditiveAreas. For example, setting the property to null stores null
        /// in the additive field, detaches the old collection and still invalidates the chart.
        /// </summary>
        internal static void OnStencilInclusiveChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            IntensitySeriesStencil us = o as IntensitySeriesStencil;
            Maps.StencilAreaCollection newColl = e.NewValue as Maps.StencilAreaCollection;
            Maps.StencilAreaCollection oldColl = e.OldValue as Maps.StencilAreaCollection;
            // A reference comparison, so only a different collection instance triggers the
            // rewiring.
            if (oldColl != newColl)
            {
                us.m_listAdditiveStencilData = newColl;
                if (oldColl != null)
                {
                    // The old collection's owner target is cleared and its change handler removed,
                    // so it no longer points back to this stencil.
                    oldColl.Owner.Target = null;
                    oldColl.UnHookCollectionChangedHandler();
                }
                if (newColl != null)
                {
                    // Ownership is set on the collection and then on each area already in it.
                    newColl.Owner.Target = us;
                    newColl.HookCollectionChangedHandler();
                    foreach (Maps.StencilArea a in newColl) a.SetSubNodeOwners(us);
                }
                // The chart is redrawn after either an attach or a detach.
                us.InvalidateChart(0, null);
            }
        }

        /// <summary>
        /// Same steps as the additive callback, but it updates the subtractive field.
        /// </summary>
        internal static void OnStencilExclusiveChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            IntensitySeriesStencil us = o as IntensitySeriesStencil;
            Maps.StencilAreaCollection newColl = e.NewValue as Maps.StencilAreaCollection;
            Maps.StencilAreaCollection oldColl = e.OldValue as Maps.StencilAreaCollection;
            if (oldColl != newColl)
            {
                us.m_listSubtractiveStencilData = newColl;
                if (oldColl != null)
                {
                    oldColl.Owner.Target = null;
                    oldColl.UnHookCollectionChangedHandler();
                }
                if (newColl != null)
                {
                    newColl.Owner.Target = us;
                    newColl.HookCollectionChangedHandler();
                    foreach (Maps.StencilArea a in newColl) a.SetSubNodeOwners(us);
                }
                us.InvalidateChart(0, null);
            }
        }

        #endregion


        #region --- Construct ---

        /// <summary>
        /// Assigns new collections through the properties rather than the fields, so the change
        /// callbacks run and wire ownership and handlers.
        /// </summary>
        protected void Construct()
        {
            this.AdditiveAreas = new Maps.StencilAreaCollection();
            this.SubtractiveAreas = new Maps.StencilAreaCollection();
        }

        #endregion


        #region --- Properties ---

        /// <summary>
        /// Additive stencil areas. Used like positive mask.
        /// </summary>
        [System.ComponentModel.Description("Additive stencil areas. Used like positive mask.")]
        public Maps.StencilAreaCollection AdditiveAreas
        {
            // The as cast gives null if the stored value is not a StencilAreaCollection.
            get { return this.GetValue(AdditiveAreasProperty) as Maps.StencilAreaCollection; }
            set { this.SetValue(AdditiveAreasProperty, value); }
        }

        /// <summary>
        /// Subtractive stencil areas. Used like negative mask.
        /// </summary>
        [System.ComponentModel.Description("Subtractive stencil areas. Used like negative mask.")]
        public Maps.StencilAreaCollection SubtractiveAreas
        {
            get { return this.GetValue(SubtractiveAreasProperty) as Maps.StencilAreaCollection; }
            set { this.SetValue(SubtractiveAreasProperty, value); }
        }

        #endregion


        #region --- Freezable implementation ---

        protected override Freezable CreateInstanceCore()
        {
            // Uses the parameterless constructor, so the new instance starts with its own empty
            // collections before cloning fills it.
            return new IntensitySeriesStencil();
        }

        protected override void ClonePrivates(Freezable sourceFreezable)
        {
            base.ClonePrivates(sourceFreezable);
            // The owner is not a dependency property, so it is copied by hand. The clone refers to
            // the same series object.
            this.m_owner = (sourceFreezable as IntensitySeriesStencil).m_owner;
        }

        #endregion


        #region --- DependencyProperties ---

        /// <summary>
        /// Identifies the <see cref="AdditiveAreas"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty AdditiveAreasProperty = DependencyProperty.Register(
            global::tastd.anfys(50475), typeof(Maps.StencilAreaCollection), typeof(IntensitySeriesStencil),
            new PropertyMetadata(null, OnStencilInclusiveChanged));
        /// <summary>
        /// Identifies the <see cref="SubtractiveAreas"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SubtractiveAreasProperty = DependencyProperty.Register(
            global::tastd.anfys(50537), typeof(Maps.StencilAreaCollection), typeof(IntensitySeriesStencil),
            new PropertyMetadata(null, OnStencilExclusiveChanged));

        #endregion
    }
}
