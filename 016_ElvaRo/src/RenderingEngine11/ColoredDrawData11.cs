using SharpDX.Direct3D11;

namespace ElvaRo.RenderingEngine11
{
    /// <summary>
    /// Instanced draw data with a color of its own for each instance.
    /// </summary>
    internal class ColoredDrawData11 : DrawData11
    {
        private int[] m_colors;

        internal Buffer ColorsBuffer;

        public ColoredDrawData11(RenderingEngine11 re) : base(re)
        {
        }

        /// <summary>
        /// Setting the colors marks them for upload to ColorsBuffer.
        /// </summary>
        internal int[] Colors
        {
            get { return m_colors; }
            set { m_colors = value; ColorsDirty = true; }
        }

        internal bool ColorsDirty { get; private set; }

        internal void MarkColorsUpdated()
        {
            ColorsDirty = false;
        }

        /// <summary>
        /// Resizes Colors to count entries, keeping the leading ones.
        /// </summary>
        internal void ResizeColors(int count)
        {
            int[] colors = m_colors;
            System.Array.Resize(ref colors, count);
            Colors = colors;
        }

        public new ColoredDrawData11 Copy()
        {
            ColoredDrawData11 dd = (ColoredDrawData11)MemberwiseClone();
            dd.CopyArraysAndClearBuffers();
            dd.m_colors = (int[])m_colors?.Clone();
            dd.ColorsBuffer = null;
            dd.ColorsDirty = true;
            return dd;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ColorsBuffer?.Dispose();
                ColorsBuffer = null;
            }
            base.Dispose(disposing);
        }
    }
}
