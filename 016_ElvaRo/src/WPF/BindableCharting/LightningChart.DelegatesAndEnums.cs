/*
 * Declares the event delegates, state enums, Win32 interop types and shader index enums nested in
 * LightningChart, and holds the X-axis end-point label placement of fn. The enums carry no logic
 * of their own; each value comes either from declaration order or from an explicit assignment.
 * AddEndPointLabel turns one end-point value into a screen X and formats its text. It then
 * estimates the text width from the last measured label. Depending on overlap with the nearest
 * visible major tick, it appends, inserts or swaps the label in the batch-label list it receives
 * by ref. It writes fn's fields fX, iX, strValue, iTextW and labelLocation along the way, so they
 * hold this end point's values afterwards.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Packaging;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using ElvaRo.Common;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.Common.InternalExtensions;
using Microsoft.Win32;
using System.ComponentModel;

namespace ElvaRo.WPF.BindableCharting {
    public sealed partial class LightningChart : System.Windows.Controls.ContentControl, System.Windows.IWeakEventListener, ElvaRo.WPF.BindableCharting.IChartNode, ElvaRo.WPF.BindableCharting.IChartNodeInt, System.IDisposable
    {
        /// <summary>
        /// Represents the method that will handle the BeforeRendering events of the LightningChart class.
        /// </summary>
        [Description("The delegate to use for handlers that receive the BeforeRendering event.")]
        public delegate void BeforeRenderingEventHandler(object sender, BeforeRenderingEventArgs e);

        /// <summary>
        /// The delegate to use for handlers that receive the AfterRendering event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the AfterRendering event.")]
        public delegate void AfterRenderingEventHandler(object sender, AfterRenderingEventArgs e);

        /// <summary>
        /// The delegate to use for handlers that receive the Capture event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the Capture event.")]
        public delegate void CaptureEventHandler(object sender, CaptureEventArgs e);


        /// <summary>
        /// Delegate for DPI changed event.
        /// </summary>
        [Description("Delegate for DPI changed event.")]
        public delegate void DPIChangedHandler(LightningChart chart, float dpix, float dpiy, ref bool allowWindowResize);


        /// <summary>
        /// Delegate for ChartError event.
        /// </summary>
        [Description("Delegate for ChartError event.")]
        public delegate void RenderingEngineChangedHandler(RendererDeviceType rendererDevice, RenderDeviceInfo info, LightningChart chart, DateTime timeStamp);
        
        internal delegate void DrawChartDelegate();

        private delegate void OnResizeDelegate();

        public delegate void ChartMessageHandler(ChartMessageInfo info);

        internal delegate LineSeriesCoordinateSolveResult SolveYCoordAtXCoordDelegate(float x, int pageIndex, int resolvePage = -1);

        public delegate void TotalChartCountChangedEventHandler(object sender, TotalChartCountChangedEventArgs e);

        internal delegate RectangleRD delegateMeasureString(string str, SharedFont font);

        /// <summary>
        /// Each member's value equals the version number in its name, 9 or 11, so the enum casts to
        /// and from that plain integer.
        /// </summary>
        private enum DxVersionEnum { DX9 = 9, DX11 = 11, }
        
        /// <summary>
        /// Members take the values 0 to 6 in declaration order, so adding one in the middle
        /// renumbers every later state.
        /// </summary>
        internal enum DeviceState { DeviceNotCreated, DeviceAvailable, DeviceAvailableOccluded, DeviceNotAvailableDrawError, DeviceNotAvailableWaitingCreationOnTimer, DeviceNotAvailableSessionValid, DeviceNotAvailableSessionInvalid }
        internal enum RenderingState { DrawingEnabled, DrawingDisabled, DrawingDisabledByResize, Drawing };

        /// <summary>
        /// Values 0, 1 and 2 follow declaration order and match the Win32 MonitorFromWindow flags
        /// of the same names, so the enum can be passed where those flags are expected.
        /// </summary>
        enum MONITOR_SELECTION
        {
            MONITOR_DEFAULTTONULL,
            MONITOR_DEFAULTTOPRIMARY,
            MONITOR_DEFAULTTONEAREST
        }

        /// <summary>
        /// Mirrors the Win32 MONITOR_DPI_TYPE used with GetDpiForMonitor: effective is 0, angular 1
        /// and raw 2, and MDT_DEFAULT aliases effective, so both names carry 0.
        /// </summary>
        private enum MONITOR_DPI_TYPE
        {
            MDT_EFFECTIVE_DPI,
            MDT_ANGULAR_DPI,
            MDT_RAW_DPI,
            MDT_DEFAULT = MDT_EFFECTIVE_DPI
        }

        /// <summary>
        /// Four 32-bit ints laid out sequentially in left, top, right, bottom order match the Win32
        /// RECT structure for marshalling; with only int fields, Pack = 1 changes no offsets.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        /// <summary>
        /// Possible error levels.
        /// </summary>
        public enum AlfErrorLevel : int
        {
            /// <summary>
            /// No errors/problems/etc.
            /// </summary>
            Ok = 0,

            // no license of any kind available
            NoLicenseAvailable = 1,

            Debugger = 2,

            // special case
            Designer = 3,

            /// <summary>
            /// From here every value is written out, so reordering members leaves each stored or
            /// compared number unchanged.
            /// </summary>
            LicenseDataInvalid = 4,
            UpdateableTillMissing = 5,
            UpdateableTillInvalid = 6,
            AssemblyTooNew = 7,

            // runtime licenses
            InvalidLicenseCode = 8,
            FloatingFailed = 9,
            DateExpired = 10,
            EvaluationExpired = 11,
            NotActivated = 12,
            NotActivatedToThisMachine = 13,
            Deactivated = 14,
            MonkeyBusiness = 15,
            InvalidStatus = 16,
            Revalidate = 17,
            ArctionServerPingFailed = 18,
            CustomerServerPingFailed = 19,
            InternetServerPingFailed = 20,
            AsyncOperStarted = 21,

            /// <summary>
            /// Int32.MaxValue sits far above the consecutive 0 to 21 range, so it cannot collide
            /// with values added after AsyncOperStarted.
            /// </summary>
            NotImplemented = Int32.MaxValue,
        }
        
        /// <summary>
        /// Values run from 0 for Original to 20 for PixelMapSmoothPaletted in declaration order;
        /// inserting or moving a member shifts the index of every later one.
        /// </summary>
        internal enum IntensityEffectShaderIndex
        {
            Original,
            TransparentFillNoContourLine,
            TransparentFillSolidContourLine,
            TransparentFillPalettedContourLine,
            NoFillNoContourLine,
            NoFillSolidContourLine,
            NoFillPalettedContourLine,
            NoFillNoContourLineADiv2,
            NoFillSolidContourLineADiv2,
            NoFillPalettedContourLineADiv2,
            SolidFillNoContourLine,
            SolidFillSolidContourLine,
            SolidFillPalettedContourLine,
            PalettedFillNoContourLine,
            PalettedFillSolidContourLine,
            PalettedFillPalettedContourLine,
            SmoothPalettedFillNoContourLine,
            SmoothPalettedFillSolidContourLine,
            SmoothPalettedFillPalettedContourLine,
            PixelMapPaletted,
            PixelMapSmoothPaletted
        }

        /// <summary>
        /// Values run from 0 for Basic to 24 for PSTexturePaletted3D in declaration order, in
        /// groups of three per fill kind with no, solid and paletted contour lines.
        /// </summary>
        internal enum BasicEffectShaderIndex
        {
            Basic,
            BasicContourTransparentFillNoContourLine,
            BasicContourTransparentFillSolidContourLine,
            BasicContourTransparentFillPalettedContourLine,
            BasicContourSourcePointColoringNoContourLine,
            BasicContourSourcePointColoringSolidContourLine,
            BasicContourSourcePointColoringPalettedContourLine,
            BasicContourSolidFillNoContourLine,
            BasicContourSolidFillSolidContourLine,
            BasicContourSolidFillPalettedContourLine,
            BasicContourPalettedFillNoContourLine,
            BasicContourPalettedFillSolidContourLine,
            BasicContourPalettedFillPalettedContourLine,
            BasicContourSmoothPalettedFillNoContourLine,
            BasicContourSmoothPalettedFillSolidContourLine,
            BasicContourSmoothPalettedFillPalettedContourLine,
            BasicContourBitmapFillNoContourLine,
            BasicContourBitmapFillSolidContourLine,
            BasicContourBitmapFillPalettedContourLine,
            BasicSolidColorParticles,
            BasicSourcePointColorParticles,
            BasicContourPalettedParticles,
            BasicContourSmoothPalettedParticles,
            PSTexturePaletted,
            PSTexturePaletted3D
        }

        /// <summary>
        /// The first six members take 0 to 5 in order; the later ones are assigned explicitly, so
        /// some names share a value and casting an int back yields only one of them.
        /// </summary>
        internal enum LineSeriesShaderIndex
        {
            LinearPalettedShaderYAxisNonReversed,
            LinearPalettedShaderYAxisReversed,
            LinearPalettedShaderYAxisNonReversedLog,
            LinearPalettedShaderYAxisReversedLog,
            StepPalettedShaderYAxisNonReversed,
            StepPalettedShaderYAxisReversed,
            StepPalettedShaderYAxisNonReversedLog = 4,
            StepPalettedShaderYAxisReversedLog = 5,
            // The names InitializeMultiColorPaletteShader (LightningChart.Funcs.Render) uses for the gradient-palette entry points:
            // the shader's LinearPaletted* entries interpolate the palette and have the Log variants (ShaderEffectMultiColorLine).
            LinearGradientShaderYAxisNonReversed = LinearPalettedShaderYAxisNonReversed,
            LinearGradientShaderYAxisReversed = LinearPalettedShaderYAxisReversed,
            /// <summary>
            /// The Log gradient names resolve to 2 and 3, the same numbers as the Log entries of
            /// the linear paletted shader.
            /// </summary>
            LogGradientShaderYAxisNonReversed = LinearPalettedShaderYAxisNonReversedLog,
            LogGradientShaderYAxisReversed = LinearPalettedShaderYAxisReversedLog,
        }
        /// <summary>
        /// Values run from 0 for VSBasicNmVcContourMap to 9 for VSBasicTexture3D in declaration
        /// order.
        /// </summary>
        internal enum BasicEffectVertexShaderIndex
        {
            VSBasicNmVcContourMap,
            VSBasicNmVcContourMap2,
            VSParticle,
            VSBasicNmVcContourMapValue,
            VSParticleValue,
            VSBasicContourMapValue,
            VSInstancing3DFor2D,
            VSInstancing3DFor2DTexture,
            VSTexture,
            VSBasicTexture3D
        }

        /// <summary>
        /// Gradient is 0 and Uniform is 1.
        /// </summary>
        internal enum PersistentIntensityDecoderShaderIndex { Gradient, Uniform }

        private sealed partial class fn
        {
            /// <summary>
            /// Places one end-point label of the X axis; the nearest visible major tick and its
            /// list index come from the caller, and doValuesOverlap decides collisions from two
            /// centers and two widths.
            /// </summary>
            internal void AddEndPointLabel(double endPointValue, ElvaRo.RenderingDefinitions.BatchTextDrawItem nearestVisibleMajorTick, int iNearestVisibleMajorTickIndex, Func<double, double, double, double, bool> doValuesOverlap, ref System.Collections.Generic.List<ElvaRo.RenderingDefinitions.BatchTextDrawItem> listBatchAxisLabels)
            {
                // ValueToCoordNonDPId gets the axis minimum, both range ends passed through
                // LogClamp, the scale factor, the graph width and the two pixel edges; the float X
                // is kept in fX and rounded into iX.
                this.fX = (float)this.axisX.ValueToCoordNonDPId(this.xAxisMin, this.axisX.LogClamp(this.xAxisMin), this.axisX.LogClamp(this.xAxisMax), endPointValue, this.dXFactor, this.iGraphWidth, this.fLeftEdge, this.fRightEdge);
                this.iX = MathRoutines.RoundToInt(this.fX);
                // When ticks and axis are not drawn or the X labels are hidden, no label is added,
                // but fX and iX are still updated.
                if (this.drawTicksAndAxis && this.axisX.m_bLabelsVisible)
                {
                    this.strValue = this.axisX.DoFormatLabelValue(endPointValue);
                    // A custom formatter result wins; only a null or empty result falls back to
                    // the end-point format string combined with the time format.
                    if (string.IsNullOrEmpty(this.strValue))
                    {
                        string formatString = this.axisX.GetAxisEndPointLabelFormat(endPointValue);
                        this.strValue = this.axisX.FormatAxisValue(endPointValue, this.strTimeFormat, formatString, true);
                    }
                    if (!string.IsNullOrEmpty(this.strValue))
                    {
                        // Width is scaled from the last measured label: with 5 chars at 40 px, a
                        // 3-char value gets 3 * 40 / 5 = 24 px. With no measured label the width
                        // is 0, which skips the label below.
                        if (0 < this.iLenOfLastLabelInChars)
                        {
                            this.iTextW = (int)((float)this.strValue.Length * (float)this.iLenOfLastLabelInPixels / (float)this.iLenOfLastLabelInChars);
                        }
                        else
                        {
                            this.iTextW = 0;
                        }
                        // The label is kept only when its width is positive and iX lies within the
                        // edges widened by 1 px on each side; edges 50 to 450 accept iX from 49 to
                        // 451.
                        if (0 < this.iTextW && this.fLeftEdge <= ((float)this.iX + 1f) && ((float)this.iX - 1f) <= this.fRightEdge)
                        {
                            this.labelLocation.X = (float)this.iX;
                            // Y is the rounded label baseline; the text is centered on iX
                            // horizontally, while its vertical alignment comes from the axis
                            // labels position.
                            this.labelLocation.Y = MathRoutines.RoundToInt(this.fLabelBaseY);
                            ElvaRo.RenderingDefinitions.BatchTextDrawItem batchTextDrawItem = new ElvaRo.RenderingDefinitions.BatchTextDrawItem(this.axisX.m_majorTickStyle, this.axisX.m_title, this.strValue, this.labelLocation, this.font, this.colorLabels, ElvaRo.RenderingDefinitions.Alignment.Center, (ElvaRo.RenderingDefinitions.Alignment)this.axisX.m_enumLabelsPos, this.axisX.m_dLabelsAngle, ref this.rectUnknownDim);
                            if (nearestVisibleMajorTick == null)
                            {
                                // With no nearest visible major tick there is nothing to collide
                                // with, so the label goes to the end of the list.
                                listBatchAxisLabels.Add(batchTextDrawItem);
                            }
                            else
                            {
                                // The tick's width is estimated with the same per-character ratio,
                                // so both widths are judged on equal terms.
                                int num = EstimateLabelWidth(nearestVisibleMajorTick.m_strText);
                                if (doValuesOverlap((double)this.iX, (double)this.iTextW, (double)nearestVisibleMajorTick.m_pnLocation.X, (double)num))
                                {
                                    if (this.axisX.m_bPreferEndPointLabelsOverNearbyMajorTick)
                                    {
                                        // Replacing keeps the list length and the tick's index;
                                        // when the axis prefers the tick instead, the end-point
                                        // label is dropped.
                                        listBatchAxisLabels[iNearestVisibleMajorTickIndex] = batchTextDrawItem;
                                    }
                                }
                                else
                                {
                                    // Inserting at index 0 moves every existing label, including
                                    // the tick at iNearestVisibleMajorTickIndex, one place later.
                                    listBatchAxisLabels.Insert(0, batchTextDrawItem);
                                }
                            }
                        }
                    }
                }
            }
            /// <summary>
            /// Uses the pixels-per-character ratio of the last measured label: 40 px over 5 chars
            /// gives 8 px per char, so a 4-char text is estimated at 32 px.
            /// </summary>
            internal int EstimateLabelWidth(string label)
            {
                return (int)((float)label.Length * (float)this.iLenOfLastLabelInPixels / (float)this.iLenOfLastLabelInChars);
            }
        }
    }
}
