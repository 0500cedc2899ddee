/*
 * Implements a chart Y axis as a WPF dependency object. It converts values to vertical pixels
 * inside its graph segment and back, on a linear or log scale, optionally reversed. It also
 * chooses label values and formats, and sizes the horizontal room needed by labels, ticks, title,
 * units and the scale nib. Label state lives in shared cached fields: mucrn holds values, mudil,
 * mudgg and mudgh hold formats, mucsg holds the widest label and mucri the label step. muegl and
 * FreeDrawData clear these fields so the next measure rebuilds them. Fit gathers per-series Y
 * ranges in parallel, merges bar extents and applies a margin.
 */
#pragma warning disable CS0600
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.Views;

namespace ElvaRo.WPF.ChartingMVVM.Axes
{
	/// <summary>
	/// Y-axis class.
	/// </summary>
	[Serializable]
	[Description("Y-axis class.")]
	public class AxisY : AxisXYBase
	{
		internal bool m_bAllowAutoYFit = true;					// If automatic fitting of the view is allowed. This is a dependency property.
		internal double	m_dPositionInPercents = 0.0;				// Position of y-axis as percents of the XY graph width. This is a dependency property.
		internal int				m_iPositionOffset = 0;					// Position offset, which shifts the axis by pixel count set. This is a dependency property.
		internal AlignmentHorizontal m_enumAlignment = AlignmentHorizontal.Left;			// Axis alignment from its calculated position. This is a dependency property.
		
		internal ViewXY.MiniScale	m_miniScale = null;						// Specifies miniature scale symbol. This is a dependency property.
		
		[NonSerialized] internal PointLineSeriesBase
							mtwtf = null;					// From which series is the palette retrieved for Y value range. This is a dependency property.
		internal bool		m_bUsePalette = true;					// If use palette

		internal AxisYTitle	m_title;								// Axis title text object. This is a dependency property.
		internal AxisYTitle	m_units;								// Axis units text object. This is a dependency property.

		internal int				m_iSegmentIndex;																		// Axis segment index. Used only with YAxesLayout Segmented. The first index is 0. This is a dependency property.
		internal YAxisExplicitAutoPlacementSide	m_eExplicitAutoPlacementSide;											// Axis automatic location, when YAxisAutoPlacement is Explicit. This is a dependency property.

		[NonSerialized] internal float	mudhu = -1.0f;	// calculated axis thickness 
		/// <summary>
		/// mudiv sets this flag. It stays false unless labels are visible and either spacing is
		/// automatic or at least one label value lies inside the current range. Only when it is
		/// true does the label width count toward the axis thickness.
		/// </summary>
		[NonSerialized] internal bool 	mudhv = true;	// axis shows labels

		[NonSerialized] internal ViewXY.ViewXY	mtxij = null;		// owner
		/// <summary>
		/// SetSegmentIndex keeps this pointing at the layout segment with the current index, or
		/// null when the index is outside the segment list. It is left untouched when the owner has
		/// no layout or segment list.
		/// </summary>
		[NonSerialized] internal ViewXY.YAxisSegment	mudhr;		// y-axis segment that this axis is targeting

		/// <summary>
		/// FreeDrawData releases these four resources through jjkrh.mttkg and then sets each of
		/// them to null.
		/// </summary>
		[NonSerialized] internal jjksk	mtxdg;
		[NonSerialized] internal jjksk	mtxdh;
		[NonSerialized] internal jjksk	mucwq;
		[NonSerialized] internal jjksk	mudhs;

		[NonSerialized] internal jjkuc		mudcn;
		[NonSerialized] internal jjkuc		mudco;

		/// <summary>
		/// When this list is non-null and bars are grouped by location, GetBarsMinMaxOfThisYAxis
		/// reads the stacked sums from these groups instead of rebuilding them from the series.
		/// </summary>
		[NonSerialized] internal List< jjkuc >	mudht;

		/// <summary>
		/// mudjb captures a snapshot only while this is true and then clears it, so repeated mudjb
		/// calls keep the first snapshot. mudjc restores the snapshot and sets the flag back to
		/// true.
		/// </summary>
		[NonSerialized] bool						m_bMayStoreState = true;		// Stored scale state for print
		[NonSerialized] jjkxh						m_storedState;

		/// <summary>
		/// m_iLabelHeight through m_dLabelAngle form mudir's measure cache. The font family, style,
		/// size, weight, value type and angle seen at the last measure are kept with the resulting
		/// width and height. A match on all of them returns the stored extents without measuring.
		/// </summary>
		[NonSerialized] int							m_iLabelHeight = -1;			// label maximum vertical extent in pixels
		[NonSerialized] int							m_iLabelWidth = -1;			// label maximum horizontal extent in pixels
		[NonSerialized] string						m_labelFontFamily = null;		// label font family name
		[NonSerialized] float						m_fLabelFontSize = -1.0f;		// label font size
		[NonSerialized] int							m_iLabelFontStyle = -1;			// label font style
		[NonSerialized] jjkom						m_labelFontWeight;	// label font weight
		[NonSerialized] AxisValueType				m_labelValueType = AxisValueType.DateTime;		// series label value type
		/// <summary>
		/// Double.MaxValue starts the angle key at a value ordinary label angles do not take, so
		/// mudir's first cache comparison fails and it measures.
		/// </summary>
		[NonSerialized] double						m_dLabelAngle = Double.MaxValue;			// rotation angle of labels
		/// <summary>
		/// mudiv stores the measured width of the visible title here through MeasureTitle. It is 0
		/// when the title is null or hidden, and FreeDrawData resets it to -1.
		/// </summary>
		[NonSerialized] internal float				mudig;		// Minor segment title
		/// <summary>
		/// After mudiv this holds the measured units width plus 4 pixels. FreeDrawData resets it to
		/// -1.
		/// </summary>
		[NonSerialized] internal float				mudih;		// Major segment title
		[NonSerialized] internal float				muddd;		// As top segment title

		/// <summary>
		/// mudii, mudij and mudik cache the segment height and top found by
		/// GetGraphSegmentTopAndHeight. The cache is consulted only while mudii is true and mudij
		/// is non-zero, and FreeDrawData clears mudii.
		/// </summary>
		[NonSerialized] internal bool				mudii = false;		// Has segment values
		[NonSerialized] internal float				mudij;
		[NonSerialized] internal float				mudik;

		/// <summary>
		/// This is the label format string in current use. When it is null or empty, mtvon and
		/// mudir derive a new one. mudiy clears it together with mudgg and mudgh.
		/// </summary>
		[NonSerialized] internal string				mudil = null;

		[NonSerialized] internal RenderingDefinitions.PointFloat[]	mudim = null;	// 2 pixel stuff

		[NonSerialized] internal float				mudin;

		/// <summary>
		/// Public constructor for Axis.
		/// </summary>
		public AxisY():
			base()
		{
			// Construct runs the base setup and then ApplyDefaults, so the new axis gets its own
			// mini scale, title and units.
			Construct();
		}

		/// <summary>
		/// Public constructor for Axis.
		/// </summary>
		/// <param name="owner">
		/// <see cref="ViewXY">View</see> that owns this axis.</param>
		public AxisY(ViewXY.ViewXY owner):
			base(owner)
		{
			// Order axes
			if( null != owner && null != owner.m_listYAxes )
			{
				// Clears mucyp on each axis already in the owner's list before the new axis is set
				// up. Nothing is touched when there is no owner or no list.
				foreach( AxisY axis in owner.m_listYAxes )
				{// Clear first
					axis.mucyp = false;
				}
			}
			// The owner is stored before Construct runs. This overload does not add the axis to
			// the owner's list.
			mtxij = owner;

			Construct();
		}

		/// <summary>
		/// Public constructor for Axis.
		/// </summary>
		/// <param name="owner">
		/// <see cref="ViewXY">View</see> that optionally owns this axis.</param>
		/// <param name="attachToView">
		/// If true, <see cref="ViewXY.AxesYList">Axis list</see> of view will automatically contain this axis.</param>
		public AxisY(ViewXY.ViewXY owner, bool attachToView):
			base(owner)
		{
			// This overload stores the owner before the mucyp loop, in the reverse order of the
			// one-argument overload. The loop only writes mucyp on the other axes and never reads
			// mtxij, so both orders give the same state.
			mtxij = owner;

			// Order axes
			if( null != owner && null != owner.m_listYAxes )
			{
				foreach( AxisY axis in owner.m_listYAxes )
				{// Clear first
					axis.mucyp = false;
				}
			}

			Construct();

			// The axis adds itself to the owner's list only after construction has finished, and
			// only when attachToView is true and an owner was given.
			if( attachToView && null != mtxij )
			{
				mtxij.m_listYAxes.Add(this);
			}
		}

		/// <summary>
		/// Runs when this node is taken out of a collection. When mtqxf is set and the chart's view
		/// has a Y-axis list, the node is also removed from that list. The cast assumes the node is
		/// an AxisY and throws for any other node type.
		/// </summary>
		internal override void muegk(ChartNode node)
		{
			// If gets removed from collection, should be removed from chart
			if( mtqxf && mtucu != null && mtucu.Chart != null && mtucu.Chart.m_viewXY.m_listYAxes != null )
			{
				mtucu.Chart.m_viewXY.m_listYAxes.Remove((AxisY)node);
			}
		}

		/// <summary>
		/// Releases the resources of the axis.
		/// </summary>
		/// <param name="disposing">If managed resources are disposed.</param>
		protected override void Dispose(bool disposing)
		{
			// Owned children are disposed only on the managed path. The references below are
			// cleared on both paths, so a disposed axis no longer reaches its view or its
			// children.
			if( disposing )
			{
				FreeDrawData();
				
				// Dispose owned objects
				if( m_miniScale != null )
				{
					m_miniScale.Dispose();
				}
				if( m_title != null )
				{
					m_title.Dispose();
				}
				if( m_units != null )
				{
					m_units.Dispose();
				}
            }
			// The palette series is dereferenced here but not disposed, unlike the title, units
			// and mini scale.
			mtwtf = null;		// Created externally						
			m_title = null;
			m_units = null;

			mtxij = null;

			m_miniScale = null;
			m_labelFontFamily = null;
			
			// Base disposal runs last, after this class has released what it owns.
			base.Dispose(disposing);
		}

		/// <summary>
		/// Creates an empty title for axis.
		/// Chages title to a new empty instance.
		/// </summary>
		protected virtual void CreateTitle()
		{
			// The old title is disposed here rather than in OnTitleChanged. When SetCurrentValue
			// fires that callback, m_title already is the new object, so the callback takes its
			// same-instance branch and only calls muegn on the title, without calling mtvhe.
			if( m_title != null )
			{
				m_title.Dispose();				
			}
			m_title = new AxisYTitle(this, jjktj.mtumj);
			SetCurrentValue(TitleProperty, m_title);
		}
		
		/// <summary>
		/// Creates new units.
		/// Changes m_units to a new intance.
		/// </summary>
		protected virtual void CreateUnits()
		{
			// The previous units object is disposed first. OnUnitsChanged will not dispose it,
			// because by the time SetCurrentValue fires, m_units already is the new object.
			if( m_units != null )
			{
				m_units.Dispose();
			}
			m_units = new AxisYTitle(this, jjktj.mtumk);
			// Backing fields are set first and then mirrored into the dependency properties below.
			// Internal code reading the fields and callers reading the properties therefore see
			// the same defaults: hidden, angle 0, shadow off, aligned left and top, text "Unit".
			m_units.m_bVisible = false;
			m_units.m_dAngle = 0.0;
			ChartTools.mtufp(ref m_units.m_colorUI, DefaultColors.mtujp, ref m_units.mtsnw);
			m_units.m_shadow.m_style = TextShadowStyle.Off;
			m_units.m_enumHorizAlign = YAxisTitleAlignmentHorizontal.Left;
			m_units.m_enumVertAlign = YAxisTitleAlignmentVertical.Top;
			m_units.m_strTitleText = "Unit";

			m_units.SetCurrentValue( TitleBase.VisibleProperty, m_units.m_bVisible );
			m_units.SetCurrentValue( TitleBase.AngleProperty, m_units.m_dAngle );
			m_units.SetCurrentValue( TitleBase.ColorProperty, m_units.m_colorUI);
			m_units.m_shadow.SetCurrentValue( TextShadow.StyleProperty, m_units.m_shadow.m_style );
			m_units.SetCurrentValue( AxisYTitle.HorizontalAlignProperty, m_units.m_enumHorizAlign );
			m_units.SetCurrentValue( AxisYTitle.VerticalAlignProperty, m_units.m_enumVertAlign );
			m_units.SetCurrentValue( TitleBase.TextProperty, m_units.m_strTitleText );

			// Publishing the new instance reaches OnUnitsChanged's same-instance branch, which
			// only attaches it with muegn.
			SetCurrentValue(UnitsProperty, m_units);
		}

		/// <summary>
		/// Creates a new <see cref="AxisScaleNib"/>.
		/// </summary>
		protected override void CreateScaleNib()
		{
			// The base nib is created first and then resized to 8 high by 3 wide. Its width later
			// counts as the nib extent in mudiv's thickness calculation.
			base.CreateScaleNib();
			m_scaleNib.m_size.m_dHeight = 8.0;
			m_scaleNib.m_size.m_dWidth = 3.0;
			m_scaleNib.m_size.mtucq();
		}

		private void CreateMiniScale()
		{
			if( m_miniScale != null )
			{
				m_miniScale.Dispose();				
			}
			// A fresh mini scale starts hidden. The hidden state goes both into its field and into
			// its Visible property before it is published on MiniScaleProperty.
			m_miniScale = new ViewXY.MiniScale(this);
			m_miniScale.m_bVisible = false;
			m_miniScale.SetCurrentValue(ViewXY.MiniScale.VisibleProperty, m_miniScale.m_bVisible);

			SetCurrentValue(MiniScaleProperty, m_miniScale);
		}
		
		[System.Runtime.Serialization.OnDeserialized]
		protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
		{
			// Field initializers do not run when the serialization formatter rebuilds an object.
			// The non-serialized caches are therefore put back to the sentinels their declarations
			// use, so the first measure after loading recomputes label extents.
			mudhu = -1.0f;
			m_bMayStoreState = true;
			m_iLabelHeight = -1;
			m_fLabelFontSize = -1.0f;
			m_iLabelFontStyle = -1;
			m_labelFontWeight = jjkom.mtpzm;
			m_labelValueType = AxisValueType.DateTime;
			m_dLabelAngle = Double.MaxValue;
			// The units colour field is rebuilt from the serialized m_units.mtsnw value through
			// jjkrh.mttmc.
			m_units.m_colorUI = jjkrh.mttmc(m_units.mtsnw);
		}

		/// <summary>
		/// Attaches the axis to a parent. mtxij becomes the parent when it is a ViewXY and null
		/// otherwise. Title, units and mini scale are then attached to this axis, and the result is
		/// true if the base call or any child call reported true.
		/// </summary>
		internal override bool muegn(IChartNodeInt parent)
		{
			bool bInitialized = base.muegn(parent);

			// cast to view
			mtxij = parent as ViewXY.ViewXY;

			if( m_title != null )
			{
				// The child call sits on the left of || so it always runs. With the operands
				// swapped, a true bInitialized would skip attaching the child.
				bInitialized = m_title.muegn(this) || bInitialized;
			}
			if( m_units != null )
			{
				bInitialized = m_units.muegn(this) || bInitialized;
			}
			if( m_miniScale != null )
			{
				bInitialized = m_miniScale.muegn(this) || bInitialized;
			}

			return bInitialized;
		}

		internal override void muegl(object source, object value, uint flags, string name)
		{
			// Every change notification first drops the cached label formats, so the next layout
			// derives them again from the new settings.
			mudiy();

			base.muegl(source, value, flags, name);
		}

		///////////////////////////////////////////////////////////////////////////////////////////////////
		// PRIVATE METHODS

		/// <summary>
		/// Change miniscale to new instance and free old
		/// </summary>
		/// <param name="miniScale"></param>
		private void SetMiniScale(ViewXY.MiniScale miniScale)
		{
			// The old mini scale is disposed only when a different instance replaces it, so
			// assigning the same object again keeps it alive. A null argument disposes the old one
			// and leaves none.
			if( m_miniScale != null && m_miniScale != miniScale )
			{
				m_miniScale.Dispose();
			}
			m_miniScale = miniScale;

			if( m_miniScale != null )
			{
				m_miniScale.muegn(this);
			}
		}

		/// <summary>
		/// Change title to new instance and free old
		/// </summary>
		/// <param name="title"></param>
		private void SetTitle( AxisYTitle title )
		{
			// Same rule as SetMiniScale: the old title is disposed only when another instance
			// replaces it, and a non-null new title is attached to this axis.
			if( m_title != null && m_title != title )
			{
				m_title.Dispose();
			}
			m_title = title;

			if( m_title != null )
			{
				m_title.muegn(this);
			}
		}

		/// <summary>
		/// Change units to new instance and free old
		/// </summary>
		/// <param name="title"></param>
		private void SetUnits( AxisYTitle title )
		{
			// Same replace-and-attach rule as SetTitle, applied to the units object.
			if( m_units != null && m_units != title )
			{
				m_units.Dispose();
			}
			m_units = title;

			if( m_units != null )
			{
				m_units.muegn(this);
			}
		}

		/// <summary>
		/// Sets the segment index and looks up the targeted segment.
		/// </summary>
		/// <param name="segmentIndex"></param>
		private void SetSegmentIndex( int segmentIndex )
		{
			// The index is stored even when no layout exists yet. Example: with 3 segments, index
			// 2 selects the last one, while 3 or -1 sets mudhr to null.
			m_iSegmentIndex = segmentIndex;

			if(mtxij != null && mtxij.m_axisLayout != null && mtxij.m_axisLayout.m_listYAxisSegments != null)
			{
				if( 0 <= m_iSegmentIndex && m_iSegmentIndex < mtxij.m_axisLayout.m_listYAxisSegments.Count )
				{
					mudhr = mtxij.m_axisLayout.m_listYAxisSegments[m_iSegmentIndex];
				}
				else
				{
					mudhr = null;
				}
			}
		}
		
		//////////////////////////////////////////////////////////////////////////////////////////////////////////
		//	INTERNAL METHODS

		/// <summary>
		/// Does the axis have valid ticks
		/// </summary>
		/// <returns></returns>
		internal bool mudiq()
		{
			// Label values must exist. When labels are visible and formatted automatically, mucsg
			// must also be non-negative and the fallback format must be non-empty. That format is
			// mucsn when mucti() is true and mucsm otherwise; ApplyDefaults copies these two from
			// the time and number formats.
			bool ok = null != mucrn;
			if( m_bAutoFormatLabels && m_bLabelsVisible )
			{
				ok &= 0.0f <= mucsg; 
				ok &= mucti() ? !String.IsNullOrEmpty(mucsn) : !String.IsNullOrEmpty(mucsm);
			}
			return ok;
		}
	
		internal void mtvon(float segmentHeight)
		{
			// Because && binds tighter than ||, the method returns at once when mtqcj is null, or
			// when a format is already cached and label values exist. mudir nulls mudil before
			// calling, so in that path the method does the work.
			if(mtqcj == null || !String.IsNullOrEmpty(mudil)
				 && mucrn != null)
			{
				return;
			}

			if( m_bAutoFormatLabels )
			{
				double dRest = 0.0;
				// xd is the division step mucqj finds for this segment height. mucts derives a
				// label format from it.
				double xd = mucqj(segmentHeight, out _, mtqcj.mtuvd);
				string s = mudil;
				if( mucrn != null && 1 < mucrn.Length )
				{
					string s1 = FormatAxisValue(mucrn[0], s, s, true);
					string s2 = FormatAxisValue(mucrn[1], s, s, true);
					int i = 2;
					// When the first two label values print identically, the step is halved and a
					// finer format is derived. The loop runs at most twice: i goes 2→1, then 1→0,
					// then the test 0 < 0 fails. Example: values 1.0 and 1.2 that both print as
					// "1" trigger a halving.
					while( s1 == s2 && 0 < i-- )
					{
						xd /= 2.0;
						mucts(xd, ref s, ref dRest, double.NaN);
						s1 = FormatAxisValue(mucrn[0], s, s, true);
						s2 = FormatAxisValue(mucrn[1], s, s, true);
					}
				}
				else
				{
					mucts(xd, ref s, ref dRest, double.NaN);
				}
				// The derived format becomes both the current format and the number format. For
				// time values (mucti() true), the time format is taken from mucsn.
				mudil = s;
				mudgg = s;
				if( mucti() )
				{
					mudgh = mucsn;
				}
			}
			else
			{
				// With manual formatting, the user's number and time formats are used as they are.
				// The current format follows mucsn for time values and the number format
				// otherwise.
				mudgg = m_strLabelsNumberFormat;
				mudgh = m_strLabelsTimeFormat;
				if( mucti() )
				{
					mudil = mucsn;
				}
				else
				{
					mudil = m_strLabelsNumberFormat;
				}
			}
		}
	
		internal double[] mucqi(float length, out string format, LanneRen.wjugf measure)
		{
			// mucqj overwrites divCount, and only its returned step is used. muctr then lays out
			// label values between the current minimum and maximum with that step and returns the
			// matching format.
			int divCount = 1;
			double d = mucqj(length, out divCount, measure);
			return muctr(d, m_dMinimum, m_dMaximum, out format);
		}

		internal (int left, int right) mudir(bool isVisible)
		{
			// Returns the widest and tallest label in pixels, in that order. The cached pair is
			// returned directly when font family, style, size, weight, value type and label angle
			// all match the last measure and mucsg is positive.
			if( m_labelFontFamily == m_labelsFont.mtssp
					&& m_iLabelFontStyle == (int)m_labelsFont.mtrvv
					&& m_fLabelFontSize == m_labelsFont.mtpwr
					&& m_labelFontWeight == m_labelsFont.mtssq
					&& m_labelValueType == m_valueType
					&& m_dLabelAngle == m_dLabelsAngle 
					&& 0.0 < mucsg )
			{
				return (m_iLabelWidth, m_iLabelHeight);
			}

			// A non-positive mucsg also invalidates mucri, forcing mucqj to measure the label
			// height again.
			if( mucsg <= 0 )
			{
				mucri = -1;
			}

			// Without mtqcj, or without its m_rd, or while hidden with no mtqcj.mtuzw, a fixed 20
			// by 20 is returned. The cache key is not updated in these cases, so the next call
			// tries again.
			if( mtqcj == null )
			{
				return (20, 20);
			}

			if( mtqcj.m_rd == null )
			{
				return (20, 20);
			}

			if( !isVisible
					&& mtqcj.mtuzw == null )
			{
				return (20, 20);
			}

			// The segment height drives how many labels fit, so it is read before any label values
			// are computed.
			GetGraphSegmentTopAndHeight(out _, out float fSegHeight);

			string s1 = mudgg;
			string s2 = mudgh;
			string s = mudil;
			// Label values and formats are rebuilt when no format is cached or mucsg is negative
			// (FreeDrawData sets -1).
			if( string.IsNullOrEmpty( s ) 
					|| 0.0f > mucsg )
			{
				// Nulling the format keeps mtvon from taking its early return, so it derives a new
				// format for this segment height.
				mudil = null;
				mtvon(fSegHeight);
				s = mudil;
				if( m_bAutoFormatLabels )
				{
					s1 = mudgg;
					s2 = mudgh;
				}
				else
				{
					s1 = m_strLabelsNumberFormat;
					s2 = m_strLabelsTimeFormat;
				}
				// CalculateLabelValues updates mucsg through ref to the widest label it measured.
				mucrn = CalculateLabelValues(ref mucsg, fSegHeight, mtqcj.mtuvd);
				mtyin = true;
			}
			
			// Every label is formatted, measured and folded into a running maximum. Width and
			// height restart at 0 here, so only the current labels count.
			if( null != mucrn
					&& 0 != mucrn.Length )
			{
				m_iLabelWidth = 0;
				m_iLabelHeight = 0;
				for( int i=0; i < mucrn.Length; i++ )
				{
					double d = mucrn[i];
					string a = "";
					// Number values go through mucub with the time and number formats. Time and
					// DateTime values go through TimeString with the time format. Any other type
					// uses FormatAxisValue with the current format when auto formatting, or with
					// the number format otherwise.
					if( AxisValueType.Number == m_valueType )
					{
						a = mucub(d, s2, s1, out _);
					}
					else if( AxisValueType.Time == m_valueType || AxisValueType.DateTime == m_valueType )
					{
						a = TimeString(d, s2);
					}
					else if( m_bAutoFormatLabels )
					{
						a = FormatAxisValue(d, s2, s, true);
					}
					else
					{
						a = FormatAxisValue(d, s2, s1, true);
					}
					if( !String.IsNullOrEmpty(a) )
					{
						// A literal backslash-n in a format result becomes a real line break, so
						// multi-line labels are measured at their true height.
						a = a.Replace(@"\n", "\n");
						RectangleRD rd = mtqcj.mtuvd(a, m_labelsFont );

						// jjkvf.mtxdd combines the measured rectangle with the label angle. Its
						// result for direction (0,1) feeds the height and for (1,0) the width,
						// each rounded up to whole pixels.
						float fLength = jjkvf.mtxdd(rd, m_dLabelsAngle, new SharpDX.Vector2(0.0f, 1.0f));
						m_iLabelHeight = (int)Math.Max( m_iLabelHeight, Math.Ceiling(fLength));
						fLength = jjkvf.mtxdd(rd, m_dLabelsAngle, new SharpDX.Vector2(1.0f, 0.0f));
						m_iLabelWidth = (int)Math.Max( m_iLabelWidth, Math.Ceiling(fLength) );
					}
				}
			}
			// The key is stored only after a full measure, so an unchanged font and angle hit the
			// cache on the next call.
			m_labelFontFamily = m_labelsFont.mtssp;
			m_labelFontWeight = m_labelsFont.mtssq;
			m_fLabelFontSize = m_labelsFont.mtpwr;
			m_iLabelFontStyle = (int)m_labelsFont.mtrvv;
			m_labelValueType = m_valueType;
			m_dLabelAngle = m_dLabelsAngle;
			return (m_iLabelWidth, m_iLabelHeight);
		}

		/// <summary>
		/// Calculates the automatic division size.
		/// </summary>
		/// <param name="length"></param>
		/// <param name="divCount"></param>
		/// <param name="rd"></param>
		/// <returns></returns>
		internal double mucqj(float length, out int divCount, LanneRen.wjugf rd)
		{
			//////////////////////
			// DEFAULT FORMATS
			string s = mucti() ? mucsn : mucsm; // Specific formats or default
			// Returns the value step between labels for a segment of the given pixel length and
			// reports the label count through divCount. As side effects it refreshes mucri, the
			// label height in pixels, and with auto formatting also the cached formats mudil and
			// mudgg or mudgh.
			int iDivCount;
			double div;

			// mucri <= 0 means the label height is unknown; FreeDrawData and mudir set -1. A first
			// format is then derived, and the minimum and maximum labels are measured.
			if ( mucri <= 0 )
			{
				if( m_bAutoFormatLabels )
				{
					int n = m_iGridDivCount;
					if( m_bAutoDivSpacing )
					{
						if( !String.IsNullOrEmpty(mudil) )
						{
							s = mudil;
						}
						// n estimates how many labels fit: length divided by the height of the
						// maximum label, minus one, and at least 1. Example: 400 pixels and
						// 20-pixel labels give 20 - 1 = 19, and the format then comes from the
						// step (max - min) / 19.
						n = (int)(length / rd( m_dMaximum.ToString( s, System.Globalization.CultureInfo.InvariantCulture), m_labelsFont ).Height); // divides using height
						n = n - 1;
						if( 1 > n )
						{
							n = 1;
						}
					}
					string s2 = "";
					double d = 0.0;
					mucts((m_dMaximum - m_dMinimum) / n, ref s2, ref d, double.NaN);
					s = s2;
					if( mucti() )
					{
						mudgh = s2; // time format string
					}
					else
					{
						mudgg = s2; // number format string
					}
					mudil = s;
				}
				// The taller of the minimum and maximum labels, combined with the label angle,
				// sets mucri, rounded up to whole pixels.
				RectangleRD rd1 = rd(m_dMaximum.ToString( s, System.Globalization.CultureInfo.InvariantCulture), m_labelsFont);
				RectangleRD rd2 = rd(m_dMinimum.ToString( s, System.Globalization.CultureInfo.InvariantCulture), m_labelsFont);
				float linelength = 0;
				if (rd2.Height < rd1.Height)
				{
					linelength = jjkvf.mtxdd(rd1, m_dLabelsAngle, new SharpDX.Vector2(0.0f, 1.0f));
				}
				else
				{
					linelength = jjkvf.mtxdd(rd2, m_dLabelsAngle, new SharpDX.Vector2(0.0f, 1.0f));
				}
				mucri = (int)Math.Ceiling((double)linelength);
			}
			iDivCount = 0;
			if ( m_bAutoDivSpacing )
			{
				// Example with auto spacing: length 400, mucri 20 and 50 percent extra space give
				// 400 / 30 = 13.3, truncated to 13, minus one, so 12 divisions. Without auto
				// spacing, the length is divided by m_iGridDivCount instead.
				iDivCount = ( int )(length / ((mucri) * (100.0 + m_dAutoDivSpacePercent) / 100.0)) - 1;
			}
			else
			{
				iDivCount = (int)((double)length / (double)m_iGridDivCount) - 1;
			}
			if ( iDivCount > 0 )
			{
				// With auto formatting, the format is refined for the new count and mucri is
				// measured again with it. The count is then rebuilt from the new mucri, but never
				// drops below the number of label values already in mucrn.
				if ( m_bAutoFormatLabels )
				{
					double dRest = 0.0;
					mucts((m_dMaximum - m_dMinimum) / iDivCount, ref s, ref dRest, double.NaN);
					mudil = s;
					RectangleRD rd2 = rd(m_dMaximum.ToString( s, System.Globalization.CultureInfo.InvariantCulture), m_labelsFont);
					RectangleRD rd3 = rd(m_dMinimum.ToString( s, System.Globalization.CultureInfo.InvariantCulture), m_labelsFont);
					float linelength = 0.0f;
					if (rd3.Height < rd2.Height)
					{
						linelength = jjkvf.mtxdd(rd2, m_dLabelsAngle, new SharpDX.Vector2(0.0f, 1.0f));
					}
					else
					{
						linelength = jjkvf.mtxdd(rd3, m_dLabelsAngle, new SharpDX.Vector2(0.0f, 1.0f));
					}
					mucri = (int)Math.Ceiling((double)linelength);
					int intt3 = (int)((m_dMaximum - m_dMinimum) / dRest) + 1;
					if( m_bAutoDivSpacing )
					{
						intt3 = (int)(length / ( (mucri) * (100.0 + m_dAutoDivSpacePercent) / 100.0)) - 1;
					}
					else
					{
						intt3 = (int)((double)length / (double)(mucri)) - 1;
					}
					
					if( mucrn != null )
					{
						iDivCount = Math.Max(intt3, (mucrn).Length);					
					}
					else
					{
						iDivCount = intt3;
					}
					// The format is derived once more from the final count, so mudil matches the
					// step actually returned.
					mucts((m_dMaximum - m_dMinimum) / iDivCount, ref s, ref dRest, double.NaN);
					mudil = s;
				}
			}
            
			// A count of 0 or 1 gives a single step over the whole range. Otherwise the range is
			// split evenly: for example 0 to 100 with 12 divisions gives 8.33. The step's
			// magnitude is kept at least m_cdDIT.
			if ( iDivCount <= 1)
			{
				div = ( m_dMaximum - m_dMinimum );
			}
			else
			{
				div = ( m_dMaximum - m_dMinimum ) / iDivCount;
			}
			div = Math.Max(Math.Abs( div ), m_cdDIT);
        
			divCount = iDivCount;
			// One more label is counted when the maximum lies on a step boundary within m_cdDIT.
			// Example: maximum 100 and step 25 give 100 % 25 = 0, so 4 divisions report 5.
			if ( m_dMaximum % div <= m_cdDIT )
			{
				divCount += 1;
			}

			return div;
		}

		/// <summary>
		/// Converts a screen coordinate to an axis value.
		/// </summary>
		/// <param name="coordY"></param>
		/// <param name="value"></param>
		/// <param name="useDIP">
		/// If use DIP sizing or PX sizing.
		/// </param>
		/// <returns></returns>
		public bool CoordToValue(float coordY, out double value, bool useDIP = true)
		{
			// Inverse
			return muddw(useDIP ? Extensions.Extensions.DipToPx(coordY, false) : coordY, out value);
		}

		/// <summary>
		/// Converts a pixel Y to a value through the current segment. It needs both the owner view
		/// and mtqcj; without them it reports false with value 0.
		/// </summary>
		internal bool muddw(float coord, out double value)
		{
			if(mtxij != null && mtqcj != null)
			{
				GetGraphSegmentTopAndHeight(out float fSegTop, out float fSegHeight);
				value = mucxh(coord, fSegTop, fSegHeight);
				return true;
			}
			value = 0.0;
			return false;
		}

		/// <summary>
		/// Converts screen coordinates to axis values.
		/// </summary>
		/// <param name="coordsY"></param>
		/// <param name="values"></param>
		/// <param name="useDIP">If use DIP sizing or PX sizing.</param>
		/// <returns></returns>
		public bool CoordsToValues(float[] coordsY, out double[] values, bool useDIP = true)
		{
			// Uses the current segment and converts through mudiu, which scales DIP input by
			// mtqcj.mtuuj. It returns true in every case, and a null input array yields a null
			// result.
			GetGraphSegmentTopAndHeight(out float fSegTop, out float fSegHeight);
			values = mudiu(coordsY, fSegTop, fSegHeight, useDIP);
			return true;
		}

		/// <summary>
		/// Same mapping as mucxh, for callers that already hold the segment bounds.
		/// </summary>
		internal double muddw( float coord, float segmentTop, float segmentHeight )
		{
			return mucxh( coord, segmentTop, segmentHeight );
		}

		/// <summary>
		/// Linear mapping with xs = (height - 1) / (max - min), so the minimum lands on the bottom
		/// pixel row and the maximum on the top row. Example: top 10, height 101, range 0 to 100
		/// give xs = 1, so value 0 maps to 110 and value 100 to 10. Reversed, these swap.
		/// </summary>
		internal float mucxg(double value, float segmentTop, float segmentHeight )
		{
			double xs = 0.0;
			
			if( ScaleType.Linear == m_scaleType )
			{
				// Func1
				if( (double)0.0 != m_dMaximum - m_dMinimum )
				{
					// A zero range leaves xs at 0, so every value maps to the minimum's row
					// instead of dividing by zero.
					xs = (double)(segmentHeight - 1.0f) / (m_dMaximum - m_dMinimum);
				}
				if( m_bReversed )
				{
					return segmentTop - (float)((value - m_dMinimum) * -xs);
				}
				else
				{
					return segmentTop + (float)segmentHeight - 1.0f - (float)((value - m_dMinimum) * xs);
				}
			}
			else
			{
				// Log scale places muctq(value) proportionally between mucrm and mucrl over the
				// same height - 1 pixel span, measured from the bottom, or from the top when
				// reversed.
				if( m_bReversed )
				{
					return segmentTop 
						+ (float)((muctq(value) - mucrm) * (segmentHeight - 1.0f) / (mucrl - mucrm));
				}
				else
				{
					return segmentTop 
						+ segmentHeight - 1.0f 
						- (float)((muctq(value) - mucrm) * (segmentHeight - 1.0f) / (mucrl - mucrm));
				}
			}
		}

		/// <summary>
		/// Batch form of mucxg over one segment. A null input gives a null result.
		/// </summary>
		internal float[] mtyay( double[] values, float segmentTop, float segmentHeight, bool useDIP = false )
		{
			if ( values == null )
			{
				return null;
			}
        
			int len = values.Length;
			float[] xa = new float[len];
			double xs = 0.0;
			float fDpiDivider = 1.0f;
			if ( useDIP )
			{
				// With useDIP, each pixel result is divided by DpiHelper.DpiXFactor to give
				// device-independent units.
				fDpiDivider = DpiHelper.DpiXFactor;
			}

			if( ScaleType.Linear == m_scaleType )
			{
				// Func1
				if( (double)0.0 != m_dMaximum - m_dMinimum )
				{
					xs = (double)(segmentHeight - 1.0f) / (m_dMaximum - m_dMinimum);
				}
				if( m_bReversed )
				{
					for( int i = 0; i < len ; i++ )
					{
						xa[i] = (segmentTop - (float)((values[i] - m_dMinimum) * -xs)) / fDpiDivider;
					}
				}
				else
				{
					for( int i = 0; i < len ; i++ )
					{
						xa[i] = (segmentTop + (float)segmentHeight - 1.0f - (float)((values[i] - m_dMinimum) * xs)) / fDpiDivider;
					}
				}
			}
			else
			{
				if( m_bReversed )
				{
					for( int i = 0; i < len ; i++ )
					{
						xa[i] = (segmentTop 
										+ (float)((muctq(values[i]) - mucrm) * (segmentHeight - 1.0f) / (mucrl - mucrm))) / fDpiDivider;
					}
				}
				else
				{
					for( int i = 0; i < len ; i++ )
					{
						xa[i] = (segmentTop 
										+ segmentHeight - 1.0f
										- (float)((muctq(values[i]) - mucrm) * (segmentHeight - 1.0f) / (mucrl - mucrm))) / fDpiDivider;
					}
				}
			}
			return xa;
		}


		/// <summary>
		/// Gets the top and height of the graph segment this axis is drawn in.
		/// </summary>
		/// <param name="segmentTop"></param>
		/// <param name="segmentHeight"></param>
		/// <returns></returns>
		public bool GetGraphSegmentTopAndHeight( out float segmentTop, out float segmentHeight )
		{
			// The outputs start at zero, so every false return leaves 0 for both top and height.
			segmentTop = 0;
			segmentHeight = 0;
			
			ViewXY.AxisLayout axisLayout = ((mtxij != null) ? mtxij.m_axisLayout : null);
			
			if(mtxij == null || axisLayout == null)
			{
				return false;
			}
			int iSegCount = axisLayout.m_listYAxisSegments.Count;

			// Fast path: with a valid cache and non-zero height, Segmented layout still rereads
			// the segment list (clamping the index), while other layouts return the cached top and
			// height.
			if( mudii && 0.0f != mudij )
			{
				// From memory
				if( YAxesLayout.Segmented == axisLayout.m_YAxesLayout )
				{
					// Get source for cache
					ViewXY.AxisLayout srcAxisLayout = axisLayout;

					if( null != srcAxisLayout )
					{
						int iSegIndex = m_iSegmentIndex;
						// An out-of-range index is clamped to the last segment. Example: 2
						// segments and index 5 use segment 1.
						if( 0 > iSegIndex || iSegCount <= iSegIndex )
						{
							iSegIndex = iSegCount - 1;
						}
						segmentTop = srcAxisLayout.m_listYAxisSegments[iSegIndex].mtxge;
						segmentHeight = srcAxisLayout.m_listYAxisSegments[iSegIndex].mtyhj;
					}
				}
				else
				{
					segmentTop = mudik;
					segmentHeight = mudij;
				}
				return true;
			}
			else
			{
				// Segmented layout with at least one segment reads its bounds from the layout's
				// segment list. Segmented layout with no segments falls through to the view's
				// segment information below.
				if( YAxesLayout.Segmented == axisLayout.m_YAxesLayout
						&& 0 < iSegCount)
				{
					int iSegIndex = m_iSegmentIndex;
					if( 0 > iSegIndex || iSegCount <= iSegIndex )
					{
						iSegIndex = iSegCount - 1;
					}
					segmentTop = mudik = axisLayout.m_listYAxisSegments[iSegIndex].mtxge;
					segmentHeight = mudij = axisLayout.m_listYAxisSegments[iSegIndex].mtyhj;
					// The cache is marked valid only when the stored index was in range, so a
					// clamped lookup is repeated on each call.
					mudii = (iSegIndex == m_iSegmentIndex);
					return true;
				}
			}
			// Other layouts take their bounds from the view's mtxxk segment information; without
			// it, the method fails.
			var segmentInfo = mtxij.mtxxk;
			if( segmentInfo == null )
			{
				return false;
			}

			// If the axis layout mode suggests
			// that the axes will stacked (even if they are not yet)
			// Stack them (go through the axes here).
			int iMyIndex = 0;
			if( YAxesLayout.Stacked == axisLayout.m_YAxesLayout )
			{
				// IndexOf gives -1 when this axis is not in the view's list, and the list being
				// null also gives -1. Either ends in a false return with zeros.
				iMyIndex = (mtxij.m_listYAxes != null ? mtxij.m_listYAxes.IndexOf(this) : -1 );
			}
            
			if ( iMyIndex >= 0 )
			{
				segmentTop = segmentInfo.FirstSegmentTop;
				segmentHeight = segmentInfo.GraphHeight;
				// Layouts other than Stacked keep index 0, so they use the first segment's bounds
				// when several segments exist, and the whole graph height otherwise. Example: the
				// second stacked axis uses SegmentTops[1] and a height of SegmentBottoms[1] minus
				// that top.
				if ( segmentInfo.SegmentCount > 1 && iMyIndex < segmentInfo.SegmentCount )
				{
					segmentTop = segmentInfo.SegmentTops[iMyIndex];
					segmentHeight = segmentInfo.SegmentBottoms[iMyIndex] - segmentTop;
				}

				mudik = segmentTop;
				mudij = segmentHeight;
				mudii = true;
				return true;
			}
			// Reached only by a stacked axis missing from the view's list, so the cache is left as
			// it was.
			return false;
		}
		
		/// <summary>
		/// Calculate minimum and maximums by invoking series minmax methods. Value range is saved
		/// </summary>
		/// <param name="marginPercents"></param>
		/// <param name="scaleChanged"></param>
		/// <param name="thorough"></param>
		/// <param name="ignoreLogZeros"></param>
		public void Fit( 
			double marginPercents,
			out bool scaleChanged,
			bool thorough,
			bool ignoreLogZeros
		)
		{
			scaleChanged = false;
			
			// jjkrh.mttkf(mtqcj, false) gates the paired mttkl and mttkm(true) calls around the
			// range change. These percent overloads still fit when the gate is false, unlike the
			// pixel overloads, which return early when mtqcj is null.
			if(jjkrh.mttkf(mtqcj, false))
				mtqcj.mttkl();

			mudit(false, marginPercents, 0, out scaleChanged, thorough, ignoreLogZeros, false, 0.0, 0.0);

			if(jjkrh.mttkf(mtqcj, false))
				mtqcj.mttkm(true);
		}

		/// <summary>
		/// Calculate minimum and maximums by invoking series minmax methods. Value range is saved
		/// </summary>
		/// <param name="marginPercents"></param>
		/// <param name="scaleChanged"></param>
		/// <param name="thorough"></param>
		/// <param name="ignoreLogZeros"></param>
		/// <param name="limitMinimum"></param>
		/// <param name="limitMaximum"></param>
		public void Fit( 
			double marginPercents,
			out bool scaleChanged,
			bool thorough,
			bool ignoreLogZeros,
			double limitMinimum,
			double limitMaximum
		)
		{
			scaleChanged = false;
			
			if(jjkrh.mttkf(mtqcj, false))
				mtqcj.mttkl();

			// Same as the overload above, but the new range is clamped to limitMinimum and
			// limitMaximum.
			mudit(false, marginPercents, 0, out scaleChanged, thorough, ignoreLogZeros, true, limitMinimum, limitMaximum);

			if(jjkrh.mttkf(mtqcj, false))
				mtqcj.mttkm(true);
		}

		/// <summary>
		/// Calculate minimum and maximums by invoking series minmax methods. Value range is saved
		/// </summary>
		/// <param name="marginPixels"></param>
		/// <param name="scaleChanged"></param>
		/// <param name="thorough"></param>
		/// <param name="ignoreLogZeros"></param>
		public void Fit(
			int marginPixels,
			out bool scaleChanged,
			bool thorough,
			bool ignoreLogZeros
		)
		{
			// The pixel-margin overloads need mtqcj, because mudit converts the pixel margin
			// through the view's zoom.
			scaleChanged = false;

			if(mtqcj == null)
				return;

			mtqcj.mttkl();

			mudit(true, 0.0, marginPixels, out scaleChanged, thorough, ignoreLogZeros, false, 0.0, 0.0);

			mtqcj.mttkm(true);
		}

		/// <summary>
		/// Calculate minimum and maximums by invoking series minmax methods. Value range is saved
		/// </summary>
		/// <param name="marginPixels"></param>
		/// <param name="scaleChanged"></param>
		/// <param name="thorough"></param>
		/// <param name="ignoreLogZeros"></param>
		/// <param name="limitMinimum"></param>
		/// <param name="limitMaximum"></param>
		public void Fit(
			int marginPixels,
			out bool scaleChanged,
			bool thorough,
			bool ignoreLogZeros,
			double limitMinimum,
			double limitMaximum
		)
		{
			scaleChanged = false;

			if(mtqcj == null)
				return;

			mtqcj.mttkl();

			mudit(true, 0.0, marginPixels, out scaleChanged, thorough, ignoreLogZeros, true, limitMinimum, limitMaximum);

			mtqcj.mttkm(true);
		}

		/// <summary>
		/// Gets the real minimum and maximum value of data in series assigned to this axis.
		/// </summary>
		/// <param name="minimum"></param>
		/// <param name="maximum"></param>
		/// <returns>True if there are series at all.</returns>
		public bool GetSeriesMinMax(
			out double minimum,
			out double maximum
		)
		{
			// Scans thoroughly, keeps log zeros and includes hidden series, because visibleOnly is
			// false here while mudit passes true.
			return mudis(out minimum, out maximum, true, false, false, 0.0, 0.0, false);
		}
		
		internal bool mudis(
			out double minimum,
			out double maximum,
			bool thorough,
			bool ignoreLogZeros,
			bool useLimits,
			double limitMinimum,
			double limitMaximum,
			bool visibleOnly
		)
		{
			// Collects the Y range of this axis's series and bar values, merges them and widens a
			// zero-width range. Returns false with 0 outputs when there is no owner or nothing
			// produced a value.
			SeriesRangeCollector collector = new SeriesRangeCollector();
			collector.VisibleOnly = visibleOnly;
			collector.Thorough = thorough;
			minimum = 0.0;
			maximum = 0.0;
			collector.IgnoreLogZeros = false;
			// On a log scale with ignoreLogZeros, thorough scanning is forced, since cached
			// statistics are not used on that path.
			if( ScaleType.Logarithmic == m_scaleType
					&& ignoreLogZeros )
			{
				collector.IgnoreLogZeros = true;
				collector.Thorough = true;
			}

			if( mtxij == null )
			{
				return false;
			}
         
			// GetSeriesOfAxisY supplies the series assigned to this axis, and Ranges gets one
			// default slot per series.
			collector.Series = mtxij.GetSeriesOfAxisY(this);
			int seriesCount = collector.Series.Count;
			collector.Ranges = new SeriesRange[seriesCount];
			bool barsFound = false;
			// Each Collect call writes only its own Ranges slot, so the parallel loop needs no
			// locking; the options come from jjkim.mtpwk.
			Parallel.For(0, seriesCount, jjkim.mtpwk, collector.Collect);

			#region BarSeries
			// The sentinels are inverted extremes, so any real bar value replaces them.
			double barsMax = double.MinValue;
			double barsMin = double.MaxValue;
			if(mtxij.m_listBarSeries != null && mtxij.m_listBarSeries.Count > 0)
			{
				// If Vertical, Y fits to actual data
				if(mtxij.m_barViewOptions.m_orientation == BarsOrientation.Vertical)
				{
					// With vertical bars, their values lie along Y, so GetBarsMinMaxOfThisYAxis
					// supplies the extent of this axis's bar values.
					if(GetBarsMinMaxOfThisYAxis(out barsMin, out barsMax, collector.IgnoreLogZeros))
					{
						barsFound = true;
					}
				}
				else
				{
					// With horizontal bars, barsFound is set even before any location is read.
					// When no visible bar exists, the sentinels survive and change nothing in the
					// merge below.
					barsFound = true;
					// If Horizontal, Y-axes fit to locations also
					if(mtqcj.m_viewXY.m_listBarSeries != null)
					{
						// Every visible bar series of the view contributes its locations here, not
						// only the series assigned to this axis.
						foreach(BarSeries barSeries in mtqcj.m_viewXY.m_listBarSeries)
						{
							if(barSeries.m_bVisible)
							{
								foreach(BarSeriesValue barValue in barSeries.m_aValues)
								{
									if(barValue.Location < barsMin)
										barsMin = barValue.Location;
									if(barsMax < barValue.Location)
										barsMax = barValue.Location;
								}
							}
						}
					}
					// The pixel margins come from each X axis that has visible bars. Without
					// stacking, the margin is mtwuf plus one m_iBarSpacing per bar after the first
					// in the mudcn or mudco group. With stacking, it is mtwuf alone.
					int topMargin, bottomMargin;
					topMargin = bottomMargin = 0;
					var barOptions = mtqcj.m_viewXY.m_barViewOptions;
					if(mtqcj.m_viewXY.m_listXAxes != null)
					{
						foreach(AxisX axisX in mtqcj.m_viewXY.m_listXAxes)
						{
							bool hasVisibleBars = false;
							foreach(SeriesBaseXY seriesX in mtqcj.m_viewXY.GetSeriesOfAxisX(axisX))
							{
								if(seriesX is BarSeries && seriesX.m_bVisible)
								{
									hasVisibleBars = true;
									break;
								}
							}
							if(hasVisibleBars)
							{
								// Top
								if(axisX.mudcn != null)
								{
									int value = 0;
									if(barOptions.m_enumStacking == BarsStacking.None)
									{
										value = axisX.mudcn.mtwuf + ( axisX.mudcn.mtwub.Count - 1 ) * barOptions.m_iBarSpacing;
									}
									else
									{
										value = axisX.mudcn.mtwuf;
									}
									if(value > topMargin)
										topMargin = value;
								}
								// Bottom
								if(axisX.mudco != null)
								{
									int value = 0;
									if(barOptions.m_enumStacking == BarsStacking.None)
										value = axisX.mudco.mtwuf  + ( axisX.mudco.mtwub.Count - 1 ) * barOptions.m_iBarSpacing;
									else
										value = axisX.mudco.mtwuf;
									if(value > bottomMargin)
										bottomMargin = value;
								}
								// A temporary axis carrying the bar location range lets mtybb
								// convert the pixel margins into values of that range; it is
								// disposed right after. The minimum and maximum are widened once
								// per X axis that has visible bars.
								AxisY temp = new AxisY(null);
								temp.muegn(mtxij);
								temp.m_dMinimum = barsMin;
								temp.m_dMaximum = barsMax;
								barsMin -= mtqcj.m_viewXY.mtybb(temp, 0, topMargin, -1, -1.0);
								barsMax += mtqcj.m_viewXY.mtybb(temp, 0, bottomMargin, -1, -1.0);
								temp.Dispose();
							}
						}
					}
				}
			}
			#endregion // BarSeries

			// Only series whose slot is marked Valid take part in the merge.
			double rangeMin = double.MaxValue;
			double rangeMax = double.MinValue;
			bool seriesFound = false;
			for(int i = 0; i < seriesCount; i++)
			{
				var range = collector.Ranges[i];
				if(range.Valid)
				{
					if(range.Max > rangeMax)
						rangeMax = range.Max;
					if(range.Min < rangeMin)
						rangeMin = range.Min;
					seriesFound = true;
				}
			}
			if(barsFound)
			{
				if(barsMax > rangeMax)
					rangeMax = barsMax;
				if(barsMin < rangeMin)
					rangeMin = barsMin;
			}
			if(barsFound || seriesFound)
			{
				// A zero-width range is widened. Linear scale: 5 becomes 4 to 6. Log scale with
				// base 10: 5 becomes 0.5 to 50. A value below m_cdDIT is replaced by m_cdDIT
				// before dividing and multiplying by the base.
				if(rangeMin == rangeMax)
				{
					if(ScaleType.Linear == m_scaleType)
					{
						rangeMin -= 1.0;
						rangeMax += 1.0;
					}
					else
					{
						if(rangeMin < m_cdDIT)
						{
							rangeMin = m_cdDIT / m_dLogBase;
							rangeMax = m_cdDIT * m_dLogBase;
						}
						else
						{
							rangeMin = rangeMin / m_dLogBase;
							rangeMax = rangeMax * m_dLogBase;
						}
					}
				}
				// Both bounds still at their sentinels means nothing produced a value, so the
				// method reports failure with 0 outputs.
				if(double.MinValue == rangeMax
						&& Double.MaxValue == rangeMin )
				{
					return false;
				}
				minimum = rangeMin;
				maximum = rangeMax;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Fits this axis to the visible series data and reports through scaleChanged whether
		/// either end moved by more than m_cdDIT. The margin is either in pixels, applied through a
		/// zoom about the segment centre, or a percentage of the data span.
		/// </summary>
		internal void mudit( bool usePixelMargin, double marginPercents, int marginPixels, out bool scaleChanged, bool thorough,
																bool ignoreLogZeros, bool useLimits, double limitMinimum, double limitMaximum )
		{
			scaleChanged = false;
			
			double oldMaximum = m_dMaximum;
			double oldMinimum = m_dMinimum;

			// Y axis range calculation
			double dataMin = 0.0;
			double dataMax = 0.0;

			if (mudis(out dataMin, out dataMax, thorough, ignoreLogZeros, useLimits, limitMinimum, limitMaximum, true))
			{
				if ( usePixelMargin )
				{
					double  newMin,
                        newMax;

					newMax = dataMax;
					newMin = dataMin;
					// Limits clamp the raw data range before the pixel margin is applied.
					if( useLimits )
					{
						if( newMax > limitMaximum ) newMax = limitMaximum;
						if( newMin < limitMinimum ) newMin = limitMinimum;
					}

					// A bound still at a double extreme falls back to the axis's current limit.
					if(double.MaxValue == newMin)
					{
						newMin = m_dMinimum;
					}
					
					if(double.MinValue == newMax)
					{
						newMax = m_dMaximum;
					}
					SetRange(newMin, newMax);

					float fSegTop;
					float fSegHeight;
					GetGraphSegmentTopAndHeight(out fSegTop, out fSegHeight);

					// Scale
					if( marginPixels != 0 )
					{
						// The zoom runs only when both margins fit inside the segment. Example:
						// height 400 and margin 20 give a factor of (400 - 40) / 400 = 0.9. A
						// margin of 200 or more is skipped.
						if( 2.0f * marginPixels < fSegHeight )
						{
							PointInt center = new PointInt(
								(mtxij.mtxxm.Left + mtxij.mtxxm.Left + mtxij.mtxxm.Width) / 2.0f,
								MathRoutines.RoundToInt(fSegTop + fSegHeight / 2.0f));
							double scaleFactor = ( fSegHeight - 2.0f * marginPixels ) / fSegHeight;
							// Scale first on this axis
							mtxij.mtyau(center, scaleFactor, false, true, true, false);
							// Scale the other axes
							mtxij.muehk();
						}
					}
				}
				else
				{
					// Example: data 0 to 200 with 5 percent gives a margin of 10, so the range
					// becomes -10 to 210 before clamping to any limits.
					double margin = marginPercents * (dataMax - dataMin) / 100.0;
					double newMax = dataMax + margin;
					double newMin = dataMin - margin;
					if( useLimits )
					{
						if( newMax > limitMaximum ) newMax = limitMaximum;
						if( newMin < limitMinimum ) newMin = limitMinimum;
					}
					if(double.MaxValue == newMin)
					{
						newMin = m_dMinimum;
					}

					if(double.MaxValue == newMax)
					{
						newMax = m_dMaximum;
					}
					SetRange(newMin, newMax);
				}

				// The comparison uses the values captured on entry, so a change smaller than
				// m_cdDIT at both ends reports false.
				if( m_cdDIT < Math.Abs(oldMaximum - m_dMaximum)
						|| m_cdDIT < Math.Abs(oldMinimum - m_dMinimum) )
				{
					scaleChanged = true;
				}
			}
		}

		/// <summary>
		/// Gets the real minimum and maximum locations of bars in BarSeries displayed in this Y-axis.
		/// </summary>
		/// <param name="totalMin"></param>
		/// <param name="totalMax"></param>
		/// <param name="ignoreZeros"></param>
		/// <returns></returns>
		public bool GetBarsMinMaxOfThisYAxis( 
			out double totalMin, 
			out double totalMax, 
			bool ignoreZeros 
		)
		{
			// The outputs start at inverted extremes. They stay there, with false returned, when
			// there is no owner or no visible bar series on this axis.
			totalMax = double.MinValue;
			totalMin = double.MaxValue;
			if(mtxij == null)
				return false;

			var series = mtxij.GetSeriesOfAxisY(this);
			var hasBars = false;
			var maxCount = 0;
			var count = 0;
			// maxCount becomes the length of the longest visible bar series; it sizes the stacked
			// sums below.
			foreach(var i in series)
			{
				if(i is BarSeries && i.m_bVisible)
				{
					hasBars = true;
					count = (i as BarSeries).m_aValues.Length;
					if(count > maxCount)
						maxCount = count;
				} 
			}
			if(!hasBars)
			{
				return false;
			}
			// When grouped by location, bars whose location is not strictly inside their mtwmv
			// range are skipped in the no-stacking branch.
			bool byLocation = mtxij.m_barViewOptions.m_enumGrouping == BarsGrouping.ByLocation;

			// With stretch-to-sum stacking, the range is 0 up to the configured stack sum,
			// whatever the bar values are.
			if(mtxij.m_barViewOptions.m_enumStacking == BarsStacking.StackStretchToSum)
			{
				totalMin = 0.0;
				totalMax = mtxij.m_barViewOptions.m_dStackSum;
			}
			else if(mtxij.m_barViewOptions.m_enumStacking == BarsStacking.None)
			{
				// Without stacking, each bar's top is its base level plus its value, and the
				// minimum also includes the base level. Example: base 2 with values 5 and -1 gives
				// a maximum of 7 and a minimum of 1.
				foreach(var i in series)
				{
					if(i is BarSeries && i.m_bVisible)
					{
						BarSeries bs = (i as BarSeries);
						for(int j = 0, n = bs.m_aValues.Length; j < n; j++)
						{
							// With ignoreZeros, bars of value 0 are left out of the range.
							if(ignoreZeros && bs.m_aValues[j].Value == 0.0)
							{ }
							else if(byLocation && (bs.m_aValues[j].Location <= bs.mtwmv.m_dMinimum
									|| bs.m_aValues[j].Location >= bs.mtwmv.m_dMaximum)
							)
							{ }
							else
							{
								if(bs.m_dBaseLevel + bs.m_aValues[j].Value > totalMax)
								{
									totalMax = bs.m_dBaseLevel + bs.m_aValues[j].Value;
								}
								if(bs.m_dBaseLevel + bs.m_aValues[j].Value < totalMin)
								{
									totalMin = bs.m_dBaseLevel + bs.m_aValues[j].Value;
								}
								if(bs.m_dBaseLevel < totalMin)
								{
									totalMin = bs.m_dBaseLevel;
								}
							}
						}
					}
				}
			}
			else if(mtxij.m_barViewOptions.m_enumStacking == BarsStacking.Stack)
			{
				double[] positiveSums = null;
				double[] negativeSums = null;
				// The cached groups in mudht are used only when grouping by location. Their values
				// are summed from zero, with no base level subtracted.
				if(mudht != null
						&& byLocation )
				{
					// Optimization, stack is already calculated
					maxCount = mudht.Count;
					positiveSums = new double[maxCount];
					negativeSums = new double[maxCount];
					for(int i = 0; i < maxCount; i++)
					{
						var group = mudht[i];
						int n = group.mtwub.Count;
						double positiveSum = 0.0;
						double negativeSum = 0.0;
						for(int j = 0; j < n; j++)
						{
							double value = group.mtwub[j].Value;
							if(value >= 0.0)
							{
								positiveSum += value;
							}
							else
							{
								negativeSum += value;
							}
						}
						positiveSums[i] = positiveSum;
						negativeSums[i] = negativeSum;
					}
				}
				else
				{
					// Must be calculated
					List< double > positiveList = new List< double >();
					List< double > negativeList = new List< double >();
					// Without the cache, sums are built per bar index across all visible bar
					// series, measured from each series' base level. Lists grow to the longest
					// series, padded with zeros.
					foreach(var i in series)
					{
						if(i is BarSeries && i.m_bVisible)
						{
							BarSeries bs = (i as BarSeries);
							int n = bs.m_aValues.Length;

							while(positiveList.Count < n)
							{
								positiveList.Add(0.0);
								negativeList.Add(0.0);
							}
							for(int j = 0; j < n; j++)
							{
								// Example with base 0: series A [3, -1] and series B [2, -4] give
								// positive sums [5, 0] and negative sums [0, -5]. A value of
								// exactly 0 is added to the negative list, which leaves it
								// unchanged.
								double value = bs.m_aValues[j].Value - bs.m_dBaseLevel; // get value from base level
								if(value > 0.0)
								{
									positiveList[j] += value;
								}
								else
								{
									negativeList[j] += value;
								}
							}
						}
					}
					maxCount = positiveList.Count;
					positiveSums = positiveList.ToArray();
					negativeSums = negativeList.ToArray();
				}
				// The range spans the largest positive stack down to the most negative one. Since
				// every index contributes both sums, the minimum is at most 0 whenever one index
				// exists.
				for(int i = 0; i < maxCount; i++)
				{
					if(positiveSums[i] > totalMax)
					{
						totalMax = positiveSums[i];
					}
					if(negativeSums[i] < totalMin)
					{
						totalMin = negativeSums[i];
					}
				}
			}
			return hasBars;
		}
	
		/// <summary>
		/// Resets every measure cache to its "unknown" sentinel: label formats, segment cache,
		/// label sizes, mucsg and mucri. The next layout therefore recomputes label values, extents
		/// and segment bounds. m_fLabelFontSize and m_iLabelFontStyle break the mudir cache key.
		/// </summary>
		internal override void FreeDrawData()
		{
			mudiy();
			mudii = false;
			mudhu = -1.0f;
			m_fLabelFontSize = 0.0f;
			mudig = -1.0f;
			mudih = -1.0f;
			mucsg = -1.0f;
			mucri = -1;
			m_iLabelHeight = -1;
			m_iLabelFontStyle = -1;
			base.FreeDrawData();
			
			// Each of the four cached resources is released before its reference is dropped at the
			// end.
			jjkrh.mttkg(mudhs);
			jjkrh.mttkg(mtxdh);
			jjkrh.mttkg(mucwq);
			jjkrh.mttkg(mtxdg);

			mudim = null;

			// MustFreeDrawData calls are grouped together at the end called internally
			// no need to call manually
			if( null != m_title )
			{
				// The title and units release their own draw data.
				m_title.FreeDrawData();
			}
			if( null != m_units )
			{
				m_units.FreeDrawData();
            }

            mudhs = null;
            mtxdh = null;
            mucwq = null;
            mtxdg = null;
		}
		
		/// <summary>
		/// Converts an axis value to a screen coordinate.
		/// </summary>
		/// <param name="value"></param>
		/// <param name="useDIP">
		/// If use DIP sizing or PX sizing.
		/// </param>
		/// <returns></returns>
		public float ValueToCoord(double value, bool useDIP = true)
		{
			// Pixels come from mtyav and are converted to DIPs with PxToDip unless raw pixels were
			// requested.
			float coordY = mtyav(value);
			if (!useDIP)
			{
				return coordY;
			}
			return Extensions.Extensions.PxToDip(coordY, true);
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
		internal float muddu( double value)
		{
			// Floor of value plus 0.5 rounds half up to a whole pixel. Example: 10.5 gives 11 and
			// 10.49 gives 10.
			return (float)Math.Floor(mtyav(value) + 0.5);
		}
		internal float mtyav( double value )
		{
			// Without an owner or its mtxxk segment information, 0 is returned instead of a
			// coordinate.
			if(mtxij == null || mtxij.mtxxk == null)
			{
				return 0;
			}
			
			GetGraphSegmentTopAndHeight(out float fSegTop, out float fSegHeight);
			return mucxg(value, fSegTop, fSegHeight);
		}
	
		/// <summary>
		/// Converts axis values to screen coordinates.
		/// </summary>
		/// <param name="values"></param>
		/// <param name="useDIP">
		/// If use DIP sizing or PX sizing.
		/// </param>
		/// <returns></returns>
		public float[] ValuesToCoords(double[] values, bool useDIP = true)
		{
			// Needs both the owner and mtqcj; otherwise the result is null.
			if(mtxij == null || mtqcj == null)
			{
				return null;
			}

			GetGraphSegmentTopAndHeight( out float fSegTop, out float fSegHeight);
			return mtyay(values, fSegTop, fSegHeight, useDIP);
		}

		/// <summary>
		/// Inverse of mucxg, using the same height - 1 span. Example: top 10, height 101 and range
		/// 0 to 100 map coordinate 10 to 100 and coordinate 110 to 0. A height of exactly 1 leaves
		/// the linear scale at 0, which returns the range end.
		/// </summary>
		internal double mucxh( float coord, float segmentTop, float segmentHeight)
		{
			double scale;
			
			if( ScaleType.Linear == m_scaleType )
			{
				// Func1
				scale = 0.0;
				if (segmentHeight - 1.0f != 0.0f)
				{
					scale = (m_dMaximum - m_dMinimum) / (segmentHeight - 1.0f);
				}
				if( !m_bReversed  )
				{
					return m_dMinimum + (segmentTop + segmentHeight - 1.0f - coord) * scale;
				}
				else
				{
					return m_dMaximum + (segmentTop + segmentHeight - 1.0f - coord) * -scale;
				}
			}
			else
			{
				// Func2
				double logMin = mucrm;
				double logMax = mucrl;
				double logValue = 1.0;
				
				if( !m_bReversed )
				{
					// The coordinate is first turned into a position between mucrm and mucrl, and
					// m_dLogBase raised to that position gives the value.
					logValue = logMin 
								+ (logMax - logMin) 
									* (segmentTop + segmentHeight - 1.0f - coord)
									/ (segmentHeight - 1.0f);
				}
				else
				{
					logValue = (coord - segmentTop) * (logMax - logMin) / (segmentHeight - 1.0) + logMin;
				}

				return Math.Pow( m_dLogBase, logValue );
			}
		}
	
		/// <summary>
		/// Batch inverse of mucxh over one segment. A null input gives a null result.
		/// </summary>
		internal double[] mudiu( float[] coords, float segmentTop, float segmentHeight,
																				bool useDIP = false )
		{
			if( coords == null )
			{
				return null;
			}

			int xaLen = coords.Length;
			double[] xa = new double[xaLen];
			float fDpiDivider = 1.0f;
			if( useDIP )
			{
				// DIP input is multiplied by mtqcj.mtuuj to reach pixels before mapping, the
				// opposite direction of mtyay's division.
				fDpiDivider = mtqcj.mtuuj;
			}

			if( ScaleType.Linear == m_scaleType )
			{
				// Func1
				double scale = 0.0;
				if( segmentHeight - 1.0f != 0.0f )
				{
					scale = (m_dMaximum - m_dMinimum) / (segmentHeight - 1.0f);
				}
				if( !m_bReversed )
				{
					for( int i = 0; i < xaLen; i++ )
					{
						xa[i] = m_dMinimum + (segmentTop + segmentHeight - 1.0f - coords[i] * fDpiDivider) * scale;	
					}
				}
				else
				{
					for( int i = 0; i < xaLen; i++ )
					{
						xa[i] = m_dMaximum + (segmentTop + segmentHeight - 1.0f - coords[i] * fDpiDivider) * -scale;	
					}
				}
			}
			else
			{
				// Func2
				double logMin = mucrm;
				double logMax = mucrl;
				double logValue = 1.0;
				if( !m_bReversed )
				{
					for( int i = 0; i < xaLen; i++ )
					{
						logValue = logMin 
										+ (logMax - logMin) 
										* (segmentTop + segmentHeight - 1.0f - coords[i] * fDpiDivider) 
										/ (segmentHeight - 1.0f);
						xa[i] = Math.Pow( m_dLogBase, logValue );
					}
				}
				else
				{
					for( int i = 0; i < xaLen; i++ )
					{
						logValue = (coords[i] * fDpiDivider - segmentTop) 
										* (logMax - logMin) / (segmentHeight - 1.0) + logMin;
						xa[i] = Math.Pow( m_dLogBase, logValue );
					}
				}
			}
			return xa;
		}

		/// <summary>
		/// Calculates the horizontal space reserved for this axis.
		/// </summary>
		/// <param name="layout"></param>
		/// <param name="g"></param>
		/// <param name="axisThickness"></param>
		/// <returns></returns>
		internal float mudiv(ViewXY.AxisLayout layout, LanneRen.wjugf g, out double axisThickness)
		{
			// Returns the total horizontal pixels the axis needs and, through axisThickness, the
			// fraction of that total on the "before" side. Labels, ticks, title, units, axis line
			// and nib are each split into before and after parts by factors from jjkrh.mttkp, and
			// the largest part on each side wins.
			TitleMeasureContext context;
			context.Measure = g;

			// Label margin
			Alignment titleAlignment = ElvaRo.WPF.ChartingMVVM.Alignment.BeforeAxis;
			Alignment majorTickAlignment = ElvaRo.WPF.ChartingMVVM.Alignment.BeforeAxis;
			Alignment minorTickAlignment = ElvaRo.WPF.ChartingMVVM.Alignment.BeforeAxis;
			double titleDistance = 0.0;
			double unitsDistance = 0.0;

			GetGraphSegmentTopAndHeight(out float fSegTop, out float fSegHeight);
			// A segment with no height gets zero width and a 0.5 split, and nothing is measured.
			if( fSegHeight <= 0 )
			{
				axisThickness = 0.5;
				return 0;
			}

			float labelWidth = 0.0f;
			mudhv = false;
			if( m_bLabelsVisible )
			{
				// Label values are computed here only when none exist yet, which also fills mucsg
				// with the widest label.
				if(mucrn == null)
				{
					mucrn = CalculateLabelValues(ref mucsg, fSegHeight, mtqcj.mtuvd);
					mtyin = true;
				}
				if(m_bAutoDivSpacing)
				{
					mudhv = true;
				}
				else
				{
					// With manual spacing, labels count only if at least one value lies inside the
					// current range.
					for(int i = 0; i < mucrn.Length; i++)
					{
						if(mucrn[i] >= m_dMinimum && mucrn[i] <= m_dMaximum)
						{
							mudhv = true;
							break;
						}
					}
				}
				if(mudhv)
				{
					labelWidth = mucsg;
				}
			}
			// Label distance from tick/axis
			float fTick = 0.0f;
			if( null != m_majorTickStyle
					&& m_majorTickStyle.m_bVisible )
			{
				majorTickAlignment = m_majorTickStyle.m_enumAlignment;
				fTick = (float)m_majorTickStyle.m_iLineLength;
			}
			// Custom ticks replace the major tick length with mucug's result, whether or not the
			// major tick style is visible.
			if( m_bCustomTicksEnabled )
			{
				fTick = mucug();
			}
			float fTick2 = 0.0f;
			if( null != m_minorTickStyle
					&& m_minorTickStyle.m_bVisible )
			{
				minorTickAlignment = m_minorTickStyle.m_enumAlignment;
				fTick2 = (float)m_minorTickStyle.m_iLineLength;
			}

			// The scale nib's width counts as axis extent, split by the axis alignment factor.
			float fAxis = 0.0f;
			if( null != m_scaleNib )
			{
				fAxis = (float)m_scaleNib.m_size.m_dWidth;
			}

			// Title and Units included here

			#region Title
			MeasureTitle(m_title, ref mudig, ref titleDistance, ref context);
			// The title's horizontal alignment becomes its side factor; without a title, it stays
			// BeforeAxis.
			titleAlignment = (null != m_title) ? jjkrh.mttkq(m_title.m_enumHorizAlign) : titleAlignment;
			#endregion // Title
			#region Units
			MeasureTitle(m_units, ref mudih, ref unitsDistance, ref context);
			// Four extra pixels are added to the units width on top of its measured text.
			mudih += 4;
			Alignment unitsAlignment = (null != m_units) ? jjkrh.mttkq(m_units.m_enumHorizAlign) : ElvaRo.WPF.ChartingMVVM.Alignment.BeforeAxis;
			#endregion // Units
			
			// Shared and if there is units or title, use auto margin
			bool autoPlacement = false;
			if( null != layout )
			{
				autoPlacement = layout.m_bYAxisTitleAutoplacement;
			}

			#region Title and units calculation
			// Each factor splits a length between the two sides: before = length × factor, after =
			// length × (1 - factor).
			double titleFactor = jjkrh.mttkp(titleAlignment);
			double unitsFactor = jjkrh.mttkp(unitsAlignment);
			double majorFactor = jjkrh.mttkp(majorTickAlignment);
			double minorFactor = jjkrh.mttkp(minorTickAlignment);
			double axisFactor = jjkrh.mttkp(m_enumAlignment);
			double axisBefore = m_dAxisThickness * axisFactor;
			double axisAfter = m_dAxisThickness * (1.0 - axisFactor);
			double tickMax = Math.Max(fTick, fTick2);
			double labelsBefore;
			double labelsAfter;
			// For non-centred major ticks, labels sit beyond the longer tick on each side.
			// Example: both factors 1, ticks 5 and 3, gap 2, label width 30 give 37 before and 0
			// after. With autoplacement, title and units distances follow the label extent on
			// their own side.
			if( ElvaRo.WPF.ChartingMVVM.Alignment.Center != majorTickAlignment )
			{
				// Label margin from axis.
				labelsBefore = Math.Max(fTick * majorFactor, fTick2 * minorFactor) 
						+ ( m_dLabelTickGap + labelWidth ) * majorFactor;
				labelsAfter = Math.Max(fTick * ( 1.0 - majorFactor ), fTick2 * ( 1.0 - minorFactor ) ) 
						+ ( m_dLabelTickGap + labelWidth ) * ( 1.0 - majorFactor );
				if( autoPlacement )
				{
					titleDistance = unitsDistance = (titleFactor * labelsBefore + (1.0 - titleFactor) * labelsAfter);
				}
			}
			else
			{
				// Centred major ticks give labels the same extent on both sides, and autoplacement
				// then puts the title and units at distance 0.
				labelsBefore = labelsAfter = Math.Max(tickMax, labelWidth) + m_dLabelTickGap;
				if( autoPlacement )
				{
					titleDistance = unitsDistance = 0.0;
				}
			}
			// Units length
			double unitsBefore;
			double unitsAfter;
			// A factor of exactly 0.5 splits the units width evenly and ignores the axis line and
			// distance. Otherwise the units extend from the axis line by their width plus distance
			// on their side.
			if(0.5 != unitsFactor)
			{
				unitsBefore = axisBefore + ( mudih + unitsDistance ) * unitsFactor;
				unitsAfter = axisAfter + ( mudih + unitsDistance ) * ( 1.0 - unitsFactor );
			}
			else
			{
				unitsBefore = unitsAfter = mudih * unitsFactor;
			}
			// Title length
			double titleBefore;
			double titleAfter;
			if(0.5 != titleFactor)
			{
				titleBefore = axisBefore + ( mudig + titleDistance ) * titleFactor;
				titleAfter = axisAfter + ( mudig + titleDistance ) * ( 1.0 - titleFactor );
			}
			else
			{
				titleBefore = titleAfter = mudig * titleFactor;
			}

			// scale nibs
			double nibBefore = fAxis * axisFactor;
			double nibAfter = fAxis * ( 1.0 - axisFactor );

			// Each side takes the largest of its axis, labels, units, title and nib parts.
			double before = Math.Max( Math.Max( Math.Max(
				Math.Max( axisBefore, labelsBefore ), unitsBefore ), titleBefore ),
			 nibBefore );
			double after = Math.Max( Math.Max( Math.Max(
				Math.Max( axisAfter, labelsAfter ), unitsAfter ), titleAfter ),
			nibAfter );
			#endregion // Title and units calculation
        
			// Example: 40 pixels before and 10 after give a total of 50 and a thickness fraction
			// of 0.8.
			double total = before + after;
			axisThickness = before / total;
			// Return axis thickness in pixels
			// and percent
			return (float)total;
		}

		/// <summary>
		/// MUST HAVE DATA MIN AND MAX INITIALIZED!
		/// </summary>
		/// <param name="size"></param>
		/// <param name="length"></param>
		/// <param name="g"></param>
		/// <returns></returns>
		private double[] CalculateLabelValues( ref float size, float length, LanneRen.wjugf g )
		{
			// The labels font reference is attached to this axis first if it has no node yet.
			if(m_labelsFontRef.mtucu == null)
			{
				m_labelsFontRef.muegn(this);
			}

			var lFont = m_labelsFont;
			string sFormatNum = m_strLabelsNumberFormat;
			string sFormatTime = m_strLabelsTimeFormat;
			string sFormat = mudil;

			// Must recalc maximum label amount
			if( 0.0f > size )
			{
				// A negative incoming size marks the label step as unknown too, so mucqj measures
				// it again.
				mucri = -1;
			}

			// Clearing mucrn defeats mudix's cached return, so the values are always rebuilt here.
			mucrn = null;
			mtyin = true;
			double[] da = mudix( length, ref sFormatNum, ref sFormatTime, ref sFormat, g );
			if( null != da 
					&& 0 != da.Length )
			{
				bool b = false;
				List< string > labels = new List< string >();
				int maxHeight = 0;
				for( int i = 0; i < da.Length; i++ )
				{
					double d = da[i];
					// exclude unnecessary numbers
					if( m_dMinimum > d || d > m_dMaximum )
					{
					}
					else
					{
						// Only values within the current range are formatted and measured. size
						// keeps the widest rotated label, starting from the value passed in.
						string temp = mucub(d, sFormatTime, sFormatNum, out _);
						// Add the formatted label
						labels.Add( temp );

						SizeFloat rd = AxisBase.mucuh( temp, lFont, m_dLabelsAngle, g );
						size = Math.Max( size, rd.Width );
						maxHeight = Math.Max( maxHeight, (int)rd.Height);
						b = true;
					}
				}
				// End point labels
				if( m_bEndPointLabelsVisible )
				{
					// End-point labels use a per-value format from mucud, and mucui when mucub
					// flags the value as special. They widen size even if no regular label was in
					// range.
					string ss = string.Empty;

					// minimum
					string format = mucud(m_dMinimum);
					bool isSpecial;
					ss = mucub(m_dMinimum, sFormatTime, format, out isSpecial);
					if( isSpecial )
					{
						ss = mucui(m_dMinimum, sFormatTime, format);
					}

					size = Math.Max( size, 
						AxisBase.mucuh(ss, lFont, m_dLabelsAngle, g).Width );

					// maximum
					format = mucud(m_dMaximum);
					ss = mucub(m_dMaximum, sFormatTime, format, out isSpecial);
					if( isSpecial )
					{
						ss = mucui(m_dMaximum, sFormatTime, format);
					}

					size = Math.Max( size, 
						AxisBase.mucuh(ss, lFont, m_dLabelsAngle, g).Width );
					b = true;
				}
				// When nothing was measured, size becomes 0, so the axis reserves no label width.
				if( !b )
				{
					size = 0.0f;
				}
			}
			else
			{
				size = 0.0f;
			}
			return da;
		}

		/// <summary>
		/// Calculates the label values and formats.
		/// </summary>
		/// <param name="length"></param>
		/// <param name="numberFormat"></param>
		/// <param name="timeFormat"></param>
		/// <param name="format"></param>
		/// <param name="measure"></param>
		/// <returns></returns>
		internal double[] mudix( float length, ref string numberFormat, ref string timeFormat, ref string format, LanneRen.wjugf measure )
		{
			// The cached values and formats are returned unchanged while values, format and a
			// positive label size all exist.
			if( null != mucrn && null != mudil 
					&& 0.0f < mucsg ) // size of axis labels already calculated
			{
				numberFormat = mudgg;
				timeFormat = mudgh;
				format = mudil;
				return mucrn;
			}
			double[] da = null;
			bool isLog = ScaleType.Logarithmic == m_scaleType;

			// Automatic spacing on a linear scale without custom ticks lets mucqi pick evenly
			// spaced values and their format. The format is routed to the time slot for Time and
			// DateTime values and to the number slot otherwise.
			if( m_bAutoDivSpacing && !isLog && !m_bCustomTicksEnabled )
			{
				// div positions
				da = mucqi( length, out format, measure );
				if( m_bAutoFormatLabels )
				{
					// automatically determined label formats
					if( AxisValueType.Time == m_valueType
							|| AxisValueType.DateTime == m_valueType )
					{
						timeFormat = format;
					}
					else
					{
						numberFormat = format;
					}
				}
			}
			else if( m_bCustomTicksEnabled )
			{
				// divs user defined
				CustomAxisTickCollection clt = m_listSortedCustomTicks;
				// Custom ticks supply their values in the order of m_listSortedCustomTicks,
				// keeping only those within the range. The array is trimmed to the kept count.
				int divs = clt.Count;
				double[] values = new double[divs];
				double value;

				// remove illegal
				int count = 0;
				for(int i = 0; i < divs; i++)
				{
					value = clt[i].m_dValue;
					// exclude unnecessary numbers
					if(m_dMinimum <= value && value <= m_dMaximum)
					{
						values[count++] = value;
					}
				}

				// Fit array
				if(count != divs)
				{
					Array.Resize(ref values, count);
				}
				da = values;
			}
			else
			{
				// Otherwise a major grid and a major tick style are both required; without either,
				// da stays null and the cached values become null.
				if(null != m_majorGrid 
						&& null != m_majorTickStyle )
				{
					if(isLog)
					{
						// A log scale takes its values from mucto and, with auto formatting, its
						// format from muctv.
						da = mucto();
						if(m_bAutoFormatLabels)
						{
							format = muctv();
							if(m_valueType == AxisValueType.Time
								|| m_valueType == AxisValueType.DateTime)
							{
								timeFormat = format;
							}
							else
							{
								numberFormat = format;
							}
						}
					}
					else
					{
						// A linear scale takes its values from muctn. With auto formatting, the
						// format comes from the spacing between values, (max - min) / (count - 1)
						// with count at least 2. Example: 0 to 100 with 6 values gives a step of
						// 20.
						da = muctn(m_dMinimum, m_dMaximum, length);
						if(m_bAutoFormatLabels)
						{
							int div = 2;
							if(null != da)
							{
								div = da.Length;
							}
							if(div < 2)
							{
								div = 2;
							}

							double rest = 0.0;
							mucts((m_dMaximum - m_dMinimum) / (div-1), ref format, ref rest, double.NaN);
							if(m_valueType == AxisValueType.Time
								|| m_valueType == AxisValueType.DateTime)
							{
								timeFormat = format;
							}
							else
							{
								numberFormat = format;
							}
						}
					}
				}
			}
			// Everything found is written back to the shared caches, where mudir, mudiv and
			// CalculateLabelValues read it.
			mucrn = da;
			mtyin = true;
			
			mudgg = numberFormat;
			mudgh = timeFormat;
			mudil = format;
			return da;
		}

		/// <summary>
		/// Minimum/maximum of drag zoom range
		/// </summary>
		/// <param name="p1"></param>
		/// <param name="p2"></param>
		internal void mudeb(PointFloat p1, PointFloat p2)
		{
			// Does nothing unless zooming is enabled on this axis.
			if( !m_bZoomingEnabled )
				return;
					
			mudha();
			float f = mtyav(mudgl);
			// mudgo is true when p2 lies closer to the pixel of mudgl than p1. mtyal uses it to
			// anchor the zoom on p4 and mudgq, or on p3 and mudgp.
			mudgo = Math.Abs(f - p2.Y) < Math.Abs(f - p1.Y);
			muddw(p1.Y, out mudgp);
			muddw(p2.Y, out mudgq);
		}
		/// <summary>
		/// Calculates before zoom axis min and max
		/// </summary>
		/// <param name="p1"></param>
		/// <param name="p2"></param>
		/// <param name="p3"></param>
		/// <param name="p4"></param>
		internal void mtyal(PointFloat p1, PointFloat p2, PointFloat p3, PointFloat p4)
		{
			// Derives the zoomed minimum mucsh and maximum mucsi from two drags. The zoomed span
			// is the span mudgl..mudgm, in values or in log units, scaled by |p1 - p2| / |p3 -
			// p4|, with each distance at least 1 pixel.
			if( !m_bZoomingEnabled )
				return;
            
			double range = 0.0;
			range = ( ScaleType.Linear == m_scaleType ) 
					? ( mudgm - mudgl ) 
					: ( Math.Log(mudgm, m_dLogBase) - Math.Log(mudgl, m_dLogBase) );

			// Control values
			double dIp1Ip2 = Math.Abs((double)p1.Y - (double)p2.Y);
			if( dIp1Ip2 < 1.0 )
			{
				dIp1Ip2 = 1.0;
			}
			double dOp3Op4 = Math.Abs(p3.Y - p4.Y);
			if( dOp3Op4 < 1.0 )
			{
				dOp3Op4 = 1.0;
			}
			// Example: span 100, first drag 50 pixels and second drag 100 pixels give a new span
			// of 50.
			range = range * ( dIp1Ip2 / dOp3Op4 );
			
			// The segment height comes from mudfx and falls back to the live segment when mudfx
			// has zero height.
			double segHeight = mudfx.Height;
			float fSegTop = 0.0f;
			if(segHeight == 0)
			{
				float fSegHeight = 0.0f;
				GetGraphSegmentTopAndHeight(out fSegTop, out fSegHeight);
				segHeight = fSegHeight;
			}
            
			// zoom control
			if( ScaleType.Linear == m_scaleType )
			{
				// pixelsPerUnit turns pixel offsets into value offsets over the new span.
				double pixelsPerUnit = segHeight / range;
				// calculations
				if( m_bReversed )
				{
					double top = (double)mudfx.Top;
					if(top == 0)
					{
						top = fSegTop;
					}
					// Reversed axes measure from the segment top: the new minimum is the anchor
					// value plus (top - point) / pixelsPerUnit.
					if( mudgo )
					{
						// minimum
						mucsh = ((top + pixelsPerUnit * mudgq) - p4.Y) / pixelsPerUnit;
					}
					else
					{
						mucsh = ((top + pixelsPerUnit * mudgp) - p3.Y) / pixelsPerUnit;
					}
				}
				else
				{
					// Normal axes measure from the bottom. Example: bottom 400, p4 at 300, 2
					// pixels per unit and mudgq 10 give a minimum of 10 - 50 = -40.
					double bottom = (double)mudfx.Bottom;
					if(bottom == 0)
					{
						bottom = fSegTop + segHeight;
					}
					if( mudgo )
					{
						mucsh = (p4.Y - bottom + pixelsPerUnit * mudgq) / pixelsPerUnit;
					}
					else
					{
						mucsh = (p3.Y - bottom + pixelsPerUnit * mudgp) / pixelsPerUnit;
					}
				}
				// The maximum is the minimum plus the scaled span, so the span stays exactly the
				// ratio-derived size.
				mucsi = mucsh + range;
			}
			else
			{   // ScaleType.Logarithmic == Scale
				// The log path computes the new minimum's exponent with the same anchoring in log
				// units, then raises the base to it and to it plus the span.
				double logValue;
				if( m_bReversed )
				{
					double top = (double)mudfx.Top;
					if(top == 0)
					{
						top = fSegTop;
					}
					if( mudgo )
					{
						logValue = range 
							* ((p4.Y - top - segHeight * Math.Log(mudgq, m_dLogBase) / range) / -segHeight);
					}
					else
					{
						logValue = range 
							* ((p3.Y - top - segHeight * Math.Log(mudgp, m_dLogBase) / range) / -segHeight);
					}
				}
				else
				{
					double bottom = (double)mudfx.Bottom;
					if(bottom == 0)
					{
						bottom = fSegTop + segHeight;
					}
					if( mudgo )
					{
						logValue = range 
							* ((p4.Y - bottom + segHeight * Math.Log(mudgq, m_dLogBase) / range) / segHeight);
					}
					else
					{
						logValue = range 
							* ((p3.Y - bottom + segHeight * Math.Log(mudgp, m_dLogBase) / range) / segHeight);
					}
				}
				mucsh = Math.Pow(m_dLogBase, logValue);
				mucsi = Math.Pow(m_dLogBase, logValue + range);
			}
			// An inverted or empty result is widened by cdMinRange.
			if( mucsi <= mucsh )
			{
				mucsi = mucsh + cdMinRange;
			}
			// If adding cdMinRange leaves the bounds equal, which happens when it is too small to
			// change mucsh at that magnitude, mucsx adjusts them.
			if( mucsi == mucsh )
			{
				mucsx(ref mucsh, ref mucsi, true);
			}
		}

		/// <summary>
		/// Clears the cached label formats.
		/// </summary>
		internal void mudiy()
		{
			// muegl and FreeDrawData call this. A null mudil makes mtvon and mudir derive formats
			// again on the next measure.
			mudil = null;
			mudgg = null;
			mudgh = null;
		}

		/// <summary>
		/// Returns the name of the axis.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return @"Y";
		}

		internal double[] mudea(
			ref bool[] visibleFlags, 
			ref double[] lengths, 
			ref int[] colors, 
			bool unused, 
			bool ticks, 
			ref double maxLength)
		{
			// When custom ticks are disabled, this returns null and leaves the ref arrays
			// untouched.
			double[] values = null;
			if( m_bCustomTicksEnabled )
			{
				// BRUSHES
				int brushCount = 0;

				// custom lines
				if( ticks )
				{
					IList<CustomAxisTick> custL = m_listSortedCustomAxisTicks;
					// Tick mode keeps visible ticks whose style is Tick or Both and whose value
					// lies in range. visibleFlags stays indexed by the collection position, while
					// values, lengths and colours are packed by kept count.
					int divs = custL.Count;
					double[] tickValues = new double[divs];
					lengths = new double[divs];
					int count = 0;
					visibleFlags = new bool[divs];
					colors = new int[divs * 2];
					
					double value;
					for( int i = 0; i < divs; i++ )
					{
						visibleFlags[i] = custL[i].m_bVisible;
						if( visibleFlags[i] )
						{
							// extend graph
							if( CustomTickStyle.Both == custL[i].m_style
									|| CustomTickStyle.Tick == custL[i].m_style )
							{
								// The length and maxLength are written before the range test. A
								// tick outside the range still raises maxLength, and its length
								// slot is overwritten by the next kept tick.
								lengths[count] = custL[i].m_iLength;
								maxLength = Math.Max(lengths[count], maxLength);
								value = custL[i].m_dValue;
								// exclude unnecessary numbers
								if(m_dMinimum <= value && value <= m_dMaximum)
								{
									tickValues[count++] = value;

									// brush settings for tick2 are handled also here
									colors[brushCount]		= custL[i].mtsnw.mtssf();
									// Two colour entries are stored per kept tick, both holding
									// the same colour.
									colors[brushCount + 1]	= colors[brushCount];
									brushCount += 2;
								}
							}
						}
					}
					// Fit array
					if(count != divs)
					{
						// The packed arrays are trimmed to the kept count, with two colours per
						// tick.
						Array.Resize(ref tickValues, count);
						Array.Resize(ref lengths, count);
						Array.Resize(ref colors, count * 2);
					}
					values = tickValues;
				}
				else
				{
					// custom grids
					CustomAxisTickCollection custG = m_listSortedCustomGrids;
					// Grid mode keeps every in-range grid value, even when the grid is hidden. A
					// colour is written only for visible grids of style Grid or Both, and other
					// slots stay 0. lengths is reallocated at full size but not filled.
					int divs = custG.Count;
					double[] gridValues = new double[divs];
					lengths = new double[divs];
					int count = 0;
					visibleFlags = new bool[divs];
					colors = new int[divs];
					
					double value;
					for( int i = 0; i < divs; i++ )
					{
						visibleFlags[i] = custG[i].m_bVisible;
						value = custG[i].m_dValue;
						// exclude unnecessary numbers
						if( m_dMinimum <= value && value <= m_dMaximum )
						{
							// brush settings
							if( visibleFlags[i] )
							{
								if( CustomTickStyle.Both == custG[i].m_style
										|| CustomTickStyle.Grid == custG[i].m_style )
								{
									colors[count] = custG[i].mtsnw.mtssf();
								}
							}
							gridValues[count++] = custG[i].m_dValue;
						}
					}
					// Fit array to values
					if(count != divs)
					{
						// Values and colours are trimmed to the kept count; visibleFlags and
						// lengths keep their full size.
						Array.Resize(ref gridValues, count);
						Array.Resize(ref colors, count);
					}
					values = gridValues;
				}
			}
			return values;
		}

		private void SetPositionInPercents( double position )
		{
			m_dPositionInPercents = position;
			// The stored snapshot is updated too, so a later mudjc restores the new position
			// instead of the captured one.
			m_storedState.mudjt = position;
		}

		private jjkxh CaptureScaleState()
		{
			// The snapshot holds the title and units horizontal alignments (Right when absent),
			// the axis and tick alignments, and the position.
			return new jjkxh() {
				mudjo = (m_title != null) ? m_title.m_enumHorizAlign : YAxisTitleAlignmentHorizontal.Right,
				mudjp = (m_units != null) ? m_units.m_enumHorizAlign : YAxisTitleAlignmentHorizontal.Right,
				mudjq = m_enumAlignment,
				mudjr = m_majorTickStyle.m_enumAlignment,
				mudjs = m_minorTickStyle.m_enumAlignment,
				mudjt = m_dPositionInPercents
			};
		}

		internal void mudjb()
		{
			if(m_bMayStoreState)	// if may check
			{
				m_storedState = CaptureScaleState();
			}
			m_bMayStoreState = false;
		}

		internal void mudjc()
		{			
			// The restore writes straight to backing fields, so no property change callback runs
			// and mtvhe is not called.
			RestoreScaleState(m_storedState);
			m_bMayStoreState = true;
		}
		
		private void RestoreScaleState(jjkxh state)
		{
			if(m_title != null)
				m_title.m_enumHorizAlign = state.mudjo;

			if(m_units != null)
				m_units.m_enumHorizAlign = state.mudjp;

			if(m_majorTickStyle != null)
				m_majorTickStyle.m_enumAlignment = state.mudjr;

			if(m_minorTickStyle != null)
				m_minorTickStyle.m_enumAlignment = state.mudjs;
			
			m_dPositionInPercents = state.mudjt;
			m_enumAlignment = state.mudjq;
		}

		private void ApplyDefaults()
		{
			// m_axisColorUI and mucsd are set together through ChartTools.mtufp. Construct later
			// pushes the colour and value type into their dependency properties.
			ChartTools.mtufp(ref m_axisColorUI, DefaultColors.mtujm, ref mucsd);
			m_valueType = AxisValueType.Number;
			// mucsn and mucsm start as copies of the label time and number formats, which mudiq
			// and mucqj fall back to.
			mucsn = m_strLabelsTimeFormat;
			mucsm = m_strLabelsNumberFormat;

			// Default settings for created instances
			CreateMiniScale();

			// Title
			CreateTitle();
			// Unit
			CreateUnits();
		}

		/// <summary>
		/// This overload passes flag to the base constructor. Unlike the public constructors, it
		/// neither clears mucyp on sibling axes nor adds itself to the owner's list.
		/// </summary>
		internal AxisY(ViewXY.ViewXY owner, bool flag, bool unusedFlag):
			base(owner, flag)
		{
			mtxij = owner;
			Construct();
		}

        /// <summary>
        /// Only copies the new value into the backing field. Unlike the other callbacks, it neither
        /// compares with the old value nor calls mtvhe.
        /// </summary>
        internal static void OnAllowAutoYFitChanged(
		 			DependencyObject d,
		 			DependencyPropertyChangedEventArgs e
        )
		{
			(d as AxisY).m_bAllowAutoYFit = (bool)e.NewValue;
		}

		internal static void OnPositionChanged(
		 			DependencyObject d,
		 			DependencyPropertyChangedEventArgs e
        )
		{
			// Each change callback returns early on an equal value, so setting the same value does
			// not trigger mtvhe.
			AxisY axisY = (d as AxisY);
			var newValue = (double)e.NewValue;
			if (axisY.m_dPositionInPercents == newValue)
			{
				return;
			}

			// Goes through SetPositionInPercents so the stored snapshot follows the new position.
			axisY.SetPositionInPercents(newValue);
			axisY.mtvhe(0u, null);
		}

		internal static void OnPositionOffsetChanged(
		 			DependencyObject d,
		 			DependencyPropertyChangedEventArgs e
        )
		{
			AxisY axisY = (d as AxisY);
			var newValue = (int)e.NewValue;
			if (axisY.m_iPositionOffset == newValue)
			{
				return;
			}
			axisY.m_iPositionOffset = newValue;
			axisY.mtvhe(0u, null);
		}

		internal static void OnAlignmentChanged(
		 			DependencyObject d,
		 			DependencyPropertyChangedEventArgs e
        )
		{
			AxisY axisY = (d as AxisY);
			var newValue = (AlignmentHorizontal)e.NewValue;
			if (axisY.m_enumAlignment == newValue)
			{
				return;
			}

			axisY.m_enumAlignment = newValue;
			axisY.mtvhe(0u, null);
		}

		internal static void OnMiniScaleChanged(
		 			DependencyObject d,
		 			DependencyPropertyChangedEventArgs e
        )
		{
			AxisY axisY = (d as AxisY);
			var newValue = (ViewXY.MiniScale)e.NewValue;
			if (axisY.m_miniScale == newValue)
			{
				return;
			}
			// SetMiniScale disposes the replaced instance and attaches the new one before mtvhe
			// runs.
			axisY.SetMiniScale(newValue);
			axisY.mtvhe(0u, null);
		}

		internal static void OnPaletteSeriesChanged(
		 			DependencyObject d,
		 			DependencyPropertyChangedEventArgs e
        )
		{
			AxisY axisY = (d as AxisY);
			var newValue = (PointLineSeriesBase)e.NewValue;
			if (axisY.mtwtf == newValue)
			{
				return;
			}
			// The new series is only referenced; its lifetime stays with whoever owns it.
			axisY.mtwtf = newValue;
			axisY.mtvhe(0u, null);
		}

		internal static void OnUsePaletteChanged(
		 			DependencyObject d,
		 			DependencyPropertyChangedEventArgs e
        )
		{
			AxisY axisY = (d as AxisY);
			var newValue = (bool)e.NewValue;
			if (axisY.m_bUsePalette == newValue)
			{
				return;
			}
			axisY.m_bUsePalette = newValue;
			axisY.mtvhe(0u, null);
		}

		internal static void OnTitleChanged(
		 			DependencyObject d,
		 			DependencyPropertyChangedEventArgs e
        )
		{
			AxisY axisY = (d as AxisY);
			var newValue = (AxisYTitle)e.NewValue;
			// Setting the same non-null title again only reattaches it to this axis and skips
			// mtvhe. A null or different title goes through SetTitle, which disposes the current
			// one.
			if (axisY.m_title == newValue && newValue != null)
			{
				axisY.m_title.muegn(axisY);
				return;
			}
			axisY.SetTitle(newValue);
			axisY.mtvhe(0u, null);
		}

		internal static void OnUnitsChanged(
		 			DependencyObject d,
		 			DependencyPropertyChangedEventArgs e
        )
		{
			AxisY axisY = (d as AxisY);
			var newValue = (AxisYTitle)e.NewValue;
			// Same handling as OnTitleChanged, for the units object.
			if (axisY.m_units == newValue && newValue != null)
			{
				axisY.m_units.muegn(axisY);
				return;
			}
			axisY.SetUnits(newValue);
			axisY.mtvhe(0u, null);
		}

		internal static void OnSegmentIndexChanged(
		 			DependencyObject d,
		 			DependencyPropertyChangedEventArgs e
        )
		{
			AxisY axisY = (d as AxisY);
			var newValue = (int)e.NewValue;
			if (axisY.m_iSegmentIndex == newValue)
			{
				return;
			}
			// SetSegmentIndex also looks up the targeted segment. mtvhe is called with 1u here,
			// where the position, alignment and palette callbacks pass 0u.
			axisY.SetSegmentIndex(newValue);
			axisY.mtvhe(1u, null);
		}

		internal static void OnExplicitAutoPlacementSideChanged(
		 			DependencyObject d,
		 			DependencyPropertyChangedEventArgs e
        )
		{
			AxisY axisY = (d as AxisY);
			var newValue = (YAxisExplicitAutoPlacementSide)e.NewValue;
			if (axisY.m_eExplicitAutoPlacementSide == newValue)
			{
				return;
			}
			axisY.m_eExplicitAutoPlacementSide = newValue;
			// This change passes 1024u to mtvhe.
			axisY.mtvhe(1024u, null);
		}

		/// <summary>
		/// <inheritdoc cref="AxisY"/>
		/// </summary>
		protected override void Construct()
		{
			// Base construction runs first, then ApplyDefaults creates the child objects and sets
			// the field defaults.
			base.Construct();
			
			ApplyDefaults();
			// Set backing fields to DependencyProperties use in internal code.
			SetCurrentValue(AxisBase.AxisColorProperty, m_axisColorUI);
			// SetCurrentValue pushes the field defaults into the dependency properties without
			// replacing bindings, so GetValue agrees with what internal code reads.
			SetCurrentValue(AxisBase.ValueTypeProperty, m_valueType);
		}

		/// <summary>
		/// Gets or sets if automatic Y fitting is allowed. This is a dependency property.
		/// </summary>
		[Description("Gets or sets if automatic Y fitting is allowed. This is a dependency property.")]
		public bool AllowAutoYFit
		{
			get
			{
				// Internal code reads m_bAllowAutoYFit, which OnAllowAutoYFitChanged keeps in step
				// with this property.
				return (bool)GetValue(AllowAutoYFitProperty);
			}
			set
			{
				SetValue(AllowAutoYFitProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets axis placement as percents of the graph width. This is a dependency property.
		/// </summary>
		[Description("Gets or sets axis placement as percents of the graph width. This is a dependency property.")]
		public double Position
		{
			get
			{
				return (double)GetValue(PositionProperty);
			}
			set
			{
				SetValue(PositionProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets position offset, which shifts the axis by pixel count set. This is a dependency property.
		/// </summary>
		[Description("Gets or sets position offset, which shifts the axis by pixel count set. This is a dependency property.")]
		public int PositionOffset
		{
			get
			{
				return (int)GetValue(PositionOffsetProperty);
			}
			set
			{
				SetValue(PositionOffsetProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets axis alignment from its calculated position. This is a dependency property.
		/// </summary>
		[Description("Gets or sets axis alignment from its calculated position. This is a dependency property.")]
		public AlignmentHorizontal Alignment
		{
			get
			{
				return (AlignmentHorizontal)GetValue(AlignmentProperty);
			}
			set
			{
				SetValue(AlignmentProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets miniature scale symbol. This is a dependency property.
		/// </summary>
		[Description("Gets or sets miniatyre scale symbol. This is a dependency property.")]
		public ViewXY.MiniScale MiniScale
		{
			get
			{
				return (ViewXY.MiniScale)GetValue(MiniScaleProperty);
			}
			set
			{
				SetValue(MiniScaleProperty, value);
			}
		}
		
		/// <summary>
		/// Gets or sets series from which palette is retrieved for Y value range. This is a dependency property.
		/// </summary>
		[Description("Gets or sets series from which palette is retrieved for Y value range. This is a dependency property.")]
		public PointLineSeriesBase PaletteSeries
		{
			get
			{
				return (PointLineSeriesBase)GetValue(PaletteSeriesProperty);
			}
			set
			{
				SetValue(PaletteSeriesProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets if uses palette from referenced series for y-axis coloring. This is a dependency property.
		/// </summary>
		[Description("Gets or sets if uses palette from referenced series for y-axis coloring. This is a dependency property.")]
		public bool UsePalette
		{
			get
			{
				return (bool)GetValue(UsePaletteProperty);
			}
			set
			{
				SetValue(UsePaletteProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets axis title. This is a dependency property.
		/// </summary>
		[Description("Gets or sets axis title. This is a dependency property.")]
		public AxisYTitle Title
		{
			get
			{
				return (AxisYTitle)GetValue(TitleProperty);
			}
			set
			{
				SetValue(TitleProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets axis units. This is a dependency property.
		/// </summary>
		[Description("Gets or sets axis units. This is a dependency property.")]
		public AxisYTitle Units
		{
			get
			{
				return (AxisYTitle)GetValue(UnitsProperty);
			}
			set
			{
				SetValue(UnitsProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets axis segment index. Used only with YAxesLayout Segmented. This is a dependency property.
		/// </summary>
		[Description("Gets or sets axis segment index. Used only with YAxesLayout Segmented. This is a dependency property.")]
		public int SegmentIndex
		{
			get
			{
				return (int)GetValue(SegmentIndexProperty);
			}
			set
			{
				SetValue(SegmentIndexProperty, value);
			}
		}

		/// <summary>
		/// Axis automatic location, when YAxisAutoPlacement is Explicit. This is a dependency property.
		/// </summary>
		[Description("Axis automatic location, when YAxisAutoPlacement is Explicit. This is a dependency property.")]
		public YAxisExplicitAutoPlacementSide ExplicitAutoPlacementSide
		{
			get
			{
				return (YAxisExplicitAutoPlacementSide)GetValue(YAxisExplicitAutoPlacementSideProperty);
			}
			set
			{
				SetValue(YAxisExplicitAutoPlacementSideProperty, value);
			}
		}

		/// <summary>
		/// Creates a new instance of the axis.
		/// </summary>
		/// <returns></returns>
		protected override System.Windows.Freezable CreateInstanceCore()
		{
			// Freezable cloning starts from a blank AxisY made by the parameterless constructor,
			// so the clone owns its own default title, units and mini scale.
			return new AxisY();
		}

		/// <summary>
		/// Identifies the <see cref="AxisY.AllowAutoYFit"/> XAML attached property.
		/// </summary>
		public static readonly System.Windows.DependencyProperty AllowAutoYFitProperty = System.Windows.DependencyProperty.Register("AllowAutoYFit", typeof(bool), typeof(AxisY), new System.Windows.PropertyMetadata((object)true, new PropertyChangedCallback(OnAllowAutoYFitChanged)));

		/// <summary>
		/// Identifies the <see cref="AxisY.Position"/> XAML attached property.
		/// </summary>
		public static readonly System.Windows.DependencyProperty PositionProperty = System.Windows.DependencyProperty.Register("Position", typeof(double), typeof(AxisY), new System.Windows.PropertyMetadata((object)0.0, new PropertyChangedCallback(OnPositionChanged)));

		/// <summary>
		/// Identifies the <see cref="AxisY.PositionOffset"/> XAML attached property.
		/// </summary>
		public static readonly System.Windows.DependencyProperty PositionOffsetProperty = System.Windows.DependencyProperty.Register("PositionOffset", typeof(int), typeof(AxisY), new System.Windows.PropertyMetadata((object)0, new PropertyChangedCallback(OnPositionOffsetChanged)));

		/// <summary>
		/// Identifies the <see cref="AxisY.Alignment"/> XAML attached property.
		/// </summary>
		public static readonly System.Windows.DependencyProperty AlignmentProperty = System.Windows.DependencyProperty.Register("Alignment", typeof(AlignmentHorizontal), typeof(AxisY), new System.Windows.PropertyMetadata((object)AlignmentHorizontal.Left, new PropertyChangedCallback(OnAlignmentChanged)));

		/// <summary>
		/// Identifies the <see cref="AxisY.MiniScale"/> XAML attached property.
		/// </summary>
		public static readonly System.Windows.DependencyProperty MiniScaleProperty = System.Windows.DependencyProperty.Register("MiniScale", typeof(ViewXY.MiniScale), typeof(AxisY), new System.Windows.PropertyMetadata((object)null, new PropertyChangedCallback(OnMiniScaleChanged)));

		/// <summary>
		/// Identifies the <see cref="AxisY.PaletteSeries"/> XAML attached property.
		/// </summary>
		public static readonly System.Windows.DependencyProperty PaletteSeriesProperty = System.Windows.DependencyProperty.Register("PaletteSeries", typeof(PointLineSeriesBase), typeof(AxisY), new System.Windows.PropertyMetadata((object)null, new PropertyChangedCallback(OnPaletteSeriesChanged)));

		/// <summary>
		/// Identifies the <see cref="AxisY.UsePalette"/> XAML attached property.
		/// </summary>
		public static readonly System.Windows.DependencyProperty UsePaletteProperty = System.Windows.DependencyProperty.Register("UsePalette", typeof(bool), typeof(AxisY), new System.Windows.PropertyMetadata((object)true, new PropertyChangedCallback(OnUsePaletteChanged)));

		/// <summary>
		/// Identifies the <see cref="AxisY.Title"/> XAML attached property.
		/// </summary>
		public static readonly System.Windows.DependencyProperty TitleProperty = System.Windows.DependencyProperty.Register("Title", typeof(AxisYTitle), typeof(AxisY), new System.Windows.PropertyMetadata((object)null, new PropertyChangedCallback(OnTitleChanged)));

		/// <summary>
		/// Identifies the <see cref="AxisY.Units"/> XAML attached property.
		/// </summary>
		public static readonly System.Windows.DependencyProperty UnitsProperty = System.Windows.DependencyProperty.Register("Units", typeof(AxisYTitle), typeof(AxisY), new System.Windows.PropertyMetadata((object)null, new PropertyChangedCallback(OnUnitsChanged)));

		/// <summary>
		/// Identifies the <see cref="AxisY.SegmentIndex"/> XAML attached property.
		/// </summary>
		public static readonly System.Windows.DependencyProperty SegmentIndexProperty = System.Windows.DependencyProperty.Register("SegmentIndex", typeof(int), typeof(AxisY), new System.Windows.PropertyMetadata((object)0, new PropertyChangedCallback(OnSegmentIndexChanged)));

		/// <summary>
		/// Identifies the <see cref="AxisY.ExplicitAutoPlacementSide"/> XAML attached property.
		/// </summary>
		public static readonly System.Windows.DependencyProperty YAxisExplicitAutoPlacementSideProperty = System.Windows.DependencyProperty.Register("YAxisExplicitAutoPlacementSide", typeof(YAxisExplicitAutoPlacementSide), typeof(AxisY), new System.Windows.PropertyMetadata((object)YAxisExplicitAutoPlacementSide.Left, new PropertyChangedCallback(OnExplicitAutoPlacementSideChanged)));

		/// <summary>
		/// Valid stays false, its default, for series that produce no range, and mudis skips such
		/// slots when merging.
		/// </summary>
		internal struct SeriesRange
		{
			internal double Min;
			internal double Max;
			internal bool Valid;
		}

		/// <summary>
		/// Measures a title and returns its width and distance from the axis.
		/// </summary>
		/// <param name="title"></param>
		/// <param name="width"></param>
		/// <param name="distance"></param>
		/// <param name="context"></param>
		private static void MeasureTitle(AxisTitle title, ref float width, ref double distance, ref TitleMeasureContext context)
		{
			// The width defaults to 0, so a null or hidden title adds nothing to mudiv's extents.
			width = 0.0f;
			if( null != title
				 && title.m_bVisible )
			{
				// A negative cached width in mtznu marks the title as not yet measured; once
				// measured, the stored size is reused.
				if( 0.0f > title.mtznu.Width )
				{
					title.mtznu = AxisBase.mucuh( 
						title.m_strTitleText, title.mtsaa, title.m_dAngle, context.Measure );
				}
				width = title.mtznu.Width;
				// The distance is written only for a visible title; for a hidden one, the caller's
				// value stays as it was.
				distance = title.m_iDistanceFromAxis;
			}
		}

		/// <summary>
		/// Carries the measure delegate into MeasureTitle and is passed by ref.
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		private struct TitleMeasureContext
		{
			public LanneRen.wjugf Measure;
		}
		/// <summary>
		/// Holds the inputs and the output array for one range collection. mudis fills the fields,
		/// then runs Collect once per series index in parallel.
		/// </summary>
		private sealed class SeriesRangeCollector
		{	

			public IList<SeriesBaseXY>			Series;
			public bool							VisibleOnly;
			public bool							Thorough;
			public bool							IgnoreLogZeros;
			public AxisY.SeriesRange[]			Ranges;

			public SeriesRangeCollector()
			{
			}
			/// <summary>
			/// Each call writes only Ranges[index], so parallel calls never write the same slot.
			/// The type checks run in order, and the first matching branch decides how the range is
			/// found.
			/// </summary>
			internal void Collect(int index)
			{
				SeriesBaseXY serie = Series[index];

				// With VisibleOnly, hidden series and series with m_bIncludeInAutoFit false both
				// leave their slot invalid.
				if(VisibleOnly && !serie.m_bVisible)
				{
					return;
				}
				if(VisibleOnly && !serie.m_bIncludeInAutoFit)
				{
					return;
				}

				// A series with either mtwmv or mtwmw null yields no range.
				if(serie.mtwmv == null || serie.mtwmw == null)
				{
					return;
				}
				#region HighLowSeriesBase
				if(serie is HighLowSeriesBase)
				{
					HighLowSeriesBase hs = serie as HighLowSeriesBase;

					// A fresh scan over the mtwmv range runs when Thorough is set or the cached
					// statistics are invalid. Otherwise the visible Y extremes cached in m_stat
					// are used.
					if(Thorough || !hs.m_stat.StatDataValid)
					{
						double seriesMin, seriesMax;
						
						double xMax = hs.mtwmv.m_dMaximum;
						if(hs.GetMinMaxFromXRange(out seriesMin, out seriesMax, hs.mtwmv.m_dMinimum, xMax, IgnoreLogZeros))
						{
							Ranges[index].Max = seriesMax;
							Ranges[index].Min = seriesMin;
							Ranges[index].Valid = true;
						}
						// For an AreaSeries, the minimum is replaced by its base value, so the
						// base value becomes the lower bound.
						if( serie is AreaSeries )
						{
							Ranges[index].Min = 
								( serie as AreaSeries ).m_dBaseValue;
						}
					}
					else if(hs.m_stat.StatDataValid)
					{
						Ranges[index].Max = hs.m_stat.VisibleYMax;
						Ranges[index].Min = hs.m_stat.VisibleYMin;
						Ranges[index].Valid = true;
					}
					return;
					
				}
				#endregion // HighLowSeriesBase
				#region PointLineSeriesBase
				else if(serie is PointLineSeriesBase)
				{
					PointLineSeriesBase pl = serie as PointLineSeriesBase;

					if(Thorough || !pl.m_stat.StatDataValid)
					{
						double seriesMin, seriesMax;
						
						double xMax = pl.mtwmv.m_dMaximum;
						// In sweeping mode, the scanned X window is extended by one full range.
						// Example: X from 0 to 10 scans up to 20.
						if(pl.mtwmv.m_enumScrollMode == XAxisScrollMode.Sweeping)
						{
							xMax += pl.mtwmv.m_dMaximum - pl.mtwmv.m_dMinimum;
						}
						// With data breaking enabled, the break value is passed to
						// GetMinMaxFromXRangeIgnoreValue, and IgnoreLogZeros is not applied on
						// that path.
						if(pl.m_dataBreaking.m_bEnabled)
						{
							bool found = pl.GetMinMaxFromXRangeIgnoreValue(out seriesMin, out seriesMax, pl.mtwmv.m_dMinimum, xMax, pl.m_dataBreaking.m_dValue);
							if(found)
							{
								Ranges[index].Max = seriesMax;
								Ranges[index].Min = seriesMin;
								Ranges[index].Valid = true;
							}
						}
						else
						{
							if(pl.GetMinMaxFromXRange(out seriesMin, out seriesMax, pl.mtwmv.m_dMinimum, xMax, IgnoreLogZeros))
							{
								Ranges[index].Max = seriesMax;
								Ranges[index].Min = seriesMin;
								Ranges[index].Valid = true;
							}
						}
					}
					else if(pl.m_stat.StatDataValid)
					{
						Ranges[index].Max = pl.m_stat.VisibleYMax;
						Ranges[index].Min = pl.m_stat.VisibleYMin;
						Ranges[index].Valid = true;
					}
					return;
					
				}
				#endregion // PointLineSeriesBase
				#region BlockSeriesBase
				else if(serie is BlockSeriesBase)
				{
					BlockSeriesBase block = ( BlockSeriesBase )serie;
					double xMax = block.mtwmv.m_dMaximum;
					if( XAxisScrollMode.Sweeping == block.mtwmv.m_enumScrollMode )
					{
						xMax += block.mtwmv.m_dMaximum - block.mtwmv.m_dMinimum;
					}
					// Block series also rescan when the cached X window differs from the current
					// one, so stale statistics from another window are not reused.
					if(Thorough || 
						 !block.mtzrp.StatDataValid
						 || block.mtzrp.VisibleXMin != block.mtwmv.m_dMinimum
						 || block.mtzrp.VisibleXMax != xMax
					)
					{
						double blockMin, blockMax;
						if( block.GetMinMaxFromXRange( out blockMin, out blockMax, block.mtwmv.m_dMinimum, xMax, IgnoreLogZeros ) )
						{
							blockMin += block.m_dOffset;
							blockMax += block.m_dOffset;
							Ranges[index].Max = blockMax;
							Ranges[index].Min = blockMin;
							Ranges[index].Valid = true;
							// The block offset is added to both bounds, and the result is written
							// back into the block's mtzrp cache with its X window for later calls.
							block.mtzrp.VisibleYMax = blockMax;
							block.mtzrp.VisibleYMin = blockMin;
							block.mtzrp.VisibleXMin = block.mtwmv.m_dMinimum;
							block.mtzrp.VisibleXMax = xMax;
							block.mtzrp.StatDataValid = true;
						}
					}
					else if(block.mtzrp.StatDataValid)
					{
						Ranges[index].Max = block.mtzrp.VisibleYMax;
						Ranges[index].Min = block.mtzrp.VisibleYMin;
						Ranges[index].Valid = true;
					}
					return;

				}
				#endregion // BlockSeriesBase
				#region IntensityGridSeries
				else if(serie is IntensityGridSeries)
				{
					IntensityGridSeries series = (IntensityGridSeries)serie;

					// Intensity grids are always marked valid. With IgnoreLogZeros, a bound of 0
					// is not written into the slot.
					if(!IgnoreLogZeros || 0 != series.m_dYMax)
					{
						Ranges[index].Max = series.m_dYMax;
					}
					if(!IgnoreLogZeros || 0 != series.m_dYMin)
					{
						Ranges[index].Min = series.m_dYMin;
					}
					Ranges[index].Valid = true;
					return;
				}
				#endregion // IntensityGridSeries
				#region IntensityMeshSeries
				else if(serie is IntensityMeshSeries)
				{
					double minX, maxX,
					minY, maxY,
					minZ, maxZ;

					// Mesh series are marked valid only when GetMinimumsAndMaximums succeeds;
					// otherwise the branch falls through without writing.
					if(((IntensityMeshSeries)serie).GetMinimumsAndMaximums(out minX, out maxX, out minY, out maxY, out minZ, out maxZ))
					{
						if(!IgnoreLogZeros || 0 != minY)
						{
							Ranges[index].Min = minY;
						}
						if(!IgnoreLogZeros || 0 != maxY)
						{
							Ranges[index].Max = maxY;
						}
						Ranges[index].Valid = true;
						return;
					}
				}
				#endregion // IntensityMeshSeries
				#region StockSeries
				else if(serie is StockSeries)
				{
					StockSeries stock = serie as StockSeries;

					// Stock series follow the same scan-or-cache rule as high-low series, without
					// sweeping extension.
					if(Thorough || !stock.m_stat.StatDataValid)
					{
						double seriesMin, seriesMax;
						
						double xMax = stock.mtwmv.m_dMaximum;
						if(stock.GetMinMaxFromXRange(out seriesMin, out seriesMax, stock.mtwmv.m_dMinimum, xMax, IgnoreLogZeros))
						{
							Ranges[index].Max = seriesMax;
							Ranges[index].Min = seriesMin;
							Ranges[index].Valid = true;
						}
					}
					else if(stock.m_stat.StatDataValid)
					{
						Ranges[index].Max = stock.m_stat.VisibleYMax;
						Ranges[index].Min = stock.m_stat.VisibleYMin;
						Ranges[index].Valid = true;
					}
					return;
					
				}
				#endregion // StockSeries
				#region PolygonSeries
				else if(serie is PolygonSeries)
				{
					PolygonSeries pg = serie as PolygonSeries;

					if(Thorough || !pg.mtzrp.StatDataValid)
					{
						double seriesMin, seriesMax;
						
						// Polygon and line collection ranges come from muagf over the series'
						// mtwmv minimum to maximum, without sweeping extension. Cached values come
						// from mtzrp for polygons and from m_stat for line collections.
						if(pg.muagf(out seriesMin, out seriesMax, serie.mtwmv.m_dMinimum, serie.mtwmv.m_dMaximum, IgnoreLogZeros))
						{
							Ranges[index].Max = seriesMax;
							Ranges[index].Min = seriesMin;
							Ranges[index].Valid = true;
						}
					}
					else if( pg.mtzrp.StatDataValid)
					{
						Ranges[index].Max = pg.mtzrp.VisibleYMax;
						Ranges[index].Min = pg.mtzrp.VisibleYMin;
						Ranges[index].Valid = true;
					}
					return;
					
				}
				#endregion // PolygonSeries
				#region LineCollection
				else if(serie is LineCollection)
				{
					LineCollection lc = serie as LineCollection;

					if(Thorough || !lc.m_stat.StatDataValid)
					{
						double seriesMin, seriesMax;
						
						if(lc.muagf(out seriesMin, out seriesMax, serie.mtwmv.m_dMinimum, serie.mtwmv.m_dMaximum, IgnoreLogZeros))
						{
							Ranges[index].Max = seriesMax;
							Ranges[index].Min = seriesMin;
							Ranges[index].Valid = true;
						}
					}
					else if(lc.m_stat.StatDataValid)
					{
						Ranges[index].Max = lc.m_stat.VisibleYMax;
						Ranges[index].Min = lc.m_stat.VisibleYMin;
						Ranges[index].Valid = true;
					}
					return;
					
				}
				#endregion // LineCollection
				#region ConstantLine
				else if(serie is ConstantLine)
				{
					// A constant line gives a zero-width range, which mudis widens if nothing else
					// contributes. Example: value 5 on a linear scale becomes 4 to 6. A zero value
					// is left out when ignoring log zeros.
					double value = ((ConstantLine)serie).m_dValue;
					if( !IgnoreLogZeros || 0 != value )
					{
						Ranges[index].Max = value;
						Ranges[index].Min = value;
						Ranges[index].Valid = true;
					}
					return;
				}
                #endregion // ConstantLine
				#region ImageLayer
				else if(serie is ImageLayer)
				{
					double minX, maxX, minY, maxY;
					((ImageLayer)serie).GetMinMaxValues(out minX, out maxX, out minY, out maxY);
					// Image layers always count as valid, using the Y extremes that
					// GetMinMaxValues reports.
					Ranges[index].Max = maxY;
					Ranges[index].Min = minY;
					Ranges[index].Valid = true;
				}
				#endregion // ImageLayer
			}
		}
	}
}
#pragma warning restore CS0600
