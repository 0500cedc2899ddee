/*
 * Declares the delegate types for the chart's rendering, capture, DPI, engine-change, message and
 * chart-count callbacks, plus two nested helper types. These are a status enum and a packed
 * four-integer rectangle struct. Nothing here holds state or runs logic; the types only fix
 * signatures and layouts for other parts of the class.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;

namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// The delegate to use for handlers that receive the AfterRendering event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the AfterRendering event.")]
        public delegate void AfterRenderingEventHandler(object sender, AfterRenderingEventArgs e);
        /// <summary>
        /// The delegate to use for handlers that receive the BeforeRendering event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the BeforeRendering event.")]
        public delegate void BeforeRenderingEventHandler(object sender, BeforeRenderingEventArgs e);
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

        /// <summary>
        /// Unlike the other public delegates, this one takes no sender, so a handler gets only the
        /// info object.
        /// </summary>
        public delegate void ChartMessageHandler(ChartMessageInfo info);

        #region Implementation Helpers
        /// <summary>
        /// Members without an explicit value number upward from 0, so Ok is 0 and each later entry
        /// is one more than the one before it.
        /// </summary>
        public enum AlfErrorLevel
        {
            Ok,
            NoLicenseAvailable,
            Debugger,
            Designer,
            LicenseDataInvalid,
            UpdateableTillMissing,
            UpdateableTillInvalid,
            AssemblyTooNew,
            InvalidLicenseCode,
            FloatingFailed,
            DateExpired,
            EvaluationExpired,
            NotActivated,
            NotActivatedToThisMachine,
            Deactivated,
            MonkeyBusiness,
            InvalidStatus,
            Revalidate,

            /// <summary>
            /// These entries continue that count after Revalidate; inserting a member above them
            /// shifts all their numeric values.
            /// </summary>
            ArctionServerPingFailed,
            CustomerServerPingFailed,
            InternetServerPingFailed,
            AsyncOperStarted,

            /// <summary>
            /// Pinning this to int.MaxValue keeps it apart from the counted values however many
            /// members are added above it.
            /// </summary>
            NotImplemented = int.MaxValue
        }

        public delegate void TotalChartCountChangedEventHandler(
            object sender, TotalChartCountChangedEventArgs e);
        #endregion

        internal delegate void ParameterlessHandler();

        /// <summary>
        /// Sequential layout with Pack = 1 keeps the fields in declared order with no padding: four
        /// 32-bit ints, 16 bytes in all.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }
    }
}
