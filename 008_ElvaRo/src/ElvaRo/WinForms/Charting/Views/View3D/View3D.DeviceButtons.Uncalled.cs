// Uncalled members of View3D.DeviceButtons.cs, moved here verbatim (kept out of the build): nothing in any part calls them, and
// OnLanguageChanged overrides only a View3DBase hook declared in no first commit (dropped) and nothing calls it; m_zoomActiveOnAction/m_zoomStoredAction/m_bZoomActionPending are declared nowhere. The README lists this file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ElvaRo.WinForms.Charting.Series3D;
using ElvaRo.WinForms.Charting.Axes;
using System.Xml.Serialization;
using SharpDX.Direct3D9;
using SharpDX;
using System.Drawing.Imaging;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.Annotations;
using System.Drawing.Drawing2D;
using SharpDX.Mathematics.Interop;
using SharpDX.Direct3D11;
using System.Windows.Media.Media3D;
using WpfColor = System.Windows.Media.Color;
using WpfPoint = System.Windows.Point;

namespace ElvaRo.WinForms.Charting.Views.View3D
{
    public partial class View3D : View3DBase
    {
        internal override void OnLanguageChanged()
        {
            base.OnLanguageChanged();
            // A stored zoom action is restored as the active one and then cleared, and any pending
            // zoom is cancelled.
            m_Chart.m_view3D.m_zoomActiveOnAction = m_Chart.m_view3D.m_zoomStoredAction;
            m_Chart.m_view3D.m_zoomStoredAction = UserInteractiveDeviceButtonAction3D.None;
            m_Chart.m_view3D.m_bZoomActionPending = false;
        }

    }
}
