using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.BindableCharting.Annotations
{
    /// <summary>
    /// This event is triggered when the user has dragged the whole annotation.
    /// </summary>
    public class LocationRelativeOffsetChangedByUserEventArgs : ChartEventArgs
    {
        /// <summary>
        /// Target annotation.
        /// </summary>
        public AnnotationBase Annotation;
        /// <summary>
        /// Determines, whether engine should render the new location.
        /// </summary>
        public bool CancelRendering;
        /// <summary>
        /// New relative X offset.
        /// </summary>
        public float X = float.NaN;
        /// <summary>
        /// New relative Y offset.
        /// </summary>
        public float Y = float.NaN;
    }

    /// <summary>
    /// This event is triggered when the user has dragged the anchor point of the annotation.
    /// </summary>
    public class AnchorAdjustedByUserEventArgs : ChartEventArgs
    {
        /// <summary>
        /// Target annotation.
        /// </summary>
        public AnnotationBase Annotation;
        /// <summary>
        /// Determines, whether engine should render the new anchor point location.
        /// </summary>
        public bool CancelRendering;
        /// <summary>
        /// New anchor point location.
        /// </summary>
        public PointFloat NewAnchor = new PointFloat(float.NaN, float.NaN);
        /// <summary>
        /// Old anchor point location.
        /// </summary>
        public PointFloat OldAnchor = new PointFloat(float.NaN, float.NaN);
    }

    /// <summary>
    /// This event is triggered when the user has dragged rotatable part of the annotation.
    /// </summary>
    public class RotatedByUserEventArgs : ChartEventArgs
    {
        /// <summary>
        /// Target annotation.
        /// </summary>
        public AnnotationBase Annotation;
        /// <summary>
        /// Determines, whether engine should render the new angle.
        /// </summary>
        public bool CancelRendering;
        /// <summary>
        /// New angle after the dragging.
        /// </summary>
        public double NewAngle = double.NaN;
    }

    /// <summary>
    /// This event is triggered when the user has dragged a target point at the XY annotation.
    /// </summary>
    public class TargetChangedByUserXYEventArgs : TargetChangedByUserEventArgs
    {
        /// <summary>
        /// The Annotation that was changed.
        /// </summary>
        public AnnotationXY Annotation;

        /// <summary>
        /// New X-value as ChartedUnits.
        /// </summary>
        public double XValue = double.NaN;
        /// <summary>
        /// New Y-value as ChartedUnits.
        /// </summary>
        public double YValue = double.NaN;
    }

    /// <summary>
    /// This event is triggered when the user has dragged a target point at the Smith chart annotation.
    /// </summary>
    public class TargetChangedByUserSmithEventArgs : TargetChangedByUserEventArgs
    {
        /// <summary>
        /// The Annotation that was changed.
        /// </summary>
        public AnnotationSmith Annotation;
        /// <summary>
        /// New relative Y position based on the imaginary component of impedance.
        /// </summary>
        public double ImgValue;
        /// <summary>
        /// New relative X position based on the real component of impedance.
        /// </summary>
        public double RealValue;

        /// <summary>
        /// Constructor.
        /// </summary>
        public TargetChangedByUserSmithEventArgs()
        {
            // NaN rather than zero marks both coordinates as not yet set, since zero is a valid
            // real or imaginary position on a Smith chart. Handlers should test with double.IsNaN,
            // because NaN never compares equal to itself.
            Annotation = null;
            // Assigned in the constructor instead of with field initializers as the sibling
            // classes do; the effect is the same, so either form keeps a newly created instance at
            // NaN.
            RealValue = double.NaN;
            ImgValue = double.NaN;
        }
    }

    /// <summary>
    /// This event is triggered when the user has dragged a target point at the Polar chart annotation.
    /// </summary>
    public class TargetChangedByUserPolarEventArgs : TargetChangedByUserEventArgs
    {
        /// <summary>
        /// The Annotation that was changed.
        /// </summary>
        public AnnotationPolar Annotation;
        /// <summary>
        /// New angle as ChartedUnits.
        /// </summary>
        public double Angle = double.NaN;
        /// <summary>
        /// New radius as ChartedUnits.
        /// </summary>
        public double Radius = double.NaN;
    }

    /// <summary>
    /// This event is triggered when the user has dragged a target point at the 3D chart.
    /// </summary>
    public class TargetChangedByUser3DEventArgs : TargetChangedByUserEventArgs
    {
        /// <summary>
        /// The Annotation that was changed.
        /// </summary>
        public Annotation3DBase Annotation;
        /// <summary>
        /// New X-value as ChartedUnits.
        /// </summary>
        public double XValue = double.NaN;
        /// <summary>
        /// New Y-value as ChartedUnits.
        /// </summary>
        public double YValue = double.NaN;
        /// <summary>
        /// New Z-value as ChartedUnits.
        /// </summary>
        public double ZValue = double.NaN;
    }


    /// <summary>
    /// This event is triggered when the user has changed annotation shape size.
    /// </summary>
    public class AnnotationResizedByUserEventArgs : ChartEventArgs
    {
        /// <summary>
        /// Determines, whether engine should render the new shape.
        /// </summary>
        public bool CancelRendering;
        /// <summary>
        /// The maximum value of the angle as ChartedUnits. Exists only if annotation is of polar shape.
        /// </summary>
        public double AngleValueMax = double.NaN;
        /// <summary>
        /// The minimum value of the angle as ChartedUnits. Exists only if annotation is of polar shape.
        /// </summary>
        public double AngleValueMin = double.NaN;

        /// <summary>
        /// New size after dragging.
        /// </summary>
        public SizeFloat NewSize = new SizeFloat(float.NaN, float.NaN);
        /// <summary>
        /// Previous size prior the dragging.
        /// </summary>
        public SizeFloat OldSize = new SizeFloat(float.NaN, float.NaN);
        /// <summary>
        /// The minimum value of the radius as ChartedUnits. Exists only if annotation is of polar shape.
        /// </summary>
        public double RadiusValueMin = double.NaN;

        /// <summary>
        /// The maximum value of the radius as ChartedUnits. Exists only if annotation is of polar shape.
        /// </summary>
        public double RadiusValueMax = double.NaN;
    }
}
