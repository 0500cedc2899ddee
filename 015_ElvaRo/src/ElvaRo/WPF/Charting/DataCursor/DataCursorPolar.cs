/*
 * Provides the data cursor for polar charts, which finds the data value nearest the mouse and
 * marks it on the polar axis. FindTrackedPoint asks every round item that has cursor tracking
 * enabled for its nearest data point and keeps the nearest one, along with any other items at the
 * same angle and amplitude. It stores the match in m_DrawData, fills the result table, and calls
 * UpdatePolarAxisIndicator. That call rebuilds the angle label and its arrow, the amplitude label,
 * the circle through the point and the line to the rim. Render only draws these prebuilt shapes
 * and text items, so it relies on the state those two methods leave behind. FreeDrawData and
 * Dispose release the shapes that belong to the rendering engine.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using SharpDX;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.Charting.Views.ViewRound;
using ElvaRo.WPF.Charting.SeriesPolar;
using ElvaRo.WPF.Charting.Axes;

namespace ElvaRo.WPF.Charting.DataCursor
{
    using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
	/// <summary>
	/// DataCursor shows information about the closest data value to the mouse cursor.
	/// </summary>
	[Serializable]
	[Description("DataCursor shows information about the closest data value to the mouse cursor.")]
	public class DataCursorPolar : DataCursor
    {
		/// <summary>
		/// Holds the matched item (ClosestItem) and its angle, amplitude, value and tag
		/// (ClosestDataPoint). FindTrackedPoint fills it, and UpdatePolarAxisIndicator, Render,
		/// AddResultTableRows and GetAngleAndAmplitude read it.
		/// </summary>
		[NonSerialized]
		internal DataCursorItemsPolar m_DrawData;

		/// <summary>
		/// When false, UpdatePolarAxisIndicator releases all indicator shapes and Render draws
		/// nothing beyond the base cursor.
		/// </summary>
		internal bool m_bShowPolarAxisIndicator;

		/// <summary>
		/// Supplies the colours, line styles and visibility flags for the angle and amplitude
		/// labels and lines. Several methods stop early when it is null, and UpdateVisibility and
		/// Dispose set it to null.
		/// </summary>
		internal ConfigurePolar m_Configure;

		#region Properties

		#region Configuration properties

		/// <summary>
		/// Shows or hides the polar axis indicator.
		/// </summary>
		[Description("Shows or hides the polar axis indicator.")]
		public bool ShowPolarAxisIndicator
        {
            get { return m_bShowPolarAxisIndicator; }
            set
            {
                // SetTargetValueIfDifferentFrom is used as a test, so the change notification is
                // raised only when the stored value actually changes.
                if (SetTargetValueIfDifferentFrom(ref this.m_bShowPolarAxisIndicator, value))
                {
                    OnPropertyChanged(this, this, 0u, "");
                }
            }
        }

        /// <summary>
        /// Group of properties to modify style of DataCursor's labels on Axes
        /// </summary>
        [Description("Group of properties to modify style of DataCursor's labels on Axes")]
        public new ConfigurePolar Configuration
        {
            get => m_Configure;
            // Unlike ShowPolarAxisIndicator, this setter raises the change notification on every
            // assignment, even when the same instance is set again.
            set { m_Configure = value; OnPropertyChanged(this, this, 0u, ""); }
        }
		/// <summary>
		/// Tracking point style.
		/// </summary>
		[Description("Tracking point style.")]
		public new PointShapeStyle TrackingPointStyle
		{
			get => m_trackingPointStyle;
			set
			{
				// SetTrackingPointStyle stores the style, and the notification follows on every
				// assignment.
				SetTrackingPointStyle(value);
				OnPropertyChanged(this, this, 0u, "");
			}
		}

		#endregion Configuration properties

		#endregion Properties

		#region DataCursor internal methods

		/// <summary>
		/// Filled triangle from the angle label box to the rim of the grid.
		/// UpdatePolarAxisIndicator passes it by ref to MakeTriangleDrawData, and Render draws it
		/// after the angle label.
		/// </summary>
		[NonSerialized]
		private global::ElvaRo.RenderingEngine.DrawData? m_angleLabelArrow;
		/// <summary>
		/// Released and set to null together with the other indicator shapes, but no draw data is
		/// built into it in the methods shown here.
		/// </summary>
		[NonSerialized]
		private global::ElvaRo.RenderingEngine.DrawData? m_indicatorShape;
		/// <summary>
		/// Line from the tracked point to the grid rim along the point's angle, drawn when the
		/// hair-cross lines and the angle line are both visible.
		/// </summary>
		[NonSerialized]
		private global::ElvaRo.RenderingEngine.DrawData? m_angleLine;
		/// <summary>
		/// Full circle centred on the axis whose radius is the tracked point's distance from the
		/// centre, drawn when the hair-cross lines and the amplitude line are both visible.
		/// </summary>
		[NonSerialized]
		private global::ElvaRo.RenderingEngine.DrawData? m_amplitudeCircle;

		/// <summary>
		/// Text items for the two labels. Each is disposed and rebuilt on every indicator update,
		/// so only the latest text is held.
		/// </summary>
		[NonSerialized]
		internal global::ElvaRo.RenderingDefinitions.BatchTextDrawItem? m_AngleText;
		[NonSerialized]
		internal global::ElvaRo.RenderingDefinitions.BatchTextDrawItem? m_AmplitudeText;

		/// <summary>
		/// Screen centres of the two label boxes. They are used both to place the text and as the
		/// centres of the rotated background rectangles in Render.
		/// </summary>
		[NonSerialized]
		private PointFloat m_amplitudeLabelPosition;
		[NonSerialized]
		private PointFloat m_angleLabelPosition;
		/// <summary>
		/// Rotations in degrees of the label boxes. The text inside may be turned a further 180
		/// degrees, as UpdatePolarAxisIndicator decides.
		/// </summary>
		[NonSerialized]
		private double m_angleLabelRotation;
		[NonSerialized]
		private double m_amplitudeLabelRotation;
		/// <summary>
		/// Measured text sizes plus 10 in width and 4 in height. Render uses them for the
		/// background boxes, and the arrow uses them with a further 4 of padding.
		/// </summary>
		[NonSerialized]
		private SizeFloat m_angleLabelSize;
		[NonSerialized]
		private SizeFloat m_amplitudeLabelSize;
		/// <summary>
		/// Colour picked for the matched item in UpdatePolarAxisIndicator. It colours the label
		/// text and, at alpha 100, the label backgrounds when the configuration asks for the series
		/// colour.
		/// </summary>
		[NonSerialized]
		private ColorRD m_seriesColor;


        #endregion DataCursor internal methods


        #region Public methods

        /// <summary>
        /// The delegate to use for handlers that receive the FormatText event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the FormatText event.")]
        public delegate void ChangeResultContentEventHandler(object? sender, ViewPolarDataCursorResultTableFormatEventArgs e);

        /// <summary>
        /// Change result content.
        /// </summary>
        [Description("Change result content.")]
        [field: NonSerialized]
        public event ChangeResultContentEventHandler ChangeResultContent;

        #endregion Public methods

		/// <summary>
		/// Takes the family and size from m_labelFontRD and bold and italic from m_labelFont. A new
		/// font is built on each call, for both measuring and drawing the label text.
		/// </summary>
		internal global::ElvaRo.RenderingDefinitions.SharedFont CreateLabelFont()
        {
            return new global::ElvaRo.RenderingDefinitions.SharedFont(m_labelFontRD.Family, m_labelFontRD.Size, this.m_labelFont.Bold, this.m_labelFont.Italic);
        }
        /// <summary>
		/// Create an instance of class DataCursorPolar.
		/// </summary>
		public DataCursorPolar() : this(null)
        {
        }

        /// <summary>
        /// Create an instance of class DataCursorPolar.
        /// </summary>
        /// <param name="owner">Owner object of current instance of class DataCursorPolar.</param>
        public DataCursorPolar(IChartNode owner) : base(owner)
        {
            // Runs after the base constructor, so the default values set here replace whatever the
            // base set for the result table.
            Initialize();
        }

        private void Initialize()
        {
			// The polar indicator is shown by default, while the base result table starts hidden
			// until it is enabled.
			m_DrawData = new DataCursorItemsPolar();
			m_bShowPolarAxisIndicator = true;
			m_Configure = new ConfigurePolar(this);
            this.m_bShowResultTable = false;
        }

        internal override bool SetNewParent(IChartNodeInt parent)
        {
            // The results, the configuration and the tracking point style are reparented to this
            // cursor. The return value is true when the base call or any of these calls returns
            // true.
            bool result = base.SetNewParent(parent);
            if (m_results != null)
            {
				result |= this.m_results.SetNewParent(this);
			}

			if (m_Configure != null)
            {
				result |= m_Configure.SetNewParent(this);
			}

			if (m_trackingPointStyle != null)
            {
				result |= m_trackingPointStyle.SetNewParent(this);
			}

			return result;
        }

        /// <inheritdoc cref="ChartNode.OnDispose(bool)"/>
        internal override void UpdateVisibility(bool disposing)
        {
            // Only a true argument releases anything. Afterwards m_DrawData is null until
            // FindTrackedPoint creates a new one.
            if (disposing)
            {
                if (m_DrawData != null)
                {
                    m_DrawData.Dispose();
                }
                if (m_Configure != null)
                {
					m_Configure.Dispose();
				}
				m_Configure = null;
                m_DrawData = null;
            }

        }

        internal override void FreeDrawData(global::ElvaRo.Common.InternalEnums.FreeDrawDataReason cleanType)
        {
            base.FreeDrawData(cleanType);
            // Only a change of engine drops these shapes. Each field is set to null so that the
            // next UpdatePolarAxisIndicator passes a null reference to the engine's
            // Make...DrawData calls.
            if (cleanType == global::ElvaRo.Common.InternalEnums.FreeDrawDataReason.EngineChanged)
            {
                ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(m_angleLabelArrow);
                ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(m_indicatorShape);
                ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(m_amplitudeCircle);
                ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(m_angleLine);
                m_angleLabelArrow = null;
                m_indicatorShape = null;
                m_amplitudeCircle = null;
                m_angleLine = null;
            }
        }

        internal void UpdatePolarAxisIndicator(IRenderingEngine engine, PointFloat mousePosition)
        {
            // With the indicator hidden, no match, or no configuration, every indicator shape is
            // released and the method returns. The text items are kept as they are.
            if (!m_bShowPolarAxisIndicator || m_DrawData.ClosestItem == null || m_Configure == null)
            {
                ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(m_angleLabelArrow);
                ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(m_indicatorShape);
                ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(m_amplitudeCircle);
                ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(m_angleLine);
                m_angleLabelArrow = null;
                m_indicatorShape = null;
                m_amplitudeCircle = null;
                m_angleLine = null;
                return;
            }
            // The matched item is expected to be either a polar series or a polar intensity grid.
            // The axis and colour come from whichever cast succeeds.
            SeriesBasePolar seriesBasePolar = m_DrawData.ClosestItem as SeriesBasePolar;
            IntensityGridSeriesPolar intensityGridSeriesPolar = m_DrawData.ClosestItem as IntensityGridSeriesPolar;
            AxisPolar axis = null;
            if (seriesBasePolar != null)
            {
                axis = seriesBasePolar.m_axis;
                // Selects the palette input from the matched point: Y (amplitude), X (angle) or Z
                // (value), or else the line colour. For any other style, m_seriesColor keeps its
                // previous value.
                switch (seriesBasePolar.m_ColorStyle)
                {
                    case PolarColorStyle.PalettedByAmplitude:
                        seriesBasePolar.ValueRangePalette.GetColorByValue(m_DrawData.ClosestDataPoint.Y, out System.Windows.Media.Color amplitudeColor);
                        m_seriesColor = (ColorRD)amplitudeColor;
                        break;
                    case PolarColorStyle.LineStyle:
                        m_seriesColor = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(seriesBasePolar.LineStyle.Color);
                        break;
                    case PolarColorStyle.PalettedByAngle:
                        seriesBasePolar.ValueRangePalette.GetColorByValue(m_DrawData.ClosestDataPoint.X, out System.Windows.Media.Color angleColor);
                        m_seriesColor = (ColorRD)angleColor;
                        break;
                    case PolarColorStyle.PalettedByValue:
                        seriesBasePolar.ValueRangePalette.GetColorByValue(m_DrawData.ClosestDataPoint.Z, out System.Windows.Media.Color valueColor);
                        m_seriesColor = (ColorRD)valueColor;
                        break;
                }
            }
            else if (intensityGridSeriesPolar != null)
            {
                axis = intensityGridSeriesPolar.m_axis;
                intensityGridSeriesPolar.m_palette.GetColorByValue(m_DrawData.ClosestDataPoint.Z, out System.Windows.Media.Color gridColor);
                m_seriesColor = (ColorRD)gridColor;
            }

            // Radius of the grid in pixels. For example, a diameter of 400 gives a radius of 200.
            double halfSize = axis.m_dGridDiameterMax / 2.0;
            double angle = m_DrawData.ClosestDataPoint.X;
            double amplitude = m_DrawData.ClosestDataPoint.Y;

            string angleText = angle.ToString(tawgm.rbqwg(56041));
            RectangleRD angleTextBounds = m_Chart.rbjbe.Invoke(angleText, CreateLabelFont());
            m_angleLabelSize = angleTextBounds.Size.ToChartType();
            // Finds the amplitude that lies 40 pixels beyond the grid rim plus half the label
            // width, measured to the right of the centre. With a radius of 200 and a label 30
            // wide, that is 255 pixels from the centre. The angle label is then placed at that
            // amplitude along the data angle.
            PointPolar labelValue = axis.CoordToValue(new PointFloat((float)(axis.m_centerPoint.X + halfSize + 40.0 + m_angleLabelSize.Width / 2f), axis.m_centerPoint.Y).ToChartType(), false);
            // Uses the outer amplitude of the grid, which is the minimum when amplitudes are
            // reversed and the maximum otherwise. The result is where the angle line and the arrow
            // end.
            PointFloat rimPoint = axis.ValueToCoordDouble(angle, axis.m_bAmplitudeReversed ? axis.m_dMinAmplitude : axis.m_dMaxAmplitude, false).ToRenderingType();
            // If the angle has no screen position, the method returns before the labels and shapes
            // are rebuilt. The previous ones stay in place, although the series colour and the
            // angle label size have already been updated.
            if (rimPoint.IsNaN)
            {
                return;
            }
            axis.m_bDiamAxisLineVisible = true;
            PointPolar anglePosition = new PointPolar(angle, labelValue.Amplitude, null);
            PointPolar rimPosition = new PointPolar(angle, axis.m_bAmplitudeReversed ? axis.m_dMinAmplitude : axis.m_dMaxAmplitude, null);

            m_angleLabelPosition = axis.ValueToCoord(anglePosition, false).ToRenderingType();

            PointFloat rimLabelPoint = axis.ValueToCoord(rimPosition, false).ToRenderingType();

            // Converts the axis' rendered start angle from radians to degrees and adds it to the
            // data angle, which is subtracted from 360 on a reversed axis. For example, an angle
            // of 30 with a start of pi/2 gives 120, or 420 % 360 = 60 when reversed.
            m_angleLabelRotation = axis.m_bReversed
                ? (360.0 - angle + axis.m_dAngularAxisRenderedAngleRad * 180.0 / Math.PI) % 360.0
                : (angle + axis.m_dAngularAxisRenderedAngleRad * 180.0 / Math.PI) % 360.0;

            m_AngleText?.Dispose();
            // Text whose rotation falls in the range 90 to 270 is turned a further 180 degrees so
            // it does not read upside down. A box rotation of 120 gives text at -60.
            m_AngleText = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(this, null, angleText, m_angleLabelPosition, CreateLabelFont(), m_Configure.m_bAngleLabelUseSeriesColor ? m_seriesColor : m_Configure.m_AngleLabelForeground, global::ElvaRo.RenderingDefinitions.Alignment.Center, global::ElvaRo.RenderingDefinitions.Alignment.Center, (m_angleLabelRotation <= 270.0 && m_angleLabelRotation % 360.0 >= 90.0) ? (m_angleLabelRotation - 180.0) : m_angleLabelRotation, ref angleTextBounds);
            // Pads the measured size so the background box drawn in Render leaves a margin around
            // the text.
            m_angleLabelSize.Width += 10f;
            m_angleLabelSize.Height += 4f;

            // The amplitude label box is turned 90 degrees back from the amplitude axis direction.
            // It is placed at the point's amplitude on that axis, at AmplitudeAxisAngle.
            m_amplitudeLabelRotation = (axis.AmplitudeAxisRenderedAngle - 90.0) % 360.0;
            PointPolar amplitudePosition = new PointPolar(axis.AmplitudeAxisAngle, amplitude, null);
            m_amplitudeLabelPosition = axis.ValueToCoord(amplitudePosition, false).ToRenderingType();

            string amplitudeText = amplitude.ToString(tawgm.rbqwg(56041));
            RectangleRD amplitudeTextBounds = m_Chart.rbjbe.Invoke(amplitudeText, CreateLabelFont());
            m_amplitudeLabelSize = amplitudeTextBounds.Size.ToChartType();
            // Maps a negative rendered angle into the 0 to 360 range. An angle in the range 180 to
            // 360 then flips the text by 180 degrees. For example, 200 gives a box rotation of 110
            // and a text rotation of -70.
            double amplitudeAxisAngle = (axis.AmplitudeAxisRenderedAngle < 0.0) ? (axis.AmplitudeAxisRenderedAngle + 360.0) : axis.AmplitudeAxisRenderedAngle;
            m_AmplitudeText?.Dispose();

            m_AmplitudeText = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(this, null, amplitudeText, m_amplitudeLabelPosition, CreateLabelFont(), m_Configure.m_bAmplitudeLabelUseSeriesColor ? m_seriesColor : m_Configure.m_AmplitudeLabelForeground, global::ElvaRo.RenderingDefinitions.Alignment.Center, global::ElvaRo.RenderingDefinitions.Alignment.Center, (amplitudeAxisAngle <= 360.0 && amplitudeAxisAngle >= 180.0) ? (m_amplitudeLabelRotation - 180.0) : m_amplitudeLabelRotation, ref amplitudeTextBounds);
            m_amplitudeLabelSize.Width += 10f;
            m_amplitudeLabelSize.Height += 4f;

            // The arrow base uses a box 4 larger in each direction than the drawn background, so
            // the arrow starts just outside its 2-pixel border.
            SizeFloat angleBoxSize = m_angleLabelSize;
            angleBoxSize.Width += 4f;
            angleBoxSize.Height += 4f;
            // Corners 0 and 3 form the box edge at -width/2 before rotation, and the third vertex
            // is the rim point on the data angle.
            Vector2[] corners = GetRotatedCorners(angleBoxSize, m_angleLabelRotation, m_angleLabelPosition);
            engine.MakeTriangleDrawData(ref m_angleLabelArrow, new PointFloat[]
            {
                new PointFloat { X = corners[0].X, Y = corners[0].Y },
                new PointFloat { X = corners[3].X, Y = corners[3].Y },
                new PointFloat { X = rimLabelPoint.X, Y = rimLabelPoint.Y }
            }, m_Configure.m_AngleLabelBorderColor, true);

            // The radius is the screen distance from the axis centre to the tracked point. The 0.5
            // added in the arc call below draws the circle half a pixel further out.
            double radius = GetDistance(axis.m_centerPoint, mousePosition);
            PointFloat[] circlePoints = null;
            RectangleRD circleBounds = default;
            engine.MakeArcSectorDrawData(axis.m_centerPoint, 0.0, 2.0 * Math.PI, 0.0, 0.0, radius + 0.5, m_Configure.m_AmplitudeLineStyle.m_color, m_Configure.m_AmplitudeLineStyle.m_color, m_Configure.m_AmplitudeLineStyle.m_dWidth, false, ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDLinePattern(m_Configure.m_AmplitudeLineStyle.m_enumPattern), m_Configure.m_AmplitudeLineStyle.m_iPatternScale, ref circlePoints, ref circleBounds, ref m_amplitudeCircle);
            // Runs from the tracked position to the rim point. FindTrackedPoint passes the matched
            // item's position here, not the raw mouse position.
            engine.MakeLineDrawData(ElvaRo.RenderingDefinitions.LineDrawDataType.Undefined, ref m_angleLine, new PointFloat[]
            {
                new PointFloat(mousePosition.X, mousePosition.Y),
                rimPoint
            }, true, (float)m_Configure.m_AngleLineStyle.m_dWidth, ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDLinePattern(m_Configure.m_AngleLineStyle.m_enumPattern), m_Configure.m_AngleLineStyle.m_iPatternScale, (ElvaRo.RenderingDefinitions.LineAntialias)m_Configure.m_AngleLineStyle.m_enumAntiAliasing, m_Configure.m_AngleLineStyle.m_iColorCached, ElvaRo.RenderingDefinitions.LineJointMitering.Mitered, false, false, true);
        }

        internal override PointFloat FindTrackedPoint(IRenderingEngine engine, PointFloat mousePosition, bool refresh)
        {
            // m_DrawData is null after UpdateVisibility(true), so it is recreated here before any
            // tracking.
            if (m_DrawData == null)
            {
                m_DrawData = new DataCursorItemsPolar();
            }

			IList<IDataCursor<PointDouble3D>> trackedItems = new List<IDataCursor<PointDouble3D>>();
			List<RoundItemBase> items = m_Chart.ViewPolar.GetRoundItems();
			// Results from the previous search are cleared before any item is queried.
			m_results.ClearResults();

			foreach (RoundItemBase roundItem in items)
            {
                // Only round items that implement the cursor interface and have cursor tracking
                // enabled take part in the search.
                if (roundItem is IDataCursor<PointDouble3D> cursorItem && roundItem.m_bEnableCursorTracking)
                {
                    trackedItems.Add(cursorItem);
                }
            }
            float closestDistance = float.MaxValue;
            PointFloat closestPosition = new(float.NaN, float.NaN);
            m_DrawData.ClosestItem = null;
            // closestValue keeps the X and Y of the first item found at the current minimum
            // distance. Items found later at the same distance are compared against it.
            PointDouble3D closestValue = new(double.NaN, double.NaN, double.NaN);
            List<IDataCursor<PointDouble3D>> closestItems = new();
            closestItems.Clear();
            foreach (IDataCursor<PointDouble3D> item in trackedItems)
            {
                // rbrkj returns the item's nearest data point, with its screen position and a
                // distance as out values. That distance is replaced below.
                PointDouble3D closestDataPoint = item.rbrkj(mousePosition.ToChartType(), this, out ElvaRo.WPF.Charting.PointFloat itemPositionOut, out float distance);
                PointFloat itemPosition = itemPositionOut.ToRenderingType();
                // A NaN position means the item has no usable point, so it is left out of the
                // comparison.
                if (itemPosition.IsNaN)
                {
                    continue;
                }

                float pointValue = float.NaN;
                // A Z of NaN or -1 is not used. Otherwise, for a polar series Z is an index into
                // Points whose m_Value is taken, and for an intensity grid Z is already the value.
                if (!double.IsNaN(closestDataPoint.Z) && closestDataPoint.Z != -1)
                {
                    if (item is SeriesBasePolar seriesBasePolar)
                    {
                        pointValue = seriesBasePolar.Points[(int)closestDataPoint.Z].m_Value;
                    }
                    else if (item is IntensityGridSeriesPolar)
                    {
                        pointValue = (float)closestDataPoint.Z;
                    }
                }

                // Every item is compared by MathRoutines.RelativeDistanceOfPoints between its
                // screen position and the mouse, whatever distance the item itself reported. A NaN
                // distance fails the test below and is skipped.
                distance = MathRoutines.RelativeDistanceOfPoints(itemPosition, mousePosition);
                if (distance <= closestDistance)
                {
                    // At an equal distance, an item is added to closestItems only if its point
                    // matches the kept X and Y, exactly or nearly. It then becomes ClosestItem,
                    // while closestValue stays as it was.
                    if (distance == closestDistance)
                    {
                        if (closestDataPoint.X == closestValue.X && closestDataPoint.Y == closestValue.Y)
                        {
                            closestItems.Add(item);
                            closestDistance = distance;
                            closestPosition = itemPosition;
                            m_DrawData.ClosestDataPoint.X = closestDataPoint.X;
                            m_DrawData.ClosestDataPoint.Y = closestDataPoint.Y;
                            if (!float.IsNaN(pointValue))
                            {
                                m_DrawData.ClosestDataPoint.Z = pointValue;
                            }

                            m_DrawData.ClosestDataPoint.Tag = closestDataPoint.Tag;
                            m_DrawData.ClosestItem = (ChartNode)item;
                        }
                        else
                        {
                            // Both differences are taken as absolute values and then as log10.
                            // Both must be below -6, that is, smaller than 1e-6. A difference of
                            // 5e-7 gives about -6.3 and passes, while 2e-6 gives about -5.7 and
                            // fails. A zero difference gives negative infinity and passes.
                            double deltaX = closestDataPoint.X - closestValue.X;
                            double deltaY = closestDataPoint.Y - closestValue.Y;
                            if (deltaX < 0.0)
                            {
                                deltaX = -deltaX;
                            }

                            if (deltaY < 0.0)
                            {
                                deltaY = -deltaY;
                            }

                            deltaX = Math.Log10(deltaX);
                            deltaY = Math.Log10(deltaY);
                            if (deltaX < -6.0 && deltaY < -6.0)
                            {
                                closestItems.Add(item);
                                closestDistance = distance;
                                closestPosition = itemPosition;
                                m_DrawData.ClosestDataPoint.X = closestDataPoint.X;
                                m_DrawData.ClosestDataPoint.Y = closestDataPoint.Y;
                                if (!float.IsNaN(pointValue))
                                {
                                    m_DrawData.ClosestDataPoint.Z = pointValue;
                                }

                                m_DrawData.ClosestDataPoint.Tag = closestDataPoint.Tag;
                                m_DrawData.ClosestItem = (ChartNode)item;
                            }
                        }
                    }
                    else
                    {
                        // A strictly closer item starts a new group. Earlier ties are dropped and
                        // its point becomes the reference for later equal distances.
                        closestItems.Clear();
                        closestPosition = itemPosition;
                        closestDistance = distance;
                        closestValue = closestDataPoint;
                        closestItems.Add(item);
                        m_DrawData.ClosestDataPoint.X = closestValue.X;
                        m_DrawData.ClosestDataPoint.Y = closestValue.Y;
                        // Z in ClosestDataPoint is overwritten only when a value was found,
                        // otherwise it keeps its previous value.
                        if (!float.IsNaN(pointValue))
                        {
                            m_DrawData.ClosestDataPoint.Z = pointValue;
                        }

                        m_DrawData.ClosestDataPoint.Tag = closestDataPoint.Tag;
                        m_DrawData.ClosestItem = (ChartNode)item;
                    }
                }
            }

            // For each matched item, a ChangeResultContent handler may supply the row text. The
            // default rows are added only when RaiseChangeResultContent returns false.
            ClearCustomResults();

            foreach (IDataCursor<PointDouble3D> closestItem in closestItems)
            {
                if (closestItem is RoundItemBase roundItem && !RaiseChangeResultContent(roundItem, new PointDouble3D(closestValue.X, closestValue.Y, closestValue.Z)))
                {
                    AddResultTableRows(roundItem);
                }
            }

            if (!float.IsNaN(closestPosition.X))
            {
                if (m_bShowTrackingPoint)
                {
                    this.UpdatePolarAxisIndicator(engine, closestPosition);
                }

                UpdatePolarAxisIndicator(engine, closestPosition);
            }

		    // This call also runs when nothing was found. ClosestItem is then null, so
		    // UpdatePolarAxisIndicator releases the indicator shapes.
		    UpdatePolarAxisIndicator(engine, closestPosition);

			// The result is NaN in both coordinates when no tracked item produced a position.
			return closestPosition;
        }


		private void AddResultTableRows(RoundItemBase series)
        {
            // Nothing is added when the result table is hidden. Initialize hides it by default.
            if (series == null || !m_bShowResultTable)
                return;

			List<string> values = new();
			string title = series.m_title.Text;
			PointLineSeriesPolar pointLineSeriesPolar = series as PointLineSeriesPolar;
			bool visible = true;
			if (pointLineSeriesPolar != null)
			{
				// A point-line series adds rows only while its points or its line are visible. Any
				// other round item counts as visible.
				visible = pointLineSeriesPolar.m_bPointsVisible || pointLineSeriesPolar.m_bLineVisible;
			}

			if (visible)
			{
				values.Clear();
				values.Add(m_DrawData.ClosestDataPoint.X.ToString());
				AddResult(series, title, "X: ", values);
				values.Clear();
				values.Add(m_DrawData.ClosestDataPoint.Y.ToString());
				AddResult(series, title, "Y: ", values);
				// Only intensity grids get a Z row. For series, Z holds the point's m_Value and is
				// reported through GetAngleAndAmplitude instead.
				if (series is IntensityGridSeriesPolar)
				{
					values.Clear();
					values.Add(m_DrawData.ClosestDataPoint.Z.ToString());
					AddResult(series, title, "Z: ", values);
				}
			}
		}


		/// <summary>
		/// Euclidean distance in screen units. For example, (0,0) and (3,4) give 5.
		/// </summary>
		internal double GetDistance(PointFloat first, PointFloat second)
		{
			double x = Math.Abs(first.X - second.X);
			double y = Math.Abs(first.Y - second.Y);

			return Math.Sqrt(x*x + y*y);
		}

		/// <summary>
		/// Returns the four corners of a box of the given size centred on center and rotated by the
		/// angle in degrees. The factor converts degrees to radians with the sign reversed. For
		/// example, a 40 by 20 box at (100,100) with an angle of 0 gives corner 0 at (80,90) and
		/// corner 3 at (80,110).
		/// </summary>
		internal Vector2[] GetRotatedCorners(SizeFloat size, double angle, PointFloat center)
        {
            float width = size.Width;
            float height = size.Height;
            float radians = (float)(-0.017453292519943295 * angle);
            Vector2 position = new(center.X, center.Y);
            Vector2[] array = new Vector2[4];
            array[0].X = -0.5f * width;
            array[0].Y = -0.5f * height;
            array[1].X = 0.5f * width;
            array[1].Y = -0.5f * height;
            array[2].X = 0.5f * width;
            array[2].Y = 0.5f * height;
            array[3].X = -0.5f * width;
            array[3].Y = 0.5f * height;
            // The rotation is applied about the origin and the translation after it, so the box
            // turns around its own centre before it is moved.
            Matrix matrix = Matrix.RotationZ(radians) * Matrix.Translation(position.X, position.Y, 0f);
            Vector2.TransformCoordinate(array, ref matrix, array);
            return array;
        }

        /// <summary>
        /// A polar series uses its line colour, and any other node uses the amplitude label border
        /// colour.
        /// </summary>
        internal override ColorRD GetColorIndicatorColor(ChartNode series)
        {
            if (series is SeriesBasePolar)
			{
				return ((SeriesBasePolar)series).m_lineStyle.m_color;
			}

			return m_Configure.m_AmplitudeLabelBorderColor;
        }

        /// <summary>
        /// A round item uses its title colour, and any other node uses the angle label border
        /// colour.
        /// </summary>
        internal override ColorRD GetSeriesTitleColor(ChartNode series)
        {
            if (series is RoundItemBase roundItem)
            {
                return roundItem.m_title.m_color;
            }

            return m_Configure.m_AngleLabelBorderColor;
        }

        internal override void Render(IRenderingEngine engine)
        {
            // The base cursor is drawn first. The polar indicator is drawn only when it is enabled
            // and FindTrackedPoint found an item.
            base.Render(engine);

            if (!m_bShowPolarAxisIndicator || m_DrawData.ClosestItem == null)
                return;

			ColorRD angleLabelBackground;
            if (m_Configure.m_bAngleLabelUseSeriesColor)
            {
                // With series colouring, the background is the series colour at alpha 100 out of
                // 255, so the plot shows through the label.
                angleLabelBackground = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(System.Windows.Media.Color.FromArgb(100, m_seriesColor.R, m_seriesColor.G, m_seriesColor.B));
            }
            else
            {
                angleLabelBackground = m_Configure.m_AngleLabelBackground;
            }

            ColorRD amplitudeLabelBackground;
            if (m_Configure.m_bAmplitudeLabelUseSeriesColor)
            {
                amplitudeLabelBackground = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(System.Windows.Media.Color.FromArgb(100, m_seriesColor.R, m_seriesColor.G, m_seriesColor.B));
            }
            else
            {
                amplitudeLabelBackground = m_Configure.m_AmplitudeLabelBackground;
            }

            // Both lines are drawn before the labels, so the label boxes cover them where they
            // overlap.
            if (ShowHaircrossLines)
            {
                if (m_Configure.m_bAmplitudeLineVisible)
                {
                    engine.DrawWithDrawData(m_amplitudeCircle);
                }
                if (m_Configure.m_bAngleLineVisible)
                {
                    engine.DrawWithDrawData(m_angleLine);
                }
            }

            if (ShowLabels)
            {
                if (m_Configure.m_bAngleLabelVisible)
                {
                    var alignment = new PointFloat(0.5f, 0.5f);
					// The box is centred on the label position, using the alignment (0.5, 0.5),
					// and rotated by the box rotation. The text item carries its own rotation,
					// which may differ from the box by 180 degrees.
					engine.DrawRotatedRectBordered(alignment, m_angleLabelPosition, m_angleLabelSize.ToRenderingType(),
                        angleLabelBackground, angleLabelBackground,
                        ElvaRo.RenderingDefinitions.Direction.Horizontal, m_angleLabelRotation,
                        ElvaRo.RenderingDefinitions.BorderType.Outer, 2f,
                        m_Configure.m_AngleLabelBorderColor,
                        m_Configure.m_AngleLabelBorderColor);

					if (m_AngleText != null)
                    {
                        engine.DrawRotatedString(m_AngleText);
                    }
                    // The arrow is drawn after the box and text, joining the label to the rim
                    // point on the data angle.
                    engine.DrawWithDrawData(m_angleLabelArrow);
				}

				if (m_Configure.m_bAmplitudeLabelVisible)
                {
					var alignment = new PointFloat(0.5f, 0.5f);
					engine.DrawRotatedRectBordered(alignment, m_amplitudeLabelPosition, m_amplitudeLabelSize.ToRenderingType(), amplitudeLabelBackground, amplitudeLabelBackground, ElvaRo.RenderingDefinitions.Direction.Horizontal, m_amplitudeLabelRotation, ElvaRo.RenderingDefinitions.BorderType.Outer, 2f, m_Configure.m_AmplitudeLabelBorderColor, m_Configure.m_AmplitudeLabelBorderColor);
					engine.DrawRotatedString(m_AmplitudeText);
				}
            }
        }

        internal bool RaiseChangeResultContent(ChartNode series, PointDouble3D value)
        {
            // With no handler, or when a handler throws, the stored text rows are cleared and
            // false is returned, so the caller adds the default rows.
            if (ChangeResultContent != null)
            {
                ViewPolarDataCursorResultTableFormatEventArgs args = new ViewPolarDataCursorResultTableFormatEventArgs();
                args.Amplitude = value.Y;
                args.Angle = value.X;
                // Value is filled only for intensity grids, and series report NaN. A grid reports
                // its cursor angle and amplitude indices, while a series reports rboaw with -1 as
                // the secondary index.
                args.Value = ((series is IntensityGridSeriesPolar) ? value.Z : double.NaN);
                if (series is IntensityGridSeriesPolar intensityGridSeriesPolar)
                {
                    args.PrimaryDataIndex = intensityGridSeriesPolar.m_iCursorAngleIndex;
                    args.SecondaryDataIndex = intensityGridSeriesPolar.m_iCursorAmplitudeIndex;
                }
                else if (series is SeriesBasePolar seriesBasePolar)
                {
                    args.PrimaryDataIndex = seriesBasePolar.rboaw;
                    args.SecondaryDataIndex = -1;
                }

                args.Series = series;
                try
                {
                    // The text row is added only after the handler returns. An exception skips the
                    // add and falls through to the clearing below.
                    ChangeResultContent(this, args);
                    this.m_results.m_textRows.Add(new Tuple<ChartNode, string>(series, args.ResultContent));
                    return true;
                }
                catch
                {
                }
            }

            this.m_results.m_textRows.Clear();
            return false;
        }

		/// <inheritdoc cref="DataCursor.Dispose"/>
		protected override void Dispose(bool disposing)
        {
            // Text items and configuration are disposed only when disposing is true, but every
            // reference is set to null in both cases before the base cleanup.
            if (disposing)
            {
                m_angleLabelArrow?.Dispose();
                m_indicatorShape?.Dispose();
                m_amplitudeCircle?.Dispose();
                m_angleLine?.Dispose();
                m_AmplitudeText?.Dispose();
                m_AngleText?.Dispose();
                m_Configure?.Dispose();
            }
			m_Configure = null;
            m_AngleText = null;
            m_AmplitudeText = null;
            m_angleLabelArrow = null;
            m_indicatorShape = null;
            m_amplitudeCircle = null;
            m_angleLine = null;
            base.Dispose(disposing);
        }

		/// <summary>
		/// Empty string.
		/// </summary>
		public override string ToString()
        {
            return "";
        }

		/// <summary>
		/// Gets tracking point's angle and amplitude values.
		/// </summary>
		/// <returns>Angle in degrees.</returns>
		/// <returns>Amplitude.</returns>
		/// <returns>Z-value: Variation, i.e., the value of Series data point.</returns>
		/// <returns>Tag as Object, for arbitrary use.</returns>
		public PointDouble3D GetAngleAndAmplitude()
        {
            // Returns the angle, amplitude, value and tag stored by the latest FindTrackedPoint.
            // ClosestDataPoint is not reset when a search finds nothing, so the last match is
            // returned.
            return new PointDouble3D(m_DrawData.ClosestDataPoint.X, 
                m_DrawData.ClosestDataPoint.Y, 
                m_DrawData.ClosestDataPoint.Z, 
                m_DrawData.ClosestDataPoint.Tag);
        }
	}
}
