using System;
using ElvaRo.RenderingDefinitions;


namespace ElvaRo.WinForms.Charting.Annotations
{
	/// <summary>
	/// Event argument of Annotation event AnnotationLocationRelativeOffsetChangedByUser
	/// </summary>
	public class LocationRelativeOffsetChangedByUserEventArgs: ChartEventArgs
	{
		/// <summary>
		/// Annotation which offsets has been changed
		/// </summary>
		public AnnotationBase Annotation;
		/// <summary>
		/// X offset value
		/// </summary>
		public float X=float.NaN;
		/// <summary>
		/// Y offset value
		/// </summary>
		public float Y=float.NaN;
		/// <summary>
		/// If true then built-in functionality is cancelled.
		/// </summary>
		public bool CancelRendering=false;
	}
	/// <summary>
	/// Event argument of Annotation event AnnotationLocationScreenCoordinatesChangedByUser
	/// </summary>
	public class LocationScreenCoordinatesChangedByUserEventArgs: LocationRelativeOffsetChangedByUserEventArgs
	{}



	/// <summary>
	/// Event argument of Annotation event AnnotationAnchorAdjustedByUser
	/// </summary>
	public class AnchorAdjustedByUserEventArgs : ChartEventArgs
	{
		/// <summary>
		/// Annotation which anchor has been changed
		/// </summary>
		public AnnotationBase Annotation;
		/// <summary>
		/// Old anchor coordinates in the scene
		/// </summary>
		public PointFloat OldAnchor=new PointFloat(float.NaN,float.NaN);
		/// <summary>
		/// New anchor coordinates in the scene
		/// </summary>
		public PointFloat NewAnchor=new PointFloat(float.NaN,float.NaN);
		/// <summary>
		/// If true then built-in functionality is cancelled.
		/// </summary>
		public bool CancelRendering=false;
	}



	/// <summary>
	/// Event argument of Annotation event AnnotationRotatedByUser
	/// </summary>
	public class RotatedByUserEventArgs: ChartEventArgs
	{
		/// <summary>
		/// Annotation which rotated by user
		/// </summary>
		public AnnotationBase Annotation;
		/// <summary>
		/// New angle of annotation
		/// </summary>
		public double NewAngle=double.NaN;
		/// <summary>
		/// If true then built-in functionality is cancelled.
		/// </summary>
		public bool CancelRendering=false;
	}



	/// <summary>
	/// Base class for EventArgs of annotation events which target might be changed.
	/// </summary>
	public abstract class TargetChangedByUserEventArgs : ChartEventArgs
	{
		/// <summary>
		/// If true then built-in functionality is cancelled.
		/// </summary>
		public bool CancelRendering=false;
	}


	/// <summary>
	/// EventArgs of annotation events which target might be changed.
	/// Used in XY Chart.
	/// </summary>
	public class TargetChangedByUserXYEventArgs : TargetChangedByUserEventArgs
	{
		/// <summary>
		/// Annotation which asked to change its target
		/// </summary>
		public AnnotationXY Annotation=null;

		/// <summary>
		/// X value of annotation target
		/// </summary>
		public double XValue=double.NaN;

		/// <summary>
		/// Y value of annotation target
		/// </summary>
		public double YValue=double.NaN;
	}


	/// <summary>
	/// EventArgs of annotation events which target might be changed.
	/// Used in Smith Chart.
	/// </summary>
	public class TargetChangedByUserSmithEventArgs : TargetChangedByUserEventArgs
	{
		/// <summary>
		/// Annotation which asked to change its target
		/// </summary>
		public AnnotationSmith Annotation=null;

		/// <summary>
		/// Real (R) value of impedance at which annotation points.
		/// </summary>
		public double RealValue=double.NaN;

		/// <summary>
		/// Imaginary (X) value of impedance at which annotation points.
		/// </summary>
		public double ImgValue=double.NaN;

	}
	/// <summary>
	/// EventArgs of annotation events which target might be changed.
	/// Used in Polar Chart.
	/// </summary>
	public class TargetChangedByUserPolarEventArgs : TargetChangedByUserEventArgs
	{
		/// <summary>
		/// Annotation which asked to change its target
		/// </summary>
		public AnnotationPolar Annotation=null;

		/// <summary>
		/// Angle coordinate in revolutions relative to polar chart Polar axis in case of AnnotationPolar
		/// </summary>
		public double Angle=double.NaN;

		/// <summary>
		/// Radial coordinate relative to radial Amplitude axis.
		/// </summary>
		public double Radius=double.NaN;
	}

	/// <summary>
	/// EventArgs of annotation events which target might be changed.
	/// Used in 3D Chart.
	/// </summary>
	public class TargetChangedByUser3DEventArgs : TargetChangedByUserEventArgs
	{
		/// <summary>
		/// Annotation which asked to change its target
		/// </summary>
		public Annotation3DBase Annotation=null;
		/// <summary>
		/// X value of annotation target
		/// </summary>
		public double XValue=double.NaN;

		/// <summary>
		/// Y value of annotation target
		/// </summary>
		public double YValue=double.NaN;

		/// <summary>
		/// Z value of annotation target
		/// </summary>
		public double ZValue=double.NaN;
	}


	/// <summary>
	/// Event argument of Annotation event 'TargetChangedByUser_XY'. Used in XY Chart.
	/// </summary>
	public class LocationAxisValuesChangedByUserXYEventArgs:TargetChangedByUserXYEventArgs
	{}
	/// <summary>
	/// Event argument of Annotation event 'TargetChangedByUser_Polar'. Used in Polar Chart.
	/// </summary>
	public class LocationAxisValuesChangedByUserPolarEventArgs:TargetChangedByUserPolarEventArgs
	{}

	/// <summary>
	/// Event argument of Annotation event 'TargetChangedByUser_Smith'. Used in Smith Chart.
	/// </summary>
	public class LocationAxisValuesChangedByUserSmithEventArgs:TargetChangedByUserSmithEventArgs
	{}

	/// <summary>
	/// Event argument of Annotation event TargetChangedByUser_3D. Used in 3D Chart.
	/// </summary>
	public class LocationAxisValuesChangedByUser3DEventArgs:TargetChangedByUser3DEventArgs
	{}


	/// <summary>
	/// Event argument of Annotation event AnnotationResizedByUser
	/// </summary>
	public class AnnotationResizedByUserEventArgs: ChartEventArgs
	{
		/// <summary>
		/// Old size
		/// </summary>
		public SizeFloat OldSize=new SizeFloat(float.NaN,float.NaN);
		/// <summary>
		/// New size
		/// </summary>
		public SizeFloat NewSize=new SizeFloat(float.NaN,float.NaN);
		/// <summary>
		/// Maximum angle
		/// </summary>
		public double AngleValueMax=double.NaN;
		/// <summary>
		/// Minimum angle
		/// </summary>
		public double AngleValueMin=double.NaN;
		/// <summary>
		/// Maximum radius
		/// </summary>
		public double RadiusValueMax=double.NaN;
		/// <summary>
		/// Minimum radius
		/// </summary>
		public double RadiusValueMin=double.NaN;
		/// <summary>
		/// If true then built-in functionality is cancelled.
		/// </summary>
		public bool CancelRendering=false;
	}



	/// <summary>
	/// Event argument of Annotation event 'AnnotationResizedByUser'. Used for 'AnnotationEllipse3D'.
	/// </summary>
	public class AnnotationResizedByUser3DBaseEventArgs:AnnotationResizedByUserEventArgs
	{
		/// <summary>
		/// Annotation which asked to change its size
		/// </summary>
		public Annotation3DBase Annotation;
	}


	/// <summary>
	/// Event argument of Annotation event 'AnnotationResizedByUser'. Used for 'AnnotationRound' in Polar Chart.
	/// </summary>
	public class AnnotationResizedByUserRoundEventArgs:AnnotationResizedByUserEventArgs
	{
		/// <summary>
		/// Annotation which asked to change its size
		/// </summary>
		public AnnotationRound Annotation;
	}


	/// <summary>
	/// Event argument of Annotation event AnnotationResizedByUser which is used for AnnotationEllipseAxis and AnnotationRectangleAxis
	/// </summary>
	public class AnnotationResizedByUserXYEventArgs:AnnotationResizedByUserEventArgs
	{
		/// <summary>
		/// Annotation which asked to change its size
		/// </summary>
		public AnnotationXY Annotation;
	}

}
