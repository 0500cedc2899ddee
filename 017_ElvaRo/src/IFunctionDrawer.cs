/// <summary>
/// Primitive drawing calls that take float points and colors packed in an int, plus an Enabled
/// switch. Arcs take a center, a radius and start and end angles.
/// </summary>
internal interface IFunctionDrawer
{
    void DrawPoint(ElvaRo.RenderingDefinitions.PointFloat point, int color);
    void DrawLine(ElvaRo.RenderingDefinitions.PointFloat start, ElvaRo.RenderingDefinitions.PointFloat end, int color);
    void DrawRectangle(ElvaRo.RenderingDefinitions.PointFloat topLeft, ElvaRo.RenderingDefinitions.PointFloat bottomRight, int color);
    void DrawArc(ElvaRo.RenderingDefinitions.PointFloat center, float radius, float startAngle, float endAngle, int color);
    bool Enabled { get; set; }
}
