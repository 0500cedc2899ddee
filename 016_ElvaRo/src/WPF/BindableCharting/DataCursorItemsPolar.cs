/*
 * Two internal cursor-item classes extend DataCursorItems2D identically, each adding only a
 * ClosestDataPoint field; their Dispose overrides release nothing themselves.
 */
using ElvaRo.RenderingDefinitions;
namespace ElvaRo.WPF.BindableCharting
{
    internal class DataCursorItemsPolar : DataCursorItems2D
    {
        internal PointDouble3D ClosestDataPoint;
        public DataCursorItemsPolar() : base()
        {
        }

        protected override void Dispose(bool disposing)
        {
            // Forwards the disposing flag unchanged, so base cleanup runs as usual.
            base.Dispose(disposing);
        }
    }

    internal class DataCursorItemsSmith : DataCursorItems2D
    {
        internal PointDouble3D ClosestDataPoint;
        public DataCursorItemsSmith() : base()
        {
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
