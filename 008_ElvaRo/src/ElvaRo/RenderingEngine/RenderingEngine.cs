/*
 * Builds meshes for the DirectX rendering engine: filled 2D shapes, fans of triangles along a
 * polyline, and solid 3D boxes with or without bevelled edges. Every method creates a
 * RenderingObject bound to this engine and uses a TriangleList topology, so each three consecutive
 * vertices form one triangle. Each method converts its color once to a packed integer that the
 * vertices then carry. The 2D methods store their vertex arrays on the object and pass it to
 * SubmitRenderingObject; DrawShape calls BuildGeometry first. The 3D methods fill a RECO_Point3D
 * array, set count, stride and format, create a vertex buffer through CreateVertexBuffer and
 * return without submitting.
 */
using System;
using System.Buffers;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting.Messaging;

using PointRawF = SharpDX.Vector2;
using RectF = System.Drawing.RectangleF;
using Matrix = ElvaRo.DX.MatrixD;

using ElvaRo.PixelEngine;
using ElvaRo.RenderingDefinitions;
using ElvaRo.PixelEngine.Rendering;

using SharpDX;
using SharpDX.Direct3D11;
using SharpDX.Direct3D;
using System.Drawing.Imaging;

namespace ElvaRo.RenderingEngine
{
	using Color3 = RenderingDefinitions.ColorRD;
	using VectorAndNormale3D = GInternals.MyVertexPositionNormalDouble;
	using Point3D = SharpDX.Vector3;
	using Point3DInt = SharpDX.Point;
	using PointInt = SharpDX.Point;
	
	/// <summary>
	/// DirectX rendering engine class.
	/// </summary>
	internal partial class RenderingEngine : RenderingEngineBase, RenderingEngineInterface
	{
		/// <summary>
		/// Builds one filled 2D shape inside the box given by point and size, submits it, and
		/// returns the same object. Fixed shapes are written vertex by vertex into a
		/// RECO_ShapePoint triangle list that ends up in shape_geometry. Polygon and InfinitySign
		/// instead take RECO_Point_double geometry from helper methods. After the switch, exactly
		/// one of the two arrays is set for a matched shape. A value matched by no case leaves both
		/// null and coord_len zero, and the object is still built and submitted.
		/// </summary>
		public override IGDrawable DrawShape(PointFloat point, SizeFloat size, eTriangleShaper shape, Color3 color)
		{
			// Created before the switch because the Polygon case writes its clipping flag and
			// topology onto it directly.
			RenderingObject rO = new RenderingObject(this);
			rO.primitive_topology = PrimitiveTopology.TriangleList;
			GInternals.RECO_ShapePoint[] triangles = null;
			GInternals.RECO_Point_double[] geometry = null;
			// Each hand-built vertex carries this packed value, except the shaded half of the two
			// pyramid shapes, which reassign it partway through.
			int RGB = color.ToIntRGB();

			// Write cursor into triangles. Each case allocates exactly as many slots as it fills,
			// so adding a vertex without growing that case's array throws
			// IndexOutOfRangeException.
			int itr = 0;

			// Worked example: point (100, 50) and size (40, 20) give centerX 120 and left 80,
			// centerY 60 and top 40. So centerX sits half a width above point.X and left half a
			// width below it; the star and pyramidToBottom cases build every coordinate from these
			// four values.
			float centerX = point.X + size.Width / 2, left = centerX - size.Width;
			float centerY = point.Y + size.Height / 2, top = centerY - size.Height;
			// coord_len and clipping_needed are written only by the helper-based cases; for the
			// hand-built triangle cases they stay 0 and false and flow into geometryLength and
			// clipping_needed after the switch.
			int coord_len = 0;
			bool clipping_needed = false;
			switch (shape)
			{
				case eTriangleShaper.Star:
					{
						// 18 vertices make six triangles, all in the single unshaded color.
						triangles = new GInternals.RECO_ShapePoint[18];

						centerX = point.X + size.Width / 2;
						left = centerX - size.Width;
						centerY = point.Y + size.Height / 2;
						top = centerY - size.Height;

						// With the example size 40 by 20, width2 is 10 and height2 is 4, giving
						// c_left 110, c_right 90, c_top 56 and c_bottom 44. The six triangles use
						// only these inner offsets and the outer values centerX, left, centerY and
						// top.
						float width2 = size.Width / 4;
						float height2 = size.Height / 5;

						float c_left = centerX - width2;
						float c_right = left + width2;
						float c_top = centerY - height2;
						float c_bottom = top + height2;
						
						
						// Every three consecutive entries form one triangle; within a group of
						// three, the order of the entries sets that triangle's winding.
						triangles[itr++] = new GInternals.RECO_ShapePoint(centerX, c_bottom, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(centerX, c_top, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_left, centerY, RGB, 0, 0, 0);

						triangles[itr++] = new GInternals.RECO_ShapePoint(centerX, c_bottom, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_left, centerY, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_left, top, RGB, 0, 0, 0);

						triangles[itr++] = new GInternals.RECO_ShapePoint(c_left, centerY, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_right, centerY, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_left, top, RGB, 0, 0, 0);

						triangles[itr++] = new GInternals.RECO_ShapePoint(c_right, top, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_left, top, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_right, centerY, RGB, 0, 0, 0);

						triangles[itr++] = new GInternals.RECO_ShapePoint(c_right, centerY, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(left, c_top, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_right, top, RGB, 0, 0, 0);

						triangles[itr++] = new GInternals.RECO_ShapePoint(left, c_top, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(left, c_bottom, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_right, top, RGB, 0, 0, 0);

					}
					break;
				case eTriangleShaper.smallDownTriangle:
					{
						// Apex at point.Y minus half the height, base at point.Y plus half the
						// height, with the base reaching a quarter of the width to each side of
						// point.X. For example, point (0, 0) and size (40, 20) give (0, -10), (10,
						// 10) and (-10, 10).
						triangles = new GInternals.RECO_ShapePoint[3];
						triangles[itr++] = new GInternals.RECO_ShapePoint(point.X, point.Y - size.Height / 2, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(point.X + size.Width / 4, point.Y + size.Height / 2, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(point.X - size.Width / 4, point.Y + size.Height / 2, RGB, 0, 0, 0);
					}
					break;
				case eTriangleShaper.pyramidToBottom:
					{
						// 60 vertices make twenty triangles: the first ten in the given color, the
						// last ten in a darker shade.
						triangles = new GInternals.RECO_ShapePoint[60];

						// Example with point (0, 0) and size (70, 100): d_X is 10 and d_Y is 5,
						// centerX 35, left -35, centerY 50, top -50. That gives c_left2 25,
						// c_left3 15, c_right2 -25, c_right3 -15, c_top2 45 and c_top3 40, while
						// c_bottom2 to c_bottom6 step from -45 to -25 in steps of 5.
						float d_X = size.Width / 7;
						float d_Y = size.Height / 20;


						centerX = point.X + size.Width / 2;
						left = centerX - size.Width;

						centerY = point.Y + size.Height / 2;
						top = centerY - size.Height;

						float c_left2 = centerX - d_X;
						float c_left3 = centerX - 2 * d_X;

						float c_right2 = left + d_X;
						float c_right3 = left + 2 * d_X;

						float c_top2 = centerY - d_Y;
						float c_top3 = centerY - 2 * d_Y;

						float c_bottom2 = top + d_Y;
						float c_bottom3 = top + 2 * d_Y;
						float c_bottom4 = top + 3 * d_Y;
						float c_bottom5 = top + 4 * d_Y;
						float c_bottom6 = top + 5 * d_Y;


						// The ten unshaded triangles run between the c_bottom rows and centerY
						// along both outer columns and the c_left3/c_right3 band between them.
						triangles[itr++] = new GInternals.RECO_ShapePoint(centerX, c_bottom4, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(centerX, c_top3, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_left2, c_bottom5, RGB, 0, 0, 0);

						triangles[itr++] = new GInternals.RECO_ShapePoint(c_left2, c_bottom5, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(centerX, c_top3, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_left2, c_top2, RGB, 0, 0, 0);

						triangles[itr++] = new GInternals.RECO_ShapePoint(c_left2, c_bottom5, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_left2, c_top2, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_left3, c_bottom6, RGB, 0, 0, 0);

						triangles[itr++] = new GInternals.RECO_ShapePoint(c_left3, c_bottom6, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_left2, c_top2, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_left3, centerY, RGB, 0, 0, 0);

						triangles[itr++] = new GInternals.RECO_ShapePoint(c_left3, c_bottom6, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_left3, centerY, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_right3, c_bottom6, RGB, 0, 0, 0);

						triangles[itr++] = new GInternals.RECO_ShapePoint(c_right3, c_bottom6, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_left3, centerY, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_right3, centerY, RGB, 0, 0, 0);

						triangles[itr++] = new GInternals.RECO_ShapePoint(c_right3, c_bottom6, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_right3, centerY, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_right2, c_bottom5, RGB, 0, 0, 0);

						triangles[itr++] = new GInternals.RECO_ShapePoint(c_right2, c_bottom5, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_right3, centerY, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_right2, c_top2, RGB, 0, 0, 0);

						triangles[itr++] = new GInternals.RECO_ShapePoint(c_right2, c_bottom5, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_right2, c_top2, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(left, c_bottom4, RGB, 0, 0, 0);

						triangles[itr++] = new GInternals.RECO_ShapePoint(left, c_bottom4, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_right2, c_top2, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(left, c_top3, RGB, 0, 0, 0);

						//3/4 shading color for inner triangles
						RGB = (new Color3(
							(byte)255,
							(byte)(3 * color.R / 4),
							(byte)(3 * color.G / 4),
							(byte)(3 * color.B / 4))).ToIntRGB();

						// The color was reassigned just above: the first component is fixed at 255
						// and each of R, G and B is scaled to three quarters with integer
						// division, so 200 becomes 150 and 255 becomes 191. All ten remaining
						// triangles use this shade.
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_left2, c_bottom5, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_left3, c_bottom6, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_right3, c_bottom6, RGB, 0, 0, 0);

						triangles[itr++] = new GInternals.RECO_ShapePoint(c_left2, c_bottom5, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_right3, c_bottom6, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_right2, c_bottom5, RGB, 0, 0, 0);

						triangles[itr++] = new GInternals.RECO_ShapePoint(centerX, c_bottom4, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_left2, c_bottom5, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_right2, c_bottom5, RGB, 0, 0, 0);

						triangles[itr++] = new GInternals.RECO_ShapePoint(centerX, c_bottom4, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_right2, c_bottom5, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(left, c_bottom4, RGB, 0, 0, 0);

						// These triangles fill the rows from c_bottom4 down to top, closing the
						// region below the unshaded part.
						triangles[itr++] = new GInternals.RECO_ShapePoint(centerX, c_bottom3, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(centerX, c_bottom4, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(left, c_bottom4, RGB, 0, 0, 0);

						triangles[itr++] = new GInternals.RECO_ShapePoint(centerX, c_bottom3, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(left, c_bottom4, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(left, c_bottom3, RGB, 0, 0, 0);

						triangles[itr++] = new GInternals.RECO_ShapePoint(centerX, c_bottom3, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(left, c_bottom3, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_left2, c_bottom2, RGB, 0, 0, 0);

						triangles[itr++] = new GInternals.RECO_ShapePoint(c_left2, c_bottom2, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(left, c_bottom3, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_right2, c_bottom2, RGB, 0, 0, 0);

						triangles[itr++] = new GInternals.RECO_ShapePoint(c_left2, c_bottom2, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_right2, c_bottom2, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_left3, top, RGB, 0, 0, 0);

						triangles[itr++] = new GInternals.RECO_ShapePoint(c_left3, top, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_right2, c_bottom2, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_right3, top, RGB, 0, 0, 0);
					}
					break;
				case eTriangleShaper.Polygon:
					{
						// Vertices come from Get2DAngles with a solid fill in RGB, which also
						// reports their count and whether clipping is needed. triangles stays
						// null, so only Geometry carries this shape.
						geometry = Get2DAngles(point, null, true, size.Width, size.Height, 0, 0, RGB, RGB, eFillMode.SolidColor,
							out coord_len, out clipping_needed);
						rO.clipping_needed = clipping_needed;
						rO.primitive_topology = PrimitiveTopology.TriangleList;
					}
					break;
				case eTriangleShaper.LargeDownTriangle:
					{

						triangles = new GInternals.RECO_ShapePoint[3];
						// Same layout as smallDownTriangle, but the base spans the full width:
						// with point (0, 0) and size (40, 20) the vertices are (0, -10), (20, 10)
						// and (-20, 10).
						triangles[itr++] = new GInternals.RECO_ShapePoint(point.X, point.Y - size.Height / 2, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(point.X + size.Width / 2, point.Y + size.Height / 2, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(point.X - size.Width / 2, point.Y + size.Height / 2, RGB, 0, 0, 0);
					}
					break;
				case eTriangleShaper.smallUpTriangle:
					{
						triangles = new GInternals.RECO_ShapePoint[3];
						// Mirror of smallDownTriangle: apex at point.Y plus half the height, base
						// at point.Y minus half the height, a quarter width to each side. With
						// size (40, 20) this gives (0, 10), (-10, -10) and (10, -10).
						triangles[itr++] = new GInternals.RECO_ShapePoint(point.X, point.Y + size.Height / 2, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(point.X - size.Width / 4, point.Y - size.Height / 2, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(point.X + size.Width / 4, point.Y - size.Height / 2, RGB, 0, 0, 0);
					}
					break;
				case eTriangleShaper.LargeUpTriangle:
					{
						triangles = new GInternals.RECO_ShapePoint[3];
						// Full-width version of smallUpTriangle: with size (40, 20) the vertices
						// are (0, 10), (-20, -10) and (20, -10).
						triangles[itr++] = new GInternals.RECO_ShapePoint(point.X, point.Y + size.Height / 2, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(point.X - size.Width / 2, point.Y - size.Height / 2, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(point.X + size.Width / 2, point.Y - size.Height / 2, RGB, 0, 0, 0);
					}
					break;
				case eTriangleShaper.pyramidToTop:
					{
						triangles = new GInternals.RECO_ShapePoint[60];


						// Uses a finer horizontal step than pyramidToBottom, with the two outer
						// columns at point.X plus and minus a third of the width.
						float d_X = size.Width / 15;
						float d_Y = size.Height / 20;


						// Example with point (0, 0) and size (150, 100): c_centerX 50, c_centerX2
						// -50 and d_X 10, so c_left2 40, c_left3 30, c_right2 -40 and c_right3
						// -30. The rows match pyramidToBottom (d_Y 5, top -50, centerY 50), except
						// that c_top3 has one unit subtracted, giving 39 instead of 40.
						float c_centerX = point.X + size.Width / 3;
						float c_centerX2 = point.X - size.Width / 3;
						centerY = point.Y + size.Height / 2;
						top = centerY - size.Height;

						float c_left2 = c_centerX - d_X;
						float c_left3 = c_centerX - 2 * d_X;

						float c_right2 = c_centerX2 + d_X;
						float c_right3 = c_centerX2 + 2 * d_X;


						float c_top2 = centerY - d_Y;
						float c_top3 = centerY - 2 * d_Y - 1;

						float c_bottom2 = top + d_Y;
						float c_bottom3 = top + 2 * d_Y;
						float c_bottom4 = top + 3 * d_Y;
						float c_bottom5 = top + 4 * d_Y;
						float c_bottom6 = top + 5 * d_Y;


						// The ten unshaded triangles, built on the same pattern as pyramidToBottom
						// but on the c_centerX and c_centerX2 columns.
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_centerX, c_bottom4, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_centerX, c_top3, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_left2, c_bottom5, RGB, 0, 0, 0);

						triangles[itr++] = new GInternals.RECO_ShapePoint(c_left2, c_bottom5, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_centerX, c_top3, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_left2, c_top2, RGB, 0, 0, 0);

						triangles[itr++] = new GInternals.RECO_ShapePoint(c_left2, c_bottom5, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_left2, c_top2, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_left3, c_bottom6, RGB, 0, 0, 0);

						triangles[itr++] = new GInternals.RECO_ShapePoint(c_left3, c_bottom6, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_left2, c_top2, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_left3, centerY, RGB, 0, 0, 0);

						triangles[itr++] = new GInternals.RECO_ShapePoint(c_left3, c_bottom6, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_left3, centerY, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_right3, c_bottom6, RGB, 0, 0, 0);

						triangles[itr++] = new GInternals.RECO_ShapePoint(c_right3, c_bottom6, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_left3, centerY, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_right3, centerY, RGB, 0, 0, 0);

						triangles[itr++] = new GInternals.RECO_ShapePoint(c_right3, c_bottom6, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_right3, centerY, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_right2, c_bottom5, RGB, 0, 0, 0);

						triangles[itr++] = new GInternals.RECO_ShapePoint(c_right2, c_bottom5, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_right3, centerY, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_right2, c_top2, RGB, 0, 0, 0);

						triangles[itr++] = new GInternals.RECO_ShapePoint(c_right2, c_bottom5, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_right2, c_top2, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_centerX2, c_bottom4, RGB, 0, 0, 0);

						triangles[itr++] = new GInternals.RECO_ShapePoint(c_centerX2, c_bottom4, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_right2, c_top2, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_centerX2, c_top3, RGB, 0, 0, 0);


						
						//3/4 shading color for inner triangles
						RGB = (new Color3(
							(byte)255,
							(byte)(3 * color.R / 4),
							(byte)(3 * color.G / 4),
							(byte)(3 * color.B / 4))).ToIntRGB();

						// After the switch to the shaded color, both outer columns move one unit
						// toward the middle (50 to 49 and -50 to -49 in the example). So the
						// shaded triangles that use c_centerX or c_centerX2 are one unit narrower
						// on each side than the unshaded ones. c_left2, c_left3, c_right2 and
						// c_right3 were computed earlier and stay where they were.
						c_centerX--;
						c_centerX2++;

						// The ten shaded triangles that follow reuse the same row and column
						// values, apart from the two shifted outer columns.
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_left2, c_bottom5, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_left3, c_bottom6, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_right3, c_bottom6, RGB, 0, 0, 0);

						triangles[itr++] = new GInternals.RECO_ShapePoint(c_left2, c_bottom5, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_right3, c_bottom6, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_right2, c_bottom5, RGB, 0, 0, 0);

						triangles[itr++] = new GInternals.RECO_ShapePoint(c_centerX, c_bottom4, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_left2, c_bottom5, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_right2, c_bottom5, RGB, 0, 0, 0);

						triangles[itr++] = new GInternals.RECO_ShapePoint(c_centerX, c_bottom4, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_right2, c_bottom5, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_centerX2, c_bottom4, RGB, 0, 0, 0);

						triangles[itr++] = new GInternals.RECO_ShapePoint(c_centerX, c_bottom3, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_centerX, c_bottom4, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_centerX2, c_bottom4, RGB, 0, 0, 0);

						triangles[itr++] = new GInternals.RECO_ShapePoint(c_centerX, c_bottom3, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_centerX2, c_bottom4, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_centerX2, c_bottom3, RGB, 0, 0, 0);

						triangles[itr++] = new GInternals.RECO_ShapePoint(c_centerX, c_bottom3, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_centerX2, c_bottom3, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_left2, c_bottom2, RGB, 0, 0, 0);

						triangles[itr++] = new GInternals.RECO_ShapePoint(c_left2, c_bottom2, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_centerX2, c_bottom3, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_right2, c_bottom2, RGB, 0, 0, 0);

						triangles[itr++] = new GInternals.RECO_ShapePoint(c_left2, c_bottom2, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_right2, c_bottom2, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_left3, top, RGB, 0, 0, 0);

						triangles[itr++] = new GInternals.RECO_ShapePoint(c_left3, top, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_right2, c_bottom2, RGB, 0, 0, 0);
						triangles[itr++] = new GInternals.RECO_ShapePoint(c_right3, top, RGB, 0, 0, 0);
					}
					break;
				case eTriangleShaper.InfinitySign:
					{
						// Vertices come from GetInfinitySignGeometry with gradient fill and normal
						// detail, using RGB for both colors. This helper reports only a count, so
						// clipping_needed stays false.
						geometry = GetInfinitySignGeometry(point, null, true, size.Width, size.Height, 0, 0, RGB, RGB, eFillMode.Gradient,
							eShapeDetail.Normal, out coord_len);
					}
					break;
			}

			// Both arrays are stored even though one is null for any matched shape. geometryLength
			// is 0 whenever the hand-built triangle list is used.
			rO.shape_geometry = triangles;
			rO.clipping_needed = clipping_needed;
			rO.Geometry = geometry;
			rO.geometryLength = coord_len;
			// BuildGeometry runs only after every field above is set; the object is then submitted
			// with false as the second argument.
			rO.BuildGeometry();
			SubmitRenderingObject(rO, false);

			return rO;
		}

		/// <summary>
		/// Creates 3D cuboid
		/// </summary>
		public override IGDrawable Create3DCuboid(float w, float h, float d, float rounding_radie, Point3D point, Color3 clr)
		{
			// The single packed value is passed by ref into every vertex constructor below, so all
			// 132 vertices share one color.
			int RGB = clr.ToIntRGB();  //Convert color to integer RGB-presentation

			//Protection for negative radies
			if (rounding_radie < 0)
			{
				// With a radius of 0, every bevel and corner triangle below collapses to zero
				// area, leaving a plain box.
				rounding_radie = 0;
			}

			//Define points
			float left = point.X - w / 2;
			float right = point.X + w / 2;
			float bottom = point.Y - h / 2;
			float top = point.Y + h / 2;
			float front = point.Z - d / 2;
			float end = point.Z + d / 2;
			// The radius is capped in turn at half of each extent, so the insets from opposite
			// faces can at most meet. For example, w 10, h 4 and d 20 with radius 5 stays at 5
			// after the width check, drops to 2 after the height check, and stays at 2.
			if ((right - left) / 2 < rounding_radie)
			{
				rounding_radie = (right - left) / 2;
			}
			if ((top - bottom) / 2 < rounding_radie)
			{
				rounding_radie = (top - bottom) / 2;
			}
			if ((end - front) / 2 < rounding_radie)
			{
				rounding_radie = (end - front) / 2;
			}

			// Inset planes that bound each flat face. With the example above and the center at the
			// origin, left -5 becomes left_roundE -3, bottom -2 becomes bottom_roundE 0, and front
			// -10 becomes front_roundE -8. When the radius equals half the height, bottom_roundE
			// and top_roundE coincide and the four side faces shrink to zero height.
			float left_roundE = left + rounding_radie;
			float right_roundE = right - rounding_radie;
			float bottom_roundE = bottom + rounding_radie;
			float top_roundE = top - rounding_radie;
			float front_roundE = front + rounding_radie;
			float end_roundE = end - rounding_radie;

			//Create vertexes

			int vertex_count = 132;
			int iterator = 0;
			GInternals.RECO_Point3D[] vertexes = new GInternals.RECO_Point3D[vertex_count];


			//BOTTOM SIDE
			vertexes[iterator++] = new GInternals.RECO_Point3D(right_roundE, bottom, front_roundE, ref RGB);
			// The bottom face lies in the plane y = bottom and covers only the inset rectangle
			// between the x and z inset limits.
			vertexes[iterator++] = new GInternals.RECO_Point3D(right_roundE, bottom, end_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(left_roundE, bottom, front_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(left_roundE, bottom, end_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(left_roundE, bottom, front_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(right_roundE, bottom, end_roundE, ref RGB);


			//BOTTOM EDGES
			vertexes[iterator++] = new GInternals.RECO_Point3D(left_roundE, bottom, end_roundE, ref RGB);
			// These first four triangles each close one bottom corner by joining the three inset
			// points on the adjacent faces. The corners are therefore flat cuts, not curved
			// surfaces.
			vertexes[iterator++] = new GInternals.RECO_Point3D(left_roundE, bottom_roundE, end, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(left, bottom_roundE, end_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(right_roundE, bottom, end_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(right, bottom_roundE, end_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(right_roundE, bottom_roundE, end, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(right_roundE, bottom, front_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(right_roundE, bottom_roundE, front, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(right, bottom_roundE, front_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(left_roundE, bottom, front_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(left, bottom_roundE, front_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(left_roundE, bottom_roundE, front, ref RGB);
			// Four bevel strips follow, two triangles each, along the left, back (end), right and
			// front bottom edges in that order. Each strip joins the edge of the bottom face to
			// the lower edge of a side face.
			vertexes[iterator++] = new GInternals.RECO_Point3D(left, bottom_roundE, front_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(left_roundE, bottom, front_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(left, bottom_roundE, end_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(left_roundE, bottom, end_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(left, bottom_roundE, end_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(left_roundE, bottom, front_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(left_roundE, bottom_roundE, end, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(left_roundE, bottom, end_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(right_roundE, bottom_roundE, end, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(right_roundE, bottom, end_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(right_roundE, bottom_roundE, end, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(left_roundE, bottom, end_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(right, bottom_roundE, end_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(right_roundE, bottom, end_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(right, bottom_roundE, front_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(right_roundE, bottom, front_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(right, bottom_roundE, front_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(right_roundE, bottom, end_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(right_roundE, bottom_roundE, front, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(right_roundE, bottom, front_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(left_roundE, bottom_roundE, front, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(left_roundE, bottom, front_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(left_roundE, bottom_roundE, front, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(right_roundE, bottom, front_roundE, ref RGB);


			//LEFT SIDE
			vertexes[iterator++] = new GInternals.RECO_Point3D(left, top_roundE, end_roundE, ref RGB);
			// The left face lies in the plane x = left and is inset in y and z. The back, right
			// and front faces below use the same two-triangle pattern in their own planes.
			vertexes[iterator++] = new GInternals.RECO_Point3D(left, top_roundE, front_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(left, bottom_roundE, end_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(left, bottom_roundE, front_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(left, bottom_roundE, end_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(left, top_roundE, front_roundE, ref RGB);


			//BACK SIDE
			vertexes[iterator++] = new GInternals.RECO_Point3D(right_roundE, top_roundE, end, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(left_roundE, top_roundE, end, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(right_roundE, bottom_roundE, end, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(left_roundE, bottom_roundE, end, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(right_roundE, bottom_roundE, end, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(left_roundE, top_roundE, end, ref RGB);


			//RIGHT SIDE
			vertexes[iterator++] = new GInternals.RECO_Point3D(right, top_roundE, front_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(right, top_roundE, end_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(right, bottom_roundE, front_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(right, bottom_roundE, end_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(right, bottom_roundE, front_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(right, top_roundE, end_roundE, ref RGB);


			//FRONT SIDE
			vertexes[iterator++] = new GInternals.RECO_Point3D(left_roundE, top_roundE, front, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(right_roundE, top_roundE, front, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(left_roundE, bottom_roundE, front, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(right_roundE, bottom_roundE, front, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(left_roundE, bottom_roundE, front, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(right_roundE, top_roundE, front, ref RGB);


			//VERTICAL EDGES
			vertexes[iterator++] = new GInternals.RECO_Point3D(left, top_roundE, front_roundE, ref RGB);
			// Four vertical bevel strips join neighbouring side faces at the four corners of the
			// x–z outline, running from bottom_roundE to top_roundE.
			vertexes[iterator++] = new GInternals.RECO_Point3D(left_roundE, top_roundE, front, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(left, bottom_roundE, front_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(left_roundE, bottom_roundE, front, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(left, bottom_roundE, front_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(left_roundE, top_roundE, front, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(left_roundE, top_roundE, end, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(left, top_roundE, end_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(left_roundE, bottom_roundE, end, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(left, bottom_roundE, end_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(left_roundE, bottom_roundE, end, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(left, top_roundE, end_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(right, top_roundE, end_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(right_roundE, top_roundE, end, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(right, bottom_roundE, end_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(right_roundE, bottom_roundE, end, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(right, bottom_roundE, end_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(right_roundE, top_roundE, end, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(right_roundE, top_roundE, front, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(right, top_roundE, front_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(right_roundE, bottom_roundE, front, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(right, bottom_roundE, front_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(right_roundE, bottom_roundE, front, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(right, top_roundE, front_roundE, ref RGB);


			//TOP EDGES
			vertexes[iterator++] = new GInternals.RECO_Point3D(right_roundE, top, end_roundE, ref RGB);
			// The top edges mirror the bottom: four corner triangles here, then the bevel strips.
			vertexes[iterator++] = new GInternals.RECO_Point3D(right_roundE, top_roundE, end, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(right, top_roundE, end_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(right_roundE, top, front_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(right, top_roundE, front_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(right_roundE, top_roundE, front, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(left_roundE, top, front_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(left_roundE, top_roundE, front, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(left, top_roundE, front_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(left_roundE, top, end_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(left, top_roundE, end_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(left_roundE, top_roundE, end, ref RGB);
			// Strips along the right, front, left and back top edges in that order, each joining
			// the top face to the upper edge of a side face.
			vertexes[iterator++] = new GInternals.RECO_Point3D(right_roundE, top, front_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(right_roundE, top, end_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(right, top_roundE, front_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(right, top_roundE, end_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(right, top_roundE, front_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(right_roundE, top, end_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(left_roundE, top, front_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(right_roundE, top, front_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(left_roundE, top_roundE, front, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(right_roundE, top_roundE, front, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(left_roundE, top_roundE, front, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(right_roundE, top, front_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(left, top_roundE, front_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(left, top_roundE, end_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(left_roundE, top, front_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(left_roundE, top, end_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(left_roundE, top, front_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(left, top_roundE, end_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(left_roundE, top_roundE, end, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(right_roundE, top_roundE, end, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(left_roundE, top, end_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(right_roundE, top, end_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(left_roundE, top, end_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(right_roundE, top_roundE, end, ref RGB);


			//TOP SIDE
			vertexes[iterator++] = new GInternals.RECO_Point3D(left_roundE, top, end_roundE, ref RGB);
			// The top face lies in the plane y = top and covers the same inset rectangle as the
			// bottom face.
			vertexes[iterator++] = new GInternals.RECO_Point3D(right_roundE, top, end_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(left_roundE, top, front_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(right_roundE, top, front_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(left_roundE, top, front_roundE, ref RGB);
			vertexes[iterator++] = new GInternals.RECO_Point3D(right_roundE, top, end_roundE, ref RGB);

			//Create actual rendering object
			RenderingObject rO = new RenderingObject(this);
			rO.primitive_topology = PrimitiveTopology.TriangleList;
			//Create geometry and fill it with points
			rO.vertices_Point3DD = vertexes;

			// iterator equals 132 here once every section above has been filled.
			rO.vertexCount = iterator;
			// The byte distance between consecutive vertices in the buffer; it has to agree with
			// the layout of RECO_Point3D used for the vertex buffer.
			rO.vertexStride = 28;
			rO.vertexFormat = RenderingObject.eVertexFormat.Point3D;

			// The buffer is built from the same array stored on the object. Unlike DrawShape and
			// DrawLineStrip, this method does not call SubmitRenderingObject.
			CreateVertexBuffer<GInternals.RECO_Point3D>(rO.vertices_Point3DD, true, rO.primitive_topology == PrimitiveTopology.TriangleList);

			return rO;
		}


		/// <summary>
		/// Creates 3D rectangle
		/// </summary>
		public override IGDrawable Create3DRectangle(float w, float h, float d, Point3D point, Color3 clr)
		{
			//Create actual rendering object
			RenderingObject rO = new RenderingObject(this);

			rO.primitive_topology = PrimitiveTopology.TriangleList;

			// Six faces, two triangles per face, three vertices per triangle.
			int vertex_count = 12 * 3;

			//Create geometry and fill it with points
			GInternals.RECO_Point3D[] vertexes = new GInternals.RECO_Point3D[vertex_count];

			int RGB = clr.ToIntRGB();  //Convert color to integer RGB-presentation
			// Color is written into all 36 elements first. The later assignments change only xyz
			// on the array elements in place, so each vertex keeps this color.
			for (int i = 0; i < vertex_count; i++)
			{
				vertexes[i].color = RGB;
			}
			// p1 to p4 form the face at z minus half the depth and p5 to p8 the face at z plus
			// half the depth, each going around (-x,-y), (+x,-y), (+x,+y), (-x,+y). For example,
			// w, h and d of 2 at the origin give p1 (-1,-1,-1) and p7 (1,1,1). Unlike
			// Create3DCuboid, the sizes are not checked here.
			Point3D p1 = new Point3D(point.X - w / 2, point.Y - h / 2, point.Z - d / 2);
			Point3D p2 = new Point3D(point.X + w / 2, point.Y - h / 2, point.Z - d / 2);
			Point3D p3 = new Point3D(point.X + w / 2, point.Y + h / 2, point.Z - d / 2);
			Point3D p4 = new Point3D(point.X - w / 2, point.Y + h / 2, point.Z - d / 2);
			Point3D p5 = new Point3D(point.X - w / 2, point.Y - h / 2, point.Z + d / 2);
			Point3D p6 = new Point3D(point.X + w / 2, point.Y - h / 2, point.Z + d / 2);
			Point3D p7 = new Point3D(point.X + w / 2, point.Y + h / 2, point.Z + d / 2);
			Point3D p8 = new Point3D(point.X - w / 2, point.Y + h / 2, point.Z + d / 2);


			int iterator = 0;


			//Fill geometry with actual values

			vertexes[iterator++].xyz = p1;
			// Faces in order: z - d/2, z + d/2, x - w/2, x + w/2, y - h/2, y + h/2. Each pair of
			// triangles splits its quad along a diagonal, and the order within each triangle sets
			// its winding.
			vertexes[iterator++].xyz = p4;
			vertexes[iterator++].xyz = p2;
			vertexes[iterator++].xyz = p4;
			vertexes[iterator++].xyz = p3;
			vertexes[iterator++].xyz = p2;

			vertexes[iterator++].xyz = p6;
			vertexes[iterator++].xyz = p7;
			vertexes[iterator++].xyz = p5;
			vertexes[iterator++].xyz = p7;
			vertexes[iterator++].xyz = p8;
			vertexes[iterator++].xyz = p5;

			vertexes[iterator++].xyz = p5;
			vertexes[iterator++].xyz = p8;
			vertexes[iterator++].xyz = p1;
			vertexes[iterator++].xyz = p8;
			vertexes[iterator++].xyz = p4;
			vertexes[iterator++].xyz = p1;

			vertexes[iterator++].xyz = p3;
			vertexes[iterator++].xyz = p7;
			vertexes[iterator++].xyz = p6;
			vertexes[iterator++].xyz = p6;
			vertexes[iterator++].xyz = p2;
			vertexes[iterator++].xyz = p3;

			vertexes[iterator++].xyz = p1;
			vertexes[iterator++].xyz = p6;
			vertexes[iterator++].xyz = p5;
			vertexes[iterator++].xyz = p6;
			vertexes[iterator++].xyz = p1;
			vertexes[iterator++].xyz = p2;

			vertexes[iterator++].xyz = p4;
			vertexes[iterator++].xyz = p8;
			vertexes[iterator++].xyz = p3;
			vertexes[iterator++].xyz = p8;
			vertexes[iterator++].xyz = p7;
			vertexes[iterator++].xyz = p3;


			// The buffer is created before vertices_Point3DD is stored, but both refer to the same
			// array. This object is not submitted here either.
			CreateVertexBuffer<GInternals.RECO_Point3D>(vertexes, true, rO.primitive_topology == PrimitiveTopology.TriangleList);

			rO.vertices_Point3DD = vertexes;

			// 36 after all six faces have been written.
			rO.vertexCount = iterator;
			rO.vertexStride = 28;
			rO.vertexFormat = RenderingObject.eVertexFormat.Point3D;

			return rO;
		}

		/// <summary>
		/// Fills the area between point1 and a polyline as a triangle fan: each consecutive pair in
		/// points forms one triangle with point1. For example, 4 points give 3 triangles and 9
		/// vertices.
		/// </summary>
		public override IGDrawable DrawLineStrip(PointFloat point1, PointFloat[] points, Color3 clr, Boolean direction)
		{
			RenderingObject rO = new RenderingObject(this);

			int vertices = points.Length;

			// With a single point, vertexcount is 0 and neither loop runs, so at least two points
			// are needed to produce a triangle.
			int vertexcount = (vertices - 1) * 3;

			bool resizing_needed;
			// The returned array has to hold at least vertexcount entries, because both loops
			// write up to index vertexcount - 1. The flag reported through resizing_needed is
			// later stored as the object's clipping_needed.
			GInternals.RECO_Point_double[] triangle_list = getTriangleGeometry(null, vertexcount, out resizing_needed);

			rO.primitive_topology = PrimitiveTopology.TriangleList;

			int RGV = clr.ToIntRGB();  //Convert color to integer RGB-presentation

			if (direction)
			{
				for (int i = 0; i < vertices - 1; i++)
				{

					// Triangle i occupies slots 3i to 3i+2, with point1 always first, so the fan
					// pivots on it.
					triangle_list[i * 3] = new GInternals.RECO_Point_double(point1.X, point1.Y, RGV);
					triangle_list[i * 3 + 1] = new GInternals.RECO_Point_double(points[i].X, points[i].Y, RGV);
					triangle_list[i * 3 + 2] = new GInternals.RECO_Point_double(points[i + 1].X, points[i + 1].Y, RGV);

				}

			}
			else
			{
				for (int i = 0; i < vertices - 1; i++)
				{
					triangle_list[i * 3] = new GInternals.RECO_Point_double(point1.X, point1.Y, RGV);
					// Same triangles as the other branch, but with the second and third vertex
					// swapped; this reverses the winding of every triangle.
					triangle_list[i * 3 + 1] = new GInternals.RECO_Point_double(points[i + 1].X, points[i + 1].Y, RGV);
					triangle_list[i * 3 + 2] = new GInternals.RECO_Point_double(points[i].X, points[i].Y, RGV);

				}

			}

			rO.Geometry = triangle_list;
			// The flag from getTriangleGeometry decides whether the object is clipped.
			rO.clipping_needed = resizing_needed;
			rO.geometryLength = vertexcount;
			rO.vertexCount = vertexcount;
			// Point2D vertices use a 12-byte stride, compared with the 28 bytes used by the 3D
			// methods above.
			rO.vertexStride = 12;
			rO.vertexFormat = RenderingObject.eVertexFormat.Point2D;
			// BuildGeometry is not called here; the count, stride and format are set directly
			// above before submission.
			SubmitRenderingObject(rO, false);

			return rO;
		}

	}

}
