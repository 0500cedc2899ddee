using System;
using System.Collections.Generic;
using System.Diagnostics;
using ElvaRo.RenderingDefinitions;
using SharpDX;
using SharpDX.Mathematics.Interop;
using ElvaRo.Licensing;
namespace ElvaRo.RenderingEngine
{
	/// <summary>
	/// Rendering engine for LanneRen.
	/// </summary>
	internal abstract partial class RenderingEngineBase : IRenderingEngine, IDisposable
	{
		#region Static helper methods

		/// <summary>
		/// Creates the sector coordinates and visibility of the active sideband cursor.
		/// </summary>
		/// <param name="width">shape width in pixels</param>
		/// <param name="height">shape height in pixels</param>
		/// <param name="angle">rotation angle</param>
		/// <param name="aSectorVectors">coordinates of the sectors</param>
		/// <param name="isVisible">visibility of the sectors</param>
		public static void CreateActiveSidebandCursorCommon(float width, float height, float angle, out Vector2[] aSectorVectors, out bool[] isVisible)
		{
			aSectorVectors = new Vector2[4 * 10];
			isVisible = new bool[4 * 10];
			// Both extents become the larger one, so the ring is not stretched into an ellipse.
			width = height = Math.Max(width, height); //ring must be set inside a square
			// The Z scale of 0 flattens the shape. Unit-square coordinates map to half the extent,
			// so 1.0 reaches the shape edge.
			Matrix scale = Matrix.Scaling(width / 2f, height / 2f, 0); //Inside a [-1, 1] square
			// The angle is in degrees and is negated, so a positive angle rotates clockwise in
			// Y-down screen space.
			Matrix rotate = Matrix.RotationZ(-(angle * (float)Math.PI / 180f));

			// Outer triangles
			SetCoordinatesAndVisibility(aSectorVectors, isVisible, 0, 0.0f, -0.8f, 0.4f, -0.4f, true);
			// Each call fills two consecutive entries, forming one sector from its start to its
			// end point. Sectors marked false are kept in the array for their geometry but flagged
			// as invisible.
			SetCoordinatesAndVisibility(aSectorVectors, isVisible, 2, 0.4f, -0.4f, 0.65f, -0.65f, false);
			SetCoordinatesAndVisibility(aSectorVectors, isVisible, 4, 0.65f, -0.65f, 1.0f, -1.0f, true);
			SetCoordinatesAndVisibility(aSectorVectors, isVisible, 6, 1.0f, -1.0f, 0.4f, -0.4f, false);
			SetCoordinatesAndVisibility(aSectorVectors, isVisible, 8, 0.4f, -0.4f, 0.8f, 0.0f, true);
			SetCoordinatesAndVisibility(aSectorVectors, isVisible, 10, 0.8f, 0.0f, 0.4f, 0.4f, true);
			SetCoordinatesAndVisibility(aSectorVectors, isVisible, 12, 0.4f, 0.4f, 0.65f, 0.65f, false);
			SetCoordinatesAndVisibility(aSectorVectors, isVisible, 14, 0.65f, 0.65f, 1.0f, 1.0f, true);
			SetCoordinatesAndVisibility(aSectorVectors, isVisible, 16, 1.0f, 1.0f, 0.4f, 0.4f, false);
			SetCoordinatesAndVisibility(aSectorVectors, isVisible, 18, 0.4f, 0.4f, 0.0f, 0.8f, true);
			SetCoordinatesAndVisibility(aSectorVectors, isVisible, 20, 0.0f, 0.8f, -0.4f, 0.4f, true);
			SetCoordinatesAndVisibility(aSectorVectors, isVisible, 22, -0.4f, 0.4f, -0.65f, 0.65f, false);
			SetCoordinatesAndVisibility(aSectorVectors, isVisible, 24, -0.65f, 0.65f, -1.0f, 1.0f, true);
			SetCoordinatesAndVisibility(aSectorVectors, isVisible, 26, -1.0f, 1.0f, -0.4f, 0.4f, false);
			SetCoordinatesAndVisibility(aSectorVectors, isVisible, 28, -0.4f, 0.4f, -0.8f, 0.0f, true);
			SetCoordinatesAndVisibility(aSectorVectors, isVisible, 30, -0.8f, 0.0f, -0.4f, -0.4f, true);
			SetCoordinatesAndVisibility(aSectorVectors, isVisible, 32, -0.4f, -0.4f, -0.65f, -0.65f, false);
			SetCoordinatesAndVisibility(aSectorVectors, isVisible, 34, -0.65f, -0.65f, -1.0f, -1.0f, true);
			SetCoordinatesAndVisibility(aSectorVectors, isVisible, 36, -1.0f, -1.0f, -0.4f, -0.4f, false);
			SetCoordinatesAndVisibility(aSectorVectors, isVisible, 38, -0.4f, -0.4f, 0.0f, -0.8f, true);

			// The scale is applied before the rotation, so the rotation acts on the sized shape
			// about the origin.
			for (int i = 0; i < 40; i++)
				aSectorVectors[i] = Vector2.TransformCoordinate(aSectorVectors[i], scale * rotate);
		}

		/// <summary>
		/// Calculates active sideband cursor points
		/// </summary>
		public static IList<Vector2> ConvertSectorInformationForLine(Vector2[] aSectorVectors)
		{
			var results = new List<Vector2>();

			for (int i = 0; i < aSectorVectors.Length; i++)
			{
				results.Add(aSectorVectors[i]);

				// The last point pairs back to the first, which closes the outline. An input of n
				// points gives 2n line-list vertices.
				var next = i + 1;
				if (next == aSectorVectors.Length)
					next = 0;

				results.Add(aSectorVectors[next]);
			}
			return results;
		}

		/// <summary>
		/// Creates vertex points for pattern line in 3D.
		/// </summary>
		protected  Vector3ColorInt[] CreatePatterned3DHairLine(Vector3[] points, uint[] index, bool separateLines, LinePattern linePattern, int patternScale, int color)
		{
			List<Vector3ColorInt> vlMeshes = null;
			float segmentLength = 0;
			int segmentIndex = 0;
			bool slotDrawn = true;

			if (index == null)
			{
				int iPointsLength = points.Length;
				// The capacity is only an estimate; the list grows if needed.
				vlMeshes = new List<Vector3ColorInt>(iPointsLength * patternScale * 4);
				if (separateLines)
				{
					for (int i = 0; i < iPointsLength / 2; i++)
					{
						Vector3 p1 = points[i * 2];
						Vector3 p2 = points[i * 2 + 1];
						Vector3ColorInt[] lines = CalculateLineSegments3D(p1, p2, linePattern, patternScale, color, color, ref segmentLength, ref segmentIndex, ref slotDrawn);
						vlMeshes.AddRange(lines);
						// Separate lines each start a fresh pattern on a drawn slot, so the dash
						// phase does not carry over from the previous pair.
						segmentLength = 0;
						segmentIndex = 0;
						slotDrawn = true;
					}
				}
				else
				{
					// A strip keeps segmentLength, segmentIndex and slotDrawn across consecutive
					// segments, so the pattern flows continuously through the vertices. An odd
					// trailing point in the separate-lines case is ignored.
					for (int i = 0; i < iPointsLength - 1; i++) // Solid line to each vertexpoint
					{
						Vector3 p1 = points[i];
						Vector3 p2 = points[i + 1];
						Vector3ColorInt[] lines = CalculateLineSegments3D(p1, p2, linePattern, patternScale, color, color, ref segmentLength, ref segmentIndex, ref slotDrawn);
						vlMeshes.AddRange(lines);
					}
				}
			}
			else
			{
				int iIndexLength = index.Length;
				vlMeshes = new List<Vector3ColorInt>(iIndexLength * patternScale * 4);
				if (separateLines)
				{
					for (int i = 0; i < iIndexLength / 2; i++)
					{
						var j1 = index[i * 2];
						var j2 = index[i * 2 + 1];
						Vector3 p1 = points[j1];
						Vector3 p2 = points[j2];

						Vector3ColorInt[] lines = CalculateLineSegments3D(p1, p2, linePattern, patternScale, color, color, ref segmentLength, ref segmentIndex, ref slotDrawn);
						vlMeshes.AddRange(lines);
						segmentLength = 0;
						segmentIndex = 0;
						slotDrawn = true;
					}
				}
				else
				{
					for (int i = 0; i < iIndexLength - 1; i++)
					{
						var j1 = index[i];
						var j2 = index[i + 1];
						Vector3 p1 = points[j1];
						Vector3 p2 = points[j2];

						Vector3ColorInt[] lines = CalculateLineSegments3D(p1, p2, linePattern, patternScale, color, color, ref segmentLength, ref segmentIndex, ref slotDrawn);
						vlMeshes.AddRange(lines);
					}
				}
			}

			return vlMeshes.ToArray();
		}

		protected  Vector3ColorInt[] CreatePatterned3DHairLine(Vector3[] points, uint[] index, bool separateLines, LinePattern linePattern, int patternScale, int [] color)
		{
			List<Vector3ColorInt> vlMeshes = null;
			float segmentLength = 0;
			int segmentIndex = 0;
			bool slotDrawn = true;

			if (index == null)
			{
				int iPointsLength = points.Length;
				vlMeshes = new List<Vector3ColorInt>(iPointsLength * patternScale * 4);
				if (separateLines)
				{
					for (int i = 0; i < iPointsLength / 2; i++)
					{
						Vector3 p1 = points[i * 2];
						Vector3 p2 = points[i * 2 + 1];
						// Per-vertex colours are indexed by point position, so color must have at
						// least as many entries as the points or indices being used.
						Vector3ColorInt[] lines = CalculateLineSegments3D(p1, p2, linePattern, patternScale, color[i * 2], color[i * 2 + 1], ref segmentLength, ref segmentIndex, ref slotDrawn);
						vlMeshes.AddRange(lines);
						segmentLength = 0;
						segmentIndex = 0;
						slotDrawn = true;
					}
				}
				else
				{
					for (int i = 0; i < iPointsLength - 1; i++) // Solid line to each vertexpoint
					{
						Vector3 p1 = points[i];
						Vector3 p2 = points[i + 1];
						Vector3ColorInt[] lines = CalculateLineSegments3D(p1, p2, linePattern, patternScale, color[i], color[i + 1], ref segmentLength, ref segmentIndex, ref slotDrawn);
						vlMeshes.AddRange(lines);
					}
				}
			}
			else
			{
				int iIndexLength = index.Length;
				vlMeshes = new List<Vector3ColorInt>(iIndexLength * patternScale * 4);
				if (separateLines)
				{
					for (int i = 0; i < iIndexLength / 2; i++)
					{
						var j1 = index[i * 2];
						var j2 = index[i * 2 + 1];
						Vector3 p1 = points[j1];
						Vector3 p2 = points[j2];

						// In the indexed case, colours follow the index position and not the point
						// index, so color must be as long as index.
						Vector3ColorInt[] lines = CalculateLineSegments3D(p1, p2, linePattern, patternScale, color[i * 2], color[i * 2 + 1], ref segmentLength, ref segmentIndex, ref slotDrawn);
						vlMeshes.AddRange(lines);
						segmentLength = 0;
						segmentIndex = 0;
						slotDrawn = true;
					}
				}
				else
				{
					for (int i = 0; i < iIndexLength - 1; i++)
					{
						var j1 = index[i];
						var j2 = index[i + 1];
						Vector3 p1 = points[j1];
						Vector3 p2 = points[j2];

						Vector3ColorInt[] lines = CalculateLineSegments3D(p1, p2, linePattern, patternScale, color[i], color[i + 1], ref segmentLength, ref segmentIndex, ref slotDrawn);
						vlMeshes.AddRange(lines);
					}
				}
			}

			return vlMeshes.ToArray();
		}

		/// <summary>
		/// The int holds colour as ARGB, with blue in the low byte and alpha in the high byte.
		/// </summary>
		protected static RawColor4 RawColor4FromInt(int color)
		{
			var col = new RawColor4();
			col.B = (color & 0xff) / 255f;
			col.G = ((color >> 8) & 0xff) / 255f;
			col.R = ((color >> 16) & 0xff) / 255f;
			col.A = ((color >> 24) & 0xff) / 255f;
			return col;
		}
		internal static int RawColor4ToInt(RawColor4 color)
		{
			int intColor = 0x0;
			// Channels outside 0 to 1 are wrapped by the mask and not clamped, and the cast
			// truncates. For example, 0.999 times 255 gives 254.
			intColor += (int)(color.B * 255f) & 0xff;
			intColor += ((int)(color.G * 255f) & 0xff) << 8;
			intColor += ((int)(color.R * 255f) & 0xff) << 16;
			intColor += ((int)(color.A * 255f) & 0xff) << 24;
			return intColor;
		}

		protected int ColorLerp(int color1, int color2, float p)
		{
			var col1 = RawColor4FromInt(color1);
			var col2 = RawColor4FromInt(color2);
			var result = new RawColor4();
			// p between 0 and 1 blends from color1 to color2. Values outside that range
			// extrapolate, and then the channels wrap in RawColor4ToInt.
			result.R = col1.R + (col2.R - col1.R) * p;
			result.G = col1.G + (col2.G - col1.G) * p;
			result.B = col1.B + (col2.B - col1.B) * p;
			result.A = col1.A + (col2.A - col1.A) * p;
			return RawColor4ToInt(result);
		}
		protected float ValueLerp(float value1, float value2, float p)
		{
			return value1 + (value2 - value1) * p;
		}

		/// <summary>
		/// Creates pattern line segments.
		/// </summary>
		/// <param name="p1">First point of the line segment</param>
		/// <param name="p2">Second point of the line segment</param>
		/// <param name="linePattern">Line pattern.</param>
		/// <param name="patternScale">Pattern scale of the line.</param>
		/// <param name="color1">Color of the first vertex.</param>
		/// <param name="color2">Color of the second vertex.</param>
		/// <param name="segmentLength">Remaining segment pattern length from the previous line segment.</param>
		/// <param name="segmentIndex">Segment pattern index from the previous line segment.</param>
		/// <param name="slotDrawn">Is pattern slot line drawn.</param>
		/// <returns>Array of vertices for pattern line.</returns>
		protected Vector3ColorInt[] CalculateLineSegments3D(Vector3 p1, Vector3 p2, LinePattern linePattern, int patternScale, int color1, int color2, ref float segmentLength, ref int segmentIndex, ref bool slotDrawn)
		{
			List<Vector3ColorInt> vec = new List<Vector3ColorInt>();

			// patternScale 8 gives unit scale. For example, Dash with patternScale 8 is 16 drawn
			// and 16 gap, and with patternScale 4 it is 8 and 8.
			float scale = patternScale / 8f;
			float[] linePatternScale = null;
			if (linePattern == LinePattern.Dash)
			{
				linePatternScale = new float[] { scale * 16, scale * 16 };
			}
			else if (linePattern == LinePattern.DashDot)
			{
				linePatternScale = new float[] { scale * 12, scale * 10, scale * 2, scale * 10 };
			}
			else if (linePattern == LinePattern.Dot)
			{
				linePatternScale = new float[] { scale * 4, scale * 4 };
			}
			else if (linePattern == LinePattern.SmallDot)
			{
				linePatternScale = new float[] { scale, scale };
			}

			// Solid and any other unlisted pattern leave the table null, so an empty array is
			// returned.
			if (linePatternScale != null)
			{
				Vector3 lineVector = new Vector3(p2.X - p1.X, p2.Y - p1.Y, p2.Z - p1.Z);
				float totalLength = lineVector.Length(); 
				// A zero-length segment gives totalLength 0, and the while loop never runs, so no
				// vertices are produced and the carried state is left unchanged.
				lineVector.Normalize();

				float sLength = 0;

				Vector3 p = p1;
				var c1 = color1;
				var c2 = color2;
				// Each pass advances by one pattern slot, starting with the leftover of a slot
				// that ran past the end of the previous segment. Slots alternate between drawn and
				// gap, as tracked by slotDrawn.
				while (sLength < totalLength)
				{
					float length = 0;
					// A nonzero value carried in from the previous segment is consumed first, so
					// the dash phase runs on across joints between strip segments.
					if (segmentLength != 0) // Calculates the remaining line segment if the line pattern goes throug the end point(overlap)
					{
						length = segmentLength;
					}
					else
					{
						length = linePatternScale[segmentIndex];
					}

					sLength += length;

					Vector3 q;
					if (sLength < totalLength)
					{
						q.X = p.X + length * lineVector.X;
						q.Y = p.Y + length * lineVector.Y;
						q.Z = p.Z + length * lineVector.Z;
						// This is the length of the next slot. The next iteration reads it through
						// segmentLength, so after the first pass segmentLength is nonzero until
						// the last slot overruns the end.
						segmentLength = linePatternScale[(segmentIndex + 1) % linePatternScale.Length];

						// The colour at the slot end is lerped by the fraction of the whole
						// segment covered so far. For example, with totalLength 10 and sLength 4,
						// the fraction is 0.4.
						c2 = this.ColorLerp(color1, color2, sLength / totalLength);
					}
					else
					{
						q.X = p2.X;
						q.Y = p2.Y;
						q.Z = p2.Z;

						if (slotDrawn)
						{
							vec.Add(new Vector3ColorInt(p.X, p.Y, p.Z, c1));
							// The end vertex takes color2 unchanged, so adjacent segments meet
							// with the same colour at their shared point.
							vec.Add(new Vector3ColorInt(q.X, q.Y, q.Z, color2));
						}
						// This is the amount by which the last slot overran p2, carried into the
						// next segment. When sLength lands exactly on totalLength it is zero, and
						// the next segment starts from linePatternScale[segmentIndex].
						segmentLength = sLength - totalLength;
						break;
					}

					if (slotDrawn)
					{
						vec.Add(new Vector3ColorInt(p.X, p.Y, p.Z, c1));
						vec.Add(new Vector3ColorInt(q.X, q.Y, q.Z, c2));
					}

					p = q;
					slotDrawn = !slotDrawn;
					segmentIndex++;
					if (linePatternScale.Length <= segmentIndex)
					{
						segmentIndex = 0;
					}
					c1 = c2;
				}
			}
			return vec.ToArray();
		}
		/// <summary>
		/// Creates pattern line segments.
		/// </summary>
		/// <param name="p1">First point of the line segment</param>
		/// <param name="p2">Second point of the line segment</param>
		/// <param name="linePattern">Line pattern.</param>
		/// <param name="patternScale">Pattern scale of the line.</param>
		/// <param name="value1">Value of the first vertex.</param>
		/// <param name="value2">Value of the second vertex.</param>
		/// <param name="segmentLength">Remaining segment pattern length from the previous line segment.</param>
		/// <param name="segmentIndex">Segment pattern index from the previous line segment.</param>
		/// <param name="slotDrawn">Is pattern slot line drawn.</param>
		/// <returns>Array of vertices for pattern line.</returns>
		protected Vector3Value[] CalculateLineSegments3D(Vector3 p1, Vector3 p2, LinePattern linePattern, int patternScale, float value1, float value2, ref float segmentLength, ref int segmentIndex, ref bool slotDrawn)
		{
			List<Vector3Value> vec = new List<Vector3Value>();

			float scale = patternScale / 8f;
			float[] linePatternScale = null;
			if (linePattern == LinePattern.Dash)
			{
				linePatternScale = new float[] { scale * 16, scale * 16 };
			}
			else if (linePattern == LinePattern.DashDot)
			{
				linePatternScale = new float[] { scale * 12, scale * 10, scale * 2, scale * 10 };
			}
			else if (linePattern == LinePattern.Dot)
			{
				linePatternScale = new float[] { scale * 4, scale * 4 };
			}
			else if (linePattern == LinePattern.SmallDot)
			{
				linePatternScale = new float[] { scale, scale };
			}

			if (linePatternScale != null)
			{
				Vector3 lineVector = new Vector3(p2.X - p1.X, p2.Y - p1.Y, p2.Z - p1.Z);
				float totalLength = lineVector.Length(); 
				lineVector.Normalize();

				float sLength = 0;

				Vector3 p = p1;
				var c1 = value1;
				var c2 = value2;
				while (sLength < totalLength)
				{
					float length = 0;
					if (segmentLength != 0) // Calculates the remaining line segment if the line pattern goes throug the end point(overlap)
					{
						length = segmentLength;
					}
					else
					{
						length = linePatternScale[segmentIndex];
					}

					sLength += length;

					Vector3 q;
					if (sLength < totalLength)
					{
						q.X = p.X + length * lineVector.X;
						q.Y = p.Y + length * lineVector.Y;
						q.Z = p.Z + length * lineVector.Z;
						// This mirrors the colour overload. The slot after segmentIndex becomes
						// the pending length that the next iteration reads.
						segmentLength = linePatternScale[(segmentIndex + 1) % linePatternScale.Length];

						// The value is interpolated linearly by the fraction of the segment
						// covered so far.
						c2 = this.ValueLerp(value1, value2, sLength / totalLength);
					}
					else
					{
						q.X = p2.X;
						q.Y = p2.Y;
						q.Z = p2.Z;

						if (slotDrawn)
						{
							vec.Add(new Vector3Value(p.X, p.Y, p.Z, c1));
							vec.Add(new Vector3Value(q.X, q.Y, q.Z, value2));
						}
						// The overrun past p2 is kept so that the pattern phase continues into the
						// next segment.
						segmentLength = sLength - totalLength;
						break;
					}

					if (slotDrawn)
					{
						vec.Add(new Vector3Value(p.X, p.Y, p.Z, c1));
						vec.Add(new Vector3Value(q.X, q.Y, q.Z, c2));
					}

					p = q;
					slotDrawn = !slotDrawn;
					segmentIndex++;
					if (linePatternScale.Length <= segmentIndex)
					{
						segmentIndex = 0;
					}
					c1 = c2;
				}
			}
			return vec.ToArray();
		}

		/// <summary>
		/// Updates texture coordinates to a picture rotated by 90 degrees.
		/// </summary>
		protected void Apply90CWTransformationToTextureCoordinates(
			ref float xMin,
			ref float xMax,
			ref float yMin,
			ref float yMax,
			bool xAxisReversed,
			bool yAxisReversed,
			float fU, float fV, float u0, float v0,
			float fLeft, float fRight, float fTop, float fBottom,
			out float fTLu, out float fTLv, out float fTRu, out float fTRv,
			out float fBLu, out float fBLv, out float fBRu, out float fBRv
			)
		{
			// U runs along the picture's vertical axis and V along its horizontal one, which
			// rotates the image 90 degrees clockwise on the quad.
			fTLu = fU; fTLv = v0;
			fTRu = fU; fTRv = fV;
			fBLu = u0; fBLv = v0;
			fBRu = u0; fBRv = fV;
			yMin = fTop; yMax = fBottom;
			xMin = fLeft; xMax = fRight;
			// Axis y inverted(uses image file coordinates).
			if (yAxisReversed)
				Tools.Swap<float>(ref yMin, ref yMax);
			if (xAxisReversed)
				Tools.Swap<float>(ref xMin, ref xMax);
		}

		/// <summary>
		/// Gets transformed vertex coordinates from the dx mesh
		/// </summary>
		/// <param name="mesh">mesh</param>
		/// <param name="wMatrix">transformation matrix</param>
		/// <param name="aX">x values</param>
		/// <param name="aY">y values</param>
		/// <param name="aZ">z values</param>
		public static void GetEngineMeshPoints(EngineMesh mesh, Matrix wMatrix, out float[] aX, out float[] aY, out float[] aZ)
		{
			var length = mesh.ObjectFileData.Vertices.Length;
			aX = new float[length];
			aY = new float[length];
			aZ = new float[length];

			for (int c = 0; c < mesh.ObjectFileData.Vertices.Length; c++)
			{
				// Vector3.Transform returns a Vector4 with W set to 1 under the transform. Only X,
				// Y and Z are kept, with no divide by W.
				RawVector4 vecRaw = (RawVector4)Vector3.Transform(
					new Vector3(mesh.ObjectFileData.Vertices[c].X, mesh.ObjectFileData.Vertices[c].Y, mesh.ObjectFileData.Vertices[c].Z), wMatrix);
				aX[c] = vecRaw.X;
				aY[c] = vecRaw.Y;
				aZ[c] = vecRaw.Z;
			}
		}

		/// <summary>
		/// Deep copies the EngineMesh list
		/// </summary>
		/// <param name="mesh">mesh</param>
		/// <returns>requested mesh object.</returns>
		public static object CopyMesh(object mesh)
		{
			// The input must be an EngineMesh. Anything else makes origMesh null, and the Copy
			// call throws.
			EngineMesh origMesh = mesh as EngineMesh;
			EngineMesh currMesh = origMesh.Copy();
			EngineMesh meshClone = currMesh;

			// Each node in the Next chain is copied, so the clone chain has the same length and
			// order as the original.
			while (origMesh != null)
			{
				origMesh = origMesh.Next;
				if (origMesh != null)
				{
					currMesh.Next = origMesh.Copy();
					currMesh = currMesh.Next;
				}
			}
			return meshClone;
		}

		/// <summary>
		/// Calculates left and right corner points for a line
		/// </summary>
		/// <param name="angleA">Angle of line segment between two points</param>
		/// <param name="lineWPer2">Line width per 2</param>
		/// <param name="A1">Start point of the line</param>
		/// <param name="A2">End point of the line</param>
		/// <param name="A1L">Output value</param>
		/// <param name="A1R">Output value</param>
		/// <param name="A2L">Output value</param>
		/// <param name="A2R">Output value</param>
		static public void CalculateLineCornerPoints(float angleA, float lineWPer2, PointFloat A1, PointFloat A2, out PointFloat A1L, out PointFloat A1R, out PointFloat A2L, out PointFloat A2R)
		{
			//Special case, when line is perfectly vertical (collinear AY1, AXY1, AY2, AXY2).
			if (angleA == cfPI_Per2 || angleA == -cfPI_Per2)
			{
				float fMinX, fMaxX;

				if (A1.Y > A2.Y)
				{
					fMinX = A2.Y;
					fMaxX = A1.Y + 1f;
				}
				else
				{
					fMinX = A1.Y;
					fMaxX = A2.Y + 1f;
				}

				// When the two Y values are equal, this widens the span by one pixel. Because of
				// the +1 above, the condition holds only if the addition is lost to float
				// rounding.
				if (fMinX == fMaxX)
					--fMinX;

				float fVal;
				A2L.X = fVal = A1.X + lineWPer2;
				A1L.X = fVal;

				A2R.X = fVal = A1.X - lineWPer2;
				A1R.X = fVal;

				A1R.Y = fVal = fMinX;
				A1L.Y = fVal;

				A2R.Y = fVal = fMaxX;
				A2L.Y = fVal;
			}
			//Special case, when line is perfectly horizontal(collinear AY1, AX1, AY2, AX2).
			else if (angleA == 0 || angleA == (float)Math.PI)
			{
				float fMinX, fMaxX;

				if (A1.X < A2.X)
				{
					fMinX = A1.X;
					fMaxX = A2.X + 1f;
				}
				else
				{
					fMinX = A2.X;
					fMaxX = A1.X + 1f;
				}

				float fVal;
				A1R.X = fVal = fMinX;
				A1L.X = fVal;

				A2R.X = fVal = fMaxX;
				A2L.X = fVal;

				A2L.Y = fVal = A1.Y - lineWPer2;
				A1L.Y = fVal;

				A2R.Y = fVal = A1.Y + lineWPer2;
				A1R.Y = fVal;
			}
			else
			{
				// Sine and cosine of the line angle
				float fXl = lineWPer2 * (float)Math.Sin(angleA);
				// The Y offset is the negated cosine. Together with the X offset, it is
				// perpendicular to the line direction at half the line width.
				float fYl = -lineWPer2 * (float)Math.Cos(angleA);

				A1L.X = A1.X + fXl;
				A1L.Y = A1.Y + fYl;
				A2L.X = A2.X + fXl;
				A2L.Y = A2.Y + fYl;
				A1R.X = A1.X - fXl;
				A1R.Y = A1.Y - fYl;
				A2R.X = A2.X - fXl;
				A2R.Y = A2.Y - fYl;
			}

		}

		#endregion

		#region DynamicProperties

		/// <summary>
		/// Disposing state.
		/// </summary>
		public bool IsDisposing
		{
			get { return m_bDisposing; }
		}

		/// <summary>
		/// Is mode headless.
		/// </summary>
		public bool HeadlessMode
		{
			get
			{
				return m_bHeadless;
			}
			set
			{
				m_bUSetHeadlessness = value;

				DetermineEnvironment();
			}
		}

		/// <summary>
		/// Is running as a service.
		/// </summary>
		public bool ServiceMode
		{
			get
			{
				return m_bInServiceMode;
			}
		}

		private void DetermineEnvironment()
		{
			// Find whether we're running on a service (no DX support).
			//NOTE: It would be better to check Windows station name, but the information isn't exposed in .Net.
			using (Process thisProcess = Process.GetCurrentProcess())
			{
				// Session 0 is the non-interactive services session on Windows.
				m_bInServiceMode = (thisProcess.SessionId == 0);
			}
			
			// Selects which mode to run in.
			bool t = m_bHeadless;
			// The engine is headless if any one source asks for it: the environment flag, service
			// mode, or the user setting.
			m_bHeadless = m_bInHeadlessMode || m_bInServiceMode || m_bUSetHeadlessness;

			// Call only when needed.
			if (t != m_bHeadless)
			{
				HeadlesStateChanged();
			}
		}

		/// <summary>
		/// FPS of the previous screen refresh, probably most usable in freerun mode.
		/// </summary>
		public virtual double FPS { get { return -1; } }

		/// <summary>
		/// Transforms the draw data with the given matrix.
		/// </summary>
		protected virtual void TransformDrawData3D(DrawData drawData, ref Matrix transformMatrix)
		{
		}

		/// <summary>
		/// Creates the 3D point shape and applies its size and rotation.
		/// </summary>
		protected void CreateAndRotate3DPoint(ref PointShapeData psd, ref DrawData ddShapeInstanceObj)
		{
			Matrix scale = Matrix.Identity;
			switch (psd.Shape3D)
			{
				case PointShape3D.Box:
					ddShapeInstanceObj = CreateBox(1f, 1f, 1f);
					// Box and Ellipsoid map width, height and depth onto X, Y and Z. Cylinder and
					// Cone swap depth onto Y and height onto Z, because their unit mesh has its
					// length along Z.
					scale = Matrix.Scaling(psd.Size3D.Width, psd.Size3D.Height, psd.Size3D.Depth);
					break;

				case PointShape3D.Cylinder:
					ddShapeInstanceObj = CreateCylinder(0.5f, 0.5f, 1f, psd.DetailLevel, 1);
					scale = Matrix.Scaling(psd.Size3D.Width, psd.Size3D.Depth, psd.Size3D.Height);
					break;

				case PointShape3D.Cone:
					ddShapeInstanceObj = CreateCylinder(0f, 0.5f, 1f, psd.DetailLevel, 1);
					scale = Matrix.Scaling(psd.Size3D.Width, psd.Size3D.Depth, psd.Size3D.Height);
					break;

				case PointShape3D.Sphere:
					ddShapeInstanceObj = CreateSphere(0.5f, psd.DetailLevel, psd.DetailLevel);
					// Sphere and Torus use only the width and are scaled uniformly.
					scale = Matrix.Scaling(psd.Size3D.Width, psd.Size3D.Width, psd.Size3D.Width);
					break;

				case PointShape3D.Torus:
					ddShapeInstanceObj = CreateTorus(0.25f, 0.5f, psd.DetailLevel, psd.DetailLevel);
					scale = Matrix.Scaling(psd.Size3D.Width, psd.Size3D.Width, psd.Size3D.Width);
					break;

				case PointShape3D.Ellipsoid:
					ddShapeInstanceObj = CreateSphere(0.5f, psd.DetailLevel, psd.DetailLevel);
					scale = Matrix.Scaling(psd.Size3D.Width, psd.Size3D.Height, psd.Size3D.Depth);
					// If the shape is not listed, ddShapeInstanceObj keeps its incoming value and
					// the scale stays at identity.
					break;
			}

			// The scale comes first and the rotations follow in X, Y, Z order (row-vector
			// convention), with angles given in degrees.
			Matrix transform = scale
				* Matrix.RotationX((float)(Math.PI * psd.RotateX / 180.0))
				* Matrix.RotationY((float)(Math.PI * psd.RotateY / 180.0))
				* Matrix.RotationZ((float)(Math.PI * psd.RotateZ / 180.0));
			TransformDrawData3D(ddShapeInstanceObj, ref transform);
		}

		#endregion

		#region Implement IRenderingEngine

		/// <summary>
		/// Check if the intersection point of the ray and the triangle is nearest the camera
		/// </summary>
		/// <param name="mesh">mesh</param>
		/// <param name="pickRay">pickRay</param>
		/// <param name="distance">distance</param>
		/// <param name="mouseOverMesh">mouseOverMesh</param>
		/// <param name="uIndexOffset">offset</param>
		/// <param name="vec1">vec1</param>
		/// <param name="vec2">vec2</param>
		/// <param name="vec3">vec3</param>
		/// <returns>intersection point</returns>
		public static Vector3 CheckIntersectionPoint(EngineMesh mesh, ref Ray pickRay, ref float distance, ref EngineMesh mouseOverMesh, uint uIndexOffset, ref Vector3 vec1, ref Vector3 vec2, ref Vector3 vec3)
		{
			Vector3 intersectionPoint;
			// The distance passed in must hold the closest hit so far, starting large. Only nearer
			// hits replace the stored mesh and triangle.
			if (pickRay.Intersects(ref vec1, ref vec2, ref vec3, out intersectionPoint))
			{
				float pointDistance = Vector3.Distance(pickRay.Position, intersectionPoint);
				if (pointDistance < distance)
				{
					distance = pointDistance;
					mouseOverMesh = mesh;
					mouseOverMesh.IntersectionPoint = intersectionPoint;
					mouseOverMesh.NearestTriangleCoordinates[0] = vec1;
					mouseOverMesh.NearestTriangleCoordinates[1] = vec2;
					mouseOverMesh.NearestTriangleCoordinates[2] = vec3;
					mouseOverMesh.NearestTriangleCoordinateIndex = 0;
					float distanceAC, distanceBC, distanceCC;
					distanceAC = Vector3.DistanceSquared(intersectionPoint, vec1);
					distanceBC = Vector3.DistanceSquared(intersectionPoint, vec2);
					// The comparison uses squared distances, which keeps the order while avoiding
					// square roots. On ties, the lower index wins.
					if (distanceBC < distanceAC)
					{
						distanceAC = distanceBC;
						mouseOverMesh.NearestTriangleCoordinateIndex = 1;
					}
					distanceCC = Vector3.DistanceSquared(intersectionPoint, vec3);
					if (distanceCC < distanceAC)
					{
						distanceAC = distanceCC;
						mouseOverMesh.NearestTriangleCoordinateIndex = 2;
					}
				}
			}
			// When there is no hit, the value returned is whatever Intersects wrote, so callers
			// must rely on the distance or mesh change instead.
			return intersectionPoint;
		}

		#endregion

		#region scope

		public virtual bool IsQLAASupported
		{
			get { return false; }
		}

		/// <summary>
		/// Triangulates a circle into a triangle list from the center point and the edge points.
		/// </summary>
		public static void TriangulateCircleList<T>(PointFloat centerPoint, TextureUVBase texture, bool antialiasing, float width, float height, float borderWidth, float angle, Vector2[] aEdge, ref T[] aPrimitiveVertices, int color1, int color2, GradientFillPoint gradientFill) where T : RenderingEngineBase.IXYColorContainer
		{
			int edgeCount = aEdge.Length;
			int centerColor = color1;
			int edgeColor = color2;
			// A solid fill uses color1 everywhere. Otherwise colour blends from the centre's
			// color1 to the edge's color2.
			if (gradientFill == GradientFillPoint.Solid)
			{
				edgeColor = centerColor;
			}

			int vertexIndex = 0;
			// Each edge point gives one triangle: the centre, that edge point, and the next one,
			// wrapping to the first. aPrimitiveVertices must hold at least 3 times the edge count.
			for (int i = 0; i < edgeCount; i++)
			{
				aPrimitiveVertices[vertexIndex].X = centerPoint.X;
				aPrimitiveVertices[vertexIndex].Y = centerPoint.Y;
				aPrimitiveVertices[vertexIndex].Color = centerColor;
				vertexIndex++;

				aPrimitiveVertices[vertexIndex].X = centerPoint.X + aEdge[i].X;
				aPrimitiveVertices[vertexIndex].Y = centerPoint.Y + aEdge[i].Y;
				aPrimitiveVertices[vertexIndex].Color = edgeColor;
				vertexIndex++;

				int next = i + 1;
				if (i == edgeCount - 1)
					next = 0;

				aPrimitiveVertices[vertexIndex].X = centerPoint.X + aEdge[next].X;
				aPrimitiveVertices[vertexIndex].Y = centerPoint.Y + aEdge[next].Y;
				aPrimitiveVertices[vertexIndex].Color = edgeColor;
				vertexIndex++;
			}
		}

		public virtual bool QLAA
		{
			get { return false; }
			set { }
		}

		public virtual void UpdateColumnDrawData(ref DrawData ddRef, DrawColumnData[] aPoints, int startColumnIndex, int endColumnIndex, bool refreshAll)
		{ }

		public virtual void UpdateColorOffsetAndFactorConstantBuffers(ColorRD[] colors, float[][] aaOffsetsAndFactor)
		{ }

		public virtual void SetupFloatArrayDrawDataRenderState()
		{ }

		public virtual void UpdateMultiSeriesDrawData(ref DrawData dd, double[][,] aaData, float[][][] aaaBlockData, double[][][,] aaaBlockDataDouble, MultiSeriesCommonProperties properties)
		{ }

		public virtual void RenderMultiSeriesDrawData(DrawData dd, MultiSeriesCommonProperties properties, int seriesIndex)
		{ }

		public virtual void PrepareRenderRectangles()
		{ }

		public virtual void RenderRectangles(List<double[,]> rectangles, List<ColorRD> colors, List<double[]> factorCoeff, List<RectType[]> rectTypes, List<RectangleRD> listClipRects, List<DrawData> listClipAreas, ColorRD stencilClearColor, DrawData ddFill, ref DrawData drawData, int seriesIndex)
		{ }

		protected static void UpdateTextureCoordinatesForFit(float fW, float fH,
			ref float fUTL, ref float fVTL, ref float fUBR, ref float fVBR,
			float fImageWidth, float fImageHeight
			)
		{
			float fAspectRatio = fImageWidth / fImageHeight;
			float fAspectRatioShape = fW / fH;

			// When the image is narrower than the shape, V is cropped equally at top and bottom.
			// For example, with an image ratio of 1, a 200 by 100 shape gives fH1 200 and V from
			// 0.25 to 0.75.
			if (fAspectRatio < fAspectRatioShape)
			{
				float fH1 = fW / fAspectRatio;

				float fV = (fH1 - fH) / fH1 / 2;

				fVTL = fV;
				fVBR = 1 - fV;
			}
			else
			{
				// When the image is wider or equal, U is cropped instead. For example, with an
				// image ratio of 2 and a 100 by 100 shape, fW1 is 200 and U runs from 0.25 to
				// 0.75.
				float fW1 = fH * fAspectRatio;

				float fU = (fW1 - fW) / fW1 / 2;

				fUTL = fU;
				fUBR = 1 - fU;
			}
		}

		#endregion

		#region Height Map Additions

		/// <summary>
		/// In place sort.
		/// </summary>
		public virtual void Order3DTriangles(DrawData dd, Vector3 cameraLocation)
		{
		}

		/// <summary>
		/// Parameter are ignored on some APIs.
		/// </summary>
		public virtual void PrepareRenderWithBlendOIT(RectangleRD rect, bool enableOIT)
		{
		}
		public virtual void RenderWithBlendOIT(RectangleRD rect)
		{
		}
		public virtual void RestoreFromBlendOITRendering()
		{
		}

		public virtual LineDrawDataType GetDDType(DrawData dd)
		{
			return LineDrawDataType.Undefined;
		}

		/// <summary>
		/// Updates only a partial segment
		/// </summary>
		/// <param name="dd">draw data</param>
		/// <param name="data">data</param>
		/// <param name="angleStart">x start index</param>
		/// <param name="amplitudeStart">y start index</param>
		/// <param name="angleCount">x count</param>
		/// <param name="amplitudeCount">y count</param>
		public virtual void UpdateIntensityPolarPartialDrawData(ref DrawData dd, double[,] data, uint angleStart, uint amplitudeStart, uint angleCount, uint amplitudeCount)
		{
		}

		/// <summary>
		/// Usually used to reset(rework whole) buffer, it can also be used with no data te clear all the buffer.
		/// </summary>
		public virtual void UpdateIntensityPolarDrawData(ref DrawData dd, double[,] data)
		{
		}

		public virtual void RenderIntensityPolarDrawData(ref DrawData drawData, PointFloat center, float startAngle, float angleInc, float minAmplitude, float amplitudeInc)
		{
		}

		#endregion

		#region Line Drawing Additions

		/// <summary>
		/// With or without LINE_PATTERN constraint
		/// </summary>
		internal void UpdateWidthAndLinePatternFromDDType(LineDrawDataType ddtype, ref float width, ref LinePattern linePattern)
		{
			switch (ddtype)
			{
				case LineDrawDataType.Undefined:
					//NOOP
					break;

				case LineDrawDataType.LineList:
				case LineDrawDataType.LineStrip:
					width = 1;
					linePattern = LinePattern.Solid;
					break;

				case LineDrawDataType.HairLineList:
				case LineDrawDataType.HairLineStrip:
					// Hairline widths are raised to at least 2, and larger widths are kept.
					if (width < 2)
						width = 2;
					break;
			}
		}

		/// <summary>
		/// Gets the line draw data type for the given line settings.
		/// </summary>
		internal LineDrawDataType GetLineDDType(float lineWidth, LinePattern linePattern, bool separateLines)
		{
			// Only an exactly 1-wide solid line can use native line primitives. Any other width or
			// pattern falls back to a triangle list.
			if (lineWidth == 1 && linePattern == LinePattern.Solid)
			{
				if (!separateLines)
				{
					return LineDrawDataType.LineStrip;
				}
				else
				{
					return LineDrawDataType.LineList;
				}
			}
			else
			{
				return LineDrawDataType.TriangleList;
			}
		}

		#endregion
	}
}
