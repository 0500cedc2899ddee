/*
 * Holds what is needed to draw one piece of text in a batch: the string, position, font, colour,
 * two alignments, rotation angle, a measured rectangle and two caller-supplied related objects.
 * The constructor copies each argument into a public field, and callers then read or change those
 * fields directly.
 */
using System;

namespace ElvaRo.RenderingDefinitions
{
	internal class BatchTextDrawItem : IDisposable
	{
		public string m_strText;

		[NonSerialized]
		public PointFloat m_pnLocation;

		[NonSerialized]
		public SharedFont m_font;

		[NonSerialized]
		public ColorRD m_color;

		[NonSerialized]
		public Alignment m_enumHorizontalAlign;

		[NonSerialized]
		public Alignment m_enumVerticalAlign;

		public double m_dAngle;

		[NonSerialized]
		public RectangleRD m_rectFTextMeasured;

		public object m_objectRelated;

		public object m_titleRelated;

		[NonSerialized]
		public PointFloat m_pnAnchor;

		public double m_dRadius;

		public BatchTextDrawItem(object related, object titleRelated, string text, PointFloat location, SharedFont font, ColorRD color, Alignment horizontalAlign, Alignment verticalAlign, double angle, ref RectangleRD rectFTextMeasured)
		{
			m_objectRelated = related;
			m_titleRelated = titleRelated;
			m_strText = text;
			m_pnLocation = location;
			m_font = font;
			m_color = color;
			m_enumHorizontalAlign = horizontalAlign;
			m_enumVerticalAlign = verticalAlign;
			m_dAngle = angle;
			m_rectFTextMeasured = rectFTextMeasured;
			// Anchor and radius are not constructor parameters, so every new item starts with both
			// anchor coordinates at 0.5 and a radius of 0.
			m_pnAnchor = new PointFloat(0.5f, 0.5f);
			m_dRadius = 0.0;
		}

		public void Dispose()
		{
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
		}

		private void Dispose(bool disposing)
		{
		}
	}
}
