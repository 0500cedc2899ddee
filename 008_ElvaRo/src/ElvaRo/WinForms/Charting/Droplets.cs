using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WPF.BindableCharting;
using Alignment = ElvaRo.RenderingDefinitions.Alignment;
using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
using PointInt = ElvaRo.RenderingDefinitions.PointInt;

// ReSharper disable CheckNamespace

internal class DelegateCall
{
	/// <summary>
	/// Pairs a delegate with the argument array it is to be invoked with.
	/// </summary>
	internal Delegate Method;

	internal object[] Arguments;

	internal DelegateCall(Delegate method, object[] arguments)
	{
		Method = method;
		// Keeps the caller's array reference, so later changes to that array are visible here.
		Arguments = arguments;
	}
}
internal class LabelRectangle
{
	internal string Text;

	[NonSerialized]
	internal RectangleRD Bounds;

	internal bool Flag;

	/// <summary>
	/// Flag defaults to false when omitted.
	/// </summary>
	internal LabelRectangle(string text, RectangleRD bounds, bool flag = false)
	{
		Text = text;
		Bounds = bounds;
		Flag = flag;
	}
}
namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Bitmap anti-aliasing options.
	/// </summary>
	[Description("Bitmap anti-aliasing options.")]
	public class BitmapAntialiasOptions
	{
		/// <summary>
		/// Use 1 to get high blur effect
		/// </summary>
		[Description("Use 1 to get high blur effect")]
		public int ActualPixelWeight = 1;

		/// <summary>
		/// Use ResolutionDivider to divide the output bitmap size.
		/// </summary>
		[Description("Use ResolutionDivider to divide the output bitmap size.")]
		public int ResolutionDivider = 1;

		/// <summary>
		/// Use BlurRadius >= 1. With 1, blur takes current pixel and one pixel from all directions.
		/// </summary>
		[Description("Use BlurRadius >= 1. With 1, blur takes current pixel and one pixel from all directions.")]
		public int BlurRadius = 1;
		public override string ToString()
		{
			const string strLog = "Functionality of this method might have been altered by protection obfuscation.";
			return strLog;
		}
	}
	/// <summary>
	/// Graph segment info. Needed when showing multiple Y-axes stacked.
	/// </summary>
	[Serializable()]
	[Description("Graph segment info. Needed when showing multiple Y-axes stacked.")]
	public class GraphSegmentInfo
	{
		/// <summary>
		/// Graph height.
		/// </summary>
		[Description("Graph height.")]
		public float GraphHeight;
		/// <summary>
		/// Segment count.
		/// </summary>
		[Description("Segment count.")]
		public int SegmentCount;
		/// <summary>
		/// First segment top.
		/// </summary>
		[Description("First segment top.")]
		public float FirstSegmentTop;
		/// <summary>
		/// Segment top coordinates.
		/// </summary>
		[Description("Segment top coordinates.")]
		public float[] SegmentTops;
		/// <summary>
		/// Segment bottom coordinates.
		/// </summary>
		[Description("Segment bottom coordinates.")]
		public float[] SegmentBottoms;
		public override string ToString()
		{
			const string strLog = "Functionality of this method might have been altered by protection obfuscation.";
			return strLog;
		}
	}
}
/// <summary>
/// Items is null until assigned.
/// </summary>
internal class ValueSpan<T>
{
	internal float Start;

	internal float End;

	internal T[] Items;
}
namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Line series coordinate solver result.
	/// </summary>
	[Description("Line series coordinate solver result.")]
	public struct LineSeriesCoordinateSolveResult
	{
		/// <summary>
		/// Top Y-coordinate at cursor position.
		/// </summary>
		[Description("Top Y-coordinate at cursor position.")]
		public float CoordTop;
		/// <summary>
		/// Bottom Y-coordinate at cursor position.
		/// </summary>
		[Description("Bottom Y-coordinate at cursor position.")]
		public float CoordBottom;
		/// <summary>
		/// Nearest X-coordinate.
		/// </summary>
		[Description("Nearest X-coordinate.")]
		public float NearestX;
		/// <summary>
		/// Minimum data point index.
		/// </summary>
		[Description("Minimum data point index.")]
		public int MinIndex;
		/// <summary>
		/// Data point count for column.
		/// </summary>
		[Description("Data point count for column.")]
		public int PointCount;
		/// <summary>
		/// Solve status. Use result coordinates only if SolveStatus is OK.
		/// </summary>
		[Description("Solve status. Use result coordinates only if SolveStatus is OK.")]
		public LineSeriesSolveStatus SolveStatus;
		public override string ToString()
		{
			const string strLog = "Functionality of this method might have been altered by protection obfuscation.";
			return strLog;
		}
	}
	/// <summary>
	/// DigitalLineSeries coordinate solver result.
	/// </summary>
	[Description("DigitalLineSeries coordinate solver result.")]
	public struct DigitalLineSeriesCoordinateSolveResult
	{
		/// <summary>
		/// Top Y-coordinate at cursor position.
		/// </summary>
		[Description("Top Y-coordinate at cursor position.")]
		public float CoordTop;
		/// <summary>
		/// Bottom Y-coordinate at cursor position.
		/// </summary>
		[Description("Bottom Y-coordinate at cursor position.")]
		public float CoordBottom;
		/// <summary>
		/// Nearest X-coordinate.
		/// </summary>
		[Description("Nearest X-coordinate.")]
		public float NearestX;
		/// <summary>
		/// Minimum data point index.
		/// </summary>
		[Description("Minimum data point index.")]
		public long MinIndex;
		/// <summary>
		/// Data point count for column.
		/// </summary>
		[Description("Data point count for column.")]
		public long PointCount;
		/// <summary>
		/// Solve status. Use result coordinates only if SolveStatus is OK.
		/// </summary>
		[Description("Solve status. Use result coordinates only if SolveStatus is OK.")]
		public LineSeriesSolveStatus SolveStatus;
		public override string ToString()
		{
			const string strLog = "Functionality of this method might have been altered by protection obfuscation.";
			return strLog;
		}
	}
	/// <summary>
	/// LineSeries value solve result.
	/// </summary>
	[Description("LineSeries value solve result.")]
	public struct LineSeriesValueSolveResult
	{
		/// <summary>
		/// Nearest X value of the searched X value.
		/// </summary>
		[Description("Nearest X value of the searched X value.")]
		public double NearestX;
		/// <summary>
		/// Nearest data point index of the searched X value. Note that e.g. in real-time examples this is only valid when there is no data added to series.
		/// </summary>
		[Description("Nearest data point index of the searched X value. Note that e.g. in real-time examples this is only valid when there is no data added to series.")]
		public int NearestDataPointIndex;
		/// <summary>
		/// Min Y value on the searched X value.
		/// </summary>
		[Description("Min Y value on the searched X value.")]
		public double YMin;
		/// <summary>
		/// Max Y value on the searched X value.
		/// </summary>
		[Description("Max Y value on the searched X value.")]
		public double YMax;
		/// <summary>
		/// Solve status. Use result values only if SolveStatus is OK.
		/// </summary>
		[Description("Solve status. Use result values only if SolveStatus is OK.")]
		public LineSeriesSolveStatus SolveStatus;
		public override string ToString()
		{
			const string strLog = "Functionality of this method might have been altered by protection obfuscation.";
			return strLog;
		}
	}
	/// <summary>
	/// DigitalLineSeries value solve result.
	/// </summary>
	[Description("DigitalLineSeries value solve result.")]
	public struct DigitalLineSeriesValueSolveResult
	{
		/// <summary>
		/// Nearest X value of the searched X value.
		/// </summary>
		[Description("Nearest X value of the searched X value.")]
		public double NearestX;
		/// <summary>
		/// Nearest data point index of the searched X value. Note that e.g. in real-time examples this is only valid when there is no data added to series.
		/// </summary>
		[Description("Nearest data point index of the searched X value. Note that e.g. in real-time examples this is only valid when there is no data added to series.")]
		public long NearestDataPointIndex;
		/// <summary>
		/// Min Y value on the searched X value.
		/// </summary>
		[Description("Min Y value on the searched X value.")]
		public double YMin;
		/// <summary>
		/// Max Y value on the searched X value.
		/// </summary>
		[Description("Max Y value on the searched X value.")]
		public double YMax;
		/// <summary>
		/// Solve status. Use result values only if SolveStatus is OK.
		/// </summary>
		[Description("Solve status. Use result values only if SolveStatus is OK.")]
		public LineSeriesSolveStatus SolveStatus;
		public override string ToString()
		{
			const string strLog = "Functionality of this method might have been altered by protection obfuscation.";
			return strLog;
		}
	}
}
/// <summary>
/// The list fields start empty rather than null. FirstIndex and LastIndex default to 0.
/// </summary>
internal class BarGroup
{
	internal double Position;

	internal List<BarSeriesValue> Values = new List<BarSeriesValue>();

	internal int FirstIndex;

	internal int LastIndex;

	internal List<int> SeriesIndices = new List<int>();

	internal List<ElvaRo.WinForms.Charting.SeriesXY.BarSeries> Series = new List<ElvaRo.WinForms.Charting.SeriesXY.BarSeries>();

	internal double Width;
}
internal class BarGroup3D
{
	internal double Position;

	internal double Width;

	internal double Depth;

	internal List<BarSeriesValue3D> Values = new List<BarSeriesValue3D>();
}
namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Line series statistics.
	/// </summary>
	[Serializable()]
	[Description("Line series statistics.")]
	public struct LineSeriesStat
	{
		/// <summary>
		/// Minimum X value.
		/// </summary>
		[Description("Minimum X value.")]
		public double XMin;
		/// <summary>
		/// Maximum X value.
		/// </summary>
		[Description("Maximum X value.")]
		public double XMax;
		/// <summary>
		/// Minimum visible X value.
		/// </summary>
		[Description("Minimum visible X value.")]
		public double VisibleXMin;
		/// <summary>
		/// Maximum visible X value.
		/// </summary>
		[Description("Maximum visible X value.")]
		public double VisibleXMax;
		/// <summary>
		/// Minimum visible Y value.
		/// </summary>
		[Description("Minimum visible Y value.")]
		public double VisibleYMin;
		/// <summary>
		/// Maximum visible Y value.
		/// </summary>
		[Description("Maximum visible Y value.")]
		public double VisibleYMax;
		/// <summary>
		/// Point count.
		/// </summary>
		[Description("Point count.")]
		public int PointCount;
		/// <summary>
		/// Visible point count.
		/// </summary>
		[Description("Visible point count.")]
		public int VisiblePointCount;
		/// <summary>
		/// Is structure data valid or not.
		/// </summary>
		[Description("Is structure data valid or not.")]
		public bool StatDataValid;
		public override string ToString()
		{
			const string strLog = "Functionality of this method might have been altered by protection obfuscation.";
			return strLog;
		}
		/// <summary>
		/// Minimums start at Double.MaxValue and maximums at Double.MinValue, the most negative
		/// double, so the first value compared replaces both. For example, feeding X = 5 after a
		/// reset gives XMin = XMax = 5. StatDataValid stays false until the struct is refilled.
		/// </summary>
		public void Reset()
		{
			PointCount = 0;
			StatDataValid = false;
			VisiblePointCount = 0;
			VisibleXMax = Double.MinValue;
			VisibleXMin = Double.MaxValue;
			VisibleYMax = Double.MinValue;
			VisibleYMin = Double.MaxValue;
			XMax = Double.MinValue;
			XMin = Double.MaxValue;
		}
	}
}
internal class AlignedPoint
{
	internal Alignment AlignmentX;

	internal Alignment AlignmentY;

	[NonSerialized]
	internal PointFloat Location;
}
namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	///  Render device info structure.
	/// </summary>
	[Description("Render device info structure.")]
	public struct RenderDeviceInfo
	{
		/// <summary>
		/// Is the device created. If false, the other fields of this structure are not valid.
		/// </summary>
		[Description("Is the device created. If false, the other fields of this structure are not valid.")]
		public bool Created;

		/// <summary>
		/// Anti Alias Level.
		/// </summary>
		[Description("Anti Alias Level.")]
		public Lazy<uint> MaxAntiAliasLevel;

		[Description("True if optimal pure device mode is supported.")]
		public bool PureDevice;

		[Description("True if your graphics adapter supports fast vertex format.")]
		public bool FastVertexFormat;

		[Description("True if your graphics adapter supports vertex processing in hardware (GPU).")]
		public bool HardwareVertexProcessing;

		[Description("True if anti-aliasing is supported.")]
		public bool AntiAliasingSupported;

		[Description("True if shader model 3 is supported.")]
		public bool ShaderModel3;

		[Description("True 32-bit index buffers are supported.")]
		public bool IndexBuffers32Bit;

		[Description("Maximum index buffer size.")]
		public int IndexBufferMaxSize;

		[Description("Adapter Description.")]
		public string Description;

		[Description("GPU chip manufacturer ID.")]
		public int VendorID;

		[Description("Limited support for textures which size is not power of two.")]
		public bool TexturesSizesNonPowerOf2;

        [Description("Maximum texture width.")]
		public int TextureMaxWidth;

        [Description("Maximum texture height.")]
		public int TextureMaxHeight;

		[Category("Chart")]
		[Description("DX Feature level of the current device.")]
		public DXFeatureLevel RenderDeviceFeatureLevel;

		[Category("Chart")]
		[Description("Current renderer device type.")]
		public RendererDeviceType RendererDeviceType;

		[Category("Chart")]
		[Description("Name of the renderer device type.")]
		public string EngineName;

		[Category("Chart")]
		[Description("Short name of the renderer device type.")]
		public string EngineNameShort;

		[Description("True if D2D v.1.1 is supported.")]
		public bool D2Dv11Supported;

		[Description("True if D3DImage was used in drawing of the last frame.")]
		public bool D3DImageUsed;

		[Description("True if software is DPI aware.")]
		public bool DpiAware;

		[Description("DPI Factor in X direction.")]
		public float DpiXFactor;

		[Description("DPI Factor in Y direction.")]
		public float DpiYFactor;

		[Description("DPI in X direction.")]
		public int DpiX;

		[Description("DPI in Y direction.")]
		public int DpiY;

		[Description("Memory in the graphics card (if information is available).")]
		public long Memory;
		public string AllGPUs;
		public string ActiveObjects;
		/// <summary>
		/// The full report is built only when Created is true. Otherwise only the DPI details are
		/// emitted, because the other fields are not valid then.
		/// </summary>
		public override string ToString()
		{
			if (Created)
			{
				string text = $"{gtbbp.ljpln(31944)}{Description}{gtbbp.ljpln(31781)}";
				text = $"{text}{gtbbp.ljpln(31750)}{EngineName}";
				text = $"{text}{gtbbp.ljpln(32541)}{RenderDeviceFeatureLevel.ToString()}";
				// A default struct holds no Lazy, so the null check is needed. Reading Value runs
				// the Lazy's factory on first use.
				if (MaxAntiAliasLevel != null)
				{
					text = $"{text}{gtbbp.ljpln(32626)}{MaxAntiAliasLevel.Value.ToString()}";
				}
				text = $"{text}{gtbbp.ljpln(32618)}{VendorID.ToString(gtbbp.ljpln(32601))}";
				if (Created)
				{
					text += gtbbp.ljpln(32584);
				}
				if (PureDevice)
				{
					text += gtbbp.ljpln(32420);
				}
				else
				{
					text += gtbbp.ljpln(32410);
				}
				if (FastVertexFormat)
				{
					text += gtbbp.ljpln(32395);
				}
				else
				{
					text += gtbbp.ljpln(32453);
				}
				if (HardwareVertexProcessing)
				{
					text += gtbbp.ljpln(32317);
				}
				else
				{
					text += gtbbp.ljpln(32258);
				}
				if (AntiAliasingSupported)
				{
					text += gtbbp.ljpln(32354);
				}
				else
				{
					text += gtbbp.ljpln(32342);
				}
				if (ShaderModel3)
				{
					text += gtbbp.ljpln(32325);
				}
				else
				{
					text += gtbbp.ljpln(446);
				}
				if (IndexBuffers32Bit)
				{
					text += gtbbp.ljpln(402);
				}
				else
				{
					text += gtbbp.ljpln(389);
				}
				text = $"{text}{gtbbp.ljpln(508)}{((D2Dv11Supported) ? gtbbp.ljpln(469) : gtbbp.ljpln(470))}";
				if (TexturesSizesNonPowerOf2)
				{
					text += gtbbp.ljpln(473);
				}
				else
				{
					text += gtbbp.ljpln(317);
				}
				text = $"{text}{gtbbp.ljpln(262)}{((D3DImageUsed) ? gtbbp.ljpln(469) : gtbbp.ljpln(470))}";
				text = $"{text}{gtbbp.ljpln(354)}{TextureMaxWidth.ToString()}{gtbbp.ljpln(32601)}{TextureMaxHeight.ToString()}";
				// DPI factors are scaled by 100 before formatting, so 1.25 becomes 125.
				text = $"{text}{gtbbp.ljpln(344)}{DpiAware.ToString()}{gtbbp.ljpln(178)}{DpiX.ToString()}{gtbbp.ljpln(171)}{(DpiXFactor * 100f).ToString(gtbbp.ljpln(174))}{gtbbp.ljpln(173)}{DpiY.ToString()}{gtbbp.ljpln(171)}{(DpiYFactor * 100f).ToString(gtbbp.ljpln(174))}{gtbbp.ljpln(148)}";
				// Memory is printed only when positive. Integer division by 1024 twice gives whole
				// mebibytes, so 4294967296 prints 4096 and 1500000 prints 1.
				if (0L < Memory)
				{
					text = $"{text}{gtbbp.ljpln(152)}{(Memory / 1024 / 1024).ToString(System.Globalization.CultureInfo.InvariantCulture)}{gtbbp.ljpln(247)}";
				}
				// A null AllGPUs or ActiveObjects string interpolates as empty text.
				text = $"{text}{gtbbp.ljpln(251)}{AllGPUs}";
				text = $"{text}{gtbbp.ljpln(237)}{ActiveObjects}";
				return text;
			}
			string text2 = gtbbp.ljpln(202);
			text2 += gtbbp.ljpln(1213);
			return text2 + gtbbp.ljpln(344) + DpiAware.ToString() + gtbbp.ljpln(178) + DpiX.ToString() + gtbbp.ljpln(171) + (DpiXFactor * 100f).ToString(gtbbp.ljpln(174)) + gtbbp.ljpln(173) + DpiY.ToString() + gtbbp.ljpln(171) + (DpiYFactor * 100f).ToString(gtbbp.ljpln(174)) + gtbbp.ljpln(148);
		}
	}
	/// <summary>
	/// Rendering settings.
	/// </summary>
	[Description("Rendering settings.")]
	public class RenderingSettings
	{
		/// <summary>
		/// Null unless assigned. DeviceType and HeadlessMode take their type defaults.
		/// </summary>
		public LightningChart.ChartMessageHandler ChartMessageDelegate;
		public RendererDeviceType DeviceType;
		public bool HeadlessMode;
		/// <summary>
		///  Anti-aliasing level.
		/// </summary>
		[Description("Anti-aliasing level.")]
		public uint AntiAliasLevel = 4u;
		/// <summary>
		/// Wait for next refresh, V-Sync.
		/// </summary>
		[Description("Wait for next refresh, V-Sync.")]
		public bool WaitforVSync = true;
		public bool D2DEnabled = true;
	}
	[Serializable]
	public struct RectangleXY
	{
		public int X;
		public int Y;
		public int Width;
		public int Height;
		/// <summary>
		/// Empty only when all four values are zero. A zero-size rectangle at (3, 4) is not empty.
		/// </summary>
		public bool IsEmpty => Width == 0 && Height == 0 && X == 0 && Y == 0;
		public RectangleXY(int x, int y, int width, int height)
		{
			X = x;
			Y = y;
			Width = width;
			Height = height;
		}
	}
	public struct RectangleXYF
	{
		public float X;
		public float Y;
		public float Width;
		public float Height;
		/// <summary>
		/// Same rule as RectangleXY. -0f compares equal to 0f, while any NaN field makes the
		/// rectangle non-empty.
		/// </summary>
		public bool IsEmpty => Width == 0f && Height == 0f && X == 0f && Y == 0f;
		public RectangleXYF(float x, float y, float width, float height)
		{
			X = x;
			Y = y;
			Width = width;
			Height = height;
		}
	}
}
/// <summary>
/// Title starts empty and Items starts as an empty list, so neither is null by default.
/// </summary>
internal class LegendItemGroup
{
	internal gtaxf Kind = gtaxf.yhsbp;

	internal string Title = String.Empty;

	internal List<ILegendBoxItem> Items = new List<ILegendBoxItem>();
}
internal class LegendBoxLayout
{
	public int MarginLeft;
	public int MarginTop;
	public int MarginRight;
	public int MarginBottom;
	public int ItemSpacing;
	public int RowHeight;
	public int ColumnSpacing;
	public int TitleSpacing;
	public int TextHeight;
	public ElvaRo.WinForms.Charting.PointInt TitleOffset;
	public ElvaRo.WinForms.Charting.PointInt ItemOffset;
	public ElvaRo.WinForms.Charting.PointInt ShadowOffset;
	public int ContentWidth;
	public int ContentHeight;

	private LegendBoxLayout()
	{
	}
	/// <summary>
	/// A null source leaves every field at its default of zero. The PointInt offsets are value
	/// copies.
	/// </summary>
	internal LegendBoxLayout(LegendBoxLayout source)
	{
		if (source == null)
		{
			return;
		}
		MarginLeft = source.MarginLeft;
		MarginTop = source.MarginTop;
		MarginRight = source.MarginRight;
		MarginBottom = source.MarginBottom;
		ItemSpacing = source.ItemSpacing;
		RowHeight = source.RowHeight;
		ColumnSpacing = source.ColumnSpacing;
		TitleSpacing = source.TitleSpacing;
		TextHeight = source.TextHeight;
		TitleOffset = source.TitleOffset;
		ItemOffset = source.ItemOffset;
		ShadowOffset = source.ShadowOffset;
		ContentWidth = source.ContentWidth;
		ContentHeight = source.ContentHeight;
	}

	/// <summary>
	/// legendBox must be non-null. measureText is invoked only when textHeight is negative, and
	/// zero or more is used as given.
	/// </summary>
	public LegendBoxLayout(ElvaRo.WinForms.Charting.Views.LegendBoxBase legendBox, int margin, ElvaRo.WinForms.Charting.LightningChart.dgjsu measureText, int textHeight)
	{
		if (textHeight < 0)
		{
			TextHeight = MeasureTextHeight(legendBox.nvjip, measureText);
		}
		else
		{
			TextHeight = textHeight;
		}
		// Each row adds the margin above and below the text. For example, text 14 and margin 3
		// give a RowHeight of 20.
		RowHeight = TextHeight + margin * 2;
		if (legendBox.m_bShowCheckboxes)
		{
			// With checkboxes shown, the row grows to natnj plus the same two margins when that is
			// larger. For example, natnj 18 and margin 3 give 24, which replaces 20.
			RowHeight = Math.Max(RowHeight, legendBox.nvjij + margin * 2);
		}
		ContentWidth = legendBox.natms;
		ContentHeight = legendBox.natmt;
	}
	/// <summary>
	/// The int cast truncates a fractional measured height, so 14.8 becomes 14.
	/// </summary>
	internal static int MeasureTextHeight(SharedFont font, ElvaRo.WinForms.Charting.LightningChart.dgjsu measureText)
	{
		return (int)measureText(gtbbp.ljpln(31776), font).Height;
	}
}
internal struct LegendBoxState
{
	internal bool HasState;

	internal bool HasOffset;

	internal LegendBoxLayout Layout;

	internal int Width;

	internal int Height;

	internal int OffsetX;

	internal int OffsetY;

	internal int ColumnCount;

	internal int RowCount;

	/// <summary>
	/// A struct constructor must assign every field before it returns, so all fields get defaults
	/// before the null check can exit early.
	/// </summary>
	internal LegendBoxState(ElvaRo.WinForms.Charting.Views.LegendBoxBase legendBox)
	{
		HasState = false;
		HasOffset = false;
		Layout = null;
		Width = 0;
		Height = 0;
		OffsetX = 0;
		OffsetY = 0;
		ColumnCount = 0;
		RowCount = 0;
		// A null legend box leaves HasState false, and Restore then does nothing with this
		// snapshot.
		if (legendBox == null)
		{
			return;
		}
		HasState = true;
		HasOffset = legendBox.m_offset != null;
		// Copies the layout rather than keeping the reference, so later changes to the legend
		// box's layout do not alter the snapshot.
		Layout = ((legendBox.natnk != null) ? new LegendBoxLayout(legendBox.natnk) : null);
		Width = legendBox.nvjia;
		Height = legendBox.nvjhz;
		// Offsets are read only when m_offset exists. Otherwise they stay 0 and HasOffset tells
		// the two cases apart.
		OffsetX = (HasOffset ? legendBox.m_offset.m_iX : 0);
		OffsetY = (HasOffset ? legendBox.m_offset.m_iY : 0);
		ColumnCount = legendBox.natnb;
		RowCount = legendBox.natnc;
	}

	internal void Restore(ElvaRo.WinForms.Charting.Views.LegendBoxBase legendBox)
	{
		if (!HasState || legendBox == null)
		{
			return;
		}
		// Copies again on restore, so the snapshot stays intact and can be restored more than
		// once.
		legendBox.natnk = Layout == null ? null : new LegendBoxLayout(Layout);
		legendBox.nvjia = Width;
		legendBox.nvjhz = Height;
		legendBox.natnb = ColumnCount;
		legendBox.natnc = RowCount;
		// The offset is written only when one was saved and the target still has one. This never
		// creates or clears m_offset, and an offset on the target is left untouched if none was
		// saved.
		if (HasOffset && legendBox.m_offset != null)
		{
			legendBox.m_offset.m_iX = OffsetX;
			legendBox.m_offset.m_iY = OffsetY;
		}
	}
}
namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// RendererEngine initializing result.
	/// </summary>
	public struct EngineInitResult
	{
		/// <summary>
		/// Type of the created ChartRenderer. This is the type which was selected in the beginning of initialization. It is not changed even if fallback initialization drops down to some inferior active Direct2D mode.
		/// </summary>
		public readonly RendererDeviceType DeviceType;
		/// <summary>
		/// True if engine initialized succesfully. False if was not possible to create neither high-performance DX11 or interop-based DX9 rendering context.
		/// </summary>
		public readonly bool Success;
		/// <summary>
		/// In case the optimal mode could not be created, stores related exceptions.
		/// </summary>
		public readonly List<Exception> Exceptions;
		/// <summary>
		/// In the fallback cases, stores informative warning messages.
		/// </summary>
		public readonly List<EngineWarning> Warnings;
		/// <summary>
		/// Date Time when this structure was created.
		/// </summary>
		public readonly DateTime DateTime;
		/// <summary>
		/// Success is false and both lists are null. ToString handles the null lists.
		/// </summary>
		internal EngineInitResult(RendererDeviceType deviceType)
		{
			DeviceType = deviceType;
			Success = false;
			Exceptions = null;
			Warnings = null;
			// DateTime.Now gives local time, not UTC.
			DateTime = DateTime.Now;
		}
		internal EngineInitResult(RendererDeviceType deviceType, bool success, List<Exception> exceptions, List<EngineWarning> warnings)
		{
			DeviceType = deviceType;
			Success = success;
			Exceptions = exceptions;
			Warnings = warnings;
			DateTime = DateTime.Now;
		}
		public override string ToString()
		{
			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
			stringBuilder.Append(gtbbp.ljpln(31787));
			stringBuilder.AppendFormat(gtbbp.ljpln(31870), DateTime.ToString());
			stringBuilder.AppendFormat(gtbbp.ljpln(31855), DeviceType.ToString());
			stringBuilder.AppendFormat(gtbbp.ljpln(31810), Success.ToString());
			// A null list and an empty list both produce the same fallback text. The same applies
			// to Exceptions below.
			if (Warnings != null && Warnings.Count > 0)
			{
				foreach (EngineWarning engineWarning in Warnings)
				{
					stringBuilder.AppendFormat(gtbbp.ljpln(31821), engineWarning.TimeStamp.ToString(), engineWarning.MessageType.ToString(), engineWarning.Details, engineWarning.Description);
				}
			}
			else
			{
				stringBuilder.Append(gtbbp.ljpln(32766));
			}
			if (Exceptions != null && Exceptions.Count > 0)
			{
				foreach (Exception exception in Exceptions)
				{
					stringBuilder.AppendFormat(gtbbp.ljpln(32751), exception.Source, exception.Message.ToString(), exception.StackTrace);
				}
			}
			else
			{
				stringBuilder.Append(gtbbp.ljpln(32558));
			}
			return stringBuilder.ToString();
		}
	}
}
internal struct MouseButtonState
{
	private MouseButtons buttons;

	/// <summary>
	/// Reads Control.MouseButtons at the moment of the call. The value does not follow later button
	/// changes.
	/// </summary>
	public static MouseButtonState Capture()
	{
		return new MouseButtonState
		{
			buttons = Control.MouseButtons
		};
	}

	public bool AnyPressed()
	{
		// True when any button flag is set.
		return buttons != 0;
	}

	public static bool operator ==(MouseButtonState a, MouseButtonState b)
	{
		return a.buttons == b.buttons;
	}

	public static bool operator !=(MouseButtonState a, MouseButtonState b)
	{
		return !(a == b);
	}

	/// <summary>
	/// ValueType equality compares the single buttons field, so it agrees with ==.
	/// </summary>
	public override bool Equals(object obj)
	{
		return base.Equals(obj);
	}

	public override int GetHashCode()
	{
		return base.GetHashCode();
	}

	public override string ToString()
	{
		return base.ToString();
	}
}
internal class PointGroup
{
	public List<PointEntry> Points;

	public List<PointEntry> HighlightedPoints;

	public PointGroupLabel Label;

	public bool IsVisible;

	public bool IsEnabled;

	public float OffsetX;

	public float OffsetY;

	/// <summary>
	/// Replaces both lists and the label, so calling it again discards existing points and label
	/// settings.
	/// </summary>
	public void Initialize()
	{
		Points = new List<PointEntry>();
		HighlightedPoints = new List<PointEntry>();
		Label = new PointGroupLabel();
	}

	public PointGroup()
	{
		Initialize();
	}

	/// <summary>
	/// Deep copy of points and label. Points, HighlightedPoints and Label must be non-null, since
	/// they are public fields.
	/// </summary>
	internal PointGroup Clone()
	{
		PointGroup copy = new PointGroup();
		foreach (PointEntry item in Points)
		{
			copy.Points.Add(item.Clone());
		}
		foreach (PointEntry item2 in HighlightedPoints)
		{
			copy.HighlightedPoints.Add(item2.Clone());
		}
		copy.Label = Label.Clone();
		copy.IsVisible = IsVisible;
		copy.IsEnabled = IsEnabled;
		copy.OffsetX = OffsetX;
		copy.OffsetY = OffsetY;
		return copy;
	}
}
internal class PointGroupLabel
{
	public string Text = "";

	public double Threshold = double.MinValue;

	public string Prefix = gtbbp.ljpln(32597);

	public string Suffix = gtbbp.ljpln(32607);

	public double Scale = 1.0;

	/// <summary>
	/// Restores only Threshold and Scale. Text, Prefix and Suffix keep their current values.
	/// </summary>
	public void Reset()
	{
		Threshold = double.MinValue;
		Scale = 1.0;
	}

	public PointGroupLabel()
	{
		Reset();
	}

	internal PointGroupLabel Clone()
	{
		PointGroupLabel copy = new PointGroupLabel();
		copy.Text = Text;
		copy.Threshold = Threshold;
		copy.Prefix = Prefix;
		copy.Suffix = Suffix;
		copy.Scale = Scale;
		return copy;
	}
}
internal class PointEntry
{
	public double X;

	public double Y;

	public double Low;

	public double High;

	/// <summary>
	/// -1 until an index is assigned.
	/// </summary>
	public int Index = -1;

	[NonSerialized]
	public RectangleRD Bounds;

	public bool Selected;

	public double[] Values;

	public override string ToString()
	{
		return X.ToString() + gtbbp.ljpln(32580) + Y;
	}

	/// <summary>
	/// Only Bounds and Selected take part. Two entries with different X, Y, Low, High, Index or
	/// Values compare equal when those two fields match.
	/// </summary>
	public override bool Equals(object obj)
	{
		if (obj == null)
		{
			return false;
		}
		if ((object)this == obj)
		{
			return true;
		}
		PointEntry other = obj as PointEntry;
		return other != null && other.Bounds == Bounds && other.Selected == Selected;
	}

	public override int GetHashCode()
	{
		return base.GetHashCode();
	}

	/// <summary>
	/// A null left operand equals only a null right one. A null right operand reaches Equals, which
	/// returns false.
	/// </summary>
	public static bool operator ==(PointEntry ar1, PointEntry ar2)
	{
		if ((object)ar1 == null)
		{
			if ((object)ar2 == null)
			{
				return true;
			}
			return false;
		}
		return ar1.Equals(ar2);
	}

	public static bool operator !=(PointEntry ar1, PointEntry ar2)
	{
		return !(ar1 == ar2);
	}

	/// <summary>
	/// Values gets a fresh array, so the copy does not share it with the source. A null Values
	/// stays null in the copy.
	/// </summary>
	internal PointEntry Clone()
	{
		PointEntry copy = new PointEntry();
		copy.Bounds = Bounds;
		copy.Selected = Selected;
		copy.High = High;
		copy.Low = Low;
		if (Values != null)
		{
			copy.Values = new double[Values.Length];
			Array.Copy(Values, copy.Values, Values.Length);
		}
		copy.Y = Y;
		copy.X = X;
		copy.Index = Index;
		return copy;
	}
}
// ReSharper restore CheckNamespace
