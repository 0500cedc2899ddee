/*
 * Keeps the data and pixel logic for a series that draws a band between a high and a low value at
 * each X. The code handles HighLowSeries, and treats any other subclass as an AreaSeries whose low
 * is its base value. Points sit in m_points under m_lockDataPoints. PointsToCoords and
 * PointsToColumns turn them into pixel points or per-pixel columns, and each stores an index so
 * the next pass resumes where this one stopped. PointsToColumns also records every column run as
 * cursor resolver data for its sweep page, and the solvers, data cursor and hit test read that
 * back under m_lockCursorResolverData. Dependency property callbacks copy WPF values into the
 * fields the drawing code reads and then invalidate the chart.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

using ElvaRo.WPF.BindableCharting.TypeConverters;
using GradientFillType = ElvaRo.WPF.BindableCharting.GradientFill;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;

using System.Collections.Generic;
using ElvaRo.WPF.BindableCharting.Views.ViewXY;
using ElvaRo.WPF.BindableCharting.Titles;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.Common.InternalExtensions;
using System.Runtime.Serialization;
using ElvaRo.WPF.BindableCharting.DataCursor;

namespace ElvaRo.WPF.BindableCharting.SeriesXY
{

  /// <summary>
  /// Describes a high-low series.
  /// </summary>
  [Serializable]
  [TypeConverter(typeof(GeneralTypeConverter))]
  [Description("HighLow series.")]
  public class HighLowSeriesBase : PointLineSeriesBase, ITrackable, IRealtimeShiftable, IPerPointColoredSeries, IDataReader, ISingleLineSeriesSolveResultReturningSeries, IDataCursor<PointDouble2D>
  {
    #region Properties

    /// <summary>
    /// Delegate for event OldDataDroppedHandler.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    [Description("Delegate for event OldDataDroppedHandler.")]
    public delegate void OldDataDroppedEventHandler(object sender, OldDataDroppedHighLowSeriesBaseEventArgs e);

    /// <summary>
    /// Occurs when old data points have been dropped.
    /// </summary>
    [field: NonSerialized]
    [Description("Occurs when old data points have been dropped.")]
    public event OldDataDroppedEventHandler OldDataDropped;

    #endregion

    #region Protected fields

    /// <summary>
    /// Copy of the Antialias dependency property. AntialiasChanged writes it.
    /// </summary>
    internal bool m_bAntialias;
    /// <summary>
    /// Main area fill, owned by this series. CreateFill builds it yellow, SetFill swaps it, and
    /// Dispose and FreeDrawData release it.
    /// </summary>
    internal Fill m_fill;
    /// <summary>
    /// Second fill, purple by default, built by CreateReversedFill. For a HighLowSeries, the
    /// stencil decision in FreeDrawData reads its style and gradient alongside those of m_fill.
    /// </summary>
    internal Fill m_fillReverse;
    /// <summary>
    /// Copies of UseLimits, ExceedLimit and DeceedLimit. The defaults 100 and 10 are the same as
    /// the dependency property metadata, so field and property agree before any change.
    /// </summary>
    internal bool m_bUseLimits;
    internal double m_dExceedLimit = 100;
    internal double m_dDeceedLimit = 10;

    /// <summary>
    /// Copy of ScrollModePointsKeepLevel. The default of 5 is the registered default, and the
    /// coerce handler keeps later values between 1 and 100.
    /// </summary>
    internal int m_iScrollModePointsKeepLevel = 5;

    /// <summary>
    /// Data points. Only the first m_iActualPointCount entries are read. The searches in this class
    /// assume X ascends with the index, and they access the points under m_lockDataPoints.
    /// </summary>
    internal HighLowSeriesPointCollection m_points;

    /// <summary>
    /// Each ColorRD color is paired with a serialized platform color. After deserialization,
    /// UpdateColorsFromColorUI rebuilds the ColorRD from the platform copy.
    /// </summary>
    [NonSerialized]
    internal ColorRD m_colorSimpleHighlight = ColorRD.FromArgb(128, ColorRD.White);
    private System.Windows.Media.Color m_colorSimpleHighlightUI;

    [NonSerialized]
    internal ColorRD m_colorExceed = ColorRD.Red;
    private System.Windows.Media.Color m_colorExceedUI;

    [NonSerialized]
    internal ColorRD m_colorDeceed = ColorRD.Green;
    private System.Windows.Media.Color m_colorDeceedUI;

    protected const int ciPointInitialSize = 0;

    /// <summary>
    /// Whether the low line is drawn. GetActivePageIndex creates low line pages only while this is
    /// true.
    /// </summary>
    internal bool m_bLineVisibleLow = true;

    /// <summary>
    /// Chooses stencil-based fill. FreeDrawData recomputes it on every call and deserialization
    /// resets it to true.
    /// </summary>
    [NonSerialized]
    internal bool m_bUseStencilFill = true;

    /// <summary>
    /// Cursor resolver data for sweep page 0. PointsToColumns adds one entry per continuous column
    /// run, each with its pixel X span, and the solvers search it.
    /// </summary>
    [NonSerialized]
    internal List<DrawColumnsOnAxisRange<DrawColumnForArea>> m_aCursorResolverDataPage0 = new List<DrawColumnsOnAxisRange<DrawColumnForArea>>();

    /// <summary>
    /// The same resolver data for sweep page 1. FreeDrawData and FreeDrawDataBeforeX clear it.
    /// </summary>
    [NonSerialized]
    internal List<DrawColumnsOnAxisRange<DrawColumnForArea>> m_aCursorResolverDataPage1 = new List<DrawColumnsOnAxisRange<DrawColumnForArea>>();

    /// <summary>
    /// Vertex buffer handles for the low and high lines. FreeDrawData disposes them through the
    /// renderer and nulls them.
    /// </summary>
    [NonSerialized]
    internal object m_vbPageLowLine0;

    [NonSerialized]
    internal object m_vbPageHighLine0;

    /// <summary>
    /// Fill for the legend box icon. FreeDrawData, FreeBitmapFillTexture and
    /// ContainsFillPageOrTempDrawData check it like the other two fills.
    /// </summary>
    internal Fill m_fillLegendIcon;

    /// <summary>
    /// Legend icon draw data for the low line. FreeLegendBoxIconData and FreeDrawData dispose it
    /// and set it to null.
    /// </summary>
    [NonSerialized]
    internal DrawData m_ddLegendIconLineLow;

    //will be disposed
    [NonSerialized]
    internal DrawData m_ddLegendIconPointLow;

    //will be disposed
    [NonSerialized]
    internal List<PagedDrawData> m_ddLineListLow0 = new List<PagedDrawData>();

    /// <summary>
    /// Plain low line draw data, the counterpart of the paged list above. FreeDrawDataBeforeX trims
    /// it and IsPositionOver hit-tests it.
    /// </summary>
    [NonSerialized]
    internal List<DrawData> m_ddLineListLow1 = new List<DrawData>();

    /// <summary>
    /// Paged high line draw data, one PagedDrawData per axis range. GetActivePageIndex adds a page
    /// only while the high line is visible.
    /// </summary>
    [NonSerialized]
    internal List<PagedDrawData> m_ddLineListHigh0 = new List<PagedDrawData>();

    //will be disposed
    [NonSerialized]
    internal List<DrawData> m_ddLineListHigh1 = new List<DrawData>();

    //will be disposed
    [NonSerialized]
    internal List<PagedDrawData> m_ddAreaList0 = new List<PagedDrawData>();

    //will be disposed
    [NonSerialized]
    internal List<DrawData> m_ddAreaList1 = new List<DrawData>();

    //will be disposed
    [NonSerialized]
    internal List<PagedDrawData> m_ddAreaList0Reversed = new List<PagedDrawData>();

    //will be disposed
    [NonSerialized]
    internal List<DrawData> m_ddAreaList1Reversed = new List<DrawData>();

    /// <summary>
    /// Temporary draw data, released by DrawData.Dispose in FreeDrawData and then set to null.
    /// </summary>
    [NonSerialized]
    internal DrawData m_ddReversedTemp;

    //will be disposed
    [NonSerialized]
    internal DrawData m_ddAreaTemp;

    //will be disposed
    [NonSerialized]
    internal List<PagedDrawData> m_ddPointsListLow0 = new List<PagedDrawData>();

    /// <summary>
    /// Plain low point draw data. It is trimmed, hit-tested and disposed together with the paged
    /// list above.
    /// </summary>
    [NonSerialized]
    internal List<DrawData> m_ddPointsListLow1 = new List<DrawData>();

    /// <summary>
    /// Paged high point draw data. GetActivePageIndex adds pages only while m_bPointsVisibleHigh is
    /// set.
    /// </summary>
    [NonSerialized]
    internal List<PagedDrawData> m_ddPointsListHigh0 = new List<PagedDrawData>();

    //will be disposed
    [NonSerialized]
    internal List<DrawData> m_ddPointsListHigh1 = new List<DrawData>();

    //will be disposed
    internal PointShapeStyle m_pointStyleHigh;

    /// <summary>
    /// Point style for the low values. Dispose releases it and SetSubNodeOwners sets its owner.
    /// </summary>
    internal PointShapeStyle m_pointStyleLow;

    /// <summary>
    /// Visibility flags for low and high points. When false, GetActivePageIndex neither creates nor
    /// searches the matching paged lists.
    /// </summary>
    internal bool m_bPointsVisibleLow;

    internal bool m_bPointsVisibleHigh;

    /// <summary>
    /// Line style for the low line. When it is null, GetDataCursorLabelColor falls back to the main
    /// line color.
    /// </summary>
    internal LineStyle m_lineStyleLow;

    [NonSerialized]
    internal float m_fExceedCoordinate = 0;

    [NonSerialized]
    internal float m_fDeceedCoordinate = 0;

    [NonSerialized]
    internal bool m_bShiftOldData;

    [NonSerialized]
    internal float m_fScrollModeOldShiftX;

    [NonSerialized]
    internal float m_fScrollModeOldShiftXPoint;

    /// <summary>
    /// Last column data for continousLine.
    /// </summary>
    [NonSerialized]
    internal DrawColumnForArea m_lastDrawColumnForContinousPoints;

    /// <summary>
    /// Cleared at the end of each FreeDrawData.
    /// </summary>
    [NonSerialized]
    internal bool m_bLimitExceeded;

    /// <summary>
    /// Copy of IndividualPointColoring. Any value other than Off makes PointsToCoords read each
    /// point's color through IColorPointInt.
    /// </summary>
    [NonSerialized]
    internal PointColoringTarget m_eColoringSource;

    /// <summary>
    /// Records whether the last data cursor query picked the low or the high.
    /// GetDataCursorLabelColor reads it, so the label color follows the most recent
    /// GetNearestDataPoint call.
    /// </summary>
    [NonSerialized]
    DataCursorPoint m_nearestDataCursorPointType;

    #endregion

    #region Construction

    /// <summary>
    /// Creates an instance of <see cref="HighLowSeriesBase"/>.
    /// </summary>
    public HighLowSeriesBase()
      : base()
    {
    }

    /// <summary>
    /// Creates an instance of <see cref="HighLowSeriesBase"/>.
    /// </summary>
    public HighLowSeriesBase(ViewXY owner, AxisX axisX, AxisY axisY)
      : base(owner)
    {
      // Both axes are stored before UpdateAxisIndexes runs with the owner, so they are in place
      // when it is called.
      m_axisY = axisY;
      m_axisX = axisX;
      UpdateAxisIndexes(owner);
    }

    /// <summary>
    /// Constructs a <see cref="HighLowSeriesBase"/>.
    /// </summary>
    protected override void Construct()
    {
      // Base construction runs first. The inherited m_pointStyle is then disposed and set to null,
      // which leaves the high and low point style fields as the point styles this class disposes.
      base.Construct();

      if (null != m_pointStyle)
      {
        m_pointStyle.Dispose();
        m_pointStyle = null;
      }

      // Both fills are built before the colors are synchronized. CreateFill also sets
      // FillProperty.
      CreateFill();
      CreateReversedFill();

      // Derives the platform colors from the ColorRD defaults. The next three calls push them into
      // the dependency properties with SetCurrentValue, which sets the effective value without
      // making it a local value.
      UpdateColorsFromColorRD();

      SetCurrentValue(ExceedColorProperty, m_colorExceedUI);
      SetCurrentValue(DeceedColorProperty, m_colorDeceedUI);
      SetCurrentValue(SimpleHighlightColorProperty, m_colorSimpleHighlightUI);
    }

    #endregion

    #region Initialization and termination

    /// <summary>
    /// The setters keep each pair in step: the platform color is stored first and the ColorRD copy
    /// is converted from it.
    /// </summary>
    void SetDeceedColor(System.Windows.Media.Color color)
    {
      m_colorDeceedUI = color;
      m_colorDeceed = m_colorDeceedUI.ToColorRD();
    }
    void SetExceedColor(System.Windows.Media.Color color)
    {
      m_colorExceedUI = color;
      m_colorExceed = m_colorExceedUI.ToColorRD();
    }
    void SetSimpleHightLightColor(System.Windows.Media.Color color)
    {
      m_colorSimpleHighlightUI = color;
      m_colorSimpleHighlight = m_colorSimpleHighlightUI.ToColorRD();
    }
    /// <summary>
    /// ColorRD to platform direction, used by Construct.
    /// </summary>
    void UpdateColorsFromColorRD()
    {
      m_colorDeceedUI = m_colorDeceed.ToPlatColor();
      m_colorExceedUI = m_colorExceed.ToPlatColor();
      m_colorSimpleHighlightUI = m_colorSimpleHighlight.ToPlatColor();
    }

    /// <summary>
    /// Platform to ColorRD direction. OnDeserialized calls it because only the platform colors are
    /// serialized.
    /// </summary>
    void UpdateColorsFromColorUI()
    {
      m_colorDeceed = m_colorDeceedUI.ToColorRD();
      m_colorExceed = m_colorExceedUI.ToColorRD();
      m_colorSimpleHighlight = m_colorSimpleHighlightUI.ToColorRD();
    }

    /// <summary>
    /// Creates fill style.
    /// </summary>
    protected virtual void CreateFill()
    {
      // Any previous fill is disposed before a new one owned by this series replaces it.
      if (null != m_fill)
      {
        m_fill.Dispose();
      }

      m_fill = new Fill(this);

      // SetColorRD updates the ColorRD and platform fields of the fill by reference. The platform
      // color is then pushed into Fill.ColorProperty.
      ChartTools.SetColorRD(ref m_fill.m_color, ColorRD.Yellow, ref m_fill.m_colorUI);
      m_fill.SetCurrentValue(Fill.ColorProperty, m_fill.m_color.ToPlatColor());

      // Setting FillProperty runs FillChanged. That callback finds m_fill already equal to the new
      // value and returns at once.
      SetCurrentValue(FillProperty, m_fill);
    }

    /// <summary>
    /// Creates fillReverse.
    /// </summary>
    protected virtual void CreateReversedFill()
    {
      // Builds the reverse fill the same way as CreateFill but purple. No dependency property is
      // set for it here.
      if (null != m_fillReverse)
      {
        m_fillReverse.Dispose();
      }

      m_fillReverse = new Fill(this);

      ChartTools.SetColorRD(ref m_fillReverse.m_color, ColorRD.Purple, ref m_fillReverse.m_colorUI);
      m_fillReverse.SetCurrentValue(Fill.ColorProperty, m_fillReverse.m_color.ToPlatColor());
    }

    /// <summary>
    /// Creates line style.
    /// </summary>
    protected override void CreateLineStyle()
    {
      // Defaults: width 2, normal antialiasing, lime color. Each is written to the field first and
      // then mirrored into the style's dependency properties.
      base.CreateLineStyle();

      m_lineStyle.m_dWidth = 2d;
      m_lineStyle.m_enumAntiAliasing = LineAntialias.Normal;

      ChartTools.SetColorRD(ref m_lineStyle.m_color, ColorRD.Lime, ref m_lineStyle.m_colorUI);

      m_lineStyle.SetCurrentValue(LineStyle.WidthProperty, m_lineStyle.m_dWidth);
      m_lineStyle.SetCurrentValue(LineStyle.AntiAliasingProperty, m_lineStyle.m_enumAntiAliasing);
      m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, m_lineStyle.m_color.ToPlatColor());
    }

    /// <summary>
    /// Creates title object.
    /// </summary>
    protected override void CreateTitle()
    {
      // The title starts with empty text, no shadow, right and top alignment, black color and the
      // default high-low title font.
      base.CreateTitle();

      m_title.m_shadow.m_style = TextShadowStyle.Off;
      m_title.m_strTitleText = "";
      m_title.m_enumHorizAlign = AlignmentHorizontal.Right;
      m_title.m_enumVertAlign = AlignmentVertical.Top;

      // Disposes the old platform font reference before a new one is made from the default font.
      if (null != m_title.m_fontRef)
      {
        m_title.m_fontRef.Dispose();
      }

      m_title.m_font = DefaultFonts.Create(FontUsage.HighLowSeriesBaseTitle);
      m_title.m_fontRef = m_title.m_font.ToPlatFont(m_title);

      ChartTools.SetColorRD(ref m_title.m_color, ColorRD.Black,
        ref m_title.m_colorUI);

      m_title.m_shadow.SetCurrentValue(TextShadow.StyleProperty, m_title.m_shadow.m_style);
      m_title.SetCurrentValue(TitleBase.TextProperty, m_title.m_strTitleText);
      m_title.SetCurrentValue(SeriesTitle.HorizontalAlignProperty, m_title.m_enumHorizAlign);
      m_title.SetCurrentValue(SeriesTitle.VerticalAlignProperty, m_title.m_enumVertAlign);
      m_title.SetCurrentValue(SeriesTitle.FontProperty, m_title.m_fontRef);
      m_title.SetCurrentValue(SeriesTitle.ColorProperty, m_title.m_color.ToPlatColor());

      SetCurrentValue(TitleProperty, m_title);
    }

    #endregion

    #region Not IChartNode implementation

    /// <summary>
    /// Returns the legend box flag together with the title text, whether or not that text is empty.
    /// </summary>
    internal override bool IsTitleShownInLegendBox(out string titleText)
    {
      titleText = m_title.m_strTitleText;
      return m_bShowInLegendBox;
    }

    internal override ColorRD GetTitleTextColor()
    {
      return m_title.m_color;
    }

    #endregion

    #region Misc. stuff

    /// <summary>
    /// Reads X, low and high of one point. An AreaSeries reports its base value as the low.
    /// Example: base 0 and point (5, YLow 3, YHigh 8) give (5, 0, 8). The index is not
    /// range-checked.
    /// </summary>
    internal void GetSeriesDataXFromIndex(int index, out double dX, out double dLow, out double dHigh)
    {
      dX = m_points[index].X;

      AreaSeries area = this as AreaSeries;
      if (null != area)
      {
        dLow = area.m_dBaseValue;
      }
      else
      {
        dLow = m_points[index].YLow;
      }

      dHigh = m_points[index].YHigh;
    }

    /// <summary>
    /// Finds the pixel low and high under fCenterX. Without interpolation it snaps to the nearest
    /// solved column. With interpolation it blends linearly between two adjacent points. Example:
    /// points at pixel 100 (low 300, high 200) and 110 (low 280, high 180) with fCenterX 104 give a
    /// fraction of 0.4, so low = 300 + 0.4 × (−20) = 292 and high = 192.
    /// </summary>
    internal void CalculateYCoordinate(ref float fCenterX, LineSeriesCoordinateSolveResult lssr, bool bInterpolateY, ref float low, ref float high, double xMin, double xMax)
    {
      int nPoints = m_iActualPointCount;

      if (bInterpolateY == true)
      {
        float fNearestPointCoordX = lssr.NearestX;
        float fNearestPointCoordX2 = lssr.NearestX;

        // The cursor sits exactly on the nearest column, so that column's own top and bottom are
        // used without interpolation.
        if (fCenterX == lssr.NearestX)
        {
          low = lssr.CoordBottom;
          high = lssr.CoordTop;
          return;
        }

        bool fNeighborToLeft = false;
        // True when the cursor lies on the side of the nearest column that comes earlier in data
        // order. On a normal axis that is to its left; on a reversed X axis it is to its right.
        // The segment then starts one point before MinIndex.
        fNeighborToLeft = ((lssr.NearestX < fCenterX && m_axisX.m_bReversed) || (fCenterX < lssr.NearestX && m_axisX.m_bReversed == false));

        // Finds the axis range under the cursor so the neighbouring points are mapped to pixels
        // with the same range the cursor is in.
        int pageIndex = m_axisX.GetSweepPageIndexFromCoordinate(fCenterX);
        AxisRange range = m_axisX.GetAxisRangeOnPoint((int)fCenterX, 0, pageIndex, true);

        if (fNeighborToLeft == true)
        {
          int leftValueIndex = lssr.MinIndex - 1;
          // No earlier point exists, so the result snaps to the nearest column and moves fCenterX
          // onto it.
          if (leftValueIndex < 0)
          {
            fCenterX = lssr.NearestX;
            low = lssr.CoordBottom;
            high = lssr.CoordTop;
            return;
          }

          // Both ends of the segment must exist: leftValueIndex + 1 has to be a valid point index.
          if (leftValueIndex < nPoints - 1)
          {
            double dXIndexPoint;
            double dYIndexPoint;
            double dYIndexPoint2;
            GetSeriesDataXFromIndex(leftValueIndex, out dXIndexPoint, out dYIndexPoint, out dYIndexPoint2);

            fNearestPointCoordX = m_axisX.ValueToCoordNonDPI(dXIndexPoint, false, range);
            float fNearestPointCoordYBottom = m_axisY.ValueToCoordNonDPI(dYIndexPoint);
            float fNearestPointCoordYTop = m_axisY.ValueToCoordNonDPI(dYIndexPoint2);

            GetSeriesDataXFromIndex(leftValueIndex + 1, out dXIndexPoint, out dYIndexPoint, out dYIndexPoint2);

            fNearestPointCoordX2 = m_axisX.ValueToCoordNonDPI(dXIndexPoint, false, range);
            float fNearestPointCoordYBottom2 = m_axisY.ValueToCoordNonDPI(dYIndexPoint);
            float fNearestPointCoordYTop2 = m_axisY.ValueToCoordNonDPI(dYIndexPoint2);

            // The two points map to the same pixel X, so there is no width to divide by and the
            // first point's pixels are used.
            float fWidth = fNearestPointCoordX2 - fNearestPointCoordX;
            if (fWidth == 0)
            {
              low = fNearestPointCoordYBottom;
              high = fNearestPointCoordYTop;
              return;
            }

            // Same fraction for low and high: (fCenterX − start X) / width, applied to each end's
            // pixel difference.
            float fHeight = fNearestPointCoordYBottom2 - fNearestPointCoordYBottom;

            low = fNearestPointCoordYBottom + (((fCenterX - fNearestPointCoordX) / fWidth) * fHeight);

            fHeight = fNearestPointCoordYTop2 - fNearestPointCoordYTop;

            high = fNearestPointCoordYTop + (((fCenterX - fNearestPointCoordX) / fWidth) * fHeight);
            return;
          }
          else
          {
            // Cannot form a pair, so the result snaps to the nearest column.
            fCenterX = lssr.NearestX;
            low = lssr.CoordBottom;
            high = lssr.CoordTop;
            return;
          }
        }
        else
        {
          // The cursor is on the later side, so the segment runs from MinIndex to MinIndex + 1.
          // When MinIndex is the last point, no assignment runs and low, high and fCenterX keep
          // the values passed in.
          int leftValueIndex = lssr.MinIndex;

          if (leftValueIndex < nPoints - 1)
          {
            double dXIndexPoint;
            double dYIndexPoint;
            double dYIndexPoint2;
            GetSeriesDataXFromIndex(leftValueIndex, out dXIndexPoint, out dYIndexPoint, out dYIndexPoint2);

            fNearestPointCoordX = m_axisX.ValueToCoordNonDPI(dXIndexPoint, false, range);
            float fNearestPointCoordYBottom = m_axisY.ValueToCoordNonDPI(dYIndexPoint);
            float fNearestPointCoordYTop = m_axisY.ValueToCoordNonDPI(dYIndexPoint2);

            GetSeriesDataXFromIndex(leftValueIndex + 1, out dXIndexPoint, out dYIndexPoint, out dYIndexPoint2);

            fNearestPointCoordX2 = m_axisX.ValueToCoordNonDPI(dXIndexPoint, false, range);
            float fNearestPointCoordYBottom2 = m_axisY.ValueToCoordNonDPI(dYIndexPoint);
            float fNearestPointCoordYTop2 = m_axisY.ValueToCoordNonDPI(dYIndexPoint2);

            float fWidth = fNearestPointCoordX2 - fNearestPointCoordX;
            if (fWidth == 0)
            {
              low = fNearestPointCoordYBottom;
              high = fNearestPointCoordYTop;
              return;
            }

            float fHeight = fNearestPointCoordYBottom2 - fNearestPointCoordYBottom;

            low = fNearestPointCoordYBottom + (((fCenterX - fNearestPointCoordX) / fWidth) * fHeight);

            fHeight = fNearestPointCoordYTop2 - fNearestPointCoordYTop;

            high = fNearestPointCoordYTop + (((fCenterX - fNearestPointCoordX) / fWidth) * fHeight);

            return;
          }
        }
      }
      else
      {
        // Snapping: the returned X is moved to the column's pixel as well, so the caller draws at
        // the data column and not at the mouse.
        fCenterX = lssr.NearestX;
        low = lssr.CoordBottom;
        high = lssr.CoordTop;
      }
    }

    /// <summary>
    /// Frees unmanaged resources and performs other cleanup operations before the
    /// <see cref="SeriesXYBase"/> is reclaimed by garbage collection.
    /// </summary>
    /// <param name="disposing">
    /// Indicates whether Dispose or destructor called this method.
    /// </param>
    protected override void Dispose(bool disposing)
    {
      // Only an explicit Dispose releases the owned fills, styles and draw data. Both paths then
      // drop the references before the base class cleans up.
      if (disposing)
      {
        if (null != m_fill)
        {
          m_fill.Dispose();
        }
        if (null != m_fillReverse)
        {
          m_fillReverse.Dispose();
        }
        if (null != m_fillLegendIcon)
        {
          m_fillLegendIcon.Dispose();
        }

        if (null != m_lineStyleLow)
        {
          m_lineStyleLow.Dispose();
        }

        if (null != m_pointStyleHigh)
        {
          m_pointStyleHigh.Dispose();
        }

        if (null != m_pointStyleLow)
        {
          m_pointStyleLow.Dispose();
        }

        if (null != m_fillLegendIcon)
        {
          m_fillLegendIcon.Dispose();
        }

        // Passes false so draw data is released as for an unchanged rendering engine.
        FreeDrawData(false);
      }

      m_fill = null;
      m_fillReverse = null;
      m_fillLegendIcon = null;

      m_vbPageLowLine0 = null;
      m_vbPageHighLine0 = null;

      m_lineStyleLow = null;
      m_pointStyleHigh = null;
      m_pointStyleLow = null;

      base.Dispose(disposing);
    }

    /// <summary>Requests the series to invalidate the series rendering data.
    /// </summary>
    public override void InvalidateData()
    {
      // Refreshes XMin and XMax from the first and last points before the base invalidation. This
      // relies on ascending X. An empty series leaves the stats as they were.
      if (0 < m_iActualPointCount)
      {
        m_stat.XMin = m_points[0].X;
        m_stat.XMax = m_points[m_iActualPointCount - 1].X;
      }

      base.InvalidateData();
    }

    /// <summary>Delete all data points before x value given.</summary>
    /// <param name="xValue">X value</param>
    public void DeletePointsBeforeX(double xValue)
    {
      // For AxisX's scroll drop, as for PointLineSeries: the collection drops
      // the points, and the incremental resume indexes shift down by the removed count, clamped
      // at -1.
      lock (m_lockDataPoints)
      {
        // Nothing to drop on an empty or missing collection. Otherwise the removed count is the
        // drop in Count. Example: a resume index of 7 with 5 points removed becomes 2; with 10
        // removed it becomes −3 and is clamped to −1, which makes the next pass seek its start by
        // X.
        if (m_iActualPointCount < 1 || m_points == null)
          return;
        // Count is read before the removal so that the difference gives how many points went.
        int countBefore = m_points.Count;
        m_points.RemoveAllBefore(xValue);
        m_iActualPointCount = m_points.Count;
        int removedPointCount = countBefore - m_iActualPointCount;
        // Point count and X bounds are refreshed under the same lock, so readers never see stats
        // from before the drop.
        m_stat.PointCount = m_iActualPointCount;
        if (0 < m_iActualPointCount)
        {
          m_stat.XMin = m_points[0].X;
          m_stat.XMax = m_points[m_iActualPointCount - 1].X;
        }
        m_iLinePreviousUpdateLastSampleIndex -= removedPointCount;
        if (m_iLinePreviousUpdateLastSampleIndex < -1)
          m_iLinePreviousUpdateLastSampleIndex = -1;
        m_iPointsPreviousUpdateLastSampleIndex -= removedPointCount;
        if (m_iPointsPreviousUpdateLastSampleIndex < -1)
          m_iPointsPreviousUpdateLastSampleIndex = -1;
      }
    }

    /// <summary>
    /// Assigning the same instance does nothing. Otherwise the old fill is disposed first. A null
    /// value is replaced by a fresh default from CreateFill, which also writes FillProperty, so the
    /// series never stays without a fill.
    /// </summary>
    void SetFill(Fill value)
    {
      if (m_fill == value)
      {
        return;
      }

      if (null != m_fill)
      {
        m_fill.Dispose();
      }

      m_fill = value;

      if (null != m_fill)
      {
        m_fill.SetSubNodeOwners(this);
      }
      else
      {
        CreateFill();
      }
    }

    /// <summary>
    /// Explicit interface access to the per-point coloring target, read straight from the field.
    /// </summary>
    PointColoringTarget IPerPointColoredSeries.PointColoringTaget
    {
      get
      {
        return m_eColoringSource;
      }
    }
    #endregion

    #region Public methods

    /// <summary>
    /// Releases every draw data list for areas, lines and points on both pages, clears the cursor
    /// resolver data, frees the fills and the legend icons, and then decides stencil use for the
    /// next build. Until PointsToColumns runs again, the solvers find no columns and report
    /// NoPointsFound.
    /// </summary>
    internal override void FreeDrawData(bool engineChanged = false)
    {
      m_ddAreaList0.DisposeAllAndClear();
      m_ddAreaList0Reversed.DisposeAllAndClear();
      m_ddAreaList1.DisposeAllAndClear();
      m_ddAreaList1Reversed.DisposeAllAndClear();

      m_ddLineList0.DisposeAllAndClear();
      m_ddLineList1.DisposeAllAndClear();
      m_ddLineListHigh0.DisposeAllAndClear();
      m_ddLineListHigh1.DisposeAllAndClear();
      m_ddLineListLow0.DisposeAllAndClear();
      m_ddLineListLow1.DisposeAllAndClear();

      m_ddPointsList0.DisposeAllAndClear();
      m_ddPointsList1.DisposeAllAndClear();
      m_ddPointsListHigh0.DisposeAllAndClear();
      m_ddPointsListHigh1.DisposeAllAndClear();
      m_ddPointsListLow0.DisposeAllAndClear();
      m_ddPointsListLow1.DisposeAllAndClear();

      // Resolver runs describe the draw data just released, so they go too. This keeps the cursor
      // from reading stale columns.
      if (m_aCursorResolverDataPage0 != null)
      {
        m_aCursorResolverDataPage0.Clear();
      }

      if (m_aCursorResolverDataPage1 != null)
      {
        m_aCursorResolverDataPage1.Clear();
      }

      if (null != m_fill)
      {
        m_fill.FreeDrawData();
      }

      if (null != m_fillReverse)
      {
        m_fillReverse.FreeDrawData();
      }

      if (null != m_fillLegendIcon)
      {
        m_fillLegendIcon.FreeDrawData();
      }

      DrawData.DisposeAndNull(ref m_ddLegendIconLine);
      DrawData.DisposeAndNull(ref m_ddLegendIconLineLow);
      DrawData.DisposeAndNull(ref m_ddLegendIconPoint);
      DrawData.DisposeAndNull(ref m_ddLegendIconPointLow);

      DrawData.Dispose(m_ddLineNewData);

      DrawData.Dispose(m_ddAreaTemp);
      DrawData.Dispose(m_ddReversedTemp);

      // Vertex buffers can only be released through a live renderer, so they are disposed only
      // while the chart reference is valid.
      if (m_chart.IsValidRef() && m_chart.m_rd != null)
      {
        m_chart.m_rd.DisposeVertexBuffer(ref m_vbPageLowLine0);
        m_chart.m_rd.DisposeVertexBuffer(ref m_vbPageHighLine0);
      }
      else
      {
        // Without a renderer, a not-disposed warning is raised only when some fill, page buffer or
        // temporary draw data still exists.
        if(ContainsFillPageOrTempDrawData())
        {
          LightningChart.WarnNotDiposed(1, true);
        }
      }

      FreeBitmapFillTexture();

      m_vbPageLowLine0 = null;
      m_vbPageHighLine0 = null;

      m_ddLineNewData = null;

      m_ddAreaTemp = null;
      m_ddReversedTemp = null;


      // −1 makes the next continuous line start afresh instead of joining to the released data.
      m_iNextContinuousLinePointIndex = -1;

      // Stencil choice. A palette turns it off and clip areas turn it on. Otherwise an AreaSeries
      // uses it unless its fill is ColorOnly without gradient. A HighLowSeries uses it when the
      // fill style is not ColorOnly, when the fill has a gradient and the reverse fill is not
      // ColorOnly, or when the reverse fill has a gradient. Example: both fills ColorOnly with
      // GradientFillType.None give false.
      if (m_bUsePalette)
      {
        m_bUseStencilFill = false;
      }
      else if (null != m_aClipAreas && 0 < m_aClipAreas.Count)
      {
        m_bUseStencilFill = true;
      }
      else
      {
        m_bUseStencilFill = (this is AreaSeries && null != m_fill && !(m_fill.m_enumStyle == RectFillStyle.ColorOnly && m_fill.m_enumGradientFillType == GradientFillType.None)) ||
          (this is HighLowSeries && null != m_fill && (m_fill.m_enumStyle != RectFillStyle.ColorOnly || (m_fill.m_enumGradientFillType != GradientFillType.None && m_fillReverse.m_enumStyle != RectFillStyle.ColorOnly) || m_fillReverse.m_enumGradientFillType != GradientFillType.None));
      }

      m_bLimitExceeded = false;

      // The base class frees its own draw data last, after the fields it also knows, such as
      // m_ddLineList0, have been cleared here.
      base.FreeDrawData(engineChanged);
    }

    /// <summary>
    /// Reports whether any fill still holds fill or stencil draw data, or whether a page vertex
    /// buffer, legend icon or new-data draw data is still set. FreeDrawData uses the result only to
    /// decide whether to raise the warning.
    /// </summary>
    private bool ContainsFillPageOrTempDrawData()
    {
      bool containsFillDrawData = false;
      if(null!= m_fill)
      {
        containsFillDrawData = ((m_fill.m_ddFill != null) || (m_fill.m_ddStencil != null));
      }
      if(m_fillReverse != null)
      {
        containsFillDrawData |= ((m_fillReverse.m_ddFill != null) || (m_fillReverse.m_ddStencil != null));
      }
      if(m_fillLegendIcon != null)
      {
        containsFillDrawData |= ((m_fillLegendIcon.m_ddFill != null) || (m_fillLegendIcon.m_ddStencil != null));
      }
      if (m_vbPageLowLine0 != null)
      {
        containsFillDrawData = true;
      }
      if (m_vbPageHighLine0 != null)
      {
        containsFillDrawData = true;
      }
      if (m_ddLegendIconLine != null)
      {
        containsFillDrawData = true;
      }
      if (m_ddLegendIconLineLow != null)
      {
        containsFillDrawData = true;
      }
      if (m_ddLegendIconPoint != null)
      {
        containsFillDrawData = true;
      }
      if (m_ddLegendIconPointLow != null)
      {
        containsFillDrawData = true;
      }
      if (m_ddLineNewData != null)
      {
        containsFillDrawData = true;
      }      
      return containsFillDrawData;
    }

    /// <summary>
    /// A texture handle of 0 or above marks an allocated texture. DisposeTexture takes it by
    /// reference so the field is updated, and each of the three fills is checked separately.
    /// </summary>
    internal void FreeBitmapFillTexture()
    {
      if (null != m_fill && null != m_fill.m_bitmapFill && 0 <= m_fill.m_bitmapFill.m_texture)
      {
        m_chart.DisposeTexture(ref m_fill.m_bitmapFill.m_texture);
      }

      if (null != m_fillReverse && null != m_fillReverse.m_bitmapFill && 0 <= m_fillReverse.m_bitmapFill.m_texture)
      {
        m_chart.DisposeTexture(ref m_fillReverse.m_bitmapFill.m_texture);
      }


      if (null != m_fillLegendIcon && null != m_fillLegendIcon.m_bitmapFill && 0 <= m_fillLegendIcon.m_bitmapFill.m_texture)
      {
        m_chart.DisposeTexture(ref m_fillLegendIcon.m_bitmapFill.m_texture);
      }
    }

    /// <summary>
    /// The base class frees the shared legend icons, then the low line and low point icons held
    /// here are released.
    /// </summary>
    internal override void FreeLegendBoxIconData()
    {
      base.FreeLegendBoxIconData();
      DrawData.DisposeAndNull(ref m_ddLegendIconLineLow);
      DrawData.DisposeAndNull(ref m_ddLegendIconPointLow);
    }

    /// <summary>
    /// Gets the X-axis minimum and maximum values.
    /// </summary>
    /// <param name="xMin"></param>
    /// <param name="xMax"></param>
    /// <returns></returns>
    public override bool GetXMinMax(out double xMin, out double xMax)
    {
      // Outputs are zeroed first so an empty series returns false with 0 and 0. Otherwise the
      // first and last points give the range, which assumes ascending X.
      xMin = 0;
      xMax = 0;

      if (m_iActualPointCount <= 0)
      {
        return false;
      }

      xMin = m_points[0].X;
      xMax = m_points[m_iActualPointCount - 1].X;
      return true;
    }


    /// <summary>
    /// Gets the series data Y minimum and maximum values between specific X range. 
    /// </summary>
    /// <param name="yMin"></param>
    /// <param name="yMax"></param>
    /// <param name="xRangeMin"></param>
    /// <param name="xRangeMax"></param>
    /// <param name="ignoreZeros"></param>
    /// <returns></returns>
    public override bool GetMinMaxFromXRange(out double yMin, out double yMax, double xRangeMin, double xRangeMax, bool ignoreZeros)
    {
      // A negative seek result means an empty series or all points left of the range: nothing
      // lies in the range.
      int iStart = SeekVisibleRangeStartPointIndex(xRangeMin, 0);

      // The Y outputs get inverted sentinels, MaxValue as the minimum and MinValue as the maximum,
      // so a caller merging ranges is left unchanged.
      if (iStart < 0)
      {
        yMin = double.MaxValue;
        yMax = double.MinValue;
        return false;
      }

      double candidate = double.MaxValue;
      double maxValue = double.MinValue;
      double valY;
      double valY2; //low
      bool valuesFound = false;

      // The seek returns the point at or before xRangeMin, so one point just left of the range
      // also counts. Example: X values 0, 10 and 20 with range 15..25 start at index 1, and the
      // values at 10 and 20 are used.
      for (int n = iStart; n < m_iActualPointCount; ++n)
      {
        //abort
        if (m_points[n].X > xRangeMax)
        {
          break;
        }

        //high
        valY = m_points[n].YHigh;
        // With ignoreZeros, an exact 0 is skipped for that side only. The other side of the same
        // point still counts.
        if (false == ignoreZeros || 0 != valY)
        {
          if (valY > maxValue)
          {
            maxValue = valY;
          }
          if (valY < candidate)
          {
            candidate = valY;
          }
        }

        //low
        valY2 = m_points[n].YLow;
        if (false == ignoreZeros || 0 != valY2)
        {
          if (valY2 > maxValue)
          {
            maxValue = valY2;
          }
          if (valY2 < candidate)
          {
            candidate = valY2;
          }
        }
        // Set for every point reached in range, even when ignoreZeros skipped both of its values.
        // In that case the outputs can still be the sentinels.
        valuesFound = true;

      } //for

      yMin = candidate;
      yMax = maxValue;

      return valuesFound;
    }

    /// <summary>
    /// Oldschool point to coordinate conversion
    /// </summary>
    /// <param name="xAxisMin"></param>
    /// <param name="xAxisMax"></param>
    /// <param name="aLowPoints"></param>
    /// <returns></returns>
    internal PointFloat[] PointsToCoords(double xAxisMin,
      double xAxisMax,
      int chartWidth,
      int graphMarginLeft,
      int graphMarginRight,
      int sweepPageIndex,
      double firstValueToDraw,
      int seekStartPointsRewind,
      out PointFloat[] aLowPoints,
      double oldShiftError,
      out int[] colors)
    {
      // Defaults for the early returns: empty colors, no low points and a null result.
      colors = new int[0];

      aLowPoints = null;

      if (m_axisY == null || m_axisX == null || m_chart == null || m_iActualPointCount < 1)
      {
        return null;
      }

      float graphTop;
      float graphHeight;
      // Y is mapped into the axis segment's own top and height, so stacked Y axes each get their
      // own band.
      m_axisY.GetGraphSegmentTopAndHeight(out graphTop, out graphHeight);

      bool reversedX = m_axisX.m_bReversed;
      bool reversedY = m_axisY.m_bReversed;
      // Default X mapping from the chart width and margins. On a reversed axis the end moves one
      // pixel left so the last pixel stays inside.
      double graphMiddle = graphMarginLeft;
      double graphEnd = chartWidth - graphMarginRight;
      if (reversedX)
      {
        graphEnd--;
      }
      double graphSize = chartWidth - graphMiddle - graphMarginRight;
      double supportMin = m_axisY.m_dMinimum;
      double supportMax = m_axisY.m_dMaximum;

      bool logarithmicY = m_axisY.m_scaleType == ScaleType.Logarithmic;
      bool logarithmicX = (m_axisX.m_scaleType == ScaleType.Logarithmic);
      double logBase = m_axisX.m_dLogBase;
      double exponentMin = m_axisX.LogClamp(xAxisMin);
      double exponentMax = m_axisX.LogClamp(xAxisMax);


      // Factors stay 1 when an axis span is zero, so the divisions below are avoided. Example:
      // width 800, margins 50 and 30, range 0..100 give (800 − 1 − 80) / 100 = 7.19 pixels per
      // unit.
      double valueToCoordFactor = 1;
      double supportFactor = 1;

      if (xAxisMax - xAxisMin != 0)
      {
        valueToCoordFactor = (chartWidth - 1 - graphMarginLeft - graphMarginRight) / (xAxisMax - xAxisMin);
      }

      if ((supportMax - supportMin) != 0)
      {
        supportFactor = (graphHeight - 1) / (supportMax - supportMin);
      }

      // On sweep page 0 with an active axis range, the range's rectangle, limits and the page 0 X
      // factor replace the margin-based values.
      if (sweepPageIndex == 0)
      {
        if (null != m_axisX.m_activeAxisRange && null != m_axisX.m_drawingSettings)
        {
          graphMiddle = m_axisX.m_activeAxisRange.DrawRectangle.Left;
          graphEnd = m_axisX.m_activeAxisRange.DrawRectangle.Right;
          valueToCoordFactor = m_axisX.m_drawingSettings.PageSettings0.XFactor;
          graphSize = m_axisX.m_activeAxisRange.DrawRectangle.Width;
          xAxisMin = m_axisX.m_activeAxisRange.Minimum;
          xAxisMax = m_axisX.m_activeAxisRange.Maximum;
        }
      }

      int pointIndex = -1;
      PointFloat[] points = null;

      bool colored = m_eColoringSource != PointColoringTarget.Off;

      lock (m_lockDataPoints)
      {
        // Drawing never starts left of the axis minimum or of firstValueToDraw.
        double dStartX = System.Math.Max(xAxisMin, firstValueToDraw);

        // The whole series lies left of the start, so there are no coordinates to return.
        if (m_points[m_iActualPointCount - 1].X < dStartX)
        {
          return null;
        }

        // −1 means there is no resume index. The start is then found by X, using the last seek
        // index of this sweep page as a hint. Otherwise the pass continues right after the last
        // sample handled before.
        if (m_iPointsPreviousUpdateLastSampleIndex == -1)
        {
          dStartX = System.Math.Max(dStartX, m_dPointsPreviousUpdateLastPointX);

          int start = m_iPointsLastRangeSeekStartPointIndex0;
          if (sweepPageIndex == 1)
          {
            start = m_iPointsLastRangeSeekStartPointIndex1;
          }

          pointIndex = this.SeekVisibleRangeStartPointIndex(dStartX, start);
        }
        else
        {
          pointIndex = m_iPointsPreviousUpdateLastSampleIndex + 1;
        }

        // Steps back seekStartPointsRewind samples, clamped at 0, so joins are drawn again.
        // Example: resume 12 with rewind 3 gives 9; resume 2 with rewind 3 gives 0.
        if (pointIndex < seekStartPointsRewind)
        {
          pointIndex = 0;
        }
        else
        {
          pointIndex -= seekStartPointsRewind;
        }

        // With overlapping scale breaks, the start is sought again from the axis minimum, using
        // one sample before the current index as the hint.
        if (m_axisX.HasOverlappingEnabledScaleBreaks(sweepPageIndex))
        {
          pointIndex = this.SeekVisibleRangeStartPointIndex(xAxisMin, (pointIndex > 0) ? pointIndex - 1 : 0);
        }

        if (pointIndex < 0)
        {
          return null;
        }


        // Remembers where this page's search began so the next seek on the same page starts
        // nearby.
        if (sweepPageIndex == 1)
        {
          m_iPointsLastRangeSeekStartPointIndex1 = pointIndex;
        }
        else
        {
          m_iPointsLastRangeSeekStartPointIndex0 = pointIndex;
        }

        m_stat.PointCount = m_iActualPointCount;
        if (pointIndex <= m_iActualPointCount - 1)
        {
          m_stat.VisibleXMin = m_points[pointIndex].X;
        }

        //length of array, only as a starting point
        int iLength = m_iActualPointCount - pointIndex + 1;


        // Arrays are sized for every remaining sample and trimmed to the real count at the end.
        points = new PointFloat[iLength];
        colors = new int[iLength];

        // Any series that is not a HighLowSeries is cast to AreaSeries, and its base value becomes
        // the low.
        bool isHighLowSeries = this is HighLowSeries;
        double dBaseLine = 0;
        if (!isHighLowSeries)
        {
          dBaseLine = ((AreaSeries)this).m_dBaseValue;
        }

        if (isHighLowSeries)
        {
          aLowPoints = new PointFloat[iLength];
        }


        int pointIndex2 = 0;

        double visibleYMin = double.MaxValue;
        double visibleYMax = double.MinValue;
        // Stats are brought up to date for the whole series first. The loop then widens the
        // visible Y bounds passed by reference.
        UpdateStatsXMinXMaxVisibleXMaxAndVisibleYMinAndYMax(this, ref visibleYMin, ref visibleYMax, m_iActualPointCount - 1);

        int visiblePointCount = 0;
        bool drawingLimitReached = false;
        double dx = 0;
        double dyh = 0;
        double dyl = 0;
        if (!isHighLowSeries)
        {
          dyl = dBaseLine;
        }


        double coordX = 0;
        float endCoordX = 0;
        float lastCoordX = 0;
        double endY = 0;
        double yFactor = graphHeight - 1;
        bool dataBreaking = IsDataBreakingEnabled();
        bool dataBreakingWithNaN = dataBreaking && m_dataBreaking.m_bValueIsNaN;


        // Every sample from the start is counted as visible, including those skipped by data
        // breaking.
        for (int index = pointIndex; index < m_iActualPointCount; ++index)
        {
          ++visiblePointCount;

          float finalCoordY = 0;

          dx = m_points[index].X;
          dyh = m_points[index].YHigh;

          // First break test, on X and high: equal to the break value, or NaN while NaN breaking
          // is on. A broken sample produces no coordinate.
          if (!dataBreaking ||
              //full condition
            !(
            //_break_nan_
            (dataBreakingWithNaN && ChartTools.IsNaN(dyh)) ||
            (dataBreakingWithNaN && ChartTools.IsNaN(dx)) ||
            //_break_
            (dyh == m_dataBreaking.m_dValue) || (dx == m_dataBreaking.m_dValue)
            )
          )
          {
            if (isHighLowSeries)
            {
              dyl = m_points[index].YLow;
            }

            // Second break test, on the low. For an AreaSeries the low is the base value, so a
            // base line equal to the break value does not break the series. Example: base 0 with
            // break value 0 passes.
            if (!dataBreaking ||
              //full condition
               !(
              //_break_nan_
               ((dataBreakingWithNaN && isHighLowSeries && ChartTools.IsNaN(dyl)) || (dataBreakingWithNaN && ChartTools.IsNaN(dx))) ||
              //_break_
               (dyl == m_dataBreaking.m_dValue && dyl != dBaseLine) || (dx == m_dataBreaking.m_dValue)
               )
            )
            {
              // Logarithmic X maps clamped exponents across graphSize − 1 pixels, measured from
              // the start or, for a reversed axis, from the end.
              if (logarithmicX)
              {
                if (reversedX)
                {
                  coordX = graphEnd - (m_axisX.LogClamp(m_points[index].X) - exponentMin) * (graphSize - 1) / (exponentMax - exponentMin);
                }
                else
                {
                  coordX = graphMiddle + (m_axisX.LogClamp(m_points[index].X) - exponentMin) * (graphSize - 1) / (exponentMax - exponentMin);
                }

              }
              else
              {
                if (reversedX)
                {
                  coordX = graphEnd - (m_points[index].X - xAxisMin) * valueToCoordFactor;
                }
                else
                {
                  coordX = graphMiddle + (m_points[index].X - xAxisMin) * valueToCoordFactor;
                }
              }

              // Y pixel of the high. A reversed Y axis grows down from graphTop; a normal one
              // counts up from the bottom. Example: top 20, height 401, range 0..100 gives a
              // factor of 4, so value 25 becomes 20 + 400 − 100 = 320.
              if (reversedY)
              {
                if (logarithmicY)
                {
                  finalCoordY = graphTop + (float)((m_axisY.LogClamp(dyh) - m_axisY.m_dLogMinimum) * yFactor / (m_axisY.m_dLogMaximum - m_axisY.m_dLogMinimum));
                }
                else
                {
                  finalCoordY = graphTop + (float)((dyh - supportMin) * supportFactor);
                }
              }
              else
              {
                if (logarithmicY)
                {
                  finalCoordY = graphTop + graphHeight - 1 - (float)((m_axisY.LogClamp(dyh) - m_axisY.m_dLogMinimum) * yFactor / (m_axisY.m_dLogMaximum - m_axisY.m_dLogMinimum));
                }
                else
                {
                  finalCoordY = graphTop + graphHeight - 1 - (float)((dyh - supportMin) * supportFactor);
                }
              }

              // endY holds the shifted X here. It is rounded half away from zero, so 12.5 becomes
              // 13 and −12.5 becomes −13.
              endY = coordX + oldShiftError;
              endY = endY < 0 ? (int)(endY - 0.5) : (int)(endY + 0.5);
              endCoordX = (float)endY;


              //Stop drawing after current page and remember reference to temporary for next page
              if (index > 0)
              {
                // The pass stops once the previous sample already reached xAxisMax, so the first
                // sample past the maximum is still drawn. Example: max 100 and samples at 95, 102
                // and 108 draw 102; at 108 the pass stops and resumes after 102's index.
                bool stopDrawing = false;

                if (m_points[index - 1].X >= xAxisMax)
                {
                  stopDrawing = true;
                }

                if (stopDrawing == true)
                {
                  m_stat.VisibleXMax = m_points[index - 1].X;

                  m_dPointsPreviousUpdateLastPointX = m_points[index - 1].X;
                  m_fPointsPreviousUpdateCoordX = lastCoordX;
                  m_iPointsPreviousUpdateLastSampleIndex = index - 1;

                  drawingLimitReached = true;
                  break;
                }
              }

              // Written at the compact index pointIndex2, so skipped samples leave no gaps.
              points[pointIndex2].X = endCoordX;
              points[pointIndex2].Y = finalCoordY;

              if (colored)
              {
                // Each point must provide IColorPointInt when coloring is on; its color goes at
                // the same compact index.
                colors[pointIndex2] = ((IColorPointInt)m_points[index]).ColorInt;
              }

              // Only a HighLowSeries gets low pixels. For an AreaSeries, aLowPoints stays null.
              if (isHighLowSeries)
              {
                aLowPoints[pointIndex2].X = endCoordX;

                if (reversedY)
                {
                  if (logarithmicY)
                  {
                    finalCoordY = graphTop + (float)((m_axisY.LogClamp(dyl) - m_axisY.m_dLogMinimum) * yFactor / (m_axisY.m_dLogMaximum - m_axisY.m_dLogMinimum));
                  }
                  else
                  {
                    finalCoordY = graphTop + (float)((dyl - supportMin) * supportFactor);
                  }
                }
                else
                {
                  if (logarithmicY)
                  {
                    finalCoordY = graphTop + graphHeight - 1 - (float)((m_axisY.LogClamp(dyl) - m_axisY.m_dLogMinimum) * yFactor / (m_axisY.m_dLogMaximum - m_axisY.m_dLogMinimum));
                  }
                  else
                  {
                    finalCoordY = graphTop + graphHeight - 1 - (float)((dyl - supportMin) * supportFactor);
                  }
                }
                aLowPoints[pointIndex2].Y = finalCoordY;
              }
              ++pointIndex2;


              //store visible y bounds
              if (dyh < visibleYMin)
              {
                visibleYMin = dyh;
              }

              if (dyh > visibleYMax)
              {
                visibleYMax = dyh;
              }

              if (dyl < visibleYMin)
              {
                visibleYMin = dyl;
              }

              if (dyl > visibleYMax)
              {
                visibleYMax = dyl;
              }

              //remember last visible point X coordinate
              lastCoordX = (float)coordX;
            }
          }
        }

        // When no stop happened, the next pass resumes after the last point of the series.
        if (m_iActualPointCount > 0 && false == drawingLimitReached)
        {
          //remember last visible point X
          m_dPointsPreviousUpdateLastPointX = m_points[m_iActualPointCount - 1].X;
          m_fPointsPreviousUpdateCoordX = lastCoordX;
          m_iPointsPreviousUpdateLastSampleIndex = m_iActualPointCount - 1;
        }

        m_stat.VisibleYMax = visibleYMax;
        m_stat.VisibleYMin = visibleYMin;
        m_stat.VisiblePointCount = visiblePointCount;

        // Trims all returned arrays to the samples actually written.
        Array.Resize(ref points, pointIndex2);
        Array.Resize(ref colors, pointIndex2);

        if (null != aLowPoints)
        {
          Array.Resize(ref aLowPoints, pointIndex2);
        }
      } //lock (m_lockDataPoints)    

      return points;
    }

    /// <summary>
    /// Gets X position of left most data point in pixels.
    /// 
    /// Oldschool code
    /// </summary>
    /// <param name="xAxis"></param>
    /// <param name="firstX"></param>
    /// <returns></returns>
    internal bool GetDrawDataFirstXCoord(ElvaRo.WPF.BindableCharting.Axes.AxisX xAxis, out float firstX)
    {
      // True for a non-reversed axis, where the leftmost drawn X is the smallest. For a reversed
      // axis the largest X is taken instead.
      bool reversed = !xAxis.m_bReversed;
      float firstXMin = float.MaxValue;
      float firstXMax = float.MinValue;
      float firstXTemp;

      // Collects only the first page of every paged list, plus all plain lists, for areas, lines
      // and points.
      List<DrawData> aDdList = new List<DrawData>();

      //area high
      if (null != m_ddAreaList0 && m_ddAreaList0.Count > 0)
      {
        if (null != m_ddAreaList0[0].ListDrawData)
        {
          aDdList.AddRange(m_ddAreaList0[0].ListDrawData);
        }
      }

      if (null != m_ddAreaList1)
      {
        aDdList.AddRange(m_ddAreaList1);
      }

      //area low
      if (null != m_ddAreaList0Reversed && m_ddAreaList0Reversed.Count > 0)
      {
        if (null != m_ddAreaList0Reversed[0].ListDrawData)
        {
          aDdList.AddRange(m_ddAreaList0Reversed[0].ListDrawData);
        }
      }

      if (null != m_ddAreaList1Reversed)
      {
        aDdList.AddRange(m_ddAreaList1Reversed);
      }

      //line low
      if (null != m_ddLineListLow0 && m_ddLineListLow0.Count > 0)
      {
        if (null != m_ddLineListLow0[0].ListDrawData)
        {
          aDdList.AddRange(m_ddLineListLow0[0].ListDrawData);
        }
      }

      if (null != m_ddLineListLow1)
      {
        aDdList.AddRange(m_ddLineListLow1);
      }

      //line high
      if (null != m_ddLineListHigh0 && m_ddLineListHigh0.Count > 0)
      {
        if (null != m_ddLineListHigh0[0].ListDrawData)
        {
          aDdList.AddRange(m_ddLineListHigh0[0].ListDrawData);
        }
      }

      if (null != m_ddLineListHigh1)
      {
        aDdList.AddRange(m_ddLineListHigh1);
      }

      //points high
      if (null != m_ddPointsListHigh0 && m_ddPointsListHigh0.Count > 0)
      {
        if (null != m_ddPointsListHigh0[0].ListDrawData)
        {
          aDdList.AddRange(m_ddPointsListHigh0[0].ListDrawData);
        }
      }

      if (null != m_ddPointsListHigh1)
      {
        aDdList.AddRange(m_ddPointsListHigh1);
      }

      //points low
      if (null != m_ddPointsListLow0 && m_ddPointsListLow0.Count > 0)
      {
        if (null != m_ddPointsListLow0[0].ListDrawData)
        {
          aDdList.AddRange(m_ddPointsListLow0[0].ListDrawData);
        }
      }

      if (null != m_ddPointsListLow1)
      {
        aDdList.AddRange(m_ddPointsListLow1);
      }

      //normal lines
      if (null != m_ddLineList0 && m_ddLineList0.Count > 0)
      {
        if (null != m_ddLineList0[0].ListDrawData)
        {
          aDdList.AddRange(m_ddLineList0[0].ListDrawData);
        }
      }

      if (null != m_ddLineList1)
      {
        aDdList.AddRange(m_ddLineList1);
      }

      //normal points
      if (null != m_ddPointsList0 && m_ddPointsList0.Count > 0)
      {
        if (null != m_ddPointsList0[0].ListDrawData)
        {
          aDdList.AddRange(m_ddPointsList0[0].ListDrawData);
        }
      }

      if (null != m_ddPointsList1)
      {
        aDdList.AddRange(m_ddPointsList1);
      }

      for (int c = 0; c < aDdList.Count; ++c)
      {
        DrawData dd = aDdList[c];
        // The renderer reports each draw data's first X. Draw data for which it reports none is
        // ignored, and false is returned when none reports one.
        if (m_chart.m_rd.GetFirstXCoord(dd, out firstXTemp))
        {
          if (reversed && firstXTemp < firstXMin)
          {
            firstXMin = firstXTemp;
          }
          else if (!reversed && firstXTemp > firstXMax)
          {
            firstXMax = firstXTemp;
          }
        }
      }

      if (reversed)
      {
        firstX = firstXMin;
        return firstX < float.MaxValue;
      }
      else
      {
        firstX = firstXMax;
        return firstX > float.MinValue;
      }
    }

    /// <summary>
    /// Returns index of data point which X value is closest from left to current display rectangle.
    /// </summary>
    protected int SeekVisibleRangeStartPointIndex(double startXValue, int currentRangeStartPointIndex)
    {
      // Returns the index of the last point with X at or before startXValue, or −1 when the series
      // is empty or ends before it. The search walks from the hint toward the target. Example: X
      // values 0, 10, 20 with start 10 and hint 2 step left to index 1; start 15 stepping right
      // stops at 20 and backs up to 1.
      int iCurrentRangeStartPoint = 0;
      int iResult = currentRangeStartPointIndex;

      if (m_iActualPointCount == 0)
      {
        return -1;
      }

      if (m_points[m_iActualPointCount - 1].X < startXValue)
        return -1;

      int startIndex = 0;
      bool searchCompleted = false;
      // A hint beyond the points is ignored and the search starts at index 0.
      if (iResult < m_iActualPointCount)
      {
        startIndex = iResult; //shortcut from previous update
      }

      if (m_points[startIndex].X > startXValue)
      {
        //search leftwards (smaller x)
        for (int i = startIndex; i >= 0; --i)
        {
          if (m_points[i].X <= startXValue)
          {
            iCurrentRangeStartPoint = i;
            searchCompleted = true;
            break;
          }
        }
      }
      else
      {
        //search rightwards (bigger x)
        for (int i = startIndex; i < m_iActualPointCount; ++i)
        {
          if (startXValue <= m_points[i].X)
          {
            iCurrentRangeStartPoint = i;
            if (startXValue < m_points[i].X)
            {
              if (iCurrentRangeStartPoint > 0)
              {
                --iCurrentRangeStartPoint;
              }
            }

            searchCompleted = true;
            break;
          }
        }
      }

      // A leftward walk that finds no point at or before the start means the start lies before the
      // first point, so 0 is returned.
      if (!searchCompleted)
      {
        return 0;
      }

      return iCurrentRangeStartPoint;
    }

    /// <summary>
    /// Solves the series Y coordinate at specific X coordinate. Coordinate values returned as pixels.
    /// 
    /// Nullable return.
    /// Null signals null SolveResult.
    /// </summary>
    /// <param name="x"></param>
    /// <param name="useDIP"></param>
    /// <returns></returns>
    public LineSeriesCoordinateSolveResult SolveYCoordAtXCoord(float x, bool useDIP = false)
    {
      // Converts DIPs to pixels if asked, finds the sweep page under x, picks the first resolver
      // run whose pixel span holds x, and then solves within that run.
      int sweepPageIndex = -1;
      int resolverPage = -1;

      if (useDIP)
      {
        x = DpiHelper.DipToPx(x, true);
      }

      lock (m_lockCursorResolverData)
      {
        sweepPageIndex = m_axisX.GetSweepPageIndexFromCoordinate(x);

        // A negative page index means x is on no sweep page.
        if (sweepPageIndex < 0) //shortcut
        {
          return new LineSeriesCoordinateSolveResult() { SolveStatus = LineSeriesSolveStatus.NoPointsFound };
        }

        List<DrawColumnsOnAxisRange<DrawColumnForArea>> cursorPage = sweepPageIndex == 0 ? m_aCursorResolverDataPage0 : m_aCursorResolverDataPage1;

        if (cursorPage != null && cursorPage.Count > 0)
        {
          for (int i = 0; i < cursorPage.Count; i++)
          {
            DrawColumnsOnAxisRange<DrawColumnForArea> cursorPageDrawColumns = cursorPage[i];
            // Spans are inclusive at both ends. The first run that matches wins.
            if (cursorPageDrawColumns.MinX <= x && x <= cursorPageDrawColumns.MaxX)
            {
              resolverPage = i;
              break;
            }
          }
        }
      }

      if (resolverPage == -1)
      {
        return new LineSeriesCoordinateSolveResult() { SolveStatus = LineSeriesSolveStatus.NoPointsFound };
      }
      return SolveYCoordAtXCoord(x, sweepPageIndex, resolverPage);
    }

    /// <summary>
    /// Drops rendering data left of xValue; on a reversed axis the data to its right is dropped
    /// instead. Resolver runs starting before that pixel are removed from page 0, and page 1 is
    /// cleared. Example: runs with MinX 10, 50 and 90 at pixel 40 keep 50 and 90.
    /// </summary>
    internal void FreeDrawDataBeforeX(ElvaRo.WPF.BindableCharting.Axes.AxisX xAxis, double xValue)
    {
      // The X value is mapped to one pixel coordinate, which serves every list below.
      float coordX = xAxis.ValueToCoord(xValue, true);
      if (null != m_ddAreaList0)
      {
        for (int p = 0; p < m_ddAreaList0.Count; ++p)
        {
          for (int i = 0; i < m_ddAreaList0[p].ListDrawData.Count; ++i)
          {
            DrawData dd = m_ddAreaList0[p].ListDrawData[i];

            if (xAxis.m_bReversed)
            {
              m_chart.m_rd.DeleteRenderingDataAfterX(dd, coordX);
            }
            else
            {
              m_chart.m_rd.DeleteRenderingDataBeforeX(dd, coordX);
            }
          }
        }
      }

      if (null != m_ddAreaList1)
      {
        for (int i = 0; i < m_ddAreaList1.Count; ++i)
        {
          DrawData dd = m_ddAreaList1[i];

          if (xAxis.m_bReversed)
          {
            m_chart.m_rd.DeleteRenderingDataAfterX(dd, coordX);
          }
          else
          {
            m_chart.m_rd.DeleteRenderingDataBeforeX(dd, coordX);
          }
        }
      }

      if (null != m_ddAreaList0Reversed)
      {
        for (int p = 0; p < m_ddAreaList0Reversed.Count; ++p)
        {
          for (int i = 0; i < m_ddAreaList0Reversed[p].ListDrawData.Count; ++i)
          {
            DrawData dd = m_ddAreaList0Reversed[p].ListDrawData[i];

            if (xAxis.m_bReversed)
            {
              m_chart.m_rd.DeleteRenderingDataAfterX(dd, coordX);
            }
            else
            {
              m_chart.m_rd.DeleteRenderingDataBeforeX(dd, coordX);
            }
          }
        }
      }

      if (null != m_ddAreaList1Reversed)
      {
        for (int i = 0; i < m_ddAreaList1Reversed.Count; ++i)
        {
          DrawData dd = m_ddAreaList1Reversed[i];

          if (xAxis.m_bReversed)
          {
            m_chart.m_rd.DeleteRenderingDataAfterX(dd, coordX);
          }
          else
          {
            m_chart.m_rd.DeleteRenderingDataBeforeX(dd, coordX);
          }
        }
      }
      ////////////

      if (null != m_ddLineListLow0)
      {
        for (int p = 0; p < m_ddLineListLow0.Count; ++p)
        {
          for (int i = 0; i < m_ddLineListLow0[p].ListDrawData.Count; ++i)
          {
            DrawData dd = m_ddLineListLow0[p].ListDrawData[i];

            if (xAxis.m_bReversed)
            {
              m_chart.m_rd.DeleteRenderingDataAfterX(dd, coordX);
            }
            else
            {
              m_chart.m_rd.DeleteRenderingDataBeforeX(dd, coordX);
            }
          }
        }
      }

      if (null != m_ddLineListLow1)
      {
        for (int i = 0; i < m_ddLineListLow1.Count; ++i)
        {
          DrawData dd = m_ddLineListLow1[i];

          if (xAxis.m_bReversed)
          {
            m_chart.m_rd.DeleteRenderingDataAfterX(dd, coordX);
          }
          else
          {
            m_chart.m_rd.DeleteRenderingDataBeforeX(dd, coordX);
          }
        }
      }

      if (null != m_ddLineListHigh0)
      {
        for (int p = 0; p < m_ddLineListHigh0.Count; ++p)
        {
          for (int i = 0; i < m_ddLineListHigh0[p].ListDrawData.Count; ++i)
          {
            DrawData dd = m_ddLineListHigh0[p].ListDrawData[i];

            if (xAxis.m_bReversed)
            {
              m_chart.m_rd.DeleteRenderingDataAfterX(dd, coordX);
            }
            else
            {
              m_chart.m_rd.DeleteRenderingDataBeforeX(dd, coordX);
            }
          }
        }
      }

      if (null != m_ddLineListHigh1)
      {
        for (int i = 0; i < m_ddLineListHigh1.Count; ++i)
        {
          DrawData dd = m_ddLineListHigh1[i];

          if (xAxis.m_bReversed)
          {
            m_chart.m_rd.DeleteRenderingDataAfterX(dd, coordX);
          }
          else
          {
            m_chart.m_rd.DeleteRenderingDataBeforeX(dd, coordX);
          }
        }
      }

      if (null != m_ddPointsListHigh0)
      {
        for (int p = 0; p < m_ddPointsListHigh0.Count; ++p)
        {
          for (int i = 0; i < m_ddPointsListHigh0[p].ListDrawData.Count; ++i)
          {
            DrawData dd = m_ddPointsListHigh0[p].ListDrawData[i];

            if (xAxis.m_bReversed)
            {
              m_chart.m_rd.DeleteRenderingDataAfterX(dd, coordX);
            }
            else
            {
              m_chart.m_rd.DeleteRenderingDataBeforeX(dd, coordX);
            }
          }
        }
      }

      if (null != m_ddPointsListHigh1)
      {
        for (int i = 0; i < m_ddPointsListHigh1.Count; ++i)
        {
          DrawData dd = m_ddPointsListHigh1[i];

          if (xAxis.m_bReversed)
          {
            m_chart.m_rd.DeleteRenderingDataAfterX(dd, coordX);
          }
          else
          {
            m_chart.m_rd.DeleteRenderingDataBeforeX(dd, coordX);
          }
        }
      }

      if (null != m_ddPointsListLow0)
      {
        for (int p = 0; p < m_ddPointsListLow0.Count; ++p)
        {
          for (int i = 0; i < m_ddPointsListLow0[p].ListDrawData.Count; ++i)
          {
            DrawData dd = m_ddPointsListLow0[p].ListDrawData[i];

            if (xAxis.m_bReversed)
            {
              m_chart.m_rd.DeleteRenderingDataAfterX(dd, coordX);
            }
            else
            {
              m_chart.m_rd.DeleteRenderingDataBeforeX(dd, coordX);
            }
          }
        }
      }

      if (null != m_ddPointsListLow1)
      {
        for (int i = 0; i < m_ddPointsListLow1.Count; ++i)
        {
          DrawData dd = m_ddPointsListLow1[i];

          if (xAxis.m_bReversed)
          {
            m_chart.m_rd.DeleteRenderingDataAfterX(dd, coordX);
          }
          else
          {
            m_chart.m_rd.DeleteRenderingDataBeforeX(dd, coordX);
          }
        }
      }

      if (null != m_ddLineList0)
      {
        for (int p = 0; p < m_ddLineList0.Count; ++p)
        {
          for (int i = 0; i < m_ddLineList0[p].ListDrawData.Count; ++i)
          {
            DrawData dd = m_ddLineList0[p].ListDrawData[i];

            if (xAxis.m_bReversed)
            {
              m_chart.m_rd.DeleteRenderingDataAfterX(dd, coordX);
            }
            else
            {
              m_chart.m_rd.DeleteRenderingDataBeforeX(dd, coordX);
            }
          }
        }
      }

      if (null != m_ddLineList1)
      {
        for (int i = 0; i < m_ddLineList1.Count; ++i)
        {
          DrawData dd = m_ddLineList1[i];

          if (xAxis.m_bReversed)
          {
            m_chart.m_rd.DeleteRenderingDataAfterX(dd, coordX);
          }
          else
          {
            m_chart.m_rd.DeleteRenderingDataBeforeX(dd, coordX);
          }
        }
      }

      if (null != m_ddPointsList0)
      {
        for (int p = 0; p < m_ddPointsList0.Count; ++p)
        {
          for (int i = 0; i < m_ddPointsList0[p].ListDrawData.Count; ++i)
          {
            DrawData dd = m_ddPointsList0[p].ListDrawData[i];

            if (xAxis.m_bReversed)
            {
              m_chart.m_rd.DeleteRenderingDataAfterX(dd, coordX);
            }
            else
            {
              m_chart.m_rd.DeleteRenderingDataBeforeX(dd, coordX);
            }
          }
        }
      }

      if (null != m_ddPointsList1)
      {
        for (int i = 0; i < m_ddPointsList1.Count; ++i)
        {
          DrawData dd = m_ddPointsList1[i];

          if (xAxis.m_bReversed)
          {
            m_chart.m_rd.DeleteRenderingDataAfterX(dd, coordX);
          }
          else
          {
            m_chart.m_rd.DeleteRenderingDataBeforeX(dd, coordX);
          }
        }
      }

      if (null != m_aCursorResolverDataPage0)
      {
        if (null != m_aCursorResolverDataPage0 && 0 < m_aCursorResolverDataPage0.Count)
        {
          // removeCount is the index of the first run starting at or right of the pixel. A result
          // of 0 or −1, meaning no run before it or no run after it, removes nothing.
          int removeCount = -1;
          for (int i = 0; i < m_aCursorResolverDataPage0.Count; ++i)
          {
            if (coordX <= m_aCursorResolverDataPage0[i].MinX)
            {
              removeCount = i;
              break;
            }
          }
          if (0 < removeCount)
          {
            // Moves the kept runs to the front and cuts the now duplicated tail, which removes the
            // first removeCount runs.
            for (int i = removeCount; i < m_aCursorResolverDataPage0.Count; ++i)
            {
              m_aCursorResolverDataPage0[i - removeCount] = m_aCursorResolverDataPage0[i];
            }
            m_aCursorResolverDataPage0.RemoveRange(m_aCursorResolverDataPage0.Count - removeCount, removeCount);
          }
        }

        if (null != m_aCursorResolverDataPage1)
        {
          m_aCursorResolverDataPage1.Clear();
        }
      }
    }

    /// <summary>
    /// Solves the series Y coordinate at specific X coordinate. Coordinate values returned as pixels.
    /// </summary>
    /// <param name="x"></param>
    /// <param name="sweepPageIndex">The point page in which sr.Nearest point state in. -1 loops both pages. If you don't know, you should use -1.</param>
    /// <returns></returns>
    internal LineSeriesCoordinateSolveResult SolveYCoordAtXCoord(float x, int sweepPageIndex, int resolverPage = -1)
    {
      // Coordinates start at 0. An empty series returns NoPointsFound without taking the resolver
      // lock.
      LineSeriesCoordinateSolveResult sr = new LineSeriesCoordinateSolveResult();
      sr.CoordTop = 0;
      sr.CoordBottom = 0;
      sr.NearestX = 0;

      if (m_iActualPointCount < 1)
      {
        sr.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
        return sr;
      }

      lock (m_lockCursorResolverData)
      {
        // A known run index skips the search. Sweep page 1 reads page 1 data and any other value
        // reads page 0.
        if (0 <= resolverPage)
        {
          if (sweepPageIndex == 1)
          {
            SolveYAtX((int)x, ref sr, m_aCursorResolverDataPage1[resolverPage].DrawColumns);
            return sr;
          }
          else
          {
            SolveYAtX((int)x, ref sr, m_aCursorResolverDataPage0[resolverPage].DrawColumns);
            return sr;
          }
        }

        List<DrawColumnsOnAxisRange<DrawColumnForArea>> cursorPage = null;
        if (sweepPageIndex == 1)
        {
          cursorPage = m_aCursorResolverDataPage1;
        }
        else
        {
          cursorPage = m_aCursorResolverDataPage0;
        }

        // Without a run index, every run whose span holds x is solved. The result whose nearest
        // column is closest to x is kept.
        if (null != cursorPage && 0 < cursorPage.Count)
        {
          //check which list the point is MinX <= x <= MaxX
          float minDistance = int.MaxValue;
          LineSeriesCoordinateSolveResult temp;
          LineSeriesCoordinateSolveResult bestSR = sr;

          for (int i = 0; i < cursorPage.Count; i++)
          {
            DrawColumnsOnAxisRange<DrawColumnForArea> cursorPageDrawColumns = cursorPage[i];
            if (cursorPageDrawColumns.MinX <= x && x <= cursorPageDrawColumns.MaxX)
            {
              DrawColumnForArea[] columns = cursorPageDrawColumns.DrawColumns;
              if (null != columns && 0 < columns.Length)
              {
                SolveYAtX((int)x, ref sr, columns);
                if (sr.SolveStatus == LineSeriesSolveStatus.OK)
                {
                  float distance = System.Math.Abs(sr.NearestX - x);
                  if (distance < minDistance)
                  {
                    minDistance = distance;
                    bestSR = sr;
                  }
                }
              }
            }
          }

          if (bestSR.SolveStatus == LineSeriesSolveStatus.OK)
          {
            return bestSR;
          }
        }

        // No run covered x, or none solved, so the result reports no points.
        sr.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
        return sr;
      }
    }

    /// <summary>
    /// Performs a binary search on PageResolverData to locate the DrawColumnForArea to which Y values the specific image coordinate x (in pixels) is mapped into.
    /// 
    /// Invariants: 
    ///   pageResolverData.Columns.Length > 0
    /// </summary>
    /// <param name="x"></param>
    /// <param name="sr"></param>
    /// <param name="pageResolverData"></param>
    private void SolveYAtX(int x, ref LineSeriesCoordinateSolveResult sr, DrawColumnForArea[] pageResolverData)
    {
      // Binary search over columns ordered by pixel X, descending on a reversed axis. x outside
      // the span clamps to the end column. Example: iX 10, 12, 15, 20 and x 16 narrow to indexes 2
      // and 3, and 15 is nearer.
      if (null != pageResolverData)
      {
        int minIndex = 0;
        int maxIndex = pageResolverData.Length - 1;
        bool reversedX = m_axisX.m_bReversed;

        if (reversedX)
        {
          if (pageResolverData[minIndex].iX <= x)
          {
            SetLineSeriesSolveOK(ref sr, pageResolverData[minIndex]);
            return;
          }

          if (x <= pageResolverData[maxIndex].iX)
          {
            SetLineSeriesSolveOK(ref sr, pageResolverData[maxIndex]);
            return;
          }
        }
        else
        {
          if (x <= pageResolverData[minIndex].iX)
          {
            SetLineSeriesSolveOK(ref sr, pageResolverData[minIndex]);
            return;
          }

          if (pageResolverData[maxIndex].iX <= x)
          {
            SetLineSeriesSolveOK(ref sr, pageResolverData[maxIndex]);
            return;
          }
        }

        // Search begins at the middle of the full range. When it has narrowed to two adjacent
        // columns, the nearer one wins and a tie goes to maxIndex.
        int middlePoint = maxIndex / 2;
        while (true)
        {
          DrawColumnForArea selectedPoint = pageResolverData[middlePoint];

          if (x < selectedPoint.iX)
          {
            if (reversedX)
            {
              minIndex = middlePoint;
            }
            else
            {
              maxIndex = middlePoint;
            }
          }
          else if (selectedPoint.iX < x)
          {
            if (reversedX)
            {
              maxIndex = middlePoint;
            }
            else
            {
              minIndex = middlePoint;
            }
          }
          else
          {
            SetLineSeriesSolveOK(ref sr, selectedPoint);
            return;
          }

          // The bounds are adjacent, so no column lies between them.
          if (maxIndex - minIndex < 2)
          {
            if (System.Math.Abs(pageResolverData[minIndex].iX - x) < System.Math.Abs(pageResolverData[maxIndex].iX - x))
            {
              SetLineSeriesSolveOK(ref sr, pageResolverData[minIndex]);
              return;
            }

            SetLineSeriesSolveOK(ref sr, pageResolverData[maxIndex]);
            return;
          }

          middlePoint = (maxIndex + minIndex) / 2;
        }
      }

      // Reached only for null data.
      sr.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
    }

    /// <summary>
    /// Copies the column's first point index, pixel X and sample count. It then picks top and
    /// bottom pixels from the Y direction and the column's iReverseCount, where 0 or more counts as
    /// reversed. Example: one reversed and one normal sample sum to 0, so on a normal Y axis top =
    /// fLowMinY and bottom = fHighMaxY.
    /// </summary>
    private void SetLineSeriesSolveOK(ref LineSeriesCoordinateSolveResult sr, DrawColumnForArea column)
    {
      sr.MinIndex = column.iMinIndex;
      sr.NearestX = column.iX;
      sr.PointCount = column.iPointsInColumn;
      sr.SolveStatus = LineSeriesSolveStatus.OK;
      if (m_axisY.m_bReversed)
      {
        if (this is HighLowSeries)
        {
          if (0 <= column.iReverseCount)
          {
            sr.CoordTop = column.fHighMinY;
            sr.CoordBottom = column.fLowMaxY;
          }
          else
          {
            sr.CoordTop = column.fLowMinY;
            sr.CoordBottom = column.fHighMaxY;
          }
        }
        else
        {
          // An AreaSeries on a reversed Y axis uses only the high's pixel range.
          sr.CoordTop = column.fHighMaxY;
          sr.CoordBottom = column.fHighMinY;
        }
      }
      else
      {
        if (0 <= column.iReverseCount)
        {
          sr.CoordTop = column.fLowMinY;
          sr.CoordBottom = column.fHighMaxY;
        }
        else
        {
          sr.CoordTop = column.fHighMinY;
          sr.CoordBottom = column.fLowMaxY;
        }
      }
    }

    /// <summary>
    /// Solves the series Y value at a specific X value.
    /// </summary>
    /// <param name="x"></param>
    /// <returns></returns>
    public LineSeriesValueSolveResult SolveYValueAtXValue(double x)
    {
      // Binary search over X values. An exact match reports the Y range of all points sharing that
      // X. A miss interpolates between the two neighbouring points, and x outside the data gives
      // NaN and NoPointsFound. Example: (0, low 1, high 5) and (10, low 3, high 9) at x 4 give
      // YMin 1.8, YMax 6.6 and nearest index 0.
      LineSeriesValueSolveResult sr = new LineSeriesValueSolveResult();

      if (m_iActualPointCount < 1 || ChartTools.IsNaN(x))
      {
        sr.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
        return sr;
      }

      sr.SolveStatus = LineSeriesSolveStatus.OK;

      int minIndex = 0;
      int maxIndex = m_iActualPointCount - 1;
      double dPointValue = 0;

      lock (m_lockDataPoints)
			{
      	while (true)
				{
					int iMiddle = (minIndex + maxIndex) / 2;
					dPointValue = m_points[iMiddle].X;

					if (dPointValue == x)
					{
						sr.NearestX = dPointValue;
						sr.NearestDataPointIndex = iMiddle;
						UpdateYRangeOnValueSolveAtIndex(iMiddle, ref sr);
						return sr;
					}

					// The search has narrowed to neighbours. iMiddle moves to maxIndex when that
					// point is nearer, and the interpolation pair is chosen around iMiddle.
					if (iMiddle == minIndex) //special case
					{
						if (minIndex + 1 == maxIndex)
						{
							double dMax = m_points[maxIndex].X;
							double dMin = m_points[iMiddle].X;

							// An exact match at maxIndex reports that single point's low and high,
							// without the scan over duplicate X.
							if (dMax == x)
							{
								sr.NearestX = x;
								sr.NearestDataPointIndex = maxIndex;
								sr.YMin = m_points[maxIndex].YLow;
								sr.YMax = m_points[maxIndex].YHigh;
								return sr;
							}
							else if (System.Math.Abs(dMax - x) < System.Math.Abs(dMin - x))
							{
								iMiddle = maxIndex;
							}
						}

						int lastPointIndex = m_iActualPointCount - 1;

						double prevX = 0;
						double prevYLow = 0;
						double prevYHi = 0;
						double nextX = 0;
						double nextYLow = 0;
						double nextYHi = 0;

						if (m_points[iMiddle].X < x)
						{
							prevX = m_points[iMiddle].X;
							prevYLow = m_points[iMiddle].YLow;
							prevYHi = m_points[iMiddle].YHigh;

							if (iMiddle < lastPointIndex)
							{
								nextX = m_points[iMiddle + 1].X;
								nextYLow = m_points[iMiddle + 1].YLow;
								nextYHi = m_points[iMiddle + 1].YHigh;
								sr = UpdateSolveStatus(x, sr, prevX, nextX, prevYLow, nextYLow, prevYHi, nextYHi);

								// The nearest index is the nearer end of the pair, with ties going
								// to the later point.
								if (System.Math.Abs(prevX - x) < System.Math.Abs(nextX - x))
								{
									sr.NearestDataPointIndex = iMiddle;
								}
								else
								{
									sr.NearestDataPointIndex = iMiddle + 1;
								}

								return sr;
							}
							else //x to right of the last point
							{
								sr.NearestX = double.NaN;
								sr.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
								return sr;
							}
						}
						else
						{
							if (0 < iMiddle)
							{
								prevX = m_points[iMiddle - 1].X;
								prevYLow = m_points[iMiddle - 1].YLow;
								prevYHi = m_points[iMiddle - 1].YHigh;

								nextX = m_points[iMiddle].X;
								nextYLow = m_points[iMiddle].YLow;
								nextYHi = m_points[iMiddle].YHigh;

								sr = UpdateSolveStatus(x, sr, prevX, nextX, prevYLow, nextYLow, prevYHi, nextYHi);

								if (System.Math.Abs(prevX - x) < System.Math.Abs(nextX - x))
								{
									sr.NearestDataPointIndex = iMiddle - 1;
								}
								else
								{
									sr.NearestDataPointIndex = iMiddle;
								}

								return sr;
							}
							else //x to the left of the first point
							{
								sr.NearestX = double.NaN;
								sr.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
								return sr;
							}

						}
					} //if( iMiddle == minIndex ) //special case

					// Equal X was handled above, so only the bound that keeps x inside moves.
					if (dPointValue < x)
					{
						minIndex = iMiddle;
					}
					else if (x < dPointValue)
					{
						maxIndex = iMiddle;
					}
        } //while( true )

			} //lock (m_lockDataPoints)
    }	 

    /// <summary>
    /// Interpolates low and high at x between two points and reports x itself as NearestX. Points
    /// with the same X give the midpoint of their values. Example: lows 2 and 4 at the same X give
    /// 3.
    /// </summary>
    private LineSeriesValueSolveResult UpdateSolveStatus(double x, LineSeriesValueSolveResult sr, double dPrevX, double dNextX, double dPrevYLow, double dNextYLow, double dPrevYHigh, double dNextYHigh)
    {
      double dwidth = dNextX - dPrevX;
      double dHeight = dNextYLow - dPrevYLow;
      double dHeightH = dNextYHigh - dPrevYHigh;
      sr.NearestX = x;
      if (dwidth != 0)
      {
        sr.YMin = dPrevYLow + (((x - dPrevX) / dwidth) * dHeight);
        sr.YMax = dPrevYHigh + (((x - dPrevX) / dwidth) * dHeightH);
      }
      else
      {
        sr.YMin = dPrevYLow + (dHeight / 2.0);
        sr.YMax = dPrevYHigh + (dHeightH / 2.0);
      }
      return sr;
    }
    /// <summary>
    /// Scans left and right over the points sharing this X and keeps the lowest low and the highest
    /// high. Example: two points at X 5 with (2, 7) and (1, 6) give YMin 1 and YMax 7.
    /// </summary>
    private void UpdateYRangeOnValueSolveAtIndex(int iIndex, ref LineSeriesValueSolveResult lsst)
    {
      double dX = m_points[iIndex].X;
      lsst.YMax = double.MinValue;
      lsst.YMin = double.MaxValue;

      for (int i = iIndex; 0 <= i && m_points[i].X == dX; --i)
      {
        if (lsst.YMax < m_points[i].YHigh)
        {
          lsst.YMax = m_points[i].YHigh;
        }

        if (m_points[i].YLow < lsst.YMin)
        {
          lsst.YMin = m_points[i].YLow;
        }
      }

      for (int i = iIndex + 1; i < m_iActualPointCount && m_points[i].X == dX; ++i)
      {
        if (lsst.YMax < m_points[i].YHigh)
        {
          lsst.YMax = m_points[i].YHigh;
        }

        if (m_points[i].YLow < lsst.YMin)
        {
          lsst.YMin = m_points[i].YLow;
        }
      }
    }

    /// <summary>
    /// Called by LightningChart.DoComposeHighLowSeriesDD (LanneRenClass.cs) and the GDI high-low pass
    /// (ChartView.Draw.GDI.cs): the line-pass twin of PointsToCoords. It converts
    /// the samples from the line pass' resume point on (m_iLinePreviousUpdateLastSampleIndex, less
    /// seekStartPointsRewind) into pixel columns for the area fill and the high and low lines, and
    /// moves the m_*LinePreviousUpdate* state forward as PointsToCoords does for the point state.
    /// Samples that land on the same X pixel merge into one column: first, last, smallest and
    /// largest Y of the high and of the low, the sample count, the first sample index, and
    /// iReverseCount = samples whose low lies above their high less the others (the solver takes a
    /// non-negative count as a reversed column). A data break ends the current run; the next run is
    /// marked StartAfterBreak. Each run also becomes cursor resolver data of its sweep page.
    /// </summary>
    internal List<DrawColumnContainer> PointsToColumns(double xAxisMin, double xAxisMax, int chartWidth, int graphMarginLeft, int graphMarginRight,
      int sweepPageIndex, double firstValueToDraw, int seekStartPointsRewind, double oldShiftError = 0)
    {
      List<DrawColumnContainer> containers = new List<DrawColumnContainer>();
      if (m_axisY == null || m_axisX == null || m_chart == null || m_iActualPointCount < 1)
      {
        return containers;
      }
      // Kept before the page 0 override below, so the previous round's maximum is the value passed
      // in.
      m_dLineXAxisMaxPreviousRound = xAxisMax;

      float graphTop;
      float graphHeight;
      m_axisY.GetGraphSegmentTopAndHeight(out graphTop, out graphHeight);
      bool reversedX = m_axisX.m_bReversed;
      bool reversedY = m_axisY.m_bReversed;
      double graphMiddle = graphMarginLeft;
      double graphEnd = chartWidth - graphMarginRight;
      if (reversedX)
      {
        graphEnd--;
      }
      double graphSize = chartWidth - graphMiddle - graphMarginRight;
      double supportMin = m_axisY.m_dMinimum;
      double supportMax = m_axisY.m_dMaximum;
      bool logarithmicY = m_axisY.m_scaleType == ScaleType.Logarithmic;
      bool logarithmicX = m_axisX.m_scaleType == ScaleType.Logarithmic;
      double valueToCoordFactor = 1;
      double supportFactor = 1;
      if (xAxisMax - xAxisMin != 0)
      {
        valueToCoordFactor = (chartWidth - 1 - graphMarginLeft - graphMarginRight) / (xAxisMax - xAxisMin);
      }
      if (supportMax - supportMin != 0)
      {
        supportFactor = (graphHeight - 1) / (supportMax - supportMin);
      }
      if (sweepPageIndex == 0 && null != m_axisX.m_activeAxisRange && null != m_axisX.m_drawingSettings)
      {
        graphMiddle = m_axisX.m_activeAxisRange.DrawRectangle.Left;
        graphEnd = m_axisX.m_activeAxisRange.DrawRectangle.Right;
        valueToCoordFactor = m_axisX.m_drawingSettings.PageSettings0.XFactor;
        graphSize = m_axisX.m_activeAxisRange.DrawRectangle.Width;
        xAxisMin = m_axisX.m_activeAxisRange.Minimum;
        xAxisMax = m_axisX.m_activeAxisRange.Maximum;
      }
      // Exponents are taken after the override, so logarithmic X uses the active range's limits.
      double exponentMin = m_axisX.LogClamp(xAxisMin);
      double exponentMax = m_axisX.LogClamp(xAxisMax);
      double yFactor = graphHeight - 1;

      // The Y mapping of PointsToCoords, for the high and the low alike.
      Func<double, float> valueToCoordY = value =>
      {
        // A lambda so high and low share one mapping that reads the same captured factors.
        double offset = logarithmicY
          ? (m_axisY.LogClamp(value) - m_axisY.m_dLogMinimum) * yFactor / (m_axisY.m_dLogMaximum - m_axisY.m_dLogMinimum)
          : (value - supportMin) * supportFactor;
        return reversedY ? graphTop + (float)offset : graphTop + graphHeight - 1 - (float)offset;
      };

      lock (m_lockDataPoints)
      {
        double dStartX = System.Math.Max(xAxisMin, firstValueToDraw);
        if (m_points[m_iActualPointCount - 1].X < dStartX)
        {
          return containers;
        }

        int pointIndex;
        // A negative resume index means the start must be sought by X, using this page's last seek
        // index as the hint.
        if (m_iLinePreviousUpdateLastSampleIndex < 0)
        {
          dStartX = System.Math.Max(dStartX, m_dLinePreviousUpdateLastPointX);
          pointIndex = SeekVisibleRangeStartPointIndex(dStartX, sweepPageIndex == 1 ? m_iLineLastRangeSeekStartPointIndex1 : m_iLineLastRangeSeekStartPointIndex0);
        }
        else
        {
          pointIndex = m_iLinePreviousUpdateLastSampleIndex + 1;
        }
        // Rewinds, clamped at 0, as in PointsToCoords.
        pointIndex = pointIndex < seekStartPointsRewind ? 0 : pointIndex - seekStartPointsRewind;
        if (m_axisX.HasOverlappingEnabledScaleBreaks(sweepPageIndex))
        {
          pointIndex = SeekVisibleRangeStartPointIndex(xAxisMin, (pointIndex > 0) ? pointIndex - 1 : 0);
        }
        if (pointIndex < 0)
        {
          return containers;
        }
        // Line seek indexes are kept apart from the point seek indexes that PointsToCoords uses.
        if (sweepPageIndex == 1)
        {
          m_iLineLastRangeSeekStartPointIndex1 = pointIndex;
        }
        else
        {
          m_iLineLastRangeSeekStartPointIndex0 = pointIndex;
        }

        bool isHighLowSeries = this is HighLowSeries;
        double dBaseLine = isHighLowSeries ? 0 : ((AreaSeries)this).m_dBaseValue;
        bool dataBreaking = IsDataBreakingEnabled();
        bool dataBreakingWithNaN = dataBreaking && m_dataBreaking.m_bValueIsNaN;
        List<DrawColumnForArea> columns = new List<DrawColumnForArea>();
        bool startAfterBreak = false;
        bool drawingLimitReached = false;
        float lastCoordX = 0;

        for (int index = pointIndex; index < m_iActualPointCount; ++index)
        {
          double dx = m_points[index].X;
          double dyh = m_points[index].YHigh;
          double dyl = isHighLowSeries ? m_points[index].YLow : dBaseLine;

          // The break test of PointsToCoords: X or high (and, for a HighLowSeries, a low other than
          // the base line) equal to the break value, or NaN while NaN breaking is on.
          if (dataBreaking &&
            ((dataBreakingWithNaN && (ChartTools.IsNaN(dx) || ChartTools.IsNaN(dyh) || (isHighLowSeries && ChartTools.IsNaN(dyl)))) ||
            dx == m_dataBreaking.m_dValue || dyh == m_dataBreaking.m_dValue || (dyl == m_dataBreaking.m_dValue && dyl != dBaseLine)))
          {
            // A break closes the current run only if it holds columns, so consecutive broken
            // samples add no empty runs.
            if (0 < columns.Count)
            {
              containers.Add(new DrawColumnContainer(columns.ToArray(), startAfterBreak));
              columns.Clear();
            }
            startAfterBreak = true;
            continue;
          }

          // As in PointsToCoords, the first sample at or past the axis maximum is still taken.
          if (index > 0 && m_points[index - 1].X >= xAxisMax)
          {
            m_dLinePreviousUpdateLastPointX = m_points[index - 1].X;
            m_fLinePreviousUpdateCoordX = lastCoordX;
            m_iLinePreviousUpdateLastSampleIndex = index - 1;
            drawingLimitReached = true;
            break;
          }

          double coordX;
          if (logarithmicX)
          {
            double offset = (m_axisX.LogClamp(dx) - exponentMin) * (graphSize - 1) / (exponentMax - exponentMin);
            coordX = reversedX ? graphEnd - offset : graphMiddle + offset;
          }
          else
          {
            coordX = reversedX ? graphEnd - (dx - xAxisMin) * valueToCoordFactor : graphMiddle + (dx - xAxisMin) * valueToCoordFactor;
          }
          double shifted = coordX + oldShiftError;
          // Pixel X rounded half away from zero after adding oldShiftError. Columns merge on this
          // integer.
          int iX = shifted < 0 ? (int)(shifted - 0.5) : (int)(shifted + 0.5);
          float highY = valueToCoordY(dyh);
          float lowY = valueToCoordY(dyl);
          // +1 when the low lies above the high in value, otherwise −1, including when they are
          // equal.
          int reverse = dyl > dyh ? 1 : -1;

          int last = columns.Count - 1;
          // A sample on the same pixel as the last column merges into it. Example: high pixels 100
          // then 90 at iX 40 give fHighMinY 90, fHighMaxY 100, fLastHighY 90 and a count of 2.
          if (0 <= last && columns[last].iX == iX)
          {
            DrawColumnForArea c = columns[last];
            c.iPointsInColumn++;
            c.iReverseCount += reverse;
            c.fLastHighY = highY;
            c.fLastLowY = lowY;
            c.fHighMinY = System.Math.Min(c.fHighMinY, highY);
            c.fHighMaxY = System.Math.Max(c.fHighMaxY, highY);
            c.fLowMinY = System.Math.Min(c.fLowMinY, lowY);
            c.fLowMaxY = System.Math.Max(c.fLowMaxY, lowY);
            columns[last] = c;
          }
          else
          {
            DrawColumnForArea c = new DrawColumnForArea();
            c.iX = iX;
            c.iPointsInColumn = 1;
            c.iMinIndex = index;
            c.iReverseCount = reverse;
            c.fFirstHighY = c.fLastHighY = c.fHighMinY = c.fHighMaxY = highY;
            c.fFirstLowY = c.fLastLowY = c.fLowMinY = c.fLowMaxY = lowY;
            columns.Add(c);
          }
          lastCoordX = (float)coordX;
        }

        // Without a stop, the next pass resumes after the last point.
        if (false == drawingLimitReached)
        {
          m_dLinePreviousUpdateLastPointX = m_points[m_iActualPointCount - 1].X;
          m_fLinePreviousUpdateCoordX = lastCoordX;
          m_iLinePreviousUpdateLastSampleIndex = m_iActualPointCount - 1;
        }
        if (0 < columns.Count)
        {
          containers.Add(new DrawColumnContainer(columns.ToArray(), startAfterBreak));
        }
      }

      // Runs are appended, not replaced; FreeDrawData and FreeDrawDataBeforeX remove them. MinX
      // and MaxX use the smaller and larger end pixel, so runs on reversed axes have correct
      // spans.
      lock (m_lockCursorResolverData)
      {
        List<DrawColumnsOnAxisRange<DrawColumnForArea>> cursorPage = sweepPageIndex == 1 ? m_aCursorResolverDataPage1 : m_aCursorResolverDataPage0;
        foreach (DrawColumnContainer container in containers)
        {
          DrawColumnsOnAxisRange<DrawColumnForArea> range = new DrawColumnsOnAxisRange<DrawColumnForArea>();
          range.DrawColumns = container.Columns;
          range.MinX = System.Math.Min(container.Columns[0].iX, container.Columns[container.Columns.Length - 1].iX);
          range.MaxX = System.Math.Max(container.Columns[0].iX, container.Columns[container.Columns.Length - 1].iX);
          cursorPage.Add(range);
        }
      }
      return containers;
    }

    /// <summary>
    /// One run of adjacent columns with no data break inside. StartAfterBreak marks a run that
    /// follows a break.
    /// </summary>
    internal struct DrawColumnContainer
    {
      public DrawColumnForArea[] Columns;
      public bool StartAfterBreak;//Draw continous in any case

      public DrawColumnContainer(DrawColumnForArea[] cols, bool startAfterBreak = false)
      {
        Columns = cols;
        StartAfterBreak = startAfterBreak;
      }
    }

    #endregion

    #region Serialization

    /// <summary>
    /// Draw data and resolver lists are not serialized, so they are rebuilt empty. Stencil use goes
    /// back to its default and the ColorRD colors are rebuilt from the serialized platform colors.
    /// </summary>
    [OnDeserialized]
    private void OnDeserialized(StreamingContext context)
    {
      //since draw data is not serialized we must initialize again these resources            
      m_ddAreaList0 = new List<PagedDrawData>();
      m_ddAreaList1 = new List<DrawData>();
      m_ddAreaList0Reversed = new List<PagedDrawData>();
      m_ddAreaList1Reversed = new List<DrawData>();

      m_ddLineList0 = new List<PagedDrawData>();
      m_ddLineList1 = new List<DrawData>();
      m_ddLineListHigh0 = new List<PagedDrawData>();
      m_ddLineListHigh1 = new List<DrawData>();
      m_ddLineListLow0 = new List<PagedDrawData>();
      m_ddLineListLow1 = new List<DrawData>();

      m_ddPointsList0 = new List<PagedDrawData>();
      m_ddPointsList1 = new List<DrawData>();
      m_ddPointsListHigh0 = new List<PagedDrawData>();
      m_ddPointsListHigh1 = new List<DrawData>();
      m_ddPointsListLow0 = new List<PagedDrawData>();
      m_ddPointsListLow1 = new List<DrawData>();

      m_aCursorResolverDataPage0 = new List<DrawColumnsOnAxisRange<DrawColumnForArea>>();
      m_aCursorResolverDataPage1 = new List<DrawColumnsOnAxisRange<DrawColumnForArea>>();

      m_bUseStencilFill = true;

      UpdateColorsFromColorUI();
    }

    /// <summary>
    /// A disposed series reports no change. Otherwise the results of the base class, both point
    /// styles, title, both fills and each non-null event marker are OR-ed together.
    /// </summary>
    internal override bool SetSubNodeOwners(IChartNodeInt ownerNode)
    {
      if (IsDisposed) return false;
      bool impact = base.SetSubNodeOwners(ownerNode);

      if (null != m_pointStyleHigh)
        impact |= m_pointStyleHigh.SetSubNodeOwners(this);

      if (null != m_pointStyleLow)
        impact |= m_pointStyleLow.SetSubNodeOwners(this);

      if (null != m_title)
        impact |= m_title.SetSubNodeOwners(this);

      if (null != m_fill)
        impact |= m_fill.SetSubNodeOwners(this);
      if (null != m_fillReverse)
        impact |= m_fillReverse.SetSubNodeOwners(this);

      if (null != m_listSeriesEventMarkers)
      {
        foreach (var marker in m_listSeriesEventMarkers ?? EmptyList<ElvaRo.WPF.BindableCharting.EventMarkers.SeriesEventMarker>.Value)
        {
          if (marker != null)
            impact |= marker.SetSubNodeOwners(this);
        }
      }

      return impact;
    }
    #endregion

    #region ITrackable

    /// <summary>
    /// Hit test point, returns true if device position over series
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <returns></returns>
    public override bool IsPositionOver(int x, int y, bool useDIP = false)
    {
      // Coordinates are in pixels after any DIP conversion. Points outside the visible axis range,
      // the Y segment when limited to it, or the view margins are rejected before any draw data is
      // tested.
      if (useDIP)
      {        
        ConvertDIPsToPixels(ref x, ref y);
      }

      if (false == SeriesBaseXY.IsPointInsideVisibleAxisRange(x, y, m_axisX))
      {
        return false;
      }

      if (m_bLimitYToStackSegment && this.m_axisY != null)
      {
        float graphTop;
        float graphHeight;
        this.m_axisY.GetGraphSegmentTopAndHeight(out graphTop, out graphHeight);
        if (y < graphTop || graphTop + graphHeight < y)
        {
          return false;
        }
      }

      if (null == m_chart || null == m_chart.m_rd)
      {
        return false;
      }

      ViewXY vxy = m_owner as ViewXY;

      if (null != vxy && m_chart.IsValidRef())
      {
        // The view's margins are measured from the chart's client size, so points in the outer
        // band miss.
        if (y < vxy.m_iMarginTop
          || m_chart.m_iClientSizeH - vxy.m_iMarginBottom < y
          || x < vxy.m_iMarginLeft
          || m_chart.m_iClientSizeW - vxy.m_iMarginRight < x)
        {
          return false;
        }
      }



      // Tests areas, then lines, then points, and returns at the first hit. A paged entry is
      // tested only when it holds at least one draw data.
      int index = 0;

      //area high!
      for (int i = 0; i < m_ddAreaList0.Count; ++i)
      {
        for (int j = 0; j < m_ddAreaList0[i].ListDrawData.Count; ++j)
        {
          if (m_ddAreaList0[i].IsPointInsideTriangle(x, y, this.m_chart.m_rd, 1, out index))
          {
            return true;
          }
        }
      }

      //area low!
      for (int i = 0; i < m_ddAreaList0Reversed.Count; ++i)
      {
        for (int j = 0; j < m_ddAreaList0Reversed[i].ListDrawData.Count; ++j)
        {
          if (m_ddAreaList0Reversed[i].IsPointInsideTriangle(x, y, this.m_chart.m_rd, 1, out index))
          {
            return true;
          }
        }
      }

      //area high zero page!
      for (int i = 0; i < m_ddAreaList1.Count; ++i)
      {
        DrawData dd = m_ddAreaList1[i];

        if (m_chart.m_rd.IsMouseOverTriangleDrawData(dd, x, y, 1, out index))
        {
          return true;
        }
      }

      //area low zero page!
      for (int i = 0; i < m_ddAreaList1Reversed.Count; ++i)
      {
        DrawData dd = m_ddAreaList1Reversed[i];
        if (m_chart.m_rd.IsMouseOverTriangleDrawData(dd, x, y, 1, out index))
        {
          return true;
        }
      }

      //line high!
      for (int i = 0; i < m_ddLineListHigh0.Count; ++i)
      {
        if (m_ddLineListHigh0[i].IsPointInside(x, y, m_chart.m_rd))
        {
          return true;
        }
      }


      //line high zero page!
      for (int i = 0; i < m_ddLineListHigh1.Count; ++i)
      {
        DrawData dd = m_ddLineListHigh1[i];
        if (m_chart.m_rd.IsMouseOverDrawData(dd, x, y))
        {
          return true;
        }
      }

      //line low!
      for (int i = 0; i < m_ddLineListLow0.Count; ++i)
      {
        if (m_ddLineListLow0[i].IsPointInside(x, y, m_chart.m_rd))
        {
          return true;
        }
      }

      //line low zero page!
      for (int i = 0; i < m_ddLineListLow1.Count; ++i)
      {
        DrawData dd = m_ddLineListLow1[i];
        if (m_chart.m_rd.IsMouseOverDrawData(dd, x, y))
        {
          return true;
        }
      }


      //points low!
      for (int i = 0; i < m_ddPointsListLow0.Count; ++i)
      {
        if (m_ddPointsListLow0[i].IsPointInsideTriangle(x, y, m_chart.m_rd, 1, out index))
        {
          return true;
        }
      }

      //points high!
      for (int i = 0; i < m_ddPointsListHigh0.Count; ++i)
      {
        if (m_ddPointsListHigh0[i].IsPointInsideTriangle(x, y, m_chart.m_rd, 1, out index))
        {
          return true;
        }
      }


      //points low zero page!
      for (int i = 0; i < m_ddPointsListLow1.Count; ++i)
      {
        DrawData dd = m_ddPointsListLow1[i];
        if (m_chart.m_rd.IsMouseOverTriangleDrawData(dd, x, y, 1, out index))
        {
          return true;
        }
      }

      //points high zero page!
      for (int i = 0; i < m_ddPointsListHigh1.Count; ++i)
      {
        DrawData dd = m_ddPointsListHigh1[i];
        if (m_chart.m_rd.IsMouseOverTriangleDrawData(dd, x, y, 1, out index))
        {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// From AreaSeries too
    /// </summary>
    /// <param name="existingDataPointMinX"></param>
    /// <param name="droppedBeforeX"></param>
    internal void RaiseOldDataDroppedEvent(double existingDataPointMinX, double droppedBeforeX)
    {
      //don't clear the data!
      if (OldDataDropped != null)
      {
        // Raised only with subscribers. The event reports where data was dropped and changes no
        // points.
        OldDataDroppedHighLowSeriesBaseEventArgs eventArgs = new OldDataDroppedHighLowSeriesBaseEventArgs();
        eventArgs.DroppedBeforeX = droppedBeforeX;
        eventArgs.ExistingDataPointMinX = existingDataPointMinX;
        eventArgs.Series = this;

        OldDataDropped(this, eventArgs);
      }
    }

    #endregion

    #region ITrackable

    /// <summary>
    /// In scroll mode each visible part keeps exactly one page and 0 is returned. Otherwise the
    /// lists are searched for a page holding the active axis range, a new page is added to each
    /// list when none does, and the last index of m_ddAreaList0 is returned.
    /// </summary>
    internal override int GetActivePageIndex()
    {
      if (null == m_axisX)
      {
        return -1;
      }

      if (XAxisScrollMode.None != m_axisX.m_enumScrollMode)
      {
        if (m_ddAreaList0.Count < 1)
        {
          m_ddAreaList0.Add(new PagedDrawData(m_axisX.m_activeAxisRange));
        }

        if (m_ddAreaList0Reversed.Count < 1)
        {
          m_ddAreaList0Reversed.Add(new PagedDrawData(m_axisX.m_activeAxisRange));
        }

        if (m_bLineVisible && m_ddLineListHigh0.Count < 1)
        {
          m_ddLineListHigh0.Add(new PagedDrawData(m_axisX.m_activeAxisRange));
        }

        if (m_bLineVisibleLow && m_ddLineListLow0.Count < 1)
        {
          m_ddLineListLow0.Add(new PagedDrawData(m_axisX.m_activeAxisRange));
        }

        if (m_bPointsVisibleHigh && m_ddPointsListHigh0.Count < 1)
        {
          m_ddPointsListHigh0.Add(new PagedDrawData(m_axisX.m_activeAxisRange));
        }

        if (m_bPointsVisibleLow && m_ddPointsListLow0.Count < 1)
        {
          m_ddPointsListLow0.Add(new PagedDrawData(m_axisX.m_activeAxisRange));
        }

        return 0;
      }
      else
      {
        int iPageIndex = -1;

        //search area0
        if (0 < m_ddAreaList0.Count)
        {
          for (int i = 0; i < m_ddAreaList0.Count; ++i)
          {
            if (m_ddAreaList0[i].Contains(m_axisX.m_activeAxisRange))
            {
              iPageIndex = i;
              break;
            }
          }
        }

        //search area0Reversed
        if (iPageIndex < 0)
        {
          for (int i = 0; i < m_ddAreaList0Reversed.Count; ++i)
          {
            if (m_ddAreaList0Reversed[i].Contains(m_axisX.m_activeAxisRange))
            {
              iPageIndex = i;
              break;
            }
          }
        }

        //search lineHigh0
        if (iPageIndex < 0 && m_bLineVisible)
        {
          for (int i = 0; i < m_ddLineListHigh0.Count; ++i)
          {
            if (m_ddLineListHigh0[i].Contains(m_axisX.m_activeAxisRange))
            {
              iPageIndex = i;
              break;
            }
          }
        }

        //search lineLow0
        if (iPageIndex < 0 && m_bLineVisibleLow)
        {
          for (int i = 0; i < m_ddLineListLow0.Count; ++i)
          {
            if (m_ddLineListLow0[i].Contains(m_axisX.m_activeAxisRange))
            {
              iPageIndex = i;
              break;
            }
          }
        }

        //search pointsHigh0
        if (iPageIndex < 0 && m_bPointsVisibleHigh)
        {
          for (int i = 0; i < m_ddPointsListHigh0.Count; ++i)
          {
            if (m_ddPointsListHigh0[i].Contains(m_axisX.m_activeAxisRange))
            {
              iPageIndex = i;
              break;
            }
          }
        }

        //search pointsLow0
        if (iPageIndex < 0 && m_bPointsVisibleLow)
        {
          for (int i = 0; i < m_ddPointsListLow0.Count; ++i)
          {
            if (m_ddPointsListLow0[i].Contains(m_axisX.m_activeAxisRange))
            {
              iPageIndex = i;
              break;
            }
          }
        }

        //add new page
        if (iPageIndex < 0)
        {
          m_ddAreaList0.Add(new PagedDrawData(m_axisX.m_activeAxisRange));
          m_ddAreaList0Reversed.Add(new PagedDrawData(m_axisX.m_activeAxisRange));

          if (m_bLineVisible)
          {
            m_ddLineListHigh0.Add(new PagedDrawData(m_axisX.m_activeAxisRange));
          }
          if (m_bLineVisibleLow)
          {
            m_ddLineListLow0.Add(new PagedDrawData(m_axisX.m_activeAxisRange));
          }
          if (m_bPointsVisibleHigh)
          {
            m_ddPointsListHigh0.Add(new PagedDrawData(m_axisX.m_activeAxisRange));
          }
          if (m_bPointsVisibleLow)
          {
            m_ddPointsListLow0.Add(new PagedDrawData(m_axisX.m_activeAxisRange));
          }
        }

        //active page index == end of list
        return m_ddAreaList0.Count - 1;
      }
    }
    #endregion

    /// <summary>
    /// <see cref="IDataReader.GetXAtIndex"/>
    /// </summary>
    double IDataReader.GetXAtIndex(int index)
    {
      // Indexes are checked against m_points.Length. An index out of bounds or a missing
      // collection gives NaN.
      if (null != m_points)
      {
        if (0 <= index && index < m_points.Length)
        {
          return m_points[index].X;
        }
      }

      return double.NaN;
    }

    /// <summary>
    /// <see cref="IDataReader.GetYAtIndex"/>
    /// </summary>
    double IDataReader.GetYAtIndex(int index)
    {
      if (null != m_points)
      {
        if (0 <= index && index < m_points.Length)
        {
          // The Y read here is the high value.
          return m_points[index].YHigh;
        }
      }

      return double.NaN;
    }

    /// <summary>
    /// Two binary searches with ceiling midpoints. The first finds the last run whose first column
    /// is at or left of xCoord; the second finds the last column in it at or left of xCoord.
    /// Example: runs starting at 10, 50 and 90 with xCoord 60 give run 1. With a reversed axis the
    /// comparisons are swapped and each run is judged by its last column.
    /// </summary>
    private int GetNearestIndexForCursorBeforeXCoordinate(float xCoord, List<DrawColumnsOnAxisRange<DrawColumnForArea>> drawColumns, out int cursorPageIndex)
    {
      cursorPageIndex = -1;
      if (drawColumns == null)
      {
        return -1;
      }

      int leftPageIndex = 0;
      int rightPageIndex = drawColumns.Count - 1;

      if (m_axisX.m_bReversed)
      {
        while (leftPageIndex != rightPageIndex)
        {
          int middlePage = (int)Math.Ceiling((leftPageIndex + (double)rightPageIndex) / 2);
          if (xCoord < drawColumns[middlePage].DrawColumns[(drawColumns[middlePage].DrawColumns.Length - 1)].iX)
          {
            leftPageIndex = middlePage;
          }
          else
          {
            rightPageIndex = middlePage - 1;
          }
        }
      }
      else
      {
        while (leftPageIndex != rightPageIndex)
        {
          int middlePage = (int)Math.Ceiling((leftPageIndex + (double)rightPageIndex) / 2);
          if (xCoord < drawColumns[middlePage].DrawColumns[0].iX)
          {
            rightPageIndex = middlePage - 1;
          }
          else
          {
            leftPageIndex = middlePage;
          }
        }
      }

      cursorPageIndex = leftPageIndex;
      DrawColumnForArea[] drawPointColumns = drawColumns[leftPageIndex].DrawColumns;
      int leftIndex = 0;
      int rightIndex = drawPointColumns.Length - 1;

      if (m_axisX.m_bReversed)
      {
        while (leftIndex != rightIndex)
        {
          int middle = (int)Math.Ceiling((leftIndex + (double)rightIndex) / 2);
          if (xCoord < drawPointColumns[middle].iX)
          {
            leftIndex = middle;
          }
          else
          {
            rightIndex = middle - 1;
          }
        }
      }
      else
      {
        while (leftIndex != rightIndex)
        {
          int middle = (int)Math.Ceiling((leftIndex + (double)rightIndex) / 2);
          if (xCoord < drawPointColumns[middle].iX)
          {
            rightIndex = middle - 1;
          }
          else
          {
            leftIndex = middle;
          }
        }
      }

      return leftIndex;
    }

    /// <summary>
    /// The label takes the color of the side that GetNearestDataPoint picked last. The low falls
    /// back to the main line color when there is no low line style.
    /// </summary>
    internal override ColorRD GetDataCursorLabelColor()
    {
      switch (m_nearestDataCursorPointType)
      {
        case DataCursorPoint.Low:
          return m_lineStyleLow == null ? m_lineStyle.m_color : m_lineStyleLow.m_color;
        case DataCursorPoint.High:
        default:
          return m_lineStyle.m_color;
      }
    }

    /// <summary>
    /// <see cref="IDataCursor"/>
    /// </summary>
    PointDouble2D IDataCursor<PointDouble2D>.GetNearestDataPoint(PointFloat refPos, ElvaRo.WPF.BindableCharting.DataCursor.DataCursor cursor, out PointFloat screenCoordinates, out float closestDistance)
    {
      // NaN results are the answer whenever the cursor cannot be resolved.
      closestDistance = float.MaxValue;
      screenCoordinates = new PointFloat(float.NaN, float.NaN);
      var nearestPoint = new PointDouble2D(double.NaN, double.NaN);

      var args = SolveYCoordAtXCoord(refPos.X, false);
      int pageIdx = m_axisX.GetSweepPageIndexFromCoordinate(refPos.X);
      var axisRange = m_axisX.GetAxisRangeOnPoint((int)(refPos.X), 0, pageIdx, true);

      if (args.SolveStatus == LineSeriesSolveStatus.OK && axisRange != null)
      {
        float pointXbelowThis = refPos.X;

        // Aborts when the cursor lies outside the data: before the first point, meaning a column
        // at index 0, or after the last point, meaning a column that includes it. Example: 100
        // points with MinIndex 98 and PointCount 2 give 98 + 2 − 1 = 99, the last point.
        if (m_axisX.m_bReversed)
        {
          if (pointXbelowThis < args.NearestX && args.MinIndex + args.PointCount - 1 == m_iActualPointCount - 1)
          {
            //Aborted
            return nearestPoint;
          }

          if (args.NearestX < pointXbelowThis && args.MinIndex == 0)
          {
            //Aborted
            return nearestPoint;
          }
        }
        else
        {
          if (pointXbelowThis < args.NearestX && args.MinIndex == 0)
          {
            //Aborted
            return nearestPoint;
          }

          if (args.NearestX < pointXbelowThis && args.MinIndex + args.PointCount - 1 == m_iActualPointCount - 1)
          {
            //Aborted
            return nearestPoint;
          }
        }

        float low = 0;
        float high = 0;
        // Interpolates unless the cursor snaps to points, in which case the X moves onto the
        // column.
        CalculateYCoordinate(ref pointXbelowThis, args, !cursor.m_bSnapToNearestDataPoint, ref low, ref high, axisRange.Minimum, axisRange.Maximum);
        screenCoordinates.X = pointXbelowThis;
        // Picks the side nearer the cursor's Y pixel; a tie picks the high.
        if (Math.Abs(refPos.Y - low) < Math.Abs(refPos.Y - high))
        {
          screenCoordinates.Y = low;
          m_nearestDataCursorPointType = DataCursorPoint.Low;
        }
        else
        {
          screenCoordinates.Y = high;
          m_nearestDataCursorPointType = DataCursorPoint.High;
        }

        // A point hidden by a clip area is not reported.
        ClipArea clipArea;
        if (IsClipAreaOverlapping(screenCoordinates.ToRenderingType(), out clipArea))
        {
          //Aborted
          return nearestPoint;
        }

        double nearestXval = 0.0F;
        double nearestYval = 0.0F;
        // Pixel coordinates are converted back to axis values. X is truncated to an integer pixel
        // first.
        m_axisX.CoordToValueNonDPI((int)screenCoordinates.X, out nearestXval);
        m_axisY.CoordToValueNonDPI(screenCoordinates.Y, out nearestYval);

        nearestPoint.m_X = nearestXval;
        nearestPoint.m_Y = nearestYval;
      }
      return nearestPoint;
    }



    #region Dependency properties

    /// <summary>Static initialization hook for the Antialias property.</summary>
    internal static void AntialiasChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      // Each property callback follows the same pattern: cast, compare with the field, store,
      // invalidate. Equal values return early, so setting a property to its current value does not
      // redraw.
      var impl = (HighLowSeriesBase)d;

      var value = (bool)e.NewValue;

      if (impl.m_bAntialias == value)
        return;

      impl.m_bAntialias = value;

      impl.InvalidateChart(32);
    }

    /// <summary>
    /// Static initialization hook for the ScrollingStabilizing property.
    /// </summary>
    internal static void ScrollingStabilizingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      // Writes the base field that controls pixel rounding of the scroll shift.
      var impl = (HighLowSeriesBase)d;

      var value = (bool)e.NewValue;

      if (impl.m_bScrollModeShiftPixelRounding == value)
        return;

      impl.m_bScrollModeShiftPixelRounding = value;

      impl.InvalidateChart(32);
    }

    /// <summary>Static initialization hook for the Fill property.</summary>
    internal static void FillChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      // A null value makes SetFill create a default fill. That sets FillProperty again, and the
      // nested callback returns early because m_fill already matches.
      var impl = (HighLowSeriesBase)d;

      var value = (Fill)e.NewValue;

      if (impl.m_fill == value)
        return;

      impl.SetFill(value);

      impl.InvalidateChart(32);
    }

    /// <summary>
    /// Static initialization hook for the ExceedColor property.
    /// </summary>
    internal static void ExceedColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var impl = (HighLowSeriesBase)d;

      // Compares as ColorRD, so a new platform color that converts to the same ColorRD does not
      // redraw.
      var value = ((System.Windows.Media.Color)e.NewValue).ToColorRD();

      if (impl.m_colorExceed == value)
        return;

      impl.SetExceedColor((System.Windows.Media.Color)e.NewValue);

      impl.InvalidateChart(32);
    }

    /// <summary>
    /// Static initialization hook for the DeceedColor property.
    /// </summary>
    internal static void DeceedColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var impl = (HighLowSeriesBase)d;

      var value = ((System.Windows.Media.Color)e.NewValue).ToColorRD();

      if (impl.m_colorDeceed == value)
        return;

      impl.SetDeceedColor((System.Windows.Media.Color)e.NewValue);

      impl.InvalidateChart(32);
    }

    /// <summary>
    /// Static initialization hook for the UseLimits property.
    /// </summary>
    internal static void UseLimitsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var impl = (HighLowSeriesBase)d;
      var value = (bool)e.NewValue;

      if (impl.m_bUseLimits == value)
        return;

      impl.m_bUseLimits = value;

      impl.InvalidateChart(32);
    }

    /// <summary>
    /// Static initialization hook for the ExceedLimit property.
    /// </summary>
    internal static void ExceedLimitChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var impl = (HighLowSeriesBase)d;

      var value = (double)e.NewValue;

      if (impl.m_dExceedLimit == value)
        return;

      impl.m_dExceedLimit = value;

      impl.InvalidateChart(32);
    }

    /// <summary>
    /// Static initialization hook for the DeceedLimit property.
    /// </summary>
    internal static void DeceedLimitChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var impl = (HighLowSeriesBase)d;

      var value = (double)e.NewValue;
      if (impl.m_dDeceedLimit == value)
        return;

      impl.m_dDeceedLimit = value;

      impl.InvalidateChart(32);
    }

    /// <summary>
    /// Static initialization hook for the SimpleHighlightColor property.
    /// </summary>
    internal static void SimpleHighlightColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var impl = (HighLowSeriesBase)d;

      var value = ((System.Windows.Media.Color)e.NewValue).ToColorRD();

      if (impl.m_colorSimpleHighlight == value)
        return;

      impl.SetSimpleHightLightColor((System.Windows.Media.Color)e.NewValue);

      impl.InvalidateChart(32);
    }

    /// <summary>
    /// Static initialization hook for the ScrollModePointsKeepLevel property.
    /// </summary>
    internal static void ScrollModePointsKeepLevelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var impl = (HighLowSeriesBase)d;

      var value = (int)e.NewValue;

      // Stored without comparison or invalidation, after the coerce handler has clamped the value.
      impl.m_iScrollModePointsKeepLevel = value;
    }
    /// <summary>
    /// Implements the logic when CursorTrackEnabled property changes.
    /// </summary>    
    internal static void CursorTrackEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var impl = (HighLowSeriesBase)d;
      var value = (bool)e.NewValue;

      if (impl.m_bEnableCursorTracking == value)
        return;

      impl.m_bEnableCursorTracking = value;
      // Cursor tracking invalidates with 0 instead of 32. The coloring and scale break callbacks
      // below do the same.
      impl.InvalidateChart(0);
    }

    /// <summary>
    /// IndividualPointColoringChanged
    /// </summary>   
    internal static void IndividualPointColoringChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var impl = (HighLowSeriesBase)d;
      var value = (PointColoringTarget)e.NewValue;

      if (impl.m_eColoringSource == value)
        return;
      impl.m_eColoringSource = value;
      impl.InvalidateChart(0);
    }


    /// <summary>
    /// ContinuousOverScaleBreakChanged
    /// </summary>   
    internal static void ContinuousOverScaleBreakChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var impl = (HighLowSeriesBase)d;
      var value = (bool)e.NewValue;
      if (impl.m_bContinuousOverScaleBreak == value)
        return;

      impl.m_bContinuousOverScaleBreak = value;
      impl.InvalidateChart(0);
    }

    /// <summary>
    /// Coerce value handler for the ScrollModePointsKeepLevel property.
    /// </summary>
    private static object CoerceScrollModePointsKeepLevel(DependencyObject d, object value)
    {
      // Values above 100 become 10 and values below 1 become 1. Example: 150 gives 10, 0 gives 1,
      // 50 stays 50.
      var result = (int)value;

      if (result > 100)
        result = 10;

      if (result < 1)
        result = 1;

      return result;
    }

    #endregion

    #region Dependency property wrappers

    /// <summary>Gets or sets if draw antialiased. This is a dependency property.</summary>
    [Description("Gets or sets if draw antialiased. This is a dependency property.")]
    public bool Antialias
    {
      // The wrappers go through GetValue and SetValue, so every change passes through the
      // callbacks above.
      get { return (bool)this.GetValue(HighLowSeriesBase.AntialiasProperty); }
      set { this.SetValue(HighLowSeriesBase.AntialiasProperty, value); }
    }
    /// <summary>
    /// Gets or sets if stabilize scrolling mode by rounding shifting to nearest integer pixel position. This is a dependency property.
    /// </summary>
    [Description("Gets or sets if stabilize scrolling mode by rounding shifting to nearest integer pixel position. This is a dependency property.")]
    public bool ScrollingStabilizing
    {
      get { return (bool)this.GetValue(HighLowSeriesBase.ScrollingStabilizingProperty); }
      set { this.SetValue(HighLowSeriesBase.ScrollingStabilizingProperty, value); }
    }
    /// <summary>Gets or sets normal fill. This is a dependency property.</summary>
    [Description("Gets or sets normal fill. This is a dependency property.")]
    public Fill Fill
    {
      get { return (Fill)this.GetValue(HighLowSeriesBase.FillProperty); }
      set { this.SetValue(HighLowSeriesBase.FillProperty, value); }
    }
    /// <summary>
    /// Gets or sets exceed color. This is a dependency property..
    /// </summary>
    [Description("Gets or sets exceed color. This is a dependency property..")]
    public System.Windows.Media.Color ExceedColor
    {
      get { return (System.Windows.Media.Color)this.GetValue(HighLowSeriesBase.ExceedColorProperty); }
      set { this.SetValue(HighLowSeriesBase.ExceedColorProperty, value); }
    }
    /// <summary>
    /// Gets or sets deceed fill. This is a dependency property.
    /// </summary>
    [Description("Gets or sets deceed fill. This is a dependency property.")]
    public System.Windows.Media.Color DeceedColor
    {
      get { return (System.Windows.Media.Color)this.GetValue(HighLowSeriesBase.DeceedColorProperty); }
      set { this.SetValue(HighLowSeriesBase.DeceedColorProperty, value); }
    }
    /// <summary>
    /// Gets or sets if use limits. This is a dependency property.
    /// </summary>
    [Description("Gets or sets if use limits. This is a dependency property.")]
    public bool UseLimits
    {
      get { return (bool)this.GetValue(HighLowSeriesBase.UseLimitsProperty); }
      set { this.SetValue(HighLowSeriesBase.UseLimitsProperty, value); }
    }
    /// <summary>
    /// Gets or sets exceed limit. This is a dependency property.
    /// </summary>
    [Description("Gets or sets exceed limit. This is a dependency property.")]
    public double ExceedLimit
    {
      get { return (double)this.GetValue(HighLowSeriesBase.ExceedLimitProperty); }
      set { this.SetValue(HighLowSeriesBase.ExceedLimitProperty, value); }
    }
    /// <summary>
    /// Gets or sets deceed limit (value "of below"). This is a dependency property.
    /// </summary>
    [Description("Gets or sets deceed limit (value \"of below\"). This is a dependency property.")]
    public double DeceedLimit
    {
      get { return (double)this.GetValue(HighLowSeriesBase.DeceedLimitProperty); }
      set { this.SetValue(HighLowSeriesBase.DeceedLimitProperty, value); }
    }
    /// <summary>
    /// Gets or sets simple highlight color when user interactive device is over. This is a dependency property.
    /// </summary>
    [Description("Gets or sets simple highlight color when user interactive device is over. This is a dependency property.")]
    public System.Windows.Media.Color SimpleHighlightColor
    {
      get { return (System.Windows.Media.Color)this.GetValue(HighLowSeriesBase.SimpleHighlightColorProperty); }
      set { this.SetValue(HighLowSeriesBase.SimpleHighlightColorProperty, value); }
    }
    /// <summary>
    /// The getter reads the field that IndividualPointColoringChanged keeps equal to the property.
    /// </summary>
    public PointColoringTarget IndividualPointColoring
    {
      get { return m_eColoringSource; }
      set { this.SetValue(IndividualPointColoringProperty, value); }
    }
    /// <summary>
    /// Gets or sets how often the draw data is cleared when using X axis scroll mode. This is a dependency property.
    /// </summary>
    [Description("Gets or sets how often the draw data is cleared when using X axis scroll mode. This is a dependency property.")]
    public int ScrollModePointsKeepLevel
    {
      get { return (int)this.GetValue(HighLowSeriesBase.ScrollModePointsKeepLevelProperty); }
      set { this.SetValue(HighLowSeriesBase.ScrollModePointsKeepLevelProperty, value); }
    }

    /// <summary>
    /// Draws a connecting area over ExcludeRange gap, if this flag is set. This is a dependency property.
    /// </summary>
    [Description("Draws a connecting area over ExcludeRange gap, if this flag is set. This is a dependency property.")]
    public bool ContinuousOverScaleBreak
    {
      get { return (bool)this.GetValue(HighLowSeriesBase.ContinuousOverScaleBreakProperty); }
      set { this.SetValue(HighLowSeriesBase.ContinuousOverScaleBreakProperty, value); }
    }
    /// <summary>
    /// Gets or sets if cursor tracking is enabled. This is a dependency property.
    /// </summary>
    [Description("Gets or sets if cursor tracking is enabled. This is a dependency property.")]
    public bool CursorTrackEnabled
    {
      get { return (bool)this.GetValue(HighLowSeriesBase.CursorTrackEnabledProperty); }
      set { this.SetValue(HighLowSeriesBase.CursorTrackEnabledProperty, value); }
    }
    #endregion

    #region Static fields

    /// <summary>
    /// Defaults match the field initializers: antialias off, red and green limit colors, limits 100
    /// and 10, keep level 5, white highlight with alpha 128.
    /// </summary>
    public static readonly DependencyProperty AntialiasProperty =
       DependencyProperty.Register(@"Antialias", typeof(bool), typeof(HighLowSeriesBase), new PropertyMetadata(false, new PropertyChangedCallback(AntialiasChanged)));

    /// <summary>
    /// Backing store for the ScrollingStabilizing property.
    /// </summary>
    public static readonly DependencyProperty ScrollingStabilizingProperty =
        DependencyProperty.Register(@"ScrollingStabilizing", typeof(bool), typeof(HighLowSeriesBase), new PropertyMetadata(false, new PropertyChangedCallback(HighLowSeriesBase.ScrollingStabilizingChanged)));

    public static readonly DependencyProperty FillProperty =
       DependencyProperty.Register("Fill", typeof(Fill), typeof(HighLowSeriesBase), new PropertyMetadata(null, new PropertyChangedCallback(FillChanged)));

    public static readonly DependencyProperty ExceedColorProperty =
       DependencyProperty.Register(@"ExceedColor", typeof(System.Windows.Media.Color), typeof(HighLowSeriesBase), new PropertyMetadata((System.Windows.Media.Color)System.Windows.Media.Colors.Red, new PropertyChangedCallback(ExceedColorChanged)));

    public static readonly DependencyProperty DeceedColorProperty =
       DependencyProperty.Register(@"DeceedColor", typeof(System.Windows.Media.Color), typeof(HighLowSeriesBase), new PropertyMetadata((System.Windows.Media.Color)System.Windows.Media.Colors.Green, new PropertyChangedCallback(DeceedColorChanged)));

    public static readonly DependencyProperty UseLimitsProperty =
       DependencyProperty.Register(@"UseLimits", typeof(bool), typeof(HighLowSeriesBase), new PropertyMetadata(false, new PropertyChangedCallback(UseLimitsChanged)));

    public static readonly DependencyProperty ExceedLimitProperty =
       DependencyProperty.Register("ExceedLimit", typeof(double), typeof(HighLowSeriesBase), new PropertyMetadata(100.0, new PropertyChangedCallback(ExceedLimitChanged)));

    public static readonly DependencyProperty DeceedLimitProperty =
       DependencyProperty.Register("DeceedLimit", typeof(double), typeof(HighLowSeriesBase), new PropertyMetadata(10.0, new PropertyChangedCallback(DeceedLimitChanged)));

    public static readonly DependencyProperty SimpleHighlightColorProperty =
       DependencyProperty.Register(@"SimpleHighlightColor", typeof(System.Windows.Media.Color), typeof(HighLowSeriesBase), new PropertyMetadata(System.Windows.Media.Color.FromArgb(128, System.Windows.Media.Colors.White.R, System.Windows.Media.Colors.White.G, System.Windows.Media.Colors.White.B), new PropertyChangedCallback(SimpleHighlightColorChanged)));

    /// <summary>
    /// Registered through the chart node helper so that CoerceScrollModePointsKeepLevel clamps
    /// every value before the callback.
    /// </summary>
    public static readonly DependencyProperty ScrollModePointsKeepLevelProperty =
      ChartNode.RegisterDependencyProperty<int, HighLowSeriesBase>("ScrollModePointsKeepLevel", 5, new PropertyChangedCallback(HighLowSeriesBase.ScrollModePointsKeepLevelChanged),
      new ChartNode.CoerceValueDelegate(HighLowSeriesBase.CoerceScrollModePointsKeepLevel), null);

    public static readonly DependencyProperty CursorTrackEnabledProperty =
         DependencyProperty.Register(@"CursorTrackEnabled", typeof(bool), typeof(HighLowSeriesBase), new PropertyMetadata(true, new PropertyChangedCallback(CursorTrackEnabledChanged)));

    public static readonly DependencyProperty IndividualPointColoringProperty =
      DependencyProperty.Register(@"IndividualPointColoring", typeof(PointColoringTarget), typeof(HighLowSeriesBase), new PropertyMetadata(PointColoringTarget.Off, new PropertyChangedCallback(IndividualPointColoringChanged)));

    public static readonly DependencyProperty ContinuousOverScaleBreakProperty =
      DependencyProperty.Register(@"ContinuousOverScaleBreak", typeof(bool), typeof(HighLowSeriesBase), new PropertyMetadata(false, new PropertyChangedCallback(HighLowSeriesBase.ContinuousOverScaleBreakChanged)));

    #endregion

    /// <summary>
    /// Which side, low or high, the last data cursor query was nearest to.
    /// </summary>
    enum DataCursorPoint
    {
      Low,
      High
    }
  }
}
