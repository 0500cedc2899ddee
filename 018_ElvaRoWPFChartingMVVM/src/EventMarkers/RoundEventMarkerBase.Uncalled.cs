// Uncalled members of RoundEventMarkerBase (018 EventMarkers/RoundEventMarkerBase.cs), kept out of the build: nothing reads
// XorGdiBufferFlow, it overrides no base member, and its type FlowUncheckedBufferEx is declared by no part. FireUserInputEvent
// overrides no base member either (no part declares it; its PointIntInternal is declared nowhere) and only calls the base.
// Moved here verbatim.
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using ElvaRo.WPF.ChartingMVVM.Views.ViewRound;
using ElvaRo.WPF.ChartingMVVM.SeriesRound;
using ElvaRo.WPF.ChartingMVVM;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using Axis = ElvaRo.WPF.ChartingMVVM.Axes.AxisPolar;

namespace ElvaRo.WPF.ChartingMVVM.EventMarkers
{
    public abstract partial class RoundEventMarkerBase
    {
        /// <summary>
        /// The buffer is created once and reused, but it is refreshed from the current symbol on
        /// every read.
        /// </summary>
        internal override FlowUncheckedBufferEx XorGdiBufferFlow
        {
            get
            {
                if (m_XorGdiBufferFlow == null)
                    m_XorGdiBufferFlow = new FlowUncheckedBufferEx();
                m_chart.InitUpdateXorFlowBuffer(m_symbol, ref m_XorGdiBufferFlow);
                return m_XorGdiBufferFlow;
            }
        }
        internal override bool FireUserInputEvent(UserInteractiveDeviceEventArgs e, UserInteractiveDeviceEventType type, PointIntInternal ptMouseLocation, bool ctrlKeyDown, bool shiftDown, bool altDown)
        {

            return base.FireUserInputEvent(e, type, ptMouseLocation, ctrlKeyDown, shiftDown, altDown);


        }
    }
}
