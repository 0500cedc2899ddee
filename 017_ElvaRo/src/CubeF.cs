/// <summary>
///   Cube
/// </summary>
internal struct CubeF {
    /// <summary>
    ///   Size of the cube.
    /// </summary>
    public ElvaRo.RenderingDefinitions.SizeFloat3D Size;
    /// <summary>
    ///   Location of the cube center.
    /// </summary>
    public ElvaRo.RenderingDefinitions.PointFloat3D Center;
    /// <summary>
    ///   Constructs a new instance of a CubeF.
    /// </summary>
    /// <param name="center">Specify the location of the cube center.</param>
    /// <param name="size">Specify the size of Cube.</param>
    public CubeF(ElvaRo.RenderingDefinitions.PointFloat3D center, ElvaRo.RenderingDefinitions.SizeFloat3D size) {
        Size = size;
        Center = center;
    }
    /// <summary>
    /// Builds a new array of eight corners on each access: four on the near face (-Z), then four on
    /// the far face (+Z). Each face runs around its edge, so indices 0–3 and 4–7 pair up
    /// vertically. Example: center (0,0,0) and size (2,4,6) give corner 0 at (-1,-2,-3) and corner
    /// 6 at (1,2,3).
    /// </summary>
    public ElvaRo.RenderingDefinitions.PointFloat3D[] Corners {
        get {
            // Half extents, so each corner lies half the size from the center along every axis.
            float X = Size.Width / 2f;
            float Y = Size.Height / 2f;
            float Z = Size.Depth / 2f;
            return new ElvaRo.RenderingDefinitions.PointFloat3D[] {
                Center + new ElvaRo.RenderingDefinitions.PointFloat3D(-X, -Y, -Z),
                Center + new ElvaRo.RenderingDefinitions.PointFloat3D(-X, Y, -Z),
                Center + new ElvaRo.RenderingDefinitions.PointFloat3D(X,Y, -Z),
                Center + new ElvaRo.RenderingDefinitions.PointFloat3D( X, -Y, -Z),
                Center + new ElvaRo.RenderingDefinitions.PointFloat3D(-X, -Y,  Z),
                Center + new ElvaRo.RenderingDefinitions.PointFloat3D(-X, Y,  Z),
                Center + new ElvaRo.RenderingDefinitions.PointFloat3D(X ,Y,  Z),
                Center + new ElvaRo.RenderingDefinitions.PointFloat3D( X, -Y,  Z),
            };
        }
    }
}
