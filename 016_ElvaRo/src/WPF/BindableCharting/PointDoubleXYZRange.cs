using System;


namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    /// A range of 3D points, whose constructors forward the owner, min and max to Range.
    /// </summary>
    [Serializable]
    public class PointDoubleXYZRange : Range<PointDoubleXYZ>
    {

        public PointDoubleXYZRange(IChartNode owner, PointDoubleXYZ min, PointDoubleXYZ max) : base(owner, min, max)
        { }

        /// <summary>
        /// Passes a null owner to the base, so the range has no owning chart node.
        /// </summary>
        public PointDoubleXYZRange(PointDoubleXYZ min, PointDoubleXYZ max) : base(null, min, max)
        { }

        /// <summary>
        /// The parameterless constructor is kept so serializers and XAML can create instances.
        /// </summary>
        public PointDoubleXYZRange() : base() { }
    }
}
