/*
 * Holds the shadow settings for a chart text and turns one text draw item into the draw items for
 * its shadow. Four dependency properties each have a change callback that copies the new value
 * into an internal field and invalidates the chart. The colors are also converted to ColorRD for
 * rendering. MakeShadowBatchTextDrawItems reads those fields rather than the dependency property
 * values. The constructor creates a 1,1 offset and pushes the field colors into the properties.
 * After deserialization the non-serialized rendering colors are rebuilt from the stored UI colors.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using ElvaRo;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.BindableCharting.TypeConverters;
using ElvaRo.WPF.BindableCharting.Titles;

namespace ElvaRo.WPF.BindableCharting
{
      /// <summary>
      /// Bindable <see cref="ChartNode"/> class for <see cref="TextShadowStyle"/>.
      /// </summary>
      [Serializable]
      [TypeConverter(typeof(GeneralTypeConverter))]
	  [Description("TextShadow class shows a shadow behind it's master text.")]
	  public class TextShadow : ChartNode
    {
        #region Public

        #region DropColor - public Color
        /// <summary>
        /// Gets or sets color.
        /// <para>This is a dependency property.</para>
        /// </summary>
        [Description("Gets or sets color. This is a dependency property.")]
        public Color
            DropColor
        {
            get
            {
                return (Color)GetValue(DropColorProperty);
            }
            set
            {
                // SetValue goes through the WPF property system, which calls DropColorChanged when
                // the effective value changes; that callback is what updates the rendering color.
                SetValue(DropColorProperty, value);
            }
        }
        /// <summary>
        /// Use this to access DropColor dependency property.
        /// </summary>
        public static readonly DependencyProperty
            DropColorProperty = DependencyProperty.Register("DropColor", typeof(System.Windows.Media.Color), typeof(TextShadow),
                new PropertyMetadata(Color.FromArgb(160, Colors.Black.R, Colors.Black.G, Colors.Black.B),
                    new PropertyChangedCallback(DropColorChanged)));
        /// <summary>
        /// Keeps m_colorUI and the rendering color m_color in step with the DropColor property,
        /// then requests a chart redraw.
        /// </summary>
        internal static void DropColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TextShadow instance = (TextShadow)d;
            Color color = (Color)e.NewValue;
            // Equal colors return early, so no redraw is requested. The constructor's
            // SetCurrentValue passes m_colorUI itself and always stops here.
            if (instance.m_colorUI == color)
                return;
                instance.SetColor(color);
                // Runs only after SetColor, so the redraw already sees the converted m_color.
                instance.InvalidateChart(0, null);
        }

        #endregion DropColor - public Color

        #region ContrastColor - public Color
        /// <summary>
        /// Gets or sets high-contrast shadow color.
        /// <para>This is a dependency property.</para>
        /// </summary>
        [Description("Gets or sets high-contrast shadow color. This is a dependency property.")]
        public Color
            ContrastColor
        {
            get
            {
                return (Color)GetValue(ContrastColorProperty);
            }
            set
            {
                SetValue(ContrastColorProperty, value);
            }
        }
        /// <summary>
        /// Use this to access ContrastColor dependency property.
        /// </summary>
        public static readonly DependencyProperty
            ContrastColorProperty = DependencyProperty.Register("ContrastColor", typeof(System.Windows.Media.Color), typeof(TextShadow),
                new PropertyMetadata(Color.FromArgb(160, Colors.White.R, Colors.White.G, Colors.White.B),
                    new PropertyChangedCallback(ContrastColorChanged)));
        /// <summary>
        /// Same pattern as DropColorChanged, but for m_contrastColorUI and m_contrastColor, which
        /// only the HighContrast style draws with.
        /// </summary>
        internal static void ContrastColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TextShadow instance = (TextShadow)d;
            Color color = (Color)e.NewValue;
            // Guards against a redundant conversion and redraw when the constructor pushes the
            // already-stored contrast color.
            if (instance.m_contrastColorUI == color)
                return;

	            instance.SetContrastColor(color);
	            instance.InvalidateChart(0, null);
        }
        #endregion ContrastColor - public Color

        #region Style - public TextShadowStyle
        /// <summary>
        /// Gets or sets text shadow style.
        /// <para>This is a dependency property.</para>
        /// </summary>
        [Description("Gets or sets text shadow style. This is a dependency property.")]
        public TextShadowStyle
            Style
        {
            get
            {
                return (TextShadowStyle)GetValue(StyleProperty);
            }
            set
            {
                SetValue(StyleProperty, value);
            }
        }
        /// <summary>
        /// Use this to access Style dependency property.
        /// </summary>
		public static readonly DependencyProperty
			StyleProperty = DependencyProperty.Register("Style", typeof(TextShadowStyle), typeof(TextShadow),
				 new PropertyMetadata(TextShadowStyle.DropShadow, new PropertyChangedCallback(StyleChanged)));
        /// <summary>
        /// Unlike the colors, the style needs no conversion, so the new value is stored directly in
        /// m_style.
        /// </summary>
        internal static void StyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
	        TextShadow instance = (TextShadow)d;
	        TextShadowStyle shadowStyle = (TextShadowStyle)e.NewValue;
	        if (instance.m_style == shadowStyle)
		        return;

	        // m_style alone selects the branch in MakeShadowBatchTextDrawItems. Changing it
	        // switches between one offset shadow, an eight-copy outline, or nothing.
	        instance.m_style = shadowStyle;
	        instance.InvalidateChart(0, null);
        }
        #endregion Style - public TextShadowStyle

        #region DropOffset - public PointIntXY
        /// <summary>
        /// Gets or sets drop-shadow offset from the object.
        /// <para>This is a dependency property.</para>
        /// </summary>
        [Description("Gets or sets drop-shadow offset from the object. This is a dependency property.")]
        public PointIntXY
            DropOffset
        {
            get
            {
                return (PointIntXY)GetValue(DropOffsetProperty);
            }
            set
            {
                SetValue(DropOffsetProperty, value);
            }
        }
        /// <summary>
        /// Use this to access DropOffset dependency property.
        /// </summary>
		public static readonly DependencyProperty
			DropOffsetProperty = DependencyProperty.Register("DropOffset", typeof(PointIntXY), typeof(TextShadow),
				 new PropertyMetadata(null, new PropertyChangedCallback(DropOffsetChanged)));
		/// <summary>
		/// Routes a new offset object through SetOffset, which owns disposal of the previous one.
		/// </summary>
		internal static void DropOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			TextShadow instance = (TextShadow)d;
			PointIntXY pnt = (PointIntXY)e.NewValue;
			// CreateOffset stores its new object in m_offset before calling SetCurrentValue. Its
			// own change therefore lands here and returns.
			if (pnt == instance.m_offset)
				return;

			instance.SetOffset(pnt);
            instance.InvalidateChart(0, null);
		}
        #endregion DropOffset - public PointIntXY
        #endregion Public

        #region Internals


        #region DropOffset - internal PointIntXY
        /// <summary>
        /// Offset in whole units added to the master text location for the DropShadow style.
        /// SetOffset and CreateOffset keep it non-null while the node is live.
        /// </summary>
        internal PointIntXY m_offset;

        /// <summary>
        /// Disposes any existing offset and replaces it with a 1,1 offset owned by this node. The
        /// property is then updated to refer to the same object.
        /// </summary>
        private void CreateOffset()
        {
            if (m_offset != null)
                m_offset.Dispose();
            m_offset = new PointIntXY(this, 1, 1);
            // Runs after m_offset is assigned so that the resulting DropOffsetChanged call finds
            // the value already stored.
            SetCurrentValue(DropOffsetProperty, m_offset);
        }

        /// <summary>
        /// Takes ownership of a new offset. A null value is replaced by a fresh 1,1 offset, so
        /// drawing can read m_offset.m_iX and m_iY.
        /// </summary>
        private void SetOffset(PointIntXY value)
        {
            // The old object is disposed only when it is a different instance. Re-assigning the
            // same offset does not dispose the object still in use.
            if (m_offset != null && m_offset != value)
                m_offset.Dispose();
            m_offset = value;
            if (m_offset != null)
                m_offset.SetSubNodeOwners(this);
            else
                CreateOffset();
        }


        #endregion DropOffset - internal PointIntXY

        #region Colors and styles
        /// <summary>
        /// Platform colors as seen through the properties. These are the values that are
        /// serialized.
        /// </summary>
        internal Color m_colorUI;
        /// <summary>
        /// Rendering-side colors are not serialized; OnDeserialized rebuilds them from the UI
        /// colors.
        /// </summary>
        [NonSerialized]
        internal ColorRD m_color = ColorRD.FromArgb(160, ColorRD.Black);
        internal TextShadowStyle m_style = TextShadowStyle.DropShadow;
        /// <summary>
        /// The field initializer sets alpha 100, while the property metadata default uses 160. The
        /// constructor pushes the field value, so a new instance starts at alpha 100 white.
        /// </summary>
        internal Color m_contrastColorUI;
        [NonSerialized]
        internal ColorRD m_contrastColor = ColorRD.FromArgb(100, ColorRD.White);

        /// <summary>
        /// Stores both forms of the color together, so m_colorUI and m_color do not drift apart.
        /// </summary>
        private void SetColor(Color color)
        {
            m_colorUI = color;
            m_color = m_colorUI.ToColorRD();
        }
        private void SetContrastColor(Color color)
        {
            m_contrastColorUI = color;
            m_contrastColor = m_contrastColorUI.ToColorRD();
        }
        #endregion Colors and styles

        /// <summary>
        /// Builds the shadow draw items for one master text item. Each copy keeps the master's
        /// text, font, alignment, angle and related title. It passes the master's measured
        /// rectangle by reference, and only the location and color change.
        /// </summary>
        internal BatchTextDrawItem[] MakeShadowBatchTextDrawItems(BatchTextDrawItem masterItem)
        {
            BatchTextDrawItem[] items;
            // Create drop shadow batch text draw items.
            if(m_style == TextShadowStyle.DropShadow)
            {
                // DropShadow gives one item shifted by the offset and drawn in m_color. Example: a
                // master at (10,20) with the default offset (1,1) gets a shadow at (11,21).
                items = new BatchTextDrawItem[1] { new BatchTextDrawItem(
                    masterItem, masterItem.m_titleRelated as TitleBase, masterItem.m_strText,
                    (new PointFloat(masterItem.m_pnLocation.X + m_offset.m_iX, masterItem.m_pnLocation.Y + m_offset.m_iY)).ToRenderingType(),
                    masterItem.m_font, m_color, masterItem.m_enumHorizontalAlign, masterItem.m_enumVerticalAlign,
                    masterItem.m_dAngle, ref masterItem.m_rectFTextMeasured) };
            }
            else if(m_style == TextShadowStyle.HighContrast)
            {
                // HighContrast gives eight copies in m_contrastColor, one at each neighbouring
                // position one unit away. Example: a master at (10,20) gets copies at (11,21),
                // (9,21), (11,19), (9,19), (11,20), (9,20), (10,21) and (10,19).
                items = new BatchTextDrawItem[8] { 
                    new BatchTextDrawItem(
                    masterItem, masterItem.m_titleRelated as TitleBase, masterItem.m_strText,
                    (new PointFloat(masterItem.m_pnLocation.X + 1, masterItem.m_pnLocation.Y + 1)).ToRenderingType(),
                    masterItem.m_font, m_contrastColor, masterItem.m_enumHorizontalAlign, masterItem.m_enumVerticalAlign,
                    masterItem.m_dAngle, ref masterItem.m_rectFTextMeasured),

                     new BatchTextDrawItem(
                    masterItem, masterItem.m_titleRelated as TitleBase, masterItem.m_strText,
                    (new PointFloat(masterItem.m_pnLocation.X - 1, masterItem.m_pnLocation.Y + 1)).ToRenderingType(),
                    masterItem.m_font, m_contrastColor, masterItem.m_enumHorizontalAlign, masterItem.m_enumVerticalAlign,
                    masterItem.m_dAngle, ref masterItem.m_rectFTextMeasured),

                    new BatchTextDrawItem(
                    masterItem, masterItem.m_titleRelated as TitleBase, masterItem.m_strText,
                    (new PointFloat(masterItem.m_pnLocation.X + 1, masterItem.m_pnLocation.Y - 1)).ToRenderingType(),
                    masterItem.m_font, m_contrastColor, masterItem.m_enumHorizontalAlign, masterItem.m_enumVerticalAlign,
                    masterItem.m_dAngle, ref masterItem.m_rectFTextMeasured),

                    new BatchTextDrawItem(
                    masterItem, masterItem.m_titleRelated as TitleBase, masterItem.m_strText,
                    (new PointFloat(masterItem.m_pnLocation.X - 1, masterItem.m_pnLocation.Y - 1)).ToRenderingType(),
                    masterItem.m_font, m_contrastColor, masterItem.m_enumHorizontalAlign, masterItem.m_enumVerticalAlign,
                    masterItem.m_dAngle, ref masterItem.m_rectFTextMeasured),

                    new BatchTextDrawItem(
                    masterItem, masterItem.m_titleRelated as TitleBase, masterItem.m_strText,
                    (new PointFloat(masterItem.m_pnLocation.X + 1, masterItem.m_pnLocation.Y)).ToRenderingType(),
                    masterItem.m_font, m_contrastColor, masterItem.m_enumHorizontalAlign, masterItem.m_enumVerticalAlign,
                    masterItem.m_dAngle, ref masterItem.m_rectFTextMeasured),

                    new BatchTextDrawItem(
                    masterItem, masterItem.m_titleRelated as TitleBase, masterItem.m_strText,
                    (new PointFloat(masterItem.m_pnLocation.X - 1, masterItem.m_pnLocation.Y)).ToRenderingType(),
                    masterItem.m_font, m_contrastColor, masterItem.m_enumHorizontalAlign, masterItem.m_enumVerticalAlign,
                    masterItem.m_dAngle, ref masterItem.m_rectFTextMeasured),

                    new BatchTextDrawItem(
                    masterItem, masterItem.m_titleRelated as TitleBase, masterItem.m_strText,
                    (new PointFloat(masterItem.m_pnLocation.X, masterItem.m_pnLocation.Y + 1)).ToRenderingType(),
                    masterItem.m_font, m_contrastColor, masterItem.m_enumHorizontalAlign, masterItem.m_enumVerticalAlign,
                    masterItem.m_dAngle, ref masterItem.m_rectFTextMeasured),

                    new BatchTextDrawItem(
                    masterItem, masterItem.m_titleRelated as TitleBase, masterItem.m_strText,
                    (new PointFloat(masterItem.m_pnLocation.X, masterItem.m_pnLocation.Y - 1)).ToRenderingType(),
                    masterItem.m_font, m_contrastColor, masterItem.m_enumHorizontalAlign, masterItem.m_enumVerticalAlign,
                    masterItem.m_dAngle, ref masterItem.m_rectFTextMeasured)
            };
            }
            else
                items = new BatchTextDrawItem[0];

            // Any other style yields an empty array rather than null, so callers can iterate the
            // result without a check.
            return items;

        }

        /// <summary>
        /// Invoked by the serializer after the fields are restored. It recreates the rendering
        /// colors, which were skipped during serialization.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            // Because m_color is not serializable, we'll create it here when deserializing.
            SetColor(m_colorUI);
            // The contrast color needs the same rebuild, or the HighContrast style would draw with
            // an unset color.
            SetContrastColor(m_contrastColorUI);
        }

        /// <summary>
        /// Reports true if either the base node or the offset sub-node reported true.
        /// </summary>
        internal override bool SetSubNodeOwners(IChartNodeInt ownerNode)
        {
	        bool retVal = base.SetSubNodeOwners(ownerNode);

            // The offset can be null after disposal, so it is only asked to update its owner when
            // it exists.
            if (m_offset != null)
                retVal |= m_offset.SetSubNodeOwners(this);

	        return retVal;
        }

        public override string ToString()
        {
            return "";
        }

        #endregion Internals


        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public TextShadow()
	        : this(null)
	        { }

	    /// <summary>
        /// Constructor.
	    /// </summary>
	    /// <param name="owner">Owner of this TextShadow.</param>
        public TextShadow(IChartNode owner)
            : base(owner)
        {
            // Creates the owned 1,1 offset first, so the node never starts without one.
            CreateOffset();

            // The UI colors are derived from the rendering field initializers, which makes those
            // initializers the effective starting colors.
            m_colorUI = m_color.ToPlatColor();
            m_contrastColorUI = m_contrastColor.ToPlatColor();
            // SetCurrentValue sets the values without replacing a local value or binding. The
            // change callbacks see colors equal to the stored ones and do nothing.
            SetCurrentValue(DropColorProperty, m_colorUI);
            SetCurrentValue(ContrastColorProperty, m_contrastColorUI);
        }

        /// <summary>
        /// Override disposing.
        /// </summary>
        /// <param name="disposing">If true, component is being disposed of, otherwise finalized.</param>
        protected override void Dispose(bool disposing)
        {
            // The offset is a managed child, so it is disposed only on an explicit dispose, not
            // during finalization.
            if (disposing)
            {
                if (m_offset != null)
                    m_offset.Dispose();

            }

            // The reference is cleared on both paths before the base class finishes disposing.
            m_offset = null;
	        base.Dispose(disposing);
        }

        #endregion Constructor & Dispose
		#region CreateInstanceCore
        /// <summary>
        /// Create a new instance of TextShadow. Used in cloning special Freezable issues.
        /// </summary>
        /// <returns>New instance.</returns>
        protected override System.Windows.Freezable CreateInstanceCore()
        {
            // Uses the parameterless constructor, so the new instance has no owner but gets its
            // own fresh offset and default colors.
            return new TextShadow();
        }
        #endregion CreateInstanceCore
      }
}
