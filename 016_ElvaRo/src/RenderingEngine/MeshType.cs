namespace ElvaRo.RenderingEngine
{
    internal enum MeshType
    {
        Unspecified = 0,
        Face = 1,
        Line = 2
    }
}
