using ElvaRo.RenderingEngine;

namespace ElvaRo.RenderingEngine11
{
    internal class DrawDataSimple : DrawData
    {
        internal RenderingEngine11 m_re;

        public DrawDataSimple(RenderingEngine11 re)
        {
            m_re = re;
        }
    }
}
