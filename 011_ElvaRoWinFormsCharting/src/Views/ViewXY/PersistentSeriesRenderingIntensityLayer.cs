/*
 * Persistent rendering layer that maps accumulated trace intensity to colors through a value-range
 * palette, with legend box settings for its title, units and value format. On construction it sets
 * a fully transparent clear color, builds a four-step default palette and creates a legend title.
 * The palette and title setters dispose a replaced instance and re-parent the new one. Clear wipes
 * the layer's render-target texture on the chart's rendering engine and refreshes the chart when
 * the pixel array is marked dirty. Property changes get extra bits and are forwarded to the owner
 * view; a flagged palette change first rebuilds the palette's sorted steps.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.Serialization;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
    [Serializable]
    public class PersistentSeriesRenderingIntensityLayer : PersistentSeriesRenderingLayerBase
    {
        internal ValueRangePalette m_palette;
        /// <summary>
        /// Texture handles are not serialized and would load as 0, which looks like a valid index.
        /// They are therefore reset to -1 (no texture), and the pixel array is marked dirty.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            m_iPixelBufferIndexInternal = -1;
            m_iIntensityPixelBufferIndex = -1;
            m_bPixelArrayDirty = true;
        }
        [NonSerialized]
        internal int m_iPixelBufferIndexInternal = -1;
        [NonSerialized] 
        internal int m_iIntensityPixelBufferIndex = -1;
        [NonSerialized] 
        internal bool m_bPixelArrayDirty = true;
        // The chart (LightningChart.HighLowRenderData) clears it around Clear as natpt: m_bAllowViewUpdateOnClear (default true, set true again after
        // deserialization, read by Clear before the view update).
        internal bool natpt { get { return m_bPixelArrayDirty; } set { m_bPixelArrayDirty = value; } }
        internal ElvaRo.WinForms.Charting.Titles.LegendBoxItemTitle m_titleItem = null;
        internal bool m_bUseEncodeEffect=true;
        internal bool m_bUseDecodeEffect = true;
        internal bool m_bUseBeginSceneEndScene = true;
        internal string m_strLegendBoxValuesFormat = "0.0";
        internal string m_strUnitsText = "Units";
        internal AxisValueType m_valueType = AxisValueType.Number;
        internal bool m_bShowTextInLegendBox = true;
        /// <summary>
        /// The property setters clamp negative values to 0 and set no upper limit; for example -2
        /// becomes 0 and 50 stays 50.
        /// </summary>
        internal double m_dNewTraceIntensity = 5.0;
        internal double m_dHistoryIntensityFactor = 0.9;
     
        public PersistentSeriesRenderingIntensityLayer(ViewXY ownerView, ElvaRo.WinForms.Charting.Axes.AxisX xAxis)
            : base(ownerView, xAxis)
        {
            DoConstruct();
        }

        private void DoConstruct()
        {
            // All four ARGB components are 0, so Clear fills the texture with fully transparent
            // black.
            m_sClearColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(0, 0, 0, 0);

            CreatePalette();
            // The sorted and scaled steps are built once from the new palette.
            m_palette.UpdateStepsActual();
            ConstructTitleMember();
        }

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

        /// <summary>
        /// The old palette is disposed only if it has steps and differs from the new one, so
        /// passing the same instance back keeps it alive. Null installs the default palette. The
        /// sorted steps are rebuilt in every case.
        /// </summary>
        private void SetValueRangePalette(ValueRangePalette palette)
        {
            if (m_palette != null && HasChanged(palette) && (m_palette.m_listSteps.Count > 0))
            {
                m_palette.Dispose();
            }
            m_palette = palette;
            if (m_palette != null)
            {
                m_palette.ChangeParentChartNode(this);
            }
            else
            {
                CreatePalette();
            }
            m_palette.UpdateStepsActual();
        }

        /// <summary>
        /// Compares the step lists entry by entry with the != operator. For example, old [a, b]
        /// against new [a, b] gives false, while new [a, c] or [a, b, c] gives true. A null new
        /// palette, or a null step list on either side, also gives true.
        /// </summary>
        bool HasChanged(ValueRangePalette newPalette)
        {
            if (newPalette != null && (newPalette.m_listSteps != null) && (m_palette.m_listSteps != null))
            {
                if (m_palette.m_listSteps.Count == newPalette.m_listSteps.Count)
                {
                    for (int i = 0; i < m_palette.m_listSteps.Count; i++)
                    {
                        if (m_palette.m_listSteps[i] != newPalette.m_listSteps[i])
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

        /// <summary>
        /// A title other than the current one causes the old title to be disposed. Null builds a
        /// new default title; otherwise the new title is re-parented.
        /// </summary>
        private void SetTitle(ElvaRo.WinForms.Charting.Titles.LegendBoxItemTitle legendBoxItemTitle)
        {
            if (m_titleItem != null && m_titleItem != legendBoxItemTitle)
            {
                m_titleItem.Dispose();
            }
            if ((m_titleItem = legendBoxItemTitle) == null) // Reconstruct
            {
                ConstructTitleMember();
            }
            else
            {
                m_titleItem.ChangeParentChartNode(this);
            }
        }

        /// <summary>
        /// Clears layer.
        /// </summary>
        public void Clear()
        {
            // Texture work happens only when the owner view's chart is valid and has a rendering
            // engine. The dirty check at the end runs either way.
            if (m_ownerView_lightningChart != null && ChartExtensions.IsValid(m_ownerView_lightningChart.m_Chart, false) && m_ownerView_lightningChart.m_Chart.m_rd != null)
            {
                LightningChart chart = m_ownerView_lightningChart.m_Chart;
                ElvaRo.RenderingEngine.IRenderingEngine rd = chart.m_rd;
                if (rd.IsValidDevice())
                {
                    // The current render target is saved so that drawing returns to it after the
                    // clear.
                    int oldDestination = rd.GetRenderTarget();
                    // The texture is created on first use, sized with the chart's lmtct and lmtcs
                    // values, and then filled with m_sClearColor.
                    if (m_texture < 0)
                    {
                        m_texture = rd.CreateRenderTargetTexture(chart.lmtct, chart.lmtcs);
                    }
                    rd.SetRenderTarget(0, ref m_texture, false);
                    rd.Clear(m_sClearColor, 1.0f, 0);
                    rd.SetRenderTarget(0, ref oldDestination, true);////set old rendering destination
                }
                else
                {
                    // When the device is not usable, the texture is released through a ref call
                    // instead of being cleared.
                    ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(m_Chart, ref m_texture);
                }
            }
            if (m_bPixelArrayDirty)
            {
                RefreshChart();
            }
        }


        /// <summary>
        /// Renders one series.
        /// </summary>
        /// <param name="seriesList"></param>
        /// <returns></returns>
        public PersistentRenderingResult RenderSeries(List<PointLineSeriesBase> seriesList)
        {
            PersistentRenderingResult prrCombined = PersistentRenderingResult.Ok;
            foreach (PointLineSeriesBase currentSeries in seriesList)
            {
                PersistentRenderingResult prr = RenderSeries(new List<PointLineSeriesBase>() { currentSeries });
                if (prr != PersistentRenderingResult.Ok)
                {
                    prrCombined = prr;
                }
            }
            return prrCombined;
        }

        /// <summary>
        /// Creates palette.
        /// </summary>
        protected virtual void CreatePalette()
        {
            // Any existing palette is disposed first, so calling this again replaces it.
            if (m_palette != null)
            {
                m_palette.Dispose();
            }
            m_palette = new ValueRangePalette(this);
            // The palette's own default steps are dropped, so only the steps below remain.
            m_palette.ResetToDefaultSteps();
            // Default steps: value 0 is transparent, 30 opaque blue, 60 yellow and 100 red, with
            // the minimum at 0.
            m_palette.m_dMinValue = 0.0;
            m_palette.m_listSteps.Add(new PaletteStep(m_palette, ChartExtensions.ToColor(ElvaRo.RenderingDefinitions.ColorRD.FromArgb(0, 0, 0, 0)), 0.0));
            m_palette.m_listSteps.Add(new PaletteStep(m_palette, ChartExtensions.ToColor(ElvaRo.RenderingDefinitions.ColorRD.FromArgb(255 /*alpha*/, 0 /*R*/, 0 /*G*/, 255 /*B*/)), 30.0));
            m_palette.m_listSteps.Add(new PaletteStep(m_palette, ChartExtensions.ToColor(ElvaRo.RenderingDefinitions.ColorRD.FromArgb(255 /*alpha*/, 255 /*R*/, 255 /*G*/, 0 /*B*/)), 60.0));
            m_palette.m_listSteps.Add(new PaletteStep(m_palette, ChartExtensions.ToColor(ElvaRo.RenderingDefinitions.ColorRD.FromArgb(255 /*alpha*/, 255 /*R*/, 0 /*G*/, 0 /*B*/)), 100.0));
            // Called after the steps are added so the finished palette is attached to this layer.
            m_palette.ChangeParentChartNode(this);
        }

        void ConstructTitleMember()
        {
            m_titleItem = new ElvaRo.WinForms.Charting.Titles.LegendBoxItemTitle(this);
        }

        /// <summary>
        /// Releases the base class resources, then the two pixel buffers of this layer; an index of
        /// -1 means no buffer is held.
        /// </summary>
        internal override void DisposeAllResources()
        {
            base.DisposeAllResources();
            if (0 <= m_iIntensityPixelBufferIndex)
            {
                ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(m_Chart, ref m_iIntensityPixelBufferIndex);
            }
            if (0 <= m_iPixelBufferIndexInternal)
            {
                ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(m_Chart, ref m_iPixelBufferIndexInternal);
            }
        }

        /// <summary>
        /// Only restores a missing title and always returns false; the parent argument is not used.
        /// </summary>
        internal override bool ChangeParentChartNode(IChartNodeInt parent)
        {
            if (m_titleItem == null)
            {
                ConstructTitleMember();
            }
            return false;
        }

        /// <summary>
        /// Example: a palette change of type 4096 reaches the owner view as 4192 (4096 | 32 | 64).
        /// The ValueRangePalette setter sends 32 and the Title setter 16, which arrive as 96 and
        /// 112. Nothing is forwarded when there is no owner view.
        /// </summary>
        internal override void ExecPropertyChanged(object targetObject, object sourceObject, uint modificationType, string propertyModified)
        {
            // Bit 4096 marks a palette change: its sorted steps are rebuilt. Bits 32 and 64 are
            // always added before the change is passed on to the owner view.
            if ((modificationType & 4096u) == 4096u)
            {
                m_palette.UpdateStepsActual();
            }
            modificationType |= 32u;
            modificationType |= 64u;
            if (m_ownerView_lightningChart != null)
            {
                m_ownerView_lightningChart.ExecPropertyChanged(this, sourceObject, modificationType, propertyModified);
            }
        }


        /// <summary>
        /// Color palette for value information.
        /// </summary>
        [System.ComponentModel.Description("Color palette for value information.")]
        public ValueRangePalette ValueRangePalette { get { return m_palette; } set { SetValueRangePalette(value); ExecPropertyChanged(this, this, 32u, ""); } }

        /// <summary>
        /// LegendBox value format. 
        /// </summary>
        [System.ComponentModel.Description("LegendBox value format.")]
        public string LegendBoxValueFormat { get { return m_strLegendBoxValuesFormat; } set { m_strLegendBoxValuesFormat = value; ExecPropertyChanged(this, this, 0, ""); } }

        /// <summary>
        /// Units text.
        /// </summary>
        [System.ComponentModel.Description("Units text.")]
        public string UnitsText { get { return m_strUnitsText; } set { m_strUnitsText = value; ExecPropertyChanged(this, this, 0, ""); } }

        /// <summary>
        /// Value type: time, numeric or coordinates. Affects legend box value formatting.
        /// </summary>
        [System.ComponentModel.DefaultValue(typeof(AxisValueType), "Number")]
        [System.ComponentModel.Description("Value type: time, numeric or coordinates. Affects legend box value formatting.")]
        public AxisValueType LegendBoxValueType { get { return m_valueType; } set { m_valueType = value; ExecPropertyChanged(this, this, 0, ""); } }

        /// <summary>
        /// Layer title.
        /// </summary>
        [System.ComponentModel.Description("Layer title.")]
        public ElvaRo.WinForms.Charting.Titles.LegendBoxItemTitle Title { get { return m_titleItem; } set { SetTitle(value); ExecPropertyChanged(this, this, 16u, ""); } }

        /// <summary>
        /// Show text in legend box.
        /// </summary>
        [System.ComponentModel.Description("Show text in legend box.")]
        public bool ShowTextInLegendBox { get { return m_bShowTextInLegendBox; } set { m_bShowTextInLegendBox = value; ExecPropertyChanged(this, this, 0, ""); } }
        /// <summary>
        /// New trace intensity.
        /// </summary>
        [System.ComponentModel.Description("New trace intensity.")]
        public double NewTraceIntensity
        {
            get { return m_dNewTraceIntensity; }
            // Negative values are clamped to 0. Unlike the other properties, this setter raises no
            // change notification.
            set
            {
                if (value < 0.0)
                {
                    value = 0.0;
                }
                m_dNewTraceIntensity = value;
            }
        }

        /// <summary>
        /// Current layer data intensity factor.
        /// </summary>
        [System.ComponentModel.Description("Current layer data intensity factor.")]
        public double HistoryIntensityFactor
        {
            get { return m_dHistoryIntensityFactor; }
            // Same clamp as NewTraceIntensity: -0.1 becomes 0 and 0.9 stays 0.9. No change
            // notification is raised.
            set
            {
                if (value < 0.0)
                {
                    value = 0.0;
                }
                m_dHistoryIntensityFactor = value;
            }
        }
    }
}
