/*
 * Declares the chart control's nested helper types: z-index accessors, public event delegates,
 * enums and structs, and small classes that hold a call's arguments in fields. The index-taking
 * classes (dgjto, dgjtp, dgjtq, dgjtr, dgjtt, dgjtu, dgjtv, dgjub, dgjuc) each do one element's
 * work per call, with all other inputs read from their shared fields. The parameterless classes
 * forward stored mouse arguments to the matching BaseOnMouse method. dgjtl and dgjtn build axis
 * end-point labels. Each formats a value, places it, and then appends it to a label list, replaces
 * an earlier entry, or drops it, using an overlap test in the same class.
 */
namespace ElvaRo.WinForms.Charting
{
    using ElvaRo.RenderingDefinitions;
    using ElvaRo.WinForms.Charting.Axes;
    using ElvaRo.WinForms.Charting.SeriesXY;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt, IDisposable
    {
        private sealed partial class p
        {
            /// <summary>
            /// Each of the four accessors returns its argument's m_iZIndex field directly, so a
            /// null argument throws NullReferenceException.
            /// </summary>
            internal int pgsqr(LineCollection collection)
            {
                return collection.m_iZIndex;
            }

            internal int pgsqo(BarSeries series)
            {
                return series.m_iZIndex;
            }

            internal int pgsqp(ConstantLine line)
            {
                return line.m_iZIndex;
            }

            internal int pgsqq(PolygonSeries series)
            {
                return series.m_iZIndex;
            }
        }

        [Description("The delegate to use for handlers that receive the AfterRendering event.")]
        public delegate void AfterRenderingEventHandler(object sender, AfterRenderingEventArgs e);

        /// <summary>
        /// Values are set explicitly and are not in declaration order. Together they cover 0
        /// through 21 with no gaps, plus NotImplemented at int.MaxValue. Ok is 0, the default of an
        /// uninitialised field of this type.
        /// </summary>
        public enum AlfErrorLevel
        {
            AsyncOperStarted = 21,
            ArctionServerPingFailed = 0x12,
            AssemblyTooNew = 7,
            CustomerServerPingFailed = 0x13,
            Debugger = 2,
            DateExpired = 10,
            Designer = 3,
            Deactivated = 14,
            EvaluationExpired = 11,
            FloatingFailed = 9,
            InternetServerPingFailed = 20,
            InvalidLicenseCode = 8,
            InvalidStatus = 0x10,
            LicenseDataInvalid = 4,
            MonkeyBusiness = 15,
            NoLicenseAvailable = 1,
            NotActivated = 12,
            NotActivatedToThisMachine = 13,
            NotImplemented = 0x7fffffff,
            Ok = 0,
            Revalidate = 0x11,
            UpdateableTillInvalid = 6,
            UpdateableTillMissing = 5
        }

        [Description("The delegate to use for handlers that receive the BeforeRendering event.")]
        public delegate void BeforeRenderingEventHandler(object sender, BeforeRenderingEventArgs e);

        [Description("The delegate to use for handlers that receive the Capture event.")]
        public delegate void CaptureEventHandler(object sender, CaptureEventArgs e);

        public delegate void ChartMessageHandler(ChartMessageInfo info);

        /// <summary>
        /// allowWindowResize is passed by ref, so a handler's assignment is visible to the raising
        /// code after the handler returns.
        /// </summary>
        [Description("Delegate for DPI changed event.")]
        public delegate void DPIChangedHandler(LightningChart chart, float dpix, float dpiy, ref bool allowWindowResize);

        internal delegate void dgjss();

        private delegate void dgjst();

        internal delegate RectangleRD dgjsu(string text, SharedFont textFormat);

        /// <summary>
        /// bmjhb and bmjhe share the value 0, so they compare equal and cannot both be case labels
        /// in one switch. Enum.ToString on 0 may return either name.
        /// </summary>
        private enum dgjsv
        {
            bmjhb = 0,
            bmjhc = 1,
            bmjhd = 2,
            bmjhe = 0
        }

        private enum dgjsw
        {
            kxdbq = 0,
            kxdbr = 1,
            kxdbs = 2
        }

        /// <summary>
        /// Only two members, 11 and 9; nothing has the value 0, so default(dgjsx) matches neither.
        /// </summary>
        private enum dgjsx
        {
            xhkux = 11,
            xhkuy = 9
        }

        internal enum dgjsy
        {
            exluz = 0,
            exlva = 1,
            exlvb = 2,
            exlvc = 3
        }

        internal enum dgjsz
        {
            phltj = 0,
            phltk = 1,
            phltl = 2,
            phltm = 3,
            phltn = 4,
            phlto = 5,
            phltp = 6
        }

        /// <summary>
        /// kpmft is declared last but is 0; with it the members cover 0 through 24 without gaps.
        /// </summary>
        internal enum dgjtd
        {
            kpmfu = 1,
            kpmfv = 2,
            kpmfw = 3,
            kpmfx = 4,
            kpmfy = 5,
            kpmfz = 6,
            kpmga = 7,
            kpmgb = 8,
            kpmgc = 9,
            kpmgd = 10,
            kpmge = 11,
            kpmgf = 12,
            kpmgg = 13,
            kpmgh = 14,
            kpmgi = 15,
            kpmgj = 0x10,
            kpmgk = 0x11,
            kpmgl = 0x12,
            kpmgm = 0x13,
            kpmgn = 20,
            kpmgo = 0x15,
            kpmgp = 0x16,
            kpmgq = 0x17,
            kpmgr = 0x18,
            kpmft = 0
        }

        internal enum dgjte
        {
            edbfw = 0,
            edbfx = 1,
            edbfy = 2,
            edbfz = 3,
            edbga = 4,
            edbgb = 5,
            edbgc = 6,
            edbgd = 7,
            edbge = 8,
            edbgf = 9
        }

        internal enum dgjtf
        {
            iyneb = 0,
            iynec = 1,
            iyned = 2,
            iynee = 3,
            iynef = 4,
            iyneg = 5,
            iyneh = 6,
            iynei = 7,
            iynej = 8,
            iynek = 9,
            iynel = 10,
            iynem = 11,
            iynen = 12,
            iyneo = 13,
            iynep = 14,
            iyneq = 15,
            iyner = 0x10,
            iynes = 0x11,
            iynet = 0x12,
            iyneu = 0x13,
            iynev = 20
        }

        internal enum dgjtg
        {
            jsldc = 0,
            jsldd = 1
        }

        /// <summary>
        /// fbggd equals fbggb (4) and fbgge equals fbggc (5), so only six distinct values exist and
        /// each pair cannot be told apart at run time.
        /// </summary>
        internal enum dgjth
        {
            fbgfx = 0,
            fbgfy = 1,
            fbgfz = 2,
            fbgga = 3,
            fbggb = 4,
            fbggc = 5,
            fbggd = 4,
            fbgge = 5
        }

        [Description("Delegate for ChartError event.")]
        public delegate void RenderingEngineChangedHandler(RendererDeviceType rendererDevice, RenderDeviceInfo info, LightningChart chart, DateTime timeStamp);

        /// <summary>
        /// Sequential layout of four 32-bit ints in left, top, right, bottom order matches the
        /// Win32 RECT structure. With only int fields, Pack = 1 adds no padding, so the size is 16
        /// bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        internal delegate LineSeriesCoordinateSolveResult dgjti(float coordinate, int seriesIndex, int pointIndex = -1);

        [Description("The delegate to use for handlers that receive the MultiTouchDown event.")]
        public delegate void MultiTouchDownEventHandler(object sender, MultiTouchEventArgs e);

        [Description("The delegate to use for handlers that receive the MultiTouchMove event.")]
        public delegate void MultiTouchMoveEventHandler(object sender, MultiTouchEventArgs e);

        [Description("The delegate to use for handlers that receive the MultiTouchUp event.")]
        public delegate void MultiTouchUpEventHandler(object sender, MultiTouchEventArgs e);

        public delegate void TotalChartCountChangedEventHandler(object sender, TotalChartCountChangedEventArgs e);

        private struct dgjtj
        {
            /// <summary>
            /// dgjtl.mflik reads this single flag as a gate: while it is false, no label is
            /// formatted or added.
            /// </summary>
            public bool lmwnk;
        }

        private struct dgjtk
        {
            /// <summary>
            /// Passed by ref to dgjtl.mflik, which overwrites bjjuz with the formatted text, uses
            /// bjjva as the label colour and adds into bjjvb. Because bjjvb is a List reference,
            /// copies of this struct share one list.
            /// </summary>
            public string bjjuz;
            public ColorRD bjjva;
            public List<BatchTextDrawItem> bjjvb;
        }

        private struct dgjtm
        {
            /// <summary>
            /// Passed by ref to dgjtn.rpicx. pwndr is the axis, and pwnds through pwndw feed
            /// ValueToCoordConversion; pwndv and pwndw also bound the accepted pixel range. pwndx
            /// gates labelling, pwndz is the format handed to DoFormatLabelValue, and pwneb is the
            /// label Y. rpicx writes its results back into pwndy (text) and pwnea (estimated
            /// width).
            /// </summary>
            public AxisX pwndr;
            public double pwnds;
            public double pwndt;
            public int pwndu;
            public float pwndv;
            public float pwndw;
            public bool pwndx;
            public string pwndy;
            public string pwndz;
            public int pwnea;
            public float pwneb;
        }

        private sealed class dgjtl
        {
            /// <summary>
            /// fgvqz is the pixel distance below which two label positions count as too close.
            /// fgvrd is the X of every label built here, and fgvrc is reused as the label point.
            /// fgvrg counts labels inserted at the front of the list.
            /// </summary>
            public int fgvqz;
            public AxisY fgvra;
            public string fgvrb;
            public RenderingDefinitions.PointFloat fgvrc;
            public int fgvrd;
            public SharedFont fgvre;
            public RectangleRD fgvrf;
            public int fgvrg;

            /// <summary>
            /// Two positions are too close when their absolute difference is strictly under fgvqz.
            /// With fgvqz = 10, 105 and 100 differ by 5 and collide, while 110 and 100 differ by
            /// exactly 10 and do not. mflij performs the identical test.
            /// </summary>
            internal bool mflii(double first, double second)
            {
                return (Math.Abs((double) (first - second)) < this.fgvqz);
            }

            internal bool mflij(double first, double second)
            {
                return (Math.Abs((double) (first - second)) < this.fgvqz);
            }

            internal void mflik(double value, BatchTextDrawItem previousLabel, int previousIndex, Func<double, double, bool> isTooClose, ref LightningChart.dgjtj state, ref LightningChart.dgjtk labels)
            {
                // The value is converted by fgvra.faozf and rounded to a whole pixel Y. This
                // happens even when the gate below is false.
                int position = MathRoutines.RoundToInt(this.fgvra.faozf(value));
                if (state.lmwnk && this.fgvra.m_bLabelsVisible)
                {
                    bool overlapsPrevious;
                    if (previousLabel != null)
                    {
                        overlapsPrevious = isTooClose(position, previousLabel.m_pnLocation.Y);
                    }
                    else
                    {
                        overlapsPrevious = false;
                    }
                    bool ignored;
                    labels.bjjuz = this.fgvra.DoFormatLabelValue(value, this.fgvrb, this.fgvra.GetAxisEndPointLabelFormat(value), out ignored);
                    if (!string.IsNullOrEmpty(labels.bjjuz))
                    {
                        // Alignment falls back to Near when the axis has no major tick style.
                        // Otherwise the style's alignment is cast across enums, which maps by
                        // numeric value.
                        ElvaRo.RenderingDefinitions.Alignment alignment = ElvaRo.RenderingDefinitions.Alignment.Near;
                        if (this.fgvra.m_majorTickStyle != null)
                        {
                            alignment = (ElvaRo.RenderingDefinitions.Alignment) this.fgvra.m_majorTickStyle.m_enumAlignment;
                        }
                        SharedFont textFormat = this.fgvre;
                        // fgvrc is a shared field overwritten on each call, and the item is built
                        // from its current contents. The same point is passed twice to the
                        // BatchTextDrawItem constructor.
                        this.fgvrc.X = (float) this.fgvrd;
                        this.fgvrc.Y = position;
                        BatchTextDrawItem label = new BatchTextDrawItem(this.fgvrc, null, labels.bjjuz, this.fgvrc, textFormat, labels.bjjva, alignment, ElvaRo.RenderingDefinitions.Alignment.Center, this.fgvra.m_dLabelsAngle, ref this.fgvrf);
                        // With no previous label, the new one is appended. If it is too close to
                        // the previous label's Y, it replaces that entry only when the axis
                        // prefers end-point labels; otherwise it is dropped. If it is clear, it
                        // goes in at index 0, shifting every existing index by one, and fgvrg is
                        // incremented.
                        if (previousLabel == null)
                        {
                            labels.bjjvb.Add(label);
                        }
                        else if (isTooClose(position, previousLabel.m_pnLocation.Y))
                        {
                            if (this.fgvra.m_bPreferEndPointLabelsOverNearbyMajorTick)
                            {
                                labels.bjjvb[previousIndex] = label;
                            }
                        }
                        else
                        {
                            labels.bjjvb.Insert(0, label);
                            int count = this.fgvrg + 1;
                            this.fgvrg = count;
                        }
                    }
                }
            }
        }

        private sealed class dgjtn
        {
            public int txyvs;
            public float txyvt;
            public double txyvu;
            public int txyvv;
            public int txyvw;
            public int txyvx;
            public RenderingDefinitions.PointFloat txyvy;
            public SharedFont txyvz;
            public ColorRD txywa;
            public RectangleRD txywb;

            /// <summary>
            /// Two labels centred at position and otherPosition overlap when their centre distance
            /// is strictly under the sum of half widths plus the gap txyvs. Example: centres 100
            /// and 140, widths 40 and 30, txyvs 5. Since 40 &lt; 20 + 15 + 5 = 40 is false, they
            /// just fit. rpicw is the same test.
            /// </summary>
            internal bool rpicv(double position, double width, double otherPosition, double otherWidth)
            {
                return (Math.Abs((double) (position - otherPosition)) < (((width / 2.0) + (otherWidth / 2.0)) + ((double) this.txyvs)));
            }

            internal bool rpicw(double position, double width, double otherPosition, double otherWidth)
            {
                return (Math.Abs((double) (position - otherPosition)) < (((width / 2.0) + (otherWidth / 2.0)) + ((double) this.txyvs)));
            }

            internal void rpicx(double value, BatchTextDrawItem previousLabel, int previousIndex, Func<double, double, double, double, bool> overlaps, ref List<BatchTextDrawItem> labels, ref LightningChart.dgjtm state)
            {
                // The value is mapped to a float pixel X by the axis conversion, stored in txyvt
                // and rounded into txyvv. These fields keep the result of the latest call.
                this.txyvt = (float) state.pwndr.ValueToCoordConversion(state.pwnds, state.pwndr.nnmeo(state.pwnds), state.pwndr.nnmeo(state.pwndt), value, this.txyvu, state.pwndu, state.pwndv, state.pwndw);
                this.txyvv = MathRoutines.RoundToInt((float) this.txyvt);
                if (state.pwndx && state.pwndr.m_bLabelsVisible)
                {
                    bool ignored;
                    state.pwndy = state.pwndr.DoFormatLabelValue(value, state.pwndz, state.pwndr.GetAxisEndPointLabelFormat(value), out ignored);
                    if (!string.IsNullOrEmpty(state.pwndy))
                    {
                        // Estimated text width is characters times txyvx divided by txyvw,
                        // truncated: 5 characters with txyvx = 14 and txyvw = 2 give 35. A zero or
                        // negative txyvw yields width 0, which skips the label below.
                        if (0 < this.txyvw)
                        {
                            state.pwnea = (int) ((((float) state.pwndy.Length) * ((float) this.txyvx)) / ((float) this.txyvw));
                        }
                        else
                        {
                            state.pwnea = 0;
                        }
                        // A label is built only when its width is positive and its pixel lies
                        // within pwndv..pwndw, with one pixel of slack on each side. With pwndv =
                        // 50, pixel 49 passes and 48 does not.
                        if (((state.pwnea > 0) && (state.pwndv <= (this.txyvv + 1))) && ((this.txyvv - 1) <= state.pwndw))
                        {
                            // The label sits at the rounded X with the rounded pwneb as Y.
                            // Horizontal alignment is Center, and vertical alignment is the axis
                            // labels position cast by numeric value.
                            this.txyvy.X = this.txyvv;
                            this.txyvy.Y = MathRoutines.RoundToInt(state.pwneb);
                            BatchTextDrawItem label = new BatchTextDrawItem(state.pwndr.m_majorTickStyle, state.pwndr.m_title, state.pwndy, this.txyvy, this.txyvz, this.txywa, ElvaRo.RenderingDefinitions.Alignment.Center, (ElvaRo.RenderingDefinitions.Alignment) state.pwndr.m_enumLabelsPos, state.pwndr.m_dLabelsAngle, ref this.txywb);
                            // The choice follows dgjtl.mflik, but it compares X with widths, and
                            // the previous label's width is estimated from its text by rpicy. No
                            // counter is incremented on insertion.
                            if (previousLabel == null)
                            {
                                labels.Add(label);
                            }
                            else
                            {
                                int previousWidth = this.rpicy(previousLabel.m_strText);
                                if (overlaps((double) this.txyvv, (double) state.pwnea, (double) previousLabel.m_pnLocation.X, (double) previousWidth))
                                {
                                    if (state.pwndr.m_bPreferEndPointLabelsOverNearbyMajorTick)
                                    {
                                        labels[previousIndex] = label;
                                    }
                                }
                                else
                                {
                                    labels.Insert(0, label);
                                }
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Same width estimate as in rpicx, applied to any given text.
            /// </summary>
            internal int rpicy(string text)
            {
                return (int) ((((float) text.Length) * ((float) this.txyvx)) / ((float) this.txyvw));
            }
        }

        /// <summary>
        /// Captures the arguments of one UpdatePointLineSeriesDrawData call so that each series can be processed by index.
        /// The same pattern is used by the next two classes.
        /// </summary>
        private sealed class dgjto
        {
            public LightningChart lwtau;
            public List<PointLineSeriesBase> lwtav;
            public int lwtaw;
            public double lwtax;
            public double lwtay;
            public double lwtaz;
            public int lwtba;
            public bool lwtbb;

            /// <summary>
            /// Each call updates one entry of lwtav with the shared arguments, so calls differ only
            /// in the series chosen. index must be a valid position in lwtav.
            /// </summary>
            internal void odtgy(int index)
            {
                this.lwtau.UpdatePointLineSeriesDrawData(this.lwtav[index], this.lwtaw, this.lwtax, this.lwtay, this.lwtaz, this.lwtba, this.lwtbb);
            }
        }

        private sealed class dgjtp
        {
            public LightningChart wlumf;
            public IList<HighLowSeriesBase> wlumg;
            public int wlumh;
            public double wlumi;
            public double wlumj;
            public double wlumk;
            public int wluml;

            internal void gapvk(int index)
            {
                this.wlumf.UpdateHighLowSeriesRenderData(this.wlumg[index], this.wlumh, this.wlumi, this.wlumj, this.wlumk, this.wluml);
            }
        }

        private sealed class dgjtq
        {
            public LightningChart pmhmj;
            public IList<StockSeries> pmhmk;
            public int pmhml;
            public AxisX pmhmm;
            public double pmhmn;
            public double pmhmo;
            public double pmhmp;
            public int pmhmq;

            /// <summary>
            /// Unlike the other two, this one also passes a fixed AxisX, pmhmm, to every call.
            /// </summary>
            internal void pbbrg(int index)
            {
                this.pmhmj.UpdateStockSeriesDrawData(this.pmhmk[index], this.pmhml, this.pmhmm, this.pmhmn, this.pmhmo, this.pmhmp, this.pmhmq);
            }
        }

        /// <summary>
        /// Applies ChartExtensions.BlendPacked with mfrhu and 50.0 to each element in place. Each call touches only
        /// its own index.
        /// </summary>
        private sealed class dgjtr
        {
            public int[] mfrht;
            public int mfrhu;

            internal void byiqr(int index)
            {
                this.mfrht[index] = ChartExtensions.BlendPacked(this.mfrht[index], this.mfrhu, 50.0);
            }
        }

        private sealed class dgjts
        {
            /// <summary>
            /// Holds two packed colour arrays. dgjtt blends lsouc and dgjtu blends lsoud, each with
            /// its own colour.
            /// </summary>
            public int[] lsouc;
            public int[] lsoud;
        }

        private sealed class dgjtt
        {
            public int kkjab;
            public LightningChart.dgjts kkjac;

            /// <summary>
            /// Each call reads and writes only lsouc[index], blending it with kkjab at 50.0. dgjtu
            /// does the same for lsoud with iwvtn.
            /// </summary>
            internal void bpqfl(int index)
            {
                this.kkjac.lsouc[index] = ChartExtensions.BlendPacked(this.kkjac.lsouc[index], this.kkjab, 50.0);
            }
        }

        private sealed class dgjtu
        {
            public int iwvtn;
            public LightningChart.dgjts iwvto;

            internal void tubkz(int index)
            {
                this.iwvto.lsoud[index] = ChartExtensions.BlendPacked(this.iwvto.lsoud[index], this.iwvtn, 50.0);
            }
        }

        private sealed class dgjtv
        {
            public List<BlockSeriesBase> ngelw;
            public double ngelx;
            public double ngely;
            public int ngelz;
            public int ngema;
            public ColorRD[] ngemb;
            public float[][] ngemc;
            public double[][,] ngemd;
            public float[][][] ngeme;
            public float[][][,] ngemf;
            public double[][][,] ngemg;
            public int ngemh;
            public bool ngemi;
            public LightningChart ngemj;
            public bool ngemk;
            public GDIMultiseriesProperties ngeml;

            internal void qcsxr(int index)
            {
                // naucg is set on the series before uwnvs runs. Here the call passes true and the
                // index, where dgjub passes false.
                this.ngelw[index].naucg = true;
                this.ngelw[index].uwnvs(this.ngelx, this.ngely, this.ngelz, this.ngema, ref this.ngemb, ref this.ngemc, ref this.ngemd, ref this.ngeme, ref this.ngemf, ref this.ngemg, this.ngemh, this.ngemi, this.ngemj.lmtll, true, index, this.ngemk);
                float top;
                float height;
                // The Y axis segment's top and height are read after uwnvs. They are stored, with
                // the series colour, limit style, axes and the shared X range, in slot index of
                // lmtll.Color and of the ngeml arrays. All of these arrays need at least index + 1
                // entries.
                this.ngelw[index].natkq.GetGraphSegmentTopAndHeight(out top, out height);
                this.ngemj.lmtll.Color[index] = this.ngelw[index].natja;
                this.ngeml.LimitStyle[index] = this.ngelw[index].m_eLimitYToSegment;
                this.ngeml.SegmentHeight[index] = height;
                this.ngeml.SegmentTop[index] = top;
                this.ngeml.XAxis[index] = this.ngelw[index].natkp;
                this.ngeml.YAxis[index] = this.ngelw[index].natkq;
                this.ngeml.XAxisMin[index] = this.ngelx;
                this.ngeml.XAxisMax[index] = this.ngely;
            }
        }

        private sealed class dgjtw
        {
            public LightningChart vwbvo;
            public MouseEventArgs vwbvp;

            /// <summary>
            /// Keeps the chart and event arguments so the forward to BaseOnMouseMove can run later
            /// as a parameterless call. dgjtx, dgjty, dgjtz and dgjua do the same for down, up,
            /// click and double click.
            /// </summary>
            internal void fsybt()
            {
                this.vwbvo.BaseOnMouseMove(this.vwbvp);
            }
        }

        private sealed class dgjtx
        {
            public LightningChart krssk;
            public MouseEventArgs krssl;

            internal void belpd()
            {
                this.krssk.BaseOnMouseDown(this.krssl);
            }
        }

        private sealed class dgjty
        {
            public LightningChart qkmax;
            public MouseEventArgs qkmay;

            internal void rvqsz()
            {
                this.qkmax.BaseOnMouseUp(this.qkmay);
            }
        }

        private sealed class dgjtz
        {
            public LightningChart wipuz;
            public MouseEventArgs wipva;

            internal void hqkgj()
            {
                this.wipuz.BaseOnMouseClick(this.wipva);
            }
        }

        private sealed class dgjua
        {
            public LightningChart ffdcn;
            public MouseEventArgs ffdco;

            internal void eiuyj()
            {
                this.ffdcn.BaseOnMouseDoubleClick(this.ffdco);
            }
        }

        private sealed class dgjub
        {
            public List<BlockSeriesBase> tjlyd;
            public AxisX tjlye;
            public double tjlyf;
            public double tjlyg;
            public int tjlyh;
            public int tjlyi;
            public ColorRD[] tjlyj;
            public float[][] tjlyk;
            public double[][,] tjlyl;
            public float[][][] tjlym;
            public float[][][,] tjlyn;
            public double[][][,] tjlyo;
            public int tjlyp;
            public bool tjlyq;
            public LightningChart tjlyr;
            public bool tjlys;

            internal void psdtx(int index)
            {
                // Only series assigned to the X axis tjlye, compared by reference, are prepared.
                // Every other index gets a fresh four-element zero array in tjlyk, so that slot is
                // replaced rather than kept.
                if (this.tjlyd[index].natkp == this.tjlye)
                {
                    this.tjlyd[index].uwnvs(this.tjlyf, this.tjlyg, this.tjlyh, this.tjlyi, ref this.tjlyj, ref this.tjlyk, ref this.tjlyl, ref this.tjlym, ref this.tjlyn, ref this.tjlyo, this.tjlyp, this.tjlyq, this.tjlyr.lmtll, false, index, this.tjlys);
                }
                else
                {
                    this.tjlyk[index] = new float[4];
                }
            }
        }

        private sealed class dgjuc
        {
            public LightningChart myjki;
            public AxisX myjkj;
            public double myjkk;
            public double myjkl;
            public int myjkm;
            public int myjkn;

            internal void oxfyb(int index)
            {
                // The series is prepared only if it is visible, has non-negative X and Y axis
                // indices and non-null axes, and its X axis is myjkj by reference. Otherwise
                // nothing happens for this index.
                DigitalLineSeries series = this.myjki.m_viewXY.m_listDigitalLineSeries[index];
                if (((series.m_bVisible && (series.m_iAssignXAxisIndex >= 0)) && ((series.m_iAssignYAxisIndex >= 0) && (series.natkq != null))) && ((series.natkp != null) && (series.natkp == this.myjkj)))
                {
                    series.PrepareDrawData(this.myjkk, this.myjkl, this.myjkm, this.myjkn);
                }
            }
        }
    }
}
