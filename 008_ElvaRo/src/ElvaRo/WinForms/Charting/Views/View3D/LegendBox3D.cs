using System.Windows.Forms;
using System.Drawing;

using System;
using System.ComponentModel;
using ElvaRo;
using ElvaRo.WinForms.Charting.Views.View3D;

namespace ElvaRo.WinForms.Charting.Views.View3D
{
	/// <summary>
	/// LegendBox3D is a legend box that shows the series names and draw styles in a box.
	/// </summary>
	[Serializable()]
	[TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
	[Description("Legend box shows the series names and draw styles in a box.")]
	public class LegendBox3D : LegendBox3DBase
	{
		//	*******************************************************************
		//		P R I V A T E   M E M B E R S
		//	*******************************************************************
		#region Private members

		/// <summary>
		/// Legend box title text.
		/// </summary>
		[NonSerialized]
		internal string s_LegendBoxText = "Chart X?X %s, %d";
		/// <summary>
		/// These strings are not serialized; This_OnDeserialized writes them again.
		/// </summary>
		[NonSerialized]
		internal string s_LegendBoxTextDefault = "Chart X";
		[NonSerialized]
		internal string s_LegendBoxText2DDefault = "Chart 2D";
		[NonSerialized]
		internal string s_LegendBoxText3DDefault = "Chart 3D";
		[NonSerialized]
		internal string s_LegendBoxTextPieDefault = "Chart Pie";

		internal LegendBox3DCategorization m_enumCategorization;

		internal Color m_colorCategoryUI;

		internal LegendBoxSurfaces m_legendBoxSurfaceScale;
		internal bool m_isCreatedByContructor = true; // a null surface scale is replaced by a new default

		// EVENT HANDLERS ***********************************************
		[NonSerialized()]
		private SeriesTitleMouseMoveOverOnEventHandler m_onSeriesTitleMouseMoveOverOn;

		[NonSerialized()]
		private SeriesTitleMouseMoveOverOffEventHandler m_onSeriesTitleMouseMoveOverOff;

		internal Font m_fontCategoryRef;
		[NonSerialized] internal ElvaRo.RenderingDefinitions.SharedFont m_fontCategory; // the rendering font derived from m_fontCategoryRef

		#endregion
		#region Constructors and Init

		/// <summary>
		/// Constructor.
		/// </summary>
		public LegendBox3D()
			: this(null)
		{
			
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner"></param>
		public LegendBox3D(IChartNode owner)
			: base(owner)
		{
			this.this_init();
		}

		/// <summary>
		/// Used to initialize class members.
		/// </summary>
		private void this_init ()
		{
			// Builds the category font and the surface scale before copying the category color
			// into its UI form.
			this.this_initscale();
			this.this_initsurfacescale();
			// natnl (the category colour) is set in code outside this class; the UI copy is taken from it
			// here.
			this.m_colorCategoryUI = ChartExtensions.ToColor(this.natnl);
		}

	private void this_initsurfacescale()
	{
		this.m_legendBoxSurfaceScale = new LegendBoxSurfaces(this);
	}
		#endregion

		internal override bool FinalTest_GetCategorization()
		{
			// Any value other than None turns categorization on.
			return (this.m_enumCategorization != LegendBox3DCategorization.None);
		}

		internal override LegendBoxSurfaces FinalTest_GetSurfaceScale()
		{
			return this.m_legendBoxSurfaceScale;
		}

		/// <summary>
		/// Called when legend box is disposed or finalized. Disposes local IDisposable members.
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				// The font is disposed here, so a font given to CategoryFont is owned by the
				// legend box after assignment.
				if (this.m_fontCategoryRef != null) this.m_fontCategoryRef.Dispose();
				if (this.m_legendBoxSurfaceScale != null) this.m_legendBoxSurfaceScale.Dispose();
			}
            // These references are cleared outside the disposing branch, so the finalizer path
            // drops them too.
            this.m_legendBoxSurfaceScale = null;
			this.m_fontCategoryRef = null;
			this.m_fontCategory = null;
			base.Dispose( disposing );
		}
		#region Public
		#region Public Properties

		/// <summary>
		/// Handle that occurs when series title mouse movement over status has changed (event OnOff is true)
		/// </summary>
		[Category("Chart"), Description("Occurs when the mouse pointer moves in over the series title.")]
		public event SeriesTitleMouseMoveOverOnEventHandler SeriesTitleMouseMoveOverOn
		{
			add
			{
				// Lock-free add. The combined delegate is stored only if the field still holds the
				// value it was built from; otherwise the loop rebuilds it from the newer value.
				SeriesTitleMouseMoveOverOnEventHandler tEvent = this.m_onSeriesTitleMouseMoveOverOn;
				SeriesTitleMouseMoveOverOnEventHandler tSum;
				SeriesTitleMouseMoveOverOnEventHandler tChecked;
				do 
				{
					tChecked = tEvent;
					tSum = (SeriesTitleMouseMoveOverOnEventHandler)Delegate.Combine(tChecked, value);
					tEvent = System.Threading.Interlocked.CompareExchange<SeriesTitleMouseMoveOverOnEventHandler>(
						ref this.m_onSeriesTitleMouseMoveOverOn, tSum, tChecked);
				}
				while (tEvent != tChecked);

			}
			remove
			{
				// Same compare-and-swap loop as add, using Delegate.Remove. Removing a handler
				// that was never added leaves the list unchanged.
				SeriesTitleMouseMoveOverOnEventHandler tEvent = this.m_onSeriesTitleMouseMoveOverOn;
				SeriesTitleMouseMoveOverOnEventHandler tSum;
				SeriesTitleMouseMoveOverOnEventHandler tChecked;
				do 
				{
					tChecked = tEvent;
					tSum = (SeriesTitleMouseMoveOverOnEventHandler)Delegate.Remove(tChecked, value);
					tEvent = System.Threading.Interlocked.CompareExchange<SeriesTitleMouseMoveOverOnEventHandler>(
						ref this.m_onSeriesTitleMouseMoveOverOn, tSum, tChecked);
				}
				while (tEvent != tChecked);
			}
		}

		/// <summary>
		/// Handle that occurs when series title mouse movement over status has changed (event OnOff is false)
		/// </summary>
		[Category("Chart"), Description("Occurs when the mouse pointer moves out over the series title.")]
		public event SeriesTitleMouseMoveOverOffEventHandler SeriesTitleMouseMoveOverOff
		{
			add
			{
				// Same lock-free pattern as the MouseMoveOverOn event.
				SeriesTitleMouseMoveOverOffEventHandler tEvent = this.m_onSeriesTitleMouseMoveOverOff;
				SeriesTitleMouseMoveOverOffEventHandler tSum;
				SeriesTitleMouseMoveOverOffEventHandler tChecked;
				do 
				{
					tChecked = tEvent;
					tSum = (SeriesTitleMouseMoveOverOffEventHandler)Delegate.Combine(tChecked, value);
					tEvent = System.Threading.Interlocked.CompareExchange<SeriesTitleMouseMoveOverOffEventHandler>(
						ref this.m_onSeriesTitleMouseMoveOverOff, tSum, tChecked);
				}
				while (tEvent != tChecked);
			}
			remove
			{
				SeriesTitleMouseMoveOverOffEventHandler tEvent = this.m_onSeriesTitleMouseMoveOverOff;
				SeriesTitleMouseMoveOverOffEventHandler tSum;
				SeriesTitleMouseMoveOverOffEventHandler tChecked;
				do 
				{
					tChecked = tEvent;
					tSum = (SeriesTitleMouseMoveOverOffEventHandler)Delegate.Remove(tChecked, value);
					tEvent = System.Threading.Interlocked.CompareExchange<SeriesTitleMouseMoveOverOffEventHandler>(
						ref this.m_onSeriesTitleMouseMoveOverOff, tSum, tChecked);
				}
				while (tEvent != tChecked);
			}
		}

		/// <summary>
		/// Delegate for mouse over leave event.
		/// </summary>
		[Description("The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOff event.")]
		public delegate void SeriesTitleMouseMoveOverOffEventHandler( object sender, SeriesTitleUserInteractiveDeviceMovedEventArgs e);

		/// <summary>
		/// Delegate for mouse over enter event.
		/// </summary>
		[Description("The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOn event.")]
		public delegate void SeriesTitleMouseMoveOverOnEventHandler( object sender, SeriesTitleUserInteractiveDeviceMovedEventArgs e);

		/// <summary>
		/// Categorization of the legend box entries.
		/// </summary>
		[Description("Categorization.")]
		public LegendBox3DCategorization Categorization
		{
			get
			{
				return this.m_enumCategorization;
			}
			set
			{
				this.m_enumCategorization = value;
				// Change code 16 is also used by CategoryFont and Position; color and scale
				// setters send 0.
				this.ExecPropertyChanged(this, this, 16, "");
			}
		}

		/// <summary>
		/// Font of the category titles.
		/// </summary>
		[Description("Category font.")]
		public Font CategoryFont
		{
			get
			{
				return this.m_fontCategoryRef;
			}
			set
			{
				// When the assigned font gives no rendering font, for example for a null value,
				// the default category font is built again.
				if (this.m_fontCategoryRef != null && this.m_fontCategoryRef != value) this.m_fontCategoryRef.Dispose(); this.m_fontCategoryRef = value; this.m_fontCategory = this.m_fontCategoryRef.ToFontInfo();
				if (this.m_fontCategory == null)
					this_initscale();
				this.ExecPropertyChanged(this, this, 16, "");
			}
		}

		/// <summary>
		/// Color for the category titles (device dependent color).
		/// </summary>
		[Description("Category title color.")]
		public Color CategoryColor
		{
			get
			{
				return this.m_colorCategoryUI;
			}
			set
			{
				// Keeps the UI color and the rendering color in step.
				this___set_CategoryColor(value);
				this.ExecPropertyChanged(this, this, 0, "");
			}
		}

		/// <summary>
		/// Set the surface scale for scaling the dots in the legendbox.
		/// </summary>
		[Description("Surface scales.")]
		public LegendBoxSurfaces SurfaceScales
		{
			get
			{
				return this.m_legendBoxSurfaceScale;
			}
			set
			{
				this.___set_SurfaceScales(value);
				this.ExecPropertyChanged(this, this, 0, "");
			}
		}

		/// <summary>
		/// Initializes the category font.
		/// </summary>
		private void this_initscale ()
		{			
			// The old font is disposed before it is replaced, so a font the caller still holds
			// becomes unusable.
			if (this.m_fontCategoryRef != null) this.m_fontCategoryRef.Dispose();
			this.m_fontCategory = DefaultFonts.Create(FontUsage.LegendBox3DCategory);
			this.m_fontCategoryRef = this.m_fontCategory.ToFont(this);
		}

		#endregion
		#endregion

		#region Internal and Private Methods

		/// <param name="eNewValue"></param>
		private void ___set_SurfaceScales(LegendBoxSurfaces eNewValue)
		{
			// Assigning null recreates a default scale only on instances marked as created by a
			// constructor; otherwise the property stays null.
			this.m_legendBoxSurfaceScale = eNewValue;
			if (this.m_legendBoxSurfaceScale != null)
			{
				// The new scale is re-parented so its change notices reach this legend box.
				this.m_legendBoxSurfaceScale.ChangeParentChartNode(this);
			}
			else if(this.m_isCreatedByContructor)
			{
				this.this_initsurfacescale();
			}
		}

		/// <param name="colorNewValue"></param>
		private void this___set_CategoryColor(Color colorNewValue)
		{
			this.m_colorCategoryUI = colorNewValue;
			this.natnl = ChartExtensions.ColorToRD(this.m_colorCategoryUI);

		}

		/// <param name="bPress"></param>
		/// <param name="usrInteractiveObj"></param>
		internal override void FinalTest_OnSeriesTitleMouseMoveOver(bool bPress, UserInteractiveObject usrInteractiveObj)
		{
			// bPress true raises MouseMoveOverOn, false raises MouseMoveOverOff. Series is null if
			// the object is not a 3D series.
			ElvaRo.WinForms.Charting.Series3D.SeriesBase3D series = usrInteractiveObj as ElvaRo.WinForms.Charting.Series3D.SeriesBase3D;
			if (bPress)
			{
				// Not raised when no handler is subscribed. The field is read again for the call,
				// so a handler removed in between can leave it null.
				if (this.m_onSeriesTitleMouseMoveOverOn != null)
				{
					SeriesTitleUserInteractiveDeviceMovedEventArgs eventArgs = new SeriesTitleUserInteractiveDeviceMovedEventArgs();
					eventArgs.Series = series;
					this.m_onSeriesTitleMouseMoveOverOn(this, eventArgs);
				}

			}
			else
			{
				if (this.m_onSeriesTitleMouseMoveOverOff != null)
				{
					SeriesTitleUserInteractiveDeviceMovedEventArgs eventArgs = new SeriesTitleUserInteractiveDeviceMovedEventArgs();
					eventArgs.Series = series;
					this.m_onSeriesTitleMouseMoveOverOff(this, eventArgs);
				}
			}
		}

		/// <param name="sc"></param>
		[System.Runtime.Serialization.OnDeserialized()]
		private void This_OnDeserialized(System.Runtime.Serialization.StreamingContext sc)
		{
			// The rendering color is not serialized, so it is rebuilt from the serialized UI
			// color.
			this.natnl = ChartExtensions.ColorToRD(m_colorCategoryUI);
			// After deserialization this default is "Chart 3D", while a newly built instance has
			// "Chart X".
			this.s_LegendBoxTextDefault = "Chart 3D";
			this.s_LegendBoxText2DDefault = "Chart 2D";
			this.s_LegendBoxText3DDefault = "Chart 3D";
			this.s_LegendBoxTextPieDefault = "Chart Pie";
			this.s_LegendBoxText = "Chart X?X";
			// The device-independent font is rebuilt from the deserialized font reference.
			this.m_fontCategory = this.m_fontCategoryRef.ToFontInfo();
		}

        /// <summary>
        /// Returns reference to object as string.
        /// </summary>
        public override string ToString()
        {
            return "";
        }

		#endregion
	}
}
