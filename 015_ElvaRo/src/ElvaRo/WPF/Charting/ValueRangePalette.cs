/*
 * Turns a numeric value into a color through an ordered list of palette steps, each with a color
 * and an upper bound. User-supplied steps live in m_listSteps; rblhg is a sorted copy with steps
 * below MinValue dropped, and rblhf is a rebuilt render list of fresh step copies, mapped to world
 * Y when the owner is a 3D surface series, sorted and stripped of duplicates. rblhk rebuilds the
 * render list and runs from the owner constructor, on reparenting, on step changes, on a new Steps
 * list, and from GetColorByValue whenever the render list count differs from the step count.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Collections.Generic;
using ElvaRo.WPF.Charting.Series3D;
using ElvaRo.WPF.Charting.Views.View3D;



namespace ElvaRo.WPF.Charting {
	/// <summary>
	/// Value range palette.
	/// </summary>
	[Serializable, Description("Value range palette.")]
	public class ValueRangePalette : ChartNode {
		#region Events

		/// <summary> Delegate for FormatStepValueText event. </summary>
		[Description("Delegate for FormatStepValueText event.")]
		public delegate string FormatStepValueTextHandler(object sender, double step);

		/// <summary> Format PaletteStep Value text event. </summary>
		[field: NonSerialized]
		[Category("Chart"), Description("Format PaletteStep Value text event.")]
		public event FormatStepValueTextHandler FormatStepValueText;
		#endregion
		#region Methods, internal
		/// <summary>
		/// Returns the text from the attached FormatStepValueText handler, or null when no handler
		/// is attached.
		/// </summary>
		internal string rblhh(double step) {
			if (FormatStepValueText != null) {
				return FormatStepValueText(this, step);
			}
			return null;
		}

		#endregion



		#region Variables

		#region Non-serialized
		/// <summary>
		/// Render list built by rblhk; its entries are copies owned by this palette and disposed on
		/// each rebuild.
		/// </summary>
		[field: NonSerialized]
		internal List<PaletteStep> rblhf = new List<PaletteStep>();

		/// <summary>
		/// Sorted view of the same step objects as m_listSteps, kept by UpdateSortedSteps and read
		/// by rblhl.
		/// </summary>
		[field: NonSerialized]
		internal List<PaletteStep> rblhg = new List<PaletteStep>();
		#endregion

		#region Serialized
		/// <summary>
		/// Step count recorded at the last SetNewParent call.
		/// </summary>
		internal int m_iListStepLastCount;
		/// <summary>
		/// Steps whose bound is below this are left out of rblhg; on a reversed surface Y axis it
		/// also supplies the extra bottom step.
		/// </summary>
		internal double m_dMinValue;
		internal LegendLabelShowMode m_LegendLabelShowMode;
		internal PaletteStepList m_listSteps;
		#endregion

		#endregion

		#region Construction and destruction

		internal PaletteType m_type = PaletteType.Gradient;
		internal bool m_bShowMinValueLegendLabel = true;

		/// <summary> Default constructor. </summary>
		public ValueRangePalette()
			: base() {
			Init();
		}


		/// <summary> Constructor for creating palette 'under' series. </summary>
		public ValueRangePalette(IChartNode ownerSeries)
			: base( ownerSeries ) {
			// Unlike the default constructor, the owner is known here, so the render list can be
			// built at once.
			Init();
			rblhk();
		}

		/// <summary> Destructor of ValueRangePalette. </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if( m_listSteps != null ) { this.rblhj(); }
				if( rblhg != null ) { rblhg.DisposeAllAndClear(); }
				if( rblhf != null ) { rblhf.DisposeAllAndClear(); }
			}

			base.Dispose(disposing);
		}

		private void Init() {
			CreateDefaultStepList();
			m_type = PaletteType.Gradient;
			m_dMinValue = 0;
		}

		private void CreateDefaultStepList(){
			// Disposes any existing steps before replacing the list, then adds four defaults with
			// bounds 25, 50, 75 and 100.
			this.rblhj();
			m_listSteps = new PaletteStepList();
			m_listSteps.Add( new PaletteStep(this, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(ElvaRo.RenderingDefinitions.ColorRD.Red), 25, true) );
			m_listSteps.Add( new PaletteStep(this, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(ElvaRo.RenderingDefinitions.ColorRD.Blue), 50, true) );
			m_listSteps.Add( new PaletteStep(this, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(ElvaRo.RenderingDefinitions.ColorRD.Lime), 75, true) );
			m_listSteps.Add( new PaletteStep(this, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(ElvaRo.RenderingDefinitions.ColorRD.White), 100, true) );
		}

		internal void rblhj() {
			if( m_listSteps != null ) { m_listSteps.DisposeAllAndClear(); }
		}

		/// <summary>
		/// Rebuilds rblhf from m_listSteps, refreshing rblhg first; the user's steps are reparented
		/// but not altered.
		/// </summary>
		internal void rblhk() {
			if( m_listSteps != null ) {
				UpdateSortedSteps();
				if( this.rblhf == null ) { this.rblhf = new List<PaletteStep>(); }
				else {
					foreach( PaletteStep ps in this.rblhf ) { ps.Dispose(); }
					this.rblhf.Clear();
				}

				List<PaletteStep> newList = new List<PaletteStep>();
				double maxValue = 0;
				foreach( PaletteStep ps in m_listSteps ) {
					if (ps != null)
					{
						ps.SetNewParent(this);
					}
					PointDouble3D pt = new PointDouble3D(0, ps.m_dMaxValue, 0 );
					// For a surface owner, each bound is mapped through the view's Point3DToCoordW
					// and its Y is kept, so bounds and looked-up values are compared in world
					// coordinates.
					if( m_Parent is SurfaceSeries3DBase ) {
						SurfaceSeries3DBase surface = m_Parent as SurfaceSeries3DBase;
						if( surface.m_Parent != null ) {
							maxValue = (surface.m_Parent as View3D).Point3DToCoordW( pt.X, pt.Y, pt.Z, surface).Y;
						}
					}
					else {
						maxValue = ps.m_dMaxValue;
					}
					PaletteStep newPs = new PaletteStep(this);
					newPs.m_dMaxValue = maxValue;
					newPs.SetColor( ps.m_colorUI );
					newList.Add(newPs);
				}
				System.Comparison<PaletteStep> comparison = new System.Comparison<PaletteStep>(CompareByMaxValue);
				// Sorting after mapping keeps ascending order in the space actually used for
				// lookups.
				newList.Sort(comparison);

				if( m_Parent is SurfaceSeries3DBase ) {
					SurfaceSeries3DBase surface = m_Parent as SurfaceSeries3DBase;
					// On a reversed Y axis, an extra step at MinValue's world Y is appended after
					// sorting; the list is not re-sorted afterwards.
					if( (surface.m_axisY != null) && surface.m_axisY.m_bReversed) {
						PointDouble3D pt = new PointDouble3D( 0, this.m_dMinValue, 0);
						maxValue = (surface.m_Parent as View3D).Point3DToCoordW(pt.X, pt.Y, pt.Z, surface).Y;
						PaletteStep ps = new PaletteStep(this);
						ps.m_dMaxValue = maxValue;
						int iLast = newList.Count;

						// Gradient: the new step copies the last color. Uniform: colors shift up
						// one place, so colors A, B, C plus the new step become A, A, B, C.
						if( m_type == PaletteType.Gradient ) {
							if (iLast > 0)
							{
								ps.SetColor(newList[iLast - 1].m_colorUI);
							}
							newList.Add(ps);
						}
						else {
							newList.Add(ps);
							iLast = newList.Count;
							for( int i=iLast-1; i>0; i-- ) {
								newList[i].SetColor(newList[i-1].m_colorUI);
							}
						}
					}
				}

				// Keeps the first step and then only steps strictly above the previous bound; the
				// others are disposed. Bounds 25, 50, 50, 75 become 25, 50, 75.
				double prevMaxValue = double.MinValue;
				int iCount=0;
				foreach( PaletteStep ps in newList ) {
					bool addStep = false;
					if( iCount == 0 ) { addStep = true; }
					else { addStep = (ps.m_dMaxValue > prevMaxValue); }
					iCount++;
					prevMaxValue = ps.m_dMaxValue;
					if( addStep ) { this.rblhf.Add(ps); }
					else { ps.Dispose(); }
				}
			}

		}

		/// <summary>
		/// In logarithmic legend mode, true only when MinValue and every bound in rblhg are above
		/// zero; in other modes always true.
		/// </summary>
		internal bool rblhl() {
			if (m_LegendLabelShowMode == LegendLabelShowMode.ValueDependedLogarithmical ) {
				if ( MinValue <= 0 ) {
					return false;
				}
				foreach( PaletteStep step in this.rblhg ) {
					if ( step.m_dMaxValue <= 0 ) {
						return false;
					}
				}
			}
			return true;
		}



		private void UpdateSortedSteps() {
			if( m_listSteps != null ) {
				if( rblhg == null ) { rblhg = new List<PaletteStep>(); }
				else { rblhg.Clear(); }

				rblhg.AddRange(m_listSteps);
				System.Comparison<PaletteStep> comparison = new System.Comparison<PaletteStep>(CompareByMaxValue);
				rblhg.Sort(comparison);
				// Since rblhg is sorted, trimming from the front removes every step below
				// MinValue. With MinValue 30, bounds 25, 50, 75, 100 leave 50, 75, 100.
				while ((0 < rblhg.Count) && (rblhg[0].m_dMaxValue < m_dMinValue)) {
					rblhg.RemoveAt(0);
				}
			}
		}

		/// <summary>
		/// Orders steps by ascending upper bound; equal bounds compare as 0.
		/// </summary>
		private static int CompareByMaxValue(PaletteStep first, PaletteStep second) {
			if(first.m_dMaxValue < second.m_dMaxValue) {
				return -1;
			}
			if(first.m_dMaxValue == second.m_dMaxValue) {
				return 0;
			}
			return 1;
		}

		/// <summary>
		/// Get color by value.
		/// </summary>
		/// <param name="value">Value which value will get from palette.</param>
		/// <param name="color">Result color of palette.</param>
		/// <returns>True if ok, otherwise false.</returns>
		public bool GetColorByValue(double value, out System.Windows.Media.Color color) {
			// Transparent is the color returned when no step applies.
			color = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(ElvaRo.RenderingDefinitions.ColorRD.Transparent);
			// A count mismatch, for example after deserialization left rblhf empty, triggers a
			// rebuild.
			if( rblhf.Count != (m_listSteps != null ? m_listSteps.Count : 0)) { this.rblhk(); }
			int count = rblhf.Count;
			// With no steps the result is false; with one step its color is returned for any
			// value.
			if( count == 0 ) { return false; }
			else if( count == 1 ) {
				color = this.rblhf[0].m_colorUI;
				return true;
			}

			// The value is mapped to world Y the same way the render bounds were.
			if( m_Parent is SurfaceSeries3DBase ) {
				SurfaceSeries3DBase surface = (m_Parent as SurfaceSeries3DBase);
				value = (surface.m_Parent as View3D).Point3DToCoordW(0, value, 0, surface).Y;
			}
			if( m_type == PaletteType.Gradient ) {
				for (int i=0; i<count; i++) {
					if(value <= rblhf[i].m_dMaxValue) {
						if( i > 0 ) {
							// Interpolates between the previous and current step. Bounds 25 and 50
							// with value 30 give (30-25)/(50-25)*100 = 20, passed to
							// CalculateGradient.
							double num = (value-rblhf[i-1].m_dMaxValue)/(rblhf[i].m_dMaxValue-rblhf[i-1].m_dMaxValue) * 100;
							color = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(rblhf[i-1].m_color.CalculateGradient(rblhf[i].m_color, num));
							return true;
						}
						else {
							// Values at or below the first bound get the first color without
							// interpolation.
							color = rblhf[i].m_colorUI;
							return true;
						}
					}
				}
				// Values above the last bound get the last color, yet the method still returns
				// false.
				color = rblhf[count-1].m_colorUI;
			}
			else if( m_type == PaletteType.Uniform ) {
				for (int i=0; i<count; i++) {
					// Uniform picks the first step whose bound is not below the value, with no
					// blending.
					if(value <= rblhf[i].m_dMaxValue){
						color = rblhf[i].m_colorUI;
						return true;
					}
				}
				color = this.rblhf[count-1].m_colorUI;
			}
			// Also reached for any other palette type, leaving the color transparent.
			return false;
		}

		#endregion

		#region Methods, internal

		internal override bool SetNewParent(IChartNodeInt owner) {
			bool changed = base.SetNewParent(owner);
			if( m_listSteps != null ) {
				foreach( PaletteStep ps in m_listSteps ) { if( ps != null ) { changed |= ps.SetNewParent(this); } }
			}

			int listStepsCount = m_listSteps != null ? m_listSteps.Count : 0;

			// A step count different from the render list count counts as a change, so the render
			// list is rebuilt below.
			if( rblhf != null ) { changed |= listStepsCount != rblhf.Count; }
			m_iListStepLastCount = listStepsCount;

			if( changed ) { rblhk(); }
			return changed;
		}

		internal override void OnPropertyChanged(object sender, object source, uint changeFlags, string info) {
			if (source is PaletteStep) {
				// Any change to a step rebuilds the render list before the change is forwarded.
				rblhk();
			}

			base.OnPropertyChanged(this, source, changeFlags, info);
		}


		#endregion

		#region Serialization related

		[OnDeserialized()]
		private void AfterDeserialization( StreamingContext context ) {
			// Non-serialized lists are absent after deserialization; empty ones make
			// GetColorByValue rebuild on first use.
			rblhg = new List<PaletteStep>();
			rblhf = new List<PaletteStep>();
		}

		#endregion

		#region Misc

		// don't serialize description to the XML
		public override string ToString() {
			return "";
		}

		/// <summary>
		/// Builds unowned steps with the same defaults as CreateDefaultStepList; the caller owns
		/// them.
		/// </summary>
		public static List<PaletteStep> CreateDefaultSteps()
		{
			List<PaletteStep> renderSteps = new List<PaletteStep>(4){
				new PaletteStep{ Color = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(ElvaRo.RenderingDefinitions.ColorRD.Red),	MaxValue  = 25,},
				new PaletteStep{ Color = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(ElvaRo.RenderingDefinitions.ColorRD.Blue),	MaxValue = 50,},
				new PaletteStep{ Color = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(ElvaRo.RenderingDefinitions.ColorRD.Lime),	MaxValue = 75,},
				new PaletteStep{ Color = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(ElvaRo.RenderingDefinitions.ColorRD.White),	MaxValue = 100,},
	 		};
			return renderSteps;
		}

		#endregion

		#region Properties

		/// <summary> Palette steps. </summary>
		[Description("Palette steps.")]
		public PaletteStepList Steps {
			get { return m_listSteps; }
			set {
				// The old steps are disposed only when a different list is assigned, so
				// reassigning the same list keeps its steps alive.
				if( !ReferenceEquals(value, m_listSteps) ) { rblhj(); }
				m_listSteps = value;
				if (m_listSteps != null){
					foreach( PaletteStep ps in m_listSteps ) { if( ps != null ) { ps.SetNewParent(this); } }
				}
				else { CreateDefaultStepList(); }
				rblhk();
				OnPropertyChanged(this, this, 0, "");
			}
		}

		/// <summary> Step minimum value. </summary>
		[Description("Step minimum value.")]
		public double MinValue {
			get { return m_dMinValue; }
			set {
				// A non-positive minimum is rejected in logarithmic mode with a warning, keeping
				// the old value.
				if (m_LegendLabelShowMode == LegendLabelShowMode.ValueDependedLogarithmical
					&& value <= 0) {
					m_Chart.OnChartMessage( MessageSeverity.Warning, MessageType.InvalidPropertySetting, tawgm.rbqwg(40991), tawgm.rbqwg(40999), "", false, null );
				} else {
					m_dMinValue = value;
					// Only the sorted view is refreshed here; the render list is not rebuilt.
					UpdateSortedSteps();
					OnPropertyChanged(this, this, 0, "");
				}
			}
		}

		/// <summary> Palette coloring type. </summary>
		[Description("Palette coloring type.")]
		public PaletteType Type {
			get { return m_type; }
			set { m_type = value;
				OnPropertyChanged(this, this, 0, "");}
		}

		/// <summary> Show palette step minimum label. </summary>
		[Description("Show palette step minimum label.")]
		public bool ShowMinValueLegendLabel {
			get { return m_bShowMinValueLegendLabel; }
			set { m_bShowMinValueLegendLabel = value;
				OnPropertyChanged(this, this, 0, "");}
		}

		/// <summary> Label show mode in legend. </summary>
		[Description("Label show mode in legend."), DefaultValue(LegendLabelShowMode.ValueDepended)]
		public LegendLabelShowMode LabelShowModeInLegend {
			get { return m_LegendLabelShowMode; }
			set {
				// Logarithmic mode requires a positive minimum, matching the check in MinValue.
				if (value == LegendLabelShowMode.ValueDependedLogarithmical && m_dMinValue <= 0) {
					m_Chart.OnChartMessage( MessageSeverity.Warning, MessageType.InvalidPropertySetting, tawgm.rbqwg(49051), tawgm.rbqwg(48994), "", false, null );
				} else {
					m_LegendLabelShowMode = value;
					OnPropertyChanged(this, this, 0, "");
				}
			}
		}


		#endregion

	}
}
