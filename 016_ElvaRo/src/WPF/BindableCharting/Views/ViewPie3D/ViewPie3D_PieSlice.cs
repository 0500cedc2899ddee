/*
 * Represents one slice of a 3D pie or donut chart view as a WPF-bindable object that keeps its
 * settings in internal fields for the rendering code. Each public property is a dependency
 * property. Its changed callback copies the new value into a matching internal field and then
 * invalidates the chart. RebuildDrawData turns the slice's angles and the owner's dimensions into
 * renderer geometry, label anchor points and an explode offset. IsPositionOver ray-tests that
 * geometry for mouse hits. The owner must be set, by the constructor or by SetSubNodeOwners,
 * before RebuildDrawData or IsPositionOver runs, because both read settings and the camera from
 * it.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;
using SharpDX;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.BindableCharting;
using ElvaRo.Common.InternalExtensions;
using LCI = ElvaRo.Common.InternalEnums;
using ElvaRo.WPF.BindableCharting.Titles;
using ElvaRo.WPF.BindableCharting.TypeConverters;
using InternalEnums = ElvaRo.Common.InternalEnums;

namespace ElvaRo.WPF.BindableCharting.Views.ViewPie3D
{
	/// <summary>
	/// Each property-changed callback returns early when its internal field already equals the new
	/// value, so pushing a field's value back into its dependency property with SetCurrentValue
	/// does not invalidate the chart.
	/// </summary>
	[System.Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("Pie slice.")]
	public class PieSlice : HighlightingItemBase, ILegendBoxObjectContainer
	{
		#region public fields
		internal SeriesTitle3D m_title;                        // title
		internal AlignmentPie3DTitle m_titleAlign;             // alignment of title
		/// <summary>
		/// WPF copy of the slice color, which is serialized. SetColor keeps it in step with
		/// m_colorPie.
		/// </summary>
		internal System.Windows.Media.Color m_colorPieUI;      // color
		internal double m_dValue;                              // value
		internal bool m_bShowInLegendBox = true;			   // is enlisted in the legend box
		[NonSerialized]
		internal ColorRD m_colorPie = ColorRD.Green;
		internal bool m_bExplode;                              // explode slice from the center
		internal bool m_bBlinkOnMouseOver;
		#endregion
		#region private fields
		[NonSerialized]
		private ViewPie3D m_ownerAsViewPie3D;
		/// <summary>
		/// A value of -1 means no hit has been recorded. IsPositionOver resets it at the start of
		/// every test.
		/// </summary>
		internal float m_fMouseCollisionDistance = -1;
		[NonSerialized]
		internal SharpDX.Vector3 m_vMouseCollisionPoint;
		[NonSerialized]
		internal LegendBoxObject m_lbMouseObject;
		[NonSerialized]
		internal DrawData m_ddLegendIcon;
		/// <summary>
		/// Start and end angles are stored by RebuildDrawData from the values the owner passes in.
		/// </summary>
		[NonSerialized]
		internal double m_dStartAngleRad;
		[NonSerialized]
		internal double m_dEndAngleRad;
		[NonSerialized]
		internal PieDrawData m_pieDrawData;
		/// <summary>
		/// Explode offset from the pie center, rotated to the slice's mid angle. Only the exploded
		/// branch of RebuildDrawData assigns it.
		/// </summary>
		[NonSerialized]
		internal Vector3 m_vectorTranslation = new Vector3(0, 0, 0);
		/// <summary>
		/// Anchor point midway across the slice, and at the ring's midpoint for donuts, used for
		/// placing a title.
		/// </summary>
		[NonSerialized]
		internal Vector3 m_vectorTranslationCenter = new Vector3(0, 0, 0);
		/// <summary>
		/// Anchor point 1.2 outer radii out along the mid angle, beyond any explode offset.
		/// </summary>
		[NonSerialized]
		internal Vector3 m_vectorTranslationFar = new Vector3(0, 0, 0);
		/// <summary>
		/// Starts true so the first render builds geometry. SetValue, OnDeserialized and
		/// SetSubNodeOwners set it, and RebuildDrawData clears it.
		/// </summary>
		[NonSerialized]
		internal bool m_bDrawDataDirty = true;
		[NonSerialized]
		internal bool m_bIsMouseOver;
		/// <summary>
		/// Pick ray saved by InteractiveDeviceStateChanged before the event is forwarded to the
		/// base class.
		/// </summary>
		[NonSerialized]
		private SharpDX.Ray m_mouseStateChangedPickRay;
		#endregion
		#region constructors

		/// <summary>
		/// Constructor.
		/// </summary>
		public PieSlice()
		{
			// Construct must run first because it creates the title, the draw-data holder and the
			// legend object.
			Construct();

			// Update UI.
			m_colorPieUI = m_colorPie.ToPlatColor();
			// m_colorPieUI already holds this color, so ColorChanged sees no difference and does
			// not invalidate the chart during construction.
			this.SetCurrentValue(ColorProperty, m_colorPieUI);
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner">Owner</param>
		/// <param name="value">Pie slice value</param>
		/// <param name="title">Pie slice name</param>
		/// <param name="color">Pie slice color</param>
		/// <param name="addToOwner">Add pie slice to owner</param>
		public PieSlice(string title, System.Windows.Media.Color color,
			double value, ViewPie3D owner, bool addToOwner)
			: base(owner)
		{

			// Construct runs before the title text is assigned because m_title is created there.
			Construct();

			// Set properties, and update UI.
			m_title.m_strTitleText = title;
			this.m_dValue = value;
			m_ownerAsViewPie3D = owner;

			// The slice joins the owner's Values collection only when addToOwner is true and an
			// owner was passed in.
			if (addToOwner && m_ownerAsViewPie3D != null)
			{
				m_ownerAsViewPie3D.Values.Add(this);
			}

			// SetColor writes both the WPF color and the renderer color in one step.
			ChartTools.SetColor(ref m_colorPieUI, color, ref m_colorPie);

			// These calls mirror the fields into the dependency properties. The fields already
			// match, so the changed callbacks do nothing.
			m_title.SetCurrentValue(TitleBase.TextProperty, m_title.m_strTitleText);
			this.SetCurrentValue(ColorProperty, m_colorPieUI);
			this.SetCurrentValue(ValueProperty, m_dValue);
		}
		#endregion
		#region public properties
		/// <summary>
		/// Gets or sets pie slice title.
		/// </summary>
		[Description("Pie slice title.")]
		public SeriesTitle3D Title
		{
			get
			{
				return (SeriesTitle3D)this.GetValue(TitleProperty);
			}
			set
			{
				this.SetValue(TitleProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets name alignment.
		/// </summary>
		[Description("Name alignment.")]
		public AlignmentPie3DTitle TitleAlignment
		{
			get
			{
				return (AlignmentPie3DTitle)this.GetValue(TitleAlignmentProperty);
			}
			set
			{
				this.SetValue(TitleAlignmentProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets pie slice color.
		/// </summary>
		[Description("Pie slice color.")]
		public System.Windows.Media.Color Color
		{
			get
			{
				return (System.Windows.Media.Color)this.GetValue(ColorProperty);
			}
			set
			{
				this.SetValue(ColorProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets pie slice value.
		/// </summary>
		[Description("Pie slice value.")]
		public double Value
		{
			get
			{
				return (double)this.GetValue(ValueProperty);
			}
			set
			{
				this.SetValue(ValueProperty, value);
			}
		}

		/// <summary>
		/// Explode slice from the center.
		/// </summary>
		[Description("Expand slice a bit further from center.")]
		public bool Explode
		{
			get
			{
				return (bool)this.GetValue(ExplodeProperty);
			}
			set
			{
				this.SetValue(ExplodeProperty, value);
			}
		}

		/// <summary>
		/// Blink on mouse over.
		/// </summary>
		[Description("Blinks the pie color when user interactive device is over it.")]
		public bool BlinkOnOver
		{
			get
			{
				return (bool)this.GetValue(BlinkOnOverProperty);
			}
			set
			{
				this.SetValue(BlinkOnOverProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets if enlists the series title text
		/// in Legend box of the chart.
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets if enlists the series title text in Legend box of the chart. This is a dependency property.")]
		public bool ShowInLegendBox
		{
			get
			{
				return (bool)this.GetValue(ShowInLegendBoxProperty);
			}
			set
			{
				this.SetValue(ShowInLegendBoxProperty, value);
			}
		}
		#endregion
		#region public methods
		/// <summary>
		/// The registered default is null, but CreateTitle replaces it with a default title on
		/// every construction.
		/// </summary>
		public static readonly DependencyProperty TitleProperty =
			DependencyProperty.Register("Title", typeof(SeriesTitle3D), typeof(PieSlice),
			new PropertyMetadata(null, new PropertyChangedCallback(TitleChanged)));

		public static readonly DependencyProperty TitleAlignmentProperty =
			DependencyProperty.Register("TitleAlignment", typeof(AlignmentPie3DTitle), typeof(PieSlice),
			new PropertyMetadata(AlignmentPie3DTitle.Center, new PropertyChangedCallback(TitleAlignmentChanged)));

		public static readonly DependencyProperty ColorProperty =
			DependencyProperty.Register("Color", typeof(System.Windows.Media.Color), typeof(PieSlice),
			new PropertyMetadata(System.Windows.Media.Colors.Green, new PropertyChangedCallback(ColorChanged)));

		public static readonly DependencyProperty ValueProperty =
			DependencyProperty.Register("Value", typeof(double), typeof(PieSlice),
			new PropertyMetadata(0.0, new PropertyChangedCallback(ValueChanged)));

		public static readonly DependencyProperty ExplodeProperty =
			DependencyProperty.Register("Explode", typeof(bool), typeof(PieSlice),
			new PropertyMetadata(false, new PropertyChangedCallback(ExplodeChanged)));

		public static readonly DependencyProperty ShowInLegendBoxProperty =
			DependencyProperty.Register("ShowInLegendBox", typeof(bool), typeof(PieSlice),
			new PropertyMetadata(true, new PropertyChangedCallback(ShowInLegendBoxChanged)));

		public static readonly DependencyProperty BlinkOnOverProperty =
			DependencyProperty.Register("BlinkOnOver", typeof(bool), typeof(PieSlice),
			new PropertyMetadata(false, new PropertyChangedCallback(BlinkOnMouseOverChanged)));

		#region protected members
		/// <summary>
		/// Freezable cloning creates the new instance through the parameterless constructor, so a
		/// clone starts with a fresh default title and draw data.
		/// </summary>
		protected override System.Windows.Freezable CreateInstanceCore()
		{
			return new PieSlice();
		}
		#endregion

		/// <summary>
		/// Owned resources are disposed only when disposing is true. The owner, title and legend
		/// references are cleared in both cases.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (m_lbMouseObject != null)
				{
					m_lbMouseObject.Dispose();
				}

				if (m_title != null)
				{
					m_title.Dispose();
				}

				DrawData.DisposeAndNull(ref m_ddLegendIcon);
				// m_pieDrawData is expected to be non-null here. Construct, OnDeserialized and
				// SetSubNodeOwners each create it.
				m_pieDrawData.FreeDrawData();
			}

			m_ownerAsViewPie3D = null;
			m_title = null;
			m_lbMouseObject = null;

			base.Dispose(disposing);
		}

		/// <summary>
		/// Construct.
		/// </summary>
		private void Construct()
		{
			// The title comes first because it calls SetCurrentValue on TitleProperty of this
			// object.
			CreateTitle();
			m_pieDrawData = new PieDrawData(this);
			m_lbMouseObject = new LegendBoxObject(this);
		}

		/// <summary>
		/// Implicit conversion to legend box object.
		/// </summary>
		/// <param name="s">Pie slice</param>
		public static implicit operator LegendBoxObject(PieSlice s)
		{
			// The implicit conversion lets a slice be passed wherever a LegendBoxObject is
			// expected, returning the slice's own legend entry.
			return s.m_lbMouseObject;
		}

		LegendBoxObject ILegendBoxObjectContainer.GetLegendBoxObject()
		{
			return m_lbMouseObject;
		}

		/// <summary>
		/// Creates and initializes title.
		/// </summary>
		private void CreateTitle()
		{
			// Default title text is "PieSlice", drawn in white and visible. The field values are
			// then pushed into the title's dependency properties.
			m_title = new SeriesTitle3D(this, FontUsage.PieSliceTitle);
			m_title.m_strTitleText = "PieSlice";
			ChartTools.SetColorRD(ref m_title.m_color, ColorRD.White, ref m_title.m_colorUI);
			m_title.m_bVisible = true;

			m_title.SetCurrentValue(TitleBase.TextProperty, m_title.m_strTitleText);
			m_title.SetCurrentValue(TitleBase.ColorProperty, m_title.m_color.ToPlatColor());
			m_title.SetCurrentValue(TitleBase.VisibleProperty, m_title.m_bVisible);

			// This sets TitleProperty without overwriting any binding. TitleChanged returns early
			// because m_title is already this instance.
			this.SetCurrentValue(TitleProperty, m_title);
		}

		/// <summary>
		/// Rebuilds needed objects to draw pie slice in 3d.
		/// </summary>
		/// <param name="startAngleRad">Slice start angle in the circle</param>
		/// <param name="endAngleRad">Slice end angle in the circle</param>
		internal void RebuildDrawData(double startAngleRad, double endAngleRad, double dimensionsX,
			double dimensionsY, double dimensionsZ)
		{
            // Example: start 0 and end π/2 give a quarter slice.
            m_dStartAngleRad = startAngleRad;
			m_dEndAngleRad = endAngleRad;
			m_bDrawDataDirty = false;

			DrawData.DisposeAndNull(ref m_ddLegendIcon);

			// The radius is half of the smaller horizontal dimension. With X=100 and Z=80 it is
			// min(50, 40) = 40.
			float fOuterRadius = (float)(dimensionsX / 2);
			fOuterRadius = Math.Min(fOuterRadius, (float)dimensionsZ / 2);

			float fHeight = (float)dimensionsY;
			// One segment per degree of arc. A quarter slice gives 0.25 × 360 = 90 segments, and a
			// slice under one degree is raised to 1.
			int iSegments = (int)((m_dEndAngleRad - m_dStartAngleRad)/(Math.PI * 2) * 360);
			if (iSegments < 1)
			{
				iSegments = 1;
			}

			// The edge-rounding radius is the percentage of half the height. A height of 20 with
			// 50% rounding gives 20 × 50 / 200 = 5.
			float fTorusToroidRadius = (float)(fHeight * m_ownerAsViewPie3D.m_dRoundingPercentage/200);

			// Rotation about Y to the slice's mid angle turns points built along +X into points
			// along the slice's bisector.
			SharpDX.Matrix matrixRotation = SharpDX.Matrix.RotationY((float)(m_dStartAngleRad + m_dEndAngleRad) / 2);

			// The donut hole is a percentage of the outer radius, used as a distance from the
			// center. With 40 and 50% it is 20, and the ring half-width is (40 − 20) / 2 = 10.
			float fTorusInnerDiameter = (float)(fOuterRadius * m_ownerAsViewPie3D.m_dDonutInnerPercent / 100);
			float fToroidalSegmentsWidth = (float)(fOuterRadius - fTorusInnerDiameter) / 2;


			if (m_bExplode)
			{
				// The explode distance is a percentage of the outer radius. With 40 and 10% it
				// moves the slice 4 units outward along the bisector.
				float fTranslation = (float)(fOuterRadius * m_ownerAsViewPie3D.m_dExplodePercent / 100);
				m_vectorTranslation = new Vector3(fTranslation, 0, 0);
				Vector3.TransformCoordinate(ref m_vectorTranslation, ref matrixRotation, out m_vectorTranslation);

				// With those numbers the far point lies at 4 + 48 = 52 units from the center.
				m_vectorTranslationFar = new Vector3(fTranslation + fOuterRadius * 1.2f, 0, 0);
				Vector3.TransformCoordinate(ref m_vectorTranslationFar, ref matrixRotation, out m_vectorTranslationFar);

				if (m_ownerAsViewPie3D.m_enumPieStyle == PieStyle3D.Donut)
				{
					// For donuts the center anchor sits at the ring's midpoint, 4 + 20 + 10 = 34
					// with explode and 30 without.
					m_vectorTranslationCenter = new Vector3(fTranslation + fTorusInnerDiameter + fToroidalSegmentsWidth, 0, 0);
					Vector3.TransformCoordinate(ref m_vectorTranslationCenter, ref matrixRotation, out m_vectorTranslationCenter);
				}
				else
				{
					m_vectorTranslationCenter = new Vector3(fTranslation + fOuterRadius / 2, 0, 0);
					Vector3.TransformCoordinate(ref m_vectorTranslationCenter, ref matrixRotation, out m_vectorTranslationCenter);
				}
			}
			else 
			{
				m_vectorTranslationFar = new Vector3(fOuterRadius * 1.2f, 0, 0);
				Vector3.TransformCoordinate(ref m_vectorTranslationFar, ref matrixRotation, out m_vectorTranslationFar);

				if (m_ownerAsViewPie3D.m_enumPieStyle == PieStyle3D.Donut)
				{
					m_vectorTranslationCenter = new Vector3(fTorusInnerDiameter + fToroidalSegmentsWidth, 0, 0);
					Vector3.TransformCoordinate(ref m_vectorTranslationCenter, ref matrixRotation, out m_vectorTranslationCenter);
				}
				else
				{
					m_vectorTranslationCenter = new Vector3(fOuterRadius / 2, 0, 0);
					Vector3.TransformCoordinate(ref m_vectorTranslationCenter, ref matrixRotation, out m_vectorTranslationCenter);
				}
			}

			// The previous mesh is released before a new one replaces it, so rebuilding does not
			// keep the old geometry alive.
			DrawData.DisposeAndNull(ref m_pieDrawData.m_ddDrawData);

			// Only the Pie and Donut styles build a mesh here. Both build it at the origin, and
			// the explode offset is kept separately in m_vectorTranslation.
			switch (m_ownerAsViewPie3D.m_enumPieStyle)
			{
				case PieStyle3D.Pie :
					{
						// More sides are used for larger rounding radii. A rounding radius of 5
						// gives 5 × 4 + 2 = 22 sides.
						int iParallelSides = (int)(fTorusToroidRadius * 4) + 2;
						m_pieDrawData.m_ddDrawData = m_chart.m_rd.MakePieSliceDrawData3D(
							fOuterRadius,
							fHeight,
							fTorusToroidRadius,
							iSegments,
							iParallelSides,
							m_dStartAngleRad,
							m_dEndAngleRad,
							new SharpDX.Vector3(0, 0, 0),
							m_colorPie,
							out m_pieDrawData.m_pointCenter,
							out m_pieDrawData.m_directionStart,
							out m_pieDrawData.m_directionEnd);
						break;
					}

				case PieStyle3D.Donut :
					{
						// The rounding radius is clamped to the ring half-width, so with a width
						// of 10 a radius of 12 becomes 10.
						fTorusToroidRadius = Math.Min(fTorusToroidRadius, fToroidalSegmentsWidth); // fix for this segment position bug.

						int iToroidSides = (int)(fTorusToroidRadius * 4) + 2;

						m_pieDrawData.m_ddDrawData = m_chart.m_rd.MakePieSliceDrawData3DTorus(
							fOuterRadius,
							fTorusInnerDiameter,
							fHeight,
							fTorusToroidRadius,
							iSegments,
							iToroidSides,
							m_dStartAngleRad,
							m_dEndAngleRad,
							new SharpDX.Vector3(0, 0, 0),
							m_colorPie,
							out m_pieDrawData.m_pointCenter,
							out m_pieDrawData.m_directionStart,
							out m_pieDrawData.m_directionEnd);
						break;
					}
			}
		}

		/// <summary>
		/// This rebuilds the non-serialized state after deserialization and converts the serialized
		/// WPF colors back to renderer colors. m_title must have been deserialized, because its
		/// color is read here.
		/// </summary>
		[System.Runtime.Serialization.OnDeserialized]
		protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
		{
			m_lbMouseObject = new LegendBoxObject(this);
			m_bDrawDataDirty = true;
			m_pieDrawData = new PieDrawData(this);
			m_vectorTranslation = new Vector3(0, 0, 0);
			m_vectorTranslationCenter = new Vector3(0, 0, 0);
			m_vectorTranslationFar = new Vector3(0, 0, 0);
			m_colorPie = m_colorPieUI.ToColorRD();
			m_title.m_color = m_title.m_colorUI.ToColorRD();
		}

		/// <summary>
		/// The first call with another node records that node as the owning ViewPie3D and returns
		/// true at once, skipping title propagation and the dirty flag. The cast throws if the node
		/// is of a different type.
		/// </summary>
		[Description("Set subnode owners.")]
		internal override bool SetSubNodeOwners(IChartNodeInt ownerNode)
		{
			bool bResult = base.SetSubNodeOwners(ownerNode);

			// m_pieDrawData is recreated here when it is missing, so later code can use it without
			// a null check.
			if (m_pieDrawData == null)
			{
				m_pieDrawData = new PieDrawData(this);
			}

			if (m_ownerAsViewPie3D == null && ownerNode != this)
			{
				m_ownerAsViewPie3D = (ViewPie3D)ownerNode;
				return true;
			}

			// On later calls ownership is passed to the title. Any reported change marks the
			// geometry dirty.
			if (m_title != null)
			{
				bResult |= m_title.SetSubNodeOwners(this);
			}

			m_bDrawDataDirty |= bResult;

			return bResult;
		}

		internal virtual bool InteractiveDeviceStateChanged(
			   UserInteractiveDeviceEventArgs eventArgs,
			   UserInteractiveDeviceEventType eventType,
			   SharpDX.Ray pickRay,
			   LCI.PositionOverStatus overStatus)
		{
			// The ray is kept before delegating. The base call receives fixed flag values for this
			// slice.
			m_mouseStateChangedPickRay = pickRay;
			return base.InteractiveDeviceStateChanged(eventArgs, eventType, overStatus, true, false, false);
		}

		/// <summary>
		/// The result is false when there is no chart or no active 3D view. DIP coordinates are
		/// converted to pixels before a camera ray is cast through the point.
		/// </summary>
		public override bool IsPositionOver(int x, int y, bool useDIP = false)
		{
			if (m_chart == null || m_chart.m_activeView3D == null)
				return false;

			float collisionDistance = 0.0f;

			if (useDIP)
				UserInteractiveObject.ConvertDIPsToPixels(ref x, ref y);

			var pickRay = m_chart.m_activeView3D.ConvertScreenCoordToRayFromCameraLocation(new Vector2(x, y));
			var result = IsPositionOver(x, y, pickRay, out collisionDistance);
			return result;
		}


		/// <summary>
		/// Check if position is over this apperance (Pie slice).
		/// </summary>
		/// <param name="x">Position X</param>
		/// <param name="y">Position Y</param>
		/// <param name="pickRay">Pick ray</param>
		/// <param name="collisionDistance">Collision distance</param>
		/// <returns>True, if position is over</returns>
		internal virtual bool IsPositionOver(int x, int y, SharpDX.Ray pickRay, out float collisionDistance)
		{
			// The result is reset to "no hit" before any early return, so a failed test never
			// leaves a stale distance behind.
			collisionDistance = -1;
			m_fMouseCollisionDistance = collisionDistance;

			if (m_bUserInteraction == false ||
				m_chart == null ||
				m_chart.m_rd == null)
			{
				return false;
			}

			// The renderer returns float.MaxValue on a miss. It tests against the mesh shifted by
			// the explode offset when exploded, and also writes the hit point and distance into
			// the fields.
			float fResult = m_chart.m_rd.IsMouseOver3DPieSlice(
				m_bExplode,
				m_vectorTranslation,
				m_pieDrawData.m_ddDrawData,
				ref pickRay,
				m_ownerAsViewPie3D.m_camera.m_vLocation,
				out m_vMouseCollisionPoint,
				out m_fMouseCollisionDistance);

			if (fResult < float.MaxValue)
			{
				collisionDistance = fResult;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Assigning null replaces the title with a fresh default title instead of leaving the
		/// slice without one.
		/// </summary>
		private void SetTitle(SeriesTitle3D value)
		{
			m_title = value;
			if (m_title != null)
			{
				m_title.SetSubNodeOwners(this);
			}
			else
			{
				CreateTitle();
			}
		}

		/// <summary>
		/// A changed value frees the draw data of the whole owner view, not only this slice,
		/// because the owner lays out every slice.
		/// </summary>
		private void SetValue(double value)
		{
			m_dValue = value;
			m_bDrawDataDirty = true;

			if (m_ownerAsViewPie3D != null)
			{
				m_ownerAsViewPie3D.FreeAllDrawData();
			}
		}
		#endregion
		#region public overrides
		public override string ToString()
		{
			// ToString returns an empty string, so a slice shows no text in any list or designer
			// that falls back to ToString.
			return "";
		}
		#endregion
		#region private methods
		#region PropertyChanged
		internal static void TitleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			PieSlice series = (PieSlice)d;
			SeriesTitle3D value = (SeriesTitle3D)e.NewValue;
			// Titles are compared by reference, so assigning the same instance again does nothing.
			if (series.m_title == value)
				return;

			series.SetTitle(value);
			series.InvalidateChart();
		}

		internal static void TitleAlignmentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			PieSlice series = (PieSlice)d;
			AlignmentPie3DTitle value = (AlignmentPie3DTitle)e.NewValue;
			if (series.m_titleAlign == value)
				return;

			series.m_titleAlign = value;
			series.InvalidateChart();
		}

		internal static void ColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			PieSlice series = (PieSlice)d;
			System.Windows.Media.Color value = (System.Windows.Media.Color)e.NewValue;
			if (series.m_colorPieUI == value)
				return;

			ChartTools.SetColor(ref series.m_colorPieUI, value, ref series.m_colorPie);
			series.InvalidateChart();
		}

		internal static void ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			PieSlice series = (PieSlice)d;
			double value = (double)e.NewValue;
			if (series.m_dValue == value)
				return;

			series.SetValue(value);
			series.InvalidateChart();
		}

		internal static void ShowInLegendBoxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			PieSlice series = (PieSlice)d;
			bool value = (bool)e.NewValue;
			if (series.m_bShowInLegendBox == value)
				return;

			series.m_bShowInLegendBox = value;
			// A legend visibility change invalidates the chart with the Data3DDirty flag, while
			// the other callbacks use the default invalidation.
			series.InvalidateChart((uint)(LCI.InvalidationFlags.Data3DDirty));
		}

		internal static void ExplodeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			PieSlice series = (PieSlice)d;
			bool value = (bool)e.NewValue;
			if (series.m_bExplode == value)
				return;

			series.m_bExplode = value;
			series.InvalidateChart();
		}

		internal static void BlinkOnMouseOverChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			PieSlice series = (PieSlice)d;
			bool value = (bool)e.NewValue;
			if (series.m_bBlinkOnMouseOver == value)
				return;

			series.m_bBlinkOnMouseOver = value;
			series.InvalidateChart();
		}
		#endregion
		#endregion

	}
	#region PieSliceCollection
	/// <summary>
	/// A typed collection of slices, used as the owner's Values list, with ChildObjectCollection
	/// supplying its behavior.
	/// </summary>
	public class PieSliceCollection : ChildObjectCollection<PieSlice>
	{
		public PieSliceCollection() : base()
		{
		}
	}
	#endregion
}
