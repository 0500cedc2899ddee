/*
 * Draws the content of an XY chart one X axis at a time. When the axis counts or margins change,
 * it first refreshes the layout and the graph segment info. It then draws each X-axis segment by
 * narrowing the control's margins to that segment's bounds and setting a clip rectangle. Within a
 * segment, annotations, grid steps, series and axes are drawn in a fixed back-to-front order.
 * Block-based series and digital line series are prepared into per-series arrays or lists,
 * optionally in parallel, and are then drawn either series by series or in one batch call,
 * depending on a flag the view returns. The steps share mutable state, namely the width and margin
 * fields, the axis's current segment index and segment object, and the renderer's clip, so each
 * step that changes them resets them before returning.
 */
#pragma warning disable CS0649
using System;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Threading.Tasks;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics.CodeAnalysis;

using ElvaRo.WinForms.Charting;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingEngine.Direct2D;
using ElvaRo.RenderingEngine.DX9;
using ElvaRo.RenderingEngine.DX9Behaviors;
using ElvaRo.RenderingDefinitions;
using ElvaRo.Shared;
using ElvaRo.Transition;
using ElvaRo.WinForms.Charting.Layouts;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.Shared.Export;
using ElvaRo.Shared.Licensing;
using ElvaRo.Shared.Rasterizer;

namespace ElvaRo.WinForms.Charting
{
   public sealed partial class LanneRen : UserControl, IChartNode, IChartNodeInt, IDisposable
   {
      /// <summary>
      /// Runs umqes on the first oapkf entries of oapkd, but only while oapkh is set. The flag is
      /// cleared before the loop, so later calls do nothing until something sets it again.
      /// </summary>
      private void qbucp()
      {
         if (this.oapkh)
         {
            this.oapkh = false;
            for (int axisIndex = 0; axisIndex < this.oapkf; axisIndex++)
            {
               this.oapkd[axisIndex].umqes();
            }
         }
      }

      /// <summary>
      /// qbudc always runs once. The relayout block runs only when the X or Y axis count differs
      /// from oapjz/oapkf, or when any of the four margins differs from the view's stored margin.
      /// </summary>
      private void qbucq(int xAxisCount, int yAxisCount, int marginLeft, int marginRight, int marginTop, int marginBottom, YAxesLayout yAxesLayout)
      {
         this.qbudc(yAxesLayout);
         if (this.oapjz != xAxisCount || this.oapkf != yAxisCount || marginLeft != this.m_viewXY.m_iMarginLeft || marginTop != this.m_viewXY.m_iMarginTop ||
             marginRight != this.m_viewXY.m_iMarginRight || marginBottom != this.m_viewXY.m_iMarginBottom)
         {
            this.m_viewXY.yipqa();
            // A count or margin change alone only calls yipqa. The second pass below is requested
            // only through this branch, the legend branch, or an oapbm that was already set before
            // the call.
            if (this.m_viewXY.rovpv())
            {
               this.m_viewXY.urszq(false);
               this.oapbm = true;
            }
            if (this.m_viewXY.m_bAutoSpaceLegendBoxes)
            {
               this.oaphl.npygr();
               this.oapbm = true;
            }
         }
         // The segment info is taken both before and after the second qbudc, so nvjlv ends up
         // matching whatever layout qbudc leaves behind.
         if (this.oapbm)
         {
            this.m_viewXY.yipqa();
            this.m_viewXY.nvjlv = this.m_viewXY.GetGraphSegmentInfo();
            this.qbudc(yAxesLayout);
            this.m_viewXY.nvjlv = this.m_viewXY.GetGraphSegmentInfo();
            this.oapbm = false;
         }
      }

      /// <summary>
      /// Does nothing for a null or empty segment list. Otherwise the saved margins are restored
      /// after the loop, so callers see the margins they had before.
      /// </summary>
      private void qbucr(int axisPart, int renderMode, bool renderAxes, bool skipAxisRendering, int xAxisIndex, AxisX xAxis, List<tcxab> segments)
      {
         if (segments != null && 0 < segments.Count)
         {
            int savedMarginLeft = this.oapjn;
            int savedMarginRight = this.oapjp;
            int savedViewMarginLeft = this.m_viewXY.m_iMarginLeft;
            int savedViewMarginRight = this.m_viewXY.m_iMarginRight;
            bool useSegmentBounds = false;
            // When ctlmg reports true for this axis part, each segment's clip uses the segment's X
            // and width with the axis rectangle's Y and height. Otherwise the whole axis rectangle
            // is the clip.
            if (xAxis.ctlmg(axisPart))
            {
               this.qbttw();
               this.qbttx();
               useSegmentBounds = true;
            }
            else
            {
               this.m_viewXY.rovpb();
            }
            // The return value of rovpv is not used here, unlike in qbucq.
            this.m_viewXY.rovpv();
            for (int segmentIndex = 0; segmentIndex < segments.Count; segmentIndex++)
            {
               tcxab segment = segments[segmentIndex];
               // The margins are narrowed so the drawable width equals the segment. For example,
               // with oapci 800 and a segment spanning Left 100 to Right 500, the left margin
               // becomes 100 and the right margin 300, leaving 400 pixels.
               this.oapjn = this.m_viewXY.m_iMarginLeft = (int)segment.esqoo.Left;
               this.oapjp = this.m_viewXY.m_iMarginRight = (int)(this.oapci - segment.esqoo.Right);
               RectangleRD clipRect;
               // Axis part 0 records the segment index in nvktz and clips with nvktx. Any other
               // part uses nvkua and nvkty.
               if (axisPart == 0)
               {
                  xAxis.nvktz = segmentIndex;
                  if (useSegmentBounds)
                  {
                     clipRect = new RectangleRD((int)segment.esqoo.X, (int)xAxis.nvktx.Y, (int)segment.esqoo.Width, (int)xAxis.nvktx.Height);
                  }
                  else
                  {
                     clipRect = xAxis.nvktx;
                  }
               }
               else
               {
                  xAxis.nvkua = segmentIndex;
                  if (useSegmentBounds)
                  {
                     clipRect = new RectangleRD((int)segment.esqoo.X, (int)xAxis.nvkty.Y, (int)segment.esqoo.Width, (int)xAxis.nvkty.Height);
                  }
                  else
                  {
                     clipRect = xAxis.nvkty;
                  }
               }
               // The segment's esqoj is passed both as the minimum and as the reference value.
               this.qbucs(axisPart, renderMode, renderAxes, skipAxisRendering, xAxisIndex, segment.esqoj, segment.esqok, segment.esqoj, clipRect, xAxis, segmentIndex);
            }
            this.oapjn = savedMarginLeft;
            this.oapjp = savedMarginRight;
            this.m_viewXY.m_iMarginLeft = savedViewMarginLeft;
            this.m_viewXY.m_iMarginRight = savedViewMarginRight;
         }
      }

      /// <summary>
      /// Draws one segment of one axis part in layers. It saves oapci and the margins and restores
      /// them on both exits. It also writes the restored margins into the view, so the view's
      /// margins end up equal to oapjn/oapjp even if they differed on entry.
      /// </summary>
      private void qbucs(int axisPart, int renderMode, bool renderAxes, bool skipAxisRendering, int xAxisIndex,
         double minimum, double maximum, double referenceValue, RectangleRD clipRect, AxisX xAxis, int segmentIndex)
      {
         int savedWidth = this.oapci;
         int savedMarginLeft = this.oapjn;
         int savedMarginRight = this.oapjp;

         // ctlmg is read once, before anything is drawn, and the same value is handed to each
         // later step that takes it.
         bool axisState = xAxis.ctlmg(axisPart);

         // qbuct stores the chosen segment in xAxis.nvkug, which qbucu and qbucw later read as
         // their starting clip bounds.
         tcxab segment = this.qbuct(axisPart, xAxis, segmentIndex);

         if (!(skipAxisRendering))
         {
            this.qbuey(xAxis, axisPart, renderMode, minimum, maximum, xAxisIndex, segment);
            this.m_rd.mcroc(clipRect);
         }

         // Annotations that sit behind both the axes and the series are drawn before the width
         // check, so they still appear when the clip is narrower than one pixel.
         this.qbucz(xAxis, minimum, maximum, axisPart, renderMode, clipRect, true, true, segment);

         // A clip width below 1 ends the segment after the axis and the first annotation layer.
         // The saved width and margins are restored here as they are at the end.
         if (clipRect.Width < 1)
         {
            this.oapci = savedWidth;
            this.oapjn = savedMarginLeft;
            this.oapjp = savedMarginRight;
            this.m_viewXY.m_iMarginLeft = this.oapjn;
            this.m_viewXY.m_iMarginRight = this.oapjp;
            return;
         }

         // This second annotation layer covers annotations drawn in front of the axes but still
         // behind the series.
         this.qbucz(xAxis, minimum, maximum, axisPart, renderMode, clipRect, false, true, segment);

         if (_featureNumbers[(int)(FeatureSystem.Series)] > 0)
         {
            this.qbufq(xAxis, minimum, maximum, axisPart, referenceValue, renderMode, axisState);

            this.qbuhy(xAxis, minimum, maximum, axisPart, referenceValue, renderMode);
            this.m_rd.mcroc(clipRect);

            this.qbuhv(xAxis, minimum, maximum, true, axisPart);
            this.m_rd.mcroc(clipRect);

            // These steps run here with tcwxu.jeayy and run again after the series with
            // tcwxu.jeayz. Each step is therefore split into a pass drawn before the series and a
            // pass drawn after them.
            this.qbudk(xAxis, tcwxu.jeayy, minimum, maximum, axisPart, clipRect, axisState);

            this.qbugt(true, xAxis, tcwxu.jeayy, minimum, maximum, axisPart, clipRect, segmentIndex);

            this.qbugs(xAxis, tcwxu.jeayy, axisPart, clipRect);

            this.qbudm(xAxis, minimum, maximum, axisPart, clipRect, true, axisState);

            // qbuhd is skipped for axis part 1 and for render mode 2. The same condition gates
            // qbugi and the clip reset after the axis labels.
            if (axisPart != 1 && renderMode != 2)
            {
               this.qbuhd(xAxis, clipRect, axisState, segment);
            }
         }

         this.m_rd.mcroc(clipRect);

         if (renderAxes == true)
         {
            if (_featureNumbers[(int)(FeatureSystem.Series)] > 0)
            {
               this.qbufl(xAxis, minimum, maximum, axisPart, referenceValue, renderMode, axisState);
            }

            if (_featureNumbers[(int)(FeatureSystem.AxisLabels)] > 0)
            {
               this.qbuee(xAxis);
            }

            if (axisPart != 1 && renderMode != 2)
            {
               this.m_rd.mcroc(clipRect);
            }
         }

         // The message stays empty unless stock-stick series exist while the StockStick feature
         // count is zero. Both checks below set the same text, so it is reported only once.
         string message = "";

         if (_featureNumbers[(int)(FeatureSystem.Series)] > 0)
         {
            if (axisPart != 1 && renderMode != 2)
            {
               this.qbugi(xAxis);
            }

            this.qbuhz(xAxis, minimum, maximum, axisPart, referenceValue, renderMode);

            // Stock-stick series are drawn twice, first with true before the other series and then
            // with false after them, so their output brackets the line and block series.
            if (this.m_viewXY.m_listStockStickSeries.Count > 0)
            {
               if (_featureNumbers[(int)(FeatureSystem.StockStick)] > 0)
               {
                  this.qbugp(xAxis, minimum, maximum, axisPart, referenceValue, renderMode, true);
               }
               else
               {
                  message = tcxcn.pwimw(16564);
               }
            }

            this.qbufr(xAxis, minimum, maximum, axisPart, renderMode);

            // Each of the three block-series lists has its own render-data field, passed by ref,
            // so the renderer's data for one list does not replace another's.
            this.qbucu(this.m_viewXY.m_listSampleDataBlockSeries.OfType<BlockSeriesBase>().ToList(), ref this.m_viewXY.nvjlj, xAxis, minimum, maximum, axisPart, renderMode);
            this.qbucu(this.m_viewXY.m_listLiteLineSeries.OfType<BlockSeriesBase>().ToList(), ref this.m_viewXY.nvjlk, xAxis, minimum, maximum, axisPart, renderMode);
            this.qbucu(this.m_viewXY.m_listLiteFreeformLineSeries.OfType<BlockSeriesBase>().ToList(), ref this.m_viewXY.nvjll, xAxis, minimum, maximum, axisPart, renderMode);
            this.qbucw(xAxis, minimum, maximum, axisPart, renderMode);

            if (this.m_viewXY.m_listStockStickSeries.Count > 0)
            {
               if (_featureNumbers[(int)(FeatureSystem.StockStick)] > 0)
               {
                  this.qbugp(xAxis, minimum, maximum, axisPart, referenceValue, renderMode, false);
               }
               else
               {
                  message = tcxcn.pwimw(16564);
               }
            }

            this.qbudm(xAxis, minimum, maximum, axisPart, clipRect, false, axisState);
            this.qbugs(xAxis, tcwxu.jeayz, axisPart, clipRect);
            // This clip keeps the segment's horizontal span but covers the full control height
            // from y 0 to oapch, so qbuhg is not cut at the graph's top or bottom.
            RectangleRD fullHeightClip = new RectangleRD(clipRect.X, 0, clipRect.Width, this.oapch);

            this.m_rd.mcroc(clipRect);

            this.qbugt(true, xAxis, tcwxu.jeayz, minimum, maximum, axisPart, clipRect, segmentIndex);

            this.qbudk(xAxis, tcwxu.jeayz, minimum, maximum, axisPart, clipRect, axisState);

            // qbudl is called once for each entry of nvjlo, using the segment clip.
            foreach (tcwui item in this.m_viewXY.nvjlo)
            {
               this.qbudl(clipRect, item);
            }

            this.m_rd.mcroc(fullHeightClip);

            this.qbuhg(xAxis, minimum, maximum, axisPart, segment);
            this.m_rd.mcroc(fullHeightClip);

            this.qbuhv(xAxis, minimum, maximum, false, axisPart);
            // The last annotation layer covers annotations behind the axes but in front of the
            // series.
            this.qbucz(xAxis, minimum, maximum, axisPart, renderMode, clipRect, true, false, segment);
         }

         if (message != "")
         {
            StringBuilder builder = new StringBuilder();
            builder.Append(message);
            this.qbtuc(builder.ToString());
         }

         // The clip is cleared so that drawing after this segment is not confined to it.
         this.m_rd.mcroc(RectangleRD.Empty);

         this.oapci = savedWidth;
         this.oapjn = savedMarginLeft;
         this.oapjp = savedMarginRight;
         this.m_viewXY.m_iMarginLeft = this.oapjn;
         this.m_viewXY.m_iMarginRight = this.oapjp;

      }

      /// <summary>
      /// Picks the segment set for the axis part (vumtb/vumsz for part 0, vumtc/vumta otherwise)
      /// and stores it in nvkuf. A negative segment index yields a null segment. A non-negative
      /// index must be below the list's count, because list indexing throws otherwise.
      /// </summary>
      private static tcxab qbuct(int axisPart, AxisX xAxis, int segmentIndex)
      {
         tcxab segment = null;
         if (axisPart == 0)
         {
            xAxis.nvkuf = xAxis.nvkuc.vumtb;
         }
         else
         {
            xAxis.nvkuf = xAxis.nvkuc.vumtc;
         }
         if (0 <= segmentIndex)
         {
            if (axisPart == 0)
            {
               segment = xAxis.nvkuc.vumsz[segmentIndex];
            }
            else
            {
               segment = xAxis.nvkuc.vumta[segmentIndex];
            }
         }
         xAxis.nvkug = segment;
         return segment;
      }

      /// <summary>
      /// Returns early if no series in the list uses this X axis, or if rovpk declines. Per-series
      /// results are gathered into arrays indexed by list position and passed to the renderer. Each
      /// series is then either drawn at once with its own clip, or recorded in oapkj for one batch
      /// draw at the end.
      /// </summary>
      private void qbucu(List<BlockSeriesBase> seriesList, ref tcwpc renderData,
         AxisX xAxis, double minimum, double maximum, int axisPart, int renderMode)
      {
         bool renderImmediately = false;

         int seriesCount = seriesList.Count(x => x.nvjfz == xAxis);
         if (seriesCount == 0)
         {
            return;
         }

         // The filtered count only served the early exit. The arrays must cover the whole list,
         // because their indexes match positions in seriesList.
         seriesCount = seriesList.Count();

         // rovpk sets renderImmediately. When it is true, each series is drawn inside the loop
         // below. When it is false, clips and shapes are stored in oapkj and everything is drawn
         // by the single mcrqi call with index -1.
         if (!m_viewXY.rovpk<BlockSeriesBase>(minimum, maximum, m_rd, axisPart, renderMode, seriesList, out renderImmediately))
         {
            return;
         }

         // The starting clip is the current segment's bounds as set by qbuct, adjusted by jowis
         // with the axis part's rectangle.
         RectangleRD axisClip = xAxis.nvkug.esqoo;

         if (axisPart == 0)
         {
            axisClip.jowis(xAxis.nvktx);
         }
         else
         {
            axisClip.jowis(xAxis.nvkty);
         }

         // Layered is the default when the view has no axis layout.
         YAxesLayout yAxesLayout = YAxesLayout.Layered;

         if (this.m_viewXY.m_axisLayout != null)
         {
            yAxesLayout = this.m_viewXY.m_axisLayout.m_YAxesLayout;
         }

         // During segmented drawing the margins are the segment's. With oapci 800 and margins 100
         // and 300, graphWidth is 400.
         float graphWidth = this.oapci - this.oapjn - this.oapjp;
         bool reversed = xAxis.m_bReversed;

         m_rd.mcrjl(true);

         // oapkj is reused across calls and reallocated only when its dwbwn length no longer
         // matches the series count.
         if (this.oapkj == null || this.oapkj.dwbwn.GetLength(0) != seriesCount)
         {
            this.oapkj = new tcwul(seriesCount);
         }
         this.oapkj.dwbwz = m_viewXY.m_bUseMultithreadingForBlockSeries;

         var colors = new ColorRD[seriesCount];
         var ranges = new float[seriesCount][];
         var points = new double[seriesCount][,];
         var lineData = new float[seriesCount][][];
         var fillData = new float[seriesCount][][,];
         var valueData = new double[seriesCount][][,];

         if (m_viewXY.m_bUseMultithreadingForBlockSeries)
         {

            // Each iteration passes its own index i to wiueh, the same index used by the
            // sequential loop below.
            Parallel.For(0,
               seriesCount,
               tcwnw.ctisa,
               i =>
               {
                  if (seriesList[i].nvjfz == xAxis)
                  {
                     seriesList[i].wiueh(minimum, maximum, axisPart, renderMode, ref colors, ref ranges, ref points, ref lineData, ref fillData, ref valueData, graphWidth, reversed, this.oapkj, false, i);
                  }
                  else
                  {
                     // Series on other axes get a four-element zero range, so the ranges array has
                     // no null entries when it is handed to mcrqg.
                     ranges[i] = new float[4];
                  }
               });
         }
         else
         {
            for (int i = 0; i < seriesCount; i++)
            {
               if (seriesList[i].nvjfz == xAxis)
               {
                  seriesList[i].wiueh(minimum, maximum, axisPart, renderMode, ref colors, ref ranges, ref points, ref lineData, ref fillData, ref valueData, graphWidth, reversed, this.oapkj, false, i);
               }
               else
               {
                  ranges[i] = new float[4];
               }
            }
         }

         // The colors, ranges and geometry go to the renderer before the per-series loop, which
         // then supplies only clips, shapes and line widths.
         m_rd.mcrqg(colors, ranges);
         m_rd.mcrqh(ref renderData, points, lineData, valueData, this.oapkj);

         for (int index = 0; index < seriesCount; index++)
         {
            BlockSeriesBase series = seriesList[index];
            bool hasData = series.wiudf(minimum, maximum);

            if (!(renderImmediately))
            {
               // In batch mode the clip is cleared first. A series skipped below then leaves an
               // empty rectangle rather than one left from an earlier call.
               this.oapkj.dwbws[index] = RectangleRD.Empty;
            }

            if (series.m_bVisible && series.m_iAssignXAxisIndex >= 0 && series.m_iAssignYAxisIndex >= 0)
            {
               // A series passes this check with two or more nvjvd or with data in range. Clip,
               // shape and width setup happen only when nvjvd exceeds 1, so with nvjvd below 2
               // only qbuhh runs, and only in immediate mode.
               if (series.nvjvd >= 2 || hasData)
               {
                  AxisY yAxis = series.nvjga;
                  if (yAxis != null && series.nvjfz != null && series.nvjfz == xAxis)
                  {
                     this.oapkj.dwbxa[index] = hasData;
                     tcxab segment = xAxis.nvkuc.vumsz[xAxis.nvktz];
                     RectangleRD segmentClip = segment.esqoo;
                     int segmentCount = xAxis.nvkuc.vumsz.Count;
                     if (0 <= xAxis.nvktz && xAxis.nvktz < segmentCount)
                     {
                        segmentClip.jowis(axisClip);
                     }
                     if (series.nvjvd > 1)
                     {
                        yAxis.GetGraphSegmentTopAndHeight(out float segmentTop, out float segmentHeight);
                        RectangleRD clipRect = qbucv(xAxis, axisPart, axisClip, yAxesLayout, series, segment, segmentCount, segmentTop, segmentHeight);

                        // A series whose clip has no width is skipped entirely, including qbuhh.
                        if (clipRect.Width <= 0)
                        {
                           continue;
                        }

                        this.oapkj.dwbws[index] = clipRect;
                        if (renderImmediately)
                        {
                           this.m_rd.mcroc(clipRect);
                        }

                        tcwpc clipShape = null;
                        // In immediate mode the clip shape is drawn through mcrgj and released
                        // with fdmrr, and mcrid at the end of the iteration follows it. In batch
                        // mode the shape is kept in dwbwt.
                        if (series.nvkdy != null)
                        {
                           clipShape = this.qbuda(series, minimum, maximum, segmentTop, segmentHeight);
                           if (renderImmediately)
                           {
                              m_rd.mcrgk(this.oapeu, 0);
                              m_rd.mcrim(oapjc);
                              this.m_rd.mcrgj(clipShape);
                              tcwpc.fdmrr(ref clipShape);
                           }
                        }
                        else
                        {
                           series.nvkdz = null;
                        }

                        // Highlighting adds 2 pixels to the line width, so 1.5 becomes 3.5.
                        float wallFrameLineWidth = (float)series.m_dLineWidth;

                        if (series.IsHighlighted())
                        {
                           wallFrameLineWidth += 2.0f;
                        }

                        this.oapkj.dwbwf[index] = wallFrameLineWidth;

                        if (renderImmediately)
                        {
                           m_rd.mcrqi(renderData, this.oapkj, index);
                        }
                        else
                        {
                           // Batch mode stores the clip, shape and the shared oapjc and oapeu
                           // values for the final mcrqi call.
                           this.oapkj.dwbws[index] = clipRect;
                           this.oapkj.dwbwt[index] = clipShape;
                           this.oapkj.dwbwx = oapjc;
                           this.oapkj.dwbwy = oapeu;
                        }

                        if (renderImmediately && series.nvkdy != null)
                        {
                           m_rd.mcrid();
                        }
                     }

                     if (renderImmediately)
                     {
                        this.qbuhh(minimum, maximum, series, axisPart, renderMode);
                     }
                  }
               }
            }
         }

         if (!(renderImmediately))
         {
            this.m_rd.mcrqi(renderData, this.oapkj, -1);
         }

         // Clears the clip and turns off the renderer state that mcrjl(true) enabled at the start.
         m_rd.mcroc(RectangleRD.Empty);
         this.m_rd.mcrjl(false);
         this.m_rd.mcrom(tcwse.ejare, Cull.CounterClockwise);
      }




      /// <summary>
      /// Calculate the final clip rectangle for a block series. yAxesLayout can be either Layered, Stacked or Segmented.
      /// </summary>
      private RectangleRD qbucv(AxisX xAxis, int axisPart, RectangleRD axisClip, YAxesLayout yAxesLayout, BlockSeriesBase series,
         tcxab segment, int segmentCount, float segmentTop, float segmentHeight)
      {
         // With no Y limiting, or with a Layered layout, the result starts as the axis clip
         // unchanged.
         RectangleRD clip = axisClip;

         // Y limiting applies only when the series asks for it, either through
         // LimitYToSegment.Clip or the stack-segment flag, and the layout is Stacked or Segmented.
         if (series.m_eLimitYToSegment == LimitYToSegment.Clip || series.m_bLimitYToStackSegment)
         {
            if (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented)
            {
               RectangleRD segmentRect;
               // When the border is not rendered behind the series, the horizontal extent comes
               // from nvjlz. Otherwise it comes from the segment's bounds.
               if (!(this.m_viewXY.Border.m_RenderBehindSeries))
               {
                  segmentRect = new RectangleRD(this.m_viewXY.nvjlz.Left, segmentTop, this.m_viewXY.nvjlz.Width, segmentHeight);
               }
               else
               {
                  segmentRect = new RectangleRD(segment.esqoo.X, segmentTop, segment.esqoo.Width, segmentHeight);
               }
               segmentRect.jowis(axisClip);
               clip = segmentRect;
            }
         }

         // Only axis part 0 with a segment index inside the segment list is further adjusted by
         // the segment's own bounds.
         if (axisPart == 0)
         {
            if (0 <= xAxis.nvktz && xAxis.nvktz < segmentCount)
            {
               RectangleRD segmentClip = segment.esqoo;
               segmentClip.jowis(clip);
               clip = segmentClip;
            }
         }

         return clip;
      }

      /// <summary>
      /// Draws the digital line series for one X axis, either with m_rd or with oapkn when
      /// useRasterizer is set. Each matching series is prepared by sedcb, then its points, color,
      /// nine parameters and bits go into lists. In immediate mode the lists are sent with that
      /// series' index and cleared after each series. In batch mode they accumulate and are sent
      /// once with index -1.
      /// </summary>
      private void qbucw(AxisX xAxis, double minimum, double maximum, int axisPart, int renderMode, bool useRasterizer = false)
      {
         if (this.m_viewXY.m_listDigitalLineSeries == null)
         {
            return;
         }

         int seriesCount = this.m_viewXY.m_listDigitalLineSeries.Count(x => x.nvjfz == xAxis);
         if (seriesCount == 0)
         {
            return;
         }

         bool renderImmediately = false;
         RectangleRD axisClip = xAxis.nvkug.esqoo;

         // The same renderer choice is passed to rovpk, which decides between immediate and batch
         // drawing.
         IDisposable renderer = useRasterizer ? (IDisposable)oapkn : m_rd;

         if (!m_viewXY.rovpk<BlockSeriesBase>(minimum, maximum, renderer, axisPart, renderMode, this.m_viewXY.m_listDigitalLineSeries.OfType<BlockSeriesBase>().ToList(), out renderImmediately))
         {
            return;
         }

         if (axisPart == 0)
         {
            axisClip.jowis(xAxis.nvktx);
         }
         else
         {
            axisClip.jowis(xAxis.nvkty);
         }

         YAxesLayout yAxesLayout = YAxesLayout.Layered;

         if (m_viewXY.m_axisLayout != null)
         {
            yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
         }

         if (useRasterizer)
         {
            oapkn.atqfk(true);
         }
         else
         {
            m_rd.mcrjl(true);
         }

         // The loops below run over the whole list and filter each series themselves.
         seriesCount = this.m_viewXY.m_listDigitalLineSeries.Count;


         if (m_viewXY.m_bUseMultithreadingForBlockSeries)
         {
            Parallel.For(0,
               seriesCount,
               tcwnw.ctisa,
               i =>
               {
                  DigitalLineSeries series = m_viewXY.m_listDigitalLineSeries[i];
                  if (series.m_bVisible && series.m_iAssignXAxisIndex >= 0 && series.m_iAssignYAxisIndex >= 0)
                  {
                     if (series.nvjga != null && series.nvjfz != null && series.nvjfz == xAxis)
                     {
                        series.sedcb(minimum, maximum, axisPart, renderMode);
                     }
                  }
               });
         }
         else
         {
            for (int i = 0; i < seriesCount; i++)
            {
               var series = m_viewXY.m_listDigitalLineSeries[i];
               if (series.m_bVisible && series.m_iAssignXAxisIndex >= 0 && series.m_iAssignYAxisIndex >= 0)
               {
                  if (series.nvjga != null && series.nvjfz != null && series.nvjfz == xAxis)
                  {
                     series.sedcb(minimum, maximum, axisPart, renderMode);
                  }
               }
            }
         }

         if (!useRasterizer)
         {
            this.m_rd.mcrqj();
         }

         var points = new List<double[,]>(seriesCount);
         var colors = new List<ColorRD>(seriesCount);
         var parameters = new List<double[]>(seriesCount);
         var bits = new List<tcwtr[]>(seriesCount);
         var clipRects = new List<RectangleRD>(seriesCount);
         var clipShapes = new List<tcwpc>(seriesCount);

         // clipFirst is false without the rasterizer. With the rasterizer, it decides whether the
         // clip rectangle is applied before the clip shape or after it.
         bool clipFirst = useRasterizer && this.oapkm.hxyts != tcwxy.fofgy;

         for (int index = 0; index < seriesCount; index++)
         {
            DigitalLineSeries series = m_viewXY.m_listDigitalLineSeries[index];
            if (series.m_bVisible && series.m_iAssignXAxisIndex >= 0 && series.m_iAssignYAxisIndex >= 0)
            {
               AxisY yAxis = series.nvjga;
               if (yAxis != null && series.nvjfz != null && series.nvjfz == xAxis)
               {
                  bool hasData = series.wiudf(minimum, maximum);
                  // Digital series need at least one nvjvv, whereas block series need two nvjvd.
                  if (series.nvjvv >= 1 || hasData)
                  {
                     tcxab segment = xAxis.nvkuc.vumsz[xAxis.nvktz];
                     RectangleRD segmentClip = segment.esqoo;
                     int segmentCount = xAxis.nvkuc.vumsz.Count;
                     if (0 <= xAxis.nvktz && xAxis.nvktz < segmentCount)
                     {
                        segmentClip.jowis(axisClip);
                     }

                     yAxis.GetGraphSegmentTopAndHeight(out float segmentTop, out float segmentHeight);

                     RectangleRD clipRect = qbucv(xAxis, axisPart, axisClip, yAxesLayout, series, segment, segmentCount, segmentTop, segmentHeight);

                     if (clipRect.Width <= 0)
                     {
                        continue;
                     }

                     if (renderImmediately)
                     {
                        if (useRasterizer)
                        {
                           this.oapkn.atqep(clipRect);
                        }
                        else
                        {
                           this.m_rd.mcroc(clipRect);
                        }
                     }
                     else
                     {
                        clipRects.Add(clipRect);
                     }

                     if (renderImmediately && clipFirst)
                     {
                        this.oapkn.atqep(clipRect);
                     }

                     tcwpc clipShape = null;
                     if (series.nvkdy != null)
                     {
                        if (useRasterizer)
                        {
                           clipShape = this.qbukd(series, minimum, maximum, segmentTop, segmentHeight);
                        }
                        else
                        {
                           clipShape = this.qbuda(series, minimum, maximum, segmentTop, segmentHeight);
                        }

                        if (renderImmediately)
                        {
                           if (useRasterizer)
                           {
                              this.oapkn.atqfn(this.oapeu);
                              this.oapkn.atqds(this.oapkp);
                              this.oapkn.atqdx(clipShape as tcwxg);
                              this.oapkn.atqdw();
                              // fdmrq takes an object reference, so the shape is placed in an
                              // object local before the call. fdmrr then clears clipShape itself.
                              object shapeObject = clipShape;
                              tcwpc.fdmrq(ref shapeObject);
                           }
                           else
                           {
                              m_rd.mcrgk(this.oapeu, 0);
                              m_rd.mcrim(oapjc);
                              this.m_rd.mcrgj(clipShape);
                           }

                           tcwpc.fdmrr(ref clipShape);
                        }
                        else
                        {
                           clipShapes.Add(clipShape);
                        }
                     }
                     else
                     {
                        series.nvkdz = null;
                        clipShapes.Add(null);
                     }

                     if (renderImmediately && useRasterizer && !clipFirst)
                     {
                        this.oapkn.atqep(clipRect);
                     }

                     ColorRD color = series.nvjes;
                     double wallFrameLineWidth = series.m_dLineWidth;
                     if (series.IsHighlighted())
                     {
                        // Blink highlighting marks the series with nvjfa, increments oapcf and
                        // uses oapbs as the color. Other highlighting uses lxnwp. Both widen the
                        // line by 2.
                        if (series.m_mouseHighlight == Highlight.Blink)
                        {
                           series.nvjfa = true;
                           this.oapcf++;
                           color = this.oapbs;
                        }
                        else
                        {
                           color = series.lxnwp;
                        }
                        wallFrameLineWidth += 2.0f;
                     }

                     // The Y minimum is shifted by the series offset, so with a minimum of 10 and
                     // an offset of 2 the fourth value is 8.
                     double[] values = new double[]
                     {
                        minimum,
                        series.nvjwl,
                        series.nvjwb,
                        series.nvjga.m_dMinimum - series.m_dOffset,
                        series.nvjwm,
                        series.nvjwc,
                        series.nvjvc,
                        series.nvjvv,
                        wallFrameLineWidth
                     };

                     points.Add(series.nvjvr);
                     parameters.Add(values);
                     bits.Add(series.lxnwq);
                     colors.Add(color);

                     if (renderImmediately)
                     {
                        if (useRasterizer)
                        {
                           this.oapkn.atqfr(points, colors, parameters, bits, clipRects, clipShapes, oapeu, oapkp, ref m_viewXY.nvjlm, clipFirst, index);
                           // After each immediate draw the clip goes back to the axis clip, so the
                           // next series starts from the same bounds.
                           this.oapkn.atqep(axisClip);

                           this.oapkn.atqfk(false);

                           if (series.nvkdy != null)
                           {
                              this.oapkn.atqdy();
                           }
                        }
                        else
                        {
                           m_rd.mcrqk(points, colors, parameters, bits, clipRects, clipShapes, oapeu, oapjc, ref m_viewXY.nvjlm, index);
                           this.m_rd.mcroc(axisClip);
                           this.m_rd.mcrjl(false);

                           if (series.nvkdy != null)
                           {
                              this.m_rd.mcrid();
                           }
                        }
                        this.qbuhh(minimum, maximum, series, axisPart, renderMode);

                        points.Clear();
                        colors.Clear();
                        parameters.Clear();
                        bits.Clear();
                        clipRects.Clear();
                        clipShapes.Clear();
                     }
                  }
               }
            }
         }

         if (!renderImmediately)
         {
            if (useRasterizer)
            {
               this.oapkn.atqfr(points, colors, parameters, bits, clipRects, clipShapes, oapeu, oapkp, ref this.m_viewXY.nvjlm, clipFirst, -1);
            }
            else
            {
               this.m_rd.mcrqk(points, colors, parameters, bits, clipRects, clipShapes, oapeu, oapjc, ref this.m_viewXY.nvjlm, -1);
            }
         }

         // Resets the clip and drawing state of whichever renderer was used. The cull mode is set
         // only on m_rd.
         if (useRasterizer)
         {
            this.oapkn.atqep(RectangleRD.Empty);
            this.oapkn.atqfk(false);
         }
         else
         {
            m_rd.mcroc(RectangleRD.Empty);
            m_rd.mcrjl(false);
            m_rd.mcrom(tcwse.ejare, Cull.CounterClockwise);
         }
      }

      /// <summary>
      /// Draws axis part 0 of the first xAxisCount X axes. When an axis's grid segment index is
      /// within the segment info, drawing is clipped to that segment's vertical band. For example,
      /// a top of 200 and a bottom of 350 give a clip 150 pixels high.
      /// </summary>
      private void qbucx(int xAxisCount)
      {
         for (int axisIndex = 0; axisIndex < xAxisCount; axisIndex++)
         {
            AxisX xAxis = this.m_viewXY.m_listXAxes[axisIndex];
            int segmentIndex = xAxis.m_iGridSegmentIndex;
            bool clipSet = false;
            if (segmentIndex >= 0 && segmentIndex < this.m_viewXY.nvjlv.SegmentCount)
            {
               // Besides supplying the clip's horizontal span, this stores the axis rectangle in
               // nvktx for later use.
               xAxis.nvktx = this.qbucy(xAxis);

               RectangleRD clip = new RectangleRD(
                  xAxis.nvktx.Left,
                  this.m_viewXY.nvjlv.SegmentTops[segmentIndex],
                  xAxis.nvktx.Width,
                  this.m_viewXY.nvjlv.SegmentBottoms[segmentIndex] - this.m_viewXY.nvjlv.SegmentTops[segmentIndex]);

               this.m_rd.mcroc(clip);
               clipSet = true;
            }

            // Only a non-empty vumsz is drawn per segment; otherwise the full min-max range is
            // drawn.
            if (xAxis.nvkuc.vumsz != null && 0 < xAxis.nvkuc.vumsz.Count)
            {
               for (int i = 0; i < xAxis.nvkuc.vumsz.Count; i++)
               {
                  xAxis.nvktz = i;
                  this.qbuey(xAxis, 0, 1, xAxis.nvkuc.vumsz[i].esqoj, xAxis.nvkuc.vumsz[i].esqok, axisIndex, xAxis.nvkuc.vumsz[i]);
               }
            }
            else
            {
               xAxis.nvktz = 0;
               this.qbuey(xAxis, 0, 1, xAxis.m_dMinimum, xAxis.m_dMaximum, axisIndex, null);
            }

            // The clip is cleared only when this axis set one, so axes without a valid grid
            // segment leave the clip unchanged.
            if (clipSet)
            {
               this.m_rd.mcroc(RectangleRD.Empty);
            }
         }
      }

      /// <summary>
      /// Starts from nvjlz and, when xgdeq reports true for the margin border, grows it by one
      /// pixel on each side. For example, (10, 20, 300, 200) becomes (9, 19, 302, 202).
      /// </summary>
      private RectangleRD qbucy(AxisX xAxis)
      {
         RectangleRD rect = this.m_viewXY.nvjlz;

         if (this.m_viewXY.m_tbMarginBorder.xgdeq())
         {
            rect.X -= 1;
            rect.Y -= 1;
            rect.Width += 2;
            rect.Height += 2;
         }

         return rect;
      }

      /// <summary>
      /// Draws one layer of annotations for an axis. The layer is chosen by the behindAxes and
      /// behindSeries pair, so qbucs uses three of the four combinations.
      /// </summary>
      private void qbucz(AxisX xAxis, double minimum, double maximum, int axisPart, int renderMode, RectangleRD clipRect,
                              bool behindAxes, bool behindSeries, tcxab segment = null)
      {
         // oapjk collects layer-grouped items for this call only and is sent to mcriv at the end.
         this.oapjk.Clear();

         for (int i = 0; i < this.m_viewXY.m_listAnnotations.Count; i++)
         {
            AnnotationXY annotation = this.m_viewXY.m_listAnnotations[i];
            if (annotation != null)
            {
               // ysrit runs for every non-null annotation, including hidden ones and ones on other
               // axes.
               annotation.ysrit(this.m_viewXY);
            }

            if (annotation != null && annotation.m_bVisible && annotation.nvjfz == xAxis &&
                annotation.m_bBehind == behindSeries && annotation.m_bRenderBehindAxes == behindAxes)
            {
               annotation.nvkzc.Clear();

               var result = this.qbugw(minimum, maximum, axisPart, renderMode, clipRect, annotation, segment);

               // Only annotations that qbugw reports as drawn, meaning a non-empty rectangle, add
               // their grouped items or are recorded.
               if (result != RectangleRD.Empty)
               {
                  if (annotation.m_bLayerGrouping)
                  {
                     this.oapjk.AddRange(annotation.nvkzc);
                  }

                  // oapjb records each drawn annotation once, even when it is drawn in several
                  // segments.
                  if (!oapjb.Contains((annotation)))
                  {
                     this.oapjb.Add(annotation);
                  }
               }
            }
         }
         this.m_rd.mcriv(this.oapjk, false);
      }
   }
}
