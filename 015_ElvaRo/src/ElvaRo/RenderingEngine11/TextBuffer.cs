/*
 * Holds one piece of text as a DirectWrite layout, together with its rotation transform, its
 * rotated bounds in pixels, and the texture and draw data it is rendered into, plus frame counters
 * for reuse. Position and the alignment settings decide where the rotated box is placed.
 */
namespace ElvaRo.RenderingEngine11
{
    using ElvaRo.RenderingDefinitions;
    #region Using declarations
// System
using System;

// DirectX
using D11 = SharpDX.Direct3D11;
using DXGI = SharpDX.DXGI;
using DW = SharpDX.DirectWrite;
using W = System.Windows;
using SharpDX.Direct3D;
using System.Windows.Media;
using SharpDX.Mathematics;
using SharpDX.Direct2D1;
using SharpDX.WIC;
using DXWASC = SharpDX.WIC.BitmapScaler;
using WDWEL = System.Windows.Threading;

// Local
using WMF = System.Windows.Media.Imaging;
#endregion



    internal class TextBuffer
    {
        internal const int c_TextBufferOverhead = 1;

        #region Variables
        /// <summary>
        /// When the layout is null or the text is empty, only Empty is set and no transform or
        /// metrics are prepared. Otherwise the layout is forced to near/leading alignment before
        /// its metrics are read.
        /// </summary>
        internal TextBuffer(TextSettings settings, DW.TextLayout layout, uint Frame, PointFloat DpiFactor)
        {          
            Settings = settings;
            Layout = layout;
            Rendered = false;
            m_DpiFactor = DpiFactor;
            InitFrame = Frame;
            LastUseFrame = Frame;
            this.Empty = false;
            if (layout == null || String.IsNullOrEmpty(Settings.Text))
            {
                this.Empty = true;
            }
            else
            {
                Layout.ParagraphAlignment = DW.ParagraphAlignment.Near;
                Layout.TextAlignment = DW.TextAlignment.Leading;
                // Settings.Angle is read as degrees and negated. The rotation metrics are computed
                // from the pure rotation first; only then is the translation by the negative
                // visible centre applied before it, so the stored matrix turns the text about its
                // centre.
                if (!double.IsNaN(Settings.Angle))
                {
                    var rot = SharpDX.Matrix3x2.Rotation((float)(-Settings.Angle * (Math.PI / 180.0)));
                    m_TransMatrix = rot;
                    UpdateRotMetrics();
                    var offset = -layout.GetVisibleCenter(true);//translate the data to the middle
                    m_TransMatrix = (SharpDX.Matrix3x2)SharpDX.Matrix.Translation(offset.X, offset.Y, 0f) * rot;//apply the transformations
                 }
                 else
                {
                    m_TransMatrix = (SharpDX.Matrix3x2)SharpDX.Matrix.Identity;
                    ErrorState = TextBufferError.InvalidAngle;
                }
            }
        }
        #region Input
        public TextSettings Settings = new TextSettings();
        public PointFloat Position = new PointFloat();
        #endregion
        #region Output
        public TextureUV Texture = null;
        public DW.TextLayout Layout = null;
        public bool Empty;
        public bool Rendered = false;
        public uint LastUseFrame = 0;
        public uint InitFrame = 0;
        public bool RemoveAfterUse = false;

        public TextBufferError ErrorState = TextBufferError.OK;
        public SharpDX.Matrix3x2 TransMatrix { get { return m_TransMatrix; } }
        private SharpDX.Matrix3x2 m_TransMatrix = SharpDX.Matrix3x2.Identity;
        public SharpDX.Vector2[] RotatedCorners = new SharpDX.Vector2[4];
        private RectangleRD m_RotatedRect = RectangleRD.Empty;
        public RectangleRD RotatedRect { get { return m_RotatedRect; } }
        public SizeInt TextureSize;
        public DrawData11 DrawData = null;

        private PointFloat m_DpiFactor = new PointFloat(1f, 1f);
        public bool IsInUse = false;
        public bool TextureCpuWritable = false;

        private SharpDX.Vector2 TextureOffset = new SharpDX.Vector2();

        #endregion
        #endregion

        #region Methods
        /// <summary>
        /// Adds a 2-pixel margin on every side of the aligned rotated rectangle.
        /// </summary>
        public RectangleRD GetAlignedRect()
        {
            SharpDX.Vector2 vPos = GetAlignedPosition();
            return new RectangleRD(vPos.X - 2, vPos.Y - 2, m_RotatedRect.Width + 4, m_RotatedRect.Height + 4);
        }

        public SharpDX.Vector2 GetAlignedPosition()
        {
            SharpDX.Vector2 offset = GetRenderOffset();
            SharpDX.Vector2 vPos = offset + new SharpDX.Vector2(Position.X, Position.Y);
            return vPos;
        }

        /// <summary>
        /// Returns the top-left offset from Position for the rotated rectangle. For a 40×20
        /// rectangle aligned Near horizontally and centred vertically: size (20,10), unit (-1,0),
        /// so (-21, 0) - (20,10) = (-41,-10). The box then ends 1 pixel left of Position, which is
        /// the c_TextBufferOverhead gap.
        /// </summary>
        public SharpDX.Vector2 GetRenderOffset()
        {
            SharpDX.Vector2 size = new SharpDX.Vector2(m_RotatedRect.Width / 2f, m_RotatedRect.Height / 2f);
            int ofs = TextBuffer.c_TextBufferOverhead;
            return GetAlignUnitVector() * (size + new SharpDX.Vector2(ofs, ofs)) - size;
        }

        /// <summary>
        /// Near maps to -1 and Far to +1; any other alignment leaves 0, which centres the box on
        /// that axis.
        /// </summary>
        public SharpDX.Vector2 GetAlignUnitVector()
        {
            SharpDX.Vector2 vector;
            vector = new SharpDX.Vector2();
            switch (Settings.AlignHPos)
            {
                case Alignment.Near:
                    vector.X = -1;
                    break;
                case Alignment.Far:
                    vector.X = 1;
                    break;
            }
            switch (Settings.AlignVPos)
            {
                case Alignment.Near:
                    vector.Y = -1;
                    break;
                case Alignment.Far:
                    vector.Y = 1;
                    break;
            }
            return vector;
        }

        /// <summary>
        /// Needs a non-null Layout. RotatedCorners, RotatedRect (converted to pixels with the DPI
        /// factor) and TextureOffset all come from the current m_TransMatrix, so call this again
        /// after that matrix changes.
        /// </summary>
        internal void UpdateRotMetrics()
        {
            float wtra = Layout.GetVisibleWidth(true);
            float htra = Layout.GetVisibleHeight(true);
            RotatedCorners = RenderingEngine11.CalcRotatedCorners(ref m_TransMatrix, wtra, htra);
            m_RotatedRect = RenderingEngine11.CalcRectFromCorners(ref RotatedCorners).ToPix(m_DpiFactor);
            TextureOffset = Layout.GetVisibleOffset(false);
        }

        public override string ToString()
        {
            return Settings.ToString() + " at " + Position.ToString();
        }
        #endregion
    }
}
