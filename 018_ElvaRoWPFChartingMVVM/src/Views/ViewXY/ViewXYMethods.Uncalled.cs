// Out of the build: first-commit members of ViewXYMethods.cs, kept verbatim. Uncalled (no caller in 015-018 under this or any name found); written on members declared nowhere.
using System;
using ElvaRo.Common.InternalExtensions;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.EventMarkers;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
	public partial class ViewXY
	{
        /// <summary>
        /// Update the current <see cref="ViewXY.m_listAnnotations"/>'s <see cref="AxisY"/> instances based on 
        /// current <see cref="ViewXY.m_listYAxes"/>.
        /// This ensures that annotation instance's assigned Y axis index in
        /// <see cref="AnnotationXY"/> instances corresponds the same marked axis within 
        /// <see cref="ViewXY.m_listYAxes"/>. This functionality comes in handy when some Axis 
        /// instances are added or removed from <see cref="ViewXY.m_listYAxes"/>. 
        /// </summary>
        internal void UpdateAnnotationsAxisYValues()
        {
            IList<AxisY> listY = this.m_listYAxes;
            if (listY != null)
            {
                if (listY.Count > 0)
                {
                    // An annotation axis is resolved purely by its stored index, so adding or
                    // removing Y axes moves the annotation onto whichever axis now holds that
                    // position.
                    foreach (AnnotationXY annotation in m_listAnnotations ?? Array.Empty<AnnotationXY>())
                    {
                        int iIndex = annotation.m_iAssignYAxisIndex;
                        if (0 <= iIndex && iIndex < listY.Count)
                            annotation.m_axisY = listY[iIndex];
                        else
                            annotation.m_axisY = null; // force require re-acquire
                    }
                }
                // otherwise: view has been modified 
                // to not to have _any_ axes
                else

                    foreach (AnnotationXY annotation in m_listAnnotations ?? Array.Empty<AnnotationXY>())
                        annotation.m_axisY = null; // force require re-acquire
            }
            else
                foreach (AnnotationXY annotation in m_listAnnotations ?? Array.Empty<AnnotationXY>())
                    annotation.m_axisY = null; // force require re-acquire
        }
}
}
