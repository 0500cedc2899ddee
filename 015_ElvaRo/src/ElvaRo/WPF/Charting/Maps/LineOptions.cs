/*
 * Holds the line style and label style for map lines, each owned by this node and replaced by a
 * default when missing or set to null. Construct builds both styles. Each setter replaces one
 * style and sends a change notification with flag 16384. SetNewParent re-parents both styles to
 * this node, and Dispose releases them and clears the references.
 */
namespace ElvaRo.WPF.Charting.Maps
{
	/// <summary>
	/// Line Options.
	/// </summary>
	[System.Serializable]
	[System.ComponentModel.Description("Line Options.")]
	public class LineOptions : ElvaRo.WPF.Charting.ChartNode
	{
		// Style options.
		/// <summary>
		/// Line style.
		/// </summary>
		internal ElvaRo.WPF.Charting.LineStyle m_lineStyle;

		/// <summary>
		/// Label style.
		/// </summary>
		internal ElvaRo.WPF.Charting.Maps.MapItemTitle m_itemNameTextStyle;

		/// <summary>
		/// Line style.
		/// </summary>
		[System.ComponentModel.Description("Line style.")]
		public ElvaRo.WPF.Charting.LineStyle LineStyle
		{
			get
			{
				return this.m_lineStyle;
			}

			set
			{
				this.SetLineStyle(value);
				// SetLineStyle runs first, so listeners see the new or default style, never null.
				this.OnPropertyChanged(this, this, 16384U, "");
			}
		}

		/// <summary>
		/// Label style.
		/// </summary>
		[System.ComponentModel.Description("Label style.")]
		public ElvaRo.WPF.Charting.Maps.MapItemTitle LabelStyle
		{
			get
			{
				return this.m_itemNameTextStyle;
			}

			set
			{
				this.SetLabelStyle(value);
				this.OnPropertyChanged(this, this, 16384U, "");
			}
		}

		/// <summary>
		/// LineOptions constructor.
		/// </summary>
		public LineOptions()
		{
			// Construct is virtual, so an override in a derived class runs here, before the
			// derived constructor body.
			this.Construct();
		}

		/// <summary>
		/// LineOptions constructor.
		/// </summary>
		/// <param name="owner">Owner</param>
		public LineOptions(ElvaRo.WPF.Charting.Maps.Map owner) : base(owner)
		{
			this.Construct();
		}

		protected override void Dispose(bool disposing)
		{
			// Both styles are disposed only when disposing, but the references are cleared either
			// way.
			if (disposing)
			{
				if (this.m_lineStyle != null)
				{
					this.m_lineStyle.Dispose();
				}

				if (this.m_itemNameTextStyle != null)
				{
					this.m_itemNameTextStyle.Dispose();
				}
			}

			this.m_lineStyle = null;
			this.m_itemNameTextStyle = null;
			base.Dispose(disposing);
		}

		protected virtual void Construct()
		{
			this.CreateLineStyle();
			this.CreateLabelStyle();
		}

		private void SetLineStyle(ElvaRo.WPF.Charting.LineStyle lineStyle)
		{
			this.m_lineStyle = lineStyle;
			if (this.m_lineStyle != null)
			{
				// A style passed in is adopted through SetNewParent; a null value falls back to a
				// new default style.
				this.m_lineStyle.SetNewParent(this);
			}
			else
			{
				this.CreateLineStyle();
			}
		}

		private void SetLabelStyle(ElvaRo.WPF.Charting.Maps.MapItemTitle labelStyle)
		{
			this.m_itemNameTextStyle = labelStyle;
			if (this.m_itemNameTextStyle != null)
			{
				// The label style follows the same rule: an assigned style is re-parented to this
				// node, and null creates a default.
				this.m_itemNameTextStyle.SetNewParent(this);
			}
			else
			{
				this.CreateLabelStyle();
			}
		}

		private void CreateLineStyle()
		{
			this.m_lineStyle = new ElvaRo.WPF.Charting.LineStyle(this);
		}

		private void CreateLabelStyle()
		{
			this.m_itemNameTextStyle = new ElvaRo.WPF.Charting.Maps.MapItemTitle(this, FontUsage.Default);
		}

		public override string ToString()
		{
			return "";
		}

		internal override bool SetNewParent(global::ElvaRo.WPF.Charting.IChartNodeInt owner)
		{
			bool bChg = base.SetNewParent(owner);
			// Missing styles are created before re-parenting, so neither is null afterwards.
			if (this.m_lineStyle == null)
			{
				this.m_lineStyle = new ElvaRo.WPF.Charting.LineStyle(this);
			}

			if (this.m_itemNameTextStyle == null)
			{
				this.m_itemNameTextStyle = new ElvaRo.WPF.Charting.Maps.MapItemTitle(this, FontUsage.Default);
			}

			// The non-short-circuit | re-parents both styles in every case; the result is true if
			// the base or either style reported a change.
			bChg = bChg | this.m_lineStyle.SetNewParent(this) | this.m_itemNameTextStyle.SetNewParent(this);
			return bChg;
		}
	}
}
