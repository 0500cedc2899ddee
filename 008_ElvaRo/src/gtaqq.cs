/*
 * Label key that stores text, font, angle and color, and works out lazily whether the label is
 * valid: the angle is not NaN and the font and text are not null. Setting the text, font or angle
 * marks the key dirty. While it is dirty, every read of ivxed recomputes validity, because isDirty
 * is never cleared here. When the key is invalid, text, font and angle read as empty, DefaultFont
 * and 0. Equality compares text, font fields hhwhr, hhwhs (within 0.01) and hhwht, angle within
 * 0.001, ykihl and ivxee, but not color or the two alignment fields.
 */
using System;
using ElvaRo.RenderingDefinitions;

internal struct gtaqq
	{
		private const double AngleTolerance = 0.001;

		private const string EmptyText = "";

		private static readonly gtato DefaultFont = new gtato(gtbbp.ljpln(21311), 10f, gtatp.cvccr, gtatq.ioqle, 16f);

		private gtato font;

		private string text;

		private int color;

		private double angle;

		private bool isValid;

		private bool isDirty;

		private bool useLayoutMetrics;

		public gtarc ykihl;

		public gtart ykihm;

		public gtart ykihn;

		internal bool ivxed
		{
			get
			{
				if (isDirty)
				{
					UpdateValidity();
				}
				return isValid;
			}
		}

		internal bool ivxee
		{
			get
			{
				return useLayoutMetrics;
			}
			set
			{
				useLayoutMetrics = value;
			}
		}

		public gtato ivxef
		{
			get
			{
				if (!ivxed)
				{
					return DefaultFont;
				}
				return font;
			}
			set
			{
				font = value;
				isDirty = true;
			}
		}

		public string ivxeg
		{
			get
			{
				if (!ivxed)
				{
					return string.Empty;
				}
				return text;
			}
			set
			{
				text = value;
				isDirty = true;
			}
		}

		public ColorRD ivxeh
		{
			get
			{
				return new ColorRD(color);
			}
			set
			{
				color = value.ivhfw();
			}
		}

		public int ivxei
		{
			get
			{
				return color;
			}
			set
			{
				color = value;
			}
		}

		public double ivxej
		{
			get
			{
				if (!ivxed)
				{
					return 0.0;
				}
				return angle;
			}
			set
			{
				angle = value;
				isDirty = true;
			}
		}

		public override int GetHashCode()
		{
			int hash;
			if (!ivxed)
			{
				// The angle is floored to three decimals, so 45.12345 hashes as 45.123. ivxee does
				// not enter the hash.
				hash = 3 * gtaql.dhdbe(ivxef) + ivxeg.GetHashCode() + (Math.Floor(ivxej * 1000.0) / 1000.0).GetHashCode() + (int)ykihl;
			}
			else
			{
				hash = 3 * gtaql.dhdbe(font) + text.GetHashCode() + (Math.Floor(angle * 1000.0) / 1000.0).GetHashCode() + (int)ykihl;
			}
			return hash;
		}

		public override bool Equals(object obj)
		{
			// obj must be a boxed gtaqq, because the unboxing cast accepts nothing else.
			return qsoal((gtaqq)obj);
		}

		public bool qsoal(gtaqq other)
		{
			if (ivxed)
			{
				if (other.ivxed && text.Length == other.text.Length && Math.Abs(angle - other.angle) < AngleTolerance && Math.Abs(font.hhwhs - other.font.hhwhs) < 0.01 && text.Equals(other.text) && font.hhwhr.Equals(other.font.hhwhr) && font.hhwht == other.font.hhwht && ykihl == other.ykihl)
				{
					return ivxee == other.ivxee;
				}
				return false;
			}
			if (ivxeg.Length == other.ivxeg.Length && Math.Abs(ivxej - other.ivxej) < AngleTolerance && Math.Abs(ivxef.hhwhs - other.ivxef.hhwhs) < 0.01 && ivxeg.Equals(other.ivxeg) && ivxef.hhwhr.Equals(other.ivxef.hhwhr) && ivxef.hhwht == other.ivxef.hhwht && ykihl == other.ykihl)
			{
				return ivxee == other.ivxee;
			}
			return false;
		}

		public override string ToString()
		{
			return base.ToString();
		}

		private void UpdateValidity()
		{
			isValid = !double.IsNaN(angle) && font != (gtato)null && text != null;
		}

		/// <summary>
		/// Copies only the alignment, color and layout-metrics settings from other; text, font and
		/// angle stay as they are.
		/// </summary>
		internal void qsoan(gtaqq other)
		{
			ykihm = other.ykihm;
			ykihn = other.ykihn;
			color = other.color;
			ivxee = other.ivxee;
		}
	}
