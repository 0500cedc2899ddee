using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.Serialization;
using System.ComponentModel;
using ElvaRo.WinForms.Charting.TypeConverters;
using ElvaRo.WinForms.Charting.Series3D;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Value range palette.
	/// </summary>
	[Serializable()]
	[TypeConverter( typeof(GeneralTypeConverter) )]
	[Description( "Value range palette." )]
	public class ValueRangePalette : ChartNode
	{
		#region public members

		/// <summary>
		/// Delegate for FormatStepValueText event.
		/// </summary>
		[Description( "Delegate for FormatStepValueText event." )]
		public delegate string FormatStepValueTextHandler( object sender, double step );

		[Category("Chart")]
		[Description( "Format PaletteStep Value text event.")]
		[field: NonSerialized]
		public event FormatStepValueTextHandler FormatStepValueText;

		internal string GetFormattedStepValueText( double value )
		{
			if( FormatStepValueText != null )
				return FormatStepValueText( this, value );

			return null;
		}

		#endregion

		#region internal members

		internal PaletteType m_type = PaletteType.Gradient;

		internal bool m_bShowMinValueLegendLabel = true;

		internal int m_iListStepLastCount = 0;

		internal double m_dMinValue = 0.0;
		
		/// <summary>
		/// Original palette steps.
		/// </summary>
		internal List<PaletteStep> m_listSteps;

		/// <summary>
		/// Actual palette steps (auto updated from original steps)
		/// </summary>
		[NonSerialized]
		internal List<PaletteStep> m_listStepsActual = new List<PaletteStep>();

		/// <summary>
		/// Filtered palette steps (auto updated from original steps)
		/// </summary>
		[NonSerialized]
		internal List<PaletteStep> m_listStepsFiltered = new List<PaletteStep>();

		/// <summary>
		/// The steps sorted and scaled for rendering, and the sorted steps shown in the legend box.
		/// </summary>
		internal List<PaletteStep> m_listSortedScaledPaletteSteps = new List<PaletteStep>();
		internal List<PaletteStep> m_listSortedPaletteStepsForLegendBox = new List<PaletteStep>();

		// The legend's label allocation mode and its limits test (the legend-box palette pass, LanneRen.LegendPalette, reads both; sbqro is the
		// name it calls): no surface here sets the mode, so it stays ValueDepended.
		internal LegendLabelShowMode m_LegendLabelShowMode;

		internal bool sbqro() {
			// Logarithmic labels need MinValue and every sorted step limit to be strictly positive.
			if (m_LegendLabelShowMode == LegendLabelShowMode.ValueDependedLogarithmical ) {
				if ( m_dMinValue <= 0 ) {
					return false;
				}
				foreach( PaletteStep step in this.m_listSortedPaletteStepsForLegendBox ) {
					if ( step.m_dMaxValue <= 0 ) {
						return false;
					}
				}
			}
			return true;
		}

		#endregion

		/// <summary>
		/// Construct new instance of ValueRangePalette object.
		/// </summary>
		public ValueRangePalette()
		{
			Init();
		}

		/// <summary>
		/// Construct new instance of ValueRangePalette object.
		/// </summary>
		public ValueRangePalette( IChartNode ownerSeries ) : base( ownerSeries )
		{
			Init();
			UpdateStepsActual();
		}

		/// <summary>
		/// Dispose ValueRangePalette object.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( m_listSteps != null )
					ResetToDefaultSteps();

				if( m_listStepsFiltered != null )
					m_listStepsFiltered.DisposeAllAndClear();

				if( m_listStepsActual != null )
					m_listStepsActual.DisposeAllAndClear();


			}

			base.Dispose( disposing );
		}

		/// <summary>
		/// Disposes the palette and clears the reference.
		/// </summary>
		internal static void Release( ref ValueRangePalette palette )
		{
			if( palette != null )
			{
				palette.Dispose();
				palette = null;
			}
		}

		private void Init()
		{
			InitDefaultSteps();
			m_type = PaletteType.Gradient;
			m_dMinValue = 0.0;
		}

		private void InitDefaultSteps()
		{
			ResetToDefaultSteps();
			m_listSteps = new List<PaletteStep>();
			m_listSteps.Add( new PaletteStep( this, ChartExtensions.ToColor( ColorRD.Red ), 25.0 ) );
			m_listSteps.Add( new PaletteStep( this, ChartExtensions.ToColor( ColorRD.Blue ), 50.0 ) );
			m_listSteps.Add( new PaletteStep( this, ChartExtensions.ToColor( ColorRD.Lime ), 75.0 ) );
			m_listSteps.Add( new PaletteStep( this, ChartExtensions.ToColor( ColorRD.White ), 100.0 ) );
		}

		internal void ResetToDefaultSteps()
		{
			if( m_listSteps != null )
			{
				foreach( PaletteStep step in m_listSteps )
					step.Dispose();
				m_listSteps.Clear();
			}
		}

		internal void UpdateStepsActual()
		{
			if( m_listSteps != null )
			{
				// update filtered
				UpdateStepsPassThroughPalette();

				// check container
				if( m_listStepsActual == null )
					m_listStepsActual = new List<PaletteStep>();
				else
				{
					foreach( PaletteStep step in m_listStepsActual )
						step.Dispose();

					m_listStepsActual.Clear();
				}

				// create palette steps that use view 3d gradient
				List<PaletteStep> steps3d = new List<PaletteStep>();
				
				double lastHeight = 0.0;
				foreach( PaletteStep step in m_listSteps )
				{
					// connect
					if( step != null )
						step.ChangeParentChartNode( this );

					// The step's maximum value sits in Y so that it can be mapped through the 3D
					// view's Y axis.
					PointDouble3D ptPalDegToValue = new PointDouble3D( 0.0, step.m_dMaxValue, 0.0 );

					// convert Y-axis to view 3d space
					if( m_Parent is SurfaceSeries3DBase )
					{
						SurfaceSeries3DBase surface = (m_Parent as SurfaceSeries3DBase);

						if( surface.m_Parent != null )
						{
							SharpDX.Vector3 ptPalValueInViewSpace = (surface.m_Parent as ElvaRo.WinForms.Charting.Views.View3D.View3D).Point3DToCoordW( ptPalDegToValue.X, ptPalDegToValue.Y, ptPalDegToValue.Z, surface );
							// set only Y component because it's the only one that is used by the caller
							lastHeight = ptPalValueInViewSpace.Y;
						}
					}
					else
					{
						// When the owner is not a 3D surface, heights stay in user units.
						lastHeight = step.m_dMaxValue;
					}

					// add it
					PaletteStep step3d = new PaletteStep( this );
					step3d.m_dMaxValue = lastHeight;
					step3d.setColor( step.m_colorUI );
					steps3d.Add( step3d );
				}

				// sort original steps
				Comparison<PaletteStep> comparison = CompareSteps;
				// Sorting happens after conversion, since mapping to view space may change the
				// order.
				steps3d.Sort( comparison );

				// add some special processing, if last step is expanded over value range
				if( m_Parent is SurfaceSeries3DBase )
				{
					SurfaceSeries3DBase surface = (m_Parent as SurfaceSeries3DBase);
					// When the Y axis is reversed, an extra step is added at the mapped minimum
					// value to cover the far end of the range.
					if( surface.m_YAxis != null && surface.m_YAxis.m_bReversed )
					{
						PointDouble3D ptPalValueBegin = new PointDouble3D( 0.0, m_dMinValue, 0.0 );
						lastHeight = (surface.m_Parent as ElvaRo.WinForms.Charting.Views.View3D.View3D).Point3DToCoordW( ptPalValueBegin.X, ptPalValueBegin.Y, ptPalValueBegin.Z, surface ).Y;

						PaletteStep step0 = new PaletteStep( this );
						step0.m_dMaxValue = lastHeight;

						int iListCount = steps3d.Count;
						// Gradient: the extra step takes the colour of the last step.
						// Non-gradient: each colour moves up one place, so every band keeps its
						// colour after the order flips; the first step keeps its own colour.
						if( m_type == PaletteType.Gradient )
						{
							if( iListCount > 0 )
								step0.setColor( steps3d[iListCount-1].m_colorUI );
							steps3d.Add( step0 );
						}
						else
						{
							steps3d.Add( step0 );

							iListCount = steps3d.Count;
							for( int i = iListCount-1; i > 0; i-- )
								steps3d[i].setColor( steps3d[i-1].m_colorUI );
						}

					}				
				}

				// remove grades that are below of current
				double dPrevHeight = double.MinValue;
				int h = 0;
				foreach( PaletteStep step in steps3d )
				{
					bool bUse = false;
					if( h == 0 )
						bUse = true;
					else
					{
						// A step is kept only if it is strictly above the previous one, so
						// duplicate heights are dropped and the actual list rises strictly.
						// Removed steps are disposed because they were created here.
						bUse = (step.m_dMaxValue > dPrevHeight);
					}
					h++;

					dPrevHeight = step.m_dMaxValue;

					if( bUse )
						m_listStepsActual.Add( step );
					else
						step.Dispose();
				}
			}
		}

		private void UpdateStepsPassThroughPalette()
		{
			if( m_listSteps != null )
			{
				// check container
				if( m_listStepsFiltered == null )
					m_listStepsFiltered = new List<PaletteStep>();
				else
					m_listStepsFiltered.Clear();

				// add all to vector
				m_listStepsFiltered.AddRange( m_listSteps );
				// sort original steps
				Comparison<PaletteStep> comparison = CompareSteps;
				m_listStepsFiltered.Sort( comparison );

				// filter out grades below minimum
				while( 0 < m_listStepsFiltered.Count && m_listStepsFiltered[0].m_dMaxValue < m_dMinValue )
					m_listStepsFiltered.RemoveAt( 0 );
			}
		}

		static int CompareSteps( PaletteStep l, PaletteStep r )
		{
			if( l.m_dMaxValue < r.m_dMaxValue )
				return -1;
			else if( l.m_dMaxValue == r.m_dMaxValue )
				return 0;

			return 1;
		}

		/// <summary>
		/// Get color of value from palette. Return true if color found, false otherwise
		/// </summary>
		/// <param name="value">targeted value</param>
		/// <param name="color">color of value is put here</param>
		/// <returns>true - ok, false - fail</returns>
		public bool GetColorByValue( double value, out Color color )
		{
			color = ChartExtensions.ToColor( ColorRD.Transparent );

			// always call to update in case they have changed.
			if( m_listStepsActual.Count != (m_listSteps != null ? m_listSteps.Count : 0) )
				UpdateStepsActual();
			
			int iSteps = m_listStepsActual.Count;

			if( iSteps == 0 )
				return false;

			if( iSteps == 1 )
			{
				color = m_listStepsActual[0].m_colorUI;
				return true;
			}

			if( m_Parent is SurfaceSeries3DBase )
			{
				SurfaceSeries3DBase surface = (SurfaceSeries3DBase)m_Parent;
				// The value goes through the same view mapping as the step heights so that both
				// are compared in one space.
				value = (surface.m_Parent as ElvaRo.WinForms.Charting.Views.View3D.View3D).Point3DToCoordW( 0.0, value, 0.0, surface ).Y;
			}

			if( m_type == PaletteType.Gradient )
			{
				for( int i = 0; i < iSteps; i++ )
				{
					if( value <= m_listStepsActual[i].m_dMaxValue )
					{
						if( i > 0 )
						{
							// Fraction between neighbouring steps, scaled to 0..100 for
							// Interpolate. Example: steps at 25 and 50 and value 30 give 20. The
							// strictly rising order ensures the divisor is never zero.
							double dUnits = (value-m_listStepsActual[i-1].m_dMaxValue) / (m_listStepsActual[i].m_dMaxValue-m_listStepsActual[i-1].m_dMaxValue) * 100.0;
							color = ChartExtensions.ToColor( m_listStepsActual[i-1].m_colorRD.CalculateGradient( m_listStepsActual[i].m_colorRD, dUnits ) );
							return true;
						}
						else
						{
							// Values at or below the lowest step get its colour without blending.
							color = m_listStepsActual[i].m_colorUI;
							return true;
						}
					}
				}

				// Values above the highest step get the top colour but the method still returns
				// false.
				color = m_listStepsActual[iSteps-1].m_colorUI;

			}
			else if( m_type == PaletteType.Uniform )
			{
				for( int i = 0; i < iSteps; i++ )
				{
					if( value <= m_listStepsActual[i].m_dMaxValue )
					{
						color = m_listStepsActual[i].m_colorUI;
						return true;
					}
				}

				color = m_listStepsActual[iSteps-1].m_colorUI;
			}

			return false;
		}

		/// <summary>
		/// OnParentChanged method.
		/// </summary>
		/// <returns>true - ok, false - fail</returns>
		internal override bool ChangeParentChartNode( IChartNodeInt newOwner )
		{
			bool bRet = base.ChangeParentChartNode( newOwner );

			if( m_listSteps != null )
			{
				foreach( PaletteStep step in m_listSteps )
				{
					if( step != null )
						bRet |= step.ChangeParentChartNode( this );	
				}		
			}

			int iListCount = (m_listSteps != null ? m_listSteps.Count : 0);
			if( m_listStepsActual != null )
				bRet |= (iListCount != m_listStepsActual.Count);
			m_iListStepLastCount = iListCount;

			if( bRet )
				UpdateStepsActual();

			return bRet;
		}

		/// <summary>
		/// OnChildChanged
		/// </summary>
		internal override void ExecPropertyChanged( object objSource, object objChild, uint iMessage, string strMessage )
		{
			if( objChild is PaletteStep )
				UpdateStepsActual();

			// call parent
			base.ExecPropertyChanged( this, objChild, iMessage, strMessage );
		}

		[OnDeserialized]
		protected void OnDeserialized( StreamingContext context )
		{
			//actual steps may refer to deserialization trash-> clear
			m_listStepsFiltered = new List<PaletteStep>();
			m_listStepsActual = new List<PaletteStep>();
		}

		public override string ToString()
		{
			return "";
		}

		/// <summary>
		/// Create default steps. Use this method, if you want to initialize steps before constructing the object.
		/// </summary>
		/// <returns></returns>
		public static List<PaletteStep> CreateDefaultSteps()
		{
			// These steps have no owner; they are connected when assigned through Steps.
			List<PaletteStep> steps = new List<PaletteStep>( 4 );
			steps.Add( new PaletteStep(){ Color = ChartExtensions.ToColor( ColorRD.Red ), MaxValue = 25.0 } );
			steps.Add( new PaletteStep(){ Color = ChartExtensions.ToColor( ColorRD.Blue ), MaxValue = 50.0 } );
			steps.Add( new PaletteStep(){ Color = ChartExtensions.ToColor( ColorRD.Lime ), MaxValue = 75.0 } );
			steps.Add( new PaletteStep(){ Color = ChartExtensions.ToColor( ColorRD.White ), MaxValue = 100.0 } );

			return steps;
		}

		#region properties

		/// <summary>
		/// Palette steps.
		/// </summary>
		[Description( "Palette steps.")]
		public List<PaletteStep> Steps
		{
			get{ return m_listSteps; }
			set
			{
				// Any previously held steps are disposed and cleared first, unless the list
				// assigned is the one already held.
				if( !object.ReferenceEquals( value, m_listSteps ) )
					ResetToDefaultSteps();

				m_listSteps = value;

				if( m_listSteps != null )
				{
					foreach( PaletteStep step in m_listSteps )
					{
						if( step != null )
							step.ChangeParentChartNode( this );
					}
				}
				else
				{
					// create default
					InitDefaultSteps();
				}

				UpdateStepsActual();
				ExecPropertyChanged( this, this, 0x00, "" );
			}
		}
		
		/// <summary>
		/// Step minimum value.
		/// </summary>
		[Description( "Step minimum value.")]
		[DefaultValue( typeof(double), "0" )]
		public double MinValue
		{
			get{ return m_dMinValue; }
			set
			{
				m_dMinValue = value;

				// Only the filtered list is refreshed here; the actual list is not rebuilt.
				UpdateStepsPassThroughPalette();
				ExecPropertyChanged( this, this, 0x00, "" );			
			}
		}

		/// <summary>
		/// Palette coloring type.
		/// </summary>
		[Description( "Palette coloring type." )]
		[DefaultValue( PaletteType.Gradient )]
		public PaletteType Type
		{
			get
			{  return m_type; }
			set
			{
				m_type = value;
				ExecPropertyChanged( this, this, 0x00, "" );
			}
		}

		/// <summary>
		/// Show palette step minimum label.
		/// </summary>
		[DefaultValue( true )]
		[Description( "Show palette step minimum label." )]
		public bool ShowMinValueLegendLabel
		{
			get{ return m_bShowMinValueLegendLabel; }
			set{ m_bShowMinValueLegendLabel = value; 

				ExecPropertyChanged( this, this, 0x00, "" );
			}
		}
		#endregion
	}
}
