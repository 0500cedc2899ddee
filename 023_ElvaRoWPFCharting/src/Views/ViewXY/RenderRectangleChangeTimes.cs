// Written from its callers: ViewXY declares a field of this type (m_renderRectangleChangeTimes) and its init() creates one;
// no part declares the class and nothing reads the field or calls a member, so it holds none.
namespace ElvaRo.WPF.Charting.Views.ViewXY
{
    internal class RenderRectangleChangeTimes
    {
    }
}
