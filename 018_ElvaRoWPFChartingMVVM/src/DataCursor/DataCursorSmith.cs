using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using System;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Views.ViewSmith;
using ElvaRo.WPF.ChartingMVVM.SeriesSmith;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Extensions;
using System.Collections.Generic;
using SharpDX;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.Common.InternalEnums;

namespace ElvaRo.WPF.ChartingMVVM.DataCursor
{
    using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
    using SizeFloat = ElvaRo.RenderingDefinitions.SizeFloat;

	/// <summary>
	/// Represents DataCursor tool which shows information about datapoint closest to mouse cursor.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[DescriptionAttribute("DataCursor shows information about the closest data value to the mouse cursor.")]//"DataCursor shows information about the closest data value to the mouse cursor."
	public class DataCursorSmith : DataCursor
	{
		[NonSerialized]
		internal MouseEventState m_mouseEventState;

		internal bool m_bShowSmithAxisIndicator;

		[NonSerialized]
		private UnmanagedDrawData m_drawDataRealBackground;

		[NonSerialized]
		private UnmanagedDrawData drawDataImgBackground;

		[NonSerialized]
		private UnmanagedDrawData m_drawDataImgLine;

		[NonSerialized]
		private UnmanagedDrawData m_drawDataRealLine;

		[NonSerialized]
		internal DrawData m_drawDataRealLabel;

		[NonSerialized]
		internal DrawData m_drawDataImgLabel;

		[NonSerialized]
		private PointFloat m_imgValueLabelPosition;

		[NonSerialized]
		private PointFloat m_realValueLabelPosition;

		[NonSerialized]
		private double realValueLabelRotationDegrees;

		[NonSerialized]
		private double imgValueLabelRotationDegrees;

		[NonSerialized]
		private SizeFloat m_realLabelSize;

		[NonSerialized]
		private SizeFloat m_imgValueLabelSize;

		[NonSerialized]
		private ColorRD realVallabelColor;

		internal ConfigureSmith m_Configure;

		#region ctor
		internal HookedLines GetHookedLines() => new HookedLines(m_labelFontRD.FamilyName, m_labelFontRD.Size, this.m_labelFont.Bold, this.m_labelFont.Italic);
		#endregion

		/// <summary>
		/// Description for DataCursor.
		/// </summary>
		public DataCursorSmith() : this(null) { }

		/// <summary>
		/// Description for DataCursor.
		/// </summary>
		/// <param name="owner">owner object</param>
		public DataCursorSmith(IChartNode owner) : base(owner)
		{
			Init();
		}
		void Init()
		{
			m_mouseEventState = new MouseEventState();

			m_bShowSmithAxisIndicator = true;
			

			m_Configure = new ConfigureSmith(this);
			m_bShowResultTable = false;
			InitDependencyValues();
		}

		

		#region change flags
		internal override bool SetSubNodeOwners(IChartNodeInt owner)
		{
			var hasChanged = base.SetSubNodeOwners(owner);
			
			
			if(m_results!=null)
			{
				// The results, configuration and tracking-point style are checked too, so a change
				// in any of them triggers a redraw.
				hasChanged |= m_results.SetSubNodeOwners(this);
			}
			if(m_Configure!=null)
			{
				hasChanged |= m_Configure.SetSubNodeOwners(this);
			}

			if(this.m_trackingPointStyle!=null)
			{
				hasChanged |= this.m_trackingPointStyle.SetSubNodeOwners(this);
			}


			return hasChanged;
		}


		void InitDependencyValues()
		{
			// These seed the dependency properties from the fields without overriding local
			// values. The indicator property is seeded from m_bShowColorIndicator, not from
			// m_bShowSmithAxisIndicator.
			SetCurrentValue(ShowSmithAxisIndicatorProperty, this.m_bShowColorIndicator);
			SetCurrentValue(DataCursor.ShowResultTableProperty, this.m_bShowResultTable);
			SetCurrentValue(ConfigureProperty, this.m_Configure);
			SetCurrentValue(TrackingPointStyleProperty, this.m_trackingPointStyle);
		}
		#endregion

		#region dispose

		internal override void UpdateTrackingState(bool disposing)
		{
			if(disposing)
			{
				if(m_mouseEventState!=null)
				{
					m_mouseEventState.Dispose();
				}
				if(m_Configure!=null)
				{
					m_Configure.Dispose();
				}

				// Both references are nulled after disposal. DrawAxisIndicator returns early on a
				// null configuration, but DrawObject reads m_mouseEventState without a null check.
				m_Configure = null;

				m_mouseEventState = null;
			}
		}
		#endregion

		#region FreeDrawData
		internal override void FreeDrawData(FreeDrawDataReason eFreeType)
		{
			base.FreeDrawData(eFreeType);
			
			// The unmanaged indicator geometry is freed only for EngineChanged; for other free
			// types it is kept and rebuilt on the next mouse move.
			if(eFreeType == FreeDrawDataReason.EngineChanged)
			{
				m_drawDataRealLine.NullSafeDispose();
				drawDataImgBackground.NullSafeDispose();
				m_drawDataImgLine.NullSafeDispose();
				m_drawDataRealBackground.NullSafeDispose();

				m_drawDataRealLine = null;
				drawDataImgBackground = null;
				m_drawDataImgLine = null;
				m_drawDataRealBackground = null;
			
			}
		}
		#endregion

		internal void DrawAxisIndicator(IRenderingEngine renderingEngine, PointFloat mouseLocation)
		{
			// When there is nothing to show, the unmanaged line and background geometry is
			// disposed and nulled, so DrawObject never draws stale shapes from an earlier hit.
			if(!m_bShowSmithAxisIndicator
				|| this.m_mouseEventState.m_targetSeries == null
				|| this.m_Configure == null
				)
			{
				m_drawDataRealLine.NullSafeDispose();
				drawDataImgBackground.NullSafeDispose();
				m_drawDataImgLine.NullSafeDispose();
				m_drawDataRealBackground.NullSafeDispose();

				m_drawDataRealLine = null;
				drawDataImgBackground = null;
				m_drawDataRealBackground = null;
				m_drawDataImgLine = null;
				
				return;
			}




			var axis = AxisCursor.ViewSmith.m_Axis;

			// Label color follows the color style of the series:
			if((this.m_mouseEventState.m_targetSeries as SeriesBaseSmith).ColorStyle == PolarColorStyle.PalettedByAmplitude)
			{
				(this.m_mouseEventState.m_targetSeries as SeriesBaseSmith).ValueRangePalette.GetColorByValue(this.m_mouseEventState.m_coordData.Y, out System.Windows.Media.Color penColor);
				realVallabelColor = penColor;
			}
			else if((this.m_mouseEventState.m_targetSeries as SeriesBaseSmith).ColorStyle == PolarColorStyle.SingleColor)
			{
				realVallabelColor = Utils.ToColorRD((this.m_mouseEventState.m_targetSeries as SeriesBaseSmith).LineStyle.Color);
			}
			else if((this.m_mouseEventState.m_targetSeries as SeriesBaseSmith).ColorStyle == PolarColorStyle.PalettedByAngle)
			{
				(this.m_mouseEventState.m_targetSeries as SeriesBaseSmith).ValueRangePalette.GetColorByValue(this.m_mouseEventState.m_coordData.X, out System.Windows.Media.Color penColor);
				realVallabelColor = penColor;
			}
			else if((this.m_mouseEventState.m_targetSeries as SeriesBaseSmith).ColorStyle == PolarColorStyle.PalettedByValue)
			{
				(this.m_mouseEventState.m_targetSeries as SeriesBaseSmith).ValueRangePalette.GetColorByValue(this.m_mouseEventState.m_coordData.Z, out System.Windows.Media.Color penColor);
				realVallabelColor = penColor;
			}

			AxisSmith sA = (m_mouseEventState.m_targetSeries as SeriesBaseSmith).m_SMAxisSmith;
			double radius = (m_mouseEventState.m_targetSeries as SeriesBaseSmith).m_SMAxisSmith.m_dDiameter/2;


			double r, i;
			// Z of -1 marks a hit with no point index, so the mouse coordinates are used as they
			// are; any other Z is cast to int and used as the index into the series points to read
			// the stored real and imaginary values.
			if(m_mouseEventState.m_coordData.Z == -1)
			{
				r = m_mouseEventState.m_coordData.X;
				i = m_mouseEventState.m_coordData.Y;
			}
			else
			{
				r = (m_mouseEventState.m_targetSeries as PointLineSeriesSmith).Points[(int)m_mouseEventState.m_coordData.Z].m_Real;
				i = (m_mouseEventState.m_targetSeries as PointLineSeriesSmith).Points[(int)m_mouseEventState.m_coordData.Z].m_Img;
			}





			string s = "";
			if(axis.ShowAbsoluteValues)
			{
				s = r.ToString("E2");
			}
			else
			{
				double rr = axis.AbsToNorm(r);
				s = rr.ToString("E2");
			}

			// Real value label:
			RectangleRD dataRealLabel = AxisCursor.m_fnGetLabelSizes(s, GetHookedLines());
			m_realLabelSize = dataRealLabel.Size;

			// The real label sits where the real value meets the horizontal axis (imaginary part
			// 0). A NaN position means that value cannot be mapped, and the indicator keeps its
			// earlier label data.
			m_realValueLabelPosition = Utils.ToPointFloat(sA.ValueToCoord(new PointSmith(r, 0, null), false));
			if(m_realValueLabelPosition.IsNaN)
			{
				return;
			}

			PointSmith centerValue = (m_mouseEventState.m_targetSeries as SeriesBaseSmith).m_SMAxisSmith.CoordToValue(new PointFloat(sA.m_coordCenter.X, sA.m_coordCenter.Y), false);
			sA.m_bDiamAxisLineVisible = true;

			// Padding of 10 by 4 px around the text is used for the background box drawn in
			// DrawObject, and is added after the label DrawData has been built from the unpadded
			// size.
			m_realLabelSize.Width += 10;
			m_realLabelSize.Height += 4;

			// The real label stands perpendicular to the horizontal diameter, flipped to 270
			// degrees when the axis is reversed.
			realValueLabelRotationDegrees = sA.m_bReversed ? 270 : 90;

			// Initialize cached real val label:
			m_drawDataRealLabel = new DrawData(this, null, s, m_realValueLabelPosition, this.GetHookedLines(), m_Configure.m_bRealLabelDynamicColor ? realVallabelColor : m_Configure.m_RealLabelForeground, PresetColors.Transparent, PresetColors.Transparent, realValueLabelRotationDegrees, ref dataRealLabel);

			PointFloat dotPoints11 = Utils.ToPointFloat(sA.ValueToCoord(new PointSmith(r, centerValue.m_dValue, null), false));
			// PointFloatCenter is the right end of the horizontal diameter, the center X plus the
			// radius.
			PointFloat PointFloatCenter = new PointFloat((float)(sA.m_coordCenter.X + sA.m_dDiameter / 2), sA.m_coordCenter.Y);
			double lenghtL = GetDistanceTwoPoints(dotPoints11, PointFloatCenter);

			PointFloat[] xyData1 = null;
			RectangleRD tmp_RectRD1 = default(RectangleRD);
			// XXX is halfway between the real label and the right end of the diameter. Example:
			// label at x=100 and end at x=300 gives 200. A circle of radius lenghtL/2 is drawn
			// around it.
			double XXX = m_realValueLabelPosition.X - (m_realValueLabelPosition.X - PointFloatCenter.X) / 2;
			PointFloat nextPointXaxis = new PointFloat((float)XXX, sA.m_coordCenter.Y);
			renderingEngine.CreateLine(nextPointXaxis, 0, 2 * Math.PI, 0, 0, lenghtL / 2, m_Configure.m_RealLineStyle.m_color, m_Configure.m_RealLineStyle.m_color, m_Configure.m_RealLineStyle.m_dWidth, false, (PatternRD)m_Configure.m_RealLineStyle.m_enumPattern, m_Configure.m_RealLineStyle.m_iPatternScale, ref xyData1, ref tmp_RectRD1, ref m_drawDataRealLine);

			// A coordinate 400 px beyond the right edge is mapped back to a value, then paired
			// with the imaginary part i. m_imgValueLabelSize here still holds the size from the
			// previous call, because it is reassigned further down.
			PointSmith polGetDistAxis = new PointSmith(sA.CoordToValue(new PointFloat((float)(sA.m_coordCenter.X + radius + 400 + m_imgValueLabelSize.Width / 2), sA.m_coordCenter.Y), false).m_dValue, i, null);
			PointFloat dotPoints = Utils.ToPointFloat(sA.ValueToCoord(polGetDistAxis, false));
			m_imgValueLabelPosition = new PointFloat(dotPoints.X, dotPoints.Y);

			String s1 = "";

			if(axis.ShowAbsoluteValues)
			{
				s1 = i.ToString("E2");
			}
			else
			{
				double ii = axis.AbsToNorm(i);
				s1 = ii.ToString("E2");
			}


			RectangleRD imgValuerealLabel = AxisCursor.m_fnGetLabelSizes(s1, GetHookedLines());
			m_imgValueLabelSize = imgValuerealLabel.Size;

			polGetDistAxis.SetReferenceValue(axis.m_dRefValue);

			// The angle from the chart center to the imaginary label anchor, in degrees. Y is
			// negated because screen Y points downward. Example: an anchor straight above the
			// center gives 90.
			imgValueLabelRotationDegrees = System.Math.Atan2((-1 * (m_imgValueLabelPosition.Y - sA.m_coordCenter.Y)), (m_imgValueLabelPosition.X - sA.m_coordCenter.X)).RadToDeg();



			// The label is pushed outward along that same angle by 40 px plus half the text width,
			// so it clears the anchor point.
			double distImgGet = 40 + imgValuerealLabel.Size.Width / 2;
			m_imgValueLabelPosition.X = m_imgValueLabelPosition.X + (float)(distImgGet * Math.Cos(Extensions.Extensions.DegToRad(imgValueLabelRotationDegrees)));
			m_imgValueLabelPosition.Y = m_imgValueLabelPosition.Y - (float)(distImgGet * Math.Sin(Extensions.Extensions.DegToRad(imgValueLabelRotationDegrees)));

			// Angles in the left half-plane ([90,180] or [-180,-90]) are turned by 180 degrees so
			// the text never reads upside down. Example: 135 becomes -45.
			m_drawDataImgLabel = new DrawData(this, null, s1, m_imgValueLabelPosition, this.GetHookedLines(), m_Configure.m_bImgLabelDynamicColor ? realVallabelColor : m_Configure.m_ImgLabelForeground, PresetColors.Transparent, PresetColors.Transparent, imgValueLabelRotationDegrees <= 180 && imgValueLabelRotationDegrees >= 90 || imgValueLabelRotationDegrees >= -180 && imgValueLabelRotationDegrees <= -90 ? imgValueLabelRotationDegrees - 180 : imgValueLabelRotationDegrees, ref imgValuerealLabel);

			m_imgValueLabelSize.Width += 10;
			m_imgValueLabelSize.Height += 4;

			#region background Get label rectangle

			SizeFloat textSizeGet = m_imgValueLabelSize;
			// The background polygon is 4 px larger than the padded label on each dimension.
			textSizeGet.Width += 4;
			textSizeGet.Height += 4;
			Vector2[] rectPointsWithoutTranslation = GetPolygonXYForRotatedLabel(textSizeGet, imgValueLabelRotationDegrees, m_imgValueLabelPosition);
			// Corners 0 and 3 of the rotated box plus the anchor point form a triangle that joins
			// the label to the curve.
			renderingEngine.CreateUnmanagedRectangle(ref this.drawDataImgBackground, new PointFloat[3] {new PointFloat(){
					X=rectPointsWithoutTranslation[0].X,Y=rectPointsWithoutTranslation[0].Y
			},
			new PointFloat(){
				X=rectPointsWithoutTranslation[3].X,Y=rectPointsWithoutTranslation[3].Y
			}
			,
			new PointFloat(){
				X=dotPoints.X,Y=dotPoints.Y
			}
			},m_Configure.m_ImgBorderColor, true);

			#endregion



			renderingEngine.CreateLine(nextPointXaxis, 0, 2 * Math.PI, 0, 0, lenghtL / 2, m_Configure.m_ImgLineStyle.m_color, m_Configure.m_ImgLineStyle.m_color, m_Configure.m_ImgLineStyle.m_dWidth, false, (PatternRD)m_Configure.m_ImgLineStyle.m_enumPattern, m_Configure.m_ImgLineStyle.m_iPatternScale, ref xyData1, ref tmp_RectRD1, ref m_drawDataImgLine);


			RectangleRD panelRect = AxisCursor.m_viewSmith.m_rectPanel;
			DrawData labelDataXXX = null;
			double subTickKXXX = 0;
			PointFloat labelLocKXXX = new PointFloat();
			// CreateLines writes to m_drawDataImgLine through an out parameter, replacing the
			// circle created with CreateLine just above without disposing it.
			sA.CreateLines(polGetDistAxis.m_dValue, AxisSmith.SegmentState.Normal, m_Configure.m_ImgLineStyle, new HookedLines("S11", 12), (ColorRD)System.Windows.Media.Color.FromArgb((byte)255, (byte)255, (byte)255, (byte)255), panelRect, radius, out m_drawDataImgLine, out labelDataXXX, ref subTickKXXX, out labelLocKXXX);
		}

		internal override PointFloat TrackPosition(IRenderingEngine renderingEngine, PointFloat mouseLocation, bool bForceUIUpdate)
		{
			if(m_mouseEventState==null)
			{
				// The state can be null after DisposeChildren, so it is created again on demand.
				m_mouseEventState = new MouseEventState();
			}

			IList<IDataCursor<PointDouble3D>> searchableData = new List<IDataCursor<PointDouble3D>>();

			PointLineSeriesSmithCollection m_Seriesittp = AxisCursor.ViewSmith.PointLineSeries;

			// The result table is notified before the search so it can refresh for this mouse
			// move.
			m_results.TrackPosition();

			foreach (PointLineSeriesSmith series in m_Seriesittp)
			{
				IDataCursor<PointDouble3D> cursor = series as IDataCursor<PointDouble3D>;
				// Only series that implement IDataCursor and have tracking enabled take part in
				// the search.
				if (cursor != null && series.m_bEnableCursorTracking)
				{
					searchableData.Add(cursor);
				}
			}


			// Starting at float.MaxValue makes the first valid hit always win. If no series yields
			// a pixel coordinate, nearestPointGet stays NaN and no marker or crosshair is drawn.
			float findDistancePixel = float.MaxValue;
			PointFloat nearestPointGet = new PointFloat(float.NaN, float.NaN);

			// The target is cleared before each search, so DrawAxisIndicator frees its geometry
			// when nothing is hit.
			m_mouseEventState.m_targetSeries = null;

			PointDouble3D nearestPointCoordinatesInSeriesCoordinates = new PointDouble3D(double.NaN, double.NaN, double.NaN);

			List<IDataCursor<PointDouble3D>> pointsGet = new List<IDataCursor<PointDouble3D>>();

			pointsGet.Clear();
			foreach (var series in searchableData)
			{
				PointDouble3D cord;
				PointFloat m_coordPixelG;

				// Convert mouse position to coordinate space of the series
				cord = series.MouseLocationToCoordinates(mouseLocation, this, out m_coordPixelG, out float fxxx);

				if (!m_coordPixelG.IsNaN)
				{
					// tempMouseCoord is never assigned, so Z always falls through to -1 in the
					// branches below.
					float tempMouseCoord = float.NaN;

					// The distance from the mouse is recomputed here with GetDistanceYAxis,
					// replacing the value the series returned in fxxx, so every series is ranked
					// by the same measure.
					fxxx = MathRoutines.GetDistanceYAxis(m_coordPixelG, mouseLocation);

					// Ties are kept as well as strict improvements, so several series that share
					// the nearest point all reach ProcessMouseLocationData and the result table.
					if (fxxx <= findDistancePixel)
					{
						if (fxxx == findDistancePixel)
						{
							// An exact tie only joins the set when its value matches the current
							// nearest value; the reference coordinates are not updated, so later
							// ties are still compared against the first winner.
							if (cord.X == nearestPointCoordinatesInSeriesCoordinates.X && cord.Y == nearestPointCoordinatesInSeriesCoordinates.Y)
							{
								pointsGet.Add(series);
								findDistancePixel = fxxx;
								nearestPointGet = m_coordPixelG;
								m_mouseEventState.m_coordData.X = cord.X;
								m_mouseEventState.m_coordData.Y = cord.Y;
								if (!float.IsNaN(tempMouseCoord)) m_mouseEventState.m_coordData.Z = tempMouseCoord;
								else m_mouseEventState.m_coordData.Z = -1;
								m_mouseEventState.m_coordData.Tag = cord.Tag;
								m_mouseEventState.m_targetSeries = series as PointLineSeriesSmith;
							}
							else
							{
								double KXX = cord.X - nearestPointCoordinatesInSeriesCoordinates.X;
								double KXY = cord.Y - nearestPointCoordinatesInSeriesCoordinates.Y;
								if (KXX < 0)
								{
									KXX = -KXX;
								}
								if (KXY < 0)
								{
									KXY = -KXY;
								}
								{


									// Both differences below 1e-6 (Log10 less than -6) count as
									// the same point. A difference of zero gives negative
									// infinity, which also passes. Example: differences of 5e-7
									// and 2e-8 give about -6.3 and -7.7, so the series is added.
									double resultXxx = Math.Log10(KXX);
									double resultXY = Math.Log10(KXY);

									if (resultXxx < -6 && resultXY < -6)
									{
										pointsGet.Add(series);
										findDistancePixel = fxxx;
										nearestPointGet = m_coordPixelG;
										m_mouseEventState.m_coordData.X = cord.X;
										m_mouseEventState.m_coordData.Y = cord.Y;
										if (!float.IsNaN(tempMouseCoord)) m_mouseEventState.m_coordData.Z = tempMouseCoord;
										else m_mouseEventState.m_coordData.Z = -1;
										m_mouseEventState.m_coordData.Tag = cord.Tag;
										m_mouseEventState.m_targetSeries = series as PointLineSeriesSmith;
									}
								}
							}
						}
						else
						{
							// A strictly closer hit starts a new set; earlier ties are dropped and
							// this series becomes the reference for the comparisons that follow.
							pointsGet.Clear();
							nearestPointGet = m_coordPixelG;
							findDistancePixel = fxxx;
							nearestPointCoordinatesInSeriesCoordinates = cord;
							pointsGet.Add(series);
							m_mouseEventState.m_coordData.X = nearestPointCoordinatesInSeriesCoordinates.X;
							m_mouseEventState.m_coordData.Y = nearestPointCoordinatesInSeriesCoordinates.Y;
							if (!float.IsNaN(tempMouseCoord)) m_mouseEventState.m_coordData.Z = tempMouseCoord;
							else m_mouseEventState.m_coordData.Z = -1;
							m_mouseEventState.m_coordData.Tag = cord.Tag;


							m_mouseEventState.m_targetSeries = series as PointLineSeriesSmith;
						}
					}
				}
			}

			foreach (var test in pointsGet)
			{
				if (test is PointLineSeriesSmith selected)
				{
					ProcessMouseLocationData(selected);
				}
			}

			if (!float.IsNaN(nearestPointGet.X))
			{
				if (m_bShowTrackingPoint) DrawMarker(renderingEngine, nearestPointGet);

				DrawCrossHair(renderingEngine, nearestPointGet);
			}

			// This runs even when no point was found, so the indicator geometry can be released in
			// that case.
			DrawAxisIndicator(renderingEngine, nearestPointGet);

			return nearestPointGet;
		}
		void ProcessMouseLocationData(PointLineSeriesSmith selected)
		{
			// Nothing is written unless the result table is turned on. Each selected series adds
			// two rows, real then imaginary.
			if (selected == null || !m_bShowResultTable) return;


			List<string> valueStrings = new List<string>();

			string seriesName = null;
			seriesName = selected.Title.Text;
			
			if(selected.PointsVisible || selected.LineVisible)
			{
				valueStrings.Clear();

				// The table follows the same absolute or normalized choice as the axis labels.
				if(AxisCursor.ViewSmith.m_Axis.ShowAbsoluteValues)
				{
					valueStrings.Add(m_mouseEventState.m_coordData.X.ToString());

					AddResultRow(selected, seriesName, "Réel", valueStrings);
					valueStrings.Clear();
					valueStrings.Add(m_mouseEventState.m_coordData.Y.ToString());
					
					AddResultRow(selected, seriesName, "Img", valueStrings);
				}
				else
				{
					
					valueStrings.Add(AxisCursor.ViewSmith.m_Axis.AbsToNorm(m_mouseEventState.m_coordData.X).ToString());

					AddResultRow(selected, seriesName, "Réel", valueStrings);
					valueStrings.Clear();
					valueStrings.Add(AxisCursor.ViewSmith.m_Axis.AbsToNorm(m_mouseEventState.m_coordData.Y).ToString());
					
					AddResultRow(selected, seriesName, "Img", valueStrings);
				}
			}
		}

		#region GetPolygonXYForRotatedLabel
		internal double GetDistanceTwoPoints(PointFloat pointA, PointFloat pointB)
		{
			double horizlength = Math.Abs(pointA.X - pointB.X);
			double vertLength  = Math.Abs(pointA.Y - pointB.Y);
			return Math.Sqrt(horizlength * horizlength + vertLength * vertLength);
		}
		internal Vector2[] GetPolygonXYForRotatedLabel(SizeFloat size, double labelRotation, PointFloat location)
		{
			float width = size.Width;
			float height = size.Height;

			// The angle is negated to turn screen-space degrees, where positive is
			// counter-clockwise, into the rotation that Matrix.RotationZ expects in Y-down pixel
			// space.
			float radianRotation = -(float)(Math.PI / 180 * labelRotation);

			Vector2 movementVec = new Vector2(location.X, location.Y);

			// First determine rectangle around the target, the rotate it.
			Vector2[] rect = new Vector2[4];

			// Top-left
			rect[0].X = -0.5f * (float)width;
			rect[0].Y = -0.5f * (float)height;

			// Top-right
			rect[1].X = 0.5f * (float)width;
			rect[1].Y = -0.5f * (float)height;

			// Bottom-right
			rect[2].X = 0.5f * (float)width;
			rect[2].Y = 0.5f * (float)height;

			// Bottom-left
			rect[3].X = -0.5f * (float)width;
			rect[3].Y = 0.5f * (float)height;

			// Then rotate
			SharpDX.Matrix rotationMatrix = SharpDX.Matrix.RotationZ(radianRotation) * SharpDX.Matrix.Translation(movementVec.X, movementVec.Y, 0);
			// The transform is done in place on rect, so the returned corners are already in pixel
			// coordinates.
			Vector2.TransformCoordinate(rect, ref rotationMatrix, rect);


			return rect;
		}
		#endregion

		#region GetPointFloatColorValueAt
		internal override ColorRD GetIndicatorColor(ChartNode series)
		{

			return (series as PointLineSeriesSmith).m_lineStyle.m_color;
		}
		internal override ColorRD GetTitleColor(ChartNode series)
		{

			return (series as PointLineSeriesSmith).m_title.m_color;
		}
		#endregion

		#region Overriden methods
		/// <summary>
		/// Draws the contents of the dataCursor object
		/// </summary>
		/// <param name="renderingEngine">DXEngine interface</param>
		internal override void Render(IRenderingEngine renderingEngine)
		{
			base.Render(renderingEngine);
			if(m_bShowSmithAxisIndicator
				&& this.m_mouseEventState.m_targetSeries != null
				)
			{
				//Get real label colors:

				ElvaRo.RenderingDefinitions.ColorRD realLabelBGColor;
				if(this.m_Configure.m_bRealLabelDynamicColor)
				{
					// A dynamic background uses the series colour at alpha 100 of 255, roughly 40
					// percent opacity, so the text on top stays readable.
					realLabelBGColor = Utils.ToColorRD(System.Windows.Media.Color.FromArgb(100, this.realVallabelColor.R, this.realVallabelColor.G, this.realVallabelColor.B));
				}
				else
				{
					realLabelBGColor = this.m_Configure.m_RealLabelBackground;
				}

				//Get img label colors:

				ElvaRo.RenderingDefinitions.ColorRD imgLabelBGColor;
				if(this.m_Configure.m_bImgLabelDynamicColor)
				{
					// The imaginary background also takes realVallabelColor, because one series
					// colour drives both labels.
					imgLabelBGColor = Utils.ToColorRD(System.Windows.Media.Color.FromArgb(100, this.realVallabelColor.R, this.realVallabelColor.G, this.realVallabelColor.B));
				}
				else
				{
					imgLabelBGColor = this.m_Configure.m_ImgLabelBackground;
				}



				if(ShowHaircrossLines)
				{
					// Axis indicaator(img Line):
					if(m_Configure.m_bImgLineVisible)
					{
						renderingEngine.DrawUnmanagedData(this.m_drawDataImgLine);
					}

					// Axis indicator(real Line):
					if(m_Configure.m_bRealLineVisible)
					{
						renderingEngine.DrawUnmanagedData(m_drawDataRealLine);
					}

				}

				if(ShowLabels)
				{
					//Axis indicator(real back):
					if(m_Configure.m_bRealLabelVisible)
					{
						// The box is anchored at its center (0.5, 0.5) and rotated with the label,
						// so it sits under the text.
						renderingEngine.DrawHookedText(
							new PointFloat()
							{ X=0.5f, Y=0.5f
							}
							, this.m_realValueLabelPosition
							, this.m_realLabelSize
							, realLabelBGColor
							, realLabelBGColor
							, SpecialSideOffset.Inner
							, this.realValueLabelRotationDegrees
							, SpecialLineLength.FromParent
							, 2
							, this.m_Configure.m_RealBorderColor
							, this.m_Configure.m_RealBorderColor
							);

						// Axis indicaator real label:
						renderingEngine.DrawUnmanagedTextHooked(this.m_drawDataRealLabel);
					}

					//Axis indicaator(img back):
					if(m_Configure.m_bImgLabelVisible)
					{
						//Axis indicator(img back):
						renderingEngine.DrawHookedText(
							new PointFloat()
							{ X=0.5f, Y=0.5f
							}
							, this.m_imgValueLabelPosition
							, this.m_imgValueLabelSize
							, imgLabelBGColor
							, imgLabelBGColor
							, SpecialSideOffset.Inner
							, this.imgValueLabelRotationDegrees
							, SpecialLineLength.FromParent
							, 2
							, this.m_Configure.m_ImgBorderColor
							, this.m_Configure.m_ImgBorderColor
							);


						// Axis indicator img label:
						renderingEngine.DrawUnmanagedTextHooked(this.m_drawDataImgLabel);

						// Axis indicator img label background:
						renderingEngine.DrawUnmanagedData(this.drawDataImgBackground);
					}
				}
			}
		}
		/// <summary>
		/// Disposes all allocated unmanaged resources
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				m_drawDataRealLine.NullSafeDispose();
				drawDataImgBackground.NullSafeDispose();
				m_drawDataImgLine.NullSafeDispose();
				m_drawDataRealBackground.NullSafeDispose();
			}

			// The fields are nulled even when disposing is false, so a second dispose pass does
			// not reach the same handles again.
			m_drawDataRealLine = null;
			drawDataImgBackground = null;
			m_drawDataImgLine = null;
			m_drawDataRealBackground = null;

			base.Dispose(disposing);
		}

		public override string ToString()
		{
			return "";
		}
		#endregion // Overriden methods

		#region Get Img & Real
		/// <summary>
		/// Returns the latest x- and y-coordinates of mouse pointer.
		/// </summary>
		/// <returns>PointDouble3D type object containing X and Y double-type coordinates of mouse pointer,
		/// either in axis value or pixel-coordinates.</returns>
		public PointDouble3D GetImgAndReal()
		{
			return new PointDouble3D(this.m_mouseEventState.m_coordData.X, this.m_mouseEventState.m_coordData.Y, this.m_mouseEventState.m_coordData.Z, this.m_mouseEventState.m_coordData.Tag);

		}
		#endregion
		#region ShowSmithAxisIndicator
		/// <summary>
		/// ShowPolarAxisIndicator. This is a dependency property.
		/// </summary>
		[DescriptionAttribute("ShowPolarAxisIndicator. This is a dependency property.")]//ShowPolarAxisIndicator. This is a dependency property.
		public bool ShowSmithAxisIndicator
		{
			get { return (bool)GetValue(ShowSmithAxisIndicatorProperty); }
			set { SetValue(ShowSmithAxisIndicatorProperty, value); }
		}
		/// <summary>
		/// ShowPolarAxisIndicator. This is a dependency property. Identifies the ShowPolarAxisIndicator dependency property.
		/// </summary>
		public static readonly DependencyProperty ShowSmithAxisIndicatorProperty = ChartNode.RegisterDependencyProperty<bool, DataCursorSmith>("ShowSmithAxisIndicator", false, new PropertyChangedCallback(OnShowSmithAxisIndicatorChanged), null, null);

		/// <summary>
		/// Callback method handling property changes
		/// </summary>
		/// <param name="d">reference to DependencyObject object</param>
		/// <param name="e">DependencyPropertyChangedEventArgs structure containing event data</param>
		/// 
		internal static void OnShowSmithAxisIndicatorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var dataCursor = (DataCursorSmith)d;
			// A redraw is requested only when the stored flag really changes.
			if(ChartNode.SetIfChanged<bool>(ref dataCursor.m_bShowSmithAxisIndicator, (bool)e.NewValue))
			{
				dataCursor.ModifyPropertyValue(0, null);
			}
		}
		#endregion
		#region Configure
		/// <summary>
		/// Configure. This is a dependency property.
		/// </summary>
		[DescriptionAttribute("Configure. This is a dependency property.")]//Configure. This is a dependency property.
		public ConfigureSmith Configure
		{
			get { return (ConfigureSmith)GetValue(ConfigureProperty); }
			set { SetValue(ConfigureProperty, value); }
		}
		/// <summary>
		/// Configure. This is a dependency property. Identifies the Configure dependency property.
		/// </summary>
		public static readonly DependencyProperty ConfigureProperty = ChartNode.RegisterDependencyProperty<ConfigureSmith, DataCursorSmith>("Configure", null, new PropertyChangedCallback(OnConfigureChanged), null, null);

		/// <summary>
		/// Callback method handling property changes.
		/// </summary>
		/// <param name="d">reference to DependencyObject object.</param>
		/// <param name="e">DependencyPropertyChangedEventArgs structure containing event data.</param>
		internal static void OnConfigureChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var dataCursor = (DataCursorSmith)d;
			// Reference inequality is the test, so setting the same ConfigureSmith instance again
			// does not trigger a redraw.
			if(e.NewValue!=e.OldValue)
			{
				dataCursor.m_Configure = (ConfigureSmith)e.NewValue;
				dataCursor.ModifyPropertyValue(0, null);
			}
		}
		#endregion



		#region TrackingPointStyle
		/// <summary>
		/// Gets and sets tracking point style. This is a dependency property.
		/// </summary>
		[DescriptionAttribute("Gets and sets tracking point style. This is a dependency property.")]//Gets and sets tracking point style. This is a dependency property.
		public PointShapeStyle TrackingPointStyle
		{
			get { return (PointShapeStyle)GetValue(TrackingPointStyleProperty); }
			set { SetValue(TrackingPointStyleProperty, value); }
		}

		/// <summary>
		/// Gets and sets tracking point style. This is a dependency property. Identifies the TrackingPointStyle dependency property.
		/// </summary>
		public static readonly DependencyProperty TrackingPointStyleProperty = ChartNode.RegisterDependencyProperty<PointShapeStyle, DataCursorSmith>("TrackingPointStyle", null, new PropertyChangedCallback(DataCursor.OnTrackingPointStyleChanged), null, null);
		#endregion

	}
}
