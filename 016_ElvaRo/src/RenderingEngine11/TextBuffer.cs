/*
 * Holds one cached piece of text: its DirectWrite layout, settings, screen position and rendered
 * texture, plus the transform and bounding box for drawing it rotated. The constructor pins the
 * layout to top-left alignment, builds the rotation from Settings.Angle and measures the rotated
 * visible text through UpdateRotMetrics. The drawn position comes from Position, the rotated box
 * size and the alignment: GetAlignUnitVector picks a direction, GetRenderOffset turns it into a
 * pixel offset and GetAlignedRect pads the result into the source rectangle.
 */
using System;
using System.Linq;
using System.Diagnostics;
using ElvaRo.RenderingDefinitions;
using SharpDX;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.IO;
using SharpDX.Mathematics;
using System.Drawing;
using System.Runtime;
using System.Windows;
using ElvaRo.RenderingEngine;
using RectangleF = SharpDX.RectangleF;
using Resource = SharpDX.Direct3D11.Resource;

namespace ElvaRo.RenderingEngine11
{
    /// <summary>Hold data for rotated text anc cache texture data</summary>
    internal class TextBuffer
    {
        internal const int c_TextBufferOverhead = 1;
        // Editable inside the engine:
        public bool RemoveAfterUse;
        public TextSettings Settings;
        public PointFloat Position;// position with RenderOffset (rotation)! use GetAlignedPosition() for the offset position
        public TextureUV Texture;
        // Fixed after creation: (dispose only when recreating)
		public SharpDX.DirectWrite.TextLayout Layout;
        public bool Rendered;
		/// <summary>
		/// Both frame counters start at the construction frame.
		/// </summary>
		public uint LastUseFrame, InitFrame;
        public TextBufferError ErrorState;
        public bool Empty;
        public DrawData11 DrawData;
        public SizeInt TextureSize;
        public bool IsInUse;
        public bool TextureCpuWritable;
        Vector2 TextureOffset;

        Matrix3x2 m_TransMatrix = Matrix3x2.Identity;
        // Calculated when transform changes:
        public Matrix3x2 TransMatrix
        {
            get { return m_TransMatrix; }
        }
        public Vector2[] RotatedCorners = new Vector2[4];
        RectangleRD m_RotatedRect = RectangleRD.Empty;
        public RectangleRD RotatedRect { get { return m_RotatedRect; } }

        PointFloat m_DpiFactor = new PointFloat(1, 1);
        internal TextBuffer(TextSettings settings, SharpDX.DirectWrite.TextLayout layout, uint Frame,
                PointFloat DpiFactor)
        {
            Settings = settings;
            Layout = layout;
            Rendered = false;
            m_DpiFactor = DpiFactor;
            InitFrame = Frame;
            LastUseFrame = Frame;
            Empty = false;
            // A null layout or empty text marks the buffer Empty and skips all layout work,
            // leaving the identity transform. Invalid settings read back an empty Text, so a NaN
            // angle, null font or null text also ends here.
            if (layout == null || String.IsNullOrEmpty(Settings.Text))
            {
                Empty = true;
                return;
            }


            // Near and Leading pin the text to the layout's top-left, so alignment comes only from
            // GetRenderOffset.
            Layout.ParagraphAlignment = SharpDX.DirectWrite.ParagraphAlignment.Near;
            Layout.TextAlignment = SharpDX.DirectWrite.TextAlignment.Leading;

            if (!double.IsNaN(Settings.Angle))
            {
                // Build transform matrix for the angle:
                var rot = Matrix3x2.Rotation((float)(-Settings.Angle * Math.PI / 180.0));
                // The angle is taken in degrees with its sign flipped, so 90 becomes -1.5708
                // radians.
                m_TransMatrix = rot;

                // Measured while the matrix is still only the rotation; the translation added
                // below does not enter the rotated box.
                UpdateRotMetrics();

                // NOTE: WPF text transformation is from MiddleCenter. So we translate the text to Angle
                //    and calculate differences between WPF "Center" (or _Layout_ Center, not the Visible Text Center) and "MiddleCenter"

                // Translation to origin (top/left):
                Vector2 trans = -layout.GetVisibleCenter(true);
                // SharpDX applies matrices left to right: the visible centre is first moved to the
                // origin, then rotated about it.
                m_TransMatrix =
                        (Matrix3x2)Matrix.Translation(trans.X, trans.Y, 0) * rot;
            }
            else
            {
                m_TransMatrix = (Matrix3x2)Matrix.Identity;
                ErrorState = TextBufferError.InvalidAngle;
            }
        }
        /// <summary>Texture source rect for rotate matrix.</summary>
        public RectangleRD GetAlignedRect()
        {
            var Pos = GetAlignedPosition();
            // Adds 2 pixels on every side: a 100x20 box at (10,10) becomes (8,8) with size 104x24.
            return new RectangleRD(Pos.X - 2, Pos.Y - 2, m_RotatedRect.Width + 4, m_RotatedRect.Height + 4);
        }
        public Vector2 GetAlignedPosition()
        {
            return GetRenderOffset() + new Vector2(Position.X, Position.Y);
        }

		/// <summary>offfset per alignment</summary>
		public Vector2 GetRenderOffset()
        {
            // For a 100x20 box origo is (50,10). Near/Near gives (-1,-1) * (51,11) - (50,10) =
            // (-101,-21), so the box ends 1 pixel left of and above Position; Far/Far gives (1,1);
            // Center gives (-50,-10), centring it.
            var origo = new Vector2(m_RotatedRect.Width / 2.0f, m_RotatedRect.Height / 2.0f);
            int padding = 1;
            var AlignVector = GetAlignUnitVector() * (origo + new Vector2(padding, padding));
            return AlignVector - origo;
        }
        public Vector2 GetAlignUnitVector()
        {
            Vector2 ret = new Vector2();
            // Only Near and Far set a component; Center or any other value leaves it at 0.
            switch (Settings.AlignHPos)
            {
				case Alignment.Near:
                    ret.X = -1;
                    break;
				case Alignment.Far:
                    ret.X = 1;
                    break;
            }
            switch (Settings.AlignVPos)
            {
				case Alignment.Near:
                    ret.Y = -1;
                    break;
				case Alignment.Far:
                    ret.Y = 1;
                    break;
            }
            return ret;
        }
        internal void UpdateRotMetrics()
        {
            // Requires a non-null Layout, which the constructor ensures before calling it.
            var visWidth = Layout.GetVisibleWidth(true);
            var visHeight = Layout.GetVisibleHeight(true);
            RotatedCorners = RenderingEngine11.CalcRotatedCorners(ref m_TransMatrix, visWidth, visHeight);
            // The corners come from the visible size and the current matrix; their bounding
            // rectangle is then scaled to pixels with the DPI factor.
            m_RotatedRect = RenderingEngine11.CalcRectFromCorners(ref RotatedCorners).ToPix(m_DpiFactor);

            TextureOffset = Layout.GetVisibleOffset(false);
        }
        #region Debug
        public override string ToString()
        {
            return base.ToString();
        }
        #endregion	
    }
}
