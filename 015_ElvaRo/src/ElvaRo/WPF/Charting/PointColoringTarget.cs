using System.ComponentModel;

namespace ElvaRo.WPF.Charting
{
    [Description("Which color of a point the point colors are applied to.")]
    public enum PointColoringTarget
    {
        [Description("None of the colors.")]
        Off,

        [Description("Target is point's Color1.")]
        Color1,

        [Description("Target is point's Color2.")]
        Color2,

        [Description("Target is point's Color3.")]
        Color3,

        [Description("Target is Border color of the point.")]
        BorderColor
    }
}
