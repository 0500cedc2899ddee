// Out of the build: uncalled first-commit members of RenderUtility2D.cs, kept verbatim (no caller in 017/018; written on names
// declared in no part): Find2DObject, ConvertToPointDouble2D, ConvertToRenderingPointDouble2D;
// TriangleSearchIndex (on jjktu; its only caller was Find2DObject).

namespace ElvaRo.WPF.ChartingMVVM
{
    public partial class RenderUtility2D
    {
		/// <summary>
		/// Tells if there is a 2D object on the screen. 
		/// </summary>
		/// <param name="p">Point on the screen.</param>
		/// <param name="objectCenter">2D object center in the screen.</param>
		/// <param name="alignmentInternal">Relative 0..1 coordinate of the screen point at which the object has been built.</param>
		/// <param name="objectSize">Size of the object.</param>
		/// <param name="rotationAngle">Rotation angle in degrees.</param>
		/// <returns>True if object is over the point, otherwise false.</returns>
		internal static bool Find2DObject(
			PointFloat p,
			PointFloat objectCenter,
			PointFloat alignmentInternal,
			SizeFloat objectSize,
			double rotationAngle)
		{
			// Rectangle corners.
			float w0 = -objectSize.Width * alignmentInternal.X;
			// The anchor at alignmentInternal is the origin; with width 100 and X 0.5 the
			// rectangle spans -50 to 50.
			float w1 = w0 + objectSize.Width;
			float h0 = -objectSize.Height * alignmentInternal.Y;
			float h1 = h0 + objectSize.Height;

			Vector3 p0 = new SharpDX.Vector3(w0, h0, 0);
			Vector3 p1 = new SharpDX.Vector3(w1, h0, 0);
			Vector3 p2 = new SharpDX.Vector3(w0, h1, 0);
			Vector3 p3 = new SharpDX.Vector3(w1, h1, 0);

			// Translate the  rotation matrix to the center position.
			SharpDX.Matrix tm;
			// Zero rotation skips building the rotation matrix.
			if (rotationAngle == 0)
			{
				tm = SharpDX.Matrix.Translation(objectCenter.X, objectCenter.Y, 0);
			}
			else
			{
				tm = SharpDX.Matrix.RotationZ((float)(MathRoutines.DegreesAsRadians(rotationAngle))) * SharpDX.Matrix.Translation(objectCenter.X, objectCenter.Y, 0);
			}

			// Transform the rectangle corners.
			SharpDX.Vector3.TransformCoordinate(ref p0, ref tm, out p0);
			SharpDX.Vector3.TransformCoordinate(ref p1, ref tm, out p1);
			SharpDX.Vector3.TransformCoordinate(ref p2, ref tm, out p2);
			SharpDX.Vector3.TransformCoordinate(ref p3, ref tm, out p3);

			// Two triangles composing the rectangle.
			jjktu[] triangles = new jjktu[2];
			// The triangles p0-p1-p2 and p2-p1-p3 share the diagonal p1-p2; a point exactly on
			// that diagonal counts as outside both.
			triangles[0].mtsze = p0.X;
			triangles[0].mtszf = p0.Y;
			triangles[0].mtszg = p1.X;
			triangles[0].mtszh = p1.Y;
			triangles[0].mtwtg = p2.X;
			triangles[0].mtwth = p2.Y;

			triangles[1].mtsze = p2.X;
			triangles[1].mtszf = p2.Y;
			triangles[1].mtszg = p1.X;
			triangles[1].mtszh = p1.Y;
			triangles[1].mtwtg = p3.X;
			triangles[1].mtwth = p3.Y;

			return (TriangleSearchIndex(triangles, new SharpDX.Vector3((float)p.X, (float)p.Y, 0)) >= 0);
		}

		/// <summary>
		/// Converts point array into PointDouble2D array
		/// </summary>
		/// <param name="s">Source array to convert.</param>
		/// <returns>Destination array.</returns>
		internal static PointDouble2D[] ConvertToPointDouble2D(jjktg[] s)
		{
			if (s == null)
			{
				return null;
			}

			int iLength = s.Length;
			PointDouble2D[] pf = new PointDouble2D[iLength];
			for (int i = 0; i < iLength; ++i)
			{
				pf[i] = new PointDouble2D(s[i].mtpzo, s[i].mtpzp);
			}

			return pf;
		}

		/// <summary>
		/// Converts point array into rendering definitions PointDouble2D array
		/// </summary>
		/// <param name="s">Source array to convert.</param>
		/// <returns>Destination array.</returns>
		internal static ElvaRo.RenderingDefinitions.PointDouble2D[] ConvertToRenderingPointDouble2D(jjktg[] s)
		{
			if (s == null)
			{
				return null;
			}

			int iLength = s.Length;
			ElvaRo.RenderingDefinitions.PointDouble2D[] pf = new ElvaRo.RenderingDefinitions.PointDouble2D[iLength];
			for (int i = 0; i < iLength; ++i)
			{
				pf[i] = new ElvaRo.RenderingDefinitions.PointDouble2D(s[i].mtpzo, s[i].mtpzp);
			}

			return pf;
		}

		/// <summary>
		/// Determines if 3D coordinates are on top of triangle
		/// </summary>
		/// <param name="triangles">Triangles to process.</param>
		/// <param name="pScreen">Point to check.</param>
		/// <returns>Number of triangle hit, -1 if none</returns>
		internal static int TriangleSearchIndex(jjktu[] triangles, SharpDX.Vector3 pScreen)
		{
			if (triangles == null)
			{
				return -1;
			}

			float x = pScreen.X;
			float y = pScreen.Y;
			// Only X is checked for NaN; a NaN Y fails every comparison inside the triangle tests
			// and so finds no hit.
			if (float.IsNaN(x))
			{
				return -1;
			}

			int len = triangles.Length;
			for (int i = 0; i < len; ++i)
			{
				if (triangles[i].mtwti(x, y))
				{
					return i;
				}
			}

			return -1;
		}
    }
}
