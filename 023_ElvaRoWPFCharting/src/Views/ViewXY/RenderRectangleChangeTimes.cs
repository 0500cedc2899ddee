// ViewXY declares a field of this type (m_renderRectangleChangeTimes) and its init() creates one; nothing reads
// the field or calls a member, so the class has no members.
namespace ElvaRo.WPF.Charting.Views.ViewXY
{
    internal class RenderRectangleChangeTimes
    {
    }
}
