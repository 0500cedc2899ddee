// MapBackground. The image is a System.Drawing.Image (the map-background pass clones it as one) and its texture data
// the chart's ToImageResource; the properties are plain CLR properties.
using ElvaRo.WinForms.Charting.TypeConverters;
using System.ComponentModel;
using System.Drawing;
using System;
using ImageDataBase = ElvaRo.RenderingDefinitions.IBitmapData;

namespace ElvaRo.WinForms.Charting.Maps
{
    /// <summary>
    /// Serializable map background. Native-side state (image data, layer index, handles, owner) is
    /// marked NonSerialized and is not carried through serialization. Bounds, alpha, visibility and
    /// image are kept in the fields behind the properties.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [System.ComponentModel.DescriptionAttribute("Map background.")]
    public class MapBackground : ChartNode
    {
        [NonSerialized]
        internal ImageDataBase m_imageData;
        [NonSerialized]
        internal int m_layerIndex;
        [NonSerialized]
        internal int m_mapBackgroundHandle;
        [NonSerialized]
        internal Map m_owner;
        internal Image m_image;
        internal double m_dLongitudeMin = -180d;
        internal double m_dLongitudeMax = 180d;
        internal double m_dLatitudeMin = -90d;
        internal double m_dLatitudeMax = 90d;
        internal int m_iImageAlpha = 255;
        internal bool m_bVisible = true;
        /// <summary>
        /// -1 means no native background resource exists. Dispose and the alpha callback treat any
        /// value &gt;= 0 as a live resource that must be destroyed.
        /// </summary>
        [NonSerialized]
        internal int m_resourceHandleMask = -1;

        public MapBackground()
        {
            Construct();
        }

        public MapBackground(Map owner)
            : base(owner)
        {
            m_owner = owner;
            Construct();
        }

        #region OnDeserialized
        /// <summary>
        /// Field initializers do not run on deserialization, so this NonSerialized field would come
        /// back as 0. Without this reset, 0 would pass the &gt;= 0 checks and a resource that was
        /// never created would be destroyed.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            m_resourceHandleMask = -1;
        }
        #endregion OnDeserialized

        /// <summary>
        /// The native destroy runs only when disposing. After the first Dispose the mask is -1, so
        /// a repeated Dispose makes no native call.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_resourceHandleMask >= 0)
                {
                    ChartExtensions.ReleaseRendererObject(m_Chart, ref m_resourceHandleMask); // the chart's texture release, as LightningChart.MapDrawing releases it
                }
            }

            // Reset even when not disposing, so later checks on the mask never act on a stale
            // handle.
            m_resourceHandleMask = -1;
            m_image = null;
            m_owner = null;

            base.Dispose(disposing);
        }

        protected void Construct()
        {
        }

        /// <summary>
        /// Returns name of the object i.e. the type AxisX, ScatterSeries etc.
        /// </summary>
        public override string ToString()
        {
            return "";
        }

        #region FreezableImplementation



        #endregion FreezableImplementation

        #region Events

        /// <summary>
        /// Changes are forwarded only while attached; with no owner, the change is dropped. The
        /// owner's backgrounds are reapplied before the event goes up the chain, and this
        /// background is passed on as the sender.
        /// </summary>
        internal override void ExecPropertyChanged(object sender, object sender2, uint flags, string propertyStr)
        {
            if (m_owner != null)
            {
                // Re-read on every change, so m_owner follows the current Owner rather than the
                // cached one.
                m_owner = this.m_owner as Map;

                base.ExecPropertyChanged(this, sender2, flags, propertyStr);
            }
        }

        /// <summary>
        /// The new owner is cached only when none is cached yet. In that case the method reports
        /// true, whatever the base returned.
        /// </summary>
        internal override bool ChangeParentChartNode(IChartNodeInt owner)
        {
            bool bRet = base.ChangeParentChartNode(owner);

            if (m_owner == null)
            {
                bRet = true;
                m_owner = this.m_owner as Map;
            }

            return bRet;
        }

        #endregion Events

        #region Properties

        // Plain CLR properties (no dependency properties): each setter stores the value and notifies the owner. 16384u is the same value
        // MapBackgroundCollection uses as its event mask; setting the same value again raises no redraw.

        /// <summary>
        /// Gets or sets min longitude.
        /// </summary>
        [System.ComponentModel.DescriptionAttribute("Gets or sets min longitude.")]
        public double LongitudeMin
        {
            get { return m_dLongitudeMin; }
            set
            {
                if (m_dLongitudeMin == value)
                {
                    return;
                }
                m_dLongitudeMin = value;
                ExecPropertyChanged(this, this, 16384u, null);
            }
        }

        /// <summary>
        /// Gets or sets max longitude.
        /// </summary>
        [System.ComponentModel.DescriptionAttribute("Gets or sets max longitude.")]
        public double LongitudeMax
        {
            get { return m_dLongitudeMax; }
            set
            {
                if (m_dLongitudeMax == value)
                {
                    return;
                }
                m_dLongitudeMax = value;
                ExecPropertyChanged(this, this, 16384u, null);
            }
        }

        /// <summary>
        /// Gets or sets min latitude.
        /// </summary>
        [System.ComponentModel.DescriptionAttribute("Gets or sets min latitude.")]
        public double LatitudeMin
        {
            get { return m_dLatitudeMin; }
            set
            {
                if (m_dLatitudeMin == value)
                {
                    return;
                }
                m_dLatitudeMin = value;
                ExecPropertyChanged(this, this, 16384u, null);
            }
        }

        /// <summary>
        /// Gets or sets max latitude.
        /// </summary>
        [System.ComponentModel.DescriptionAttribute("Gets or sets max latitude.")]
        public double LatitudeMax
        {
            get { return m_dLatitudeMax; }
            set
            {
                if (m_dLatitudeMax == value)
                {
                    return;
                }
                m_dLatitudeMax = value;
                ExecPropertyChanged(this, this, 16384u, null);
            }
        }

        /// <summary>
        /// Gets or sets image object.
        /// </summary>
        [System.ComponentModel.DescriptionAttribute("Gets or sets image object.")]
        public Image Image
        {
            get { return m_image; }
            set
            {
                if (m_image == value)
                {
                    return;
                }
                m_image = value;
                // The image data is rebuilt from the new image before the native resource is released,
                // so no resource built from the old image is kept.
                m_imageData = m_image == null ? null : m_image.ToImageResource();
                if (m_resourceHandleMask != -1)
                {
                    ChartExtensions.ReleaseRendererObject(m_Chart, ref m_resourceHandleMask);
                }
                ExecPropertyChanged(this, this, 16384u, null);
            }
        }

        /// <summary>
        /// Gets or sets image alpha. 0 is transparent, 255 fully visible.
        /// </summary>
        [System.ComponentModel.DescriptionAttribute("Gets or sets image alpha. 0 is transparent, 255 fully visible.")]
        public int ImageAlpha
        {
            get { return m_iImageAlpha; }
            set
            {
                if (m_iImageAlpha == value)
                {
                    return;
                }
                m_iImageAlpha = value;
                // A new alpha also releases the native resource, the same way an image change does.
                if (m_resourceHandleMask >= 0)
                {
                    ChartExtensions.ReleaseRendererObject(m_Chart, ref m_resourceHandleMask);
                }
                ExecPropertyChanged(this, this, 16384u, null);
            }
        }

        /// <summary>
        /// Gets or sets if background is visible.
        /// </summary>
        [System.ComponentModel.DescriptionAttribute("Gets or sets if background is visible.")]
        [System.ComponentModel.DefaultValueAttribute(true)]
        public bool Visible
        {
            get { return m_bVisible; }
            set
            {
                if (m_bVisible == value)
                {
                    return;
                }
                m_bVisible = value;
                ExecPropertyChanged(this, this, 16384u, null);
            }
        }

        #endregion Properties
    }
}
