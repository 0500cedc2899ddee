/*
 * A rbguq-kind shape that keeps references to nested value, coordinate and data arrays, a
 * multi-series palette, and an array of child shapes with one slot per palette color. rbflv can be
 * called again to rebind the arrays; it disposes the previous children before allocating new
 * slots.
 */
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.Charting.Primitives
{
    internal class tawac : tawab
    {
        public tawac(double[][,] values, float[][][] coordinates, double[][][,] data, ElvaRo.RenderingDefinitions.MultiSeriesCommonProperties palette) : base(tawab.hsgym.rbguq)
        {
            this.rbflv(values, coordinates, data, palette);
        }

        /// <summary>
        /// The arrays are stored by reference, not copied, and every slot of the new child array is
        /// null. A null palette throws when Color is read, after the other fields have already been
        /// assigned.
        /// </summary>
        public void rbflv(double[][,] values, float[][][] coordinates, double[][][,] data, ElvaRo.RenderingDefinitions.MultiSeriesCommonProperties palette)
        {
            this.rbhlc = values;
            this.rbhld = coordinates;
            this.rbhle = data;
            this.rbhlf = palette;
            bool flag = this.rbhlg != null;
            if (flag)
            {
                this.DisposeChildShapes();
            }
            this.rbhlg = new tawab[palette.Color.Length];
        }

        private void DisposeChildShapes()
        {
            bool flag = this.rbhlg != null;
            if (flag)
            {
                for (int index = 0; index < this.rbhlg.Length; index++)
                {
                    bool flag2 = this.rbhlg[index] != null;
                    if (flag2)
                    {
                        this.rbhlg[index].Dispose();
                        this.rbhlg[index] = null;
                    }
                }
                this.rbhlg = null;
            }
        }

        /// <summary>
        /// Runs regardless of the disposing flag. It drops the array references and disposes each
        /// non-null child, then lets the base release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            this.rbhlc = null;
            this.rbhld = null;
            this.rbhle = null;
            this.DisposeChildShapes();
            base.Dispose(disposing);
        }

        internal double[][,] rbhlc;

        internal float[][][] rbhld;

        internal double[][][,] rbhle;

        internal ElvaRo.RenderingDefinitions.MultiSeriesCommonProperties rbhlf;

        internal tawab[] rbhlg;
    }
}
