/*
 * Nested helper types for the chart control. RendererDeviceInfo pairs a DirectX kind with a
 * hardware or software choice, and maps the pair to a RendererDeviceType and a required feature
 * number. SavedChartSettings holds a group of chart values in one object. ColorThemeChangedEvent
 * carries a ColorTheme as event data.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Maps;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Views;
using ElvaRo.WPF.Charting.Views.ViewXY;
using System;
using System.Windows;
using System.Windows.Controls;
namespace ElvaRo.WPF.Charting;

public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
{
	// The DirectX version of an engine candidate (rbkem/rbkel map to the D9/D11 device types below).
	private enum dkalu { rbkem = 9, rbkel = 11 }

	/// <summary>
	/// The DeviceKind and UseHardware pair selects one of four RendererDeviceType values.
	/// </summary>
	private struct RendererDeviceInfo
	{
		public dkalu DeviceKind;

		public bool UseHardware;

		/// <summary>
		/// rbkem needs 9 and rbkel needs the FeatureNumberViewPie3D constant. Any other dkalu
		/// value, which only a cast can produce, throws.
		/// </summary>
		public int RequiredFeatureNumber
		{
			get
			{
				if (DeviceKind == dkalu.rbkem)
				{
					return 9;
				}
				if (DeviceKind == dkalu.rbkel)
				{
					return FeatureNumberViewPie3D;
				}
				throw new NotImplementedException(tawgm.rbqwg(19011));
			}
		}

		/// <summary>
		/// For example, rbkel with UseHardware false yields SoftwareOnlyD11, and rbkem with
		/// UseHardware true yields HardwareOnlyD9.
		/// </summary>
		public RendererDeviceType ToRendererDeviceType()
		{
			return DeviceKind switch
			{
				dkalu.rbkem => UseHardware ? RendererDeviceType.HardwareOnlyD9 : RendererDeviceType.SoftwareOnlyD9, 
				dkalu.rbkel => UseHardware ? RendererDeviceType.HardwareOnlyD11 : RendererDeviceType.SoftwareOnlyD11, 
				_ => throw new NotImplementedException(tawgm.rbqwg(18975)), 
			};
		}
	}

	/// <summary>
	/// Only public mutable fields, with no validation or defaults beyond the language's zero
	/// values.
	/// </summary>
	private class SavedChartSettings
	{
		public Map.RenderingOptimization MapOptimization;

		public int Width;

		public int Height;

		public Thickness Margin;

		public ChartUpdateTypes UpdateType;

		public bool FirstFlag;

		public bool SecondFlag;

		public bool ThirdFlag;

		public string Text;

		public BitmapAntialiasOptions AntialiasOptions;
	}

	public class ColorThemeChangedEvent : EventArgs
	{
		private ColorTheme m_theme;

		public ColorTheme Theme
		{
			get
			{
				return m_theme;
			}
			set
			{
				m_theme = value;
			}
		}

		/// <summary>
		/// The constructor goes through the Theme setter, so m_theme keeps whatever is passed, null
		/// included.
		/// </summary>
		public ColorThemeChangedEvent(ColorTheme theme)
		{
			Theme = theme;
		}
	}
}
