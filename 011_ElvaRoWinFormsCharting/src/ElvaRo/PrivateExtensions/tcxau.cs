// SmithGridLine's m_transformParameters. A value type: SmithGridLine's copy constructor copies it and Transform mirrors the copy
// ("the source line is left untouched"), and calcArcs writes it before any calcTransformParameters ran (while the axis has
// no view yet).
namespace ElvaRo.PrivateExtensions
{
    internal struct tcxau
    {
        // start angle of the drawn arc, degrees
        internal double lalwp;
        // start angle as computed before clipping, degrees
        internal double lalwq;
        // end angle of the drawn arc, degrees
        internal double lalwr;
        // end angle as computed before clipping, degrees
        internal double lalws;
        // normalized value of the grid line (circle scale)
        internal double lalwt;
        // circle centre in normalized chart coordinates
        internal ElvaRo.RenderingDefinitions.PointFloat lalwu;
    }
}
