/*
 * Declares helper types nested in the LightningChart control: event delegates, an interop
 * rectangle struct and several internal enums. It also defines DataBreakingOptions, a chart node
 * that holds a data gap switch and a gap value. Both DataBreakingOptions properties call
 * RefreshWithoutSizeChange only when their value changes. Value also keeps a cached flag saying
 * whether it is NaN; that flag is not serialized and is rebuilt after deserialization so that it
 * matches the loaded value.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Resources;
using ElvaRo;
using System.Diagnostics;

namespace ElvaRo.WinForms.Charting {
#pragma warning disable 1591
/// <summary>
/// Chart control.
/// </summary>
public sealed partial class LightningChart : System.Windows.Forms.UserControl, IChartNode {


    #region RENDERING_INFO
    /// <summary>
    /// Delegate for ChartError event.
    /// </summary>
    [Description("Delegate for ChartError event.")]
    public delegate void RenderingEngineChangedHandler(RendererDeviceType rendererDevice,
        ElvaRo.WinForms.Charting.RenderDeviceInfo info, LightningChart chart, DateTime timeStamp);

    #endregion

    #region DPI_CHANGE
    /// <summary>
    /// Delegate for DPI changed event.
    /// </summary>
    [Description("Delegate for DPI changed event.")]
    public delegate void DPIChangedHandler(LightningChart chart, float dpix, float dpiy, ref bool allowWindowResize);
    #endregion // dpi change

    /// <summary>
    /// The delegate to use for handlers that receive the Capture event.
    /// </summary>
    [Description("The delegate to use for handlers that receive the Capture event.")]
    public delegate void CaptureEventHandler(object sender, CaptureEventArgs e);

    /// <summary>
    /// The delegate to use for handlers that receive the MultiTouchDown event.
    /// </summary>
    [Description("The delegate to use for handlers that receive the MultiTouchDown event.")]
    public delegate void MultiTouchDownEventHandler(object sender, MultiTouchEventArgs e);

    /// <summary>
    /// The delegate to use for handlers that receive the MultiTouchMove event.
    /// </summary>
    [Description("The delegate to use for handlers that receive the MultiTouchMove event.")]
    public delegate void MultiTouchMoveEventHandler(object sender, MultiTouchEventArgs e);

    /// <summary>
    /// The delegate to use for handlers that receive the MultiTouchUp event.
    /// </summary>
    [Description("The delegate to use for handlers that receive the MultiTouchUp event.")]
    public delegate void MultiTouchUpEventHandler(object sender, MultiTouchEventArgs e);

    /// <summary>
    /// The delegate to use for handlers that receive the AfterRendering event.
    /// </summary>
    /// 
    [Description("The delegate to use for handlers that receive the AfterRendering event.")]
    public delegate void AfterRenderingEventHandler(object sender, AfterRenderingEventArgs e);

    /// <summary>
    /// The delegate to use for handlers that receive the BeforeRendering event.
    /// </summary>
    /// 
    [Description("The delegate to use for handlers that receive the BeforeRendering event.")]
    public delegate void BeforeRenderingEventHandler(object sender, BeforeRenderingEventArgs e);

    /// <summary>
    /// Sequential layout with Pack = 1 keeps the four ints in declaration order with no padding.
    /// This gives a 16-byte block ordered left, top, right, bottom, as the native Windows RECT
    /// expects, so reordering the fields would change that layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RECT {
        public int left, top, right, bottom;
    }

    #region TOTALCHARTCOUNTCHANGEDEVENT
    public delegate void TotalChartCountChangedEventHandler(object sender, TotalChartCountChangedEventArgs e);
    #endregion

    /// <summary>
    /// Members without explicit values are numbered from 0 in declaration order (Ok = 0,
    /// NoLicenseAvailable = 1, and so on), so inserting or reordering members changes their
    /// integers. NotImplemented is pinned to int.MaxValue and keeps its value regardless.
    /// </summary>
    public enum AlfErrorLevel {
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
		ArctionServerPingFailed,
		CustomerServerPingFailed,
		InternetServerPingFailed,
		AsyncOperStarted,		
		NotImplemented = 0x7fffffff
	};

    internal delegate void ChartActionHandler();
    private delegate void UIActionHandler();
    internal delegate ElvaRo.RenderingDefinitions.RectangleRD TextRectangleHandler(string text, FontTemplate font);

    /// <summary>
    /// Default is declared as 0, the same value as Idle, so default(ProcessState) and a zeroed
    /// field both read as Idle, and the two names compare equal.
    /// </summary>
    private enum ProcessState {
        Idle = 0,
        Busy = 1,
        Done = 2,
        Default = 0
    }

    private enum ResizeState {
        None = 0,
        Started = 1,
        Finished = 2
    }

    private enum SizeConstant {
        Large = 11,
        Small = 9
    }

    internal enum ChartCorner {
        TopLeft = 0,
        TopRight = 1,
        BottomLeft = 2,
        BottomRight = 3
    }

    internal enum RenderPhase {
        None = 0,
        Prepare = 1,
        Layout = 2,
        Background = 3,
        Series = 4,
        Overlay = 5,
        Present = 6
    }

    internal enum ChartMessageKind {
        Message00 = 0,
        Message01 = 1,
        Message02 = 2,
        Message03 = 3,
        Message04 = 4,
        Message05 = 5,
        Message06 = 6,
        Message07 = 7,
        Message08 = 8,
        Message09 = 9,
        Message10 = 10,
        Message11 = 11,
        Message12 = 12,
        Message13 = 13,
        Message14 = 14,
        Message15 = 15,
        Message16 = 16,
        Message17 = 17,
        Message18 = 18,
        Message19 = 19,
        Message20 = 20,
        Message21 = 21,
        Message22 = 22,
        Message23 = 23
    }

    internal enum NodeUpdateKind {
        Kind0 = 0,
        Kind1 = 1,
        Kind2 = 2,
        Kind3 = 3,
        Kind4 = 4,
        Kind5 = 5,
        Kind6 = 6,
        Kind7 = 7
    }

    internal enum ChartEventKind {
        Event00 = 0,
        Event01 = 1,
        Event02 = 2,
        Event03 = 3,
        Event04 = 4,
        Event05 = 5,
        Event06 = 6,
        Event07 = 7,
        Event08 = 8,
        Event09 = 9,
        Event10 = 10,
        Event11 = 11,
        Event12 = 12,
        Event13 = 13,
        Event14 = 14,
        Event15 = 15,
        Event16 = 16,
        Event17 = 17,
        Event18 = 18,
        Event19 = 19,
        Event20 = 20
    }

    internal enum SwitchState {
        Off = 0,
        On = 1
    }

    /// <summary>
    /// Slot4Alias and Slot5Alias share the values of Slot4 and Slot5, so comparisons cannot tell
    /// the two names of a pair apart, and a switch cannot list both names of a pair as separate
    /// cases.
    /// </summary>
    internal enum LayoutSlot {
        Slot0 = 0,
        Slot1 = 1,
        Slot2 = 2,
        Slot3 = 3,
        Slot4 = 4,
        Slot5 = 5,
        Slot4Alias = 4,
        Slot5Alias = 5
    }

	/// <summary>
	/// Callers that omit intervalsOffset pass -1 for it.
	/// </summary>
	internal delegate LineSeriesCoordinateSolveResult CoordinateMappings(float value, int direction, int intervalsOffset = -1);

    #region CHART_RENDERING_THREAD
    public delegate void ChartMessageHandler(ChartMessageInfo info);
    #endregion

}

	/// <summary>
	/// DataBreakingOptions class.
	/// </summary>
	[Description("Data gap settings.")]
	[Serializable]
	public class DataBreakingOptions : ChartNode {

		/// <summary>
		/// Gap detection starts disabled with a NaN value, and m_bNaNValue starts true to agree
		/// with that NaN default.
		/// </summary>
		internal bool m_bEnabled = false;
		internal double m_dValue = Double.NaN;
		/// <summary>
		/// Excluded from serialization because it is derived from m_dValue. OnDeserialized below
		/// recomputes it, because a formatter that creates the object without running constructors
		/// or field initializers would otherwise leave it false.
		/// </summary>
		[NonSerialized]
		internal bool m_bNaNValue = true;
		/// <summary>
		/// Data gap enabled state.
		/// </summary>
		[Description("Data gap enabled state.")]
		public bool Enabled
		{
			get { return m_bEnabled; }
			set
			{
				// The old value is compared before assigning, so setting the same value again does
				// not trigger a refresh.
				bool bChanged = m_bEnabled != value;
				m_bEnabled = value;
				if (bChanged) RefreshWithoutSizeChange();
			}
		}
		/// <summary>
		/// Data gap defining value.
		/// </summary>
		[Description("Data gap defining value.")]
		public double Value
		{
			get { return m_dValue; }
			set
			{
				// Because NaN != NaN is true, assigning NaN while the value is already NaN still
				// counts as a change and refreshes; any other repeated value does not.
				bool bChanged = m_dValue != value;
				m_dValue = value;
				// Updated before RefreshWithoutSizeChange is called, so the flag already matches
				// the new value when the refresh runs.
				m_bNaNValue = Double.IsNaN(m_dValue);
				if (bChanged) RefreshWithoutSizeChange();
			}
		}

		/// <summary>
		/// Runs after the object's fields are restored and rebuilds the non-serialized NaN flag
		/// from the loaded value.
		/// </summary>
		[System.Runtime.Serialization.OnDeserialized]
		protected void OnDeserialized(StreamingContext context) {
			m_bNaNValue = Double.IsNaN(m_dValue);
		}

		public DataBreakingOptions() { }
		/// <summary>
		/// Hands the owning node to the ChartNode base constructor.
		/// </summary>
		public DataBreakingOptions(ChartNode owner) : base(owner) { }
		public override string ToString() { return ""; }
	}

#pragma warning restore 1591

}
