// PointLineSeries3D in the DrawData form that the engine and the chart draw (LanneRen.WallsAndSeries3D/PointLineBarMesh3D,
// View3DBase.PointAxesValuesObjectToCoordW); its members carry the names the callers read.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;
using System.IO;
using System.Drawing.Imaging;

using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.DataCursor;
using ElvaRo.WPF.Charting.Views;
using ElvaRo.WPF.Charting.Views.View3D;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.Charting.Titles;

using System.Globalization;
using System.Collections.Generic;

using SharpDX;
using ElvaRo.Common.InternalExtensions;

namespace ElvaRo.WPF.Charting.Series3D
{
  /// <summary>
  /// 3D Point line series. Allows drawing a line with points, or just
  /// line, or just points.
  /// </summary>
  [Serializable()]
  [DescriptionAttribute("3D Point line series. Allows drawing a line with points, or just line, or just points.")]
  public partial class PointLineSeries3D : SeriesBase3D, IDataCursor<PointDouble3D>
  {
    /// <summary>
    /// Initial point array size
    /// </summary>
    internal const int ciPointInitialSize = 0;
    /// <summary>
    /// Is line visible or not.
    /// </summary>
    internal bool m_bLineVisible = true;

    /// <summary>
    /// Are points visible or not.
    /// </summary>
    internal bool m_bPointsVisible = true;

    /// <summary>
    /// Point style settings.
    /// </summary>
    internal PointStyle3D m_pointStyle;

    /// <summary>
    /// Array of data points associated with this series.
    /// </summary>
    internal SeriesPoint3D[] m_points = new SeriesPoint3D[0];

    /// <summary>
    /// Array of compact data points associated with this series.
    /// </summary>
    internal SeriesPointCompact3D[] m_pointsCompact = new SeriesPointCompact3D[0];

    /// <summary>
    /// Array of colored compact data points associated with this series.
    /// </summary>
    internal SeriesPointCompactColored3D[] m_pointsCompactColored = new SeriesPointCompactColored3D[0];

    /// <summary>
    /// Line style.
    /// </summary>
    internal LineStyle3D m_lineStyle;

    /// <summary> Title. </summary>
    internal SeriesTitle3D m_title;

    /// <summary>
    /// Point rendering optimization.
    /// </summary>
    internal PointsRenderOptimization3D m_pointOptimization;

    /// <summary>
    /// Data breaking options
    /// </summary>
    internal DataBreakingOptions m_dataBreaking;

    /// <summary>
    /// Connects end and start point by drawing line between them.
    /// </summary>
    internal bool m_bClosedLine;

    /// <summary>
    /// Number of points of the active points type.
    /// </summary>
    [NonSerialized()]
    internal int m_iActualPointCount;

    /// <summary>
    /// Number of points stored in the Points array.
    /// </summary>
    [NonSerialized()]
    internal int m_iPointsCount;

    /// <summary>
    /// Number of points stored in the PointsCompact array.
    /// </summary>
    [NonSerialized()]
    internal int m_iPointsCompactCount;

    /// <summary>
    /// Number of points stored in the PointsCompactColored array.
    /// </summary>
    [NonSerialized()]
    internal int m_iPointsCompactColoredCount;

    /// <summary>
    /// Auxiliary graphics object, released with the draw data.
    /// </summary>
    [NonSerialized()]
    internal DrawData m_auxiliaryGraphics;

    /// <summary>
    /// Each point can have different color.
    /// </summary>
    internal bool m_bIndividualPointColors;

    /// <summary>
    /// Each point can have different size.
    /// </summary>
    internal bool m_bIndividualPointSizes;

    /// <summary>
    /// Draw lines with color gradients between points.
    /// </summary>
    internal bool m_bMultiColorLine = false;

    /// <summary>
    /// Points type.
    /// </summary>
    internal PointsType3D m_pointsType;

    /// <summary>
    /// Use geometry shader for point rendering.
    /// </summary>
    internal bool m_bUseGSForPixelRendering;

    /// <summary>
    /// Line graphics data of the rendering engine.
    /// </summary>
    [NonSerialized()]
    internal object m_lineGraphicsData;

    /// <summary>
    /// Line segment model of the rendering engine.
    /// </summary>
    [NonSerialized()]
    internal DrawData m_lineTubeModel;
    [NonSerialized()]
    internal SharpDX.Matrix[] m_aWorldTransformMatrices;
    [NonSerialized()]
    internal SharpDX.Matrix[] m_worldMatricesForLineTubes;
    [NonSerialized()]
    internal DrawData rbnfn;
    [NonSerialized()]
    internal DrawData rbodf;

    /// <summary>
    /// Legend box line graphics.
    /// </summary>
    [NonSerialized()]
    internal DrawData m_ddLegendIconLine;

    /// <summary>
    /// Legend box point graphics.
    /// </summary>
    [NonSerialized()]
    internal DrawData m_ddLegendIconPoint;

    [NonSerialized()]
    internal object[] m_pointModels; // Model for each point

    /// <summary>
    /// World positions of the points, as sent to rendering and used in hit test.
    /// </summary>
    [NonSerialized()]
    internal PointFloat3DWithIndex[] m_closePointBufferForGetClosest;

    [NonSerialized()]
    private SharpDX.BoundingBox[] m_pointHitBoxes; // Bounding boxes of 3D points for hit test

    [NonSerialized()]
    internal bool m_bLineHit; // LINE HIT IN HIT TEST

    [NonSerialized()]
    internal bool m_bPointHit; // POINT HIT IN HIT TEST

    [NonSerialized()]
    private RenderingDefinitions.ColorRD[] m_renderColors; // Individual colors sent to rendering

    /// <summary>
    /// Some point colors are not opaque.
    /// </summary>
    [NonSerialized()]
    internal bool m_anyAlphas;

    /// <summary>
    /// Camera position used in sorting points by distance.
    /// </summary>
    [NonSerialized()]
    private SharpDX.Vector3 m_cameraPosition;

    /// <summary>
    /// Locker for the series data arrays (each reader must hold this lock).
    /// Without this lock, addition of new points could modify the arrays during rendering.
    /// </summary>
    [NonSerialized()]
    private object m_dataLock = new object();

    /// <summary>
    /// Index of a last data that was hit
    /// </summary>
    [NonSerialized()]
    internal int m_iLastHitIndex = -1;

    /// <summary>
    /// Screen positions for data cursor tracking.
    /// </summary>
    [NonSerialized()]
    private PointWithIndex[] m_cursorScreenPoints;
    [NonSerialized()]
    private int m_iCursorTrackIndex;

    /// <summary>
    /// Points sorted by distance to the camera, with their screen positions.
    /// </summary>
    [NonSerialized()]
    internal List<NearestPointStructMod> m_sortedPoints = new List<NearestPointStructMod>(0);

    /// <summary>
    /// Have positions been changed in last render frame or not
    /// </summary>
    [NonSerialized()]
    internal bool needModelUpdate = true;
    [NonSerialized()]
    private bool m_bScreenListStale;
    [NonSerialized()]
    private bool m_bCursorPointsStale;

    /// <summary>
    /// Data cursor is on a line segment.
    /// </summary>
    [NonSerialized()]
    private bool m_bCursorOnLine;
    [NonSerialized()]
    private int m_iCursorIndex = -1;
    [NonSerialized()]
    private float m_fCursorSegmentRatio;

    #region Construction
    /// <summary>
    /// Initializes a new instance of the PointLineSeries3D class.
    /// </summary>
    public PointLineSeries3D()
      : base(null, Axis3DBinding.Primary, Axis3DBinding.Primary, Axis3DBinding.Primary)
    {
      InitializeFieldsEx();
    }



    /// <summary>
    /// Initializes a new instance of the PointLineSeries3D class.
    /// </summary>
    /// <param name="owner">The owner.</param>
    /// <param name="xAxis">The x axis.</param>
    /// <param name="yAxis">The y axis.</param>
    /// <param name="zAxis">The z axis.</param>
    public PointLineSeries3D(View3D owner, Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis)
      : base(owner, xAxis, yAxis, zAxis)
    {
      InitializeFieldsEx();
    }

    /// <summary>
    /// Initializes the PointLineSeries3D class, for constructors.
    /// </summary>
    private void InitializeFieldsEx()
    {
      Init_pointStyle();
      Init_lineStyle();
      Init_title();
      Init_dataBreaking();
    }

    /// <summary>
    /// Initializes the point style.
    /// </summary>
    private void Init_pointStyle()
    {
      m_pointStyle = new PointStyle3D(this);
    }

    /// <summary>
    /// Initializes the line style.
    /// </summary>
    private void Init_lineStyle()
    {
      if (m_lineStyle != null)
      {
        m_lineStyle.Dispose();
      }
      m_lineStyle = new LineStyle3D(this);
      ChartTools.SetColorRD(ref m_lineStyle.m_color, RenderingDefinitions.ColorRD.Yellow, ref m_lineStyle.m_colorUI);
    }

    /// <summary>
    /// Initializes the title.
    /// </summary>
    private void Init_title()
    {
      m_title = new SeriesTitle3D(this);
      m_title.m_bVisible = false;
      m_title.m_dAngle = 0.0;
      ChartTools.SetColorRD(ref m_title.m_color, RenderingDefinitions.ColorRD.Red, ref m_title.m_colorUI);
      ChartTools.SetColorRD(ref m_title.m_shadow.m_color, RenderingDefinitions.ColorRD.Yellow, ref m_title.m_shadow.m_colorUI);
      m_title.m_shadow.m_style = TextShadowStyle.DropShadow;
      m_title.m_shadow.m_offset.m_iX = 1;
      m_title.m_shadow.m_offset.m_iY = 1;
      m_title.m_strTitleText = "***** FREE EVALUATION VERSION *****";
    }

    /// <summary>
    /// Initializes the data breaking options.
    /// </summary>
    private void Init_dataBreaking()
    {
      if (m_dataBreaking != null)
      {
        m_dataBreaking.Dispose();
      }
      m_dataBreaking = new DataBreakingOptions(this);
    }

    #endregion

    /// <summary>
    /// Builds individual point colors for pixel rendering.
    /// </summary>
    private void updatePointsArray()
    {
      m_renderColors = new RenderingDefinitions.ColorRD[m_closePointBufferForGetClosest.Length];

      if (m_pointsType == PointsType3D.Points)
      {
        for (int i = 0; i < m_closePointBufferForGetClosest.Length; ++i)
        {
          int index = m_closePointBufferForGetClosest[i].Index;

          m_renderColors[i] = RenderingDefinitions.ColorRD.FromArgb(m_points[index].Color.A,
            m_points[index].Color.R, m_points[index].Color.G, m_points[index].Color.B);
        }
      }
      else if (m_pointsType == PointsType3D.CompactPointsColor)
      {
        for (int i = 0; i < m_closePointBufferForGetClosest.Length; ++i)
        {
          m_renderColors[i] = RenderingDefinitions.ColorRD.FromArgb(m_pointsCompactColored[m_closePointBufferForGetClosest[i].Index].Color);
        }
      }
    }

    /// <summary>
    /// Title color.
    /// </summary>
    /// <returns></returns>
    internal override RenderingDefinitions.ColorRD GetDefaultColor()
    {
      return m_title.m_color;
    }

    #region Setting styles
    /// <summary>
    /// Set new point style.
    /// </summary>
    /// <param name="newStyle">New point style.</param>
    private void SetPointStyle(PointStyle3D newStyle)
    {
      // The old style is disposed only when it is replaced by a different object. Assigning the
      // same instance keeps it alive.
      if (m_pointStyle != newStyle)
      {
        if (m_pointStyle != null)
        {
          m_pointStyle.Dispose();
        }
      }

      m_pointStyle = newStyle;

      if (m_pointStyle != null)
      {
        m_pointStyle.SetNewParent(this);
      }
      else if (!IsDisposed)
      {
        Init_pointStyle();
      }

      if (m_pointStyle != null && m_pointStyle.m_shapeType == ShapeType.Shape2D)
      {
        needModelUpdate = true;
      }
    }

    /// <summary>
    /// Set new line style.
    /// </summary>
    /// <param name="newStyle">New line style.</param>
    private void SetLineStyle(LineStyle3D newStyle)
    {
      if (m_lineStyle != newStyle)
      {
        if (m_lineStyle != null)
        {
          m_lineStyle.Dispose();
        }
      }

      m_lineStyle = newStyle;

      if (m_lineStyle != null)
      {
        m_lineStyle.SetNewParent(this);
      }
      else if (!IsDisposed)
      {
        Init_lineStyle();
      }
    }

    /// <summary>
    /// Set new series title style.
    /// </summary>
    /// <param name="newStyle">New title style.</param>
    private void SetTitleStyle(SeriesTitle3D newStyle)
    {
      if (m_title != newStyle)
      {
        if (m_title != null)
        {
          m_title.Dispose();
        }
      }
      m_title = newStyle;

      if (m_title != null)
      {
        m_title.SetNewParent(this);
      }
      else if (!IsDisposed)
      {
        Init_title();
      }
    }

    /// <summary>
    /// Set new data breaking style.
    /// </summary>
    /// <param name="newStyle">New data breaking style.</param>
    private void SetDataBreakingStyle(DataBreakingOptions newStyle)
    {
      if (m_dataBreaking != null && m_dataBreaking != newStyle)
      {
        m_dataBreaking.Dispose();
      }

      m_dataBreaking = newStyle;
      if (m_dataBreaking != null)
      {
        m_dataBreaking.SetNewParent(this);
      }
      else if (!IsDisposed)
      {
        Init_dataBreaking();
      }

    }
    #endregion

    #region Serialization process handling methods and properties

    /// <summary>
    /// Restores non-serialized state after deserialization.
    /// </summary>
    [OnDeserialized()]
    protected void OnDeserialized(StreamingContext context)
    {
      // The lock object and the cursor and hit caches are not serialized, so they are recreated
      // here. Without this the lock statements would throw on a null lock.
      m_dataLock = new object();
      m_iLastHitIndex = -1;
      m_sortedPoints = new List<NearestPointStructMod>(0);
    }

    #endregion

    #region Properties

    /// <summary>
    /// Point style settings.
    /// </summary>
    [DescriptionAttribute("Point style settings.")]
    public PointStyle3D PointStyle
    {
      set
      {
        SetPointStyle(value);

        FreeDrawData();
        OnPropertyChanged(this, this, 0, "");
      }
      get
      {
        return m_pointStyle;
      }
    }

    /// <summary>
    /// Is line visible or not.
    /// </summary>
    [DescriptionAttribute("Is line visible or not.")]
    public bool LineVisible
    {
      set
      {
        m_bLineVisible = value;
        FreeDrawData();
        OnPropertyChanged(this, this, 0, "");
      }
      get
      {
        return m_bLineVisible;
      }
    }

    /// <summary>
    /// Are points visible or not.
    /// </summary>
    [DescriptionAttribute("Are points visible or not.")]
    public bool PointsVisible
    {
      set
      {
        m_bPointsVisible = value;
        FreeDrawData();
        OnPropertyChanged(this, this, 0, "");
      }
      get
      {
        return m_bPointsVisible;
      }
    }


    /// <summary>
    /// Line style.
    /// </summary>
    [DescriptionAttribute("Line style.")]
    public LineStyle3D LineStyle
    {
      set
      {
        SetLineStyle(value);
        FreeDrawData();
        ResetRenderState();
        OnPropertyChanged(this, this, 0, "");
      }
      get
      {
        return m_lineStyle;
      }
    }

    /// <summary>
    /// Series title.
    /// </summary>
    [DescriptionAttribute("Series title.")]
    public SeriesTitle3D Title
    {
      set
      {
        SetTitleStyle(value);
        OnPropertyChanged(this, this, 0, "");
      }
      get
      {
        return m_title;
      }
    }

    /// <summary>
    /// Point rendering optimization.
    /// </summary>
    [DescriptionAttribute("Point rendering optimization.")]
    public PointsRenderOptimization3D PointsOptimization
    {
      set
      {
        m_pointOptimization = value;
        OnPropertyChanged(this, this, 0, "");
      }
      get
      {
        return m_pointOptimization;
      }
    }

    /// <summary>
    /// Points array.
    /// </summary>
    [DescriptionAttribute("Points array.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public SeriesPoint3D[] Points
    {
      set
      {
        // The whole array length is taken as the point count, so every element is treated as data.
        // m_iActualPointCount changes only when this is the active type.
        m_points = value;
        this.m_iPointsCount = 0;
        if (m_points != null)
        {
          this.m_iPointsCount = m_points.Length;
        }

        // Setting an inactive type's array still records its count, so switching PointsType later
        // picks up the right number through SetPointsType.
        if (m_pointsType == PointsType3D.Points)
        {
          this.m_iActualPointCount = this.m_iPointsCount;
        }

        FreeDrawData();
        needModelUpdate = true;
        OnPropertyChanged(this, this, 0, "");
      }
      get
      {
        return m_points;
      }
    }

    /// <summary>
    /// Compact points array.
    /// </summary>
    [DescriptionAttribute("Compact points array.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public SeriesPointCompact3D[] PointsCompact
    {
      set
      {
        m_pointsCompact = value;
        m_iPointsCompactCount = 0;
        if (m_pointsCompact != null)
        {
          m_iPointsCompactCount = m_pointsCompact.Length;
        }
        if (m_pointsType == PointsType3D.CompactPoints)
        {
          m_iActualPointCount = m_iPointsCompactCount;
        }

        FreeDrawData();
        needModelUpdate = true;
        OnPropertyChanged(this, this, 0, "");
      }
      get
      {
        return m_pointsCompact;
      }
    }

    /// <summary>
    /// Colored compact points array.
    /// </summary>
    [DescriptionAttribute("Colored compact points array.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public SeriesPointCompactColored3D[] PointsCompactColored
    {
      set
      {
        m_pointsCompactColored = value;
        m_iPointsCompactColoredCount = 0;
        if (m_pointsCompactColored != null)
        {
          m_iPointsCompactColoredCount = m_pointsCompactColored.Length;
        }

        if (m_pointsType == PointsType3D.CompactPointsColor)
        {
          m_iActualPointCount = m_iPointsCompactColoredCount;
        }

        FreeDrawData();
        needModelUpdate = true;
        OnPropertyChanged(this, this, 0, "");
      }
      get
      {
        return m_pointsCompactColored;
      }
    }

    /// <summary>
    /// Series points type
    /// </summary>
    [DescriptionAttribute("Series points type")]
    public PointsType3D PointsType
    {
      set
      {
        if (value != m_pointsType)
        {
          SetPointsType(value);

          OnPropertyChanged(this, this, 32, "");

          if (value == PointsType3D.CompactPoints && m_bIndividualPointColors)
          {
            m_Chart.OnChartMessage(MessageSeverity.Information, MessageType.InvalidPropertySetting,
              this, "Individual point colors are possible only with Point and CompactPointsColor structures.", "", false, null);
          }
        }
      }
      get
      {
        return m_pointsType;
      }
    }

    /// <summary>
    /// Point count stored in the Points array.
    /// </summary>
    [DescriptionAttribute("Point count stored in the Points array.")]
    public int PointCount
    {
      get
      {
        return this.m_iActualPointCount;
      }
      set
      {
      }
    }

    /// <summary>
    /// Each point can have different color.
    /// </summary>
    [DescriptionAttribute("Each point can have different color.")]
    public bool IndividualPointColors
    {
      set
      {
        m_bIndividualPointColors = value;
        FreeDrawData();
        OnPropertyChanged(this, this, 0, "");

        if (value && m_pointsType == PointsType3D.CompactPoints)
        {
          m_Chart.OnChartMessage(MessageSeverity.Information, MessageType.InvalidPropertySetting,
            this, "Individual point colors are possible only with Point and CompactPointsColor structures.", "", false, null);
        }
      }
      get
      {
        return this.m_bIndividualPointColors;
      }
    }

    /// <summary>
    /// Each point can have different size.
    /// </summary>
    [DescriptionAttribute("Each point can have different size.")]
    public bool IndividualPointSizes
    {
      set
      {
        this.m_bIndividualPointSizes = value;
        FreeDrawData();
        OnPropertyChanged(this, this, 0, "");
      }
      get
      {
        return this.m_bIndividualPointSizes;
      }
    }

    /// <summary>
    /// Draw lines with color gradients between points.
    /// </summary>
    [DescriptionAttribute("Draw lines with color gradients between points.")]
    public bool MultiColorLine
    {
      set
      {
        this.m_bMultiColorLine = value;
        FreeDrawData();
        OnPropertyChanged(this, this, 0, "");
      }
      get
      {
        return this.m_bMultiColorLine;
      }
    }

    /// <summary>
    /// Data breaking options.
    /// </summary>
    [DescriptionAttribute("Data breaking options.")]
    public DataBreakingOptions DataBreaking
    {
      get
      {
        return this.m_dataBreaking;
      }
      set
      {
        SetDataBreakingStyle(value);
        OnPropertyChanged(this, this, 0, "");
      }
    }

    /// <summary>
    /// Connects end and start point by drawing line between them.
    /// </summary>
    [DescriptionAttribute("Connects end and start point by drawing line between them.")]
    public bool ClosedLine
    {
      get
      {
        return m_bClosedLine;
      }
      set
      {
        m_bClosedLine = value;
        FreeDrawData();
        OnPropertyChanged(this, this, 0, "");
      }
    }

    /// <summary>
    /// Returns the last hit test index or -1
    /// </summary>
    public int LastHitTestIndex
    {
      get { return m_iLastHitIndex; }
    }


    #endregion

    #region Adding Data / clear

    /// <summary>
    /// Load new points into the series.
    /// </summary>
    /// <param name="points">Array of points to add.</param>
    /// <param name="invalidateChart">Invalidate chart (redraw) after new points added.</param>
    /// <returns>Number of points in the series after append.</returns>
    public int AddPoints(SeriesPoint3D[] points, bool invalidateChart)
    {
      // Null input is ignored and the current count is returned without invalidating the chart.
      if (points == null)
      {
        return this.m_iActualPointCount;
      }

      // Points of a structure that does not match m_pointsType are rejected with a warning.
      // Nothing is stored, so the three arrays never mix formats.
      if (m_pointsType != PointsType3D.Points)
      {
        if (m_Chart.IsValidRef(false))
        {
          m_Chart.OnChartMessage(MessageSeverity.Warning, MessageType.DataPointTypeMismatch, this,
          "Use PointsCompact property to add points of this structure type. Points property can be used to add points for Points structure data type only.",
          "", false, null);
        }
        return this.m_iPointsCount;
      }

      lock (m_dataLock)
      {
        rbmdm = true;
        m_bMinMaxCalculated = false;

        if (m_iPointsCount + points.Length > m_points.Length)
        {
          // New capacity is 1.5 times the required count, so repeated small appends reallocate
          // rarely. Example: 100 stored plus 20 added gives 6 * 120 / 4 = 180 slots. The product 6
          // * count is evaluated in int and overflows above about 357 million points.
          int iNewLength = 6 * (m_iPointsCount + points.Length) / 4; // adding a little more in one growth process to reduce the number of grow processes
          SeriesPoint3D[] newPoints = null;
          try
          {
            newPoints = new SeriesPoint3D[iNewLength];
          }
          catch (OutOfMemoryException)
          {
            // After one failed allocation a full collection is forced and the allocation is
            // retried once. A second failure reports an error and leaves the existing array and
            // counts unchanged.
            GC.Collect();

            try
            {
              newPoints = new SeriesPoint3D[iNewLength];
            }
            catch (OutOfMemoryException exmem)
            {
              if (m_Chart.IsValidRef(false))
              {
                m_Chart.OnChartMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this,
                "Can't allocate memory for new data points. Out of memory?",
                exmem.StackTrace, false, exmem);
              }
              return this.m_iPointsCount;
            }
          }

          // Only the used prefix is copied. Slots beyond m_iPointsCount are spare capacity and are
          // never read as data.
          Array.Copy(m_points, newPoints, m_iPointsCount);
          m_points = newPoints;
        }
        // The append happens under m_dataLock, so a render thread holding the same lock never sees
        // the array swapped halfway through a copy.
        Array.Copy(points, 0, m_points, this.m_iPointsCount, points.Length);
        m_iPointsCount += points.Length;
        // m_iActualPointCount mirrors the count of the active points type. Every write to a per-type
        // count must update it too, or GetPointCount and GetPoint read the wrong range.
        this.m_iActualPointCount = this.m_iPointsCount;
      }

      if (invalidateChart)
      {
        OnPropertyChanged(this, this, 0, "");
      }

      return this.m_iPointsCount;
    }

    /// <summary>
    /// Load new points into the series.
    /// </summary>
    /// <param name="points">Array of points to add.</param>
    /// <param name="invalidateChart">Invalidate chart (redraw) after new points added.</param>
    /// <returns>Number of points in the series after append.</returns>
    public int AddPoints(SeriesPointCompact3D[] points, bool invalidateChart)
    {
      if (points == null)
      {
        return this.m_iActualPointCount;
      }

      if (m_pointsType != PointsType3D.CompactPoints)
      {
        if (m_Chart.IsValidRef(false))
        {
          m_Chart.OnChartMessage(MessageSeverity.Warning, MessageType.DataPointTypeMismatch, this,
          "Use Points property to add points of this structure type. PointsCompact property can be used to add points for CompactPoints structure data type only.",
          "", false, null);
        }
        return this.m_iPointsCompactCount;
      }

      lock (m_dataLock)
      {
        rbmdm = true;
        m_bMinMaxCalculated = false;

        if (m_iPointsCompactCount + points.Length > m_pointsCompact.Length)
        {
          int newLength = 6 * (m_iPointsCompactCount + points.Length) / 4;
          SeriesPointCompact3D[] newPoints = null;
          try
          {
            newPoints = new SeriesPointCompact3D[newLength];
          }
          catch (OutOfMemoryException)
          {
            GC.Collect();
            GC.WaitForPendingFinalizers();

            try
            {
              newPoints = new SeriesPointCompact3D[newLength];
            }
            catch (OutOfMemoryException exmem)
            {
              if (m_Chart.IsValidRef(false))
              {
                m_Chart.OnChartMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this,
                "Can't allocate memory for new data points. Out of memory?",
                exmem.StackTrace, false, exmem);
              }
              return this.m_iPointsCompactCount;
            }
          }

          Array.Copy(this.m_pointsCompact, newPoints, m_iPointsCompactCount);
          m_pointsCompact = newPoints;
        }
        Array.Copy(points, 0, m_pointsCompact, this.m_iPointsCompactCount, points.Length);
        m_iPointsCompactCount += points.Length;
        this.m_iActualPointCount = this.m_iPointsCompactCount;
      }

      if (invalidateChart)
      {
        OnPropertyChanged(this, this, 0, "");
      }

      return this.m_iPointsCompactCount;
    }

    /// <summary>
    /// Load new points into the series.
    /// </summary>
    /// <param name="points">Array of points to add.</param>
    /// <param name="invalidateChart">Invalidate chart (redraw) after new points added.</param>
    /// <returns>Number of points in the series after append.</returns>
    public int AddPoints(SeriesPointCompactColored3D[] points, bool invalidateChart)
    {
      if (points == null)
      {
        return this.m_iActualPointCount;
      }

      if (m_pointsType != PointsType3D.CompactPointsColor)
      {
        if (m_Chart.IsValidRef(false))
        {
          m_Chart.OnChartMessage(MessageSeverity.Warning, MessageType.DataPointTypeMismatch, this,
          "Use Points property to add points of this structure type. PointsCompactColored property can be used to add points for CompactPointsColor structure data type only.",
          "", false, null);
        }
        return this.m_iPointsCompactColoredCount;
      }

      lock (m_dataLock)
      {
        rbmdm = true;
        m_bMinMaxCalculated = false;

        if (m_iPointsCompactColoredCount + points.Length > m_pointsCompactColored.Length)
        {
          // This growth factor is 1.2, not 1.5 as in the other overloads. Example: 100 stored plus
          // 20 added gives 6 * 120 / 5 = 144 slots.
          int newLength = 6 * (m_iPointsCompactColoredCount + points.Length) / 5; // adding a little more in one growth process to reduce the number of grow processes
          SeriesPointCompactColored3D[] newPoints = null;
          try
          {
            newPoints = new SeriesPointCompactColored3D[newLength];
          }
          catch (OutOfMemoryException)
          {
            GC.Collect();
            GC.WaitForPendingFinalizers();

            try
            {
              newPoints = new SeriesPointCompactColored3D[newLength];
            }
            catch (OutOfMemoryException exmem)
            {
              if (m_Chart.IsValidRef(false))
              {
                m_Chart.OnChartMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this,
                "Can't allocate memory for new data points. Out of memory?",
                exmem.StackTrace, false, exmem);
              }
              return this.m_iPointsCompactColoredCount;
            }
          }

          Array.Copy(this.m_pointsCompactColored, newPoints, this.m_iPointsCompactColoredCount);
          m_pointsCompactColored = newPoints;
        }
        Array.Copy(points, 0, m_pointsCompactColored, this.m_iPointsCompactColoredCount, points.Length);
        this.m_iPointsCompactColoredCount += points.Length;
        this.m_iActualPointCount = this.m_iPointsCompactColoredCount;
      }

      if (invalidateChart)
      {
        OnPropertyChanged(this, this, 0, "");
      }

      return m_iPointsCompactColoredCount;
    }

    /// <summary>
    /// Set type of the points - for point structure type parameter or change point structures at runtime.
    /// </summary>
    /// <param name="pointsType">Points type enum.</param>
    private void SetPointsType(PointsType3D pointsType)
    {
      // The active count is re-pointed to the chosen array's stored count. Positions are marked
      // changed because cached screen positions refer to the old array.
      m_pointsType = pointsType;
      needModelUpdate = true;
      if (m_pointsType == PointsType3D.Points)
      {
        this.m_iActualPointCount = this.m_iPointsCount;
      }
      else if (m_pointsType == PointsType3D.CompactPoints)
      {
        this.m_iActualPointCount = this.m_iPointsCompactCount;
      }
      else if (m_pointsType == PointsType3D.CompactPointsColor)
      {
        this.m_iActualPointCount = this.m_iPointsCompactColoredCount;
      }
    }

    /// <summary>
    /// Clears all data from series.
    /// </summary>
    public override void Clear()
    {
      // Arrays are replaced with empty ones rather than nulled, so readers that index into them or
      // take .Length keep working with a zero count.
      lock (m_dataLock)
      {
        rbmdm = true;

        m_points = new SeriesPoint3D[0];
        m_pointsCompact = new SeriesPointCompact3D[0];
        m_pointsCompactColored = new SeriesPointCompactColored3D[0];
        this.m_iActualPointCount = 0;
        m_iPointsCount = 0;
        m_iPointsCompactCount = 0;
        m_iPointsCompactColoredCount = 0;
        // The tracking index is reset because it indexes m_cursorScreenPoints, which refers to
        // data that no longer exists.
        m_iCursorTrackIndex = -1;
        needModelUpdate = true;
      }

      OnPropertyChanged(this, this, 0, "");
    }

    #endregion

    /// <summary>
    /// Checks if data breaking is enabled.
    /// </summary>
    /// <returns></returns>
    internal bool DataBreakingIsActive()
    {
      return (m_dataBreaking != null && m_dataBreaking.m_bEnabled);
    }

    /// <summary>
    /// Data point at index, skipping breaking values. The index is advanced past skipped values.
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    internal PointDouble3D GetDataAsPointEx(ref int index)
    {
      // When breaking is on, points containing the break marker are skipped forward and index is
      // left at the first usable point. The caller's loop then continues from there. If every
      // remaining point is a break, index ends at GetPointCount() and the NaN value from GetPoint is
      // returned.
      PointDouble3D pnt = GetPoint(index);
      if (DataBreakingIsActive())
      {
        // m_bValueIsNaN selects NaN as the break marker. Otherwise any coordinate exactly equal to
        // m_dValue breaks the line.
        if (m_dataBreaking.m_bValueIsNaN)
        {
          // Skip NaN values
          while (index < GetPointCount() && (double.IsNaN(pnt.X) || double.IsNaN(pnt.Y) || double.IsNaN(pnt.Z)))
          {
            pnt = GetPoint(++index);
          }
        }
        else
        {
          // Skip values equal to the breaking value
          while (index < GetPointCount() && (pnt.X == m_dataBreaking.m_dValue || pnt.Y == m_dataBreaking.m_dValue || pnt.Z == m_dataBreaking.m_dValue))
          {
            pnt = GetPoint(++index);
          }
        }
      }

      return pnt;
    }

    /// <summary>
    ///  Creates position data for graphics objects and work memory for render
    /// </summary>
    internal void PrepareShapesForDrawing()
    {
      // Nothing can be built without a rendering engine. Existing graphics are left untouched in
      // that case.
      if (m_Chart == null || m_Chart.m_rd == null)
      {
        return;
      }

      if (m_axisX == null || m_axisY == null || m_axisZ == null)
      {
        UpdateAxisReferences();
      }

      // Previous line and point graphics are released before rebuilding, so early returns below
      // leave the series with no graphics rather than stale ones.
      m_Chart.m_rd.DisposeIndexBuffer(ref m_lineGraphicsData);

      global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref rbnfn);
      global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref rbodf);

      m_aWorldTransformMatrices = null;
      m_worldMatricesForLineTubes = null;
      m_pointHitBoxes = null;

      rbmqz = (this.m_transparencyRenderMode == TransparencyRenderMode.OrderingTriangles);

      // With both line and points hidden the graphics stay released, and rbmdm is not cleared, so
      // the rebuild is requested again.
      if (m_bLineVisible == false && m_bPointsVisible == false)
      {
        return;
      }
      rbmdm = false;

      IRenderingEngine rd = m_Chart.m_rd;

      View3D owner = m_Parent as View3D;
      bool bBuildColors = DataBreakingIsActive();

      // LOCK
      lock (m_dataLock)
      {
        // World positions are computed under the data lock because they are read straight from the
        // point arrays, which AddPoints may reallocate.
        m_closePointBufferForGetClosest = owner.PointAxesValuesObjectToCoordW(this);
        if (m_closePointBufferForGetClosest == null || m_closePointBufferForGetClosest.Length < 1)
        {
          return;
        }
        int iPointCount = m_closePointBufferForGetClosest.Length;

        // RENDER POINTS AND MARKERS
        if (m_bPointsVisible && m_pointStyle != null)
        {
          bool bBuildPointSizes = this.m_bIndividualPointSizes && this.m_pointsType == PointsType3D.Points;
          // Compact points carry no colour, so per-point colours apply only to the Points and
          // CompactPointsColor types. Per-point sizes come only from the Points type.
          bool bBuildPointColors = this.m_bIndividualPointColors && this.m_pointsType != PointsType3D.CompactPoints;

          int iCountt = iPointCount;
          // A closed line repeats its first point at the end. That duplicate is dropped from the
          // markers so the same point is not drawn twice. Example: 5 positions with the first
          // equal to the last give 4 markers.
          if (iPointCount > 1)
          {
            if (m_closePointBufferForGetClosest[0].X == m_closePointBufferForGetClosest[iPointCount - 1].X &&
              m_closePointBufferForGetClosest[0].Y == m_closePointBufferForGetClosest[iPointCount - 1].Y &&
              m_closePointBufferForGetClosest[0].Z == m_closePointBufferForGetClosest[iPointCount - 1].Z)
            {
              iCountt--;
            }
          }

          if (this.m_pointOptimization == PointsRenderOptimization3D.Pixels)
          {
            if (bBuildPointColors)
            {
              updatePointsArray();
              rbodf = m_Chart.m_rd.MakePointDrawData3D(m_closePointBufferForGetClosest, this.m_renderColors, iCountt);

            }
            else
            {
              // render engine call
              rbodf = m_Chart.m_rd.MakePointDrawData3D(m_closePointBufferForGetClosest, this.m_material.m_material.m_diffuseColor, iCountt);
            }
          }
          else
          {
            SharpDX.Vector3[] positions = new SharpDX.Vector3[iCountt];
            int[] colors = null;      // 4 8bit color components: RGBA
            SharpDX.Vector2[] size2d = null;
            SharpDX.Vector3[] size3d = null;

            if (bBuildPointColors)
            {
              colors = new int[iCountt];
            }

            if (bBuildPointSizes)
            {
              if (this.m_pointStyle.m_shapeType == ShapeType.Shape2D)
              {
                size2d = new SharpDX.Vector2[iCountt];
              }
              else
              {
                size3d = new SharpDX.Vector3[iCountt];
              }
            }

            m_anyAlphas = false;

            for (int i = 0; i < iCountt; ++i)
            {
              if (bBuildPointColors)
              {
                int index = m_closePointBufferForGetClosest[i].Index;
                // The bound check guards against a world position whose Index lies outside the
                // stored array. Such an entry keeps colour 0.
                if (this.m_pointsType == PointsType3D.Points && m_points != null && index < m_points.Length)
                {
                  colors[i] = m_points[index].Color.ToArgb();
                }
                else if (this.m_pointsType == PointsType3D.CompactPointsColor && m_pointsCompactColored != null && index < m_pointsCompactColored.Length)
                {
                  colors[i] = m_pointsCompactColored[index].Color;
                }
              }

              if (bBuildPointSizes)
              {
                int index = m_closePointBufferForGetClosest[i].Index;
                if (m_points != null && index < m_points.Length)
                {
                  if (this.m_pointStyle.m_shapeType == ShapeType.Shape3D)
                  {
                    size3d[i] = new SharpDX.Vector3(m_points[index].SizeFactor, m_points[index].SizeFactor, m_points[index].SizeFactor);
                  }
                  else
                  {
                    size2d[i] = new SharpDX.Vector2(m_points[index].SizeFactor, m_points[index].SizeFactor);
                  }
                }
              }

              positions[i].X = m_closePointBufferForGetClosest[i].X;
              positions[i].Y = m_closePointBufferForGetClosest[i].Y;
              positions[i].Z = m_closePointBufferForGetClosest[i].Z;

              if (colors != null)
              {
                // The alpha byte is compared against fully opaque. Any point with alpha below 0xFF
                // marks the series as containing transparent points.
                m_anyAlphas |= ((colors[i] & 0xFF000000) != 0xFF000000); // alpha not opaque
              }
            }

            // render engine call
            PointShapeData pargs = this.m_pointStyle.ToPointShapeData();
            if (m_pointStyle.m_shapeType == ShapeType.Shape3D)
            {
              pargs.color1 = this.m_material.m_material.m_diffuseColor.ToArgb();
            }
            else if (m_pointStyle.m_shape2D != null && m_pointStyle.m_shape2D.m_enumShape == Shape.Bitmap)
            {
              pargs.textureID = m_Chart.m_rd.CreateTexture(m_pointStyle.m_shape2D.m_renderingBitmap, m_pointStyle.m_shape2D.m_iBitmapAlphaLevel);
              m_pointStyle.m_shape2D.m_iBitmapResourceIndex = pargs.textureID;
            }

            m_Chart.m_rd.MakePointDrawData3D(ref this.rbodf, positions, colors, size2d, size3d, pargs, this.m_bUseGSForPixelRendering);
          }

          // Prepare for hit test
          if (this.m_bUserInteraction && this.m_pointStyle.m_shapeType == ShapeType.Shape3D)
          {
            this.CreateHitTestBoxes(iCountt);
          }
        }

        // RENDER LINE
        if (m_bLineVisible && iPointCount > 1)
        {
          float fLineWidth = (float)m_lineStyle.m_dWidth;
          LineOptimization enumLineOptOrg = m_lineStyle.m_enumLineOptimization;
          bool bFlipLineWidth = false;
          // For this engine type, with this flag and line optimization off, the width is negated
          // while the line is built. It is restored after the line graphics are built, below.
          if (m_Chart.m_rd.GetDirectX() == 9/*Directx11*/ && m_Chart.rbjdq && m_lineStyle.m_enumLineOptimization == LineOptimization.Normal)
          {
            bFlipLineWidth = true;
            m_lineStyle.m_dWidth = -m_lineStyle.m_dWidth;
          }

          // Get vertex positions for draw
          SharpDX.Vector3[] verticesArray;

          if (this.m_lineStyle.m_enumLineOptimization != LineOptimization.Normal && this.m_lineStyle.m_enumPattern == LinePattern.Solid)
          {
            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_lineTubeModel);

            // The segment model detail scales with the line width, at 20 subdivisions per width
            // unit and never fewer than 3. Example: width 0.1 gives 2, which is raised to 3; width
            // 1.5 gives 30.
            int iCount = (int)(20f * fLineWidth);

            if (iCount < 3)
            {
              iCount = 3;
            }

            m_lineTubeModel = rd.CreateSphere(fLineWidth, iCount, iCount);
            m_Chart.m_rd.ChangeVerticeColors3D(m_lineTubeModel, m_lineStyle.m_color);

            if (m_worldMatricesForLineTubes == null || m_worldMatricesForLineTubes.Length < iPointCount)
            {
              m_worldMatricesForLineTubes = new SharpDX.Matrix[iPointCount];
            }

            for (int i = 0; i < iPointCount; ++i)
            {
              m_worldMatricesForLineTubes[i] = Matrix.Translation(m_closePointBufferForGetClosest[i].X, m_closePointBufferForGetClosest[i].Y, m_closePointBufferForGetClosest[i].Z);
            }
          }

          verticesArray = null;

          // Data breaking
          if (bBuildColors)
          {
            // With breaking on, the line is built as separate segments with two vertices each. So
            // at most (count - 1) * 2 vertices are needed, and the array is trimmed afterward.
            verticesArray = new SharpDX.Vector3[iPointCount * 2];
            int iOut = 0;
            m_renderColors = new RenderingDefinitions.ColorRD[iPointCount * 2];
            ColorRD lineC = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_material.DiffuseColor);

            for (int i = 0; i < iPointCount - 1; ++i)
            {
              // A segment is emitted only between consecutive data indexes, so a skipped break
              // value leaves a gap. The second condition keeps the wrap from the last point back
              // to index 0, which closes the line.
              if (m_closePointBufferForGetClosest[i].Index == m_closePointBufferForGetClosest[i + 1].Index - 1 || m_closePointBufferForGetClosest[i].Index == this.m_iActualPointCount - 1 && m_closePointBufferForGetClosest[i + 1].Index == 0)
              {
                verticesArray[iOut].X = m_closePointBufferForGetClosest[i].X;
                verticesArray[iOut].Y = m_closePointBufferForGetClosest[i].Y;
                verticesArray[iOut].Z = m_closePointBufferForGetClosest[i].Z;

                if (this.m_pointsType == PointsType3D.Points)
                {
                  m_renderColors[iOut] = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_points[m_closePointBufferForGetClosest[i].Index].Color);
                }
                else
                {
                  m_renderColors[iOut] = lineC;
                }
                iOut++;

                verticesArray[iOut].X = m_closePointBufferForGetClosest[i + 1].X;
                verticesArray[iOut].Y = m_closePointBufferForGetClosest[i + 1].Y;
                verticesArray[iOut].Z = m_closePointBufferForGetClosest[i + 1].Z;

                if (this.m_pointsType == PointsType3D.Points)
                {
                  m_renderColors[iOut] = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD((m_points[m_closePointBufferForGetClosest[i + 1].Index].Color));
                }
                else
                {
                  m_renderColors[iOut] = lineC;
                }
                iOut++;
              }
            }

            // The colour array is resized with the vertices, so both stay the same length for the
            // engine call.
            if (verticesArray.Length != iOut)
            {
              Array.Resize(ref verticesArray, iOut);
              Array.Resize(ref m_renderColors, iOut);
            }
          }
          else
          {
            verticesArray = new SharpDX.Vector3[iPointCount];
            m_renderColors = new RenderingDefinitions.ColorRD[iPointCount];
            ColorRD lineC = m_material.m_material.m_diffuseColor;

            for (int i = 0; i < iPointCount; ++i)
            {
              verticesArray[i].X = m_closePointBufferForGetClosest[i].X;
              verticesArray[i].Y = m_closePointBufferForGetClosest[i].Y;
              verticesArray[i].Z = m_closePointBufferForGetClosest[i].Z;

              if (this.m_pointsType == PointsType3D.Points)
              {
                m_renderColors[i] = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_points[m_closePointBufferForGetClosest[i].Index].Color);
              }
              else if (m_pointsType == PointsType3D.CompactPointsColor)
              {
                m_renderColors[i] = ColorRD.FromArgb(m_pointsCompactColored[m_closePointBufferForGetClosest[i].Index].Color);
              }
              else
              {
                m_renderColors[i] = lineC;
              }
            }
          }

          if (m_bMultiColorLine)
          {
            rbnfn = m_Chart.m_rd.MakeLineDrawData3D(verticesArray, bBuildColors,
              (float)m_lineStyle.m_dWidth, (ElvaRo.RenderingDefinitions.LineOptimization)m_lineStyle.m_enumLineOptimization, (ElvaRo.RenderingDefinitions.LinePattern)m_lineStyle.m_enumPattern, m_lineStyle.m_iPatternScale,
              (ElvaRo.RenderingDefinitions.LineAntialias)m_lineStyle.m_enumAntiAliasing, m_renderColors, m_lineStyle.m_dashStyle);
          }
          else
          {
            rbnfn = m_Chart.m_rd.MakeLineDrawData3D(verticesArray, bBuildColors,
              (float)m_lineStyle.m_dWidth, (ElvaRo.RenderingDefinitions.LineOptimization)m_lineStyle.m_enumLineOptimization, (ElvaRo.RenderingDefinitions.LinePattern)m_lineStyle.m_enumPattern, m_lineStyle.m_iPatternScale,
              (ElvaRo.RenderingDefinitions.LineAntialias)m_lineStyle.m_enumAntiAliasing, m_lineStyle.m_color, m_lineStyle.m_dashStyle);
          }

          // Restore line data
          if (bFlipLineWidth == true)
          {
            // Only the width is actually changed above. The optimization mode is restored with it
            // so both return to their state before the build.
            m_lineStyle.m_dWidth = fLineWidth;
            m_lineStyle.m_enumLineOptimization = enumLineOptOrg;
          }
        }
      }
    }

    /// <summary>
    /// Prepare for hit test
    /// </summary>
    private void CreateHitTestBoxes(int count)
    {
      // Hit boxes are axis-aligned boxes of the point style size, centred on each world position
      // and scaled by the point's SizeFactor when individual sizes are on.
      if (m_closePointBufferForGetClosest == null || this.m_pointStyle == null || this.m_pointStyle.m_size == null)
      {
        m_pointHitBoxes = null;
        return;
      }

      m_pointHitBoxes = new SharpDX.BoundingBox[count];

      float fPointSizeFactor = 1.0f;

      for (int i = 0; i < count; ++i)
      {
        SharpDX.Vector3 start, end;
        start.X = (float)(-m_pointStyle.m_size.m_dWidth / 2);
        start.Y = (float)(-m_pointStyle.m_size.m_dHeight / 2);
        start.Z = (float)(-m_pointStyle.m_size.m_dDepth / 2);

        end.X = (float)(m_pointStyle.m_size.m_dWidth / 2);
        end.Y = (float)(m_pointStyle.m_size.m_dHeight / 2);
        end.Z = (float)(m_pointStyle.m_size.m_dDepth / 2);

        SharpDX.Vector3 translate = new SharpDX.Vector3(m_closePointBufferForGetClosest[i].X, m_closePointBufferForGetClosest[i].Y, m_closePointBufferForGetClosest[i].Z);

        // The size factor is read by loop position i, not by the world position's data index, and
        // the previous factor is carried over when individual sizes are off.
        if (this.m_bIndividualPointSizes && m_points != null)
        {
          fPointSizeFactor = m_points[i].SizeFactor;
        }

        Matrix world = Matrix.Scaling(fPointSizeFactor)
        * Matrix.Translation(translate);

        m_pointHitBoxes[i].Maximum = Vector3.TransformCoordinate(end, world);
        m_pointHitBoxes[i].Minimum = Vector3.TransformCoordinate(start, world);
      }
    }

    /// <summary>
    /// Free models if have some.
    /// </summary>
    private void FreeModels()
    {
      if (m_pointModels != null)
      {
        for (int i = m_pointModels.Length, j = 0; j < i; ++j)
        {
          if (m_pointModels[j] != null)
          {
            (m_pointModels[j] as IDisposable).NullSafeDispose();
            m_pointModels[j] = null;
          }
        }
      }
    }

    /// <summary>
    /// Releases legend graphics.
    /// </summary>
    internal override void ResetRenderState()
    {
      base.ResetRenderState();

      global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref this.m_ddLegendIcon);
      global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref this.m_ddLegendIconPoint);
      global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref this.m_ddLegendIconLine);
    }

    /// <summary>
    /// Frees all graphical objects associated with this series.
    /// </summary>
    internal override void FreeDrawData()
    {
      (m_lineGraphicsData as IDisposable).NullSafeDispose();
      m_lineGraphicsData = null;

      (m_lineTubeModel as IDisposable).NullSafeDispose();
      m_lineTubeModel = null;

      global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref rbnfn);
      global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref rbodf);
      global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_auxiliaryGraphics);

      // A non-negative natip marks a 2D bitmap handle held by the engine. It is released here so
      // it can be recreated on the next build.
      if (m_pointStyle != null && m_pointStyle.m_shape2D != null && 0 <= m_pointStyle.m_shape2D.m_iBitmapResourceIndex)
      {
        m_Chart.DisposeTexture(ref m_pointStyle.m_shape2D.m_iBitmapResourceIndex);
      }

      rbmdm = true;
      m_bMinMaxCalculated = false;
      m_renderColors = null;

      // Legend graphics are released too, since they depend on the same styles.
      ResetRenderState();

      needModelUpdate = true;
      FreeModels();
    }

    /// <summary>
    /// Removes the series from the owner view's series list.
    /// </summary>
    internal override void rbriy(ChartNode node)
    {
      View3D owner = m_Parent as View3D;
      if (m_bIsDisposedByOwner && owner != null && owner.m_listPointLineSeries3D != null)
      {
        owner.m_listPointLineSeries3D.Remove((PointLineSeries3D)node);
      }
    }

    /// <summary>
    /// Release all resources taken by this object.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (m_lineGraphicsData != null)
        {
          (m_lineGraphicsData as IDisposable).NullSafeDispose();
          m_lineGraphicsData = null;
        }

        if (m_lineStyle != null)
        {
          m_lineStyle.Dispose();
        }

        if (m_pointStyle != null)
        {
          m_pointStyle.Dispose();
        }

        if (m_title != null)
        {
          m_title.Dispose();
        }

        if (m_pointStyle != null && m_pointStyle.m_shape2D != null)
        {
          m_pointStyle.m_shape2D.Dispose();
          m_pointStyle.m_shape2D = null;
        }

        if (m_dataBreaking != null)
        {
          m_dataBreaking.Dispose();
        }

        FreeModels();
      }
      m_lineStyle = null;
      m_pointStyle = null;
      m_title = null;
      m_lineGraphicsData = null;
      m_dataBreaking = null;

      base.Dispose(disposing);
    }

    /// <summary>
    /// Handles input from keyboard and mouse
    /// </summary>
    /// <param name="evt"></param>
    /// <param name="type"></param>
    /// <param name="ray3D"></param>
    /// <param name="hitInfo"></param>
    /// <returns></returns>
    internal override bool InteractiveObjectStateChanged(UserInteractiveDeviceEventArgs evt, UserInteractiveDeviceEventType type, SharpDX.Ray ray3D, ElvaRo.Common.InternalEnums.PositionOverStatus hitInfo)
    {
      return base.InteractiveObjectStateChanged(evt, type, ray3D, hitInfo);
    }

    /// <summary>
    /// Do the hit test
    /// </summary>
    /// <param name="x">The x screen position in pixels of the position in question.</param>
    /// <param name="y">The y screen position in pixels of the position in question.</param>
    /// <param name="index">Index of hit point (if found). If no point found index == -1.</param>
    /// <param name="overLine">True if cursor is over line.</param>
    /// <param name="overPoint">True if cursor is over point.</param>
    /// <param name="useDIP">Coordinates are in device independent pixels.</param>
    /// <returns>True if cursor is over line or point, false otherwise.</returns>
    public bool IsPositionOver(int x, int y, out int index, out bool overLine, out bool overPoint, bool useDIP = false)
    {
      index = -1;
      overLine = false;
      overPoint = false;

      if (m_Chart == null || m_Chart.m_view3D == null)
      {
        return false;
      }

      if (useDIP)
      {
        UserInteractiveObject.ConvertIntPairToPx(ref x, ref y);
      }

      SharpDX.Ray ray3D = m_Chart.m_view3D.CreatePickRay(new SharpDX.Vector2(x, y)); // Ray unprojected from 3D space to mouse position
      float fMinDistToRay;
      bool overUIelem = m_bUserInteraction;
      // The public hit test works even when user interaction is off. The setting is forced on for
      // this call and restored afterwards.
      m_bUserInteraction = true; // Hit test regardless of the user interaction setting

      bool bWasOverSeries = IsPositionOver(x, y, ray3D, out fMinDistToRay, false);

      m_bUserInteraction = overUIelem;

      if (bWasOverSeries)
      {
        index = m_iLastHitIndex;

        // A line hit takes precedence. overPoint stays false even if a point lies under the cursor
        // too.
        if (m_bLineHit)
        {
          overLine = true;
          return bWasOverSeries;
        }
        if (m_bPointHit)
        {
          overPoint = true;
        }
      }

      return bWasOverSeries;
    }

    /// <summary>
    /// Performs the hit test of the series.
    /// </summary>
    /// <param name="x">X position in pixels.</param>
    /// <param name="y">Y position in pixels.</param>
    /// <param name="ray3D">Ray unprojected from 3D space</param>
    /// <param name="minDistance">Minimum distance to ray.</param>
    /// <param name="useDIP">Coordinates are in device independent pixels.</param>
    /// <returns>
    ///  True if position is over line or point.
    /// </returns>
    internal override bool IsPositionOver(int x, int y, SharpDX.Ray ray3D, out float minDistance, bool useDIP = false)
    {
      if (m_bUserInteraction == false)
      {
        minDistance = float.MaxValue;
        return false;
      }

      // Prepare data conversion
      if (m_axisX == null || m_axisY == null || m_axisZ == null)
      {
        UpdateAxisReferences();
      }

      // Return value.
      minDistance = float.MaxValue;
      float fMinDistToCamera = float.MaxValue;

      m_bPointHit = false;
      m_bLineHit = false;

      List<HitInfo> hitInformationSet = new List<HitInfo>();

      SharpDX.Vector3 hit;

      // First, hit testing lines.

      if (this.rbnfn != null)
      {
        SharpDX.Vector3 start3d, end3d;

        PointFloat3DWithIndex[] pointsWithIndex = null;

        if (m_closePointBufferForGetClosest != null)
        {
          // Contains data as sent to rendering engine
          pointsWithIndex = m_closePointBufferForGetClosest;
        }
        else
        {
          pointsWithIndex = m_Chart.m_view3D.PointAxesValuesObjectToCoordW(this);
        }

        if (pointsWithIndex != null)
        {
          float distToRayMin = float.MaxValue;
          for (int i = 0; i < pointsWithIndex.Length - 1; ++i)
          {
            start3d = new SharpDX.Vector3(pointsWithIndex[i].X, pointsWithIndex[i].Y, pointsWithIndex[i].Z);
            end3d = new SharpDX.Vector3(pointsWithIndex[i + 1].X, pointsWithIndex[i + 1].Y, pointsWithIndex[i + 1].Z);

            // Checks whether line segment is under the screen position, and hit point is visible.
            float fDistToRay;
            SharpDX.Vector3 vHit;
            if (this.LineHitTest(start3d, end3d, ray3D.Position, x, y, out fDistToRay, out vHit, useDIP) == true)
            {
              // A hit is kept only if the engine reports the 3D hit point as visible, so segments
              // hidden behind the view clipping are ignored.
              if (m_Chart.IsHitPointVisible(this, vHit))
              {
                // Each entry is added only when it is closer than all earlier ones, so after
                // sorting the first entry is the nearest hit.
                if (fDistToRay < distToRayMin)
                {
                  distToRayMin = fDistToRay;
                  HitInfo hi;
                  hi.Index = pointsWithIndex[i].Index;
                  hi.Distance = fDistToRay;
                  hi.HitPoint = vHit;
                  hi.RayOrigin = ray3D.Position;
                  hitInformationSet.Add(hi);
                  fMinDistToCamera = fDistToRay;
                }
              }
            }
          }
        }
      }

      // Order hit info collection based on distance in 3d space.
      if (hitInformationSet.Count > 0)
      {
        hitInformationSet.Sort(CompareHitDistance);
        minDistance = hitInformationSet[0].Distance;

        m_iLastHitIndex = hitInformationSet[0].Index;
        m_bLineHit = true;

        return true;
      }

      // Points
      fMinDistToCamera = float.MaxValue;
      if (this.m_bPointsVisible)
      {
        if (m_pointStyle.m_shapeType == ShapeType.Shape3D)
        {
          // Bounding boxes to hit test per point
          PointFloat3DWithIndex[] points = null;
          if (m_closePointBufferForGetClosest != null)
          {
            points = m_closePointBufferForGetClosest;
          }
          else if (m_Chart != null && m_Chart.m_view3D != null)
          {
            points = m_Chart.m_view3D.PointAxesValuesObjectToCoordW(this);
          }

          if (this.m_pointHitBoxes == null && points != null)
          {
            int iPointCount = points.Length;
            int iAdjustStart;

            // For a closed line with at least 3 points, the last world position repeats the first
            // and gets no box. This matches the marker count used during rendering.
            if (this.m_bClosedLine && 3 <= this.m_iActualPointCount)
            {
              iAdjustStart = 1;
            }
            else
            {
              iAdjustStart = 0;
            }

            CreateHitTestBoxes(iPointCount - iAdjustStart);
          }

          if (m_pointHitBoxes != null)
          {
            int iCount = m_pointHitBoxes.Length;
            // Check all hit test items
            for (int i = 0; i < iCount; ++i)
            {
              // When no world positions are known, or i runs past them, the box is tested without
              // the visibility check.
              if (points == null || i >= points.Length || m_Chart.IsHitPointVisible(this, new SharpDX.Vector3(points[i].X, points[i].Y, points[i].Z)))
              {
                if (ray3D.Intersects(ref m_pointHitBoxes[i], out hit))
                {
                  float newDist = SharpDX.Vector3.Distance(ray3D.Position, hit);
                  if (newDist < fMinDistToCamera)
                  {
                    fMinDistToCamera = newDist;
                    m_iLastHitIndex = (m_closePointBufferForGetClosest != null && i < m_closePointBufferForGetClosest.Length) ? m_closePointBufferForGetClosest[i].Index : i;
                    m_bPointHit = true;
                  }
                }
              }
            }
          }
        }
        else // 2D shapes
        {
          // 2D markers are tested in screen space against their pixel rectangles. m_sortedPoints
          // is ordered nearest to the camera first, so the first visible match is taken.
          this.UpdateScreenPositions();

          float lfSize2DWidth = (float)this.m_pointStyle.m_shape2D.m_dWidth;
          float lfSize2DHeight = (float)this.m_pointStyle.m_shape2D.m_dHeight;
          bool bBuildPointSizes = this.m_bIndividualPointSizes && this.m_pointsType == PointsType3D.Points;

          for (int i = 0; i < m_sortedPoints.Count; ++i)
          {
            if (bBuildPointSizes)
            {
              lfSize2DWidth = (float)this.m_pointStyle.m_shape2D.m_dWidth * m_points[m_sortedPoints[i].dataIdx].SizeFactor;
              lfSize2DHeight = (float)this.m_pointStyle.m_shape2D.m_dHeight * m_points[m_sortedPoints[i].dataIdx].SizeFactor;
            }

            float px0 = m_sortedPoints[i].coordXY.X - lfSize2DWidth / 2f;
            float py0 = m_sortedPoints[i].coordXY.Y - lfSize2DHeight / 2f;

            if (px0 <= x && x <= px0 + lfSize2DWidth)
            {
              if (py0 <= y && y <= py0 + lfSize2DHeight)
              {
                PointDouble3D value3d = m_Chart.m_view3D.ConvertSeriesValueTo3DWorldCoord(this,
                  m_sortedPoints[i].xyz.X, m_sortedPoints[i].xyz.Y, m_sortedPoints[i].xyz.Z);

                if (m_Chart.IsHitPointVisible(this, new SharpDX.Vector3((float)value3d.X, (float)value3d.Y, (float)value3d.Z)))
                {
                  fMinDistToCamera = SharpDX.Vector3.Distance(ray3D.Position, new SharpDX.Vector3((float)value3d.X, (float)value3d.Y, (float)value3d.Z));

                  m_iLastHitIndex = m_sortedPoints[i].dataIdx;
                  m_bPointHit = true;
                  break;
                }
              }
            }
          }
        }
      }

      if (fMinDistToCamera < float.MaxValue)
      {
        dxsxzAssign(ref minDistance, fMinDistToCamera);
        return true;
      }

      return false;
    }

    /// <summary>
    /// Assigns the minimum distance.
    /// </summary>
    private static void dxsxzAssign(ref float target, float value)
    {
      target = value;
    }

    /// <summary>
    /// Hands one change of needModelUpdate to both screen caches, so the sorted hit-test list and the
    /// cursor points are each rebuilt once, whichever is read first.
    /// </summary>
    private void SplitPositionsChanged()
    {
      if (needModelUpdate)
      {
        needModelUpdate = false;
        m_bScreenListStale = true;
        m_bCursorPointsStale = true;
      }
    }

    /// <summary>
    /// Sorts points by distance to camera and updates their screen positions, when positions have changed.
    /// </summary>
    /// <returns></returns>
    private void UpdateScreenPositions()
    {
      PointLineSeries3D that = this;
      // Recompute and sort only if positions have changed
      SplitPositionsChanged();
      if (m_bScreenListStale)
      {
        m_bScreenListStale = false;

        SortByCameraDistance(m_Chart.m_view3D);

        PointInt[] screenPositions = m_Chart.m_view3D.ConvertSeriesPointsToScreenCoords(that, that.m_sortedPoints);
        if (screenPositions != null)
        {
          // Each iteration writes only its own list slot, so the parallel loop never writes the
          // same element twice. Points outside the axis ranges keep the sentinel screen position
          // set in the NearestPointStructMod constructor, far off screen.
          System.Threading.Tasks.Parallel.For(0,
            screenPositions.Length,
              (int i) =>
              {
                NearestPointStructMod pos = that.m_sortedPoints[i];

                double worldX = pos.xyz.X;
                double worldY = pos.xyz.Y;
                double worldZ = pos.xyz.Z;

                bool bAdd = true;
                if (that.m_Chart.m_view3D.m_bClipDrawingOnAxesRange)
                {
                  if (worldX < that.m_Chart.m_view3D.m_XAxisPrimary3D.m_dMinimum ||
                    worldX > that.m_Chart.m_view3D.m_XAxisPrimary3D.m_dMaximum ||
                    worldY < that.m_Chart.m_view3D.m_YAxisPrimary3D.m_dMinimum ||
                    worldY > that.m_Chart.m_view3D.m_YAxisPrimary3D.m_dMaximum ||
                    worldZ < that.m_Chart.m_view3D.m_ZAxisPrimary3D.m_dMinimum ||
                    worldZ > that.m_Chart.m_view3D.m_ZAxisPrimary3D.m_dMaximum)
                  {
                    bAdd = false;
                  }
                }

                if (bAdd)
                {
                  pos.coordXY.X = screenPositions[i].X;
                  pos.coordXY.Y = screenPositions[i].Y;

                  that.m_sortedPoints[i] = pos;
                }
              });
        }
      }
    }

    /// <summary>
    /// Checks whether a line segment is under the given screen position, using line width as tolerance.
    /// </summary>
    /// <param name="start3d"></param>
    /// <param name="end3d"></param>
    /// <param name="rayPosition"></param>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <param name="distToRay"></param>
    /// <param name="hitPoint"></param>
    /// <param name="useDIP"></param>
    /// <returns></returns>
    private bool LineHitTest(SharpDX.Vector3 start3d,
      SharpDX.Vector3 end3d,
      SharpDX.Vector3 rayPosition,
      float x,
      float y,
      out float distToRay,
      out SharpDX.Vector3 hitPoint,
      bool useDIP = false)
    {
      distToRay = float.NaN;
      hitPoint = new SharpDX.Vector3();

      SharpDX.Vector2 pos_screen_dip1, pos_screen_dip2;

      // Line segment end points on screen
      pos_screen_dip1 = m_Chart.m_view3D.Convert3DWorldCoordToScreenCoordVector(start3d, useDIP);
      pos_screen_dip2 = m_Chart.m_view3D.Convert3DWorldCoordToScreenCoordVector(end3d, useDIP);

      PointFloat p1 = new PointFloat(pos_screen_dip1.X, pos_screen_dip1.Y);
      PointFloat p2 = new PointFloat(pos_screen_dip2.X, pos_screen_dip2.Y);
      PointFloat pp = new PointFloat(x, y);
      PointFloat intermediate;
      float fRatio;
      float fPointDist = MathRoutines.PointDistanceFromLine(p1, p2, pp,
                                                       out intermediate,
                                                       out fRatio);

      float width = (float)m_lineStyle.m_dWidth;

      // With optimization off the pick tolerance is 1 pixel wide. Otherwise it is ten times the
      // line width, so a width of 2 accepts points within 10 pixels of the line.
      if (this.m_lineStyle.m_enumLineOptimization == LineOptimization.Normal)
      {
        width = 1.0f;
      }
      else
      {
        if (m_Chart != null && m_Chart.m_rd != null)
        {
          width *= 10;
        }
      }

      // Hit test for line itself
      RenderingDefinitions.PointFloat intermediateReal;
      // The screen-space ratio along the segment is reused to interpolate the 3D hit point between
      // the segment's end points.
      if (!float.IsNaN(fPointDist) && fPointDist <= width / 2 && ChartTools.SolvePointBetweenPoints(p1.ToRenderingType(), p2.ToRenderingType(), fRatio, out intermediateReal))
      {
        SharpDX.Vector3 intermediateReal3D = SharpDX.Vector3.Lerp(start3d, end3d, Math.Max(0f, Math.Min(1f, fRatio)));

        hitPoint = new SharpDX.Vector3(intermediateReal3D.X, intermediateReal3D.Y, intermediateReal3D.Z);
        distToRay = SharpDX.Vector3.Distance(hitPoint, rayPosition); // Distance to ray origin

        return true;
      }

      return false;
    }

    /// <summary>
    /// Less than zero if first hit is closer to the ray origin, zero for same distance, greater than zero otherwise.
    /// </summary>
    /// <param name="first"></param>
    /// <param name="second"></param>
    /// <returns></returns>
    int CompareHitDistance(HitInfo first, HitInfo second)
    {
      float fDist_first = SharpDX.Vector3.DistanceSquared(first.HitPoint, first.RayOrigin);
      float fDist_second = SharpDX.Vector3.DistanceSquared(second.HitPoint, second.RayOrigin);
      if (fDist_first < fDist_second)
      {
        return -1;
      }
      if (fDist_first == fDist_second)
      {
        return 0;
      }
      return 1;
    }

    /// <summary>
    /// Adds all points into the list as world coordinates.
    /// </summary>
    /// <param name="points"></param>
    internal void GetDataPoints<TList> (ref TList points) where TList : IList<SharpDX.Vector3>
    {
      // GetDataAsPointEx advances i through the ref argument, so breaking points are skipped
      // without being added. A point with all three coordinates at Double.MinValue is also
      // skipped.
      for (int i = 0; i < GetPointCount(); ++i)
      {
        PointDouble3D pntRealValue = GetDataAsPointEx(ref i);
        if (pntRealValue.X == Double.MinValue && pntRealValue.Y == Double.MinValue && pntRealValue.Z == Double.MinValue)
        {
          continue;
        }
        points.Add(new SharpDX.Vector3(m_axisX.ValueTo3DWorldCoord(pntRealValue.X),
          m_axisY.ValueTo3DWorldCoord(pntRealValue.Y),
          m_axisZ.ValueTo3DWorldCoord(pntRealValue.Z)));
      }
    }

    /// <summary>
    /// Gives the amount of points.
    /// </summary>
    /// <returns></returns>
    internal override int GetPointCount()
    {
      return m_iActualPointCount;
    }

    /// <summary>
    /// Data value at certain index.
    /// </summary>
    /// <param name="index">Data index.</param>
    /// <returns>A Data point value in certain index.</returns>
    internal override PointDouble3D GetPoint(int index)
    {
      // Out-of-range indexes or a missing array return a NaN point rather than throwing. Callers
      // that step past the end rely on this.
      PointDouble3D value = new PointDouble3D(Double.NaN, Double.NaN, Double.NaN);

      if (m_pointsType == PointsType3D.Points && this.m_points != null ||
        m_pointsType == PointsType3D.CompactPoints && m_pointsCompact != null ||
        m_pointsType == PointsType3D.CompactPointsColor && m_pointsCompactColored != null)
      {
        // Only the upper bound is checked, so a negative index still throws on the array access.
        if (index < this.m_iActualPointCount)
        {
          if (m_pointsType == PointsType3D.Points)
          {
            value.X = this.m_points[index].X;
            value.Y = this.m_points[index].Y;
            value.Z = this.m_points[index].Z;
          }
          else if (m_pointsType == PointsType3D.CompactPoints)
          {
            value.X = this.m_pointsCompact[index].X;
            value.Y = this.m_pointsCompact[index].Y;
            value.Z = this.m_pointsCompact[index].Z;
          }
          else if (m_pointsType == PointsType3D.CompactPointsColor)
          {
            value.X = this.m_pointsCompactColored[index].X;
            value.Y = this.m_pointsCompactColored[index].Y;
            value.Z = this.m_pointsCompactColored[index].Z;
          }
        }
      }

      return value;
    }

    /// <summary>
    /// Builds the point list sorted by distance to camera
    /// </summary>
    /// <param name="view"></param>
    internal void SortByCameraDistance(View3D view)
    {
      this.m_cameraPosition = view.m_camera.cameraLocation;

      if (this.m_sortedPoints == null)
      {
        // Capacity is set to the point count so the list fills without regrowing.
        this.m_sortedPoints = new List<NearestPointStructMod>(this.m_iActualPointCount);
      }
      else
      {
        this.m_sortedPoints.Clear();
        this.m_sortedPoints.Capacity = this.m_iActualPointCount;
      }
      if (this.m_pointsType == PointsType3D.Points)
      {
        for (int iPoint = 0; iPoint < this.m_iActualPointCount; ++iPoint)
        {
          NearestPointStructMod pos = new NearestPointStructMod(this.m_points[iPoint], iPoint);
          this.m_sortedPoints.Add(pos);
        }
      }
      else if (this.m_pointsType == PointsType3D.CompactPoints)
      {
        for (int iPoint = 0; iPoint < this.m_iActualPointCount; ++iPoint)
        {
          NearestPointStructMod pos = new NearestPointStructMod(this.m_pointsCompact[iPoint], iPoint);
          this.m_sortedPoints.Add(pos);
        }
      }
      else if (this.m_pointsType == PointsType3D.CompactPointsColor)
      {
        if (this.m_pointsCompactColored != null)
        {
          for (int iPoint = 0; iPoint < this.m_iActualPointCount; ++iPoint)
          {
            // Colored compact points whose colour is 0 are left out of the sorted list, so they
            // can't be hit or tracked in 2D.
            if (this.m_pointsCompactColored[iPoint].Color != 0)
            {
              NearestPointStructMod pos = new NearestPointStructMod(this.m_pointsCompactColored[iPoint], iPoint);
              this.m_sortedPoints.Add(pos);
            }
          }
        }
      }

      this.m_sortedPoints.Sort(CompareCameraDistance);
    }

    /// <summary>
    /// Compares the distances of two points to the camera
    /// </summary>
    /// <param name="first"></param>
    /// <param name="second"></param>
    /// <returns></returns>
    private int CompareCameraDistance(NearestPointStructMod first, NearestPointStructMod second)
    {
      // Points at equal coordinates compare as equal without computing distances.
      if (first == second)
      {
        return 0;
      }

      SharpDX.Vector3 v31 = new SharpDX.Vector3((float)first.xyz.X, (float)first.xyz.Y, (float)first.xyz.Z);
      SharpDX.Vector3 v32 = new SharpDX.Vector3((float)second.xyz.X, (float)second.xyz.Y, (float)second.xyz.Z);
      float fDist1 = SharpDX.Vector3.DistanceSquared(v31, this.m_cameraPosition);
      float fDist2 = SharpDX.Vector3.DistanceSquared(v32, this.m_cameraPosition);

      if (fDist1 < fDist2)
      {
        return -1;
      }
      if (fDist1 == fDist2)
      {
        return 0;
      }
      return 1;
    }

    /// <summary>
    /// Gets series plot title text string.
    /// </summary>
    /// <returns>Title text string.</returns>
    internal override string GetDescriptionText()
    {
      if (m_title == null)
      {
        return string.Empty;
      }

      return m_title.m_strTitleText;
    }

    /// <summary>
    /// Color understandable by LegendBox.
    /// </summary>
    /// <returns>
    /// Color object.
    /// </returns>
    internal override RenderingDefinitions.ColorRD GetHighlightColor()
    {
      // Start value
      if (m_bMultiColorLine && 0 <= m_iCursorIndex)
      {
        RenderingDefinitions.ColorRD cStart = GetPointColor(this.m_iCursorIndex);

        // For a multicolour line with the cursor on a segment, the legend colour blends the two
        // end-point colours by the cursor's position along the segment, expressed as a percentage.
        // Example: a ratio of 0.25 passes 25.
        if (m_bCursorOnLine && this.m_iCursorIndex < this.m_iActualPointCount - 1)
        {
          RenderingDefinitions.ColorRD cEnd = GetPointColor(this.m_iCursorIndex + 1);
          return cStart.CalculateGradient(cEnd, m_fCursorSegmentRatio * 100.0);
        }
        return cStart;
      }

      if (m_bCursorOnLine || !m_bPointsVisible)
      {
        return m_lineStyle.m_color;
      }

      switch (m_pointsType)
      {
        default:
          if (this.m_bIndividualPointColors && m_points != null && 0 <= m_iCursorIndex)
          {
            return ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(this.m_points[this.m_iCursorIndex].Color);
          }
          if (this.m_pointStyle.m_shapeType == ShapeType.Shape2D)
          {
            return this.m_pointStyle.m_shape2D.m_color1RD;
          }
          else
          {
            return ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(this.m_material.m_diffuseColorUI);
          }
        case PointsType3D.CompactPoints:
          if (m_pointStyle.m_shapeType == ShapeType.Shape2D)
          {
            return m_pointStyle.m_shape2D.m_color1RD;
          }
          else
          {
            return ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_material.m_diffuseColorUI);
          }
        case PointsType3D.CompactPointsColor:
          if (this.m_bIndividualPointColors && m_pointsCompactColored != null && 0 <= m_iCursorIndex)
          {
            return new RenderingDefinitions.ColorRD(m_pointsCompactColored[this.m_iCursorIndex].Color);
          }
          else
          {
            if (m_pointStyle.m_shapeType == ShapeType.Shape2D)
            {
              return m_pointStyle.m_shape2D.m_color1RD;
            }
            else
            {
              return ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_material.m_diffuseColorUI);
            }
          }
      }
    }

    /// <summary>
    /// Color of the point at index, understandable by LegendBox.
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    private RenderingDefinitions.ColorRD GetPointColor(int index)
    {
      // Indexes outside the data fall back to the line colour.
      if (index < 0 || this.m_iActualPointCount <= index)
      {
        return m_lineStyle.m_color;
      }

      switch (m_pointsType)
      {
        case PointsType3D.Points:
          if (m_points == null)
          {
            return m_lineStyle.m_color;
          }
          return ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_points[index].Color);
        case PointsType3D.CompactPointsColor:
          if (m_pointsCompactColored == null)
          {
            return m_lineStyle.m_color;
          }

          return RenderingDefinitions.ColorRD.FromArgb(m_pointsCompactColored[index].Color);
        case PointsType3D.CompactPoints:
        default:
          return m_material.m_material.m_diffuseColor;
      }
    }

    /// <summary>
    /// Returns the relative position of a point between two points.
    /// </summary>
    /// <param name="p1">First point</param>
    /// <param name="p2">End point</param>
    /// <param name="p">Point to examine.</param>
    /// <returns>Ratio from the first point.</returns>
    private static float GetSegmentRatio(RenderingDefinitions.PointFloat p1,
      RenderingDefinitions.PointFloat p2,
      RenderingDefinitions.PointFloat p)
    {
      float fLen1 = MathRoutines.DistanceOfPoints(p1, p);
      float fLen2 = MathRoutines.DistanceOfPoints(p2, p);

      // The ratio is the distance to p1 divided by the sum of the distances to both ends. Example:
      // 3 pixels from p1 and 1 from p2 gives 0.75. When both distances are zero the result is 0,
      // which avoids a division by zero.
      float fSum = fLen1 + fLen2;
      if (fSum != 0)
      {
        return fLen1 / fSum;
      }

      return 0;
    }

    #region IDataCursor

    /// <summary>
    /// Finds the series value closest to the given screen point for the data cursor.
    /// </summary>
    /// <param name="targetPoint">Screen point to track.</param>
    /// <param name="cursor">Data cursor.</param>
    /// <param name="locatedPoint">Closest point in pixel coordinates.</param>
    /// <param name="distance">[OUT] Distance from targetPoint.</param>
    /// <returns>Point in terms of associated axes coordinates that is closest to the specified point.</returns>
    PointDouble3D IDataCursor<PointDouble3D>.rbrkj(PointFloat targetPoint, DataCursor.DataCursor cursor, out PointFloat locatedPoint, out float distance)
    {
      RenderingDefinitions.PointFloat located;
      PointDouble3D result = GetNearestDataPointRD(targetPoint.ToRenderingType(), cursor, out located, out distance);
      locatedPoint = located.ToChartType();
      return result;
    }

    internal PointDouble3D GetNearestDataPointRD(RenderingDefinitions.PointFloat targetPoint, DataCursor.DataCursor cursor, out RenderingDefinitions.PointFloat locatedPoint, out float distance)
    {
      CursorSearchState state = new CursorSearchState();
      state.TargetPoint = targetPoint;
      state.Series = this;

      locatedPoint = RenderingDefinitions.PointFloat.NaN;
      distance = float.MaxValue;
      this.m_iCursorIndex = -1;
      this.m_fCursorSegmentRatio = 0.0f;

      if (this.m_iActualPointCount < 1 || m_bVisible == false || ((this.m_bLineVisible == false && this.m_bPointsVisible == false) ||
        m_bEnableCursorTracking == false))
      {
        return PointDouble3D.NaN;
      }

      View3D owner = this.m_Parent as View3D;

      PointDouble3D valueResult = PointDouble3D.NaN;
      locatedPoint = RenderingDefinitions.PointFloat.NaN;

      SplitPositionsChanged();
      bool bUpdate = this.m_bCursorPointsStale;

      // In snap mode, or when the line is hidden, the cursor jumps to the nearest point on screen
      // and never lands on a segment.
      if (cursor.m_bSnapToNearestDataPoint || !m_bLineVisible)
      {
        this.UpdateScreenPositions();

        int iHitIndex = -1;
        for (int i = 0; i < this.m_sortedPoints.Count; i++)
        {
          RenderingDefinitions.PointFloat screenPos;
          screenPos.X = this.m_sortedPoints[i].coordXY.X;
          screenPos.Y = this.m_sortedPoints[i].coordXY.Y;

          float dist = MathRoutines.RelativeDistanceOfPoints(state.TargetPoint, screenPos);
          if (dist < distance)
          {
            distance = dist;
            locatedPoint = screenPos;
            iHitIndex = this.m_sortedPoints[i].dataIdx;
          }
        }

        if (iHitIndex >= 0)
        {
          this.m_iCursorTrackIndex = iHitIndex;
          this.m_iCursorIndex = iHitIndex;
          valueResult = GetPoint(this.m_iCursorTrackIndex);
        }

        m_bCursorOnLine = false;
        return valueResult;
      }
      PointFloat3DWithIndex[] positionsInside;
      // Screen positions are cached and rebuilt only after the data or view changes. The previous
      // track index is invalidated because it indexes the old cache.
      if (bUpdate)
      {
        positionsInside = owner.PointAxesValuesObjectToCoordW(this);
        this.m_cursorScreenPoints = owner.Convert3DWorldCoordToScreenCoords(positionsInside);
        this.m_iCursorTrackIndex = -1;
        this.m_bCursorPointsStale = false;
      }

      state.OnLine = false;
      SegmentSearchState loc = new SegmentSearchState();

      if (this.m_cursorScreenPoints != null && this.m_cursorScreenPoints.Length != 0)
      {
        // The tolerance is squared, which suggests the distance routines below return squared
        // pixel distances. Example: a tolerance of 4 pixels becomes 16.
        loc.Tolerance = (float)(cursor.m_dPixelToleranceForTracking * cursor.m_dPixelToleranceForTracking);
        loc.Distance = float.MaxValue;
        loc.Index = -1;

        PointWithIndex points;
        PointWithIndex pointsNext;

        // Last hit point coordinates.
        if (0 <= this.m_iCursorTrackIndex && cursor.m_bTrackSeries == true)
        {
          points = this.m_cursorScreenPoints[this.m_iCursorTrackIndex];
          loc.Start.X = points.X;
          loc.Start.Y = points.Y;

          if (this.m_iCursorTrackIndex + 1 < this.m_cursorScreenPoints.Length)
          {
            pointsNext = this.m_cursorScreenPoints[this.m_iCursorTrackIndex + 1];

            // Only if points are close by.
            if (points.Index + 1 == pointsNext.Index)
            {
              loc.End.X = pointsNext.X;
              loc.End.Y = pointsNext.Y;

              TrySnapToSegment(ref locatedPoint, ref distance, points.Index, ref state, ref loc);

              if (distance == 0)
              {
                if (state.OnLine == false)
                {
                  this.m_iCursorTrackIndex++;
                  return GetPoint(pointsNext.Index);
                }
              }
            }
          }

          if (0 < distance)
          {
            // Check the previous segment
            int iIndex = this.m_iCursorTrackIndex - 1;
            if (0 <= iIndex)
            {
              loc.End = loc.Start;

              points = this.m_cursorScreenPoints[iIndex];
              // Only if points are close by.
              if (points.Index + 1 == this.m_cursorScreenPoints[m_iCursorTrackIndex].Index)
              {
                loc.Start.X = points.X;
                loc.Start.Y = points.Y;

                TrySnapToSegment(ref locatedPoint, ref distance, points.Index, ref state, ref loc);

                if (distance == 0)
                {
                  this.m_iCursorTrackIndex = iIndex;

                  if (state.OnLine == false)
                  {
                    return GetPoint(points.Index);
                  }
                }
              }
            }
          }
        }

        // Visit all points
        if (0 < distance)
        {
          points = this.m_cursorScreenPoints[0];
          int prevIdx = points.Index;
          loc.Start.X = points.X;
          loc.Start.Y = points.Y;

          state.OnLine = false;
          for (int i = 1; i < this.m_cursorScreenPoints.Length; ++i)
          {
            pointsNext = this.m_cursorScreenPoints[i];

            loc.End.X = pointsNext.X;
            loc.End.Y = pointsNext.Y;

            // Distance between the target point and the segment of two successive points
            loc.Distance = MathRoutines.RDPointDistanceFromLineSquared(loc.Start, loc.End, state.TargetPoint, out loc.Closest, out float ratio);

            // No segment if points are not neighbors.
            if (prevIdx + 1 != pointsNext.Index)
            {
              loc.Distance = Single.NaN;
            }

            if (Single.IsNaN(loc.Distance))
            {
              // closest possible point (point cursor)
              loc.Distance = MathRoutines.RelativeDistanceOfPoints(state.TargetPoint, loc.Start);
              if (loc.Distance < distance)
              {
                distance = loc.Distance;
                locatedPoint = loc.Start;
                loc.Index = this.m_cursorScreenPoints[i - 1].Index;
                this.m_iCursorTrackIndex = i - 1;
                state.OnLine = false;
              }

              // Test second point
              loc.Distance = MathRoutines.RelativeDistanceOfPoints(state.TargetPoint, loc.End);
              if (loc.Distance < distance)
              {
                distance = loc.Distance;
                locatedPoint = loc.End;
                loc.Index = pointsNext.Index;
                this.m_iCursorTrackIndex = i;
                state.OnLine = false;
              }

            }
            else if (loc.Distance < distance)
            {
              // hit happened between two points (line cursor)...
              locatedPoint = loc.Closest;
              state.OnLine = true;
              loc.Index = this.m_cursorScreenPoints[i - 1].Index;
              this.m_iCursorTrackIndex = i - 1;
              this.m_fCursorSegmentRatio = GetSegmentRatio(loc.Start, loc.End, loc.Closest);

              // The scan stops early only when a within-tolerance segment starts at the tracked
              // index while tracking is on. Otherwise scanning continues for a closer segment.
              if (this.m_iCursorTrackIndex == loc.Index && cursor.m_bTrackSeries == true && loc.Distance <= loc.Tolerance)
              {
                // ... and can snap to line
                distance = 0f;
                break; // found it already
              }
              distance = loc.Distance;
            }

            loc.Start = loc.End;
            prevIdx = pointsNext.Index;
          }
        }

        // If hit test has a result
        if (distance < float.MaxValue && 0 <= loc.Index)
        {
          this.m_iCursorIndex = loc.Index;

          PointDouble3D worldResultValue = GetPoint(loc.Index);
          this.m_bCursorOnLine = state.OnLine;
          if (state.OnLine == false)
          {
            // ... snap to point case
            if (loc.Distance <= loc.Tolerance && cursor.m_bTrackSeries == true)
            {
              // ... and can snap to point
              distance = 0f;
            }
            return worldResultValue;
          }

          // SEGMENT START
          loc.Index++;
          PointDouble3D valueTarget = GetPoint(loc.Index);
          SeriesPoint3D[] worldPoints = new SeriesPoint3D[2] { new SeriesPoint3D(worldResultValue.X, worldResultValue.Y, worldResultValue.Z), new SeriesPoint3D(valueTarget.X, valueTarget.Y, valueTarget.Z) };
          CoordXYZ[] hitTestLine = owner.ConvertSeriesPointsTo3DWorldCoords(this, worldPoints);
          RenderingDefinitions.PointFloat3D hit;
          MathRoutines.RDLinePointShortestDistanceFromRay(m_Chart.m_view3D.CreatePickRay(state.TargetPoint.ToVector2()),
            hitTestLine[0].ToRDPointFloat3D(),
            hitTestLine[1].ToRDPointFloat3D(),
            out hit);

          valueResult = owner.Convert3DWorldCoordToSeriesValue(this, hit.X, hit.Y, hit.Z);
        }
      }
      return valueResult;
    }

    /// <summary>
    /// Takes the nearest data point or line segment position to the screen point
    /// </summary>
    /// <param name="screenPoint">Screen coordinates</param>
    /// <param name="snapToPoint">Snap to nearest point</param>
    /// <param name="locatedPoint">Located point in screen coordinates</param>
    /// <returns></returns>
    private PointDouble3D FindNearestPoint(RenderingDefinitions.PointFloat screenPoint, bool snapToPoint, out RenderingDefinitions.PointFloat locatedPoint)
    {
      View3D owner = this.m_Parent as View3D;

      locatedPoint = RenderingDefinitions.PointFloat.NaN;

      // nothing works without data points
      if (this.m_iActualPointCount < 1 || m_bVisible == false || (this.m_bLineVisible == false && this.m_bPointsVisible == false))
      {
        return PointDouble3D.NaN;
      }

      PointFloat3DWithIndex[] positionsInside = null;
      if (this.m_closePointBufferForGetClosest != null)
      {
        positionsInside = this.m_closePointBufferForGetClosest;
      }
      else if (m_Chart != null && owner != null)
      {
        positionsInside = owner.PointAxesValuesObjectToCoordW(this);
      }

      // Found point otherwise empty point
      int entryFound = -1;

      if (positionsInside != null)
      {
        // Ray from the screen point.
        Ray ray3D = owner.CreatePickRay(new Vector2(screenPoint.X, screenPoint.Y));
        float fBestDist = float.MaxValue;
        RenderingDefinitions.PointFloat3D tpEvent = RenderingDefinitions.PointFloat3D.NaN;
        PointDouble3D valueResult;
        PointInt posOnscreen;

        // Points are matched by their distance to the pick ray in 3D, not in screen space.
        if (snapToPoint || !m_bLineVisible)
        {
          // Check against point set
          for (int i = 0; i < positionsInside.Length; i++)
          {
            RenderingDefinitions.PointFloat3D tp = positionsInside[i].ToRDPointFloat3D();
            RenderingDefinitions.PointFloat3D closestPoint;
            float fDist = MathRoutines.RDPointDistanceFromRay(ray3D, tp, out closestPoint);
            if (fDist < fBestDist)
            {
              fBestDist = fDist;
              entryFound = i;
            }
          }

          // Result
          valueResult = new PointDouble3D(this.m_points[entryFound].X, this.m_points[entryFound].Y, this.m_points[entryFound].Z);
          posOnscreen = owner.ConvertSeriesValueToScreenCoord(this, valueResult.X, valueResult.Y, valueResult.Z);
          locatedPoint = new RenderingDefinitions.PointFloat(posOnscreen.X, posOnscreen.Y);
          return valueResult;
        }

        // Check against segments
        RenderingDefinitions.PointFloat3D tp0 = positionsInside[0].ToRDPointFloat3D();

        for (int i = 1; i < positionsInside.Length; i++)
        {
          RenderingDefinitions.PointFloat3D tp1 = positionsInside[i].ToRDPointFloat3D();
          RenderingDefinitions.PointFloat3D closestToSegment;

          float fDistToSegment = MathRoutines.RDLinePointShortestDistanceFromRay(ray3D, tp0, tp1, out closestToSegment);

          RenderingDefinitions.PointFloat3D closestToPoint1;
          float fDistToPoint1 = MathRoutines.RDPointDistanceFromRay(ray3D, tp0, out closestToPoint1);

          RenderingDefinitions.PointFloat3D closestToPoint2;
          float fDistToPoint2 = MathRoutines.RDPointDistanceFromRay(ray3D, tp1, out closestToPoint2);

          // Start point is closer than the segment and the best distance so far
          if (fDistToPoint1 < fDistToSegment && fDistToPoint1 < fBestDist)
          {
            fBestDist = fDistToPoint1;
            tpEvent = closestToPoint1;
            entryFound = i - 1;
          }

          if (fDistToPoint2 < fDistToSegment && fDistToPoint2 < fBestDist)
          {
            fBestDist = fDistToPoint2;
            tpEvent = closestToPoint2;
            entryFound = i;
          }

          // A segment closer than either of its end points overrides a point match. entryFound =
          // -1 then means the hit is on a segment, not at a point.
          if (fDistToSegment < fBestDist)
          {
            fBestDist = fDistToSegment;
            tpEvent = closestToSegment;
            entryFound = -1; // -1 because the segment is mentioned, not an index   
          }
          tp0 = tp1;
        }

        if (fBestDist < float.MaxValue)
        {
          if (0 <= entryFound) // the closest object is a point
          {
            valueResult = new PointDouble3D(this.m_points[entryFound].X, this.m_points[entryFound].Y, this.m_points[entryFound].Z);
          }
          else // the closest object is a segment
          {
            valueResult = owner.Convert3DWorldCoordToSeriesValue(this, tpEvent.X, tpEvent.Y, tpEvent.Z);

          }
          posOnscreen = owner.ConvertSeriesValueToScreenCoord(this, valueResult.X, valueResult.Y, valueResult.Z);
          locatedPoint = new RenderingDefinitions.PointFloat(posOnscreen.X, posOnscreen.Y);

          return valueResult;
        }
      }

      return PointDouble3D.NaN;
    }

    /// <summary>
    /// Snaps the data cursor to the segment if the target point is within tolerance.
    /// </summary>
    private void TrySnapToSegment(ref RenderingDefinitions.PointFloat locatedPoint, ref float distance, int index, ref CursorSearchState state, ref SegmentSearchState segment)
    {
      float ratio;
      segment.Distance = MathRoutines.RDPointDistanceFromLineSquared(segment.Start, segment.End, state.TargetPoint, out segment.Closest, out ratio);
      // Snapping sets distance to 0, which tells the caller the search is finished and the cursor
      // is on the segment.
      if (segment.Distance < segment.Tolerance)
      {
        locatedPoint = segment.Closest;
        segment.Index = index;
        m_fCursorSegmentRatio = GetSegmentRatio(segment.Start, segment.End, segment.Closest);
        distance = 0f;
        state.OnLine = true;
      }
    }

    #endregion

    #region Data Import/Export

        public override bool LoadFromCSV(string file, SeparatorCSV separator)
        {
            // check that the file exists
            bool bRes = ChartTools.FileExists(file);
            if (!bRes)
            {
                return false;
            }
            List<SeriesPoint3D> listNonCompact = null;
            List<SeriesPointCompact3D> listCompact = null;
            List<SeriesPointCompactColored3D> crlListCompact = null;
            char fieldSeparator, decimalSeparator;
            ChartTools.SeparatorCSV_GetValuesForSeries(separator, out fieldSeparator, out decimalSeparator);

            // Try to parse the file lines
            try
            {
                ChartTools.CsvLineReader dataLineParser = null;
                if (m_pointsType == PointsType3D.Points)
                {
                    listNonCompact = new List<SeriesPoint3D>();
                    dataLineParser = (string line) =>
                    {
                        string[] str = line.Split(new char[] { fieldSeparator });
                        int typeLength = str.Length;
                        // A full point line has 3 to 5 fields: X, Y, Z, an optional ARGB int
                        // colour and an optional size factor. Any other field count rejects the
                        // line.
                        if (typeLength < 3 || typeLength > 5)
                        {
                            return false;
                        }
                        SeriesPoint3D pt = new SeriesPoint3D(0, 0, 0);

                        pt.X = ParseDouble(str[0], decimalSeparator);
                        pt.Y = ParseDouble(str[1], decimalSeparator);
                        pt.Z = ParseDouble(str[2], decimalSeparator);
                        if (typeLength > 3)
                        {
                            // A colour that cannot be parsed throws. The catch below turns that
                            // into a failed load.
                            int colorARGB = Int32.Parse(str[3]);
                            pt.Color = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(ColorRD.FromArgb(colorARGB));
                        }
                        if (typeLength > 4)
                        {
                            pt.SizeFactor = ParseFloat(str[4], decimalSeparator);
                        }
                        listNonCompact.Add(pt);
                        return true;
                    };
                }
                else if (m_pointsType == PointsType3D.CompactPoints)
                {
                    listCompact = new List<SeriesPointCompact3D>();
                    dataLineParser = (string line) =>
                    {
                        string[] str = line.Split(new char[] { fieldSeparator });
                        SeriesPointCompact3D pt = new SeriesPointCompact3D();
                        pt.X = ParseFloat(str[0], decimalSeparator);
                        pt.Y = ParseFloat(str[1], decimalSeparator);
                        pt.Z = ParseFloat(str[2], decimalSeparator);
                        listCompact.Add(pt);
                        return true;
                    };
                }
                else if (m_pointsType == PointsType3D.CompactPointsColor)
                {
                    crlListCompact = new List<SeriesPointCompactColored3D>();
                    dataLineParser = (string line) =>
                    {
                        string[] str = line.Split(new char[] { fieldSeparator });
                        SeriesPointCompactColored3D pt = new SeriesPointCompactColored3D();
                        pt.X = ParseFloat(str[0], decimalSeparator);
                        pt.Y = ParseFloat(str[1], decimalSeparator);
                        pt.Z = ParseFloat(str[2], decimalSeparator);
                        int result = 0;
                        // A missing or unparsable colour fails the whole load.
                        if (Int32.TryParse(str[3], out result) == false)
                        {
                            bRes = false;
                            return false;
                        }
                        pt.Color = result;
                        crlListCompact.Add(pt);
                        return true;
                    };
                }
                else
                {
                    throw new NotSupportedException();
                }

                Tuple<bool, string> parseResult = ChartTools.ReadCsvFile(file, separator, dataLineParser);
                // The file parser's result replaces any earlier state of bRes.
                bRes = parseResult.Item1;
            }
            catch (System.Exception ex)
            {
                bRes = false;
                m_Chart.OnChartMessage(MessageSeverity.Information, MessageType.LoadingFromFileFailed,
                    this, Localization.GetString("csvLoadbeginning") + ex.ToString(), ex.StackTrace, false, ex);
            }
            // convert List<T> to T[], and fill the respective array with it
            if (bRes == true)
            {
                if (m_pointsType == PointsType3D.CompactPoints)
                {
                    // The results are assigned through the property setters, so lengths, the
                    // visible count and draw data are all reset together.
                    PointsCompact = listCompact.ToArray();
                }
                else
                {
                    if (m_pointsType == PointsType3D.Points)
                    {
                        Points = listNonCompact.ToArray();
                    }
                    else
                    {
                        if (m_pointsType == PointsType3D.CompactPointsColor)
                        {
                            PointsCompactColored = crlListCompact.ToArray();
                        }
                        else
                        {
                            throw new NotSupportedException();
                        }
                    }
                }
            }
            return bRes;
        }


        public override bool SaveToCSV(string file, SeparatorCSV separator)
        {
            bool result = false;
            try
            {
                // The old file is deleted first, so a failed save leaves no previous content
                // behind.
                ChartTools.TryDelete(file);
                using (System.IO.StreamWriter sw = System.IO.File.CreateText(file))
                {
                    char usedSeparator, usedFractionals;
                    // resolve separators
                    ChartTools.SeparatorCSV_GetValuesForSeries(separator, out usedSeparator, out usedFractionals); 
                    string csvLine; 
                    if (m_pointsType == PointsType3D.Points)
                    {
                        if (m_points != null)
                        {
                            // The header names match the field order that LoadFromCSV expects for
                            // full points.
                            sw.WriteLine("X" + usedSeparator.ToString() + "Y" + usedSeparator.ToString() + "Z" + usedSeparator.ToString() + "Color" + usedSeparator.ToString() + "Size");
                            for (int i = 0; i < m_iActualPointCount; ++i)
                            {
                                SeriesPoint3D p = m_points[i];
                                csvLine = string.Format("{0}" + usedSeparator.ToString() + "{1}" + usedSeparator.ToString() + "{2}" + usedSeparator.ToString() + "{3}" + usedSeparator.ToString() + "{4}",
                                                            new object[] {
                                                                     ChartTools.DoubleValueToLineCSV(p.X, usedFractionals), 
                                                                     ChartTools.DoubleValueToLineCSV(p.Y, usedFractionals),
                                                                     ChartTools.DoubleValueToLineCSV(p.Z, usedFractionals),
                                                                     ChartTools.ColorToValueLine(p.Color),
                                                                     p.SizeFactor.ToString(CultureInfo.InvariantCulture)
                                                            });
                                sw.WriteLine(csvLine);
                            }
                            result = true;
                        }

                    }
                    else
                    {
                        if (m_pointsType == PointsType3D.CompactPoints)
                        {
                            if (m_pointsCompact != null)
                            {
                                sw.WriteLine("X" + usedSeparator.ToString() + "Y" + usedSeparator.ToString() + "Z" + usedSeparator.ToString());
                                for (int i = 0; i < m_iActualPointCount; ++i)
                                {
                                    SeriesPointCompact3D p = m_pointsCompact[i];
                                    csvLine = string.Format("{0}" + usedSeparator.ToString() + "{1}" + usedSeparator.ToString() + "{2}",
                                        ChartTools.DoubleValueToLineCSV(p.X, usedFractionals),
                                        ChartTools.DoubleValueToLineCSV(p.Y, usedFractionals),
                                        ChartTools.DoubleValueToLineCSV(p.Z, usedFractionals));
                                    sw.WriteLine(csvLine);
                                }
                                result = true;
                            }

                        }
                        else
                        {
                            if (m_pointsType == PointsType3D.CompactPointsColor)
                            {
                                if (m_pointsCompactColored != null)
                                {
                                    sw.WriteLine("X" + usedSeparator.ToString() + "Y" + usedSeparator.ToString() + "Z" + usedSeparator.ToString() + "Color");
                                    for (int i = 0; i < m_iActualPointCount; ++i)
                                    {
                                        SeriesPointCompactColored3D p = m_pointsCompactColored[i];
                                        csvLine = string.Format("{0}" + usedSeparator.ToString() + "{1}" + usedSeparator.ToString() + "{2}" + usedSeparator.ToString() + "{3}",
                                                                    new object[] {
                                                                        ChartTools.DoubleValueToLineCSV(p.X, usedFractionals),
                                                                        ChartTools.DoubleValueToLineCSV(p.Y, usedFractionals),
                                                                        ChartTools.DoubleValueToLineCSV(p.Z, usedFractionals),
                                                                        p.Color.ToString(CultureInfo.InvariantCulture)
                                                                });
                                        sw.WriteLine(csvLine);
                                    }
                                    result = true;
                                }
                            }
                            else
                            {
                                throw new NotSupportedException();
                            }
                        }
                    }
                    // write everything to the actual file before the closing
                    sw.Flush();
                }
            }
            catch
            {
                // Any I/O or format failure is reported only through the false return value.
                result = false;
            }
            return result;
        }
    #endregion

    #region Base class handle modified

    /// <summary>
    /// Let graphics object know, that something has changed
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    internal override void OnPropertyChanged(object sender, object changed, uint flags, string propertyName)
    {
      if (m_pointStyle != null)
      {
        // A change to a 2D point style invalidates the cached screen positions, because marker hit
        // areas depend on the pixel size.
        needModelUpdate |= ((sender == m_pointStyle) && m_pointStyle.m_shapeType == ShapeType.Shape2D);
      }

      if (sender == m_pointStyle || changed == m_dataBreaking || changed == m_material)
      {
        FreeDrawData();
        ResetRenderState();
      }

      if (changed == m_lineStyle)
      {
        FreeDrawData();
        ResetRenderState();
      }

      if (changed == this)
      {
        FreeDrawData();
      }

      base.OnPropertyChanged(this, changed, flags, propertyName);
    }

    /// <summary>
    /// Connects child objects to this series.
    /// </summary>
    /// <param name="owner"></param>
    internal override bool SetNewParent(IChartNodeInt owner)
    {

      bool b = base.SetNewParent(owner);

      // Children missing after deserialization are recreated with their defaults. Existing ones
      // are re-attached to this series.
      if (m_pointStyle == null)
      { Init_pointStyle(); }
      else
      { b |= m_pointStyle.SetNewParent(this); }

      if (m_title == null)
      { Init_title(); }
      else
      { b |= m_title.SetNewParent(this); }

      if (m_lineStyle == null)
      { Init_lineStyle(); }
      else
      { b |= m_lineStyle.SetNewParent(this); }

      if (m_material != null)
      {
        b |= m_material.SetNewParent(this);
      }

      if (m_dataBreaking == null)
      {
        Init_dataBreaking();
      }
      else
      {
        b |= m_dataBreaking.SetNewParent(this);
      }

      return b;
    }


    #endregion

    /// <summary>
    /// Returns an empty string.
    /// </summary>
    public override string ToString()
    {
      return "";
    }


    #region Nested types

    /// <summary>
    /// Point with its value, screen position and data index.
    /// </summary>
    internal struct NearestPointStructMod
    {
      public PointDouble3D xyz;
      public PointInt coordXY;
      public int dataIdx;

      public NearestPointStructMod(SeriesPoint3D point, int index)
      {
        xyz = new PointDouble3D(point.X, point.Y, point.Z);
        // The sentinel screen position marks a point that has no projected position yet, or that
        // was clipped off the axis ranges.
        coordXY = new PointInt(-2147483647, -2147483647);
        dataIdx = index;
      }

      public NearestPointStructMod(SeriesPointCompact3D point, int index)
      {
        xyz = new PointDouble3D(point.X, point.Y, point.Z);
        coordXY = new PointInt(-2147483647, -2147483647);
        dataIdx = index;
      }

      public NearestPointStructMod(SeriesPointCompactColored3D point, int index)
      {
        xyz = new PointDouble3D(point.X, point.Y, point.Z);
        coordXY = new PointInt(-2147483647, -2147483647);
        dataIdx = index;
      }

      public static bool operator ==(NearestPointStructMod p1, NearestPointStructMod p2)
      {
        return p1.xyz.X == p2.xyz.X && p1.xyz.Y == p2.xyz.Y && p1.xyz.Z == p2.xyz.Z;
      }

      public static bool operator !=(NearestPointStructMod p1, NearestPointStructMod p2)
      {
        return p1.xyz.X != p2.xyz.X || p1.xyz.Y != p2.xyz.Y || !(p1.xyz.Z == p2.xyz.Z);
      }
    }

    /// <summary>
    /// State of CSV loading.
    /// </summary>
    private sealed class CsvLoadContext
    {
      public char Delimiter;
      public PointLineSeries3D Series;
      public char DecimalSeparator;
      public List<SeriesPoint3D> Points;
      public List<SeriesPointCompact3D> PointsCompact;
      public bool Success;
      public List<SeriesPointCompactColored3D> PointsCompactColored;

      internal bool ParsePoint(string line)
      {
        string[] values = line.Split(new char[] { Delimiter });
        int count = values.Length;
        // Rows with 3 to 5 fields are accepted. Colour and size factor are optional, in that
        // order. int.Parse throws on a malformed colour, and the exception aborts the whole load.
        if (count < 3 || count > 5)
        {
          return false;
        }

        SeriesPoint3D point = new SeriesPoint3D(0.0, 0.0, 0.0);
        point.X = Series.ParseDouble(values[0], DecimalSeparator);
        point.Y = Series.ParseDouble(values[1], DecimalSeparator);
        point.Z = Series.ParseDouble(values[2], DecimalSeparator);

        if (count > 3)
        {
          int color = int.Parse(values[3]);
          point.Color = (RenderingDefinitions.ColorRD.FromArgb(color)).ToPlatColor();
        }

        if (count > 4)
        {
          point.SizeFactor = Series.ParseFloat(values[4], DecimalSeparator);
        }

        Points.Add(point);
        return true;
      }

      internal bool ParsePointCompact(string line)
      {
        string[] values = line.Split(new char[] { Delimiter });
        SeriesPointCompact3D point = new SeriesPointCompact3D();
        point.X = Series.ParseFloat(values[0], DecimalSeparator);
        point.Y = Series.ParseFloat(values[1], DecimalSeparator);
        point.Z = Series.ParseFloat(values[2], DecimalSeparator);
        PointsCompact.Add(point);
        return true;
      }

      internal bool ParsePointCompactColored(string line)
      {
        string[] values = line.Split(new char[] { Delimiter });
        SeriesPointCompactColored3D point = new SeriesPointCompactColored3D();
        point.X = Series.ParseFloat(values[0], DecimalSeparator);
        point.Y = Series.ParseFloat(values[1], DecimalSeparator);
        point.Z = Series.ParseFloat(values[2], DecimalSeparator);

        int color;
        // The colour column is required. A bad value marks the load as failed.
        if (!int.TryParse(values[3], out color))
        {
          Success = false;
          return false;
        }

        point.Color = color;
        PointsCompactColored.Add(point);
        return true;
      }
    }

    /// <summary>
    /// Line hit information.
    /// </summary>
    private struct HitInfo
    {
      public int Index;
      public float Distance;
      [NonSerialized()]
      public SharpDX.Vector3 HitPoint;
      [NonSerialized()]
      public SharpDX.Vector3 RayOrigin;
    }

    /// <summary>
    /// Data cursor search state.
    /// </summary>
    private struct CursorSearchState
    {
      public RenderingDefinitions.PointFloat TargetPoint;
      public PointLineSeries3D Series;
      public bool OnLine;
    }

    /// <summary>
    /// Segment search state of the data cursor.
    /// </summary>
    private struct SegmentSearchState
    {
      public float Distance;
      public RenderingDefinitions.PointFloat Start;
      public RenderingDefinitions.PointFloat End;
      public RenderingDefinitions.PointFloat Closest;
      public float Tolerance;
      public int Index;
    }

    #endregion
  }


}
