/*
 * Holds the settings for filling a rectangle: style, a solid color, a second color with gradient
 * direction and type, a bitmap fill and a smoothing filter. Each color is kept twice, as a
 * serialized System.Drawing.Color and a NonSerialized ColorRD copy. SetColor, SetGradientColor and
 * the color setters keep the two copies in step, and after deserialization the ColorRD copies are
 * rebuilt from the Color fields. Dispose releases the owned BitmapFill and the two brush
 * resources, and every public setter reports the change through ExecPropertyChanged.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using ElvaRo.RenderingDefinitions;
using System.Runtime.Serialization;
using BrushResource = ElvaRo.RenderingEngine.DrawData;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Fill class that can be applied to a rectangle.
	/// </summary>
	[Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [Description("Fill class that can be applied to a rectangle.")]
	public class Fill	: ChartNode
    {
        #region Fields
        #region Non-disposables
		internal RectFillStyle m_enumStyle = RectFillStyle.ColorOnly;
        internal BitmapFill m_bitmapFill = null;
        internal double m_dGradientDirection = 270;
		internal GradientFill m_enumGradientFillType = GradientFill.Linear;
		/// <summary>
		/// The UI colors are the serialized half of each color pair; the matching ColorRD fields
		/// below are NonSerialized and are derived from these.
		/// </summary>
		internal Color m_colorUI;
		internal Color m_colorGradientUI;
		internal BitmapSmoothing m_bitmapSmoothingFilter = BitmapSmoothing.Linear;
		#endregion
		#region disposables
		/// <summary>
		/// Brush resources are not serialized; DisposeBrushes releases and nulls both, and Dispose
		/// calls it.
		/// </summary>
		[NonSerialized]internal BrushResource m_brush;
		[NonSerialized]internal BrushResource m_brushGradient;
		#region Color field
		/// <summary>
		/// A separate field.
		/// </summary>
		[NonSerialized]internal ColorRD m_color = ColorRD.White;
		#endregion
		#region GradientFillColor field
		/// <summary>
		/// A separate field.
		/// </summary>
		[NonSerialized]internal ColorRD m_colorGradient = ColorRD.FromArgb(255, 140, 140, 140);
		#endregion
		#endregion
		#endregion

		// A null bitmap fill is stored as null, not replaced by a default.
		[NonSerialized] internal bool AddNewProperty = false;

		public Fill()
			: this(null)
		{ }
		


		
		public Fill(IChartNode owner)
			: base(owner)
        {
            // Runs before the color calls, and both constructors route through here, so every Fill
            // starts with its own BitmapFill owned by this node.
            InitializeComponent();
			#region Color field
		// Field initializers have already run, so m_color holds white when it is passed as the
		// value; the gradient call below works from its gray initializer in the same way.
		ChartTools.AssignColor(ref m_color, m_color, ref	this . m_colorUI);
		#endregion
		#region GradientFillColor field
		ChartTools.AssignColor(ref m_colorGradient, m_colorGradient, ref	this . m_colorGradientUI);
		#endregion
        }

		#region Disposal
		/// <summary>
		/// The brushes and the bitmap fill are disposed only on the disposing path, but their
		/// references are nulled on both paths before the base class runs.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing) 
			{
				this.DisposeBrushes();
				if (this.m_bitmapFill != null)
					this.m_bitmapFill.Dispose();
			}
			this.m_bitmapFill = null;
			this.m_brush = null;
			this.m_brushGradient = null;
			base.Dispose(disposing);
		}
		#region ExtraDisposals
		/// <summary>
		/// Each brush is nulled after disposal, so a second call finds nothing to release.
		/// </summary>
		internal void DisposeBrushes()
		{
			if (this.m_brush != null) 
			{
				((IDisposable)this.m_brush).Dispose();
			}
			this.m_brush = null;
			if (this.m_brushGradient != null) 
			{
				((IDisposable)this.m_brushGradient).Dispose();
			}
			this.m_brushGradient = null;
			
		}

		#endregion
		#endregion
		#region Constructor aid functions
		/// <summary>
		/// Disposes any bitmap fill already held before creating the replacement, so a call from
		/// InternalSetBitmapFill does not leave the old one alive.
		/// </summary>
		private void InitializeComponent()
        {
            if (this.m_bitmapFill != null)
				this.m_bitmapFill.Dispose();
			this.m_bitmapFill = new BitmapFill(this);
		}

		#endregion
	
		#region Internal
		/// <summary>
		/// Builds a copy of fill under the same parent, or returns null for a null input. The
		/// copy's constructor has already made a default BitmapFill, which is disposed and replaced
		/// by a clone of the source's one, with externalApp passed through to CloneForBitmapFill.
		/// Colors go through SetColor and SetGradientColor, so the copy gets its own ColorRD
		/// values.
		/// </summary>
		internal static Fill HandleFill(Fill fill, bool externalApp)
		{
			
			if (null == fill)
			{
				return null;
			}

			Fill returnOb = new Fill(fill.m_Parent as IChartNode);
			if (null != fill.m_bitmapFill)
			{
				returnOb.m_bitmapFill.Dispose();
				returnOb.m_bitmapFill = BitmapFill.CloneForBitmapFill(fill.m_bitmapFill,externalApp);
			}

			returnOb.SetColor(fill.m_colorUI);
			returnOb.SetGradientColor(fill.m_colorGradientUI);
			returnOb.m_dGradientDirection = fill.m_dGradientDirection;
			returnOb.m_enumGradientFillType = fill.m_enumGradientFillType;
			returnOb.m_enumStyle = fill.m_enumStyle;
			return returnOb;
		}

        /// <summary>
        /// The old bitmap fill is disposed unless the value passed in is that same object.
        /// </summary>
        private void InternalSetBitmapFill(BitmapFill value)
        {
            if (this.m_bitmapFill != null && !object.ReferenceEquals(this.m_bitmapFill, value))
                this.m_bitmapFill.Dispose();
            this.m_bitmapFill = value;
			// A non-null value is reparented to this fill; a null one stays null unless
			// AddNewProperty is set, in which case InitializeComponent creates a fresh default.
			if (this.m_bitmapFill != null) 
			{
				this.m_bitmapFill.ChangeParentChartNode(this);	
			}
			else 
			{
				if (this.AddNewProperty) 
				{
					this.InitializeComponent();
				}
			}
		}  
		
		/// <summary>
		/// Sets both halves of the color pair without a change notification, which suits HandleFill
		/// and deserialization.
		/// </summary>
		private void SetColor(Color color)
        {
            m_colorUI = color;
            this.m_color = ChartExtensions.ColorToRD(m_colorUI);
        }
        private void SetGradientColor(Color color)
        {
            m_colorGradientUI = color;
            this.m_colorGradient = ChartExtensions.ColorToRD(m_colorGradientUI);
        }
		

		#region InternalIndexed
		/// <summary>
		/// Returns true when the base or the bitmap fill reports a change. A missing bitmap fill is
		/// recreated here, bound to this node, without affecting the result.
		/// </summary>
		internal override bool ChangeParentChartNode(IChartNodeInt owner)
		{
			bool returnValue = base.ChangeParentChartNode(owner);
			if (null == m_bitmapFill) 
			{
				m_bitmapFill = new BitmapFill(this);
			} 
			else 
			{
				returnValue |= m_bitmapFill.ChangeParentChartNode(this);
			}
			return returnValue;
		}
		#endregion
		#endregion



		#region Serialization
		/// <summary>
		/// m_color and m_colorGradient are NonSerialized, so they are recomputed from the restored
		/// UI colors once deserialization finishes.
		/// </summary>
		[OnDeserialized()]
		private void m_OnDeserializedMethod(StreamingContext notUsed)
		{
			this.SetColor(m_colorUI);
			this.SetGradientColor(m_colorGradientUI);
		}
		#endregion
		#region ToString
        public override string ToString()
        {
            return "";
        }
		#endregion


		#region Properties
        /// <summary>
        /// Fill style.
        /// </summary>
        [Description("Fill style.")]
        public RectFillStyle Style
        {
            get { return m_enumStyle; }
            set 
			{ 
				m_enumStyle = value;
				// Every setter in this class notifies with change flags 0 and empty info, even
				// when the new value equals the old one.
				this.ExecPropertyChanged(this, this , 0, "");
            }
        }

        /// <summary>
        /// Fill color.
        /// </summary>
        [Description("Fill color.")]
        public Color Color
        {
            get { return m_colorUI; }
            set
            {
				// Both halves of the color pair are passed by reference, so the helper can update
				// them together before the notification.
				ChartTools.AssignColorUI(ref m_colorUI, value, ref m_color);
                this.ExecPropertyChanged(this, this , 0, "");
            }
        }
        
        /// <summary>
        /// Gradient color.
        /// </summary>
        [Description("Gradient color.")] 
        public Color GradientColor
        {
            get { return m_colorGradientUI; }
            set 
			{ 
				ChartTools.AssignColorUI(ref m_colorGradientUI, value, ref m_colorGradient);
                this.ExecPropertyChanged(this, this , 0, "");
            }
        }
		
		/// <summary>
		/// Gradient direction in degrees, angle increases counterclockwise.
		/// </summary>
        [Description("Gradient direction in degrees, angle increases counterclockwise.")] 
		public double GradientDirection
		{
			get {return m_dGradientDirection;}
			set {
				m_dGradientDirection = value;
                this.ExecPropertyChanged(this, this , 0, "");
            }
		}
		/// <summary>
		/// Gradient fill type.
		/// </summary>
        [Description("Gradient fill type.")]
        public GradientFill GradientFill
		{
			get {return m_enumGradientFillType;}
			set {
				m_enumGradientFillType = value;
                this.ExecPropertyChanged(this, this , 0, "");
            }
		}

		/// <summary>
		/// Bitmap fill options.
		/// </summary>
        [Description("Bitmap fill options.")]
        [DefaultValue(null)]
		public BitmapFill Bitmap
        {
            get { return m_bitmapFill; }
            set
            {
                // Disposal of the previous bitmap fill and reparenting of the new one happen
                // before the change is reported.
                this.InternalSetBitmapFill(value);
                this.ExecPropertyChanged(this, this , 0, "");
            }
        }

        public BitmapSmoothing BitmapSmoothing
        {
            get { return m_bitmapSmoothingFilter; }
            set
            {
                m_bitmapSmoothingFilter = value;
                this.ExecPropertyChanged(this, this , 0, "");
            }
        }
        #endregion
    }
}
