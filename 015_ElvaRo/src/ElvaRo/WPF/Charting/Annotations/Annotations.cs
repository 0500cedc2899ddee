using System.Windows.Controls;
using System.Windows.Media.Media3D;

namespace ElvaRo.WPF.Charting.Annotations
{
    #region Change/interaction user events

    public class LocationRelativeOffsetChangedByUserEventArgs : ChartEventArgs
    {
        public AnnotationBase Annotation;
        /// <summary>
        /// Set to true in a handler to cancel rendering for this change; defaults to false, so
        /// rendering goes ahead unless a handler sets it.
        /// </summary>
        public bool CancelRendering = false;
        /// <summary>
        /// X and Y stay NaN until the raiser assigns them, so a handler should check for NaN before
        /// using them as a relative offset.
        /// </summary>
        public float X = float.NaN;
        public float Y = float.NaN;
    }

    /// <summary>
    /// Adds no fields and reuses X, Y and CancelRendering from the relative-offset args; only the
    /// type tells a handler that the values are screen coordinates.
    /// </summary>
    public class LocationScreenCoordinatesChangedByUserEventArgs : LocationRelativeOffsetChangedByUserEventArgs
    {
    }

    /// <summary>
    /// Both anchors start as NaN pairs, so an anchor the raiser never filled reads as NaN rather
    /// than as the origin.
    /// </summary>
    public class AnchorAdjustedByUserEventArgs : ChartEventArgs
    {
        public AnnotationBase Annotation;
        public bool CancelRendering = false;
        /// <summary>
        /// The new value of the executed change.
        /// </summary>
        public PointFloat NewAnchor = new PointFloat(float.NaN, float.NaN);
        /// <summary>
        /// The old value of the executed change.
        /// </summary>
        public PointFloat OldAnchor = new PointFloat(float.NaN, float.NaN);
    }

    /// <summary>
    /// Only the new angle is carried; no previous angle is kept, unlike the anchor and resize args.
    /// </summary>
    public class RotatedByUserEventArgs : ChartEventArgs
    {
        public AnnotationBase Annotation;
        public bool CancelRendering = false;
        /// <summary>
        /// The new value of the executed change.
        /// </summary>
        public double NewAngle = double.NaN;
    }

    /// <summary>
    /// Holds just the cancel flag, so one handler can cancel across the XY, polar, Smith and 3D
    /// variants while each subclass types its own Annotation and values.
    /// </summary>
    public abstract class TargetChangedByUserEventArgs : ChartEventArgs
    {
        public bool CancelRendering = false;
    }

    public class TargetChangedByUserXYEventArgs : TargetChangedByUserEventArgs
    {
        /// <summary>
        /// The annotation that was moved by the user.
        /// </summary>
        public AnnotationXY Annotation;

        /// <summary>
        /// The new X value
        /// </summary>
        public double XValue = double.NaN;
        /// <summary>
        /// The new Y value
        /// </summary>
        public double YValue = double.NaN;
    }

    public class TargetChangedByUserSmithEventArgs : TargetChangedByUserEventArgs
    {
        /// <summary>
        /// The annotation that was moved by the user.
        /// </summary>
        public AnnotationSmith Annotation = null;
        /// <summary>
        /// The new real value
        /// </summary>
        public double RealValue = double.NaN;
        /// <summary>
        /// The new imaginary value
        /// </summary>
        public double ImgValue = double.NaN;
    }

    public class TargetChangedByUserPolarEventArgs : TargetChangedByUserEventArgs
    {
        /// <summary>
        /// The annotation that was moved by the user.
        /// </summary>
        public AnnotationPolar Annotation;

        /// <summary>
        /// The new Angle value
        /// </summary>
        public double Angle = double.NaN;

        /// <summary>
        /// The new Radius value
        /// </summary>
        public double Radius = double.NaN;
    }

    public class TargetChangedByUser3DEventArgs : TargetChangedByUserEventArgs
    {
        /// <summary>
        /// The annotation that was moved by the user.
        /// </summary>
        public Annotation3DBase Annotation;

        /// <summary>
        /// The new X value
        /// </summary>
        public double XValue = double.NaN;
        /// <summary>
        /// The new Y value
        /// </summary>
        public double YValue = double.NaN;
        /// <summary>
        /// The new Z value
        /// </summary>
        public double ZValue = double.NaN;
    }

    /// <summary>
    /// The location-axis-values types below add nothing to their target-change bases; the type
    /// alone tells the two kinds of events apart.
    /// </summary>
    public class LocationAxisValuesChangedByUserXYEventArgs : TargetChangedByUserXYEventArgs
    {
    }

    public class LocationAxisValuesChangedByUserPolarEventArgs : TargetChangedByUserPolarEventArgs
    {
    }

    public class LocationAxisValuesChangedByUserSmithEventArgs : TargetChangedByUserSmithEventArgs
    {
    }

    public class LocationAxisValuesChangedByUser3DEventArgs : TargetChangedByUser3DEventArgs
    {
    }

    public class AnnotationResizedByUserEventArgs : ChartEventArgs
    {
        public bool CancelRendering = false;
        /// <summary>
        /// The new value of the executed change.
        /// </summary>
        public SizeFloat NewSize = new SizeFloat(float.NaN, float.NaN);
        /// <summary>
        /// The old value of the executed change.
        /// </summary>
        public SizeFloat OldSize = new SizeFloat(float.NaN, float.NaN);
        /// <summary>
        /// The angle and radius limits sit on the shared base, so XY, round and 3D resize args all
        /// carry them; they stay NaN wherever the raiser does not set them.
        /// </summary>
        public double AngleValueMax = double.NaN;
        public double AngleValueMin = double.NaN;
        public double RadiusValueMin = double.NaN;
        public double RadiusValueMax = double.NaN;
    }

    public class AnnotationResizedByUser3DBaseEventArgs : AnnotationResizedByUserEventArgs
    {
        public Annotation3DBase Annotation;
    }

    public class AnnotationResizedByUserRoundEventArgs : AnnotationResizedByUserEventArgs
    {
        public AnnotationRound Annotation;
    }

    public class AnnotationResizedByUserXYEventArgs : AnnotationResizedByUserEventArgs
    {
        public AnnotationXY Annotation;
    }
    #endregion
}
