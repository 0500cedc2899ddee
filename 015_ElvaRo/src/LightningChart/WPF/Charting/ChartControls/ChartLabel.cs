/*
 * Carries what is needed to place and draw one chart label: its text, position, font, color, two
 * alignments, rotation angle and bounds, plus an owner and a tag object. All fields are public and
 * are set once by the constructor.
 */
using System;
using Microsoft.Win32;
using ElvaRo;
using ElvaRo.RenderingDefinitions;
namespace LightningChart.WPF.Charting.ChartControls
{
	internal class ChartLabel : IDisposable
	{
		public string Text;

		[NonSerialized]
		public PointFloat Position;

		[NonSerialized]
		public tavxo Font;

		[NonSerialized]
		public ColorRD m_color;

		[NonSerialized]
		public tavvt HorizontalAlignment;

		[NonSerialized]
		public tavvt VerticalAlignment;

		public double m_dAngle;

		[NonSerialized]
		public RectangleRD Bounds;

		public object Owner;

		public object Tag;

		[NonSerialized]
		public PointFloat RotationOrigin;

		public double Offset;

		/// <summary>
		/// Bounds is read through the ref parameter but never written back. RotationOrigin and
		/// Offset are not parameters and always start at 0.5, 0.5 and at zero.
		/// </summary>
		public ChartLabel(object owner, object tag, string text, PointFloat position, tavxo font, ColorRD color, tavvt horizontalAlignment, tavvt verticalAlignment, double angle, ref RectangleRD bounds)
		{
			Owner = owner;
			Tag = tag;
			Text = text;
			Position = position;
			Font = font;
			m_color = color;
			HorizontalAlignment = horizontalAlignment;
			VerticalAlignment = verticalAlignment;
			m_dAngle = angle;
			Bounds = bounds;
			RotationOrigin = new PointFloat(0.5f, 0.5f);
			Offset = 0.0;
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		private void Dispose(bool disposing)
		{
		}
	}
}
