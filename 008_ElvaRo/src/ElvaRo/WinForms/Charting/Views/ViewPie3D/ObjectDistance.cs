namespace ElvaRo.WinForms.Charting.Views.ViewPie3D
{
    internal class ObjectDistance
    {
        internal object m_userInteractableObject;
        internal float m_distanceToCameraPoint;
        internal ButtonState m_buttonStateStructure;
    }
}
