/*
 * Builds Direct3D 9 vertex data for three kinds of 3D shapes and refreshes world-space hit-test
 * points for shapes already built. Each result is a DrawData3DDirectX holding a non-indexed
 * PositionNormalColored triangle list. A flat polygon is copied from caller points, and gets a
 * second copy with flipped normals when its material is translucent. A wall merges a regular
 * triangle list with optional grid vertices. The rounded ring sector is generated from scratch: a
 * 2D cross-section of four quarter arcs is rotated about the vertical axis ring by ring, then
 * closed with a cap at each end. UpdatePolygon3DMousePoints reads a built DrawData's vertices back
 * and writes their world-transformed positions into caller-owned arrays that are reused between
 * calls.
 */
using System;

using System.Threading.Tasks;
using System.Drawing;

using ElvaRo.RenderingDefinitions;

using SharpDX;
using SharpDX.Direct3D9;
using CMedia = System.Windows.Media;

namespace ElvaRo.RenderingEngine9
{
	internal partial class RenderingEngine9 : RenderingEngine.RenderingEngineBase
	{
		#region Rendering utilities

		/// <summary>
		/// Function to draw 3D polygon
		/// </summary>
		/// <param name="aPointsW">Data points</param>
		/// <param name="iColor">Color</param>
		public override RenderingEngine.DrawData MakePolygon3DDrawData(PointDouble3D[] aPointsW, int iColor, RenderingEngine.RenderingEngineBase.Material material, out RenderingEngine.DrawData ddClockwise)
		{
			// Vertices are produced in input order with no triangulation, so each three
			// consecutive points of aPointsW must already describe one triangle.
			DrawData3DDirectX dd = new DrawData3DDirectX(this);

			// DD.
			dd.Type = DrawDataType3D.TriangleListPrimitives;

			// Create vertex array of points, color and normal componentes inline.
			int iPointCount = aPointsW.Length;
			// One slot per input point. Normals stay zero until the normal helper below runs over
			// the filled array.
			dd.PrimitiveVerticesWithNormals = new PositionNormalColored[iPointCount];

			// Initialize vertex array, parallel by default.
			Parallel.For(0, iPointCount, SM.DefaultParallelOptions, i =>
			{
				// Each iteration writes only slot i, so the parallel loop needs no locking.
				// Doubles are narrowed to float here.
				dd.PrimitiveVerticesWithNormals[i].Position.X = (float)aPointsW[i].X;
				dd.PrimitiveVerticesWithNormals[i].Position.Y = (float)aPointsW[i].Y;
				dd.PrimitiveVerticesWithNormals[i].Position.Z = (float)aPointsW[i].Z;
				dd.PrimitiveVerticesWithNormals[i].Color = iColor;
			});

			// Init normal related stuff, ccw and cw. Flip for cw.
            CalculateNormalsForNonIndexedTriangleList(dd.PrimitiveVerticesWithNormals, true);

			// Only a diffuse alpha below 255 produces the second, clockwise DrawData. For example,
			// A = 128 yields both objects, while A = 255 leaves ddClockwise null, so callers must
			// check it before drawing a second pass.
			if (material.m_diffuseColor.A < 255)
			{
				// Transparency! This DrawData is counter-clockwise.

				// Create a clockwise version.
				DrawData3DDirectX dd_cw = new DrawData3DDirectX(this);

				dd_cw.Type = dd.Type;
				dd_cw.PrimitiveVerticesWithNormals = new PositionNormalColored[iPointCount];
				// PositionNormalColored is a struct, since its fields are assigned straight
				// through array elements, so Array.Copy duplicates the vertex values. Flipping
				// normals on the copy therefore leaves dd's normals as they are.
				Array.Copy(dd.PrimitiveVerticesWithNormals, dd_cw.PrimitiveVerticesWithNormals, iPointCount);

				// Normals flipped for the clockwise one.
				FlipNormals(dd_cw.PrimitiveVerticesWithNormals);

				ddClockwise = dd_cw;
			}
			else
			{
				// The out parameter must be assigned on every path; null here means the material
				// is opaque and no clockwise pass is needed.
				ddClockwise = null;
			}

			return dd;
		}

		/// <summary>
		/// Update hit test vertices for polygon objects (pyramid sides, perp sides with constant heights etc.)
		/// </summary>
		/// <param name="dd">DrawData</param>
		/// <param name="aV3NormalTextured">array with normal (textured)</param>
		/// <param name="aV3NormalNonTextured">array with normals (non-textured)</param>
		/// <param name="worldTransform">matrix for Normals transformation</param> 
		public override void UpdatePolygon3DMousePoints(RenderingEngine.DrawData dd, ref Matrix worldTransform,
			ref Vector3[] aV3NormalTextured, ref Vector3[] aV3NormalNonTextured)
		{
			// Transforms every vertex position of dd by worldTransform into whichever output array
			// matches dd's vertex format, for mouse hit testing.
			DrawData3DDirectX dd3d = dd as DrawData3DDirectX;
			if (dd3d == null)
			{
				// Anything that is not a DrawData3DDirectX, including null, returns here with both
				// ref arrays left exactly as the caller passed them.
				return;
			}

			Vector3 lTempWorldPoint;

			// The textured buffer wins: if both buffers exist, only the textured one is read.
			if (dd3d.PositionNormalTextured != null)
			{
				// Clearing the other array leaves the caller with exactly one populated output
				// that matches the current vertex format.
				aV3NormalNonTextured = null;

				int lC_1 = dd3d.PositionNormalTextured.Length;
				// The caller's array is reused whenever its length already matches. For example,
				// 36 vertices on two calls allocate only once, while 36 followed by 42 allocates a
				// new array.
				if (aV3NormalTextured == null || lC_1 != aV3NormalTextured.Length)
				{
					aV3NormalTextured = new Vector3[lC_1];
				}

				PositionNormalTextured[] pnt = dd3d.PositionNormalTextured;

				for (int i = 0; i < lC_1; i++)
				{
					// Each output entry gets the vertex position, not its normal, carried through
					// worldTransform; the position inside dd itself is not modified.
					Vector3.Transform(ref pnt[i].Position, ref worldTransform, out lTempWorldPoint);


					aV3NormalTextured[i].X = lTempWorldPoint.X;
					aV3NormalTextured[i].Y = lTempWorldPoint.Y;
					aV3NormalTextured[i].Z = lTempWorldPoint.Z;
				}

				return;
			}

			// Mirror of the textured branch for colored vertices; the textured output is cleared
			// instead.
			if (dd3d.PrimitiveVerticesWithNormals != null)
			{
				aV3NormalTextured = null;

				int lC_1 = dd3d.PrimitiveVerticesWithNormals.Length;
				if (aV3NormalNonTextured == null || lC_1 != aV3NormalNonTextured.Length)
				{
					aV3NormalNonTextured = new Vector3[lC_1];
				}

				PositionNormalColored[] pnc = dd3d.PrimitiveVerticesWithNormals;

				for (int i = 0; i < lC_1; i++)
				{
					Vector3.Transform(ref pnc[i].Position, ref worldTransform, out lTempWorldPoint);

					aV3NormalNonTextured[i].X = lTempWorldPoint.X;
					aV3NormalNonTextured[i].Y = lTempWorldPoint.Y;
					aV3NormalNonTextured[i].Z = lTempWorldPoint.Z;
				}

				// If dd holds neither buffer, control falls past both branches and both ref arrays
				// keep whatever the caller passed in.
				return;
			}
		}

		/// <summary>
		/// Container function to make torus w/ dd.
		/// </summary>
		/// <param name="radiusOuter">Radius outer</param>
		/// <param name="radiusInner">Radius innner</param>
		/// <param name="height">Height</param>
		/// <param name="cornerRadiusOuter">Corner radius</param>
		/// <param name="sectorCount">Sector count</param>
		/// <param name="roundCount">Round count</param>
		/// <param name="startAngle">Start angle</param>
		/// <param name="endAngle">End angle</param>
		/// <param name="center">Position</param>
		/// <param name="color">Color</param>
		public override RenderingEngine.DrawData MakePieSliceDrawData3DTorus(float radiusOuter, float radiusInner,
			float height, float cornerRadiusOuter, int sectorCount, int roundCount, double startAngle, double endAngle, Vector3 center, ColorRD color, out Vector3 vectorCenter, out Vector3 vectorDirectionStart, out Vector3 vectorDirectionEnd)
		{
			// Builds a ring sector whose cross-section is a rectangle with rounded corners. The
			// profile runs radially from radiusInner to radiusOuter and vertically over height
			// around center.Y. It is swept from startAngle to endAngle in sectorCount steps and
			// capped at both ends. The out vectors give marker positions at the middle of the
			// sector and beside its two ends. The color is packed once into ARGB and written into
			// every vertex.
			int ARGB = color.ToArgb();

			// Create a torus
			if (height < cornerRadiusOuter / 2.0f)
			{
				// Together with the later check, this keeps cornerRadiusOuter at most height / 2.
				// Example: height 4 and corner radius 10 gives 4 < 5, so the radius becomes 2.
				// Height 4 and radius 6 passes this test but the later check reduces it to 2.
				cornerRadiusOuter = height / 2.0f;
			}

			if (roundCount < 1)
			{
				// At least one segment per arc, since each arc's angle step divides by roundCount.
				roundCount = 1;
			}
			// heightStart is the lower Y bound and heightEnd the upper. edgeTop and edgeBottom are
			// the Y values of the arc centres, inset by the corner radius.
			float heightStart = center.Y - height / 2.0f;
			float heightEnd = center.Y + height / 2.0f;
			if ((heightEnd - heightStart) / 2 < cornerRadiusOuter)
			{
				cornerRadiusOuter = (heightEnd - heightStart) / 2;
			}
			float edgeTop = (float)(heightStart + cornerRadiusOuter);
			float edgeBottom = (float)(heightEnd - cornerRadiusOuter);

			float x = center.X;
			float z = center.Z;

			// Circle sector definitions
			double angleStep = (endAngle - startAngle) / sectorCount;
			// Each quarter arc is split into roundCount steps; roundCount 2 gives a step of PI /
			// 4.
			double angle2D_Step = Math.PI / roundCount / 2.0;

			// Holds the profile: four arcs of roundCount + 1 points each, stored consecutively.
			// Example: roundCount 2 gives 12 points, with indices 0–2, 3–5, 6–8 and 9–11.
			Vector3[] aV3Pts1 = new Vector3[(roundCount + 1) * 4];
			float x1 = 0;
			float y1 = 0;

			// After the four arc loops this equals aV3Pts1.Length, so iCounter - 1 is the last
			// profile point.
			int iCounter = 0;
			// Centre of the first arc, which later serves as a fan hub for the caps.
			// edgeBottomLeft is the point with the same X on the lower face at heightStart.
			Vector3 edgeTopLeft = new Vector3(center.X + radiusInner + cornerRadiusOuter, edgeTop, z);
			Vector3 edgeBottomLeft = new Vector3(center.X + radiusInner + cornerRadiusOuter, heightStart, z);

			// The first arc runs from PI toward 3·PI/2 around (center.X + radiusInner +
			// cornerRadiusOuter, edgeTop).
			double angle2D = Math.PI;
			for (int iterRound = 0; iterRound < (roundCount + 1);
				 iterRound++)
			{
				if (iterRound == roundCount)
				{
					// The final point is pinned to the exact end angle rather than the accumulated
					// sum, so float drift cannot open a gap where this arc meets the next.
					angle2D = Math.PI * 3.0 / 2.0;
				}

				// Trace: at PI the point is (center.X + radiusInner, edgeTop), and at 3·PI/2 it is
				// (center.X + radiusInner + cornerRadiusOuter, heightStart).
				x1 = center.X + radiusInner + cornerRadiusOuter + (float)(Math.Cos(angle2D) * cornerRadiusOuter);
				y1 = edgeTop + (float)(Math.Sin(angle2D) * cornerRadiusOuter);
				aV3Pts1[iCounter++] = new Vector3(x1, y1, z);

				angle2D += angle2D_Step;
			}

			// Centre of the second arc, on the outer side at edgeTop; edgeBottomRight lies
			// directly under it on heightStart.
			Vector3 edgeTopRight = new Vector3(center.X + radiusOuter - cornerRadiusOuter, edgeTop, z);
			Vector3 edgeBottomRight = new Vector3(center.X + radiusOuter - cornerRadiusOuter, heightStart, z);

			// The second arc starts at 3·PI/2, at (center.X + radiusOuter - cornerRadiusOuter,
			// heightStart), and is pinned to 0 rather than 2·PI, ending at (center.X +
			// radiusOuter, edgeTop).
			angle2D = Math.PI * 3.0 / 2.0;
			for (int iterRound = 0; iterRound < (roundCount + 1);
				 iterRound++)
			{
				if (iterRound == roundCount)
				{
					angle2D = 0;
				}

				x1 = center.X + radiusOuter - cornerRadiusOuter + (float)(Math.Cos(angle2D) * cornerRadiusOuter);
				y1 = edgeTop + (float)(Math.Sin(angle2D) * cornerRadiusOuter);
				aV3Pts1[iCounter++] = new Vector3(x1, y1, z);

				angle2D += angle2D_Step;
			}

			// These recomputations give the same values as before, because heightStart, heightEnd
			// and cornerRadiusOuter have not changed since.
			edgeTop = (float)(heightStart + cornerRadiusOuter);
			edgeBottom = (float)(heightEnd - cornerRadiusOuter);

			// Centre of the third arc, at the outer side on edgeBottom; edgeBottomRightBottom lies
			// directly above it on heightEnd.
			Vector3 edgeBottomRightTop = new Vector3(center.X + radiusOuter - cornerRadiusOuter, edgeBottom, z);
			Vector3 edgeBottomRightBottom = new Vector3(center.X + radiusOuter - cornerRadiusOuter, heightEnd, z);

			// The third arc starts at angle 0, at (center.X + radiusOuter, edgeBottom), and is
			// pinned to PI_Per2Double on its last point.
			angle2D = 0;
			for (int iterRound = 0; iterRound < (roundCount + 1);
				 iterRound++)
			{
				if (iterRound == roundCount)
				{
					angle2D = PI_Per2Double;
				}

				x1 = center.X + radiusOuter - cornerRadiusOuter + (float)(Math.Cos(angle2D) * cornerRadiusOuter);
				y1 = edgeBottom + (float)(Math.Sin(angle2D) * cornerRadiusOuter);
				aV3Pts1[iCounter++] = new Vector3(x1, y1, z);

				angle2D += angle2D_Step;
			}

			Vector3 edgeBottomLeftTop = new Vector3(center.X + radiusInner + cornerRadiusOuter, edgeBottom, z);
			Vector3 edgeBottomLeftBottom = new Vector3(center.X + radiusInner + cornerRadiusOuter, heightEnd, z);

			// The fourth arc runs from PI_Per2Double to PI and ends at (center.X + radiusInner,
			// edgeBottom). That point's X matches point 0, which leaves an inner edge for the
			// quads below to fill.
			angle2D = PI_Per2Double;
			for (int iterRound = 0; iterRound < (roundCount + 1);
				 iterRound++)
			{
				if (iterRound == roundCount)
				{
					angle2D = Math.PI;
				}

				x1 = center.X + radiusInner + cornerRadiusOuter + (float)(Math.Cos(angle2D) * cornerRadiusOuter);
				y1 = edgeBottom + (float)(Math.Sin(angle2D) * cornerRadiusOuter);
				aV3Pts1[iCounter++] = new Vector3(x1, y1, z);

				angle2D += angle2D_Step;
			}

			// Rotation and translation
			double angleCurrent = startAngle;
			// SharpDX multiplies row vectors, so the translation applies first and the rotation
			// second. Points are therefore turned about the vertical axis through (x, z) once x
			// and z are added back at each vertex write. Y is never shifted, so heights are kept.
			Matrix aMat = Matrix.Translation(-x, 0.0f, -z) * Matrix.RotationY((float)angleCurrent);
			Vector3[] aV3Pts = new Vector3[aV3Pts1.Length];
			Vector3.TransformCoordinate(aV3Pts1, ref aMat, aV3Pts);

			// 4 for sides
			Vector3[] avNormalTextStart = new Vector3[] { edgeTopLeft, edgeTopRight, edgeBottomRightTop, edgeBottomLeftTop };
			// The four points on the flat lower and upper faces are the corners of the cap's
			// central rectangle.
			Vector3[] avNormalTextEnd = new Vector3[] { edgeBottomLeft, edgeBottomRight, edgeBottomRightBottom, edgeBottomLeftBottom };

			// First plane
			Vector3[] avNormalTextStartTrans = new Vector3[avNormalTextStart.Length];
			Vector3.TransformCoordinate(avNormalTextStart, ref aMat, avNormalTextStartTrans);
			Vector3[] avNormalTextEndTrans = new Vector3[avNormalTextEnd.Length];
			Vector3.TransformCoordinate(avNormalTextEnd, ref aMat, avNormalTextEndTrans);

			// Second plane
			Matrix aMatLast = Matrix.Translation(-x, 0.0f, -z) * Matrix.RotationY((float)endAngle);
			Vector3[] avNormalTextStartTowards = new Vector3[avNormalTextStart.Length];
			Vector3.TransformCoordinate(avNormalTextStart, ref aMatLast, avNormalTextStartTowards);
			Vector3[] avNormalTextEndTowards = new Vector3[avNormalTextEnd.Length];
			Vector3.TransformCoordinate(avNormalTextEnd, ref aMatLast, avNormalTextEndTowards);

			// Marker sizes
			Matrix matCenter = Matrix.RotationY((float)((startAngle + endAngle) / 2f));
			Matrix matSectionSideStart = Matrix.RotationY((float)(startAngle - PI_Per2Double));
			Vector3 positionCenterOuter = new Vector3(center.X + radiusOuter, (heightEnd + heightStart) / 2, 0);
			// The outer-radius, mid-height point is turned by startAngle - PI_Per2Double for the
			// start marker, and by endAngle + PI_Per2Double for the end marker below.
			Vector3.TransformCoordinate(ref positionCenterOuter, ref matSectionSideStart, out vectorDirectionStart);
			Matrix matSectionSideEnd = Matrix.RotationY((float)(endAngle + PI_Per2Double));
			Vector3.TransformCoordinate(ref positionCenterOuter, ref matSectionSideEnd, out vectorDirectionEnd);
			// Midway between the radii at mid height, turned to the sector's mid angle.
			vectorCenter = new Vector3(center.X + radiusInner + (radiusOuter - radiusInner) / 2, (heightStart + heightEnd) / 2, 0);
			Vector3.TransformCoordinate(ref vectorCenter, ref matCenter, out vectorCenter);

			// Each cap has one fan triangle per arc segment (4·roundCount) plus six filler
			// triangles. Each sector has six quads linking the arcs plus 4·roundCount segment
			// quads, at six vertices per quad. Example: roundCount 2 and sectorCount 3 give 2·(24
			// + 18) + 3·(24 + 48) = 300 vertices.
			PositionNormalColored[] aVertices = new PositionNormalColored
				[
					2 * (roundCount * (4 * 3) + 6 * 3)
					+ sectorCount * (4 * 6 + roundCount * (6 * 4))
				];
			// Running write cursor shared by every block below. The blocks must fill aVertices
			// exactly, or a later write goes out of range or trailing slots stay zero.
			uint iterPtTri = 0;

			int iCirclePtsX = 0;

			// Top side 1
			for (int i = 0; i < roundCount; i++)
			{
				aVertices[iterPtTri] = new PositionNormalColored(avNormalTextStartTrans[0].X + x,
					avNormalTextStartTrans[0].Y, avNormalTextStartTrans[0].Z + z, 0, 0, 0, ARGB);
				iterPtTri++;
				aVertices[iterPtTri] = new PositionNormalColored(aV3Pts[iCirclePtsX].X + x, aV3Pts[iCirclePtsX].Y, aV3Pts[iCirclePtsX].Z + z, 0, 0, 0, ARGB);
				iterPtTri++;
				aVertices[iterPtTri] = new PositionNormalColored(aV3Pts[iCirclePtsX + 1].X + x, aV3Pts[iCirclePtsX + 1].Y, aV3Pts[iCirclePtsX + 1].Z + z, 0, 0, 0, ARGB);
				iterPtTri++;
				iCirclePtsX++;
			}
			// After the loop, the index sits on the arc's last point; stepping once more moves to
			// the next arc's first point, so no fan triangle spans two arcs.
			iCirclePtsX++;

			// Top side 2
			for (int i = 0; i < roundCount; i++)
			{
				aVertices[iterPtTri] = new PositionNormalColored(avNormalTextStartTrans[1].X + x,
					avNormalTextStartTrans[1].Y, avNormalTextStartTrans[1].Z + z, 0, 0, 0, ARGB);
				iterPtTri++;
				aVertices[iterPtTri] = new PositionNormalColored(aV3Pts[iCirclePtsX].X + x, aV3Pts[iCirclePtsX].Y, aV3Pts[iCirclePtsX].Z + z, 0, 0, 0, ARGB);
				iterPtTri++;
				aVertices[iterPtTri] = new PositionNormalColored(aV3Pts[iCirclePtsX + 1].X + x, aV3Pts[iCirclePtsX + 1].Y, aV3Pts[iCirclePtsX + 1].Z + z, 0, 0, 0, ARGB);
				iterPtTri++;
				iCirclePtsX++;
			}
			iCirclePtsX++;

			// Side bottom 2
			for (int i = 0; i < roundCount; i++)
			{
				aVertices[iterPtTri] = new PositionNormalColored(avNormalTextStartTrans[2].X + x,
					avNormalTextStartTrans[2].Y, avNormalTextStartTrans[2].Z + z, 0, 0, 0, ARGB);
				iterPtTri++;
				aVertices[iterPtTri] = new PositionNormalColored(aV3Pts[iCirclePtsX].X + x, aV3Pts[iCirclePtsX].Y, aV3Pts[iCirclePtsX].Z + z, 0, 0, 0, ARGB);
				iterPtTri++;
				aVertices[iterPtTri] = new PositionNormalColored(aV3Pts[iCirclePtsX + 1].X + x, aV3Pts[iCirclePtsX + 1].Y, aV3Pts[iCirclePtsX + 1].Z + z, 0, 0, 0, ARGB);
				iterPtTri++;
				iCirclePtsX++;
			}
			iCirclePtsX++;

			// Side bottom 1
			for (int i = 0; i < roundCount; i++)
			{
				aVertices[iterPtTri] = new PositionNormalColored(avNormalTextStartTrans[3].X + x,
					avNormalTextStartTrans[3].Y, avNormalTextStartTrans[3].Z + z, 0, 0, 0, ARGB);
				iterPtTri++;

				aVertices[iterPtTri] = new PositionNormalColored(aV3Pts[iCirclePtsX].X + x, aV3Pts[iCirclePtsX].Y, aV3Pts[iCirclePtsX].Z + z, 0, 0, 0, ARGB);
				iterPtTri++;
				aVertices[iterPtTri] = new PositionNormalColored(aV3Pts[iCirclePtsX + 1].X + x, aV3Pts[iCirclePtsX + 1].Y, aV3Pts[iCirclePtsX + 1].Z + z, 0, 0, 0, ARGB);
				iterPtTri++;
				iCirclePtsX++;
			}
			// The cap is closed by two triangles on the inner strip between point 0 and the last
			// profile point, two for the central rectangle from the End corners, and two for the
			// outer strip. Together with the fans, this covers the whole cross-section.
			int index = iCounter - 1;

			// Left side triangles
			// Top side triangles
			aVertices[iterPtTri] = new PositionNormalColored(avNormalTextStartTrans[0].X + x,
				avNormalTextStartTrans[0].Y, avNormalTextStartTrans[0].Z + z, 0, 0, 0, ARGB);
			iterPtTri++;
			aVertices[iterPtTri] = new PositionNormalColored(avNormalTextStartTrans[3].X + x,
				avNormalTextStartTrans[3].Y, avNormalTextStartTrans[3].Z + z, 0, 0, 0, ARGB);
			iterPtTri++;
			aVertices[iterPtTri] = new PositionNormalColored(aV3Pts[index].X + x, aV3Pts[index].Y, aV3Pts[index].Z + z, 0, 0, 0, ARGB);
			iterPtTri++;
			aVertices[iterPtTri] = new PositionNormalColored(aV3Pts[0].X + x, aV3Pts[0].Y, aV3Pts[0].Z + z, 0, 0, 0, ARGB);
			iterPtTri++;
			aVertices[iterPtTri] = new PositionNormalColored(avNormalTextStartTrans[0].X + x,
				avNormalTextStartTrans[0].Y, avNormalTextStartTrans[0].Z + z, 0, 0, 0, ARGB);
			iterPtTri++;
			aVertices[iterPtTri] = new PositionNormalColored(aV3Pts[index].X + x, aV3Pts[index].Y, aV3Pts[index].Z + z, 0, 0, 0, ARGB);
			iterPtTri++;

			// Bottom side triangles
			aVertices[iterPtTri] = new PositionNormalColored(avNormalTextEndTrans[0].X + x,
				avNormalTextEndTrans[0].Y, avNormalTextEndTrans[0].Z + z, 0, 0, 0, ARGB);
			iterPtTri++;
			aVertices[iterPtTri] = new PositionNormalColored(avNormalTextEndTrans[1].X + x,
				avNormalTextEndTrans[1].Y, avNormalTextEndTrans[1].Z + z, 0, 0, 0, ARGB);
			iterPtTri++;
			aVertices[iterPtTri] = new PositionNormalColored(avNormalTextEndTrans[2].X + x,
				avNormalTextEndTrans[2].Y, avNormalTextEndTrans[2].Z + z, 0, 0, 0, ARGB);
			iterPtTri++;
			aVertices[iterPtTri] = new PositionNormalColored(avNormalTextEndTrans[0].X + x,
				avNormalTextEndTrans[0].Y, avNormalTextEndTrans[0].Z + z, 0, 0, 0, ARGB);
			iterPtTri++;
			aVertices[iterPtTri] = new PositionNormalColored(avNormalTextEndTrans[2].X + x,
				avNormalTextEndTrans[2].Y, avNormalTextEndTrans[2].Z + z, 0, 0, 0, ARGB);
			iterPtTri++;
			aVertices[iterPtTri] = new PositionNormalColored(avNormalTextEndTrans[3].X + x,
				avNormalTextEndTrans[3].Y, avNormalTextEndTrans[3].Z + z, 0, 0, 0, ARGB);
			iterPtTri++;

			// Right side triangles
			// Top side triangles
			int ptExtraIndex1 = (roundCount + 1) * 2 - 1;
			aVertices[iterPtTri] = new PositionNormalColored(avNormalTextStartTrans[1].X + x,
				avNormalTextStartTrans[1].Y, avNormalTextStartTrans[1].Z + z, 0, 0, 0, ARGB);
			iterPtTri++;
			aVertices[iterPtTri] = new PositionNormalColored(aV3Pts[ptExtraIndex1].X + x, aV3Pts[ptExtraIndex1].Y, aV3Pts[ptExtraIndex1].Z + z, 0, 0, 0, ARGB);
			iterPtTri++;
			aVertices[iterPtTri] = new PositionNormalColored(avNormalTextStartTrans[2].X + x,
				avNormalTextStartTrans[2].Y, avNormalTextStartTrans[2].Z + z, 0, 0, 0, ARGB);
			iterPtTri++;

			// Bottom side triangles
			aVertices[iterPtTri] = new PositionNormalColored(avNormalTextStartTrans[2].X + x,
				avNormalTextStartTrans[2].Y, avNormalTextStartTrans[2].Z + z, 0, 0, 0, ARGB);
			iterPtTri++;
			aVertices[iterPtTri] = new PositionNormalColored(aV3Pts[ptExtraIndex1].X + x, aV3Pts[ptExtraIndex1].Y, aV3Pts[ptExtraIndex1].Z + z, 0, 0, 0, ARGB);
			iterPtTri++;
			aVertices[iterPtTri] = new PositionNormalColored(aV3Pts[ptExtraIndex1 + 1].X + x, aV3Pts[ptExtraIndex1 + 1].Y, aV3Pts[ptExtraIndex1 + 1].Z + z, 0, 0, 0, ARGB);
			iterPtTri++;

			// 3d parts
			Vector3[] aV3Pts2 = new Vector3[aV3Pts1.Length];
			// The sweep fills each sector with quads linking the current ring aV3Pts to the next
			// ring aV3Pts2, two triangles per quad.
			for (int j = 0; j < sectorCount; j++)
			{
				if (j == sectorCount - 1)
				{
					// The last ring is forced onto endAngle exactly. Example: start 0, end 1,
					// three sectors: the rings land at 1/3 and 2/3, then angleCurrent becomes 1 -
					// 1/3, so the final ring lands at 1 with no accumulated error.
					angleCurrent = endAngle - angleStep;
				}

				aMat = Matrix.Translation(-x, 0.0f, -z) * Matrix.RotationY((float)angleCurrent + (float)angleStep);
				// A new array is required on every pass: after the swap at the loop's end, aV3Pts
				// refers to the previous aV3Pts2, so refilling that array would overwrite the ring
				// still being joined.
				aV3Pts2 = new Vector3[aV3Pts1.Length];
				Vector3.TransformCoordinate(aV3Pts1, ref aMat, aV3Pts2);

				// The first quad joins the last profile point to point 0 across both rings,
				// covering the inner wall between edgeBottom and edgeTop.
				iCirclePtsX = 0;
				// Top side 1
				aVertices[iterPtTri] = new PositionNormalColored(aV3Pts[0].X + x, aV3Pts[0].Y, aV3Pts[0].Z + z, 0, 0, 0, ARGB);
				iterPtTri++;
				aVertices[iterPtTri] = new PositionNormalColored(aV3Pts2[iCounter - 1].X + x, aV3Pts2[iCounter - 1].Y, aV3Pts2[iCounter - 1].Z + z, 0, 0, 0, ARGB);
				iterPtTri++;
				aVertices[iterPtTri] = new PositionNormalColored(aV3Pts2[iCirclePtsX].X + x, aV3Pts2[iCirclePtsX].Y, aV3Pts2[iCirclePtsX].Z + z, 0, 0, 0, ARGB);
				iterPtTri++;
				aVertices[iterPtTri] = new PositionNormalColored(aV3Pts[iCirclePtsX].X + x, aV3Pts[iCirclePtsX].Y, aV3Pts[iCirclePtsX].Z + z, 0, 0, 0, ARGB);
				iterPtTri++;
				aVertices[iterPtTri] = new PositionNormalColored(aV3Pts[iCounter - 1].X + x, aV3Pts[iCounter - 1].Y, aV3Pts[iCounter - 1].Z + z, 0, 0, 0, ARGB);
				iterPtTri++;
				aVertices[iterPtTri] = new PositionNormalColored(aV3Pts2[iCounter - 1].X + x, aV3Pts2[iCounter - 1].Y, aV3Pts2[iCounter - 1].Z + z, 0, 0, 0, ARGB);
				iterPtTri++;

				// For each segment of the first arc, the triangles are (a[i], b[i], a[i+1]) and
				// (a[i+1], b[i], b[i+1]), where a is the current ring and b the next.
				for (int i = 0; i < roundCount; i++)
				{
					// Side 1
					aVertices[iterPtTri] = new PositionNormalColored(aV3Pts[iCirclePtsX].X + x, aV3Pts[iCirclePtsX].Y, aV3Pts[iCirclePtsX].Z + z, 0, 0, 0, ARGB);
					iterPtTri++;
					aVertices[iterPtTri] = new PositionNormalColored(aV3Pts2[iCirclePtsX].X + x, aV3Pts2[iCirclePtsX].Y, aV3Pts2[iCirclePtsX].Z + z, 0, 0, 0, ARGB);
					iterPtTri++;
					aVertices[iterPtTri] = new PositionNormalColored(aV3Pts[iCirclePtsX + 1].X + x, aV3Pts[iCirclePtsX + 1].Y, aV3Pts[iCirclePtsX + 1].Z + z, 0, 0, 0, ARGB);
					iterPtTri++;
					aVertices[iterPtTri] = new PositionNormalColored(aV3Pts[iCirclePtsX + 1].X + x, aV3Pts[iCirclePtsX + 1].Y, aV3Pts[iCirclePtsX + 1].Z + z, 0, 0, 0, ARGB);
					iterPtTri++;
					aVertices[iterPtTri] = new PositionNormalColored(aV3Pts2[iCirclePtsX].X + x, aV3Pts2[iCirclePtsX].Y, aV3Pts2[iCirclePtsX].Z + z, 0, 0, 0, ARGB);
					iterPtTri++;
					aVertices[iterPtTri] = new PositionNormalColored(aV3Pts2[iCirclePtsX + 1].X + x, aV3Pts2[iCirclePtsX + 1].Y, aV3Pts2[iCirclePtsX + 1].Z + z, 0, 0, 0, ARGB);
					iterPtTri++;
					iCirclePtsX++;
				}
				// The index now sits on the first arc's last point. This quad links it to the
				// second arc's first point, covering the flat face at heightStart.
				aVertices[iterPtTri] = new PositionNormalColored(aV3Pts[iCirclePtsX].X + x, aV3Pts[iCirclePtsX].Y, aV3Pts[iCirclePtsX].Z + z, 0, 0, 0, ARGB);
				iterPtTri++;
				aVertices[iterPtTri] = new PositionNormalColored(aV3Pts2[iCirclePtsX].X + x, aV3Pts2[iCirclePtsX].Y, aV3Pts2[iCirclePtsX].Z + z, 0, 0, 0, ARGB);
				iterPtTri++;
				aVertices[iterPtTri] = new PositionNormalColored(aV3Pts2[iCirclePtsX + 1].X + x, aV3Pts2[iCirclePtsX + 1].Y, aV3Pts2[iCirclePtsX + 1].Z + z, 0, 0, 0, ARGB);
				iterPtTri++;

				aVertices[iterPtTri] = new PositionNormalColored(aV3Pts[iCirclePtsX].X + x, aV3Pts[iCirclePtsX].Y, aV3Pts[iCirclePtsX].Z + z, 0, 0, 0, ARGB);
				iterPtTri++;
				aVertices[iterPtTri] = new PositionNormalColored(aV3Pts2[iCirclePtsX + 1].X + x, aV3Pts2[iCirclePtsX + 1].Y, aV3Pts2[iCirclePtsX + 1].Z + z, 0, 0, 0, ARGB);
				iterPtTri++;
				aVertices[iterPtTri] = new PositionNormalColored(aV3Pts[iCirclePtsX + 1].X + x, aV3Pts[iCirclePtsX + 1].Y, aV3Pts[iCirclePtsX + 1].Z + z, 0, 0, 0, ARGB);
				iterPtTri++;
				for (int i = 0; i < roundCount; i++)
				{
					// Incrementing first starts at the second arc's first point. After roundCount
					// passes, the last pair reaches that arc's final point, 2·roundCount + 1.
					iCirclePtsX++;

					// Side 1
					aVertices[iterPtTri] = new PositionNormalColored(aV3Pts[iCirclePtsX].X + x, aV3Pts[iCirclePtsX].Y, aV3Pts[iCirclePtsX].Z + z, 0, 0, 0, ARGB);
					iterPtTri++;
					aVertices[iterPtTri] = new PositionNormalColored(aV3Pts2[iCirclePtsX].X + x, aV3Pts2[iCirclePtsX].Y, aV3Pts2[iCirclePtsX].Z + z, 0, 0, 0, ARGB);
					iterPtTri++;
					aVertices[iterPtTri] = new PositionNormalColored(aV3Pts[iCirclePtsX + 1].X + x, aV3Pts[iCirclePtsX + 1].Y, aV3Pts[iCirclePtsX + 1].Z + z, 0, 0, 0, ARGB);
					iterPtTri++;
					aVertices[iterPtTri] = new PositionNormalColored(aV3Pts[iCirclePtsX + 1].X + x, aV3Pts[iCirclePtsX + 1].Y, aV3Pts[iCirclePtsX + 1].Z + z, 0, 0, 0, ARGB);
					iterPtTri++;
					aVertices[iterPtTri] = new PositionNormalColored(aV3Pts2[iCirclePtsX].X + x, aV3Pts2[iCirclePtsX].Y, aV3Pts2[iCirclePtsX].Z + z, 0, 0, 0, ARGB);
					iterPtTri++;
					aVertices[iterPtTri] = new PositionNormalColored(aV3Pts2[iCirclePtsX + 1].X + x, aV3Pts2[iCirclePtsX + 1].Y, aV3Pts2[iCirclePtsX + 1].Z + z, 0, 0, 0, ARGB);
					iterPtTri++;
				}
				// Bridge from the second arc to the third, covering the outer wall at radiusOuter
				// between edgeTop and edgeBottom.
				iCirclePtsX++;
				aVertices[iterPtTri] = new PositionNormalColored(aV3Pts[iCirclePtsX].X + x, aV3Pts[iCirclePtsX].Y, aV3Pts[iCirclePtsX].Z + z, 0, 0, 0, ARGB);
				iterPtTri++;
				aVertices[iterPtTri] = new PositionNormalColored(aV3Pts2[iCirclePtsX].X + x, aV3Pts2[iCirclePtsX].Y, aV3Pts2[iCirclePtsX].Z + z, 0, 0, 0, ARGB);
				iterPtTri++;
				aVertices[iterPtTri] = new PositionNormalColored(aV3Pts[iCirclePtsX + 1].X + x, aV3Pts[iCirclePtsX + 1].Y, aV3Pts[iCirclePtsX + 1].Z + z, 0, 0, 0, ARGB);
				iterPtTri++;

				aVertices[iterPtTri] = new PositionNormalColored(aV3Pts[iCirclePtsX + 1].X + x, aV3Pts[iCirclePtsX + 1].Y, aV3Pts[iCirclePtsX + 1].Z + z, 0, 0, 0, ARGB);
				iterPtTri++;
				aVertices[iterPtTri] = new PositionNormalColored(aV3Pts2[iCirclePtsX].X + x, aV3Pts2[iCirclePtsX].Y, aV3Pts2[iCirclePtsX].Z + z, 0, 0, 0, ARGB);
				iterPtTri++;
				aVertices[iterPtTri] = new PositionNormalColored(aV3Pts2[iCirclePtsX + 1].X + x, aV3Pts2[iCirclePtsX + 1].Y, aV3Pts2[iCirclePtsX + 1].Z + z, 0, 0, 0, ARGB);
				iterPtTri++;
				for (int i = 0; i < roundCount; i++)
				{
					iCirclePtsX++;
					// Side 1
					aVertices[iterPtTri] = new PositionNormalColored(aV3Pts[iCirclePtsX].X + x, aV3Pts[iCirclePtsX].Y, aV3Pts[iCirclePtsX].Z + z, 0, 0, 0, ARGB);
					iterPtTri++;
					aVertices[iterPtTri] = new PositionNormalColored(aV3Pts2[iCirclePtsX].X + x, aV3Pts2[iCirclePtsX].Y, aV3Pts2[iCirclePtsX].Z + z, 0, 0, 0, ARGB);
					iterPtTri++;
					aVertices[iterPtTri] = new PositionNormalColored(aV3Pts[iCirclePtsX + 1].X + x, aV3Pts[iCirclePtsX + 1].Y, aV3Pts[iCirclePtsX + 1].Z + z, 0, 0, 0, ARGB);
					iterPtTri++;
					aVertices[iterPtTri] = new PositionNormalColored(aV3Pts[iCirclePtsX + 1].X + x, aV3Pts[iCirclePtsX + 1].Y, aV3Pts[iCirclePtsX + 1].Z + z, 0, 0, 0, ARGB);
					iterPtTri++;
					aVertices[iterPtTri] = new PositionNormalColored(aV3Pts2[iCirclePtsX].X + x, aV3Pts2[iCirclePtsX].Y, aV3Pts2[iCirclePtsX].Z + z, 0, 0, 0, ARGB);
					iterPtTri++;
					aVertices[iterPtTri] = new PositionNormalColored(aV3Pts2[iCirclePtsX + 1].X + x, aV3Pts2[iCirclePtsX + 1].Y, aV3Pts2[iCirclePtsX + 1].Z + z, 0, 0, 0, ARGB);
					iterPtTri++;
				}
				// Bridge from the third arc to the fourth, covering the flat face at heightEnd.
				iCirclePtsX++;
				aVertices[iterPtTri] = new PositionNormalColored(aV3Pts[iCirclePtsX].X + x, aV3Pts[iCirclePtsX].Y, aV3Pts[iCirclePtsX].Z + z, 0, 0, 0, ARGB);
				iterPtTri++;
				aVertices[iterPtTri] = new PositionNormalColored(aV3Pts2[iCirclePtsX].X + x, aV3Pts2[iCirclePtsX].Y, aV3Pts2[iCirclePtsX].Z + z, 0, 0, 0, ARGB);
				iterPtTri++;
				aVertices[iterPtTri] = new PositionNormalColored(aV3Pts2[iCirclePtsX + 1].X + x, aV3Pts2[iCirclePtsX + 1].Y, aV3Pts2[iCirclePtsX + 1].Z + z, 0, 0, 0, ARGB);
				iterPtTri++;

				aVertices[iterPtTri] = new PositionNormalColored(aV3Pts[iCirclePtsX].X + x, aV3Pts[iCirclePtsX].Y, aV3Pts[iCirclePtsX].Z + z, 0, 0, 0, ARGB);
				iterPtTri++;
				aVertices[iterPtTri] = new PositionNormalColored(aV3Pts2[iCirclePtsX + 1].X + x, aV3Pts2[iCirclePtsX + 1].Y, aV3Pts2[iCirclePtsX + 1].Z + z, 0, 0, 0, ARGB);
				iterPtTri++;
				aVertices[iterPtTri] = new PositionNormalColored(aV3Pts[iCirclePtsX + 1].X + x, aV3Pts[iCirclePtsX + 1].Y, aV3Pts[iCirclePtsX + 1].Z + z, 0, 0, 0, ARGB);
				iterPtTri++;
				// The fourth arc's last pair ends at 4·roundCount + 3, the final profile point,
				// which closes the loop started by the first quad.
				for (int i = 0; i < roundCount; i++)
				{
					iCirclePtsX++;
					// Side 1
					aVertices[iterPtTri] = new PositionNormalColored(aV3Pts[iCirclePtsX].X + x, aV3Pts[iCirclePtsX].Y, aV3Pts[iCirclePtsX].Z + z, 0, 0, 0, ARGB);
					iterPtTri++;
					aVertices[iterPtTri] = new PositionNormalColored(aV3Pts2[iCirclePtsX].X + x, aV3Pts2[iCirclePtsX].Y, aV3Pts2[iCirclePtsX].Z + z, 0, 0, 0, ARGB);
					iterPtTri++;
					aVertices[iterPtTri] = new PositionNormalColored(aV3Pts[iCirclePtsX + 1].X + x, aV3Pts[iCirclePtsX + 1].Y, aV3Pts[iCirclePtsX + 1].Z + z, 0, 0, 0, ARGB);
					iterPtTri++;
					aVertices[iterPtTri] = new PositionNormalColored(aV3Pts[iCirclePtsX + 1].X + x, aV3Pts[iCirclePtsX + 1].Y, aV3Pts[iCirclePtsX + 1].Z + z, 0, 0, 0, ARGB);
					iterPtTri++;
					aVertices[iterPtTri] = new PositionNormalColored(aV3Pts2[iCirclePtsX].X + x, aV3Pts2[iCirclePtsX].Y, aV3Pts2[iCirclePtsX].Z + z, 0, 0, 0, ARGB);
					iterPtTri++;
					aVertices[iterPtTri] = new PositionNormalColored(aV3Pts2[iCirclePtsX + 1].X + x, aV3Pts2[iCirclePtsX + 1].Y, aV3Pts2[iCirclePtsX + 1].Z + z, 0, 0, 0, ARGB);
					iterPtTri++;
				}

				// Next round of sectors
				aV3Pts = aV3Pts2;
				// The swap above makes each sector's far ring the next sector's near ring, so
				// neighbours share identical positions. After the loop, aV3Pts holds the endAngle
				// ring for the closing cap; if sectorCount is not positive, it stays at the
				// startAngle ring.
				angleCurrent += angleStep;
			}

			// Closing cap: same fans as the start cap but with the two ring points swapped, so
			// these triangles wind the opposite way and face out of the far end.
			iCirclePtsX = 0;
			// Top end
			for (int i = 0; i < roundCount; i++)
			{
				aVertices[iterPtTri] = new PositionNormalColored(avNormalTextStartTowards[0].X + x,
					avNormalTextStartTowards[0].Y, avNormalTextStartTowards[0].Z + z, 0, 0, 0, ARGB);
				iterPtTri++;
				aVertices[iterPtTri] = new PositionNormalColored(aV3Pts[iCirclePtsX + 1].X + x, aV3Pts[iCirclePtsX + 1].Y, aV3Pts[iCirclePtsX + 1].Z + z, 0, 0, 0, ARGB);
				iterPtTri++;
				aVertices[iterPtTri] = new PositionNormalColored(aV3Pts[iCirclePtsX].X + x, aV3Pts[iCirclePtsX].Y, aV3Pts[iCirclePtsX].Z + z, 0, 0, 0, ARGB);
				iterPtTri++;
				iCirclePtsX++;
			}
			// Same arc-boundary skip as in the start cap.
			iCirclePtsX++;

			// Top end
			for (int i = 0; i < roundCount; i++)
			{
				aVertices[iterPtTri] = new PositionNormalColored(avNormalTextStartTowards[1].X + x,
					avNormalTextStartTowards[1].Y, avNormalTextStartTowards[1].Z + z, 0, 0, 0, ARGB);
				iterPtTri++;
				aVertices[iterPtTri] = new PositionNormalColored(aV3Pts[iCirclePtsX + 1].X + x, aV3Pts[iCirclePtsX + 1].Y, aV3Pts[iCirclePtsX + 1].Z + z, 0, 0, 0, ARGB);
				iterPtTri++;
				aVertices[iterPtTri] = new PositionNormalColored(aV3Pts[iCirclePtsX].X + x, aV3Pts[iCirclePtsX].Y, aV3Pts[iCirclePtsX].Z + z, 0, 0, 0, ARGB);
				iterPtTri++;
				iCirclePtsX++;
			}
			iCirclePtsX++;

			// Bottom end
			for (int i = 0; i < roundCount; i++)
			{
				aVertices[iterPtTri] = new PositionNormalColored(avNormalTextStartTowards[2].X + x,
					avNormalTextStartTowards[2].Y, avNormalTextStartTowards[2].Z + z, 0, 0, 0, ARGB);
				iterPtTri++;
				aVertices[iterPtTri] = new PositionNormalColored(aV3Pts[iCirclePtsX + 1].X + x, aV3Pts[iCirclePtsX + 1].Y, aV3Pts[iCirclePtsX + 1].Z + z, 0, 0, 0, ARGB);
				iterPtTri++;
				aVertices[iterPtTri] = new PositionNormalColored(aV3Pts[iCirclePtsX].X + x, aV3Pts[iCirclePtsX].Y, aV3Pts[iCirclePtsX].Z + z, 0, 0, 0, ARGB);
				iterPtTri++;
				iCirclePtsX++;
			}
			iCirclePtsX++;
			// Bottom end
			for (int i = 0; i < roundCount; i++)
			{
				aVertices[iterPtTri] = new PositionNormalColored(avNormalTextStartTowards[3].X + x,
					avNormalTextStartTowards[3].Y, avNormalTextStartTowards[3].Z + z, 0, 0, 0, ARGB);
				iterPtTri++;
				aVertices[iterPtTri] = new PositionNormalColored(aV3Pts[iCirclePtsX + 1].X + x, aV3Pts[iCirclePtsX + 1].Y, aV3Pts[iCirclePtsX + 1].Z + z, 0, 0, 0, ARGB);
				iterPtTri++;
				aVertices[iterPtTri] = new PositionNormalColored(aV3Pts[iCirclePtsX].X + x, aV3Pts[iCirclePtsX].Y, aV3Pts[iCirclePtsX].Z + z, 0, 0, 0, ARGB);
				iterPtTri++;
				iCirclePtsX++;
			}
			// Connector triangles
			index = iCounter - 1;

			// Left side triangles
			// Top side triangles
			aVertices[iterPtTri] = new PositionNormalColored(avNormalTextStartTowards[0].X + x,
				avNormalTextStartTowards[0].Y, avNormalTextStartTowards[0].Z + z, 0, 0, 0, ARGB);
			iterPtTri++;
			// The inner strip, central rectangle and outer strip repeat the start cap's filler on
			// the endAngle hubs and corners, with every triangle's vertex order reversed.
			aVertices[iterPtTri] = new PositionNormalColored(aV3Pts[index].X + x, aV3Pts[index].Y, aV3Pts[index].Z + z, 0, 0, 0, ARGB);
			iterPtTri++;
			aVertices[iterPtTri] = new PositionNormalColored(avNormalTextStartTowards[3].X + x,
				avNormalTextStartTowards[3].Y, avNormalTextStartTowards[3].Z + z, 0, 0, 0, ARGB);
			iterPtTri++;

			aVertices[iterPtTri] = new PositionNormalColored(aV3Pts[0].X + x, aV3Pts[0].Y, aV3Pts[0].Z + z, 0, 0, 0, ARGB);
			iterPtTri++;
			aVertices[iterPtTri] = new PositionNormalColored(aV3Pts[index].X + x, aV3Pts[index].Y, aV3Pts[index].Z + z, 0, 0, 0, ARGB);
			iterPtTri++;
			aVertices[iterPtTri] = new PositionNormalColored(avNormalTextStartTowards[0].X + x,
				avNormalTextStartTowards[0].Y, avNormalTextStartTowards[0].Z + z, 0, 0, 0, ARGB);
			iterPtTri++;

			// Bottom side triangles
			aVertices[iterPtTri] = new PositionNormalColored(avNormalTextEndTowards[0].X + x,
				avNormalTextEndTowards[0].Y, avNormalTextEndTowards[0].Z + z, 0, 0, 0, ARGB);
			iterPtTri++;
			aVertices[iterPtTri] = new PositionNormalColored(avNormalTextEndTowards[2].X + x,
				avNormalTextEndTowards[2].Y, avNormalTextEndTowards[2].Z + z, 0, 0, 0, ARGB);
			iterPtTri++;
			aVertices[iterPtTri] = new PositionNormalColored(avNormalTextEndTowards[1].X + x,
				avNormalTextEndTowards[1].Y, avNormalTextEndTowards[1].Z + z, 0, 0, 0, ARGB);
			iterPtTri++;
			aVertices[iterPtTri] = new PositionNormalColored(avNormalTextEndTowards[0].X + x,
				avNormalTextEndTowards[0].Y, avNormalTextEndTowards[0].Z + z, 0, 0, 0, ARGB);
			iterPtTri++;
			aVertices[iterPtTri] = new PositionNormalColored(avNormalTextEndTowards[3].X + x,
				avNormalTextEndTowards[3].Y, avNormalTextEndTowards[3].Z + z, 0, 0, 0, ARGB);
			iterPtTri++;
			aVertices[iterPtTri] = new PositionNormalColored(avNormalTextEndTowards[2].X + x,
				avNormalTextEndTowards[2].Y, avNormalTextEndTowards[2].Z + z, 0, 0, 0, ARGB);
			iterPtTri++;

			// Right side triangles
			// Top side triangles
			ptExtraIndex1 = (roundCount + 1) * 2 - 1;
			// ptExtraIndex1 gets the same value as before; it now indexes into the endAngle ring.
			aVertices[iterPtTri] = new PositionNormalColored(avNormalTextStartTowards[1].X + x,
				avNormalTextStartTowards[1].Y, avNormalTextStartTowards[1].Z + z, 0, 0, 0, ARGB);
			iterPtTri++;
			aVertices[iterPtTri] = new PositionNormalColored(avNormalTextStartTowards[2].X + x,
				avNormalTextStartTowards[2].Y, avNormalTextStartTowards[2].Z + z, 0, 0, 0, ARGB);
			iterPtTri++;
			aVertices[iterPtTri] = new PositionNormalColored(aV3Pts[ptExtraIndex1].X + x, aV3Pts[ptExtraIndex1].Y, aV3Pts[ptExtraIndex1].Z + z, 0, 0, 0, ARGB);
			iterPtTri++;

			aVertices[iterPtTri] = new PositionNormalColored(avNormalTextStartTowards[2].X + x,
				avNormalTextStartTowards[2].Y, avNormalTextStartTowards[2].Z + z, 0, 0, 0, ARGB);
			iterPtTri++;
			aVertices[iterPtTri] = new PositionNormalColored(aV3Pts[ptExtraIndex1 + 1].X + x, aV3Pts[ptExtraIndex1 + 1].Y, aV3Pts[ptExtraIndex1 + 1].Z + z, 0, 0, 0, ARGB);
			iterPtTri++;
			aVertices[iterPtTri] = new PositionNormalColored(aV3Pts[ptExtraIndex1].X + x, aV3Pts[ptExtraIndex1].Y, aV3Pts[ptExtraIndex1].Z + z, 0, 0, 0, ARGB);
			iterPtTri++;

			// Create dd.
			DrawData3DDirectX ddOut = new DrawData3DDirectX(this);

			// Create vertex array of points, color and normal componentes inline.
			ddOut.Type = DrawDataType3D.TriangleListPrimitives;
			// The assembled array is handed over as-is, with no indices: three consecutive
			// vertices per triangle.
			ddOut.PrimitiveVerticesWithNormals = aVertices;

			// Normals were written as zero throughout, so this call over the finished list is what
			// gives the mesh its normals.
			CalculateNormalsForNonIndexedTriangleList(ddOut.PrimitiveVerticesWithNormals, true);

			return ddOut;
		}

		// 3D Rendering
		public override RenderingEngine.DrawData MakeWallDrawDataFromTriangleList(PointFloat3DNormal[] aRegularVerts,
			PointFloat3DNormal[] aGridWallVerts)
		{
			// First calculate normals for the non-grided vertices.
			CalculateNormalsForNonIndexedTrianglesForPointFloat3D(aRegularVerts, true, true);

			// The normal helper runs on aRegularVerts before the copy, so whatever it writes into
			// those elements is what gets copied. Regular vertices fill the first slots and grid
			// vertices follow.
			DrawData3DDirectX dd = new DrawData3DDirectX(this);

			// DD.
			dd.Type = DrawDataType3D.TriangleListPrimitives;

			int iTriListCount = aRegularVerts.Length;

			// Add extra space for axis wall grids, if you have any.
			int iWallGrid = 0;
			// A null grid adds no slots, and the second parallel loop then runs zero times.
			if (aGridWallVerts != null)
			{
				iWallGrid = aGridWallVerts.Length;
			}

			// Create vertex array of points, color and normal componentes inline.
			dd.PrimitiveVerticesWithNormals = new PositionNormalColored[iTriListCount + iWallGrid];

			// First go for regular vertices.
			// Parallel.For using lambda.
			Parallel.For(0, iTriListCount, SM.DefaultParallelOptions, i =>
			{
				int iIndex = i;

				// Each iteration writes only its own index, so no locking is needed. Regular
				// vertices keep their own colour and the normals from the helper call.
				dd.PrimitiveVerticesWithNormals[iIndex].Position.X = aRegularVerts[i].X;
				dd.PrimitiveVerticesWithNormals[iIndex].Position.Y = aRegularVerts[i].Y;
				dd.PrimitiveVerticesWithNormals[iIndex].Position.Z = aRegularVerts[i].Z;
				dd.PrimitiveVerticesWithNormals[iIndex].Normal.X = aRegularVerts[i].NX;
				dd.PrimitiveVerticesWithNormals[iIndex].Normal.Y = aRegularVerts[i].NY;
				dd.PrimitiveVerticesWithNormals[iIndex].Normal.Z = aRegularVerts[i].NZ;
				dd.PrimitiveVerticesWithNormals[iIndex].Color = aRegularVerts[i].Color;
			});

			// Grid vertices start right after the regular ones; for example, 300 regular and 60
			// grid vertices fill slots 0–299 and then 300–359.
			int iVertexStartIndex = iTriListCount;

			Parallel.For(0, iWallGrid, SM.DefaultParallelOptions, i =>
			{
				// Parallelization against shared resources. Index the index. Simple.
				int iIndex = iVertexStartIndex + i;

				// Grid normals are copied as supplied; no normal calculation is done on the grid
				// vertices.
				dd.PrimitiveVerticesWithNormals[iIndex].Position.X = aGridWallVerts[i].X;
				dd.PrimitiveVerticesWithNormals[iIndex].Position.Y = aGridWallVerts[i].Y;
				dd.PrimitiveVerticesWithNormals[iIndex].Position.Z = aGridWallVerts[i].Z;
				dd.PrimitiveVerticesWithNormals[iIndex].Normal.X = aGridWallVerts[i].NX;
				dd.PrimitiveVerticesWithNormals[iIndex].Normal.Y = aGridWallVerts[i].NY;
				dd.PrimitiveVerticesWithNormals[iIndex].Normal.Z = aGridWallVerts[i].NZ;
				dd.PrimitiveVerticesWithNormals[iIndex].Color = aGridWallVerts[i].Color;
			});

			return dd;
		}
		#endregion
	}
}
