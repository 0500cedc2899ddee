/*
 * Title for round axes, holding vertical alignment, distance from the axis line, and radial
 * offsets in percent and in pixels. None of the constructors sets local state, so the field
 * initializers supply the defaults. IsPositionOver hit-tests against m_rectDraw after undoing the
 * drawing angle m_dDrawAngle. Each setter stores its value and raises ExecPropertyChanged with 0U.
 */
using System;
using System.ComponentModel;

using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.RenderingDefinitions;


namespace ElvaRo.WinForms.Charting.Titles
{
	/// <summary>
	/// Round axes title.
	/// </summary>
	[Serializable] 
	[TypeConverter(typeof(ExpandableObjectConverter))]
	[Description("Round axes title.")]
	public class RoundAxisTitle : BorderedFilledTitle
	{
		#region Internal variables
		/// <summary>
		/// Default radial offsets are 50 percent and 0 pixels.
		/// </summary>
		[NonSerialized] const int m_iRadialOffsetPercentageDefault = 50;
		[NonSerialized] const int m_iRadialOffsetPixelsDefault = 0;
		internal int m_iRadialOffsetPixels = m_iRadialOffsetPixelsDefault;
		/// <summary>
		/// Drawing angle in degrees (converted with DegreesAsRadians during hit testing). Zero
		/// skips the rotation step.
		/// </summary>
		internal double m_dDrawAngle = 0.0;
		#endregion
		
		
		#region Internal variables - types


		internal AlignmentVertical m_enumVertAlign = AlignmentVertical.Center;
		/// <summary>
		/// Default distance from the axis line is 40.
		/// </summary>
		internal int m_iDistanceFromAxis = 40;
		internal int m_iRadialOffsetPercentage = m_iRadialOffsetPercentageDefault;

		#endregion


		#region Constructors

		/// <summary>Creates new title instance and places it into NULL owner.</summary>
		public RoundAxisTitle()
		{
		}

		/// <summary>Creates new title instance.</summary>
		public RoundAxisTitle(IChartNode owner) : base(owner)
		{
		}

		internal RoundAxisTitle(IChartNode owner, global::gtaxp serializationMode) : base(owner, serializationMode)
		{
		}

		#endregion
	
	
		#region Base class overrides and basic functions - Predicates

		public override bool IsPositionOver(int x, int y, bool useDIP = false)
		{
			// DIP coordinates are converted to pixels before the rotation, so the rest of the
			// method works in pixels.
			if (useDIP)
				UserInteractiveObject.DipToPixels(ref x, ref y);

			if (m_dDrawAngle != 0.0)
			{
				// The center of the draw rectangle is the pivot of the rotation.
				float fCenterX = (this.m_rectDraw.Left + this.m_rectDraw.Right)/2;
				float fCenterY = (this.m_rectDraw.Top + this.m_rectDraw.Bottom)/2;
				// The point is moved relative to the center, rotated by the drawing angle, moved
				// back and truncated to int.
				PointFloat newPoint = MathRoutines.Rotate(new PointFloat((float)x-fCenterX, (float)y-fCenterY), MathRoutines.DegreesAsRadians(m_dDrawAngle));
				x = (int)(newPoint.X + fCenterX);
				y = (int)(newPoint.Y + fCenterY);
			}
			// An empty draw rectangle never reports a hit. The edges count as inside.
			if (m_rectDraw != RectangleRD.Empty && this.m_rectDraw.Left <= x && x <= this.m_rectDraw.Right && this.m_rectDraw.Top <= y && y <= this.m_rectDraw.Bottom)
			{	
				return true;
			}
			return false;
		}

		#endregion

	
		#region Misc

		public override string ToString()
		{
			// Returns an empty string, so this object shows no text where ToString is used.
			return "";
		}

		#endregion


		#region Public properties

		[Description("Vertical alignment.")]
		public AlignmentVertical VerticalAlign
		{ 
			get { return m_enumVertAlign; }
			set { this.m_enumVertAlign = value; this.ExecPropertyChanged(this, this, 0U, ""); }
		}

		[Description("Title distance from axis line.")]
		public int DistanceToAxis
		{ 
			get { return m_iDistanceFromAxis; }
			set { this.m_iDistanceFromAxis = value; this.ExecPropertyChanged(this, this, 0U, ""); }
		}

		[Description("Radial offset of title as percentage. 0 = axis begin, 100 = axis end.")]
		public int RadialOffsetPercentage
		{ 
			get { return m_iRadialOffsetPercentage; }
			set { this.m_iRadialOffsetPercentage = value; this.ExecPropertyChanged(this, this, 0U, ""); }
		}

		[Description("Radial offset of title as percentage. 0 = axis begin, 100 = axis end.")]
		public int RadialOffsetPixels
		{ 
			get { return m_iRadialOffsetPixels; }
			set { this.m_iRadialOffsetPixels = value; this.ExecPropertyChanged(this, this, 0U, ""); }
		}

		#endregion

	} 
}
