/*
 * Computes the 3D placement of an axis drawn along one edge of a plot box: its line and thickened
 * base, two rectangular drag nibs at its ends, the span of its major and minor ticks, and a box
 * that widens the axis by the view's wheel area thickness. SetAxisPosition picks a case from the
 * plane and the axis dimension. It insets the axis ends when mouse scaling needs room for the
 * nibs, and moves the nibs to the other side of the line for some axis locations. SetTickThickness
 * and SetTitleThickness turn the same major and minor tick styles into signed offsets, using tick
 * line length, alignment and an inside or outside choice. None of the three calls another; they
 * share only how they read the axis's tick styles.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel.Design.Serialization;
using System.Security.Permissions;
using System.Drawing;
using System.Drawing.Imaging;
using System.Timers;
using System.Windows.Markup;

using SharpDX;

using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Views.View3D;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.RenderingDefinitions;

using Alignment = System.Drawing.StringAlignment;
using LineCap = System.Drawing.Drawing2D.LineCap;

namespace ElvaRo.WinForms.Charting
{
	public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt, IDisposable
	{
		#region Methods
		#region Methods (helpers)
		/// <summary>
		/// Fills every output for one of six plane and dimension pairs: X or Z in the XZ plane, X
		/// or Y in XY, and Y or Z in YZ. min and max are the ends of the axis edge. offset moves
		/// the whole axis away from that edge along the plane's other coordinate, and thickness is
		/// the width of the axis band in that same direction. Each matched case ends with return.
		/// Any other pair, such as Y in the XZ plane, matches no case and leaves every output as a
		/// zero vector.
		/// </summary>
		private void SetAxisPosition(
			Axis3DBase axis,
			Vector3 min, Vector3 max, Plane3D aPlane, 
			float thickness, float offset, 
			float lengthMajor, float offsetMajor, 
			float lengthMinor, float offsetMinor, 
			out Vector3 locMin, out Vector3 locMax, 
			out Vector3 locBaseMin, out Vector3 locBaseMax, 
			out Vector3 locNibMinA, out Vector3 locNibMinB, 
			out Vector3 locNibMinC, out Vector3 locNibMinD, 
			out Vector3 locNibMaxA, out Vector3 locNibMaxB, 
			out Vector3 locNibMaxC, out Vector3 locNibMaxD, 
			out Vector3 locMajorMin, out Vector3 locMajorMax, 
			out Vector3 locMinorMin, out Vector3 locMinorMax, 
			out Vector3 locBaseThicknessMin, out Vector3 locBaseThicknessMax)
		{
			// Out parameters must be assigned before returning. Zeroing them all first also means
			// that any component a case does not write comes back as zero, such as X and Y of the
			// tick extents in the first case.
			locMin = new Vector3();
			locMax = new Vector3();
			locBaseMin = new Vector3();
			locBaseMax = new Vector3();
			locNibMinA = new Vector3();
			locNibMinB = new Vector3();
			locNibMinC = new Vector3();
			locNibMinD = new Vector3();
			locNibMaxA = new Vector3();
			locNibMaxB = new Vector3();
			locNibMaxC = new Vector3();
			locNibMaxD = new Vector3();
			locMajorMin = new Vector3();
			locMajorMax = new Vector3();
			locMinorMin = new Vector3();
			locMinorMax = new Vector3();
			locBaseThicknessMin = new Vector3();
			locBaseThicknessMax = new Vector3();

			// Tick offsets are measured from the axis edge, so adding offset keeps the ticks
			// attached to the axis when it is pushed away from that edge; offset 5 and offsetMajor
			// -2 give 3.
			offsetMajor += offset;
			offsetMinor += offset;

			// Shifts ticks across the axis band by their alignment. Center gives half the
			// thickness and Far the full thickness. Near, or a null tick style, gives 0. With
			// thickness 4, Center gives 2.
			float offsetMajorAlign = 0;
			if (axis.m_majorTickStyle != null)
			{
				if (axis.m_majorTickStyle.m_enumAlignment == ElvaRo.WinForms.Charting.Alignment.Center)
					offsetMajorAlign = thickness / 2;
				else if (axis.m_majorTickStyle.m_enumAlignment == ElvaRo.WinForms.Charting.Alignment.Far)
					offsetMajorAlign = thickness;
			}

			float offsetMinorAlign = 0;
			if (axis.m_minorTickStyle != null)
			{
				if (axis.m_minorTickStyle.m_enumAlignment == ElvaRo.WinForms.Charting.Alignment.Center)
					offsetMinorAlign = thickness / 2;
				else if (axis.m_minorTickStyle.m_enumAlignment == ElvaRo.WinForms.Charting.Alignment.Far)
					offsetMinorAlign = thickness;
			}

			// Room for the nibs is cut from both ends of the axis only when mouse scaling is
			// allowed; otherwise the line runs the full length from min to max. This reads the
			// size's Width, while the nib shape below reads m_dWidth.
			float nibOffset = (float)(axis.m_bAllowMouseScaling ? axis.m_axisDragNib.m_size.Width : 0);

			// The nib size is read even when no room is reserved, so nib corners are still
			// produced when mouse scaling is off.
			float nibWidth = (float)axis.m_axisDragNib.m_size.m_dWidth;
			float nibHeight = (float)axis.m_axisDragNib.m_size.m_dHeight;

			if (aPlane == Plane3D.XZ)
			{
				if (axis.m_dimension == AxisDimension3D.X)
				{
					// Axis along X, pushed along Z by offset. With min.X 0, max.X 100 and
					// nibOffset 10, the line runs from X 10 to X 90.
					locMin.X = min.X + nibOffset;
					locMin.Y = min.Y;
					locMin.Z = min.Z + offset;

					locMax.X = max.X - nibOffset;
					locMax.Y = max.Y;
					locMax.Z = max.Z + offset;

					// The base is the same line moved a further thickness along Z, so locMin to
					// locBase spans the axis band.
					locBaseMin.X = min.X + nibOffset;
					locBaseMin.Y = min.Y;
					locBaseMin.Z = min.Z + offset + thickness;

					locBaseMax.X = max.X - nibOffset;
					locBaseMax.Y = max.Y;
					locBaseMax.Z = max.Z + offset + thickness;

					// The min-end nib starts back at min.X, because locMin.X minus nibOffset
					// undoes the inset, and it sits on the base side of the band. A, B, C and D
					// form a rectangle nibWidth long in X, reaching nibHeight back toward the line
					// in Z; in the example it covers X 0 to 10.
					locNibMinA.X = locMin.X - nibOffset;
					locNibMinA.Y = locMin.Y;
					locNibMinA.Z = locMin.Z + thickness;

					locNibMinB.X = locNibMinA.X + nibWidth;
					locNibMinB.Y = locNibMinA.Y;
					locNibMinB.Z = locNibMinA.Z;

					locNibMinC.X = locNibMinA.X + nibWidth;
					locNibMinC.Y = locNibMinA.Y;
					locNibMinC.Z = locNibMinA.Z - nibHeight;

					locNibMinD.X = locNibMinA.X;
					locNibMinD.Y = locNibMinA.Y;
					locNibMinD.Z = locNibMinA.Z - nibHeight;

					// The max-end nib starts at the inset end of the line and extends outward by
					// nibWidth; with locMax.X 90 and nibWidth 10 it covers X 90 to 100.
					locNibMaxA.X = locMax.X;
					locNibMaxA.Y = locMax.Y;
					locNibMaxA.Z = locMax.Z + thickness;

					locNibMaxB.X = locNibMaxA.X + nibWidth;
					locNibMaxB.Y = locNibMaxA.Y;
					locNibMaxB.Z = locNibMaxA.Z;

					locNibMaxC.X = locNibMaxA.X + nibWidth;
					locNibMaxC.Y = locNibMaxA.Y;
					locNibMaxC.Z = locNibMaxA.Z - nibHeight;

					locNibMaxD.X = locNibMaxA.X;
					locNibMaxD.Y = locNibMaxA.Y;
					locNibMaxD.Z = locNibMaxA.Z - nibHeight;
					
					if (axis is Axes.AxisX3D)
					{
						// For the two back locations, every nib corner moves by nibHeight minus
						// thickness along Z, which flips the nib to the far side of the line. With
						// offset 5, thickness 4 and nibHeight 12, the nib's Z range moves from
						// -3..9 to 5..17, measured from min.Z.
						if ((axis as Axes.AxisX3D).m_location == AxisXLocation3D.BottomBack || (axis as Axes.AxisX3D).m_location == AxisXLocation3D.TopBack)
						{
							locNibMinA.Z += nibHeight - thickness;
							locNibMinB.Z += nibHeight - thickness;
							locNibMinC.Z += nibHeight - thickness;
							locNibMinD.Z += nibHeight - thickness;
							locNibMaxA.Z += nibHeight - thickness;
							locNibMaxB.Z += nibHeight - thickness;
							locNibMaxC.Z += nibHeight - thickness;
							locNibMaxD.Z += nibHeight - thickness;

							//thickness
							locBaseThicknessMax.Z = (float)(max.Z + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							// For back locations the wheel area box's max corner grows toward
							// larger Z. TopBack raises it in Y and BottomBack lowers it.
							if ((axis as Axes.AxisX3D).m_location == AxisXLocation3D.TopBack)
								locBaseThicknessMax.Y = (float)(max.Y + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							else
								locBaseThicknessMax.Y = (float)(max.Y - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
						}
						else
						{
							//thickness
							locBaseThicknessMax.Z = (float)(max.Z - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							// For any other location, the box grows toward smaller Z. BottomFront
							// lowers it in Y and every other location raises it.
							if ((axis as Axes.AxisX3D).m_location == AxisXLocation3D.BottomFront)
								locBaseThicknessMax.Y = (float)(max.Y - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							else
								locBaseThicknessMax.Y = (float)(max.Y + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
						}
					}

					// The wheel area box always starts at the min corner and runs the full length
					// in X. If the axis is not an AxisX3D, the Y and Z of its max corner stay
					// zero.
					locBaseThicknessMin.X = min.X;
					locBaseThicknessMin.Y = min.Y;
					locBaseThicknessMin.Z = min.Z;
					locBaseThicknessMax.X = max.X;

					// Only the Z component of the tick extents is written, and it does not include
					// min.Z, so these are offsets from the axis edge rather than positions. With
					// offsetMajor 3 after the shift, alignment 2 and lengthMajor 6, major ticks
					// span 5 to 11.
					locMajorMin.Z = offsetMajor + offsetMajorAlign;
					locMajorMax.Z = offsetMajor + lengthMajor + offsetMajorAlign;
					locMinorMin.Z = offsetMinor + offsetMinorAlign;
					locMinorMax.Z = offsetMinor + lengthMinor + offsetMinorAlign;

					return;
				}
				else if (axis.m_dimension == AxisDimension3D.Z)
				{
					// Axis along Z, pushed along X by offset; here the nib inset is applied to Z.
					locMin.X = min.X + offset;
					locMin.Y = min.Y;
					locMin.Z = min.Z + nibOffset;

					locMax.X = max.X + offset;
					locMax.Y = max.Y;
					locMax.Z = max.Z - nibOffset;

					locBaseMin.X = min.X + offset + thickness;
					locBaseMin.Y = min.Y;
					locBaseMin.Z = min.Z + nibOffset;

					locBaseMax.X = max.X + offset + thickness;
					locBaseMax.Y = max.Y;
					locBaseMax.Z = max.Z - nibOffset;

					// Unlike the X case, corner A gets no thickness added. The nib extends
					// nibHeight toward larger X and nibWidth toward larger Z. The min nib runs
					// from min.Z to min.Z plus nibWidth, and the max nib runs outward from the
					// inset max end.
					locNibMinA.X = locMin.X;
					locNibMinA.Y = locMin.Y;
					locNibMinA.Z = locMin.Z - nibOffset;

					locNibMinB.X = locNibMinA.X + nibHeight;
					locNibMinB.Y = locNibMinA.Y;
					locNibMinB.Z = locNibMinA.Z;

					locNibMinC.X = locNibMinA.X + nibHeight;
					locNibMinC.Y = locNibMinA.Y;
					locNibMinC.Z = locNibMinA.Z + nibWidth;

					locNibMinD.X = locNibMinA.X;
					locNibMinD.Y = locNibMinA.Y;
					locNibMinD.Z = locNibMinA.Z + nibWidth;

					locNibMaxA.X = locMax.X;
					locNibMaxA.Y = locMax.Y;
					locNibMaxA.Z = locMax.Z;

					locNibMaxB.X = locNibMaxA.X + nibHeight;
					locNibMaxB.Y = locNibMaxA.Y;
					locNibMaxB.Z = locNibMaxA.Z;

					locNibMaxC.X = locNibMaxA.X + nibHeight;
					locNibMaxC.Y = locNibMaxA.Y;
					locNibMaxC.Z = locNibMaxA.Z + nibWidth;

					locNibMaxD.X = locNibMaxA.X;
					locNibMaxD.Y = locNibMaxA.Y;
					locNibMaxD.Z = locNibMaxA.Z + nibWidth;

					if (axis is Axes.AxisZ3D)
					{
						// For left locations the corners move by nibHeight minus thickness toward
						// smaller X, so the nib spans locMin.X + thickness - nibHeight to locMin.X
						// + thickness, on the other side of the line.
						if ((axis as Axes.AxisZ3D).m_location == AxisZLocation3D.TopLeft || (axis as Axes.AxisZ3D).m_location == AxisZLocation3D.BottomLeft)
						{
							locNibMinA.X -= nibHeight - thickness;
							locNibMinB.X -= nibHeight - thickness;
							locNibMinC.X -= nibHeight - thickness;
							locNibMinD.X -= nibHeight - thickness;
							locNibMaxA.X -= nibHeight - thickness;
							locNibMaxB.X -= nibHeight - thickness;
							locNibMaxC.X -= nibHeight - thickness;
							locNibMaxD.X -= nibHeight - thickness;

							//thickness
							locBaseThicknessMax.X = (float)(max.X - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							// Left locations grow the wheel area box toward smaller X; TopLeft
							// raises it in Y and BottomLeft lowers it. The other branch grows it
							// toward larger X; there BottomRight lowers Y and any other location
							// raises it.
							if ((axis as Axes.AxisZ3D).m_location == AxisZLocation3D.TopLeft)
								locBaseThicknessMax.Y = (float)(max.Y + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							else
								locBaseThicknessMax.Y = (float)(max.Y - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
						}
						else
						{
							//thickness
							locBaseThicknessMax.X = (float)(max.X + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							if ((axis as Axes.AxisZ3D).m_location == AxisZLocation3D.BottomRight)
								locBaseThicknessMax.Y = (float)(max.Y - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							else
								locBaseThicknessMax.Y = (float)(max.Y + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
						}
					}

					locBaseThicknessMin.X = min.X;
					locBaseThicknessMin.Y = min.Y;
					locBaseThicknessMin.Z = min.Z;
					locBaseThicknessMax.Z = max.Z;

					// Tick extents go in X here, because X is the offset direction for this case.
					locMajorMin.X = offsetMajor + offsetMajorAlign;
					locMajorMax.X = offsetMajor + lengthMajor + offsetMajorAlign;
					locMinorMin.X = offsetMinor + offsetMinorAlign;
					locMinorMax.X = offsetMinor + lengthMinor + offsetMinorAlign;

					return;
				}
			}
			else if (aPlane == Plane3D.XY)
			{
				// Same layout as the X axis in the XZ plane, with Y taking the role of Z, so
				// offset, band and nibs all move along Y.
				if (axis.m_dimension == AxisDimension3D.X)
				{
					locMin.X = min.X + nibOffset;
					locMin.Y = min.Y + offset;
					locMin.Z = min.Z;

					locMax.X = max.X - nibOffset;
					locMax.Y = max.Y + offset;
					locMax.Z = max.Z;

					locBaseMin.X = min.X + nibOffset;
					locBaseMin.Y = min.Y + offset + thickness;
					locBaseMin.Z = min.Z;

					locBaseMax.X = max.X - nibOffset;
					locBaseMax.Y = max.Y + offset + thickness;
					locBaseMax.Z = max.Z;

					locNibMinA.X = locMin.X - nibOffset;
					locNibMinA.Y = locMin.Y + thickness;
					locNibMinA.Z = locMin.Z;

					locNibMinB.X = locNibMinA.X + nibWidth;
					locNibMinB.Y = locNibMinA.Y;
					locNibMinB.Z = locNibMinA.Z;

					locNibMinC.X = locNibMinA.X + nibWidth;
					locNibMinC.Y = locNibMinA.Y - nibHeight;
					locNibMinC.Z = locNibMinA.Z;

					locNibMinD.X = locNibMinA.X;
					locNibMinD.Y = locNibMinA.Y - nibHeight;
					locNibMinD.Z = locNibMinA.Z;

					locNibMaxA.X = locMax.X;
					locNibMaxA.Y = locMax.Y + thickness;
					locNibMaxA.Z = locMax.Z;

					locNibMaxB.X = locNibMaxA.X + nibWidth;
					locNibMaxB.Y = locNibMaxA.Y;
					locNibMaxB.Z = locNibMaxA.Z;

					locNibMaxC.X = locNibMaxA.X + nibWidth;
					locNibMaxC.Y = locNibMaxA.Y - nibHeight;
					locNibMaxC.Z = locNibMaxA.Z;

					locNibMaxD.X = locNibMaxA.X;
					locNibMaxD.Y = locNibMaxA.Y - nibHeight;
					locNibMaxD.Z = locNibMaxA.Z;

					if (axis is Axes.AxisX3D)
					{
						// Top locations flip the nibs toward larger Y and grow the wheel box
						// upward. In Z, TopBack grows it toward larger Z and TopFront toward
						// smaller. In the bottom branch, BottomBack grows Z and other locations
						// shrink it.
						if ((axis as Axes.AxisX3D).m_location == AxisXLocation3D.TopFront || (axis as Axes.AxisX3D).m_location == AxisXLocation3D.TopBack)
						{
							locNibMinA.Y += nibHeight - thickness;
							locNibMinB.Y += nibHeight - thickness;
							locNibMinC.Y += nibHeight - thickness;
							locNibMinD.Y += nibHeight - thickness;
							locNibMaxA.Y += nibHeight - thickness;
							locNibMaxB.Y += nibHeight - thickness;
							locNibMaxC.Y += nibHeight - thickness;
							locNibMaxD.Y += nibHeight - thickness;

							//thickness
							locBaseThicknessMax.Y = (float)(max.Y + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							if ((axis as Axes.AxisX3D).m_location == AxisXLocation3D.TopBack)
								locBaseThicknessMax.Z = (float)(max.Z + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							else
								locBaseThicknessMax.Z = (float)(max.Z - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
						}
						else
						{
							//thickness
							locBaseThicknessMax.Y = (float)(max.Y - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							if ((axis as Axes.AxisX3D).m_location == AxisXLocation3D.BottomBack)
								locBaseThicknessMax.Z = (float)(max.Z + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							else
								locBaseThicknessMax.Z = (float)(max.Z - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
						}
					}

					locBaseThicknessMin.X = min.X;
					locBaseThicknessMin.Y = min.Y;
					locBaseThicknessMin.Z = min.Z;
					locBaseThicknessMax.X = max.X;

					locMajorMin.Y = offsetMajor + offsetMajorAlign;
					locMajorMax.Y = offsetMajor + lengthMajor + offsetMajorAlign;
					locMinorMin.Y = offsetMinor + offsetMinorAlign;
					locMinorMax.Y = offsetMinor + lengthMinor + offsetMinorAlign;

					return;
				}
				else if (axis.m_dimension == AxisDimension3D.Y)
				{
					// Axis along Y, pushed along X by offset.
					locMin.X = min.X + offset;
					locMin.Y = min.Y + nibOffset;
					locMin.Z = min.Z;

					locMax.X = max.X + offset;
					locMax.Y = max.Y - nibOffset;
					locMax.Z = max.Z;

					locBaseMin.X = min.X + offset + thickness;
					locBaseMin.Y = min.Y + nibOffset;
					locBaseMin.Z = min.Z;

					locBaseMax.X = max.X + offset + thickness;
					locBaseMax.Y = max.Y - nibOffset;
					locBaseMax.Z = max.Z;

					// By default these nibs sit toward smaller X, from locMin.X + thickness -
					// nibHeight to locMin.X + thickness. The min nib reaches down by nibWidth from
					// the inset start, and the max nib reaches up from the inset end. With min.Y
					// 0, max.Y 100, nibOffset 10 and nibWidth 10, they cover Y 0 to 10 and 90 to
					// 100.
					locNibMinA.X = locMin.X - nibHeight + thickness;
					locNibMinA.Y = locMin.Y;
					locNibMinA.Z = locMin.Z;

					locNibMinB.X = locNibMinA.X;
					locNibMinB.Y = locNibMinA.Y - nibWidth;
					locNibMinB.Z = locNibMinA.Z;

					locNibMinC.X = locNibMinA.X + nibHeight;
					locNibMinC.Y = locNibMinA.Y - nibWidth;
					locNibMinC.Z = locNibMinA.Z;

					locNibMinD.X = locNibMinA.X + nibHeight;
					locNibMinD.Y = locNibMinA.Y;
					locNibMinD.Z = locNibMinA.Z;

					locNibMaxA.X = locMax.X + thickness - nibHeight;
					locNibMaxA.Y = locMax.Y + nibWidth;
					locNibMaxA.Z = locMax.Z;

					locNibMaxB.X = locNibMaxA.X;
					locNibMaxB.Y = locNibMaxA.Y - nibWidth;
					locNibMaxB.Z = locNibMaxA.Z;

					locNibMaxC.X = locNibMaxA.X + nibHeight;
					locNibMaxC.Y = locNibMaxA.Y - nibWidth;
					locNibMaxC.Z = locNibMaxA.Z;

					locNibMaxD.X = locNibMaxA.X + nibHeight;
					locNibMaxD.Y = locNibMaxA.Y;
					locNibMaxD.Z = locNibMaxA.Z;

					if (axis is Axes.AxisY3D)
					{
						// Right locations move the nibs by nibHeight minus thickness toward larger
						// X, so they span locMin.X to locMin.X + nibHeight. The wheel box grows
						// toward larger X; in Z, BackRight grows it and FrontRight shrinks it.
						if ((axis as Axes.AxisY3D).m_location == AxisYLocation3D.BackRight || (axis as Axes.AxisY3D).m_location == AxisYLocation3D.FrontRight)
						{
							locNibMinA.X += nibHeight - thickness;
							locNibMinB.X += nibHeight - thickness;
							locNibMinC.X += nibHeight - thickness;
							locNibMinD.X += nibHeight - thickness;
							locNibMaxA.X += nibHeight - thickness;
							locNibMaxB.X += nibHeight - thickness;
							locNibMaxC.X += nibHeight - thickness;
							locNibMaxD.X += nibHeight - thickness;

							//thickness
							locBaseThicknessMax.X = (float)(max.X + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							if ((axis as Axes.AxisY3D).m_location == AxisYLocation3D.BackRight)
								locBaseThicknessMax.Z = (float)(max.Z + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							else
								locBaseThicknessMax.Z = (float)(max.Z - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
						}
						else
						{
							//thickness
							locBaseThicknessMax.X = (float)(max.X - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							// In the left branch the box shrinks in X; BackLeft grows it in Z, and
							// every other location shrinks it.
							if ((axis as Axes.AxisY3D).m_location == AxisYLocation3D.BackLeft)
								locBaseThicknessMax.Z = (float)(max.Z + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							else
								locBaseThicknessMax.Z = (float)(max.Z - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
						}
					}

					// Tick extents go in X. Their order relative to the wheel box lines does not
					// matter, since the two write different outputs.
					locMajorMin.X = offsetMajor + offsetMajorAlign;
					locMajorMax.X = offsetMajor + lengthMajor + offsetMajorAlign;
					locMinorMin.X = offsetMinor + offsetMinorAlign;
					locMinorMax.X = offsetMinor + lengthMinor + offsetMinorAlign;

					locBaseThicknessMin.X = min.X;
					locBaseThicknessMin.Y = min.Y;
					locBaseThicknessMin.Z = min.Z;
					locBaseThicknessMax.Y = max.Y;

					return;
				}
			}
			else if (aPlane == Plane3D.YZ)
			{
				// Axis along Y in the YZ plane, pushed along Z by offset.
				if (axis.m_dimension == AxisDimension3D.Y)
				{
					locMin.X = min.X;
					locMin.Y = min.Y + nibOffset;
					locMin.Z = min.Z + offset;

					locMax.X = max.X;
					locMax.Y = max.Y - nibOffset;
					locMax.Z = max.Z + offset;

					locBaseMin.X = min.X;
					locBaseMin.Y = min.Y + nibOffset;
					locBaseMin.Z = min.Z + offset + thickness;

					locBaseMax.X = max.X;
					locBaseMax.Y = max.Y - nibOffset;
					locBaseMax.Z = max.Z + offset + thickness;

					// By default the nibs sit toward smaller Z, spanning locMin.Z + thickness -
					// nibHeight to locMin.Z + thickness. Their Y ranges match the Y axis in the XY
					// plane: nibWidth below the inset start and nibWidth above the inset end.
					locNibMinA.X = locMin.X;
					locNibMinA.Y = locMin.Y;
					locNibMinA.Z = locMin.Z - nibHeight + thickness;

					locNibMinB.X = locNibMinA.X;
					locNibMinB.Y = locNibMinA.Y - nibWidth;
					locNibMinB.Z = locNibMinA.Z;

					locNibMinC.X = locNibMinA.X;
					locNibMinC.Y = locNibMinA.Y - nibWidth;
					locNibMinC.Z = locNibMinA.Z + nibHeight;

					locNibMinD.X = locNibMinA.X;
					locNibMinD.Y = locNibMinA.Y;
					locNibMinD.Z = locNibMinA.Z + nibHeight;

					locNibMaxA.X = locMax.X;
					locNibMaxA.Y = locMax.Y + nibWidth;
					locNibMaxA.Z = locMax.Z - nibHeight + thickness;

					locNibMaxB.X = locNibMaxA.X;
					locNibMaxB.Y = locNibMaxA.Y - nibWidth;
					locNibMaxB.Z = locNibMaxA.Z;

					locNibMaxC.X = locNibMaxA.X;
					locNibMaxC.Y = locNibMaxA.Y - nibWidth;
					locNibMaxC.Z = locNibMaxA.Z + nibHeight;

					locNibMaxD.X = locNibMaxA.X;
					locNibMaxD.Y = locNibMaxA.Y;
					locNibMaxD.Z = locNibMaxA.Z + nibHeight;

					if (axis is Axes.AxisY3D)
					{
						// Back locations shift the nibs to larger Z, so they span locMin.Z to
						// locMin.Z + nibHeight, and the wheel box grows toward larger Z.
						if ((axis as Axes.AxisY3D).m_location == AxisYLocation3D.BackLeft || (axis as Axes.AxisY3D).m_location == AxisYLocation3D.BackRight)
						{
							locNibMinA.Z += nibHeight - thickness;
							locNibMinB.Z += nibHeight - thickness;
							locNibMinC.Z += nibHeight - thickness;
							locNibMinD.Z += nibHeight - thickness;
							locNibMaxA.Z += nibHeight - thickness;
							locNibMaxB.Z += nibHeight - thickness;
							locNibMaxC.Z += nibHeight - thickness;
							locNibMaxD.Z += nibHeight - thickness;

							//thickness
							locBaseThicknessMax.Z = (float)(max.Z + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							
							// BackLeft grows the box toward smaller X and BackRight toward larger
							// X. In the front branch, FrontLeft goes toward smaller X and any
							// other front location toward larger.
							if ((axis as Axes.AxisY3D).m_location == AxisYLocation3D.BackLeft)
								locBaseThicknessMax.X = (float)(max.X - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							else
								locBaseThicknessMax.X = (float)(max.X + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
						}
						else
						{
							//thickness
							locBaseThicknessMax.Z = (float)(max.Z - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							
							if ((axis as Axes.AxisY3D).m_location == AxisYLocation3D.FrontLeft)
								locBaseThicknessMax.X = (float)(max.X - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							else
								locBaseThicknessMax.X = (float)(max.X + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
						}
					}

					locMajorMin.Z = offsetMajor + offsetMajorAlign;
					locMajorMax.Z = offsetMajor + lengthMajor + offsetMajorAlign;
					locMinorMin.Z = offsetMinor + offsetMinorAlign;
					locMinorMax.Z = offsetMinor + lengthMinor + offsetMinorAlign;

					locBaseThicknessMin.X = min.X;
					locBaseThicknessMin.Y = min.Y;
					locBaseThicknessMin.Z = min.Z;
					locBaseThicknessMax.Y = max.Y;

					return;
				}
				else if (axis.m_dimension == AxisDimension3D.Z)
				{
					// Axis along Z in the YZ plane, pushed along Y by offset.
					locMin.X = min.X;
					locMin.Y = min.Y + offset;
					locMin.Z = min.Z + nibOffset;

					locMax.X = max.X;
					locMax.Y = max.Y + offset;
					locMax.Z = max.Z - nibOffset;

					locBaseMin.X = min.X;
					locBaseMin.Y = min.Y + offset + thickness;
					locBaseMin.Z = min.Z + nibOffset;

					locBaseMax.X = max.X;
					locBaseMax.Y = max.Y + offset + thickness;
					locBaseMax.Z = max.Z - nibOffset;

					// By default the nibs sit below the line, from locMin.Y + thickness -
					// nibHeight up by nibHeight. The min nib runs in Z from nibWidth before the
					// inset start up to the inset start, and the max nib runs from the inset end
					// outward by nibWidth.
					locNibMinA.X = locMin.X;
					locNibMinA.Y = locMin.Y + thickness - nibHeight;
					locNibMinA.Z = locMin.Z - nibWidth;

					locNibMinB.X = locNibMinA.X;
					locNibMinB.Y = locNibMinA.Y + nibHeight;
					locNibMinB.Z = locNibMinA.Z;

					locNibMinC.X = locNibMinA.X;
					locNibMinC.Y = locNibMinA.Y + nibHeight;
					locNibMinC.Z = locNibMinA.Z + nibWidth;

					locNibMinD.X = locNibMinA.X;
					locNibMinD.Y = locNibMinA.Y;
					locNibMinD.Z = locNibMinA.Z + nibWidth;

					locNibMaxA.X = locMax.X;
					locNibMaxA.Y = locMax.Y + thickness - nibHeight;
					locNibMaxA.Z = locMax.Z;

					locNibMaxB.X = locNibMaxA.X;
					locNibMaxB.Y = locNibMaxA.Y + nibHeight;
					locNibMaxB.Z = locNibMaxA.Z;

					locNibMaxC.X = locNibMaxA.X;
					locNibMaxC.Y = locNibMaxA.Y + nibHeight;
					locNibMaxC.Z = locNibMaxA.Z + nibWidth;

					locNibMaxD.X = locNibMaxA.X;
					locNibMaxD.Y = locNibMaxA.Y;
					locNibMaxD.Z = locNibMaxA.Z + nibWidth;

					if (axis is Axes.AxisZ3D)
					{
						// Top locations move the nibs up by nibHeight minus thickness and grow the
						// wheel box upward. TopLeft extends it toward smaller X and TopRight
						// toward larger.
						if ((axis as Axes.AxisZ3D).m_location == AxisZLocation3D.TopLeft || (axis as Axes.AxisZ3D).m_location == AxisZLocation3D.TopRight)
						{
							locNibMinA.Y += nibHeight - thickness;
							locNibMinB.Y += nibHeight - thickness;
							locNibMinC.Y += nibHeight - thickness;
							locNibMinD.Y += nibHeight - thickness;
							locNibMaxA.Y += nibHeight - thickness;
							locNibMaxB.Y += nibHeight - thickness;
							locNibMaxC.Y += nibHeight - thickness;
							locNibMaxD.Y += nibHeight - thickness;

							//thickness
							locBaseThicknessMax.Y = (float)(max.Y + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);

							if ((axis as Axes.AxisZ3D).m_location == AxisZLocation3D.TopLeft)
								locBaseThicknessMax.X = (float)(max.X - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							else
								locBaseThicknessMax.X = (float)(max.X + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
						}
						else
						{
							//thickness
							locBaseThicknessMax.Y = (float)(max.Y - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);

							// In the bottom branch the box shrinks in Y; BottomLeft extends it
							// toward smaller X, and any other location toward larger.
							if ((axis as Axes.AxisZ3D).m_location == AxisZLocation3D.BottomLeft)
								locBaseThicknessMax.X = (float)(max.X - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							else
								locBaseThicknessMax.X = (float)(max.X + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
						}
					}

					locMajorMin.Y = offsetMajor + offsetMajorAlign;
					locMajorMax.Y = offsetMajor + lengthMajor + offsetMajorAlign;
					locMinorMin.Y = offsetMinor + offsetMinorAlign;
					locMinorMax.Y = offsetMinor + lengthMinor + offsetMinorAlign;

					locBaseThicknessMin.X = min.X;
					locBaseThicknessMin.Y = min.Y;
					locBaseThicknessMin.Z = min.Z;
					locBaseThicknessMax.Z = max.Z;

					return;
				}
			}
		}

		/// <summary>
		/// Returns how far back from the band edge each tick type starts: either 0 or minus part of
		/// its line length. The choice depends on the tick's alignment and on which side the
		/// thickness lies. A null tick style leaves its output at 0.
		/// </summary>
		private void SetTickThickness(Axis3DBase axis, out float tickLengthMajor, out float tickLengthMinor, AxisAlignment3D thicknessLocation)
		{
			float majorL = 0f;
			float minorL = 0f;
			tickLengthMajor = 0f;
			tickLengthMinor = 0f;
	
			// With thickness Inside, Near starts the tick a full length back, Center half a length
			// back, and Far gives 0. With line length 8, Center gives -4.
			if (thicknessLocation == AxisAlignment3D.Inside)
			{
				if (axis.m_majorTickStyle != null)
				{
					majorL = axis.m_majorTickStyle.m_iLineLength;

					if (axis.m_majorTickStyle.m_enumAlignment == ElvaRo.WinForms.Charting.Alignment.Near)
						tickLengthMajor = -majorL;
					else if (axis.m_majorTickStyle.m_enumAlignment == ElvaRo.WinForms.Charting.Alignment.Center)
						tickLengthMajor = -majorL / 2;
				}

				if (axis.m_minorTickStyle != null)
				{
					minorL = axis.m_minorTickStyle.m_iLineLength;

					if (axis.m_minorTickStyle.m_enumAlignment == ElvaRo.WinForms.Charting.Alignment.Near)
						tickLengthMinor = -minorL;
					else if (axis.m_minorTickStyle.m_enumAlignment == ElvaRo.WinForms.Charting.Alignment.Center)
						tickLengthMinor = -minorL / 2;
				}
			}
			else
			{
				// Any other thicknessLocation reverses Near and Far: Far gives minus the full
				// length, Center minus half, and Near gives 0.
				if (axis.m_majorTickStyle != null)
				{
					majorL = axis.m_majorTickStyle.m_iLineLength;

					if (axis.m_majorTickStyle.m_enumAlignment == ElvaRo.WinForms.Charting.Alignment.Far)	
						tickLengthMajor = -majorL;	
					else if (axis.m_majorTickStyle.m_enumAlignment == ElvaRo.WinForms.Charting.Alignment.Center)
						tickLengthMajor = -majorL / 2;
				}

				if (axis.m_minorTickStyle != null)
				{
					minorL = axis.m_minorTickStyle.m_iLineLength;

					if (axis.m_minorTickStyle.m_enumAlignment == ElvaRo.WinForms.Charting.Alignment.Far)	
						tickLengthMinor = -minorL;	
					else if (axis.m_minorTickStyle.m_enumAlignment == ElvaRo.WinForms.Charting.Alignment.Center)
						tickLengthMinor = -minorL / 2;
				}
			}
		}

		/// <summary>
		/// Gives signed offsets for major and minor ticks from the axis thickness and the tick line
		/// length. Both start at minus the axis thickness, which is also the result for a null
		/// style, for Far alignment, and for Outside.
		/// </summary>
		private void SetTitleThickness(Axis3DBase axis, out float offsetMajor, out float offsetMinor, AxisAlignment3D thicknessLocation)
		{
			float axisThickness = (float)axis.m_dAxisThickness;

			offsetMajor = -axisThickness;
			offsetMinor = -axisThickness;
	
			// Every value except Outside enters here, while the first branch of SetTickThickness
			// needs exactly Inside.
			if (thicknessLocation != AxisAlignment3D.Outside)
			{
				if (axis.m_majorTickStyle != null)
				{
					float majorL = axis.m_majorTickStyle.m_iLineLength;

					// Near gives the thickness minus the line length, so thickness 3 and length 8
					// give -5. Center gives minus half the length, -4, and ignores the thickness.
					if (axis.m_majorTickStyle.m_enumAlignment == ElvaRo.WinForms.Charting.Alignment.Near)
						offsetMajor = axisThickness - majorL;
					else if (axis.m_majorTickStyle.m_enumAlignment == ElvaRo.WinForms.Charting.Alignment.Center)
						offsetMajor = -majorL / 2;
				}

				if (axis.m_minorTickStyle != null)
				{
					float minorL = axis.m_minorTickStyle.m_iLineLength;

					if (axis.m_minorTickStyle.m_enumAlignment == ElvaRo.WinForms.Charting.Alignment.Near)
						offsetMinor = axisThickness - minorL;
					else if (axis.m_minorTickStyle.m_enumAlignment == ElvaRo.WinForms.Charting.Alignment.Center)
						offsetMinor = -minorL / 2;
				}
			}		
		}
		#endregion
		#endregion
	}
}
