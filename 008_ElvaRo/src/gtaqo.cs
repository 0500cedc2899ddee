/*
 * Places one text label by keeping its label key, its DirectWrite TextLayout and a 2D transform,
 * then derives the label's corner points and bounding box from them. The constructor marks the
 * label empty when there is no layout or no text. Otherwise it rotates by the label angle,
 * measures with bbpjp, and then prepends a translation that moves the text origin before the
 * rotation. bbpjo, bbpjn, bbpjm and bbpjl build on one another to turn the alignment values into
 * an offset, a screen position and a padded rectangle.
 */
using System;
using ElvaRo;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using SharpDX;
using SharpDX.DirectWrite;

internal class gtaqo
	{
		internal const int stuce = 1;

		public bool stucf;

		public gtaqq stucg;

		public PointFloat stuch;

		public gtaqr stuci;

		public TextLayout stucj;

		public bool stuck;

		public uint stucl;

		public uint stucm;

		public gtaqn stucn;

		public bool stuco;

		public gtaqf stuct;

		public SizeInt stucu;

		public bool stucv;

		public bool stucw;

		private Vector2 layoutOrigin;

		public Matrix3x2 mkjul => transform;

		public RectangleRD mkjum => bounds;

		private Matrix3x2 transform = Matrix3x2.Identity;

		public Vector2[] stucq = new Vector2[4];

		private RectangleRD bounds = RectangleRD.Empty;

		private PointFloat scaleFactor = new PointFloat(1f, 1f);

		internal gtaqo(gtaqq label, TextLayout layout, uint key, PointFloat scale)
		{
			stucg = label;
			stucj = layout;
			stuck = false;
			scaleFactor = scale;
			stucm = key;
			stucl = key;
			stuco = false;
			if (layout == null || string.IsNullOrEmpty(stucg.ivxeg))
			{
				stuco = true;
				return;
			}
			layout.ParagraphAlignment = ParagraphAlignment.Near;
			layout.TextAlignment = TextAlignment.Leading;
			if (!double.IsNaN(stucg.ivxej))
			{
				// The angle is in degrees and is negated, so 90 becomes a rotation of -π/2
				// radians.
				Matrix3x2 rotation = Matrix3x2.Rotation((float)(0.0 - stucg.ivxej * Math.PI / 180.0));
				transform = rotation;
				// bbpjp runs while transform holds only the rotation, so the corners and bounds
				// are measured without the translation added next.
				bbpjp();
				Vector2 offset = ((!stucg.ivxee) ? (-gtaql.dhdaq(layout, stucg.ivxeg, r: true)) : new Vector2(0f - gtaql.dhdaq(layout, stucg.ivxeg, r: true).X, (0f - layout.Metrics.Height) / 2f));
				transform = (Matrix3x2)SharpDX.Matrix.Translation(offset.X, offset.Y, 0f) * rotation;
			}
			else
			{
				transform = (Matrix3x2)SharpDX.Matrix.Identity;
				stucn = gtaqn.kfpje;
			}
		}

		public RectangleRD bbpjl()
		{
			Vector2 position = bbpjm();
			// Pads the box by 2 on every side.
			return new RectangleRD(position.X - 2f, position.Y - 2f, bounds.Width + 4f, bounds.Height + 4f);
		}

		public Vector2 bbpjm()
		{
			return bbpjn() + new Vector2(stuch.X, stuch.Y);
		}

		public Vector2 bbpjn()
		{
			Vector2 halfSize = new Vector2(bounds.Width / 2f, bounds.Height / 2f);
			int margin = 1;
			// Example with bounds of 20 by 10: an X direction of -1 gives -1 * 11 - 10 = -21, 0
			// gives -10 (centered) and +1 gives 1, each an offset from the anchor stuch.
			return bbpjo() * (halfSize + new Vector2(margin, margin)) - halfSize;
		}

		public Vector2 bbpjo()
		{
			Vector2 result = default(Vector2);
			switch (stucg.ykihm)
			{
			case gtart.dsjjl:
				result.X = -1f;
				break;
			case gtart.dsjjn:
				result.X = 1f;
				break;
			}
			switch (stucg.ykihn)
			{
			case gtart.dsjjl:
				result.Y = -1f;
				break;
			case gtart.dsjjn:
				result.Y = 1f;
				break;
			}
			return result;
		}

		internal void bbpjp()
		{
			float width;
			float height;
			if (stucg.ivxee)
			{
				width = stucj.Metrics.Width;
				height = stucj.Metrics.Height;
			}
			else
			{
				width = gtaql.dhdao(stucj, r: true);
				height = gtaql.dhdan(stucj, r: true);
			}
			stucq = gtaqm.ceijv(ref transform, width, height);
			bounds = gtaql.dhdas(gtaqm.ceijw(ref stucq), scaleFactor);
			layoutOrigin = gtaql.dhdap(stucj, r: false);
		}

		public override string ToString()
		{
			return base.ToString();
		}
	}
