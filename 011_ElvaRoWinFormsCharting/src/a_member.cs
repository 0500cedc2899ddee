/*
 * Defines a base for nodes that follow a shared settings object, the settings object that notifies
 * them, and small serializable chart nodes for bitmap fill, border, and XY or polar bounds. A
 * UiSettingsClientNode registers with its settings through AddRef when assigned. The settings hold
 * clients only by weak reference, and Refresh calls OnUiSettingsChanged on each live client, which
 * marks it dirty and passes a change up the node tree. The value nodes keep user-facing values
 * next to derived forms and update both before raising OnChanged. NonSerialized fields are rebuilt
 * in OnDeserialized handlers.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting;

#region UiSettingsClientNode
//#######################################################################################################


/// <summary>
/// Chart node that listens to a shared UI settings object and keeps track of whether its draw data is outdated.
/// </summary>
internal abstract class UiSettingsClientNode : ChartNode, IUiSettingsClient, IDDContainer
{
    #region Fields
    //~~~

    private IUiSettings m_uiSettings;
    /// <summary>
    /// Starts dirty, so a new client counts as needing fresh draw data until a subclass calls
    /// ClearDirty.
    /// </summary>
    private bool m_bIsDirty = true;

    #endregion

    #region Constructors
    //~~~

    internal UiSettingsClientNode()
        : this(null, null)
    {
    }
    internal UiSettingsClientNode(IChartNode owner, IUiSettings uiSettings)
        : base(owner)
    {
        // Assigning through the property registers the node with a non-null settings object and
        // raises a change. With null it returns at once, since the field is already null.
        Settings = uiSettings;
    }

    #endregion

    #region Methods
    //~~~

    internal abstract void FreeDrawData();

    protected override void Dispose(bool disposing)
    {
        // The settings reference is dropped before the base frees draw data, clears the links and
        // marks the node disposed.
        m_uiSettings = null;
        base.Dispose(disposing);
    }

    //-

    internal void Invalidate()
    {
        // Only the clean-to-dirty transition is reported; further invalidations while already
        // dirty send nothing. Settings changes and settings assignments notify even when the node
        // is already dirty.
        if (m_bIsDirty)
            return;

        m_bIsDirty = true;
        NotifyChanged();
    }
    protected void ClearDirty()
    {
        m_bIsDirty = false;
    }

    void IDDContainer.FreeDrawData()
    {
        FreeDrawData();
    }
    void IUiSettingsClient.OnUiSettingsChanged(IUiSettings settings)
    {
        m_bIsDirty = true;
        NotifyChanged();
    }
    protected virtual void NotifyChanged()
    {
        // The node is both sender and argument, and sequence 0 with a null compute state is passed
        // up the chain.
        OnChanged(this, this, 0u, null);
    }

    #endregion

    #region Properties
    //~~

    internal IUiSettings Settings
    {
        get
        {
            return m_uiSettings;
        }
        set
        {
            // Reassigning the same object does nothing. Otherwise the node is unregistered from
            // the old settings and registered with the new ones before being marked dirty.
            if (m_uiSettings == value)
                return;

            if (m_uiSettings != null)
                m_uiSettings.RemoveRef(this);
            m_uiSettings = value;
            if (m_uiSettings != null)
                m_uiSettings.AddRef(this);

            m_bIsDirty = true;
            NotifyChanged();
        }
    }
    internal bool IsDirty
    {
        get
        {
            return m_bIsDirty;
        }
    }

    #endregion
}

#endregion

namespace ElvaRo.WinForms.Charting
{
    #region UiSettings
    //#######################################################################################################


    /// <summary>
    /// User Interface settings of the chart (viusal properties)
    /// </summary>
    [Serializable]
    public class UiSettings : IUiSettings, IDisposable
    {
        #region Fields
        //~~~

        [NonSerialized]
        private List<WeakReference> m_lRefs = new List<WeakReference>();

        #endregion

        #region Constructors
        //~~~

        protected UiSettings()
        {
        }

        #endregion

        public void Dispose()
        {
            GC.SuppressFinalize(this);
            Dispose(true);
        }
        protected virtual void Dispose(bool disposing)
        {
            // The client list is cleared under its lock only on explicit disposal. The field is
            // nulled on either path.
            if (disposing)
                lock (m_lRefs) m_lRefs.Clear();
            m_lRefs = null;
        }

        #region Serialization
        //~~

        [OnDeserialized()]
        void OnDeserialized(StreamingContext ac)
        {
            // The list is NonSerialized, so it is recreated empty after deserialization, and
            // clients must register again through AddRef.
            if (m_lRefs != null) m_lRefs.Clear();
            m_lRefs = new List<WeakReference>();
        }

        #endregion

        #region IUiSettings Members
        //~~

        void IUiSettings.AddRef(IUiSettingsClient obj)
        {
            // Clients are held weakly, so registration does not keep a client alive. The same
            // client added twice gets two entries.
            lock (m_lRefs)
                m_lRefs.Add(new WeakReference(obj));
        }
        bool IUiSettings.RemoveRef(IUiSettingsClient obj)
        {
            // Removes only the first entry whose target is obj and clears that entry's target.
            // Returns false when obj is not registered or its entry was already collected.
            lock (m_lRefs)
            {
                WeakReference wr = null;
                for (int i = 0; i < m_lRefs.Count; ++i)
                {
                    wr = m_lRefs[i];
                    if (wr.Target == obj)
                    {
                        m_lRefs.RemoveAt(i);
                        wr.Target = null;

                        return true;
                    }
                    wr = null;
                }
            }
            return false;
        }
        internal void Refresh()
        {
            // Entries whose targets were collected are skipped, not removed. Each live client is
            // told of the change, with this object as the settings, in registration order.
            foreach (WeakReference wr in m_lRefs)
                if (wr.IsAlive)
                {
                    (wr.Target as IUiSettingsClient).OnUiSettingsChanged(this);
                }
        }

        //-

        private bool HasRef(IUiSettingsClient obj)
        {
            foreach (WeakReference wr in m_lRefs)
                if (wr.Target == obj)
                    return true;
            return false;
        }

        #endregion
    };

    #endregion

    #region BitmapFill
    //#######################################################################################################

    
    /// <summary>
    /// Bitmap fill.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
    [Description("Bitmap fill.")]
    public class BitmapFill : ChartNode
    {
        #region Fields
        //~~~

        internal BitmapFillLayout m_enumLayout;
        /// <summary>
        /// Image, layout, tint and alpha are the serialized state. The NonSerialized fields hold
        /// derived data: the size, the renderer image interface and the illumination cache handle.
        /// </summary>
        internal System.Drawing.Image m_image = null;
        internal System.Drawing.Color m_imageTintColorUI;
        internal int m_iImageAlpha = 255;

        [NonSerialized]
        internal int m_iWidth = 0;
        [NonSerialized]
        internal int m_iHeight = 0;
        [NonSerialized]
        private bool m_bIsIdentityMatrix;

        [NonSerialized]
        internal IRenderImage m_mapImageRdInterface;							// Not serialized. Holds the interface instance that maps to the Image.
        [NonSerialized]
        internal ColorRD m_imageColorRd = ColorRD.White;
        /// <summary>
        /// -1 means no illumination cache is held. Any value of 0 or above is a handle that is
        /// released through ColorTools.FreeIlluminationCache with the chart.
        /// </summary>
        [NonSerialized]
        internal int m_imageColorHandle = -1;

        #endregion

        #region Constructors
        //~~~

        public BitmapFill()
            : this(null)
        {
        }
        public BitmapFill(IChartNode owner)
            : base(owner)
        {
            // Derives the UI tint from the render color default, white, so both forms start in
            // agreement.
            InitImageTintColor();
        }

        #endregion

        #region Methods
        //~~~

        private void InitImageTintColor()
        {
            m_imageTintColorUI = ColorTools.ToColor(m_imageColorRd);
        }

        protected override void Dispose(bool disposing)
        {
            // The cache handle is released only on explicit disposal, and before the base clears
            // m_chart, which the release call is given. The image reference and handle are reset
            // on either path.
            if (disposing)
                DisposeImageColoringInfo();

            m_image = null;
            m_imageColorHandle = -1;
            base.Dispose(disposing);
        }

        //-

        internal void DisposeImageColoringInfo()
        {
            if (0 <= m_imageColorHandle)
                ColorTools.FreeIlluminationCache(m_chart, ref m_imageColorHandle);
        }
        private void SetImage(System.Drawing.Image image)
        {
            // The same instance is a no-op. A new image releases any cached illumination and gets
            // a fresh renderer image whose size is truncated to integers, so 100.7 x 50.2 becomes
            // 100 x 50. Null resets the size to 0 x 0 and drops the interface.
            if (m_image == image)
                return;

            if (0 <= m_imageColorHandle)
                ColorTools.FreeIlluminationCache(m_chart, ref m_imageColorHandle);

            m_image = image;

            if (m_image != null)
            {
                m_mapImageRdInterface = ChartTools.CreateImageInterface(m_image);

                SizeFloat size = m_mapImageRdInterface.GetSize();
                m_iWidth = (int)size.Width;
                m_iHeight = (int)size.Height;
            }
            else
            {
                m_iWidth = 0;
                m_iHeight = 0;
                m_mapImageRdInterface = null;
            }
        }
        private void SetImageTintColor(System.Drawing.Color color)
        {
            m_imageTintColorUI = color;
            // Both color forms are kept in step. The cache built for the old tint is released only
            // while the node is attached to a chart.
            m_imageColorRd = ColorTools.ToColorRD(m_imageTintColorUI);
            if (this.m_chart != null)
                if (0 <= m_imageColorHandle)
                    ColorTools.FreeIlluminationCache(m_chart, ref m_imageColorHandle);
        }
        private void SetImageAlpha(int alpha)
        {
            // Only a real change of alpha releases the cached illumination data.
            if (alpha != m_iImageAlpha)
            {
                this.m_iImageAlpha = alpha;
                if (this.m_chart != null)
                    if (0 <= m_imageColorHandle)
                        ColorTools.FreeIlluminationCache(m_chart, ref m_imageColorHandle);
            }
        }
        private void SetLayout(BitmapFillLayout layout)
        {
            if (this.m_enumLayout != layout)
                this.m_enumLayout = layout;
        }

        //-

        [System.Runtime.Serialization.OnDeserialized()]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // The handle is NonSerialized, so it is reset to none. Reapplying the tint rebuilds
            // the render color from the serialized UI color; m_chart is null here, so no release
            // is attempted.
            m_imageColorHandle = -1;
            SetImageTintColor(m_imageTintColorUI);
        }
        internal static BitmapFill Clone(BitmapFill src, bool cloneImage)
        {
            if (null == src)
                return null;

            // The clone gets the source's parent when that parent is an IChartNode. Its size and
            // colors are copied rather than recomputed.
            BitmapFill clone = new BitmapFill(src.m_parent as IChartNode);
            clone.m_enumLayout = src.m_enumLayout;
            clone.m_iHeight = src.m_iHeight;
            clone.m_iWidth = src.m_iWidth;
            clone.m_imageColorRd = src.m_imageColorRd;
            clone.m_imageTintColorUI = src.m_imageTintColorUI;
            clone.m_iImageAlpha = src.m_iImageAlpha;
            // Otherwise a non-null image is duplicated through Image.Clone, and a null source
            // image leaves the clone without one.
            if (cloneImage)
            {
                // When cloneImage is true, the clone shares the source's image but builds its own
                // cache.
                clone.m_image = src.m_image;
                clone.m_imageColorHandle = -1;
            }
            else if (null != src.m_image)
                clone.m_image = (System.Drawing.Image)src.m_image.Clone();

            return clone;
        }

        #endregion

        #region Public Properties & events
        //~~

        public override string ToString() { return ""; }

        //-

        /// <summary>
        /// Image. 
        /// </summary>
        [DefaultValue(null)]
        public System.Drawing.Image Image
        {
            get
            {
                return m_image;
            }
            set
            {
                SetImage(value);
                // Each public setter applies the value through its private helper, then reports
                // the node with sequence 0 and an empty compute state, even when the value did not
                // change.
                OnChanged(this, this, 0u, "");
            }
        }
        /// <summary>
        /// Image tint color.
        /// </summary>
        [Description("Image tint color.")]
        [DefaultValue(typeof(System.Drawing.Color), "White")]
        public System.Drawing.Color ImageTintColor
        {
            get
            {
                return m_imageTintColorUI;
            }
            set
            {
                SetImageTintColor(value);
                OnChanged(this, this, 0u, "");
            }
        }
        /// <summary>
        /// Image alpha. 0 is transparent, 255 fully visible (opaque).
        /// </summary>
        [Description("Image alpha. 0 is transparent, 255 fully visible (opaque).")]
        [DefaultValue(typeof(int), "255")]
        public int ImageAlpha
        {
            get
            {
                return m_iImageAlpha;
            }
            set
            {
                SetImageAlpha(value);
                OnChanged(this, this, 0u, "");
            }
        }
        /// <summary>
        /// Fill layout.
        /// </summary>
        [Description("Fill layout.")]
        [DefaultValue(BitmapFillLayout.Center)]
        public BitmapFillLayout Layout
        {
            get
            {
                return m_enumLayout;
            }
            set
            {
                SetLayout(value);
                OnChanged(this, this, 0u, "");
            }
        }

        #endregion
    };

    #endregion

    #region Border
    //#######################################################################################################


    /// <summary>
    /// Border class.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
    [Description("Border class.")]
    public class Border : ChartNode
    {
        #region Fields
        //~~~

        internal System.Drawing.Color m_color1UI = System.Drawing.Color.Gray;
        /// <summary>
        /// Colors are kept twice: the UI colors are serialized, and the NonSerialized render colors
        /// are derived from them by SetColor1 and SetColor2.
        /// </summary>
        internal System.Drawing.Color m_color2UI = System.Drawing.Color.Black;
        internal BorderType m_style = BorderType.Inner;
        internal double m_dWidth = 2.0;

        [NonSerialized]
        internal ColorRD m_color1Rd = ColorRD.Gray;
        [NonSerialized]
        internal ColorRD m_color2Rd = ColorRD.Black;

        #endregion

        #region Constructors
        //~~~

        public Border()
            : this(null)
        {
        }
        public Border(IChartNode owner)
            : base(owner)
        {
            // Computes the render colors from the UI defaults, Gray and Black.
            SetColors();
        }

        //-

        private void SetColor1(System.Drawing.Color color)
        {
            m_color1UI = color;
            m_color1Rd = ColorTools.ToColorRD(m_color1UI);
        }
        private void SetColor2(System.Drawing.Color color)
        {
            m_color2UI = color;
            m_color2Rd = ColorTools.ToColorRD(m_color2UI);
        }
        private void SetColors()
        {
            SetColor1(m_color1UI);
            SetColor2(m_color2UI);
        }

        //-

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
		[System.Runtime.Serialization.OnDeserialized()]
		protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
		{
            // The render colors are NonSerialized, so they are rebuilt from the deserialized UI
            // colors.
            SetColors();
		}

        public override string ToString() { return ""; }

        #endregion

        #region Public Properties & Events
        //~~

        /// <summary>
        /// Primary color.
        /// </summary>
        [Description("Primary color.")]
        [DefaultValue(typeof(System.Drawing.Color), "Gray")]
        public System.Drawing.Color Color1
        {
            get
            {
                return m_color1UI;
            }
            set
            {
                SetColor1(value);
                OnChanged(this, this, 0u, "");
            }
        }
		/// <summary>
		/// Secondary color.
		/// </summary>
		[Description("Secondary color.")]
        [DefaultValue(typeof(System.Drawing.Color), "Black")]
        public System.Drawing.Color Color2
		{
			get
			{
				return m_color2UI;
			}
			set
			{
                SetColor2(value);
                OnChanged(this, this, 0u, "");
            }
		}
		/// <summary>
		/// Border style.
		/// </summary>
		[Description("Border style.")]
		[DefaultValue(BorderType.Inner)]
		public BorderType Style
		{
			get
			{
				return m_style;
			}
			set
			{
                m_style = value;
                OnChanged(this, this, 0u, "");
            }
		}
		/// <summary>
		/// Border width.
		/// </summary>
		[Description("Border width.")]
		[DefaultValue(typeof(double), "2")]
		public double Width 
		{
			get
			{
				return m_dWidth;
			}
			set
			{
                // Negative widths are stored as 0, so -3 becomes 0.0. Zero and positive values are
                // stored as given.
                if (value < 0)
                    m_dWidth = 0.0;
                else
                    m_dWidth = value;

                OnChanged(this, this, 0u, "");
            }
		}

        #endregion
    };
    
    #endregion

    #region BoundsDoublePolar
    //#######################################################################################################


    /// <summary>
    /// Polar boundaries. Angle min...angle max and radius min... radius max.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
    [Description("Polar boundaries. Angle min...angle max and radius min... radius max.")]
    public class BoundsDoublePolar : ChartNode
    {
        #region Fields
        //~~~

        internal double m_dAngleMinUI;
        /// <summary>
        /// Angles are held twice. The UI fields keep the values the caller passed and are what the
        /// properties return, while m_dAngleMin and m_dAngleMax hold those values after
        /// MathRoutines.DegreesAsRadians. Radii are stored once.
        /// </summary>
        internal double m_dAngleMin;
        internal double m_dAngleMaxUI;
        internal double m_dAngleMax;
        internal double m_dRadiusMin;
        internal double m_dRadiusMax;

        #endregion

        #region Constructors
        //~~~

        public BoundsDoublePolar()
        {
        }
        /// <summary>
        /// Values are set without raising a change. The constructors without an owner leave the
        /// node detached.
        /// </summary>
        public BoundsDoublePolar(
            IChartNode owner,
            double angleMin,
            double angleMax,
            double radiusMin,
            double radiusMax)
            : base(owner)
        {
            m_dAngleMin = MathRoutines.DegreesAsRadians(angleMin);
            m_dAngleMinUI = angleMin;
            m_dAngleMaxUI = angleMax;
            m_dAngleMax = MathRoutines.DegreesAsRadians(angleMax);
            m_dRadiusMin = radiusMin;
            m_dRadiusMax = radiusMax;
        }
        public BoundsDoublePolar(
            double angleMin,
            double angleMax,
            double radiusMin,
            double radiusMax)
        {
            m_dAngleMin = MathRoutines.DegreesAsRadians(angleMin);
            m_dAngleMax = MathRoutines.DegreesAsRadians(angleMax);
            m_dAngleMinUI = angleMin;
            m_dAngleMaxUI = angleMax;
            m_dRadiusMin = radiusMin;
            m_dRadiusMax = radiusMax;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        //-

        public void SetValues(
            double aMin,
            double rMin,
            double aMax,
            double rMax)
        {
            // Arguments come in angle-min, radius-min, angle-max, radius-max order, unlike the
            // constructors' angle, angle, radius, radius order. A single change notification
            // covers all four values.
            m_dAngleMinUI = aMin;
            m_dAngleMaxUI = aMax;
            m_dAngleMin = MathRoutines.DegreesAsRadians(aMin);
            m_dRadiusMin = rMin;
            m_dAngleMax = MathRoutines.DegreesAsRadians(aMax);
            m_dRadiusMax = rMax;
            OnChanged(this, this, 0u, "");
        }

        public override string ToString() { return ""; }

        #endregion

        #region Public Properties & Events
        //~~

        [Description("Angle minimum value")]
        [DefaultValue(typeof(double), "0")]
        public double AngleMin
        {
            get
            {
                return m_dAngleMinUI;
            }
            set
            {
                // Both forms of the angle are updated before notifying, so listeners see them
                // already in step.
                m_dAngleMinUI = value;
                m_dAngleMin = MathRoutines.DegreesAsRadians(value);
                OnChanged(this, this, 0u, "");
            }
        }
        [Description("Angle maximum value")]
        [DefaultValue(typeof(double), "0")]
        public double AngleMax
        {
            get
            {
                return m_dAngleMaxUI;
            }
            set
            {
                m_dAngleMaxUI = value;
                m_dAngleMax = MathRoutines.DegreesAsRadians(value);
                OnChanged(this, this, 0u, "");
            }
        }
        [Description("Radius minimum value")]
        [DefaultValue(typeof(double), "0")]
        public double RadiusMin
        {
            get
            {
                return m_dRadiusMin;
            }
            set
            {
                this.m_dRadiusMin = value;
                OnChanged(this, this, 0u, "");
            }
        }
        [Description("Radius maximum value")]
        [DefaultValue(typeof(double), "0")]
        public double RadiusMax
        {
            get
            {
                return m_dRadiusMax;
            }
            set
            {
                this.m_dRadiusMax = value;
                OnChanged(this, this, 0u, "");
            }
        }

        #endregion
    };

    #endregion

    #region BoundsDoubleXY
    //#######################################################################################################

    
    /// <summary>
    /// XY boundaries. X min...X max and Y min... Y max.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
    [Description("XY boundaries. X min...X max and Y min... Y max.")]
    public class BoundsDoubleXY : ChartNode
    {
        #region Fields
        //~~~

        internal double m_dXMin;
        /// <summary>
        /// Limits are stored as given; no ordering between min and max is enforced.
        /// </summary>
        internal double m_dXMax;
        internal double m_dYMin;
        internal double m_dYMax;

        #endregion

        #region Constructors
        //~~~

        public BoundsDoubleXY()
        {
        }
        public BoundsDoubleXY(
            IChartNode owner,
            double xMin,
            double xMax,
            double yMin,
            double yMax)
            : base(owner)
        {
            m_dXMin = xMin;
            m_dXMax = xMax;
            m_dYMin = yMin;
            m_dYMax = yMax;
        }
        public BoundsDoubleXY(
            double xMin,
            double xMax,
            double yMin,
            double yMax)
        {
            m_dXMin = xMin;
            m_dXMax = xMax;
            m_dYMin = yMin;
            m_dYMax = yMax;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        //-

        public void SetValues(
            double xMin,
            double xMax,
            double yMin,
            double yMax)
        {
            // Sets all four limits and raises one change, whereas setting the properties one by
            // one raises four.
            m_dXMin = xMin;
            m_dXMax = xMax;
            m_dYMin = yMin;
            m_dYMax = yMax;
            OnChanged(this, this, 0u, "");
        }

        public override string ToString() { return ""; }

        #endregion

        #region Public Properties & Events
        //~~

        [Description("X minimum value")]
        [DefaultValue(typeof(double), "0")]
        public double XMin
        {
            get
            {
                return m_dXMin;
            }
            set
            {
                m_dXMin = value;
                OnChanged(this, this, 0u, "");
            }
        }
        [Description("X maximum value")]
        [DefaultValue(typeof(double), "0")]
        public double XMax
        {
            get
            {
                return m_dXMax;
            }
            set
            {
                m_dXMax = value;
                OnChanged(this, this, 0u, "");
            }
        }
        [Description("Y minimum value")]
        [DefaultValue(typeof(double), "0")]
        public double YMin
        {
            get
            {
                return m_dYMin;
            }
            set
            {
                m_dYMin = value;
                OnChanged(this, this, 0u, "");
            }
        }
        [Description("Y maximum value")]
        [DefaultValue(typeof(double), "0")]
        public double YMax
        {
            get
            {
                return m_dYMax;
            }
            set
            {
                m_dYMax = value;
                OnChanged(this, this, 0u, "");
            }
        }

        #endregion
    };

    #endregion

    #region ChartEventArgs
    //#######################################################################################################


    public class ChartEventArgs : System.EventArgs
    {
        public ChartEventArgs()
        {
        }
    }

    /// <summary>
    /// World coordinates and color arrays passed when custom coloring or coordinate modification is selected.
    /// </summary>
    public class CustomLinePointColoringAndShapingBaseEventArgs : ChartEventArgs
    {
        /// <summary>
        /// Exposed as plain public fields, so handlers can read and replace the arrays directly.
        /// The two CanModify flags and HasDataPointIndices travel alongside them.
        /// </summary>
        public PointFloat[] Coords;
        public int[] Colors;
        public bool CanModifyCoords;
        public bool CanModifyColors;
        public int SweepPageIndex;
        public bool HasDataPointIndices;
        public int[] DataPointIndices;

        public CustomLinePointColoringAndShapingBaseEventArgs()
        {
        }
    }
    #endregion
}
