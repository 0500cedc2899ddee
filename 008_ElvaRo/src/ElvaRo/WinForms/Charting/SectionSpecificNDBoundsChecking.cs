// Written from its callers (LightningChart.5.cs): declared nowhere in any part; only what they use.
namespace ElvaRo.WinForms.Charting
{
    internal class SectionSpecificNDBoundsChecking
    {
        internal bool m_bFiniteSection;
        internal double m_dMinX;
        internal double m_dMaxX;
        internal double m_dMinY;
        internal double m_dMaxY;
        internal double m_dMinZ;
        internal double m_dMaxZ;
        internal float m_fMinX => (float)m_dMinX;
        internal float m_fMaxX => (float)m_dMaxX;
        internal float m_fMinY => (float)m_dMinY;
        internal float m_fMaxY => (float)m_dMaxY;
        internal float m_fMinZ => (float)m_dMinZ;
        internal float m_fMaxZ => (float)m_dMaxZ;
    }
}
