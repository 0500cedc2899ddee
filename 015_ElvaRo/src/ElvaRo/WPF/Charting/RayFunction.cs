using System.ComponentModel;

namespace ElvaRo.WPF.Charting
{
    [Description("Volume rendering ray function.")]
    public enum RayFunction
    {
        [Description("Accumulation function combines the data from entire dataset and provides an opportunity to control the opacity of the model.")]
        Accumulation,

        [Description("Isosurface rendering extracts normals from the dataset according to threshold settings and visualize the surface of desirable tissue.")]
        Isosurface,

        [Description("MaximalIntensity rendering shows the most bright structures inside the dataset.")]
        MaximalIntensity
    }
}
