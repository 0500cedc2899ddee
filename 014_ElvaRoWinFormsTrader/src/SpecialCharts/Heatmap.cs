/*
 * Draws a two-dimensional array of intensity values as a colored density map over a chosen X/Y
 * rectangle on a trading chart's XY view, using an intensity grid series plus a hidden band that
 * carries the title and the palette's end colors. ConstructObjects(TradingChart) must run first:
 * it stores the owner and view and creates both series. Until then SetSize, SetPalette and AddData
 * return without effect, and the property setters only store their values. After construction the
 * setters push each change into the grid through beginInvokeOnMainThread, which wraps it in the
 * owner's BeginUpdate/EndUpdate pair.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using ElvaRo.WinForms.Charting;

using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Views.ViewXY;

namespace ElvaRo.WinForms.Trader.SpecialCharts
{
    /// <summary>
    /// Provides a two-dimensional density graph, which is used to illustrate a three-dimensional surface.
    /// </summary>
    [Serializable]
    public class Heatmap : VisualObject
    {
        private const string DefaultHeatmapTitle = "Heatmap";

        /// <summary>
        /// Set only by ConstructObjects(TradingChart); while it is null, SetSize, SetPalette and
        /// AddData return early.
        /// </summary>
        internal TradingChart _owner = null;
        internal ViewXY _view;
        internal bool _objectsConstructed = false;

        /// <summary>
        /// The drawn grid, null before construction and after Dispose; the property setters check
        /// it before touching the chart.
        /// </summary>
        internal IntensityGridSeries _heatmap;
        /// <summary>
        /// Band that stays hidden and stands in for the heatmap through its title and fill colors,
        /// since the grid itself is kept out of the legend box.
        /// </summary>
        internal Band _legendSeries;
        
        internal string _title = DefaultHeatmapTitle;
        /// <summary>
        /// Defaults describe a 10 by 10 rectangle from the origin; ConstructObjects does not pass
        /// them to the grid, only SetSize or a coordinate setter does.
        /// </summary>
        internal double _startX = 0, _startY = 0, _endX = 10, _endY = 10;
        internal bool _interpolation = true;
        internal bool _limitYToStackSegment = false;
        
        /// <summary>
        /// Builds both series on the view's first X and Y axes and registers them with the view; it
        /// needs _view already set, so it is reached through the overload that takes the owner.
        /// </summary>
        void ConstructObjects()
        {
            _heatmap = new IntensityGridSeries(_view, _view.XAxes[0], _view.YAxes[0]);
            _heatmap.Tag = this;
            // No user interaction, no legend entry, no contour lines and no wireframe, so only the
            // colored cells are drawn.
            _heatmap.AllowUserInteraction = false;
            _heatmap.ShowInLegendBox = false;
            _heatmap.ContourLineType = ContourLineTypeXY.None;
            _heatmap.WireframeType = SurfaceWireframeType.None;
            // Read from the stored Interpolation value, so a value set before construction still
            // takes effect here.
            _heatmap.ValueRangePalette.Type = Interpolation ? PaletteType.Gradient : PaletteType.Uniform;
            
            _heatmap.LimitYToStackSegment = LimitYToStackSegment;
            _view.IntensityGridSeries.Add(_heatmap);

            _legendSeries = new Band(_view, _view.XAxes[0], _view.YAxes[0]);
            _legendSeries.Tag = this;
            _legendSeries.Title.Text = Title;
            // Opaque red fill and blue gradient until SetPalette replaces them with the palette's
            // last and first colors.
            _legendSeries.Fill.Color = Color.FromArgb(255, 255, 0, 0);
            _legendSeries.Fill.GradientColor = Color.FromArgb(255, 0, 0, 255);
            // Never made visible in this code; the band is used only for its title and colors.
            _legendSeries.Visible = false;
            _view.Bands.Add(_legendSeries);

            // From here on, beginInvokeOnMainThread runs the actions the property setters pass to
            // it.
            _objectsConstructed = true;
        }

        /// <summary>
        /// Entry point from the owning chart; the view is taken from the owner's XY view before the
        /// series are built on it.
        /// </summary>
        internal void ConstructObjects(TradingChart pOwner)
        {
            _owner = pOwner;
            _view = pOwner._viewXY;

            ConstructObjects();
        }
        /// <summary>
        /// Removes each series from the view before disposing it and nulls the field, so a second
        /// call finds nothing to remove and the setters stop touching the grid.
        /// </summary>
        internal void Dispose()
        {
            if(_heatmap != null)
            {
                _view.IntensityGridSeries.Remove(_heatmap);
                _heatmap.Dispose();
                _heatmap = null;
            }

            if(_legendSeries != null)
            {
                _view.Bands.Remove(_legendSeries);
                _legendSeries.Dispose();
                _legendSeries = null;
            }
        }

        /// <summary>
        /// Runs the action at once on the calling thread, inside the owner's BeginUpdate/EndUpdate.
        /// The action is skipped until construction has finished, but the update pair still runs
        /// whenever an owner exists.
        /// </summary>
        internal void beginInvokeOnMainThread(Action pAction)
        {
            bool updateRun = _owner != null;
            if (updateRun) _owner.BeginUpdate();
            if (_objectsConstructed)
                pAction();
            if (updateRun) _owner.EndUpdate();
        }

        /// <summary>
        /// Reports segment 0 whatever series is passed.
        /// </summary>
        internal int GetSegmentIndex(SeriesBaseXY pSeries = null)
        {
            return 0;
        }
        /// <summary>
        /// Returns the heatmap title for any series.
        /// </summary>
        internal string GetSegmentTitle(SeriesBaseXY pSeries)
        {
            return Title;
        }

        /// <summary>
        /// Sets the size of the heatmap on the chart.
        /// </summary>
        public void SetSize(double startX, double startY, double endX, double endY)
        {
            // Before construction the whole call is ignored, so the stored coordinates are not
            // updated either.
            if (_owner == null)
                return;

            _startX = startX;
            _startY = startY;
            _endX = endX;
            _endY = endY;

            // The argument order here is X start, X end, Y start, Y end, unlike this method's
            // parameters; SetSize(0, 95, 50, 105) spans X 0 to 50 and Y 95 to 105.
            _heatmap.SetRangesXY(startX, endX, startY, endY);
        }
        /// <summary>
        /// Sets the color palette of the heatmap.
        /// </summary>
        public void SetPalette(Color[] colors, double[] values)
        {
            // Colors and values are paired by index; arrays of different lengths are ignored and
            // nothing changes.
            if (_owner == null || colors.Length != values.Length)
                return;

            _owner.BeginUpdate();

            // Old steps are cleared so the palette holds only the given pairs; colors {Blue,
            // Yellow, Red} with values {0, 50, 100} give three steps.
            _heatmap.ValueRangePalette.Steps.Clear();

            for (int i = 0; i < colors.Length; i++)
                _heatmap.ValueRangePalette.Steps.Add(new PaletteStep(_heatmap.ValueRangePalette, colors[i], values[i]));

            // The legend band takes the last color as its fill and the first as its gradient; for
            // the example above that is Red and Blue.
            _legendSeries.Fill.Color = colors[colors.Length - 1];
            _legendSeries.Fill.GradientColor = colors[0];

            _owner.EndUpdate();
        }
        /// <summary>
        /// Adds a data set into the heatmap.
        /// </summary>
        /// <param name="data">The data set (has to be a two-dimensional array)</param>
        public void AddData(IntensityPoint[,] data)
        {
            if (_owner == null)
                return;

            // Sizes the grid from the array's first and second dimensions before assigning it, so
            // a 200 by 50 array gives a 200 by 50 grid.
            _heatmap.SetSize(data.GetLength(0), data.GetLength(1));
            _heatmap.Data = data;
            _heatmap.InvalidateData();
        }

        #region Properties
        [Description("Title shown in the data cursor box."),
        DefaultValue(DefaultHeatmapTitle)]
        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
                // The title is stored even before construction, and ConstructObjects later copies
                // it to the band; the grid's own title is written only here.
                if(_heatmap != null && _legendSeries != null)
                {
                    _heatmap.Title.Text = value;
                    _legendSeries.Title.Text = value;
                }
            }
        }
        /// <summary>
        /// Gets or sets the start X-position of the heatmap.
        /// The X-axis values are indexed, meaning that the first data point has X-value of 0, the second has 1 etc.
        /// </summary>
        [Description("Gets or sets the start X-position of the heatmap. " +
                     "The X-axis values are indexed, meaning that the first data point has X-value of 0, the second has 1 etc."),
        DefaultValue(typeof(double), "0")]
        public double StartX
        {
            get
            {
                return _startX;
            }
            set
            {
                _startX = value;

                // Passes the new value together with the other three stored coordinates, so only
                // this edge of the rectangle moves; the same pattern holds for StartY, EndX and
                // EndY.
                if (_heatmap != null)
                    beginInvokeOnMainThread(() => SetSize(value, StartY, EndX, EndY));
            }
        }
        /// <summary>
        /// Gets or sets the start Y-position (price value) of the heatmap.
        /// </summary>
        [Description("Gets or sets the start Y-position (price value) of the heatmap."),
        DefaultValue(typeof(double), "0")]
        public double StartY
        {
            get
            {
                return _startY;
            }
            set
            {
                _startY = value;

                if (_heatmap != null)
                    beginInvokeOnMainThread(() => SetSize(StartX, value, EndX, EndY));
            }
        }
        /// <summary>
        /// Gets or sets the end X-position of the heatmap.
        /// The X-axis values are indexed, meaning that the first data point has X-value of 0, the second has 1 etc.
        /// </summary>
        [Description("Gets or sets the end X-position of the heatmap. " +
                     "The X-axis values are indexed, meaning that the first data point has X-value of 0, the second has 1 etc."),
        DefaultValue(typeof(double), "10")]
        public double EndX
        {
            get
            {
                return _endX;
            }
            set
            {
                _endX = value;

                if (_heatmap != null)
                    beginInvokeOnMainThread(() => SetSize(StartX, StartY, value, EndY));
            }
        }
        /// <summary>
        /// Gets or sets the end Y-position (price value) of the heatmap.
        /// </summary>
        [Description("Gets or sets the end Y-position (price value) of the heatmap."),
        DefaultValue(typeof(double), "10")]
        public double EndY
        {
            get
            {
                return _endY;
            }
            set
            {
                _endY = value;

                if (_heatmap != null)
                    beginInvokeOnMainThread(() => SetSize(StartX, StartY, EndX, value));
            }
        }        
        /// <summary>
        /// Enables or disables the interpolation of the heatmap.
        /// </summary>
        [Description("Enables or disables the interpolation of the heatmap."),
        DefaultValue(true)]
        public bool Interpolation
        {
            get
            {
                return _interpolation;
            }
            set
            {
                _interpolation = value;

                if (_heatmap != null)
                    beginInvokeOnMainThread(() => _heatmap.ValueRangePalette.Type = value ? PaletteType.Gradient : PaletteType.Uniform);
            }
        }
        /// <summary>
        /// Heatmap is clipped outside the main segment, and not shown on segment indicators.
        /// </summary>
        [Description("Heatmap is clipped outside the main segment, and not shown on segment indicators."),
        DefaultValue(false)]
        public bool LimitYToStackSegment
        {
            get
            {
                return _limitYToStackSegment;
            }
            set
            {
                _limitYToStackSegment = value;

                if (_heatmap != null)
                    beginInvokeOnMainThread(() => _heatmap.LimitYToStackSegment = value);
            }
        }
        #endregion
    }
}
