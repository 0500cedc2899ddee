using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml.Serialization;

namespace ElvaRo.WinForms.Charting.Views.View3D
{
	/// <summary>
	/// FrameBox defines a 3D frame around the 3D area in which the 3D data is drawn.
	/// </summary>
	[Serializable()]
	[TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
	[Description("Framebox that shows the 3D area we're focusing, as addition to walls. ")]
	public class FrameBox : UiSettings
	{
		//	*******************************************************************
		//		P R I V A T E   M E M B E R S
		//	*******************************************************************

		/// <summary>
		/// Private member.
		/// </summary>
		int m_iLineColorInt = ElvaRo.RenderingDefinitions.ColorRD.White.ToArgb();

		/// <summary>
		/// Private member.
		/// </summary>
		FrameBoxStyle m_eStyleInt;
		/// <summary>
		/// Default value where no drawing is done.
		/// </summary>
		const FrameBoxStyle m_eStyleDefault = FrameBoxStyle.Off;

		//	*******************************************************************
		//		V A R I A B L E S
		//	*******************************************************************

		#region Variables

		internal int LineColorInt
		{
			get { return m_iLineColorInt; }
			private set
			{
				// Setting the same ARGB value returns early, so OnSettingsChanged fires only on a
				// real change.
				if (this.LineColorInt == value) return;
				this.m_iLineColorInt = value;
				this.OnUiSettingsChanged();
			}
		}

		internal FrameBoxStyle StyleInt
		{
			get { return m_eStyleInt; }
			private set
			{
				// Same guard as LineColorInt: an unchanged style raises no settings change.
				if (this.m_eStyleInt == value) return;
				this.m_eStyleInt = value;
				this.OnUiSettingsChanged();
			}
		}

		#endregion

		//	*******************************************************************
		//		C O N S T R U C T O R   &   I N I T
		//	*******************************************************************

		#region Constructors

		/// <summary>
		/// Constructor.
		/// </summary>
		public FrameBox()
		{
			this.this_init();
		}

		/// <summary>
		/// Constructor initializes class members.
		/// </summary>
		private void this_init()
		{
		}

		#endregion

		//	*******************************************************************
		//		P R I V A T E   &   P R O T E C T E D   M E T H O D S
		//	*******************************************************************

		/// <summary>
		/// Called when the object is disposed.
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose( bool disposing )
		{
			base.Dispose(disposing);
		}

		/// <summary>
		/// Returns reference to object as string.
		/// </summary>
		public override string ToString()
		{
			return "";
		}

		//	*******************************************************************
		//		P U B L I C   P R O P E R T I E S
		//	*******************************************************************

		#region Public Properties

		/// <summary>
		/// FrameBox color property.
		/// </summary>
		[Description("Color of the FrameBox line color. ")]
		public System.Drawing.Color LineColor
		{
			get
			{
				// The stored int is read back through ColorRD so each channel can be handed to
				// Color.FromArgb. White by default.
				ElvaRo.RenderingDefinitions.ColorRD temp = new ElvaRo.RenderingDefinitions.ColorRD(LineColorInt);
				return Color.FromArgb(temp.A, temp.R, temp.G, temp.B);
			}
			set
			{
				// Only the ARGB value is kept, so a named or system color comes back as a plain
				// ARGB color.
				LineColorInt = value.ToArgb();
			}
		}

		/// <summary>
		/// FrameBox style property.
		/// </summary>
		[Description("Style that defines how the FrameBox is presented. ")]
		public FrameBoxStyle Style
		{
			get
			{
				return StyleInt;
			}
			set
			{
				// Goes through StyleInt so that a real change raises OnSettingsChanged.
				StyleInt = value;
			}
		}

		#endregion

		//	*******************************************************************
		//		E N U M S
		//	*******************************************************************

		#region Enums

		/// <summary>
		/// FrameBox style enums.
		/// </summary>
		public enum FrameBoxStyle
		{
			/// <summary>
			/// Nothing is drawn.
			/// </summary>
			Off,

			/// <summary>
			/// All 3D area edges are drawn.
			/// </summary>
			AllEdges
		}
		#endregion

	} // FrameBox class ending
}
