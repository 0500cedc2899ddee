/*
 * Declares nested types of the partial RenderingEngineBase: numbered enums, a settings interface,
 * per-thread work and color structs, and two private helper classes. The jjbml helper fills the
 * shared vertex array rbevz for one point, placing offset shapes around rbexy[index], and jjbmm is
 * a match predicate over jjbmb items. The index struct jjbmi is a start plus count pair, so a
 * caller can give each worker its own slice of a point array. The generator writes only inside the
 * block that belongs to its own index, which keeps parallel calls for different indices from
 * touching the same slots.
 */
using System.ComponentModel;
using ElvaRo.RenderingDefinitions;
using System;
using System.Drawing;
using System.Drawing.Imaging;
namespace ElvaRo.RenderingEngine
{
    /// <summary>
    /// Base class for renderers.
    /// </summary>
    internal abstract partial class RenderingEngineBase : IRenderingEngine, IDisposable
    {
        #region Alpha Blend

        /// <summary>
        /// Every member has an explicit value, with gaps and uneven steps, so any code that stores
        /// or casts these numbers depends on them; renumbering changes that meaning.
        /// </summary>
        internal enum jjbmc
        {

            rbifs = 0,
            rbift = 2,
            rbifu = 4,
            rbifv = 6,
            rbifw = 8,
            rbifx = 10,
            rbify = 12,
            rbifz = 14,
            rbiga = 16,
            rbigb = 18,
            rbigc = 20,
            rbigd = 22,
            rbige = 24,
            rbigf = 26,
            rbigg = 28,
            rbigh = 30,
            rbigi = 32,
            rbigj = 34,
            rbigk = 36,
            rbigl = 38,
            rbigm = 40,
            rbign = 42,
            rbigo = 44,
            rbigp = 45,
            rbigq = 88,
            rbigr = 90,
            rbigs = 104,
            rbigt = 106,
            rbigu = 108,
            rbigv = 110,
            rbigw = 111,
            rbigx = 112,
            rbigy = 113,
            rbigz = 114,
            rbiha = 115,
            rbihb = 116,
            rbihc = 117,
            rbihd = 118,
            rbihe = 119,

        }
        #endregion
        #region Surface series fill style

        /// <summary>
        /// Surface series fill style
        /// </summary>
        [Description("Surface series fill style")]
        internal enum jjbmd
        {

            /// <summary>
            /// No fill.
            /// </summary>
            [Description("No fill.")]
            rbfla,
            /// <summary>
            /// Coloring is made from surface data point array colors.
            /// </summary>
            [Description("Coloring is made from surface data point array colors.")]
            rbgrq,
            /// <summary>
            /// Single color tone applied over base color.
            /// </summary>
            [Description("Single color tone applied over base color.")]
            rbgrr,
            /// <summary>
            /// Paletted by Y (height), various colors set by the palette, applied over base color.
            /// </summary>
            [Description("Paletted by Y (height), various colors set by the palette, applied over base color.")]
            rbihf,
            /// <summary>
            /// Paletted by Value field, various colors set by the palette.
            /// </summary>
            [Description("Paletted by Value field, various colors set by the palette.")]
            rbihg,
            /// <summary>
            /// Members here have implicit values 0 through 5 in declaration order, so inserting a
            /// member above rbgte shifts its value and the value of any member after the insertion
            /// point.
            /// </summary>
            [Description("Fill with bitmap.")]
            rbgte,
        }

        #endregion

        #region SurfaceEffectsProps

        /// <summary>
        /// Settable members only; implementers decide how the two floats and the int are stored.
        /// </summary>
        public interface jjbmk
        {

            float rbrob { get; set; }

            float rbroc { get; set; }

            int rbroe { get; set; }

        }

        #endregion
        #region Colors

        /// <summary>
        /// Values are fixed hexadecimal constants rather than a sequence, so they cannot be
        /// reordered or renumbered freely.
        /// </summary>
        protected enum jjbme
        {

            rbihh = 0x8086,
            rbihi = 0x8087,
            rbihj = 0x163C,
        }

        #endregion
        #region Dispatching

        #region Threading

        /// <summary>
        /// Implicit values 0, 1 and 2 in declaration order.
        /// </summary>
        internal enum jjbmg
        {

            rbihn,
            rbiho,
            rbihp,
        }

        /// <summary>
        /// Array process info for a thread
        /// </summary>
        [Description("Array process info for a thread")]
        internal struct jjbmi
        {

            /// <summary>
            /// Start array index
            /// </summary>
            [Description("Start array index")]
            internal int rbihs;

            /// <summary>
            /// Count to process within the array
            /// </summary>
            [Description("Count to process within the array")]
            internal int rbfbj;
        }

        /// <summary>
        /// Interface for running data point arrays threaded.
        /// </summary>
        /// <param name="threadInfo">Array process info for a thread</param>
        internal delegate void jjbmj(jjbmf threadInfo);

        /// <summary>
        /// As a struct it is copied on every assignment, so changing a field of a copy leaves the
        /// original unchanged.
        /// </summary>
        internal struct jjbmh
        {
            internal ColorRD rbgzq;
            internal ColorRD rbgzr;
            internal ColorRD rbihq;
            internal Single rbihr;

            internal ColorRD rbgzs;
        }

        #region CalculateGouraud

        #region DispatcherFunction

        private sealed partial class jjbml
        {
            /// <summary>
            /// Builds the vertices for one point by adding each shared offset to rbexy[index]. The
            /// point's block starts at index * rbexw. It holds 6 * rbeyc vertices when rbexx is
            /// set, plus 3 * rbeyc more in every case, so rbexw must be at least that total or one
            /// index overwrites the next. Example: with rbeyc = 4 and rbexx true, a point writes 36
            /// vertices, and index 2 starts at 2 * rbexw.
            /// </summary>
            internal void rbeyg(int index)
        {

                int resultIndex = index * rbexw;
                // The optional first pass writes six vertices per step, all colored rbiht. They
                // form two triples that share the inner point at innerIndex and the outer point at
                // outerIndex + 1.
                if (rbexx)
                {
                    // The inner table rbexz advances by 2 per step and the outer table rbeyb by 3,
                    // starting at 1. On step i it reads rbexz[2i] and rbexz[2i+1], and rbeyb[3i+1]
                    // and rbeyb[3i+2].
                    int outerIndex = 1;
                    int innerIndex = 0;
                    for (int i = 0; i < rbeyc; i++)
                    {
                        // Each vertex position is the point's coordinates plus the offset, so the
                        // same offset tables are reused for every index.
                        rbevz[resultIndex].rbejo = rbexy[index].X + rbexz[innerIndex].X;
                        rbevz[resultIndex].rbejp = rbexy[index].Y + rbexz[innerIndex].Y;
                        rbevz[resultIndex].Color = rbiht;
                        ++resultIndex;

                        rbevz[resultIndex].rbejo = rbexy[index].X + rbexz[innerIndex + 1].X;
                        rbevz[resultIndex].rbejp = rbexy[index].Y + rbexz[innerIndex + 1].Y;
                        rbevz[resultIndex].Color = rbiht;
                        ++resultIndex;

                        rbevz[resultIndex].rbejo = rbexy[index].X + rbeyb[outerIndex + 1].X;
                        rbevz[resultIndex].rbejp = rbexy[index].Y + rbeyb[outerIndex + 1].Y;
                        rbevz[resultIndex].Color = rbiht;
                        ++resultIndex;

                        rbevz[resultIndex].rbejo = rbexy[index].X + rbexz[innerIndex].X;
                        rbevz[resultIndex].rbejp = rbexy[index].Y + rbexz[innerIndex].Y;
                        rbevz[resultIndex].Color = rbiht;
                        ++resultIndex;

                        rbevz[resultIndex].rbejo = rbexy[index].X + rbeyb[outerIndex + 1].X;
                        rbevz[resultIndex].rbejp = rbexy[index].Y + rbeyb[outerIndex + 1].Y;
                        rbevz[resultIndex].Color = rbiht;
                        ++resultIndex;

                        rbevz[resultIndex].rbejo = rbexy[index].X + rbeyb[outerIndex].X;
                        rbevz[resultIndex].rbejp = rbexy[index].Y + rbeyb[outerIndex].Y;
                        rbevz[resultIndex].Color = rbiht;
                        ++resultIndex;

                        innerIndex += 2;
                        outerIndex += 3;
                    }
                }

                // This pass runs regardless of rbexx and continues at the resultIndex the first
                // pass left. It writes three vertices per step: the first is colored rbihu and the
                // other two rbihv.
                for (int i = 0; i < rbeyc; i++)
                {
                    // The stride rbeyd sets where each group of three offsets begins. With rbeyd =
                    // 3, step i = 2 reads rbeyb[6], rbeyb[7] and rbeyb[8].
                    int baseIndex = i * rbeyd;

                    rbevz[resultIndex].rbejo = rbexy[index].X + rbeyb[baseIndex].X;
                    rbevz[resultIndex].rbejp = rbexy[index].Y + rbeyb[baseIndex].Y;
                    rbevz[resultIndex].Color = rbihu;
                    ++resultIndex;

                    rbevz[resultIndex].rbejo = rbexy[index].X + rbeyb[baseIndex + 1].X;
                    rbevz[resultIndex].rbejp = rbexy[index].Y + rbeyb[baseIndex + 1].Y;
                    rbevz[resultIndex].Color = rbihv;
                    ++resultIndex;

                    rbevz[resultIndex].rbejo = rbexy[index].X + rbeyb[baseIndex + 2].X;
                    rbevz[resultIndex].rbejp = rbexy[index].Y + rbeyb[baseIndex + 2].Y;
                    rbevz[resultIndex].Color = rbihv;
                    ++resultIndex;
                }
            }
        }

        private sealed class jjbmm
        {
            /// <summary>
            /// Value that item.rbgzc must equal for rbihy to match.
            /// </summary>
            public int rbihw;
            /// <summary>
            /// Value compared with item.rbifp; it is ignored when the item's rbifp is negative.
            /// </summary>
            public int rbihx;

            /// <summary>
            /// Matches when rbgzc equals rbihw and rbifp is either negative, which acts as a
            /// wildcard, or equals rbihx. Example: with rbihw = 3 and rbihx = 5, items (3, -1) and
            /// (3, 5) match but (3, 2) and (4, 5) do not.
            /// </summary>
            internal bool rbihy(jjbmb item)
            {
                return item.rbgzc == rbihw && (item.rbifp < 0 || item.rbifp == rbihx);
            }
        }

        #endregion

        #endregion

        #endregion
        #endregion
    }
}
