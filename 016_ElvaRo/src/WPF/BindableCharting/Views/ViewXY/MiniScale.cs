using System;
using System.Windows.Media;
using System.Windows;
using System.ComponentModel;
using ElvaRo.RenderingDefinitions;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.WPF.BindableCharting.Titles;
using ElvaRo.WPF.BindableCharting.TypeConverters;

namespace ElvaRo.WPF.BindableCharting.Views.ViewXY
{
    /// <summary>
    /// MiniScale represents a miniature axes equivalent.
    /// </summary>
    [TypeConverter(typeof(GeneralTypeConverter)), Description("Miniscale represents a miniature axes equivalent."), Serializable]
    public class MiniScale : ChartNode
    {
        #region - Construction & Initialization & Destruction -

        /// <summary>
        /// MiniScale represents a miniature axes equivalent.
        /// </summary>
        public MiniScale()
            : this(null)
        {
        }

        /// <summary>
        /// MiniScale represents a miniature axes equivalent.
        /// </summary>
        /// <param name="owner">Owner node.</param>
        public MiniScale(IChartNode owner)
            : base(owner)
        {
            // Initialize object.
            #region Initialize object

            this.Initialize();

            #endregion
        }

        /// <summary>
        /// Object initialization.
        /// </summary>
        private void Initialize()
        {
            // New objects.
            #region New objects

            this.NewLabelX();
            // Each New method sets its field before calling SetCurrentValue, so its change
            // callback returns early and Update is not called during construction.
            this.NewLabelY();
            this.NewOffset();
            this.NewPreferredSize();

            #endregion

            // Convert color to UI representation.
            #region Convert color to UI representation.

            this.m_colorUI = m_color.ToPlatColor();
            // m_colorUI is assigned before SetCurrentValue, so OnColorPropertyChanged sees an
            // equal value and returns without calling Update. SetCurrentValue also leaves any
            // local value or binding in place. The starting Color therefore comes from m_color,
            // not from the Colors.Green metadata default.
            this.SetCurrentValue(ColorProperty, this.m_colorUI);

            #endregion
        }

        /// <summary>
        /// Create new PreferredSize.
        /// </summary>
        private void NewPreferredSize()
        {
            // Any previous size object is disposed before being replaced, so each MiniScale owns
            // exactly one.
            if (this.m_preferredSize != null)
                this.m_preferredSize.Dispose();

            // The default preferred size is 60 by 60.
            this.m_preferredSize = new SizeDoubleXY(this, 60.0, 60.0);
            // m_preferredSize already holds this object, so OnPreferredSizePropertyChanged returns
            // at its equality check instead of calling SetPreferredSize, which would otherwise try
            // to dispose and re-own it.
            this.SetCurrentValue(PreferredSizeProperty, this.m_preferredSize);
        }

        /// <summary>
        /// Set a new PreferredSize object.
        /// </summary>
        /// <param name="value">New PreferredSize object.</param>
        private void SetPreferredSize(SizeDoubleXY value)
        {
            // Remove old object.
            if (this.m_preferredSize != null &&
                this.m_preferredSize != value)
                this.m_preferredSize.Dispose();

            // Store value.
            this.m_preferredSize = value;

            // If new value given, store it.
            if (this.m_preferredSize != null)
                this.m_preferredSize.SetSubNodeOwners(this);
            // Create new object by default.
            else
                this.NewPreferredSize();
        }

        /// <summary>
        /// Destructor.
        /// </summary>
        /// <param name="disposing">Do objects need to be disposed manually?</param>
        protected override void Dispose(bool disposing)
        {
            // Owned sub-objects are disposed only on an explicit dispose. On the finalizer path
            // they are just dropped.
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
            // The fields are nulled in both cases, so later code sees null rather than a disposed
            // object.
            this.m_offset = null;
            this.m_labelX = null;
            this.m_labelY = null;
            this.m_preferredSize = null;

            // The base class is disposed last, after the owned objects are released.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Create new LabelX.
        /// </summary>
        private void NewLabelX()
        {
            // Remove old object.
            if (this.m_labelX != null)
                this.m_labelX.Dispose();

            // Set new object.
            this.m_labelX = new MiniScaleTitle(this);

            // Init default values.
            ChartTools.SetColorRD(ref this.m_labelX.m_color, ColorRD.DarkCyan, ref this.m_labelX.m_colorUI);

            // The X label is aligned Far and the Y label Center, both 5 units from their line. The
            // fields and the dependency properties below are given the same values so they agree
            // from the start.
            this.m_labelX.m_enumAlign = Alignment.Far;
            this.m_labelX.m_iDistance = 5;

            // The color is read back from m_color after ChartTools.SetColor has filled both
            // color fields, so the property value matches them.
            this.m_labelX.SetCurrentValue(TitleBase.ColorProperty, this.m_labelX.m_color.ToPlatColor());
            this.m_labelX.SetCurrentValue(MiniScaleTitle.AlignProperty, this.m_labelX.m_enumAlign);
            this.m_labelX.SetCurrentValue(MiniScaleTitle.DistanceProperty, this.m_labelX.m_iDistance);

            // m_labelX already references this object, so OnLabelXPropertyChanged returns early.
            // It neither disposes it through SetLabelX nor calls Update.
            this.SetCurrentValue(LabelXProperty, this.m_labelX);
        }

        /// <summary>
        /// Create new LabelY.
        /// </summary>
        private void NewLabelY()
        {
            // Remove old object.
            if (this.m_labelY != null)
                this.m_labelY.Dispose();

            // Set new object.
            this.m_labelY = new MiniScaleTitle(this);

            // Init default values.
            ChartTools.SetColorRD(ref this.m_labelY.m_color, ColorRD.DarkCyan, ref this.m_labelY.m_colorUI);

            this.m_labelY.m_enumAlign = Alignment.Center;
            this.m_labelY.m_iDistance = 5;

            this.m_labelY.SetCurrentValue(TitleBase.ColorProperty, this.m_labelY.m_color.ToPlatColor());
            this.m_labelY.SetCurrentValue(MiniScaleTitle.AlignProperty, this.m_labelY.m_enumAlign);
            this.m_labelY.SetCurrentValue(MiniScaleTitle.DistanceProperty, this.m_labelY.m_iDistance);

            // Same early return as for LabelX: the field already holds the new label when the
            // property is set.
            this.SetCurrentValue(LabelYProperty, this.m_labelY);
        }

        /// <summary>
        /// Create new offset.
        /// </summary>
        private void NewOffset()
        {
            // Remove old object.
            if (this.m_offset != null)
                this.m_offset.Dispose();

            // Set new object.
            this.m_offset = new PointIntXY(this, 0, 0);

            // The field is set first so OnOffsetPropertyChanged returns at its equality check and
            // does not re-enter SetOffset.
            this.SetCurrentValue(OffsetProperty, this.m_offset);
        }

        /// <summary>
        /// Called after deserialization.
        /// </summary>
        /// <param name="value">Context</param>
        [System.Runtime.Serialization.OnDeserialized]
        private void OnDeserialized(System.Runtime.Serialization.StreamingContext value)
        {
            // Restore default values for non-serialized values.

            this.m_fScaleMinX = double.NaN;
            // These fields are NonSerialized, so deserialization leaves them at 0 or null instead
            // of their field initializers. They are reset here to the same NaN and empty-string
            // defaults the initializers give.
            this.m_fScaleMaxX = double.NaN;
            this.m_fScaleMinY = double.NaN;
            this.m_fScaleMaxY = double.NaN;
            this.m_strStringRepresentationMinX = "";
            this.m_strStringRepresentationMaxX = "";
            this.m_fScaleMinLogX = double.NaN;
            this.m_fScaleMaxLogX = double.NaN;

            // Convert color to rendering color.
            this.m_color = this.m_colorUI.ToColorRD();
        }

        /// <summary>
        /// Set a new Offset object.
        /// </summary>
        /// <param name="value">New Offset object.</param>
        private void SetOffset(PointIntXY value)
        {
            // Remove old object.
            if (this.m_offset != null &&
                this.m_offset != value)
                this.m_offset.Dispose();

            // Store value.
            this.m_offset = value;

            // If new value given, store it.
            if (this.m_offset != null)
                this.m_offset.SetSubNodeOwners(this);
            // Create new object by default.
            else
                this.NewOffset();
        }

        /// <summary>
        /// Set a new LabelX object.
        /// </summary>
        /// <param name="value">New LabelX object.</param>
        private void SetLabelX(MiniScaleTitle value)
        {
            // Remove old object.
            if (this.m_labelX != null &&
                this.m_labelX != value)
                this.m_labelX.Dispose();

            // Store value.
            this.m_labelX = value;

            // A null label is stored as null here, with no default object created. It stays null
            // until SetOwner runs, which then calls NewLabelX.
            if (this.m_labelX != null)
                this.m_labelX.SetSubNodeOwners(this);
        }

        /// <summary>
        /// Set a new LabelY object.
        /// </summary>
        /// <param name="value">New LabelY object.</param>
        private void SetLabelY(MiniScaleTitle value)
        {
            // Remove old object.
            if (this.m_labelY != null &&
                this.m_labelY != value)
                this.m_labelY.Dispose();

            // Store value.
            this.m_labelY = value;

            // As with LabelX, null is stored as is. SetOwner later replaces it with a new default
            // label.
            if (this.m_labelY != null)
                this.m_labelY.SetSubNodeOwners(this);
        }

        #endregion

        #region - Dependency properties -

        #region - Visible -

        /// <summary>
        /// Identifies the Visible dependency property.
        /// </summary>
        public static readonly DependencyProperty VisibleProperty =
            DependencyProperty.Register("Visible", typeof(bool), typeof(MiniScale), new PropertyMetadata(false, OnVisiblePropertyChanged));

        /// <summary>
        /// Called when property Visible changes.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Event attributes.</param>
        private static void OnVisiblePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // The cast holds because these properties are registered with MiniScale as the owner
            // type.
            MiniScale node = (MiniScale)sender;

            bool value = (bool)e.NewValue;

            // The equality guard skips Update when the value has not really changed.
            if (node.m_bVisible == value)
                return;

            // Store new value.
            node.m_bVisible = value;

            // Update.
            node.InvalidateChart();
        }

        /// <summary>
        /// Gets or sets is miniscale visible or not. This is a dependency property.
        /// </summary>
        [DefaultValue(false), Description("Gets or sets is miniscale visible or not. This is a dependency property.")]
        public bool Visible
        {
            get
            {
                // Reads the dependency property value. The m_bVisible field is kept equal to it by
                // OnVisiblePropertyChanged.
                return (bool)this.GetValue(VisibleProperty);
            }
            set
            {
                this.SetValue(VisibleProperty, value);
            }
        }

        #endregion

        #region - Color -

        /// <summary>
        /// Identifies the Color dependency property.
        /// </summary>
        public static readonly DependencyProperty ColorProperty =
            DependencyProperty.Register("Color", typeof(System.Windows.Media.Color), typeof(MiniScale), new PropertyMetadata(System.Windows.Media.Colors.Green, OnColorPropertyChanged));

        /// <summary>
        /// Called when property Color changes.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Event attributes.</param>
        private static void OnColorPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            MiniScale node = (MiniScale)sender;

            Color value = (Color)e.NewValue;

            // Compares against the UI color. ChartTools.SetColor then updates both m_colorUI and
            // m_color.
            if (node.m_colorUI == value)
                return;

            // Store new value.
            ChartTools.SetColor(ref node.m_colorUI, value, ref node.m_color);

            // Update.
            node.InvalidateChart();
        }

        /// <summary>
        /// Gets or sets color. This is a dependency property.
        /// </summary>
        [Description("Gets or sets color. This is a dependency property.")]
        public Color Color
        {
            get
            {
                return (Color)this.GetValue(ColorProperty);
            }
            set
            {
                this.SetValue(ColorProperty, value);
            }
        }

        #endregion

        #region - Direction -

        /// <summary>
        /// Identifies the Direction dependency property.
        /// </summary>
        public static readonly DependencyProperty DirectionProperty =
            DependencyProperty.Register("Direction", typeof(VerticalDirection), typeof(MiniScale), new PropertyMetadata(VerticalDirection.Up, OnDirectionPropertyChanged));

        /// <summary>
        /// Called when property Direction changes.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Event attributes.</param>
        private static void OnDirectionPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            MiniScale node = (MiniScale)sender;

            VerticalDirection value = (VerticalDirection)e.NewValue;

            if (node.m_enumDirection == value)
                return;

            // Store new value.
            node.m_enumDirection = value;

            // Update.
            node.InvalidateChart();
        }

        /// <summary>
        /// Gets or sets Y line direction. This is a dependency property.
        /// </summary>
        [DefaultValue(VerticalDirection.Up), Description("Gets or sets Y line direction. This is a dependency property.")]
        public VerticalDirection Direction
        {
            get
            {
                return (VerticalDirection)this.GetValue(DirectionProperty);
            }
            set
            {
                this.SetValue(DirectionProperty, value);
            }
        }

        #endregion

        #region - ShowX -

        /// <summary>
        /// Identifies the ShowX dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowXProperty =
            DependencyProperty.Register("ShowX", typeof(bool), typeof(MiniScale), new PropertyMetadata(true, OnShowXPropertyChanged));

        /// <summary>
        /// Called when property ShowX changes.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Event attributes.</param>
        private static void OnShowXPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            MiniScale node = (MiniScale)sender;

            bool value = (bool)e.NewValue;

            if (node.m_bShowX == value)
                return;

            // Store new value.
            node.m_bShowX = value;

            // Update.
            node.InvalidateChart();
        }

        /// <summary>
        /// Gets or sets if show X dimension. This is a dependency property.
        /// </summary>
        [DefaultValue(true), Description("Gets or sets if show X dimension. This is a dependency property.")]
        public bool ShowX
        {
            get
            {
                return (bool)this.GetValue(ShowXProperty);
            }
            set
            {
                this.SetValue(ShowXProperty, value);
            }
        }

        #endregion

        #region - ShowY -

        /// <summary>
        /// Identifies the ShowY dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowYProperty =
            DependencyProperty.Register("ShowY", typeof(bool), typeof(MiniScale), new PropertyMetadata(true, OnShowYPropertyChanged));

        /// <summary>
        /// Called when property ShowY changes.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Event attributes.</param>
        private static void OnShowYPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            MiniScale node = (MiniScale)sender;

            bool value = (bool)e.NewValue;

            if (node.m_bShowY == value)
                return;

            // Store new value.
            node.m_bShowY = value;

            // Update.
            node.InvalidateChart();
        }

        /// <summary>
        /// Gets or sets if show Y dimension. This is a dependency property.
        /// </summary>
        [DefaultValue(true), Description("Gets or sets if show Y dimension. This is a dependency property.")]
        public bool ShowY
        {
            get
            {
                return (bool)this.GetValue(ShowYProperty);
            }
            set
            {
                this.SetValue(ShowYProperty, value);
            }
        }

        #endregion

        #region - PreferredSize -

        /// <summary>
        /// Identifies the PreferredSize dependency property.
        /// </summary>
        public static readonly DependencyProperty PreferredSizeProperty =
            DependencyProperty.Register("PreferredSize", typeof(SizeDoubleXY), typeof(MiniScale), new PropertyMetadata(null, OnPreferredSizePropertyChanged));

        /// <summary>
        /// Called when property PreferredSize changes.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Event attributes.</param>
        private static void OnPreferredSizePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            MiniScale node = (MiniScale)sender;

            // The new size object may be null. SetPreferredSize handles that by creating a
            // default.
            SizeDoubleXY value = (SizeDoubleXY)e.NewValue;

            // When SetPreferredSize is given null, it calls NewPreferredSize, which raises this
            // callback again with the new object. That inner call stops here because the field
            // already matches, and the outer call then runs Update once.
            if (node.m_preferredSize == value)
                return;

            // Store new value.
            node.SetPreferredSize(value);

            // Update.
            node.InvalidateChart();
        }

        /// <summary>
        /// Gets or sets preferred size. This is a dependency property.
        /// </summary>
        [Description("Gets or sets preferred size. This is a dependency property.")]
        public SizeDoubleXY PreferredSize
        {
            get
            {
                return (SizeDoubleXY)this.GetValue(PreferredSizeProperty);
            }
            set
            {
                this.SetValue(PreferredSizeProperty, value);
            }
        }

        #endregion

        #region - Thickness -

        /// <summary>
        /// Identifies the Thickness dependency property.
        /// </summary>
        public static readonly DependencyProperty ThicknessProperty =
            RegisterDependencyProperty<int, MiniScale>("Thickness", 4, OnThicknessPropertyChanged,
            delegate(DependencyObject d, object v) // OnCoerce.
            {
                int value = (int)v;

                // The coerce delegate clamps Thickness to 1..20 before the change callback runs.
                // For example, 0 becomes 1, 35 becomes 20, and 7 stays 7.
                if (value < 1)
                    value = 1;
                else if (value > 20)
                    value = 20;

                return value;
            },
            null); // OnValidate

        /// <summary>
        /// Called when property Thickness changes.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Event attributes.</param>
        private static void OnThicknessPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            MiniScale node = (MiniScale)sender;

            int value = (int)e.NewValue;

            // e.NewValue is already the coerced value, so m_iThickness is always within 1..20.
            if (node.m_iThickness == value)
                return;

            // Store new value.
            node.m_iThickness = value;

            // Update.
            node.InvalidateChart();
        }

        /// <summary>
        /// Gets or sets dimension lines thickness. This is a dependency property.
        /// </summary>
        [DefaultValue(4), Description("Gets or sets dimension lines thickness. This is a dependency property.")]
        public int Thickness
        {
            get
            {
                return (int)this.GetValue(ThicknessProperty);
            }
            set
            {
                this.SetValue(ThicknessProperty, value);
            }
        }

        #endregion

        #region - VerticalAlign -

        /// <summary>
        /// Identifies the VerticalAlign dependency property.
        /// </summary>
        public static readonly DependencyProperty VerticalAlignProperty =
            DependencyProperty.Register("VerticalAlign", typeof(AlignmentVertical), typeof(MiniScale), new PropertyMetadata(AlignmentVertical.Center, OnVerticalAlignPropertyChanged));

        /// <summary>
        /// Called when property VerticalAlign changes.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Event attributes.</param>
        private static void OnVerticalAlignPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            MiniScale node = (MiniScale)sender;

            AlignmentVertical value = (AlignmentVertical)e.NewValue;

            if (node.m_enumVertAlign == value)
                return;

            // Store new value.
            node.m_enumVertAlign = value;

            // Update.
            node.InvalidateChart();
        }

        /// <summary>
        /// Gets or sets vertical alignment. This is a dependency property.
        /// </summary>
        [DefaultValue(AlignmentVertical.Center), Description("Gets or sets vertical alignment. This is a dependency property.")]
        public AlignmentVertical VerticalAlign
        {
            get
            {
                return (AlignmentVertical)this.GetValue(VerticalAlignProperty);
            }
            set
            {
                this.SetValue(VerticalAlignProperty, value);
            }
        }

        #endregion

        #region - HorizontalAlign -

        /// <summary>
        /// Identifies the HorizontalAlign dependency property.
        /// </summary>
        public static readonly DependencyProperty HorizontalAlignProperty =
            DependencyProperty.Register("HorizontalAlign", typeof(AlignmentHorizontal), typeof(MiniScale), new PropertyMetadata(AlignmentHorizontal.Right, OnHorizontalAlignPropertyChanged));

        /// <summary>
        /// Called when property HorizontalAlign changes.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Event attributes.</param>
        private static void OnHorizontalAlignPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            MiniScale node = (MiniScale)sender;

            AlignmentHorizontal value = (AlignmentHorizontal)e.NewValue;

            if (node.m_enumHorizAlign == value)
                return;

            // Store new value.
            node.m_enumHorizAlign = value;

            // Update.
            node.InvalidateChart();
        }

        /// <summary>
        /// Gets or sets horizontal alignment. This is a dependency property.
        /// </summary>
        [DefaultValue(AlignmentHorizontal.Right), Description("Gets or sets horizontal alignment. This is a dependency property.")]
        public AlignmentHorizontal HorizontalAlign
        {
            get
            {
                return (AlignmentHorizontal)this.GetValue(HorizontalAlignProperty);
            }
            set
            {
                this.SetValue(HorizontalAlignProperty, value);
            }
        }

        #endregion

        #region - Offset -

        /// <summary>
        /// Identifies the Offset dependency property.
        /// </summary>
        public static readonly DependencyProperty OffsetProperty =
            DependencyProperty.Register("Offset", typeof(PointIntXY), typeof(MiniScale), new PropertyMetadata(null, OnOffsetPropertyChanged));

        /// <summary>
        /// Called when property Offset changes.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Event attributes.</param>
        private static void OnOffsetPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            MiniScale node = (MiniScale)sender;

            PointIntXY value = (PointIntXY)e.NewValue;

            // Reassigning the current offset object does nothing, so an object that is still in
            // use is not disposed.
            if (node.m_offset == value)
                return;

            // Store new value.
            node.SetOffset(value);

            // Update.
            node.InvalidateChart();
        }

        /// <summary>
        /// Gets or sets offset from position set by HorizontalAlign and VerticalAlign. This is a dependency property.
        /// </summary>
        [Description("Gets or sets offset from position set by HorizontalAlign and VerticalAlign. This is a dependency property.")]
        public PointIntXY Offset
        {
            get
            {
                return (PointIntXY)this.GetValue(OffsetProperty);
            }
            set
            {
                this.SetValue(OffsetProperty, value);
            }
        }

        #endregion

        #region - LabelX -

        /// <summary>
        /// Identifies the LabelX dependency property.
        /// </summary>
        public static readonly DependencyProperty LabelXProperty =
            DependencyProperty.Register("LabelX", typeof(MiniScaleTitle), typeof(MiniScale), new PropertyMetadata(null, OnLabelXPropertyChanged));

        /// <summary>
        /// Called when property LabelX changes.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Event attributes.</param>
        private static void OnLabelXPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            MiniScale node = (MiniScale)sender;

            MiniScaleTitle value = (MiniScaleTitle)e.NewValue;

            // Assigning the same label again returns here, so the label is neither disposed nor
            // redrawn.
            if (node.m_labelX == value)
                return;

            // Store new value.
            node.SetLabelX(value);

            // Update.
            node.InvalidateChart();
        }

        /// <summary>
        /// Gets or sets X dimension label style. This is a dependency property.
        /// </summary>
        [Description("Gets or sets X dimension label style. This is a dependency property.")]
        public MiniScaleTitle LabelX
        {
            get
            {
                return (MiniScaleTitle)this.GetValue(LabelXProperty);
            }
            set
            {
                this.SetValue(LabelXProperty, value);
            }
        }

        #endregion

        #region - LabelY -

        /// <summary>
        /// Identifies the LabelY dependency property.
        /// </summary>
        public static readonly DependencyProperty LabelYProperty =
            DependencyProperty.Register("LabelY", typeof(MiniScaleTitle), typeof(MiniScale), new PropertyMetadata(null, OnLabelYPropertyChanged));

        /// <summary>
        /// Called when property LabelY changes.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Event attributes.</param>
        private static void OnLabelYPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            MiniScale node = (MiniScale)sender;

            MiniScaleTitle value = (MiniScaleTitle)e.NewValue;

            if (node.m_labelY == value)
                return;

            // Store new value.
            node.SetLabelY(value);

            // Update.
            node.InvalidateChart();
        }

        /// <summary>
        /// Gets or sets Y dimension label style. This is a dependency property.
        /// </summary>
        [Description("Gets or sets Y dimension label style. This is a dependency property.")]
        public MiniScaleTitle LabelY
        {
            get
            {
                return (MiniScaleTitle)this.GetValue(LabelYProperty);
            }
            set
            {
                this.SetValue(LabelYProperty, value);
            }
        }

        #endregion


        #endregion

        #region - Private fields -

        /// <summary>
        /// Matches the VisibleProperty default of false. The field is written only by
        /// OnVisiblePropertyChanged.
        /// </summary>
        internal bool m_bVisible; // Default state is false.

        #region - Visually invisible objects -

        /// <summary>
        /// Offset never stays null. SetOffset and SetOwner both replace null with a new zero
        /// offset.
        /// </summary>
        internal PointIntXY m_offset;

        #endregion

        internal Color m_colorUI;

        /// <summary>
        /// This field starts at the enum's default value, while DirectionProperty defaults to
        /// VerticalDirection.Up. The field is written only by OnDirectionPropertyChanged.
        /// </summary>
        internal VerticalDirection m_enumDirection;

        /// <summary>
        /// A null PreferredSize is replaced by a new 60 by 60 object in SetPreferredSize.
        /// </summary>
        internal SizeDoubleXY m_preferredSize;

        /// <summary>
        /// Each field initializer must equal its dependency property default. Setting a property to
        /// its current default raises no change callback, so a field that started with a different
        /// value would never be corrected.
        /// </summary>
        internal bool m_bShowX = true;

        internal bool m_bShowY = true;

        internal int m_iThickness = 4;

        internal AlignmentVertical m_enumVertAlign = AlignmentVertical.Center;

        internal AlignmentHorizontal m_enumHorizAlign = AlignmentHorizontal.Right;

        internal MiniScaleTitle m_labelX;

        internal MiniScaleTitle m_labelY;

        /// <summary>
        /// Per-frame state that the chart's mini scale pass writes (LanneRen.TicksAndGrids: goal and rounded value
        /// ranges, their number formats, the top-left position in axis values) and its GDI twin reads
        /// (LightningChart.TitlesAndMiniScaleGdi). The position starts NaN, "not placed yet".
        /// </summary>
        [NonSerialized] internal double m_dXGoalValueRange, m_dYGoalValueRange;
        [NonSerialized] internal double m_dValueRangeX, m_dValueRangeY;
        [NonSerialized] internal string m_strXValueFormat = "", m_strYValueFormat = "";
        [NonSerialized] internal double m_dTopLeftX = double.NaN, m_dTopLeftY = double.NaN;

        /// <summary>
        /// Alpha 160 with green. Initialize converts this into the Color dependency property, so
        /// this value, not Colors.Green, is the color a new instance starts with.
        /// </summary>
        [NonSerialized]
        internal ColorRD m_color = ColorRD.FromArgb(160, ColorRD.Green);

        /// <summary>
        /// These scale values and strings are not serialized and are reset in OnDeserialized.
        /// </summary>
        [NonSerialized]
        internal double m_fScaleMinX = double.NaN;
        [NonSerialized]
        internal double m_fScaleMaxX = double.NaN;
        [NonSerialized]
        internal double m_fScaleMinY = double.NaN;
        [NonSerialized]
        internal double m_fScaleMaxY = double.NaN;
        [NonSerialized]
        internal string m_strStringRepresentationMinX = "";
        [NonSerialized]
        internal string m_strStringRepresentationMaxX = "";
        [NonSerialized]
        internal double m_fScaleMinLogX = double.NaN;
        [NonSerialized]
        internal double m_fScaleMaxLogX = double.NaN;

        #endregion

        #region - Protected methods -

        #region - Set owner -

        /// <summary>
        /// Set subnode owners.
        /// </summary>
        /// <param name="owner">Object that is set as the owner.</param>
        /// <returns>Value whether or not owner changed.</returns>
        [Description("Set subnode owners.")]
        internal override bool SetSubNodeOwners(IChartNodeInt owner)
        {
            // Set base class owner.
            bool bReturn = base.SetSubNodeOwners(owner);

            // A missing label or offset is recreated with defaults here, so after SetOwner these
            // three are never null.
            if (this.m_labelX != null)
                bReturn |= this.m_labelX.SetSubNodeOwners(this);
            else
                this.NewLabelX();
            if (this.m_labelY != null)
                bReturn |= this.m_labelY.SetSubNodeOwners(this);
            else
                this.NewLabelY();
            if (this.m_offset != null)
                bReturn |= this.m_offset.SetSubNodeOwners(this);
            else
                this.NewOffset();

            // True if this node or any of the re-owned sub-objects reported an owner change. Newly
            // created defaults do not add to the result.
            return bReturn;
        }

        #endregion

        #region - Appereance -

        /// <summary>
        /// Freezable object.
        /// </summary>
        /// <returns>Freezable object.</returns>
        protected override Freezable CreateInstanceCore()
        {
            // Freezable uses this to create a new instance when cloning. The instance starts from
            // constructor defaults with no owner.
            return new MiniScale();
        }

        #endregion

        #endregion

        #region - Public methods -

        /// <summary>
        /// Default overridden ToString function.
        /// </summary>
        /// <returns>Empty string.</returns>
        public override string ToString()
        {
            // Returns an empty string instead of the type name.
            return "";
        }

        #endregion
    }
}
