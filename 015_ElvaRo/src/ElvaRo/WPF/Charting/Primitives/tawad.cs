/*
 * A rbguq-kind shape describing a window over a ring buffer of tavxf points, running from a start
 * index to an end index, where the window may wrap past the end of the array.
 */
using ElvaRo.WPF.Charting;

namespace ElvaRo.WPF.Charting.Primitives
{
    internal class tawad : tawab
    {
        public tawad(tavxf[] points, int startIndex, int endIndex) : base(tawab.hsgym.rbguq)
        {
            this.rbflv(points, startIndex, endIndex, true);
        }

        public void rbflv(tavxf[] points, int startIndex, int endIndex, bool reset)
        {
            // Only a reset moves rbflz to the new start index.
            this.rbflu = reset;
            if (rbflu)
            {
                this.rbflz = startIndex;
            }
            // The change flag is set when the array instance or either bound differs from the
            // previous call, or when a reset is requested.
            this.rbflt = (this.rbflx != points || this.rbfma != startIndex || this.rbfmb != endIndex || this.rbflu);
            this.rbflx = points;
            this.rbfma = startIndex;
            this.rbfmb = endIndex;
            this.rbfly = this.rbflx.Length;
            this.rbhlh();
        }

        /// <summary>
        /// Counts the points in the window, inclusive at both ends. Start 2 and end 5 give 4. Start
        /// 8 and end 1 on a 10-element array wrap to give 1 + 1 + 10 - 8 = 4, covering indices 8,
        /// 9, 0 and 1.
        /// </summary>
        internal void rbhlh()
        {
            bool flag = this.rbfma <= this.rbfmb;
            if (flag)
            {
                this.rbfmc = this.rbfmb - this.rbfma + 1;
            }
            else
            {
                this.rbfmc = this.rbfmb + 1 + this.rbfly - this.rbfma;
            }
        }

        protected override void Dispose(bool disposing)
        {
            this.rbflx = null;
            base.Dispose(disposing);
        }

        internal tavxf[] rbflx;

        internal int rbfly;

        internal int rbflz;

        internal int rbfma;

        internal int rbfmb;

        internal int rbfmc;

        internal int rbfmd;

        internal bool rbflt = true;

        internal bool rbflu;

        internal int rbfme;
    }
}
