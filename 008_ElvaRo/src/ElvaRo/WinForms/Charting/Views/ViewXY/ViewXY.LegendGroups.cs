// ViewXY's legend item groups (ViewBase.wsnvz; see ViewBase.cs), for LanneRen.Series3DAndLegend DrawLegendBoxEntries and
// LegendBoxLayoutCalculator.MeasureLegendBox, in the form of the View3D/ViewSmithBase/ViewPie3D legend-entry methods, with
// the legend layout's series-type order and category titles.
using System.Collections.Generic;
using System.Linq;

namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
    public partial class ViewXY
    {
        // By series type each list under its category title; by Y axis one group per axis under its title with the series assigned
        // to it; otherwise every series of the view in one untitled group. Only the series of legend box legendBoxIndex are listed.
        internal override List<LegendItemGroup> wsnvz(int legendBoxIndex)
        {
            if (m_listLegendBoxes == null || legendBoxIndex < 0 || m_listLegendBoxes.Count <= legendBoxIndex)
                return null;
            gtaxf kind = m_listLegendBoxes[legendBoxIndex].m_enumCategorization.ToLegendGrouping();
            IList<SeriesXY.SeriesBaseXY> all = GetAll2DSeries();
            if (kind == gtaxf.yhsbs)
                return MakeLegendItemGroups(legendBoxIndex, kind, m_listYAxes.Select((axis, index) => LegendList(all.Where(series => series.m_iAssignYAxisIndex == index),
                    axis.m_title != null ? axis.m_title.m_strTitleText : string.Empty)).ToArray());
            if (kind == 0)
                return MakeLegendItemGroups(legendBoxIndex, kind, LegendList(all, string.Empty));
            return MakeLegendItemGroups(legendBoxIndex, kind, LegendList(m_listFreeformPointLineSeries, "Freeform lines"), LegendList(m_listPointLineSeries, "Point lines"),
                LegendList(m_listSampleDataSeries, "Sample data"), LegendList(m_listSampleDataBlockSeries, "Sample data block"), LegendList(m_listConstantLineSeries, "Constant lines"),
                LegendList(m_listBarSeries, "Bars"), LegendList(m_listBands, "Bands"), LegendList(m_listAreaSeries, "Areas"), LegendList(m_listHighLowSeries, "High/Low's"),
                LegendList(m_listIntensityGridSeries, "Intensity grids"), LegendList(m_listIntensityMeshSeries, "Intensity meshes"), LegendList(m_listPolygonSeries, "Polygons"),
                LegendList(m_listStockStickSeries, "Stock"), LegendList(m_listLineCollections, "Line Collection"), LegendList(m_listImageLayers, "ImageLayer"));
        }
    }
}
