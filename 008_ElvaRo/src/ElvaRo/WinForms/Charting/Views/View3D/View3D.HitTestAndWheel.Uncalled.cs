// First-commit body of View3D.HitTestAndWheel.cs HitTestSeries, moved here verbatim (kept out of the build): it is
// replaced by 016 View3D.PickingAndMoving UpdateListWithNearestSeries (method-level join; SeriesClickTestOptions, SeriesBase3D.HitTest(ray, w, h, out d, out feature) and _MouseOverDistance.feature_object are declared nowhere). The README lists this file.
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using System.Threading.Tasks;
    using ElvaRo.WinForms.Charting;
    using SharpDX;
    using Vector3 = SharpDX.Vector3;
    using Double2 = ElvaRo.RenderingDefinitions.Double2;

namespace ElvaRo.WinForms.Charting.Views.View3D
{
    public partial class View3D : View3DBase
    {
        internal void HitTestSeries(List<Series3D.SeriesBase3D> seriesBase3Ds, List<_MouseOverDistance> mouseOverDistances, int nWidth, int nHeight, Ray ray, UserInteractiveDeviceEventArgs args)
        {
            object pLockObject = new object();

            // The series are hit-tested on parallel threads. List<T>.Add is not thread-safe, so
            // each add goes through the local lock. The order in which hits land in the list is
            // not fixed, and HitTest sorts the list afterwards.
            System.Threading.Tasks.Parallel.ForEach(seriesBase3Ds, SeriesClickTestOptions.regularParallelOptions, series =>
            {
                if (series.HitTest(ray, nWidth, nHeight, out float distance, out object feature))
                {
                    _MouseOverDistance item = SeriesToDistance(args, distance, series);
                    item.feature_object = feature;

                    lock (pLockObject)
                    {
                        mouseOverDistances.Add(item);
                    }
                }
            });
        }

    }
}
