using System.ComponentModel;
using ElvaRo.WPF.Charting.TypeConverters;
using ElvaRo.RenderingEngine;

namespace ElvaRo.WPF.Charting
{
	/// <summary>
	/// Contains adjustable options of LanneRen behavior.
	/// </summary>
	[System.Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	public class ChartOptions : ChartNode
    {
		#region private stuff, constants and initial values

        /// <summary>
        /// These initial values match the DefaultValue attributes on the properties below, which
        /// designers use to decide reset and serialization.
        /// </summary>
        internal HintsVisible m_ShowHints = HintsVisible.Always;

        internal bool m_bAllowInternalMouseCursorChange = true;
        internal bool m_bAllowUserInteractionWithInteractionDevice = true;
        private const HintsVisible CgeShowHints = HintsVisible.Always;

		internal bool m_bFallbackWpfImagePresentation = false;
		internal bool m_bWheelRequiresFocus = false;
		#endregion

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner">Object implementing IChartNode interface. If this object is null, autodetection works.</param>
		public ChartOptions(IChartNode owner)
			: base(owner) {

        }
		/// <summary>
		/// Constructor.
		/// </summary>
        public ChartOptions()
            : this(null) {
        }

        /// <summary>
        /// Converts this object to its string representation.
        /// </summary>
        /// <returns>A string that represents this object.</returns>
        public override string ToString() {
            // Empty text, so ObjectDisposedException raised by this node carries an empty object
            // name.
            return "";
        }

        /// <summary>
        /// Releases allocated resources.
        /// </summary>
        protected override void Dispose(bool disposing) {
            // dispose managed state (managed objects).
            base.Dispose(disposing);
        }

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool FallbackWpfImagePresentation {
			get { return m_bFallbackWpfImagePresentation; }
			// Only the DX rendering engine reads this setting: target-based image creation is used
			// unless the fallback is on. Without a chart or with another engine, only the field is
			// stored.
			set {
				m_bFallbackWpfImagePresentation = value;
				if (m_Chart != null && m_Chart.m_rd != null) {
					if (m_Chart.m_rd is RenderingEngine.DX.DXRenderingEngine) { (m_Chart.m_rd as RenderingEngine.DX.DXRenderingEngine).m_bUseDxTargetBasedImageCreation = !m_bFallbackWpfImagePresentation; }
				}
			}
		}

		/// <summary>
		/// Defines if the chart reacts on wheel events without focus.
		/// </summary>
		[Category("Chart"), DefaultValue(false), Description("Defines if the chart reacts to wheel events without focus.")]
		public bool WheelRequiresFocus {
			get {
				return m_bWheelRequiresFocus;
			}
			set {
				// No change notification is raised, so the parent and chart are not told of this
				// change.
				m_bWheelRequiresFocus = value;
			}
		}

        [Category("Chart"), DefaultValue(true), Description("Allow internal cursor change.")]
        public bool AllowInternalCursorChange {
            get { return m_bAllowInternalMouseCursorChange; }
            set {
                m_bAllowInternalMouseCursorChange = value;
            }
        }

        internal bool m_bShowDebugData = false;
        /// <summary>
        /// Does the chart show debug data.
        /// </summary>
        [Category("Chart"), DefaultValue(false), Description("Controls showing debugging information on chart.")]
        public bool ShowDebugData {
            get { return m_bShowDebugData; }
            set {
                // Property id 0 and a null name report the change without identifying which
                // property changed.
                m_bShowDebugData = value; OnPropertyChanged(this, this, 0, null);
            }
        }

        /// <summary>
        /// Controls when the chart shows info about important properties.
        /// </summary>
        [Category("Chart"), DefaultValue(HintsVisible.Always), Description("Selects when to show hints about the use of some critical properties.")]
        public HintsVisible ShowHints {
            get { return m_ShowHints; }
            set {
                // Besides bubbling the change through the tree, the chart is asked to broadcast
                // changed properties directly.
                m_ShowHints = value;
                if (m_Chart != null)
                    m_Chart.BroadcastChangedProperty();
                OnPropertyChanged(this, this, 0, null);
            }
        }

		internal bool m_bThrowOnError = false;
		/// <summary>
		/// Should exceptions only visually get displayed on the chart or rethrown on severe (MessageSeverity.FatalError only) problems?
		/// </summary>
		[Category("Chart"), Description("Throw chart exceptions on all ChartMessage events with a MessageSeverity above Warning."), DefaultValue(false)]
		public bool ThrowChartExceptions {
			get { return m_bThrowOnError; }
			set {
				m_bThrowOnError = value;
			}
		}

        /// <summary>
        /// Allow user interaction.
        /// </summary>
        [Category("Chart"), Description("Allow user interaction")]
        public bool AllowUserInteraction {
            get { return m_bAllowUserInteractionWithInteractionDevice; }
            set {
                m_bAllowUserInteractionWithInteractionDevice = value;
                // Turning interaction off clears the map's stored previous point; turning it on
                // leaves that point as it is.
                if (!m_bAllowUserInteractionWithInteractionDevice && m_Chart != null && m_Chart.m_viewXY != null
                    && m_Chart.m_viewXY.m_map != null)
                {
                    m_Chart.m_viewXY.m_map.m_oldPt = null;
                }
                OnPropertyChanged(this, this, 0, null);
            }
        }

        internal bool m_bRaiseEventsAfterDraw = false;
        /// <summary>
        /// Defines if raising certain events is delayed until end of the frame.
        /// </summary>
        [Category("Chart"), Description("Defines if raising certain events is delayed until end of the frame."), DefaultValue(false)]
        public bool RaiseEventsAfterDraw {
            get { return m_bRaiseEventsAfterDraw; }
            set {
                m_bRaiseEventsAfterDraw = value; OnPropertyChanged(this, this, 0, null);
            }
        }

        /// <summary>
        /// Allow chart render engine to change size and/or position of the window.
        /// </summary>
        [Category("Chart"), Description("Enable LanneRen resizing / repositioning"), DefaultValue(false)]
        public bool AllowDPIChangeInduceWindowResize {
            get { return m_bAllowDPIChangeInduceWindowResize; }
            set {
                // Stored without change notification, like WheelRequiresFocus and
                // AllowInternalCursorChange.
                m_bAllowDPIChangeInduceWindowResize = value;
            }
        }
        internal bool m_bAllowDPIChangeInduceWindowResize = false;

        /// <summary>
        /// Controls the minimum severity of message to be sent to the user.
        /// </summary>
        [Category("Chart"), Description("Allows setting a minimum ChartMessage MessageSeverity level. Messages with a MessageSeverity below the minimum level will not be sent to the user."), DefaultValue(MessageSeverity.Warning)]
        public MessageSeverity ChartMessageMinimumLevel {
            get { return m_eChartMessageMinimumLevel; }
            // No notification is raised, so the new level is only seen where the field is read
            // next.
            set { m_eChartMessageMinimumLevel = value; }
        }

		internal MessageSeverity m_eChartMessageMinimumLevel = MessageSeverity.Warning;

        protected override System.Windows.Freezable CreateInstanceCore()
        {
            return new ChartOptions();
        }
    }
}
