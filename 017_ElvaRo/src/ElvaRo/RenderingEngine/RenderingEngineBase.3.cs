/*
 * Turns chart markers into flat triangle vertex lists and supplies the geometry and color helpers
 * the rendering engine uses around them. The flag builder (mttuv) and the plus-shape builder
 * (mtqhl) each lay out corner points around a local origin and rotate them about it by an angle in
 * degrees. They then add the caller's position and write three vertices per triangle, each with an
 * int color, into an array sized up front. mtqhi instead fills a render-data object with a rotated
 * four-triangle template and hands the per-point work to a parallel loop that shares that object.
 * The other statics compute rotated bounding boxes, thin out near-duplicate points, rasterize
 * points into a boolean mask, test points against triangles, find the polar angle between two
 * points and blend ARGB colors, while several public virtual members just forward to them so
 * derived engines can replace them.
 */
#pragma warning disable CS0108 // Member hides inherited member; missing new keyword
#pragma warning disable SA1120 // CommentsMustContainText

using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Threading.Tasks;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine.InformationClasses;
using SharpDX;
using SharpDX.Mathematics.Interop;
using ElvaRo.RenderingDefinitions.ChartDefinitions;
using ElvaRo.RenderingDefinitions.ChartPropertiesAndEnumerations;

namespace ElvaRo.RenderingEngine
{
	/// <summary>
	/// Rendering engine for LanneRen.
	/// </summary>
	internal abstract partial class RenderingEngineBase
		: IRenderingEngine, IDisposable
	{
		/// <summary>
		/// Handles the rendering.
		/// </summary>
		public abstract void mttde(jjksk chartData);
		/// <summary>
		/// Entry point for callers holding an untyped object: a non-null object that is not a jjksk
		/// is ignored, while null is passed on as a null chartData to the abstract overload, so
		/// implementations can receive null.
		/// </summary>
		public void mttde(object obj)
		{

			jjksk chartData = obj as jjksk;
			if (chartData == null && obj != null)
				return;

			this.mttde(chartData);
		}

		/// <summary>
		/// Renders the flag shape
		/// </summary>
		public static jjknv[] mttuv(
			PointFloat position, jjkmt shape, float width, float height, float shadowSize, float angle,
			jjkls flagColor, jjkls poleColor, jjkls symbolColor, jjkls shadowColor, float poleWidth)
		{
			// How many triangles will be rendered
			int numberOfTriangles = 4;
			// These record which optional parts were built, so the rotation and output stages
			// touch only arrays that exist; the shadow and symbol arrays stay null otherwise.
			bool shadowFlag = false;
			bool symbolFlag = false;

			// The pole takes poleWidth out of the total width and the flag covers half the height;
			// for width 10, height 20 and poleWidth 2 the flag is 8 by 10.
			float flagWidth = width - poleWidth;
			float flagHeight = height / 2;

			// Pole
			SharpDX.Vector2[] pointsOfPole = new SharpDX.Vector2[4];
			// The pole spans y from -height to 0 and x from -poleWidth/2 to poleWidth/2, so the
			// local origin, later moved to position, is the middle of its y = 0 end.
			pointsOfPole[0] = new SharpDX.Vector2(-poleWidth / 2, -height);
			pointsOfPole[1] = new SharpDX.Vector2(poleWidth / 2, -height);
			pointsOfPole[2] = new SharpDX.Vector2(poleWidth / 2, 0);
			pointsOfPole[3] = new SharpDX.Vector2(-poleWidth / 2, 0);

			// Flag, attached to the end of the pole
			SharpDX.Vector2[] pointsOfFlag = new SharpDX.Vector2[4];
			// The flag starts at the pole's corner at y = -height and reaches flagWidth in +X and
			// flagHeight toward y = 0; with the numbers above it spans x 1..9 and y -20..-10.
			pointsOfFlag[0] = pointsOfPole[1];
			pointsOfFlag[1] = new SharpDX.Vector2(pointsOfFlag[0].X + flagWidth, pointsOfFlag[0].Y);
			pointsOfFlag[2] = new SharpDX.Vector2(pointsOfFlag[1].X, pointsOfFlag[0].Y + flagHeight);
			pointsOfFlag[3] = new SharpDX.Vector2(pointsOfFlag[0].X, pointsOfFlag[0].Y + flagHeight);

			SharpDX.Vector2[] shadowPoints = null;
			SharpDX.Vector2 gapPoint = new SharpDX.Vector2(0, 0);
			SharpDX.Vector2[] pointsOfSymbol = null;

			if (shadowSize > 0)
			{
				// The shadow adds 14 triangles, matching the 42 vertices listed in shadowTriangles
				// below, seven rows of two triangles each.
				numberOfTriangles += 14;
				shadowFlag = true;

				// Shadow around the pole (0-3) and the flag (4-6)
				shadowPoints = new SharpDX.Vector2[7];
				// Shadow corners are the pole and flag corners pushed outward by shadowSize;
				// points 4 to 6 outline the flag's far edge and lower edge, ending at the pole
				// shadow's X.
				shadowPoints[0] = new SharpDX.Vector2(pointsOfPole[0].X - shadowSize, pointsOfPole[0].Y - shadowSize);
				shadowPoints[1] = new SharpDX.Vector2(pointsOfPole[1].X + shadowSize, pointsOfPole[1].Y - shadowSize);
				shadowPoints[2] = new SharpDX.Vector2(pointsOfPole[2].X + shadowSize, pointsOfPole[2].Y + shadowSize);
				shadowPoints[3] = new SharpDX.Vector2(pointsOfPole[3].X - shadowSize, pointsOfPole[3].Y + shadowSize);
				shadowPoints[4] = new SharpDX.Vector2(pointsOfFlag[1].X + shadowSize, pointsOfFlag[1].Y - shadowSize);
				shadowPoints[5] = new SharpDX.Vector2(shadowPoints[4].X, pointsOfFlag[2].Y + shadowSize);
				shadowPoints[6] = new SharpDX.Vector2(shadowPoints[1].X, shadowPoints[5].Y);

				// Flag starts after the shadow of the pole
				pointsOfFlag[0].X += shadowSize;
				pointsOfFlag[3].X += shadowSize;

				// gapPoint is the pole's right edge at the height of the flag's lower edge, the
				// fourth corner of that strip.
				gapPoint = new SharpDX.Vector2(pointsOfPole[2].X, pointsOfFlag[3].Y);
			}

			// The symbol is built only for shape mtsjo and a flag of positive size; its six points
			// form two triangles.
			if (shape == jjkmt.mtsjo && flagWidth > 0 && flagHeight > 0)
			{
				numberOfTriangles += 2;
				symbolFlag = true;

				float symbolUnits = 18;
				float flagUnits = 28;
				// The symbol takes 18 of 28 units of flag height, clamped to the flag width; for
				// flagHeight 14 that is 9, giving scale 0.5 for the unit coordinates below.
				float ratio = symbolUnits / flagUnits;
				float symbolSize = flagHeight * ratio;
				if (symbolSize > flagWidth)
					symbolSize = flagWidth;

				// Centre of the visible flag, taken after any shadow shift of its inner edge.
				SharpDX.Vector2 center = new SharpDX.Vector2(
					(pointsOfFlag[0].X + pointsOfFlag[1].X) / 2,
					(pointsOfFlag[0].Y + pointsOfFlag[3].Y) / 2);
				float scale = symbolSize / symbolUnits;

				pointsOfSymbol = new SharpDX.Vector2[]
				{
					new SharpDX.Vector2(-0.25f * scale, 1f * scale) + center,
					new SharpDX.Vector2(-8f * scale, 3f * scale) + center,
					new SharpDX.Vector2(2f * scale, -11f * scale) + center,
					new SharpDX.Vector2(0.25f * scale, -1f * scale) + center,
					new SharpDX.Vector2(8f * scale, -3f * scale) + center,
					new SharpDX.Vector2(-2f * scale, 11f * scale) + center
				};
			}

			// Rotate the whole object
			Matrix rotationMatrix = Matrix.RotationZ(-angle * (float)Math.PI / 180f);
			// Rotation is about the local origin, the foot of the pole, and is skipped entirely
			// for angle 0; the angle is in degrees and is negated before use.
			if (angle != 0)
			{
				for (int i = 0; i < pointsOfPole.Length; i++)
					pointsOfPole[i] = SharpDX.Vector2.TransformCoordinate(pointsOfPole[i], rotationMatrix);

				for (int i = 0; i < pointsOfFlag.Length; i++)
					pointsOfFlag[i] = SharpDX.Vector2.TransformCoordinate(pointsOfFlag[i], rotationMatrix);

				if (shadowFlag)
				{
					for (int i = 0; i < shadowPoints.Length; i++)
						shadowPoints[i] = SharpDX.Vector2.TransformCoordinate(shadowPoints[i], rotationMatrix);

					gapPoint = SharpDX.Vector2.TransformCoordinate(gapPoint, rotationMatrix);
				}

				if (symbolFlag)
				{
					for (int i = 0; i < pointsOfSymbol.Length; i++)
						pointsOfSymbol[i] = SharpDX.Vector2.TransformCoordinate(pointsOfSymbol[i], rotationMatrix);
				}
			}

			// Create the render engine array
			jjknv[] array = new jjknv[numberOfTriangles * 3];

			// Used to keep track in array index
			int arrayIndex = 0;

			// Vertices are written in a fixed order, shadow, flag, pole and then symbol, each with
			// position added and its own color cast to int.
			if (shadowFlag)
			{
				SharpDX.Vector2[] shadowTriangles = new SharpDX.Vector2[]
				{
					shadowPoints[0], shadowPoints[4], pointsOfFlag[1], shadowPoints[0], pointsOfFlag[1], pointsOfPole[0],
					shadowPoints[4], shadowPoints[5], pointsOfFlag[1], pointsOfFlag[1], shadowPoints[5], pointsOfFlag[2],
					pointsOfFlag[2], shadowPoints[5], shadowPoints[6], gapPoint, pointsOfFlag[2], shadowPoints[6],
					shadowPoints[6], shadowPoints[2], pointsOfPole[2], gapPoint, shadowPoints[6], pointsOfPole[2],
					pointsOfPole[2], shadowPoints[2], shadowPoints[3], pointsOfPole[3], pointsOfPole[2], shadowPoints[3],
					shadowPoints[0], pointsOfPole[3], shadowPoints[3], shadowPoints[0], pointsOfPole[0], pointsOfPole[3],
					pointsOfPole[1], pointsOfFlag[0], pointsOfFlag[3], pointsOfPole[1], pointsOfFlag[3], gapPoint
				};

				for (int i = 0; i < shadowTriangles.Length; i++)
				{
					// The three assigned fields hold the vertex X, Y and int color, as in every
					// output loop below.
					array[arrayIndex].mtpzo = position.X + shadowTriangles[i].X;
					array[arrayIndex].mtpzp = position.Y + shadowTriangles[i].Y;
					array[arrayIndex].mtpzj = (int)shadowColor;
					arrayIndex++;
				}
			}

			// Flag
			SharpDX.Vector2[] flagTriangles = new SharpDX.Vector2[]
			{
				pointsOfFlag[0], pointsOfFlag[1], pointsOfFlag[2], pointsOfFlag[2], pointsOfFlag[3], pointsOfFlag[0]
			};
			for (int i = 0; i < flagTriangles.Length; i++)
			{
				array[arrayIndex].mtpzo = position.X + flagTriangles[i].X;
				array[arrayIndex].mtpzp = position.Y + flagTriangles[i].Y;
				array[arrayIndex].mtpzj = (int)flagColor;
				arrayIndex++;
			}

			// Pole
			SharpDX.Vector2[] poleTriangles = new SharpDX.Vector2[]
			{
				pointsOfPole[0], pointsOfPole[1], pointsOfPole[2], pointsOfPole[2], pointsOfPole[3], pointsOfPole[0]
			};
			for (int i = 0; i < poleTriangles.Length; i++)
			{
				array[arrayIndex].mtpzo = position.X + poleTriangles[i].X;
				array[arrayIndex].mtpzp = position.Y + poleTriangles[i].Y;
				array[arrayIndex].mtpzj = (int)poleColor;
				arrayIndex++;
			}

			// Symbol
			if (symbolFlag)
			{
				for (int i = 0; i < pointsOfSymbol.Length; i++)
				{
					array[arrayIndex].mtpzo = position.X + pointsOfSymbol[i].X;
					array[arrayIndex].mtpzp = position.Y + pointsOfSymbol[i].Y;
					array[arrayIndex].mtpzj = (int)symbolColor;
					arrayIndex++;
				}
			}

			// arrayIndex ends exactly at numberOfTriangles * 3, so every slot is filled: 12
			// vertices plain, 54 with shadow, 18 with symbol, 60 with both.
			return array;
		}

		/// <summary>
		/// Virtual hook over CreatePointMask so a derived engine can supply its own mask.
		/// </summary>
		public virtual bool[] muefh(PointFloat[] points, int pointSize, RectangleRD boundary)
		{
			return CreatePointMask(points, pointSize, boundary);
		}

		/// <summary>
		/// Fills a matrix that represents given boundary area. The mask matrix is in the size of the boundary.
		/// </summary>
		/// <param name="points">Points array to be checked.</param>
		/// <param name="pointSize">Size of the rendering point. Not used.</param>
		/// <param name="boundary">Boundary to be checked.</param>
		/// <returns></returns>
		private static bool[] CreatePointMask(PointFloat[] points, int pointSize, RectangleRD boundary)
		{
			// Null input gives null, while an empty array still gives a full all-false mask of
			// width * height cells.
			if (points == null)
				return null;

			// Bounds are truncated to int; right and bottom are exclusive.
			int width = (int)boundary.Width;
			int height = (int)boundary.Height;
			int left = (int)boundary.Left;
			int top = (int)boundary.Top;
			int right = left + width;
			int bottom = top + height;
			int index;

			// Row-major mask: one bool per integer cell, row y - top and column x - left.
			bool[] mask = new bool[width * height];
			{
				int count = points.Length;
				int x, y;
				for(int i=0; i<count; i++)
				{
					// Coordinates truncate toward zero, so -0.5 lands in cell 0. Example: boundary
					// left 10, top 5, width 4, height 3 and point (12.7, 6.2) give x 12, y 6 and
					// index 4*1 + 2 = 6; points outside are skipped and duplicates just set the
					// same cell again.
					x = (int)points[i].X;
					y = (int)points[i].Y;
					if(left <= x && x < right && top <= y && y < bottom)
					{
						index = width*(y-top) + (x-left);
						mask[index] = true;
					}
				}
			}

			return mask;
		}

		public static void mttux(float width, float height, float angle, out float maxX, out float minX, out float maxY, out float minY)
		{
			// Unlike the other builders, angle here is in radians and is used without negation.
			Matrix rotation = Matrix.RotationZ(angle);

			// Defines...
			int count = 4; 

			// Points in "matrix coordinates"
			Vector2[] p = new Vector2[count];
			p[0].X = -width/2;	p[0].Y = -height/2;	// Bottom Left
			p[1].X = width/2;	p[1].Y = -height/2;	// Bottom Right
			p[2].X = width/2;	p[2].Y = height/2;	// Top Right
			p[3].X = -width/2;	p[3].Y = height/2;	// Top Left

			// Transform into world coordinates
			for(int i=0; i<count; i++)
				p[i] = SharpDX.Vector2.TransformCoordinate(p[i], rotation);

			// Actual bounds
			maxX = float.MinValue;
			minX = float.MaxValue;
			maxY = float.MinValue;
			minY = float.MaxValue;
			// Extents of the rotated corners; because the rectangle is centred on the origin, minX
			// equals -maxX and minY equals -maxY up to rounding, and a 2 by 2 square at pi/4
			// reaches about ±1.414.
			for(int i=0; i<count; i++)
			{
				if(p[i].X > maxX) maxX = p[i].X;
				if(p[i].X < minX) minX = p[i].X;
				if(p[i].Y > maxY) maxY = p[i].Y;
				if(p[i].Y < minY) minY = p[i].Y;
			}
		}

		public virtual RectangleRD muefg(SizeFloat size, double rotation, PointFloat pivot, PointFloat position)
		{
			return mttuy(size, rotation, pivot, position);
		}
		/// <summary>
		/// Places the box relative to a pivot given as fractions of the size, so pivot (0, 0) makes
		/// the first corner the rotation centre and (0.5, 0.5) the middle, rotates it by -rotation
		/// degrees, moves the pivot to position and returns the axis-aligned box around the four
		/// rotated corners.
		/// </summary>
		public static RectangleRD mttuy(SizeFloat size, double rotation, PointFloat pivot, PointFloat position)
		{
			// Conversions
			float w = size.Width;
			float h = size.Height;
			float angle = -(float)(Math.PI/180.0 * rotation);

			// Defines
			Vector2 offset = new Vector2(position.X, position.Y);
			int num = 4;

			// Define box with center in the pivot
			Vector2[] v = new Vector2[num];
			v[0].X = -pivot.X * w;	    v[0].Y = -pivot.Y * h;
			v[1].X = (1 - pivot.X) * w;	v[1].Y = -pivot.Y * h;
			v[2].X = (1 - pivot.X) * w;	v[2].Y = (1 - pivot.Y) * h;
			v[3].X = -pivot.X * w;	    v[3].Y = (1 - pivot.Y) * h;

			// Rotate and transform points
			Matrix3x2 m = Matrix3x2.Rotation(angle) * Matrix3x2.Translation(offset.X, offset.Y);
			Vector2[] v2 = new Vector2[num];
			for(int i=0; i<num; i++)
				Matrix3x2.TransformPoint(ref m, ref v[i], out v2[i]);

			// Find max and min values
			float x_min = float.MaxValue;
			float x_max = float.MinValue;
			float y_min = float.MaxValue;
			float y_max = float.MinValue;
			for(int i=0; i<num; i++)
			{
				if(v2[i].X < x_min) x_min = v2[i].X;
				if(v2[i].X > x_max) x_max = v2[i].X;
				if(v2[i].Y < y_min) y_min = v2[i].Y;
				if(v2[i].Y > y_max) y_max = v2[i].Y;
			}

			// Return
			return new RectangleRD(x_min, y_min, x_max - x_min, y_max - y_min);
		}

		/// <summary>
		/// Takes out points that are close to earlier points
		/// in the short array to save calculations Does not affect much for large arrays
		/// If array is pre-partly ordered, this is likely to help. If random, no.
		/// </summary>
		/// <param name="points">The points.</param>
		/// <returns></returns>
		public virtual PointFloat[] muebg(PointFloat[] points)
		{
			return mttuz(points);
		}
		/// <summary>
		/// Each point is compared with the last kept point, not the previous input point, so a slow
		/// drift is kept once it has moved a full unit.
		/// </summary>
		public static PointFloat[] mttuz(PointFloat[] points)
		{
			if(points == null)
				return null;

			// Arrays of fewer than two points come back as the same instance; longer ones come
			// back as a new array.
			if(points.Length < 2)
				return points;

			int sourceArraySize = points.Length;
			PointFloat[] array = new PointFloat[sourceArraySize];
			PointFloat actualPoint = new PointFloat();
			float lowLimit = 1.0f;

			int i = 0;
			actualPoint = points[0];
			array[i++] = actualPoint;
			for(int j=1; j<sourceArraySize; j++)
			{
				// A point is kept when it is at least lowLimit away on X or on Y. Example: (0,0),
				// (0.5,0.5), (1,0.2), (1.5,0.3) keeps only (0,0) and (1,0.2).
				if (points[j].X <= actualPoint.X - lowLimit || points[j].X >= actualPoint.X + lowLimit
					|| points[j].Y <= actualPoint.Y - lowLimit || points[j].Y >= actualPoint.Y + lowLimit)
				{
					actualPoint = points[j];
					array[i++] = actualPoint;
				}
			}
			// The output is trimmed to the kept count only when something was dropped.
			if (i < sourceArraySize)
				Array.Resize(ref array, i);

			return array;
		}

		// Gets the render values for the PointFormat
		internal static jjkog mttva(float pointSize, jjkmw shape, int pointCount, jjkmx borderType, jjkna fillStyle)
		{
			// Both counts are 1 and 0 unless shape is mtsiy with a size other than 1.
			jjkog values = new jjkog();

			if(pointSize == 1.0 && shape == jjkmw.mtsiy)
			{
				values.mtsqg = 1;
				values.mtsqh = 0;
			}
			else if(shape == jjkmw.mtsiy)
			{
				values.mtsqg = 6;

				if(fillStyle == 0)
				{
					// The segment count grows with the square root of the size: pointSize 8 gives
					// 4 + 2*4 = 12 segments and 36 for mtsqh. A fillStyle other than 0 or mtskj
					// leaves mtsqh at its default.
					int segments = 4 + 2*(int)Math.Sqrt(2*pointSize);
					values.mtsqh = segments * 3;
				}
				else if(fillStyle == jjkna.mtskj)
					values.mtsqh = 3;
			}
			else
			{
				values.mtsqg = 1;
				values.mtsqh = 0;
			}

			return values;
		}

		public virtual void muefv(int index, Stream stream)
		{
			this.mttfk.mttqx(index).muecb(stream);
		}

		public virtual void muecu(ref jjksk chartData, PointFloat3DWithIndex[] points, object tag, ColorRD color, bool enabled, bool refresh)
		{
			jjksk.mttrk(ref chartData);
		}

		/// <summary>
		/// Renders the rectangles
		/// </summary>
		public static jjknv[] mtqhl(
			PointFloat position, float width, float height, float angle, float shadowWidth, jjkmt shape, jjkms borderType, 
			int colorCenter, int colorEdge, int colorBorder, int colorShadow, float thickness)
		{
			// Conversions
			float w = thickness / 2;
			// w is half the bar thickness, h half the height and t half the width, so the shape is
			// a plus sign with a vertical bar 2w wide reaching ±h and a horizontal bar reaching
			// ±t; width 10, height 8 and thickness 2 give w 1, h 4, t 5.
			float h = height / 2;
			float t = width / 2;
			int bdrAbs = colorCenter;
			int bdrSproc = colorEdge;

			// With borderType 0 the outline vertices take the centre color too, so the whole shape
			// gets one color instead of two.
			if (borderType == 0)
			{
				bdrSproc = bdrAbs;
			}

			bool shadowFlag = shadowWidth > 0;
			int shadowColor = colorShadow;
			float shadowSize = shadowWidth;

			// Init result
			jjknv[] array = null;

			// How many points in shape
			int numberOfShapePoints = 12;

			// Define points for the shape
			SharpDX.Vector2[] pointsOfShape = new SharpDX.Vector2[numberOfShapePoints];
			// The twelve outline points run around the plus sign in order, so each consecutive
			// pair plus the centre forms one triangle of a fan.
			pointsOfShape[0].X = -w;		pointsOfShape[0].Y = -w;		// Outer Bottom left
			pointsOfShape[1].X = -w;		pointsOfShape[1].Y = -h;		// Inner Bottom left
			pointsOfShape[2].X = w;		pointsOfShape[2].Y = -h;		// Inner Bottom right
			pointsOfShape[3].X = w;		pointsOfShape[3].Y = -w;		// Outer Bottom right
			pointsOfShape[4].X = t;		pointsOfShape[4].Y = -w;		// Outer Bottom right t
			pointsOfShape[5].X = t;		pointsOfShape[5].Y = w;		// Outer Top right t
			pointsOfShape[6].X = w;		pointsOfShape[6].Y = w;		// Outer Top right
			pointsOfShape[7].X = w;		pointsOfShape[7].Y = h;		// Inner Top right
			pointsOfShape[8].X = -w;	pointsOfShape[8].Y = h;		// Inner Top left
			pointsOfShape[9].X = -w;	pointsOfShape[9].Y = w;		// Outer Top left
			pointsOfShape[10].X = -t;	pointsOfShape[10].Y = w;		// Outer top left
			pointsOfShape[11].X = -t;	pointsOfShape[11].Y = -w;		// Outer bottom left

			// Matrix to rotate the object
			Matrix rotationMatrix = Matrix.RotationZ(-angle * (float)Math.PI / 180f);

			// Now, transform the shape points to match the rotation matrix
			for (int i = 0; i < numberOfShapePoints; i++)
			{
				// Points are rotated about the shape centre by the negated angle in degrees;
				// position is added only when vertices are written.
				pointsOfShape[i] = SharpDX.Vector2.TransformCoordinate(pointsOfShape[i], rotationMatrix);
			}

			SharpDX.Vector2[] shadowPointsOfShape = null;

			// How many vertices in shape
			int numberOfVerticesInShapeInner = numberOfShapePoints;
			int numberOfVerticesInShapeShade = 0;

			if (shadowFlag)
			{
				// The shadow outline repeats the same twelve points with every half-size grown by
				// shadowSize, so it surrounds the shape by that margin on all sides.
				float bigW = w+shadowSize;
				float bigT = t+shadowSize;
				float bigH = h+shadowSize;

				shadowPointsOfShape = new SharpDX.Vector2[numberOfShapePoints]; 
				shadowPointsOfShape[0].X = -bigW;	shadowPointsOfShape[0].Y = -bigW; // Outer Bottom left
				shadowPointsOfShape[1].X = -bigW;	shadowPointsOfShape[1].Y = -bigH;	// Inner Bottom left
				shadowPointsOfShape[2].X = bigW;	    shadowPointsOfShape[2].Y = -bigH;	// Inner Bottom right
				shadowPointsOfShape[3].X = bigW;	    shadowPointsOfShape[3].Y = -bigW;	// Outer Bottom right
				shadowPointsOfShape[4].X = bigT;	    shadowPointsOfShape[4].Y = -bigW;	// Outer Bottom right t
				shadowPointsOfShape[5].X = bigT;	    shadowPointsOfShape[5].Y = bigW;  // Outer Top right t
				shadowPointsOfShape[6].X = bigW;	    shadowPointsOfShape[6].Y = bigW;	// Outer Top right
				shadowPointsOfShape[7].X = bigW;	    shadowPointsOfShape[7].Y = bigH;	// Inner Top right
				shadowPointsOfShape[8].X = -bigW;	    shadowPointsOfShape[8].Y = bigH;	// Inner Top left
				shadowPointsOfShape[9].X = -bigW;	    shadowPointsOfShape[9].Y = bigW;  // Outer Top left
				shadowPointsOfShape[10].X = -bigT;  shadowPointsOfShape[10].Y = bigW; // Outer top left
				shadowPointsOfShape[11].X = -bigT;  shadowPointsOfShape[11].Y = -bigW; // Outer bottom left

				// Rotate the shadow points
				for (int i = 0; i < numberOfShapePoints; i++)
				{
					shadowPointsOfShape[i] = SharpDX.Vector2.TransformCoordinate(shadowPointsOfShape[i], rotationMatrix);
				}
				// The shadow ring is 12 quads of two triangles, 24 triangles; without shadow the
				// array holds 12 * 3 = 36 vertices, with it (12 + 24) * 3 = 108.
				numberOfVerticesInShapeShade = numberOfVerticesInShapeInner * 2;
			}

			// How many vertices will be drawn
			int numberOfBorders = numberOfShapePoints;

			// How many vertices will be rendered
			int numberOfVerticesToBeRendered = (numberOfBorders + numberOfVerticesInShapeShade) * 3;

			// Create the render engine array
			array = new jjknv[numberOfVerticesToBeRendered];

			// Used to keep track in array index
			int arrayIndex = 0;

			// The ring is written before the fan, each row of six vertices joining one outline
			// edge to the matching shadow edge with two triangles.
			if (shadowFlag)
			{
				// Shade and inner shape
				SharpDX.Vector2[] shade_and_inner = new SharpDX.Vector2[]
				{
					shadowPointsOfShape[1], shadowPointsOfShape[2], pointsOfShape[2], shadowPointsOfShape[1], pointsOfShape[2], pointsOfShape[1],
					shadowPointsOfShape[2], shadowPointsOfShape[3], pointsOfShape[2], pointsOfShape[2], shadowPointsOfShape[3], pointsOfShape[3],
					shadowPointsOfShape[3], shadowPointsOfShape[4], pointsOfShape[4], shadowPointsOfShape[3], pointsOfShape[4], pointsOfShape[3],
					shadowPointsOfShape[4], shadowPointsOfShape[5], pointsOfShape[4], pointsOfShape[4], shadowPointsOfShape[5], pointsOfShape[5],
					pointsOfShape[5], shadowPointsOfShape[5], shadowPointsOfShape[6], pointsOfShape[6], pointsOfShape[5], shadowPointsOfShape[6],
					shadowPointsOfShape[6], shadowPointsOfShape[7], pointsOfShape[7], pointsOfShape[6], shadowPointsOfShape[6], pointsOfShape[7],
					pointsOfShape[8], shadowPointsOfShape[7], shadowPointsOfShape[8], pointsOfShape[8], pointsOfShape[7], shadowPointsOfShape[7],
					shadowPointsOfShape[9], pointsOfShape[8], shadowPointsOfShape[8], pointsOfShape[9], pointsOfShape[8], shadowPointsOfShape[9],
					pointsOfShape[10], shadowPointsOfShape[9], shadowPointsOfShape[10], pointsOfShape[10], pointsOfShape[9], shadowPointsOfShape[9],
					shadowPointsOfShape[11], pointsOfShape[10], shadowPointsOfShape[10], shadowPointsOfShape[11], pointsOfShape[11], pointsOfShape[10],
					shadowPointsOfShape[11], shadowPointsOfShape[0], pointsOfShape[11], shadowPointsOfShape[0], pointsOfShape[0], pointsOfShape[11],
					shadowPointsOfShape[1], pointsOfShape[1], shadowPointsOfShape[0], pointsOfShape[1], pointsOfShape[0], shadowPointsOfShape[0]
				};

				// Create shade and inner shape
				int shadeAndInnerLength = shade_and_inner.Length;
				for (int i = 0; i < shadeAndInnerLength; i++)
				{
					array[arrayIndex].mtpzo = position.X + shade_and_inner[i].X;
					array[arrayIndex].mtpzp = position.Y + shade_and_inner[i].Y;
					array[arrayIndex].mtpzj = shadowColor;
					arrayIndex++;
				}
			}

			// Render all vertices as triangles
			for (int i = 0; i < numberOfBorders; i++)
			{
				// Center
				array[arrayIndex].mtpzo = position.X;
				array[arrayIndex].mtpzp = position.Y;
				array[arrayIndex].mtpzj = bdrAbs;
				arrayIndex++;

				// Inner
				array[arrayIndex].mtpzo = position.X + pointsOfShape[i].X;
				array[arrayIndex].mtpzp = position.Y + pointsOfShape[i].Y;
				array[arrayIndex].mtpzj = bdrSproc;
				arrayIndex++;

				// Next will be used as outer
				int next_i = i + 1;
				// The last triangle wraps back to point 0 to close the fan.
				if (i == numberOfShapePoints - 1)
					next_i = 0;

				// Outer
				array[arrayIndex].mtpzo = position.X + pointsOfShape[next_i].X;
				array[arrayIndex].mtpzp = position.Y + pointsOfShape[next_i].Y;
				array[arrayIndex].mtpzj = bdrSproc;
				arrayIndex++;
			}

			return array;
		}

		/// <summary>
		/// Renders the graph
		/// </summary>
		internal static jjknu[] mtqhi(
			PointFloat[] points, float width, float height, float angle, float shadowSize, jjkmt shape, 
			jjkms borderType, ColorRD centerColor, ColorRD edgeColor, ColorRD borderColor, ColorRD shadowColor)
		{
			//material
			xwbzd renderData = new xwbzd();

			// All output state lives in renderData, which the parallel loop below shares across
			// its iterations.
			renderData.mtqoc = points;
			renderData.mttzc = centerColor.Color; 
			renderData.mttzd = edgeColor.Color; 
			if(borderType == 0)					// BorderType.AxisValueBased
			{
				renderData.mttzd = renderData.mttzc;
			}
			renderData.mttzb = shadowColor.Color;
			// `Consts & Inits

			// `Common
			int pointCount = renderData.mtqoc.Length;

			// `General
			renderData.mtqog = 4;                       // x * 90 degrees
			// mtqog is the number of triangles in the template, each a further 90 degrees around,
			// and mtqoh the vertices per triangle.
			renderData.mtqoh = 3; //num tri vert

			// `Triangle fill
			renderData.mtqmd = null;

			// `Shadow
			float shadowRatio = shadowSize/height*2;//shadow size relative to object size

			//value for display borders
			renderData.mtqob = false;
			// Borders are built only when there is a shadow; shadowRatio, twice the shadow size
			// over the height, enlarges them, so shadowSize 2 and height 20 give 0.2, a 20 percent
			// larger outline.
			if(shadowSize > 0)
				renderData.mtqob = true;


			// `Create Basic shape
			SharpDX.Vector2[] p = new SharpDX.Vector2[renderData.mtqoh];
			// The template triangle has its apex at the origin and its base at y = -1 between x
			// -0.35 and 0.35, in units of half the width and half the height.
			p[0].X = 0;		p[0].Y = 0;
			p[1].X = -0.35f;	p[1].Y = -1;
			p[2].X = 0.35f;	p[2].Y = -1;


			// SharpDX multiplies row vectors, so this scales first and then rotates by the negated
			// angle in degrees.
			Matrix matrix = Matrix.Scaling(width / 2, height / 2, 0) * Matrix.RotationZ(-angle * (float)Math.PI / 180f);//Rotate the whole object

			renderData.mtqof = new SharpDX.Vector2[renderData.mtqog*renderData.mtqoh]; //Triangle fill
			float offsetRotation = (float)(Math.PI*2/renderData.mtqog);
			Matrix baseMatrix = Matrix.Identity;

			for(int i=0; i<renderData.mtqog; i++)
			{
				// Each copy is first turned by i * 90 degrees through baseMatrix and only then
				// scaled and rotated, so the four spokes are spaced in unit space before width and
				// height stretch them.
				renderData.mtqof[i*renderData.mtqoh ] = p[0];		
				renderData.mtqof[i*renderData.mtqoh + 1] = p[1]; 		
				renderData.mtqof[i*renderData.mtqoh + 2] = p[2]; 		        

				// Transform in render coordinates
				renderData.mtqof[i*renderData.mtqoh ] = SharpDX.Vector2.TransformCoordinate(renderData.mtqof[i*renderData.mtqoh ], baseMatrix * matrix);                      
				renderData.mtqof[i*renderData.mtqoh + 1] = SharpDX.Vector2.TransformCoordinate(renderData.mtqof[i*renderData.mtqoh + 1], baseMatrix * matrix);                  
				renderData.mtqof[i*renderData.mtqoh + 2] = SharpDX.Vector2.TransformCoordinate(renderData.mtqof[i*renderData.mtqoh + 2], baseMatrix * matrix);

				// baseMatrix is set for the next pass, so the first copy uses the identity.
				baseMatrix = Matrix.RotationZ((i+1) * offsetRotation); 
			}

			renderData.mtqod = null;

			//Border
			if(renderData.mtqob)
			{
				//shadow shape is a bit larger than the shape 
				//to avoid the shadow being on top of the shape
				Matrix sizeMatrix = Matrix.Scaling((width / 2) * (1 + shadowRatio), 
					(height / 2) * (1 + shadowRatio), 
					0);

				// Each side keeps only the two base corners of a template triangle, pushed out by
				// sizeMatrix before the same spoke rotation and overall transform.
				int borderPointCountPerSide = renderData.mtqoh - 1;

				//l4- sides
				renderData.mtqod = new SharpDX.Vector2[renderData.mtqog * borderPointCountPerSide];

				baseMatrix = Matrix.Identity;

				for(int i=0; i<renderData.mtqog; i++)
				{
					renderData.mtqod[i*borderPointCountPerSide] = p[1];
					renderData.mtqod[i*borderPointCountPerSide + 1] = p[2];

					// Transform in render coordinates;
					renderData.mtqod[i*borderPointCountPerSide] = SharpDX.Vector2.TransformCoordinate(renderData.mtqod[i*borderPointCountPerSide], baseMatrix * sizeMatrix * matrix);
					renderData.mtqod[i*borderPointCountPerSide + 1] = SharpDX.Vector2.TransformCoordinate(renderData.mtqod[i*borderPointCountPerSide + 1], baseMatrix * sizeMatrix * matrix);

					baseMatrix = Matrix.RotationZ((i + 1) * offsetRotation);
				}
			}

			// `Calc array size
			int num = pointCount * renderData.mtqog * 3;		//triangle fill count
			// Each point gets 12 fill vertices, plus 24 border vertices when borders are on, 36 in
			// all.
			if(renderData.mtqob)
				num += pointCount * renderData.mtqog * 2 * 3;		//borders
			renderData.mtqmd = new jjknu[num];
			// mtqoa holds that per-point vertex count; the guard keeps an empty point array from
			// dividing by zero and leaves a zero-length result.
			renderData.mtqoa = pointCount > 0 ? num / pointCount : 0;

			// Parallel loop
			Parallel.For(0, pointCount, jjkim.mtpwk, renderData.mtqok);

			// Return			
			return renderData.mtqmd;
		}

		/// <summary>
		/// The base version returns false with index -1; it is virtual so derived engines can
		/// override it.
		/// </summary>
		public virtual bool mueam(jjksk chartData, float x, float y, float z, out int index)
		{
			index = -1;
			return false;
		}

		public virtual float mttge(bool nearest, Vector3 origin, jjksk chartData, ref Ray ray, Vector3 direction, out Vector3 intersection, out float distance)
		{
			// The base version returns float.MaxValue as both result and distance, with a zero
			// intersection.
			intersection = new Vector3(); 
			distance = float.MaxValue;

			return float.MaxValue;
		}

		/// <summary>
		/// Is the point inside the given triangle
		/// </summary>
		public static bool mttve(Vector3 p1, Vector3 p2, Vector3 p3, Vector3 p0)
		{
			return mttvf(p1, p2, p3, p0);
		}

		public static bool mttvf(Vector3 p1, Vector3 p2, Vector3 p3, Vector3 p0)
		{
			// Barycentric test in the XY plane with Z ignored: alpha is twice the triangle's
			// signed area, beta and gamma are the weights of p1 and p2, and delta is that of p3.
			double alpha =
				((p2.Y - p3.Y) * (p1.X-p3.X) + (p3.X - p2.X) * (p1.Y - p3.Y));

			double beta =
				((p2.Y - p3.Y) * (p0.X - p3.X) + (p3.X - p2.X) * (p0.Y - p3.Y))
				/ alpha;

			double gamma =
				((p3.Y - p1.Y) * (p0.X - p3.X) + (p1.X - p3.X) * (p0.Y - p3.Y))
				/ alpha;

			double delta = 1.0 - beta - gamma;

			// The small negative epsilon lets points on an edge count as inside despite rounding.
			// Example: p1 (0,0), p2 (1,0), p3 (0,1), p0 (0.25,0.25) give alpha 1, beta 0.5, gamma
			// 0.25 and delta 0.25, so true.
			double epsilon = -0.000001;

			// For a degenerate triangle alpha is zero, the divisions give infinity or NaN, and
			// each such case fails a comparison, so the result is false.
			return (beta>epsilon && beta<=1 && gamma>epsilon && gamma<=1 && delta>epsilon && delta<=1);
		}

		private static double Atan(double value)
		{
			return Math.Atan(value);
		}

		// `Methods
		public static float mttvc(float x1, float y1, float x2, float y2)
		{
			// Get Polar bertweeen p1 and p2
			// Range -pi...pi
			float dx = x2 - x1;
			float dy = y2 - y1;

			// Axis-aligned cases are handled before dividing; identical points fall into the dx ==
			// 0 branch and return -cfPI_Per2.
			if(dx == 0)
			{
				// 90/-90 degrees
				if(y2 > y1)
					return cfPI_Per2;
				else
					return -cfPI_Per2;
			}
			else if(dy == 0)
			{
				// 180/0 degrees
				if(dx < 0)
					return (float)Math.PI;
				else
					return 0;
			}

			// Otherwise the arctangent of the slope is moved into the right quadrant; from (0,0)
			// to (-1,-1) both dx and dy are negative, giving -pi + atan(1) = -3pi/4.
			if(dy >= 0)
			{
				if(dx > 0)
					return (float)Atan(dy/dx);
				return (float)Math.PI + (float)Atan(dy/dx);
			}

			if(dx < 0)
				return -(float)Math.PI + (float)Atan(dy/dx);
			return (float)Atan(dy/dx);
		}

		// This works only from A to B and does not support backgradients. Rectangles could do that
		public static ColorRD mttvd(ColorRD colorFrom, ColorRD colorTo, double percent)
		{
			// percent runs from 0 to 100 and is clamped at both ends; in between each channel
			// moves linearly and truncates toward the start color, so R from 0 to 255 at 50 gives
			// 127.
			if(percent <= 0)
				return colorFrom;
			if(percent >= 100)
				return colorTo;

			// Conversions
			return new ColorRD(
				(byte)(colorFrom.A + (int)(percent*(colorTo.A - colorFrom.A)/100)),
				(byte)(colorFrom.R + (int)(percent*(colorTo.R - colorFrom.R)/100)),
				(byte)(colorFrom.G + (int)(percent*(colorTo.G - colorFrom.G)/100)),
				(byte)(colorFrom.B + (int)(percent*(colorTo.B - colorFrom.B)/100)));
		}

		public static int mttvd(int colorFrom, int colorTo, double percent)
		{
			if(percent <= 0)
				return colorFrom;
			if(percent >= 100)
				return colorTo;

			// Colors are packed as ARGB with alpha in the top byte; they are read as uint so alpha
			// comes out unsigned.
			float ratio = ((float)percent)/100;
			uint color1 = (uint)(colorFrom);
			uint color2 = (uint)(colorTo);

			// Conversions
			int aFrom = (int)((color1 & 0xff000000) >> 24);
			int rFrom = (int)(color1 & 0x00ff0000) >> 16;
			int gFrom = (int)(color1 & 0x0000ff00) >> 8;
			int bFrom = (int)(color1 & 0x000000ff);
			int aTo = (int)((color2 & 0xff000000) >> 24);
			int rTo = (int)(color2 & 0x00ff0000) >> 16;
			int gTo = (int)(color2 & 0x0000ff00) >> 8;
			int bTo = (int)(color2 & 0x000000ff);

			// Each channel is interpolated with a float ratio and truncated; 0xFF000000 to
			// 0xFF0000FF at 50 gives blue 127, so the result is 0xFF00007F.
			int aNew = (int)aFrom + (int)(ratio*(aTo - aFrom));
			uint rNew = (uint)(rFrom + (int)(ratio*(rTo - rFrom)));
			uint gNew = (uint)(gFrom + (int)(ratio*(gTo - gFrom)));
			uint bNew = (uint)(bFrom + (int)(ratio*(bTo - bFrom)));

			// Alpha of 128 or more in the top byte makes the int negative, but its bits are still
			// the packed ARGB value.
			return aNew << 24 | (int)(rNew << 16) | (int)(gNew << 8) | (int)(bNew);
		}
	}
}
