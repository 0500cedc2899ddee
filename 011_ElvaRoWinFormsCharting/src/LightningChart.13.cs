/*
 * Draws the parts of polar and round chart views: sectors with their fills, borders and titles;
 * polar event markers and annotations; the polar legend box; round-view zoom rectangles and graph
 * background; and one round-axis title. Each method reads the view's lists, skips hidden or
 * unassigned items and draws through the shared rendering device m_rd. Text is mostly gathered
 * into tcwui lists first and drawn in one mcriv call. Clip regions opened with mcrim or qbubk are
 * closed by a matching mcrid, and mcroc sets or restores a clip rectangle.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using global::ElvaRo.RenderingDefinitions;
using global::ElvaRo.WinForms.Charting.Annotations;
using global::ElvaRo.WinForms.Charting.Axes;
using global::ElvaRo.WinForms.Charting.Extensions;
using global::ElvaRo.WinForms.Charting.Views.View2D;
using global::ElvaRo.WinForms.Charting.Views.ViewPolar;
using global::ElvaRo.WinForms.Charting.Views.ViewRound;
using global::ElvaRo.WinForms.Charting.Titles;
using global::ElvaRo.WinForms.Charting.EventMarkers;
using global::ElvaRo.WinForms.Charting.SeriesPolar;
namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Chart control.
	/// </summary>
	public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt
	{
    /// <summary>
    /// Draws the visible sectors whose m_bIsBehind equals drawBehind. The outer loop walks the axes
    /// and the inner loop walks every sector, so each sector is drawn in the pass for the axis it
    /// is linked to.
    /// </summary>
    private void qbubp( bool drawBehind )
    {
      // With no view or no axis list there is nothing to match sectors against.
      if( m_viewPolar == null || m_viewPolar.m_listAxesPolar == null )
      {
        return;
      }
      foreach( AxisPolar axis in m_viewPolar.m_listAxesPolar )
      {
        if( m_viewPolar.m_listSectors != null )
        {
            IList<Sector> sectors = m_viewPolar.m_listSectors;
            foreach (Sector sector in sectors ?? Array.Empty<Sector>())
          {
            // Null entries in the sector list are skipped rather than failing the pass.
            if( sector == null )
            {
              continue;
            }
            // Runs for every non-null sector on every axis pass, before the axis link is checked.
            sector.ysrit( m_viewPolar );
            // Resolves the axis link once, from m_iAssignPolarAxisIndex, only when the index is
            // within [0, Count). With two axes, index 2 or -1 leaves nvjgb null, so the sector is
            // never drawn.
            if( sector.nvjgb == null && 0 <= sector.m_iAssignPolarAxisIndex && sector.m_iAssignPolarAxisIndex < m_viewPolar.m_listAxesPolar.Count )
            {
              sector.nvjgb = m_viewPolar.m_listAxesPolar[sector.m_iAssignPolarAxisIndex];
            }
            if( sector.nvjgb != null && sector.nvjgb == axis && sector.m_bVisible && sector.m_bIsBehind == drawBehind )
            {
              bool highlighted = false;
              // The first sector met with a non-zero nvjff is stored in the view's nvjjj.njfqu.
              // The title highlight test further down compares the same field.
              if( sector.nvjff != 0 && m_viewPolar.nvjjj.njfqu == null )
              {
                m_viewPolar.nvjjj.njfqu = sector;
              }
              // Highlighted sectors get the shared fill oapcc. For Blink it is the sector colour
              // mixed with oapbq by 50.0; otherwise it is mixed with white by 50.0.
              if( sector.IsHighlighted() )
              {
                highlighted = true;
                if( sector.m_mouseHighlight == Highlight.Blink )
                {
                  sector.nvjfa = true;
                  oapcc.nvjes = sector.Fill.nvjes.vhurk( oapbq, 50.0 );
                }
                else
                {
                  sector.nvjfa = true;
                  oapcc.nvjes = sector.Fill.nvjes.vhurk( ColorRD.White, 50.0 );
                }
              }
              else
              {
                sector.nvjfa = false;
              }
              // Geometry is rebuilt when a flag asks for it or the sector is highlighted now.
              // nvjqu holds last pass's highlight state (set at the end), so a sector that stops
              // being highlighted is rebuilt once more. For example, it is highlighted in one pass
              // and not in the next: nvjqu is still true, so vwcxi runs, and then nvjqu becomes
              // false.
              if( (sector.nvjqu || sector.nvjfh) | highlighted )
              {
                sector.vwcxi();
              }
              if( sector.nvkge != null )
              {
                // A non-bitmap, solid-gradient fill is drawn straight from the geometry in one
                // colour. Any other fill is painted into the geometry's bounding rectangle inside
                // a clip.
                bool solidFill = sector.m_fill.m_enumStyle != RectFillStyle.Bitmap && sector.m_fill.m_enumGradientFillType == GradientFill.Solid;
                m_rd.mcrjl( true );
                if( solidFill )
                {
                  if( sector.IsHighlighted() )
                  {
                    m_rd.mcrgg( sector.nvkge, oapcc.nvjes.Color );
                  }
                  else
                  {
                    m_rd.mcrgg( sector.nvkge, sector.m_fill.nvjes.Color );
                  }
                  m_rd.mcrje( sector.nvkge );
                }
                else
                {
                  // Clips to the sector shape, so the rectangular fill drawn by qbuei only shows
                  // inside it. mcrid below ends this clip.
                  m_rd.mcrgk( oapeu, 0 );
                  m_rd.mcrim( sector.nvkge );
                  // The (int) casts truncate toward zero, so 10.7 becomes 10 and -0.5 becomes 0.
                  RectangleRD fillBounds = new RectangleRD( ( float )( int )sector.nvkfx.X, ( float )( int )sector.nvkfx.Y, ( float )( int )sector.nvkfx.Width, ( float )( int )sector.nvkfx.Height );
                  qbuei( sector.nvkfx, sector.m_fill, false, fillBounds );
                  if( sector.IsHighlighted() )
                  {
                    // The highlight fill is painted over the normal fill, inside the same clip.
                    qbuei( sector.nvkfx, oapcc, false, fillBounds );
                  }
                  m_rd.mcrid();
                }
              }
              if( sector.nvkgf != null )
              {
                // The flag passed to mcrjl comes from the border's anti-aliasing setting, and it
                // is set back to false after the border is drawn.
                m_rd.mcrjl( sector.m_lineStyleBorder.m_enumAntiAliasing == LineAntialias.Normal );
                bool clip = sector.ClipInsideGraph;
                // With ClipInsideGraph the border is clipped to the geometry that ViewPolar.eaclt
                // builds for this axis, after eaclq has run on the view.
                if( clip )
                {
                  m_viewPolar.eaclq();
                  tcwpc clipGeometry = ViewPolar.eaclt( axis, true, false );
                  m_rd.mcrgk( oapeu, 0 );
                  m_rd.mcrim( clipGeometry );
                }
                m_rd.mcrje( sector.nvkgf );
                if( clip )
                {
                  m_rd.mcrid();
                }
                m_rd.mcrjl( false );
              }
              PolarSectorTitle title = sector.m_title;
              double axisOffset;
              double axisScale;
              // Gets the axis offset and scale, then the screen points for the sector's minimum
              // and maximum amplitude at angle 0. The title tests below use these points.
              axis.bdgid( out axisOffset, out axisScale );
              float minX;
              float minY;
              axis.bdgie( 0.0, sector.m_dMinAmplitude, axisOffset, axisScale, out minX, out minY, false );
              float maxX;
              float maxY;
              axis.bdgie( 0.0, sector.m_dMaxAmplitude, axisOffset, axisScale, out maxX, out maxY, false );
              if (title.m_bVisible)
              {
                // The title is drawn only when all six tests pass. With ClipInsideGraph, this one
                // checks the minimum-amplitude point (non-reversed axis) and the next one checks
                // the maximum-amplitude point (reversed axis). Each hides the title when
                // eaclj(...).twjom().dwlmq() exceeds 1.0, which is the same test qbubr uses for
                // markers.
                if( !sector.ClipInsideGraph || axis.m_bAmplitudeReversed || !( axis.m_ViewBase.eaclj( new PointFloat( minX, minY ), false ).twjom().dwlmq() > 1.0 ) )
                {
                  if( !sector.ClipInsideGraph || !axis.m_bAmplitudeReversed || !( axis.m_ViewBase.eaclj( new PointFloat( maxX, maxY ), false ).twjom().dwlmq() > 1.0 ) )
                  {
                    // With InnerCircle clipping, the title is hidden when the sector lies wholly
                    // below the axis minimum (normal axis) or wholly above the axis maximum
                    // (reversed axis).
                    if( sector.CenterClipping != CenterClipping.InnerCircle || axis.m_bAmplitudeReversed || !( sector.m_dMaxAmplitude < axis.m_dMinAmplitude ) )
                    {
                      if( sector.CenterClipping != CenterClipping.InnerCircle || !axis.m_bAmplitudeReversed || !( sector.m_dMinAmplitude > axis.m_dMaxAmplitude ) )
                      {
                        // With Center clipping on a normal axis, the limit is m_dMaxAmplitude -
                        // nvksv / 2 / axisScale. For nvksv 100, axisScale 2 and axis maximum 80,
                        // the limit is 55, so a sector with maximum amplitude 50 gets no title. A
                        // reversed axis uses m_dMinAmplitude + nvksv / 2 / axisScale.
                        if( sector.CenterClipping != CenterClipping.Center || axis.m_bAmplitudeReversed || !( sector.m_dMaxAmplitude < axis.nvksv / 2.0 / -axisScale + axis.m_dMaxAmplitude ) )
                        {
                          if( sector.CenterClipping != CenterClipping.Center || !axis.m_bAmplitudeReversed || !( sector.m_dMinAmplitude > axis.nvksv / 2.0 / axisScale + axis.m_dMinAmplitude ) )
                          {
                            // Titles go into the view's shared list nvjni, not a local one, and
                            // that list is passed to mcriv below.
                            List<tcwui> titleTexts = m_viewPolar.nvjni;
                            tcwut font = title.nvjet;
                            // The text size is measured with oapfv only while the cached nvjtv is
                            // still Empty.
                            if( title.nvjtv == RectangleRD.Empty )
                            {
                              title.nvjtv = oapfv( title.m_strTitleText, font );
                            }
                            // When nvjfy is set, axis.petsk supplies the title position; otherwise
                            // the sector's stored nvkfy is used.
                            if( title.nvjfy )
                            {
                              sector.nvkfy = axis.petsk( title );
                            }
                            tcwui titleText = new tcwui( sector, title, title.m_strTitleText, sector.nvkfy, font, title.nvjes, tcwsy.ucyji, tcwsy.ucyji, title.m_dAngle, ref title.nvjtv );
                            // A custom highlight is applied only when this title is the view's
                            // nvjjj.njfqu and its highlight mode is non-zero.
                            if( m_viewPolar.nvjjj.njfqu == title && ( int )title.m_mouseHighlight != 0 )
                            {
                              titleText.fppvs = qbuen( title );
                            }
                            // Shadow texts come before the main text in the list.
                            titleTexts.AddRange( title.m_shadow.ufraw( titleText ) );
                            titleTexts.Add( titleText );
                            PointFloat titleCenter = qbtxw( titleText, oapfv );
                            // The title rectangle is centred on the computed text centre. With
                            // centre (100, 50) and size 40 x 20 it is (80, 40, 40, 20). nvjub
                            // keeps a copy truncated to whole pixels.
                            RectangleRD titleRect = new RectangleRD( titleCenter.X - title.nvjtv.Width / 2f, titleCenter.Y - title.nvjtv.Height / 2f, title.nvjtv.Width, title.nvjtv.Height );
                            title.nvjub = new RectangleRD( ( float )( int )titleRect.Left, ( float )( int )titleRect.Top, ( float )( int )titleRect.Width, ( float )( int )titleRect.Height );
                            // Background and border are drawn rotated by the title angle about
                            // their centre (0.5, 0.5), before the text is drawn on top.
                            qbuej( titleRect, new PointFloat( 0.5f, 0.5f ), title.m_fill, false, RectangleRD.Empty, title.m_dAngle, title.m_border.m_style, ( float )title.m_border.m_dWidth, title.m_border.nvjel, title.m_border.nvjem, false );
                            m_rd.mcriv( titleTexts, false );
                          }
                        }
                      }
                    }
                  }
                }
              }
              // Stores this pass's highlight state, which the rebuild test above reads next time.
              sector.nvjqu = highlighted;
            }
          }
        }
      }
    }

    /// <summary>
    /// Draws polar event markers axis by axis, in axis order. Markers linked to an axis that is not
    /// in the list are never drawn. All their texts are gathered, drawn in one call and then
    /// disposed.
    /// </summary>
    private void qbubq()
    {
      if( m_viewPolar.m_listAxesPolar == null )
      {
        return;
      }
      List<tcwui> texts = new List<tcwui>();
      for( int axisIndex = 0; axisIndex < m_viewPolar.m_listAxesPolar.Count; axisIndex++ )
      {
        AxisPolar axis = m_viewPolar.m_listAxesPolar[axisIndex];
        foreach( PolarEventMarker marker in m_viewPolar.m_listEventMarkers )
        {
          if( marker != null )
          {
            marker.ysrit( m_viewPolar );
          }
          // Only visible markers whose resolved axis is the current one are drawn, so each marker
          // appears once at most.
          if( marker.nvjgb == axis && marker.m_bVisible )
          {
            List<tcwui> markerTexts = new List<tcwui>();
            qbubr( marker, markerTexts );
            texts.AddRange( markerTexts );
          }
        }
      }
      // The draw call is skipped when no marker produced text, but the disposal loop still runs.
      if( texts.Count > 0 )
      {
        m_rd.mcriv( texts, false );
      }
      // The texts are disposed once drawn, so they are not kept from one draw to the next.
      foreach( tcwui text in texts )
      {
        text.Dispose();
      }
    }

    /// <summary>
    /// Places one marker from its angle and amplitude. If it is not clipped, it draws the marker
    /// shape through qbuhi and stores the truncated nvkmw coordinates in nvkmy and nvkmz. A marker
    /// without an axis is skipped.
    /// </summary>
    private void qbubr( PolarEventMarker marker, List<tcwui> texts )
    {
      AxisPolar axis = marker.nvjgb;
      if( axis != null )
      {
        PointFloat position;
        double axisOffset;
        double axisScale;
        axis.bdgid( out axisOffset, out axisScale );
        float x;
        float y;
        // elmmk is converted from radians to degrees with RadToDeg before it is passed to bdgie.
        axis.bdgie( Extensions.Extensions.RadToDeg( marker.elmmk ), marker.m_dAmplitude, axisOffset, axisScale, out x, out y, false );
        position.X = x;
        position.Y = y;
        // The marker's pixel offset is added after the polar-to-screen mapping, so the clip test
        // below checks the offset position.
        PointFloat markerPos = position + tcwxo.hqdpz( marker.m_offset );
        bool clipped;
        // The clip tests are tried in order, and the first match hides the marker: outside the
        // graph (when ClipInsideGraph is set), then InnerCircle against the axis minimum or
        // maximum, then Center against the same limits sector titles use.
        if( marker.ClipInsideGraph && axis.m_ViewBase.eaclj( markerPos, false ).twjom().dwlmq() > 1.0 )
        {
          clipped = true;
        }
        else if( marker.m_CenterClipping == CenterClipping.InnerCircle && !axis.m_bAmplitudeReversed && marker.m_dAmplitude < axis.m_dMinAmplitude )
        {
          clipped = true;
        }
        else if( marker.m_CenterClipping == CenterClipping.InnerCircle && axis.m_bAmplitudeReversed && marker.m_dAmplitude > axis.m_dMaxAmplitude )
        {
          clipped = true;
        }
        else if( marker.m_CenterClipping == CenterClipping.Center && !axis.m_bAmplitudeReversed && marker.m_dAmplitude < axis.nvksv / 2.0 / -axisScale + axis.m_dMaxAmplitude )
        {
          clipped = true;
        }
        else if( marker.m_CenterClipping == CenterClipping.Center && axis.m_bAmplitudeReversed )
        {
          // Center clipping on a reversed axis hides markers above m_dMinAmplitude + nvksv / 2 /
          // axisScale. With minimum 10, nvksv 100 and scale 2, markers above 35 are hidden.
          clipped = marker.m_dAmplitude > axis.nvksv / 2.0 / axisScale + axis.m_dMinAmplitude;
        }
        else
        {
          clipped = false;
        }
        if( !clipped )
        {
          qbuhi<PointShapeStyle>( markerPos.X, markerPos.Y, marker, 0, ref texts, false, true, null );
          marker.nvkmy = ( int )marker.nvkmw.X;
          marker.nvkmz = ( int )marker.nvkmw.Y;
        }
      }
    }

    /// <summary>
    /// Draws every visible polar annotation that has an axis link. qbubz appends their texts, which
    /// are drawn in one call at the end.
    /// </summary>
    private void qbubs()
    {
      if( m_viewPolar.m_listAnnotations == null )
      {
        return;
      }
      List<tcwui> texts = new List<tcwui>();
      foreach( AnnotationBase annotation in m_viewPolar.m_listAnnotations )
      {
        if( annotation != null )
        {
          annotation.ysrit( m_viewPolar );
        }
        if( annotation.m_bVisible && annotation.nvjgb != null )
        {
          qbubz( annotation, ref texts );
        }
      }
      // Runs even when no annotation added text.
      m_rd.mcriv( texts, false );
    }

    /// <summary>
    /// Lays out and draws the polar legend box. It builds a parallel list of rows (items) and of
    /// the objects they stand for (itemObjects), then places each row in a grid of layout.ixmui
    /// rows by layout.ixmuk columns and draws the texts clipped to the box.
    /// </summary>
    private void qbubt( tcwzx layout )
    {
      if( m_rd == null || m_viewPolar.m_legendBox == null || !m_viewPolar.m_legendBox.m_bVisible )
      {
        return;
      }
      m_rd.mcrjl( false );
      LegendBoxPolar legendBox = m_viewPolar.m_legendBox as LegendBoxPolar;
      // The checkbox size is the base size scaled by oapfa and truncated: base 12 with oapfa 1.5
      // gives 18.
      legendBox.nvjij = ( int )( legendBox.m_iLegendBoxCheckBoxSizeBase * oapfa );
      if( legendBox != null )
      {
        legendBox.ysrit( m_viewPolar );
      }
      // A margin of 5 pixels is passed to every placement call below.
      int margin = 5;
      List<SeriesBasePolar> seriesList = m_viewPolar.emhql();
      // qbttu runs before the item check, so it runs even when there are no series or sectors.
      qbttu( legendBox, layout.ixmud, layout.ixmue, layout.ixmuf, layout.ixmug, margin, false );
        if (seriesList.Count > 0 || m_viewPolar.m_listSectors is { Count: > 0 })
      {
        List<tcwzf> items = new List<tcwzf>();
        List<object> itemObjects = new List<object>();
        // SeriesType mode lists area series, then line series, then sectors. Each group can be
        // preceded by a header row, controlled by ixmwe, ixmvz and ixmwf. Header rows (third
        // argument true) add nothing to itemObjects.
        if( legendBox.m_enumCategorization == PolarLegendBoxCategorization.SeriesType )
        {
          if( layout.ixmwe )
          {
            items.Add( new tcwzf( legendBox.nvjnm, RectangleRD.Empty, true ) );
          }
          foreach( AreaSeriesPolar areaSeries in m_viewPolar.m_listAreaSeriesPolar )
          {
            if( areaSeries.m_bShowInLegendBox )
            {
              items.Add( new tcwzf( areaSeries.m_title.m_strTitleText, RectangleRD.Empty, false ) );
              itemObjects.Add( areaSeries );
            }
          }
          if( layout.ixmvz )
          {
            items.Add( new tcwzf( legendBox.nvjnn, RectangleRD.Empty, true ) );
          }
          foreach( PointLineSeriesPolar lineSeries in m_viewPolar.m_listPolarLineSeries )
          {
            if( lineSeries.m_bShowInLegendBox )
            {
              items.Add( new tcwzf( lineSeries.m_title.m_strTitleText, RectangleRD.Empty, false ) );
              itemObjects.Add( lineSeries );
            }
          }
          if( layout.ixmwf )
          {
            items.Add( new tcwzf( legendBox.nvjno, RectangleRD.Empty, true ) );
          }
          if( m_viewPolar.m_listSectors != null )
          {
              IList<Sector> sectors = m_viewPolar.m_listSectors;
              foreach (Sector sector in sectors ?? Array.Empty<Sector>())
            {
              if( sector.m_bShowInLegendBox )
              {
                items.Add( new tcwzf( sector.m_title.m_strTitleText, RectangleRD.Empty, false ) );
                itemObjects.Add( sector );
              }
            }
          }
        }
        else if( legendBox.m_enumCategorization == PolarLegendBoxCategorization.Axes )
        {
          // Axes mode adds a header row with each axis title, then that axis's series from emhqm.
          // Sectors are listed here by axis link alone, without the m_bShowInLegendBox test the
          // other modes use.
          foreach( AxisPolar axis in m_viewPolar.m_listAxesPolar )
          {
            items.Add( new tcwzf( axis.m_title.m_strTitleText, RectangleRD.Empty, true ) );
            foreach( SeriesBasePolar series in m_viewPolar.emhqm( axis ) )
            {
              if( series.m_bShowInLegendBox )
              {
                items.Add( new tcwzf( series.m_title.m_strTitleText, RectangleRD.Empty, false ) );
                itemObjects.Add( series );
              }
            }
            if( m_viewPolar.m_listSectors != null )
            {
                IList<Sector> sectors = m_viewPolar.m_listSectors;
                foreach (Sector sector in sectors ?? Array.Empty<Sector>())
              {
                if( sector.nvjgb == axis )
                {
                  items.Add( new tcwzf( sector.m_title.m_strTitleText, RectangleRD.Empty, false ) );
                  itemObjects.Add( sector );
                }
              }
            }
          }
        }
          else
          {
              // Any other categorization gives a flat list: all series from emhql, then sectors,
              // with no header rows.
              foreach( SeriesBasePolar series in seriesList )
          {
            if( series.m_bShowInLegendBox )
            {
              items.Add( new tcwzf( series.m_title.m_strTitleText, RectangleRD.Empty, false ) );
              itemObjects.Add( series );
            }
          }
            if (m_viewPolar.m_listSectors != null)
          {
              IList<Sector> sectors = m_viewPolar.m_listSectors;
              foreach (Sector sector in sectors ?? Array.Empty<Sector>())
            {
              if( sector.m_bShowInLegendBox )
              {
                items.Add( new tcwzf( sector.m_title.m_strTitleText, RectangleRD.Empty, false ) );
                itemObjects.Add( sector );
              }
            }
          }
        }
        // objectIndex follows itemObjects and itemIndex follows items. The two differ because
        // header rows have no object. For items [header, A, B] and objects [A, B], when qbtth
        // leaves advanceItem false the header does not move objectIndex, so row 1 reads
        // objects[0], which is A.
        int objectIndex = 0;
        int itemIndex = 0;
        // Layout value 0 or HorizontalRowSpan fills the grid row by row. The vertical branch below
        // fills it column by column.
        if( ( int )legendBox.m_layout == 0 || legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan )
        {
          // The grid is shifted by the scroll bar values, or by 0 when a scroll bar does not
          // exist.
          int scrollX = legendBox.m_horizontalScrollBar != null ? ( int )legendBox.m_horizontalScrollBar.Value : 0;
          int scrollY = legendBox.m_verticalScrollBar != null ? ( int )legendBox.m_verticalScrollBar.Value : 0;
          List<tcwui> texts = new List<tcwui>();
          for( int row = 0; row < layout.ixmui; row++ )
          {
            for( int column = 0; column < layout.ixmuk; column++ )
            {
              // The break ends only the column loop. Later rows then break at once, so running out
              // of items stops placement.
              if( itemIndex >= items.Count )
              {
                break;
              }
              bool advanceItem;
              if( items[ itemIndex ].bephb )
              {
                qbtth( legendBox, layout.ixmud, layout.ixmue, column, row, layout.ixmul, layout.ixmuj, scrollX, scrollY, margin, layout.ixmuy, legendBox.nvjjx, items, itemIndex, out advanceItem, texts );
              }
              else
              {
                advanceItem = true;
                ColorRD titleColor = legendBox.nvjhp;
                object item = itemObjects[ objectIndex ];
                PointLineSeriesPolar lineSeries = item as PointLineSeriesPolar;
                // With m_bUseSeriesTitlesColors set, series and sectors use their own title
                // colour; other objects keep the legend's nvjhp.
                if( legendBox.m_bUseSeriesTitlesColors )
                {
                  SeriesBasePolar series = item as SeriesBasePolar;
                  if( series != null )
                  {
                    titleColor = series.m_title.nvjes;
                  }
                  else
                  {
                    Sector sector = item as Sector;
                    if( sector != null )
                    {
                      titleColor = sector.m_title.nvjes;
                    }
                  }
                }
                int checkX;
                int checkY;
                int markerX;
                int markerY;
                int textX;
                int textY;
                int paletteX;
                int paletteY;
                // A line series is shown with a palette only when its colour style is non-zero and
                // its palette has at least one entry. All other items go through qbubx.
                bool usePalette = lineSeries != null && ( int )lineSeries.m_ColorStyle != 0 && lineSeries.m_palette != null && 0 < lineSeries.m_palette.nvjhl.Count;
                qbtsu( legendBox, layout.ixmud, layout.ixmue, margin, scrollX, scrollY, row, column, layout.ixmuj, layout.ixmul, layout.ixmum, layout.ixmwh, false, out checkX, out checkY, out markerX, out markerY, out textX, out textY, out paletteX, out paletteY, ref layout.ixmvc );
                if( usePalette )
                {
                  qbtsx( paletteX, paletteY, markerX, markerY, lineSeries, layout.ixmuz, lineSeries.m_bVisible, lineSeries.m_bShowInLegendBox, 0.0, ColorRD.Transparent, SurfaceFillStyle.PalettedByValue, lineSeries.m_title, lineSeries.m_palette, lineSeries.m_strUnitsText, 4, layout.ixmun, ref layout.ixmvc, ref layout.ixmvd, ref layout.ixmve, items, texts, legendBox );
                }
                else
                {
                  qbubx( m_viewPolar.m_legendBox, itemObjects[ objectIndex ], items[ itemIndex ].bepgz, titleColor, layout.ixmuz, markerX, markerY, legendBox.nvjij, textX, textY, legendBox.nvjhu, legendBox.nvjhv, checkX, checkY, legendBox.m_bShowCheckboxes, ref texts );
                }
              }
              if( advanceItem )
              {
                objectIndex++;
              }
              itemIndex++;
            }
          }
          // Texts are drawn only when the clip rectangle from qbuhp has a positive width and
          // height. The previous clip is restored afterwards.
          RectangleRD clipRect = qbuhp( legendBox, false );
          if( clipRect.Height > 0.0 && clipRect.Width > 0.0 )
          {
            RectangleRD previousClip = m_rd.mcrjw();
            m_rd.mcroc( clipRect );
            m_rd.mcriv( texts, false );
            m_rd.mcroc( previousClip );
          }
        }
        else if( legendBox.m_layout == LegendBoxLayout.Vertical || legendBox.m_layout == LegendBoxLayout.VerticalColumnSpan )
        {
          int scrollX = legendBox.m_horizontalScrollBar != null ? ( int )legendBox.m_horizontalScrollBar.Value : 0;
          int scrollY = legendBox.m_verticalScrollBar != null ? ( int )legendBox.m_verticalScrollBar.Value : 0;
          List<tcwui> texts = new List<tcwui>();
          // The same per-item steps as the horizontal branch, but columns are the outer loop and
          // qbtsv and qbtsw do the placement.
          for( int column = 0; column < layout.ixmuk; column++ )
          {
            for( int row = 0; row < layout.ixmui; row++ )
            {
              if( itemIndex >= items.Count )
              {
                break;
              }
              bool advanceItem = false;
              if( items[ itemIndex ].bephb )
              {
                qbtth( legendBox, layout.ixmud, layout.ixmue, column, row, layout.ixmul, layout.ixmuj, scrollX, scrollY, margin, layout.ixmuy, legendBox.nvjjx, items, itemIndex, out advanceItem, texts );
              }
              else
              {
                advanceItem = true;
                ColorRD titleColor = legendBox.nvjhp;
                object item = itemObjects[ objectIndex ];
                PointLineSeriesPolar lineSeries = item as PointLineSeriesPolar;
                if( legendBox.m_bUseSeriesTitlesColors )
                {
                  SeriesBasePolar series = item as SeriesBasePolar;
                  if( series != null )
                  {
                    titleColor = series.m_title.nvjes;
                  }
                  else
                  {
                    Sector sector = item as Sector;
                    if( sector != null )
                    {
                      titleColor = sector.m_title.nvjes;
                    }
                  }
                }
                int checkX;
                int checkY;
                int markerX;
                int markerY;
                int textX;
                int textY;
                int paletteX;
                int paletteY;
                bool usePalette = lineSeries != null && ( int )lineSeries.m_ColorStyle != 0 && lineSeries.m_palette != null && 0 < lineSeries.m_palette.nvjhl.Count;
                qbtsv( legendBox, layout.ixmud, layout.ixmue, margin, scrollX, scrollY, row, column, layout.ixmuj, layout.ixmul, layout.ixmum, layout.ixmwh, layout.ixmwg, out checkX, out checkY, out markerX, out markerY, out textX, out textY, out paletteX, out paletteY, ref layout.ixmvc );
                if( usePalette )
                {
                  qbtsw( paletteX, paletteY, lineSeries, layout.ixmuz, layout.ixmuo, false, markerX, markerY, lineSeries.m_bVisible, lineSeries.m_bShowInLegendBox, 0.0, ColorRD.Transparent, SurfaceFillStyle.PalettedByValue, lineSeries.m_title, lineSeries.m_palette, lineSeries.m_strUnitsText, 4, layout.ixmun, ref layout.ixmvc, ref layout.ixmvd, ref layout.ixmve, items, texts, legendBox );
                }
                else
                {
                  qbubx( m_viewPolar.m_legendBox, itemObjects[ objectIndex ], items[ itemIndex ].bepgz, titleColor, layout.ixmuz, markerX, markerY, legendBox.nvjij, textX, textY, legendBox.nvjhu, legendBox.nvjhv, checkX, checkY, legendBox.m_bShowCheckboxes, ref texts );
                }
              }
              if( advanceItem )
              {
                objectIndex++;
              }
              itemIndex++;
            }
          }
          RectangleRD clipRect = qbuhp( legendBox, false );
          if( clipRect.Height > 0.0 && clipRect.Width > 0.0 )
          {
            RectangleRD previousClip = m_rd.mcrjw();
            m_rd.mcroc( clipRect );
            m_rd.mcriv( texts, false );
            m_rd.mcroc( previousClip );
          }
        }
      }
      // Clears the clip rectangle on every path that gets past the early return, whether or not
      // any items were drawn.
      m_rd.mcroc( RectangleRD.Empty );
    }

    /// <summary>
    /// Draws the zoom rectangles of a round view, only while ujtvj equals rqlxg.alfdn. The zoom
    /// rectangle is filled only when its fill style is non-zero, and its outline nvjiz is drawn in
    /// any case. The zoom-out rectangle needs a non-zero right-to-left zoom action and a non-empty
    /// rectangle, and it draws both nvjiz and nvjja.
    /// </summary>
    private void qbubu( ViewRoundBase view )
    {
      if( view.ujtvj == rqlxg.alfdn )
      {
        ZoomPanOptionsRound zoomOptions = view.urszv();
        if( view.nvjix != RectangleRD.Empty )
        {
          if( ( int )zoomOptions.m_zoomRectFill.m_enumStyle != 0 )
          {
            qbuei( view.nvjix, zoomOptions.m_zoomRectFill, false, RectangleRD.Empty );
          }
          m_rd.mcrje( view.nvjiz );
        }
        if( ( int )zoomOptions.m_rightToLeftZoomAction != 0 && view.nvjiy != RectangleRD.Empty )
        {
          if( ( int )zoomOptions.m_zoomOutRectFill.m_enumStyle != 0 )
          {
            qbuei( view.nvjiy, zoomOptions.m_zoomOutRectFill, false, RectangleRD.Empty );
          }
          m_rd.mcrje( view.nvjiz );
          m_rd.mcrje( view.nvjja );
        }
      }
    }

    /// <summary>
    /// Fills the round graph area: a square around the circle, clipped to the circle when needed.
    /// It does nothing when there is no fill or the fill style is 0.
    /// </summary>
    private void qbubv( ViewRoundBase view )
    {
      if( view.m_fillGraph == null || ( int )view.m_fillGraph.m_enumStyle == 0 )
      {
        return;
      }
      PointFloat center = view.lxhqp;
      float diameter = view.lxhqq;
      // kjlby is given the four corners of the control area (0,0)-(oapci,oapch), the circle centre
      // and the radius. When it returns false, a full-circle clip from 0 to 2π is opened with
      // qbubk and closed again with mcrid.
      bool partlyOutside = !MathRoutines.kjlby( new PointFloat[]
      {
        new PointFloat( 0f, 0f ),
        new PointFloat( ( float )oapci, 0f ),
        new PointFloat( ( float )oapci, ( float )oapch ),
        new PointFloat( 0f, ( float )oapch )
      }, center, diameter / 2f );
      if( partlyOutside )
      {
        qbubk( new PointFloat( center.X, center.Y ), diameter / 2f, 0.0, 6.283185307179586 );
      }
      // The fill square bounds the circle: centre (200, 150) with diameter 100 gives (150, 100,
      // 100, 100).
      RectangleRD fillRect = new RectangleRD( center.X - diameter / 2f, center.Y - diameter / 2f, diameter, diameter );
      qbuei( fillRect, view.m_fillGraph, false, view.nvjjd );
      if( partlyOutside )
      {
        m_rd.mcrid();
      }
    }

    /// <summary>
    /// Builds the text for a round-axis title at an angle around origin. It adds the text, after
    /// its shadows, to texts and returns it.
    /// </summary>
    private tcwui qbubw( ViewRoundBase view, AxisRoundBase axis, RoundAxisTitle title, PointFloat origin, double diameter, double angleRadians, double radiusPercentage, ref List<tcwui> texts )
    {
        tcwsy verticalAlignment = tcwsy.ucyji;
        tcwsy horizontalAlignment = tcwsy.ucyji;
      float x = origin.X;
      float y = origin.Y;
      int verticalOffset = 0;
      int radialOffset = 0;
      // Top moves the title up by m_iDistanceFromAxis and Bottom moves it down. Any other
      // alignment leaves y unchanged.
      switch( title.m_enumVertAlign )
      {
      case AlignmentVertical.Top:
        y -= ( float )( verticalOffset + title.m_iDistanceFromAxis );
        break;
      case AlignmentVertical.Bottom:
        y += ( float )( verticalOffset + title.m_iDistanceFromAxis );
        break;
      }
      // radiusPercentage is a percentage of the radius (diameter / 2), so diameter 400 at 25 gives
      // an inner radius of 50 and an available radius of 150.
      int innerRadius = ( int )( radiusPercentage * diameter / 200.0 );
      int availableRadius = ( int )( diameter / 2.0 - ( double )innerRadius );
      // Integer maths: 20 percent of 150 is 30, plus 5 pixels gives 35, so x moves out by 50 + 35
      // = 85 before rotation.
      radialOffset = title.m_iRadialOffsetPercentage * availableRadius / 100 + title.m_iRadialOffsetPixels;
      x += ( float )( innerRadius + radialOffset );
      double angle = angleRadians;
      PointFloat position = new PointFloat( x, y );
      // The point is first laid out along the horizontal from origin and then rotated about origin
      // by the title angle.
      AxisRoundBase.petrn( origin, ref position, angle );
      angle = MathRoutines.RadiansAsDegrees( angle );
      // On a reversed axis the title's own angle is subtracted instead of added.
      if( axis.m_bReversed )
      {
        angle -= title.m_dAngle;
      }
      else
      {
        angle += title.m_dAngle;
      }
      // Adding 1800 before the modulo keeps results in [0, 360) for angles down to -1800: -30
      // becomes 1770 % 360 = 330.
      angle = ( angle + 1800.0 ) % 360.0;
      // Angles strictly between 90 and 270 are turned by 180 so the text is not upside down: 120
      // becomes 300.
      if( angle > 90.0 && angle < 270.0 )
      {
        angle = ( angle + 180.0 ) % 360.0;
      }
      x = ( float )( int )position.X;
      y = ( float )( int )position.Y;
      PointFloat titlePosition = new PointFloat( x, y );
      // As with sector titles, nvjfy lets axis.petsk replace the computed position.
      if( title.nvjfy )
      {
        titlePosition = axis.petsk( title );
      }
      tcwui text = new tcwui( title, title, title.m_strTitleText, titlePosition, title.nvjet, title.nvjes, horizontalAlignment, verticalAlignment, angle, ref title.nvjtv );
      if( view.nvjjj.njfqu == title && ( int )title.m_mouseHighlight != 0 )
      {
        text.fppvs = qbuen( title );
      }
      texts.AddRange( title.m_shadow.ufraw( text ) );
      texts.Add( text );
      return text;
    }
  }
}
