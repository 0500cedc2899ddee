/*
 * Draws the Smith chart view of the control. Series, the axis grid lists, event markers,
 * annotations and the legend box are each handled by their own method, and every one of them reads
 * the shared m_viewSmith and sends its drawing through the m_rd renderer. Markers, annotations and
 * legend entries are gathered into lists and handed to m_rd.mcriv in one call. Series are drawn
 * one by one, and a series may be recoloured for the frame and then restored. The Blink highlight
 * path also increments the shared oapcf counter.
 */
#pragma warning disable
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Indicators;
using ElvaRo.WinForms.Charting.SeriesSmith;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.Panels;
using ElvaRo.WinForms.Charting.Nodes;
using ElvaRo.WinForms.Charting.Views.ViewWPF;
using ElvaRo.WinForms.ImageExport;
using ElvaRo.WinForms.Components;
using System.ComponentModel.Design;
using ElvaRo.WinForms.Toolbar;
using ElvaRo;
using ElvaRo.DirectXInit;
using ElvaRo.WinForms.Charting.Views.ViewPolar;
using ElvaRo.WinForms.Charting.Views.ViewRound;
using ElvaRo.DirectDAQ;
using ElvaRo.DirectDAQ.WinForms;
using ElvaRo.DirectDAQ.DAQDefinitions;
using ElvaRo.WinForms.Charting.OpenGLLegacy;
using ElvaRo.WinForms.Charting.LinearGauges;
using ElvaRo.WinForms.Charting.RadialGauges;
using ElvaRo.WinForms.Charting.DynamicShapes;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.WinForms.Charting.Lighting;
using ElvaRo.WinForms.Charting.DataTemplates;
using ElvaRo.WinForms.Charting.Views.ViewSmith;
using ElvaRo.WinForms.Charting.Views.View3D;
using ElvaRo.WinForms.Charting.Views.ViewMapABS;
using System.Diagnostics.CodeAnalysis;

namespace ElvaRo.WinForms.Charting
{
public sealed partial class LanneRen : System.Windows.Forms.UserControl, IChartNode, IChartNodeInt, 
  IDisposable  { 
    /// <summary>
    /// Only series that are visible and bound to this view's Axis object (matched by reference, not
    /// equality) are drawn; each is brought up to date through ysrit before any of its state is
    /// read.
    /// </summary>
    private void RenderSmithSeries()
      {
        ElvaRo.WinForms.Charting.SeriesRound.SeriesBaseRound roundSeries = null;
        // roundSeries is set only when nvjj.njfqu is a SeriesBaseRound; later only whether it is
        // null matters, and when it is not, ylsdz(0d) runs for every drawn series.
        if (this.m_viewSmith.nvjjj.njfqu is ElvaRo.WinForms.Charting.SeriesRound.SeriesBaseRound)
        {
          roundSeries = (ElvaRo.WinForms.Charting.SeriesRound.SeriesBaseRound)this.m_viewSmith.nvjjj.njfqu;
        }
        AxisSmith axis = this.m_viewSmith.Axis;
        // With the axis hidden, its nvktj list is emptied here, so RenderSmithAxisGrid, which
        // checks only for null, still calls mcriv but passes it an empty list.
        if (!axis.Visible)
          axis.nvktj.Clear();
        foreach (SeriesBaseSmith series in this.m_viewSmith.m_listSmithLineSeries)
          if (series.m_bVisible && System.Object.ReferenceEquals(series.nvjgc, axis))
          {
            if (series!=null) series.ysrit(this.m_viewSmith);
            bool wasHighlighted = false;
            // Violet is only an initial value; it is written back only on the highlighted path,
            // where it has first been replaced by the series' own line colour.
            ColorRD originalColor = ColorRD.Violet;
            bool highlighted = series.IsHighlighted();
            if (highlighted)
            {
              wasHighlighted = true;
              originalColor = series.m_lineStyle.nvjes;
              ColorRD highlightColor;
              // With Blink, every blinking series drawn increments oapcf and takes oapbn as its
              // highlight colour; any other highlight mode uses the SimpleHighlightGradient
              // default colour.
              if (series.m_mouseHighlight == Highlight.Blink)
              {
                this.oapcf++;
                series.nvjfa = true;
                highlightColor = this.oapbn;
              }
              else
              {
                series.nvjfa = true;
                highlightColor = global::tcwxo.hqdsx(DefaultColors.SimpleHighlightGradient);
              }
              // The line colour is blended with the highlight colour, with 50d passed as the
              // second argument; the unblended colour is kept in originalColor for the restore
              // below.
              series.m_lineStyle.nvjes = originalColor.vhurk(highlightColor, 50d);
            }
            else 
              series.nvjfa = false;
            // nvjqu holds the highlight state from the previous draw (set at the end of the loop),
            // so ylsdz(0d) also runs on the first frame after a highlight ends.
            if (series.nvjqu || roundSeries!=null || highlighted) series.ylsdz(0d);
            // When clipping is on, a clip area for this axis is computed and pushed; the matching
            // mcrid after the title keeps the calls paired, so both must stay under the same
            // ClipInsideGraph condition.
            if (series.ClipInsideGraph)
            { 
              global::tcwpc clipArea=this.ViewSmith.eaclt(axis, true, false); 
              this.m_rd.mcrgk(this.oapeu,0); 
              this.m_rd.mcrim(clipArea); 
            } 
            // mcrjl gets true only for Normal anti-aliasing while the two nvkfr/nvkfs items are
            // drawn, and is set back to false at once so later drawing does not inherit it.
            this.m_rd.mcrjl(series.m_lineStyle.m_enumAntiAliasing==LineAntialias.Normal);
            if (series.nvkfr!=null) this.m_rd.mcrje(series.nvkfr);
            if (series.nvkfs!=null) this.m_rd.mcrje(series.nvkfs);
            this.m_rd.mcrjl(false);
            // The title is brought up to date and then drawn through qbuby for this axis and
            // series, only when the title is visible.
            if (series.m_title.m_bVisible)
            {
              if (series.m_title!=null) series.m_title.ysrit(series);
                this.qbuby(axis,series);
            }
            // Restoring the colour before the next frame stops the 50d blend from being applied
            // again to an already blended colour.
            if (highlighted)
              series.m_lineStyle.nvjes = originalColor;
            if (series.ClipInsideGraph) this.m_rd.mcrid();
            // Stores this frame's highlight state for the ylsdz check on the next draw.
            series.nvjqu=wasHighlighted;
    }
      }
    /// <summary>
    /// Passes the axis's nvktj and nvktk lists to mcriv, each only when it is not null, both with
    /// false.
    /// </summary>
    private void RenderSmithAxisGrid()
      {
        AxisSmith axis = this.m_viewSmith.Axis;
        if (axis.nvktj != null)
        {
          this.m_rd.mcriv(axis.nvktj,false);
        }
        if (axis.nvktk != null)
        {
          this.m_rd.mcriv(axis.nvktk,false);
        }
      }
    private void RenderSmithEventMarkers()
      { 
        // Items from all visible markers are collected here so they reach mcriv in a single call.
        System.Collections.Generic.List<global::tcwui> renderItems = new System.Collections.Generic.List<global::tcwui>();
        PointFloat center = new PointFloat(0.5f,0.5f);
        // When lxhqr is set, idblz runs before any marker is updated or drawn.
        if (this.m_viewSmith.lxhqr)
          this.m_viewSmith.idblz();
        foreach (ElvaRo.WinForms.Charting.EventMarkers.RoundEventMarkerBase marker in this.m_viewSmith.m_listEventMarkers)
        {
          if (marker!=null) marker.ysrit(this.m_viewSmith);
            if (marker.m_bVisible)
        {
              System.Collections.Generic.List<global::tcwui> markerItems = new System.Collections.Generic.List<global::tcwui>();
              RenderSmithEventMarker(marker as ElvaRo.WinForms.Charting.EventMarkers.SmithEventMarker,markerItems,center);
              renderItems.AddRange(markerItems);
        }
          }
        // mcriv is skipped when no marker produced an item.
        if (renderItems.Count > 0)
          this.m_rd.mcriv(renderItems,false);
      }
    private void RenderSmithEventMarker(ElvaRo.WinForms.Charting.EventMarkers.SmithEventMarker marker,List<global::tcwui> renderItems,PointFloat center)
    {
      // A marker whose mtcbd flag is set adds nothing to the list.
      if (marker.mtcbd) return;
      // The drawing position is the marker's elmmm point plus its offset converted by hqdpz.
      PointFloat position=marker.elmmm+global::tcwxo.hqdpz(marker.m_offset);
      // Markers that do not clip are always added. Clipped ones are added only while the value
      // obtained from eaclj through twjom and dwlmq is at most 1: 1.0 is drawn and 1.2 is not.
      if (!marker.ClipInsideGraph||!(this.ViewSmith.eaclj(position,false).twjom().dwlmq()>1d))
      {
        qbuhi<PointShapeStyle>(position.X,position.Y,marker,0,ref renderItems,false,true,null);
        // The casts truncate toward zero, so an nvkmw of (12.8, -3.7) stores 12 and -3.
        marker.nvkmy=(int)marker.nvkmw.X;
        marker.nvkmz=(int)marker.nvkmw.Y;
      }
    }
    private void RenderSmithAnnotations()
    {
      // A null annotation list draws nothing. An empty list still reaches mcriv with no items.
      if (this.m_viewSmith.m_listAnnotations == null)
        return;
      System.Collections.Generic.List<global::tcwui> renderItems = new System.Collections.Generic.List<global::tcwui>();
      foreach (ElvaRo.WinForms.Charting.Annotations.AnnotationBase annotation in this.m_viewSmith.m_listAnnotations)
           { 
          if (annotation!=null) annotation.ysrit(this.m_viewSmith);
             if (annotation.m_bVisible)
        {
          // Visible annotations with a null nvjgc are skipped; the rest add their items through
          // qbubz.
          if (annotation.nvjgc!=null)
                   qbubz(annotation,ref renderItems);
        }
           }
      this.m_rd.mcriv(renderItems,false);
    }
        private void RenderSmithLegendBox(global::tcwzt layout)
        {
            // Returns without drawing when there is no renderer or the legend box is missing or
            // hidden.
            if (this.m_rd == null || this.m_viewSmith.m_legendBox == null || !this.m_viewSmith.m_legendBox.m_bVisible)
                return;
            this.m_rd.mcrjl(false);
            ElvaRo.WinForms.Charting.Views.ViewRound.LegendBoxRound legendBox = this.m_viewSmith.m_legendBox;
            if (legendBox!=null) legendBox.ysrit(this.m_viewSmith);
            // The legend box body is drawn through qbttu from the layout values before any entries
            // are placed.
            qbttu(legendBox, layout.ixmud, layout.ixmue, layout.ixmuf, layout.ixmug, layout.ixmuh, false);
            int seriesIndex = 0;
            System.Collections.Generic.List<global::tcwzf> titles = new System.Collections.Generic.List<global::tcwzf>();
            System.Collections.Generic.List<object> owners = new System.Collections.Generic.List<object>();
            int titleIndex = 0;
            bool advance;
            ColorRD textColor;
            System.Collections.Generic.List<ElvaRo.WinForms.Charting.SeriesRound.SeriesBaseRound> seriesList = this.m_viewSmith.idbme();
            if (seriesList.Count > 0)
            {
                foreach (ElvaRo.WinForms.Charting.SeriesRound.SeriesBaseRound series in seriesList)
                {
                    // A series with mtcbd set returns from the whole method, so no entries are
                    // drawn and the clip reset at the end is not reached.
                    if (series.mtcbd)
                       return;
                    // titles and owners are filled in step, one pair for each series shown in the
                    // legend box.
                    if (series.m_bShowInLegendBox)
                    {
                        titles.Add(new global::tcwzf(series.m_title.m_strTitleText, RectangleRD.Empty, false));
                        owners.Add(series);
                    }
                }
                PointInt position = new PointInt();
                // Horizontal layouts fill row by row. With 2 rows, 3 columns and 4 titles, the
                // cells used are (row 0: columns 0, 1, 2) and then (row 1: column 0). The break
                // leaves only the column loop, so each later row breaks at once.
                if (legendBox.m_layout == LegendBoxLayout.Horizontal || legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan)
                {
                    // A missing scroll bar counts as an offset of 0.
                    int scrollX = legendBox.m_horizontalScrollBar != null ? (int)legendBox.m_horizontalScrollBar.Value : 0;
                    int scrollY = legendBox.m_verticalScrollBar != null ? (int)legendBox.m_verticalScrollBar.Value : 0;
                    System.Collections.Generic.List<global::tcwui> renderItems = new System.Collections.Generic.List<global::tcwui>();
                    for (int row = 0; row < layout.ixmui; row++)
                    {
                        for (int column = 0; column < layout.ixmuk; column++)
                        {
                            if (titleIndex >= titles.Count)
                                break;
                            // Entries flagged bephb go to qbtth, which reports through advance
                            // whether seriesIndex should move on. titleIndex moves on for every
                            // cell, so the two indexes can drift apart.
                            if (titles[titleIndex].bephb)
                            {
                                qbtth(legendBox, layout.ixmud, layout.ixmue, column, row, layout.ixmul, layout.ixmuj, scrollX, scrollY, layout.ixmuh, layout.ixmuz, legendBox.nvjjx, titles, titleIndex, out advance, renderItems);
                            }
                            else
                            {
                                advance = true;
                                textColor = legendBox.nvjhp;
                                // The default text colour is nvjhp. With series title colours
                                // enabled, the owning series' title colour replaces it when the
                                // owner cast succeeds.
                                if (legendBox.m_bUseSeriesTitlesColors)
                                {
                                    ElvaRo.WinForms.Charting.SeriesRound.SeriesBaseRound ownerSeries = owners[seriesIndex] as ElvaRo.WinForms.Charting.SeriesRound.SeriesBaseRound;
                                    if (ownerSeries != null)
                                        textColor = ownerSeries.m_title.nvjes;
                                }
                                // qbtsu computes the cell's view and panel rectangle values, which
                                // qbubx then uses to add the entry's items.
                                qbtsu(legendBox, layout.ixmud, layout.ixmue, layout.ixmuh, scrollX, scrollY, row, column, layout.ixmuj, layout.ixmul, layout.ixmum, false, false, out int viewX, out int viewY, out int panelInnerRect_Left, out int panelInnerRect_Top, out int panelInnerRect_Width, out int panelInnerRect_Height, out int index, out int adjust, ref position);
                                qbubx(this.m_viewSmith.m_legendBox, owners[seriesIndex], titles[titleIndex].bepgz, textColor, layout.ixmuz, panelInnerRect_Left, panelInnerRect_Top, legendBox.nvjij, panelInnerRect_Width, panelInnerRect_Height, legendBox.nvjhu, legendBox.nvjhv, viewX, viewY, legendBox.m_bShowCheckboxes, ref renderItems);
                            }
                            if (advance)
                                seriesIndex++;
                            titleIndex++;
                        }
                    }
                    // All entries are drawn inside the qbuhp rectangle. If its width or height is
                    // 0 or less, none are drawn. The previous clip is read first and put back
                    // afterwards.
                    RectangleRD clipRect = qbuhp(legendBox, false);
                    if (clipRect.Height > 0 && clipRect.Width > 0)
                    {
                        RectangleRD previousClip = this.m_rd.mcrjw();
                        this.m_rd.mcroc(clipRect);
                        this.m_rd.mcriv(renderItems, false);
                        this.m_rd.mcroc(previousClip);
                    }
                }
                else if (legendBox.m_layout == LegendBoxLayout.Vertical || legendBox.m_layout == LegendBoxLayout.VerticalColumnSpan)
                {
                    int scrollX = legendBox.m_horizontalScrollBar != null ? (int)legendBox.m_horizontalScrollBar.Value : 0;
                    int scrollY = legendBox.m_verticalScrollBar != null ? (int)legendBox.m_verticalScrollBar.Value : 0;
                    System.Collections.Generic.List<global::tcwui> renderItems = new System.Collections.Generic.List<global::tcwui>();
                    for (int column = 0; column < layout.ixmuk; column++)
                    {
                        for (int row = 0; row < layout.ixmui; row++)
                        {
                            if (titleIndex >= titles.Count)
                                break;
                            if (titles[titleIndex].bephb)
                            {
                                qbtth(legendBox, layout.ixmud, layout.ixmue, column, row, layout.ixmul, layout.ixmuj, scrollX, scrollY, layout.ixmuh, layout.ixmuz, legendBox.nvjjx, titles, titleIndex, out advance, renderItems);
                            }
                            else
                            {
                                advance = true;
                                textColor = legendBox.nvjhp;
                                if (legendBox.m_bUseSeriesTitlesColors)
                                {
                                    ElvaRo.WinForms.Charting.SeriesRound.SeriesBaseRound ownerSeries = owners[seriesIndex] as ElvaRo.WinForms.Charting.SeriesRound.SeriesBaseRound;
                                    if (ownerSeries != null)
                                        textColor = ownerSeries.m_title.nvjes;
                                }
                                // qbtsv takes the same arguments as qbtsu in the horizontal branch
                                // and gives the cell position for the column-first order.
                                qbtsv(legendBox, layout.ixmud, layout.ixmue, layout.ixmuh, scrollX, scrollY, row, column, layout.ixmuj, layout.ixmul, layout.ixmum, false, false, out int viewX, out int viewY, out int panelInnerRect_Left, out int panelInnerRect_Top, out int panelInnerRect_Width, out int panelInnerRect_Height, out int index, out int adjust, ref position);
                                qbubx(this.m_viewSmith.m_legendBox, owners[seriesIndex], titles[titleIndex].bepgz, textColor, layout.ixmuz, panelInnerRect_Left, panelInnerRect_Top, legendBox.nvjij, panelInnerRect_Width, panelInnerRect_Height, legendBox.nvjhu, legendBox.nvjhv, viewX, viewY, legendBox.m_bShowCheckboxes, ref renderItems);
                            }
                            if (advance)
                                seriesIndex++;
                            titleIndex++;
                        }
                    }
                    // Uses the same clipping rule as the horizontal branch: the entries are drawn
                    // only inside a rectangle of positive size, and the previous clip is restored.
                    RectangleRD clipRect = qbuhp(legendBox, false);
                    if (clipRect.Height > 0 && clipRect.Width > 0)
                    {
                        RectangleRD previousClip = this.m_rd.mcrjw();
                        this.m_rd.mcroc(clipRect);
                        this.m_rd.mcriv(renderItems, false);
                        this.m_rd.mcroc(previousClip);
                    }
                }
            }
            // Resets the clip to Empty once the legend is finished, including when there are no
            // series or the layout matches neither branch.
            this.m_rd.mcroc(RectangleRD.Empty);
        }
  }
}
#pragma warning restore
