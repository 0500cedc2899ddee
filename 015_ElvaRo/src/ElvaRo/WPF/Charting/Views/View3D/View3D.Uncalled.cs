// View3D: members that nothing calls: moved verbatim from View3D.SeriesAndWorldCoords.cs (FreeMemoryDynamic) and
// View3DMouse.cs (OnDrawOperationInprogress). Both override a base method that no View3DBase/ViewBase in any part declares,
// and no file in any part calls either name. Kept out of the build (exclude.txt); the README names them as uncalled members
// on names no part declares.
namespace ElvaRo.WPF.Charting.Views.View3D
{
    using ElvaRo.WPF.Charting.Series3D;

    public partial class View3D : View3DBase
    {
        internal override void FreeMemoryDynamic()
        {
            //Series
            //Free memory only for series. Other objects memory usage are not  part of memory management.
            foreach (SeriesBase3D series in GetAll3DSeries())
            {
                series.FreeMemoryDynamic();
            }
        }

        internal override void OnDrawOperationInprogress()
        {
            base.OnDrawOperationInprogress();

            // The stored previous action mode becomes the active zoom action, and then the
            // previous mode is cleared so it is used only once.
            m_Chart.m_view3D.m_deviceButtonActionZoomed = m_Chart.m_view3D.m_prevDeviceButtonActionMode;
            m_Chart.m_view3D.m_prevDeviceButtonActionMode = UserInteractiveDeviceButtonAction3D.None;
            m_Chart.m_view3D.m_bNoLegendInteraction = false;
        }
    }
}
