// RectFloat3D: its users (FrameBoxObject, View3D MakeBoxBordersDrawData, VolumeModel) build it from a corner
// and a size and read its eight corners.
using System;

namespace ElvaRo.RenderingDefinitions
{
    /// <summary>
    /// Axis-aligned box, float format: a corner and a size.
    /// </summary>
    [Serializable]
    internal struct RectFloat3D
    {
        public PointFloat3D Location;

        public SizeFloat3D Size;

        public RectFloat3D(PointFloat3D location, SizeFloat3D size)
        {
            Location = location;
            Size = size;
        }

        /// <summary>
        /// The eight corners: 0-3 the near face (Z = Location.Z) in order around it, 4-7 the far face
        /// in the same order, so corner i and i + 4 share an edge.
        /// </summary>
        public PointFloat3D[] Corners
        {
            get
            {
                float x0 = Location.X, y0 = Location.Y, z0 = Location.Z;
                float x1 = x0 + Size.Width, y1 = y0 + Size.Height, z1 = z0 + Size.Depth;
                return new[]
                {
                    new PointFloat3D(x0, y0, z0), new PointFloat3D(x1, y0, z0), new PointFloat3D(x1, y1, z0), new PointFloat3D(x0, y1, z0),
                    new PointFloat3D(x0, y0, z1), new PointFloat3D(x1, y0, z1), new PointFloat3D(x1, y1, z1), new PointFloat3D(x0, y1, z1)
                };
            }
        }
    }
}
