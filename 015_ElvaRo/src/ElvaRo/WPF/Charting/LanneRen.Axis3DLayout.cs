/*
 * Builds the render items for the 3D view's axes and computes the geometry of one axis against a
 * chosen plane. Draw3DAxes puts the shared renderer m_rd in an unlit, no-culling state with the
 * camera's matrices. It then calls Draw3DAxis for each visible primary and secondary X, Y and Z
 * axis and merges the returned items into one list grouped by kind, then turns counterclockwise
 * culling back on. ProjectAxisToPlane reads an axis's tick styles, drag nib size, location and
 * dimension, plus the view's wheel area thickness. From these it returns the axis line, its outer
 * edge, two nib rectangles, tick offsets and a wheel area box.
 */
namespace ElvaRo.WPF.Charting
{
	using System;
	using System.Collections.Generic;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;
	using System.Windows.Media;
	using System.Windows.Resources;
	using SharpDX;
	using SharpDX.Direct3D9;
	using SharpDX.Direct3D11;
	using SharpDX.DXGI;
using ElvaRo.RenderingDefinitions;
	using ItemInfo = ElvaRo.RenderingDefinitions.BatchTextDrawItem;

	public sealed partial class LightningChart : ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
	{
		#region Draw3DAxes

		/// <summary>
		/// Gathers the items that the visible 3D axes produce into the single list returned through
		/// items. The caller gets that list only after all six axes have been visited and the cull
		/// mode has been set back.
		/// </summary>
		private void Draw3DAxes(out List<ItemInfo> items)
		{
			// The camera view and transform are handed to m_rd before any axis items are built,
			// and culling stays off for the whole gathering pass, so lines and planes show from any angle.
			this.m_rd.DisableLights();
			this.m_rd.SetTransform(global::ElvaRo.RenderingDefinitions.TransformState.View, this.rbiwc.m_camera.viewMatrix);
			this.m_rd.SetTransform(global::ElvaRo.RenderingDefinitions.TransformState.Projection, this.rbiwc.m_camera.projMatrix);
			this.m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.CullMode, global::ElvaRo.RenderingDefinitions.Cull.None);
			this.m_rd.SetMaterial(this.rbiwc.m_materialDefault);

			// Items are sorted into four buckets while the axes are visited. The final list is
			// gridGraph followed by textGraph and then filledGraph, so across all axes the tick
			// lines come first, then the titleGraph and insideDataView items, then the
			// zoomBarItems and viewTitle items.
			List<ItemInfo> filledGraph = new List<ItemInfo>();
			List<ItemInfo> gridGraph = new List<ItemInfo>();
			List<ItemInfo> tickLineGraph = new List<ItemInfo>();
			List<ItemInfo> textGraph = new List<ItemInfo>();
			// These locals only receive Draw3DAxis outputs. Every call must assign all five
			// because they are out arguments, so nothing from one axis carries into the null
			// checks of the next axis.
			ItemInfo insideDataView = null;
			List<ItemInfo> titleGraph = null;
			ItemInfo viewTitle = null;
			List<ItemInfo> zoomBarItems = null;

			//AxisX3D
			if (this.m_view3D.m_XAxisPrimary3D.m_bVisible)
			{
				// Any of the returned parts may be null and is then skipped. Lists are appended
				// with AddRange and single items with Add.
				this.Draw3DAxis(this.m_view3D.m_XAxisPrimary3D, out tickLineGraph, out insideDataView, out titleGraph, out viewTitle, out zoomBarItems);

				// Tick lines go straight into gridGraph, which is also the list handed back, so
				// they stay ahead of every text and filled item of every axis.
				if (tickLineGraph != null)
					gridGraph.AddRange(tickLineGraph);

				if (titleGraph != null)
					textGraph.AddRange(titleGraph);

				if (insideDataView != null)
					textGraph.Add(insideDataView);

				if (zoomBarItems != null)
					filledGraph.AddRange(zoomBarItems);

				if (viewTitle != null)
					filledGraph.Add(viewTitle);
			}

			// The secondary X axis routes its items the same way as the primary. Buckets are
			// appended in visit order, so within each bucket the primary X items come before the
			// secondary X items.
			if (this.m_view3D.m_XAxisSecondary3D.m_bVisible)
			{
				this.Draw3DAxis(this.m_view3D.m_XAxisSecondary3D, out tickLineGraph, out insideDataView, out titleGraph, out viewTitle, out zoomBarItems);

				if (tickLineGraph != null)
					gridGraph.AddRange(tickLineGraph);

				if (titleGraph != null)
					textGraph.AddRange(titleGraph);

				if (insideDataView != null)
					textGraph.Add(insideDataView);

				if (zoomBarItems != null)
					filledGraph.AddRange(zoomBarItems);

				if (viewTitle != null)
					filledGraph.Add(viewTitle);
			}

			//AxisY3D
			if (this.m_view3D.m_YAxisPrimary3D.m_bVisible)
			{
				// Y axes are visited after both X axes, so the order within each bucket is X
				// primary, X secondary, Y primary, Y secondary, Z primary, Z secondary.
				this.Draw3DAxis(this.m_view3D.m_YAxisPrimary3D, out tickLineGraph, out insideDataView, out titleGraph, out viewTitle, out zoomBarItems);

				if (tickLineGraph != null)
					gridGraph.AddRange(tickLineGraph);

				if (titleGraph != null)
					textGraph.AddRange(titleGraph);

				if (insideDataView != null)
					textGraph.Add(insideDataView);

				if (zoomBarItems != null)
					filledGraph.AddRange(zoomBarItems);

				if (viewTitle != null)
					filledGraph.Add(viewTitle);
			}

			if (this.m_view3D.m_YAxisSecondary3D.m_bVisible)
			{
				this.Draw3DAxis(this.m_view3D.m_YAxisSecondary3D, out tickLineGraph, out insideDataView, out titleGraph, out viewTitle, out zoomBarItems);

				if (tickLineGraph != null)
					gridGraph.AddRange(tickLineGraph);

				if (titleGraph != null)
					textGraph.AddRange(titleGraph);

				if (insideDataView != null)
					textGraph.Add(insideDataView);

				if (zoomBarItems != null)
					filledGraph.AddRange(zoomBarItems);

				if (viewTitle != null)
					filledGraph.Add(viewTitle);
			}

			//AxisZ3D
			if (this.m_view3D.m_ZAxisPrimary3D.m_bVisible)
			{
				// Z axes are visited last, so their items close each of the three buckets.
				this.Draw3DAxis(this.m_view3D.m_ZAxisPrimary3D, out tickLineGraph, out insideDataView, out titleGraph, out viewTitle, out zoomBarItems);

				if (tickLineGraph != null)
					gridGraph.AddRange(tickLineGraph);

				if (titleGraph != null)
					textGraph.AddRange(titleGraph);

				if (insideDataView != null)
					textGraph.Add(insideDataView);

				if (zoomBarItems != null)
					filledGraph.AddRange(zoomBarItems);

				if (viewTitle != null)
					filledGraph.Add(viewTitle);
			}

			if (this.m_view3D.m_ZAxisSecondary3D.m_bVisible)
			{
				this.Draw3DAxis(this.m_view3D.m_ZAxisSecondary3D, out tickLineGraph, out insideDataView, out titleGraph, out viewTitle, out zoomBarItems);

				if (tickLineGraph != null)
					gridGraph.AddRange(tickLineGraph);

				if (titleGraph != null)
					textGraph.AddRange(titleGraph);

				if (insideDataView != null)
					textGraph.Add(insideDataView);

				if (zoomBarItems != null)
					filledGraph.AddRange(zoomBarItems);

				if (viewTitle != null)
					filledGraph.Add(viewTitle);
			}

			// Both buckets were created at the start and are not reassigned, so both appends run.
			// Text is added before filled items, which puts zoom bar and view title items at the
			// very end.
			if (textGraph != null)
				gridGraph.AddRange(textGraph);

			if (filledGraph != null)
				gridGraph.AddRange(filledGraph);

			// items is the gridGraph instance itself, so when no axis is visible the caller
			// receives an empty list rather than null.
			items = gridGraph;
			
			// No try/finally surrounds the pass, so an exception from rbjqt leaves culling off;
			// the other 3D drawing is done with counterclockwise culling.
			this.m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.CullMode, global::ElvaRo.RenderingDefinitions.Cull.Counterclockwise);
		}

		#endregion

		#region ProjectAxisToPlane

		/// <summary>
		/// Computes one axis's drawing geometry for the plane it is shown on, starting from the
		/// endpoints axisStart and axisEnd. Two dimensions are handled per plane: X or Z in XZ, X
		/// or Y in XY, Y or Z in YZ. The line, outer line, nib and wheel area outputs are absolute
		/// points. Each tick output holds a single offset component in the band's direction, and
		/// its other components stay zero.
		/// </summary>
		private void ProjectAxisToPlane(ElvaRo.WPF.Charting.Axes.Axis3DBase axis3D,
			Vector3 axisStart, Vector3 axisEnd, Plane3D plane, float thickness, float offset, float majorTickLength, float majorTickOffset, float minorTickLength, float minorTickOffset,
			out Vector3 lineStart, out Vector3 lineEnd, out Vector3 outerLineStart, out Vector3 outerLineEnd, out Vector3 startNib1, out Vector3 startNib2,
			out Vector3 startNib3, out Vector3 startNib4, out Vector3 endNib1, out Vector3 endNib2, out Vector3 endNib3, out Vector3 endNib4,
			out Vector3 majorTickStart, out Vector3 majorTickEnd, out Vector3 minorTickStart, out Vector3 minorTickEnd, out Vector3 wheelAreaStart, out Vector3 wheelAreaEnd)
		{
			// All eighteen outputs start as zero vectors. Any other plane and dimension pair, such
			// as a Y axis in XZ, therefore returns them all at the origin, and any component a
			// branch does not set stays zero.
			lineStart = new Vector3();
			lineEnd = new Vector3();
			outerLineStart = new Vector3();
			outerLineEnd = new Vector3();
			startNib1 = new Vector3();
			startNib2 = new Vector3();
			startNib3 = new Vector3();
			startNib4 = new Vector3();
			endNib1 = new Vector3();
			endNib2 = new Vector3();
			endNib3 = new Vector3();
			endNib4 = new Vector3();
			majorTickStart = new Vector3();
			majorTickEnd = new Vector3();
			minorTickStart = new Vector3();
			minorTickEnd = new Vector3();
			wheelAreaStart = new Vector3();
			wheelAreaEnd = new Vector3();

			// Tick offsets are measured from the same base as the axis line, so offset is added to
			// both of them. For example, a majorTickOffset of 3 with an offset of 4 becomes 7.
			majorTickOffset = majorTickOffset + offset;
			minorTickOffset = minorTickOffset + offset;

			// Alignment shifts ticks across the axis band of width thickness. Center adds half of
			// it and Far adds all of it, while any other alignment or a null style adds nothing.
			// With thickness 2, a Center-aligned major tick gets 1.
			float majorAlignOffset = 0;
			if(axis3D.m_majorTickStyle != null)
			{
				if (axis3D.m_majorTickStyle.m_enumAlignment == Alignment.Center)
					majorAlignOffset = thickness / 2;
				else if (axis3D.m_majorTickStyle.m_enumAlignment == Alignment.Far)
					majorAlignOffset = thickness;
			}

			float minorAlignOffset = 0;
			if (axis3D.m_minorTickStyle != null)
			{
				if (axis3D.m_minorTickStyle.m_enumAlignment == Alignment.Center)
					minorAlignOffset = thickness / 2;
				else if (axis3D.m_minorTickStyle.m_enumAlignment == Alignment.Far)
					minorAlignOffset = thickness;
			}

			// nibOffset shortens the axis line at each end to leave room for the drag nibs. It is
			// zero when mouse scaling is off, and the line then runs the full length. For example,
			// with axisStart.X 0, axisEnd.X 100 and a nib width of 5, an X line runs from 5 to 95.
			float nibOffset = (float)(axis3D.m_bAllowMouseScaling ? axis3D.m_axisDragNib.m_size.Width : 0);
			float nibWidth = (float)axis3D.m_axisDragNib.m_size.m_dWidth;
			float nibHeight = (float)axis3D.m_axisDragNib.m_size.m_dHeight;

			// Each branch moves the line away from the axis by offset along the plane's other
			// in-plane direction and builds the outer line a further thickness out. The third
			// coordinate is copied unchanged from the endpoints.
			if (plane == Plane3D.XZ)
			{
				// This is an X axis in the XZ plane. It runs along X, its band of width thickness
				// lies in +Z starting offset away, and Y keeps the endpoint values.
				if (axis3D.m_dimension == AxisDimension3D.X)
				{
					// Axis dir line
					lineStart.X = axisStart.X + nibOffset;
					lineStart.Y = axisStart.Y;
					lineStart.Z = axisStart.Z + offset;
					lineEnd.X = axisEnd.X - nibOffset;
					lineEnd.Y = axisEnd.Y;
					lineEnd.Z = axisEnd.Z + offset;
					outerLineStart.X = axisStart.X + nibOffset;
					outerLineStart.Y = axisStart.Y;
					outerLineStart.Z = axisStart.Z + offset + thickness;
					outerLineEnd.X = axisEnd.X - nibOffset;
					outerLineEnd.Y = axisEnd.Y;
					outerLineEnd.Z = axisEnd.Z + offset + thickness;

					// The start nib begins at axisStart.X, because subtracting nibOffset undoes
					// the shortening, and runs nibWidth along +X. In Z it spans from the outer
					// edge nibHeight back toward -Z. With a line Z of 10, thickness 2 and
					// nibHeight 6, it covers Z 6 to 12.
					startNib1.X = lineStart.X - nibOffset;
					startNib1.Y = lineStart.Y;
					startNib1.Z = lineStart.Z + thickness;
					startNib2.X = startNib1.X + nibWidth;
					startNib2.Y = startNib1.Y;
					startNib2.Z = startNib1.Z;
					startNib3.X = startNib1.X + nibWidth;
					startNib3.Y = startNib1.Y;
					startNib3.Z = startNib1.Z - nibHeight;
					startNib4.X = startNib1.X;
					startNib4.Y = startNib1.Y;
					startNib4.Z = startNib1.Z - nibHeight;
					// The end nib starts where the shortened line ends and runs nibWidth along +X,
					// so with matching widths it reaches axisEnd.X. Its corners follow the same
					// order as the start nib's.
					endNib1.X = lineEnd.X;
					endNib1.Y = lineEnd.Y;
					endNib1.Z = lineEnd.Z + thickness;
					endNib2.X = endNib1.X + nibWidth;
					endNib2.Y = endNib1.Y;
					endNib2.Z = endNib1.Z;
					endNib3.X = endNib1.X + nibWidth;
					endNib3.Y = endNib1.Y;
					endNib3.Z = endNib1.Z - nibHeight;
					endNib4.X = endNib1.X;
					endNib4.Y = endNib1.Y;
					endNib4.Z = endNib1.Z - nibHeight;

					 // Only an AxisX3D gets the location-dependent nib shift and the wheel area's
					 // Y and Z extents. If the cast gives null, the nibs keep their default side
					 // and those two wheel area components stay zero.
					 ElvaRo.WPF.Charting.Axes.AxisX3D axis = axis3D as ElvaRo.WPF.Charting.Axes.AxisX3D;
					 if (axis != null)
					 {
						 // For the back locations the nibs move by nibHeight minus thickness in
						 // +Z, which flips them to the other side. With a line Z of 10, thickness
						 // 2 and nibHeight 6, the span 6..12 becomes 10..16, so it now starts at
						 // the inner line.
						 if (axis.m_location == AxisXLocation3D.BottomBack || axis.m_location == AxisXLocation3D.TopBack)
						 {
							 startNib1.Z += nibHeight - thickness;
							 startNib2.Z += nibHeight - thickness;
							 startNib3.Z += nibHeight - thickness;
							 startNib4.Z += nibHeight - thickness;
							 endNib1.Z += nibHeight - thickness;
							 endNib2.Z += nibHeight - thickness;
							 endNib3.Z += nibHeight - thickness;
							 endNib4.Z += nibHeight - thickness;

							 // The wheel area box reaches from the axis end by
							 // m_dWheelAreaThickness in Z and in Y, with signs chosen by location.
							 // Back locations go +Z, TopBack goes +Y and BottomBack goes -Y.
							 wheelAreaEnd.Z = (float)(axisEnd.Z + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							 if (axis.m_location == AxisXLocation3D.TopBack)
							 {
								 wheelAreaEnd.Y = (float)(axisEnd.Y + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							 }
							 else
							 {
								 wheelAreaEnd.Y = (float)(axisEnd.Y - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							 }
						 }
						 else
						 {
							 // Locations other than the back ones go -Z. BottomFront goes -Y and
							 // any other location goes +Y.
							 wheelAreaEnd.Z = (float)(axisEnd.Z - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							 if(axis.m_location == AxisXLocation3D.BottomFront)
							 {
								 wheelAreaEnd.Y = (float)(axisEnd.Y - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							 }
							 else
							 {
								 wheelAreaEnd.Y = (float)(axisEnd.Y + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							 }
						 }
					 }

					// axis value1, value2
					wheelAreaStart.X = axisStart.X;
					// The box's start corner is axisStart itself and its end corner takes axisEnd
					// along the axis. The box therefore covers the full axis length and ignores
					// nibOffset.
					wheelAreaStart.Y = axisStart.Y;
					wheelAreaStart.Z = axisStart.Z;
					wheelAreaEnd.X = axisEnd.X;

					// Axis results
					majorTickStart.Z = majorTickOffset + majorAlignOffset;
					// Tick values here are Z offsets only. With offset 4, majorTickOffset 3,
					// length 5 and Center alignment on thickness 2, the major tick runs from Z 8
					// to 13.
					majorTickEnd.Z = majorTickOffset + majorTickLength + majorAlignOffset;
					minorTickStart.Z = minorTickOffset + minorAlignOffset;
					minorTickEnd.Z = minorTickOffset + minorTickLength + minorAlignOffset;
				}
				else if (axis3D.m_dimension == AxisDimension3D.Z)
				{
					// Axis dir line
					lineStart.X = axisStart.X + offset;
					// This is a Z axis in the XZ plane. The line runs along Z and is shortened by
					// nibOffset at both ends, and its band lies in +X starting offset away.
					lineStart.Y = axisStart.Y;
					lineStart.Z = axisStart.Z + nibOffset;
					lineEnd.X = axisEnd.X + offset;
					lineEnd.Y = axisEnd.Y;
					lineEnd.Z = axisEnd.Z - nibOffset;
					outerLineStart.X = axisStart.X + offset + thickness;
					outerLineStart.Y = axisStart.Y;
					outerLineStart.Z = axisStart.Z + nibOffset;
					outerLineEnd.X = axisEnd.X + offset + thickness;
					outerLineEnd.Y = axisEnd.Y;
					outerLineEnd.Z = axisEnd.Z - nibOffset;

					// Unlike the X-axis case, this start nib begins at the inner line and spans
					// nibHeight outward in +X. In Z it spans nibWidth forward from axisStart.Z.
					startNib1.X = lineStart.X;
					startNib1.Y = lineStart.Y;
					startNib1.Z = lineStart.Z - nibOffset;
					startNib2.X = startNib1.X + nibHeight;
					startNib2.Y = startNib1.Y;
					startNib2.Z = startNib1.Z;
					startNib3.X = startNib1.X + nibHeight;
					startNib3.Y = startNib1.Y;
					startNib3.Z = startNib1.Z + nibWidth;
					startNib4.X = startNib1.X;
					startNib4.Y = startNib1.Y;
					startNib4.Z = startNib1.Z + nibWidth;
					// The end nib starts at lineEnd and runs nibWidth in +Z, toward axisEnd.Z.
					endNib1.X = lineEnd.X;
					endNib1.Y = lineEnd.Y;
					endNib1.Z = lineEnd.Z;
					endNib2.X = endNib1.X + nibHeight;
					endNib2.Y = endNib1.Y;
					endNib2.Z = endNib1.Z;
					endNib3.X = endNib1.X + nibHeight;
					endNib3.Y = endNib1.Y;
					endNib3.Z = endNib1.Z + nibWidth;
					endNib4.X = endNib1.X;
					endNib4.Y = endNib1.Y;
					endNib4.Z = endNib1.Z + nibWidth;

					ElvaRo.WPF.Charting.Axes.AxisZ3D axis = axis3D as ElvaRo.WPF.Charting.Axes.AxisZ3D;
					if (axis != null)
					{
						// For the left locations the nibs shift -X by nibHeight minus thickness,
						// so they end at the outer edge and reach back past the inner line. With a
						// line X of 10, thickness 2 and nibHeight 6, the span 10..16 becomes
						// 6..12.
						if (axis.m_location == AxisZLocation3D.TopLeft || axis.m_location == AxisZLocation3D.BottomLeft)
						{
							startNib1.X -= nibHeight - thickness;
							startNib2.X -= nibHeight - thickness;
							startNib3.X -= nibHeight - thickness;
							startNib4.X -= nibHeight - thickness;
							endNib1.X -= nibHeight - thickness;
							endNib2.X -= nibHeight - thickness;
							endNib3.X -= nibHeight - thickness;
							endNib4.X -= nibHeight - thickness;
							// Left locations put the wheel area box -X of the axis end. TopLeft
							// then goes +Y and BottomLeft goes -Y.
							wheelAreaEnd.X = (float)(axisEnd.X - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							if (axis.m_location == AxisZLocation3D.TopLeft)
							{
								wheelAreaEnd.Y = (float)(axisEnd.Y + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							}
							else
							{
								wheelAreaEnd.Y = (float)(axisEnd.Y - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							}
						}
						else
						{
							// The other locations go +X. BottomRight goes -Y and the rest go +Y.
							wheelAreaEnd.X = (float)(axisEnd.X + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							if (axis.m_location == AxisZLocation3D.BottomRight)
							{
								wheelAreaEnd.Y = (float)(axisEnd.Y - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							}
							else
							{
								wheelAreaEnd.Y = (float)(axisEnd.Y + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							}
						}
					}

					// axis value1, value2
					wheelAreaStart.X = axisStart.X;
					wheelAreaStart.Y = axisStart.Y;
					wheelAreaStart.Z = axisStart.Z;
					// Z copies the axis end, so the box spans the whole Z length. X and Y come
					// from the location branch, or stay zero when the cast gave null.
					wheelAreaEnd.Z = axisEnd.Z;

					// Axis results
					majorTickStart.X = majorTickOffset + majorAlignOffset;
					// Ticks for this axis are X offsets, the band's direction, computed the same
					// way as in the X-axis case.
					majorTickEnd.X = majorTickOffset + majorTickLength + majorAlignOffset;
					minorTickStart.X = minorTickOffset + minorAlignOffset;
					minorTickEnd.X = minorTickOffset + minorTickLength + minorAlignOffset;
				}
			}
			else if (plane == Plane3D.XY)
			{
				// This is an X axis in the XY plane. It uses the same layout as in XZ, with Y
				// taking the role Z had, so offset, thickness and nib height all apply in Y.
				if (axis3D.m_dimension == AxisDimension3D.X)
				{
					// Axis dir line
					lineStart.X = axisStart.X + nibOffset;
					lineStart.Y = axisStart.Y + offset;
					lineStart.Z = axisStart.Z;
					lineEnd.X = axisEnd.X - nibOffset;
					lineEnd.Y = axisEnd.Y + offset;
					lineEnd.Z = axisEnd.Z;
					outerLineStart.X = axisStart.X + nibOffset;
					outerLineStart.Y = axisStart.Y + offset + thickness;
					outerLineStart.Z = axisStart.Z;
					outerLineEnd.X = axisEnd.X - nibOffset;
					outerLineEnd.Y = axisEnd.Y + offset + thickness;
					outerLineEnd.Z = axisEnd.Z;

					// The start nib runs from axisStart.X for nibWidth along +X. In Y it spans
					// from the outer edge nibHeight down toward -Y.
					startNib1.X = lineStart.X - nibOffset;
					startNib1.Y = lineStart.Y + thickness;
					startNib1.Z = lineStart.Z;
					startNib2.X = startNib1.X + nibWidth;
					startNib2.Y = startNib1.Y;
					startNib2.Z = startNib1.Z;
					startNib3.X = startNib1.X + nibWidth;
					startNib3.Y = startNib1.Y - nibHeight;
					startNib3.Z = startNib1.Z;
					startNib4.X = startNib1.X;
					startNib4.Y = startNib1.Y - nibHeight;
					startNib4.Z = startNib1.Z;
					endNib1.X = lineEnd.X;
					endNib1.Y = lineEnd.Y + thickness;
					endNib1.Z = lineEnd.Z;
					endNib2.X = endNib1.X + nibWidth;
					endNib2.Y = endNib1.Y;
					endNib2.Z = endNib1.Z;
					endNib3.X = endNib1.X + nibWidth;
					endNib3.Y = endNib1.Y - nibHeight;
					endNib3.Z = endNib1.Z;
					endNib4.X = endNib1.X;
					endNib4.Y = endNib1.Y - nibHeight;
					endNib4.Z = endNib1.Z;

					ElvaRo.WPF.Charting.Axes.AxisX3D axis = axis3D as ElvaRo.WPF.Charting.Axes.AxisX3D;
					if (axis != null)
					{
						// Top locations shift the nibs +Y by nibHeight minus thickness, so they
						// start at the inner line and extend upward instead.
						if (axis.m_location == AxisXLocation3D.TopBack || axis.m_location == AxisXLocation3D.TopFront)
						{
							startNib1.Y += nibHeight - thickness;
							startNib2.Y += nibHeight - thickness;
							startNib3.Y += nibHeight - thickness;
							startNib4.Y += nibHeight - thickness;
							endNib1.Y += nibHeight - thickness;
							endNib2.Y += nibHeight - thickness;
							endNib3.Y += nibHeight - thickness;
							endNib4.Y += nibHeight - thickness;
							// Top locations give the wheel area +Y. TopBack then goes +Z and
							// TopFront goes -Z.
							wheelAreaEnd.Y = (float)(axisEnd.Y + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							if (axis.m_location == AxisXLocation3D.TopBack)
							{
								wheelAreaEnd.Z = (float)(axisEnd.Z + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							}
							else
							{
								wheelAreaEnd.Z = (float)(axisEnd.Z - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							}
						}
						else
						{
							// Other locations go -Y. BottomBack goes +Z and anything else goes -Z.
							wheelAreaEnd.Y = (float)(axisEnd.Y - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							if (axis.m_location == AxisXLocation3D.BottomBack)
							{
								wheelAreaEnd.Z = (float)(axisEnd.Z + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							}
							else
							{
								wheelAreaEnd.Z = (float)(axisEnd.Z - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							}
						}
					}

					// axis value1, value2
					wheelAreaStart.X = axisStart.X;
					wheelAreaStart.Y = axisStart.Y;
					wheelAreaStart.Z = axisStart.Z;
					// The box again covers the full X length, and the location branch supplied its
					// Y and Z.
					wheelAreaEnd.X = axisEnd.X;

					// Axis results
					majorTickStart.Y = majorTickOffset + majorAlignOffset;
					// Ticks for this axis are Y offsets.
					majorTickEnd.Y = majorTickOffset + majorTickLength + majorAlignOffset;
					minorTickStart.Y = minorTickOffset + minorAlignOffset;
					minorTickEnd.Y = minorTickOffset + minorTickLength + minorAlignOffset;
				}
				else if (axis3D.m_dimension == AxisDimension3D.Y)
				{
					// Axis dir line
					lineStart.X = axisStart.X + offset;
					// This is a Y axis in the XY plane. The line runs along Y, shortened by
					// nibOffset at both ends, and its band lies in +X starting offset away.
					lineStart.Y = axisStart.Y + nibOffset;
					lineStart.Z = axisStart.Z;
					lineEnd.X = axisEnd.X + offset;
					lineEnd.Y = axisEnd.Y - nibOffset;
					lineEnd.Z = axisEnd.Z;
					outerLineStart.X = axisStart.X + offset + thickness;
					outerLineStart.Y = axisStart.Y + nibOffset;
					outerLineStart.Z = axisStart.Z;
					outerLineEnd.X = axisEnd.X + offset + thickness;
					outerLineEnd.Y = axisEnd.Y - nibOffset;
					outerLineEnd.Z = axisEnd.Z;

					// The start nib's X span ends at the outer edge and reaches nibHeight back
					// from there. Along Y it runs from lineStart.Y down by nibWidth, so with
					// matching widths it starts at axisStart.Y.
					startNib1.X = lineStart.X - nibHeight + thickness;
					startNib1.Y = lineStart.Y;
					startNib1.Z = lineStart.Z;
					startNib2.X = startNib1.X;
					startNib2.Y = startNib1.Y - nibWidth;
					startNib2.Z = startNib1.Z;
					startNib3.X = startNib1.X + nibHeight;
					startNib3.Y = startNib1.Y - nibWidth;
					startNib3.Z = startNib1.Z;
					startNib4.X = startNib1.X + nibHeight;
					startNib4.Y = startNib1.Y;
					startNib4.Z = startNib1.Z;
					// The end nib starts nibWidth above lineEnd.Y and comes down to it, which
					// fills the gap up to axisEnd.Y when the widths match.
					endNib1.X = lineEnd.X + thickness - nibHeight;
					endNib1.Y = lineEnd.Y + nibWidth;
					endNib1.Z = lineEnd.Z;
					endNib2.X = endNib1.X;
					endNib2.Y = endNib1.Y - nibWidth;
					endNib2.Z = endNib1.Z;
					endNib3.X = endNib1.X + nibHeight;
					endNib3.Y = endNib1.Y - nibWidth;
					endNib3.Z = endNib1.Z;
					endNib4.X = endNib1.X + nibHeight;
					endNib4.Y = endNib1.Y;
					endNib4.Z = endNib1.Z;

					ElvaRo.WPF.Charting.Axes.AxisY3D axis = axis3D as ElvaRo.WPF.Charting.Axes.AxisY3D;
					if (axis != null)
					{
						// Right locations shift the nibs +X by nibHeight minus thickness. The span
						// then begins at the inner line instead of ending at the outer edge.
						if (axis.m_location == AxisYLocation3D.BackRight || axis.m_location == AxisYLocation3D.FrontRight)
						{
							startNib1.X += nibHeight - thickness;
							startNib2.X += nibHeight - thickness;
							startNib3.X += nibHeight - thickness;
							startNib4.X += nibHeight - thickness;
							endNib1.X += nibHeight - thickness;
							endNib2.X += nibHeight - thickness;
							endNib3.X += nibHeight - thickness;
							endNib4.X += nibHeight - thickness;
							// Right locations put the wheel area at +X, with BackRight going +Z
							// and FrontRight -Z. Left locations use -X, with BackLeft going +Z and
							// the rest -Z.
							wheelAreaEnd.X = (float)(axisEnd.X + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							if (axis.m_location == AxisYLocation3D.BackRight)
							{
								wheelAreaEnd.Z = (float)(axisEnd.Z + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							}
							else
							{
								wheelAreaEnd.Z = (float)(axisEnd.Z - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							}
						}
						else
						{
							wheelAreaEnd.X = (float)(axisEnd.X - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							if (axis.m_location == AxisYLocation3D.BackLeft)
							{
								wheelAreaEnd.Z = (float)(axisEnd.Z + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							}
							else
							{
								wheelAreaEnd.Z = (float)(axisEnd.Z - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							}
						}

					}

					// Axis results
					majorTickStart.X = majorTickOffset + majorAlignOffset;
					// Ticks are X offsets here and are set before the wheel area corners. The two
					// groups share no values, so their order has no effect.
					majorTickEnd.X = majorTickOffset + majorTickLength + majorAlignOffset;
					minorTickStart.X = minorTickOffset + minorAlignOffset;
					minorTickEnd.X = minorTickOffset + minorTickLength + minorAlignOffset;
					// axis value1, value2
					wheelAreaStart.X = axisStart.X;
					wheelAreaStart.Y = axisStart.Y;
					wheelAreaStart.Z = axisStart.Z;
					// Y copies the axis end, so the box spans the full Y length.
					wheelAreaEnd.Y = axisEnd.Y;
				}
			}
			else if (plane == Plane3D.YZ)
			{
				// This is a Y axis in the YZ plane. The line runs along Y, its band lies in +Z
				// starting offset away, and X is copied from the endpoints.
				if (axis3D.m_dimension == AxisDimension3D.Y)
				{
					// Axis dir line
					lineStart.X = axisStart.X;
					lineStart.Y = axisStart.Y + nibOffset;
					lineStart.Z = axisStart.Z + offset;
					lineEnd.X = axisEnd.X;
					lineEnd.Y = axisEnd.Y - nibOffset;
					lineEnd.Z = axisEnd.Z + offset;
					outerLineStart.X = axisStart.X;
					outerLineStart.Y = axisStart.Y + nibOffset;
					outerLineStart.Z = axisStart.Z + offset + thickness;
					outerLineEnd.X = axisEnd.X;
					outerLineEnd.Y = axisEnd.Y - nibOffset;
					outerLineEnd.Z = axisEnd.Z + offset + thickness;

					startNib1.X = lineStart.X;
					startNib1.Y = lineStart.Y;
					// The start nib's Z span ends at the outer edge and is nibHeight deep. In Y it
					// reaches from lineStart.Y down by nibWidth, back to axisStart.Y when the
					// widths match.
					startNib1.Z = lineStart.Z - nibHeight + thickness;
					startNib2.X = startNib1.X;
					startNib2.Y = startNib1.Y - nibWidth;
					startNib2.Z = startNib1.Z;
					startNib3.X = startNib1.X;
					startNib3.Y = startNib1.Y - nibWidth;
					startNib3.Z = startNib1.Z + nibHeight;
					startNib4.X = startNib1.X;
					startNib4.Y = startNib1.Y;
					startNib4.Z = startNib1.Z + nibHeight;
					endNib1.X = lineEnd.X;
					endNib1.Y = lineEnd.Y + nibWidth;
					// The end nib mirrors the start nib on the far end: it begins nibWidth above
					// lineEnd.Y and comes down to it.
					endNib1.Z = lineEnd.Z - nibHeight + thickness;
					endNib2.X = endNib1.X;
					endNib2.Y = endNib1.Y - nibWidth;
					endNib2.Z = endNib1.Z;
					endNib3.X = endNib1.X;
					endNib3.Y = endNib1.Y - nibWidth;
					endNib3.Z = endNib1.Z + nibHeight;
					endNib4.X = endNib1.X;
					endNib4.Y = endNib1.Y;
					endNib4.Z = endNib1.Z + nibHeight;

					ElvaRo.WPF.Charting.Axes.AxisY3D axis = axis3D as ElvaRo.WPF.Charting.Axes.AxisY3D;
					if (axis != null)
					{
						// Back locations shift the nibs +Z by nibHeight minus thickness, so they
						// start at the inner line.
						if (axis.m_location == AxisYLocation3D.BackLeft || axis.m_location == AxisYLocation3D.BackRight)
						{
							startNib1.Z += nibHeight - thickness;
							startNib2.Z += nibHeight - thickness;
							startNib3.Z += nibHeight - thickness;
							startNib4.Z += nibHeight - thickness;
							endNib1.Z += nibHeight - thickness;
							endNib2.Z += nibHeight - thickness;
							endNib3.Z += nibHeight - thickness;
							endNib4.Z += nibHeight - thickness;
							// Back locations give the wheel area +Z, with BackLeft going -X and
							// BackRight +X. The others use -Z, with FrontLeft going -X and the
							// rest +X.
							wheelAreaEnd.Z = (float)(axisEnd.Z + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							if (axis.m_location == AxisYLocation3D.BackLeft)
							{
								wheelAreaEnd.X = (float)(axisEnd.X - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							}
							else
							{
								wheelAreaEnd.X = (float)(axisEnd.X + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							}
						}
						else
						{
							wheelAreaEnd.Z = (float)(axisEnd.Z - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							if (axis.m_location == AxisYLocation3D.FrontLeft)
							{
								wheelAreaEnd.X = (float)(axisEnd.X - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							}
							else
							{
								wheelAreaEnd.X = (float)(axisEnd.X + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							}
						}
					}

					// Axis results
					majorTickStart.Z = majorTickOffset + majorAlignOffset;
					// Ticks for this axis are Z offsets.
					majorTickEnd.Z = majorTickOffset + majorTickLength + majorAlignOffset;
					minorTickStart.Z = minorTickOffset + minorAlignOffset;
					minorTickEnd.Z = minorTickOffset + minorTickLength + minorAlignOffset;

					// axis value1, value2
					wheelAreaStart.X = axisStart.X;
					wheelAreaStart.Y = axisStart.Y;
					wheelAreaStart.Z = axisStart.Z;
					// Y copies the axis end, so the box spans the full Y length.
					wheelAreaEnd.Y = axisEnd.Y;
				}
				else if (axis3D.m_dimension == AxisDimension3D.Z)
				{
					// Axis dir line
					lineStart.X = axisStart.X;
					// This is a Z axis in the YZ plane. The line runs along Z, shortened by
					// nibOffset at both ends, and its band lies in +Y starting offset away.
					lineStart.Y = axisStart.Y + offset;
					lineStart.Z = axisStart.Z + nibOffset;
					lineEnd.X = axisEnd.X;
					lineEnd.Y = axisEnd.Y + offset;
					lineEnd.Z = axisEnd.Z - nibOffset;
					outerLineStart.X = axisStart.X;
					outerLineStart.Y = axisStart.Y + offset + thickness;
					outerLineStart.Z = axisStart.Z + nibOffset;
					outerLineEnd.X = axisEnd.X;
					outerLineEnd.Y = axisEnd.Y + offset + thickness;
					outerLineEnd.Z = axisEnd.Z - nibOffset;

					startNib1.X = lineStart.X;
					// The start nib's Y span ends at the outer edge and is nibHeight deep. Its Z
					// span runs from nibWidth before lineStart.Z up to it, which starts at
					// axisStart.Z when the widths match.
					startNib1.Y = lineStart.Y + thickness - nibHeight;
					startNib1.Z = lineStart.Z - nibWidth;
					startNib2.X = startNib1.X;
					startNib2.Y = startNib1.Y + nibHeight;
					startNib2.Z = startNib1.Z;
					startNib3.X = startNib1.X;
					startNib3.Y = startNib1.Y + nibHeight;
					startNib3.Z = startNib1.Z + nibWidth;
					startNib4.X = startNib1.X;
					startNib4.Y = startNib1.Y;
					startNib4.Z = startNib1.Z + nibWidth;
					endNib1.X = lineEnd.X;
					// The end nib starts at lineEnd.Z and runs nibWidth in +Z.
					endNib1.Y = lineEnd.Y + thickness - nibHeight;
					endNib1.Z = lineEnd.Z;
					endNib2.X = endNib1.X;
					endNib2.Y = endNib1.Y + nibHeight;
					endNib2.Z = endNib1.Z;
					endNib3.X = endNib1.X;
					endNib3.Y = endNib1.Y + nibHeight;
					endNib3.Z = endNib1.Z + nibWidth;
					endNib4.X = endNib1.X;
					endNib4.Y = endNib1.Y;
					endNib4.Z = endNib1.Z + nibWidth;

					ElvaRo.WPF.Charting.Axes.AxisZ3D axis = axis3D as ElvaRo.WPF.Charting.Axes.AxisZ3D;
					if (axis != null)
					{
						// Top locations shift the nibs +Y by nibHeight minus thickness, so they
						// start at the inner line.
						if (axis.m_location == AxisZLocation3D.TopLeft || axis.m_location == AxisZLocation3D.TopRight)
						{
							startNib1.Y += nibHeight - thickness;
							startNib2.Y += nibHeight - thickness;
							startNib3.Y += nibHeight - thickness;
							startNib4.Y += nibHeight - thickness;
							endNib1.Y += nibHeight - thickness;
							endNib2.Y += nibHeight - thickness;
							endNib3.Y += nibHeight - thickness;
							endNib4.Y += nibHeight - thickness;
							// Top locations give the wheel area +Y, with TopLeft going -X and
							// TopRight +X. The others use -Y, with BottomLeft going -X and the
							// rest +X.
							wheelAreaEnd.Y = (float)(axisEnd.Y + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							if (axis.m_location == AxisZLocation3D.TopLeft)
							{
								wheelAreaEnd.X = (float)(axisEnd.X - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							}
							else
							{
								wheelAreaEnd.X = (float)(axisEnd.X + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							}
						}
						else
						{
							wheelAreaEnd.Y = (float)(axisEnd.Y - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							if (axis.m_location == AxisZLocation3D.BottomLeft)
							{
								wheelAreaEnd.X = (float)(axisEnd.X - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							}
							else
							{
								wheelAreaEnd.X = (float)(axisEnd.X + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
							}
						}
					}

					// Axis results
					majorTickStart.Y = majorTickOffset + majorAlignOffset;
					// Ticks for this axis are Y offsets.
					majorTickEnd.Y = majorTickOffset + majorTickLength + majorAlignOffset;
					minorTickStart.Y = minorTickOffset + minorAlignOffset;
					minorTickEnd.Y = minorTickOffset + minorTickLength + minorAlignOffset;

					// axis value1, value2
					wheelAreaStart.X = axisStart.X;
					wheelAreaStart.Y = axisStart.Y;
					wheelAreaStart.Z = axisStart.Z;
					// Z copies the axis end, so the box spans the full Z length.
					wheelAreaEnd.Z = axisEnd.Z;
				}
			}
		}
		#endregion
	}
}
