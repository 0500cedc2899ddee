/*
 * Sector describes a region of a polar chart bounded by a begin and end angle and a minimum and
 * maximum amplitude, drawn against one polar axis with a fill, an optional border and a title.
 * CalcRenderingData turns these settings into a filled circle-sector primitive, a border line
 * primitive and a title position, using the axis centre, diameter, reversal flags and the clipping
 * mode. m_bAxisAngleXformChanged is raised by resets and freeing, and cleared only when that pass
 * completes. Property setters store the value and report it through OnPropertyChanged with an
 * event mask. Mouse input moves both angles together while dragging, and IsPositionOver hit-tests
 * points by amplitude range and angular span. The axis is looked up again from
 * m_iAssignPolarAxisIndex in SetNewParent, so a stored index reattaches to an axis of the new
 * parent chart.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Forms;

using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Titles;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.Views;
using ElvaRo.WPF.Charting.Views.ViewPolar;
using ElvaRo.RenderingEngine;


namespace ElvaRo.WPF.Charting.SeriesPolar
{
	/// <summary>
	/// Sector class.
	/// </summary>
	[Serializable]
	[Description("Sector class.")]
	public class Sector : DraggableObject, IDDContainer, ILegendBoxObjectContainer
	{
		// Fields that this class reads and writes and that none of its files declared.
		internal bool m_bInvalidatedAllSectors;


		#region Definition

		/// <summary>
		/// Only Inner and Outer change geometry in CalcRenderingData, by moving both radii by half
		/// the border width and adding small angular corrections; Center leaves the geometry alone,
		/// and None stops the border primitive from being built.
		/// </summary>
		[Description("Edge style.")]
		public enum BorderStyle
		{ 
			[Description("Border is not drawn.")]
			None,
			[Description("Border is drawn out of area.")]
			Outer,
			[Description("Border is drawn in center of edge.")]
			Center,
			[Description("Border is container in the sector draw area.")]
			Inner
		};

		/// <summary>
		/// Starts as None, the first enum member, so a new sector has no border until
		/// BorderLocation is set.
		/// </summary>
		internal BorderStyle m_edgeStyle; 
		internal int m_iAssignPolarAxisIndex;
		/// <summary>
		/// The UI angles are in degrees and the m_dBeginAngle/m_dEndAngle pair is in radians; the
		/// angle setters and dragging keep both in step, and the defaults (0 and 10 degrees)
		/// already match.
		/// </summary>
		internal double m_dBeginAngleUI;
		internal double m_dEndAngleUI = 10;
		internal double m_dBeginAngle;
		internal double m_dEndAngle = MathRoutines.DegreesAsRadians(10);
		internal int m_iLegendBoxOrderIndex = -1;
        internal double m_dRoundingAccuracy = 0.0001;		// Rounding accuracy in radians
		/// <summary>
		/// Inclusive amplitude range tested by IsPositionOver; nothing enforces min &lt;= max, and
		/// with min &gt; max no point passes the test.
		/// </summary>
		internal double m_dMinAmplitude = 0;
		internal double m_dMaxAmplitude = 10;
		internal bool m_bIsBehind = true;

		[NonSerialized] internal RectangleRD m_rectBoundingBox;
		[NonSerialized] internal PointFloat m_pointTitle;
		/// <summary>
		/// Set to true whenever the geometry inputs change or draw data is freed; CalcRenderingData
		/// clears it only when it runs to the end.
		/// </summary>
		[NonSerialized] internal bool m_bAxisAngleXformChanged = true;
		[NonSerialized] internal bool rbmdm = true;	// draw data must be rebuilt
		/// <summary>
		/// The value -1 marks these cached geometry values as not yet computed; CalcRenderingData
		/// fills them from the axis on each pass.
		/// </summary>
		[NonSerialized] private PointFloat m_pointOldCenter = new PointFloat(-1, -1);
		[NonSerialized] private double m_dOldRadiusMax = -1.0;
		[NonSerialized] private double m_dOldRadiusMin = -1.0;
		[NonSerialized] private double m_dOldHalfDiameter = -1.0;
		[NonSerialized] internal bool m_bShouldOffsetChange;
		/// <summary>
		/// Anchors taken when a selection starts; each drag step adds its offset to these, not to
		/// the current angles, so the movement does not build up over repeated events.
		/// </summary>
		[NonSerialized] private double m_dTempBeginAngle;
		[NonSerialized] private double m_dTempEndAngle;
		[NonSerialized] private double m_dTempOffset;

		internal bool m_bShowInLegendBox = true;
		private const bool m_bClipInsideGraphDefault = true;
		private bool m_bClipInsideGraph = m_bClipInsideGraphDefault;
		private CenterClipping m_CenterClipping = CenterClipping.Center;

		internal PolarSectorTitle m_title;
		internal Fill m_fill;
		internal LineStyle m_lineStyleBorder;

		/// <summary>
		/// m_primitiveFill is passed by ref to the renderer's sector builder, while
		/// m_primitiveBorder is disposed and rebuilt on every CalcRenderingData pass.
		/// </summary>
		[NonSerialized] internal global::ElvaRo.RenderingEngine.DrawData m_primitive;

		[NonSerialized] internal global::ElvaRo.RenderingEngine.DrawData m_primitiveLegendIcon;
		internal Fill m_fillLegendIcon;

		[NonSerialized] internal global::ElvaRo.RenderingEngine.DrawData m_primitiveBorder;
		[NonSerialized] internal global::ElvaRo.RenderingEngine.DrawData m_primitiveFill;

		[NonSerialized] internal LegendBoxObject m_legendBoxObject;

		#endregion


		#region Constructors

		public Sector()
		{
			Construction();
		}

		/// <summary>
		/// A null axis or owner leaves index 0, which SetNewParent later resolves against the
		/// chart's axis list.
		/// </summary>
		public Sector(ViewPolar owner, AxisPolar axisPolar) : base(owner)
		{
			m_axisPolar = axisPolar;
			if (axisPolar != null && owner != null) m_iAssignPolarAxisIndex = owner.m_listAxesPolar.IndexOf(axisPolar);
			else m_iAssignPolarAxisIndex = 0;

			Construction();
		}

		/// <summary>
		/// Builds the default fill, title and border first, then the legend box object that wraps
		/// this sector.
		/// </summary>
		private void Construction()
		{
			PropertyReset_Fill();
			PropertyReset_Title();
			PropertyReset_BorderLineStyle();

			m_legendBoxObject = new LegendBoxObject(this);
		}

		/// <summary>
		/// Resolves the axis only when an index is stored but no axis object is held. With no
		/// chart, the method returns false before any child is re-parented. A missing title, fill
		/// or border is recreated with defaults, and that alone makes the result true.
		/// </summary>
		internal override bool SetNewParent(IChartNodeInt owner)
		{
			bool bRet = base.SetNewParent(owner);

			if (m_iAssignPolarAxisIndex >= 0 && m_axisPolar == null)
			{
				if (m_Chart == null) return false;

				m_bAxisAngleXformChanged = true;
				m_axisPolar = m_Chart.m_viewPolar.m_listAxesPolar[m_iAssignPolarAxisIndex];
				bRet = true;
			}

			if (m_title != null) bRet |= m_title.SetNewParent(this);
			else { PropertyReset_Title(); bRet = true; }

			if (m_fill != null) bRet |= m_fill.SetNewParent(this);
			else { PropertyReset_Fill(); bRet = true; }

			if (m_lineStyleBorder != null) bRet |= m_lineStyleBorder.SetNewParent(this);
			else { PropertyReset_BorderLineStyle(); bRet = true; }

			return bRet;
		}

		/// <summary>
		/// Fields not serialised are reset to their "not yet computed" values, with -1 for the
		/// radii and the centre. The rendering colours are rebuilt from the serialised UI colours.
		/// </summary>
		[OnDeserialized]
		private void Deserialized(StreamingContext context)
		{
			m_bAxisAngleXformChanged = true;
			m_pointOldCenter = new PointFloat(-1, -1);
			m_rectBoundingBox = default(RectangleRD);
			m_dOldRadiusMax = -1;
			m_dOldRadiusMin = -1;
			m_dOldHalfDiameter = -1;
			m_pointTitle = default(PointFloat);
			// The legend box object is not serialised, so it has to be rebuilt here. The colour
			// lines below dereference m_title, its shadow and m_fill, so all three must have been
			// serialised as non-null.
			m_legendBoxObject = new LegendBoxObject(this);

			m_title.m_color = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_title.m_colorUI);
			m_title.m_shadow.m_color = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_title.m_shadow.m_colorUI);

            m_fill.m_color = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_fill.m_colorUI);
            m_fill.m_colorGradient = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_fill.m_colorGradientUI);
		}


		/// <summary>
		/// Child objects are disposed only when disposing is true, but their references are cleared
		/// in both cases.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (m_fill != null) m_fill.Dispose();
				if (m_fillLegendIcon != null) m_fillLegendIcon.Dispose();
				if (m_title != null) m_title.Dispose();
				if (m_lineStyleBorder != null) m_lineStyleBorder.Dispose();

				if (m_legendBoxObject != null) m_legendBoxObject.Dispose();

				// Free data ...
				FreeDrawDataMembers();
			}

			m_fill = null;
			m_fillLegendIcon = null;
			m_title = null;
			m_lineStyleBorder = null;
			m_primitive = null;
			base.Dispose(disposing);
		}

		void IDDContainer.FreeDrawData()
		{
			FreePrimitives();
		}

		/// <summary>
		/// Frees the fill and border primitives and the fill's draw data, and marks the geometry
		/// dirty so the next CalcRenderingData builds them again.
		/// </summary>
		internal void FreePrimitives()
		{
			global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_primitiveBorder);
			global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_primitiveFill);

			if (m_fill != null)
				m_fill.FreeDrawData();

			m_bAxisAngleXformChanged = true;
		}

		/// <summary>
		/// Frees the main and legend-icon primitives and empties the legend sample rectangles, so
		/// the legend box measures them again.
		/// </summary>
		internal void FreeDrawDataMembers()
		{
			global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_primitive);
			global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_primitiveLegendIcon);

			if (m_fillLegendIcon != null) m_fillLegendIcon.Dispose();

			m_primitive = null;
			m_fillLegendIcon = null;
			m_primitiveLegendIcon = null;

			if (m_legendBoxObject != null)
			{
				m_legendBoxObject.m_rect_LegendBoxSampleBorder = RectangleRD.Empty;		// Area inside which the symbol, line and point are / will be drawn
				m_legendBoxObject.m_rect_LegendBoxSample = RectangleRD.Empty;
			}
		}

		/// <summary>
		/// Removes this node from the polar view's sector list only when m_bIsDisposedByOwner is
		/// set and the parent, chart and list all exist.
		/// </summary>
		internal override void rbriy(ChartNode node)
		{
			if (m_bIsDisposedByOwner && m_Parent != null && m_Parent.Chart != null && m_Parent.Chart.m_viewPolar.m_listSectors != null)
				m_Parent.Chart.m_viewPolar.m_listSectors.Remove((Sector)node);
		}

		/// <summary>
		/// The old title is disposed only when it is a different object, so assigning the current
		/// title again keeps it alive. Null is accepted and leaves the sector without a title.
		/// </summary>
		void PropertyReset_Title(PolarSectorTitle title)
		{
			if (m_title != null && m_title != title)
				m_title.Dispose();

			m_title = title;
			if (m_title != null) m_title.SetNewParent(this);
		}

		/// <summary>
		/// Assigning the same fill returns at once, so it is neither disposed nor re-parented.
		/// </summary>
		void PropertyReset_Fill(Fill fill)
		{
			if (m_fill == fill) return;

			if (m_fill != null) m_fill.Dispose();

			m_fill = fill;
			if (m_fill != null) m_fill.SetNewParent(this);
		}

		void PropertyReset_BorderLineStyle(LineStyle border)
		{
			if (m_lineStyleBorder != null && m_lineStyleBorder != border) m_lineStyleBorder.Dispose();

			m_lineStyleBorder = border;
			if (m_lineStyleBorder != null) m_lineStyleBorder.SetNewParent(this);
		}

		/// <summary>
		/// Returns true only on a real change, and the public setter raises an event only then;
		/// either way the geometry is marked dirty before the value is stored.
		/// </summary>
		bool PropertyReset_ClipInsideGraph(bool value)
		{
			if (value == m_bClipInsideGraph) return false;
			m_bAxisAngleXformChanged = true;
			m_bClipInsideGraph = value;
            return true;
		}

		bool PropertyReset_CenterClipping(CenterClipping value)
		{
			if (value == m_CenterClipping) return false;
			m_bAxisAngleXformChanged = true;
			m_CenterClipping = value;
            return true;
		}
		/// <summary>
		/// A fresh border line style with width 1.0; without BorderLocation set, BorderStyle.None
		/// still keeps it from being drawn.
		/// </summary>
		private void PropertyReset_BorderLineStyle()
		{
			if (m_lineStyleBorder != null) m_lineStyleBorder.Dispose();
			m_lineStyleBorder = new LineStyle(this);
			m_lineStyleBorder.m_dWidth = 1.0;
		}

		#endregion


		#region Set fonts

		/// <summary>
		/// The default title is hidden, uses the resource text, is black, and has its shadow off
		/// with a 1,1 offset. The shadow is re-parented to the new title so its changes go through
		/// the title.
		/// </summary>
		private void PropertyReset_Title()
		{
			if (m_title != null) m_title.Dispose();
			m_title = new PolarSectorTitle(this, FontUsage.PolarSectorTitle);
			m_title.m_shadow.SetNewParent(m_title);

			m_title.m_bVisible = false;
			m_title.m_strTitleText = SR.SR__SeriesSector;
			m_title.m_dAngle = 0;

			ChartTools.SetColorAndUpdateColorWPF(ref m_title.m_color, ColorRD.Black, ref m_title.m_colorUI);
			ChartTools.SetColorAndUpdateColorWPF(ref m_title.m_shadow.m_color, ColorRD.FromArgb(200, ColorRD.Black), ref m_title.m_shadow.m_colorUI);

			m_title.m_shadow.m_style = TextShadowStyle.Off;
			m_title.m_shadow.m_offset.m_iX = 1;
			m_title.m_shadow.m_offset.m_iY = 1;
		}

		#endregion


		#region Details

		/// <summary>
		/// The default fill uses a colour with alpha 200 and a gray gradient colour with alpha 150.
		/// The type is Solid, so the gradient colour matters only after GradientFill changes.
		/// </summary>
		private void PropertyReset_Fill()
		{
			if (m_fill != null)
				m_fill.Dispose();

			m_fill = new Fill(this);

            ChartTools.SetColorAndUpdateColorRD(ref m_fill.m_colorUI, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(ColorRD.FromArgb(200, 253, 178, 76)), ref m_fill.m_color);
            ChartTools.SetColorAndUpdateColorRD(ref m_fill.m_colorGradientUI, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(ColorRD.FromArgb(150, ColorRD.Gray)), ref m_fill.m_colorGradient);

			m_fill.m_enumGradientFillType = GradientFill.Solid;
		}
		/// <summary>
		/// When the sector has a parent and the change comes from one of its style objects, bits 32
		/// and 64 (together 96) are ORed into the mask. The event is always forwarded with this
		/// sector as the node, in place of the node that was passed in.
		/// </summary>
		internal override void OnPropertyChanged(object node, object source, uint eventmask, string strdescription)
		{
			if (m_Parent != null)
			{
				if ((source is PointShapeStyle)||(source is LineStyle)||(source is Fill)||(source is RoundAxisTitle))
				{
					eventmask |= 32u;
					eventmask |= 64u;
				}
			}
			base.OnPropertyChanged(this, source, eventmask, strdescription);
		}

		#endregion

		/// <summary>
		/// Lets a Sector be used wherever a LegendBoxObject is expected. A null sector throws
		/// NullReferenceException.
		/// </summary>
		public static implicit operator LegendBoxObject(Sector s)
		{
			return s.m_legendBoxObject;
		}

		#region ILegendBoxObjectContainer implementation
		LegendBoxObject ILegendBoxObjectContainer.getLegendBoxObject()
		{
			return m_legendBoxObject;
		}
		#endregion

		public void Clear()
		{
		}

		/// <summary>
		/// A hand cursor while dragging, a horizontal split cursor while resizing, and the default
		/// cursor otherwise.
		/// </summary>
		public override void SetProperCursor()
		{
			if (m_interactionState == UserInteractiveObject.InteractionState.Drag) SetChartCursor(MouseCursors.Hand);
			else if (m_interactionState == UserInteractiveObject.InteractionState.Resize) SetChartCursor(MouseCursors.HSplit);
			else SetChartCursor(MouseCursors.Default);
		}


		[Browsable(false)]
		[Description("Owner view.")]
		public ViewPolarBase OwnerView
		{
			// Null when the parent is not a ViewPolarBase.
			get { return m_Parent as ViewPolarBase; }
		}

		/// <summary>
		/// With no chart or renderer, or when clipping inside the graph while the mouse is in the
		/// designer window, the state is forced to Idle and false is returned without calling the
		/// base handler.
		/// </summary>
		internal override bool InteractiveDeviceStateChanged(UserInteractiveDeviceEventArgs args,
			UserInteractiveDeviceEventType eArgsType, global::ElvaRo.Common.InternalEnums.PositionOverStatus m_buttonDown,
			bool bMouseOverIcon, bool bMouseInDesignerWindow, bool bObjPassiveMode)
		{
			if (m_Chart == null || m_Chart.m_rd == null || (ClipInsideGraph && bMouseInDesignerWindow))
			{
				m_interactionState = UserInteractiveObject.InteractionState.Idle;
				return false;
			}

			base.InteractiveDeviceStateChanged(args, eArgsType, m_buttonDown, bMouseOverIcon, bMouseInDesignerWindow, bObjPassiveMode);

			if (m_interactionState == UserInteractiveObject.InteractionState.Selecting)
			{
				double dAngle0;
				// At the start of a selection, stores the first polar value for the mouse point as
				// the anchor, together with the current angles.
				m_axisPolar.ToPolarCoord(m_iMouseX, m_iMouseY, m_axisPolar.m_dGridDiameterMax / 2, out m_dTempOffset, out dAngle0, false);

				m_dTempBeginAngle = m_dBeginAngle;
				m_dTempEndAngle = m_dEndAngle;
			}
			else if (m_interactionState == UserInteractiveObject.InteractionState.Drag)
			{
				double dAmplitude1 = 0;
				double dAngle1;
				m_axisPolar.ToPolarCoord(m_iMouseX, m_iMouseY, m_axisPolar.m_dGridDiameterMax / 2, out dAmplitude1, out dAngle1, false);
				// The difference between the same polar value now and at the anchor is added to
				// both stored angles. Example: anchor 1.0, now 1.3, angles 0 and 0.5 give 0.3 and
				// 0.8, so the span stays 0.5. The degree copies are recomputed to match.
				double dOffset = dAmplitude1 - m_dTempOffset;

				m_dBeginAngle = m_dTempBeginAngle + dOffset;
				m_dEndAngle = m_dTempEndAngle + dOffset;
				m_dBeginAngleUI = MathRoutines.RadiansAsDegrees(m_dBeginAngle);
				m_dEndAngleUI = MathRoutines.RadiansAsDegrees(m_dEndAngle);
				m_bCurrentStateChanged = true;
			}
			else if (m_interactionState == UserInteractiveObject.InteractionState.Release && m_bMouseIsOver == false)
			{
				m_interactionState = UserInteractiveObject.InteractionState.Idle;
			}

			if (!bMouseOverIcon)
				SetProperCursor();

			// The result is true exactly when the state differs from m_enumPrevState; the same
			// test also sets m_bCurrentStateChanged.
			if (m_enumPrevState != m_interactionState) m_bCurrentStateChanged = true;

			return (m_enumPrevState != m_interactionState);
		}

		internal void UserInstructionsReset()
		{
			m_interactionState = UserInteractiveObject.InteractionState.Idle;
		}

		/// <summary>
		/// Hidden sectors and sectors without an axis are never hit. useDIP converts the
		/// coordinates to pixels first.
		/// </summary>
		public override bool IsPositionOver(int x, int y, bool useDIP = false)
		{
			if (m_axisPolar == null || !m_bVisible) return false;

            if (useDIP)
            {
                UserInteractiveObject.ConvertIntPairToPx(ref x, ref y);
            }

            double angle = 0, radius = 0;
			// The two out values are taken into angle and then radius, and the tests below use
			// them in that order.
			m_axisPolar.ToPolarCoord(x, y, m_axisPolar.m_dGridDiameterMax / 2, out angle, out radius, false);

			// With InnerCircle clipping, points inside the axis minimum amplitude (or beyond its
			// maximum when amplitudes are reversed) are never hit.
			if ((m_CenterClipping == CenterClipping.InnerCircle) && !m_axisPolar.m_bAmplitudeReversed && (radius < m_axisPolar.m_dMinAmplitude)
				|| (m_CenterClipping == CenterClipping.InnerCircle) && m_axisPolar.m_bAmplitudeReversed && (radius > m_axisPolar.m_dMaxAmplitude)) return false;

			bool amplitude = (m_dMinAmplitude <= radius) && (radius <= m_dMaxAmplitude);
			//testing overall circle
			if (m_dEndAngle - m_dBeginAngle >= 2.0 * Math.PI - m_dRoundingAccuracy || m_dEndAngle - m_dBeginAngle <= -2.0 * Math.PI + m_dRoundingAccuracy)
				return amplitude;

			// C# % keeps the sign of the dividend, so negative remainders are moved up by 2π.
			// Example: -30 degrees, about -0.52 rad, becomes about 5.76 rad.
			double modBegin = m_dBeginAngle % (2.0 * Math.PI);
			double modEnd = m_dEndAngle % (2.0 * Math.PI);
			modBegin = modBegin < 0.0 ? modBegin + 2.0 * Math.PI : modBegin;
			modEnd = modEnd < 0.0 ? modEnd + 2.0 * Math.PI : modEnd;

			double beginDegree = m_dBeginAngleUI;
			double endDegree = m_dEndAngleUI;
			// The wrapped remainders are compared with the unwrapped degree values to tell which
			// way the span runs. Example: 350 to 370 degrees gives modBegin 350 and modEnd 10 with
			// begin < end, and the tests below then hit any angle >= 350 or <= 10 degrees.
			if (modEnd < modBegin)
			{
				if (beginDegree < endDegree)
				{
					if (amplitude)
					{
						if(modBegin <= angle && angle <= modEnd)
							return true;
						else if(modBegin <= angle && angle >= modEnd)
							return true;
						else if (modBegin >= angle && angle <= modEnd)
							return true;
						else return false;
					}
					else return false;
				}
				else
				{
					// Example: 90 to 30 degrees gives modBegin 90 and modEnd 30 with begin > end,
					// so only angles between 30 and 90 are hit.
					return amplitude && ( modBegin >= angle && angle >= modEnd );
				}
			}
			else
			{
				// Example: 10 to -10 degrees gives modBegin 10 and modEnd 350 with begin > end.
				// The tests below hit angles <= 10 or >= 350 degrees.
				if (beginDegree > endDegree)
				{
					if ( amplitude )
					{
                        if (modBegin >= angle && angle >= modEnd)
                            return true;
                        else if (modBegin >= angle && angle <= modEnd)
                            return true;
                        else if (modBegin <= angle && angle >= modEnd)
                            return true;
                        else return false;                        
                    }
                    else return false;
				}
				else
				{
					// Plain case, such as 30 to 90 degrees: the angle must lie between the two
					// remainders.
					return amplitude && ( modBegin <= angle && angle <= modEnd );
				}
			}
		}

		/// <summary>
		/// Returns early with no change when there is no axis or chart, or when the grid is under
		/// one pixel across. In those cases the geometry stays marked dirty.
		/// </summary>
		internal void CalcRenderingData()
		{
			if (m_axisPolar == null || m_Chart == null)
				return;

			if (m_axisPolar.m_dGridDiameterMax < 1.0)
				return;

			// The centre and half diameter cached here are used below both for pixel distances and
			// for the title position.
			m_pointOldCenter = m_axisPolar.CenterPoint.ToChartType();
			m_dOldHalfDiameter = m_axisPolar.m_dGridDiameterMax / 2;

			double dChangedAmplitude0 = 0;
			double dChangedAmplitude1 = 0;

			if (m_axisPolar != null)
			{
				double dEdgeRadiusMin, dEdgeRadiusMax;
				m_axisPolar.GetRenderedRadiusInnerInterval(out dEdgeRadiusMin, out dEdgeRadiusMax); 

                // Modify section edge amplitudes by section max and min amplitude definition
				if (m_axisPolar.m_bAmplitudeReversed)
				{
					// The sector amplitudes are limited by the clipping mode. In reversed
					// InnerCircle mode both are capped at the axis maximum; in non-reversed
					// InnerCircle mode both are raised to at least the axis minimum. Example:
					// sector min 0 with axis min 2 gives 2.
					if(m_CenterClipping == CenterClipping.InnerCircle)
					{
                        // Amplitude max and min
						dChangedAmplitude0 = Math.Min(m_dMaxAmplitude, m_axisPolar.m_dMaxAmplitude); 
                        dChangedAmplitude1 = Math.Min(m_dMinAmplitude, m_axisPolar.m_dMaxAmplitude);
					}
					else if (m_CenterClipping == CenterClipping.Center)
					{
                        dChangedAmplitude0 = Math.Min(m_dMaxAmplitude, m_dOldHalfDiameter / dEdgeRadiusMax + m_axisPolar.m_dMinAmplitude);
                        dChangedAmplitude1 = Math.Min(m_dMinAmplitude, m_dOldHalfDiameter / dEdgeRadiusMax + m_axisPolar.m_dMinAmplitude);
					}
					else
					{
						// In any other clipping mode the sector's own amplitudes are used
						// unchanged.
						dChangedAmplitude0 = m_dMaxAmplitude;
						dChangedAmplitude1 = m_dMinAmplitude;
					}
					
				}
				else
				{
					if(m_CenterClipping == CenterClipping.InnerCircle)
					{
                        dChangedAmplitude0 = Math.Max(m_dMinAmplitude, m_axisPolar.m_dMinAmplitude);
                        dChangedAmplitude1 = Math.Max(m_dMaxAmplitude, m_axisPolar.m_dMinAmplitude);
					}
					else if (m_CenterClipping == CenterClipping.Center)
					{
                        dChangedAmplitude0 = Math.Max(m_dMinAmplitude, m_dOldHalfDiameter / -dEdgeRadiusMax + m_axisPolar.m_dMaxAmplitude);
                        dChangedAmplitude1 = Math.Max(m_dMaxAmplitude, m_dOldHalfDiameter / -dEdgeRadiusMax + m_axisPolar.m_dMaxAmplitude);
					}
					else
					{
						dChangedAmplitude0 = m_dMinAmplitude;
						dChangedAmplitude1 = m_dMaxAmplitude;
					}
				}
				
                // Calculating section edges in graph coordinates
				m_dOldRadiusMax = m_pointOldCenter.DistanceTo(m_axisPolar.FromPolarCoord(m_dBeginAngle, dChangedAmplitude0, false).ToChartType());
				m_dOldRadiusMin = m_pointOldCenter.DistanceTo(m_axisPolar.FromPolarCoord(m_dEndAngle, dChangedAmplitude1, false).ToChartType());

			}
			double dCorrection0 = 0.0;
			double dCorrection1 = 0.0;

			double dStart = m_dBeginAngle;
			double dEnd = m_dEndAngle;
		    
			double dLineWidth = m_lineStyleBorder.m_dWidth;
			// The border is compensated only for a positive width and when the amplitude
			// conditions hold. Inner moves the radii outward and inward by half the width and adds
			// atan(w/2/r) to the angles. Example: width 4 at radius 100 gives atan(0.02), about
			// 0.02 rad. Outer uses the opposite signs.
			if (m_lineStyleBorder.m_dWidth > 0)
			{
				if (m_axisPolar.m_bAmplitudeReversed || !(m_dMaxAmplitude < dChangedAmplitude0))
				{
					if (!m_axisPolar.m_bAmplitudeReversed || !(m_dMinAmplitude > dChangedAmplitude0))
					{
						switch (m_edgeStyle)
						{
							case Sector.BorderStyle.Inner: //internal
								m_dOldRadiusMax += dLineWidth / 2;
								m_dOldRadiusMin -= dLineWidth / 2;
								dCorrection0 = Math.Atan(dLineWidth / 2 / m_dOldRadiusMax);
								dCorrection1 = Math.Atan(dLineWidth / 2 / m_dOldRadiusMin);

								break;

							case Sector.BorderStyle.Outer: //external
								m_dOldRadiusMax -= dLineWidth / 2;
								m_dOldRadiusMin += dLineWidth / 2;
								dCorrection0 = -Math.Atan(dLineWidth / 2 / m_dOldRadiusMax);
								dCorrection1 = -Math.Atan(dLineWidth / 2 / m_dOldRadiusMin);

								break;
						}
					}
				}
			}

			// The axis rendering angle is added, and the sector angles are negated first when the
			// axis is reversed. Example: begin 0.2, end 0.5, offset 1.0, reversed gives 0.8 and
			// 0.5, which the swap below turns into 0.5 and 0.8.
			if (m_axisPolar.m_bReversed)
			{
				dStart = -m_dBeginAngle + m_axisPolar.m_dAngularAxisRenderedAngleRad;
				dEnd = -m_dEndAngle + m_axisPolar.m_dAngularAxisRenderedAngleRad;
			}
			else
			{
				dStart = m_dBeginAngle + m_axisPolar.m_dAngularAxisRenderedAngleRad;
				dEnd = m_dEndAngle + m_axisPolar.m_dAngularAxisRenderedAngleRad;
			}
			
            // Start and end angles should be in accending order, even when angle increases to "left" and/or decreases to "right"
            // Swap THE ANGLES (not the REFERENCED RENDERING VALUES), because the later vallues miss "axis offset" and others
			if (dEnd < dStart)
			{
				double dSwap = dStart;
				dStart = dEnd;
				dEnd = dSwap;
			}

			// Create/Update the sample piece/sector data
			ElvaRo.RenderingDefinitions.PointFloat[] rdSector = null;

			// While the sector is not Idle, Simple highlight uses the default highlight colour,
			// and Blink increments m_Chart.rbixa and takes m_Chart.rbiwi as the fill colour.
			ColorRD colSelectFill = m_fill.m_color;
			if (m_interactionState != UserInteractiveObject.InteractionState.Idle)
			{
				if (this.m_mouseHighlight == Highlight.Simple)
				{
                    colSelectFill = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient);
				}
				else if (this.m_mouseHighlight == Highlight.Blink)
				{
					m_Chart.rbixa++;
					colSelectFill = m_Chart.rbiwi;
				}
			}

			global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_primitiveBorder);

			double dClippedRadiusMin, dClippedRadiusMax;
			// Both radii are limited by the axis. Fill is built only when the clipped thickness is
			// at least -m_dRoundingAccuracy. Otherwise rdSector stays null, and that also stops a
			// border from being built.
			m_axisPolar.LimitValues(out dClippedRadiusMin, out dClippedRadiusMax, m_dOldRadiusMax, m_dOldRadiusMin, m_bClipInsideGraph);
			double dThickness = dClippedRadiusMax - dClippedRadiusMin;

			if (dThickness >= -m_dRoundingAccuracy)
			{
				// When clipping, the first call builds the outline points rdSector from the
				// unclipped radii and discards its bounding box. The second builds the fill from
				// the clipped radii, so the border follows the unclipped shape. Both calls receive
				// m_primitiveFill by ref, and the second call comes last.
				if (this.m_bClipInsideGraph && dClippedRadiusMax != m_dOldRadiusMin)
				{
					RectangleRD boundingBoxOut = default(RectangleRD);
					m_Chart.m_rd.MakeCircleSectorDrawData(m_pointOldCenter.ToRenderingType(), dStart, dEnd, dCorrection0, dCorrection1, m_dOldRadiusMin, colSelectFill, colSelectFill, m_dOldRadiusMin - m_dOldRadiusMax, ref rdSector, ref boundingBoxOut, ref m_primitiveFill);

					ElvaRo.RenderingDefinitions.PointFloat[] rdSectorOut = null;
					m_Chart.m_rd.MakeCircleSectorDrawData(m_pointOldCenter.ToRenderingType(), dStart, dEnd, dCorrection0, dCorrection1, dClippedRadiusMax, colSelectFill, colSelectFill, dThickness, ref rdSectorOut, ref m_rectBoundingBox, ref m_primitiveFill);
				}
				else
				{
					m_Chart.m_rd.MakeCircleSectorDrawData(m_pointOldCenter.ToRenderingType(), dStart, dEnd, dCorrection0, dCorrection1, dClippedRadiusMax, colSelectFill, colSelectFill, dThickness, ref rdSector, ref m_rectBoundingBox, ref m_primitiveFill);
				}
			}

			// Create/Update the sample line/border data
			if (rdSector != null && dLineWidth > 0 && m_edgeStyle != BorderStyle.None
				&& (m_axisPolar.m_bAmplitudeReversed || !(m_dMaxAmplitude < dChangedAmplitude0))
				&& (!m_axisPolar.m_bAmplitudeReversed || !(m_dMinAmplitude > dChangedAmplitude0)))
			{
				m_primitiveBorder = m_Chart.m_rd.MakeLineDrawData(rdSector, false, (float)dLineWidth, global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDLinePattern(m_lineStyleBorder.m_enumPattern), m_lineStyleBorder.m_iPatternScale, (ElvaRo.RenderingDefinitions.LineAntialias)m_lineStyleBorder.m_enumAntiAliasing, m_lineStyleBorder.m_color.ToArgb(), m_lineStyleBorder.m_dashStyle, true, false);
			}
			else
			{
				m_primitiveBorder = null;
			}
            
            // Calculate the middle angle of piece
			double dPositionAngle = dStart + (dEnd - dStart) / 2;
			dPositionAngle %= 2.0 * Math.PI;

			// Calculate title offsets.
			RectangleRD rectTitle = m_Chart.rbjbe(m_title.m_strTitleText, m_title.m_font);

			// Screen y grows downward, so the sine term is subtracted. The int casts truncate.
			// Example: radius 100, percentage 50, angle 0 gives x = centre + 50.
			float x = m_pointOldCenter.X + (int)(m_dOldRadiusMin * m_title.m_iRadialOffsetPercentage / 100.0 * Math.Cos(dPositionAngle));
			float y = m_pointOldCenter.Y - (int)(m_dOldRadiusMin * m_title.m_iRadialOffsetPercentage / 100.0 * Math.Sin(dPositionAngle));

			// Shifting by 2π does not change the cosine or sine; it only keeps the angle
			// non-negative.
			if (dPositionAngle < 0) dPositionAngle += 2.0 * Math.PI;

			// Half the title box is added along the same direction so the text sits outside the
			// anchor point rather than centred on it.
			x += (int)(Math.Cos(dPositionAngle) * rectTitle.Width / 2);
			y -= (int)(Math.Sin(dPositionAngle) * rectTitle.Height / 2);

			m_pointTitle = new PointFloat(x, y);

			m_pointTitle.X += m_title.m_pointOffset.X;
			m_pointTitle.Y += m_title.m_pointOffset.Y;

			// Cleared only here, after every primitive and the title point have been rebuilt.
			m_bAxisAngleXformChanged = false;
		}

		/// <summary>
		/// Always returns an empty string.
		/// </summary>
		public override string ToString()
		{
			return "";
		}

		#region Properties

		[Description("Border location relative to sector edge.")]
		public BorderStyle BorderLocation
		{
			get { return m_edgeStyle; }
			set
			{
				m_edgeStyle = value;
				OnPropertyChanged(this, this, 32u, "");
			}
		}

		[Description("Index of polar axis assigned to this series.")]
		public int AssignPolarAxisIndex
		{
			get { return m_iAssignPolarAxisIndex; }
			set
			{
				// Without a parent the value is ignored entirely. -1 detaches the axis, an index
				// out of range throws, and the event (mask 96) is raised only when the axis object
				// changes.
				if (m_Parent != null)
				{
					AxisPolar oldAxis = m_axisPolar;
					if (value == -1)
						m_axisPolar = null;
					else if (value >= 0 && value < m_Chart.m_viewPolar.m_listAxesPolar.Count)
						m_axisPolar = m_Chart.m_viewPolar.m_listAxesPolar[value];
					else
						throw new Exception(SR.SR__InvalidPolarAxisIndex);

					if (m_axisPolar != oldAxis)
						OnPropertyChanged(this, this, 96u, "");

					// The stored index becomes -1 whenever no axis ends up assigned.
					m_iAssignPolarAxisIndex = (m_axisPolar != null) ? value : -1;
				}
			}
		}

		[Description("Sector title.")]
		public PolarSectorTitle Title
		{
			get { return m_title; }
			set
			{
				PropertyReset_Title(value);
				OnPropertyChanged(this, this, 0u, "");
			}
		}

		[Description("Fill.")]
		public Fill Fill
		{
			get { return m_fill; }
			set
			{
				PropertyReset_Fill(value);
				OnPropertyChanged(this, this, 96u, "");
			}
		}

		[Description("Borderline style.")]
		public LineStyle BorderlineStyle
		{
			get { return m_lineStyleBorder; }
			set
			{
				PropertyReset_BorderLineStyle(value);
				OnPropertyChanged(this, this, 32u, "");
			}
		}

		[Description("Sector begin angle.")]
		public double BeginAngle
		{
			get { return m_dBeginAngleUI; }
			set
			{
				// The value is taken without range checks. Angles beyond 360 degrees or below 0
				// are stored as given and handled by the modulo logic in IsPositionOver.
				m_dBeginAngleUI = value;
				m_dBeginAngle = MathRoutines.DegreesAsRadians(value);
				OnPropertyChanged(this, this, 32u, "");
			}
		}

		[Description("Sector end angle.")]
		public double EndAngle
		{
			get { return m_dEndAngleUI; }
			set
			{
				m_dEndAngleUI = value;
				m_dEndAngle = MathRoutines.DegreesAsRadians(value);
				OnPropertyChanged(this, this, 32u, "");
			}
		}

		[Description("Sector min amplitude.")]
		public double MinAmplitude
		{
			get { return m_dMinAmplitude; }
			set
			{
				// No ordering against MaxAmplitude is enforced here.
				m_dMinAmplitude = value;
				OnPropertyChanged(this, this, 32u, "");
			}
		}

		[Description("Sector max amplitude.")]
		public double MaxAmplitude
		{
			get { return m_dMaxAmplitude; }
			set
			{
				m_dMaxAmplitude = value;
				OnPropertyChanged(this, this, 32u, "");
			}
		}

		[Description("Is the sector behind series or on front of it.")]
		public bool Behind
		{
			get { return m_bIsBehind; }
			set
			{
				m_bIsBehind = value;
				OnPropertyChanged(this, this, 0u, "");
			}
		}

		[Description("Is the series visible.")]
		public bool Visible
		{
			get { return m_bVisible; }
			set
			{
				m_bVisible = value;
				OnPropertyChanged(this, this, 0u, "");
			}
		}

		[Description("Enlists the series title text in Legend box of the chart.")]
		public bool ShowInLegendBox
		{
			get { return m_bShowInLegendBox; }
			set
			{
				m_bShowInLegendBox = value;
				OnPropertyChanged(this, this, 16u, "");
			}
		}

		[Description("Defines if the sector is drawn outside the main chart circle.")]
		public bool ClipInsideGraph
		{
			get { return m_bClipInsideGraph; }
			set
			{
				// An event is raised only when the value actually changes.
				if (PropertyReset_ClipInsideGraph(value))
					OnPropertyChanged(this, this, 0u, "");
			}
		}

		[Description("Defines how the sector should be clipped at the center of the graph.")]
		public CenterClipping CenterClipping
		{
			get { return m_CenterClipping; }
			set
			{
				if (PropertyReset_CenterClipping(value))
					OnPropertyChanged(this, this, 0u, "");
			}
		}

		[Description("Series index in LegendBox")]
		[DefaultValue(-1)]
		public int LegendBoxOrderIndex
		{
			get { return m_iLegendBoxOrderIndex; }
			set
			{
				// As in the other series' LegendBoxOrderIndex setters, the legend change flag 16 is
				// raised; the polar legend pass sorts by this index on every frame.
				m_iLegendBoxOrderIndex = value;
				OnPropertyChanged(this, this, 16u, "");
			}
		}

		#endregion
	}
}
