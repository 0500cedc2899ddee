/*
 * Grid options for the Smith view, adding custom grid lines, a gridline source choice and label
 * visibility to the round-grid settings. The m_bIsGridlineSettingsDirty flag records that gridline
 * settings need recomputing. It starts true and is set by child property changes, a source change,
 * and a swap or edit of the custom-line collection; SetSubNodeOwners recalculates it. The
 * CustomGridLines callback handles attaching and detaching collections. It clears the old
 * collection's owner and unhooks its notifications, then sets the new owner before hooking,
 * because the collection's change handler relies on that owner.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using ElvaRo.WPF.ChartingMVVM.Axes;

namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// Grid options of Smith view.
    /// </summary>
    [Serializable]
    [System.ComponentModel.Description("Grid options of Smith view.")]
    public class GridOptionsSmith : GridOptionsRound
    {
        #region data
        /// <summary>
        /// Mirror of CustomGridLines; null when no collection is set.
        /// </summary>
        protected GridOptionsSmithExtraLineCollection m_CustomGridVals = null;
        /// <summary>
        /// Starts true so the first pass treats the gridlines as needing work.
        /// </summary>
        internal bool m_bIsGridlineSettingsDirty = true;
        /// <summary>
        /// Mirror of Source; updated only through SetGridSource.
        /// </summary>
        internal GridLineSource m_GridSource = GridLineSource.Both;
        internal bool m_bLabelsVisible = true;
        #endregion

        #region Constructor
        public GridOptionsSmith() : base()
        {
            // NOP
        }
        public GridOptionsSmith(IChartNode owner) : base(owner)
        {
            InitializeComponent();
        }
        #endregion
      
        #region Desturctor
        /// <summary>
        /// The collection is cleared only on an explicit dispose, but the reference is dropped in
        /// both cases.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_CustomGridVals != null)
                    m_CustomGridVals.Clear();
            }
            m_CustomGridVals = null;

            base.Dispose(disposing);
        }
        #endregion

        #region Translation support

        #region internal override bool IsCompletelyTranslated()
        /// <summary>
        /// Check is style completely translated.
        /// </summary>
        /// <param name="xData">Communication handle.</param>
        /// <returns>True if style is completely translated, false if not.</returns>
        internal override bool SetSubNodeOwners(IChartNodeInt xData)
        {
            // The result is true when the settings were dirty, the base or any custom line reports
            // true. The result is also stored back as the new dirty flag.
            bool bRetVal = m_bIsGridlineSettingsDirty;
            // The |= operator evaluates both sides, so the base and every custom line are visited
            // even when the flag is already true. Null entries in the collection are skipped.
            bRetVal |= base.SetSubNodeOwners(xData);

            if (m_CustomGridVals != null)
            {
                foreach (GridOptionsSmithExtraLine d in this.m_CustomGridVals)
                {
                    if (d != null)
                        bRetVal |= d.SetSubNodeOwners(this);
                }
            }
            m_bIsGridlineSettingsDirty = bRetVal;
            return bRetVal;
        }
        #endregion
        #region internal override void DependencyChanged(object sender, object e, uint change_type, string additionalData)
        /// <summary>
        /// Any child change marks the gridline settings dirty before forwarding, with this object
        /// as sender.
        /// </summary>
        internal override void ChildPropertyChanged(object sender, object e, uint change_type, string additionalData)
        {
            m_bIsGridlineSettingsDirty = true;
            base.ChildPropertyChanged(this, e, change_type, additionalData);
        }
        #endregion

        #endregion

        #region private methods

        /// <summary>
        /// Only a real change is routed through ChildPropertyChanged, which sets the dirty flag and
        /// propagates the notification; this object is passed as both sender and argument.
        /// </summary>
        void SetGridSource(GridLineSource source)
        {
            if (m_GridSource != source)
            {
                m_GridSource = source;
                ChildPropertyChanged(this, this, 0u, "");
            }
        }

        void InitializeComponent()
        {
        }


        #endregion
        #region Public dependancy properties

        #region CustomGridLines Property

        /// <summary>
        /// Nothing happens when the same collection instance is assigned again. Otherwise the old
        /// collection is detached so its edits no longer reach this grid, and the new one is
        /// attached.
        /// </summary>
        private static void CustomGridLinesPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridOptionsSmith gos = (d as GridOptionsSmith);
            GridOptionsSmithExtraLineCollection newVals = e.NewValue as GridOptionsSmithExtraLineCollection;
            GridOptionsSmithExtraLineCollection oldVals = e.OldValue as GridOptionsSmithExtraLineCollection;

            if (oldVals != newVals)
            {
                if (oldVals != null)
                {
                    oldVals.Owner.Target = null;
                    oldVals.UnHookCollectionChangedHandler();
                }

                gos.m_CustomGridVals = newVals;

                if (newVals != null)
                {
                    // The owner must be set before notifications are enabled. The collection's
                    // OnCollectionChanged dereferences Owner.Target as a GridOptionsSmith.
                    newVals.Owner.Target = gos;
                    newVals.HookCollectionChangedHandler();
                    // Lines already in the new collection are given this grid as owner here; later
                    // edits reach the grid through the hooked collection handler.
                    foreach (GridOptionsSmithExtraLine val in newVals)
                    {
                        val.SetSubNodeOwners(gos);
                    }


                }

                // The swap itself changes the gridlines, so the flag is set and the chart
                // invalidated even when the new value is null.
                gos.m_bIsGridlineSettingsDirty = true;
                gos.InvalidateChart(0u, null);
            }


        }

        /// <summary>
        /// List of manually defined gridlines.
        /// </summary>
        [System.ComponentModel.Description("List of manually defined gridlines.")]
        [Category("Chart")]
        public GridOptionsSmithExtraLineCollection CustomGridLines
        {
            get { return (GridOptionsSmithExtraLineCollection)GetValue(GridOptionsSmith.CustomGridLinesProperty); }
            set { SetValue(GridOptionsSmith.CustomGridLinesProperty, value); }
        }
        /// <summary>
        /// Custom gridlines dependency glbproperty
        /// </summary>
        public static readonly DependencyProperty CustomGridLinesProperty = DependencyProperty.Register(
            "CustomGridLines",
                typeof(GridOptionsSmithExtraLineCollection),
                typeof(GridOptionsSmith), new PropertyMetadata(null, GridOptionsSmith.CustomGridLinesPropertyChanged));


        #endregion

        #region Source Property

        /// <summary>
        /// The null check guards against other DependencyObject types; comparison with the current
        /// source is left to SetGridSource.
        /// </summary>
        private static void SourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridOptionsSmith gos = d as GridOptionsSmith;
            GridLineSource newVal = (GridLineSource)e.NewValue;
            GridLineSource oldVal = (GridLineSource)e.OldValue;

            if (gos != null)
                gos.SetGridSource(newVal);
        }

        /// <summary>
        /// Source of the rendered gridlines.
        /// </summary>
        [System.ComponentModel.Description("Source of the rendered gridlines.")]
        [Category("Chart")]
        public GridLineSource Source
        {
            get { return (GridLineSource)GetValue(GridOptionsSmith.SourceProperty); }
            set { SetValue(GridOptionsSmith.SourceProperty, value); }
        }

        /// <summary>
        /// Source of grid gines dependency glbproperty
        /// </summary>
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register(
            "Source",
                typeof(GridLineSource),
                typeof(GridOptionsSmith), new PropertyMetadata(GridLineSource.Both, SourcePropertyChanged));

        #endregion

        #region LabelsVisible Property

        /// <summary>
        /// Same mirror-and-invalidate pattern as the other properties; label visibility does not
        /// touch the gridline dirty flag.
        /// </summary>
        private static void LabelsVisiblePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridOptionsSmith options = (GridOptionsSmith)d;
            bool lVisible = (bool)e.NewValue;
            if (options.m_bLabelsVisible == lVisible)
                return;

            options.m_bLabelsVisible = lVisible;
            options.InvalidateChart(0u, null);
        }

        /// <summary>
        /// Grid labels visible.
        /// </summary>
        [Description("Grid labels visible.")]
        [Category("Chart")]
        public bool LabelsVisible
        {
            get { return (bool)GetValue(GridOptionsSmith.LabelsVisibleProperty); }
            set { SetValue(GridOptionsSmith.LabelsVisibleProperty, value); }
        }

        /// <summary>
        /// Labels visibility for grids.
        /// </summary>
        public static readonly DependencyProperty LabelsVisibleProperty = DependencyProperty.Register
            (
                "LabelsVisible",
                typeof(bool),
                typeof(GridOptionsSmith),
                new PropertyMetadata(true, GridOptionsSmith.LabelsVisiblePropertyChanged)
            );

        #endregion
        #endregion

    }

}
