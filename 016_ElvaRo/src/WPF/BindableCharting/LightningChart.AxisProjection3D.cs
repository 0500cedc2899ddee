/*
 * Builds the 3D geometry for drawing and picking a chart axis. ProjectAxisToPlane takes the axis
 * endpoints and a plane, and returns through out parameters: the corners of the axis band, the two
 * scroll-nib rectangles at its ends, the local start and end of major and minor ticks, and two
 * opposite corners of a mouse-wheel box. Each handled pairing of plane and axis dimension repeats
 * one pattern with the coordinates permuted. The axis location picks which edge the nibs hug and
 * which way the wheel box grows. TickOffsetsFromAxisAlignment separately derives tick start
 * offsets from each tick style's length and alignment under an inside/outside rule.
 */
using ElvaRo.RenderingDefinitions;
using System;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.Views.View3D;
using System.Xml.Linq;
using SharpDX;
using SharpDX.Direct2D1;
using System.Windows.Interop;
using SharpDX.Direct3D11;
using SharpDX.Mathematics.Interop;
using SharpDX.DirectWrite;
using SharpDX.DXGI;

namespace ElvaRo.WPF.BindableCharting
{
	#region LightningChart class
	public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
	{
		/// <summary>
		/// v1 and v2 lie on the band's inner edge, axisOffset from the axis line, at its start and
		/// end; v3 and v4 lie on the outer edge, axisWidth further out. The coordinate normal to
		/// the plane is copied from the endpoints. A pairing not handled below, such as plane XZ
		/// with a Y axis, returns every output as the zero vector.
		/// </summary>
		private void ProjectAxisToPlane(Axis3DBase axis,
									Vector3 vAxis1, Vector3 vAxis2,
									Plane3D plane,
									float axisWidth, float axisOffset,
									float majorTickLen, float majorTickOffset,
									float minorTickLen, float minorTickOffset,
									out Vector3 v1, out Vector3 v2, out Vector3 v3, out Vector3 v4,
									out Vector3 v1SNBegin, out Vector3 v2SNBegin,
									out Vector3 v3SNBegin, out Vector3 v4SNBegin,
									out Vector3 v1SNEnd, out Vector3 v2SNEnd,
									out Vector3 v3SNEnd, out Vector3 v4SNEnd,
									out Vector3 vMajorTick1, out Vector3 vMajorTick2,
									out Vector3 vMinorTick1, out Vector3 vMinorTick2,
									out Vector3 vWheelBox1, out Vector3 vWheelBox2
									)
		{
			// C# requires every out parameter to be assigned. Starting from zero also fixes the
			// components no branch writes, such as the two unused tick-vector components. When the
			// axis is not the expected subclass, it also fixes the wheel-box components that the
			// location would choose.
			v1 = new Vector3();
			v2 = new Vector3();
			v3 = new Vector3();
			v4 = new Vector3();
			v1SNBegin = new Vector3();	//SN = scroll nib
			v2SNBegin = new Vector3();
			v3SNBegin = new Vector3();
			v4SNBegin = new Vector3();
			v1SNEnd = new Vector3();
			v2SNEnd = new Vector3();
			v3SNEnd = new Vector3();
			v4SNEnd = new Vector3();
			vMajorTick1 = new Vector3();
			vMajorTick2 = new Vector3();
			vMinorTick1 = new Vector3();
			vMinorTick2 = new Vector3();
			vWheelBox1 = new Vector3();
			vWheelBox2 = new Vector3();
			// From here on, tick offsets are measured from the axis line rather than from the
			// band's inner edge, so the tick values below already include axisOffset.
			majorTickOffset += axisOffset;
			minorTickOffset += axisOffset;

			// Shifts ticks across the band by alignment: Near keeps 0, Center adds half the width,
			// Far adds the full width. The else binds to the inner if, so a null style keeps 0.
			// Example: axisWidth 6 with Center gives 3.
			float majorTickMiddleOffs = 0;
			if (axis.m_majorTickStyle != null)
				if (axis.m_majorTickStyle.m_enumAlignment == Alignment.Center)
					majorTickMiddleOffs = axisWidth / 2;
				else
					if (axis.m_majorTickStyle.m_enumAlignment == Alignment.Far)
						majorTickMiddleOffs = axisWidth;
			// Same rule for minor ticks, read from the minor style independently of the major one.
			float minorTickMiddleOffs = 0;
			if (axis.m_minorTickStyle != null)
				if (axis.m_minorTickStyle.m_enumAlignment == Alignment.Center)
					minorTickMiddleOffs = axisWidth / 2;
				else
					if (axis.m_minorTickStyle.m_enumAlignment == Alignment.Far)
						minorTickMiddleOffs = axisWidth;

			// With mouse scaling off, nibOffset is 0, so the band runs the full axis length and
			// the nib rectangles start exactly at the endpoints. The nibs are still computed
			// either way.
			float nibOffset = axis.m_bAllowMouseScaling ? (float)axis.m_axisDragNib.m_size.Width : 0;
			// In every branch below, nibWidth runs along the axis and nibHeight runs across it.
			float nibWidth = (float)axis.m_axisDragNib.m_size.m_dWidth;
			float nibHeight = (float)axis.m_axisDragNib.m_size.m_dHeight;

			// Plane XZ: Y is copied from the endpoints, and the band is widened along whichever of
			// X or Z is not the axis.
			if (plane == Plane3D.XZ)
			{
				if (axis.m_dimension == AxisDimension3D.X)
				{
					// The band is inset by nibOffset at both ends and spans Z from axisOffset to
					// axisOffset+axisWidth. Example: vAxis1.X 0, vAxis2.X 100 and nibOffset 10
					// give a band from X 10 to 90.
					v1.X = vAxis1.X + nibOffset;
					v1.Y = vAxis1.Y;
					v1.Z = vAxis1.Z + axisOffset;
					v2.X = vAxis2.X - nibOffset;
					v2.Y = vAxis2.Y;
					v2.Z = vAxis2.Z + axisOffset;
					v3.X = vAxis1.X + nibOffset;
					v3.Y = vAxis1.Y;
					v3.Z = vAxis1.Z + axisOffset + axisWidth;
					v4.X = vAxis2.X - nibOffset;
					v4.Y = vAxis2.Y;
					v4.Z = vAxis2.Z + axisOffset + axisWidth;

					// Subtracting nibOffset puts the begin nib back at vAxis1.X. It starts on the
					// outer edge, and its corners run +nibWidth in X, then -nibHeight in Z, so it
					// hangs from the outer edge toward the axis line. Its X span fills the band's
					// inset exactly when nibWidth equals nibOffset.
					v1SNBegin.X = v1.X - nibOffset;
					v1SNBegin.Y = v1.Y;
					v1SNBegin.Z = v1.Z + axisWidth;
					v2SNBegin.X = v1SNBegin.X + nibWidth;
					v2SNBegin.Y = v1SNBegin.Y;
					v2SNBegin.Z = v1SNBegin.Z;
					v3SNBegin.X = v1SNBegin.X + nibWidth;
					v3SNBegin.Y = v1SNBegin.Y;
					v3SNBegin.Z = v1SNBegin.Z - nibHeight;
					v4SNBegin.X = v1SNBegin.X;
					v4SNBegin.Y = v1SNBegin.Y;
					v4SNBegin.Z = v1SNBegin.Z - nibHeight;

					// The end nib starts where the band ends, at vAxis2.X - nibOffset, and extends
					// nibWidth toward vAxis2.X, with the same vertical layout as the begin nib.
					v1SNEnd.X = v2.X;
					v1SNEnd.Y = v2.Y;
					v1SNEnd.Z = v2.Z + axisWidth;
					v2SNEnd.X = v1SNEnd.X + nibWidth;
					v2SNEnd.Y = v1SNEnd.Y;
					v2SNEnd.Z = v1SNEnd.Z;
					v3SNEnd.X = v1SNEnd.X + nibWidth;
					v3SNEnd.Y = v1SNEnd.Y;
					v3SNEnd.Z = v1SNEnd.Z - nibHeight;
					v4SNEnd.X = v1SNEnd.X;
					v4SNEnd.Y = v1SNEnd.Y;
					v4SNEnd.Z = v1SNEnd.Z - nibHeight;
					// Location adjustments apply only to AxisX3D instances; for any other subclass
					// the nibs keep the default edge and the wheel box keeps zero Y and Z.
					AxisX3D axisX = axis as AxisX3D;
					if (axisX != null)
					{
						if ((axisX.m_location == AxisXLocation3D.BottomBack) ||
							(axisX.m_location == AxisXLocation3D.TopBack))
						{
							// Back locations move each nib by nibHeight - axisWidth in Z, so it
							// sits on the inner edge and extends outward. Example: axisOffset 0,
							// axisWidth 4 and nibHeight 10 move the Z span from [-6, 4] to [0,
							// 10].
							v1SNBegin.Z = v1SNBegin.Z + nibHeight - axisWidth;
							v2SNBegin.Z = v2SNBegin.Z + nibHeight - axisWidth;
							v3SNBegin.Z = v3SNBegin.Z + nibHeight - axisWidth;
							v4SNBegin.Z = v4SNBegin.Z + nibHeight - axisWidth;
							v1SNEnd.Z = v1SNEnd.Z + nibHeight - axisWidth;
							v2SNEnd.Z = v2SNEnd.Z + nibHeight - axisWidth;
							v3SNEnd.Z = v3SNEnd.Z + nibHeight - axisWidth;
							v4SNEnd.Z = v4SNEnd.Z + nibHeight - axisWidth;
							// The wheel box grows from the axis end by m_dWheelAreaThickness: +Z
							// for back, -Z for front, +Y for top, -Y for bottom.
							vWheelBox2.Z = (float)(vAxis2.Z + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							if (axisX.m_location == AxisXLocation3D.TopBack)
								vWheelBox2.Y = (float)(vAxis2.Y + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							else
								vWheelBox2.Y = (float)(vAxis2.Y - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
						}
						else
						{
							// Front locations grow toward -Z. BottomFront goes down in Y; any
							// other location reaching here goes up.
							vWheelBox2.Z = (float)(vAxis2.Z - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							if (axisX.m_location == AxisXLocation3D.BottomFront)
								vWheelBox2.Y = (float)(vAxis2.Y - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							else
								vWheelBox2.Y = (float)(vAxis2.Y + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
						}
					}
					// vWheelBox1 is the axis start and vWheelBox2 takes vAxis2's coordinate along
					// the axis. The two are opposite corners of a box covering the whole axis
					// length and the wheel thickness in both perpendicular directions.
					vWheelBox1.X = vAxis1.X;
					vWheelBox1.Y = vAxis1.Y;
					vWheelBox1.Z = vAxis1.Z;
					vWheelBox2.X = vAxis2.X;
					// Tick vectors set only Z, a distance from the axis line rather than an
					// absolute position. Example: majorTickOffset -4 on entry, axisOffset 4,
					// axisWidth 6, Center and length 8 give Z from 3 to 11.
					vMajorTick1.Z = majorTickOffset + majorTickMiddleOffs;
					vMajorTick2.Z = majorTickOffset + majorTickLen + majorTickMiddleOffs;
					vMinorTick1.Z = minorTickOffset + minorTickMiddleOffs;
					vMinorTick2.Z = minorTickOffset + minorTickLen + minorTickMiddleOffs;
				}
				else if (axis.m_dimension == AxisDimension3D.Z)
				{
					// Z axis in plane XZ: the band is inset along Z by nibOffset and spans X from
					// axisOffset to axisOffset+axisWidth.
					v1.X = vAxis1.X + axisOffset;
					v1.Y = vAxis1.Y;
					v1.Z = vAxis1.Z + nibOffset;
					v2.X = vAxis2.X + axisOffset;
					v2.Y = vAxis2.Y;
					v2.Z = vAxis2.Z - nibOffset;
					v3.X = vAxis1.X + axisOffset + axisWidth;
					v3.Y = vAxis1.Y;
					v3.Z = vAxis1.Z + nibOffset;
					v4.X = vAxis2.X + axisOffset + axisWidth;
					v4.Y = vAxis2.Y;
					v4.Z = vAxis2.Z - nibOffset;

					// Unlike the X-axis branch, the default nibs start on the inner edge and
					// extend +nibHeight in X, outward, with nibWidth along Z. The begin nib starts
					// back at vAxis1.Z.
					v1SNBegin.X = v1.X;
					v1SNBegin.Y = v1.Y;
					v1SNBegin.Z = v1.Z - nibOffset;
					v2SNBegin.X = v1SNBegin.X + nibHeight;
					v2SNBegin.Y = v1SNBegin.Y;
					v2SNBegin.Z = v1SNBegin.Z;
					v3SNBegin.X = v1SNBegin.X + nibHeight;
					v3SNBegin.Y = v1SNBegin.Y;
					v3SNBegin.Z = v1SNBegin.Z + nibWidth;
					v4SNBegin.X = v1SNBegin.X;
					v4SNBegin.Y = v1SNBegin.Y;
					v4SNBegin.Z = v1SNBegin.Z + nibWidth;

					// The end nib starts at the band's end and runs nibWidth further along Z.
					v1SNEnd.X = v2.X;
					v1SNEnd.Y = v2.Y;
					v1SNEnd.Z = v2.Z;
					v2SNEnd.X = v1SNEnd.X + nibHeight;
					v2SNEnd.Y = v1SNEnd.Y;
					v2SNEnd.Z = v1SNEnd.Z;
					v3SNEnd.X = v1SNEnd.X + nibHeight;
					v3SNEnd.Y = v1SNEnd.Y;
					v3SNEnd.Z = v1SNEnd.Z + nibWidth;
					v4SNEnd.X = v1SNEnd.X;
					v4SNEnd.Y = v1SNEnd.Y;
					v4SNEnd.Z = v1SNEnd.Z + nibWidth;
					AxisZ3D axisZ = axis as AxisZ3D;
					if (axisZ != null)
					{
						if ((axisZ.m_location == AxisZLocation3D.TopLeft) ||
							(axisZ.m_location == AxisZLocation3D.BottomLeft))
						{
							// Left locations move each nib by axisWidth - nibHeight in X, so it
							// hangs from the outer edge back toward the axis line. Example:
							// axisOffset 0, axisWidth 4 and nibHeight 10 move the X span from [0,
							// 10] to [-6, 4].
							v1SNBegin.X = v1SNBegin.X - nibHeight + axisWidth;
							v2SNBegin.X = v2SNBegin.X - nibHeight + axisWidth;
							v3SNBegin.X = v3SNBegin.X - nibHeight + axisWidth;
							v4SNBegin.X = v4SNBegin.X - nibHeight + axisWidth;
							v1SNEnd.X = v1SNEnd.X - nibHeight + axisWidth;
							v2SNEnd.X = v2SNEnd.X - nibHeight + axisWidth;
							v3SNEnd.X = v3SNEnd.X - nibHeight + axisWidth;
							v4SNEnd.X = v4SNEnd.X - nibHeight + axisWidth;
							// Wheel box directions here: -X for left, +X for right, +Y for top, -Y
							// for bottom.
							vWheelBox2.X = (float)(vAxis2.X - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							if (axisZ.m_location == AxisZLocation3D.TopLeft)
								vWheelBox2.Y = (float)(vAxis2.Y + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							else
								vWheelBox2.Y = (float)(vAxis2.Y - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
						}
						else
						{
							vWheelBox2.X = (float)(vAxis2.X + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							if (axisZ.m_location == AxisZLocation3D.BottomRight)
								vWheelBox2.Y = (float)(vAxis2.Y - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							else
								vWheelBox2.Y = (float)(vAxis2.Y + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
						}
					}
					vWheelBox1.X = vAxis1.X;
					vWheelBox1.Y = vAxis1.Y;
					vWheelBox1.Z = vAxis1.Z;
					vWheelBox2.Z = vAxis2.Z;
					// Ticks use X, the direction the band is widened in.
					vMajorTick1.X = majorTickOffset + majorTickMiddleOffs;
					vMajorTick2.X = majorTickOffset + majorTickLen + majorTickMiddleOffs;
					vMinorTick1.X = minorTickOffset + minorTickMiddleOffs;
					vMinorTick2.X = minorTickOffset + minorTickLen + minorTickMiddleOffs;
				}
			}
			else if (plane == Plane3D.XY)
			{
				// Plane XY, X axis: same layout as the XZ X-axis branch, with Y taking the role of
				// Z and Z copied from the endpoints.
				if (axis.m_dimension == AxisDimension3D.X)
				{
					v1.X = vAxis1.X + nibOffset;
					v1.Y = vAxis1.Y + axisOffset;
					v1.Z = vAxis1.Z;
					v2.X = vAxis2.X - nibOffset;
					v2.Y = vAxis2.Y + axisOffset;
					v2.Z = vAxis2.Z;
					v3.X = vAxis1.X + nibOffset;
					v3.Y = vAxis1.Y + axisOffset + axisWidth;
					v3.Z = vAxis1.Z;
					v4.X = vAxis2.X - nibOffset;
					v4.Y = vAxis2.Y + axisOffset + axisWidth;
					v4.Z = vAxis2.Z;

					// Default nibs start on the outer edge (Y + axisWidth) and hang down by
					// nibHeight.
					v1SNBegin.X = v1.X - nibOffset;
					v1SNBegin.Y = v1.Y + axisWidth;
					v1SNBegin.Z = v1.Z;
					v2SNBegin.X = v1SNBegin.X + nibWidth;
					v2SNBegin.Y = v1SNBegin.Y;
					v2SNBegin.Z = v1SNBegin.Z;
					v3SNBegin.X = v1SNBegin.X + nibWidth;
					v3SNBegin.Y = v1SNBegin.Y - nibHeight;
					v3SNBegin.Z = v1SNBegin.Z;
					v4SNBegin.X = v1SNBegin.X;
					v4SNBegin.Y = v1SNBegin.Y - nibHeight;
					v4SNBegin.Z = v1SNBegin.Z;

					v1SNEnd.X = v2.X;
					v1SNEnd.Y = v2.Y + axisWidth;
					v1SNEnd.Z = v2.Z;
					v2SNEnd.X = v1SNEnd.X + nibWidth;
					v2SNEnd.Y = v1SNEnd.Y;
					v2SNEnd.Z = v1SNEnd.Z;
					v3SNEnd.X = v1SNEnd.X + nibWidth;
					v3SNEnd.Y = v1SNEnd.Y - nibHeight;
					v3SNEnd.Z = v1SNEnd.Z;
					v4SNEnd.X = v1SNEnd.X;
					v4SNEnd.Y = v1SNEnd.Y - nibHeight;
					v4SNEnd.Z = v1SNEnd.Z;
					AxisX3D axisX = axis as AxisX3D;
					if (axisX != null)
					{
						// Top locations move the nibs onto the inner edge, extending outward in
						// +Y, mirroring the back case in plane XZ.
						if ((axisX.m_location == AxisXLocation3D.TopFront) ||
							(axisX.m_location == AxisXLocation3D.TopBack))
						{
							v1SNBegin.Y = v1SNBegin.Y + nibHeight - axisWidth;
							v2SNBegin.Y = v2SNBegin.Y + nibHeight - axisWidth;
							v3SNBegin.Y = v3SNBegin.Y + nibHeight - axisWidth;
							v4SNBegin.Y = v4SNBegin.Y + nibHeight - axisWidth;
							v1SNEnd.Y = v1SNEnd.Y + nibHeight - axisWidth;
							v2SNEnd.Y = v2SNEnd.Y + nibHeight - axisWidth;
							v3SNEnd.Y = v3SNEnd.Y + nibHeight - axisWidth;
							v4SNEnd.Y = v4SNEnd.Y + nibHeight - axisWidth;
							// Wheel box directions here: +Y for top, -Y for bottom, +Z for back,
							// -Z for front.
							vWheelBox2.Y = (float)(vAxis2.Y + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							if (axisX.m_location == AxisXLocation3D.TopBack)
								vWheelBox2.Z = (float)(vAxis2.Z + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							else
								vWheelBox2.Z = (float)(vAxis2.Z - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
						}
						else
						{
							vWheelBox2.Y = (float)(vAxis2.Y - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							if (axisX.m_location == AxisXLocation3D.BottomBack)
								vWheelBox2.Z = (float)(vAxis2.Z + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							else
								vWheelBox2.Z = (float)(vAxis2.Z - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
						}
					}
					vWheelBox1.X = vAxis1.X;
					vWheelBox1.Y = vAxis1.Y;
					vWheelBox1.Z = vAxis1.Z;
					vWheelBox2.X = vAxis2.X;
					// Ticks use Y, the band's width direction.
					vMajorTick1.Y = majorTickOffset + majorTickMiddleOffs;
					vMajorTick2.Y = majorTickOffset + majorTickLen + majorTickMiddleOffs;
					vMinorTick1.Y = minorTickOffset + minorTickMiddleOffs;
					vMinorTick2.Y = minorTickOffset + minorTickLen + minorTickMiddleOffs;
				}
				else if (axis.m_dimension == AxisDimension3D.Y)
				{
					// Y axis in plane XY: the band is inset along Y and widened along X.
					v1.X = vAxis1.X + axisOffset;
					v1.Y = vAxis1.Y + nibOffset;
					v1.Z = vAxis1.Z;
					v2.X = vAxis2.X + axisOffset;
					v2.Y = vAxis2.Y - nibOffset;
					v2.Z = vAxis2.Z;
					v3.X = vAxis1.X + axisOffset + axisWidth;
					v3.Y = vAxis1.Y + nibOffset;
					v3.Z = vAxis1.Z;
					v4.X = vAxis2.X + axisOffset + axisWidth;
					v4.Y = vAxis2.Y - nibOffset;
					v4.Z = vAxis2.Z;

					// The begin nib's X span defaults to [v1.X + axisWidth - nibHeight, v1.X +
					// axisWidth], against the outer edge. Its Y span is [v1.Y - nibWidth, v1.Y],
					// ending where the band starts; it reaches vAxis1.Y when nibWidth equals
					// nibOffset.
					v1SNBegin.X = v1.X - nibHeight + axisWidth;
					v1SNBegin.Y = v1.Y;
					v1SNBegin.Z = v1.Z;
					v2SNBegin.X = v1SNBegin.X;
					v2SNBegin.Y = v1SNBegin.Y - nibWidth;
					v2SNBegin.Z = v1SNBegin.Z;
					v3SNBegin.X = v1SNBegin.X + nibHeight;
					v3SNBegin.Y = v1SNBegin.Y - nibWidth;
					v3SNBegin.Z = v1SNBegin.Z;
					v4SNBegin.X = v1SNBegin.X + nibHeight;
					v4SNBegin.Y = v1SNBegin.Y;
					v4SNBegin.Z = v1SNBegin.Z;

					// The end nib's Y span is [v2.Y, v2.Y + nibWidth], starting where the band
					// ends. Its corners follow the same order as the begin nib's.
					v1SNEnd.X = v2.X + axisWidth - nibHeight;
					v1SNEnd.Y = v2.Y + nibWidth;
					v1SNEnd.Z = v2.Z;
					v2SNEnd.X = v1SNEnd.X;
					v2SNEnd.Y = v1SNEnd.Y - nibWidth;
					v2SNEnd.Z = v1SNEnd.Z;
					v3SNEnd.X = v1SNEnd.X + nibHeight;
					v3SNEnd.Y = v1SNEnd.Y - nibWidth;
					v3SNEnd.Z = v1SNEnd.Z;
					v4SNEnd.X = v1SNEnd.X + nibHeight;
					v4SNEnd.Y = v1SNEnd.Y;
					v4SNEnd.Z = v1SNEnd.Z;
					AxisY3D axisY = axis as AxisY3D;
					if (axisY != null)
					{
						if ((axisY.m_location == AxisYLocation3D.BackRight) ||
							(axisY.m_location == AxisYLocation3D.FrontRight))
						{
							// Right locations shift the nibs to span X [v1.X, v1.X + nibHeight],
							// on the inner edge extending outward.
							v1SNBegin.X = v1SNBegin.X + nibHeight - axisWidth;
							v2SNBegin.X = v2SNBegin.X + nibHeight - axisWidth;
							v3SNBegin.X = v3SNBegin.X + nibHeight - axisWidth;
							v4SNBegin.X = v4SNBegin.X + nibHeight - axisWidth;
							v1SNEnd.X = v1SNEnd.X + nibHeight - axisWidth;
							v2SNEnd.X = v2SNEnd.X + nibHeight - axisWidth;
							v3SNEnd.X = v3SNEnd.X + nibHeight - axisWidth;
							v4SNEnd.X = v4SNEnd.X + nibHeight - axisWidth;
							// Wheel box directions here: +X for right, -X for left, +Z for back,
							// -Z for front.
							vWheelBox2.X = (float)(vAxis2.X + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							if (axisY.m_location == AxisYLocation3D.BackRight)
								vWheelBox2.Z = (float)(vAxis2.Z + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							else
								vWheelBox2.Z = (float)(vAxis2.Z - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
						}
						else
						{
							vWheelBox2.X = (float)(vAxis2.X - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							if (axisY.m_location == AxisYLocation3D.BackLeft)
								vWheelBox2.Z = (float)(vAxis2.Z + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							else
								vWheelBox2.Z = (float)(vAxis2.Z - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
						}
					}
					// Ticks use X, the band's width direction.
					vMajorTick1.X = majorTickOffset + majorTickMiddleOffs;
					vMajorTick2.X = majorTickOffset + majorTickLen + majorTickMiddleOffs;
					vMinorTick1.X = minorTickOffset + minorTickMiddleOffs;
					vMinorTick2.X = minorTickOffset + minorTickLen + minorTickMiddleOffs;
					vWheelBox1.X = vAxis1.X;
					vWheelBox1.Y = vAxis1.Y;
					vWheelBox1.Z = vAxis1.Z;
					vWheelBox2.Y = vAxis2.Y;
				}
			}
			else if (plane == Plane3D.YZ)
			{
				// Plane YZ, Y axis: X is copied from the endpoints, and the band is inset along Y
				// and widened along Z.
				if (axis.m_dimension == AxisDimension3D.Y)
				{
					v1.X = vAxis1.X;
					v1.Y = vAxis1.Y + nibOffset;
					v1.Z = vAxis1.Z + axisOffset;
					v2.X = vAxis2.X;
					v2.Y = vAxis2.Y - nibOffset;
					v2.Z = vAxis2.Z + axisOffset;
					v3.X = vAxis1.X;
					v3.Y = vAxis1.Y + nibOffset;
					v3.Z = vAxis1.Z + axisOffset + axisWidth;
					v4.X = vAxis2.X;
					v4.Y = vAxis2.Y - nibOffset;
					v4.Z = vAxis2.Z + axisOffset + axisWidth;

					// Default nibs lie against the outer edge, with Z from v1.Z + axisWidth -
					// nibHeight up to v1.Z + axisWidth. In Y they span nibWidth below the band's
					// start.
					v1SNBegin.X = v1.X;
					v1SNBegin.Y = v1.Y;
					v1SNBegin.Z = v1.Z - nibHeight + axisWidth;
					v2SNBegin.X = v1SNBegin.X;
					v2SNBegin.Y = v1SNBegin.Y - nibWidth;
					v2SNBegin.Z = v1SNBegin.Z;
					v3SNBegin.X = v1SNBegin.X;
					v3SNBegin.Y = v1SNBegin.Y - nibWidth;
					v3SNBegin.Z = v1SNBegin.Z + nibHeight;
					v4SNBegin.X = v1SNBegin.X;
					v4SNBegin.Y = v1SNBegin.Y;
					v4SNBegin.Z = v1SNBegin.Z + nibHeight;

					// The end nib spans Y [v2.Y, v2.Y + nibWidth], starting where the band ends.
					v1SNEnd.X = v2.X;
					v1SNEnd.Y = v2.Y + nibWidth;
					v1SNEnd.Z = v2.Z - nibHeight + axisWidth;
					v2SNEnd.X = v1SNEnd.X;
					v2SNEnd.Y = v1SNEnd.Y - nibWidth;
					v2SNEnd.Z = v1SNEnd.Z;
					v3SNEnd.X = v1SNEnd.X;
					v3SNEnd.Y = v1SNEnd.Y - nibWidth;
					v3SNEnd.Z = v1SNEnd.Z + nibHeight;
					v4SNEnd.X = v1SNEnd.X;
					v4SNEnd.Y = v1SNEnd.Y;
					v4SNEnd.Z = v1SNEnd.Z + nibHeight;
					AxisY3D axisY = axis as AxisY3D;
					if (axisY != null)
					{
						if ((axisY.m_location == AxisYLocation3D.BackLeft) ||
							(axisY.m_location == AxisYLocation3D.BackRight))
						{
							// Back locations shift the nibs to span Z [v1.Z, v1.Z + nibHeight], on
							// the inner edge extending outward.
							v1SNBegin.Z = v1SNBegin.Z + nibHeight - axisWidth;
							v2SNBegin.Z = v2SNBegin.Z + nibHeight - axisWidth;
							v3SNBegin.Z = v3SNBegin.Z + nibHeight - axisWidth;
							v4SNBegin.Z = v4SNBegin.Z + nibHeight - axisWidth;
							v1SNEnd.Z = v1SNEnd.Z + nibHeight - axisWidth;
							v2SNEnd.Z = v2SNEnd.Z + nibHeight - axisWidth;
							v3SNEnd.Z = v3SNEnd.Z + nibHeight - axisWidth;
							v4SNEnd.Z = v4SNEnd.Z + nibHeight - axisWidth;
							// Wheel box directions here: +Z for back, -Z for front, -X for left,
							// +X for right.
							vWheelBox2.Z = (float)(vAxis2.Z + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							if (axisY.m_location == AxisYLocation3D.BackLeft)
								vWheelBox2.X = (float)(vAxis2.X - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							else
								vWheelBox2.X = (float)(vAxis2.X + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
						}
						else
						{
							vWheelBox2.Z = (float)(vAxis2.Z - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							if (axisY.m_location == AxisYLocation3D.FrontLeft)
								vWheelBox2.X = (float)(vAxis2.X - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							else
								vWheelBox2.X = (float)(vAxis2.X + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
						}
					}
					// Ticks use Z, the band's width direction.
					vMajorTick1.Z = majorTickOffset + majorTickMiddleOffs;
					vMajorTick2.Z = majorTickOffset + majorTickLen + majorTickMiddleOffs;
					vMinorTick1.Z = minorTickOffset + minorTickMiddleOffs;
					vMinorTick2.Z = minorTickOffset + minorTickLen + minorTickMiddleOffs;
					vWheelBox1.X = vAxis1.X;
					vWheelBox1.Y = vAxis1.Y;
					vWheelBox1.Z = vAxis1.Z;
					vWheelBox2.Y = vAxis2.Y;
				}
				else if (axis.m_dimension == AxisDimension3D.Z)
				{
					// Plane YZ, Z axis: the band is inset along Z and widened along Y.
					v1.X = vAxis1.X;
					v1.Y = vAxis1.Y + axisOffset;
					v1.Z = vAxis1.Z + nibOffset;
					v2.X = vAxis2.X;
					v2.Y = vAxis2.Y + axisOffset;
					v2.Z = vAxis2.Z - nibOffset;
					v3.X = vAxis1.X;
					v3.Y = vAxis1.Y + axisOffset + axisWidth;
					v3.Z = vAxis1.Z + nibOffset;
					v4.X = vAxis2.X;
					v4.Y = vAxis2.Y + axisOffset + axisWidth;
					v4.Z = vAxis2.Z - nibOffset;

					// The begin nib lies against the outer edge in Y and spans Z from v1.Z -
					// nibWidth to v1.Z, ending where the band begins.
					v1SNBegin.X = v1.X;
					v1SNBegin.Y = v1.Y + axisWidth - nibHeight;
					v1SNBegin.Z = v1.Z - nibWidth;
					v2SNBegin.X = v1SNBegin.X;
					v2SNBegin.Y = v1SNBegin.Y + nibHeight;
					v2SNBegin.Z = v1SNBegin.Z;
					v3SNBegin.X = v1SNBegin.X;
					v3SNBegin.Y = v1SNBegin.Y + nibHeight;
					v3SNBegin.Z = v1SNBegin.Z + nibWidth;
					v4SNBegin.X = v1SNBegin.X;
					v4SNBegin.Y = v1SNBegin.Y;
					v4SNBegin.Z = v1SNBegin.Z + nibWidth;

					// The end nib spans Z [v2.Z, v2.Z + nibWidth], starting where the band ends.
					v1SNEnd.X = v2.X;
					v1SNEnd.Y = v2.Y + axisWidth - nibHeight;
					v1SNEnd.Z = v2.Z;
					v2SNEnd.X = v1SNEnd.X;
					v2SNEnd.Y = v1SNEnd.Y + nibHeight;
					v2SNEnd.Z = v1SNEnd.Z;
					v3SNEnd.X = v1SNEnd.X;
					v3SNEnd.Y = v1SNEnd.Y + nibHeight;
					v3SNEnd.Z = v1SNEnd.Z + nibWidth;
					v4SNEnd.X = v1SNEnd.X;
					v4SNEnd.Y = v1SNEnd.Y;
					v4SNEnd.Z = v1SNEnd.Z + nibWidth;
					AxisZ3D axisZ = axis as AxisZ3D;
					if (axisZ != null)
					{
						if ((axisZ.m_location == AxisZLocation3D.TopLeft) ||
							(axisZ.m_location == AxisZLocation3D.TopRight))
						{
							// Top locations move the nibs to span Y [v1.Y, v1.Y + nibHeight],
							// extending outward from the inner edge.
							v1SNBegin.Y = v1SNBegin.Y + nibHeight - axisWidth;
							v2SNBegin.Y = v2SNBegin.Y + nibHeight - axisWidth;
							v3SNBegin.Y = v3SNBegin.Y + nibHeight - axisWidth;
							v4SNBegin.Y = v4SNBegin.Y + nibHeight - axisWidth;
							v1SNEnd.Y = v1SNEnd.Y + nibHeight - axisWidth;
							v2SNEnd.Y = v2SNEnd.Y + nibHeight - axisWidth;
							v3SNEnd.Y = v3SNEnd.Y + nibHeight - axisWidth;
							v4SNEnd.Y = v4SNEnd.Y + nibHeight - axisWidth;
							// Wheel box directions here: +Y for top, -Y for bottom, -X for left,
							// +X for right.
							vWheelBox2.Y = (float)(vAxis2.Y + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							if (axisZ.m_location == AxisZLocation3D.TopLeft)
								vWheelBox2.X = (float)(vAxis2.X - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							else
								vWheelBox2.X = (float)(vAxis2.X + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
						}
						else
						{
							vWheelBox2.Y = (float)(vAxis2.Y - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							if (axisZ.m_location == AxisZLocation3D.BottomLeft)
								vWheelBox2.X = (float)(vAxis2.X - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							else
								vWheelBox2.X = (float)(vAxis2.X + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
						}
					}
					// Ticks use Y, the band's width direction.
					vMajorTick1.Y = majorTickOffset + majorTickMiddleOffs;
					vMajorTick2.Y = majorTickOffset + majorTickLen + majorTickMiddleOffs;
					vMinorTick1.Y = minorTickOffset + minorTickMiddleOffs;
					vMinorTick2.Y = minorTickOffset + minorTickLen + minorTickMiddleOffs;
					vWheelBox1.X = vAxis1.X;
					vWheelBox1.Y = vAxis1.Y;
					vWheelBox1.Z = vAxis1.Z;
					vWheelBox2.Z = vAxis2.Z;
				}
			}
		}

		/// <summary>
		/// Returns where each tick starts relative to its reference line, so a tick of length len
		/// runs from offset to offset+len. With Inside, Near gives -len, Center -len/2 and Far 0;
		/// otherwise Far gives -len, Center -len/2 and Near 0. A null style leaves its offset at 0.
		/// </summary>
		private void TickOffsetsFromAxisAlignment(Axis3DBase axis, out float majorTickOffset, out float minorTickOffset,
												  AxisAlignment3D negativeRuleAlign)
		{
			// Lengths are held as float, so halving is not truncated: length 7 with Center gives
			// -3.5.
			float majorTickLen = 0;
			float minorTickLen = 0;
			majorTickOffset = 0;
			minorTickOffset = 0;
			// The two branches differ only in which alignment puts the whole tick on the negative
			// side.
			if (negativeRuleAlign == AxisAlignment3D.Inside)
			{
				if (axis.m_majorTickStyle != null)
				{
					majorTickLen = axis.m_majorTickStyle.m_iLineLength;
					if (axis.m_majorTickStyle.m_enumAlignment == Alignment.Near)
					{
						majorTickOffset = -majorTickLen;
					}
					else if (axis.m_majorTickStyle.m_enumAlignment == Alignment.Center)
					{
						majorTickOffset = -majorTickLen / 2;
					}
				}
				if (axis.m_minorTickStyle != null)
				{
					minorTickLen = axis.m_minorTickStyle.m_iLineLength;
					if (axis.m_minorTickStyle.m_enumAlignment == Alignment.Near)
					{
						minorTickOffset = -minorTickLen;
					}
					else if (axis.m_minorTickStyle.m_enumAlignment == Alignment.Center)
					{
						minorTickOffset = -minorTickLen / 2;
					}
				}
			}
			else
			{
				if (axis.m_majorTickStyle != null)
				{
					majorTickLen = axis.m_majorTickStyle.m_iLineLength;
					if (axis.m_majorTickStyle.m_enumAlignment == Alignment.Far)
					{
						majorTickOffset = -majorTickLen;
					}
					else if (axis.m_majorTickStyle.m_enumAlignment == Alignment.Center)
					{
						majorTickOffset = -majorTickLen / 2;
					}
				}
				if (axis.m_minorTickStyle != null)
				{
					minorTickLen = axis.m_minorTickStyle.m_iLineLength;
					if (axis.m_minorTickStyle.m_enumAlignment == Alignment.Far)
					{
						minorTickOffset = -minorTickLen;
					}
					else if (axis.m_minorTickStyle.m_enumAlignment == Alignment.Center)
					{
						minorTickOffset = -minorTickLen / 2;
					}
				}
			}
		}
	}
	#endregion
}
