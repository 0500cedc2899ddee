/*
 * Defines a chart node that owns its fill, border, shadow, location, size and anchor sub-objects,
 * plus rotation, visibility and a graph-margin limit flag, and a label subclass that adds text and
 * a text style. Both constructors call the virtual Construct, which builds all defaults and
 * disposes any sub-object that already exists. Subclasses extend Construct rather than their
 * constructors. Each property setter stores the value and then raises ChildPropertyChanged with
 * flags 0. Setters that replace a sub-object dispose the old one only when a different instance is
 * assigned. SetSubNodeOwners later re-parents every sub-object to this element.
 */
using ElvaRo.RenderingEngine;
using System;
using System.ComponentModel;
using System.Drawing;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.BindableCharting.Titles;
using ElvaRo.WPF.BindableCharting.TypeConverters;

namespace ElvaRo.WPF.BindableCharting.OverlayElements
{
    /// <summary>
    /// Overlay element base class
    /// </summary>
	[Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Overlay element base class")]
    public class OverlayElement : ChartNode, IDDContainer
    {
        #region Fields
        internal bool m_bVisible = true;
        internal Fill m_fill;
        internal double m_dAngle;
        internal PointDoubleXY m_pnAnchor;
        internal PointDoubleXY m_pnLocation;
        internal SizeDoubleXY m_size;
        internal bool m_bLimitInsideGraphMargins;
        internal Shadow m_shadow;
        internal Border m_border;
        #endregion

		#region Constructors and destructors

        public OverlayElement(IChartNode owner)
            : base(owner)
        {
            // Construct runs inside the base constructor, so an override in a subclass executes
            // before that subclass's own constructor body.
            Construct();
        }

        public OverlayElement()
        {
            Construct();
        }

        /// <summary>
        /// Actual constructor
        /// </summary>
        protected virtual void Construct()
        {
            // Construct disposes any existing sub-object before replacing it, so calling it a
            // second time resets the defaults without leaking the previous instances.
            if (m_shadow != null)
			{
				m_shadow.Dispose();
			}
            m_shadow = new Shadow(this);
            // The default shadow is black with alpha 100, offset 2 pixels right and 2 down, and
            // visible.
            ChartTools.SetColorRD(ref m_shadow.m_color, ColorRD.FromArgb(100, ColorRD.Black), ref m_shadow.m_colorUI);
            m_shadow.m_offset.m_iX = 2;
            m_shadow.m_offset.m_iY = 2;
            m_shadow.m_bVisible = true;

            if (m_fill != null)
            {
                m_fill.Dispose();
            }
            m_fill = new Fill(this);
            // The fill defaults to ColorOnly, so the orange gradient colour and the 270-degree
            // direction are only stored until the style is changed.
            m_fill.m_enumStyle = RectFillStyle.ColorOnly;
            ChartTools.SetColorRD(ref m_fill.m_color, ColorRD.FromArgb(150, ColorRD.White), ref m_fill.m_colorUI);
            ChartTools.SetColorRD(ref m_fill.m_colorGradient, ColorRD.FromArgb(150, ColorRD.Orange), ref m_fill.m_colorGradientUI);
            m_fill.m_dGradientDirection = 270.0;

            if (m_border != null)
            {
                m_border.Dispose();
            }
            m_border = new Border(this);
            ChartTools.SetColorRD(ref m_border.m_color1, ColorRD.FromArgb(150, ColorRD.Gray), ref m_border.m_color1UI);
            ChartTools.SetColorRD(ref m_border.m_color2, ColorRD.FromArgb(150, ColorRD.Black), ref m_border.m_color2UI);
            m_border.m_dWidth = 2;
            // The border colours and width 2 are prepared, but the style is None.
            m_border.m_style = BorderType.None;

            if (m_pnLocation != null)
            {
                m_pnLocation.Dispose();
            }
            // Defaults are location (10, 10), size 40 by 20, and anchor (0.5, 0.5).
            m_pnLocation = new PointDoubleXY(this, 10.0, 10.0);
            if (m_size != null)
            {
                m_size.Dispose();
            }
            m_size = new SizeDoubleXY(this, 40.0, 20.0);
            if (m_pnAnchor != null)
            {
                m_pnAnchor.Dispose();
            }
            m_pnAnchor = new PointDoubleXY(this, 0.5, 0.5);
        }

        protected override void Dispose(bool disposing)
        {
            // Sub-objects are disposed only on the disposing path, but the references are nulled
            // on both paths.
            if (disposing)
			{
                if (m_fill != null)
                {
                    m_fill.Dispose();
                }
                if (m_border != null)
				{
					m_border.Dispose();
				}
				if (m_shadow != null)
				{
					m_shadow.Dispose();
				}
                if (m_size != null)
                {
                    m_size.Dispose();
                }
                if (m_pnAnchor != null)
                {
                    m_pnAnchor.Dispose();
                }
                if (m_pnLocation != null)
                {
                    m_pnLocation.Dispose();
                }
			}
			m_border = null;
			m_shadow = null;
            m_size = null;
            m_fill = null;
            m_pnAnchor = null;
            m_pnLocation = null;

            base.Dispose(disposing);
        }
        #endregion

        #region Properties
        [Description("Element rotation angle, in degrees.")]
        public double RotateAngle
        {
            get { return m_dAngle; }
            set
            {
                m_dAngle = value;
                ChildPropertyChanged(this, this, 0);
            }
        }

        [Description("Location where the anchor point is placed.")]
        public PointDoubleXY Anchor
        {
            get { return m_pnAnchor; }
            set
            {
                // Assigning the same instance again does not dispose it. A null value is stored as
                // given. Unlike Fill, the new value's owner is not set here.
                if (m_pnAnchor != null && m_pnAnchor != value)
                {
                    m_pnAnchor.Dispose();
                }
                m_pnAnchor = value;
                ChildPropertyChanged(this, this, 0);
            }
        }

        [Description("Location where the anchor point is placed.")]
        public PointDoubleXY Location
        {
            get { return m_pnLocation; }
            set
            {
                if (m_pnLocation != null && m_pnLocation != value)
                {
                    m_pnLocation.Dispose();
                }
                m_pnLocation = value;
                ChildPropertyChanged(this, this, 0);
            }
        }

        [Description("Size.")]
        public SizeDoubleXY Size
        {
            get { return m_size; }
            set
            {
                if (m_size != null && m_size != value)
                {
                    m_size.Dispose();
                }
                m_size = value;
                ChildPropertyChanged(this, this, 0);
            }
        }

        [Description("If set, limits the element graph margins area.")]
        public bool LimitInsideGraphMargins
        {
            get { return m_bLimitInsideGraphMargins; }
            set
            {
                m_bLimitInsideGraphMargins = value;
                ChildPropertyChanged(this, this, 0);
            }
        }

        [Description("Is element visible.")]
        public bool Visible
        {
            get { return m_bVisible; }
            set
            {
                m_bVisible = value;
                ChildPropertyChanged(this, this, 0);
            }
        }

        [Description("Shadow beneath the object.")]
        public Shadow Shadow
        {
            get { return m_shadow; }
            set
            {
                if (m_shadow != null && m_shadow != value)
				{
                    m_shadow.Dispose();
				}
                m_shadow = value;
                ChildPropertyChanged(this, this, 0);
            }
        }

        [Description("Border around the object.")]
        public Border Border
        {
            get { return m_border; }
            set
            {
                if (m_border != null && m_border != value)
                {
                    m_border.Dispose();
                }
                m_border = value;
                ChildPropertyChanged(this, this, 0);
            }
        }

        [Description("Fill.")]
        public Fill Fill
        {
            get { return m_fill; }
            set
            {
                // The new fill's owner is set right after assignment, so the value must not be
                // null.
                if (m_fill != value)
                {
                    if (m_fill != null)
                    {
                        m_fill.Dispose();
                    }
                    m_fill = value;
                    m_fill.SetSubNodeOwners(this);
                }
                // The change is raised even when the same fill instance is assigned again.
                ChildPropertyChanged(this, this, 0);
            }
        }
        #endregion

        #region Methods

        internal override void ChildPropertyChanged(object relayer, object source, uint flags, string param = null)
        {
            base.ChildPropertyChanged(relayer, source, flags, param);
        }

        internal override bool SetSubNodeOwners(IChartNodeInt ownerNode)
        {
            // The base call receives the given owner, but every sub-object is given this element
            // as its owner. The result is true if any of the calls returned true.
            bool bRet = base.SetSubNodeOwners(ownerNode);
            if (m_shadow != null)
            {
                bRet |= m_shadow.SetSubNodeOwners(this);
            }
            if (m_fill != null)
            {
                bRet |= m_fill.SetSubNodeOwners(this);
            }
            if (m_border != null)
            {
                bRet |= m_border.SetSubNodeOwners(this);
            }
            if (m_pnLocation != null)
            {
                bRet |= m_pnLocation.SetSubNodeOwners(this);
            }
            if (m_size != null)
            {
                bRet |= m_size.SetSubNodeOwners(this);
            }
            if (m_pnAnchor != null)
            {
                bRet |= m_pnAnchor.SetSubNodeOwners(this);
            }

            return bRet;
        }

        #region IDDContainer interface managemenet provider member implementation
        /// <summary>
        /// Only the fill holds draw data here. Its bitmap texture is released as well when a bitmap
        /// fill exists.
        /// </summary>
        void IDDContainer.FreeDrawData()
        {
            if (m_fill != null)
            {
                m_fill.FreeDrawData();
                if (m_fill.m_bitmapFill != null)
                {
                    m_fill.m_bitmapFill.DisposeTexture();
                }
            }
        }
        #endregion

        public override string ToString()
        {
            return "";
        }


        #endregion
    }
	/// <summary>
	/// One overlay label UI control
	/// </summary>
	[Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Overlay label shows text with background and border.")]
    public class OverlayLabel : OverlayElement
    {
        #region Fields

        internal OverlayElementTextStyle m_textStyle;
        /// <summary>
        /// The field initializer runs before the base constructor, and Construct then overwrites
        /// this value with "Label", so a new label shows "Label".
        /// </summary>
        internal string m_strText = "Text";
        #endregion

        #region Constructors and destructors

        public OverlayLabel(IChartNode owner)
            : base(owner)
        {
        }

        public OverlayLabel()
        {
        }

        /// <summary>
        /// Actual constructor
        /// </summary>
        protected override void Construct()
        {
            // The base defaults are built first. At this point m_textStyle is still null on first
            // construction, so the dispose check below is skipped.
            base.Construct();
            if (m_textStyle != null)
			{
				m_textStyle.Dispose();
			}
            m_textStyle = new OverlayElementTextStyle(this);
            m_strText = "Label";
            // Label text is drawn without a text shadow by default. The element-level shadow built
            // in the base class stays visible.
            m_textStyle.m_shadow.m_style = TextShadowStyle.Off;
		}
        protected override void Dispose(bool disposing)
        {
            // The text style is released before the base class disposes the shared sub-objects.
            if (disposing && m_textStyle != null)
			{
				m_textStyle.Dispose();
			}
            m_textStyle = null;

            base.Dispose(disposing);
        }
        #endregion

        #region Properties
        [Description("Text style.")]
        public OverlayElementTextStyle TextStyle
        {
            get { return m_textStyle; }
            set
            {
                // A different instance disposes the previous style. Its owner is not reset here,
                // so SetSubNodeOwners is what attaches it to this label.
                if (m_textStyle != null && m_textStyle != value)
				{
					m_textStyle.Dispose();
				}
				m_textStyle = value;
                ChildPropertyChanged(this, this, 0);
            }
        }

        [Description("Text.")]
        public string Text
        {
            get { return m_strText; }
            set
            {
                m_strText = value;
                // Clearing the measured rectangle discards any measurement of the previous text.
                // This needs a non-null TextStyle.
                m_textStyle.m_rectTextMeasured = RectangleRD.Empty;
                ChildPropertyChanged(this, this, 0);
            }
        }

        #endregion

        #region Methods

        internal override bool SetSubNodeOwners(IChartNodeInt ownerNode)
        {
            // The base result is combined with the text style's result, so true means at least one
            // owner changed.
            bool bRet = false;
            bRet |= base.SetSubNodeOwners(ownerNode);
            if (m_textStyle != null)
            {
                bRet |= m_textStyle.SetSubNodeOwners(this);
            }
            return bRet;
        }
        #endregion
    }
	
}
