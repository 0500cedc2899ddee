/*
 * Describes an image used to fill a 3D surface mesh, with alpha, horizontal and vertical
 * mirroring, and antialias settings. It tracks a slot in FillCacheManager through
 * m_iTextureCacheIndex, where -1 means no slot. Setting the image or the alpha passes that index
 * by reference to FillCacheManager.rjokw, and Dispose and ReleaseTextureCache make the same call.
 * Changes are reported through NotifyChartPropertyChanged, which this class overrides to add fixed
 * flag bits to every notification it raises.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Runtime.Serialization;
using System.Windows.Media.Imaging;
using ElvaRo.WPF.Charting.Editors;
using ElvaRo.WPF.Charting.TypeConverters;
using ElvaRo.WPF.Charting.Views.ViewXY;
using ElvaRo.WPF.Charting.Views.ViewCommon;

namespace ElvaRo.WPF.Charting.Views.View3D
{
    [Serializable()]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Bitmap fill for 3D surface mesh.")]
    public class BitmapFill3D : ChartNode
    {
        #region Constructor.
        /// <summary>
        /// Constructor.
        /// </summary>
        public BitmapFill3D()
        {
            Construct();
        }
        /// <summary>
        /// Constructor.
        /// </summary>
        public BitmapFill3D(IChartNode owner)
            : base(owner)
        {
            
            Construct();
        }
        ///<summary>
        /// Destroy all resources.
        ///</summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only a non-negative index refers to a cache slot, so -1 skips the call. The
                // image and index below are reset whether or not disposing is true.
                if (0 <= m_iTextureCacheIndex)
                {
                    FillCacheManager.rjokw(view, ref m_iTextureCacheIndex);
                }
            }
            m_image = null;
            m_iTextureCacheIndex = -1;
            base.Dispose(disposing);
        }
        /// <summary>
        /// Construct common components.
        /// </summary>
        private void Construct()
        {

        }
        #endregion
        #region Input Parameters

        /// <summary>
        /// The writer and the cache index are not serialized. The writer is assigned only in
        /// SetImage, and the index is reset in OnDeserialized.
        /// </summary>
        [NonSerialized()]
        internal global::xtoux m_imageWriter; //! Image writer for image.

        internal bool m_bMirrorHorizontal;
        internal bool m_bMirrorVertical;
        internal BitmapFrame m_image;
        /// <summary>
        /// The setter stores any int here without a range check.
        /// </summary>
        internal int m_iImageAlpha = 255;

        internal bool m_bAntialias = true;

        [NonSerialized()]
        internal int m_iTextureCacheIndex = -1;

        #endregion

        /// <summary>
        /// Stores the image first, then passes a non-negative cache index to
        /// FillCacheManager.rjokw, then builds m_imageWriter from the new image through
        /// ChartTools.rjqsj. A null image skips that last step.
        /// </summary>
        private void SetImage(BitmapFrame value)
        {
            m_image = value;

            if (0 <= m_iTextureCacheIndex)
            {
                FillCacheManager.rjokw(view, ref m_iTextureCacheIndex);
            }

            if (m_image != null)
            {
                m_imageWriter = ChartTools.rjqsj(m_image);
            }

        }

        private void SetImageAlpha(int value)
        {
            // An equal value does nothing. A new value is stored, the cache index is passed to
            // FillCacheManager.rjokw, and a notification follows.
            if (value != m_iImageAlpha)
            {
                m_iImageAlpha = value;
                FillCacheManager.rjokw(view, ref m_iTextureCacheIndex);
                NotifyChartPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Mirroring leaves the texture cache alone and raises a notification only when the value
        /// actually changes.
        /// </summary>
        private void SetMirrorHorizontal(bool value)
        {
            if (value != m_bMirrorHorizontal)
            {
                m_bMirrorHorizontal = value;
                NotifyChartPropertyChanged(this, this, 0u, "");
            }
        }

        private void SetMirrorVertical(bool value)
        {
            if (value != m_bMirrorVertical)
            {
                m_bMirrorVertical = value;
                NotifyChartPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Acts only when there is a view and a non-negative index; otherwise nothing happens.
        /// </summary>
        internal void ReleaseTextureCache()
        {
            if (view != null && 0 <= m_iTextureCacheIndex)
            {
                FillCacheManager.rjokw(view, ref m_iTextureCacheIndex);
            }
        }
        /// <summary>
        /// The cache index is not serialized, and deserialization does not run field initializers.
        /// Without this reset the index would come back as 0 and look like a valid slot.
        /// </summary>
        [OnDeserialized()]
        protected void OnDeserialized(StreamingContext context)
        {
            m_iTextureCacheIndex = -1;
        }
        internal override void NotifyChartPropertyChanged(object currentNode, object sender, uint flags, string additionalInfo)
        {
            // Bits 32 and 64 are ORed into whatever flags the caller passed, so 0u from a setter
            // reaches the base as 96. This node is also passed as the current node in place of the
            // one given.
            flags |= 32u;
            flags |= 64u;
            base.NotifyChartPropertyChanged(this, sender, flags, additionalInfo);
        }
        #region Methods

        /// <summary>
        /// Returns an empty string.
        /// </summary>
        /// <returns>Empty string.</returns>
        public override string ToString()
        {
            return "";
        }

        #endregion
        #region Properties

        /// <summary>
        /// Image object.
        /// </summary>
        [Description("Image object.")]
        [DefaultValue(null)]
        public BitmapFrame Image
        {
            set
            {
                // Notifies on every assignment, even of the same image, after SetImage and a call
                // to rjprr(0, null).
                SetImage(value);
                rjprr(0, null);
                NotifyChartPropertyChanged(this, this, 0u, "");
            }
            get
            {

                return m_image;
            }
        }

        /// <summary>
        /// Image alpha. 0 is transparent, 255 fully visible (opaque).
        /// </summary>
        [Description("Image alpha. 0 is transparent, 255 fully visible (opaque).")]
        public int ImageAlpha
        {
            set
            {
                SetImageAlpha(value);
            }
            get
            {

                return m_iImageAlpha;
            }
        }

        /// <summary>
        /// Flip image horizontally.
        /// </summary>
        [Description("Flip image horizontally.")]
        public bool MirrorHorizontal
        {
            set
            {
                SetMirrorHorizontal(value);
            }
            get
            {

                return m_bMirrorHorizontal;
            }
        }

        /// <summary>
        /// Flip image vertically.
        /// </summary>
        [Description("Flip image vertically.")]
        public bool MirrorVertical
        {
            set
            {
                SetMirrorVertical(value);
            }
            get
            {
                return m_bMirrorVertical;
            }
        }

        /// <summary>
        /// Antialias.
        /// </summary>
        [Description("Antialias.")]
        public bool Antialias
        {
            get { return m_bAntialias; }
            // Like the image setter, this notifies on every assignment, but it does not touch the
            // texture cache.
            set { 
                m_bAntialias = value; 
                NotifyChartPropertyChanged(this, this, 0u, "");
            }
        }


        #endregion
    }
}
