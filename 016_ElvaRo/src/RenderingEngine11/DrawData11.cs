using ElvaRo.RenderingEngine;

namespace ElvaRo.RenderingEngine11
{
    internal class DrawData11 : DrawData
    {
        internal RenderingEngine11 m_re;

        public DrawData11(RenderingEngine11 re)
        {
            m_re = re;
        }
    }
}
