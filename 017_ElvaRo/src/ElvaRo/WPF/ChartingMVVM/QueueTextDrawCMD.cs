/*
 * Holds one queued text draw: the text properties, the DirectWrite layout, the lookup keys, and a
 * transform with the rotated bounds derived from them. The constructor decides whether the command
 * is empty, fixes the layout's alignment and builds the transform. UpdateBounds turns that
 * transform and the layout size into corner points and a scaled bounding rectangle. The alignment
 * helpers then place that rectangle relative to Position, so Position must already hold the anchor
 * point when GetTopLeft or GetPaddedRectangle is read.
 */
using System;
using ElvaRo.RenderingDefinitions;
using SharpDX.DirectWrite;
using SharpDX;
using ElvaRo.WPF.ChartingMVVM;
namespace ElvaRo.WPF.ChartingMVVM
{
    internal class QueueTextDrawCMD
    {
        internal const int CommandKind = 1;

        #region Public-variables
        public bool IsProcessed;
        public TextProps Props;
        public PointFloat Position;
        public RenderTexture Texture;
        public TextLayout Layout;
        public bool IsRendered;
        /// <summary>
        /// Both keys start equal to the key given to the constructor, and nothing in this class
        /// changes either one afterwards.
        /// </summary>
        public uint CurrentKey;
        public uint Key;
        public jjklk TransformState;
        public bool IsEmpty;
        public jjklc Batch;
        public SizeInt TargetSize;
        public bool IsVisible;
        public bool IsUpdated;
        #endregion
        #region Public-properties
        public Matrix3x2 Transform
        {
            get { return transform; }
        }
        public RectangleRD Bounds
        {
            get { return bounds; }
        }
        #endregion
        #region Private-variables
        private Vector2 layoutOffset;
        private Matrix3x2 transform = Matrix3x2.Identity;
        /// <summary>
        /// UpdateBounds fills this with the four transformed corners of the text box; until then it
        /// holds four zero vectors.
        /// </summary>
        public Vector2[] Corners = new Vector2[4];
        private RectangleRD bounds = RectangleRD.Empty;
        private PointFloat scale = new PointFloat(1f, 1f);
        #endregion
        #region ConstructorAndFinalizer
        internal QueueTextDrawCMD(TextProps props, TextLayout layout, uint key, PointFloat scale)
        {
            Props = props;
            Layout = layout;
            IsRendered = false;
            this.scale = scale;
            Key = key;
            CurrentKey = key;
            IsEmpty = false;
            // Invalid props report their Text as empty, so they also end up here. In that case the
            // layout is left untouched and bounds stay empty.
            if (layout == null || string.IsNullOrEmpty(Props.Text))
            {
                IsEmpty = true;
                return;
            }
            // The layout is set to near and leading alignment so it does not shift the text inside
            // its own box; horizontal and vertical placement comes from GetAlignmentFactors
            // instead.
            Layout.ParagraphAlignment = ParagraphAlignment.Near;
            Layout.TextAlignment = TextAlignment.Leading;
            if (!double.IsNaN(Props.Angle))
            {
                // Degrees are converted to radians and the sign is flipped, so 90 degrees gives a
                // rotation of -π/2. Bounds are computed from this pure rotation before the
                // translation by the negated jjkli.mtrdc result is put in front of it, so that
                // translation does not move the bounds.
                Matrix3x2 obj = Matrix3x2.Rotation(-((float)(Props.Angle * (System.Math.PI / 180D))));
                transform = obj;
                UpdateBounds();
                Vector2 l = -(jjkli.mtrdc(layout, Props.Text, true));
                transform = (Matrix3x2)Matrix.Translation(l.X, l.Y, 0f) * obj;
            }
            else
            {
                transform = (Matrix3x2)Matrix.Identity;
                TransformState = jjklk.mtryz;
            }
        }
        #endregion
        #region Public-methods
        public RectangleRD GetPaddedRectangle()
        {
            Vector2 topLeft = GetTopLeft();
            // Grows the box by 2 on every side: a 40 x 10 box whose top left is at (100, 50)
            // becomes 44 x 14 at (98, 48).
            return new RectangleRD(topLeft.X - 2f, topLeft.Y - 2f, bounds.Width + 4f, bounds.Height + 4f);
        }
        public Vector2 GetTopLeft()
        {
            return GetAlignmentOffset() + new Vector2(Position.X, Position.Y);
        }
        public Vector2 GetAlignmentOffset()
        {
            Vector2 hl = new Vector2(bounds.Width / 2, bounds.Height / 2);
            const int unit = 1;
            // Each factor f gives f*(h+1)-h per axis, where h is the half size. For a 40 x 10 box,
            // h is (20, 5). A factor of -1 yields (-41, -11), so the box ends one unit before
            // Position. A factor of 0 yields (-20, -5), which centres the box. A factor of 1
            // yields (1, 1), so the box starts one unit past Position.
            return (GetAlignmentFactors() * (hl + new Vector2(unit, unit))) - hl;
        }
        public Vector2 GetAlignmentFactors()
        {
            // Alignment values other than jjkmq.mtrvw and jjkmq.mtrvx leave the factor at 0, which
            // is the centred case.
            Vector2 hl = new Vector2();

            // Set horizontal alignment.
            switch (Props.HorizontalAlignment)
            {
                case jjkmq.mtrvw:
                    hl.X = -1f;
                    break;

                case jjkmq.mtrvx:
                    hl.X = 1f;
                    break;
            }

            // Set vertical alignment.
            switch (Props.VerticalAlignment)
            {
                case jjkmq.mtrvw:
                    hl.Y = -1f;
                    break;

                case jjkmq.mtrvx:
                    hl.Y = 1f;
                    break;
            }

            return hl;
        }

        #endregion
        #region Private-methods

        internal void UpdateBounds()
        {
            float width = jjkli.mtrda(Layout, true);
            float height = jjkli.mtrcz(Layout, true);
            // For text that starts with either of two marker strings, the layout's own metrics
            // replace the measured width and height.
            if (Props.Text.StartsWith(jjkxj.mudtt(6907))
                || Props.Text.StartsWith(jjkxj.mudtt(7679)))
            {
                width = Layout.Metrics.Width;
                height = Layout.Metrics.Height;
            }
            // Corners are built from the current transform. Calling this after the constructor has
            // added the translation therefore gives different corners than the constructor's own
            // call.
            Corners = jjklj.mtrtq(ref transform, width, height);
            bounds = jjkli.mtrdh(jjklj.mtrtr(ref Corners), scale);
            layoutOffset = jjkli.mtrdb(Layout, false);
        }

        #endregion
        #region overridden-methods

        public override string ToString()
        {
            return base.ToString();
        }

        #endregion
    }
}
