/*
 * Defines map settings nodes, map event data and a small dense-matrix toolkit used for
 * least-squares polynomial fitting. The option classes are ChartNode settings whose setters store
 * a value and then raise OnPropertyChanged. City reads its fields from a BinaryReader in a fixed
 * order and sets its update flag again after deserialization. CityOptions owns a list of
 * PopulationCategory objects: it disposes the old ones before taking a new list and reparents each
 * new one to itself. PolynomialRegression builds a power matrix, forms the normal equations and
 * solves them through Matrix.Solve, which hands the work to a Householder QRDecomposition.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows.Media;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Maps;
using ElvaRo.RenderingDefinitions;
using Color = System.Windows.Media.Color;

namespace ElvaRo.WPF.Charting.Maps
{
    [Serializable]
    public class BingOptions : ChartNode
    {
        #region Fields

        /// <summary>
        /// Backing field for LicenseKey. It is internal, so code in the same assembly can set it
        /// directly without raising a property change.
        /// </summary>
        internal string m_strLicenseKey;

        #endregion

        #region Lifecycle

        public BingOptions() : base() { }
        public BingOptions(TileLayer owner) : base(owner) { }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #endregion

        #region Public properties

        [Description("Map license key.")]
        public string LicenseKey
        {
            get { return m_strLicenseKey; }
            set
            {
                m_strLicenseKey = value;
                // Every assignment raises a change with code 0 and an empty name, even when the
                // key is unchanged.
                OnPropertyChanged(this, this, 0, "");
            }
        }

        #endregion
    }
}

namespace ElvaRo.WPF.Charting.Maps
{
    /// <summary>
    /// A map item for one city loaded from binary map data. Its lon/lat extent collapses to its
    /// single location.
    /// </summary>
    [Serializable,
    Description("City.")]
    public class City : MapItem
    {
        #region Fields

        internal PointDouble m_pointLocation;
        internal uint m_uiPopulation = 0;
        internal string m_strCountry;

        /// <summary>
        /// Not serialized, so the bounds rectangle starts unset on a deserialized city.
        /// </summary>
        [NonSerialized]
        internal RectangleRD m_rectBounds;
        /// <summary>
        /// Field initializers do not run during serialization-based deserialization, so this flag
        /// would come back false without the OnDeserialized handler below.
        /// </summary>
        [NonSerialized]
        internal bool m_bUpdateNeeded = true;

        #endregion

        #region Lifecycle

        public City() : base(null, MapLayer.LayerType.City) { }
        public City(MapLayer owner) : base(owner, MapLayer.LayerType.City) { }
        public City(MapLayer owner, int id) : base(owner, MapLayer.LayerType.City, id) { }

        /// <summary>
        /// Reads one city record in a fixed order: name, country, population as UInt32, X and Y as
        /// 4-byte singles, then a pair count followed by that many key and value strings. The order
        /// must match how the data was written, or every later field is read misaligned.
        /// </summary>
        internal void Read(BinaryReader reader)
        {
            m_strName = reader.ReadString();
            m_strCountry = reader.ReadString();
            m_uiPopulation = reader.ReadUInt32();

            m_pointLocation = new PointDouble();
            // The coordinates are stored as singles and widened to double, so they carry only
            // float precision.
            m_pointLocation.X = reader.ReadSingle();
            m_pointLocation.Y = reader.ReadSingle();

            // A point has no extent, so min and max are equal on each axis. For example, X=24.5
            // and Y=60.1 give LonMin=LonMax=24.5 and LatMin=LatMax=60.1. X is used as longitude
            // and Y as latitude.
            m_dLonMin = m_pointLocation.X;
            m_dLonMax = m_pointLocation.X;
            m_dLatMin = m_pointLocation.Y;
            m_dLatMax = m_pointLocation.Y;

            // A count of zero or less skips the loop and leaves the values empty.
            int iValuesCount = reader.ReadInt32();
            // Cleared first, so values from an earlier Read on the same object do not remain.
            m_dictValues.Clear();

            for (int i = 0; i < iValuesCount; i++)
            {
                string strKey = reader.ReadString();
                string strValue = reader.ReadString();
                m_dictValues.Add(strKey, strValue);
            }
        }

        /// <summary>
        /// Runs after deserialization and marks the city as needing an update, because its
        /// non-serialized state is not restored.
        /// </summary>
        [OnDeserialized()]
        protected void OnDeserialized(StreamingContext context)
        {
            m_bUpdateNeeded = true;
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Read-only. It changes only through Read, which replaces the whole point.
        /// </summary>
        [Description("Location."),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public PointDouble Location { get { return m_pointLocation; } }

        [Description("Population."), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public uint Population { get { return m_uiPopulation; } }

        [Description("Country name."), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string Country { get { return m_strCountry; } }

        #endregion
    }
}

namespace ElvaRo.WPF.Charting.Maps
{
    /// <summary>
    /// Settings for city display: which cities show, the population threshold for a major city, and
    /// a list of population categories that each carry a label font and a marker style.
    /// </summary>
    [Serializable]
    [Description("CityOptions.")]
    public class CityOptions : ChartNode
    {
        #region Fields

        /// <summary>
        /// Off by default, so no cities are requested until ShowCities is set.
        /// </summary>
        internal CityType m_cityType = CityType.Off;
        internal PopulationCategoryList m_listPopulationCategories = null;
        internal uint m_uiMajorCityPopulation = 1000000;

        #endregion

        #region Lifecycle

        /// <summary>
        /// Both constructors build the six default categories, so the list is non-null right after
        /// construction.
        /// </summary>
        public CityOptions() : base()
        {
            CreateDefaultCategories();
        }
        public CityOptions(Map mapData) : base(mapData) 
        {
            CreateDefaultCategories();
        }

        /// <summary>
        /// On disposing, each category is disposed and the list is emptied. The list object itself
        /// is kept.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_listPopulationCategories != null)
                {
                    ClearPopulationCategories();
                }
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Adopts the caller's list as given, without copying it. A null value leaves the node with
        /// no categories. Each non-null item is reparented to this node so that it reports to this
        /// node rather than its old owner.
        /// </summary>
        void SetPopulationCategories(PopulationCategoryList value)
        {
            ClearPopulationCategories();
            m_listPopulationCategories = value;
            if (m_listPopulationCategories != null)
            {
                foreach (PopulationCategory pc in m_listPopulationCategories)
                {
                    if (pc != null)
                    {
                        pc.SetNewParent(this);
                    }
                }
            }            
        }

        /// <summary>
        /// Skips null entries, disposes each remaining category, then empties the list.
        /// </summary>
        void ClearPopulationCategories()
        {
            if (m_listPopulationCategories != null)
            {
                foreach (PopulationCategory pc in m_listPopulationCategories)
                {
                    if (pc != null)
                    {
                        pc.Dispose();
                    }
                }
                m_listPopulationCategories.Clear();
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Builds six categories by index: category i gets arPopulationValue[i], arFontSettings[i]
        /// and arPointStyle[i]. All three arrays must therefore hold iCount entries.
        /// </summary>
        private void CreateDefaultCategories()
        {
            int iCount = 6;
            ClearPopulationCategories();
            m_listPopulationCategories = new PopulationCategoryList();

            global::ElvaRo.RenderingDefinitions.SharedFont[] arFontSettings = new global::ElvaRo.RenderingDefinitions.SharedFont[iCount];
            // Font sizes rise 8, 8, 9, 10, 11, 12 across the categories. Both flags are the same
            // for all six.
            arFontSettings[0] = new global::ElvaRo.RenderingDefinitions.SharedFont("GenericSansSerif", 8f, true, false);
            arFontSettings[1] = new global::ElvaRo.RenderingDefinitions.SharedFont("GenericSansSerif", 8f, true, false);
            arFontSettings[2] = new global::ElvaRo.RenderingDefinitions.SharedFont("GenericSansSerif", 9f, true, false);
            arFontSettings[3] = new global::ElvaRo.RenderingDefinitions.SharedFont("GenericSansSerif", 10f, true, false);
            arFontSettings[4] = new global::ElvaRo.RenderingDefinitions.SharedFont("GenericSansSerif", 11f, true, false);
            arFontSettings[5] = new global::ElvaRo.RenderingDefinitions.SharedFont("GenericSansSerif", 12f, true, false);

            Color color1 = System.Windows.Media.Colors.White;
            Color color2 = System.Windows.Media.Colors.Cyan;
            Color color3 = System.Windows.Media.Colors.Green;
            Color color4 = System.Windows.Media.Colors.Lime;
            Color color5 = System.Windows.Media.Colors.SkyBlue;
            Color color6 = System.Windows.Media.Colors.Red;

            PointShapeStyle[] arPointStyle = new PointShapeStyle[iCount];            
            // Each marker is a rectangle filled with its colour at alpha 200. The alpha-128 colour
            // is built from color1 in every entry. The paired sizes rise 3, 5, 5, 7, 9, 11. Index
            // 4 takes color6 (Red) and index 5 takes color5 (SkyBlue).
            arPointStyle[0] = new PointShapeStyle(null, Shape.Rectangle, Color.FromArgb(200, color1.R, color1.G, color1.B), System.Windows.Media.Colors.Black, System.Windows.Media.Colors.Black,
                Color.FromArgb(128, color1.R, color1.G, color1.B), 3, 3, 0, 45, 1, GradientFillPoint.Edge, Direction.None, null);
            arPointStyle[1] = new PointShapeStyle(null, Shape.Rectangle, Color.FromArgb(200, color2.R, color2.G, color2.B), System.Windows.Media.Colors.Black, System.Windows.Media.Colors.Black,
                Color.FromArgb(128, color1.R, color1.G, color1.B), 5, 5, 0, 45, 1, GradientFillPoint.Edge, Direction.None, null);
            arPointStyle[2] = new PointShapeStyle(null, Shape.Rectangle, Color.FromArgb(200, color3.R, color3.G, color3.B), System.Windows.Media.Colors.Black, System.Windows.Media.Colors.Green,
                Color.FromArgb(128, color1.R, color1.G, color1.B), 5, 5, 0, 45, 1, GradientFillPoint.Edge, Direction.None, null);
            arPointStyle[3] = new PointShapeStyle(null, Shape.Rectangle, Color.FromArgb(200, color4.R, color4.G, color4.B), System.Windows.Media.Colors.Black, System.Windows.Media.Colors.Blue,
                Color.FromArgb(128, color1.R, color1.G, color1.B), 7, 7, 0, 0, 1, GradientFillPoint.Edge, Direction.None, null);
            arPointStyle[4] = new PointShapeStyle(null, Shape.Rectangle, Color.FromArgb(200, color6.R, color6.G, color6.B), System.Windows.Media.Colors.Black, System.Windows.Media.Colors.Orange,
                Color.FromArgb(128, color1.R, color1.G, color1.B), 9, 9, 0, 0, 1, GradientFillPoint.Edge, Direction.None, null);
            arPointStyle[5] = new PointShapeStyle(null, Shape.Rectangle, Color.FromArgb(200, color5.R, color5.G, color5.B), System.Windows.Media.Colors.Black, System.Windows.Media.Colors.Red,
                Color.FromArgb(128, color1.R, color1.G, color1.B), 11, 11, 0, 0, 1, GradientFillPoint.Edge, Direction.None, null);

            // Values ascend. For example, category i=3 gets 500000 with a 10-point font and a
            // size-7 marker.
            uint[] arPopulationValue = new uint[] { 0, 10000, 100000, 500000, 1000000, 10000000 };

            for (int i = 0; i < iCount; i++)
            {
                // Created with this node as its parent, unlike the detached list built by the
                // static factory.
                PopulationCategory pc = new PopulationCategory(this, arPopulationValue[i]);
                pc.m_cityTitle.m_ioCreateFont(arFontSettings[i]);
                // The category's own default style is disposed before it is replaced. The new
                // style is then reparented to the category, because it was built with a null
                // owner.
                if (pc.m_pointStyle != null)
                {
                    pc.m_pointStyle.Dispose();
                }
                pc.m_pointStyle = arPointStyle[i];
                pc.m_pointStyle.SetNewParent(pc);
                m_listPopulationCategories.Add(pc);                
            }            
        }

        /// <summary>
        /// Returns an empty string instead of the type name.
        /// </summary>
        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Reparents this node, then points every non-null category back at this node. The result
        /// is true if the base call or any category reports a change.
        /// </summary>
        internal override bool SetNewParent(IChartNodeInt value)
        {
            bool bSet = base.SetNewParent(value);
            int iCount = m_listPopulationCategories != null ? m_listPopulationCategories.Count : 0;
            for (int i = 0; i < iCount; i++)
            {
                if (m_listPopulationCategories[i] != null)
                {
                    // The |= operator does not short-circuit, so every category is still
                    // reparented after bSet has become true.
                    bSet |= m_listPopulationCategories[i].SetNewParent(this);
                }
            }
            return bSet;
        }

        /// <summary>
        /// Builds a detached list with the same thresholds, sizes and colours as
        /// CreateDefaultCategories, but each category has a null parent. Assigning the list through
        /// PopulationCategories reparents each item to that node. The font name comes from
        /// tawgm.rbqwg(58102) rather than a literal.
        /// </summary>
        public static PopulationCategoryList CreateDefaultPopulationCategories()
        {
            PopulationCategoryList list = new PopulationCategoryList();
            int iCount = 6;
            global::ElvaRo.RenderingDefinitions.SharedFont[] arFontSettings = new global::ElvaRo.RenderingDefinitions.SharedFont[iCount];
            arFontSettings[0] = new global::ElvaRo.RenderingDefinitions.SharedFont(tawgm.rbqwg(58102), 8, true, false);
            arFontSettings[1] = new global::ElvaRo.RenderingDefinitions.SharedFont(tawgm.rbqwg(58102), 8, true, false);
            arFontSettings[2] = new global::ElvaRo.RenderingDefinitions.SharedFont(tawgm.rbqwg(58102), 9, true, false);
            arFontSettings[3] = new global::ElvaRo.RenderingDefinitions.SharedFont(tawgm.rbqwg(58102), 10, true, false);
            arFontSettings[4] = new global::ElvaRo.RenderingDefinitions.SharedFont(tawgm.rbqwg(58102), 11, true, false);
            arFontSettings[5] = new global::ElvaRo.RenderingDefinitions.SharedFont(tawgm.rbqwg(58102), 12, true, false);

            Color color1 = System.Windows.Media.Colors.White;
            Color color2 = System.Windows.Media.Colors.Cyan;
            Color color3 = System.Windows.Media.Colors.Green;
            Color color4 = System.Windows.Media.Colors.Lime;
            Color color5 = System.Windows.Media.Colors.SkyBlue;
            Color color6 = System.Windows.Media.Colors.Red;

            PointShapeStyle[] arPointStyle = new PointShapeStyle[iCount];
            arPointStyle[0] = new PointShapeStyle(null, Shape.Rectangle, Color.FromArgb(200, color1.R, color1.G, color1.B), System.Windows.Media.Colors.Black, System.Windows.Media.Colors.Black,
                Color.FromArgb(128, color1.R, color1.G, color1.B), 3, 3, 0, 45, 1, GradientFillPoint.Edge, Direction.None, null);
            arPointStyle[1] = new PointShapeStyle(null, Shape.Rectangle, Color.FromArgb(200, color2.R, color2.G, color2.B), System.Windows.Media.Colors.Black, System.Windows.Media.Colors.Black,
                Color.FromArgb(128, color1.R, color1.G, color1.B), 5, 5, 0, 45, 1, GradientFillPoint.Edge, Direction.None, null);
            arPointStyle[2] = new PointShapeStyle(null, Shape.Rectangle, Color.FromArgb(200, color3.R, color3.G, color3.B), System.Windows.Media.Colors.Black, System.Windows.Media.Colors.Green,
                Color.FromArgb(128, color1.R, color1.G, color1.B), 5, 5, 0, 45, 1, GradientFillPoint.Edge, Direction.None, null);
            arPointStyle[3] = new PointShapeStyle(null, Shape.Rectangle, Color.FromArgb(200, color4.R, color4.G, color4.B), System.Windows.Media.Colors.Black, System.Windows.Media.Colors.Blue,
                Color.FromArgb(128, color1.R, color1.G, color1.B), 7, 7, 0, 0, 1, GradientFillPoint.Edge, Direction.None, null);
            arPointStyle[4] = new PointShapeStyle(null, Shape.Rectangle, Color.FromArgb(200, color6.R, color6.G, color6.B), System.Windows.Media.Colors.Black, System.Windows.Media.Colors.Orange,
                Color.FromArgb(128, color1.R, color1.G, color1.B), 9, 9, 0, 0, 1, GradientFillPoint.Edge, Direction.None, null);
            arPointStyle[5] = new PointShapeStyle(null, Shape.Rectangle, Color.FromArgb(200, color5.R, color5.G, color5.B), System.Windows.Media.Colors.Black, System.Windows.Media.Colors.Red,
                Color.FromArgb(128, color1.R, color1.G, color1.B), 11, 11, 0, 0, 1, GradientFillPoint.Edge, Direction.None, null);

            uint[] arPopulationValue = new uint[] { 0, 10000, 100000, 500000, 1000000, 10000000 };

            for (int i = 0; i < iCount; i++)
            {
                // A null parent, because the list does not belong to any node yet.
                PopulationCategory pc = new PopulationCategory(null, arPopulationValue[i]);
                pc.m_cityTitle.m_ioCreateFont(arFontSettings[i]);
                if (pc.m_pointStyle != null)
                {
                    pc.m_pointStyle.Dispose();
                }
                pc.m_pointStyle = arPointStyle[i];
                pc.m_pointStyle.SetNewParent(pc);
                list.Add(pc);
            }
            return list;
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Assigning disposes every category in the current list before the new list is adopted.
        /// </summary>
        [Description("Population categories.")]
        public PopulationCategoryList PopulationCategories
        {
            get { return m_listPopulationCategories; }
            set
            {
                SetPopulationCategories(value);
                OnPropertyChanged(this, this, 0, "");
            }
        }

        [Description("Major city population. City is considered major if its population is same or exceeds this value.")]
        public uint MajorCityPopulation
        {
            get { return m_uiMajorCityPopulation; }
            set
            {
                m_uiMajorCityPopulation = value;
                // Raises a change with code 16384, where LicenseKey and PopulationCategories pass
                // 0.
                OnPropertyChanged(this, this, 16384, "");
            }
        }

        [Description("Show cities.")]
        public CityType ShowCities
        {
            get { return m_cityType; }
            set
            {
                m_cityType = value;
                OnPropertyChanged(this, this, 16384, "");
            }
        }

        /// <summary>
        /// Three levels of city display: none, major cities only, or all.
        /// </summary>
        [Description("Cities type.")]
        public enum CityType
        {
            Off,
            Major,
            All
        }

        #endregion
    }
}

namespace ElvaRo.WPF.Charting.Maps
{
    #region Event classes

    public class MapItemActionEventArgs : ChartEventArgs
    {
        #region Public fields

        /// <summary>
        /// Defaults to no item and -1 until the code raising the event fills them in.
        /// </summary>
        public MapItem MapItem = null;
        public int Layer = -1;

        #endregion
    }

    public class MapChangedEventArgs : ChartEventArgs
    {
        #region Public fields

        public string OldMapName = "";
        public string NewMapName = "";

        #endregion
    }
    public class LoadErrorEventArgs : ChartEventArgs
    {
        #region Public fields

        public string ShortError = "";
        public string Description = "";
        public string MapName = "";

        #endregion
    }
    public class ConversionStateChangedEventArgs : ChartEventArgs
    {
        #region Public fields

        /// <summary>
        /// Progress defaults to Done and the counter to 0. Status defaults to null, unlike the
        /// string fields of the other event classes, which start empty.
        /// </summary>
        public MapConverter.ConversionProgress Progress = MapConverter.ConversionProgress.Done;
        public int ConversionCounter = 0;
        public string Status;

        #endregion
    }
    #endregion
}

/// <summary>
/// An evaluation notice label. Its constructor measures a text with the chart, then sets the
/// label's size, text, red colour and font.
/// </summary>
internal class TitleTextItem : global::ElvaRo.WPF.Charting.Nags.Nag
{
    #region Lifecycle

    internal TitleTextItem(LightningChart chart)
        : base()
    {
        // Create Title.
        string s = tawgm.rbqwg(58213);
        global::ElvaRo.RenderingDefinitions.SharedFont fontSettings = DefaultFonts.Create(FontUsage.EvaluationNag);
        // The text is measured with the platform font converted from fontSettings. X of the result
        // gives the width and Y the height.
        ElvaRo.WPF.Charting.PointInt size = chart.MeasureText(s, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatFont(fontSettings, null));
        // The previous size object is disposed before it is replaced.
        if (_label.m_size != null)
        {
            _label.m_size.Dispose();
        }
        _label.m_size = new SizeDoubleXY(size.X, size.Y);
        _label.m_strText = s;

        // Passing both fields by ref keeps the rendering colour and its WPF copy in step.
        ChartTools.SetColorAndUpdateColorWPF(ref _label.m_textStyle.m_color, ColorRD.Red, ref _label.m_textStyle.m_colorUI);
        _label.m_textStyle.m_font = fontSettings;
    }

    /// <summary>
    /// The only extra resource released here is the fill bitmap, if one exists.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Disposing managed resources.
            if (_label.m_fill != null && _label.m_fill.Bitmap != null)
            {
                _label.m_fill.Bitmap.Dispose();
            }
        }

        base.Dispose(disposing);
    }

    #endregion
}

/// <summary>
/// A notice label showing caller-supplied text. It is red when isAlert is true and ARGB(200, 247,
/// 194, 0) otherwise, drawn with a drop shadow over a colour-only fill.
/// </summary>
internal class IndicatorTextItem : global::ElvaRo.WPF.Charting.Nags.Nag
{
    #region Lifecycle

    internal IndicatorTextItem(LightningChart chart, string indicator, bool isAlert)
        : base()
    {
        string strIndicator = indicator;

        global::ElvaRo.RenderingDefinitions.SharedFont fontSettings = DefaultFonts.Create(FontUsage.EvaluationNag);
        if (_label.m_size != null)
        {
            _label.m_size.Dispose();
        }

        _label.m_fill.Style = RectFillStyle.ColorOnly;
        _label.m_textStyle.m_shadow.Style = TextShadowStyle.DropShadow;
        _label.m_textStyle.m_shadow.DropColor = (Color)ColorRD.Black;

        _label.m_strText = strIndicator;
        if (isAlert)
        {
            ChartTools.SetColorAndUpdateColorWPF(ref _label.m_textStyle.m_color, ColorRD.Red, ref _label.m_textStyle.m_colorUI);
        }
        else
        {
            ChartTools.SetColorAndUpdateColorWPF(ref _label.m_textStyle.m_color, ColorRD.FromArgb((byte)(200), (byte)(247), (byte)(194), (byte)(0)), ref _label.m_textStyle.m_colorUI);
        }

        _label.m_textStyle.m_font = fontSettings;
        // m_fontRef is derived after m_font is assigned, so it matches the font used for measuring
        // below.
        _label.m_textStyle.m_fontRef = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatFont(_label.m_textStyle.m_font, null);

        // chart.rbjbe receives the text and font. The Width and Height of the rectangle it returns
        // become the label size.
        RectangleRD size = chart.rbjbe(_label.m_strText, _label.m_textStyle.m_font);
        _label.Size = new SizeDoubleXY(size.Width, size.Height);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Disposing managed resources.
            if (_label.m_fill != null && _label.m_fill.Bitmap != null)
            {
                _label.m_fill.Bitmap.Dispose();
            }
        }

        base.Dispose(disposing);
    }

    #endregion
}

// The matrix and regression helpers of the map overlays; a namespace keeps them from hiding SharpDX.Matrix.
namespace ElvaRo.WPF.Charting.Maps
{
/// <summary>
/// A dense matrix stored as jagged rows, m_values[row][column], and sized on demand.
/// </summary>
internal class Matrix
{
    private double[][] m_values;
    private int m_columnCount; // number of columns
    private int m_rowCount;    // number of rows
    internal double[][] Values
    {
        get { return m_values; }
    }
    internal int ColumnCount
    {
        get { return m_columnCount; }
    }
    internal int RowCount
    {
        get { return m_rowCount; }
    }
    internal Matrix(int rows, int columns)
    {
        m_columnCount = columns;
        m_rowCount = rows;
        m_values = new double[rows][];
        for (int i = 0; i < rows; i++)
        {
            m_values[i] = new double[columns];
        }
    }
    /// <summary>
    /// Wraps the array without copying it, taking the column count from the first row. A null array
    /// leaves a 0-by-0 matrix with null values.
    /// </summary>
    internal Matrix(double[][] values)
    {
        if (values != null)
        {
            m_rowCount = values.Length;
            if (m_rowCount > 0)
            {
                m_columnCount = values[0].Length;
            }
            m_values = values;
        }
    }
    /// <summary>
    /// A deep copy, which lets QRDecomposition change the values in place without touching this
    /// matrix.
    /// </summary>
    internal double[][] CopyValues()
    {
        double[][] doubles = new double[m_rowCount][];
        for (int i = 0; i < m_rowCount; i++)
        {
            doubles[i] = new double[m_columnCount];
            for (int j = 0; j < m_columnCount; j++)
            {
                doubles[i][j] = m_values[i][j];
            }
        }
        return doubles;
    }
    /// <summary>
    /// Reads a flat array in column-major order. For example, {1,2,3,4,5,6} with 2 rows gives the
    /// rows 1,3,5 and 2,4,6. If the length is not a multiple of rows, the constructor returns early
    /// and leaves 0 rows and null values. A row count of 0 throws DivideByZeroException from the
    /// modulo.
    /// </summary>
    internal Matrix(double[] values, int rows)
    {
        int length = values.Length;
        if (length % rows != 0) return;
        m_columnCount = length / rows;
        m_rowCount = rows;
        m_values = new double[m_rowCount][];
        for (int i = 0; i < m_rowCount; i++)
        {
            double[] doubles = new double[m_columnCount];
            for (int j = 0; j < m_columnCount; j++)
            {
                doubles[j] = values[i + j * m_rowCount];
            }
            m_values[i] = doubles;
        }
    }
    /// <summary>
    /// Stores the given array itself, not a copy. It returns false for a null row, an index out of
    /// range, missing storage or a length other than the column count.
    /// </summary>
    internal bool SetRow(double[] row, int index)
    {
        if (row == null) return false;
        int length = row.Length;
        if (index < 0 || index >= m_rowCount || m_values == null || length != m_columnCount) return false;
        m_values[index] = row;
        return true;
    }
    /// <summary>
    /// Returns a new array holding the column, or null when the index is out of range.
    /// </summary>
    internal double[] GetColumn(int column)
    {
        if (column < 0 || column >= m_columnCount) return null;
        double[] doubles = new double[m_rowCount];
        for (int i = 0; i < m_rowCount; i++)
        {
            doubles[i] = m_values[i][column];
        }
        return doubles;
    }
    /// <summary>
    /// Allocates new storage with rows and columns swapped. The source is not changed.
    /// </summary>
    internal static Matrix Transpose(Matrix matrix)
    {
        Matrix a = new Matrix(matrix.m_columnCount, matrix.m_rowCount);
        for (int i = 0; i < matrix.m_rowCount; i++)
        {
            for (int j = 0; j < matrix.m_columnCount; j++)
            {
                a.m_values[j][i] = matrix.m_values[i][j];
            }
        }
        return a;
    }
    /// <summary>
    /// Both bounds are inclusive, so (0, 2, 0, 0) yields a 3-by-1 matrix. An index past the source
    /// ends the copy at that point through the caught exception, and every cell not yet copied
    /// stays zero.
    /// </summary>
    internal Matrix GetSubMatrix(int rowStart, int rowEnd, int columnStart, int columnEnd)
    {
        int wv = rowEnd - rowStart + 1;
        int hv = columnEnd - columnStart + 1;
        double[][] doubles = new double[wv][];
        for (int i = 0; i < wv; i++)
        {
            doubles[i] = new double[hv];
        }
        try
        {
            for (int i = rowStart; i <= rowEnd; i++)
            {
                for (int j = columnStart; j <= columnEnd; j++)
                {
                    doubles[i - rowStart][j - columnStart] = m_values[i][j];
                }
            }
        }
        catch (System.IndexOutOfRangeException)
        {
        }
        return new Matrix(doubles);
    }
    /// <summary>
    /// Returns null when other is null or its row count differs from this column count. Each column
    /// of other is copied into V once and then reused for every row. For example, a 2-by-3 matrix
    /// times a 3-by-1 matrix gives a 2-by-1 result.
    /// </summary>
    internal Matrix Multiply(Matrix other)
    {
        if (other == null) return null;
        if (other.m_rowCount != m_columnCount) return null;
        double[][] elements = new double[m_rowCount][];
        for (int i = 0; i < m_rowCount; i++)
        {
            elements[i] = new double[other.m_columnCount];
        }
        for (int j = 0; j < other.m_columnCount; j++)
        {
            double[] V = new double[m_columnCount];
            for (int i = 0; i < m_columnCount; i++)
            {
                V[i] = other.m_values[i][j];
            }
            for (int i = 0; i < m_rowCount; i++)
            {
                double f = 0;
                for (int k = 0; k < m_columnCount; k++)
                {
                    f += m_values[i][k] * V[k];
                }
                elements[i][j] = f;
            }
        }
        return new Matrix(elements);
    }
    /// <summary>
    /// m1 must not be null, because the call is made on it. A null m2 yields null.
    /// </summary>
    public static Matrix operator *(Matrix m1, Matrix m2)
    {
        return m1.Multiply(m2);
    }
    /// <summary>
    /// Solves this * X = rhs through a fresh QR decomposition. The result is exact for a square
    /// non-singular matrix and a least-squares solution when there are more rows than columns.
    /// </summary>
    internal Matrix Solve(Matrix rhs)
    {
        QRDecomposition qrd = new QRDecomposition(this);
        return qrd.Solve(rhs);
    }
}

/// <summary>
/// Fits y ≈ c0 + c1·x + … + cd·x^d by least squares and evaluates the fitted polynomial.
/// </summary>
internal class PolynomialRegression
{
    double[] m_xValues;
    double[] m_yValues;
    double[] m_coefficients;
    int m_degree;

    internal PolynomialRegression(double[] xValues, double[] yValues, int degree)
    {
        // Every x must have a matching y.
        if (xValues.Length != yValues.Length) throw new IndexOutOfRangeException();
        m_xValues = xValues;
        m_yValues = yValues;
        // m_degree must be set before GetPowers runs below, because it sizes each row.
        m_degree = degree;
        int dim = xValues.Length;
        // One row per sample. Column i holds x raised to the power i.
        Matrix Ab = new Matrix(dim, degree + 1);
        for (int i = 0; i < dim; i++)
        {
            Ab.SetRow(GetPowers(xValues[i]), i);
        }
        Matrix Atr = Matrix.Transpose(Ab);
        // The y values become a dim-by-1 column, since the length equals the row count.
        Matrix yv = new Matrix(yValues, dim);
        // Solves the normal equations (AᵀA)c = Aᵀy, a square system of size degree+1. For example,
        // the points (0,1), (1,3) and (2,5) with degree 1 give AᵀA = [[3,3],[3,5]] and Aᵀy =
        // [9,13], so c = {1, 2}. With fewer than degree+1 distinct x values, the system is
        // singular and the coefficients come out non-finite rather than raising an exception.
        m_coefficients = (Atr * Ab).Solve(Atr * yv).GetColumn(0);
    }

    /// <summary>
    /// Entry i is x^i. Math.Pow(0, 0) is 1, so the constant term holds at x = 0.
    /// </summary>
    private double[] GetPowers(double x)
    {
        double[] ret = new double[m_degree + 1];

        for (int i = 0; i <= m_degree; i++)
        {
            ret[i] = System.Math.Pow(x, i);
        }

        return ret;
    }

    /// <summary>
    /// Sums each power times its coefficient. With c = {1, 2}, Evaluate(3) gives 1 + 2·3 = 7.
    /// </summary>
    internal double Evaluate(double x)
    {
        double[] row = GetPowers(x);
        double sum = 0;
        for (int i = 0, len = row.Length; i < len; i++)
        {
            sum += row[i] * m_coefficients[i];
        }
        return sum;
    }

    internal double[] Evaluate(double[] xValues)
    {
        int trLenLocal = xValues.Length;

        // A new double array starts at zero, so the += below accumulates correctly.
        double[] trOut = new double[trLenLocal];

        for (int i = 0; i < trLenLocal; i++)
        {
            double[] row = GetPowers(xValues[i]);
            for (int j = 0, len = row.Length; j < len; j++)
            {
                trOut[i] += row[j] * m_coefficients[j];
            }
        }
        return trOut;
    }

    internal int Degree { get { return m_degree; } }

    internal double[] Coefficients
    {
        get { return m_coefficients; }
    }

    internal double[] XValues
    {
        get { return m_xValues; }
    }

    internal double[] YValues
    {
        get { return m_yValues; }
    }
}

/// <summary>
/// A Householder QR factorization done in place. On and below the diagonal, m_qr holds the
/// reflection vectors; above the diagonal it holds R. m_rDiagonal keeps R's diagonal separately.
/// </summary>
internal class QRDecomposition
{
    private double[][] m_qr;
    private double[] m_rDiagonal;

    internal QRDecomposition(Matrix matrix)
    {
        // Works on a copy, so the input matrix is not changed. An empty matrix fails at m_qr[0].
        m_qr = matrix.CopyValues();
        int m = m_qr.Length;
        int n = m_qr[0].Length;
        m_rDiagonal = new double[n];
        for (int k = 0; k < n; k++)
        {
            double nrm = 0;
            for (int i = k; i < m; i++)
            {
                // The column norm is built up as sqrt(nrm² + a²). For a column 3, 4 it gives 3,
                // then 5.
                nrm = System.Math.Sqrt(nrm * nrm + m_qr[i][k] * m_qr[i][k]);
            }
            if (nrm != 0)
            {
                // The norm takes the sign of the pivot, so adding 1 to the pivot below adds two
                // values of the same sign and avoids cancellation.
                if (m_qr[k][k] < 0)
                {
                    nrm = -nrm;
                }
                for (int i = k; i < m; i++)
                {
                    // Dividing the column by the norm and adding 1 to the pivot forms the
                    // reflection vector, with v_k = 1 + a_kk / nrm.
                    m_qr[i][k] /= nrm;
                }
                m_qr[k][k] += 1;
                // Applies the reflection to each remaining column: it subtracts the column's
                // projection on v, scaled by v_k.
                for (int j = k + 1; j < n; j++)
                {
                    double s = 0;
                    for (int i = k; i < m; i++)
                    {
                        s += m_qr[i][k] * m_qr[i][j];
                    }
                    s = -s / m_qr[k][k];
                    for (int i = k; i < m; i++)
                    {
                        m_qr[i][j] += s * m_qr[i][k];
                    }
                }
            }
            // R's diagonal entry is -nrm. It is zero when the column is zero from row k down, and
            // Solve later divides by it.
            m_rDiagonal[k] = -nrm;
        }
    }

    /// <summary>
    /// Applies Qᵀ to each right-hand column, then back-substitutes with R. rhs must have as many
    /// rows as the decomposed matrix.
    /// </summary>
    internal Matrix Solve(Matrix rhs)
    {
        int nx = rhs.ColumnCount;
        double[][] elements = rhs.CopyValues();
        int m = m_qr.Length;
        int n = m_qr[0].Length;

        // Repeats the constructor's reflections in the same order, once for each right-hand
        // column.
        for (int k = 0; k < n; k++)
        {
            for (int j = 0; j < nx; j++)
            {
                double s = 0;
                for (int i = k; i < m; i++)
                {
                    s += m_qr[i][k] * elements[i][j];
                }
                s = -s / m_qr[k][k];
                for (int i = k; i < m; i++)
                {
                    elements[i][j] += s * m_qr[i][k];
                }
            }
        }
        // Back substitution from the last row upward. Each row is divided by R's diagonal, and its
        // value is then removed from the rows above through the R entries stored above the
        // diagonal.
        for (int k = n - 1; k >= 0; k--)
        {
            for (int j = 0; j < nx; j++)
            {
                elements[k][j] /= m_rDiagonal[k];
            }
            for (int i = 0; i < k; i++)
            {
                for (int j = 0; j < nx; j++)
                {
                    elements[i][j] -= elements[k][j] * m_qr[i][k];
                }
            }
        }
        // Keeps the first n rows and all nx columns. When there are more rows than columns, the
        // dropped rows hold the residual part of Qᵀ·rhs.
        return new Matrix(elements).GetSubMatrix(0, n - 1, 0, nx - 1);
    }
};
}

namespace ElvaRo.WPF.Charting.Maps
{
    public class TileFetchProgressEventArgs : ChartEventArgs
    {
        #region Public fields

        /// <summary>
        /// Percentage starts at 0 and Cancel at false.
        /// </summary>
        public double Percentage = 0;
        public bool Cancel = false;

        #endregion
    }
    public class TileFetchFailedEventArgs : ChartEventArgs
    {
        #region Public fields

        /// <summary>
        /// Defaults to NotFound until the code raising the event sets the actual status.
        /// </summary>
        public System.Net.HttpStatusCode httpStatusCode = System.Net.HttpStatusCode.NotFound;

        #endregion
    }
    public class TileFormatValueEventArgs : ChartEventArgs
    {
        #region Public fields

        public TileLayer Layer = null;
        /// <summary>
        /// Value starts as NaN and its text form as empty.
        /// </summary>
        public double Value = double.NaN;
        public string ValueAsString = "";

        #endregion
    }
}

/// <summary>
/// Reports a tile together with a ready flag. Both default to not ready and no tile.
/// </summary>
internal class TileStateEventArgs : ChartEventArgs
{
    internal bool IsReady = false;
    internal Tile Tile = null;
}
