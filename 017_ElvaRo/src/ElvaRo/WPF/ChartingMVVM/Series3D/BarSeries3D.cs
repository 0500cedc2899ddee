/*
 * Holds an array of 3D bar values and turns it into per-bar meshes, titles and value labels for a
 * 3D view, and hit-tests those bars for mouse and data-cursor queries. Each dependency property
 * callback copies its new setting into a private field, releases cached draw data with
 * FreeDrawData and calls mtvhe so the chart redraws. AddValues appends into a growable array in
 * which only the first m_iActualPointCount slots are filled. mtyqa rebuilds the muatn list of
 * jjkvr draw items and uses CalculateBarPosition to place each bar for the view's grouping mode.
 * mtyxx and the data cursor search that same list, so they only see bars from the latest rebuild.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;
using System.Windows;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.DataCursor;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.Views.View3D;

namespace ElvaRo.WPF.ChartingMVVM.Series3D
{
  /// <summary>
  /// 3D Bar series.
  /// </summary>
  [Serializable]
  [Description("3D Bar series.")]
  public class BarSeries3D : SeriesBase3D, IDataCursor<PointDouble3D>
  {
    /// <summary>
    /// Draw items produced by mtyqa: one Bar item per non-null value, plus Title and Value items
    /// when those are visible. The field is not serialized, so OnDeserialized recreates the list.
    /// </summary>
    [NonSerialized] internal List<global::jjkvr> muatn;
    [Description("Gets or sets values array. This is a dependency property.")]
    public BarSeriesValue3D[] Values
    {
      get
      {
        return (BarSeriesValue3D[])GetValue(ValuesProperty);
      }
      set
      {
        SetValue(ValuesProperty, value);
      }
    }

    /// <summary>
    /// Setting Values replaces the whole array. OnValuesChanged then treats every slot of the new
    /// array as filled, so ValueCount becomes its Length.
    /// </summary>
    public static readonly DependencyProperty ValuesProperty = DependencyProperty.Register(global::jjkxj.mudtt(60909), typeof(BarSeriesValue3D[]), typeof(BarSeries3D), new PropertyMetadata(null, new PropertyChangedCallback(OnValuesChanged)));

    internal static void OnValuesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      BarSeries3D series = (BarSeries3D)d;
      BarSeriesValue3D[] values = (BarSeriesValue3D[])e.NewValue;
      // The comparison is by reference. AddValues relies on this: it stores its array in m_aValues
      // before calling SetCurrentValue, so this block is skipped and the filled count is not reset
      // to the grown array's length.
      if (series.m_aValues != values)
      {
        series.m_aValues = values;
        if (series.m_aValues != null)
        {
          // For example, assigning a five-element array gives a count of 5 even if some elements
          // are null. The drawing loop and the getters skip null entries.
          series.m_iActualPointCount = series.m_aValues.Length;
        }
        else
        {
          series.m_iActualPointCount = 0;
        }
        // ValueCount has no public setter, so this class keeps it in step with m_iActualPointCount
        // through SetCurrentValue.
        series.SetCurrentValue(BarSeries3D.ValueCountProperty, series.m_iActualPointCount);
        // Meshes built for the old values are released before the redraw request.
        series.FreeDrawData();
        series.mtvhe(0u, null);
      }
    }

    [Description("Gets value count stored in the Values array. This is a dependency property.")]
    public int ValueCount
    {
      get
      {
        return (int)GetValue(ValueCountProperty);
      }
    }

    /// <summary>
    /// Nothing reacts to ValueCount changes. The property only mirrors the filled count for readers
    /// and bindings.
    /// </summary>
    internal static void OnValueCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
    }

    public static readonly DependencyProperty ValueCountProperty = DependencyProperty.Register(global::jjkxj.mudtt(60900), typeof(int), typeof(BarSeries3D), new PropertyMetadata(0, new PropertyChangedCallback(OnValueCountChanged)));

    [Description("Gets or sets series value text display properties. This is a dependency property.")]
    public ValueTitle3DBar ValueLabelSettings
    {
      get
      {
        return (ValueTitle3DBar)GetValue(ValueLabelSettingsProperty);
      }
      set
      {
        SetValue(ValueLabelSettingsProperty, value);
      }
    }

    public static readonly DependencyProperty ValueLabelSettingsProperty = DependencyProperty.Register(global::jjkxj.mudtt(60927), typeof(ValueTitle3DBar), typeof(BarSeries3D), new PropertyMetadata(null, new PropertyChangedCallback(OnValueLabelSettingsChanged)));

    internal static void OnValueLabelSettingsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      BarSeries3D series = (BarSeries3D)d;
      ValueTitle3DBar valueTitle3DBar = (ValueTitle3DBar)e.NewValue;
      // Reference comparison. When CreateValueLabelStyle pushes its freshly built style through
      // SetCurrentValue, the field already holds that instance, so this block is skipped and
      // nothing is disposed or rebuilt.
      if (series.m_valueLabelStyle != valueTitle3DBar)
      {
        // SetValueLabelStyle disposes the previous style, and builds a default one when the new
        // value is null.
        series.SetValueLabelStyle(valueTitle3DBar);
        series.mtvhe(0u, null);
      }
    }

    [Description("Gets or sets series title. This is a dependency property.")]
    public SeriesTitle3DBar Title
    {
      get
      {
        return (SeriesTitle3DBar)GetValue(TitleProperty);
      }
      set
      {
        SetValue(TitleProperty, value);
      }
    }

    public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(global::jjkxj.mudtt(60866), typeof(SeriesTitle3DBar), typeof(BarSeries3D), new PropertyMetadata(null, new PropertyChangedCallback(OnTitleChanged)));

    internal static void OnTitleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      BarSeries3D series = (BarSeries3D)d;
      SeriesTitle3DBar seriesTitle3DBar = (SeriesTitle3DBar)e.NewValue;
      // As with the value label style, CreateTitle assigns m_title before calling SetCurrentValue,
      // so this check keeps it from re-entering SetTitle.
      if (series.m_title != seriesTitle3DBar)
      {
        series.SetTitle(seriesTitle3DBar);
        series.mtvhe(0u, null);
      }
    }

    [Description("Gets or sets base level. This is a dependency property.")]
    public double BaseLevel
    {
      get
      {
        return (double)GetValue(BaseLevelProperty);
      }
      set
      {
        SetValue(BaseLevelProperty, value);
      }
    }

    public static readonly DependencyProperty BaseLevelProperty = DependencyProperty.Register(global::jjkxj.mudtt(60888), typeof(double), typeof(BarSeries3D), new PropertyMetadata(0.0, new PropertyChangedCallback(OnBaseLevelChanged)));

    internal static void OnBaseLevelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      BarSeries3D series = (BarSeries3D)d;
      double value = (double)e.NewValue;
      if (series.m_dBaseLevel != value)
      {
        // CalculateBarPosition uses this only for the Manhattan and grouped modes. Stacked modes
        // start from 0 or 1 and add the stack offset instead. mtyqa also uses it to place the
        // series title in Manhattan and stacked modes.
        series.m_dBaseLevel = value;
        series.FreeDrawData();
        series.mtvhe(0u, null);
      }
    }

    [Description("Gets or sets bar shape. This is a dependency property.")]
    public BarShape3D Shape
    {
      get
      {
        return (BarShape3D)GetValue(ShapeProperty);
      }
      set
      {
        SetValue(ShapeProperty, value);
      }
    }

    public static readonly DependencyProperty ShapeProperty = DependencyProperty.Register(global::jjkxj.mudtt(60882), typeof(BarShape3D), typeof(BarSeries3D), new PropertyMetadata(BarShape3D.Simple, new PropertyChangedCallback(OnShapeChanged)));

    internal static void OnShapeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      BarSeries3D series = (BarSeries3D)d;
      BarShape3D barShape3D = (BarShape3D)e.NewValue;
      if (series.m_shape != barShape3D)
      {
        // The shape selects which Create*Bar method mtyqa calls. The Ellipsoid shape also makes
        // mtyqa keep a sphere mesh in mtyxb.
        series.m_shape = barShape3D;
        series.FreeDrawData();
        series.mtvhe(0u, null);
      }
    }

    [Description("Gets or sets bar width. This is a dependency property.")]
    public double BarWidth
    {
      get
      {
        return (double)GetValue(BarWidthProperty);
      }
      set
      {
        SetValue(BarWidthProperty, value);
      }
    }

    /// <summary>
    /// The default of 2.0 matches the m_dBarWidth initializer, so the field and the property agree
    /// before any callback runs. The same holds for depth (2), corner percentage (25) and detail
    /// level (60).
    /// </summary>
    public static readonly DependencyProperty BarWidthProperty = DependencyProperty.Register(global::jjkxj.mudtt(60456), typeof(double), typeof(BarSeries3D), new PropertyMetadata(2.0, new PropertyChangedCallback(OnBarWidthChanged)));

    internal static void OnBarWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      BarSeries3D series = (BarSeries3D)d;
      double value = (double)e.NewValue;
      if (series.m_dBarWidth != value)
      {
        // Width is in world units. In GroupedIndexedFitWidth mode, CalculateBarPosition replaces
        // it with a fitted width. Cylinder, cone and rounded-cylinder shapes use half of it as the
        // radius.
        series.m_dBarWidth = value;
        series.FreeDrawData();
        series.mtvhe(0u, null);
      }
    }

    [Description("Gets or sets bar depth. This is a dependency property.")]
    public double BarDepth
    {
      get
      {
        return (double)GetValue(BarDepthProperty);
      }
      set
      {
        SetValue(BarDepthProperty, value);
      }
    }

    public static readonly DependencyProperty BarDepthProperty = DependencyProperty.Register(global::jjkxj.mudtt(60449), typeof(double), typeof(BarSeries3D), new PropertyMetadata(2.0, new PropertyChangedCallback(OnBarDepthChanged)));

    internal static void OnBarDepthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      BarSeries3D series = (BarSeries3D)d;
      double value = (double)e.NewValue;
      if (series.m_dBarDepth != value)
      {
        // Depth reaches the simple, beveled and pyramid meshes, the hit boxes and the ellipsoid
        // scaling. The cylinder, cone and rounded-cylinder builders receive it but do not use it.
        series.m_dBarDepth = value;
        series.FreeDrawData();
        series.mtvhe(0u, null);
      }
    }

    [Description("Gets or sets corner percentage on roudend cylinder and beveled styles. This is a dependency property.")]
    public double CornerPercentage
    {
      get
      {
        return (double)GetValue(CornerPercentageProperty);
      }
      set
      {
        SetValue(CornerPercentageProperty, value);
      }
    }

    /// <summary>
    /// Registered through ChartNode.mtucz with a default of 25, a change callback, a coercion
    /// callback and a validation callback.
    /// </summary>
    public static readonly DependencyProperty CornerPercentageProperty = ChartNode.mtucz<double, BarSeries3D>(global::jjkxj.mudtt(60474), 25.0, new PropertyChangedCallback(OnCornerPercentageChanged), new ChartNode.cxqgz(CoerceCornerPercentage), new ValidateValueCallback(ValidateCornerPercentage));

    internal static void OnCornerPercentageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      BarSeries3D series = (BarSeries3D)d;
      double value = (double)e.NewValue;
      if (series.m_dCornerPercentage != value)
      {
        // Beveled bars and rounded cylinders turn this into a size as a percentage of the bar
        // width. For example, 25 with a width of 2 gives 0.5.
        series.m_dCornerPercentage = value;
        series.FreeDrawData();
        series.mtvhe(0u, null);
      }
    }

    private static bool ValidateCornerPercentage(object value)
    {
      double percentage = (double)value;
      // Accepts only values from 1 to 50 inclusive. For example, 0.5 or 60 returns false.
      return 1.0 <= percentage && percentage <= 50.0;
    }

    private static object CoerceCornerPercentage(DependencyObject d, object value)
    {
      double percentage = (double)value;
      // Negative values become 1 and values above 50 become 50. For example, -3 becomes 1 and 80
      // becomes 50, while anything from 0 to 50 is returned unchanged.
      if (percentage < 0.0)
      {
        percentage = 1.0;
      }
      else if (percentage > 50.0)
      {
        percentage = 50.0;
      }
      return percentage;
    }

    [Description("Gets or sets detail level on some draw styles. This is a dependency property.")]
    public int DetailLevel
    {
      get
      {
        return (int)GetValue(DetailLevelProperty);
      }
      set
      {
        SetValue(DetailLevelProperty, value);
      }
    }

    public static readonly DependencyProperty DetailLevelProperty = ChartNode.mtucz<int, BarSeries3D>(global::jjkxj.mudtt(60427), 60, new PropertyChangedCallback(OnDetailLevelChanged), new ChartNode.cxqgz(CoerceDetailLevel), new ValidateValueCallback(ValidateDetailLevel));

    internal static void OnDetailLevelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      BarSeries3D series = (BarSeries3D)d;
      int value = (int)e.NewValue;
      if (series.m_iDetailLevel != value)
      {
        // Cylinder, cone and rounded-cylinder shapes use this directly. Rounded cylinders also get
        // a quarter of it for their corners (60 gives 15), and ellipsoids use half of it for both
        // sphere parameters (60 gives 30).
        series.m_iDetailLevel = value;
        series.FreeDrawData();
        series.mtvhe(0u, null);
      }
    }

    private static bool ValidateDetailLevel(object value)
    {
      int detailLevel = (int)value;
      // Returns true only for values of 5 and above.
      return detailLevel > 4;
    }

    private static object CoerceDetailLevel(DependencyObject d, object value)
    {
      int detailLevel = (int)value;
      // Raises values below 4 to 4. For example, 2 becomes 4, while 4 and above pass through
      // unchanged.
      if (detailLevel < 4)
      {
        detailLevel = 4;
      }
      return detailLevel;
    }
    #region definitions

    /// <summary>
    /// Backing array for the bar values. After AddValues grows it, it can be longer than
    /// m_iActualPointCount; slots at and past the count are spare.
    /// </summary>
    internal BarSeriesValue3D[] m_aValues;
    /// <summary>
    /// Number of filled slots at the start of m_aValues. The getters, the draw loop and SaveToCSV
    /// bound themselves by this, not by the array length.
    /// </summary>
    internal int m_iActualPointCount;
    internal ValueTitle3DBar m_valueLabelStyle;
    internal SeriesTitle3DBar m_title;
    internal double m_dBaseLevel;
    internal BarShape3D m_shape;
    internal double m_dBarWidth = 2.0;
    private double m_dBarDepth = 2.0;
    private double m_dCornerPercentage = 25.0;
    private int m_iDetailLevel = 60;
    /// <summary>
    /// Guards AddValues and Clear. It is non-serialized and set by an initializer, which does not
    /// run on deserialization, so OnDeserialized recreates it.
    /// </summary>
    [NonSerialized]
    private object m_valuesLock = new object();
    /// <summary>
    /// Set by mtyqa to a sphere mesh when the shape is Ellipsoid. mtyqa, FreeDrawData and Dispose
    /// release it and set it back to null.
    /// </summary>
    [NonSerialized]
    internal object mtyxb;
    /// <summary>
    /// CalculateBarPosition and mtyqa use muatq as this series' band number along the Z axis in
    /// Manhattan mode.
    /// </summary>
    [NonSerialized]
    internal int muatq;
    /// <summary>
    /// Running sum of the absolute Y values added through AddValues. Clear and FreeDrawData set it
    /// back to 0.
    /// </summary>
    [NonSerialized]
    internal double muatr;
    [NonSerialized]
    internal double muats;
    [NonSerialized]
    internal double muatt;
    protected const int ciValueInitialCount = 0;
    #endregion

    #region construction, copy, initialization
    /// <summary>
    /// Creates a new bar series.
    /// </summary>
    public BarSeries3D() : base(null, Axis3DBinding.Primary, Axis3DBinding.Primary, Axis3DBinding.Primary)
    {
      // Initialize must run before anything reads m_title or m_valueLabelStyle, because mtyqa and
      // mueie dereference them without null checks.
      Initialize();
    }

    /// <summary>
    /// Creates a new bar series for given axis bindings.
    /// </summary>
    public BarSeries3D(View3D owner, Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis) : base(owner, xAxis, yAxis, zAxis)
    {
      Initialize();
    }

    /// <summary>
    /// Returns the title's mtsnw colour, which CreateTitle initialises to red. m_title must be
    /// non-null when this is called.
    /// </summary>
    internal override ColorRD mueie()
    {
      return m_title.mtsnw;
    }

    internal override void muegk(ChartNode node)
    {
      // Each link of the owner chain is checked, since the series may not be attached to a chart.
      // When mtqxf is false, nothing is removed.
      if (mtqxf && mtucu != null && mtucu.Chart != null && mtucu.Chart.m_view3D.m_listBarSeries3D != null)
      {
        mtucu.Chart.m_view3D.m_listBarSeries3D.Remove((BarSeries3D)node);
      }
    }

    /// <summary>
    /// Shared by both constructors. It creates an empty draw list plus a default value-label style
    /// and a default title, each mirrored into its dependency property.
    /// </summary>
    private void Initialize()
    {
      muatn = new List<global::jjkvr>();
      CreateValueLabelStyle();
      CreateTitle();
    }
    private void CreateValueLabelStyle()
    {
      // The fields are set first and then copied into the style's dependency properties with
      // SetCurrentValue, so fields and properties start out equal. SetCurrentValue keeps any
      // binding on those properties.
      m_valueLabelStyle = new ValueTitle3DBar(this, global::jjktj.mtumu);
      m_valueLabelStyle.m_shadow.muegn(m_title);
      // Value labels start hidden; mtyqa adds Value draw items only when m_bVisible is true.
      m_valueLabelStyle.m_bVisible = false;
      m_valueLabelStyle.m_strTitleText = global::jjkxj.mudtt(60727);
      m_valueLabelStyle.m_dAngle = 0.0;
      ChartTools.mtufq(ref m_valueLabelStyle.mtsnw, ColorRD.Black, ref m_valueLabelStyle.m_colorUI);
      m_valueLabelStyle.m_border.m_style = BorderType.Outer;
      m_valueLabelStyle.m_border.m_dWidth = 2.0;
      m_valueLabelStyle.m_fill.m_enumStyle = RectFillStyle.ColorOnly;
      m_valueLabelStyle.m_fill.m_enumGradientFillType = GradientFill.Radial;
      ChartTools.mtufq(ref m_valueLabelStyle.m_fill.mtsnw, ColorRD.LightGray, ref m_valueLabelStyle.m_fill.m_colorUI);
      ChartTools.mtufq(ref m_valueLabelStyle.m_fill.mtuot, ColorRD.DarkGray, ref m_valueLabelStyle.m_fill.m_colorGradientUI);
      m_valueLabelStyle.m_shadow.m_style = TextShadowStyle.Off;
      m_valueLabelStyle.SetCurrentValue(TitleBase.VisibleProperty, m_valueLabelStyle.m_bVisible);
      m_valueLabelStyle.SetCurrentValue(TitleBase.TextProperty, m_valueLabelStyle.m_strTitleText);
      m_valueLabelStyle.SetCurrentValue(TitleBase.AngleProperty, m_valueLabelStyle.m_dAngle);
      m_valueLabelStyle.SetCurrentValue(TitleBase.ColorProperty, global::jjkrh.mttmc(m_valueLabelStyle.mtsnw));
      m_valueLabelStyle.m_border.SetCurrentValue(Border.StyleProperty, m_valueLabelStyle.m_border.m_style);
      m_valueLabelStyle.m_border.SetCurrentValue(Border.WidthProperty, m_valueLabelStyle.m_border.m_dWidth);
      m_valueLabelStyle.m_fill.SetCurrentValue(Fill.StyleProperty, m_valueLabelStyle.m_fill.m_enumStyle);
      m_valueLabelStyle.m_fill.SetCurrentValue(Fill.GradientFillProperty, m_valueLabelStyle.m_fill.m_enumGradientFillType);
      m_valueLabelStyle.m_fill.SetCurrentValue(Fill.ColorProperty, global::jjkrh.mttmc(m_valueLabelStyle.m_fill.mtsnw));
      m_valueLabelStyle.m_fill.SetCurrentValue(Fill.GradientColorProperty, global::jjkrh.mttmc(m_valueLabelStyle.m_fill.mtuot));
      m_valueLabelStyle.m_shadow.SetCurrentValue(TextShadow.StyleProperty, m_valueLabelStyle.m_shadow.m_style);
      SetCurrentValue(ValueLabelSettingsProperty, m_valueLabelStyle);
    }
    private void CreateTitle()
    {
      // The title starts hidden with red text. A semi-transparent black drop shadow offset by one
      // unit in X and Y is prepared, but its style is left Off.
      m_title = new SeriesTitle3DBar(this, global::jjktj.mtumv);
      m_title.m_bVisible = false;
      m_title.m_dAngle = 0.0;
      ChartTools.mtufq(ref m_title.mtsnw, ColorRD.Red, ref m_title.m_colorUI);
      ChartTools.mtufq(ref m_title.m_shadow.mtsnw, ColorRD.FromArgb(200, ColorRD.Black), ref m_title.m_shadow.m_colorUI);
      m_title.m_shadow.m_offset.m_iX = 1;
      m_title.m_shadow.m_offset.m_iY = 1;
      m_title.m_shadow.m_style = TextShadowStyle.Off;
      m_title.m_strTitleText = global::jjkxj.mudtt(60681);
      m_title.SetCurrentValue(TitleBase.VisibleProperty, m_title.m_bVisible);
      m_title.SetCurrentValue(TitleBase.AngleProperty, m_title.m_dAngle);
      m_title.SetCurrentValue(TitleBase.ColorProperty, global::jjkrh.mttmc(m_title.mtsnw));
      m_title.m_shadow.SetCurrentValue(TextShadow.DropColorProperty, global::jjkrh.mttmc(m_title.m_shadow.mtsnw));
      m_title.m_shadow.m_offset.SetCurrentValue(PointIntXY.XProperty, m_title.m_shadow.m_offset.m_iX);
      m_title.m_shadow.m_offset.SetCurrentValue(PointIntXY.YProperty, m_title.m_shadow.m_offset.m_iY);
      m_title.m_shadow.SetCurrentValue(TextShadow.StyleProperty, m_title.m_shadow.m_style);
      m_title.SetCurrentValue(TitleBase.TextProperty, m_title.m_strTitleText);
      SetCurrentValue(TitleProperty, m_title);
    }
    private void SetValueLabelStyle(ValueTitle3DBar valueLabelStyle)
    {
      // The old style is disposed only when a different instance replaces it, so reassigning the
      // same object keeps it alive.
      if (m_valueLabelStyle != null && m_valueLabelStyle != valueLabelStyle)
      {
        m_valueLabelStyle.Dispose();
      }
      m_valueLabelStyle = valueLabelStyle;
      // A non-null style is adopted by calling its muegn with this series. Null is replaced by a
      // fresh default from CreateValueLabelStyle, so m_valueLabelStyle is never null after this
      // returns.
      if (m_valueLabelStyle != null)
      {
        m_valueLabelStyle.muegn(this);
        return;
      }
      CreateValueLabelStyle();
    }
    private void SetTitle(SeriesTitle3DBar title)
    {
      // Same pattern as SetValueLabelStyle: dispose a replaced title, adopt a non-null one, and
      // rebuild a default for null.
      if (m_title != null && m_title != title)
      {
        m_title.Dispose();
      }
      m_title = title;
      if (m_title != null)
      {
        m_title.muegn(this);
        return;
      }
      CreateTitle();
    }

    /// <summary>
    /// Adds given values to the series and returns the new count of stored values.
    /// </summary>
    public int AddValues(BarSeriesValue3D[] values, bool invalidateChart)
    {
      // A null array adds nothing and returns the current count. An empty array still takes the
      // lock and updates both properties.
      if (values == null)
      {
        return m_iActualPointCount;
      }
      int count;
      lock (m_valuesLock)
      {
        int addedCount = values.Length;
        // Each non-null incoming value gets this series as its mtwtf. Null elements are still
        // stored in the array but are skipped here and in the absolute-Y sum.
        for (int i = 0; i < addedCount; i++)
        {
          if (values[i] != null)
          {
            values[i].mtwtf = this;
          }
        }
        // Marks cached data and min/max as stale before the array changes.
        mtyin = true;
        m_bMinMaxCalculated = false;

        if (m_aValues == null)
        {
          m_aValues = new BarSeriesValue3D[values.Length]; // all new as we have no cached values
          Array.Copy(values, 0, m_aValues, 0, values.Length);
          m_iActualPointCount = values.Length;
        }
        else if (m_iActualPointCount + values.Length > m_aValues.Length)
        { // cached value array is allocated but we need more space --> create new bigger cache
          // Capacity is 1.5 times the needed count, using integer division. For example, 10 stored
          // plus 5 added gives 6*15/4 = 22 slots, leaving 7 spare for later calls.
          int newCapacity = (6 * (m_iActualPointCount + values.Length)) / 4;
          BarSeriesValue3D[] newValues = null;
          try
          {
            newValues = new BarSeriesValue3D[newCapacity];
          }
          catch (OutOfMemoryException)
          {
            // Force a collection and retry the allocation once.
            GC.Collect();
            try
            {
              newValues = new BarSeriesValue3D[newCapacity];
            }
            catch (OutOfMemoryException ex)
            {
              // The failure is reported through mtqcj only when jjkrh.mttkf returns true. Either
              // way, the method returns the old count and the incoming values are not stored.
              if (global::jjkrh.mttkf(mtqcj, false))
              {
                mtqcj.mtucv(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, global::jjkxj.mudtt(60693), ex.StackTrace, false, ex);
              }
              return m_iActualPointCount;
            }
          }
          // Only the filled prefix is copied; the new values are placed right after it.
          Array.Copy(m_aValues, newValues, m_iActualPointCount);
          for (int j = m_iActualPointCount; j < m_iActualPointCount + addedCount; j++)
          {
            newValues[j] = values[j - m_iActualPointCount];
          }
          m_aValues = newValues;
          m_iActualPointCount += addedCount;
        }
        else
        {
          // Enough spare slots remain from an earlier growth, so the values are written in place
          // without reallocating.
          for (int k = m_iActualPointCount; k < m_iActualPointCount + addedCount; k++)
          {
            m_aValues[k] = values[k - m_iActualPointCount];
          }
          m_iActualPointCount += addedCount;
        }
        foreach (BarSeriesValue3D barSeriesValue in values)
        {
          if (barSeriesValue != null)
          {
            // For example, adding Y values of 3 and -4 raises muatr by 7.
            muatr += Math.Abs(barSeriesValue.Y);
          }
        }
      }
      // The count is saved before SetCurrentValue and written back after it. This way ValueCount
      // receives the number of filled slots, not the array length.
      count = m_iActualPointCount;
      SetCurrentValue(ValuesProperty, m_aValues);
      m_iActualPointCount = count;
      SetCurrentValue(ValueCountProperty, m_iActualPointCount);
      // With invalidateChart false, the values are stored but nothing is released or redrawn until
      // something else invalidates the series.
      if (invalidateChart)
      {
        // muegl releases the draw data and forwards the change notification through the base
        // class.
        muegl(this, this, 0u, "");
      }
      return m_iActualPointCount;
    }

    /// <summary>
    /// Adds a new value to the series and returns the new count of stored values. 
    /// If invalidateChart is set true, the chart will be invalidated and redrawed, otherwise no action taken.
    /// </summary>
    public int AddValue(double xValue, double yValue, double zValue, string text, bool invalidateChart)
    {
      // Wraps the single value in a one-element array, so it takes the same path as AddValues,
      // including ownership, the absolute-Y sum and growth.
      BarSeriesValue3D[] values = new BarSeriesValue3D[]
      {
                new BarSeriesValue3D(xValue, yValue, zValue, text)
      };
      return AddValues(values, invalidateChart);
    }
    #endregion

    #region value and label access
    /// <summary>
    /// Gets the bar X value. If the given value index is out of range, 0 is returned.
    /// </summary>
    public double GetXValue(int valueIndex)
    {
      // The index must be inside the filled range and its slot non-null. Otherwise 0 is returned,
      // so a result of 0 does not by itself show that a value exists.
      if (m_aValues != null && valueIndex >= 0 && valueIndex < m_iActualPointCount && m_aValues[valueIndex] != null)
      {
        return m_aValues[valueIndex].X;
      }
      return 0.0;
    }

    /// <summary>
    /// Gets the bar Y value. If the given value index is out of range, 0 is returned.
    /// </summary>
    public double GetYValue(int valueIndex)
    {
      if (m_aValues != null && valueIndex >= 0 && valueIndex < m_iActualPointCount && m_aValues[valueIndex] != null)
      {
        return m_aValues[valueIndex].Y;
      }
      return 0.0;
    }

    /// <summary>
    /// Gets the bar Z value. If the given value index is out of range, 0 is returned.
    /// </summary>
    public double GetZValue(int valueIndex)
    {
      if (m_aValues != null && valueIndex >= 0 && valueIndex < m_iActualPointCount && m_aValues[valueIndex] != null)
      {
        return m_aValues[valueIndex].Z;
      }
      return 0.0;
    }

    /// <summary>
    /// Gets the bar label text. If the given value index is out of range, "" is returned.
    /// </summary>
    public string GetText(int valueIndex)
    {
      // A null slot also returns the empty string. For a stored value, whatever Text holds is
      // returned.
      if (m_aValues != null && valueIndex >= 0 && valueIndex < m_iActualPointCount && m_aValues[valueIndex] != null)
      {
        return m_aValues[valueIndex].Text;
      }
      return "";
    }

    internal override bool mtyxw(UserInteractiveDeviceEventArgs args, UserInteractiveDeviceEventType eventType, SharpDX.Ray ray, global::jjkro state)
    {
      // Delegates unchanged to the base implementation.
      return base.mtyxw(args, eventType, ray, state);
    }

    /// <summary>
    /// If the bar under mouse location, this method returns true and sets out argument values.
    /// Otherwise the method returns false and medhods out arguments contain undefined values.
    /// </summary>
    public bool GetBarInfoOnUserInteractiveDeviceLocation(
        out int barValueIndex,
        out double xValue,
        out double yValue,
        out double zValue)
    {
      // muato is the index stored by the last IsPositionOver call. A value of -1 means no bar was
      // hit, or nothing has been tested since Clear or deserialization.
      if (muato < 0)
      {
        barValueIndex = -1;
        xValue = 0.0;
        yValue = 0.0;
        zValue = 0.0;
        return false;
      }

      // The index is used directly on m_aValues, so the values must not have changed since the hit
      // test that set muato.
      barValueIndex = muato;
      xValue = m_aValues[muato].X;
      yValue = m_aValues[muato].Y;
      zValue = m_aValues[muato].Z;
      return true;
    }
    internal override bool IsPositionOver(int x, int y, SharpDX.Ray ray, out float distance, bool flag = false)
    {
      // Writes the hit index straight into muato, which GetBarInfoOnUserInteractiveDeviceLocation
      // reads later. A miss stores -1.
      return mtyxx(x, y, ray, out distance, out muato, flag);
    }
    internal bool mtyxx(int x, int y, SharpDX.Ray ray, out float distance, out int valueIndex, bool flag = false)
    {
      valueIndex = -1;
      distance = -1f;
      // With user interaction disabled nothing is hit. The data cursor path sets
      // m_bUserInteraction temporarily to get past this check.
      if (!m_bUserInteraction)
      {
        return false;
      }
      float nearestDistance = float.MaxValue;
      int nearestIndex = -1;
      // Every draw item's box is tested against the ray, including titles and labels, whose boxes
      // are single points. Only Bar items can become the nearest hit.
      foreach (global::jjkvr drawItem in muatn)
      {
        SharpDX.BoundingBox bounds = drawItem.mtyrn;
        SharpDX.Vector3 intersection;
        if (ray.Intersects(ref bounds, out intersection))
        {
          // Distance is measured in world space from the ray origin to the intersection point, so
          // when two bars overlap, the one nearer the ray origin wins.
          float itemDistance = SharpDX.Vector3.Distance(ray.Position, intersection);
          if (itemDistance < nearestDistance && drawItem.mtyrq == BarDrawItemType3D.Bar)
          {
            nearestDistance = itemDistance;
            nearestIndex = drawItem.mtyrp;
          }
        }
      }
      // nearestDistance stays at float.MaxValue only when no bar was hit.
      if (nearestDistance < float.MaxValue)
      {
        distance = nearestDistance;
        valueIndex = nearestIndex;
        return true;
      }
      return false;
    }
    #endregion
    #region internal algorithms
    /// <summary>
    /// Computes a bar's X, height and Z on the axes, plus its base level, for the view's grouping
    /// mode. The ref arguments are outputs that only some modes write; mtyqa and the data cursor
    /// pass the same locals to every call.
    /// </summary>
    private void CalculateBarPosition(int valueIndex, View3D view, double visibleSeriesCount, double maxValueCount, double zGroupDepth, double xUnitsPerWorldUnit, double barSpacing, ref float barWidth, ref double groupGap, ref double barStep, ref double groupStep, ref double firstOffset, out double x, out double y, out double z, out double baseLevel)
    {
      x = m_aValues[valueIndex].X;
      y = m_aValues[valueIndex].Y;
      z = m_aValues[valueIndex].Z;
      // A logarithmic Y axis cannot place 0, so the base starts at 1. This start value survives
      // only in the default and stacked cases; the other cases replace it with BaseLevel.
      baseLevel = 0.0;
      if (view.m_YAxisPrimary3D.m_scaleType == ScaleType.Logarithmic)
      {
        baseLevel = 1.0;
      }
      switch (view.m_barViewOptions.m_enumViewGrouping)
      {
        // Groupings not listed here keep the raw X, Y and Z values and the 0 or 1 base.
        default:
          return;
        case BarViewGrouping3D.Manhattan:
          // Each series gets its own Z band. For a Z axis from 0 to 30 with three visible series,
          // zGroupDepth is 10, and muatq 1 gives z = 0 + 5 + 10 = 15, the centre of the second
          // band.
          z = mtyxa.m_dMinimum + zGroupDepth / 2.0 + muatq * zGroupDepth;
          baseLevel = m_dBaseLevel;
          return;
        case BarViewGrouping3D.GroupedIndexed:
        {
          // Bar spacing is added only when at least one series is visible.
          double barStepWidth = m_dBarWidth + (0.0 < visibleSeriesCount ? barSpacing : 0.0);
          barStep = barStepWidth * xUnitsPerWorldUnit;
          // The free width left after all bars is split into maxValueCount-1 gaps, at least one.
          groupGap = (view.m_dimensions.m_dWidth - view.m_barViewOptions.m_dBarSeriesTotalWidth) / Math.Max(1.0, maxValueCount - 1.0);
          double groupWidth = m_aValues[valueIndex].mtwte.mtwuk + (visibleSeriesCount - 1.0) * barSpacing + (0.0 < visibleSeriesCount ? groupGap : 0.0);
          // Group origin in world units. With a view width of 100, maxValueCount 4 and mtwte.mtwuh
          // 2, the group starts at 50; the next lines convert this with xUnitsPerWorldUnit.
          double groupPosition = m_aValues[valueIndex].mtwte.mtwuh * view.m_dimensions.m_dWidth / maxValueCount;
          groupStep = groupWidth * xUnitsPerWorldUnit;
          // Offset inside the group: half a gap, half a bar, then mtwtc plus mtwtb bar spacings,
          // all in world units before conversion.
          firstOffset = (groupGap / 2.0 + m_dBarWidth / 2.0 + m_aValues[valueIndex].mtwtc + m_aValues[valueIndex].mtwtb * barSpacing) * xUnitsPerWorldUnit;
          x = mtywy.m_dMinimum + firstOffset + groupPosition * xUnitsPerWorldUnit;
          barWidth = (float)m_dBarWidth;
          baseLevel = m_dBaseLevel;
          return;
        }
        case BarViewGrouping3D.GroupedIndexedFitWidth:
        {
          groupGap = view.m_barViewOptions.m_dIndexGroupingFitGroupDistance;
          double sideMargin = view.m_barViewOptions.m_dIndexGroupingFitGroupSideMargins;
          // The bar width is fitted to the view. Width 100, side margins of 5, 4 values with a gap
          // of 2, 4 bar gaps of spacing 1 and 8 bars in total give (100 - 10 - 6 - 4) / 8 = 10.
          // BarWidth is not used in this mode.
          double fittedBarWidth = (view.m_dimensions.m_dWidth - 2.0 * sideMargin - (maxValueCount - 1.0) * groupGap - view.m_barViewOptions.m_dBarSeriesTotalBarGapCount * barSpacing) / view.m_barViewOptions.m_dBarSeriesTotalBarCount;
          double fittedBarWidthInAxisUnits = fittedBarWidth * xUnitsPerWorldUnit;
          barStep = fittedBarWidthInAxisUnits + (0.0 < visibleSeriesCount ? barSpacing * xUnitsPerWorldUnit : 0.0);
          double sideMarginInAxisUnits = sideMargin * xUnitsPerWorldUnit;
          groupStep = visibleSeriesCount * fittedBarWidthInAxisUnits + ((visibleSeriesCount - 1.0) * barSpacing + groupGap) * xUnitsPerWorldUnit;
          firstOffset = sideMarginInAxisUnits + fittedBarWidthInAxisUnits / 2.0;
          // Here the group number is the value index itself, and mtwtb selects the bar within the
          // group.
          x = mtywy.m_dMinimum + firstOffset + valueIndex * groupStep + barStep * m_aValues[valueIndex].mtwtb;
          barWidth = (float)fittedBarWidth;
          baseLevel = m_dBaseLevel;
          return;
        }
        case BarViewGrouping3D.GroupedByXValue:
        {
          // Centres the group on the value's own X. With mtwte.mtwuk 6, three visible series and a
          // spacing of 1, the group spans 8, so the first bar (mtwtc 0, mtwtb 0, width 2) sits at
          // -4 + 1 = -3 world units before conversion.
          double offsetFromValue = (-(m_aValues[valueIndex].mtwte.mtwuk + (visibleSeriesCount - 1.0) * barSpacing) / 2.0 + m_aValues[valueIndex].mtwtc + m_aValues[valueIndex].mtwtb * barSpacing + m_dBarWidth / 2.0) * xUnitsPerWorldUnit;
          x = x + offsetFromValue;
          barWidth = (float)m_dBarWidth;
          baseLevel = m_dBaseLevel;
          return;
        }
        case BarViewGrouping3D.StackedIndexed:
        case BarViewGrouping3D.StackedByXValue:
          // A stacked bar starts on top of the values below it (mtwtd), added to the 0 or 1 start.
          // BaseLevel is not used.
          baseLevel += m_aValues[valueIndex].mtwtd;
          return;
        case BarViewGrouping3D.StackedStretchedToSum:
          // Base and height are scaled so each stack sums to m_dStackSum. With a stack sum of 100
          // and mtwte.mtwuj 50, a Y of 10 becomes 20 and an offset of 5 becomes 10.
          baseLevel += m_aValues[valueIndex].mtwtd * view.m_barViewOptions.m_dStackSum / m_aValues[valueIndex].mtwte.mtwuj;
          y = m_aValues[valueIndex].Y * view.m_barViewOptions.m_dStackSum / m_aValues[valueIndex].mtwte.mtwuj;
          return;
      }
    }
    #endregion

    #region draw
    /// <summary>
    /// Rebuilds muatn from scratch. It frees the previous meshes and items, then adds one Bar item
    /// per non-null value, plus title and value-label items depending on grouping and visibility.
    /// Without mtqcj or its m_rd, nothing is freed or built.
    /// </summary>
    internal void mtyqa()
    {
      if (mtqcj == null || mtqcj.m_rd == null)
      {
        return;
      }
      global::jjkrh.mttkg(mtyxb as IDisposable);
      mtyxb = null;
      foreach (global::jjkvr drawItem in muatn)
      {
        global::jjksk.mtsbk(drawItem.mtypg);
      }
      muatn.Clear();
      // If any axis reference is missing, mtyxv is called before the code below reads the axis
      // ranges.
      if (mtywy == null || mtywz == null || mtyxa == null)
      {
        mtyxv();
      }
      // A hidden series, or one without values, keeps an empty list, so hit tests find nothing.
      if (!m_bVisible || m_aValues == null)
      {
        return;
      }
      View3D view = mtucu as View3D;
      float unitSize = 1f;
      if (m_shape == BarShape3D.Ellipsoid)
      {
        // For ellipsoids a sphere is kept in mtyxb, and each bar item below also builds its own
        // sphere.
        mtyxb = mtqcj.m_rd.mudxf(unitSize / 2f, m_iDetailLevel / 2, m_iDetailLevel / 2);
      }
      double xRange = mtywy.m_dMaximum - mtywy.m_dMinimum;
      float barWidth = (float)m_dBarWidth;
      float barDepth = (float)m_dBarDepth;
      double visibleSeriesCount = view.m_barViewOptions.m_iBarSeriesVisibleCount;
      double maxValueCount = view.m_barViewOptions.m_iBarSeriesMaxValueCount;
      // The Z range is split into one band per visible series; Manhattan mode uses this.
      double zGroupDepth = (mtyxa.m_dMaximum - mtyxa.m_dMinimum) / visibleSeriesCount;
      // Converts world lengths to X-axis units. An X axis from 0 to 50 over a view width of 100
      // gives 0.5.
      double xUnitsPerWorldUnit = xRange / view.m_dimensions.m_dWidth;
      double barSpacing = view.m_barViewOptions.m_dBarSpacing;
      // In Manhattan and stacked modes, one title item per series is added here. Grouped modes add
      // one per value inside the loop below.
      if (m_title.m_bVisible)
      {
        BarViewGrouping3D enumViewGrouping = view.m_barViewOptions.m_enumViewGrouping;
        switch (enumViewGrouping)
        {
          case BarViewGrouping3D.Manhattan:
          {
            global::jjkvr titleItem = new global::jjkvr(this, BarDrawItemType3D.Title);
            // The Manhattan title sits at the X maximum and BaseLevel, centred in this series' Z
            // band, and is then shifted by m_worldOffset.
            SharpDX.Vector3 position = view.mtzdi(mtywy.m_dMaximum, m_dBaseLevel, mtyxa.m_dMinimum + zGroupDepth / 2.0 + muatq * zGroupDepth, this);
            SharpDX.Vector3 titlePosition = new SharpDX.Vector3((float)(position.X + m_title.m_worldOffset.X), (float)(position.Y + m_title.m_worldOffset.Y), (float)(position.Z + m_title.m_worldOffset.Z));
            titleItem.mtyrn.Minimum = titlePosition;
            titleItem.mtyrn.Maximum = titlePosition;
            titleItem.mtyrk = m_title;
            muatn.Add(titleItem);
            break;
          }
          case BarViewGrouping3D.StackedIndexed:
          case BarViewGrouping3D.StackedByXValue:
          {
            global::jjkvr titleItem = new global::jjkvr(this, BarDrawItemType3D.Title);
            // The stacked title sits at the X and Z minimums, halfway up the first value's bar.
            SharpDX.Vector3 position = view.mtzdi(mtywy.m_dMinimum, m_dBaseLevel + m_aValues[0].mtwtd + m_aValues[0].Y / 2.0, mtyxa.m_dMinimum, this);
            SharpDX.Vector3 titlePosition = new SharpDX.Vector3((float)(position.X + m_title.m_worldOffset.X), (float)(position.Y + m_title.m_worldOffset.Y), (float)(position.Z + m_title.m_worldOffset.Z));
            titleItem.mtyrn.Minimum = titlePosition;
            titleItem.mtyrn.Maximum = titlePosition;
            titleItem.mtyrk = m_title;
            muatn.Add(titleItem);
            break;
          }
          case BarViewGrouping3D.StackedStretchedToSum:
          {
            global::jjkvr titleItem = new global::jjkvr(this, BarDrawItemType3D.Title);
            // Same midpoint as the stacked case, but scaled to the stack sum the way
            // CalculateBarPosition scales the bars.
            double y = m_dBaseLevel + m_aValues[0].mtwtd * view.m_barViewOptions.m_dStackSum / m_aValues[0].mtwte.mtwuj;
            y += m_aValues[0].Y * view.m_barViewOptions.m_dStackSum / m_aValues[0].mtwte.mtwuj / 2.0;
            SharpDX.Vector3 position = view.mtzdi(mtywy.m_dMinimum, y, mtyxa.m_dMinimum, this);
            SharpDX.Vector3 titlePosition = new SharpDX.Vector3((float)(position.X + m_title.m_worldOffset.X), (float)(position.Y + m_title.m_worldOffset.Y), (float)(position.Z + m_title.m_worldOffset.Z));
            titleItem.mtyrn.Minimum = titlePosition;
            titleItem.mtyrn.Maximum = titlePosition;
            titleItem.mtyrk = m_title;
            muatn.Add(titleItem);
            break;
          }
        }
      }
      // These are shared across iterations, and CalculateBarPosition writes them as outputs.
      double groupGap = 0.0;
      double barStep = 0.0;
      double groupStep = 0.0;
      double firstOffset = 0.0;
      for (int i = 0; i < m_iActualPointCount; i++)
      {
        if (m_aValues[i] != null)
        {
          double barX;
          double barHeight;
          double barZ;
          double barBase;
          CalculateBarPosition(i, view, visibleSeriesCount, maxValueCount, zGroupDepth, xUnitsPerWorldUnit, barSpacing, ref barWidth, ref groupGap, ref barStep, ref groupStep, ref firstOffset, out barX, out barHeight, out barZ, out barBase);
          if (m_title.m_bVisible)
          {
            BarViewGrouping3D enumViewGrouping = view.m_barViewOptions.m_enumViewGrouping;
            switch (enumViewGrouping)
            {
              case BarViewGrouping3D.GroupedIndexedFitWidth:
              case BarViewGrouping3D.GroupedIndexed:
              case BarViewGrouping3D.GroupedByXValue:
              {
                // In grouped modes, each value gets a title at its bar's X, on the Y and Z axis
                // minimums.
                global::jjkvr titleItem = new global::jjkvr(this, BarDrawItemType3D.Title, i);
                SharpDX.Vector3 position = view.mtzdi(barX, mtywz.m_dMinimum, mtyxa.m_dMinimum, this);
                SharpDX.Vector3 titlePosition = new SharpDX.Vector3((float)(position.X + m_title.m_worldOffset.X), (float)(position.Y + m_title.m_worldOffset.Y), (float)(position.Z + m_title.m_worldOffset.Z));
                titleItem.mtyrn.Minimum = titlePosition;
                titleItem.mtyrn.Maximum = titlePosition;
                titleItem.mtyrk = m_title;
                muatn.Add(titleItem);
                break;
              }
              default:
                break;
            }
          }
          // Bar items carry the value index, which mtyxx reports on a hit.
          global::jjkvr barItem = new global::jjkvr(this, BarDrawItemType3D.Bar, i);
          switch (m_shape)
          {
            case BarShape3D.Simple:
              barItem.mtypg = CreateSimpleBar(barHeight, barBase, barWidth, barDepth);
              break;
            case BarShape3D.Cone:
              barItem.mtypg = CreateConeBar(barHeight, barBase, barWidth, barDepth, m_iDetailLevel, false);
              break;
            case BarShape3D.ReversedCone:
              barItem.mtypg = CreateConeBar(barHeight, barBase, barWidth, barDepth, m_iDetailLevel, true);
              break;
            case BarShape3D.Cylinder:
              barItem.mtypg = CreateCylinderBar(barHeight, barBase, barWidth, barDepth, m_iDetailLevel);
              break;
            case BarShape3D.Beveled:
              barItem.mtypg = CreateBeveledBar(barHeight, barBase, barWidth, barDepth);
              break;
            case BarShape3D.Pyramid:
              barItem.mtypg = CreatePyramidBar(barHeight, barBase, barWidth, barDepth, false);
              break;
            case BarShape3D.ReversedPyramid:
              barItem.mtypg = CreatePyramidBar(barHeight, barBase, barWidth, barDepth, true);
              break;
            case BarShape3D.RoundedCylinder:
              barItem.mtypg = CreateRoundedCylinderBar(barHeight, barBase, barWidth, barDepth, m_iDetailLevel, m_iDetailLevel / 4);
              break;
            case BarShape3D.Ellipsoid:
            {
              // For ellipsoids, the scaling matrix for width, projected height and depth is passed
              // to mttgc together with the new sphere. mtyrm is then reset to identity, so only
              // mtyrl, the translation to the bar centre, remains.
              double bottom = mtywz.mucqf(barBase, view.m_dimensions.m_dHeight);
              double top = mtywz.mucqf(barHeight + barBase, view.m_dimensions.m_dHeight);
              float centerY = (float)(bottom + (top - bottom) / 2.0);
              float centerX = mtywy.mucqf(barX, view.m_dimensions.m_dWidth);
              float centerZ = mtyxa.mucqf(barZ, view.m_dimensions.m_dDepth);
              SharpDX.Vector3 center = new SharpDX.Vector3(centerX, centerY, centerZ);
              barItem.mtyrn.Minimum = view.mtzdi(barX, barBase, barZ, this) - new SharpDX.Vector3(barWidth / 2f, 0f, barDepth / 2f);
              barItem.mtyrn.Maximum = view.mtzdi(barX, barHeight + barBase, barZ, this) + new SharpDX.Vector3(barWidth / 2f, 0f, barDepth / 2f);
              barItem.mtypg = mtqcj.m_rd.mudxf(unitSize / 2f, m_iDetailLevel / 2, m_iDetailLevel / 2);
              mtqcj.m_rd.mtqil(barItem.mtypg, global::jjkrh.mttis(m_material.DiffuseColor));
              float height = (float)Math.Abs(bottom - top);
              barItem.mtyrm = SharpDX.Matrix.Scaling(barWidth, height, barDepth);
              mtqcj.m_rd.mttgc(barItem.mtypg, ref barItem.mtyrm);
              barItem.mtyrl = SharpDX.Matrix.Translation(center);
              barItem.mtyrm = SharpDX.Matrix.Identity;
              break;
            }
          }
          // The other shapes are built at the origin at full size, so they only need a translation
          // to the bar centre.
          if (m_shape != BarShape3D.Ellipsoid)
          {
            // The hit box runs from the projected base to the projected top, widened by half the
            // bar width and depth; mtyxx intersects rays with it.
            barItem.mtyrn.Minimum = view.mtzdi(barX, barBase, barZ, this) - new SharpDX.Vector3(barWidth / 2f, 0f, barDepth / 2f);
            barItem.mtyrn.Maximum = view.mtzdi(barX, barHeight + barBase, barZ, this) + new SharpDX.Vector3(barWidth / 2f, 0f, barDepth / 2f);
            // Centre Y is halfway between the projected base and top. For example, a base at 2 and
            // a top at 8 in world units gives 5.
            double bottom = mtywz.mucqf(barBase, view.m_dimensions.m_dHeight);
            double top = mtywz.mucqf(barHeight + barBase, view.m_dimensions.m_dHeight);
            float centerY = (float)(bottom + (top - bottom) / 2.0);
            float centerX = mtywy.mucqf(barX, view.m_dimensions.m_dWidth);
            float centerZ = mtyxa.mucqf(barZ, view.m_dimensions.m_dDepth);
            SharpDX.Vector3 center = new SharpDX.Vector3(centerX, centerY, centerZ);
            barItem.mtyrl = SharpDX.Matrix.Translation(center);
            barItem.mtyrm = SharpDX.Matrix.Identity;
          }
          muatn.Add(barItem);
          if (m_valueLabelStyle.m_bVisible)
          {
            global::jjkvr valueItem = new global::jjkvr(this, BarDrawItemType3D.Value, i);
            SharpDX.Vector3 position = view.mtzdi(barX, barHeight + barBase, barZ, this);
            SharpDX.Vector3 labelPosition = new SharpDX.Vector3((float)(position.X + m_valueLabelStyle.m_worldOffset.X), (float)(position.Y + m_valueLabelStyle.m_worldOffset.Y), (float)(position.Z + m_valueLabelStyle.m_worldOffset.Z));
            valueItem.mtyrn.Minimum = labelPosition;
            valueItem.mtyrn.Maximum = labelPosition;
            // mtyro is set whenever the label's shadow style is not Off.
            valueItem.mtyro = (m_valueLabelStyle.m_shadow.m_style != TextShadowStyle.Off);
            m_valueLabelStyle.mtsnr = RectangleRD.Empty;
            // The label text comes from ValueToString, so SupplyCustomValueString handlers can
            // replace the default formatting of Y.
            SupplyCustomValueStringEventArgs supplyCustomValueStringEventArgs = new SupplyCustomValueStringEventArgs();
            supplyCustomValueStringEventArgs.Series = this;
            supplyCustomValueStringEventArgs.Value = m_aValues[i].Y;
            ValueToString(this, supplyCustomValueStringEventArgs);
            valueItem.mtyrj = supplyCustomValueStringEventArgs.ValueAsString;
            muatn.Add(valueItem);
          }
        }
      }
      // Marks the data as current, and enables triangle ordering only for the OrderingTriangles
      // transparency mode.
      mtyin = false;
      mtzaj = (m_transparencyRenderMode == TransparencyRenderMode.OrderingTriangles);
    }
    /// <summary>
    /// Every Create*Bar method builds its mesh at the origin. The height is the absolute distance
    /// between the projected top and base, so a negative value still gives a positive height.
    /// </summary>
    private global::jjksk CreateSimpleBar(double height, double baseLevel, float width, float depth)
    {
      View3D view3D = mtucu as View3D;
      double bottom = mtywz.mucqf(baseLevel, view3D.m_dimensions.m_dHeight);
      float worldHeight = (float)Math.Abs(mtywz.mucqf(height + baseLevel, view3D.m_dimensions.m_dHeight) - bottom);
      return mtqcj.m_rd.mudwp(width, worldHeight, depth, new SharpDX.Vector3(0f, 0f, 0f), m_material.mtyoy.mtsql);
    }
    private global::jjksk CreateBeveledBar(double height, double baseLevel, float width, float depth)
    {
      // The bevel size is the corner percentage of the bar width: 25 percent of 2 is 0.5.
      float bevelSize = (float)m_dCornerPercentage * width / 100f;
      View3D view3D = mtucu as View3D;
      double bottom = mtywz.mucqf(baseLevel, view3D.m_dimensions.m_dHeight);
      float worldHeight = (float)Math.Abs(mtywz.mucqf(height + baseLevel, view3D.m_dimensions.m_dHeight) - bottom);
      return mtqcj.m_rd.mudwt(width, worldHeight, depth, bevelSize, new SharpDX.Vector3(0f, 0f, 0f), m_material.mtyoy.mtsql);
    }
    private global::jjksk CreateCylinderBar(double height, double baseLevel, float width, float depth, int detailLevel)
    {
      View3D view3D = mtucu as View3D;
      double bottom = mtywz.mucqf(baseLevel, view3D.m_dimensions.m_dHeight);
      float worldHeight = (float)Math.Abs(mtywz.mucqf(height + baseLevel, view3D.m_dimensions.m_dHeight) - bottom);
      // The radius is half the bar width; depth is not used.
      return mtqcj.m_rd.mudwr(width / 2f, worldHeight, detailLevel, new SharpDX.Vector3(0f, 0f, 0f), m_material.mtyoy.mtsql);
    }
    private global::jjksk CreateConeBar(double height, double baseLevel, float width, float depth, int detailLevel, bool reversed)
    {
      View3D view3D = mtucu as View3D;
      double bottom = mtywz.mucqf(baseLevel, view3D.m_dimensions.m_dHeight);
      float worldHeight = (float)Math.Abs(mtywz.mucqf(height + baseLevel, view3D.m_dimensions.m_dHeight) - bottom);
      // reversed is passed through to mudws, and depth is not used.
      return mtqcj.m_rd.mudws(width / 2f, worldHeight, detailLevel, new SharpDX.Vector3(0f, 0f, 0f), m_material.mtyoy.mtsql, reversed);
    }
    private global::jjksk CreateRoundedCylinderBar(double height, double baseLevel, float width, float depth, int detailLevel, int cornerDetailLevel)
    {
      View3D view3D = mtucu as View3D;
      // The corner size follows the same percentage rule as the beveled bar.
      float cornerSize = (float)m_dCornerPercentage * width / 100f;
      double bottom = mtywz.mucqf(baseLevel, view3D.m_dimensions.m_dHeight);
      float worldHeight = (float)Math.Abs(mtywz.mucqf(height + baseLevel, view3D.m_dimensions.m_dHeight) - bottom);
      return mtqcj.m_rd.mudwq(width / 2f, worldHeight, cornerSize, detailLevel, cornerDetailLevel, new SharpDX.Vector3(0f, 0f, 0f), m_material.mtyoy.mtsql);
    }
    private global::jjksk CreatePyramidBar(double height, double baseLevel, float width, float depth, bool reversed)
    {
      View3D view3D = mtucu as View3D;
      double bottom = mtywz.mucqf(baseLevel, view3D.m_dimensions.m_dHeight);
      float worldHeight = (float)Math.Abs(mtywz.mucqf(height + baseLevel, view3D.m_dimensions.m_dHeight) - bottom);
      return mtqcj.m_rd.mudwu(width, worldHeight, depth, new SharpDX.Vector3(0f, 0f, 0f), m_material.mtyoy.mtsql, reversed);
    }

    #endregion
    #region finalization, copy
    /// <summary>
    /// The formatter skips non-serialized fields and does not run their initializers, so the draw
    /// list, the lock and the hit index are restored here.
    /// </summary>
    [OnDeserialized]
    protected void OnDeserialized(StreamingContext context)
    {
      muatn = new List<global::jjkvr>();
      m_valuesLock = new object();
      muato = -1;
    }
    #endregion

    #region internal cleanup
    /// <summary>
    /// Clears the series.
    /// </summary>
    public override void Clear()
    {
      // Under the lock, empties the values, resets the hit index, the absolute-Y sum and the
      // min/max flag, and pushes the empty state to Values and ValueCount.
      lock (m_valuesLock)
      {
        mtyin = true;
        m_aValues = null;
        m_iActualPointCount = 0;
        muato = -1;
        muatr = 0.0;
        m_bMinMaxCalculated = false;
        SetCurrentValue(ValuesProperty, m_aValues);
        SetCurrentValue(ValueCountProperty, m_iActualPointCount);
      }
      // The chart is then invalidated every time, with no flag to suppress it.
      muegl(this, this, 0u, "");
    }
    /// <summary>
    /// Releases each item's mesh through jjksk.mttrk, which takes it by reference, but leaves the
    /// items in muatn; the next mtyqa clears the list.
    /// </summary>
    internal override void FreeDrawData()
    {
      mtyin = true;
      muatr = 0.0;
      m_bMinMaxCalculated = false;
      foreach (global::jjkvr drawItem in muatn)
      {
        global::jjksk.mttrk(ref drawItem.mtypg);
      }
      // Titles and value labels hold draw data of their own, which is released here as well.
      if (m_title != null)
      {
        m_title.FreeDrawData();
      }
      if (m_valueLabelStyle != null)
      {
        m_valueLabelStyle.FreeDrawData();
      }
      global::jjkrh.mttkg(mtyxb as IDisposable);
      mtyxb = null;
    }
    internal override void muatd()
    {
      // mtypq is freed after the base cleanup.
      base.muatd();
      global::jjksk.mttrk(ref mtypq);
    }
    protected override void Dispose(bool disposing)
    {
      // Child objects are disposed only when disposing is true, but the references are cleared in
      // both cases before base disposal.
      if (disposing)
      {
        foreach (global::jjkvr drawItem in muatn)
        {
          global::jjksk.mttrk(ref drawItem.mtypg);
        }
        muatn.Clear();
        global::jjkrh.mttkg(mtyxb as IDisposable);
        if (m_title != null)
        {
          m_title.Dispose();
        }
        if (m_valueLabelStyle != null)
        {
          m_valueLabelStyle.Dispose();
        }
      }
      m_title = null;
      m_valueLabelStyle = null;
      mtyxb = null;
      base.Dispose(disposing);
    }

    internal override int mueim()
    {
      // Reports the filled count, not the array length.
      return m_iActualPointCount;
    }
    internal override PointDouble3D mtxba(int index)
    {
      // An index past the filled range, or a missing array, gives a point with double.MinValue in
      // all three coordinates.
      if (m_aValues != null && index < m_iActualPointCount)
      {
        BarSeriesValue3D barSeriesValue3D = m_aValues[index];
        return new PointDouble3D(barSeriesValue3D.X, barSeriesValue3D.Y, barSeriesValue3D.Z);
      }
      return new PointDouble3D(double.MinValue, double.MinValue, double.MinValue);
    }
    internal override string mueig()
    {
      // m_title is null after Dispose, so this can return null.
      if (m_title == null)
      {
        return null;
      }
      return m_title.m_strTitleText;
    }
    internal override ColorRD mueih()
    {
      // Transparent unless the data cursor has a tracked bar; muehy sets m_iTrackedValueIndex.
      if (0 > m_iTrackedValueIndex)
      {
        return ColorRD.Transparent;
      }
      return global::jjkrh.mttis(m_material.m_diffuseColorUI);
    }
    /// <summary>
    /// Data cursor lookup. It hit-tests the bars under a screen location and returns the top centre
    /// of the hit bar in axis coordinates. It returns PointDouble3D.mtwtl on a miss, or when the
    /// series is hidden or tracking is off.
    /// </summary>
    PointDouble3D IDataCursor<PointDouble3D>.muehy(PointFloat location, DataCursor.DataCursor cursor, out PointFloat nearestLocation, out float distanceSquared)
    {
      nearestLocation = PointFloat.NaN;
      distanceSquared = float.MaxValue;
      m_iTrackedValueIndex = -1;
      if (!m_bVisible || !m_bEnableCursorTracking)
      {
        return PointDouble3D.mtwtl;
      }
      // mtqcj.mtuqb.mtzip turns the screen location into a world ray.
      SharpDX.Ray ray = mtqcj.mtuqb.mtzip(new SharpDX.Vector2(location.X, location.Y));
      bool bUserInteraction = m_bUserInteraction;
      // Forced on so that mtyxx tests even when user interaction is off. The saved value is
      // restored on both the hit and the miss path.
      m_bUserInteraction = true;
      float distance;
      int valueIndex;
      if (mtyxx((int)location.X, (int)location.Y, ray, out distance, out valueIndex, false))
      {
        m_iTrackedValueIndex = valueIndex;
        m_bUserInteraction = bUserInteraction;
        nearestLocation = location;
        // distanceSquared is the square of the 3D distance from the ray origin, not a screen
        // distance; a distance of 3 gives 9.
        distanceSquared = distance * distance;
        View3D view3D = mtucu as View3D;
        float barWidth = (float)m_dBarWidth;
        // These are the same inputs mtyqa uses, so the returned point matches the drawn bar.
        double visibleSeriesCount = view3D.m_barViewOptions.m_iBarSeriesVisibleCount;
        double maxValueCount = view3D.m_barViewOptions.m_iBarSeriesMaxValueCount;
        double zGroupDepth = (mtyxa.m_dMaximum - mtyxa.m_dMinimum) / visibleSeriesCount;
        double xUnitsPerWorldUnit = (mtywy.m_dMaximum - mtywy.m_dMinimum) / view3D.m_dimensions.m_dWidth;
        double barSpacing = view3D.m_barViewOptions.m_dBarSpacing;
        double groupGap = 0.0;
        double barStep = 0.0;
        double groupStep = 0.0;
        double firstOffset = 0.0;
        double barX;
        double barHeight;
        double barZ;
        double barBase;
        CalculateBarPosition(valueIndex, view3D, visibleSeriesCount, maxValueCount, zGroupDepth, xUnitsPerWorldUnit, barSpacing, ref barWidth, ref groupGap, ref barStep, ref groupStep, ref firstOffset, out barX, out barHeight, out barZ, out barBase);
        // Top of the bar is base plus height. For example, a stacked bar on a linear axis with
        // offset 5 and Y 3 returns 8.
        return new PointDouble3D(barX, barBase + barHeight, barZ);
      }
      m_bUserInteraction = bUserInteraction;
      return PointDouble3D.mtwtl;
    }

    internal override void muegl(object sender, object source, uint flags, string reason)
    {
      // Every invalidation drops the meshes and mtypq so that mtyqa rebuilds them, then reports to
      // the base with this series as the sender.
      FreeDrawData();
      muatd();
      base.muegl(this, source, flags, reason);
    }

    internal override bool muegn(IChartNodeInt owner)
    {
      bool changed = base.muegn(owner);
      // Points every stored value back at this series. The loop covers the whole array, including
      // spare null slots.
      if (m_aValues != null)
      {
        int count = m_aValues.Length;
        for (int i = 0; i < count; i++)
        {
          if (m_aValues[i] != null)
          {
            m_aValues[i].mtwtf = this;
          }
        }
      }
      if (m_material != null)
      {
        // The result is true if either the base or the material reports a change.
        changed |= m_material.muegn(this);
      }
      return changed;
    }
    #endregion

    #region load / save
    #region CSV
    public override bool LoadFromCSV(string file, SeparatorCSV separator)
    {
      // Returns false without reading anything when ChartTools.mtuex rejects the file.
      if (!ChartTools.mtuex(file))
      {
        return false;
      }
      char valueSeparator;
      // Only the value separator is used; the second output is discarded.
      ChartTools.mtueh(separator, out valueSeparator, out var _);
      List<BarSeriesValue3D> loadedValues = new List<BarSeriesValue3D>();

      ChartTools.aaqfk cbLoadCSV = new ChartTools.aaqfk(line =>
      {
        string[] fields = line.Split(new char[]
        {
                    valueSeparator
        });
        // Each line must split into exactly four fields: X, Y, Z and Text. The split is on every
        // separator, so a Text containing the separator gives more fields and the callback returns
        // false for that line.
        if (fields.Length != 4)
        {
          return false;
        }
        BarSeriesValue3D barSeriesValue = new BarSeriesValue3D();
        barSeriesValue.X = muaoc(fields[0]);
        barSeriesValue.Y = muaoc(fields[1]);
        barSeriesValue.Z = muaoc(fields[2]);
        barSeriesValue.Text = fields[3];
        loadedValues.Add(barSeriesValue);
        return true;
      });

      // Values is assigned only when the first result of mtufa is true, replacing the whole array
      // through OnValuesChanged. Otherwise the series is left as it was.
      if (ChartTools.mtufa(file, separator, cbLoadCSV).Item1)
      {
        Values = loadedValues.ToArray();
        return true;
      }
      return false;
    }

    public override bool SaveToCSV(string file, SeparatorCSV separator)
    {
      bool result = false;
      // ChartTools.mtuey is called on the path first; File.CreateText then creates or overwrites
      // the file.
      ChartTools.mtuey(file);
      using (StreamWriter streamWriter = File.CreateText(file))
      {
        // With no values, the file is still created and left empty, and the method returns true.
        if (m_aValues != null)
        {
          ChartTools.mtueh(separator, out var value, out var value2);
          streamWriter.WriteLine(global::jjkxj.mudtt(60858) + value.ToString() + global::jjkxj.mudtt(60804) + value.ToString() + global::jjkxj.mudtt(60806) + value.ToString() + global::jjkxj.mudtt(60824));
          // Iterates m_iActualPointCount, not m_aValues.Length. After AddValues has grown the
          // cache, the spare slots past the count are null.
          int count = m_iActualPointCount;
          for (int i = 0; i < count; i++)
          {
            BarSeriesValue3D barSeriesValue = m_aValues[i];
            // Numbers are formatted by ChartTools.mtuei using the second separator output, and
            // Text is written unchanged.
            string str = string.Format(global::jjkxj.mudtt(60829) + value.ToString() + global::jjkxj.mudtt(60817) + value.ToString() + global::jjkxj.mudtt(60821) + value.ToString() + global::jjkxj.mudtt(60905), ChartTools.mtuei(barSeriesValue.X, value2), ChartTools.mtuei(barSeriesValue.Y, value2), ChartTools.mtuei(barSeriesValue.Z, value2), barSeriesValue.Text);
            streamWriter.WriteLine(str);
          }
        }
        // result becomes true only when the block completes. An exception while writing propagates
        // instead of producing false.
        result = true;
      }
      return result;
    }

    #endregion
    #endregion

    public override string ToString()
    {
      // Always returns the empty string; mueig gives the title text.
      return "";
    }

    #region events
    /// <summary>
    /// The delegate to use for handlers that receive the SupplyCustomValueString event.
    /// </summary>
    [Description("The delegate to use for handlers that receive the SupplyCustomValueString event.")]
    public delegate void SupplyCustomValueStringEventHandler(object sender, SupplyCustomValueStringEventArgs e);

    /// <summary>
    /// The event for formatting a value to a custom string.
    /// </summary>
    [Description("The event for formatting a value to a custom string.")]
    public event SupplyCustomValueStringEventHandler SupplyCustomValueString;
    protected void ValueToString(object sender, SupplyCustomValueStringEventArgs e)
    {
      // When a handler is attached, only the handler sets ValueAsString. Otherwise Value is
      // formatted with double.ToString in the current culture.
      if (SupplyCustomValueString != null)
      {
        SupplyCustomValueString(sender, e);
        return;
      }
      e.ValueAsString = e.Value.ToString();
    }
    #endregion

    #region internals
    /// <summary>
    /// Hit index from the last IsPositionOver call, or -1 when none. Clear and OnDeserialized reset
    /// it.
    /// </summary>
    [NonSerialized]
    internal int muato = -1;
    /// <summary>
    /// Bar index found by the last data cursor query, or -1 when none; mueih reads it to choose the
    /// cursor colour.
    /// </summary>
    [NonSerialized]
    private int m_iTrackedValueIndex = -1;
    #endregion
    protected override Freezable CreateInstanceCore()
    {
      // Freezable asks for a new instance of the same type. The parameterless constructor gives it
      // default title and label settings.
      return new BarSeries3D();
    }
  }
}
