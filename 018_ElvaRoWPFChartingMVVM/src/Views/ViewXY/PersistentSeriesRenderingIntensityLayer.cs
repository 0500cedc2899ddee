/*
 * Accumulates series drawings in an offscreen texture and colors the accumulated intensity through
 * a value-range palette, with legend-box settings kept alongside. Every dependency property
 * callback copies the new value into a matching internal field. Most of them then invalidate the
 * chart. The palette and the title are owned child nodes: setting either to null rebuilds a
 * default, so neither field stays null after construction. RenderSeries sends each series through
 * the base class's RenderSeries_Internal one at a time, while Clear wipes the offscreen texture
 * directly on the rendering engine. GPU texture handles are not serialized and are reset to -1
 * after deserialization.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.Serialization;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using ElvaRo.Common.InternalExtensions;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
	/// <summary>
	/// Represents rendering layer for persisted series data rendering.
	/// </summary>
	[Serializable]
	public class PersistentSeriesRenderingIntensityLayer : PersistentSeriesRenderingLayerBase
	{
		internal bool m_bAllowViewUpdateOnClear = true;
		/// <summary>
		/// A texture field holding -1 means no texture exists; HandleDeviceClosing only disposes
		/// handles that are 0 or more.
		/// </summary>
		internal int m_renderTargetTextureCombined = -1;
		internal int m_renderTargetTextureSeriesLines = -1;
		#region Construction and disposing
		/// <summary>
		/// Initializes new instance of PersistentSeriesRenderingIntensityLayer class
		/// </summary>
		/// <param name="xAxis">Bounded X axis</param>
		/// <param name="ownerView">ViewXY that instance of PersistentSeriesRenderingIntensityLayer is assigned to.</param>
        public PersistentSeriesRenderingIntensityLayer(ViewXY ownerView, AxisX xAxis) : base(ownerView, xAxis)
        {
			// The base constructor runs first, so the layer is already in the owner view's layer
			// list and bound to its X axis when the palette and title are built.
			InternalInit();
        }
        #endregion

        /// <summary>
        /// These handles are excluded from serialization because a texture handle is only
        /// meaningful on the device that created it.
        /// </summary>
        [NonSerialized]
        internal int m_backbufferTextureForRendering = -1;
        [NonSerialized]
        internal int m_integrationTexture = -1;

        /// <summary>
        /// Resetting the handles to -1 keeps a deserialized layer from disposing or drawing into
        /// textures it does not own, and m_resized set to true makes the next Clear request
        /// rendering.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            m_backbufferTextureForRendering = -1;
            m_integrationTexture = -1;
            m_resized = true;
        }

        #region Construction and disposing
        private void InternalInit()
		{
            // Transparent black is the color Clear fills the offscreen texture with.
            m_clearColorRD = ColorRD.FromArgb(0, 0, 0, 0);

			CreatePalette();
            // rblhk is called after every palette replacement: here, in SetValueRangePalette and
            // on style changes in ChildPropertyChanged.
            m_palette.rblhk();
			CreateTitleItem();
		}
		/// <summary>
		/// Disposes PersistentSeriesRenderingIntensityLayer
		/// </summary>
		/// <param name="disposing">whether disposing</param>
		protected override void Dispose(bool disposing)
        {
            // The palette and title are disposed only on an explicit dispose, but the references
            // are dropped in both cases; base.Dispose then calls HandleDeviceClosing, which this
            // class overrides to free its extra textures as well.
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
		#endregion

		#region Property: ValueRangePalette
        [Description("Gets or sets color palette for value information. This is a dependency property.")]
        public ValueRangePalette ValueRangePalette
		{
			get
			{
				return (ValueRangePalette)GetValue(ValueRangePaletteProperty);
			}
			set
			{
				SetValue(ValueRangePaletteProperty, value);
			}
		}

		public static readonly DependencyProperty ValueRangePaletteProperty = DependencyProperty.Register("ValueRangePalette", typeof(ValueRangePalette), typeof(PersistentSeriesRenderingIntensityLayer), new PropertyMetadata(null, new PropertyChangedCallback(OnValueRangePaletteChanged)));
		internal ValueRangePalette m_palette;
        /// <summary>
        /// The identity check stops re-entry when CreatePalette writes its own new palette back
        /// through SetCurrentValue. A real change installs the palette and invalidates with the
        /// GeometryRenderInfo flag.
        /// </summary>
        internal static void OnValueRangePaletteChanged(DependencyObject owner, DependencyPropertyChangedEventArgs args)
		{
            PersistentSeriesRenderingIntensityLayer view = (PersistentSeriesRenderingIntensityLayer)owner;
			ValueRangePalette newValue = (ValueRangePalette)args.NewValue;
			if (view.m_palette == newValue)
			{
				return;
			}
            view.SetValueRangePalette(newValue);
			view.InvalidateChart((uint)ChangeEventFlagV.GeometryRenderInfo, null);
		}
		/// <summary>
		/// The old palette is disposed only when PaletteHasChanged reports a difference and it has
		/// at least one step, so assigning a palette with the same step objects leaves the old
		/// instance undisposed. A null value makes CreatePalette build the default palette, so
		/// m_palette is never null when rblhk runs.
		/// </summary>
		private void SetValueRangePalette(ValueRangePalette value)
		{
			if (m_palette != null)
            {
                if(PaletteHasChanged(value))
                {
                    if (m_palette.m_listSteps.Count > 0)
                    {
                        m_palette.Dispose();
                    }
                }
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
            m_palette.rblhk();
		}

        /// <summary>
        /// Returns false only when both step lists exist, have equal counts and every pair at the
        /// same index compares equal with the != operator. For example, two 4-step palettes sharing
        /// the same step objects give false, 4 steps against 3 give true, and a null value gives
        /// true. The caller guarantees that m_palette is not null.
        /// </summary>
        private bool PaletteHasChanged(ValueRangePalette value)
        {
            if (value != null && value.m_listSteps != null && m_palette.m_listSteps != null)
            {
                if (m_palette.m_listSteps.Count == value.m_listSteps.Count)
                {
                    for (int i = 0; i < m_palette.m_listSteps.Count; i++)
                    {
                        if (m_palette.m_listSteps[i] != value.m_listSteps[i])
                        {
                            return true;
                        }
                    }
                    return false;
                }
                return true;
            }
            return true;
        }

        #endregion

        #region Property: LegendBoxValueFormat
        [Description("Gets or sets legendBox value format. This is a dependency property.")]
        public string LegendBoxValueFormat
		{
			get
			{
				return (string)GetValue(LegendBoxValueFormatProperty);
			}
			set
			{
				SetValue(LegendBoxValueFormatProperty, value);
			}
		}

		public static readonly DependencyProperty LegendBoxValueFormatProperty = DependencyProperty.Register("LegendBoxValueFormat", typeof(string), typeof(PersistentSeriesRenderingIntensityLayer), new PropertyMetadata("", new PropertyChangedCallback(OnLegendBoxValueFormatChanged)));
		internal string m_strLegendBoxValuesFormat = "auto";
        /// <summary>
        /// This callback and the UnitsText, LegendBoxValueType and ShowTextInLegendBox callbacks
        /// follow one pattern. An unchanged value is ignored; otherwise the internal field is
        /// updated and the chart is invalidated with flag 0.
        /// </summary>
        internal static void OnLegendBoxValueFormatChanged(DependencyObject owner, DependencyPropertyChangedEventArgs args)
		{
            PersistentSeriesRenderingIntensityLayer view = (PersistentSeriesRenderingIntensityLayer)owner;
			string newValue = (string)args.NewValue;
			if (view.m_strLegendBoxValuesFormat == newValue)
			{
				return;
			}
			view.m_strLegendBoxValuesFormat = newValue;
			view.InvalidateChart(0, null);
		}
		#endregion

		#region Property: UnitsText
        [Description("Gets or sets units text. This is a dependency property.")]
        public string UnitsText
		{
			get
			{
				return (string)GetValue(UnitsTextProperty);
			}
			set
			{
				SetValue(UnitsTextProperty, value);
			}
		}

		public static readonly DependencyProperty UnitsTextProperty = DependencyProperty.Register("UnitsText", typeof(string), typeof(PersistentSeriesRenderingIntensityLayer), new PropertyMetadata("Hz", new PropertyChangedCallback(OnUnitsTextChanged)));
		internal string m_strUnitsText = "Hz";
        internal static void OnUnitsTextChanged(DependencyObject owner, DependencyPropertyChangedEventArgs args)
		{
            PersistentSeriesRenderingIntensityLayer view = (PersistentSeriesRenderingIntensityLayer)owner;
			string newValue = (string)args.NewValue;
			if (view.m_strUnitsText == newValue)
			{
				return;
			}
			view.m_strUnitsText = newValue;
			view.InvalidateChart(0, null);
		}
		#endregion

		#region Property: LegendBoxValueType
		[Description("Gets or sets value type: time, numeric or coordinates. Affects legend box value formatting. This is a dependency property.")]
		[DefaultValue(typeof(AxisValueType), "Number")]
        public AxisValueType LegendBoxValueType
		{
			get
			{
				return (AxisValueType)GetValue(LegendBoxValueTypeProperty);
			}
			set
			{
				SetValue(LegendBoxValueTypeProperty, value);
			}
		}

		public static readonly DependencyProperty LegendBoxValueTypeProperty = DependencyProperty.Register("LegendBoxValueType", typeof(AxisValueType), typeof(PersistentSeriesRenderingIntensityLayer), new PropertyMetadata(AxisValueType.Number, new PropertyChangedCallback(OnLegendBoxValueTypeChanged)));
		internal AxisValueType m_valueType = AxisValueType.Number;
        internal static void OnLegendBoxValueTypeChanged(DependencyObject owner, DependencyPropertyChangedEventArgs args)
		{
            PersistentSeriesRenderingIntensityLayer view = (PersistentSeriesRenderingIntensityLayer)owner;
			AxisValueType newValue = (AxisValueType)args.NewValue;
			if (view.m_valueType == newValue)
			{
				return;
			}
			view.m_valueType = newValue;
			view.InvalidateChart(0, null);
		}
		#endregion

		#region Property: Title
        [Description("Gets or sets layer title. This is a dependency property.")]
        public LegendBoxItemTitle Title
		{
			get
			{
				return (LegendBoxItemTitle)GetValue(TitleProperty);
			}
			set
			{
				SetValue(TitleProperty, value);
			}
		}

		public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(LegendBoxItemTitle), typeof(PersistentSeriesRenderingIntensityLayer), new PropertyMetadata(null, new PropertyChangedCallback(OnTitleChanged)));
		internal LegendBoxItemTitle m_titleItem;
        /// <summary>
        /// Unlike the other legend settings, a title change invalidates with the Title flag.
        /// </summary>
        internal static void OnTitleChanged(DependencyObject owner, DependencyPropertyChangedEventArgs args)
		{
            PersistentSeriesRenderingIntensityLayer view = (PersistentSeriesRenderingIntensityLayer)owner;
			LegendBoxItemTitle newValue = (LegendBoxItemTitle)args.NewValue;
			if (view.m_titleItem == newValue)
			{
				return;
			}
			view.SetTitleItem(newValue);
			view.InvalidateChart((uint)ChangeEventFlagV.Title, null);
		}
		/// <summary>
		/// The previous title is disposed only when a different instance replaces it. A null value
		/// is swapped for a fresh default title, so Title never reads back as null.
		/// </summary>
		private void SetTitleItem(LegendBoxItemTitle value)
		{
			if (m_titleItem != null && m_titleItem != value)
			{
				m_titleItem.Dispose();
			}
			m_titleItem = value;
			if (m_titleItem == null)
			{
				// The title item cannot be set to null.
				CreateTitleItem();
				return;
			}
			m_titleItem.SetSubNodeOwners(this);
		}
		#endregion

		#region Property: ShowTextInLegendBox
		[Description("Gets or sets if show text in legend box. This is a dependency property.")]
		public bool ShowTextInLegendBox
		{
			get
			{
				return (bool)GetValue(ShowTextInLegendBoxProperty);
			}
			set
			{
				SetValue(ShowTextInLegendBoxProperty, value);
			}
		}

		public static readonly DependencyProperty ShowTextInLegendBoxProperty = DependencyProperty.Register("ShowTextInLegendBox", typeof(bool), typeof(PersistentSeriesRenderingIntensityLayer), new PropertyMetadata(true, new PropertyChangedCallback(OnShowTextInLegendBoxChanged)));
		internal bool m_bShowTextInLegendBox = true;
        internal static void OnShowTextInLegendBoxChanged(DependencyObject owner, DependencyPropertyChangedEventArgs args)
		{
            PersistentSeriesRenderingIntensityLayer view = (PersistentSeriesRenderingIntensityLayer)owner;
			bool newValue = (bool)args.NewValue;
			if (view.m_bShowTextInLegendBox == newValue)
			{
				return;
			}
			view.m_bShowTextInLegendBox = newValue;
			view.InvalidateChart(0, null);
		}
		#endregion

		#region DEP: NewTraceIntensity
		[Description("Gets or sets new trace intensity. Follows scale defined in ValueRangePalette. This is a dependency property.")]
		public double NewTraceIntensity
		{
			get
			{
				return (double)GetValue(NewTraceIntensityProperty);
			}
			set
			{
				SetValue(NewTraceIntensityProperty, value);
			}
		}

		public static readonly DependencyProperty NewTraceIntensityProperty = ChartNode.RegisterDependencyProperty<double, PersistentSeriesRenderingIntensityLayer>("NewTraceIntensity", 5.0, new PropertyChangedCallback(OnNewTraceIntensityChanged), new ChartNode.CoerceValueDelegate(MakeValidNewTraceIntensity), null);
		internal double m_dNewTraceIntensity = 5.0;
		/// <summary>
		/// The callback only stores the value; unlike the legend properties, it requests no chart
		/// invalidation.
		/// </summary>
		internal static void OnNewTraceIntensityChanged(DependencyObject owner, DependencyPropertyChangedEventArgs args)
		{
            PersistentSeriesRenderingIntensityLayer view = (PersistentSeriesRenderingIntensityLayer)owner;
            Double value = (Double)args.NewValue;
            view.m_dNewTraceIntensity = value;
		}
		/// <summary>
		/// Coercion clamps negatives to zero, with no upper bound: -3 becomes 0, and 7.5 is kept.
		/// </summary>
		internal static object MakeValidNewTraceIntensity(DependencyObject owner, object value)
		{
			double val = (double)value;
			if (val < 0)
            {
                val = 0;

            }
			return val;
		}
		#endregion

		#region DEP: HistoryIntensityFactor
		[Description("Gets or sets current layer data intensity factor. Typically, keep 0.5 to 1.0. This is a dependency property.")]
		public double HistoryIntensityFactor
		{
			get
			{
				return (double)GetValue(HistoryIntensityFactorProperty);
			}
			set
			{
				SetValue(HistoryIntensityFactorProperty, value);
			}
		}

		public static readonly DependencyProperty HistoryIntensityFactorProperty = ChartNode.RegisterDependencyProperty<double, PersistentSeriesRenderingIntensityLayer>("HistoryIntensityFactor", 0.9, new PropertyChangedCallback(OnHistoryIntensityFactorChanged), new ChartNode.CoerceValueDelegate(MakeValidHistoryIntensityFactor), null);
		internal double m_dHistoryIntensityFactor = 0.9;
		internal static void OnHistoryIntensityFactorChanged(DependencyObject owner, DependencyPropertyChangedEventArgs args)
		{
            PersistentSeriesRenderingIntensityLayer view = (PersistentSeriesRenderingIntensityLayer)owner;
            Double value = (Double)args.NewValue;
            view.m_dHistoryIntensityFactor = value;
		}
		/// <summary>
		/// Same clamp as NewTraceIntensity, so a factor of 0 is allowed but -0.2 becomes 0.
		/// </summary>
		internal static object MakeValidHistoryIntensityFactor(DependencyObject owner, object value)
		{
			double val = (double)value;
			if (val < 0)
            {
                val = 0;

            }
			return val;
		}
		#endregion

		#region Rendering and related
		internal new bool m_bUseEncodeEffect = true;
		internal bool m_bUseDecodeEffect = true;
        internal bool m_bUseBeginSceneEndScene = true;

        /// <summary>
        /// Starts true and is set true again after deserialization; while it is true, each Clear
        /// ends by requesting rendering.
        /// </summary>
        [NonSerialized]
        internal bool m_resized = true;

		#endregion

		#region Public methods
		/// <summary>
		/// Clears rendered area with transparent color.
		/// </summary>
		public void Clear()
		{
            // Clear works directly on the rendering engine and does not go through the base clear
            // path that sets m_bClearPending.
            ViewXY ownerView = m_ownerViewXY;
            if (ownerView != null && ownerView.m_chart.IsValidRef(false))
            {
                LightningChart chart = ownerView.m_chart;
                if (chart.m_rd != null)
                {
                    IRenderingEngine rd = chart.m_rd;
                    if (rd.IsValidDevice())
                    {
                        // The current render target is saved so it can be restored once the
                        // offscreen texture is cleared; without that, later chart drawing would
                        // land in this layer's texture.
                        int outerD3DRenderTargetTexture = rd.GetRenderTarget();
                        if (m_iOffscreenTexture < 0)
                        {
                            // The offscreen texture is created lazily at the chart's current
                            // client size the first time a valid device is seen.
                            m_iOffscreenTexture = rd.CreateRenderTargetTexture(chart.m_iClientSizeW, chart.m_iClientSizeH);
                        }

                        rd.SetRenderTarget(0, ref m_iOffscreenTexture, false);
                        rd.Clear(m_clearColorRD, 1.0f, 0);
                        rd.SetRenderTarget(0, ref outerD3DRenderTargetTexture, true);
                    }
                    else
                    {
                        // When the device is not valid, the texture is released so a later Clear
                        // on a valid device creates a fresh one.
                        m_chart.DisposeTexture(ref m_iOffscreenTexture);
                    }
                }

            }

            if (m_resized)
            {
                RequestRendering();
            }
        }
		/// <summary>
		/// Renders series and/or ends existing rendering row if maximum size over persisted.
		/// </summary>
		/// <param name="seriesList">The list of series to be rendered</param>
		/// <returns>PersistentRenderingResult</returns>
		public PersistentRenderingResult RenderSeries(List<PointLineSeriesBase> seriesList)
		{
			// Each series gets its own render pass. The result is the last non-Ok outcome: for
			// results Ok, InvalidXAxis, Ok the method returns InvalidXAxis, and an empty list
			// returns Ok without rendering.
			PersistentRenderingResult ret = PersistentRenderingResult.Ok;
			foreach (PointLineSeriesBase series in seriesList)
			{
				PersistentRenderingResult res = RenderSeries_Internal(new List<PointLineSeriesBase>() { series });
				if (res != PersistentRenderingResult.Ok)
				{
					ret = res;
				}
			}
			return ret;
		}
		#endregion

		#region Construction and disposing
		/// <summary>
		/// Creates color value palette
		/// </summary>
		protected virtual void CreatePalette()
		{
			// Any existing palette is disposed before the default replaces it. The default maps 0
			// to fully transparent, 30 to opaque blue, 60 to yellow and 100 to red, starting from
			// a minimum value of 0.
			if (m_palette != null)
            {
                m_palette.Dispose();
            }
			m_palette = new ValueRangePalette(this);
            m_palette.rblhj();
            m_palette.m_dMinValue = 0;

            m_palette.m_listSteps.Add(new PaletteStep(m_palette, ColorRD.FromArgb(0, 0, 0, 0).ToPlatColor(), 0));
            m_palette.m_listSteps.Add(new PaletteStep(m_palette, ColorRD.FromArgb(255, 0, 0, 255).ToPlatColor(), 30.0));
            m_palette.m_listSteps.Add(new PaletteStep(m_palette, ColorRD.FromArgb(255, 255, 255, 0).ToPlatColor(), 60.0));
            m_palette.m_listSteps.Add(new PaletteStep(m_palette, ColorRD.FromArgb(255, 255, 0, 0).ToPlatColor(), 100.0));
            // Writing back through SetCurrentValue keeps the dependency property in step with
            // m_palette; the change callback sees the same instance and returns at once.
            SetCurrentValue(ValueRangePaletteProperty, m_palette);
            m_palette.SetSubNodeOwners(this);
		}
		/// <summary>
		/// The new title goes through SetCurrentValue for the same reason as the palette, and
		/// OnTitleChanged returns early because the instance already matches.
		/// </summary>
		private void CreateTitleItem()
		{
			m_titleItem = new LegendBoxItemTitle(this);
			SetCurrentValue(TitleProperty, m_titleItem);
        }
        #endregion

        /// <summary>
        /// Frees this layer's extra integration and backbuffer textures after the base releases the
        /// offscreen textures.
        /// </summary>
        internal override void HandleDeviceClosing()
        {
            base.HandleDeviceClosing();
            if (0 <= m_integrationTexture)
            {
                m_chart.DisposeTexture(ref m_integrationTexture);
            }
            if (0 <= m_backbufferTextureForRendering)
            {
                m_chart.DisposeTexture(ref m_backbufferTextureForRendering);
            }
        }

        /// <summary>
        /// Only makes sure a title item exists. It does not call the base implementation and always
        /// returns false.
        /// </summary>
        internal override bool SetSubNodeOwners(IChartNodeInt newOwner)
        {
            if(null == m_titleItem)
            {
                CreateTitleItem();
            }

            return false;
        }

		/// <summary>
		/// A style change from a child makes the palette run rblhk again. Every child change is
		/// then forwarded to the owner view with the GeometryRenderInfo and ViewXYLayout flags
		/// added, and this layer as the source.
		/// </summary>
		internal override void ChildPropertyChanged(object source, object e, uint flags, string position)
		{
            if(0 != (flags&(uint)ChangeEventFlagV.Style))
            {
                m_palette.rblhk();
            }

			flags |= (uint)ChangeEventFlagV.GeometryRenderInfo;
			flags |= (uint)ChangeEventFlagV.ViewXYLayout;

            if(null != m_ownerViewXY)
            {
                m_ownerViewXY.ChildPropertyChanged(this, e, flags, position);
            }
		}
	}
}
