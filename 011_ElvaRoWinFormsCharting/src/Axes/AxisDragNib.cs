/*
 * Holds the size, the reversed flag and the colour of the small draggable area at an axis end, in
 * a 2D variant owned by any chart node and a 3D variant owned by a 3D axis. Both variants keep the
 * colour twice: m_colorUI is the serialized value exposed through Color, and m_colorFill is the
 * render copy derived from it, so construction, deserialization and the Color setter all go
 * through CreateColor to keep the two in step. Every public setter ends by calling
 * ExecPropertyChanged with ID 0 and an empty path, and Dispose releases the owned SizeDoubleXY.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;
using System.Linq.Expressions;
using ElvaRo.WinForms.Charting;
using ElvaRo.RenderingDefinitions;

using ElvaRo.WinForms.Charting.TypeConverters;

namespace ElvaRo.WinForms.Charting.Axes
{
	[Serializable, TypeConverterAttribute(typeof(GeneralTypeConverter)), Description("Axis drag nib represents a dragging area on the end of X or Y axis.")]
	public class AxisDragNib : ChartNode
	{
		// Draw state that the chart reads under these names; the comments give the descriptive names.
		internal ref ElvaRo.RenderingDefinitions.ColorRD natja => ref m_colorFill; // m_color: the nib colour the X-axis pass draws with (CreateColor keeps it with m_colorUI)
		/// <summary>
		/// Chains to the owner constructor with a null owner; the cast picks the IChartNode
		/// overload.
		/// </summary>
		public AxisDragNib() : this(null as IChartNode)
		{ }

		/// <summary>
		/// Field initializers run before the constructor body, so Construct reads this default
		/// colour and passes it back through CreateColor, which gives m_colorUI the same colour;
		/// being NonSerialized, it is rebuilt in OnDeserialized.
		/// </summary>
		[NonSerialized] internal ColorRD m_colorFill = ChartExtensions.ColorToRD(DefaultColors.AxisNibs2D);
		/// <summary>Constructor.</summary>
		public AxisDragNib(IChartNode owner) : base(owner)
		{
			Construct();
		}

		/// <summary>
		/// The size is created first, then both colour fields are set from the default.
		/// </summary>
		private void Construct()
		{
			CreateDefaultSize();
			CreateColor(ChartExtensions.ToColor(m_colorFill));
		}

		private void CreateColor(Color color)
		{
				this.m_colorUI = color; 
				m_colorFill = ChartExtensions.ColorToRD(m_colorUI);
		}

		/// <summary>
		/// The owned size is disposed only on a managed dispose, but the reference is cleared in
		/// both cases before the base class runs.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (m_size != null) m_size.Dispose();
			}
			m_size = null;
			base.Dispose(disposing);
		}

		/// <summary>
		/// Any earlier size is disposed before the default 4 by 4 replaces it.
		/// </summary>
		private void CreateDefaultSize()
		{
			if (m_size != null)
				m_size.Dispose();
			m_size = new SizeDoubleXY(this, 4, 4);
		}

		/// <summary>
		/// The formatter runs no constructor or field initializer, so the NonSerialized render
		/// colour is rebuilt here from the deserialized m_colorUI.
		/// </summary>
		[OnDeserialized]
		protected void OnDeserialized(StreamingContext context)
		{
			CreateColor(this.m_colorUI);
		}

		/// <summary>
		/// Reparenting is passed on to the owned size; the result is true if the base or the size
		/// reports a change, and |= keeps the size call from being skipped.
		/// </summary>
		internal override bool ChangeParentChartNode(IChartNodeInt src)
		{
			bool bValuesChanged =
				base.ChangeParentChartNode(src);

			if (m_size != null)
				bValuesChanged |= m_size.ChangeParentChartNode(this);

			return
				bValuesChanged;
		}

		public override string ToString()
		{
			String myString = "";

			return myString;
		}

		internal override void ExecPropertyChanged(object sender, object e, uint propertyID, string first2RefPathSymbols)
		{
			// The event is always raised with this nib as sender, whatever sender was passed in.
			base.ExecPropertyChanged(this, e, propertyID, first2RefPathSymbols);
		}

		internal SizeDoubleXY m_size;
		[Description("Nib size.")]
		public SizeDoubleXY Size
		{
			get
			{
				return m_size;
			}
			set
			{
				// The doubles are truncated toward zero and negatives clamped, so 3.7 by -2
				// becomes width 3 and height 0; value must not be null, and a new SizeDoubleXY
				// owned by this nib is stored instead of the caller's object.
				int Height = (int)value.m_dHeight;
				if (Height < 0)
					Height = 0;
				int Width = (int)value.m_dWidth;
				if (Width < 0)
					Width = 0;
				m_size = new SizeDoubleXY(this, Width, Height);
				ExecPropertyChanged(this, this, 0u, "");
			}
		}

		internal bool m_bReversed;
		[Description("Nib move reversed.")]
		public bool Reversed
		{
			get
			{
				return m_bReversed;
			}
			set
			{
				m_bReversed = value;
				ExecPropertyChanged(this, this, 0u, "");
			}
		}

		internal Color m_colorUI;
		[Description("Nib color."), DefaultValue(typeof(Color), "DarkOrange")]
		public Color Color
		{
			get
			{
				return m_colorUI;
			}
			set
			{
				CreateColor(value);
				ExecPropertyChanged(this, this, 0u, "");
			}
		}
	}

	/// <summary>Axis drag nib 3D.</summary>
	[Serializable, TypeConverterAttribute(typeof(GeneralTypeConverter)), Description("Axis drag nib represents a dragging area on the both ends of axis.")]
	public class AxisDragNib3D : ChartNode
	{
		// Draw state that the chart reads under these names; the comments give the descriptive names.
		internal ref ColorRD natja => ref m_colorFill; // m_color: the nib's engine colour (CreateColor keeps it with m_colorUI); read by the 3D axis pass
		public AxisDragNib3D() : this(null as Axis3DBase)
		{ }
		[NonSerialized] internal ColorRD m_colorFill = ChartExtensions.ColorToRD(DefaultColors.AxisNibs3D);
		/// <summary>Constructor.</summary>
		public AxisDragNib3D(Axis3DBase owner) : base(owner)
		{
			Construct();
		}
		protected void Construct()
		{
			// Default 3D nib size is 2 by 1.
			m_size = new SizeDoubleXY(this, 2, 1);
			CreateColor(ChartExtensions.ToColor(m_colorFill));
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (m_size != null) m_size.Dispose();
			}
			m_size = null;

			base.Dispose(disposing);
		}

		/// <summary>
		/// Keeps the caller's own instance: negative sides are clamped to 0 in place on that
		/// object, fractions are kept, and it is reparented to this nib; a null value gets a fresh
		/// 2 by 1 size from CreateSize.
		/// </summary>
		private void InternalSetSize(SizeDoubleXY value)
		{
			m_size = value;
			if (m_size != null)
			{
				if (m_size.m_dHeight < 0)
					m_size.m_dHeight = 0;
				if (m_size.m_dWidth < 0)
					m_size.m_dWidth = 0;
				m_size.ChangeParentChartNode(this);
			}
			else
			{
				CreateSize();
			}
		}
		private void CreateColor(Color color)
		{
				this.m_colorUI = color; 
				m_colorFill = ChartExtensions.ColorToRD(m_colorUI);
		}

		private void CreateSize()
		{
			m_size = new SizeDoubleXY(this, 2, 1);
		}


		[OnDeserialized]
		protected void OnDeserialized(StreamingContext context)
		{
			CreateColor(this.m_colorUI);
		}

		public override string ToString()
		{
			String myString = "";

			return myString;
		}

		internal SizeDoubleXY m_size;
		[Description("Nib size.")]
		public SizeDoubleXY Size
		{
			get
			{
				return m_size;
			}
			set
			{
				InternalSetSize(value);
				ExecPropertyChanged(this, this, 0u, "");
			}
		}

		internal bool m_bReversed;
		[Description("Nib move reversed.")]
		public bool Reversed
		{
			get
			{
				return m_bReversed;
			}
			set
			{
				m_bReversed = value;
				ExecPropertyChanged(this, this, 0u, "");
			}
		}

		internal Color m_colorUI;
		[Description("Nib color."), DefaultValue(typeof(Color), "Sienna")]
		public Color Color
		{
			get
			{
				return m_colorUI;
			}
			set
			{
				CreateColor(value);
				ExecPropertyChanged(this, this, 0u, "");
			}
		}
	}
}
