/*
 * Stores a 3D point-line series in one of three point arrays, chosen by PointsType, and turns the
 * active array into GPU buffers for point markers and a connecting line. Appends grow the arrays
 * under a lock and update a shared point count. Property setters dispose replaced sub-objects and
 * raise change notifications, and the OnPropertyChanged override frees draw data so that
 * PrepareShapesForDrawing rebuilds on the next render. Hit testing and data cursor tracking reuse
 * the world-space buffer the view builds from this series, plus screen projections that are
 * refreshed only while m_recalc is set. CSV loading replaces the active array through its property
 * setter, and saving writes its filled part.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using ElvaRo.WPF.Charting.DataCursor;
using ElvaRo.WPF.Charting.Titles;
using ElvaRo.WPF.Charting.Views.View3D;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.Charting;

using SharpDX;

namespace ElvaRo.WPF.Charting.Series3D
{
	/// <summary>
	/// 3D Point line series. Allows drawing a line with points, or just line, or just points.
	/// </summary>
	[Serializable]
	[System.ComponentModel.Description("3D Point line series. Allows drawing a line with points, or just line, or just points.")]
	public class PointLineSeries3D : SeriesBase3D, IDataCursor<PointDouble3D>
	{
		// Fields that this class reads and writes and that none of its files declared.
		internal bool needModelUpdate;

		// Fields that this class reads and writes and that none of its files declared.
		internal bool m_bNeedsPreparing;
		// Legend box icons (point and line), built and drawn by the chart (016 m_ddLegendIconPoint / m_ddLegendIconLine).
		[NonSerialized] internal global::ElvaRo.RenderingEngine.DrawData m_ddLegendIconPoint;
		[NonSerialized] internal global::ElvaRo.RenderingEngine.DrawData m_ddLegendIconLine;

		#region protected constants
		protected const int ciPointInitialSize = 0;
		#endregion

		#region private vars
		
		/// <summary>
		/// Recreated in OnDeserialized because it is not serialized. AddPoints, Clear and
		/// PrepareShapesForDrawing all take it, so an append or a clear cannot run while the point
		/// arrays are being read into GPU buffers.
		/// </summary>
		[NonSerialized]
		private object								m_lockObject											= new object();		// lock object for marking critical code
		
		#endregion

		#region internal vars

		/// <summary>
		/// Released together with m_boxScalingBuffer by ResetRenderState, which FreeDrawData and
		/// the LineStyle setter call.
		/// </summary>
		[NonSerialized]
		internal global::DrawBuffer					m_textBuffer;
		[NonSerialized]
		internal global::DrawBuffer					m_boxScalingBuffer;

		/// <summary>
		/// When both visibility flags are false, PrepareShapesForDrawing returns before building
		/// any buffer and the data cursor query returns a NaN point.
		/// </summary>
		internal bool									m_bLineVisible											= true;
		internal bool									m_bPointsVisible										= true;

		/// <summary>
		/// Replaced only through setPointStyle, which swaps a null value for a fresh default style.
		/// </summary>
		internal PointStyle3D							m_pointStyle;

		internal LineStyle3D							m_lineStyle;
		
		/// <summary>
		/// Hidden by default after initSeriesTitle. Its text is what GetDescriptionText returns,
		/// and its color is the series default color.
		/// </summary>
		internal SeriesTitle3D							m_title;
		/// <summary>
		/// After AddPoints grows one of these three arrays it keeps spare capacity, so its Length
		/// is not the number of points. The matching m_ptsArrayLength, m_cmptArrayLength or
		/// m_cmpCrlArrayLength counter holds how many entries are filled.
		/// </summary>
		internal SeriesPoint3D[]						m_points												= new SeriesPoint3D[0];
		internal SeriesPointCompact3D[]					m_pointsCompact											= new SeriesPointCompact3D[0];
		internal SeriesPointCompactColored3D[]			m_pointsCompactColored									= new SeriesPointCompactColored3D[0];
		/// <summary>
		/// Pixels selects the RegisterDataToGPU_PointLine3D overload that takes the world buffer
		/// directly. Any other value builds instanced position, color and size arrays first.
		/// </summary>
		internal PointsRenderOptimization3D				m_pointOptimization;
		/// <summary>
		/// Consulted through DataBreakingIsActive. When enabled, GetPointByIdx skips points with a
		/// NaN coordinate or a coordinate equal to the break value, and line building splits at
		/// gaps in the data indices.
		/// </summary>
		internal DataBreakingOptions					m_dataBreaking;
		/// <summary>
		/// Read by hit testing, which then builds one marker box fewer when there are at least
		/// three points.
		/// </summary>
		internal bool									m_bClosedLine;
		/// <summary>
		/// Filled length of whichever array m_pointsType selects. GetPoint refuses indices at or
		/// above it, so capacity past this count in a larger array is never read.
		/// </summary>
		[NonSerialized]
		internal int									m_pointCount											= 0;
		/// <summary>
		/// Counts the filled entries of m_points. Example: appending 10 points to an empty series
		/// grows the array to 15 and sets this counter to 10.
		/// </summary>
		[NonSerialized]
		internal int									m_ptsArrayLength										= 0;
		/// <summary>
		/// Filled entries of m_pointsCompact. The counter is kept while another points type is
		/// active, so switching back restores the old count.
		/// </summary>
		[NonSerialized]
		internal int									m_cmptArrayLength										= 0;
		/// <summary>
		/// Filled entries of m_pointsCompactColored. This array grows by 1.2 times the needed size
		/// instead of 1.5 times.
		/// </summary>
		[NonSerialized]
		internal int									m_cmpCrlArrayLength										= 0;
		/// <summary>
		/// Released in FreeDrawData.
		/// </summary>
		[NonSerialized]
		internal global::DrawBuffer					m_draw3DPointVerticesBuffer;
		/// <summary>
		/// PrepareShapesForDrawing honors this only when the points type is not CompactPoints.
		/// Setting it while CompactPoints is active posts an information message.
		/// </summary>
		internal bool									m_bIndividualPointColors;
		/// <summary>
		/// Takes effect only with PointsType3D.Points, because SizeFactor is read from m_points. It
		/// switches marker building to per-instance size multipliers.
		/// </summary>
		internal bool									m_bIndividualPointSizes;
		/// <summary>
		/// Selects the RegisterVerticesToGPU_Line3D overload that takes one color per vertex from
		/// m_ptsColorForLineDrawing instead of the single line style color.
		/// </summary>
		internal bool									m_bMultiColorLine;
		/// <summary>
		/// Decides which of the three arrays GetPoint, AddPoints, the CSV methods and GPU buffer
		/// building read. Changing it through setPointsType also swaps m_pointCount to that array's
		/// counter.
		/// </summary>
		internal PointsType3D							m_pointsType;
		/// <summary>
		/// Passed unchanged to the instanced RegisterDataToGPU_PointLine3D overload.
		/// </summary>
		internal bool									m_bUseGSForPixelRendering;
		
		// 3D point GS shaders
		[NonSerialized]
		internal object								m_inputPointData										= null;
		/// <summary>
		/// Disposed and nulled in FreeDrawData. PrepareShapesForDrawing rebuilds it for
		/// non-hairline solid lines, taking its radius and tessellation from the line width.
		/// </summary>
		[NonSerialized]
		internal object								m_lineTubeModel											= null;
		/// <summary>
		/// Cleared at the start of every PrepareShapesForDrawing call.
		/// </summary>
		[NonSerialized]
		internal Matrix[]							m_worldMatricesForPointGS								= null;
		[NonSerialized]
		internal Matrix[]							m_worldMatricesForLineTubes								= null; // translation per line point for the tube model
		/// <summary>
		/// IsPositionOver tests the line only when this is non-null. It exists only after a visible
		/// line with at least two buffer entries was prepared.
		/// </summary>
		[NonSerialized]
		internal global::DrawBuffer					m_draw3DLineVerticesBuffer								= null;
		/// <summary>
		/// Holds the marker buffer from either RegisterDataToGPU_PointLine3D path and is released
		/// before every rebuild.
		/// </summary>
		[NonSerialized]
		internal global::DrawBuffer					m_draw3DPointInstancedPositionBuffer					= null;
		/// <summary>
		/// FreeUnmanagedColorCbBuffers disposes and nulls the entries but keeps the array itself.
		/// </summary>
		[NonSerialized]
		internal object[]							m_cbBuffersPointGS										= null; // cb buffer for each separate shape vert buffer
		
		// for marker On/Off
		[NonSerialized]
		private BoundingBox[]						m_pointMarkerBoundingBoxes								= null;

		// for determining closest point on the draw
		[NonSerialized]
		internal PointFloat3DWithIndex[]			m_closePointBufferForGetClosest;
		/// <summary>
		/// Its length follows the buffer it was built for: one color per world buffer entry, or one
		/// per emitted vertex when data breaking pairs vertices. FreeDrawData nulls it.
		/// </summary>
		[NonSerialized]
		private ColorRD[]							m_ptsColorForLineDrawing;         // colors for each point when drawing triangle strip line

		/// <summary>
		/// Set only in the instanced marker path. It becomes true when at least one custom color
		/// has an alpha byte other than 0xFF.
		/// </summary>
		[NonSerialized]
		internal bool								m_anyAlphas;
		/// <summary>
		/// ArrangePiPoints copies the view camera location here right before sorting, because
		/// compareDistanceToCamera reads this field instead of taking a parameter.
		/// </summary>
		[NonSerialized]
		private Vector3									m_cameraPosition;
		/// <summary>
		/// Screen projections of the world buffer, used by the line tracking part of the data
		/// cursor. They are rebuilt there only when m_recalc was set on entry.
		/// </summary>
		[NonSerialized]
		private PointWithIndex[]					m_screenCoordinatesWithIndexes;
		/// <summary>
		/// -1 means nothing is tracked. Snap mode stores a data index here, while the segment
		/// search stores a position in m_screenCoordinatesWithIndexes. GetHighlightColor reads it
		/// as a data index.
		/// </summary>
		[NonSerialized]
		private int									m_trackedPointIndex;
		/// <summary>
		/// Written by the data cursor query. GetHighlightColor returns the line color while it is
		/// true.
		/// </summary>
		[NonSerialized]
		private bool								m_isCursorOverLine;
		/// <summary>
		/// -1 until a hit, and reset on deserialization. A line hit stores the data index where the
		/// segment starts, a 3D marker hit stores the marker box position, and a 2D marker hit
		/// stores the data index.
		/// </summary>
		[NonSerialized]
		internal int									m_lastDataCursorHitTestIndex							= -1;
		/// <summary>
		/// Both hit flags are cleared at the start of each internal IsPositionOver call. At most
		/// one is set there, and line hits take priority.
		/// </summary>
		[NonSerialized]
		internal bool								m_isLastDataCursorHitOverLine;
		[NonSerialized]
		internal bool								m_isLastDataCursorHitOverPoint;
		/// <summary>
		/// Series points ordered nearest to the camera first, each with its data values, data index
		/// and screen pixel. ArrangePiPoints refills the list and prepare2DPointsForHitTest fills
		/// in the pixels.
		/// </summary>
		[NonSerialized]
		internal List<NearestPointStructMod>		m_arrayScreenCoordinateValuesWithIndexes				= new List<NearestPointStructMod>(0);
		/// <summary>
		/// Starts true so that the first hit test or cursor query builds screen data. Data setters,
		/// Clear, FreeDrawData, setPointsType and 2D point style changes set it again.
		/// prepare2DPointsForHitTest or the line tracking path of the data cursor clears it.
		/// </summary>
		[NonSerialized]
		internal bool								m_recalc												= true;

		#endregion	
		
		//	===========================================================================================================================================================================================
		#region public properties
		/// <summary>
		/// Point style settings.
		/// </summary>
		[System.ComponentModel.Description( "Point style settings.")]
		public PointStyle3D PointStyle
		{
			get { return m_pointStyle; }
			// setPointStyle disposes the previous style unless it is the same object, then
			// FreeDrawData drops GPU buffers built with the old shape. The OnPropertyChanged
			// override frees draw data once more, because the property argument is the series
			// itself.
			set {
				setPointStyle( value );
				FreeDrawData();
				OnPropertyChanged(this, this, 0u, "");
			}
		}



		/// <summary>
		/// Is line visible or not.
		/// </summary>
		[System.ComponentModel.Description( "Is line visible or not.")]
		public bool LineVisible
		{
			get
			{
				return m_bLineVisible;
			}
			set
			{
				// Every setter here passes the series as both object and property, so the
				// OnPropertyChanged override calls FreeDrawData even where a setter does not.
				m_bLineVisible = value;
				FreeDrawData();
				OnPropertyChanged(this, this, 0u, "");
			}
		}

		/// <summary>
		/// Are points visible or not.
		/// </summary>
		[System.ComponentModel.Description( "Are points visible or not.")]
		public bool PointsVisible
		{
			get
			{
				return m_bPointsVisible;
			}
			set
			{
				m_bPointsVisible = value;
				FreeDrawData();
				OnPropertyChanged(this, this, 0u, "");
			}
		}

		/// <summary>
		/// Meaningful only after IsPositionOver returned true. What it means depends on what was
		/// hit, as described at m_lastDataCursorHitTestIndex.
		/// </summary>
		public int LastHitTestIndex
		{
			get { return m_lastDataCursorHitTestIndex; }
		}

		/// <summary>
		/// Line style.
		/// </summary>
		[System.ComponentModel.Description( "Line style.")]
		public LineStyle3D LineStyle
		{
			get
			{
				return m_lineStyle;
			}
			set
			{
				// Besides freeing draw data, ResetRenderState releases the outline, scaling and
				// text buffers.
				setLineStyle( value );
				FreeDrawData();
				ResetRenderState();
				OnPropertyChanged(this, this, 0u, "");
			}
		}

			
		/// <summary>
		/// Series title.
		/// </summary>
		[System.ComponentModel.Description( "Series title.")]
		public SeriesTitle3D Title
		{
			get { return m_title;  }
			set
			{
				// There is no FreeDrawData call here, but the notification path still frees draw
				// data because the property argument is the series.
				setSeriesTitle( value );
				OnPropertyChanged(this, this, 0u, "");
			}
		}

	
		/// <summary>
		/// Point rendering optimization.
		/// </summary>
		[System.ComponentModel.Description( "Point rendering optimization.")]
		public PointsRenderOptimization3D PointsOptimization
		{
			get
			{
				return m_pointOptimization;
			}
			set
			{
				// The new mode takes effect on the next PrepareShapesForDrawing, which the
				// notification triggers by freeing draw data.
				m_pointOptimization = value;
				OnPropertyChanged(this, this, 0u, "");
			}
		}

		/// <summary>
		/// Points array.
		/// </summary>
		[System.ComponentModel.Description("Points array.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public SeriesPoint3D[] Points
		{
			get { return m_points;  }
			set { 
                    // The array is stored by reference, and its whole Length counts as filled,
                    // unlike AddPoints, which tracks spare capacity; a null value gives a count of
                    // 0. m_pointCount changes only when Points is the active type, so an
                    // assignment made while CompactPoints is active leaves the visible count
                    // alone.
                    m_points = value;
                    m_ptsArrayLength = m_points == null ? 0 : m_points.Length;
                    if (m_pointsType == PointsType3D.Points)
                    {
                        m_pointCount = m_ptsArrayLength;
                    }
                    FreeDrawData();
                    m_recalc = true;
					OnPropertyChanged(this, this, 0u, "");
				}
		}

		/// <summary>
		/// Compact points array.
		/// </summary>
		[System.ComponentModel.Description("Compact points array.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public SeriesPointCompact3D[] PointsCompact
		{
			get { return m_pointsCompact; }
			set
			{
				// Same rules as the Points setter, applied to the compact array and the
				// CompactPoints type.
				m_pointsCompact = value;
			    m_cmptArrayLength = m_pointsCompact == null ? 0 : m_pointsCompact.Length;
				if (m_pointsType == PointsType3D.CompactPoints)
				{
					m_pointCount = m_cmptArrayLength;
				}
                FreeDrawData();
                m_recalc = true;
				OnPropertyChanged(this, this, 0u, "");
			}
		}

		/// <summary>
		/// Colored compact points array.
		/// </summary>
		[System.ComponentModel.Description("Colored compact points array.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public SeriesPointCompactColored3D[] PointsCompactColored
		{
			get { return m_pointsCompactColored; }
			set
			{
				// Same rules as the Points setter, applied to the colored compact array and the
				// CompactPointsColor type.
				m_pointsCompactColored = value;
				m_cmpCrlArrayLength = m_pointsCompactColored == null ? 0 : m_pointsCompactColored.Length;
				if (m_pointsType == PointsType3D.CompactPointsColor)
				{
					m_pointCount = m_cmpCrlArrayLength;
				}
                FreeDrawData();
                m_recalc = true;
				OnPropertyChanged(this, this, 0u, "");
			}
		}

		/// <summary>
		/// Series points type
		/// </summary>
		[System.ComponentModel.Description("Series points type")]
		public PointsType3D PointsType
		{
			get { return m_pointsType; }
			set
			{
				// Assigning the current value does nothing, not even a notification. This
				// notification carries flag 32u, where the other setters pass 0u.
				if (value != m_pointsType)
				{
					setPointsType(value);
					OnPropertyChanged(this, this, 32u, "");
					// The warning is posted after the switch. The individual color setting is
					// kept, but marker building ignores it while CompactPoints is active.
					if (value == PointsType3D.CompactPoints && m_bIndividualPointColors)
					{
						// Warn user that the setting is not compatible
						m_Chart.OnChartMessage(MessageSeverity.Information, MessageType.InvalidPropertySetting, this, Localization.GetString("seriesPointType"), "", false, null);
					}
				}
			}
		}


		/// <summary>
		/// Point count stored in the Points array.
		/// </summary>
		[System.ComponentModel.Description("Point count stored in the Points array.")]
		public int PointCount
		{
			get { return m_pointCount; }
            // Assignments are ignored. The count changes only through the array setters,
            // AddPoints, Clear and PointsType.
            set { }
		}
		
		/// <summary>
		/// Each point can have different color.
		/// </summary>
		[System.ComponentModel.Description("Each point can have different color.")]
		public bool IndividualPointColors
		{
			get { return m_bIndividualPointColors; }
			set
			{
				m_bIndividualPointColors = value;
                FreeDrawData();
                OnPropertyChanged(this, this, 0u, "");

				// The value is stored and the chart notified before the warning, so the setting is
				// kept even where it has no effect.
				if (value && m_pointsType == PointsType3D.CompactPoints)
				{
					// Warn user that the setting is not compatible
					m_Chart.OnChartMessage(MessageSeverity.Information, MessageType.InvalidPropertySetting, this, Localization.GetString("individualColorsNotCompatCompact"), "", false, null);
				}
			}
		}

		/// <summary>
		/// Each point can have different size.
		/// </summary>
		[System.ComponentModel.Description("Each point can have different size.")]
		public bool IndividualPointSizes
		{
			get { return m_bIndividualPointSizes; }
			set
			{
				m_bIndividualPointSizes = value;
                FreeDrawData();
                OnPropertyChanged(this, this, 0u, "");
			}
		}


		/// <summary>
		/// Draw lines with color gradients between points.
		/// </summary>
		[System.ComponentModel.Description("Draw lines with color gradients between points.")]
		public bool MultiColorLine
		{
			get { return m_bMultiColorLine; }
			set
			{
                m_bMultiColorLine = value;
                FreeDrawData();
                OnPropertyChanged(this, this, 0u, "");
			}
		}

		/// <summary>
		/// Data breaking options.
		/// </summary>
		[System.ComponentModel.Description("Data breaking options.")]
		public DataBreakingOptions DataBreaking
		{
			get { return m_dataBreaking; }
			set
			{
				setDataBreaking(value);
                OnPropertyChanged(this, this, 0u, "");
			}
		}


		/// <summary>
		/// Connects end and start point by drawing line between them.
		/// </summary>
		[System.ComponentModel.Description("Connects end and start point by drawing line between them.")]
		public bool ClosedLine
		{
			get { return m_bClosedLine; }
			set 
			{
				// Only the flag is stored and draw data freed. Marker building separately drops a
				// last buffer entry whose coordinates equal the first one.
				m_bClosedLine = value;
				FreeDrawData();
				OnPropertyChanged(this, this, 0u, "");
            }
        }
        #endregion Public properties
		//	===========================================================================================================================================================================================
		#region constructor

		public PointLineSeries3D() : base((Views.View3D.View3D)null, Axis3DBinding.Primary, Axis3DBinding.Primary, Axis3DBinding.Primary)
		{			
			// No owning view is passed, and all three axes bind to the primary axes. SetNewParent
			// later re-prepares the sub-objects for the series.
			init();
		}

		public PointLineSeries3D(Views.View3D.View3D owner, Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis)
			: base(owner, xAxis, yAxis, zAxis)
		{
			init();
		}
        #endregion constructor
		//	===========================================================================================================================================================================================
        #region init and setting properties

        private void init()
		{
            // Each init call creates a new sub-object bound to this series, so every property has
            // a value before any setter or render runs.
            this.initPointStyle();
            this.setLineStyleToDefaults();
            this.initSeriesTitle();
            this.initDataBreaking();
		}

		private void initPointStyle() 
		{
			m_pointStyle = new PointStyle3D( this );
		}

		/// <summary>
		/// Also the fallback when LineStyle is set to null. Any existing style is disposed before a
		/// new yellow one replaces it.
		/// </summary>
		private void setLineStyleToDefaults()
		{
            if (m_lineStyle != null)
            {
                m_lineStyle.Dispose();
            }
            m_lineStyle = new LineStyle3D(this);
            ChartTools.SetColorAndUpdateColorRD(ref m_lineStyle.m_color, ColorRD.Yellow, ref m_lineStyle.m_colorUI);
		}

		private void initSeriesTitle()
		{
			// Defaults: hidden, unrotated, red text with a yellow drop shadow offset one pixel
			// right and one down, and a localized title text.
			m_title = new SeriesTitle3D(this, TitlePosition.SCREEN_LEFT_TOP);
			m_title.m_bVisible = false;
			m_title.m_dAngle = 0;
            ChartTools.SetColorAndUpdateColorRD(ref m_title.m_color, ColorRD.Red, ref m_title.m_colorUI);
            ChartTools.SetColorAndUpdateColorRD(ref m_title.m_shadow.m_color, ColorRD.Yellow, ref m_title.m_shadow.m_colorUI);
			m_title.m_shadow.m_style = TextShadowStyle.DropShadow;
			m_title.m_shadow.m_offset.m_iX = 1;
			m_title.m_shadow.m_offset.m_iY = 1;
            m_title.m_strTitleText = Localization.GetString("pointLineSeriesTitle");
		}

        private void initDataBreaking()
        {
            // Any previous options object is disposed first, so calling this again does not keep
            // the old object alive in parallel.
            if(m_dataBreaking != null )
            { 
                m_dataBreaking.Dispose();
            }
            m_dataBreaking = new DataBreakingOptions( this );
        }

        /// <summary>
        /// Builds one color per world buffer entry by following each entry's Index back into the
        /// data array. Points take the SeriesPoint3D color, CompactPointsColor converts the stored
        /// ARGB integer, and CompactPoints leaves every entry at its default value. Only the Pixels
        /// marker path with custom colors calls it.
        /// </summary>
        private void CreateMaterialColorArrayFromPoints()
        {
            m_ptsColorForLineDrawing = new ColorRD[m_closePointBufferForGetClosest.Length];
            if (m_pointsType == PointsType3D.Points)
            {
                for (int i = 0; i < m_closePointBufferForGetClosest.Length; ++i)
                {
                    int pointIndex = m_closePointBufferForGetClosest[i].Index;
                    var pt = m_points[pointIndex];
                    m_ptsColorForLineDrawing[i] = ColorRD.FromArgb(pt.Color.A, pt.Color.R, pt.Color.G, pt.Color.B);
                }
            }
            else
            {
                if (m_pointsType == PointsType3D.CompactPointsColor)
                {
                    for (int i = 0; i < m_closePointBufferForGetClosest.Length; ++i)
                    {
                        int pointIndex = m_closePointBufferForGetClosest[i].Index;
                        m_ptsColorForLineDrawing[i] = ColorRD.FromArgb(m_pointsCompactColored[pointIndex].Color);
                    }
                }
            }
        }

        /// <summary>
        /// The title color doubles as the default series color.
        /// </summary>
        internal override ColorRD GetDefaultColor()
        {
            return m_title.m_color;
        }
        
		private void setPointStyle(PointStyle3D value)
		{
			// Disposal is skipped when the same instance is assigned again, so setting a property
			// to its current style keeps that style usable.
			if(m_pointStyle != value && m_pointStyle != null )
			{
				m_pointStyle.Dispose();
			}
			m_pointStyle = value;
			if(m_pointStyle != null )
			{
				m_pointStyle.Prepare( this );
			}
			else
			{
				initPointStyle();
			}
			// pixel points need screen coordinates recalculated
			if( m_pointStyle.m_shapeType == ShapeType.Shape2D )
			{
				// 2D markers are hit tested by screen rectangles, so their screen positions must
				// be recomputed after a style change.
				m_recalc = true;
			}
		}

		/// <summary>
		/// Same ownership rule as setPointStyle: a different old instance is disposed, the new one
		/// is prepared for this series, and null falls back to the yellow defaults.
		/// </summary>
		private void setLineStyle(LineStyle3D value)
		{
			if(m_lineStyle != value &&  m_lineStyle != null )
			{
				m_lineStyle.Dispose();
			}
			m_lineStyle = value;
			if(m_lineStyle != null )
			{
				m_lineStyle.Prepare( this );
			}
			else
			{
                setLineStyleToDefaults();
			}        
		}

		/// <summary>
		/// Same replacement rule for the title: a different old title is disposed, and null falls
		/// back to a fresh default title.
		/// </summary>
		private void setSeriesTitle(SeriesTitle3D value)
		{
			if( m_title != value && m_title != null )
			{
				m_title.Dispose();
			}
			m_title = value;
			if( m_title != null )
			{
				m_title.Prepare( this );
			}
			else
			{
				initSeriesTitle();
			}
		}

		/// <summary>
		/// Same replacement rule for data breaking: null falls back to a new DataBreakingOptions
		/// bound to this series.
		/// </summary>
		private void setDataBreaking( DataBreakingOptions value )
		{
			if( m_dataBreaking != null && m_dataBreaking != value )
			{
				m_dataBreaking.Dispose();
			}
			m_dataBreaking = value;
			if( m_dataBreaking != null )
			{
				m_dataBreaking.Prepare( this );
			}
			else
			{
                initDataBreaking();
			}
		}
        #endregion init and setting properties
		//	===========================================================================================================================================================================================
        #region xml serialization
        [OnDeserialized]
		protected void OnDeserialized(StreamingContext context)
		{
			// Fields marked NonSerialized come back as defaults after deserialization. The lock
			// object, the -1 no-hit marker and the hit test list are restored so that locking and
			// hit testing do not meet nulls.
			m_lockObject = new object();
			m_lastDataCursorHitTestIndex = -1;
			m_arrayScreenCoordinateValuesWithIndexes = new List<NearestPointStructMod>(0);
		}

		#endregion xml serialization
		//	===========================================================================================================================================================================================
        #region data handling

		public int AddPoints( SeriesPoint3D[] points, bool invalidateChart )
		{
            // A null argument appends nothing and returns the current count.
            if( points == null )
            {
                return m_pointCount;
            }
		    // On a type mismatch, a warning is posted when the chart reference is valid, and the
		    // unchanged count of the Points array is returned, not the active array's count.
		    if (m_pointsType != PointsType3D.Points)
			{
                if (global::ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false))
            	{
                    m_Chart.OnChartMessage(MessageSeverity.Warning, MessageType.DataPointTypeMismatch, this, Localization.GetString("wrongSeriesPointType"), "", false, null);
                }
				return m_ptsArrayLength;
			}

            lock (m_lockObject)
            {
                // Both flags make the next render rebuild buffers and recompute the data ranges.
                m_bNeedsPreparing = true;
                m_bMinMaxCalculated = false;
                
                if (m_ptsArrayLength + points.Length > m_points.Length)
                {
                    // Grows to 1.5 times the needed size, using integer division. Example: with 10
                    // filled entries in a capacity of 12, adding 5 needs 15, so newLength = 6 * 15
                    // / 4 = 22, leaving room for 7 more before the next copy.
                    int newLength = (6 * (m_ptsArrayLength + points.Length)) / 4; // reallocate bigger array

                    SeriesPoint3D[] temp = null;
                    
                    // One retry follows a forced collection. If the second allocation also fails,
                    // the error is reported and the method returns with no points appended and the
                    // old array intact.
                    try
                    {
                        temp = new SeriesPoint3D[newLength];
                    }
                    catch(OutOfMemoryException)
                    {
                        GC.Collect();
                        try
                        {
                            temp = new SeriesPoint3D[newLength];
                        }
                        catch(OutOfMemoryException ex)
                        {
                            if (global::ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false))
                            {
                                m_Chart.OnChartMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, Localization.GetString("allocationFailedError"), ex.StackTrace, false, ex);
                            }
                    	    return m_ptsArrayLength;
                        }
                    }
                    
                    // Only the filled prefix is copied; the spare capacity of the old array is not
                    // carried over.
                    Array.Copy(m_points, temp, m_ptsArrayLength);
                    m_points = temp;
                }

                // Appends right after the last filled entry. m_pointCount follows along, because
                // this overload only reaches here when Points is the active type.
                Array.Copy(points, 0, m_points, m_ptsArrayLength, points.Length);

                m_ptsArrayLength += points.Length;
                m_pointCount = m_ptsArrayLength;
            }

            // Passing false lets a caller append several batches and notify once; the counters are
            // already updated either way.
            if (invalidateChart)
            {
                OnPropertyChanged(this, this, 0u, "");
            }
			return m_ptsArrayLength;
		}

		public int AddPoints( SeriesPointCompact3D[] points, bool invalidateChart )
		{
			// Same flow as the SeriesPoint3D overload, for the compact array; the mismatch path
			// returns the compact counter.
			if( m_pointsType != PointsType3D.CompactPoints )
			{
                if (global::ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false))
    			{
                    m_Chart.OnChartMessage(MessageSeverity.Warning, MessageType.DataPointTypeMismatch, this, Localization.GetString("incorrectCompactPointType"), "", false, null);
    			}
				return m_cmptArrayLength;
			}
           
            lock (m_lockObject)
            {
                m_bNeedsPreparing = true;
                m_bMinMaxCalculated = false;

                // reallocate bigger array
                if (m_cmptArrayLength + points.Length > m_pointsCompact.Length)
                {
                    // Also 1.5 times the needed size. This overload additionally waits for pending
                    // finalizers before the retry.
                    int newLength = (6 * (m_cmptArrayLength + points.Length)) / 4;
                    SeriesPointCompact3D[] temp = null;

                    try
                    {
                        temp = new SeriesPointCompact3D[newLength];
                    }
                    catch(OutOfMemoryException)
                    {
                        GC.Collect();
                        GC.WaitForPendingFinalizers();
                        try
                        {
                            temp = new SeriesPointCompact3D[newLength];
                        }
                        catch(OutOfMemoryException ex)
                        {
                            if (global::ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false))
                            {
                                m_Chart.OnChartMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, Localization.GetString("compactAllocFail"), ex.StackTrace, false, ex);
                            }
                    	    return m_cmptArrayLength;
                        }
                        
                    }
                    Array.Copy(m_pointsCompact, temp, m_cmptArrayLength);
                    m_pointsCompact = temp;
                }

                Array.Copy(points, 0, m_pointsCompact, m_cmptArrayLength, points.Length);

                m_cmptArrayLength += points.Length;
                m_pointCount = m_cmptArrayLength;
            }

            if (invalidateChart)
			{
				OnPropertyChanged(this, this, 0u, "");
			}
			return m_cmptArrayLength;
		}

		public int AddPoints( SeriesPointCompactColored3D[] points, bool invalidateChart )
		{
			// Same flow again, for the colored compact array.
			if( m_pointsType != PointsType3D.CompactPointsColor )
			{
                if (global::ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false))
    			{
                    m_Chart.OnChartMessage(MessageSeverity.Warning, MessageType.DataPointTypeMismatch, this, Localization.GetString("compactColoredPointsArray"), "", false, null);
    			}
				return m_cmpCrlArrayLength;
			}

            lock (m_lockObject)
            {
                m_bNeedsPreparing = true;
                m_bMinMaxCalculated = false;

                // reallocate bigger array
                if (m_cmpCrlArrayLength + points.Length > m_pointsCompactColored.Length)
                {
                    // Grows to 1.2 times the needed size. Example: with 10 filled entries, adding
                    // 5 needs 15, so newLength = 6 * 15 / 5 = 18.
                    int newLength = (6 * (m_cmpCrlArrayLength + points.Length)) / 5;
                    SeriesPointCompactColored3D[] temp = null;

                    try
                    {
                        temp = new SeriesPointCompactColored3D[newLength];
                    }
                    catch (OutOfMemoryException)
                    {
                        GC.Collect();
                        GC.WaitForPendingFinalizers();
                        try
                        {
                            temp = new SeriesPointCompactColored3D[newLength];
                        }
                        catch (OutOfMemoryException ex)
                        {
                            if (global::ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false))
                            {
                                m_Chart.OnChartMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, Localization.GetString("compactColAllocFail"), ex.StackTrace, false, ex);
                            }
                            return m_cmpCrlArrayLength;
                        }

                    }
                    
                    Array.Copy(m_pointsCompactColored, temp, m_cmpCrlArrayLength);
                    m_pointsCompactColored = temp;
                }

                Array.Copy(points, 0, m_pointsCompactColored, m_cmpCrlArrayLength, points.Length);

                m_cmpCrlArrayLength += points.Length;
                m_pointCount = m_cmpCrlArrayLength;
            }

            if (invalidateChart)
			{
				OnPropertyChanged(this, this, 0u, "");
			}
			return m_cmpCrlArrayLength;
		}
        
        private void setPointsType(PointsType3D value)
        {
            // Only the active type and the count change. The other arrays keep their data and
            // counters, so switching back shows them again.
            m_pointsType = value;
            // A different array means different points on screen, so the screen coordinates used
            // for hit testing must be rebuilt.
            m_recalc = true;
            if (value == PointsType3D.Points)
            {
                m_pointCount = m_ptsArrayLength;
            }
            else if (value == PointsType3D.CompactPoints)
            {
                m_pointCount = m_cmptArrayLength;
            }
            else if (value == PointsType3D.CompactPointsColor)
            {
                m_pointCount = m_cmpCrlArrayLength;
            }
        }
        #endregion
		//	===========================================================================================================================================================================================
        #region manipulating points

        public override void Clear()
		{
            // Empties all three arrays, not only the active one, and resets the tracked point. The
            // notification afterwards frees draw data.
            lock (m_lockObject)
            {
                m_bNeedsPreparing = true;
                m_points = new SeriesPoint3D[0];
                m_pointsCompact = new SeriesPointCompact3D[0];
                m_pointsCompactColored = new SeriesPointCompactColored3D[0];
                m_pointCount = 0;
                m_ptsArrayLength = 0;
                m_cmptArrayLength = 0;
                m_cmpCrlArrayLength = 0;
                m_trackedPointIndex = -1;
                m_recalc = true;
            }
			OnPropertyChanged(this, this, 0u, "");
		}
        #endregion manipulating points
		//	===========================================================================================================================================================================================
        #region internal method

        internal bool DataBreakingIsActive()
        {
            // A missing options object counts as disabled.
            return m_dataBreaking != null && m_dataBreaking.m_bEnabled == true;
        }

        /// <summary>
        /// Example with NaN breaking enabled and points A, NaN, NaN, B: called with index 1, it
        /// reads indices 1 and 2, stops at 3, and returns B with index set to 3. Without active
        /// breaking it returns GetPoint(index) and leaves index unchanged.
        /// </summary>
        internal PointDouble3D GetPointByIdx(ref int index)
        {
            PointDouble3D p = GetPoint(index);
            if (DataBreakingIsActive())
            {
                // Skips every point that marks a break: a NaN coordinate, or any coordinate equal
                // to the break value, depending on m_bValueIsNaN. The caller's index is advanced
                // past them, so it can end at GetPointCount(). At that index GetPoint
                // returns a NaN point.
                while (index < GetPointCount() && ((m_dataBreaking.m_bValueIsNaN && (double.IsNaN(p.X) || double.IsNaN(p.Y) || double.IsNaN(p.Z))) ||
                    (m_dataBreaking.m_bValueIsNaN == false && (p.X == m_dataBreaking.m_dValue || p.Y == m_dataBreaking.m_dValue || p.Z == m_dataBreaking.m_dValue))))
                {
                    p = GetPoint(++index);
                }
            }
            return p;
        }

        /// <summary>
        /// Rebuilds the series GPU buffers from the world-space buffer the view makes from the
        /// active points. Markers are built first, either as a Pixels buffer or as instanced
        /// arrays. The line follows, as one vertex per buffer entry, or as vertex pairs per
        /// unbroken segment when data breaking is active. The work runs under the series lock.
        /// </summary>
        internal void PrepareShapesForDrawing()
        {
            if(m_Chart == null || m_Chart.m_rd == null )
            {
                return;
            }
            if (m_axisX == null || m_axisY == null || m_axisZ == null)
            {
                UpdateAxisReferences();
            }
			// Old buffers are released before the visibility check, so hiding both the line and
			// the points also removes what was drawn before.
			m_Chart.m_rd.FreePointData(ref m_inputPointData);
			global::DrawBuffer.Release(ref m_draw3DLineVerticesBuffer);
			global::DrawBuffer.Release(ref m_draw3DPointInstancedPositionBuffer);
			m_worldMatricesForPointGS = null;
			m_worldMatricesForLineTubes = null;
			m_pointMarkerBoundingBoxes = null;
			// rbmqz records whether the transparency mode is OrderingTriangles.
			rbmqz = m_transparencyRenderMode == TransparencyRenderMode.OrderingTriangles;
			if (!m_bLineVisible && !m_bPointsVisible)
			{
				return;
			}
			// The flag is cleared only after the visibility check, so a fully hidden series keeps
			// asking to be prepared.
			m_bNeedsPreparing = false;
			IRenderingEngine rd = m_Chart.m_rd;
            Views.View3D.View3D vw = m_Parent as Views.View3D.View3D;
            bool isData = DataBreakingIsActive();
            
			// copying and converting the pointlist to 3D world coordinates in one Lock statement. User may change the 
			// data while processing, thus using the lock statement
            lock (m_lockObject)
            {
				// Each buffer entry carries world coordinates plus Index, the position of its
				// source point in the active data array. Every later lookup of colors and sizes
				// goes through that Index.
				m_closePointBufferForGetClosest = vw.PointLineSeries3dToClosestPointBuffer(this);

				// there is no support for rendering the line or points if there are not enough points in the buffer
                if (m_closePointBufferForGetClosest == null || m_closePointBufferForGetClosest.Length < 1)
				{
					// An empty buffer leaves the series with no buffers at all, while
					// m_bNeedsPreparing is already cleared.
					return;
				}
                int pointsBufferLength = m_closePointBufferForGetClosest.Length;

                if (m_bPointsVisible && m_pointStyle != null )
                {
                    // Per-point sizes exist only on SeriesPoint3D, so instanced sizes are limited
                    // to the Points type.
                    bool instancedRendering = m_bIndividualPointSizes && m_pointsType == PointsType3D.Points;
                    bool customColors = m_bIndividualPointColors && (m_pointsType != PointsType3D.CompactPoints);

                    // Example: if the buffer holds five entries and the last equals the first,
                    // length becomes 4, so no marker is drawn twice. A single-entry buffer is
                    // never trimmed.
                    int length = pointsBufferLength;
                    // if the line is closed, don't add the last point, because it is the same as the first one
                    if (length > 1 && m_closePointBufferForGetClosest[0].X == m_closePointBufferForGetClosest[pointsBufferLength - 1].X
                        && m_closePointBufferForGetClosest[0].Y == m_closePointBufferForGetClosest[pointsBufferLength - 1].Y
                        && m_closePointBufferForGetClosest[0].Z == m_closePointBufferForGetClosest[pointsBufferLength - 1].Z)
                    {
                        --length;
                    }

                    // Pixel markers are registered from the world buffer directly, with either the
                    // per-entry colors or the material diffuse color for all of them.
                    if (m_pointOptimization == PointsRenderOptimization3D.Pixels) // GS
                    {
                        if (customColors)
                        {
                            CreateMaterialColorArrayFromPoints();
						    // The color array covers the whole buffer, while length limits how
						    // many entries are registered.
						    m_draw3DPointInstancedPositionBuffer = rd.RegisterDataToGPU_PointLine3D(m_closePointBufferForGetClosest, m_ptsColorForLineDrawing, length);
                        }
                        else
                        {
							m_draw3DPointInstancedPositionBuffer = rd.RegisterDataToGPU_PointLine3D(m_closePointBufferForGetClosest,
                                                                          m_material.m_material.m_diffuseColor, length);
                        }
                    }
                    else // not GS, but instancing
                    {
                        // The instanced path always fills positions. It fills colors only with
                        // custom colors, and sizes only with individual sizes, as two-component
                        // multipliers for 2D shapes and three-component ones for 3D shapes.
                        Vector3[] pointInstancedPositionBuffer = new Vector3[length];
                        int[] colorInstancedPointBuffer = null;
                        Vector2[] instancedPointSizeMultiplierBufferSingle = null;

                        if (customColors)
                        {
                            colorInstancedPointBuffer = new int[length];
                        }
                        Vector3[] instancedPointSizeMultiplierBufferXYZ = null;
                        if (instancedRendering)
                        {
                            if( m_pointStyle.m_shapeType== ShapeType.Shape2D )
                            {
                                instancedPointSizeMultiplierBufferSingle = new Vector2[length];
                            }
                            else
                            {
                                instancedPointSizeMultiplierBufferXYZ = new Vector3[length];
                            }
                        }
                        m_anyAlphas = false;

                        for (int i = 0; i < length; ++i)
                        {
                            if (customColors)
                            {
                                // Colors are looked up through each entry's Index. An Index
                                // outside the data array leaves that color at 0.
                                if (m_pointsType == PointsType3D.Points &&
                                    m_points != null &&
                                    m_closePointBufferForGetClosest[i].Index < m_points.Length)
                                {
                                    colorInstancedPointBuffer[i] = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToInt(m_points[m_closePointBufferForGetClosest[i].Index].Color);
                                }
                                else if (m_pointsType == PointsType3D.CompactPointsColor &&
                                    m_pointsCompactColored != null &&
                                    m_closePointBufferForGetClosest[i].Index < m_pointsCompactColored.Length)
                                {
                                    colorInstancedPointBuffer[i] = m_pointsCompactColored[m_closePointBufferForGetClosest[i].Index].Color;
                                }
                            }
                            // Sizes come from the data point's SizeFactor, repeated on each axis.
                            // An out-of-range Index leaves a zero multiplier.
                            if (instancedRendering &&
                                m_points != null &&
                                m_closePointBufferForGetClosest[i].Index < m_points.Length)
                            {
                                if (m_pointStyle.m_shapeType == ShapeType.Shape3D)
                                {
                                    instancedPointSizeMultiplierBufferXYZ[i] = new Vector3(
                                        m_points[m_closePointBufferForGetClosest[i].Index].SizeFactor,
                                        m_points[m_closePointBufferForGetClosest[i].Index].SizeFactor,
                                        m_points[m_closePointBufferForGetClosest[i].Index].SizeFactor
                                    );
                                }
                                else
                                {
                                    instancedPointSizeMultiplierBufferSingle[i] = new Vector2(
                                        m_points[m_closePointBufferForGetClosest[i].Index].SizeFactor,
                                        m_points[m_closePointBufferForGetClosest[i].Index].SizeFactor
                                    );
                                }
                            }

                            pointInstancedPositionBuffer[i].X = m_closePointBufferForGetClosest[i].X;
                            pointInstancedPositionBuffer[i].Y = m_closePointBufferForGetClosest[i].Y;
                            pointInstancedPositionBuffer[i].Z = m_closePointBufferForGetClosest[i].Z;

                            // Example: a color of 0x80FF0000 has alpha byte 0x80, so the masked
                            // value differs from 0xFF000000 and m_anyAlphas becomes true.
                            if (colorInstancedPointBuffer != null)
                            {
                                // Find out if the customcolor has transparency
                                m_anyAlphas |= (colorInstancedPointBuffer[i] & 0xFF000000L) != 0xFF000000L;
                            }

                        }
                        // The constant buffer starts from the point style. 3D shapes also get the
                        // material diffuse color, and bitmap 2D shapes get a prepared transparency
                        // handle.
                        ShaderParameters cbData = ChartHelpers.GetStatePoint3D(m_pointStyle);
                        if (m_pointStyle.m_shapeType == ShapeType.Shape3D)
                        {
                            cbData.color1 = m_material.m_material.m_diffuseColor.ToVector3();
                        }
                        else if (m_pointStyle.m_shape2D != null && m_pointStyle.m_shape2D.m_enumShape == Shape.Bitmap)
                        {
                            // The handle is also stored on the shape, so that FreeDrawData can
                            // hand it to UnPreparePoint2DBitmapTransparency later.
                            cbData.imgTransparency = rd.preparePoint2DBitmapTransparency(m_pointStyle.m_shape2D.m_bitmap, m_pointStyle.m_shape2D.m_iBitmapAlphaLevel);
                            m_pointStyle.m_shape2D.rd_internal_prepared = cbData.imgTransparency;
                        }
                        rd.RegisterDataToGPU_PointLine3D(ref m_draw3DPointInstancedPositionBuffer,
                            pointInstancedPositionBuffer, colorInstancedPointBuffer, instancedPointSizeMultiplierBufferSingle, instancedPointSizeMultiplierBufferXYZ,
                            cbData,
                            m_bUseGSForPixelRendering);

                    }
                    // Marker boxes serve only ray picking, so they are built when user interaction
                    // is on and markers are 3D shapes. 2D markers are picked by screen rectangles
                    // instead.
                    if (m_bUserInteraction && m_pointStyle.m_shapeType == ShapeType.Shape3D)
                    {
                        Build_PointMarkerBoundingBoxes(length);
                    }
                }


                // A line needs at least two buffer entries.
                if (m_bLineVisible && pointsBufferLength > 1)
                {
                    // The width and optimization are saved so the feature level 9 change below can
                    // be undone after registration.
                    float oldWidth = (float)m_lineStyle.m_dWidth;
                    LineOptimization oldLineOptimization = m_lineStyle.m_enumLineOptimization;
                    bool patchForPipes = false;
                    // special case for feature level 9 workaround where width of the line is incorrectly calculated in viewspace.
                    if (rd.getFeatureLevel() == 9 && m_Chart.m_bPatchFor93 && m_lineStyle.m_enumLineOptimization == LineOptimization.Hairline)
                    {
                        // The width is negated only for a hairline on feature level 9 with the
                        // chart's patch flag set. It is restored after the vertex buffer is
                        // registered.
                        patchForPipes = true;
                        m_lineStyle.m_dWidth = -m_lineStyle.m_dWidth;
                    }

                    // Non-hairline solid lines get a tube model plus one translation matrix per
                    // buffer entry.
                    if (m_lineStyle.m_enumLineOptimization != LineOptimization.Hairline && m_lineStyle.m_enumPattern == LinePattern.Solid)
                    {
                        global::DrawBuffer.Release(ref m_lineTubeModel);
                        // Example: width 0.1 gives 2, which is raised to the minimum of 3; width
                        // 1.5 gives 30 subdivisions in both directions.
                        int tessellationMultiplier = (int)(20f * oldWidth);
                        if(tessellationMultiplier<3)
                        {
                            tessellationMultiplier = 3;
                        }
                        m_lineTubeModel = rd.CreateTubeModel(oldWidth, tessellationMultiplier, tessellationMultiplier);
                        rd.PrepareConstantsForDX(m_lineTubeModel, m_lineStyle.m_color);
                        // The matrix array is reused when it is already long enough, so it can
                        // hold more matrices than there are entries.
                        if (m_worldMatricesForLineTubes == null || m_worldMatricesForLineTubes.Length < pointsBufferLength)
                        {
                            m_worldMatricesForLineTubes = new Matrix[pointsBufferLength];
                        }
                        for (int i = 0; i < pointsBufferLength; ++i)
                        {
                            m_worldMatricesForLineTubes[i] = Matrix.Translation( m_closePointBufferForGetClosest[i].X, m_closePointBufferForGetClosest[i].Y, m_closePointBufferForGetClosest[i].Z);
                        }
                    }

                    
                    Vector3[] lineVertices = null;
                    // With data breaking, the line is emitted as vertex pairs: one pair per
                    // segment whose endpoints have consecutive data indices, or the last data
                    // point followed by index 0. Example: buffer indices 0, 1, 3, 4 give pairs
                    // (0,1) and (3,4), four vertices, so both arrays shrink from 8 to 4 entries.
                    if(isData)
                    {
                        lineVertices = new Vector3[pointsBufferLength * 2];
                        int vertexCounter = 0;
                        m_ptsColorForLineDrawing = new ColorRD[pointsBufferLength * 2];
                        // In this branch, non-Points types use the material color for every
                        // vertex, CompactPointsColor included.
                        ColorRD matColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_material.DiffuseColor);
                        for (int bufferIndex = 0; bufferIndex < pointsBufferLength-1; ++bufferIndex)
                        {
                            if (m_closePointBufferForGetClosest[bufferIndex].Index == m_closePointBufferForGetClosest[bufferIndex + 1].Index - 1 || m_closePointBufferForGetClosest[bufferIndex].Index == m_pointCount - 1 &&
                                m_closePointBufferForGetClosest[bufferIndex + 1].Index == 0) // break not between 0 and x
                            {
                                lineVertices[vertexCounter].X = m_closePointBufferForGetClosest[bufferIndex].X;
                                lineVertices[vertexCounter].Y = m_closePointBufferForGetClosest[bufferIndex].Y;
                                lineVertices[vertexCounter].Z = m_closePointBufferForGetClosest[bufferIndex].Z;
                                if (m_pointsType == PointsType3D.Points)
                                {
                                    m_ptsColorForLineDrawing[vertexCounter] = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_points[m_closePointBufferForGetClosest[bufferIndex].Index].Color);
                                }
                                else
                                {
                                    m_ptsColorForLineDrawing[vertexCounter] = matColor;
                                }
                                
                                vertexCounter++;
                                lineVertices[vertexCounter].X = m_closePointBufferForGetClosest[bufferIndex + 1].X;
                                lineVertices[vertexCounter].Y = m_closePointBufferForGetClosest[bufferIndex + 1].Y;
                                lineVertices[vertexCounter].Z = m_closePointBufferForGetClosest[bufferIndex + 1].Z;
                                if (m_pointsType == PointsType3D.Points)
                                {
                                    m_ptsColorForLineDrawing[vertexCounter] = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_points[m_closePointBufferForGetClosest[bufferIndex + 1].Index].Color);
                                }
                                else
                                {
                                    m_ptsColorForLineDrawing[vertexCounter] = matColor;
                                }
                                vertexCounter++;
                            }
                        }
                        if (lineVertices.Length != vertexCounter)
                        {
                            Array.Resize(ref lineVertices, vertexCounter);
                            Array.Resize(ref m_ptsColorForLineDrawing, vertexCounter);
                        }
                    }
                    else
                    {
                        // Without breaking, each buffer entry becomes one vertex. Its color comes
                        // from the data point, the colored compact value or the material color.
                        lineVertices = new Vector3[pointsBufferLength];
                        m_ptsColorForLineDrawing = new ColorRD[pointsBufferLength];
                        ColorRD matColor = m_material.m_material.m_diffuseColor;
                        for (int bufferIndex = 0; bufferIndex < pointsBufferLength; ++bufferIndex)
                        {
                            lineVertices[bufferIndex].X = m_closePointBufferForGetClosest[bufferIndex].X;
                            lineVertices[bufferIndex].Y = m_closePointBufferForGetClosest[bufferIndex].Y;
                            lineVertices[bufferIndex].Z = m_closePointBufferForGetClosest[bufferIndex].Z;
                            if (m_pointsType == PointsType3D.Points)
                            {
                                m_ptsColorForLineDrawing[bufferIndex] = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_points[m_closePointBufferForGetClosest[bufferIndex].Index].Color);
                            }
                            else
                            {
                                if (m_pointsType == PointsType3D.CompactPointsColor)
                                {
                                    m_ptsColorForLineDrawing[bufferIndex] = ColorRD.FromArgb(m_pointsCompactColored[m_closePointBufferForGetClosest[bufferIndex].Index].Color);
                                }
                                else
                                {
                                    m_ptsColorForLineDrawing[bufferIndex] = matColor;
                                }
                            }
                        }
                    }
                    // Both overloads receive the same geometry and the isData flag. They differ
                    // only in taking per-vertex colors or a single line color.
                    if (m_bMultiColorLine)
                    {
                        m_draw3DLineVerticesBuffer = rd.RegisterVerticesToGPU_Line3D(lineVertices, isData,  
                            (float)m_lineStyle.m_dWidth, (LineOptimizationRD)m_lineStyle.m_enumLineOptimization, (LinePatternRD)m_lineStyle.m_enumPattern, m_lineStyle.m_iPatternScale, (LineAntiAliasingRD)m_lineStyle.m_enumAntiAliasing, m_ptsColorForLineDrawing, m_lineStyle.rd_internal_prepared);
                    }
				    else
				    {
                        m_draw3DLineVerticesBuffer = rd.RegisterVerticesToGPU_Line3D(lineVertices, isData,
                            (float)m_lineStyle.m_dWidth, (LineOptimizationRD)m_lineStyle.m_enumLineOptimization, (LinePatternRD)m_lineStyle.m_enumPattern, m_lineStyle.m_iPatternScale, (LineAntiAliasingRD)m_lineStyle.m_enumAntiAliasing, m_lineStyle.m_color, m_lineStyle.rd_internal_prepared);
				    }
                    // Restores the width negated for the feature level 9 case.
                    if(patchForPipes==true)
                    {
                        m_lineStyle.m_dWidth = oldWidth;
                        m_lineStyle.m_enumLineOptimization = oldLineOptimization;
                    }
                }
            } // end lock
        }

        /// <summary>
        /// Builds one axis-aligned box per marker: half the point style size on each side, scaled
        /// by the size factor and moved to the world buffer entry. Example: size 2 by 2 by 2,
        /// factor 1, entry at (5, 0, 0) gives minimum (4, -1, -1) and maximum (6, 1, 1). The size
        /// factor is read from m_points at the same position i as the buffer entry.
        /// </summary>
        private void Build_PointMarkerBoundingBoxes( int ptsArrayLength )
        {
            // Without a buffer or size data there are no boxes, so marker picking in
            // IsPositionOver tries to build them again.
            if ( m_closePointBufferForGetClosest == null || m_pointStyle == null || m_pointStyle.m_size == null )
            {
                m_pointMarkerBoundingBoxes = null;
                return;
            }
            m_pointMarkerBoundingBoxes = new BoundingBox[ptsArrayLength];
            Vector3 minPoint, maxPoint;
            float pointSizeFactor = 1f;
            for (int i = 0; i < ptsArrayLength; ++i )
            {
                minPoint.X = (float)(-m_pointStyle.m_size.m_dWidth / 2);
                minPoint.Y = (float)(-m_pointStyle.m_size.m_dHeight / 2);
                minPoint.Z = (float)(-m_pointStyle.m_size.m_dDepth / 2);
                maxPoint.X = (float)(m_pointStyle.m_size.m_dWidth / 2);
                maxPoint.Y = (float)(m_pointStyle.m_size.m_dHeight / 2);
                maxPoint.Z = (float)(m_pointStyle.m_size.m_dDepth / 2);

                Vector3 offset = new Vector3((float)m_closePointBufferForGetClosest[i].X, m_closePointBufferForGetClosest[i].Y, m_closePointBufferForGetClosest[i].Z);
                if (m_bIndividualPointSizes && m_pointsType == PointsType3D.Points && m_points != null && i < m_points.Length)
                {
                    pointSizeFactor = m_points[i].SizeFactor;
                }
                Matrix constructedMatrix = Matrix.Scaling(pointSizeFactor) * Matrix.Translation(offset);
                m_pointMarkerBoundingBoxes[i].Maximum = Vector3.TransformCoordinate(maxPoint, constructedMatrix);
                m_pointMarkerBoundingBoxes[i].Minimum = Vector3.TransformCoordinate(minPoint, constructedMatrix);
            }
        }

        /// <summary>
        /// Disposes each non-null entry and nulls its slot; the array itself stays in place.
        /// </summary>
        private void FreeUnmanagedColorCbBuffers()
        {
            if (m_cbBuffersPointGS != null)
            {
                for (int i = m_cbBuffersPointGS.Length, arrayIndex = 0; arrayIndex < i; ++arrayIndex)
                {
                    if (m_cbBuffersPointGS[arrayIndex] != null)
                    {
                        global::ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(m_cbBuffersPointGS[arrayIndex] as IDisposable);
                        m_cbBuffersPointGS[arrayIndex] = null;
                    }
                }
            }
        }

        /// <summary>
        /// Extends the base reset with three buffers this series holds. FreeDrawData calls it, and
        /// the LineStyle setter also calls it directly.
        /// </summary>
        internal override void ResetRenderState()
        {
            base.ResetRenderState();
            global::DrawBuffer.Release(ref m_boxOutlineBuffer);
            global::DrawBuffer.Release(ref m_boxScalingBuffer);
            global::DrawBuffer.Release(ref m_textBuffer);
        }



        /// <summary>
        /// Releases everything PrepareShapesForDrawing and bitmap preparation produced. It then
        /// marks the series for re-preparation, range recalculation and screen coordinate
        /// recalculation, so that the next render and the next hit test rebuild from current data.
        /// </summary>
        internal override void FreeDrawData()
		{
            // unmanaged GS shader data
			global::ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(m_inputPointData as IDisposable);
			m_inputPointData = null;

            global::ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(m_lineTubeModel as IDisposable);
            m_lineTubeModel = null;

			global::DrawBuffer.Release(ref m_draw3DLineVerticesBuffer);
			global::DrawBuffer.Release(ref m_draw3DPointInstancedPositionBuffer);
			global::DrawBuffer.Release(ref m_draw3DPointVerticesBuffer);

            // the prepared bitmap texture is returned to the texture pool
            if (m_pointStyle != null && m_pointStyle.m_shape2D != null && m_pointStyle.m_shape2D.rd_internal_prepared >= 0)
            {
                // Only a handle of zero or more is handed back, passed by reference.
                ChartHelpers.UnPreparePoint2DBitmapTransparency(m_Chart, ref m_pointStyle.m_shape2D.rd_internal_prepared);
			}

            // These flags make the next render call PrepareShapesForDrawing and recompute min and
            // max.
            m_bNeedsPreparing = true;
            m_bMinMaxCalculated = false;

            m_ptsColorForLineDrawing = null;

            this.ResetRenderState();
            m_recalc = true;
			FreeUnmanagedColorCbBuffers();
       	}

        /// <summary>
        /// When the owner disposed this series, the node is cast to this type and removed from the
        /// view's list of point-line series.
        /// </summary>
        internal override void rbriy(ChartNode node)
        {
            if (m_bIsDisposedByOwner && m_Parent != null && m_Parent.Chart != null && m_Parent.Chart.m_view3D.m_listPointLineSeries3D != null)
            {
                m_Parent.Chart.m_view3D.m_listPointLineSeries3D.Remove((PointLineSeries3D)node);
            }
        }

        /// <summary>
        /// Owned sub-objects are disposed only when disposing is true, but their references are
        /// dropped in both cases before the base class runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_inputPointData != null)
                {
                    global::ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(m_inputPointData as IDisposable);
                    m_inputPointData = null;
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
                // Runs after the point style's own Dispose, on the same style object, whose 2D
                // shape is then disposed and detached.
                if (m_pointStyle != null && m_pointStyle.m_shape2D != null)
                {
                    m_pointStyle.m_shape2D.Dispose();
                    m_pointStyle.m_shape2D = null;
                }
                if (m_dataBreaking != null)
                {
                    m_dataBreaking.Dispose();
                }
                FreeUnmanagedColorCbBuffers();
            }
            m_lineStyle = null;
            m_pointStyle = null;
            m_title = null;
            m_inputPointData = null;
            m_dataBreaking = null;
            base.Dispose(disposing);
        }

		
		/// <summary>
		/// OnMouseDown/OnMouseUp and pan/rotate
		/// </summary>
		internal override bool InteractiveObjectStateChanged( UserInteractiveDeviceEventArgs p, UserInteractiveDeviceEventType eventType, Ray p_pointingRay, global::ElvaRo.Common.InternalEnums.PositionOverStatus hitInfo )
		{
			// Adds nothing to the base handling.
			return base.InteractiveObjectStateChanged(p, eventType, p_pointingRay, hitInfo);
		}

		/// <summary>
		///  For HitTest performance postponing it's better to test pointwise
		/// </summary>
		/// <param name="x">Screen coord</param>
		/// <param name="y">Screen coord</param>
		public bool IsPositionOver( int x, int y, out int index, out bool overLine, out bool overPoint, bool useDIP = false )
		{
			// The outputs start as no hit, so every return path leaves them defined.
			overLine = false;
			overPoint = false;
			index = -1;
			if( m_Chart == null || m_Chart.rbiwc == null )
			{
				return false;
			}
			if( useDIP == true )
			{
			    // With useDIP, x and y are converted in place by ConvertIntPairToPx before the
			    // pick ray is built, so the inner test also sees the converted values.
			    UserInteractiveObject.ConvertIntPairToPx(ref x,ref y);
			}
			Ray r = m_Chart.rbiwc.CreatePickRay(new Vector2(x, y));
			float f;
			// The inner test returns false while user interaction is off, so the flag is switched
			// on for this call and restored afterwards.
			bool oldvalue = this.m_bUserInteraction;
			this.m_bUserInteraction = true;
			bool result = this.IsPositionOver(x, y, r, out f, false);
			this.m_bUserInteraction = oldvalue;
			if ( result == true )
			{
				index = m_lastDataCursorHitTestIndex;
                // A line hit wins. overPoint stays false even with a marker under the cursor,
                // because the inner test returns before testing points.
                if (m_isLastDataCursorHitOverLine)
				{
					overLine = true;
					return result;
				}
                else if (m_isLastDataCursorHitOverPoint)
				{
					overPoint = true;
				}
			}
			return result;
		}
		
		/// <summary>
		/// Tests the line first, and tests points only when no segment was hit. Results go to
		/// m_lastDataCursorHitTestIndex and the two hit flags. distanceFromScreenPoint is the world
		/// distance from the ray origin to the hit, or float.MaxValue on a miss.
		/// </summary>
		internal override bool IsPositionOver( int x, int y, Ray pRay, out float distanceFromScreenPoint, bool usePointScale = false )
		{
            if (m_bUserInteraction==false)
            {
                distanceFromScreenPoint = float.MaxValue;
                return false;
            }


            if (m_axisX == null || m_axisY == null || m_axisZ == null)
            {
                UpdateAxisReferences();
            }
			distanceFromScreenPoint = float.MaxValue;
			float minDistanceToRay = float.MaxValue;
			
            m_isLastDataCursorHitOverPoint = false;
            m_isLastDataCursorHitOverLine = false;
            List<NearestPointStruct> pointList = new List<NearestPointStruct>();
            // The line is tested only when a line vertex buffer exists, which
            // PrepareShapesForDrawing creates for a visible line.
            if (m_draw3DLineVerticesBuffer != null)
            {
                #region line
                Vector3 point1, point2;
                PointFloat3DWithIndex[] closestPntBffrFrGtClsPnt = null;
                // Falls back to asking the view for a fresh buffer when none was prepared.
                if (m_closePointBufferForGetClosest != null)
                {
                    closestPntBffrFrGtClsPnt = m_closePointBufferForGetClosest;
                }
                else
                {
                    closestPntBffrFrGtClsPnt = m_Chart.m_view3D.PointLineSeries3dToClosestPointBuffer(this);
                }
                if (closestPntBffrFrGtClsPnt != null)
                {
                    float tmpLineDistance = float.MaxValue;

                    // Each pair of neighbouring buffer entries forms a segment, including pairs
                    // that span a data break.
                    for (int i = 0; i < closestPntBffrFrGtClsPnt.Length - 1; ++i)
                    {
                        point1 = new Vector3((float)closestPntBffrFrGtClsPnt[i].X, (float)closestPntBffrFrGtClsPnt[i].Y, (float)closestPntBffrFrGtClsPnt[i].Z);
                        point2 = new Vector3((float)closestPntBffrFrGtClsPnt[i+1].X, (float)closestPntBffrFrGtClsPnt[i+1].Y, (float)closestPntBffrFrGtClsPnt[i + 1].Z);
                        float distance = float.NaN;
                        Vector3 pointright = new Vector3();
                        // A hit is recorded only when it is closer than the best so far, so each
                        // added entry is nearer than the previous one.
                        if (intersectsRayLine(point1, point2, pRay.Position, x, y, out distance, out pointright, usePointScale) && distance < tmpLineDistance)
                        {
                            tmpLineDistance = distance;
                            NearestPointStruct np = new NearestPointStruct();
                            np.index = closestPntBffrFrGtClsPnt[i].Index;
                            np.distance = distance;
                            np.p1 = pointright;
                            np.p2 = pRay.Position;
                            pointList.Add(np);
                            minDistanceToRay = distance;
                        }
                    }
                }
                #endregion line
            }

            if (pointList.Count > 0)
            {
                // The comparator orders by squared distance between hit point and ray origin, the
                // same measure as distance, so entry 0 is the nearest hit. Its index is the data
                // index of the segment's start point.
                pointList.Sort(compareLineNearestCoordinate);
                distanceFromScreenPoint = pointList[0].distance;
                m_lastDataCursorHitTestIndex = pointList[0].index;
                m_isLastDataCursorHitOverLine = true;
                return true;
            }

            #region points
            minDistanceToRay = float.MaxValue;
			if( m_bPointsVisible )
			{
                if (m_pointStyle.m_shapeType == ShapeType.Shape3D)
                {
                    // Boxes are built here when PrepareShapesForDrawing did not build them, for
                    // example because user interaction was off during preparation.
                    if (m_pointMarkerBoundingBoxes == null)
                    {
                        PointFloat3DWithIndex[] closestPntBffrFrGtClsPnt = null;
                        if (m_closePointBufferForGetClosest != null)
                        {
                            closestPntBffrFrGtClsPnt = m_closePointBufferForGetClosest;
                        }
                        else if (m_Chart != null && m_Chart.m_view3D != null)
                        {
                            closestPntBffrFrGtClsPnt = m_Chart.m_view3D.PointLineSeries3dToClosestPointBuffer(this);
                        }
                        if (closestPntBffrFrGtClsPnt != null)
                        {
                            int closestPointLengthdecrement;
                            // For a closed line with at least three points, the last buffer entry
                            // is dropped, matching how marker building skips a repeated first
                            // point.
                            if (this.m_bClosedLine == false || m_pointCount < 3)
                            {
                                closestPointLengthdecrement = 0;
                            }
                            else
                            {
                                closestPointLengthdecrement = 1;//decrement the last point;
                            }

                            Build_PointMarkerBoundingBoxes(closestPntBffrFrGtClsPnt.Length - closestPointLengthdecrement);

                        }
                    }
                    if (m_pointMarkerBoundingBoxes != null)
                    {
                        Vector3 HitPointOnaPointMarkerMesh;
                        // Every box is tested, and the one whose hit point is closest to the ray
                        // origin wins. The stored index is the box position in the array.
                        for (int i = m_pointMarkerBoundingBoxes.Length, boxIndex = 0; boxIndex < i; ++boxIndex)
                        {
                            if (pRay.Intersects(ref m_pointMarkerBoundingBoxes[boxIndex], out HitPointOnaPointMarkerMesh))
                            {
                                float tmpDistance = Vector3.Distance(pRay.Position, HitPointOnaPointMarkerMesh);
                                if (tmpDistance < minDistanceToRay)
                                {
                                    minDistanceToRay = tmpDistance; //can get closer spheres on the same ray
                                    m_lastDataCursorHitTestIndex = boxIndex;
                                    m_isLastDataCursorHitOverPoint = true;
                                }
                            }
                        }
                    }
                }
                else
                { // Shape2D. 

                    // make sure the array is up to date
                    prepare2DPointsForHitTest();
                    // A 2D marker is hit when the cursor lies inside its pixel rectangle, centred
                    // on its screen coordinate. Example: an 8 by 8 marker at (100, 50) is hit for
                    // x from 96 to 104 and y from 46 to 54.
                    float pointSizeX = (float)m_pointStyle.m_shape2D.m_dWidth;
                    float pointSizeY = (float)m_pointStyle.m_shape2D.m_dHeight;
            		bool individualSizes = m_bIndividualPointSizes && m_pointsType == PointsType3D.Points;
                    // The list is sorted nearest to the camera first, so the first rectangle
                    // containing the cursor is the front-most marker, and the loop stops there.
                    for (int i = 0; i < m_arrayScreenCoordinateValuesWithIndexes.Count; ++i)
                    {
						// Individual sizes scale the rectangle by the point's SizeFactor, looked
						// up by data index.
						if (individualSizes)
						{
							pointSizeX = (float)m_pointStyle.m_shape2D.m_dWidth * m_points[m_arrayScreenCoordinateValuesWithIndexes[i].dataIdx].SizeFactor;
							pointSizeY = (float)m_pointStyle.m_shape2D.m_dHeight * m_points[m_arrayScreenCoordinateValuesWithIndexes[i].dataIdx].SizeFactor ;
						}

						float x1 = m_arrayScreenCoordinateValuesWithIndexes[i].coordXY.X - (pointSizeX / 2.0f);
                        float y1 = m_arrayScreenCoordinateValuesWithIndexes[i].coordXY.Y - (pointSizeY / 2.0f);
						if (x1 <= x && x <= x1 + pointSizeX &&
							y1 <= y && y <= y1 + pointSizeY)
				        {
							// determine hit point in world coords and the distance to ray origin
							PointDouble3D pt = m_Chart.m_view3D.ConvertSeriesValueTo3DWorldCoord(this, m_arrayScreenCoordinateValuesWithIndexes[i].xyz.X,
																								   m_arrayScreenCoordinateValuesWithIndexes[i].xyz.Y,
																								   m_arrayScreenCoordinateValuesWithIndexes[i].xyz.Z);
					        // The distance is measured to the marker's world position, the same
					        // measure the line and 3D marker tests return.
					        minDistanceToRay = Vector3.Distance(pRay.Position, new Vector3((float)pt.X, (float)pt.Y, (float)pt.Z));
					        m_lastDataCursorHitTestIndex = m_arrayScreenCoordinateValuesWithIndexes[i].dataIdx;
					        m_isLastDataCursorHitOverPoint = true;
					        break;
				        }
				    }
                }
            }
            #endregion points
            // Any marker hit has lowered the distance below float.MaxValue.
            if (minDistanceToRay < float.MaxValue)
            {
                distanceFromScreenPoint = minDistanceToRay;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Rebuilds the camera-sorted point list and its screen pixels only when m_recalc is set,
        /// and clears the flag, so repeated hit tests between data changes reuse the result.
        /// </summary>
        private void prepare2DPointsForHitTest()
        {
            if (m_recalc)
            {
                m_recalc = false;
                ArrangePiPoints(m_Chart.m_view3D);
                PointInt[] screenCoords = m_Chart.m_view3D.PointLineSeries3dToClosestPointBufferIntegers(this, m_arrayScreenCoordinateValuesWithIndexes);
                if (screenCoords != null)
                {
                    // Each iteration writes only its own list slot, pairing screenCoords[i] with
                    // list entry i, so the parallel loop shares no written state.
                    Parallel.For(0, screenCoords.Length, i =>
                            {
                                NearestPointStructMod hitP = m_arrayScreenCoordinateValuesWithIndexes[i];
                                double tXval = hitP.xyz.X;
                                double tYval = hitP.xyz.Y;
                                double tZval = hitP.xyz.Z;
                                bool valid = true;
                                // With clipping on, points outside any primary axis range keep the
                                // sentinel pixel set by the NearestPointStructMod constructors,
                                // far outside the screen, so rectangle tests in the visible area
                                // do not match them.
                                if (m_Chart.m_view3D.m_bClipDrawingOnAxesRange)
                                {
                                    if (tXval < m_Chart.m_view3D.m_XAxisPrimary3D.m_dMinimum || tXval > m_Chart.m_view3D.m_XAxisPrimary3D.m_dMaximum ||
                                    tYval < m_Chart.m_view3D.m_YAxisPrimary3D.m_dMinimum || tYval > m_Chart.m_view3D.m_YAxisPrimary3D.m_dMaximum ||
                                    tZval < m_Chart.m_view3D.m_ZAxisPrimary3D.m_dMinimum || tZval > m_Chart.m_view3D.m_ZAxisPrimary3D.m_dMaximum)
                                    {
                                        valid = false;
                                    }
                                }
                                if (valid)
                                {
                                    hitP.coordXY.X = screenCoords[i].X;
                                    hitP.coordXY.Y = screenCoords[i].Y;
                                    m_arrayScreenCoordinateValuesWithIndexes[i] = hitP;
                                }
                            }
                            );
                }
            }
        }
		/// <summary>
		/// Given two points in 3D space, returns true if the screen point lies within the line width
		/// from the screen projection of the line segment between the points
		/// </summary>
		private bool intersectsRayLine( Vector3 p1, Vector3 p2, Vector3 rayPosition, float screenX, float screenY, out float distance, out Vector3 pointOnLine, bool usePointScale = false)
		{
			// The hit test works in screen space. Both endpoints are projected, and the cursor's
			// distance to the projected segment is compared with half the hit band. The ratio
			// along the segment is then applied to the world endpoints to get the 3D hit point,
			// whose distance to the ray origin is returned.
			distance = float.NaN;
			pointOnLine = new Vector3();

			Vector2 drawRes1 = m_Chart.m_view3D.ConvertWorldCoordToScreenCoord(p1, usePointScale);
			Vector2 drawRes2 = m_Chart.m_view3D.ConvertWorldCoordToScreenCoord(p2, usePointScale);
			PointFloat linePnt1 = new PointFloat(drawRes1.X, drawRes1.Y);
			PointFloat linePnt2 = new PointFloat(drawRes2.X, drawRes2.Y);
			PointFloat queryline = new PointFloat(screenX, screenY);
			// find the closest point on the line segment
			// IMPORTANT!!! NearestX is distance ratio!
			PointFloat worldHit;
			float nearestX;
			float underline = MathRoutines.PointDistanceFromLine(linePnt1, linePnt2, queryline, out worldHit, out nearestX);
			// Example: a non-hairline line of width 2 gets a band of 20 pixels, so the cursor must
			// be within 10 pixels of it; a hairline needs to be within half a pixel. Without a
			// render engine, the plain width is used.
			float lineThickness = (float)this.m_lineStyle.m_dWidth;
			// A hairline (one pixel wide) line has a 1 pixel hit band. Otherwise it is ten times the
			// line width.
			if (this.m_lineStyle.m_enumLineOptimization == LineOptimization.Hairline)
			{
				lineThickness = 1.0f;
			}
			else if (m_Chart != null && m_Chart.m_rd != null)
			{
				lineThickness = lineThickness * 10f;
			}
			PointFloat pointInLine;
			// A NaN distance, or a ratio that SolvePointBetweenPoints rejects, means no hit.
			if (!float.IsNaN(underline) && underline <= lineThickness / 2 && ChartTools.SolvePointBetweenPoints(linePnt1, linePnt2, nearestX, out pointInLine) == true)
			{
				PointFloatXYZ LinePointWorld3dCoords = new PointFloatXYZ(null, p1.X, p1.Y, p1.Z);
				PointFloatXYZ LinePointWorld3dCoords2 = new PointFloatXYZ(null, p2.X, p2.Y, p2.Z);
				PointFloatXYZ linePointWorldHit3d = ChartTools.SolvePointBetweenPoints(LinePointWorld3dCoords, LinePointWorld3dCoords2, nearestX);
				pointOnLine = new Vector3((float)linePointWorldHit3d.X, (float)linePointWorldHit3d.Y, (float)linePointWorldHit3d.Z);
            
                distance = Vector3.Distance(pointOnLine, rayPosition);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Orders line candidates by the squared distance from the hit point to the ray origin,
		/// nearest first.
		/// </summary>
		private int compareLineNearestCoordinate(NearestPointStruct o1, NearestPointStruct o2)
		{
			float d1 = Vector3.DistanceSquared(o1.p1, o1.p2);
			float d2 = Vector3.DistanceSquared(o2.p1, o2.p2);

			if (d1 < d2)
				return -1;
			else
			{
				if (d1 == d2)
					return 0;
				else
					return 1;
			}
		}
		/// <summary>
		/// p1 is the hit point on the line in world coordinates and p2 the ray origin; index is the
		/// data index of the segment start.
		/// </summary>
		private struct NearestPointStruct
		{
			public int index;
			public float distance;
			[NonSerialized]
			public Vector3 p1;
			[NonSerialized]
			public Vector3 p2;
		};

		// Variables needed for GetClosestPoint
		internal struct NearestPointStructMod
		{
			/// <summary>
			/// xyz holds series data values, not world coordinates. coordXY holds the screen pixel,
			/// set to a sentinel far outside any screen until prepare2DPointsForHitTest fills it
			/// in. dataIdx points back into the active data array.
			/// </summary>
			public PointDouble3D xyz;
			public PointInt coordXY;
			public int dataIdx;

			public NearestPointStructMod(SeriesPoint3D pt, int index)
			{
				xyz = new PointDouble3D(pt.X, pt.Y, pt.Z);
				coordXY = new PointInt(Int32.MinValue + 1, Int32.MinValue + 1);
				dataIdx = index;
			}

			/// <summary>
			/// Equality compares only the data values, so two different data indices at the same
			/// position are equal. compareDistanceToCamera relies on this to return 0 early.
			/// </summary>
			public static bool operator ==(NearestPointStructMod p1, NearestPointStructMod p2)
			{
				if (p1.xyz.X == p2.xyz.X && p1.xyz.Y == p2.xyz.Y && p1.xyz.Z == p2.xyz.Z)
					return true;

				return false;
			}

			/// <summary>
			/// The exact opposite of ==, so equal values give false.
			/// </summary>
			public static bool operator !=(NearestPointStructMod p1, NearestPointStructMod p2)
			{
				if (p1.xyz.X != p2.xyz.X || p1.xyz.Y != p2.xyz.Y || p1.xyz.Z != p2.xyz.Z)
					return true;

				return false;
			}

			public NearestPointStructMod(SeriesPointCompact3D pt, int index)
			{
				xyz = new PointDouble3D((double)pt.X, (double)pt.Y, (double)pt.Z);
				coordXY = new PointInt(Int32.MinValue + 1, Int32.MinValue + 1);
				dataIdx = index;
			}

			public NearestPointStructMod(SeriesPointCompactColored3D pt, int index)
			{
				xyz = new PointDouble3D((double)pt.X, (double)pt.Y, (double)pt.Z);
				coordXY = new PointInt(Int32.MinValue + 1, Int32.MinValue + 1);
				dataIdx = index;
			}
		}

		/// <summary>
		/// Walks the points through GetPointByIdx, so break markers are skipped. It drops points
		/// whose three coordinates all equal double.MinValue, converts the rest to world
		/// coordinates with the series axes, and appends them to arr in data order.
		/// </summary>
		internal void GetPointsSortedByDepthDirect<T>(ref T arr) where T : IList<Vector3>
		{
			int i = 0;

			while (i < GetPointCount())
			{
				PointDouble3D pt = GetPointByIdx(ref i);
				if (pt.X != double.MinValue || pt.Y != double.MinValue || pt.Z != double.MinValue)
				{
					arr.Add(new Vector3(m_axisX.ValueTo3DWorldCoord(pt.X), m_axisY.ValueTo3DWorldCoord(pt.Y), m_axisZ.ValueTo3DWorldCoord(pt.Z)));
				}
				// The increment comes after GetPointByIdx may have moved i over break points, so
				// the point after the breaks is read next.
				++i;
			}

		}


		/// <summary>
		/// The count of the active array only, not of all three arrays.
		/// </summary>
		internal override int GetPointCount()
		{
			return m_pointCount;
		}

		internal override PointDouble3D GetPoint(int index)
		{
			PointDouble3D pbi = new PointDouble3D(double.NaN, double.NaN, double.NaN); // make it invalid, avoid autostitch adding more nans
			if (((m_pointsType == PointsType3D.Points && m_points != null) ||
				 (m_pointsType == PointsType3D.CompactPoints && m_pointsCompact != null) ||
				 (m_pointsType == PointsType3D.CompactPointsColor && m_pointsCompactColored != null)))
			{
				// Indices at or beyond the filled count return the NaN point, so capacity beyond
				// the count is never read.
				if (index < m_pointCount)
				{
					switch (m_pointsType)
					{
						case PointsType3D.Points:
							pbi.X = m_points[index].X;
							pbi.Y = m_points[index].Y;
							pbi.Z = m_points[index].Z;
							break;
						case PointsType3D.CompactPoints:
							pbi.X = m_pointsCompact[index].X;
							pbi.Y = m_pointsCompact[index].Y;
							pbi.Z = m_pointsCompact[index].Z;
							break;
						case PointsType3D.CompactPointsColor:
							pbi.X = m_pointsCompactColored[index].X;
							pbi.Y = m_pointsCompactColored[index].Y;
							pbi.Z = m_pointsCompactColored[index].Z;
							break;
					}
				}
			}
			return pbi;
		}

		/// <summary>
		/// Collects the series points and sorts them by distance from the camera.
		/// </summary>
		internal void ArrangePiPoints(Views.View3D.View3D view)
		{
            // The camera location is captured first, because the comparator reads the field.
            m_cameraPosition = view.m_camera.cameraLocation;
			if (m_arrayScreenCoordinateValuesWithIndexes == null)
			{
				m_arrayScreenCoordinateValuesWithIndexes = new List<NearestPointStructMod>(m_pointCount);
			}
			else
			{
				m_arrayScreenCoordinateValuesWithIndexes.Clear();
				// Capacity is set to the point count, so the refill allocates at most once.
				m_arrayScreenCoordinateValuesWithIndexes.Capacity = m_pointCount;
			}

			// Every filled point is added, break markers included, each remembering its data
			// index.
			if (m_pointsType == PointsType3D.Points)
			{
                for (int i = 0; i < m_pointCount; ++i)
				{
					NearestPointStructMod p = new NearestPointStructMod(m_points[i], i);
					m_arrayScreenCoordinateValuesWithIndexes.Add(p);
				}
			}
			else if (m_pointsType == PointsType3D.CompactPoints)
			{
                for (int i = 0; i < m_pointCount; ++i)
				{
					NearestPointStructMod p1 = new NearestPointStructMod(m_pointsCompact[i], i);
					m_arrayScreenCoordinateValuesWithIndexes.Add(p1);
				}
			}
			else if (m_pointsType == PointsType3D.CompactPointsColor && m_pointsCompactColored != null)
			{
                for (int i = 0; i < m_pointCount; ++i)
				{
					NearestPointStructMod p1 = new NearestPointStructMod(m_pointsCompactColored[i], i);
					m_arrayScreenCoordinateValuesWithIndexes.Add(p1);
				}
			}
			// Nearest to the camera first; 2D hit testing and snapping depend on this order.
			m_arrayScreenCoordinateValuesWithIndexes.Sort(compareDistanceToCamera);
		}

		private int compareDistanceToCamera(NearestPointStructMod o1, NearestPointStructMod o2)
		{
			// Points with identical data values compare as equal without computing distances.
			if (o1 == o2)
			{
				return 0;
			}
			// The stored data values, converted to float, are measured against m_cameraPosition.
			// Squared distances keep the order without a square root.
			Vector3 v1 = new Vector3((float)o1.xyz.X, (float)o1.xyz.Y, (float)o1.xyz.Z);
			Vector3 v2 = new Vector3((float)o2.xyz.X, (float)o2.xyz.Y, (float)o2.xyz.Z);
			float d1 = Vector3.DistanceSquared(v1, m_cameraPosition);
			float d2 = Vector3.DistanceSquared(v2, m_cameraPosition);
			if (d1 < d2)
			{
				return -1;
			}
			if (d1 == d2)
			{
				return 0;
			}
			return 1;
		}

		/// <summary>
		/// An empty string when there is no title.
		/// </summary>
		internal override string GetDescriptionText()
		{
			if (m_title == null)
			{
				return "";
			}
			return m_title.m_strTitleText;
		}

		/// <summary>
		/// The line color is returned while the cursor is on the line or markers are hidden.
		/// Otherwise, with individual colors on, the tracked point's own color is used. Failing
		/// that, 3D markers give the material color and 2D markers the shape's first color.
		/// </summary>
		internal override ColorRD GetHighlightColor()
		{
			if (m_isCursorOverLine || !m_bPointsVisible)
			{
				return m_lineStyle.m_color;
			}
			switch (m_pointsType)
			{
				// CompactPoints carry no per-point color, so they go straight to the shared marker
				// colors.
				case PointsType3D.CompactPoints:
					break;
				case PointsType3D.CompactPointsColor:
					if (m_bIndividualPointColors && m_pointsCompactColored != null && 0 <= m_trackedPointIndex)
					{
						return new ColorRD(m_pointsCompactColored[m_trackedPointIndex].Color);
					}
					break;
				default:
					if (m_bIndividualPointColors && m_points != null && 0 <= m_trackedPointIndex)
					{
						return ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_points[m_trackedPointIndex].Color);
					}
					break;
			}
			if (m_pointStyle.m_shapeType != ShapeType.Shape2D)
			{
				return ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_material.m_diffuseColorUI);
			}
			return m_pointStyle.m_shape2D.m_color1RD;
		}

		/// <summary>
		/// rbrkj finds the data point or line position nearest to a cursor pixel. With snapping on,
		/// or the line hidden, it picks the nearest projected point. Otherwise it searches
		/// projected segments, first next to the previously tracked one and then all of them. For a
		/// segment hit it casts a ray to solve the exact world point and converts it back to series
		/// values.
		/// </summary>
		PointDouble3D IDataCursor<PointDouble3D>.rbrkj(PointFloat inputPoint, DataCursor.DataCursor cursor, out PointFloat screenCoord, out float distance)
		{
			bool isOnLine = false;
			screenCoord = PointFloat.NaN;
			distance = float.MaxValue;
			// An empty, hidden, fully invisible or non-tracking series answers with a NaN point
			// and a distance of float.MaxValue.
			if (m_pointCount < 1 || !m_bVisible || (!m_bLineVisible && !m_bPointsVisible) || !m_bEnableCursorTracking)
			{
				return PointDouble3D.NaN;
			}
			Views.View3D.View3D view = m_Parent as Views.View3D.View3D;
			PointDouble3D result = PointDouble3D.NaN;
			bool recalc = m_recalc;

			if (cursor.m_bSnapToNearestDataPoint || !m_bLineVisible)
			{
				// Snap mode compares plain pixel distances with every entry of the camera-sorted
				// list. Among equally near entries the first wins, which is the one nearest the
				// camera.
				prepare2DPointsForHitTest();
				int nearestDataIndex = -1;
				for (int i = 0; i < m_arrayScreenCoordinateValuesWithIndexes.Count; i++)
				{
					PointFloat pt = new PointFloat(m_arrayScreenCoordinateValuesWithIndexes[i].coordXY.X, m_arrayScreenCoordinateValuesWithIndexes[i].coordXY.Y);
					float pointDistance = MathRoutines.DistanceOfPoints(inputPoint, pt);
					if (pointDistance < distance)
					{
						distance = pointDistance;
						screenCoord = pt;
						nearestDataIndex = m_arrayScreenCoordinateValuesWithIndexes[i].dataIdx;
					}
				}
				if (0 <= nearestDataIndex)
				{
					// Here the tracked index is a data index.
					m_trackedPointIndex = nearestDataIndex;
					result = GetPoint(m_trackedPointIndex);
				}
				m_isCursorOverLine = false;
				return result;
			}

			if (recalc)
			{
				// Screen projections are recomputed only when something marked them stale. The
				// tracked position is reset, because old positions no longer match the new array.
				PointFloat3DWithIndex[] buffer = view.PointLineSeries3dToClosestPointBuffer(this);
				m_screenCoordinatesWithIndexes = view.ConvertToScreenCoordinatesWithIndex(buffer);
				m_trackedPointIndex = -1;
				m_recalc = false;
			}

			isOnLine = false;
			// These locals are shared with TestSegment. It reads segmentStart, segmentEnd and
			// toleranceSquared, and writes segmentDistance, pointOnSegment, nearestIndex and
			// isOnLine.
			float segmentDistance = 0f;
			PointFloat segmentStart = default(PointFloat);
			PointFloat segmentEnd = default(PointFloat);
			PointFloat pointOnSegment = default(PointFloat);
			float toleranceSquared = 0f;
			int nearestIndex = 0;

			// tests the current segment against the cursor and snaps to it when within tolerance
			void TestSegment(ref PointFloat coord, ref float dist, int dataIndex)
			{
				float ratio;
				segmentDistance = MathRoutines.PointDistanceFromLineSquared(segmentStart, segmentEnd, inputPoint, out pointOnSegment, out ratio);
				// Both sides are squared. Example: a tracking tolerance of 5 pixels gives 25, so a
				// cursor 4 pixels off the segment, 16 squared, counts as on the line.
				if (segmentDistance < toleranceSquared)
				{
					coord = pointOnSegment;
					nearestIndex = dataIndex;
					dist = 0f;
					isOnLine = true;
				}
			}

			if (m_screenCoordinatesWithIndexes != null && m_screenCoordinatesWithIndexes.Length != 0)
			{
				toleranceSquared = (float)(cursor.m_dPixelToleranceForTracking * cursor.m_dPixelToleranceForTracking);
				segmentDistance = float.MaxValue;
				nearestIndex = -1;
				PointWithIndex current, next;

				// first try the segments next to the previously tracked point
				if (0 <= m_trackedPointIndex && cursor.m_bTrackSeries)
				{
					// With series tracking on, the segments on both sides of the previously
					// tracked position are retested first, so a cursor moving along the line stays
					// on the same stretch without a full search.
					current = m_screenCoordinatesWithIndexes[m_trackedPointIndex];
					segmentStart.X = current.X;
					segmentStart.Y = current.Y;
					if (m_trackedPointIndex + 1 < m_screenCoordinatesWithIndexes.Length)
					{
						next = m_screenCoordinatesWithIndexes[m_trackedPointIndex + 1];
						// A segment exists only between consecutive data indices; a jump marks a
						// break.
						if (current.Index + 1 == next.Index)
						{
							segmentEnd.X = next.X;
							segmentEnd.Y = next.Y;
							TestSegment(ref screenCoord, ref distance, current.Index);
							if (distance == 0f && !isOnLine)
							{
								m_trackedPointIndex++;
								return GetPoint(next.Index);
							}
						}
					}
					// The previous segment is tried only if the next one did not capture the
					// cursor.
					if (0f < distance)
					{
						int previousIndex = m_trackedPointIndex - 1;
						if (0 <= previousIndex)
						{
							segmentEnd = segmentStart;
							current = m_screenCoordinatesWithIndexes[previousIndex];
							if (current.Index + 1 == m_screenCoordinatesWithIndexes[m_trackedPointIndex].Index)
							{
								segmentStart.X = current.X;
								segmentStart.Y = current.Y;
								TestSegment(ref screenCoord, ref distance, current.Index);
								if (distance == 0f)
								{
									m_trackedPointIndex = previousIndex;
									if (!isOnLine)
									{
										return GetPoint(current.Index);
									}
								}
							}
						}
					}
				}

				// full search over all segments
				if (0f < distance)
				{
					// The full search walks every neighbouring pair of projected entries, keeps
					// the nearest candidate, and records the position of its start in
					// m_trackedPointIndex.
					current = m_screenCoordinatesWithIndexes[0];
					int previousDataIndex = current.Index;
					segmentStart.X = current.X;
					segmentStart.Y = current.Y;
					isOnLine = false;
					for (int i = 1; i < m_screenCoordinatesWithIndexes.Length; i++)
					{
						next = m_screenCoordinatesWithIndexes[i];
						segmentEnd.X = next.X;
						segmentEnd.Y = next.Y;
						float ratio;
						segmentDistance = MathRoutines.PointDistanceFromLineSquared(segmentStart, segmentEnd, inputPoint, out pointOnSegment, out ratio);
						// Non-consecutive data indices mark a break. Instead of a segment, the two
						// endpoint pixels are then measured as single points. Example: data
						// indices 4 then 7 compare the cursor with the pixels of points 4 and 7
						// separately.
						if (previousDataIndex + 1 != next.Index)
						{
							segmentDistance = float.NaN;
						}
						if (float.IsNaN(segmentDistance))
						{
							segmentDistance = MathRoutines.DistanceOfPoints(inputPoint, segmentStart);
							if (segmentDistance < distance)
							{
								distance = segmentDistance;
								screenCoord = segmentStart;
								nearestIndex = m_screenCoordinatesWithIndexes[i - 1].Index;
								m_trackedPointIndex = i - 1;
								isOnLine = false;
							}
							segmentDistance = MathRoutines.DistanceOfPoints(inputPoint, segmentEnd);
							if (segmentDistance < distance)
							{
								distance = segmentDistance;
								screenCoord = segmentEnd;
								nearestIndex = next.Index;
								m_trackedPointIndex = i;
								isOnLine = false;
							}
						}
						else if (segmentDistance < distance)
						{
							screenCoord = pointOnSegment;
							isOnLine = true;
							nearestIndex = m_screenCoordinatesWithIndexes[i - 1].Index;
							m_trackedPointIndex = i - 1;
							// With tracking on, a segment within tolerance ends the search at once
							// with distance 0. This happens only when the position in the screen
							// array equals the data index of the segment start.
							if (m_trackedPointIndex == nearestIndex && cursor.m_bTrackSeries && segmentDistance <= toleranceSquared)
							{
								distance = 0f;
								break;
							}
							distance = segmentDistance;
						}
						segmentStart = segmentEnd;
						previousDataIndex = next.Index;
					}
				}

				// A candidate was found.
				if (distance < float.MaxValue && 0 <= nearestIndex)
				{
					PointDouble3D nearestPoint = GetPoint(nearestIndex);
					m_isCursorOverLine = isOnLine;
					if (!isOnLine)
					{
						// An off-line result is a snapped data point. The distance drops to 0 when
						// the last measured value is within tolerance and tracking is on.
						if (segmentDistance <= toleranceSquared && cursor.m_bTrackSeries)
						{
							distance = 0f;
						}
						return nearestPoint;
					}
					// cursor is on the line: solve the exact point between the segment end points
					nearestIndex++;
					// The segment ends at the next data index. Both ends are converted to world
					// coordinates, the cursor ray's closest point on that 3D segment is found, and
					// the result is turned back into series values.
					PointDouble3D nextPoint = GetPoint(nearestIndex);
					SeriesPoint3D[] segmentPoints = new SeriesPoint3D[] { new SeriesPoint3D(nearestPoint.X, nearestPoint.Y, nearestPoint.Z), new SeriesPoint3D(nextPoint.X, nextPoint.Y, nextPoint.Z) };
					CoordXYZ[] worldCoords = view.ConvertSeriesPointsTo3DWorldCoords(this, segmentPoints);
					PointFloat3D hitPoint;
					MathRoutines.RaySegmentDistance(m_Chart.m_input.ScreenPointToWorldRay(ChartHelpers.ToVector2(inputPoint)), ChartHelpers.ToPointFloat3D(worldCoords[0]), ChartHelpers.ToPointFloat3D(worldCoords[1]), out hitPoint);
					result = view.Convert3DWorldCoordToSeriesValue(this, hitPoint.X, hitPoint.Y, hitPoint.Z);
				}
			}
			return result;
		}

        /// <summary>
        /// Reads a CSV file into a new array of the active type and assigns it through the property
        /// setter. The loaded data replaces the current points rather than extending them, and the
        /// count, draw data and notifications update with it. Points rows take X, Y, Z, an optional
        /// ARGB integer and an optional size factor. Compact rows take the first three fields, and
        /// colored rows need an integer color as the fourth field. A missing file, a rejected row
        /// or any exception gives false.
        /// </summary>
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
                        // Example: a Points row with two fields or six fields is rejected. With
                        // four fields the color is parsed, and SizeFactor keeps the value the
                        // constructor gave it.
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
                            // A non-integer color throws, which the catch below turns into a false
                            // result and a chart message.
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
                        // A bad color also clears bRes directly, in addition to rejecting the row.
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
                // bRes is overwritten with the reader's result.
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
                // Arrays are assigned only on full success, so a failed load leaves the previous
                // points untouched.
                if (m_pointsType == PointsType3D.CompactPoints)
                {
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


        /// <summary>
        /// Writes a header row and then the first m_pointCount entries of the active array, one row
        /// each, to a freshly created file. Points rows have five columns, compact rows three and
        /// colored rows four. Size factors and integer colors use the invariant culture, while
        /// coordinates go through DoubleValueToLineCSV with the chosen decimal separator. Any
        /// exception yields false.
        /// </summary>
        public override bool SaveToCSV(string file, SeparatorCSV separator)
        {
            bool result = false;
            try
            {
                // Any existing file is removed first.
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
                            sw.WriteLine("X" + usedSeparator.ToString() + "Y" + usedSeparator.ToString() + "Z" + usedSeparator.ToString() + "Color" + usedSeparator.ToString() + "Size");
                            for (int i = 0; i < m_pointCount; ++i)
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
                            // With a null array the file is still created but left empty, and
                            // false is returned.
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
                                for (int i = 0; i < m_pointCount; ++i)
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
                                    for (int i = 0; i < m_pointCount; ++i)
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
                result = false;
            }
            return result;
        }
        #endregion
		//	===========================================================================================================================================================================================
        #region inherited from NotifageddObject
        internal override void OnPropertyChanged(object pObject, object pProperty, uint dwFlags, string strChangedPropName)
        {
			// A change in a 2D point style invalidates screen coordinates, since 2D markers are
			// hit tested in screen space.
			if (m_pointStyle != null )
				m_recalc |= pObject == m_pointStyle && m_pointStyle.m_shapeType == ShapeType.Shape2D;
			// Changes coming from the point style, the data breaking options or the material, or
			// to the line style, need new GPU buffers and render state. A change to the series
			// itself frees draw data only.
			if (pObject == m_pointStyle || pProperty == m_dataBreaking || pProperty == m_material )
            {
                FreeDrawData();
                ResetRenderState();
            }

			if (pProperty == m_lineStyle)
			{
                FreeDrawData();
                ResetRenderState();
			}
			if (pProperty == this)
			{
                FreeDrawData();
			}

			// The base is told the series is the changed object, whichever sub-object started the
			// notification.
			base.OnPropertyChanged( this ,pProperty, dwFlags, strChangedPropName );
		}
		
        internal override bool SetNewParent( IChartNodeInt parentNode)
        {
			// After re-parenting, each sub-object is either created fresh or re-prepared for this
			// series. The result is true when the base call or any Prepare or SetNewParent call
			// returned true.
			bool ret = base.SetNewParent( parentNode );
			if(m_pointStyle == null )
				initPointStyle();
			else
				ret |= m_pointStyle.Prepare( this );
			
			if(m_title == null )
				initSeriesTitle();
			else
				ret |= m_title.Prepare( this );

			if(m_lineStyle == null )
                setLineStyleToDefaults();
            else
            {
                ret |= m_lineStyle.SetNewParent(this);
            }
			

			if(m_material != null )
				ret |= m_material.Prepare( this );

			if(m_dataBreaking == null )
                initDataBreaking();
			else
				ret |= m_dataBreaking.Prepare( this );

            return ret;
        }

        public override string ToString()
        {
            // Always an empty string; GetDescriptionText supplies the title text instead.
            return "";
        }

        #endregion
    }
}
