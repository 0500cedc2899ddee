/*
 * Defines event argument types for annotations changed by the user. Each location class derives
 * either from a target-changed base for one chart kind (XY, polar, Smith or 3D) or from a
 * relative-offset base, and adds no members. Each resize class derives from
 * AnnotationResizedByUserEventArgs and adds one public Annotation field of a specific annotation
 * type. Every constructor is parameterless and empty.
 */
using System.Xml.Serialization;

namespace ElvaRo.WPF.BindableCharting.Annotations
{
    #region LocationChangedEventArgs
    /// <summary>
    /// Declares no members, so all of its data comes from
    /// LocationRelativeOffsetChangedByUserEventArgs.
    /// </summary>
    public class LocationScreenCoordinatesChangedByUserEventArgs : LocationRelativeOffsetChangedByUserEventArgs
    {
        public LocationScreenCoordinatesChangedByUserEventArgs()
        {
        }
    }
    #endregion
    #region TargetChangedEventArgs
    /// <summary>
    /// Being abstract, it can only be created through a derived class, and its protected
    /// constructor only calls the ChartEventArgs base.
    /// </summary>
    public abstract class TargetChangedByUserEventArgs : ChartEventArgs
    {
        /// <summary>
        /// A public field that a handler can set; like any bool field, it starts as false.
        /// </summary>
        public bool CancelRendering;

        protected TargetChangedByUserEventArgs()
            : base()
        {
        }
    }
    #endregion

    #region LocationChangedByUserEventArgs
    /// <summary>
    /// Like the polar, Smith and 3D classes below, this one adds nothing to the TargetChangedByUser
    /// base for its chart kind.
    /// </summary>
    public class LocationAxisValuesChangedByUserXYEventArgs : TargetChangedByUserXYEventArgs
    {
        public LocationAxisValuesChangedByUserXYEventArgs()
        {
        }
    }
    #endregion

    #region LocationChangedByUserEventArgs
    public class LocationAxisValuesChangedByUserPolarEventArgs : TargetChangedByUserPolarEventArgs
    {
        public LocationAxisValuesChangedByUserPolarEventArgs()
        {
        }
    }
    #endregion

    #region LocationChangedByUserEventArgs
    public class LocationAxisValuesChangedByUserSmithEventArgs : TargetChangedByUserSmithEventArgs
    {
        public LocationAxisValuesChangedByUserSmithEventArgs()
        {
        }
    }
    #endregion

    #region LocationChangedByUserEventArgs
    public class LocationAxisValuesChangedByUser3DEventArgs : TargetChangedByUser3DEventArgs
    {
        public LocationAxisValuesChangedByUser3DEventArgs()
        {
        }
    }
    #endregion

    #region AnnotationResizedByUserEventArgs
    public class AnnotationResizedByUser3DBaseEventArgs : AnnotationResizedByUserEventArgs
    {
        /// <summary>
        /// Each resize class types its Annotation field to one annotation kind, so handlers need no
        /// cast; the field stays null until it is assigned.
        /// </summary>
        public Annotation3DBase Annotation;

        public AnnotationResizedByUser3DBaseEventArgs()
        {
        }
    }
    #endregion

    #region AnnotationResizedByUserRoundEventArgs
    public class AnnotationResizedByUserRoundEventArgs : AnnotationResizedByUserEventArgs
    {
        public AnnotationRound Annotation;

        public AnnotationResizedByUserRoundEventArgs()
        {
        }
    }
    #endregion

    #region AnnotationResizedByUserXYEventArgs
    public class AnnotationResizedByUserXYEventArgs : AnnotationResizedByUserEventArgs
    {
        public AnnotationXY Annotation;

        public AnnotationResizedByUserXYEventArgs()
        {
        }
    }
    #endregion

}
