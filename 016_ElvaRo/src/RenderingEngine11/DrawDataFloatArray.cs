using ElvaRo.RenderingEngine;

namespace ElvaRo.RenderingEngine11
{
    internal class DrawDataFloatArray : DrawData
    {
        internal RenderingEngine11 m_re;

        public DrawDataFloatArray(RenderingEngine11 re)
        {
            m_re = re;
        }
    }
}
