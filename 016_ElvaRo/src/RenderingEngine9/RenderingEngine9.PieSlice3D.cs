/*
 * Builds a non-indexed triangle list for a 3D pie slice with rounded edges by sweeping a flat
 * cross-section around the Y axis. The cross-section runs from the axis out to radius, with its
 * two outer corners rounded. It is computed once in the XY plane and then rotated to startAngle,
 * to each sector boundary and to endAngle. A flat cap is emitted at the start, quad strips join
 * each pair of neighbouring boundary profiles, and a cap with reversed winding closes the end.
 * Every vertex is shifted by the center's X and Z, and the array is passed to
 * CalculateNormalsForNonIndexedTriangleList before being returned in a DrawData3DDirectX.
 */
using System;
using System.Linq;

using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;

using SharpDX;

namespace ElvaRo.RenderingEngine9
{
    /// <summary>
    /// DirectX9 Renderer for the LanneRen.
    /// </summary>
    partial class RenderingEngine9 : RenderingEngineBase
    {
        /// <summary>
        /// Makes draw data for a 3D pie slice.
        /// </summary>
        /// <param name="radius">Slice radius.</param>
        /// <param name="height">Slice height.</param>
        /// <param name="cornerRadius">Slice corner rounding radius.</param>
        /// <param name="sectorCount"> Number of sectors. Sector is the flat elements of the slice. </param>
        /// <param name="roundCount"> Amount of 90 degree rounded elements in the slice. </param>
        /// <param name="startAngle"> When this slice starts </param>
        /// <param name="endAngle">When this slice ends </param>
        /// <param name="center">Center position of the pie.</param>
        /// <param name="color">Color of the slice.</param>
        /// <param name="vectorCenter"> Returns the center point of this slice's curve </param>
        /// <param name="vectorDirectionStart"> Returns a vector that shows the out direction from slice start point.</param>
        /// <param name="vectorDirectionEnd"> Returns a vector that shows the out direction from slice end point.</param>
		public override DrawData MakePieSliceDrawData3D(float radius, float height, float cornerRadius, int sectorCount, int roundCount, double startAngle, double endAngle, Vector3 center, ColorRD color, 
            out Vector3 vectorCenter, out Vector3 vectorDirectionStart, out Vector3 vectorDirectionEnd)
		{
			// The colour is converted to one packed ARGB int, and every vertex below carries this
			// same value.
			int c = color.ToArgb();
			// This check and the one after upBorder/downBorder both limit the rounding. After
			// them, cornerRadius is at most height / 2, so the two corner arcs can meet at most
			// and never overlap. Example: height 10 and cornerRadius 8 pass this test (10 < 4 is
			// false), but the second test (5 < 8) lowers cornerRadius to 5.
			if (height < cornerRadius / 2)
			{
				cornerRadius = (height / 2);
			}
			// Forcing at least one step per arc keeps roundRotAngle finite and gives each arc at
			// least two points, which the fan and strip loops need.
			if (roundCount < 1)
			{
				roundCount = 1;
			}

			// The slice spans height centred on center.Y. These two values are used as absolute Y
			// coordinates, so vertices later get only X and Z offsets, never a Y offset.
			float upBorder = center.Y - height / 2;
			float downBorder = center.Y + height / 2;

			if ((downBorder - upBorder) / 2 < cornerRadius)
			{
				cornerRadius = (downBorder - upBorder) / 2;
			}

			// These are the Y levels of the two arc centres, inset by cornerRadius from the top
			// and bottom faces.
			float upMidBorder = (float)(upBorder + cornerRadius);
			float downMidBorder = (float)(downBorder - cornerRadius);

            float sliceCenterX = center.X;
            float sliceCenterZ = center.Z;

			// Each arc covers a quarter turn split into roundCount steps. For example, roundCount
			// 2 gives a step of PI/4.
			double roundRotAngle = Math.PI / roundCount / 2;

			// The profile holds roundCount + 1 points per arc for two arcs. The top arc takes
			// indices 0..roundCount and the bottom arc takes roundCount + 1..rp - 1.
			Vector3[] roundPoints = new Vector3[(roundCount + 1) * 2];
			float x = 0, z = 0;


			int rp = 0;

			// This point sits on the axis at the top face and is shared by every sector's top
			// wedge. It has X = 0 and Z = 0, so rotation does not move it.
			Vector3 secCenter1 = new Vector3(0, upBorder, 0);//center of the arc

			// This is the centre of the upper corner arc and serves as the fan hub when the end
			// caps are triangulated.
			Vector3 secUp1 = new Vector3(radius - cornerRadius, upMidBorder, 0);

			// The top arc starts at 3PI/2, which is its top point on the upper face, and steps
			// outward. Example: radius 10, cornerRadius 2, center.Y 0, height 10, roundCount 2
			// give (8,-5), (9.41,-4.41), (10,-3).
			double currentAngle = Math.PI + (Math.PI/2);


			for (int i = 0; i < roundCount + 1; i++)
			{
				// The last angle is set to exactly 0 rather than the accumulated sum, so the final
				// point lands on the outer wall without floating-point drift. The variable z here
				// actually holds the Y coordinate.
				if (i == roundCount)
				{
					currentAngle = 0;
				}
                x = radius - cornerRadius + (float)(Math.Cos(currentAngle) * cornerRadius);
				z = upMidBorder + (float)(Math.Sin(currentAngle) * cornerRadius);
				roundPoints[rp++] = new Vector3(x, z, 0);
				currentAngle += roundRotAngle;
			}


            upMidBorder = (float)(upBorder + cornerRadius);
            downMidBorder = (float)(downBorder - cornerRadius);
            // This is the centre of the lower corner arc, the fan hub for the bottom half of each
            // cap.
            Vector3 ctrDownPoint1 = new Vector3(radius - cornerRadius, downMidBorder, 0);

            currentAngle = 0;
            for (int i = 0; i < roundCount + 1; i++)
			{
				// The bottom arc runs from the outer wall at angle 0 toward the bottom face. Its
				// last point is pinned to PI_Per2Double instead of the accumulated angle. With the
				// example numbers it begins at (10,3).
				if (i == roundCount)
				{
					currentAngle = PI_Per2Double;
				}
                x = radius - cornerRadius + (float)(Math.Cos(currentAngle) * cornerRadius);
                z = downMidBorder + (float)(Math.Sin(currentAngle) * cornerRadius);
				roundPoints[rp++] = new Vector3(x, z, 0);
				currentAngle += roundRotAngle;
			}


            // This point sits on the axis at the bottom face and is shared by every sector's
            // bottom wedge.
            Vector3 secCenter2 = new Vector3(0, downBorder, 0);


			double angle = startAngle;


			// The profile and both arc centres are rotated about the origin's Y axis to
			// startAngle. The X/Z offset of the centre is added only when vertices are written.
			Matrix transMatrix = Matrix.RotationY((float)angle);
			Vector3[] points3D2 = null;
			Vector3[] points3D = new Vector3[roundPoints.Length];
			Vector3.TransformCoordinate(roundPoints, ref transMatrix, points3D);

			// The two arc centres are rotated here to the start angle and below to the end angle,
			// giving fan hubs for both caps.
			Vector3[] srcPoints = {secUp1,
                                   ctrDownPoint1};
			Vector3[] updatedSourcePoints = new Vector3[srcPoints.Length];
			Vector3.TransformCoordinate(srcPoints, ref transMatrix, updatedSourcePoints);

			// These end-angle hubs are used only by the closing cap.
			Matrix transMatrix2 = Matrix.RotationY((float)endAngle);
			Vector3[] updatedSourcePoints2 = new Vector3[srcPoints.Length];
			Vector3.TransformCoordinate(srcPoints, ref transMatrix2, updatedSourcePoints2);

			// The outward vectors are formed by rotating a point at half the radius and mid-height
			// a quarter turn beyond each edge: backward from the start and forward from the end.
			// The point's X includes center.X before rotation.
			Matrix transMatrix3 = Matrix.RotationY((float)(startAngle - PI_Per2Double));
			Vector3 startVecPoint = new Vector3(center.X + radius / 2, (downBorder + upBorder) / 2, 0 );
			Vector3.TransformCoordinate(ref startVecPoint, ref transMatrix3, out vectorDirectionStart);

			Matrix transMatrix4 = Matrix.RotationY((float)(endAngle + PI_Per2Double));
			Vector3.TransformCoordinate(ref startVecPoint, ref transMatrix4, out vectorDirectionEnd);

			// The angle sum is cast to float before halving. The result is a point at half the
			// arc-centre distance, at mid-height, on the bisecting angle. It carries no center
			// offset.
			Matrix transMatrix5 = Matrix.RotationY((float)(startAngle + endAngle) / 2);
			vectorCenter = new Vector3(ctrDownPoint1.X / 2, (upBorder + downBorder) / 2, 0);
			Vector3 vectorCenter2 = new Vector3();
			Vector3.TransformCoordinate(ref vectorCenter, ref transMatrix5, out vectorCenter2);
			vectorCenter = vectorCenter2;


            // The size must match the exact emission count. Each cap has 6 * roundCount + 12
            // vertices and each sector has 12 + 12 * roundCount. Example: roundCount 2 and
            // sectorCount 3 give 2 * 24 + 3 * 36 = 156 vertices. Changing any emission loop
            // requires changing this formula.
            PositionNormalColored[] vertices = new PositionNormalColored[2 * (roundCount * 2 * 3 + 12) + sectorCount * (12 + roundCount * 2 * 6)];

			int j = 0;

			int k = 0;
			// The start cap begins with a fan from the upper arc centre over consecutive top-arc
			// points.
			for (int i = 0; i < roundCount; i++)
			{
                vertices[j++] = new PositionNormalColored(updatedSourcePoints[0].X + sliceCenterX, updatedSourcePoints[0].Y, updatedSourcePoints[0].Z + sliceCenterZ, 0, 0, 0, c);
                vertices[j++] = new PositionNormalColored(points3D[k].X + sliceCenterX, points3D[k].Y, points3D[k].Z + sliceCenterZ, 0, 0, 0, c);
                vertices[j++] = new PositionNormalColored(points3D[k + 1].X + sliceCenterX, points3D[k + 1].Y, points3D[k + 1].Z + sliceCenterZ, 0, 0, 0, c);
				k++;
			}

			// k is advanced past the seam between the arcs so the second fan starts at the first
			// bottom-arc point, index roundCount + 1.
			k++;

			for (int i = 0; i < roundCount; i++)
			{
                vertices[j++] = new PositionNormalColored(updatedSourcePoints[1].X + sliceCenterX, updatedSourcePoints[1].Y, updatedSourcePoints[1].Z + sliceCenterZ, 0, 0, 0, c);
                vertices[j++] = new PositionNormalColored(points3D[k].X + sliceCenterX, points3D[k].Y, points3D[k].Z + sliceCenterZ, 0, 0, 0, c);
                vertices[j++] = new PositionNormalColored(points3D[k + 1].X + sliceCenterX, points3D[k + 1].Y, points3D[k + 1].Z + sliceCenterZ, 0, 0, 0, c);
				k++;
			}

            // These two triangles fill the rectangle between the arc centres and the outer wall,
            // from points[roundCount] down to points[roundCount + 1].
            vertices[j++] = new PositionNormalColored(updatedSourcePoints[0].X + sliceCenterX, updatedSourcePoints[0].Y, updatedSourcePoints[0].Z + sliceCenterZ, 0, 0, 0, c);
            vertices[j++] = new PositionNormalColored(points3D[roundCount].X + sliceCenterX, points3D[roundCount].Y, points3D[roundCount].Z + sliceCenterZ, 0, 0, 0, c);
            vertices[j++] = new PositionNormalColored(updatedSourcePoints[1].X + sliceCenterX, updatedSourcePoints[1].Y, updatedSourcePoints[1].Z + sliceCenterZ, 0, 0, 0, c);

            vertices[j++] = new PositionNormalColored(updatedSourcePoints[1].X + sliceCenterX, updatedSourcePoints[1].Y, updatedSourcePoints[1].Z + sliceCenterZ, 0, 0, 0, c);
            vertices[j++] = new PositionNormalColored(points3D[roundCount].X + sliceCenterX, points3D[roundCount].Y, points3D[roundCount].Z + sliceCenterZ, 0, 0, 0, c);
            vertices[j++] = new PositionNormalColored(points3D[roundCount + 1].X + sliceCenterX, points3D[roundCount + 1].Y, points3D[roundCount + 1].Z + sliceCenterZ, 0, 0, 0, c);
            // These two triangles fill the inner rectangle from the axis out to the arc starts,
            // spanning the full height from points[0] to points[rp - 1].
            vertices[j++] = new PositionNormalColored(secCenter2.X + sliceCenterX, secCenter2.Y, secCenter2.Z + sliceCenterZ, 0, 0, 0, c);
            vertices[j++] = new PositionNormalColored(secCenter1.X + sliceCenterX, secCenter1.Y, secCenter1.Z + sliceCenterZ, 0, 0, 0, c);
            vertices[j++] = new PositionNormalColored(points3D[0].X + sliceCenterX, points3D[0].Y, points3D[0].Z + sliceCenterZ, 0, 0, 0, c);
            vertices[j++] = new PositionNormalColored(secCenter2.X + sliceCenterX, secCenter2.Y, secCenter2.Z + sliceCenterZ, 0, 0, 0, c);
            vertices[j++] = new PositionNormalColored(points3D[0].X + sliceCenterX, points3D[0].Y, points3D[0].Z + sliceCenterZ, 0, 0, 0, c);
            vertices[j++] = new PositionNormalColored(points3D[rp - 1].X + sliceCenterX, points3D[rp - 1].Y, points3D[rp - 1].Z + sliceCenterZ, 0, 0, 0, c);

			// With sectorCount 0 this loop does not run. The closing cap is then built on the
			// start profile, because points3D is never replaced.
			double sectorAngle = (endAngle - startAngle)/sectorCount;

			for (int s = 0; s < sectorCount; s++)
			{
				// Rebasing the final sector makes its far edge rotate by exactly endAngle, so
				// accumulated additions cannot leave a gap against the closing cap.
				if (s == sectorCount - 1)
				{
					angle = endAngle - sectorAngle;
				}
				// points3D is the near edge and points3D2 is the far edge. A fresh array is
				// allocated each time because points3D takes over this reference at the end of the
				// iteration.
				transMatrix = Matrix.RotationY((float)(angle + sectorAngle));
				points3D2 = new Vector3[roundPoints.Length];
				Vector3.TransformCoordinate(roundPoints, ref transMatrix, points3D2);

				k = 0;
                // This is the top-face wedge from the axis to the first profile point on both
                // edges.
                vertices[j++] = new PositionNormalColored(secCenter1.X + sliceCenterX, secCenter1.Y, secCenter1.Z + sliceCenterZ, 0, 0, 0, c);
                vertices[j++] = new PositionNormalColored(points3D2[k].X + sliceCenterX, points3D2[k].Y, points3D2[k].Z + sliceCenterZ, 0, 0, 0, c);
                vertices[j++] = new PositionNormalColored(points3D[k].X + sliceCenterX, points3D[k].Y, points3D[k].Z + sliceCenterZ, 0, 0, 0, c);

				// Each step emits two triangles forming a quad between profile points k and k + 1
				// on the near and far edges, covering the upper rounded corner.
				for (int i = 0; i < roundCount; i++)
				{
                    vertices[j++] = new PositionNormalColored(points3D[k].X + sliceCenterX, points3D[k].Y, points3D[k].Z + sliceCenterZ, 0, 0, 0, c);
                    vertices[j++] = new PositionNormalColored(points3D2[k].X + sliceCenterX, points3D2[k].Y, points3D2[k].Z + sliceCenterZ, 0, 0, 0, c);
                    vertices[j++] = new PositionNormalColored(points3D[k + 1].X + sliceCenterX, points3D[k + 1].Y, points3D[k + 1].Z + sliceCenterZ, 0, 0, 0, c);
                    vertices[j++] = new PositionNormalColored(points3D[k + 1].X + sliceCenterX, points3D[k + 1].Y, points3D[k + 1].Z + sliceCenterZ, 0, 0, 0, c);
                    vertices[j++] = new PositionNormalColored(points3D2[k].X + sliceCenterX, points3D2[k].Y, points3D2[k].Z + sliceCenterZ, 0, 0, 0, c);
                    vertices[j++] = new PositionNormalColored(points3D2[k + 1].X + sliceCenterX, points3D2[k + 1].Y, points3D2[k + 1].Z + sliceCenterZ, 0, 0, 0, c);
					k++;
				}

                // After the first loop, k equals roundCount. This quad spans the straight outer
                // wall between the two arcs.
                vertices[j++] = new PositionNormalColored(points3D[k].X + sliceCenterX, points3D[k].Y, points3D[k].Z + sliceCenterZ, 0, 0, 0, c);
                vertices[j++] = new PositionNormalColored(points3D2[k].X + sliceCenterX, points3D2[k].Y, points3D2[k].Z + sliceCenterZ, 0, 0, 0, c);
                vertices[j++] = new PositionNormalColored(points3D[k + 1].X + sliceCenterX, points3D[k + 1].Y, points3D[k + 1].Z + sliceCenterZ, 0, 0, 0, c);
                vertices[j++] = new PositionNormalColored(points3D[k + 1].X + sliceCenterX, points3D[k + 1].Y, points3D[k + 1].Z + sliceCenterZ, 0, 0, 0, c);
                vertices[j++] = new PositionNormalColored(points3D2[k].X + sliceCenterX, points3D2[k].Y, points3D2[k].Z + sliceCenterZ, 0, 0, 0, c);
                vertices[j++] = new PositionNormalColored(points3D2[k + 1].X + sliceCenterX, points3D2[k + 1].Y, points3D2[k + 1].Z + sliceCenterZ, 0, 0, 0, c);

				// k is pre-incremented so the strips walk the bottom arc, from index roundCount +
				// 1 up to its last point.
				for (int i = 0; i < roundCount; i++)
				{
					k++;
                    vertices[j++] = new PositionNormalColored(points3D[k].X + sliceCenterX, points3D[k].Y, points3D[k].Z + sliceCenterZ, 0, 0, 0, c);
                    vertices[j++] = new PositionNormalColored(points3D2[k].X + sliceCenterX, points3D2[k].Y, points3D2[k].Z + sliceCenterZ, 0, 0, 0, c);
                    vertices[j++] = new PositionNormalColored(points3D[k + 1].X + sliceCenterX, points3D[k + 1].Y, points3D[k + 1].Z + sliceCenterZ, 0, 0, 0, c);
                    vertices[j++] = new PositionNormalColored(points3D[k + 1].X + sliceCenterX, points3D[k + 1].Y, points3D[k + 1].Z + sliceCenterZ, 0, 0, 0, c);
                    vertices[j++] = new PositionNormalColored(points3D2[k].X + sliceCenterX, points3D2[k].Y, points3D2[k].Z + sliceCenterZ, 0, 0, 0, c);
                    vertices[j++] = new PositionNormalColored(points3D2[k + 1].X + sliceCenterX, points3D2[k + 1].Y, points3D2[k + 1].Z + sliceCenterZ, 0, 0, 0, c);
				}


				// This makes k equal rp - 1, the last bottom-arc point, which is used for the
				// bottom-face wedge.
				k++;

                // The bottom-face wedge closes the sector against the axis.
                vertices[j++] = new PositionNormalColored(secCenter2.X + sliceCenterX, secCenter2.Y, secCenter2.Z + sliceCenterZ, 0, 0, 0, c);
                vertices[j++] = new PositionNormalColored(points3D[k].X + sliceCenterX, points3D[k].Y, points3D[k].Z + sliceCenterZ, 0, 0, 0, c);
                vertices[j++] = new PositionNormalColored(points3D2[k].X + sliceCenterX, points3D2[k].Y, points3D2[k].Z + sliceCenterZ, 0, 0, 0, c);



				// The far edge becomes the next sector's near edge, so neighbouring sectors share
				// exact vertex positions.
				points3D = points3D2;
				angle += sectorAngle;
			}

			//Closing surface
			k = 0;

			// The end cap repeats the start cap's layout on the final profile with the end-angle
			// hubs. The order within each triangle is swapped (k + 1 before k), which reverses the
			// winding.
			for (int i = 0; i < roundCount; i++)
			{
                vertices[j++] = new PositionNormalColored(updatedSourcePoints2[0].X + sliceCenterX, updatedSourcePoints2[0].Y, updatedSourcePoints2[0].Z + sliceCenterZ, 0, 0, 0, c);
                vertices[j++] = new PositionNormalColored(points3D[k + 1].X + sliceCenterX, points3D[k + 1].Y, points3D[k + 1].Z + sliceCenterZ, 0, 0, 0, c);
                vertices[j++] = new PositionNormalColored(points3D[k].X + sliceCenterX, points3D[k].Y, points3D[k].Z + sliceCenterZ, 0, 0, 0, c);
				k++;
			}

			k++;

			for (int i = 0; i < roundCount; i++)
			{
                vertices[j++] = new PositionNormalColored(updatedSourcePoints2[1].X + sliceCenterX, updatedSourcePoints2[1].Y, updatedSourcePoints2[1].Z + sliceCenterZ, 0, 0, 0, c);
                vertices[j++] = new PositionNormalColored(points3D[k + 1].X + sliceCenterX, points3D[k + 1].Y, points3D[k + 1].Z + sliceCenterZ, 0, 0, 0, c);
                vertices[j++] = new PositionNormalColored(points3D[k].X + sliceCenterX, points3D[k].Y, points3D[k].Z + sliceCenterZ, 0, 0, 0, c);
				k++;
			}

            // These are the outer and inner rectangles of the end cap, again with vertex order
            // reversed relative to the start cap.
            vertices[j++] = new PositionNormalColored(updatedSourcePoints2[0].X + sliceCenterX, updatedSourcePoints2[0].Y, updatedSourcePoints2[0].Z + sliceCenterZ, 0, 0, 0, c);
            vertices[j++] = new PositionNormalColored(updatedSourcePoints2[1].X + sliceCenterX, updatedSourcePoints2[1].Y, updatedSourcePoints2[1].Z + sliceCenterZ, 0, 0, 0, c);
            vertices[j++] = new PositionNormalColored(points3D[roundCount].X + sliceCenterX, points3D[roundCount].Y, points3D[roundCount].Z + sliceCenterZ, 0, 0, 0, c);
            vertices[j++] = new PositionNormalColored(updatedSourcePoints2[1].X + sliceCenterX, updatedSourcePoints2[1].Y, updatedSourcePoints2[1].Z + sliceCenterZ, 0, 0, 0, c);
            vertices[j++] = new PositionNormalColored(points3D[roundCount + 1].X + sliceCenterX, points3D[roundCount + 1].Y, points3D[roundCount + 1].Z + sliceCenterZ, 0, 0, 0, c);
            vertices[j++] = new PositionNormalColored(points3D[roundCount].X + sliceCenterX, points3D[roundCount].Y, points3D[roundCount].Z + sliceCenterZ, 0, 0, 0, c);
            vertices[j++] = new PositionNormalColored(secCenter2.X + sliceCenterX, secCenter2.Y, secCenter2.Z + sliceCenterZ, 0, 0, 0, c);
            vertices[j++] = new PositionNormalColored(points3D[0].X + sliceCenterX, points3D[0].Y, points3D[0].Z + sliceCenterZ, 0, 0, 0, c);
            vertices[j++] = new PositionNormalColored(secCenter1.X + sliceCenterX, secCenter1.Y, secCenter1.Z + sliceCenterZ, 0, 0, 0, c);
            vertices[j++] = new PositionNormalColored(secCenter2.X + sliceCenterX, secCenter2.Y, secCenter2.Z + sliceCenterZ, 0, 0, 0, c);
            vertices[j++] = new PositionNormalColored(points3D[rp - 1].X + sliceCenterX, points3D[rp - 1].Y, points3D[rp - 1].Z + sliceCenterZ, 0, 0, 0, c);
            vertices[j++] = new PositionNormalColored(points3D[0].X + sliceCenterX, points3D[0].Y, points3D[0].Z + sliceCenterZ, 0, 0, 0, c);


            // Normals are left at zero above. The finished array is stored and then given to
            // CalculateNormalsForNonIndexedTriangleList with the true flag before the data is
            // returned.
            DrawData3DDirectX sliceData = new DrawData3DDirectX(this);
            sliceData.Type = DrawDataType3D.TriangleListPrimitives;
            sliceData.PrimitiveVerticesWithNormals = vertices;
            CalculateNormalsForNonIndexedTriangleList(sliceData.PrimitiveVerticesWithNormals, true);
            return sliceData;
        }
	}
}
