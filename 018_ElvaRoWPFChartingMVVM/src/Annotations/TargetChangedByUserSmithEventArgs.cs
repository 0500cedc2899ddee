namespace ElvaRo.WPF.ChartingMVVM.Annotations
{
    /// <summary>
    /// Information about event <see cref="ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationPointer.LocationAxisValuesChangedByUser"/>.
    /// </summary>
    public class TargetChangedByUserSmithEventArgs : TargetChangedByUserEventArgs
    {
        /// <summary>
        /// Annotation that is being modified, causing this event to trigger. You can find previous and next location in the annotation object.
        /// </summary>
        public AnnotationSmith Annotation;
        /// <summary>
        /// Real value component
        /// </summary>
        public double RealValue;
        /// <summary>
        /// Imaginary value component
        /// </summary>
        public double ImgValue;

        /// <summary>
        /// Information about event <see cref="ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationPointer.LocationAxisValuesChangedByUser"/>.
        /// </summary>
        public TargetChangedByUserSmithEventArgs()
        {
            Annotation = null;
            RealValue = double.NaN;
            ImgValue = double.NaN;
        }
    }
}
