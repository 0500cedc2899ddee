/*
 * Argument classes for events raised when a user moves, re-anchors, rotates, retargets or resizes
 * a chart annotation. Each class only carries public fields, and every numeric field starts as
 * NaN, so any value the raiser does not set stays NaN for the handler. The classes for axis-value
 * location changes derive from the matching target-changed class, sharing its fields, and each
 * resize subclass adds an annotation field of its own type.
 */
using ElvaRo.WinForms.GDIPlus;
using ElvaRo.WinForms.Charting.Charts3D;
using System;


namespace ElvaRo.WinForms.Charting.Annotations
{
    /// <summary>
    /// Event parameters for <see cref="AnnotationBase.LocationRelativeOffsetChangedByUser"/>.
    /// </summary>
    public class LocationRelativeOffsetChangedByUserEventArgs : ChartEventArgs
    {
        public AnnotationBase Annotation;
        /// <summary>
        /// This is a plain public field that starts false; a handler can set it, and the raiser can
        /// read it back after the event returns.
        /// </summary>
        public bool CancelRendering;
        /// <summary>
        /// A coordinate that is never assigned stays NaN, so it can be told apart from a real zero
        /// offset.
        /// </summary>
        public float X = float.NaN;
        public float Y = float.NaN;
    }

    /// <summary>
    /// It adds no members and carries exactly the base fields; only its type differs from the
    /// relative-offset event.
    /// </summary>
    public class LocationScreenCoordinatesChangedByUserEventArgs : LocationRelativeOffsetChangedByUserEventArgs
    {
    }

    /// <summary>
    /// Event parameters for <see cref="AnnotationPolar.AnchorAdjustedByUser"/>.
    /// </summary>
    public class AnchorAdjustedByUserEventArgs : ChartEventArgs
    {
        public AnnotationBase Annotation;
        public bool CancelRendering;
        /// <summary>
        /// Both anchors start as NaN pairs until the raiser fills them in.
        /// </summary>
        public PointFloat NewAnchor = new PointFloat(float.NaN, float.NaN);
        public PointFloat OldAnchor = new PointFloat(float.NaN, float.NaN);
    }

    /// <summary>
    /// Event parameters for <see cref="AnnotationBase.RotatedByUser"/>.
    /// </summary>
    public class RotatedByUserEventArgs : ChartEventArgs
    {
        public AnnotationBase Annotation;
        public bool CancelRendering;
        public double NewAngle = Double.NaN;
    }

    /// <summary>
    /// Being abstract, only the per-chart subclasses below can be created, and they all share this
    /// cancel flag.
    /// </summary>
    public abstract class TargetChangedByUserEventArgs : ChartEventArgs
    {
        public bool CancelRendering;
    }

    public class TargetChangedByUserXYEventArgs : TargetChangedByUserEventArgs
    {
        public AnnotationXY Annotation;
        public double XValue = Double.NaN;
        public double YValue = Double.NaN;
    }

    public class TargetChangedByUserSmithEventArgs : TargetChangedByUserEventArgs
    {
        public AnnotationSmith Annotation;
        public double ImgValue;
        public double RealValue;

        /// <summary>
        /// The constructor sets the same defaults that the sibling classes get from field
        /// initializers; the null annotation matches the default a reference field already has.
        /// </summary>
        public TargetChangedByUserSmithEventArgs()
        {
            Annotation = null;
            RealValue = Double.NaN;
            ImgValue = Double.NaN;
        }
    }

    public class TargetChangedByUserPolarEventArgs : TargetChangedByUserEventArgs
    {
        public AnnotationPolar Annotation;
        public double Angle = Double.NaN;
        public double Radius = Double.NaN;
    }

    public class TargetChangedByUser3DEventArgs : TargetChangedByUserEventArgs
    {
        public Annotation3DBase Annotation;
        public double XValue = Double.NaN;
        public double YValue = Double.NaN;
        public double ZValue = Double.NaN;
    }

    /// <summary>
    /// It reuses every field of the XY target event, so handlers read XValue and YValue the same
    /// way.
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

    /// <summary>
    /// Event parameters for <see cref="AnnotationXY.ResizedByUser"/>.
    /// </summary>
    public class AnnotationResizedByUserEventArgs : ChartEventArgs
    {
        public bool CancelRendering;
        /// <summary>
        /// The angle and radius bounds sit next to the sizes, and each stays NaN when the raiser
        /// does not assign it.
        /// </summary>
        public double AngleValueMax = Double.NaN;
        public double AngleValueMin = Double.NaN;
        public SizeFloat NewSize = new SizeFloat(float.NaN, float.NaN);
        public SizeFloat OldSize = new SizeFloat(float.NaN, float.NaN);
        public double RadiusValueMin = Double.NaN;
        public double RadiusValueMax =  Double.NaN;
    }

    /// <summary>
    /// Event parameters for <see cref="Annotation3DBase.ResizedByUser"/>.
    /// </summary>
    public class AnnotationResizedByUser3DBaseEventArgs : AnnotationResizedByUserEventArgs
    {
        /// <summary>
        /// The base resize class holds no annotation, so each subclass declares one with its own
        /// annotation type.
        /// </summary>
        public Annotation3DBase Annotation;
    }

    /// <summary>
    /// Event parameters for <see cref="AnnotationRound.ResizedByUser"/>.
    /// </summary>
    public class AnnotationResizedByUserRoundEventArgs : AnnotationResizedByUserEventArgs
    {
        public AnnotationRound Annotation;
    }

    /// <summary>
    /// Event parameters for <see cref="AnnotationXY.ResizedByUser"/>.
    /// </summary>
    public class AnnotationResizedByUserXYEventArgs : AnnotationResizedByUserEventArgs
    {
        public AnnotationXY Annotation;
    }
}
