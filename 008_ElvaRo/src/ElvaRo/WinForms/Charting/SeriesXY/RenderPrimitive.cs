// RenderPrimitive: a polygon or quad list drawn with a solid brush, kept as engine draw data (a
// DrawData with a point list, a kind and a brush), with the members these callers use:
// LightningChart.FillPolygon.cs (clip polygons, new(PrimitiveKind.Polygon/Quads), SetPoints, SolidBrush,
// Points), PointLineSeriesBase.cs and PointLineSeries.cs (hit geometries, Free), ViewRoundBase.cs
// (SafeDispose).
using System.Collections.Generic;
using System.Drawing;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting
{
	internal class RenderPrimitive : ElvaRo.RenderingEngine.DrawData
	{
		internal enum PrimitiveKind
		{
			Polygon,
			Quads,
		}

		/// <summary>Kind of the primitive.</summary>
		internal PrimitiveKind Kind;

		/// <summary>The primitive's points, in screen coordinates.</summary>
		internal List<PointFloat> Points;

		/// <summary>Brush that fills the primitive; disposed with it.</summary>
		internal SolidBrush SolidBrush;

		public RenderPrimitive()
			: this(PrimitiveKind.Polygon)
		{
		}

		public RenderPrimitive(PrimitiveKind kind)
		{
			Kind = kind;
			Points = new List<PointFloat>();
		}

		/// <summary>Replaces the points.</summary>
		internal void SetPoints(PointFloat[] points)
		{
			Points.Clear();
			if (points != null)
				Points.AddRange(points);
		}

		/// <summary>Replaces the points.</summary>
		internal void SetPoints(IList<PointFloat> points)
		{
			Points.Clear();
			if (points != null)
				Points.AddRange(points);
		}

		/// <summary>Deep copy: the points are copied and the brush is cloned.</summary>
		public override ElvaRo.RenderingEngine.DrawData Copy()
		{
			RenderPrimitive copy = new RenderPrimitive(Kind);
			copy.Points.AddRange(Points);
			if (SolidBrush != null)
				copy.SolidBrush = (SolidBrush)SolidBrush.Clone();
			return copy;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && SolidBrush != null)
			{
				SolidBrush.Dispose();
				SolidBrush = null;
			}
			base.Dispose(disposing);
		}

		/// <summary>Disposes the primitive and clears the reference.</summary>
		internal static void Free(ref RenderPrimitive primitive)
		{
			if (primitive != null)
				primitive.Dispose();
			primitive = null;
		}

		/// <summary>Disposes the primitive when there is one.</summary>
		internal static void SafeDispose(RenderPrimitive primitive)
		{
			if (primitive != null)
				primitive.Dispose();
		}
	}
}
