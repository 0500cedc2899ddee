/*
 * Holds line settings for a zoom box: pattern, pattern scale, antialiasing and a color kept in
 * three forms. SetColor updates the UI color, the rendering color and its ARGB integer together.
 * The owner constructor and deserialization both go through it, so the non-serialized copies
 * always match m_colorUI.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>	
	/// Line drawing parameters.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter)), Serializable, Description("Line drawing parameters.")]
	public class LineStyle3DZoomBox : ChartNode
	{
		#region Properties
		internal LinePattern m_enumPattern = LinePattern.Solid;
		/// <summary>	
		/// Pattern of line.
		/// </summary>
		[Description("Pattern of line.")]
		public LinePattern Pattern
		{
			get { return this.m_enumPattern; }
			set
			{
				this.m_enumPattern = value;
			}
		}

		internal int m_iPatternScale = 1;
		/// <summary>	
		/// Pattern scale.
		/// </summary>
		[Description("Pattern scale.")]
		public int PatternScale
		{
			get { return this.m_iPatternScale; }
			set
			{
				// Values below 1 are clamped, e.g. 0 or -3 becomes 1.
				this.m_iPatternScale = value;
				if(this.m_iPatternScale < 1) this.m_iPatternScale = 1;
			}
		}

		/// <summary>
		/// Non-serialized rendering copy of the color, rebuilt from m_colorUI by SetColor.
		/// </summary>
		[NonSerialized]
		internal RenderingDefinitions.ColorRD m_rdcInternal = ChartExtensions.ColorToRD(DefaultColors.ZoomRectangle);

		[NonSerialized]
		internal int m_carInternalArgb = DefaultColors.ZoomRectangle.ToArgb();

		internal LineAntialias m_enumAntiAliasing;
		/// <summary>	
		/// Gets and sets anti-aliased line.
		/// </summary>
		[Description("Gets and sets anti-aliased line.")]
		public LineAntialias AntiAliasing
		{
			get { return this.m_enumAntiAliasing; }
			set
			{
				this.m_enumAntiAliasing = value;
			}
		}

		internal Color m_colorUI;
		/// <summary>	
		/// Line color.
		/// </summary>
		[Description("Line color.")]
		public Color Color
		{
			get { return this.m_colorUI; }
			set
			{
				this.SetColor(value);
			}
		}
		#endregion

		#region Constructor

		/// <summary>	
		/// Default constructor.
		/// </summary>
		public LineStyle3DZoomBox()
			: this(null)
		{
		}

		/// <summary>	
		/// Constructor with owner.
		/// </summary>
		public LineStyle3DZoomBox(IChartNode owner)
			: base(owner)
		{
			// m_rdcInternal starts from the zoom-rectangle default, so it is converted back to a
			// Color to set all three forms consistently.
			SetColor(ChartExtensions.ToColor(this.m_rdcInternal));
		}

		/// <summary>
		/// Order matters: the ARGB integer is read from the rendering color just built, not taken
		/// from the argument.
		/// </summary>
		private void SetColor(Color color)
		{
			this.m_colorUI = color;
			this.m_rdcInternal = ChartExtensions.ColorToRD(this.m_colorUI);
			this.m_carInternalArgb = this.m_rdcInternal.Color;
		}
		#endregion

		#region Destructing
		/// <summary>
		/// Free resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose( disposing );
        }
		#endregion

		#region Miscellaneous

		[OnDeserialized]
		private void OnDeserialized(StreamingContext context)
		{
			// Of the three color forms only m_colorUI is serialized, so the other two are rebuilt
			// from it here.
			SetColor(this.m_colorUI);
		}

		/// <summary>
		/// Returns a string which represents this class instance.
		/// </summary>
		/// <returns>LineStyle3DZoomBox</returns>
		public override string ToString()
		{
			return "";
		}
		#endregion
	}
}
