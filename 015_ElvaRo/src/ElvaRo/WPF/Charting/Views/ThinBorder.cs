/*
 * Settings for the border drawn around the graph area: visibility, width and colour. It keeps a
 * WPF colour together with a ColorRD copy of it. The copy is not serialized and is rebuilt from
 * the WPF colour after deserialization. Each property setter raises a property-changed
 * notification.
 */
using System;
using System.Windows.Media;
using System.ComponentModel;
using System.Runtime.Serialization;

using ElvaRo.RenderingDefinitions;
namespace ElvaRo.WPF.Charting.Views
{
	/// <summary>
	/// Border rendered around graph area.
	/// </summary>
	[Serializable]
	[Description("Border rendered around graph area.")]
	public class ThinBorder : ChartNode
	{
		#region Constructors
		public ThinBorder()
			: this(null, true)
		{ }

		public ThinBorder(IChartNode Owner, bool Visible = true)
			: base(Owner)
		{
			m_Visible = Visible;
			// The helper sets both colour fields from one value so the pair stays in step.
			ChartTools.SetColorAndUpdateColorRD(ref m_ColorUI, DefaultColors.GraphBorder, ref m_Color);
		}
		#endregion

		#region Serialization Callback
		/// <summary>
		/// m_Color is marked NonSerialized, so it is restored here from the serialized WPF colour.
		/// </summary>
		[OnDeserialized]
		void TxDeserializedCallback(StreamingContext context)
		{
			this.m_Color = m_ColorUI.ToColorRD();
		}
		#endregion

		#region Overridden Methods
		public override string ToString()
		{
			return "ThinBorder";
		}
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// Determines if thin border is visible.
		/// </summary>
		public bool Visible
		{
			get
			{
				return m_Visible;
			}
			set
			{
				m_Visible = value;
				OnPropertyChanged(this, this, 0u, "");
			}
		}

		/// <summary>
		/// Line width.
		/// </summary>
		public int Width
		{
			get
			{
				return m_iWidth;
			}
			// Stored without any range check.
			set
			{
				m_iWidth = value;
				OnPropertyChanged(this, this, 0u, "");
			}
		}

		/// <summary>
		/// Line color.
		/// </summary>
		public System.Windows.Media.Color Color
		{
			get
			{
				return m_ColorUI;
			}
			set
			{
				ChartTools.SetColorAndUpdateColorRD(ref m_ColorUI, value, ref m_Color);
				OnPropertyChanged(this, this, 0u, "");
			}
		}

		#endregion Public Properties

		#region Internal Properties
		internal System.Windows.Media.Color m_ColorUI;
		internal bool m_Visible = true;
		internal int m_iWidth = 1;
		[NonSerialized]
		internal ColorRD m_Color = DefaultColors.GraphBorder.ToColorRD();
		#endregion

		/// <summary>
		/// Virtual hooks: the base border never renders behind series, and it renders only while
		/// Visible is true.
		/// </summary>
		internal virtual bool IsRenderBehindSeriesEnabled()
		{
			return false;
		}
		internal virtual bool IsRendered()
		{
			return m_Visible;
		}
	}
}
