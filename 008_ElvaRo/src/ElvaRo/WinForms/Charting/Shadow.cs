/*
 * Holds a shadow's settings as a chart node: visibility, a color, and an offset child node that
 * defaults to 1, 1. The color is kept as a serialized System.Drawing.Color and as a rendering
 * color that is not serialized. SetColor writes both forms, and the deserialization callback calls
 * it to rebuild the rendering color. Setting Offset replaces the child node, disposing the old one
 * and re-parenting the new one, and re-parenting the shadow also re-parents the offset.
 */
namespace ElvaRo.WinForms.Charting
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.Serialization;

    /// <summary>
    /// Shadow class shows a shadow behind it's master object.
    /// </summary>
    [Serializable()]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [Description("Shadow class shows a shadow behind it's master object.")]
    public class Shadow : ChartNode
    {

        #region Variables and addressing

        internal bool m_bVisible = true;

        /// <summary>
        /// Starts as black with alpha 160. Because it is not serialized and field initializers do
        /// not run during deserialization, it must be rebuilt from m_colorUI after loading.
        /// </summary>
        [NonSerialized()]
        internal ElvaRo.RenderingDefinitions.ColorRD color = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(160, ElvaRo.RenderingDefinitions.ColorRD.Black);

        /// <summary>
        /// The serialized form of the color, and the value that the Color getter returns.
        /// </summary>
        internal Color m_colorUI;

        internal PointIntXY m_offset;

        #endregion
        public Shadow()
          : this(null)
        {
        }

        public Shadow(IChartNode owner)
          : base(owner)
        {
            Initdata();
            // Copies the initial rendering color into m_colorUI, so the two forms start out equal.
            SetColor(ChartExtensions.ToColor(color));
        }
        #region Functions related to disposal.

        /// <summary>
        /// The offset is disposed only when disposing is true, but the reference is dropped in
        /// either case before the base cleans up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_offset != null)
                {
                    m_offset.Dispose();
                }
            }

            m_offset = null;

            base.Dispose(disposing);
        }
        #endregion
        /// <summary>
        /// Disposes any existing offset before replacing it with a new 1, 1 offset owned by this
        /// shadow.
        /// </summary>
        private void Initdata()
        {


            if (m_offset != null)
            {
                m_offset.Dispose();
            }
            m_offset = new PointIntXY(this, 1, 1);

        }

        #region Functions for property Offset

        /// <summary>
        /// The old offset is disposed only when a different object replaces it. Setting null
        /// restores the default offset unless the shadow is disposed, so Offset reads null only
        /// after disposal.
        /// </summary>
        private void SetOffset(PointIntXY offset)
        {
            if (m_offset != null)
            {
                if (m_offset != offset)
                {
                    m_offset.Dispose();
                }
            }

            m_offset = offset;

            if (m_offset != null)
            {
                m_offset.ChangeParentChartNode(this);
            }
            else
            {
                #region Restore default
                if (m_bIsDisposed == false)
                {
                    Initdata();
                }
                #endregion
            }
        }

        #endregion

        private void SetColor(Color value)
        {
            m_colorUI = value;
            color = ChartExtensions.ColorToRD(m_colorUI);
        }

        /// <summary>
        /// Needed because the rendering color is not serialized. This rebuilds it from the UI color
        /// that was.
        /// </summary>
        [OnDeserialized()]
        private void DeserializationCallback(StreamingContext context)
        {
            SetColor(m_colorUI);
        }

        #region Properties (NODES)

        /// <summary>
        /// After the base call, the offset is re-parented to this shadow, and its result is ORed in
        /// so that a change at either level is reported.
        /// </summary>
        internal override bool ChangeParentChartNode(IChartNodeInt child)
        {
            bool bOwnerDataModified = base.ChangeParentChartNode(child);

            if (m_offset != null)
            {
                bOwnerDataModified |= m_offset.ChangeParentChartNode(this);
            }

            return bOwnerDataModified;
        }

        #endregion
        #region Functions for methods of the "object" class

        public override string ToString()
        {
            string ret = "";
            return ret;
        }

        #endregion

        #region Properties (PUBLIC)

        /// <summary>
        /// Color.
        /// </summary>
        [Description("Color.")]
        public Color Color
        {
            get { return m_colorUI; }
            set
            {
                SetColor(value);

                ExecPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Is shadow visible or not.
        /// </summary>
        [Description("Is shadow visible or not.")]
        public bool Visible
        {
            get { return m_bVisible; }
            set
            {
                m_bVisible = value;

                ExecPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Shadow offset from the object.
        /// </summary>
        [Description("Shadow offset from the object.")]
        public PointIntXY Offset
        {
            get { return m_offset; }
            set
            {
                SetOffset(value);

                ExecPropertyChanged(this, this, 0, "");
            }
        }
        #endregion
    }
}
