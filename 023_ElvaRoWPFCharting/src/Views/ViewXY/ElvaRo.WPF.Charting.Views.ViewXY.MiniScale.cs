/*
 * Holds the settings of a miniature scale node in an XY view: visibility, colour, Y direction,
 * which dimensions are shown, line thickness, alignment, offset, preferred size and one label
 * style for each axis. Construction builds the child nodes first: two labels, a zero offset and a
 * 60 by 60 preferred size. It then derives the UI colour from the render colour. Every public
 * setter stores its value and raises OnPropertyChanged with type 0 and an empty name. Setters for
 * child objects go through Set helpers that dispose the replaced child and re-parent the new one.
 * Non-serialized cache fields are reset after deserialization, and the render colour is rebuilt
 * from the serialized UI colour.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.TypeConverters;
using ElvaRo.WPF.Charting.Titles;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

namespace ElvaRo.WPF.Charting.Views.ViewXY
{
    /// <summary>
    /// Miniscale represents a miniature axes equivalent.
    /// </summary>
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Miniscale represents a miniature axes equivalent.")]
    [Serializable()]
    public class MiniScale : ChartNode
    {
        // Fields that this class reads and writes and that none of its files declared.
        internal double m_scaleLengthUX;
        internal double m_scaleLengthUY;
        // Goal ranges, their rounded steps and formats, and the scale position in axis values (NaN = aligned).
        internal double m_scaleLengthX = double.NaN, m_scaleLengthY = double.NaN;
        internal string m_unitsX = "", m_unitsY = "";
        internal double m_unitsXOnScreen = double.NaN, m_unitsYOnScreen = double.NaN;

        // fields
        #region fields

        internal bool m_bVisible;
        /// <summary>
        /// UI-side twin of m_color. This one is serialized and m_color is not, so OnDeserialized
        /// rebuilds m_color from it, and the Color property reads only this field.
        /// </summary>
        internal Color m_colorUI;
        /// <summary>
        /// The Y line direction. It has no initializer, so a new object starts with the enum's
        /// default value.
        /// </summary>
        internal VerticalDirection m_enumDirection;
        /// <summary>
        /// Preferred size, created at 60 by 60 by CreatePreferredSize. The PreferredSize setter
        /// replaces a null with a fresh default, so it does not stay null after a set.
        /// </summary>
        internal SizeDoubleXY m_preferredSize;
        /// <summary>
        /// Offset from the aligned position. It starts at (0, 0), and a null assignment is turned
        /// back into (0, 0) by SetOffset.
        /// </summary>
        internal PointIntXY m_offset;
        internal MiniScaleTitle m_labelX;
        internal MiniScaleTitle m_labelY;
        internal bool m_bShowX = true;
        internal bool m_bShowY = true;
        /// <summary>
        /// Line thickness. It defaults to 4, and the Thickness setter keeps it within 1 to 20.
        /// </summary>
        internal int m_iThickness = 4;
        internal AlignmentVertical m_enumVertAlign = AlignmentVertical.Center;
        internal AlignmentHorizontal m_enumHorizAlign = AlignmentHorizontal.Right;
        [NonSerialized]
        internal ColorRD m_color = ColorRD.FromArgb(160, ColorRD.Green);
        [NonSerialized]
        internal double m_oldLeftEdge = double.NaN;
        [NonSerialized]
        internal double m_oldTopEdge = double.NaN;
        [NonSerialized]
        internal double m_oldRightEdge = double.NaN;
        [NonSerialized]
        internal double m_oldBottomEdge = double.NaN;
        [NonSerialized]
        internal string m_oldStringX = "";
        [NonSerialized]
        internal string m_oldStringY = "";
        [NonSerialized]
        internal double m_oldMinXTick = double.NaN;
        [NonSerialized]
        internal double m_oldMaxXTick = double.NaN;

        #endregion

        // construction
        #region construction

        public MiniScale()
                : this(null)
        { }

        /// <summary>
        /// The parameterless constructor passes a null owner here. Either way, the base is set up
        /// first and then the default child nodes are built.
        /// </summary>
        public MiniScale(IChartNode owner)
            : base(owner)
        {
            // Initialize members.
                InitialiseMembers();
        }

        /// <summary>
        /// The labels, the offset and the preferred size are each built by a helper that disposes
        /// any existing instance first, so calling this again does not leave the old children
        /// undisposed.
        /// </summary>
        private void InitialiseMembers()
        {
            
                // Create members for new object
                InitLabelX();
                InitLabelY();
                InitOffset();
                CreatePreferredSize();
                // At this point m_color still holds its field-initializer value, green with alpha
                // 160, and this line converts it into the UI colour.
                m_colorUI = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_color);
        }

        // Will create this.m_preferredSize
        private void CreatePreferredSize()
        {
            
                // dispose old?
                if (this.m_preferredSize != null)
                {
                    // Disposes the current size object before replacing it, so its resources are
                    // not left behind.
                    this.m_preferredSize.Dispose();
                }
                // create new
                m_preferredSize = new SizeDoubleXY(this, 60.0, 60.0);
        }

        // Will put this member. Will dispose old.
        private void SetPreferredSize(SizeDoubleXY objectMember)
        {
            // delete old?
            if (this.m_preferredSize != null && this.m_preferredSize != objectMember)
            {
                // The identity check matters when the current object is assigned again: without
                // it, the object would be disposed and then stored as the live member.
                this.m_preferredSize.Dispose();
            }
            // Set
            m_preferredSize = objectMember;
            // Put owner
            if (m_preferredSize != null) m_preferredSize.SetNewParent(this);
            else CreatePreferredSize();
        }

        /// <summary>
        /// Child nodes are disposed only when disposing is true. Their references are cleared in
        /// both cases before the base class runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Member releases
                
                   if (this.m_offset != null)
                    {
                        this.m_offset.Dispose();
                    }
                    if (this.m_labelX != null)
                    {
                        this.m_labelX.Dispose();
                    }
                    if (this.m_labelY != null)
                    {
                        this.m_labelY.Dispose();
                    }
                    if (this.m_preferredSize != null)
                    {
                        this.m_preferredSize.Dispose();
                    }
            }

            
                // Runs whatever the value of disposing, so the finalizer path also drops the child
                // references.
                this.m_offset = null;
                this.m_labelX = null;
                this.m_labelY = null;
                this.m_preferredSize = null;
            
            base.Dispose(disposing);
        }


        private void InitLabelX()
        {
            if (this.m_labelX != null)
            {
                this.m_labelX.Dispose();
            }
            this.m_labelX = new MiniScaleTitle(this);
            // Sets the label colour to DarkCyan and keeps the label's render colour and UI colour
            // paired through the two ref arguments.
            ChartTools.SetColorAndUpdateColorRD(ref this.m_labelX.m_color, ColorRD.DarkCyan, ref this.m_labelX.m_colorUI);

           
                // The X label is placed at the far end, 5 units from the scale line.
                this.m_labelX.m_enumAlign = Alignment.Far;
                this.m_labelX.m_iDistance = 5;
        }

        private void InitLabelY()
        {
            if (this.m_labelY != null)
            {
                this.m_labelY.Dispose();
            }
            this.m_labelY = new MiniScaleTitle(this);
            ChartTools.SetColorAndUpdateColorRD(ref this.m_labelY.m_color, ColorRD.DarkCyan, ref this.m_labelY.m_colorUI);

          
                // The Y label is centred, also 5 units from its line.
                this.m_labelY.m_enumAlign = Alignment.Center;
                this.m_labelY.m_iDistance = 5;
        }


        private void InitOffset()
        {
            if (this.m_offset != null)
            {
                this.m_offset.Dispose();
            }
            // The offset starts at (0, 0), so the scale sits exactly where the alignment places
            // it.
            this.m_offset = new PointIntXY(this, 0, 0);
        }

        #endregion

        // dynamic initialization after deserialization
        #region dynamic initialization after deserialization

        /// <summary>
        /// Dynamic initialization after deserialization.
        /// </summary>
        /// <param name="streamingContext">Ccontext for streaming.</param>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext streamingContext)
        {
                    // Binary deserialization does not run field initializers, so the
                    // non-serialized caches would otherwise hold 0 and null instead of NaN and
                    // empty strings.
                    m_oldLeftEdge = double.NaN;
                    m_oldTopEdge = double.NaN;
                    m_oldRightEdge = double.NaN;
                    m_oldBottomEdge = double.NaN;
                    m_oldStringX = "";
                    m_oldStringY = "";
                    m_oldMinXTick = double.NaN;
                    m_oldMaxXTick = double.NaN;

                    // Restores the render colour from the serialized UI colour, because m_color
                    // itself is not serialized.
                    m_color = m_colorUI.ToColorRD();
        }

        #endregion

        // public properties
        #region public properties

        /// <summary>
        /// Is miniscale visible or not.
        /// </summary>
        [Description("Is miniscale visible or not.")]
        public bool Visible
        {
            get { return this.m_bVisible; }
            set
            {
                this.m_bVisible = value;
                // m_bVisible has no initializer, so a new miniscale is hidden until this is set to
                // true.
                this.OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Color.
        /// </summary>
        [Description("Color.")]
        public Color Color
        {
            get { return this.m_colorUI; }
            set
            {
                // The assignment goes in the opposite direction from InitLabelX: here the UI
                // colour is the input and the render colour follows it.
                ChartTools.SetColorAndUpdateColorRD(ref this.m_colorUI, value, ref this.m_color);
                this.OnPropertyChanged(this, this, 0u, "");
            }
        }


        /// <summary>
        /// Y line direction.
        /// </summary>
        [Description("Y line direction.")]
        public VerticalDirection Direction
        {
            get { return this.m_enumDirection; }
            set
            {
                this.m_enumDirection = value;
                this.OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Show X dimension.
        /// </summary>
        [Description("Show X dimension.")]
        public bool ShowX
        {
            get { return this.m_bShowX; }
            set
            {
                this.m_bShowX = value;
                this.OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Show Y dimension.
        /// </summary>
        [Description("Show Y dimension.")]
        public bool ShowY
        {
            get { return this.m_bShowY; }
            set
            {
                this.m_bShowY = value;
                this.OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Preferred size.
        /// </summary>
        [Description("Preferred size.")]
        public SizeDoubleXY PreferredSize
        {
            get { return this.m_preferredSize; }
            set
            {
                // If value is null, SetPreferredSize creates a new 60 by 60 size, so this getter
                // then returns a non-null object.
                this.SetPreferredSize(value);
                this.OnPropertyChanged(this, this, 0u, "");
            }
        }


        /// <summary>
        /// Dimension lines thickness.
        /// </summary>
        [Description("Dimension lines thickness.")]
        public int Thickness
        {
            get { return this.m_iThickness; }
            set
            {
                // Out-of-range values are clamped rather than rejected. For example, 0 is stored
                // as 1 and 25 is stored as 20.
                if (value < 1) value = 1;
                if (value > 20) value = 20;
                this.m_iThickness = value;
                this.OnPropertyChanged(this, this, 0u, "");
            }
        }


        /// <summary>
        /// Vertical alignment.
        /// </summary>
        [Description("Vertical alignment.")]
        public AlignmentVertical VerticalAlign
        {
            get { return this.m_enumVertAlign; }
            set
            {
                this.m_enumVertAlign = value;
                this.OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Horizontal alignment.
        /// </summary>
        [Description("Horizontal alignment.")]
        public AlignmentHorizontal HorizontalAlign
        {
            get { return this.m_enumHorizAlign; }
            set
            {
                this.m_enumHorizAlign = value;
                this.OnPropertyChanged(this, this, 0u, "");
            }
        }


        /// <summary>
        /// Offset from position set by HorizontalAlign and VerticalAlign.
        /// </summary>
        [Description("Offset from position set by HorizontalAlign and VerticalAlign.")]
        public PointIntXY Offset
        {
            get { return this.m_offset; }
            set
            {
                // If value is null, SetOffset creates a new (0, 0) offset instead of storing null.
                this.SetOffset(value);
                this.OnPropertyChanged(this, this, 0u, "");
            }
        }


        /// <summary>
        /// X dimension label style.
        /// </summary>
        [Description("X dimension label style.")]
        public MiniScaleTitle LabelX
        {
            get { return this.m_labelX; }
            set
            {
                // A null label is stored as null. SetNewParent later replaces a missing label with
                // a default one.
                this.SetLabelX(value);
                this.OnPropertyChanged(this, this, 0u, "");
            }
        }


        /// <summary>
        /// Y dimension label style.
        /// </summary>
        [Description("Y dimension label style.")]
        public MiniScaleTitle LabelY
        {
            get { return this.m_labelY; }
            set
            {
                this.SetLabelY(value);
                this.OnPropertyChanged(this, this, 0u, "");
            }
        }

        #endregion

        // private methods
        #region private methods

        // Will put this member. Will dispose old.
        private void SetLabelX(MiniScaleTitle objectMember)
        {
            // delete old?
            if (this.m_labelX != null && this.m_labelX != objectMember)
            {
                // The old label is disposed only if it is a different instance, so assigning the
                // current label again is harmless.
                this.m_labelX.Dispose();
            }
            // Set
            m_labelX = objectMember;
            // Put owner
            if (m_labelX != null) m_labelX.SetNewParent(this);
        }

        // Will put this member. Will dispose old.
        private void SetLabelY(MiniScaleTitle objectMember)
        {
            // delete old?
            if (this.m_labelY != null && this.m_labelY != objectMember)
            {
                // Same identity check as for the X label.
                this.m_labelY.Dispose();
            }
            // Set
            m_labelY = objectMember;
            // Put owner
            if (m_labelY != null) m_labelY.SetNewParent(this);
        }

        // Will put this member. Will dispose old.
        private void SetOffset(PointIntXY objectMember)
        {
            // delete old?
            if (this.m_offset != null && this.m_offset != objectMember)
            {
                // Same identity check as for the other children. Unlike the labels, a null offset
                // is replaced immediately with a default one.
                this.m_offset.Dispose();
            }
            // Set
            m_offset = objectMember;
            // Put owner
            if (m_offset != null) m_offset.SetNewParent(this);
            else InitOffset();
        }

        #endregion

        // internal methods
        #region internal methods

        /// <summary>
        /// Set subnode owners.
        /// </summary>
        [Description("Set subnode owners.")]
        internal override bool SetNewParent(IChartNodeInt owner)
        {
            // The base owner is set first, then each child is re-parented to this node, and their
            // change flags are ORed together. Any missing child is recreated with defaults; that
            // recreation does not set the returned flag.
            bool changed = base.SetNewParent(owner);
            // Subobjects
           
                if (this.m_labelX != null) changed |= m_labelX.SetNewParent(this);
                else InitLabelX();
                if (this.m_labelY != null) changed |= m_labelY.SetNewParent(this);
                else InitLabelY();
                if (this.m_offset != null) changed |= m_offset.SetNewParent(this);
                else InitOffset();
            
            return changed;
        }


        public override string ToString()
        {
            // Returns an empty string whatever the node's state.
            return "";
        }

        #endregion

    }
}
