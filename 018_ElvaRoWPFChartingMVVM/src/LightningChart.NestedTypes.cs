using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.RenderingDefinitions;
using System.Windows.Forms;
using System.ComponentModel;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;



namespace ElvaRo.WPF.ChartingMVVM
{
	/// <summary>
	/// Chart control.
	/// </summary>
	public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
	{
		/// <summary>
		/// Error codes from Alf.
		/// </summary>
		public enum AlfErrorLevel
		{
			/// <summary>
			/// No errors.
			/// </summary>
			Ok,
			/// <summary>
			/// No license available for this product on this computer. Contact Arction.
			/// </summary>
			NoLicenseAvailable,
			/// <summary>
			/// Debugger was detected. This cannot be used to debug this computer, if you want to use it you will have to activate up front and it might prevent you from activating after the debugger has closed.
			/// </summary>
			Debugger,
			/// <summary>
			/// Running in designer.
			/// </summary>
			Designer,
			/// <summary>
			/// License data counter validation failed, license needs to be updated.
			/// </summary>
			LicenseDataInvalid,
			/// <summary>
			/// License date could not be read or is missing. This means that it no longer works, you will need a new license.
			/// </summary>
			UpdateableTillMissing,
			/// <summary>
			/// License date could not be read or is missing. This means that it no longer works, you will need a new license.
			/// </summary>
			UpdateableTillInvalid,
			/// <summary>
			/// This product license looks too old for this machine, you will need a new license.
			/// </summary>
			AssemblyTooNew,
			/// <summary>
			/// Invalid license code.
			/// </summary>
			InvalidLicenseCode,
			/// <summary>
			/// Floating failed, the license code not valid for floating.
			/// </summary>
			FloatingFailed,
			/// <summary>
			/// Date has expired on license, you will need a new one.
			/// </summary>
			DateExpired,
			/// <summary>
			/// Evaluation period has expired.
			/// </summary>
			EvaluationExpired,
			/// <summary>
			/// Product missing activation/license, you have not activated on this machine.
			/// </summary>
			NotActivated,
			/// <summary>
			/// Product missing activation/license, another computer has been activated but not the current machine.
			/// </summary>
			NotActivatedToThisMachine,
			/// <summary>
			/// Product has been deactivated.
			/// </summary>
			Deactivated,
			/// <summary>
			/// Directly tampering with registry confirmed, consider it as no license.
			/// </summary>
			MonkeyBusiness,
			/// <summary>
			/// Can't establish any valid status
			/// </summary>
			InvalidStatus,
			/// <summary>
			/// Alf needs reactivating.
			/// </summary>
			Revalidate,
			/// <summary>
			/// Codes for failed server pings and for an asynchronous operation that has started.
			/// They carry no description of their own.
			/// </summary>
			ArctionServerPingFailed,
			CustomerServerPingFailed,
			InternetServerPingFailed,
			AsyncOperStarted,
			/// <summary>
			/// Pinned at int.MaxValue so it stays apart from the codes above, which take 0, 1, 2
			/// and so on in declaration order. Inserting or reordering a member above therefore
			/// changes the numeric value of every later code.
			/// </summary>
			NotImplemented = int.MaxValue
		}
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
		public delegate void ChartMessageHandler(ChartMessageInfo info);

		/// <summary>
		/// Native rectangle structure.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct RECT
		{
			/// <summary>
			/// Sequential layout with Pack = 1 gives four ints in a row, 16 bytes in native left,
			/// top, right, bottom order. Width is right minus left, so left 10 and right 110 give
			/// 100.
			/// </summary>
			public int left, top, right, bottom;
		};

		/// <summary>
		/// The delegate to use for handlers that receive the BeforeRendering event.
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

		public delegate void TotalChartCountChangedEventHandler(object sender, TotalChartCountChangedEventArgs e);

		internal delegate void ChartActionHandler();

		private delegate void DispatcherCallback();

		internal delegate RectangleRD TextMeasureHandler(string text, global::ElvaRo.RenderingDefinitions.SharedFont font);

		/// <summary>
		/// A startIndex of -1 is the default when the caller gives no starting point.
		/// </summary>
		internal delegate LineSeriesCoordinateSolveResult CoordinateSolveHandler(float coordinate, int seriesIndex, int startIndex = -1);

		private enum InitializationState
		{
			NotStarted = 0,
			Initializing = 1,
			Initialized = 2,
			/// <summary>
			/// Alias of NotStarted, so default(InitializationState) and a zeroed field both read as
			/// not started.
			/// </summary>
			Default = 0
		}

		private enum ResizeState
		{
			Idle = 0,
			Pending = 1,
			Active = 2
		}

		private enum ShowWindowCommand
		{
			/// <summary>
			/// These values are the Win32 ShowWindow command codes, so they must not be renumbered.
			/// </summary>
			ForceMinimize = 11,
			Restore = 9
		}

		internal enum Quadrant
		{
			/// <summary>
			/// Numbering starts at zero, so a quadrant can be used directly as an index into a
			/// four-element array.
			/// </summary>
			First = 0,
			Second = 1,
			Third = 2,
			Fourth = 3
		}

		internal enum LayerKind
		{
			Background = 0,
			Grid = 1,
			Series = 2,
			Markers = 3,
			Annotations = 4,
			Cursors = 5,
			Overlay = 6
		}

		internal enum RenderStep
		{
			/// <summary>
			/// Values run from 0 to 23 without gaps, so comparing two steps by number follows the
			/// order listed here.
			/// </summary>
			Begin = 0,
			ClearTarget = 1,
			DrawBackground = 2,
			DrawTitle = 3,
			DrawLegendBoxes = 4,
			DrawAxesX = 5,
			DrawAxesY = 6,
			DrawGrid = 7,
			DrawBands = 8,
			DrawConstantLines = 9,
			DrawSeries = 10,
			DrawMarkers = 11,
			DrawAnnotations = 12,
			DrawCursors = 13,
			DrawZoomRectangle = 14,
			DrawScrollBars = 15,
			DrawDataBreaks = 16,
			DrawStencil = 17,
			DrawOverlay = 18,
			Present = 19,
			CaptureImage = 20,
			NotifyAfterRendering = 21,
			Cleanup = 22,
			End = 23
		}

		internal enum MouseInteraction
		{
			None = 0,
			Pan = 1,
			Zoom = 2,
			ZoomOut = 3,
			RectangleZoom = 4,
			Rotate = 5,
			DragObject = 6,
			Scroll = 7
		}

		internal enum ChartObjectKind
		{
			None = 0,
			Chart = 1,
			Title = 2,
			AxisX = 3,
			AxisY = 4,
			AxisZ = 5,
			LegendBox = 6,
			Series = 7,
			Marker = 8,
			Annotation = 9,
			Band = 10,
			ConstantLine = 11,
			LineSeriesCursor = 12,
			ScrollBar = 13,
			ZoomPanel = 14,
			Grid = 15,
			Wall = 16,
			Light = 17,
			Camera = 18,
			DataBreak = 19,
			Other = 20
		}

		internal enum LabelOrientation
		{
			Horizontal = 0,
			Vertical = 1
		}

		internal enum SizeMode
		{
			Auto = 0,
			Fixed = 1,
			Stretch = 2,
			Fit = 3,
			Minimum = 4,
			Maximum = 5,
			/// <summary>
			/// Smallest and Largest share the values 4 and 5 with Minimum and Maximum, so they
			/// compare equal, and ToString may return either name.
			/// </summary>
			Smallest = 4,
			Largest = 5
		}
	}
}
