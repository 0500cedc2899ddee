/*
 * Adds a transparency render mode to highlightable chart items. A mode change is stored by
 * NotifyTransparencyRenderModeChange, which also posts a performance information message whenever
 * OrderingTriangles is chosen. The setter then reports the change with type 0. Surface series
 * report type 1 instead when the switch enters or leaves OrderingTriangles.
 */
using System;
using System.ComponentModel;
using ElvaRo.WPF.Charting.Series3D;
using ElvaRo;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Views.View3D;
using System.Runtime.CompilerServices;

namespace ElvaRo.WPF.Charting.Views.View3D
{
	[Serializable]
	[Description("Transparency rendering chart item.")]
	public class TransparencyRenderItem : HighlightingItemBase
	{
		// Fields that this class reads and writes and that none of its files declared.
		internal bool rbmqz;

		internal TransparencyRenderMode m_transparencyRenderMode;
		[NonSerialized]
		internal bool m_transparencyRenderShouldEvaluateMaterials;
		public TransparencyRenderItem() : base()
		{
			Construct();
		}
		
		public TransparencyRenderItem(IChartNode owner) : base(owner)
		{
			Construct();
		}
		
		void Construct()
		{
		}
		
		/// <summary>
		/// Returns false and does nothing when the value is unchanged, so callers notify only on a
		/// real change.
		/// </summary>
		internal bool NotifyTransparencyRenderModeChange(TransparencyRenderMode value)
		{
			if (value != m_transparencyRenderMode)
			{
				m_transparencyRenderMode = value;
				if (m_transparencyRenderMode == TransparencyRenderMode.OrderingTriangles)
				{
					OnChartMessage(MessageSeverity.Information, MessageType.PerformanceWarning, LicensingMessageStrings.TransparencyRenderModeOdering, null, false, null, null);
				}
				return true;
			}
			return false;
		}
		
		public override string ToString()
		{
			return "";
		}
		
		[Description("Transparency render mode.")]
		[DefaultValue(TransparencyRenderMode.Unordered)]
		public TransparencyRenderMode TransparencyRenderMode
		{
			set
			{
				// The old mode is captured first because the call below overwrites it, and the
				// surface series check needs both modes.
				TransparencyRenderMode oldTransparencyMode = m_transparencyRenderMode;
				if (NotifyTransparencyRenderModeChange(value))
				{
					if (this is SurfaceSeries3DBase)
					{
						if (m_transparencyRenderMode == TransparencyRenderMode.OrderingTriangles || oldTransparencyMode == TransparencyRenderMode.OrderingTriangles)
						{
							OnPropertyChanged(this, this, 1, "");
							return;
						}
					}
					OnPropertyChanged(this, this, 0, "");
				}
			}
			get
			{
				return m_transparencyRenderMode;
			}
		}
	}
}
