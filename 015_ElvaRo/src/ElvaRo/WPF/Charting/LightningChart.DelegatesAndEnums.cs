/*
 * Declares, as nested members of the partial LightningChart control, the delegate types for its
 * rendering, capture, message, DPI and chart-count events and for internal text measuring and
 * coordinate solving. It also declares enums for render request state, update level, hit testing,
 * render stages, view elements and layout. Everything here is a declaration; nothing runs.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.Charting
{
	/// <summary>
	/// Main drawing control.
	/// </summary>
	/// <version>V11.0</version>
	public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
	{
		internal delegate void RenderDelegateWaiting();

		private delegate void RenderDelegate();

		internal delegate RectangleRD MeasureTextHandler(string text, global::ElvaRo.RenderingDefinitions.SharedFont font);

		/// <summary>
		/// pointIndex is optional, so a call through this delegate may pass only coordinate and
		/// seriesIndex, and the target then receives -1.
		/// </summary>
		internal delegate LineSeriesCoordinateSolveResult CoordinateSolveHandler(float coordinate, int seriesIndex, int pointIndex = -1);

		/// <summary>
		/// EventHandler for WPF Rendering events.
		/// </summary>
		[Description("The delegate to use for handlers that receive the AfterRendering event.")]
		public delegate void AfterRenderingEventHandler(object sender, AfterRenderingEventArgs e);

		/// <summary>
		/// EventHandler for the BeforeRendering event.
		/// </summary>
		[Description("The delegate to use for handlers that receive the BeforeRendering event.")]
		public delegate void BeforeRenderingEventHandler(object sender, BeforeRenderingEventArgs e);

		/// <summary>
		/// EventHandler for the Capture event.
		/// </summary>
		[Description("The delegate to use for handlers that receive the Capture event.")]
		public delegate void CaptureEventHandler(object sender, CaptureEventArgs e);

		/// <summary>
		/// Delegate for chart messages.
		/// </summary>
		public delegate void ChartMessageHandler(ChartMessageInfo info);

		/// <summary>
		/// Delegate for ChartError event.
		/// </summary>
		[Description("Delegate for ChartError event.")]
		public delegate void RenderingEngineChangedHandler(RendererDeviceType rendererDevice, RenderDeviceInfo info, LightningChart chart, DateTime timeStamp);

		/// <summary>
		/// Delegate for DPI changed event.
		/// </summary>
		[Description("Delegate for DPI changed event.")]
		public delegate void DPIChangedHandler(LightningChart chart, float dpix, float dpiy, ref bool allowWindowResize);

		public delegate void TotalChartCountChangedEventHandler(object sender, TotalChartCountChangedEventArgs e);

		/// <summary>
		/// Members without explicit values count up from Ok = 0, so a member inserted before
		/// AsyncOperStarted shifts the numeric value of every member after it. NotImplemented is
		/// pinned to int.MaxValue and does not move.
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
			ArctionServerPingFailed,
			CustomerServerPingFailed,
			InternetServerPingFailed,
			AsyncOperStarted,

			NotImplemented = 2147483647
		}

		/// <summary>
		/// Native rectangle.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct RECT
		{
			/// <summary>
			/// Sequential layout with Pack = 1 keeps the four ints in declaration order with no
			/// padding, 16 bytes in all, so reordering these fields changes the memory layout.
			/// </summary>
			public int left;
			public int top;
			public int right;
			public int bottom;
		}

		/// <summary>
		/// Default is an alias of Idle. Both are 0, which is also the value of a zero-initialized
		/// field of this type.
		/// </summary>
		private enum RenderRequestState
		{
			Idle,
			Requested,
			InProgress,
			Default = Idle
		}

		private enum UpdateLevel
		{
			None,
			Partial,
			Full
		}

		/// <summary>
		/// The members carry explicit values, so casting Large to int gives 11 and Small gives 9,
		/// not 0 and 1.
		/// </summary>
		private enum DefaultPadding
		{
			Large = 11,
			Small = 9
		}

		internal enum EdgeSide
		{
			Left,
			Top,
			Right,
			Bottom
		}

		internal enum ViewPart
		{
			None,
			Graph,
			Axes,
			Legend,
			Title,
			Annotations,
			Cursors
		}

		internal enum MouseHitTarget
		{
			None,
			Series,
			SeriesPoint,
			Marker,
			Cursor,
			Band,
			ConstantLine,
			LineCollection,
			Annotation,
			AnnotationTarget,
			AnnotationResize,
			AnnotationRotate,
			LegendBox,
			AxisX,
			AxisY,
			AxisMajorTick,
			AxisMinorTick,
			ScaleBreak,
			ZoomBar,
			ScrollBar,
			Title,
			Graph,
			Margins,
			Background,
			Other
		}

		/// <summary>
		/// Members are numbered 0 through 9 in declaration order, so Begin compares lowest and End
		/// highest, and reordering them changes any ordered comparison made on these values.
		/// </summary>
		internal enum RenderStage
		{
			Begin,
			Background,
			Grid,
			Series,
			Axes,
			Legend,
			Annotations,
			Cursors,
			Overlay,
			End
		}

		internal enum ViewElement
		{
			None,
			Title,
			Legend,
			AxisX,
			AxisY,
			AxisZ,
			Series,
			Marker,
			Annotation,
			Band,
			ConstantLine,
			LineCollection,
			Cursor,
			Panel,
			ZoomBar,
			ScrollBar,
			Grid,
			Background,
			Margin,
			Palette,
			Other
		}

		internal enum LayoutDirection
		{
			Horizontal,
			Vertical
		}

		/// <summary>
		/// Near equals Bottom (4) and Far equals Middle (5). A switch therefore cannot list both
		/// names of a pair, and ToString may report either name for those values.
		/// </summary>
		internal enum ItemAlignment
		{
			Left,
			Center,
			Right,
			Top,
			Bottom,
			Middle,
			Near = 4,
			Far = 5
		}
	}
}
