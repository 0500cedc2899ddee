/*
 * Adds an intensity-based persistent layer on top of the base layer: a value range palette, a
 * legend box title and legend text settings, plus a new trace intensity and a history factor. Each
 * setting is a dependency property whose changed callback copies the new value into a matching m_
 * field, and most callbacks also invalidate the chart; the intensity and history values are only
 * stored, after being clamped to zero or above. Construction creates a default four-step palette
 * and a default title, and setting either property to null replaces it with a fresh default. Clear
 * wipes the layer texture directly through the rendering engine, while RenderSeries draws each
 * series as its own single-series batch. Palette change notices from child nodes re-sort the
 * palette and are forwarded to the owning view with redraw flags added.
 */
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.BindableCharting;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.SeriesXY;
using ElvaRo.WPF.BindableCharting.Titles;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;

namespace ElvaRo.WPF.BindableCharting.Views.ViewXY
{
    /// <summary>
    /// LanneRen persistent layer for high speed persistent data visualization. Intensities are controlled by persistent layer.     
    /// </summary>
    [Serializable]
    public class PersistentSeriesRenderingIntensityLayer : PersistentSeriesRenderingLayerBase
    {
        #region Dependency properties

        #region Fields

        /// <summary>
        /// Defaults to null, and Construct supplies the real palette. Setting null later makes
        /// ValueRangePaletteChanged build a new default palette instead of leaving the layer
        /// without one.
        /// </summary>
        public static readonly DependencyProperty ValueRangePaletteProperty =
            DependencyProperty.Register("ValueRangePalette", typeof(ValueRangePalette), typeof(PersistentSeriesRenderingIntensityLayer), new PropertyMetadata(null, ValueRangePaletteChanged));
        /// <summary>
        /// The mirrored field m_strLegendBoxValuesFormat starts as "0.0" and takes this property's
        /// value only when LegendBoxValueFormatChanged runs on a change.
        /// </summary>
        public static readonly DependencyProperty LegendBoxValueFormatProperty =
            DependencyProperty.Register("LegendBoxValueFormat", typeof(string), typeof(PersistentSeriesRenderingIntensityLayer), new PropertyMetadata("", LegendBoxValueFormatChanged));
        public static readonly DependencyProperty UnitsTextProperty =
            DependencyProperty.Register("UnitsText", typeof(string), typeof(PersistentSeriesRenderingIntensityLayer), new PropertyMetadata("Units", UnitsTextChanged));
        public static readonly DependencyProperty LegendBoxValueTypeProperty =
            DependencyProperty.Register("LegendBoxValueType", typeof(AxisValueType), typeof(PersistentSeriesRenderingIntensityLayer), new PropertyMetadata(AxisValueType.Number, LegendBoxValueTypeChanged));
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(LegendBoxItemTitle), typeof(PersistentSeriesRenderingIntensityLayer), new PropertyMetadata(null, TitleChanged));
        public static readonly DependencyProperty ShowTextInLegendBoxProperty =
            DependencyProperty.Register("ShowTextInLegendBox", typeof(bool), typeof(PersistentSeriesRenderingIntensityLayer), new PropertyMetadata(true, ShowTextInLegendBoxChanged));
        /// <summary>
        /// Registered through ChartNode with default 5.0 and a coerce callback that clamps
        /// negatives to 0, so NewTraceIntensityChanged never receives a negative value.
        /// </summary>
        public static readonly DependencyProperty NewTraceIntensityProperty =
            ChartNode.RegisterDependencyProperty<double, PersistentSeriesRenderingIntensityLayer>("NewTraceIntensity", 5.0, NewTraceIntensityChanged, CoerceNewTraceIntensity);
        /// <summary>
        /// Default 0.9, with the same clamp to zero or above as NewTraceIntensity; no upper bound
        /// is enforced here.
        /// </summary>
        public static readonly DependencyProperty HistoryIntensityFactorProperty =
            ChartNode.RegisterDependencyProperty<double, PersistentSeriesRenderingIntensityLayer>("HistoryIntensityFactor", 0.9, HistoryIntensityFactorChanged, CoerceHistoryIntensityFactor);

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets color palette for value information. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets color palette for value information. This is a dependency property.")]
        public ValueRangePalette ValueRangePalette
        {
            get => (ValueRangePalette)GetValue(ValueRangePaletteProperty);
            set => SetValue(ValueRangePaletteProperty, value);
        }
        /// <summary>
        /// Gets or sets legendBox value format. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets legendBox value format. This is a dependency property.")]
        public string LegendBoxValueFormat
        {
            get => (string)GetValue(LegendBoxValueFormatProperty);
            set => SetValue(LegendBoxValueFormatProperty, value);
        }
        /// <summary>
        /// Gets or sets units text. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets units text. This is a dependency property.")]
        public string UnitsText
        {
            get => (string)GetValue(UnitsTextProperty);
            set => SetValue(UnitsTextProperty, value);
        }
        /// <summary>
        /// Gets or sets value type: time, numeric or coordinates. Affects legend box value formatting. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets value type: time, numeric or coordinates. Affects legend box value formatting. This is a dependency property.")]
        public AxisValueType LegendBoxValueType
        {
            get => (AxisValueType)GetValue(LegendBoxValueTypeProperty);
            set => SetValue(LegendBoxValueTypeProperty, value);
        }
        /// <summary>
        /// Gets or sets layer title. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets layer title. This is a dependency property.")]
        public LegendBoxItemTitle Title
        {
            get => (LegendBoxItemTitle)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }
        /// <summary>
        /// Gets or sets if show text in legend box. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets if show text in legend box. This is a dependency property.")]
        public bool ShowTextInLegendBox
        {
            get => (bool)GetValue(ShowTextInLegendBoxProperty);
            set => SetValue(ShowTextInLegendBoxProperty, value);
        }
        /// <summary>
        /// Gets or sets new trace intensity. Follows scale defined in ValueRangePalette. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets new trace intensity. Follows scale defined in ValueRangePalette. This is a dependency property.")]
        public double NewTraceIntensity
        {
            get => (double)GetValue(NewTraceIntensityProperty);
            set => SetValue(NewTraceIntensityProperty, value);
        }
        /// <summary>
        /// Gets or sets current layer data intensity factor. Typically, keep 0.5 to 1.0. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets current layer data intensity factor. Typically, keep 0.5 to 1.0. This is a dependency property.")]
        public double HistoryIntensityFactor
        {
            get => (double)GetValue(HistoryIntensityFactorProperty);
            set => SetValue(HistoryIntensityFactorProperty, value);
        }
        #endregion

        #region Utils

        #region Fields
        /// <summary>
        /// Palette owned by this layer. It is kept equal to the ValueRangePalette property value so
        /// the changed callback can detect assignments of the same reference and skip them.
        /// </summary>
        internal ValueRangePalette m_palette = null;
        /// <summary>
        /// Title owned by this layer. It mirrors the Title property and is disposed when a
        /// different instance replaces it, or on Dispose.
        /// </summary>
        internal LegendBoxItemTitle m_titleItem = null;
        /// <summary>
        /// Runs after deserialization. The render target handles and the clear-update flag are
        /// NonSerialized, so they would come back as 0 and false; this restores -1 (no texture) and
        /// true.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            m_renderTargetTextureSeriesLines = -1;
            m_renderTargetTextureCombined = -1;
            m_bAllowViewUpdateOnClear = true;
        }

        #endregion
        #endregion
        #endregion

        #region Attributes

        #region Fields

        /// <summary>
        /// Extra render target handles, released by DisposeWithoutRemoving. -1 means not allocated,
        /// and any value of 0 or more is a live handle.
        /// </summary>
        [NonSerialized]
        internal int m_renderTargetTextureSeriesLines = -1;
        [NonSerialized]
        internal int m_renderTargetTextureCombined = -1;

        internal bool m_bUseEncodeEffect = true;
        internal bool m_bUseDecodeEffect = true;
        internal bool m_bUseBeginSceneEndScene = true;
        /// <summary>
        /// These fields mirror the dependency properties and are updated only by the changed
        /// callbacks, which compare against them to skip redundant invalidations.
        /// </summary>
        internal string m_strLegendBoxValuesFormat = "0.0";
        internal string m_strUnitsText = "Units";
        internal AxisValueType m_valueType = AxisValueType.Number;
        internal bool m_bShowTextInLegendBox = true;

        /// <summary>
        /// Start equal to the registered defaults 5.0 and 0.9, so the mirrors agree with the
        /// properties before any change callback runs.
        /// </summary>
        internal double m_dNewTraceIntensity = 5.0;
        internal double m_dHistoryIntensityFactor = 0.9;

        /// <summary>
        /// When false, Clear wipes the texture without asking the chart to redraw.
        /// </summary>
        [NonSerialized]
        internal bool m_bAllowViewUpdateOnClear = true;
        #endregion

        #endregion

        #region Constructors

        /// <summary>
        /// Constructs new instance of the layer. Parameter ownerView is inserted into internal ViewXY control. 
        /// X axis instance needed for detecting which series are rendered over this layer. Only series using 
        /// such X axis, are rendered into this layer. Operation of this layer is described in the manual.
        /// </summary>
        /// <param name="ownerView">Owner view. This is the ViewXY where the layer is inserted into internal list of layers.</param>
        /// <param name="xAxis">X axis settings, series using this similar X axis are painted on this persistent layer.</param>
        public PersistentSeriesRenderingIntensityLayer(ViewXY ownerView, AxisX xAxis) : base(ownerView, xAxis)
        {
            // Only this constructor builds the palette and title. The serialization constructor
            // leaves them null, and a title is later created by SetSubNodeOwners.
            Construct();
        }
        /// <summary>
        /// Works as dummy constructor only for serialization.This layer cannot be instancied without parameters!
        /// </summary>        
        public PersistentSeriesRenderingIntensityLayer()
        {
        }

        /// <summary>
        /// Sets a fully transparent clear color, then builds the default palette and sorts and
        /// scales it before creating the title.
        /// </summary>
        void Construct()
        {
            m_clearColor = ColorRD.FromArgb(0, 0, 0, 0);
            CreatePalette();

            m_palette.UpdateSortedScaledPalette();
            CreateTitle();
        }
        #endregion
        /// <summary>
        /// With disposing true, releases the palette and title; the references are nulled in both
        /// modes. The base then calls the overridden DisposeWithoutRemoving, which also frees this
        /// layer's extra render targets.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_palette != null)
                {
                    m_palette.Dispose();
                }
                if (m_titleItem != null)
                {
                    m_titleItem.Dispose();
                }
            }
            m_palette = null;
            m_titleItem = null;
            base.Dispose(disposing);
        }
        #region Properties

        #endregion
        #region Internal implementation

        #region Methods

        /// <summary>
        /// Disposes the previous palette only when it exists, has steps and CheckIfPaletteIsSame
        /// returns true. It then adopts the new palette, or builds a default when the new value is
        /// null, and re-sorts it in every case. Example: a palette with 3 steps replacing one with
        /// 4 makes the check return true, so the old palette is disposed.
        /// </summary>
        void SetValueRangePalette(ValueRangePalette value)
        {
            if (m_palette != null && CheckIfPaletteIsSame(value) && m_palette.m_listSteps.Count > 0)
            {
                m_palette.Dispose();
            }
            m_palette = value;

            if (m_palette != null)
            {
                m_palette.SetSubNodeOwners(this);
            }
            else
            {
                CreatePalette();
            }
            m_palette.UpdateSortedScaledPalette();
        }
        /// <summary>
        /// Returns false only when both step lists exist, have the same count and no pair of steps
        /// at the same index compares unequal with !=. It returns true on a count mismatch, on the
        /// first unequal step, or on a null argument or list. Example: lists of 4 and 3 steps give
        /// true.
        /// </summary>
        bool CheckIfPaletteIsSame(ValueRangePalette value)
        {
            if (value != null && value.m_listSteps != null && m_palette.m_listSteps != null)
            {
                if (m_palette.m_listSteps.Count == value.m_listSteps.Count)
                {
                    for (int n = 0; n < m_palette.m_listSteps.Count; n++)
                    {
                        if (m_palette.m_listSteps[n] != value.m_listSteps[n])
                        {
                            return true;
                        }
                    }
                    return false;
                }
                return true;
            }
            else
            {
                return true;
            }
        }
        /// <summary>
        /// Disposes the old title only if a different instance replaces it. A null value triggers
        /// CreateTitle, whose SetCurrentValue re-enters TitleChanged, but that call returns early
        /// because m_titleItem already equals the new value.
        /// </summary>
        void SetTitle(LegendBoxItemTitle value)
        {
            if (m_titleItem != null && m_titleItem != value)
            {
                m_titleItem.Dispose();
            }
            m_titleItem = value;

            if (m_titleItem == null)
            {
                CreateTitle();
            }
            else
            {
                m_titleItem.SetSubNodeOwners(this);
            }
        }
        /// <summary>
        /// Clears content of the persistent layer. Allows also clearing layers with 
        /// low quality GPU that doesn't support ReusingAAHelperAsRenderTargetSupported.
        /// </summary>
        public void Clear()
        {
            // Touches the texture only when an owner view exists and its chart and rendering
            // engine are present; otherwise it goes straight to the optional redraw.
            if (m_ownerView != null && m_ownerView.m_chart.IsValidRef() && m_ownerView.m_chart.m_rd != null)
            {
                LightningChart chart = m_ownerView.m_chart;
                IRenderingEngine engine = chart.m_rd;
                if (engine.IsValidDevice())
                {
                    // The current render target is saved so that drawing continues on it after the
                    // layer texture is wiped.
                    int renderTargetOld = engine.GetRenderTarget();

                    // Creates the layer texture at the chart's client size when none is allocated
                    // yet.
                    if (m_texture < 0)
                    {
                        m_texture = engine.CreateRenderTargetTexture(chart.m_iClientSizeW, chart.m_iClientSizeH);
                    }

                    engine.SetRenderTarget(0, ref m_texture, false);
                    // Clears color with depth 1.0 and stencil 0, then restores the saved target.
                    engine.Clear(m_clearColor, 1.0f, 0);
                    engine.SetRenderTarget(0, ref renderTargetOld, true);
                }
                else
                {
                    // With no valid device, the texture is released through the chart; a later
                    // Clear creates a new one when m_texture is below 0.
                    m_chart.DisposeTexture(ref m_texture);
                }
            }
            if (m_bAllowViewUpdateOnClear)
            {
                UpdateView();
            }
        }
        /// <summary>
        /// Renders the series list over this layer.
        /// </summary>
        /// <param name="seriesList">List of series to be painted (batch) over the persistent layer</param>        
        public PersistentRenderingResult RenderSeries(List<PointLineSeriesBase> seriesList)
        {
            // Renders each series as its own one-item batch, so a series with the wrong X axis
            // does not stop the others, and each batch triggers its own redraw. The return value
            // is the last non-Ok result. Example: per-series results Ok, InvalidXAxis, Ok give
            // InvalidXAxis.
            PersistentRenderingResult result = PersistentRenderingResult.Ok;
            foreach (PointLineSeriesBase data in seriesList)
            {
                PersistentRenderingResult dataRendered = RenderSeriesList(new List<PointLineSeriesBase>() { data });
                if (dataRendered != PersistentRenderingResult.Ok)
                {
                    result = (dataRendered);
                }
            }
            return result;
        }
        /// <summary>
        /// Disposes any existing palette, creates a new one and replaces its initial steps with
        /// four: transparent at 0, blue at 30, yellow at 60 and red at 100, with a minimum value of
        /// 0. m_palette is set before SetCurrentValue, so ValueRangePaletteChanged sees the same
        /// reference and returns without recursing.
        /// </summary>
        protected virtual void CreatePalette()
        {
            if (m_palette != null)
            {
                m_palette.Dispose();
            }
            m_palette = new ValueRangePalette(this);
            m_palette.DisposePaletteSteps();

            m_palette.m_dMinValue = 0.0;
            m_palette.m_listSteps.Add(new PaletteStep(m_palette, ColorRD.FromArgb(0, 0, 0, 0).ToPlatColor(), 0.0));
            m_palette.m_listSteps.Add(new PaletteStep(m_palette, ColorRD.FromArgb(255, 0, 0, 255).ToPlatColor(), 30.0));
            m_palette.m_listSteps.Add(new PaletteStep(m_palette, ColorRD.FromArgb(255, 255, 255, 0).ToPlatColor(), 60.0));
            m_palette.m_listSteps.Add(new PaletteStep(m_palette, ColorRD.FromArgb(255, 255, 0, 0).ToPlatColor(), 100.0));

            SetCurrentValue(ValueRangePaletteProperty, m_palette);
            m_palette.SetSubNodeOwners(this);
        }
        /// <summary>
        /// Assigns m_titleItem before SetCurrentValue, so TitleChanged finds it already current and
        /// returns early.
        /// </summary>
        void CreateTitle()
        {
            m_titleItem = new LegendBoxItemTitle(this);
            SetCurrentValue(TitleProperty, m_titleItem);
        }
        /// <summary>
        /// The base releases the layer texture and the back buffer surface first. The two intensity
        /// render targets are then freed if their handles are 0 or more.
        /// </summary>
        internal override void DisposeWithoutRemoving()
        {
            base.DisposeWithoutRemoving();
            if (0 <= m_renderTargetTextureCombined)
            {
                m_chart.DisposeTexture(ref m_renderTargetTextureCombined);
            }
            if (0 <= m_renderTargetTextureSeriesLines)
            {
                m_chart.DisposeTexture(ref m_renderTargetTextureSeriesLines);
            }
        }
        /// <summary>
        /// Only makes sure a title exists, which gives a layer built by the serialization
        /// constructor its title. Returns false.
        /// </summary>
        internal override bool SetSubNodeOwners(IChartNodeInt ownerNode)
        {
            if (m_titleItem == null)
            {
                CreateTitle();
            }
            return false;
        }
        /// <summary>
        /// A PaletteChanged flag from a child re-sorts and rescales the palette before relaying.
        /// OwnerObjPropertyChanged and DrawRenderingOperation are always added, so the view treats
        /// any child change as an owner change that needs drawing.
        /// </summary>
        internal override void ChildPropertyChanged(object relayer, object source, uint flags, string param)
        {
            if ((flags & (uint)ChartPropertyFlags.PaletteChanged) == (uint)ChartPropertyFlags.PaletteChanged)
            {
                m_palette.UpdateSortedScaledPalette();
            }
            flags |= (uint)ChartPropertyFlags.OwnerObjPropertyChanged;
            flags |= (uint)ChartPropertyFlags.DrawRenderingOperation;
            if (m_ownerView != null)
            {
                m_ownerView.ChildPropertyChanged(this, source, flags, param);
            }
        }
        #endregion
        #region Internal event handlers
        /// <summary>
        /// Assignments of the same reference, including those made by CreatePalette, return early.
        /// Otherwise the palette is adopted and the chart is invalidated.
        /// </summary>
        internal static void ValueRangePaletteChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = (PersistentSeriesRenderingIntensityLayer)d;
            var newValue = (ValueRangePalette)e.NewValue;
            if (chart.m_palette == newValue)
                return;
            chart.SetValueRangePalette(newValue);
            chart.InvalidateChart((uint)ChartPropertyFlags.OwnerObjPropertyChanged, null);
        }
        /// <summary>
        /// The callbacks from here through ShowTextInLegendBoxChanged share one pattern: they skip
        /// if the mirrored field already holds the value, and otherwise store it and invalidate
        /// with NoFlags.
        /// </summary>
        internal static void LegendBoxValueFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = (PersistentSeriesRenderingIntensityLayer)d;
            var valueFormat = (string)e.NewValue;
            if (chart.m_strLegendBoxValuesFormat == valueFormat)
                return;
            chart.m_strLegendBoxValuesFormat = valueFormat;
            chart.InvalidateChart((uint)ChartPropertyFlags.NoFlags, null);
        }
        internal static void UnitsTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = (PersistentSeriesRenderingIntensityLayer)d;
            var value = (string)e.NewValue;
            if (chart.m_strUnitsText == value)
                return;
            chart.m_strUnitsText = value;
            chart.InvalidateChart((uint)ChartPropertyFlags.NoFlags, null);
        }
        internal static void LegendBoxValueTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = (PersistentSeriesRenderingIntensityLayer)d;
            var value = (AxisValueType)e.NewValue;

            if (chart.m_valueType == value)
                return;
            chart.m_valueType = value;
            chart.InvalidateChart((uint)ChartPropertyFlags.NoFlags, null);
        }
        /// <summary>
        /// Uses as, so a null or non-title value reaches SetTitle as null and produces a fresh
        /// default title. Invalidation uses the AxisTitleTextChanged flag.
        /// </summary>
        internal static void TitleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = (PersistentSeriesRenderingIntensityLayer)d;
            var newValue = e.NewValue as LegendBoxItemTitle;

            if (chart.m_titleItem == newValue)
                return;
            chart.SetTitle(newValue);
            chart.InvalidateChart((uint)ChartPropertyFlags.AxisTitleTextChanged, null);
        }
        internal static void ShowTextInLegendBoxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = (PersistentSeriesRenderingIntensityLayer)d;
            var showTextInLegendBox = (bool)e.NewValue;
            if (chart.m_bShowTextInLegendBox == showTextInLegendBox)
                return;
            chart.m_bShowTextInLegendBox = showTextInLegendBox;
            chart.InvalidateChart((uint)ChartPropertyFlags.NoFlags, null);
        }
        /// <summary>
        /// Only stores the coerced value; unlike the legend callbacks, it neither compares nor
        /// invalidates the chart.
        /// </summary>
        internal static void NewTraceIntensityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = (PersistentSeriesRenderingIntensityLayer)d;
            var value = (double)e.NewValue;
            chart.m_dNewTraceIntensity = value;
        }
        internal static void HistoryIntensityFactorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = (PersistentSeriesRenderingIntensityLayer)d;
            var value = (double)e.NewValue;
            chart.m_dHistoryIntensityFactor = value;
        }
        /// <summary>
        /// Clamps negatives to 0 with no upper limit. For example, -2.5 becomes 0 and 7.0 passes
        /// unchanged.
        /// </summary>
        internal static object CoerceNewTraceIntensity(DependencyObject d, object value)
        {
            var number = (double)value;
            if (number < 0)
                number = 0;
            return number;
        }
        /// <summary>
        /// Applies the same clamp as CoerceNewTraceIntensity: -0.3 becomes 0 and 1.2 is kept.
        /// </summary>
        internal static object CoerceHistoryIntensityFactor(DependencyObject d, object value)
        {
            var number = (double)value;
            if (number < 0)
                number = 0;
            return number;
        }
        #endregion
        #endregion
    }
}
