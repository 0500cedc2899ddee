using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{


	#region MiniScale
	/// <summary>
	/// Represents a miniature axes equivalent.
	/// </summary>
	[Serializable()]
	[Description("Miniscale represents a miniature axes equivalent.")]
	public class MiniScale : ChartNode
	{

    /// <summary>
    /// These default sizes are used by CreateDefaultPreferredSize, which gives a 60 x 60 pixel
    /// scale.
    /// </summary>
    const double DefaultXWidth = 60; // Pixel
    const double DefaultYHeight = 60; // Pixel

	#region Fields
		/// <summary>
		/// Visibility status.
		/// </summary>
		internal bool m_bVisible;
		/// <summary>
		/// Color.
		/// </summary>
		internal System.Windows.Media.Color m_colorUI;
		/// <summary>
		/// Vertical Y line direction.
		/// </summary>
		internal VerticalDirection m_enumDirection; 
		/// <summary>
		/// X dimension visibility status.
		/// </summary>
		internal bool m_bShowX = true; 
		/// <summary>
		/// Y dimension visibility status.
		/// </summary>
		internal bool m_bShowY = true; 
		/// <summary>
		/// Size of lines.
		/// </summary>
		internal SizeDoubleXY m_preferredSize; 
		/// <summary>
		/// Thickness of dimension lines.
		/// </summary>
		internal int m_iThickness = 4; // Pixel.
		/// <summary>
		/// Vertical alignment.
		/// </summary>
		internal AlignmentVertical m_enumVertAlign = AlignmentVertical.Center; 
		/// <summary>
		/// Horizontal alignment.
		/// </summary>
		internal AlignmentHorizontal m_enumHorizAlign = AlignmentHorizontal.Right; 
		/// <summary>
		/// Offset from normal position.
		/// </summary>
		internal PointIntXY m_offset; 
		/// <summary>
		/// Label for X direction.
		/// </summary>
		internal Titles.MiniScaleTitle m_labelX; 
		/// <summary>
		/// Label for Y direction.
		/// </summary>
		internal Titles.MiniScaleTitle m_labelY; 

		// Miniscale	
		#region Fields
				[NonSerialized]
				internal ColorRD m_colorRD = ColorRD.FromArgb(160, ColorRD.Green);
				/// <summary>
				/// The cached values start as NaN and the cached texts as empty strings.
				/// OnDeserialized restores these same starting values.
				/// </summary>
				[NonSerialized]
				internal double m_cachedXValue = double.NaN;
				[NonSerialized]
				internal double m_cachedYValue = double.NaN;
				[NonSerialized]
				internal double m_cachedXLength = double.NaN;
				[NonSerialized]
				internal double m_cachedYLength = double.NaN;
				[NonSerialized]
				internal string m_cachedXText = "";
				[NonSerialized]
				internal string m_cachedYText = "";
				[NonSerialized]
				internal double m_cachedXTextSize = double.NaN;
				[NonSerialized]
				internal double m_cachedYTextSize = double.NaN;
		#endregion//Fields

	#endregion //Fields

	#region Initialization
		/// <summary>
		/// This ownerless constructor is also what CreateInstanceCore uses for Freezable copies.
		/// The owner is assigned later through SetOwners.
		/// </summary>
		public MiniScale(): this((IChartNode) null)
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner">Owner of the node</param>
		public MiniScale(IChartNode owner) : base(owner)
		{
			// The defaults are built in the constructor, not in field initializers, because each
			// one is written back to its dependency property with SetCurrentValue.
			Initialize();
		}

		private void Initialize()
		{
			// Labels of the miniscales.
			CreateDefaultLabelX();
			CreateDefaultLabelY();
			CreateDefaultOffset();
			this.CreateDefaultPreferredSize();
			// The initial colour comes from m_colorRD, which is green with alpha 160. That differs
			// from the Colors.Green registered as the property default. SetCurrentValue makes the
			// property show the real colour. The callback it raises finds m_colorUI already equal
			// and returns without marking the node dirty.
			this.m_colorUI = ColorConversions.ToWpfColor(this.m_colorRD);
			this.SetCurrentValue(ColorProperty, this.m_colorUI);
		}

		private void CreateDefaultPreferredSize()
		{
			if (this.m_preferredSize != null)
				this.m_preferredSize.Dispose();

			this.m_preferredSize = new SizeDoubleXY(this, DefaultXWidth, DefaultYHeight);
			// The field is assigned before SetCurrentValue on purpose. OnPreferredSizeChanged then
			// finds the same reference already stored and returns early, so it neither disposes
			// the new size nor marks the node dirty. The same order is kept in
			// CreateDefaultLabelX, CreateDefaultLabelY and CreateDefaultOffset.
			this.SetCurrentValue(MiniScale.PreferredSizeProperty, this.m_preferredSize);
		}

		private void SetPreferredSize(SizeDoubleXY size)
		{
			// The old size is disposed only when a different instance replaces it. Setting the
			// current instance again must not dispose the object being kept.
			if (this.m_preferredSize != null && (object)this.m_preferredSize != (object)size)
				this.m_preferredSize.Dispose();

			this.m_preferredSize = size;
			// A null size is never stored. CreateDefaultPreferredSize installs a 60 x 60 default
			// and writes it back to the property. When this runs from inside
			// OnPreferredSizeChanged, the nested callback sees the same reference and returns
			// early.
			if (this.m_preferredSize != null)
				this.m_preferredSize.SetOwners(this);
			else
				this.CreateDefaultPreferredSize();
		}
		#endregion //Initialization

	#region Methods
		/// <summary>
		/// Gets called from IDisposable.Dispose.
		/// </summary>
		/// <param name="disposing">Should be boolean true if could be from IDisposable.Dispose else false</param>
		protected override void Dispose(bool disposing)
		{
			// Child nodes are disposed only on the disposing path. The references are cleared on
			// both paths, and the base is disposed last, after the children.
			if (disposing)
			{
				if (this.m_offset != null)
					this.m_offset.Dispose();
				if (this.m_labelX != null)
					this.m_labelX.Dispose();
				if (this.m_labelY != null)
					this.m_labelY.Dispose();
				if (this.m_preferredSize != null)
					this.m_preferredSize.Dispose();
			}
			this.m_offset = null;
			this.m_labelX = null;
			this.m_labelY = null;
			this.m_preferredSize = null;
			base.Dispose (disposing);
		}

		private void CreateDefaultLabelX()
		{
			if (this.m_labelX != null)
				this.m_labelX.Dispose();

			// Default
			this.m_labelX = new Titles.MiniScaleTitle(this);
			// Both the rendering colour and the UI colour of the label are set in one call through
			// the refs.
			ChartTools.SetColorRD(ref m_labelX.m_colorRD, ColorRD.DarkCyan, ref m_labelX.m_colorUI);
			m_labelX.m_enumAlign = Alignment.Far;
			m_labelX.m_iDistance = 5; // Pixel

			// set the dp.-s to reject the updating of properties of this new set
			this.m_labelX.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.Titles.TitleBase.ColorProperty, ColorConversions.ToWpfColor(this.m_labelX.m_colorRD));
			this.m_labelX.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.Titles.MiniScaleTitle.AlignProperty, this.m_labelX.m_enumAlign);
			this.m_labelX.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.Titles.MiniScaleTitle.DistanceProperty, this.m_labelX.m_iDistance);

			// The property is set after the label is fully configured. OnLabelXChanged then finds
			// the same reference already stored and returns without disposing it.
			this.SetCurrentValue(MiniScale.LabelXProperty, this.m_labelX);
		}

		private void CreateDefaultLabelY()
		{
			if (this.m_labelY != null)
				this.m_labelY.Dispose();

			// Default
			this.m_labelY = new Titles.MiniScaleTitle(this);
			ChartTools.SetColorRD(ref m_labelY.m_colorRD, ColorRD.DarkCyan, ref m_labelY.m_colorUI);
			m_labelY.m_enumAlign = Alignment.Center;
			m_labelY.m_iDistance = 5; // Pixel

			// set the dp.-s to reject the updating of properties of this new set
			this.m_labelY.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.Titles.TitleBase.ColorProperty, ColorConversions.ToWpfColor(this.m_labelY.m_colorRD));
			this.m_labelY.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.Titles.MiniScaleTitle.AlignProperty, this.m_labelY.m_enumAlign);
			this.m_labelY.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.Titles.MiniScaleTitle.DistanceProperty, this.m_labelY.m_iDistance);
			// Same order as for label X, so OnLabelYChanged returns early.
			this.SetCurrentValue(MiniScale.LabelYProperty, this.m_labelY);
		}
		
		private void CreateDefaultOffset()
		{
			if (this.m_offset != null)
				this.m_offset.Dispose();
			this.m_offset = new PointIntXY(this, 0, 0);
			// The offset starts at 0, 0, which means no shift from the aligned position.
			this.SetCurrentValue(MiniScale.OffsetProperty, this.m_offset);
		}

		/// <summary>
		/// The binary serializer runs no constructors or field initializers, so these NonSerialized
		/// fields come back as 0 or null. They are reset here to the same starting values the
		/// initializers give. m_colorRD is rebuilt from the serialized m_colorUI so the two colour
		/// copies agree.
		/// </summary>
		[OnDeserialized()]
		private void OnDeserialized(StreamingContext context)
		{
			this.m_cachedXValue = double.NaN;
			this.m_cachedYValue = double.NaN;
			this.m_cachedXLength = double.NaN;
			this.m_cachedYLength = double.NaN;
			this.m_cachedXText = "";
			this.m_cachedYText = "";
			this.m_cachedXTextSize = double.NaN;
			this.m_cachedYTextSize = double.NaN;
			this.m_colorRD = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(this.m_colorUI);
		}

		private void SetOffset(PointIntXY offset)
		{
			// The old offset is disposed only when a different instance replaces it. A null offset
			// falls back to a new 0, 0 default, so m_offset is not left null here.
			if (this.m_offset != null && (object)this.m_offset != (object)offset)
				this.m_offset.Dispose();

			this.m_offset = offset;
			if (this.m_offset != null)
				this.m_offset.SetOwners(this);
			else
				this.CreateDefaultOffset();
		}

		private void SetLabelX(Titles.MiniScaleTitle label)
		{
			// The old label is disposed only when a different instance replaces it, so reassigning
			// the current label keeps it alive.
			if (this.m_labelX != null && (object)this.m_labelX != (object)label)
				this.m_labelX.Dispose();

			this.m_labelX = label;
			// Unlike size and offset, a null label is stored as null here. A default is only
			// created later, by SetOwners.
			if (this.m_labelX != null)
				this.m_labelX.SetOwners(this);
		}

		private void SetLabelY(Titles.MiniScaleTitle label)
		{
			if (this.m_labelY != null && (object)this.m_labelY != (object)label)
				this.m_labelY.Dispose();

			this.m_labelY = label;
			if (this.m_labelY != null)
				this.m_labelY.SetOwners(this);
		}

		/// <summary>
		/// Set subnode owners.
		/// </summary>
		/// <param name="owner">Interface of the parent node calling this method</param>
		[Description("Set subnode owners.")]
		internal override bool SetOwners(IChartNodeInt owner)
		{
			// The flags are OR-combined, so the result is true if this node or any child reports a
			// change. Label X, label Y and offset are recreated with defaults when they are null.
			// This is how a label set to null is restored.
			bool b = base.SetOwners(owner);
			if (this.m_labelX != null)
	  			b |= this.m_labelX.SetOwners(this);
			else
				this.CreateDefaultLabelX();
			if (this.m_labelY != null)
	  			b |= this.m_labelY.SetOwners(this);
			else
				this.CreateDefaultLabelY();
			if (this.m_offset != null)
	  			b |= this.m_offset.SetOwners(this);
			else
				this.CreateDefaultOffset();
			return b;
		}

		/// <summary>
		/// Gets a string representation for this Miniscale.
		/// </summary>
		/// <returns>String representation of miniscale</returns>
		public override string ToString()
		{
			return "";
		}
	#endregion //Methods

	#region Event handlers

		/// <summary>
		/// Every callback below follows one pattern. It compares against the mirror field and
		/// returns early when nothing changed, so no needless repaint is requested. Otherwise it
		/// updates the field and marks the appearance dirty.
		/// </summary>
		internal static void OnVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			MiniScale miniscale = (MiniScale) d;
			bool value = (bool) e.NewValue;
			if (miniscale.m_bVisible == value)
				return;
			miniscale.m_bVisible = value;
			miniscale.SetDirty(StateDirty.Appearance, null);
		}

		internal static void OnColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			MiniScale miniscale = (MiniScale) d;
			Color value = (Color) e.NewValue;
			if (miniscale.m_colorUI == value)
				return;
			// The UI colour and the rendering colour are updated together through the refs, so
			// both copies stay in step.
			ChartTools.SetColorUI(ref miniscale.m_colorUI, value, ref miniscale.m_colorRD);
			miniscale.SetDirty(StateDirty.Appearance, null);
		}

		internal static void OnDirectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			MiniScale miniscale = (MiniScale) d;
			VerticalDirection value = (VerticalDirection) e.NewValue;
			if (miniscale.m_enumDirection == value)
				return;
			miniscale.m_enumDirection = value;
			miniscale.SetDirty(StateDirty.Appearance, null);
		}

		internal static void OnShowXChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			MiniScale miniscale = (MiniScale) d;
			bool value = (bool) e.NewValue;
			if (miniscale.m_bShowX == value)
				return;
			miniscale.m_bShowX = value;
			miniscale.SetDirty(StateDirty.Appearance, null);
		}

		internal static void OnShowYChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			MiniScale miniscale = (MiniScale) d;
			bool value = (bool) e.NewValue;
			if (miniscale.m_bShowY == value)
				return;
			miniscale.m_bShowY = value;
			miniscale.SetDirty(StateDirty.Appearance, null);
		}

		internal static void OnPreferredSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			MiniScale miniscale = (MiniScale) d;
			SizeDoubleXY value = (SizeDoubleXY) e.NewValue;
			// Size, offset and labels are compared by reference, not by value. An equal but
			// distinct instance still replaces the old one, and the old one is disposed.
			if ((object)miniscale.m_preferredSize == (object)value)
				return;
			miniscale.SetPreferredSize(value);
			miniscale.SetDirty(StateDirty.Appearance, null);
		}

		internal static void OnThicknessChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			MiniScale miniscale = (MiniScale) d;
			int value = (int) e.NewValue;
			if (miniscale.m_iThickness == value)
				return;
			miniscale.m_iThickness = value;
			miniscale.SetDirty(StateDirty.Appearance, null);
		}

		internal static void OnVerticalAlignChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			MiniScale miniscale = (MiniScale) d;
			AlignmentVertical value = (AlignmentVertical) e.NewValue;
			if (miniscale.m_enumVertAlign == value)
				return;
			miniscale.m_enumVertAlign = value;
			miniscale.SetDirty(StateDirty.Appearance, null);
		}

		internal static void OnHorizontalAlignChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			MiniScale miniscale = (MiniScale) d;
			AlignmentHorizontal value = (AlignmentHorizontal) e.NewValue;
			if (miniscale.m_enumHorizAlign == value)
				return;
			miniscale.m_enumHorizAlign = value;
			miniscale.SetDirty(StateDirty.Appearance, null);
		}

		internal static void OnOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			MiniScale miniscale = (MiniScale) d;
			PointIntXY value = (PointIntXY) e.NewValue;
			if ((object)miniscale.m_offset == (object)value)
				return;
			miniscale.SetOffset(value);
			miniscale.SetDirty(StateDirty.Appearance, null);
		}

		internal static void OnLabelXChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			MiniScale miniscale = (MiniScale) d;
			Titles.MiniScaleTitle value = (Titles.MiniScaleTitle) e.NewValue;
			if ((object)miniscale.m_labelX == (object)value)
				return;
			miniscale.SetLabelX(value);
			miniscale.SetDirty(StateDirty.Appearance, null);
		}

		internal static void OnLabelYChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			MiniScale miniscale = (MiniScale) d;
			Titles.MiniScaleTitle value = (Titles.MiniScaleTitle) e.NewValue;
			if ((object)miniscale.m_labelY == (object)value)
				return;
			miniscale.SetLabelY(value);
			miniscale.SetDirty(StateDirty.Appearance, null);
		}
		#endregion //Event Handlers

	#region Properties
		/// <summary>
		/// Visibility of the Miniscale.
		/// </summary>
		public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register("Visible"
          , typeof(bool), typeof(MiniScale), new PropertyMetadata(false, new PropertyChangedCallback(OnVisibleChanged)));

		/// <summary>
		/// Gets or sets is miniscale visible or not. This is a dependency property.
		/// </summary>
		[Description("Gets or sets is miniscale visible or not. This is a dependency property.")]
		public bool Visible
		{
			get
			{
				return (bool) this.GetValue(VisibleProperty);
			}
			set
			{
				this.SetValue(VisibleProperty, value);
			}
		}

		/// <summary>
		/// Color of the Miniscale.
		/// </summary>
		public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color"
          , typeof(Color), typeof(MiniScale), new PropertyMetadata(Colors.Green, new PropertyChangedCallback(OnColorChanged)));

		/// <summary>
		/// Gets or sets color. This is a dependency property.
		/// </summary>
		[Description("Gets or sets color. This is a dependency property.")]
		public System.Windows.Media.Color Color
		{
			get
			{
				return (System.Windows.Media.Color)this.GetValue(ColorProperty);
			}
			set
			{
				this.SetValue(ColorProperty, value);
			}
		}

		/// <summary>
		/// Vertical direction of the Y line.
		/// </summary>
		public static readonly DependencyProperty DirectionProperty = DependencyProperty.Register("Direction"
          , typeof(VerticalDirection), typeof(MiniScale), new PropertyMetadata(VerticalDirection.Up, new PropertyChangedCallback(OnDirectionChanged)));

		/// <summary>
		/// Gets or sets Y line direction. This is a dependency property.
		/// </summary>
		[Description("Gets or sets Y line direction. This is a dependency property.")]
		public VerticalDirection Direction
		{
			get
			{
				return (VerticalDirection) this.GetValue(DirectionProperty);
			}
			set
			{
				this.SetValue(DirectionProperty, value);
			}
		}

		/// <summary>
		/// Sets the X dimension visibility status.
		/// </summary>
		public static readonly DependencyProperty ShowXProperty = DependencyProperty.Register("ShowX"
          , typeof(bool), typeof(MiniScale), new PropertyMetadata(true, new PropertyChangedCallback(OnShowXChanged)));

		/// <summary>
		/// Gets or sets if show X dimension. This is a dependency property.
		/// </summary>
		[Description("Gets or sets if show X dimension. This is a dependency property.")]
		public bool ShowX
		{
			get
			{
				return (bool) this.GetValue(ShowXProperty);
			}
			set
			{
				this.SetValue(ShowXProperty, value);
			}
		}

		/// <summary>
		/// Sets the Y dimension visibility status.
		/// </summary>
		public static readonly DependencyProperty ShowYProperty = DependencyProperty.Register("ShowY"
          , typeof(bool), typeof(MiniScale), new PropertyMetadata(true, new PropertyChangedCallback(OnShowYChanged)));

		/// <summary>
		/// Gets or sets if show Y dimension. This is a dependency property.
		/// </summary>
		[Description("Gets or sets if show Y dimension. This is a dependency property.")]
		public bool ShowY
		{
			get
			{
				return (bool) this.GetValue(ShowYProperty);
			}
			set
			{
				this.SetValue(ShowYProperty, value);
			}
		}

		/// <summary>
		/// Mini scale's preferred size.
		/// </summary>
		public static readonly DependencyProperty PreferredSizeProperty = DependencyProperty.Register("PreferredSize"
          , typeof(SizeDoubleXY), typeof(MiniScale), new PropertyMetadata(null, new PropertyChangedCallback(OnPreferredSizeChanged)));

		/// <summary>
		/// Gets or sets preferred size. This is a dependency property.
		/// </summary>
		[Description("Gets or sets preferred size. This is a dependency property.")]
		public SizeDoubleXY PreferredSize
		{
			get
			{
				return (SizeDoubleXY) this.GetValue(PreferredSizeProperty);
			}
			set
			{
				this.SetValue(PreferredSizeProperty, value);
			}
		}

		/// <summary>
		/// Thickness of the dimension lines.
		/// </summary>
		public static readonly DependencyProperty ThicknessProperty = RegisterProperty<int, MiniScale>("Thickness"
          , 4, new PropertyChangedCallback(OnThicknessChanged), new CoerceValueHandler(CoerceThickness), null);

		/// <summary>
		/// Gets or sets dimension lines thickness. This is a dependency property.
		/// </summary>
		[Description("Gets or sets dimension lines thickness. This is a dependency property.")]
		public int Thickness
		{
			get
			{
				return (int) this.GetValue(ThicknessProperty);
			}
			set
			{
				this.SetValue(ThicknessProperty, value);
			}
		}

		/// <summary>
		/// MiniScale's vertical alignment.
		/// </summary>
		public static readonly DependencyProperty VerticalAlignProperty = DependencyProperty.Register("VerticalAlign"
          , typeof(AlignmentVertical), typeof(MiniScale), new PropertyMetadata(AlignmentVertical.Center, new PropertyChangedCallback(OnVerticalAlignChanged)));

		/// <summary>
		/// Gets or sets vertical alignment. This is a dependency property.
		/// </summary>
		[Description("Gets or sets vertical alignment. This is a dependency property.")]
		public AlignmentVertical VerticalAlign
		{
			get
			{
				return (AlignmentVertical) this.GetValue(VerticalAlignProperty);
			}
			set
			{
				this.SetValue(VerticalAlignProperty, value);
			}
		}

		/// <summary>
		/// MiniScale's horizontal alignment.
		/// </summary>
		public static readonly DependencyProperty HorizontalAlignProperty = DependencyProperty.Register("HorizontalAlign"
          , typeof(AlignmentHorizontal), typeof(MiniScale), new PropertyMetadata(AlignmentHorizontal.Right, new PropertyChangedCallback(OnHorizontalAlignChanged)));

		/// <summary>
		/// Gets or sets horizontal alignment. This is a dependency property.
		/// </summary>
		[Description("Gets or sets horizontal alignment. This is a dependency property.")]
		public AlignmentHorizontal HorizontalAlign
		{
			get
			{
				return (AlignmentHorizontal) this.GetValue(HorizontalAlignProperty);
			}
			set
			{
				this.SetValue(HorizontalAlignProperty, value);
			}
		}

		/// <summary>
		/// MiniScale's axis offsets from the horizontal and vertical alignments.
		/// </summary>
		public static readonly DependencyProperty OffsetProperty = DependencyProperty.Register("Offset"
          , typeof(PointIntXY), typeof(MiniScale), new PropertyMetadata(null, new PropertyChangedCallback(OnOffsetChanged)));

		/// <summary>
		/// Gets or sets offset from position set by HorizontalAlign and VerticalAlign. This is a dependency property.
		/// </summary>
		[Description("Gets or sets offset from position set by HorizontalAlign and VerticalAlign. This is a dependency property.")]
		public PointIntXY Offset
		{
			get
			{
				return (PointIntXY) this.GetValue(OffsetProperty);
			}
			set
			{
				this.SetValue(OffsetProperty, value);
			}
		}

		/// <summary>
		/// Axis label for X-axis.
		/// </summary>
		public static readonly DependencyProperty LabelXProperty = DependencyProperty.Register("LabelX"
          , typeof(Titles.MiniScaleTitle), typeof(MiniScale), new PropertyMetadata(null, new PropertyChangedCallback(OnLabelXChanged)));

		/// <summary>
		/// Gets or sets X dimension label style. This is a dependency property.
		/// </summary>
		[Description("Gets or sets X dimension label style. This is a dependency property.")]
		public Titles.MiniScaleTitle LabelX
		{
			get
			{
				return (Titles.MiniScaleTitle) this.GetValue(LabelXProperty);
			}
			set
			{
				this.SetValue(LabelXProperty, value);
			}
		}

		/// <summary>
		/// Axis label for Y-axis.
		/// </summary>
		public static readonly DependencyProperty LabelYProperty = DependencyProperty.Register("LabelY"
          , typeof(Titles.MiniScaleTitle), typeof(MiniScale), new PropertyMetadata(null, new PropertyChangedCallback(OnLabelYChanged)));

		/// <summary>
		/// Gets or sets Y dimension label style. This is a dependency property.
		/// </summary>
		[Description("Gets or sets Y dimension label style. This is a dependency property.")]
		public Titles.MiniScaleTitle LabelY
		{
			get
			{
				return (Titles.MiniScaleTitle) this.GetValue(LabelYProperty);
			}
			set
			{
				this.SetValue(LabelYProperty, value);
			}
		}
		#endregion //Properties

	#region Freezable

		/// <summary>
		/// Freezable copies start from the ownerless constructor, which builds all the defaults.
		/// </summary>
		protected override Freezable CreateInstanceCore()
		{
			return new MiniScale();
		}

		/// <summary>
		/// Thickness is clamped to the range 1 to 20 pixels. For example, 0 becomes 1, 25 becomes
		/// 20 and 7 stays 7.
		/// </summary>
		internal static object CoerceThickness(DependencyObject d, object baseValue)
		{
			int thick = (int) baseValue;
			if (thick < 1)
				thick = 1;
			else if (thick > 20)
				thick = 20;
			return thick;
		}
		#endregion //Freezable
	}
	#endregion //MiniScale
}
