/*
 * Holds a background image for a parent map, the longitude and latitude box the image covers, and
 * its alpha and visibility. Each property setter stores its value and then reports a change.
 * Reporting a change asks the parent Map to rebuild and then passes the event up the node tree.
 * Setting Image converts the bitmap to 32-bit data and records its pixel size. Setting Image, or
 * changing ImageAlpha, first releases any texture handle held in iImageRenderObject, where -1
 * means none is held.
 */
using ElvaRo.RenderingDefinitions;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows.Media.Imaging;

namespace ElvaRo.WPF.Charting.Maps
{
    using SizeFloat = ElvaRo.RenderingDefinitions.SizeFloat;
    [Serializable]
    [Description("Map background.")]
    public class MapBackground : ChartNode
    {
        /// <summary>
        /// Converted pixel data and its whole-pixel size, filled by the Image setter and left out
        /// of serialization.
        /// </summary>
        [NonSerialized]
        internal IBitmapData m_imageV;
        [NonSerialized]
        internal int m_iTextureW;
        [NonSerialized]
        internal int m_iTextureH;

        [NonSerialized]
        internal Map m_map;

        internal BitmapFrame m_image = null;
        internal double m_dLongitudeMin = -180;
        internal double m_dLongitudeMax = 180;
        internal double m_dLatitudeMin = -90;
        internal double m_dLatitudeMax = 90;
        internal int m_iImageAlpha = 255;
        internal bool m_bVisible = true;

        /// <summary>
        /// Render texture handle. Any value of 0 or more counts as a held texture and is released
        /// through DisposeTexture.
        /// </summary>
        [NonSerialized]
        internal int iImageRenderObject = -1;

        public MapBackground() 
        { 
            Construct();
        }

        public MapBackground(Map owner) : base(owner)
        {
            this.m_map = owner;

            Construct();
        }

        /// <summary>
        /// Non-serialized fields come back as 0 after deserialization, which would look like a held
        /// texture. Resetting to -1 stops Dispose and the setters from releasing a handle that was
        /// never created.
        /// </summary>
        [OnDeserialized]
        void SetValuesAfterDeserialization(StreamingContext context)
        {
            this.iImageRenderObject = -1;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The texture is released only on an explicit dispose. On the other path the
                // handle is just marked -1 and the references are dropped.
                if (this.iImageRenderObject >= 0)
                    ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(m_Chart, ref this.iImageRenderObject);
            }
            this.iImageRenderObject = -1;
            this.m_image = null;
            this.m_map = null;
            base.Dispose(disposing);
        }

        protected void Construct()
        {
        }

        public override string ToString()
        {
            return "";
        }
        internal override void OnPropertyChanged(object sender, object senderParent, uint eventId, string propName)
        {
            if (this.m_Parent != null)
            {
                // Refreshes m_map from the current parent before asking it to recreate. With no
                // parent, the change is neither forwarded nor reported.
                this.m_map = this.m_Parent as Map;
                this.m_map.RequestRecreate(false);
                // The event goes up with this node as sender, whatever sender the caller passed.
                base.OnPropertyChanged(this, senderParent, eventId, propName);
            }
        }
        internal override bool SetNewParent(IChartNodeInt owner)
        {
            bool bSet = base.SetNewParent(owner);

            // A map set by the constructor is kept. Otherwise the new parent is taken as the map,
            // and the call reports success even when the base call returned false.
            if (this.m_map == null)
            {
                bSet = true;
                this.m_map = this.m_Parent as Map;
            }
            return bSet;
        }

        [Description("Minimum longitude.")]
        public double LongitudeMin
        {
            get
            {
                return m_dLongitudeMin;
            }
            set
            {
                m_dLongitudeMin = value;
                OnPropertyChanged(this, this, 16384, "");
            }
        }

        [Description("Maximum longitude.")]
        public double LongitudeMax
        {
            get
            {
                return m_dLongitudeMax;
            }
            set
            {
                m_dLongitudeMax = value;
                OnPropertyChanged(this, this, 16384, "");
            }
        }

        [Description("Minimum latitude.")]
        public double LatitudeMin
        {
            get
            {
                return m_dLatitudeMin;
            }
            set
            {
                m_dLatitudeMin = value;
                OnPropertyChanged(this, this, 16384, "");
            }
        }

        [Description("Maximum latitude.")]
        public double LatitudeMax
        {
            get
            {
                return m_dLatitudeMax;
            }
            set
            {
                m_dLatitudeMax = value;
                OnPropertyChanged(this, this, 16384, "");
            }
        }

        [Description("Image object.")]
        public BitmapFrame Image
        {
            get
            {
                return m_image;
            }
            set
            {
                m_image = value;
                // The old texture is released before conversion, so the next render builds one
                // from the new image.
                if (this.iImageRenderObject >= 0)
                    ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(m_Chart, ref this.iImageRenderObject);
                // Setting null releases the texture but leaves the previous pixel data and size in
                // place.
                if (this.m_image != null)
                {
                    this.m_imageV = ChartTools.Make32BitBitmapData(m_image);
                    SizeFloat dimen = this.m_imageV.GetSize();
                    // The size is truncated, so a width of 511.9 is stored as 511.
                    this.m_iTextureW = (int)dimen.Width;
                    this.m_iTextureH = (int)dimen.Height;
                }

                SetProperty(0, null);

                OnPropertyChanged(this, this, 16384, "");
            }
        }
        [Description("Image alpha. 0 is transparent, 255 fully visible (opaque).")]
        public int ImageAlpha
        {
            get
            {
                return m_iImageAlpha;
            }
            set
            {
                // An unchanged alpha does nothing and keeps the texture. The other setters report
                // a change even when the value is the same.
                if (value != m_iImageAlpha)
                {
                    m_iImageAlpha = value;
                    if (this.iImageRenderObject >= 0)
                        ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(m_Chart, ref this.iImageRenderObject);

                    OnPropertyChanged(this, this, 16384, "");
                }
            }
        }

        [Description("Defines if visible.")]
        public bool Visible
        {
            get
            {
                return m_bVisible;
            }
            set
            {
                m_bVisible = value;
                OnPropertyChanged(this, this, 16384, "");
            }
        }
    }
}
