namespace ElvaRo.WPF.BindableCharting.Maps
{
	/// <summary>
	/// LineLayer.
	/// </summary>
	[System.Serializable]
	[System.ComponentModel.Description("LineLayer.")]
	public class LineLayer : ElvaRo.WPF.BindableCharting.Maps.MapLayer
	{
		internal bool m_bAutoAdjustLineWidth;
		/// <summary>
		/// Multiplier on line width for this layer. It defaults to 1, which leaves widths
		/// unchanged.
		/// </summary>
		internal double m_dLineWidthCoeff = 1.0; // Border width coefficient.

		/// <summary>
		/// Defaults to Options, so lines take the map's line options unless this is changed.
		/// </summary>
		internal ElvaRo.WPF.BindableCharting.Maps.Map.DrawStyle m_lineDrawStyle = ElvaRo.WPF.BindableCharting.Maps.Map.DrawStyle.Options; // Line draw type.

		/// <summary>
		/// Automatically adjust line width.
		/// </summary>
		[System.ComponentModel.Description("Automatically adjust line width.")]
		public bool AutoAdjustLineWidth
		{
			get
			{
				return m_bAutoAdjustLineWidth;
			}

			// Every setter raises the same change notification, so the layer is redrawn after any
			// property change.
			set
			{
				this.m_bAutoAdjustLineWidth = value;
				this.ChildPropertyChanged(this, this, 16384U, "");
			}
		}

		/// <summary>
		/// Border style. Adjust line width.
		/// </summary>
		[System.ComponentModel.Description("Border style. Adjust line width.")]
		public double LineWidthCoeff
		{
			get
			{
				return m_dLineWidthCoeff;
			}

			set
			{
				this.m_dLineWidthCoeff = value;
				this.ChildPropertyChanged(this, this, 16384U, "");
			}
		}

		/// <summary>
		/// Line draw type. Determine how line is drawn.
		/// </summary>
		[System.ComponentModel.Description("Line draw type. Determine how line is drawn.")]
		public ElvaRo.WPF.BindableCharting.Maps.Map.DrawStyle LineDrawStyle
		{
			get
			{
				return m_lineDrawStyle;
			}

			set
			{
				this.m_lineDrawStyle = value;
				this.ChildPropertyChanged(this, this, 16384U, "");
			}
		}

		/// <summary>
		/// LineLayer constructor.
		/// </summary>
		public LineLayer()
		{
			this.Construct();
		}

		/// <summary>
		/// LineLayer constructor.
		/// </summary>
		/// <param name="owner">Owner</param>
		public LineLayer(ElvaRo.WPF.BindableCharting.Maps.Map owner) : base(owner)
		{
			this.Construct();
		}

		/// <summary>
		/// Adds nothing beyond the base. Both constructors call it explicitly.
		/// </summary>
		protected override void Construct()
		{
			base.Construct();
		}
	}
}
