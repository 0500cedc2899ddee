// Written from its callers (ViewPie3D.cs): declared nowhere in any part; only what they use.
namespace ElvaRo.WinForms.Charting.Views.ViewPie3D
{
    internal class ObjectDistance
    {
        internal object m_userInteractableObject;
        internal float m_distanceToCameraPoint;
        internal ButtonState m_buttonStateStructure;
    }
}
