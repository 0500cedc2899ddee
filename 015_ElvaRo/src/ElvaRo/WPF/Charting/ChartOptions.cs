/*
 * Holds chart-wide option flags in internal fields and exposes each one through a public property
 * with designer metadata. Some setters only store the value; others store it and then raise
 * OnPropertyChanged so the node reports a change. ShowHints, AllowUserInteraction and
 * FallbackWpfImagePresentation also act on the chart held in m_Chart when it is set. The class is
 * serializable and, as a Freezable, creates copies through CreateInstanceCore.
 */
using System.ComponentModel;
using System;

namespace ElvaRo.WPF.Charting {
	[Serializable]
	public class ChartOptions : ChartNode {
		/// <summary>
		/// One constant feeds both the m_ShowHints initializer and the DefaultValue attribute on
		/// ShowHints, so the initial value and the designer default stay equal.
		/// </summary>
		const HintsVisible DEFAULT_ShowHints = HintsVisible.Always;
		[NonSerialized]
		const HintsVisible InitialShowHints = DEFAULT_ShowHints;

		/// <summary>
		/// Where a property has a DefaultValue attribute, its field initializer matches it; for
		/// example, AllowInternalCursorChange starts true and ChartMessageMinimumLevel starts at
		/// Warning.
		/// </summary>
		internal bool m_bFallbackWpfImagePresentation;
		internal bool m_bAllowInternalMouseCursorChange = true;
		internal bool m_bWheelRequiresFocus;
		internal bool m_bShowDebugData;
		internal bool m_bThrowOnError;
		internal HintsVisible m_ShowHints = InitialShowHints;
		internal bool m_bAllowUserInteractionWithInteractionDevice = true;
		internal bool m_bAllowDPIChangeInduceWindowResize;
		internal MessageSeverity m_eChartMessageMinimumLevel = MessageSeverity.Warning;
		internal bool m_bRaiseEventsAfterDraw;

		/// <summary>
		/// Owner may be null; the parameterless constructor passes null, and CreateInstanceCore
		/// uses that constructor to make a detached instance.
		/// </summary>
		public ChartOptions(IChartNode owner)
			: base(owner) { ;}
		public ChartOptions()
			: this(null) { ;}

		/// <summary>
		/// Returns an empty string whatever the option values are.
		/// </summary>
		public override string ToString() {
			return "";
		}
		protected override void Dispose(bool disposing) {
			base.Dispose(disposing);
		}

		/// <summary>
		/// Hidden from IntelliSense and similar editor browsing, but still public and settable from
		/// code.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        public bool FallbackWpfImagePresentation
        {
			get {
				return m_bFallbackWpfImagePresentation;
			}
			set {
				m_bFallbackWpfImagePresentation = value;

				// Only a debug-capable renderer (IDebugRE) reacts to this setting; with other renderers only
				// the flag changes.
				if (m_Chart != null && m_Chart.m_rd != null && m_Chart.m_rd is global::ElvaRo.RenderingDefinitions.IDebugRE)
				{
					// The WPF image is rebuilt only when the fallback is turned off, and before the
					// renderer flag is set to the opposite of the fallback.
					if (!m_bFallbackWpfImagePresentation)
						m_Chart.CreateWpfImageAndSetControlContent();
					((global::ElvaRo.RenderingDefinitions.IDebugRE)m_Chart.m_rd).UseD3DImage = (!m_bFallbackWpfImagePresentation);
				}
			}
		}
		[Category("Chart")]
		[DefaultValue(false)]
		[Description("Defines if the chart reacts to wheel events without focus.")]
		public bool WheelRequiresFocus {
			get {
				return m_bWheelRequiresFocus;
			}
			set {
				m_bWheelRequiresFocus = value;
			}
		}

		[Category("Chart")]
		[DefaultValue(true)]
		[Description("Allow internal cursor change.")]
		public bool AllowInternalCursorChange {
			get {
				return m_bAllowInternalMouseCursorChange;
			}
			set {
				m_bAllowInternalMouseCursorChange = value;
			}
		}

		[Category("Chart")]
		[DefaultValue(false)]
		[Description("Controls showing debugging information on chart.")]
		public bool ShowDebugData {
			get {
				return m_bShowDebugData;
			}
			set {
				m_bShowDebugData = value;
				// Unlike WheelRequiresFocus or AllowInternalCursorChange, this setter raises a
				// change notification after it stores the value, passing this node as both sender
				// and source.
				OnPropertyChanged(this, this, 0, null);
			}
		}

		[Category("Chart")]
		[DefaultValue(DEFAULT_ShowHints)]
		[Description("Selects when to show hints about the use of some critical properties.")]
		public HintsVisible ShowHints {
			get {
				return m_ShowHints;
			}
			set {
				// UpdateHintText on the owning chart runs before the repaint, and only when that chart
				// is present.
				m_ShowHints = value;
				if (m_Chart != null)
					m_Chart.UpdateHintText();
				OnPropertyChanged(this, this, 0, null);
			}
		}
		[Category("Chart")]
		[Description("Throw chart exceptions on all ChartMessage events with a MessageSeverity above Warning.")]
		[DefaultValue(false)]
		public bool ThrowChartExceptions {
			get {
				return m_bThrowOnError;
			}
			set {
				m_bThrowOnError = value;
			}
		}
		[Category("Chart")]
		[Description("Allow user interaction")]
		public bool AllowUserInteraction {
			get {
				return m_bAllowUserInteractionWithInteractionDevice;
			}
			set {
				m_bAllowUserInteractionWithInteractionDevice = value;
				// Turning interaction off clears the mouse-over item of the XY view's map so that
				// nothing stays hovered. Each link in the chain is null-checked, so a detached
				// options object only stores the flag. Turning interaction back on restores
				// nothing.
				if(!m_bAllowUserInteractionWithInteractionDevice && m_Chart != null && m_Chart.m_viewXY != null && m_Chart.m_viewXY.m_map != null)
					m_Chart.m_viewXY.m_map.m_mouseOverItem = null;
				OnPropertyChanged(this, this, 0, null);
			}
		}

		[Category("Chart")]
		[Description("Defines if raising certain events is delayed until end of the frame.")]
		[DefaultValue(false)]
		public bool RaiseEventsAfterDraw {
			get {
				return m_bRaiseEventsAfterDraw;
			}
			set {
				m_bRaiseEventsAfterDraw = value;
				OnPropertyChanged(this, this, 0, null);
			}
		}
		[Category("Chart")]
		[Description("Enable LightningChart resizing / repositioning")]
		[DefaultValue(false)]
		public bool AllowDPIChangeInduceWindowResize {
			get {
				return m_bAllowDPIChangeInduceWindowResize;
			}
			set {
				m_bAllowDPIChangeInduceWindowResize = value;
			}
		}
		[Category("Chart")]
		[Description("Allows setting a minimum ChartMessage MessageSeverity level. Messages with a MessageSeverity below the minimum level will not be sent to the user.")]
		[DefaultValue(MessageSeverity.Warning)]
		public MessageSeverity ChartMessageMinimumLevel {
			get{
				return m_eChartMessageMinimumLevel;
			}
			set {
				// Only stores the level; no change notification follows.
				m_eChartMessageMinimumLevel = value;
			}
		}
		/// <summary>
		/// Freezable needs this factory; it returns a fresh ownerless instance whose fields hold
		/// their initializer values.
		/// </summary>
		protected override System.Windows.Freezable CreateInstanceCore() {
			return new ChartOptions();
		}
	}
}
