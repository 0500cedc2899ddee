using System;
using System.Xml.Serialization;
using System.Drawing.Design;
using System.ComponentModel;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.TypeConverters;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Views.ViewSmith;

using Float = System.Single;

using ElvaRo.RenderingDefinitions;
namespace ElvaRo.WinForms.Charting.Annotations
{
    using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
    using SizeFloat = ElvaRo.RenderingDefinitions.SizeFloat;
	/// <summary>
	/// Annotation for ViewSmith.
	/// </summary>
	[
	Serializable,
	TypeConverter(typeof(GeneralTypeConverter))
	,
	DescriptionAttribute("Annotation for ViewSmith.")
	]
	public class AnnotationSmith : AnnotationRound
	{
		#region Class public
		// The Smith axis the annotation belongs to (set by the constructor, else the view's axis).
		[NonSerialized]
		internal AxisSmith m_firstAxis;


		internal PointSmith
			m_locationAxisValues = null;

		internal PointSmith
			m_pnTargetAxisValues = null;

		[
		DescriptionAttribute("The delegate to use for handlers that receive the TargetChangedByUser event.")
		]
		/// <summary>
		/// The delegate to use for handlers that receive the TargetChangedByUser event.
		/// </summary>
		public delegate void TargetChangedByUserEventHandler(object sender, TargetChangedByUserSmithEventArgs e);
		
		/// <summary>
		/// Event handler in which subscriber can react when user has drag and dropped annotation's target.
		/// </summary>
		[
		DescriptionAttribute("Target has changed.")
		]
		[field:NonSerialized]
		public event TargetChangedByUserEventHandler TargetChangedByUser;

		[
		DescriptionAttribute("The delegate to use for handlers that receive the LocationAxisValuesChangedByUser event.")
		]
		/// <summary>
		/// The delegate to use for handlers that receive the LocationAxisValuesChangedByUser event.
		/// </summary>
		public delegate void LocationAxisValuesChangedByUserEventHandler(object sender, LocationAxisValuesChangedByUserSmithEventArgs e);

		/// <summary>
		/// Event handler in which subscriber can react when user has drag and dropped annotation's location on screen.
		/// </summary>
		[
		DescriptionAttribute("Location screen coordinates have changed.")
		]
		[field:NonSerialized]
		public event LocationAxisValuesChangedByUserEventHandler LocationAxisValuesChangedByUser;

		[
		DescriptionAttribute("Location as axis values.")
		]
		/// <summary>
		/// Location in axis values.
		/// </summary>
		public PointSmith LocationAxisValues
		{
			set
			{
				SetLocationAxisValues(value);
				ExecPropertyChanged(this, this, 0, "");
			}
			get { return m_locationAxisValues; }
		}

		[
		DescriptionAttribute("Target as axis values.")
		]
		/// <summary>
		/// Target in axis values.
		/// </summary>
		public PointSmith TargetAxisValues
		{
			set
			{
				SetTargetAxisValues(value);
				ExecPropertyChanged(this, this, 0, "");
			}
			get { return m_pnTargetAxisValues; }
		}

		#endregion


		#region Constructors

		/// <summary>
		/// Creates a new instance of <see cref="AnnotationSmith"/>.
		/// </summary>
		/// <param name="owner">ViewSmith that is owner of this annotation.</param>
		/// <param name="axis">Axis.</param>
		public AnnotationSmith(ViewSmith owner, AxisSmith axis) : base(owner)
		{
			m_firstAxis = axis;

			Initialize();
		}

		/// <summary>
		/// Creates a new instance of <see cref="AnnotationSmith"/>.
		/// </summary>
		public AnnotationSmith() : base()
		{
			Initialize();
		}

		#endregion


		#region Private/internal methods

		private void Initialize()
		{
			CreateLocationSmithPoint();
			CreateTargetSmithPoint();
		}

		/// <summary>
		/// Dispose.
		/// </summary>
		/// <param name="disposing">Disposing.</param>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(m_locationAxisValues != null)
				{
					m_locationAxisValues.Dispose();
				}
				if(m_pnTargetAxisValues != null)
				{
					m_pnTargetAxisValues.Dispose();
				}
			}
			m_locationAxisValues = null;
			m_pnTargetAxisValues = null;

			base.Dispose (disposing);
		}

		///<summary>
		/// Initialize when annotation is moving from one view to another.
		///</summary>
		internal override bool ChangeParentChartNode(IChartNodeInt owner)
		{
			if (m_bIsDisposed)
			{
				return false;
			}

			bool Changed = base.ChangeParentChartNode(owner);

			if(m_firstAxis == null && ChartExtensions.IsValid(m_Chart, false))
			{
				m_firstAxis = m_Chart.m_viewSmith.Axis;
			}

			// The target point is re-owned by this annotation on every move; the location point is
			// not re-initialized here.
			return Changed | m_pnTargetAxisValues.ChangeParentChartNode(this);
		}

		internal override PointFloat ywnjv(double dTargetX, double dTargetY, int iFirstPointSearchIndex=0)
		{
			PointFloat absLoc = new PointFloat();

			if(m_targetCoordSystem == AnnotationTargetCoordinates.AxisValues)
			{
				if(m_firstAxis != null)
				{
					float xCoord, yCoord;
					// The two double arguments are not used; the target always comes from the
					// stored axis values, or stays at (0,0) when no axis is set.
					m_firstAxis.ValueToCoord(m_pnTargetAxisValues.RealValue, m_pnTargetAxisValues.ImgValue, out xCoord, out yCoord, false);
					absLoc.X = xCoord;
					absLoc.Y = yCoord;
				}
			}
			else
			{
				// Any target coordinate system other than AxisValues falls back to the stored
				// screen coordinates.
				absLoc.X = (float) m_targetScreenCoord.m_dX;
				absLoc.Y = (float) m_targetScreenCoord.m_dY;
			}

			return absLoc;
		}

		internal override PointFloat ywnjw(double dTargetX, double dTargetY, int iFirstPointSearchIndex=0)
		{
			PointFloat absLoc = new PointFloat();

			// With AxisValues but no axis, no branch matches and the location stays at (0,0).
			if( (m_locationCoordSystem == CoordinateSystem.AxisValues) && (m_firstAxis != null))
			{
				float xCoord, yCoord;
				m_firstAxis.ValueToCoord(m_locationAxisValues.RealValue, m_locationAxisValues.ImgValue, out xCoord, out yCoord, false);
				absLoc.X = xCoord;
				absLoc.Y = yCoord;
			}
			else if (m_locationCoordSystem == CoordinateSystem.ScreenCoordinates)
			{
				absLoc.X = (float) m_pnLocationScreenCoords.m_dX;
				absLoc.Y = (float) m_pnLocationScreenCoords.m_dY;
			}
			else if (m_locationCoordSystem == CoordinateSystem.RelativeCoordinatesToTarget)
			{
				// The -1 arguments are placeholders; the target position comes from stored state,
				// and the offset is added to it in screen units.
				PointFloat pAnnotationTargetAbsoluteLocation = ywnjv(-1,-1);
				absLoc.X = pAnnotationTargetAbsoluteLocation.X;
				absLoc.Y = pAnnotationTargetAbsoluteLocation.Y;
				absLoc.X += (float) m_pnLocationRelativeOffset.X;
				absLoc.Y += (float) m_pnLocationRelativeOffset.Y;
			}

			return absLoc;
		}

		private void SetLocationAxisValues(PointSmith location)
		{
			// Passing the point already held must not dispose it, or the annotation would keep a
			// disposed object.
			if(m_locationAxisValues != null && m_locationAxisValues != location)
			{
				m_locationAxisValues.Dispose();
			}
			m_locationAxisValues = location;
			if(m_locationAxisValues != null)
			{
				m_locationAxisValues.ChangeParentChartNode(this);
			}
			else
			{
				// A null assignment is replaced by a fresh default point, so the field is never
				// left null after the setter.
				CreateLocationSmithPoint();	
			}
		}

		private void SetTargetAxisValues(PointSmith target)
		{
			if(m_pnTargetAxisValues != null && m_pnTargetAxisValues != target)
			{
				m_pnTargetAxisValues.Dispose();
			}
			m_pnTargetAxisValues = target;
			if(m_pnTargetAxisValues != null)
			{
				m_pnTargetAxisValues.ChangeParentChartNode(this);
			}
			else
			{
				// As with the location, null becomes a new default target so later reads of
				// RealValue and ImgValue do not fail.
				CreateTargetSmithPoint();	
			}
		}

		#endregion


		#region Protected methods

		/// <summary>
		/// Calculates new absolute location in Axis Values.
		/// </summary>
		protected override void SetLocationFromAxisValues(Charting.PointFloat Coords)
		{
			double dX, dY;
			// Unlike the other converters, this has no null check on the first axis, so it must be
			// set before this runs.
			m_firstAxis.CoordToValue(Coords.X, Coords.Y, out dX, out dY,false);
			m_locationAxisValues.SetValues(dX, dY);
		}

		/// <summary>
		/// Move annotation location as axis values relative.
		/// </summary>
		protected override void MoveValueLocationByUser(Float x, Float y, Charting.PointFloat pnRenderLocationCoordOnButtonDown)
		{
			if(m_firstAxis != null)
			{
				// The move is measured from the mouse-down point and applied to the render
				// position captured then. This avoids drift that summing per-event deltas would
				// cause.
				float xRelativeMove = x - m_iMouseXClick;
				float yRelativeMove = y - m_iMouseYClick;
				double dNewX, dNewY;
				m_firstAxis.CoordToValue(pnRenderLocationCoordOnButtonDown.X + xRelativeMove, pnRenderLocationCoordOnButtonDown.Y + yRelativeMove, out dNewX, out dNewY,false);
				m_locationAxisValues.SetValues(dNewX, dNewY);
			}
		}

		/// <summary>
		/// Re-adjust location in axis values after sweeping.
		/// </summary>
		protected override void AdjustLocationAxisValueByUser(int sweepPageIndex)
		{
			ElvaRo.RenderingDefinitions.PointFloat pu; pu.X = 0; pu.Y = 0;

			pu = navhe;

			if(m_firstAxis != null)
			{
				double x,y;
				// The continuous coordinates are relative to the view, so the view's left and top
				// are added back before conversion. The offsets are truncated to int first.
				m_firstAxis.CoordToValue((float)(m_iMouseXDiffer + (int)pu.X), (float)(m_iMouseYDiffer + (int)pu.Y), out x, out y,false);
				m_locationAxisValues.SetValues(x, y);
			}
		}

		/// <summary>
		/// Move target in axis coordinates relative.
		/// </summary>
		protected override void MoveTargetLocationByUser(Float x, Float y, Charting.PointFloat vButtonDownFromTargetRenderCenter)
		{
			if(m_targetCoordSystem == AnnotationTargetCoordinates.AxisValues)
			{
				if(m_firstAxis != null)
				{
					//Calculate new values from axis
					double dTargetX, dTargetY;
					// Removing the grab offset keeps the target centre under the spot where the
					// user grabbed it, not under the cursor tip.
					m_firstAxis.CoordToValue(x-vButtonDownFromTargetRenderCenter.X, y-vButtonDownFromTargetRenderCenter.Y, out dTargetX, out dTargetY,false);
					TargetAxisValues.SetValues(dTargetX, dTargetY);
				}
			}
			else
			{
				// In screen mode the raw cursor position is stored, and the grab offset is
				// ignored.
				m_targetScreenCoord.m_dX = x;
				m_targetScreenCoord.m_dY = y;
			}
		}


		/// <summary>
		/// Create a new instance of location class for internal use.
		/// </summary>
		private void CreateLocationSmithPoint()
		{
			// Default point (0.2, 0.3), owned by this annotation.
			m_locationAxisValues = new PointSmith(0.2,0.3,this);
		}

		/// <summary>
		/// Create a new instance of target class for internal use.
		/// </summary>
		private void CreateTargetSmithPoint()
		{
			m_pnTargetAxisValues = new PointSmith(0.2,0.3,this);
		}


		/// <summary>
		/// Raises the TargetChangedByUser event.
		/// </summary>
		internal override void ywnjx(ref bool vTestCancel)
		{
			if (this.TargetChangedByUser != null) 
			{
				TargetChangedByUserSmithEventArgs e = new TargetChangedByUserSmithEventArgs();
				e.Annotation = this;
				e.RealValue = m_pnTargetAxisValues.RealValue;
				// Handlers see the incoming cancel flag and may change it; their value is written
				// back to the caller through ref.
				e.CancelRendering = vTestCancel;
				e.ImgValue = m_pnTargetAxisValues.ImgValue;
				this.TargetChangedByUser(this, e);
				vTestCancel = e.CancelRendering;
			}
		}

		/// <summary>
		/// Raises the LocationAxisValuesChangedByUser event.
		/// </summary>
		internal override void ywnjy(ref bool vTestCancel)
		{
			if(this.LocationAxisValuesChangedByUser != null) 
			{
				LocationAxisValuesChangedByUserSmithEventArgs e = new LocationAxisValuesChangedByUserSmithEventArgs();
				e.Annotation = this;
				e.RealValue = m_locationAxisValues.RealValue;
				// Handlers get the current cancel state and may set it; their choice is returned
				// through the ref flag.
				e.CancelRendering = vTestCancel;
				e.ImgValue = m_locationAxisValues.ImgValue;
				this.LocationAxisValuesChangedByUser(this, e);
				vTestCancel = e.CancelRendering;
			}
		}

		#endregion


		#region Protected methods

		/// <summary>
		/// Do not handle user over resize nib.
		/// </summary>
		internal override bool ywnjz()
		{
			// Resize-nib handling is needed only while sizing is automatic.
			return m_sizing == AnnotationRoundSizing.Automatic;
		}

		/// <summary>
		/// Convert automatic size to screen coordinates.
		/// </summary>
		protected override void HandleUserOverResizeNib()
		{
			base.HandleUserOverResizeNib();

			if(m_sizing == AnnotationRoundSizing.Automatic)
			{
				// The current automatic size is frozen into screen coordinates, so a resize starts
				// from what is shown.
				SizeFloat szDefined = svdgl(-1,-1);
				m_sizeScreenCoords.m_dHeight=szDefined.Height; m_sizeScreenCoords.m_dWidth = szDefined.Width;
				m_sizing = AnnotationRoundSizing.ScreenCoordinates;
			}
		}

		#endregion
	}
}
