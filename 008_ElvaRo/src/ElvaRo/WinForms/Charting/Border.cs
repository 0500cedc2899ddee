using System;
using System.Runtime.Serialization;
using ElvaRo.RenderingEngine;
using System.Drawing;
using System.Drawing.Imaging;
using System.ComponentModel;

using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Border class.
    /// </summary>
	[Serializable()]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	[System.ComponentModel.Description("Border class.")]
	public class Border : ChartNode
    {
		#region AreaBorder ================ 

		// member variables
		internal BorderType m_style = BorderType.Inner;		
		/// <summary>
		/// The default is 2 pixels. The setter clamps negative widths to zero.
		/// </summary>
		internal double m_dWidth = 2d; 
		internal Color m_color1UI = Color.Gray; 
		internal Color m_color2UI = Color.Black;
        // member variables
        [NonSerialized]
        internal ColorRD m_color1 = ColorRD.Gray;
        [NonSerialized]
        internal ColorRD m_color2 = ColorRD.Black;
		
		#endregion AreaBorder ---------------------------------------

		/// <summary>
		/// Required default constructor.
		/// </summary>
		public Border() : this(null)
		{
		}
		/// <summary>
		/// Constructor for border.
		/// </summary>
		/// <param name="owner">Chart node owner.</param>
		public Border(IChartNode owner) : base(owner)
        {
            Init();
        }
        private void SetColor1(Color color)
        {
            m_color1UI = color;
            m_color1 = ChartExtensions.ColorToRD(m_color1UI);
        }
        private void SetColor2(Color color)
        {
            m_color2UI = color;
            m_color2 = ChartExtensions.ColorToRD(m_color2UI);
        }
        private void Init()
        {
            // Render colours are rebuilt from the UI colours. This replaces the Gray and Black
            // initializer values with the conversion of the UI fields.
            SetColor1(m_color1UI);
            SetColor2(m_color2UI);
        }

		/// <summary>
		/// The Dispose(bool disposing) executes in two distinct scenarios.
		/// If disposing equals true, the method has been called directly
		/// or indirectly by a user's code. Managed and unmanaged resources
		/// can be disposed.
		/// If disposing equals false, the method has been called by the 
		/// runtime from inside the finalizer and you should not reference 
		/// other objects. Only unmanaged resources can be disposed.
		/// </summary>
		/// <param name="disposing">Disposing results.</param>
		protected override void Dispose(bool disposing) 
		{
			base.Dispose(disposing);
		}

		/// <summary>
		/// Deserialization callback.
		/// </summary>
		[OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // Render colours are not serialized, so they are recomputed from the serialized UI
            // colours.
            Init();  
        }

		public override string ToString()
		{
			return "";
		}
		#region Border properties ----------------------------------
		/// <summary>
		/// Property: The primary color of the border.
		/// </summary>
		[System.ComponentModel.Description("Primary color.")]
		public Color Color1
		{
			get
			{
				return m_color1UI;
			}
			set
			{
				SetColor1(value);
                ExecPropertyChanged(this, this, 0, "");
			}
		}
		
		/// <summary>
		/// Property: The secondary color of the border.
		/// </summary>
		[System.ComponentModel.Description("Secondary color.")]
		public Color Color2
		{
			get
			{
				return m_color2UI;
			}
			set
			{
				SetColor2(value);
                ExecPropertyChanged(this, this, 0, "");
			}
		}

		/// <summary>
		/// Property: The Style of the border.
		/// </summary>
		[System.ComponentModel.Description("Border style.")]
		public BorderType Style
		{
			get
			{
				return m_style;
			}
			set
			{
				m_style = value;
                ExecPropertyChanged(this, this, 0, "");
			}
		}

		/// <summary>
		/// Property: The width of the border in pixels.
		/// </summary>
		[System.ComponentModel.Description("Border width.")]
		public double Width
		{
			get
			{
				return m_dWidth;
			}

			set
			{
				// Negative widths are clamped, for example -3 is stored as 0.
				if(value < 0)
					m_dWidth = 0;
				else
					m_dWidth = value;	
                ExecPropertyChanged(this, this, 0, "");
			}
		}

		#endregion Border properties --------------------------------
	}
}
