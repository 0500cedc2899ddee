using ElvaRo.RenderingEngine;

namespace ElvaRo.RenderingEngine11
{
    internal class VolumeData11 : VolumeData
    {
        internal RenderingEngine11 m_re;

        public VolumeData11(RenderingEngine11 re)
        {
            m_re = re;
        }
    }
}
