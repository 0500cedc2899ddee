/*
 * A persistent layer that maps trace values to colours through a value-range palette and shows a
 * title in the legend box. The constructor that takes a view and axis registers the layer with
 * that view through the base constructor. It then fixes its settings, builds a default four-step
 * palette, and creates the title. Property changes flow through the OnPropertyChanged override: it
 * refreshes the palette range when flag 4096 is set, adds flags 32 and 64, and forwards the call
 * to the owner view. Clear either clears the clip texture in the engine or releases it, depending
 * on the engine. RenderSeries draws each series on its own through the base RenderSeriesList.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ElvaRo.WPF.Charting.Views.ViewXY;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.TypeConverters;
using ElvaRo.WPF.Charting.Titles;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

namespace ElvaRo.WPF.Charting.Views.ViewXY
{
    /// <summary>
    /// Persistent rendering layer that depicts trace intensity with a value range palette.
    /// </summary>
    [Serializable()]
    public class PersistentSeriesRenderingIntensityLayer : PersistentSeriesRenderingLayerBase
    {
        // Fields that this class reads and writes and that none of its files declared.
        internal int m_renderTargetIntensity;
        internal int rblsy;
        internal bool rblta;

        /// <summary>
        /// Palette built by CreatePalette. SetValueRangePalette recreates it when given null, so
        /// after construction or a set it is not null.
        /// </summary>
        internal ValueRangePalette m_palette;
        /// <summary>
        /// Legend-box title. SetTitle and SetNewParent both replace a null value with a new title.
        /// </summary>
        internal LegendBoxItemTitle m_titleItem;


        /// <summary>
        /// Binary deserialization skips field initializers, so the texture handles are reset to -1
        /// (no texture), and the recreate flag is set to true again.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            
                m_oldIntensityDataClipRect = -1;
                m_oldTexture = -1;
                m_oldRecreateTexture = true;
            
        }

        /// <summary>
        /// A texture handle, or -1 when none exists. Removed disposes it only when the value is 0
        /// or greater.
        /// </summary>
        [NonSerialized]
        internal int m_oldIntensityDataClipRect = -1;
        [NonSerialized]
        internal int m_oldTexture = -1;
        internal bool m_bUseEncodeEffect = true;
        internal bool m_bUseDecodeEffect = true;
        internal bool m_bUseBeginSceneEndScene = true;
        /// <summary>
        /// A composite-format string applied to legend-box values. With "{0:0.0}", the value 12.345
        /// is shown as 12.3.
        /// </summary>
        internal string m_strLegendBoxValuesFormat = "{0:0.0}";
        internal string m_strUnitsText = "";
        internal AxisValueType m_valueType = AxisValueType.Number;
        internal bool m_bShowTextInLegendBox = true;
        /// <summary>
        /// Intensity given to a new trace. It defaults to 5, and its setter turns negative values
        /// into 0.
        /// </summary>
        internal double m_dNewTraceIntensity = 5.0;
        /// <summary>
        /// Factor applied to the intensity already stored in the layer. It defaults to 0.9, and its
        /// setter also turns negative values into 0.
        /// </summary>
        internal double m_dHistoryIntensityFactor = 0.9;
        [NonSerialized]
        internal bool m_oldRecreateTexture = true;

        /// <summary>
        /// This constructor creates no palette or title. Of the two, only the title is supplied
        /// later, by SetNewParent.
        /// </summary>
        public PersistentSeriesRenderingIntensityLayer()
        {
        }

        public PersistentSeriesRenderingIntensityLayer(ViewXY ownerView, AxisX xAxis)
            : base(ownerView, xAxis)
        {
            m_oldIntensityDataClipRect = -1;
            m_oldTexture = -1;
            m_bUseEncodeEffect = true;
            m_bUseDecodeEffect = true;
            m_bUseBeginSceneEndScene = true;
            m_strLegendBoxValuesFormat = "{0:0.0}";
            m_strUnitsText = "";
            m_valueType = AxisValueType.Number;
            m_bShowTextInLegendBox = true;
            m_dNewTraceIntensity = 5.0;
            m_dHistoryIntensityFactor = 0.9;
            m_oldRecreateTexture = true;
            // Runs after the base constructor has registered the layer with the view.
            InitialiseMembers();
        }

        private void InitialiseMembers()
        {
            
                // Create members for new object
                m_color = ColorRD.FromArgb(0, 0, 0, 0);
                // The default palette must exist before its value range can be refreshed on the
                // next line.
                CreatePalette();
                m_palette.EnsureValueRangeIsUpdated();
                InitTitleItem();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Member releases
                
                    if (this.m_palette != null)
                    {
                        this.m_palette.Dispose();
                    }
                    if (this.m_titleItem != null)
                    {
                        this.m_titleItem.Dispose();
                    }
            }

            
                this.m_palette = null;
                this.m_titleItem = null;
            
            base.Dispose(disposing);
        }

        // Will put this member. Will dispose old.
        private void SetValueRangePalette(ValueRangePalette objectMember)
        {
            // delete old?
            if (this.m_palette != null && this.PaletteListIsDifferent(objectMember) && m_palette.m_listSteps.Count > 0)
            {
                // The old palette is disposed only when its step list differs from the new one (or
                // cannot be compared) and it has at least one step.
                this.m_palette.Dispose();
                }
            // Set
            m_palette = objectMember;
            // Put owner
            if (m_palette != null) m_palette.SetNewParent(this);
                else CreatePalette();
            // Whether the palette was assigned or recreated, its value range is refreshed so that
            // it matches the current steps.
            m_palette.EnsureValueRangeIsUpdated();
            }

        /// <summary>
        /// Compares this layer's palette steps with those of objectMember, position by position,
        /// using !=. For example, two lists of four identical step objects return false, while
        /// lists of 4 and 3 steps return true. A null argument or a null list also returns true.
        /// m_palette itself is dereferenced without a check, so callers must make sure it is not
        /// null, as SetValueRangePalette does before calling.
        /// </summary>
        private bool PaletteListIsDifferent(ValueRangePalette objectMember)
        {
            if (objectMember != null && objectMember.m_listSteps != null && m_palette.m_listSteps != null) {
                if (m_palette.m_listSteps.Count == objectMember.m_listSteps.Count) {
                    for (int i = 0; i < m_palette.m_listSteps.Count; i++) {
                        if (m_palette.m_listSteps[i] != objectMember.m_listSteps[i]) {
                            return true;
                        }
                    }
                    return false;
                } else {
                    return true;
                }
            } else {
                return true; // assuming one or the other is different, cause we dont know.
        }
                            }

        // Will put this member. Will dispose old.
        private void SetTitle(LegendBoxItemTitle objectMember)
        {
            // delete old?
            if (this.m_titleItem != null && this.m_titleItem != objectMember)
            {
                // The identity check stops the current title from being disposed when it is
                // assigned again.
                this.m_titleItem.Dispose();
            }
            // Set
            m_titleItem = objectMember;
            // Put owner
            if (m_titleItem == null) InitTitleItem();
            else m_titleItem.SetNewParent(this);
        }


        /// <summary>
        /// Clear. Text out of the view's clip rect will also be cleared.
        /// </summary>
        public void Clear()
        {
            // Does nothing to textures unless an owner view, a valid chart and a rendering engine
            // are all present.
            if (this.m_ownerView != null && global::ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_ownerView.m_Chart, false) && m_ownerView.m_Chart.m_rd != null)
            {
                LightningChart view = this.m_ownerView.m_Chart;
                IRenderingEngine rd = view.m_rd;
                bool engine3D = rd.Flip3DYAxis();
                // The result of Flip3DYAxis chooses the path: true clears the clip texture, false
                // releases it.
                if (engine3D)
                {
                    // The active scene is saved so that it can be restored once the clear is done.
                    int oldRdMode = rd.GetActiveScene();
                    // If no clip rectangle exists yet, one is created at the chart's
                    // data-rectangle size, for example 800 by 600.
                    if (m_oldDataClipRect < 0)
                    {
                        m_oldDataClipRect = rd.CreateRectangle(view.m_iDataRectWidth, view.m_iDataRectHeight);
                    }
                    // The clip texture is made the active target, cleared to m_color, and then the
                    // previous scene is reactivated. If this order changed, the clear would hit
                    // the wrong target.
                    rd.MakeActive(0, ref m_oldDataClipRect, false);
                    rd.ClearTexture(m_color, 1.0f, 0);
                    rd.MakeActive(0, ref oldRdMode, true);
                }
                else
                {
                    // On this path the texture is released instead of cleared.
                    global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(m_Chart, ref m_oldDataClipRect);
                }
            }
            if (this.m_oldRecreateTexture)
            {
                NotifyActiveViewDataChange();
            }
            }

        ///<summary>
        /// Render a new live line to this persistent layer
        /// </summary>
        public PersistentRenderingResult RenderSeries(List<PointLineSeriesBase> seriesList)
        {
            // render a series
            PersistentRenderingResult result = PersistentRenderingResult.Ok;
            // Each series goes through its own RenderSeriesList call. The result is Ok unless a
            // call fails, in which case the last failing result is returned. An empty list returns
            // Ok and draws nothing.
            foreach (PointLineSeriesBase item in seriesList)
            {
                PersistentRenderingResult res = RenderSeriesList(new List<PointLineSeriesBase> { item });
                if (res != PersistentRenderingResult.Ok) result = res;
            }

            return result;
        }

        #region private methods

        /// <summary>
        /// Any previous palette is disposed first. The new palette then gets four steps:
        /// transparent at 0, opaque blue at 30, yellow at 60 and red at 100, with a minimum value
        /// of 0.
        /// </summary>
        protected virtual void CreatePalette()
        {
            if (this.m_palette != null) m_palette.Dispose();
            this.m_palette = new ValueRangePalette(this);
            // Back-references are set up before steps are added, and SetNewParent runs after the
            // list is complete.
            this.m_palette.InitBackrefs();
            m_palette.m_dMinValue = 0;
            m_palette.m_listSteps.Add(
            new PaletteStep(m_palette, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(ColorRD.FromArgb(0, 0, 0, 0)), 0.0));
            m_palette.m_listSteps.Add(
                new PaletteStep(m_palette, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(ColorRD.FromArgb(255, 0, 0, 255)), 30.0));
            m_palette.m_listSteps.Add(
                new PaletteStep(m_palette, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(ColorRD.FromArgb(255, 255, 255, 0)), 60.0));
            m_palette.m_listSteps.Add(
                new PaletteStep(m_palette, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(ColorRD.FromArgb(255, 255, 0, 0)), 100.0));
            m_palette.SetNewParent(this);
        }

        private void InitTitleItem()
        {
            this.m_titleItem = new LegendBoxItemTitle(this);
        }
        #endregion


        /// <summary>
        /// The base class releases the clip texture and the gradient effect first. This layer then
        /// releases its own two texture handles, each only if it is 0 or greater.
        /// </summary>
        internal override void Removed()
        {
            base.Removed();
            if (0 <= m_oldTexture)
            {
                global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(m_Chart, ref m_oldTexture);
            }
            if (0 <= m_oldIntensityDataClipRect)
            {
                global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(m_Chart, ref m_oldIntensityDataClipRect);
                }
        }

        #region internal methods

        /// <summary>
        /// Set subnode owners.
        /// </summary>
        internal override bool SetNewParent(IChartNodeInt owner)
        {
            // Unlike the base class, this override does not call base.SetNewParent. It only makes
            // sure a title exists, and it always reports no change.
            if (this.m_titleItem == null) InitTitleItem();
            return false;
        }

        internal override void OnPropertyChanged(object sender, object source, uint type, string propertyName)
        {
            // Flag 4096 asks for the palette's value range to be refreshed before the change is
            // forwarded.
            if ((type & 4096u) == 4096u) {
                m_palette.EnsureValueRangeIsUpdated();
            }

            // Flags 32 and 64 are added to every forwarded change. For example, type 0 becomes 96,
            // and a title change (16) becomes 112.
            type |= 32u;
            type |= 64u;
            if (this.m_ownerView != null)
            {
                // Without an owner view, the notification is dropped.
                this.m_ownerView.OnPropertyChanged(this, source, type, propertyName);
            }
        }
        #endregion

        #region public properties

        /// <summary>
        /// Color palette for value information.
        /// </summary>
        [Description("Color palette for value information.")]
        public ValueRangePalette ValueRangePalette
        {
            get { return this.m_palette; }
            set
            {
                SetValueRangePalette(value);
                // Sends flag 32. After the override adds its flags, the forwarded type is 96.
                this.OnPropertyChanged(this, this, 32u, "");
            }
        }


        /// <summary>
        /// LegendBox value format.
        /// </summary>
        [Description("LegendBox value format.")]
        public string LegendBoxValueFormat
        {
            get { return this.m_strLegendBoxValuesFormat; }
            set
            {
                this.m_strLegendBoxValuesFormat = value;
                this.OnPropertyChanged(this, this, 0u, "");
            }
        }


        /// <summary>
        /// Units text.
        /// </summary>
        [Description("Units text.")]
        public string UnitsText
        {
            get { return this.m_strUnitsText; }
            set
            {
                this.m_strUnitsText = value;
                this.OnPropertyChanged(this, this, 0u, "");
            }
        }


        /// <summary>
        /// Value type: time, numeric or coordinates. Affects legend box value formatting.
        /// </summary>
        [Description("Value type: time, numeric or coordinates. Affects legend box value formatting.")]
        public AxisValueType LegendBoxValueType
        {
            get { return this.m_valueType; }
            set
            {
                this.m_valueType = value;
                this.OnPropertyChanged(this, this, 0u, "");
            }
        }


        /// <summary>
        /// Layer title.
        /// </summary>
        [Description("Layer title.")]
        public LegendBoxItemTitle Title
        {
            get { return this.m_titleItem; }
            set
            {
                SetTitle(value);
                // Sends flag 16, which reaches the view as 112.
                this.OnPropertyChanged(this, this, 16u, "");
            }
        }


        /// <summary>
        /// Show text in legend box.
        /// </summary>
        [Description("Show text in legend box.")]
        public bool ShowTextInLegendBox
        {
            get { return this.m_bShowTextInLegendBox; }
            set
            {
                this.m_bShowTextInLegendBox = value;
                this.OnPropertyChanged(this, this, 0u, "");
            }
        }


        /// <summary>
        /// New trace intensity.
        /// </summary>
        [Description("New trace intensity.")]
        public double NewTraceIntensity
        {
            get { return this.m_dNewTraceIntensity; }
            set
            {
                // Negative values are clamped to 0, and there is no upper limit. This setter, like
                // HistoryIntensityFactor, raises no property-changed notification.
                if (value < 0.0) value = 0.0;
                this.m_dNewTraceIntensity = value;
            }
        }

        /// <summary>
        /// Current layer data intensity factor.
        /// </summary>
        [Description("Current layer data intensity factor.")]
        public double HistoryIntensityFactor
        {
            get { return this.m_dHistoryIntensityFactor; }
            set
            {
                // The same clamping applies here. For example, -0.5 is stored as 0.
                if (value < 0.0) value = 0.0;
                this.m_dHistoryIntensityFactor = value;
            }
        }

        #endregion
    }

}
