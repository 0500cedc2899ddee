/*
 * Renders the polar view's axes, series and sectors through the rendering device m_rd, building on
 * state kept in m_viewPolar and in each axis, series and sector. DrawPolarAxes draws axis titles,
 * units, ticks, axis lines and scale nibs. DrawPolarSeries walks axes in list order and, for each,
 * draws only the series bound to that axis. DrawPolarSectors does the same for sectors, filtered
 * by its behind flag. Highlighted items get colors temporarily changed before their draw data is
 * rebuilt, and are left marked dirty so the next frame rebuilds them with normal colors. Stencil
 * clipping and palette shader effects are enabled and torn down around each item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.Titles;
using ElvaRo.WPF.BindableCharting.Views;
using ElvaRo.WPF.BindableCharting.Views.ViewPolar;
using WpfContentControl = System.Windows.Controls.ContentControl;
using ElvaRo.WPF.BindableCharting.Extensions;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingDefinitions.InternalExtensions;
using ElvaRo.Common.InternalExtensions;
using static ElvaRo.WPF.BindableCharting.UserInteractiveObject; // nested InteractionState

namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : WpfContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Draws every visible polar axis: its round title and units text with rotated backgrounds,
        /// then ticks, the axis line and scale nibs with mouse-dependent highlight colors, and
        /// finally the axis label batch and the title batch so the text lands on top of the shapes.
        /// </summary>
        private void DrawPolarAxes()
        {
            //Nothing in list...
            if ( m_viewPolar.m_listAxesPolar == null || m_viewPolar.m_listAxesPolar.Count < 1 ) return;

            // All title geometry is computed relative to the view's drawing center, converted once
            // into chart coordinates before the loop.
            ViewPolar viewItem = this.m_viewPolar;
            PointFloat drawCenter = viewItem.DrawingCenter.ToChartType();

            // The view's round-axis title list is rebuilt from scratch on every call, so stale
            // entries from a previous frame never survive.
            viewItem.m_listRoundAxisTitles.Clear();
            int index = 0;
            foreach ( AxisPolar axisItem in viewItem.m_listAxesPolar )
            {
                index++;

                // Invisible axes are skipped entirely: no title, no rebuild of draw data, and
                // nothing is drawn for them.
                if ( axisItem.m_bVisible == false )
                    continue;

                //Set pointer(s) so we can find the corners;
                if ( axisItem != null )
                	axisItem.SetSubNodeOwners( viewItem );

                // Each axis gets its own text batch, filled by the title and units steps below and
                // drawn at the end of this iteration.
                List<BatchTextDrawItem> roundAxisTitleTextDrawList = new List<BatchTextDrawItem>();

                //Get values for title angle calculation
                double dRadsAmplitude = axisItem.m_dAmplitudeAxisRenderedAngleRad;
                // The title is placed along the amplitude axis angle and the units along the
                // angular axis angle; both are in radians here and converted to degrees when used
                // as a rotation.
                double dRadsAngular = axisItem.m_dAngularAxisRenderedAngleRad;

                //Add chart round axis titles to text batch
                if ( axisItem.m_title != null && axisItem.m_title.m_bVisible )
                {
                    //Needs to be measured?
                    if ( axisItem.m_title.m_rectTextMeasured == RectangleRD.Empty )
                        axisItem.m_title.m_rectTextMeasured = m_measureString( axisItem.m_title.m_strTitleText, axisItem.m_title.m_font );

                    // Adds the title text (and any shadow entries the helper creates) into the
                    // per-axis batch, placed from the grid's maximum diameter and inner circle
                    // percentage, and returns the main text item used for positioning the
                    // background.
                    BatchTextDrawItem ti = AddRoundAxisTitleTextToTextBatch( viewItem, axisItem, axisItem.m_title, drawCenter,
                                                                            axisItem.m_dGridDiameterMax, dRadsAmplitude,
                                                                            axisItem.m_innerCircleRadiusPercentage, ref roundAxisTitleTextDrawList );

                    // Copies the whole per-axis batch so far into the view-level list.
                    viewItem.m_listRoundAxisTitles.AddRange( roundAxisTitleTextDrawList );

                    // The background rectangle is centered on the text item's computed center
                    // point.
                    PointFloat tcen = CalcCenterPointOfBatchTextDrawItem( ti, m_measureString ).ToChartType();
                    // A rectangle of the measured text size centered on tcen; for example a 60x14
                    // text centered at (200, 120) gives left 170, top 113.
                    RectangleRD rr = new RectangleRD( tcen.X - axisItem.m_title.m_rectTextMeasured.Width / 2f, tcen.Y - axisItem.m_title.m_rectTextMeasured.Height / 2f,
                                                    axisItem.m_title.m_rectTextMeasured.Width, axisItem.m_title.m_rectTextMeasured.Height );

                    // The stored draw rectangle truncates each component with an int cast (toward
                    // zero, so 170.8 becomes 170 and -3.6 becomes -3), while the rotated
                    // background below still uses the unrounded rr.
                    axisItem.m_title.m_rectDraw = new RectangleRD( (float)(int)rr.Left, (float)(int)rr.Top, (float)(int)rr.Width, (float)(int)rr.Height );
                    // Pushes the new draw rectangle into the WPF-side representation of the title.
                    axisItem.m_title.UpdateDrawRectWPF();

                    double angle = axisItem.m_title.m_dAngle;
                    // On a reversed axis the title's own rotation is mirrored by negating it; for
                    // example 30 becomes -30.
                    if ( axisItem.m_bReversed )
                        angle = -axisItem.m_title.m_dAngle;

                    // Background and border are drawn rotated about their center (0.5, 0.5) by the
                    // title angle plus the axis angle converted to degrees, so the box follows the
                    // axis direction.
                    DrawRectFillRotatedBordered( rr, (new PointFloat( 0.5f, 0.5f )).ToRenderingType(),
                                                axisItem.m_title.m_fill,
                                                false, RectangleRD.Empty,
                                                angle + dRadsAmplitude.RadToDeg(),
                                                axisItem.m_title.m_border.m_style,
                                                (float)axisItem.m_title.m_border.m_dWidth, axisItem.m_title.m_border.m_color1, axisItem.m_title.m_border.m_color2, false );

                    // Only the title's own (possibly negated) angle is kept as the draw angle,
                    // without the axis rotation added above.
                    axisItem.m_title.m_dDrawAngle = angle;
                }

                // Add round axis units to text batch
                if ( axisItem.m_units != null && axisItem.m_units.m_bVisible )
                {
                    //Needs to be measured?
                    if ( axisItem.m_units.m_rectTextMeasured == RectangleRD.Empty )
                        axisItem.m_units.m_rectTextMeasured = m_measureString( axisItem.m_units.m_strTitleText, axisItem.m_units.m_font );

                    // Same steps as for the title, but for the units text, which is positioned
                    // along the angular axis angle instead of the amplitude one.
                    BatchTextDrawItem ti = AddRoundAxisTitleTextToTextBatch( viewItem, axisItem, axisItem.m_units, drawCenter,
                                                                            axisItem.m_dGridDiameterMax, dRadsAngular,
                                                                            axisItem.m_innerCircleRadiusPercentage, ref roundAxisTitleTextDrawList );

                    // Copies the per-axis batch, which by now may already contain the title
                    // entries, into the view-level list.
                    viewItem.m_listRoundAxisTitles.AddRange( roundAxisTitleTextDrawList );

                    PointFloat tcen = CalcCenterPointOfBatchTextDrawItem( ti, m_measureString ).ToChartType();
                    RectangleRD rr = new RectangleRD( tcen.X - axisItem.m_units.m_rectTextMeasured.Width / 2f, tcen.Y - axisItem.m_units.m_rectTextMeasured.Height / 2f,
                                                    axisItem.m_units.m_rectTextMeasured.Width, axisItem.m_units.m_rectTextMeasured.Height );

                    // Truncated to whole pixels exactly as for the title draw rectangle.
                    axisItem.m_units.m_rectDraw = new RectangleRD( (float)(int)rr.Left, (float)(int)rr.Top, (float)(int)rr.Width, (float)(int)rr.Height );
                    axisItem.m_units.UpdateDrawRectWPF();

                    double angle = axisItem.m_units.m_dAngle;
                    // Reversed axes mirror the units rotation just like the title rotation.
                    if ( axisItem.m_bReversed )
                        angle = -axisItem.m_units.m_dAngle;

                    // Units background rotates by its own angle plus the angular axis angle in
                    // degrees.
                    DrawRectFillRotatedBordered( rr, (new PointFloat( 0.5f, 0.5f )).ToRenderingType(),
                                                axisItem.m_units.m_fill,
                                                false, RectangleRD.Empty,
                                                angle + dRadsAngular.RadToDeg(),
                                                axisItem.m_units.m_border.m_style,
                                                (float)axisItem.m_units.m_border.m_dWidth, axisItem.m_units.m_border.m_color1, axisItem.m_units.m_border.m_color2, false );

                    // Stores the units rotation without the axis angle, matching what is done for
                    // the title.
                    axisItem.m_units.m_dDrawAngle = angle;
                }

                // Draw data (ticks, axis line, label text, nib rectangles) is regenerated when
                // marked dirty, and also on every frame while mouse scaling is allowed.
                if ( axisItem.m_bIsAxisDrawDataDirty || axisItem.m_bAllowMouseScaling )	// Also rebuild on mouseover-possibility, because of no DirtyMemos!
                {
                    axisItem.RebuildAxisDrawData();
                }

                // Ticks, the axis line and the scale nibs are all drawn only when the diameter
                // axis line is visible; labels and titles below are drawn regardless.
                if ( axisItem.m_bDiamAxisLineVisible )
                {
                    // Antialiasing follows the axis setting for all of its shape drawing.
                    m_rd.EnableAntiAlias( axisItem.m_bAntialiasing );

                    // Major ticks, minor ticks and then the axis line are drawn in that order,
                    // each only if its draw data exists.
                    if ( axisItem.m_ddMajorAxisTicks != null )
                    {
                        m_rd.DrawWithDrawData( axisItem.m_ddMajorAxisTicks );
                    }
                    if ( axisItem.m_ddMinorTicks != null )
                    {
                        m_rd.DrawWithDrawData( axisItem.m_ddMinorTicks );
                    }
                    if ( axisItem.m_ddAxis != null )
                    {
                        m_rd.DrawWithDrawData( axisItem.m_ddAxis );
                    }

                    // The rotation pivot for the axis bar and nibs is the middle of each
                    // rectangle.
                    PointFloat center = new PointFloat( 0.5f, 0.5f );
                    PointFloat position;
                    SizeFloat size;
                    ColorRD enabledColor;

                    // Main axis graph
                    position = new PointFloat( axisItem.m_rectAxisLine.X, axisItem.m_rectAxisLine.Y );
                    size = new SizeFloat( axisItem.m_rectAxisLine.Width, axisItem.m_rectAxisLine.Height );

                    // The axis bar is highlighted only when interaction is on and a highlight mode
                    // is set, and either the axis is being dragged or the mouse is over it with no
                    // drag in progress and scrolling allowed.
                    if ( axisItem.m_bUserInteraction && axisItem.m_mouseHighlight != Highlight.NoEffect && ( axisItem.m_state == ElvaRo.WPF.BindableCharting.Axes.AxisRoundBase.State.DragAxis || ( axisItem.m_mouseOverState == ElvaRo.WPF.BindableCharting.Axes.AxisRoundBase.MouseOverState.OverAxis && axisItem.m_state == ElvaRo.WPF.BindableCharting.Axes.AxisRoundBase.State.None && axisItem.m_bAllowMouseScrolling ) ) )
                    {
                        if ( axisItem.m_mouseHighlight == Highlight.Simple )
                        {
                            // Simple highlight blends the axis color toward white with a gradient
                            // value of 50.
                            enabledColor = axisItem.m_axisColor.CalculateGradient( ColorRD.White, 50);
                        }
                        else
                        {
                            // Other highlight modes blend toward the blink gradient color and
                            // count as an active effect in m_iActiveEffectCount.
                            m_iActiveEffectCount++;
                            enabledColor = axisItem.m_axisColor.CalculateGradient( m_colorBlinkGradient, 50);
                        }
                    }
                    else
                    {
                        // With no highlight the fill is the axis color blended toward black with a
                        // gradient value of 50; the border below keeps the unblended axis color.
                        enabledColor = axisItem.m_axisColor.CalculateGradient( ColorRD.Black, 50);
                    }

                    // The axis bar is drawn rotated by the amplitude axis angle with a zero-width
                    // outer border.
                    m_rd.DrawRotatedRectBordered( center.ToRenderingType(), position.ToRenderingType(), size.ToRenderingType(), enabledColor, enabledColor, Direction.None.ToRenderingType(), axisItem.AmplitudeAxisRenderedAngle, BorderType.Outer.ToRenderingType(), 0f, axisItem.m_axisColor, axisItem.m_axisColor );

                    // Scale nibs exist only when mouse scaling is allowed; they sit at the min and
                    // max ends of the axis line.
                    if ( axisItem.m_bAllowMouseScaling )
                    {
                        // Min scale nib
                        position = new PointFloat( axisItem.m_rectScaleNibMin.Left, axisItem.m_rectScaleNibMin.Top );
                        size = new SizeFloat( axisItem.m_rectScaleNibMin.Size.Width, axisItem.m_rectScaleNibMin.Size.Height );

                        // The min nib lights up while it is dragged, or when hovered with no drag
                        // of any kind in progress.
                        if( axisItem.m_bUserInteraction && ( axisItem.m_state == ElvaRo.WPF.BindableCharting.Axes.AxisRoundBase.State.DragScaleMin || ( axisItem.m_mouseOverState == ElvaRo.WPF.BindableCharting.Axes.AxisRoundBase.MouseOverState.OverScaleNibMin && axisItem.m_state == ElvaRo.WPF.BindableCharting.Axes.AxisRoundBase.State.None ) ) )
                        {
                            // Hovered or dragged nibs blend toward white with a gradient value of
                            // 50, otherwise toward black.
                            enabledColor = axisItem.m_scaleNib.m_color.CalculateGradient(ColorRD.White, 50);
                        }
                        else
                        {
                            enabledColor = axisItem.m_scaleNib.m_color.CalculateGradient( ColorRD.Black, 50);
                        }

                        // Nibs are drawn with a 1-pixel outer border in the plain nib color,
                        // rotated by the nib angle rather than the axis angle.
                        m_rd.DrawRotatedRectBordered( center.ToRenderingType(), position.ToRenderingType(), size.ToRenderingType(), enabledColor, enabledColor, Direction.None.ToRenderingType(), axisItem.m_dAngleScaleNib, BorderType.Outer.ToRenderingType(), 1f, axisItem.m_scaleNib.m_color, axisItem.m_scaleNib.m_color );

                        // Max scale nib
                        position = new PointFloat( axisItem.m_rectScaleNibMax.Left, axisItem.m_rectScaleNibMax.Top );

                        // The max nib uses the same hover and drag rules as the min nib, with its
                        // own state values.
                        if ( axisItem.m_bUserInteraction && ( axisItem.m_state == ElvaRo.WPF.BindableCharting.Axes.AxisRoundBase.State.DragScaleMax || ( axisItem.m_mouseOverState == ElvaRo.WPF.BindableCharting.Axes.AxisRoundBase.MouseOverState.OverScaleNibMax && axisItem.m_state == ElvaRo.WPF.BindableCharting.Axes.AxisRoundBase.State.None ) ) )
                        {
                            enabledColor = axisItem.m_scaleNib.m_color.CalculateGradient( ColorRD.White, 50);
                        }
                        else
                        {
                            enabledColor = axisItem.m_scaleNib.m_color.CalculateGradient( ColorRD.Black, 50);
                        }

                        // Size comes from the max nib rectangle, which may differ from the min
                        // nib's size.
                        size = new SizeFloat( axisItem.m_rectScaleNibMax.Size.Width, axisItem.m_rectScaleNibMax.Size.Height );
                        m_rd.DrawRotatedRectBordered( center.ToRenderingType(), position.ToRenderingType(), size.ToRenderingType(), enabledColor, enabledColor, Direction.None.ToRenderingType(), axisItem.m_dAngleScaleNib, BorderType.Outer.ToRenderingType(), 1f, axisItem.m_scaleNib.m_color, axisItem.m_scaleNib.m_color );
                    }
                }	// if(AxisLineVisible)

                // Line headers...
                if ( axisItem.m_textList != null && axisItem.m_textList.Count > 0 )
                {
                    // Axis label text is drawn after the shapes so it is not covered by ticks or
                    // nibs.
                    m_rd.DrawRotatedStringBatch( axisItem.m_textList, false );
                }

                // Now draw the round axis titles to the graphics
                if ( roundAxisTitleTextDrawList.Count > 0 )
                {
                    // Round title and units text are drawn last for this axis, on top of
                    // everything drawn above.
                    m_rd.DrawRotatedStringBatch( roundAxisTitleTextDrawList, false );
                }
            }
        }

        /// <summary>
        /// Draws every visible polar series grouped by axis, applying mouse highlight tinting,
        /// optional stencil clipping to the graph or around the inner circle, an optional palette
        /// shader, and amplitude checks that decide whether line, point and title output is drawn.
        /// </summary>
        private void DrawPolarSeries()
        {
            if ( m_viewPolar == null || m_viewPolar.m_listAxesPolar == null)
                return;

            // Series are collected once; the nested loops below visit every series once per axis
            // and keep only those bound to the current axis.
            System.Collections.Generic.List<Views.ViewRound.RoundItemBase> lstPolarSeries = m_viewPolar.GetAllPolarSeries();

            Views.ViewRound.RoundItemBase mousedRoundItem = null;
            // Any round item currently under the mouse forces every series to rebuild its draw
            // data below.
            if ( m_viewPolar.m_mousedObject.Item is Views.ViewRound.RoundItemBase )
                mousedRoundItem = m_viewPolar.m_mousedObject.Item as Views.ViewRound.RoundItemBase;

            // first through all axes, so the series are drawn in the same order as the axes are...
            for ( int i = 0; i < m_viewPolar.m_listAxesPolar.Count; i++ )
            {
                // Outer loop over axes fixes the drawing order: all series of the first axis are
                // drawn before those of the second, and so on.
                AxisPolar ap = m_viewPolar.m_listAxesPolar[ i ];

                for ( int j = 0; j < lstPolarSeries.Count; j++ )
                {
                    // Owner pointers are set again on each axis pass before the series' axis
                    // reference is compared.
                    Views.ViewRound.RoundItemBase ri = lstPolarSeries[ j ];

                    // Fix axis pointers
                    if ( ri != null )
                    	ri.SetSubNodeOwners( this.m_viewPolar );
                    
                    // A series is drawn only in the pass of the axis it refers to; a reference to
                    // an axis outside this view's list means it is never drawn.
                    if ( ri.m_bVisible == false || ri.m_axisPolar != ap )
                        continue;

                    // Set true for highlighted base polar series and written into the dirty flag
                    // at the end, so the next frame rebuilds the series with restored colors.
                    bool dirtyMemo = false;
                    // Holds the series color saved before tinting; it is only read back for base
                    // polar series that are highlighted, where it is always overwritten first.
                    ColorRD previousAxisColor = ColorRD.Violet;
                    bool mouseOver = ri.IsHighlighted(),
                        axisHighlight = mouseOver;
                    // Color the series and palette colors are blended toward when highlighted.
                    ColorRD endColor = previousAxisColor;

                    SeriesPolar.SeriesBasePolar basePolarSeries = ri as SeriesPolar.SeriesBasePolar;
                    // Highlight tinting only applies to series derived from SeriesBasePolar, since
                    // it edits their line or fill color.
                    if ( mouseOver && basePolarSeries != null )
                    {
                        dirtyMemo = true;
                        previousAxisColor = basePolarSeries.m_lineStyle.m_color;

                        if ( ri.m_mouseHighlight == Highlight.Blink )
                        {
                            // Blink highlight counts as an active effect and blends toward the
                            // shared blink gradient color.
                            m_iActiveEffectCount++;
                            ri.m_bIsDrawnHighlighted = true;
                            endColor = this.m_colorBlinkGradient;
                        }
                        else if ( ri.m_mouseHighlight == Highlight.Simple )
                        {
                            ri.m_bIsDrawnHighlighted = true;
                            // Simple highlight blends toward the default simple highlight gradient
                            // color.
                            endColor = DefaultColors.SimpleHighlightGradient.ToColorRD();
                        }
                        else
                        {
                            // Other highlight modes do not draw as highlighted; endColor equals
                            // the saved color, and palette colors are not tinted since
                            // axisHighlight is cleared.
                            ri.m_bIsDrawnHighlighted = false;
                            endColor = previousAxisColor;
                            axisHighlight = false;
                        }

                        // Area series are tinted through their fill color; all other base polar
                        // series through their line style color.
                        if ( ri is SeriesPolar.AreaSeriesPolar )
                        {
                            previousAxisColor = (ri as SeriesPolar.AreaSeriesPolar).m_fillColor;
                            if ( ri.IsHighlighted() )
                            	(ri as SeriesPolar.AreaSeriesPolar).m_fillColor = previousAxisColor.CalculateGradient( endColor, 50);
                        }
                        else
                        {
                            // Same temporary tint for the line color; it is restored after
                            // drawing.
                            if ( ri.IsHighlighted() )
                                basePolarSeries.m_lineStyle.m_color = previousAxisColor.CalculateGradient( endColor, 50);
                        }
                    }	// if(mouseOver)
                    else
                    {
                        // Not highlighted this frame, so the drawn-highlighted flag is cleared.
                        ri.m_bIsDrawnHighlighted = false;
                    }

                    // True for non base polar series and for series whose points are
                    // precalculated; a false value forces a rebuild every frame.
                    bool generatePointDataMemo = basePolarSeries == null || basePolarSeries.m_bPointsPrecalculated == true;
                    // Rebuilds when dirty, when points are not precalculated, when any round item
                    // is under the mouse, or when the series is drawn highlighted.
                    if ( ri.m_bIsDrawDataDirty || !generatePointDataMemo || mousedRoundItem != null || axisHighlight ) // check for pointer not enough
                    {
                        ri.RebuildDrawData();
                    }

                    // Stencil clipping is set up when the series clips to the graph area or clips
                    // its inner circle.
                    if( ri.ClipInsideGraph || ri.m_centerClipping == CenterClipping.InnerCircle )
                    {
                        // Marks the shared content mask dirty before fetching it, so the mask is
                        // built for this axis and these clip options.
                        m_viewPolar.MarkContentMaskDirty();
                        DrawData ddStencil = ViewPolar.GetContentAreaMask(ap, ri.ClipInsideGraph, ri.m_centerClipping == CenterClipping.InnerCircle );

                        m_rd.ClearStencil( m_colorStencilClear, 0 );
                        // Clipping inside the graph restricts drawing to the mask area.
                        if ( ri.ClipInsideGraph )
                        {
                            m_rd.DrawDataAsStencil( ddStencil );
                        }
                        else
                        {
                            // Inner-circle clipping alone fills the whole area into the stencil
                            // and then removes the mask region, so the series draws everywhere
                            // except that region.
                            m_rd.DrawDataAsStencil( m_ddFillWholeArea );
                            m_rd.ClearDataFromStencil( ddStencil );
                        }
                    }

                    // Clip this series agains its palette...
                    m_rd.EnableAntiAlias( true );
                    // The palette shader is used only when the series has a palette with at least
                    // one step.
                    bool executePalette = ri.m_palette != null && ri.m_palette.Steps.Count > 0;
                    if ( basePolarSeries != null )
                    {
                        // Area data is drawn before any palette effect begins, so the area fill is
                        // never paletted.
                        if ( basePolarSeries.m_ddAreaData != null )
                        {
                            m_rd.DrawWithDrawData( basePolarSeries.m_ddAreaData );
                        }

                        // Base polar series using the LineStyle color style draw their plain line
                        // color and skip the palette.
                        executePalette &= basePolarSeries.ColorStyle != PolarColorStyle.LineStyle;
                    }

                    // Update calc
                    if ( ri is SeriesPolar.IntensityGridSeriesPolar )
                    {
                        ( ri as SeriesPolar.IntensityGridSeriesPolar ).UpdatePositionAndDiameter();
                    }

                    // Palette rendering is wrapped in an effect begun here and ended after line
                    // and intensity data, so point data drawn later is not paletted.
                    if ( executePalette )
                    {
                        m_rd.SetPrimitiveVerticesPalettedByValue( true );
                        // Sorting and scaling the palette steps must precede loading the effect,
                        // because the step count sizes the effect and indexes the value arrays.
                        ri.m_palette.UpdateSortedScaledPalette();
                        m_rd.CurrentEffectSet( m_rd.LoadEffect( EffectFlags.MultiColorLineEffect, new int[] { ri.m_palette.m_listSortedScaledPaletteSteps.Count } ) );

                        // Intensity grids on DirectX 9 use a dedicated technique that needs the
                        // grid's polar geometry as shader parameters.
                        if ( m_rd.GetDirectX() == 9 && ri is SeriesPolar.IntensityGridSeriesPolar )
                        {
                            m_rd.CurrentEffectSetTechnique( "Intensity" );
                            // Shader index 0 selects gradient palettes and 1 the other palette
                            // type for the Intensity technique.
                            m_rd.CurrentEffectSetValue( "ShaderIndex", ri.m_palette.m_type == PaletteType.Gradient ? 0 : 1 );
                            //IntensityGridSeriesPolar param...
                            m_rd.CurrentEffectSetValue( "WorldViewProjection", SharpDX.Matrix.OrthoOffCenterLH( 0, m_iClientSizeW, m_iClientSizeH, 0, 0, 1 ) );
                            // Center, start angle, angle step, inner radius in pixels and
                            // amplitude step come from the UpdatePositionAndDiameter call made
                            // just above.
                            m_rd.CurrentEffectSetValue( "Offset", new SharpDX.Vector2( (float)( ri as SeriesPolar.IntensityGridSeriesPolar ).m_center.X, (float)( ri as SeriesPolar.IntensityGridSeriesPolar ).m_center.Y ) );
                            m_rd.CurrentEffectSetValue( "MinAngle", ( ri as SeriesPolar.IntensityGridSeriesPolar ).m_fAngleStart );
                            m_rd.CurrentEffectSetValue( "AngleInc", ( ri as SeriesPolar.IntensityGridSeriesPolar ).m_fAngleInc );
                            m_rd.CurrentEffectSetValue( "MinAmplitude", (float)( ri as SeriesPolar.IntensityGridSeriesPolar ).m_dRadiusInnerPX );
                            m_rd.CurrentEffectSetValue( "AmplitudeInc", ( ri as SeriesPolar.IntensityGridSeriesPolar ).m_fAmplitudeInc );
                        }
                        else
                        {
                            // Every other paletted series uses the MultiColorLine technique, with
                            // shader index 6 for gradient palettes and 7 otherwise.
                            m_rd.CurrentEffectSetTechnique( "MultiColorLine" );
                            m_rd.CurrentEffectSetValue( "ShaderIndex", ri.m_palette.m_type == PaletteType.Gradient ? 6 : 7 );
                        }

                        // One value per sorted palette step, each the step's maximum value, used
                        // as the end coordinate of that entry.
                        float[] paletteValues = this.GetPaletteValues( ri.m_palette );

                        m_rd.CurrentEffectSetValue( "MultiColorLinePaletteEntryCount", ri.m_palette.m_listSortedScaledPaletteSteps.Count );
                        // Each palette entry gets its end value and color written into indexed
                        // shader array elements.
                        for ( int iPaletteEntry = 0; iPaletteEntry < ri.m_palette.m_listSortedScaledPaletteSteps.Count; iPaletteEntry++ )
                        {
                            m_rd.CurrentEffectSetValue( "PaletteEntryEndYCoordinate[" + iPaletteEntry + "]", paletteValues[ iPaletteEntry ] );

                            ColorRD color = ri.m_palette.m_listSortedScaledPaletteSteps[ iPaletteEntry ].m_color;
                            // When the series is drawn highlighted, each palette color is blended
                            // toward the highlight color with a gradient value of 50.
                            if ( axisHighlight )
                                color = color.CalculateGradient( endColor, 50);

                            m_rd.CurrentEffectSetValue( "PaletteEntryColor[" + iPaletteEntry + "]", color.ToRawColor4() );
                        }

                        // Parameters must be committed before the effect and its first pass begin.
                        m_rd.CurrentEffectCommitChanges();
                        m_rd.CurrentEffectBegin();
                        m_rd.CurrentEffectBeginPass( 0 );
                    }	// if(executePalette)

                    // After palette setup, antialiasing follows the series line style: on only for
                    // normal line antialiasing.
                    if ( basePolarSeries != null )
                        m_rd.EnableAntiAlias( basePolarSeries.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal );

                    // CenterClipping code...
                    double dMinAmplitude, dMaxAmplitude;

                    // Amplitude range of the whole series over all angles, compared below against
                    // the axis range.
                    ri.GetMinMaxFromAngleRange( out dMinAmplitude, out dMaxAmplitude, double.MinValue, double.MaxValue );

                    double dScaleValueToCoordX, dScaleValueToCoordY;

                    // Scale factors that turn values into pixels; the Y factor converts half the
                    // grid diameter back into an amplitude offset in the Center checks below.
                    ap.GetValueToCoordConversionValues( out dScaleValueToCoordX, out dScaleValueToCoordY );

                    bool drawSerie = false;
                    // InnerCircle clipping on a normal axis drops the series when its largest
                    // amplitude is below the axis minimum.
                    if ( ri.m_centerClipping != CenterClipping.InnerCircle || ap.m_bAmplitudeReversed || dMaxAmplitude >= ap.m_dMinAmplitude )
                    {
                        // InnerCircle clipping on a reversed axis drops the series when its
                        // smallest amplitude is above the axis maximum.
                        if ( ri.m_centerClipping != CenterClipping.InnerCircle || !ap.m_bAmplitudeReversed || dMinAmplitude <= ap.m_dMaxAmplitude )
                        {
                            // Center clipping on a normal axis needs the series maximum to reach
                            // gridDiameterMax / 2 / -scaleY + axis max; for diameter 400 and
                            // scaleY 2 that is axis max - 100.
                            if ( ri.m_centerClipping != CenterClipping.Center || ap.m_bAmplitudeReversed || dMaxAmplitude >= ( ( ap.m_dGridDiameterMax / 2 / -dScaleValueToCoordY ) + ap.m_dMaxAmplitude ) )
                            {
                                // Center clipping on a reversed axis needs the series minimum to
                                // stay at or below gridDiameterMax / 2 / scaleY + axis min; for
                                // diameter 400 and scaleY 2 that is axis min + 100.
                                if ( ri.m_centerClipping != CenterClipping.Center || !ap.m_bAmplitudeReversed || dMinAmplitude <= ( ( ap.m_dGridDiameterMax / 2 / dScaleValueToCoordY ) + ap.m_dMinAmplitude ) )
                                {
                                    drawSerie = true;
                                }
                            }
                        }
                    }	// CenterClipping code

                    // Line data is drawn only when the amplitude checks passed.
                    if ( ( basePolarSeries != null && basePolarSeries.m_ddLineData != null ) && drawSerie )
                    {
                        m_rd.DrawWithDrawData( basePolarSeries.m_ddLineData );
                    }

                    // Intensity grid data is rendered independently of the amplitude checks, using
                    // the geometry updated earlier in this iteration.
                    if ( ri is SeriesPolar.IntensityGridSeriesPolar )
                    {
                        m_rd.RenderIntensityPolarDrawData( ref (ri as SeriesPolar.IntensityGridSeriesPolar).m_ddIntensity, ( ri as SeriesPolar.IntensityGridSeriesPolar ).m_center.ToRenderingType(), (float)( ri as SeriesPolar.IntensityGridSeriesPolar ).m_fAngleStart, ( ri as SeriesPolar.IntensityGridSeriesPolar ).m_fAngleInc, (float)( ri as SeriesPolar.IntensityGridSeriesPolar ).m_dRadiusInnerPX, ( ri as SeriesPolar.IntensityGridSeriesPolar ).m_fAmplitudeInc );
                    }

                    // Ends the palette effect opened above and turns off value-based vertex
                    // palettes.
                    if ( executePalette )
                    {
                        m_rd.SetPrimitiveVerticesPalettedByValue( false );
                        m_rd.CurrentEffectEndPass();
                        m_rd.CurrentEffectEnd();
                    }

                    // Point data is drawn after the palette effect ends and only when the
                    // amplitude checks passed.
                    if ( ( basePolarSeries != null && basePolarSeries.m_ddpointData != null ) && drawSerie )
                    {
                        m_rd.DrawWithDrawData( basePolarSeries.m_ddpointData );
                    }
                    m_rd.EnableAntiAlias( false );

                    // The series title is drawn only for visible titles of series that passed the
                    // amplitude checks.
                    if ( ri.m_title.m_bVisible && drawSerie )
                    {
                        if ( ri.m_title != null )
                        	ri.m_title.SetSubNodeOwners( ri );
                        DrawRoundSeriesTitle( ap, ri );
                    }

                    // Restores the color saved before tinting, so the highlight never persists in
                    // the series' own properties.
                    if ( mouseOver && basePolarSeries != null )
                    {
                        if ( ri is SeriesPolar.AreaSeriesPolar )
                        {
                            ( ri as SeriesPolar.AreaSeriesPolar ).m_fillColor = previousAxisColor;
                        }
                        else
                        {
                            basePolarSeries.m_lineStyle.m_color = previousAxisColor;
                        }
                    }

                    // Stencil is turned off under the same condition that enabled it above.
                    if( ri.ClipInsideGraph || ri.m_centerClipping == CenterClipping.InnerCircle )
                    {
                        m_rd.DisableStencil();
                    }

                    // Leaves highlighted base polar series dirty so next frame's rebuild uses the
                    // restored colors.
                    ri.m_bIsDrawDataDirty = dirtyMemo;
                }	// for(items)
            }	// for(axes)
        }
        
        /// <summary>
        /// Returns each sorted, scaled palette step's maximum value as a float, in step order, or
        /// an empty array for a null palette; the caller must update the sorted list first so its
        /// length matches.
        /// </summary>
        private float[] GetPaletteValues( ValueRangePalette palette )
        {
            if( palette == null )
                return new float[ 0 ];

			float[] paletteEntriesDimensionsX = new float[ palette.m_listSortedScaledPaletteSteps.Count ];
			for( int iStep = 0; iStep < palette.m_listSortedScaledPaletteSteps.Count; iStep++ )
			{
				paletteEntriesDimensionsX[ iStep ] = (float)palette.m_listSortedScaledPaletteSteps[ iStep ].m_dMaxValue;
			}
            return paletteEntriesDimensionsX;
		}

		/// <summary>
		/// Draws the polar sectors whose behind flag equals the argument, so a caller can draw
		/// sectors behind and in front of other content with two calls; sectors are grouped by axis
		/// in axis list order.
		/// </summary>
		private void DrawPolarSectors( bool behind )
		{
            if ( m_viewPolar == null || m_viewPolar.m_listAxesPolar == null)
                return;

            // Draw sectors
		    foreach( AxisPolar axis in m_viewPolar.m_listAxesPolar )
		    {
		        // With no sector list there is nothing to draw for any axis.
		        if ( m_viewPolar.m_listSectors == null )
		            continue;

		        foreach( SeriesPolar.Sector sectorItem in ( m_viewPolar.m_listSectors ?? EmptyList<SeriesPolar.Sector>.Value ) )
		        {
                    // Fix amplitude axis
                    if ( sectorItem == null )
                    	continue;
                    // Owner pointers are set before the axis is resolved, on each axis pass.
                    sectorItem.SetSubNodeOwners( this.m_viewPolar );
                    
		            // test also axis index
		            if ( sectorItem.m_axisPolar == null && 0 <= sectorItem.m_iAssignPolarAxisIndex && sectorItem.m_iAssignPolarAxisIndex < m_viewPolar.m_listAxesPolar.Count )
		                sectorItem.m_axisPolar = m_viewPolar.m_listAxesPolar[ sectorItem.m_iAssignPolarAxisIndex ];

		            // Skips unbound or invisible sectors, sectors of other axes, and sectors on
		            // the other side of the behind/front split.
		            if ( sectorItem.m_axisPolar == null || sectorItem.m_axisPolar != axis || sectorItem.m_bVisible == false || sectorItem.m_bIsBehind != behind )
		                continue;

                    bool previousMemo = false;
                    // A sector in a non-normal interaction state claims the view's moused object
                    // only if none is set yet, so the first such sector in drawing order wins.
                    if ( sectorItem.m_interactionState != InteractionState.Normal && m_viewPolar.m_mousedObject.Item == null )
                    {
                        m_viewPolar.m_mousedObject.Item = sectorItem;
                    }

                    // Highlighted sectors are rebuilt now and left marked dirty at the end, so the
                    // next frame redraws them in normal colors.
                    if ( sectorItem.IsHighlighted() )
                    {
                        previousMemo = true;

                        if ( sectorItem.m_mouseHighlight == Highlight.Blink )
                        {
                            sectorItem.m_bIsDrawnHighlighted = true;
                            // Blink highlight blends the sector fill toward the blink fill color;
                            // the single shared blink fill is overwritten for each highlighted
                            // sector.
                            m_fillBlinkOnPolarSector.m_color = sectorItem.Fill.m_color.CalculateGradient( m_colorFillBlinkOnPolarSector, 50);
                        }
                        else
                        {
                            sectorItem.m_bIsDrawnHighlighted = true;
                            // Any other highlight blends the sector fill toward white with a
                            // gradient value of 50.
                            m_fillBlinkOnPolarSector.m_color = sectorItem.Fill.m_color.CalculateGradient( ColorRD.White, 50);
                        }
                    }
                    else
                    {
                        sectorItem.m_bIsDrawnHighlighted = false;
                    }

                    // Rebuilds geometry when dirty, when a refresh is requested, or when
                    // highlighted.
                    if ( sectorItem.m_bIsDrawDataDirty || sectorItem.m_bRefreshDraw || previousMemo )
		                sectorItem.RebuildDrawData();

		            if ( sectorItem.m_ddSector != null )
		            {
		                RectFillStyle fillStyle = sectorItem.m_fill.m_enumStyle;
		                GradientFill gradientStyle = sectorItem.m_fill.m_enumGradientFillType;

		                m_rd.EnableAntiAlias( true );

		                // Solid, non-bitmap fills can be drawn by recoloring the sector's vertices
		                // directly; bitmap or gradient fills need a stencil.
		                bool advancedRenderingAllowed = ( fillStyle != RectFillStyle.Bitmap ) && ( gradientStyle == GradientFill.Solid );
		                if ( advancedRenderingAllowed )
		                {
                            if ( sectorItem.IsHighlighted() )
                            {
                                // Vertex colors are replaced with the highlight color or the
                                // normal fill color on each frame, since the same draw data serves
                                // both.
                                m_rd.ChangeVerticeColors2D( sectorItem.m_ddSector, this.m_fillBlinkOnPolarSector.m_color.Color );
                            }
                            else
                            {
                                m_rd.ChangeVerticeColors2D( sectorItem.m_ddSector, sectorItem.m_fill.m_color.Color );
                            }

		                    m_rd.DrawWithDrawData( sectorItem.m_ddSector );
		                }
		                else
		                {
		                    // For bitmap or gradient fills the sector shape becomes a stencil and
		                    // the fill is painted over its bounding draw area, clipped to the
		                    // shape.
		                    m_rd.ClearStencil( m_colorStencilClear, 0 );
		                    m_rd.DrawDataAsStencil( sectorItem.m_ddSector );
		                    // Whole-pixel clip rectangle made by truncating each component of the
		                    // draw area with an int cast.
		                    RectangleRD drawingRect = new RectangleRD( (float)(int)sectorItem.m_drawArea.X, (float)(int)sectorItem.m_drawArea.Y, (float)(int)sectorItem.m_drawArea.Width, (float)(int)sectorItem.m_drawArea.Height );
                            DrawRectFill( sectorItem.m_drawArea, sectorItem.m_fill, false, drawingRect );
                            if ( sectorItem.IsHighlighted() )
                            {
                                // The highlight fill is painted over the regular fill inside the
                                // same stencil.
                                DrawRectFill( sectorItem.m_drawArea, m_fillBlinkOnPolarSector, false, drawingRect );
                            }
		                    m_rd.DisableStencil();
		                }
		            }

		            // Border line
		            if ( sectorItem.m_ddSectorBorderLine != null )
		            {
		                // Border antialiasing follows the border line style: on only for normal
		                // antialiasing.
		                m_rd.EnableAntiAlias( sectorItem.m_lineStyleBorder.m_enumAntiAliasing == LineAntialias.Normal );
		                // clipping
		                bool clipInGraph = sectorItem.ClipInsideGraph;
		                // Borders of sectors clipped to the graph are drawn through the content
		                // area mask of this axis.
		                if ( clipInGraph == true )
		                {
		                    m_viewPolar.MarkContentMaskDirty();
		                    DrawData ddStencil = ViewPolar.GetContentAreaMask( axis, true, false );

                            m_rd.ClearStencil( m_colorStencilClear, 0 );
		                    m_rd.DrawDataAsStencil( ddStencil );
		                }
		                m_rd.DrawWithDrawData( sectorItem.m_ddSectorBorderLine );
		                if ( clipInGraph == true )
		                {
		                    m_rd.DisableStencil();
		                }

		                // Antialiasing is switched off after the border so later drawing starts
		                // from a known state.
		                m_rd.EnableAntiAlias( false );
		            }

		            PolarSectorTitle title = sectorItem.m_title;

		            double dScaleValueToCoordX, dScaleValueToCoordY;

		            axis.GetValueToCoordConversionValues( out dScaleValueToCoordX, out dScaleValueToCoordY );

		            float tMinAngle, tMinAmplitude, tMaxAngle, tMaxAmplitude;

		            // Converts the sector's min and max amplitude at angle 0 into coordinates,
		            // used only by the title visibility checks below.
		            axis.ValueToCoord( 0, sectorItem.m_dMinAmplitude, dScaleValueToCoordX, dScaleValueToCoordY, out tMinAngle, out tMinAmplitude, false );
		            axis.ValueToCoord( 0, sectorItem.m_dMaxAmplitude, dScaleValueToCoordX, dScaleValueToCoordY, out tMaxAngle, out tMaxAmplitude, false );

		            // For title...
		            if ( title.m_bVisible )
		            {
		                // With graph clipping on a normal axis, the title is shown only if the min
		                // amplitude point converts to a value whose squared length is at most 1.
		                if ( !sectorItem.ClipInsideGraph || axis.m_bAmplitudeReversed || axis.m_ViewBase.CoordsToUCValue( new PointFloat( tMinAngle, tMinAmplitude ), false ).ToPF().SqSum() <= (double)1 )
		                {
		                    // With graph clipping on a reversed axis, the same limit applies to
		                    // the max amplitude point.
		                    if ( !sectorItem.ClipInsideGraph || !( axis.m_bAmplitudeReversed ) || axis.m_ViewBase.CoordsToUCValue( new PointFloat( tMaxAngle, tMaxAmplitude ), false ).ToPF().SqSum() <= (double)1 )
		                    {
		                        // InnerCircle and Center clipping use the same amplitude tests as
		                        // the series drawing, applied to the sector's min and max
		                        // amplitudes.
		                        if ( sectorItem.CenterClipping != CenterClipping.InnerCircle || axis.m_bAmplitudeReversed || sectorItem.m_dMaxAmplitude >= axis.m_dMinAmplitude )
		                        {
		                            if ( sectorItem.CenterClipping != CenterClipping.InnerCircle || !( axis.m_bAmplitudeReversed ) || sectorItem.m_dMinAmplitude <= axis.m_dMaxAmplitude )
		                            {
		                                if ( sectorItem.CenterClipping != CenterClipping.Center || axis.m_bAmplitudeReversed || sectorItem.m_dMaxAmplitude >= ( ( axis.m_dGridDiameterMax / 2 / -dScaleValueToCoordY ) + axis.m_dMaxAmplitude ) )
		                                {
		                                    if ( sectorItem.CenterClipping != CenterClipping.Center || !( axis.m_bAmplitudeReversed ) || sectorItem.m_dMinAmplitude <= ( ( axis.m_dGridDiameterMax / 2 / dScaleValueToCoordY ) + axis.m_dMinAmplitude ) )
		                                    {
		                                        // Sector titles are appended to the view's shared
		                                        // round series title list, which is then drawn in
		                                        // one batch.
		                                        List<BatchTextDrawItem> labelDrawList = m_viewPolar.m_listRoundSeriesTitles;
		                                        // Insert shadow first

		                                        SharedFont font = title.m_font;
		                                        // The text size is measured only once, while the
		                                        // measured rectangle is still empty.
		                                        if ( title.m_rectTextMeasured == RectangleRD.Empty )
		                                            title.m_rectTextMeasured = m_measureString( title.m_strTitleText, font );

                                                // A title dragged by the user has its start location
                                                // recomputed from its dragged position.
                                                if ( title.m_bDraggedByUser )
                                                    sectorItem.m_titleStartLocation = axis.CalculateDraggedTitlePositionRound(title);
                                            
                                                BatchTextDrawItem chartTitle = new BatchTextDrawItem( sectorItem, title, title.m_strTitleText, sectorItem.m_titleStartLocation,
                                                                                                        font, title.m_color,
                                                                                                        Alignment.Center.ToRenderingType(), Alignment.Center.ToRenderingType(), title.m_dAngle, ref title.m_rectTextMeasured );
		                                // A title under the mouse with a highlight mode gets its
		                                // text color replaced by the mouse title highlight color.
		                                if( m_viewPolar.m_mousedObject.Item == title && title.m_mouseHighlight != Highlight.NoEffect )
		                                {
		                                    chartTitle.m_color = this.MouseTitleHighlightColor( title );
		                                }

		                                // Shadow items are added before the title item so the
		                                // title text is drawn over its shadow.
		                                labelDrawList.AddRange( title.m_shadow.MakeShadowBatchTextDrawItems( chartTitle ) );
		                                labelDrawList.Add( chartTitle );
		                                PointFloat tcen = CalcCenterPointOfBatchTextDrawItem( chartTitle, m_measureString ).ToChartType();

		                                // Background rectangle of the measured text size centered
		                                // on the title's computed center point.
		                                RectangleRD rr = new RectangleRD( tcen.X - title.m_rectTextMeasured.Width / 2f, tcen.Y - title.m_rectTextMeasured.Height / 2f,
		                                                                        title.m_rectTextMeasured.Width, title.m_rectTextMeasured.Height );

		                                // Draw rectangle truncated to whole pixels with int casts.
		                                title.m_rectDraw = new RectangleRD( (float)(int)rr.Left, (float)(int)rr.Top, (float)(int)rr.Width, (float)(int)rr.Height );
		                                title.UpdateDrawRectWPF();

		                                // Unlike axis titles, the sector title background is
		                                // rotated by the title angle alone, with no axis angle
		                                // added.
		                                DrawRectFillRotatedBordered( rr, (new PointFloat( 0.5f, 0.5f )).ToRenderingType(),
		                                                            title.m_fill,
		                                                            false, RectangleRD.Empty,
		                                                            title.m_dAngle,
		                                                            title.m_border.m_style,
		                                                            (float)title.m_border.m_dWidth, title.m_border.m_color1, title.m_border.m_color2, false );

		                                // Draws the whole batch held in the shared title list
		                                // after the background, so text sits on top of it.
		                                m_rd.DrawRotatedStringBatch( labelDrawList, false );
		                                    }
		                                }
		                            }
		                        }
		                    }
		                }
		            }
		            // Leaves highlighted sectors dirty so the next frame rebuilds them without
		            // highlight colors.
		            sectorItem.m_bIsDrawDataDirty = previousMemo;
		        }   // foreach sectors
		    }   // axes
		}	// DrawSectors()
    }
}
