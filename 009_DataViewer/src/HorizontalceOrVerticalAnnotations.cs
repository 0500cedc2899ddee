using System;
using System.Collections.Generic;
using ElvaRo.WPF.Charting.Annotations;

namespace DataViewer
{
    /// <summary>
    /// The annotations that draw one event as a horizontal or vertical region (event annotation
    /// styles Horizontal and Vertical).
    /// </summary>
    public class HorizontalceOrVerticalAnnotations
    {
        public List<AnnotationXY> annotations = new List<AnnotationXY>();
    }
}
