// RenderFinalObjectsForView3D: the 3D pass's overlay objects, drawn after the scene; the frame loop draws them in its
// second pass when the first used OIT blending. Names: rbjdr/rbjds/rbjdt/rbjdu/rbjdv the clip rectangle with margins,
// the original viewport, the series titles, the axis texts and the legend box layout of the 3D view, rbjdj the
// mouse-over flag, rjped the device event coordinate.
namespace ElvaRo.WPF.Charting
{
	public sealed partial class LightningChart
	{
		// The 3D legend box layout kept by the 3D pass for the overlay objects.
		internal global::LegendBox3DLayout rbjdv;

		void RenderFinalObjectsForView3D()
		{
			// Redraw marginal edge to ensure the (unexplainable) fact that series points sometimes slightly
			// (less than 1-2 pixels) out of bounds dont overlap the margin edge.
			m_view3D.RenderMarginBorder(m_rd, false);

			// make sure axis labels and SeriesTiltles are clipped at marging edge
			m_view3D.CalcCameraProjectionScaling();
			// The margin clip must be active before the title and label batches are drawn, so that
			// text is cut at the margin edge.
			m_rd.SetClipRect(rbjdr);

			// draw series titles
			if (rbjdt != null) m_rd.DrawRotatedStringBatch(rbjdt, false);

			// draw axis labels & titles
			m_rd.DrawRotatedStringBatch(rbjdu, false);
			// Dispose descriptors so that no font-descriptors are leaving if checking with SGM reference check functionality.
			rbjdt.DisposeAllAndClear();

			// reset: separate ranges may use different clip-rect and the region outside margin edge is inside the ranges
			m_view3D.CalcCameraProjectionScaling();
			// The clip is cleared before annotations are drawn, because separate ranges may use
			// their own clip rectangles outside the margin.
			m_rd.SetClipRect(ElvaRo.RenderingDefinitions.RectangleRD.Empty);

			DrawAnnotations3D(rbjds);

			m_view3D.CalcCameraProjectionScaling();
			// The legend box is drawn only when this feature count is positive.
			if (_featureNumbers[10] > 0)
				DrawLegendBox3D(rbjdv);

			// The data cursor needs a valid device and the XY view. It is drawn only while the
			// mouse is over the chart, at the last interaction point.
			if (m_rd != null && m_rd.IsValidDevice() && m_viewXY != null)
			{
				if (rbjdj)
				{
					var refPoint = new ElvaRo.RenderingDefinitions.PointFloat(
						(float)rjped.X,
						(float)rjped.Y);
					UpdateDataCursor(m_view3D.m_dataCursor, refPoint.ToChartType(), true);
				}
			}
		}
	}
}
