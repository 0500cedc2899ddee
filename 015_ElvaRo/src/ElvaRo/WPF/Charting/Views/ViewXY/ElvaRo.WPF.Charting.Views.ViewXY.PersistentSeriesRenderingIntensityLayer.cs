/*
 * Persistent rendering layer that adds a value range palette and a legend box title to the base
 * class, plus a new-trace intensity and a history intensity factor. Series are drawn through the
 * base rblti one at a time. Clear wipes the layer texture directly on the rendering engine using
 * the stored clear color. Two extra texture handles, rblsy and rblsz, use -1 for none and are
 * released in DisposeWithoutRemoving. Property changes are forwarded to the owning view with bits
 * 32 and 64 added, and bit 4096 makes the palette run rblhk first.
 */
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Titles;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using System.Collections.Generic;
using System.ComponentModel;
using System;

namespace ElvaRo.WPF.Charting.Views.ViewXY
{
    [Serializable]
    public class PersistentSeriesRenderingIntensityLayer : PersistentSeriesRenderingLayerBase
    {
        internal ValueRangePalette m_palette;
        internal LegendBoxItemTitle m_titleItem;
     
        /// <summary>
        /// Texture handles, where -1 means none. They are NonSerialized, so OnDeserialized sets
        /// them back to -1; otherwise the default 0 would pass the 0 &lt;= checks in
        /// DisposeWithoutRemoving as a live texture.
        /// </summary>
        [NonSerialized]
        internal int rblsy = -1;
        [NonSerialized]
        internal int rblsz = -1;
        internal bool m_bUseEncodeEffect = true;
        internal bool m_bUseDecodeEffect = true;
        internal bool m_bUseBeginSceneEndScene = true;
        internal string m_strLegendBoxValuesFormat = "f1";
        internal string m_strUnitsText = "";
        internal AxisValueType m_valueType = AxisValueType.Number;
        internal bool m_bShowTextInLegendBox = true;
        /// <summary>
        /// The setters clamp both intensity values only from below, so any non-negative value is
        /// kept, including factors above 1.
        /// </summary>
        internal double m_dNewTraceIntensity = 5;
        internal double m_dHistoryIntensityFactor = 0.9;
        /// <summary>
        /// When true, Clear ends with rbltj, which refreshes the chart right away.
        /// </summary>
        [NonSerialized]
        internal bool rblta = true;

        /// <summary>
        /// Binary deserialization skips field initializers, so this restores the -1 texture handles
        /// and sets rblta back to true.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized()]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            rblsy = -1;
            rblsz = -1;
            rblta = true;
        }

        public PersistentSeriesRenderingIntensityLayer()
            : base()
        {
            // THIS CONSTRUCTOR IS NEEDED FOR DESERIALIZATION!!
        }
        /// <summary>
        /// By the time this body runs, the base constructor has already added this layer to the
        /// view's persistent layer list. The assignments repeat the field initializers, and
        /// InitializeDefaults then builds the palette and title.
        /// </summary>
        public PersistentSeriesRenderingIntensityLayer(ViewXY ownerView, WPF.Charting.Axes.AxisX xAxis)
            : base(ownerView, xAxis)
        {
            rblsy = -1;
            rblsz = -1;
            m_bUseEncodeEffect = true;
            m_bUseDecodeEffect = true;
            m_bUseBeginSceneEndScene = true;
            m_strLegendBoxValuesFormat = "f1";
            m_strUnitsText = "";
            m_valueType = AxisValueType.Number;
            m_bShowTextInLegendBox = true;
            m_dNewTraceIntensity = 5;
            m_dHistoryIntensityFactor = 0.9;
            rblta = true;
            InitializeDefaults();
        }
        /// <summary>
        /// Sets the clear color rbltf to fully transparent black, then creates the default palette,
        /// runs rblhk on it and creates the title.
        /// </summary>
        private void InitializeDefaults()
        {
            rbltf = ColorRD.FromArgb(0, 0, 0, 0);
            CreatePalette();
            m_palette.rblhk();
            CreateTitle();
        }
        /// <summary>
        /// When disposing, releases the palette and the title. Both fields are cleared in every
        /// case. Textures are handled by the base Dispose through DisposeWithoutRemoving.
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
        /// <summary>
        /// The old palette is disposed only when it has at least one step and PaletteStepsDiffer
        /// reports a difference, so a palette with the same steps, or an empty one, is replaced
        /// without being disposed. A non-null value is reparented to this layer, null builds the
        /// default palette, and rblhk runs on whichever palette ends up stored.
        /// </summary>
        private void SetPalette(ValueRangePalette value)
        {
            if (m_palette != null && PaletteStepsDiffer(value) && m_palette.m_listSteps.Count > 0)
                m_palette.Dispose();
            m_palette = value;
            if (m_palette != null)
                m_palette.SetNewParent(this);
            else
                CreatePalette();
            m_palette.rblhk();
        }
        /// <summary>
        /// Expects m_palette to be non-null, which SetPalette checks first. Returns false only when
        /// both step lists exist, have the same count and match position by position under !=. A
        /// null value or list, or a count mismatch such as 4 steps against 3, returns true.
        /// </summary>
        private bool PaletteStepsDiffer(ValueRangePalette value)
        {
            if (value != null && value.m_listSteps != null && m_palette.m_listSteps != null)
            {
                if (m_palette.m_listSteps.Count == value.m_listSteps.Count)
                {
                    for (int i = 0; i < m_palette.m_listSteps.Count; i++)
                    {
                        if (m_palette.m_listSteps[i] != value.m_listSteps[i])
                            return true;
                    }
                    return false;
                }
                return true;
            }
            return true;
        }
        /// <summary>
        /// Disposes a different old title, then either reparents the new one or creates a fresh
        /// title when null is passed.
        /// </summary>
        private void SetTitle(LegendBoxItemTitle value)
        {
            if (m_titleItem != null && m_titleItem != value)
            {
                m_titleItem.Dispose();
            }
            m_titleItem = value;
            if (m_titleItem == null)
                CreateTitle();
            else
                m_titleItem.SetNewParent(this);
        }

        /// <summary>
        /// Clear all chart data.
        /// </summary>
        public void Clear()
        {
            // Runs only when the view, its chart and the rendering engine can all be reached;
            // otherwise only the optional refresh at the end happens.
            if (rbltd != null && ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(rbltd.m_Chart, false) && rbltd.m_Chart.m_rd != null)
            {
                LightningChart chart = rbltd.m_Chart;
                IRenderingEngine engine = chart.m_rd;
                if (engine.IsValidDevice())
                {
                    // The current render target is saved and restored after the clear, so whatever
                    // was bound before continues on its own target.
                    int oldLayerID = engine.GetRenderTarget();

                    // A missing layer texture is created first at the chart size rbixd by rbixc,
                    // so Clear also works before anything has been drawn.
                    if (rbfbk < 0) rbfbk = engine.CreateRenderTargetTexture(chart.rbixd, chart.rbixc);
                    engine.SetRenderTarget(0, ref rbfbk, false);

                    engine.Clear(rbltf, 1.0f, 0);

                    engine.SetRenderTarget(0, ref oldLayerID, true);
                }
                else { ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(m_Chart, ref rbfbk); }
            }
            if (rblta)
            {
                rbltj();
            }
        }

        /// <summary>
        /// Render series to this persistent layer.
        /// </summary>
        /// <param name="seriesList">Series to be rendered to the layer.</param>
        public PersistentRenderingResult RenderSeries(List<ElvaRo.WPF.Charting.SeriesXY.PointLineSeriesBase> seriesList)
        {
            // Each series goes to rblti in its own one-element list, so series are drawn in the
            // given order regardless of Z-index, and the chart is refreshed after each one. The
            // result is the last non-Ok result, or Ok only if every series returned Ok. An empty
            // list returns Ok without drawing.
            PersistentRenderingResult returnValue = PersistentRenderingResult.Ok;

            foreach (WPF.Charting.SeriesXY.PointLineSeriesBase series in seriesList)
            {
                PersistentRenderingResult seriesResult = rblti(new List<ElvaRo.WPF.Charting.SeriesXY.PointLineSeriesBase> { series });
                if (seriesResult != PersistentRenderingResult.Ok)
                    returnValue = seriesResult;
            }

            return returnValue;
        }

        /// <summary>
        /// Builds the default palette with a minimum value of 0 and four steps: transparent black
        /// at 0, blue at 30, yellow at 60 and red at 100. rblhj is called on the new palette before
        /// the steps are added. Because the method is virtual, a subclass can supply its own
        /// default, and SetPalette uses it when given null.
        /// </summary>
        protected virtual void CreatePalette()
        {
            if (m_palette != null)
            {
                m_palette.Dispose();
            }
            m_palette = new ValueRangePalette(this);
            m_palette.rblhj();
            m_palette.m_dMinValue = 0;
            m_palette.m_listSteps.Add(new PaletteStep(m_palette, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(ColorRD.FromArgb(0, 0, 0, 0)), 0));
            m_palette.m_listSteps.Add(new PaletteStep(m_palette, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(ColorRD.FromArgb(255, 0, 0, 255)), 30));
            m_palette.m_listSteps.Add(new PaletteStep(m_palette, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(ColorRD.FromArgb(255, 255, 255, 0)), 60));
            m_palette.m_listSteps.Add(new PaletteStep(m_palette, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(ColorRD.FromArgb(255, 255, 0, 0)), 100));
            m_palette.SetNewParent(this);
        }

        private void CreateTitle()
        {
            m_titleItem = new LegendBoxItemTitle(this);
        }

        /// <summary>
        /// Releases the base textures first, then this layer's two extra textures, each only if it
        /// holds a valid handle.
        /// </summary>
        internal override void DisposeWithoutRemoving()
        {
            base.DisposeWithoutRemoving();

            if (0 <= rblsz)
            {
                ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(m_Chart, ref rblsz);
            }
            if (0 <= rblsy)
            {
                ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(m_Chart, ref rblsy);
            }
        }

        /// <summary>
        /// Does not call the base method. It only makes sure a title exists, and it always returns
        /// false.
        /// </summary>
        internal override bool SetNewParent(IChartNodeInt owner)
        {
            if (m_titleItem == null)
                CreateTitle();
            return false;
        }
        /// <summary>
        /// Example: level 0 from LegendBoxValueFormat is forwarded as 96 (32 | 64), and the Title
        /// setter's 16 becomes 112. A level with bit 4096 set makes the palette run rblhk first.
        /// Nothing is forwarded when the layer has no view.
        /// </summary>
        internal override void OnPropertyChanged(object sender, object origin, uint referenceLayerLevel, string changedPropertyName)
        {
            if ((referenceLayerLevel & 4096u) == 4096u)
            {
                m_palette.rblhk();
            }
            referenceLayerLevel = referenceLayerLevel | 32u | 64u;
            if (rbltd != null)
            {
                rbltd.OnPropertyChanged(this, origin, referenceLayerLevel, changedPropertyName);
            }
        }

        /// <summary>
        /// Color palette for value information.
        /// </summary>
        [Description("Color palette for value information.")]
        public ValueRangePalette ValueRangePalette
        {
            get { return m_palette; }
            // Passes level 32, so the view receives 96.
            set { SetPalette(value); OnPropertyChanged(this, this, 32u, ""); }
        }

        /// <summary>
        /// LegendBox value format.
        /// </summary>
        [Description("LegendBox value format.")]
        public string LegendBoxValueFormat
        {
            get { return m_strLegendBoxValuesFormat; }
            set { m_strLegendBoxValuesFormat = value; OnPropertyChanged(this, this, 0u, ""); }
        }
        /// <summary>
        /// Units text.
        /// </summary>
        [Description("Units text.")]
        public string UnitsText
        {
            get { return m_strUnitsText; }
            set { m_strUnitsText = value; OnPropertyChanged(this, this, 0u, ""); }
        }
        /// <summary>
        /// Value type: time, numeric or coordinates. Affects legend box value formatting.
        /// </summary>
        [Description("Value type: time, numeric or coordinates. Affects legend box value formatting.")]
        public AxisValueType LegendBoxValueType
        {
            get { return m_valueType; }
            set { m_valueType = value; OnPropertyChanged(this, this, 0u, ""); }
        }

        /// <summary>
        /// Layer title.
        /// </summary>
        [Description("Layer title.")]
        public LegendBoxItemTitle Title
        {
            get { return m_titleItem; }
            set { SetTitle(value); OnPropertyChanged(this, this, 16u, ""); }
        }
        /// <summary>
        /// Show text in legend box.
        /// </summary>
        [Description("Show text in legend box.")]
        public bool ShowTextInLegendBox
        {
            get { return m_bShowTextInLegendBox; }
            set { m_bShowTextInLegendBox = value; OnPropertyChanged(this, this, 0u, ""); }
        }
        /// <summary>
        /// New trace intensity.
        /// </summary>
        [Description("New trace intensity.")]
        public double NewTraceIntensity
        {
            get { return m_dNewTraceIntensity; }
            set
            {
                // Negative values become 0. Unlike the other setters, these two intensity setters
                // send no change notification.
                if (value < 0) value = 0;
                m_dNewTraceIntensity = value;
            }
        }
        /// <summary>
        /// Current layer data intensity factor.
        /// </summary>
        [Description("Current layer data intensity factor.")]
        public double HistoryIntensityFactor
        {
            get { return m_dHistoryIntensityFactor; }
            set
            {
                if (value < 0) value = 0;
                m_dHistoryIntensityFactor = value;
            }
        }
    }
}
