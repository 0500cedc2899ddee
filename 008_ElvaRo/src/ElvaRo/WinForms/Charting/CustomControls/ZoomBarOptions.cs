using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting;
using ElvaRo;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System;

namespace ElvaRo.WinForms.Charting.CustomControls
{
/// <summary>
/// This is a customized option class to configure the functionality of ZoomBarPlus embedded chart
/// Here we can select some series to be present on the chart, change some chart properties
/// This class contains a set of subclasses that suit a specifuc type of lightningchart series
/// </summary>
public class ZoomBarOptions
{
    private ActivatedSeries _seriesToUse;
    private int _Zoomlevel = 500;

    //Set the real chart properties manually in the constructor!!!
    private bool _infinteScrolling = true;
    private bool _autoFit = true;
    private bool _showYaxis = true;

    #region events code

    internal event EventHandler<PropertyChangedInOptions> OptionsPropertyChanged;
    protected internal void OnPropertyChanged(PropertyChangedInOptions e)
    {
        // The handler is invoked with a null sender, so subscribers can only tell which option
        // changed from the event args.
        if (OptionsPropertyChanged != null)
            OptionsPropertyChanged(null, e);
    }

    public class PropertyChangedInOptions : EventArgs
    {
        private PropertyToChange _propertyToChange;
        internal PropertyChangedInOptions(PropertyToChange propertyToChange)
        {
            this.PropertyToChange = propertyToChange;
        }

        internal PropertyToChange PropertyToChange { get => _propertyToChange; set => _propertyToChange = value; }
    }

    #endregion

    /// <summary>
    /// Setting the properties through their setters raises OptionsPropertyChanged, but no handler
    /// can be attached yet while the constructor runs.
    /// </summary>
    public ZoomBarOptions()
    {
        // These values replace the defaults from the ActivatedSeries constructor. The line, point
        // and fill flags are set per series type.
        this.SeriesToUse = new ActivatedSeries()
        {
            PointlineSeries = new PointsAndLines() { PointsVisible = false, LineVisible = true },
            AreaSeries = new AreaSeriesBased() { LineVisible = false, PointsVisible = false, FillVisible = true },
            FreeformPointlineSeries = new PointsAndLines() { PointsVisible = false, LineVisible = true },
            HighlowSeries = new AreaSeriesBased() { LineVisible = false, PointsVisible = false, FillVisible = true },

            ChartEventMarkers = true,
            LineCollections = true,
            SampleDataBlockSeries = true,
            SampleDataSeries = true,
            DigitalLineSeries = true,
            StockSeries = true,
            BarSeries = true,
            IntensityGridSeries = true,
            IntensityMeshSeries = true,
            PolygonSeries = true,
            LiteFreeFormLineSeries = true,
            LiteLineSeries = true
            
            
        };
        // Zoomlevel has no change notification, unlike the other options.
        this.Zoomlevel = 500;
        this.AutoFitForAllData = true;
        this.AutoScaleForDataAdding = false;
        this.ShowYaxis = true;
    }

    public ActivatedSeries SeriesToUse
    {
        get { return _seriesToUse; }
        set { this._seriesToUse = value; }
    }

    public int Zoomlevel { get => _Zoomlevel; set => _Zoomlevel = value; }

    public bool AutoFitForAllData { get => _autoFit; set { _autoFit = value; this.OnPropertyChanged(new PropertyChangedInOptions(PropertyToChange.AutoFit)); } }


    /// <summary>
    /// This setter reports AutoFit as the changed property, the same as AutoFitForAllData.
    /// </summary>
    public bool AutoScaleForDataAdding { get => _infinteScrolling; set { _infinteScrolling = value; this.OnPropertyChanged(new PropertyChangedInOptions(PropertyToChange.AutoFit)); } }

    internal bool ShowYaxis { get => _showYaxis; set { _showYaxis = value; this.OnPropertyChanged(new PropertyChangedInOptions(PropertyToChange.ShowYAxisRange)); } }

    /// <summary>
    /// This is a collection of those series that can be selected to activated into the custom pre-build chart
    /// </summary>
    public class ActivatedSeries
    {
        /// <summary>
        /// This property contains selected series to activate
        /// </summary>
        public PointsAndLines PointlineSeries;
        public PointsAndLines FreeformPointlineSeries;
        public AreaSeriesBased AreaSeries;
        public AreaSeriesBased HighlowSeries;
        public bool ChartEventMarkers;
        public bool LineCollections;
        public bool SampleDataBlockSeries;
        public bool SampleDataSeries;
        public bool DigitalLineSeries;
        public bool StockSeries;
        public bool BarSeries;
        public bool IntensityGridSeries;
        public bool IntensityMeshSeries;
        public bool PolygonSeries;
        public bool LiteLineSeries;
        public bool LiteFreeFormLineSeries;
        /// <summary>
        /// A default constructor for ActivatedSeries
        /// </summary>
        public ActivatedSeries()
        {

            this.PointlineSeries = new PointsAndLines();
            this.FreeformPointlineSeries = new PointsAndLines();
            this.AreaSeries = new AreaSeriesBased();
            this.HighlowSeries = new AreaSeriesBased();
            this.ChartEventMarkers = true;
            this.LineCollections = true;
            this.SampleDataBlockSeries = true;
            this.SampleDataSeries = true;
            this.DigitalLineSeries = true;
            this.StockSeries = true;
            this.BarSeries = true;
            this.IntensityGridSeries = true;
            this.IntensityMeshSeries = true;
            this.PolygonSeries = true;
            this.LiteLineSeries = true;
            this.LiteFreeFormLineSeries = true;
        }



    }

    public class PointsAndLines
    {
        private bool _lines;
        private bool _points;

        #region events code

        internal event EventHandler<PropertyChangedInOptions> OptionsPropertyChanged;
        protected internal void OnPropertyChanged(PropertyChangedInOptions e)
        {
            if (OptionsPropertyChanged != null)
                OptionsPropertyChanged(null, e);
        }

        public class PropertyChangedInOptions : EventArgs
        {
            private PropertyToChange _propertyToChange;
            internal PropertyChangedInOptions(PropertyToChange propertyToChange)
            {
                this.PropertyToChange = propertyToChange;
            }

            internal PropertyToChange PropertyToChange { get => _propertyToChange; set => _propertyToChange = value; }
        }

        #endregion
        public PointsAndLines()
        {
            this.LineVisible = true;
            this.PointsVisible = false;
        }
        public bool LineVisible
        {

            get
            {
                return _lines;

            }
            set
            {
                _lines = value;
                OnPropertyChanged(new PropertyChangedInOptions(PropertyToChange.Lines));
            }
        }
        public bool PointsVisible
        {
            get
            {
                return _points;
            }
            set
            {
                _points = value;
                OnPropertyChanged(new PropertyChangedInOptions(PropertyToChange.Points));

            }
        }
    }

    public class AreaSeriesBased
    {
        private bool _line;
        private bool _points;
        private bool _fill;

        #region events code

        internal event EventHandler<PropertyChangedInOptions> OptionsPropertyChanged;
        protected internal void OnPropertyChanged(PropertyChangedInOptions e)
        {
            if (OptionsPropertyChanged != null)
                OptionsPropertyChanged(null, e);
        }

        public class PropertyChangedInOptions : EventArgs
        {
            private PropertyToChange _propertyToChange;
            internal PropertyChangedInOptions(PropertyToChange propertyToChange)
            {
                this.PropertyToChange = propertyToChange;
            }

            internal PropertyToChange PropertyToChange { get => _propertyToChange; set => _propertyToChange = value; }
        }

        #endregion

        /// <summary>
        /// The area-type defaults show only the fill: no line and no points.
        /// </summary>
        public AreaSeriesBased()
        {
            //default constructor
            this.LineVisible = false;
            this.PointsVisible = false;
            this.FillVisible = true;
        }
        public bool LineVisible
        {

            get
            {
                return _line;
            }
            set
            {
                _line = value;
                OnPropertyChanged(new PropertyChangedInOptions(PropertyToChange.Lines));

            }
        }
        public bool PointsVisible
        {
            get
            {
                return _points;
            }
            set
            {
                _points = value;
                OnPropertyChanged(new PropertyChangedInOptions(PropertyToChange.Points));

            }
        }
        public bool FillVisible
        {
            get
            {
                return _fill;
            }
            set
            {
                _fill = value;
                OnPropertyChanged(new PropertyChangedInOptions(PropertyToChange.Fill));

            }
        }

    }

}
}
