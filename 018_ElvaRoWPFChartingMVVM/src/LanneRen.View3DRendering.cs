/*
 * Renders one frame of the chart's 3D view: amxri checks that the view is complete, sets render
 * states and draws, in a fixed order, the background, frame box, axes, walls, series, mesh models,
 * rectangles, polygons, zoom box, orientation arrows and volume models. It also loads the series
 * effect when needed and re-sorts the walls when they are marked dirty. At the end it stores the
 * texts and rectangles it collected in chart fields for use after the call. The helper draw
 * methods share m_rd and m_view3D. Each one switches transforms, lighting and render states for
 * its own drawing, then resets them to lights off, the default material and counterclockwise
 * culling. amxrn turns the view's enabled lights into the rendering light list that every
 * SetLighting call here receives.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Linq;
using static ElvaRo.WPF.ChartingMVVM.Views.View2D;
using ElvaRo.WPF.ChartingMVVM.Views.View3D;
using ElvaRo.WPF.ChartingMVVM.Series3D;
using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using SharpDX;
using SharpDX.Mathematics.Interop;

namespace ElvaRo.WPF.ChartingMVVM
{
  public sealed partial class LightningChart : IWeakEventListener, IChartNode, IChartNodeInt

  {
    /// <summary>
    /// Read later in the same pass: when true, six clip planes at the half-dimensions confine
    /// drawing to the axis box and the effect receives 1 as its clip flag. False by default.
    /// </summary>
    [NonSerialized] internal bool m_bClipDrawingOnAxesRange = false; // the 3D pass below copies View3D's flag into it
    #region private-methods



    /// <summary>
    /// Returns nothing; its results are the fields set near the end: the margin-area rectangle, the
    /// full-window viewport, series title texts, axis texts and legend box specs. The viewport and
    /// clip rectangle move between the margin area and the whole window several times. Each return
    /// to the margin area is followed by CalcCameraProjectionScaling, so the camera matrices fit
    /// the viewport before they are used.
    /// </summary>
    private void amxri()
    {
      // The text lists are emptied first, so an early return below leaves no texts from the
      // previous frame in these fields.
      if (this.m_listSeriesTitlesForView3D != null)
      {
        this.m_listSeriesTitlesForView3D.Clear();
      }
      if (this.m_listAxisBtdisForView3D != null)
      {
        this.m_listAxisBtdisForView3D.Clear();
      }
      // If any of the camera, dimensions, zoom/pan or arrow options, the three primary axes or the
      // feature table is null, the frame ends before any render state is touched.
      if (this.m_rd == null || this.m_view3D == null || this.m_view3D.m_dimensions == null ||
          this.m_view3D.m_camera == null ||
          this.m_view3D.m_zoomPanOptions == null || this.m_view3D.m_orientationArrowsOptions == null ||
          this.m_view3D.XAxisPrimary3D == null || this.m_view3D.YAxisPrimary3D == null ||
          this.m_view3D.ZAxisPrimary3D == null || this._featureNumbers == null)
      {
        return;
      }

      {
        // The device is put back into its 2D drawing state before the 3D states below are applied
        // on top of it.
        this.m_rd.InitializeXYDraw();
        this.ResetRenderStates();
      }

      var rd = this.m_rd;
      var o3D = this.m_view3D;
      if (rd == null || o3D == null || o3D.m_camera == null)
      {
        return;
      }

      this.m_view3D.SetSubNodeOwners(this);

      // Pending legend box icon data is freed once and its bit is cleared, so the freeing happens
      // only on frames where the bit was set.
      if (this.m_view3D.m_enumFreeDrawDataTypeTarget.HasFlag(global::ElvaRo.Common.InternalEnums.FreeDrawDataTypeTarget.LegendBoxIcon))
      {
        this.m_view3D.PendingFreeLegendBoxIconData();

        this.m_view3D.m_enumFreeDrawDataTypeTarget &= ~global::ElvaRo.Common.InternalEnums.FreeDrawDataTypeTarget.LegendBoxIcon;
      }

      // The background fill runs without depth testing and under an empty clip rectangle; the same
      // clip state is restored later for the orientation arrows at window scope.
      rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.ZEnable, global::ElvaRo.RenderingDefinitions.ZBufferType.DontUseZBuffer);
      rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.ShadeMode, ElvaRo.Common.InternalExtensions.InternalExtensions.ToEngineShadeMode(ShadeMode.Gouraud));

      RectangleRD windowViewRD = RectangleRD.Empty;
      rd.SetClipRect(windowViewRD);
      this.DrawBackgroundFill();

      // The result is held unchanged until the end of the method and is then stored as the legend
      // box rendering specs.
      global::tasqk chartPathMat = this.m_view3D.anazk(this.amxbu, this.amxcp);
      rd.SetMargins(this.m_view3D.m_iMarginLeft, this.m_view3D.m_iMarginTop, this.m_view3D.m_iMarginRight,
        this.m_view3D.m_iMarginBottom);

      rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.ZEnable, global::ElvaRo.RenderingDefinitions.ZBufferType.UseZBuffer);
      RectangleRD chartRectRD = this.m_view3D.m_rectfMarginArea;
      // SetViewPort returns the viewport that was active before the call. It is kept in
      // windowViewRD so the full-window viewport can be restored for the orientation arrows and at
      // the end of the frame.
      windowViewRD = rd.SetViewPort(chartRectRD);
      rd.SetClipRect(chartRectRD);
      // Scaling has to be recomputed after the viewport changes and before matViewProjection is
      // passed to the device two lines down.
      this.m_view3D.CalcCameraProjectionScaling();

      rd.PrepareFor3D(this.m_view3D.m_bUseFlatShading);
      rd.SetViewAndProjectionMatrix(this.m_view3D.m_camera.matViewProjection);

      rd.EnableAntiAlias(true);

      // The effect is needed when any surface grid, surface mesh or waterfall series exists, or,
      // as checked next, when a point-line series uses CompactPointsColor.
      int surfaceDataDraws = this.m_view3D.m_listSurfaceGridSeries3D != null ? this.m_view3D.m_listSurfaceGridSeries3D.Count : 0;
      int mySurfaceDataDraws = this.m_view3D.m_listSurfaceMeshSeries3D != null ? this.m_view3D.m_listSurfaceMeshSeries3D.Count : 0;
      int waterFallDraws = this.m_view3D.m_listWaterfallSeries3D != null ? this.m_view3D.m_listWaterfallSeries3D.Count : 0;
      bool bUseTarget = (surfaceDataDraws > 0 || mySurfaceDataDraws > 0 || waterFallDraws > 0);

      if (this.m_view3D.m_listPointLineSeries3D != null && 0 < this.m_view3D.m_listPointLineSeries3D.Count)
      {
        // The scan also attaches owners to series whose owner or chart is null. It stops at the
        // first CompactPointsColor series, so series after that one are not attached here.
        foreach (PointLineSeries3D series in this.m_view3D.m_listPointLineSeries3D)
        {
          if (series.m_owner == null || series.m_chart == null)
          {
            series.SetSubNodeOwners(this.m_view3D);
          }
          if (series.m_pointsType == PointsType3D.CompactPointsColor)
          {
            bUseTarget = true;
            break;
          }
        }
      }
      
      // calculate coloring steps for all surface series
      var surfaceSeriesList = this.m_view3D.GetAll3DSurfaceSeries();
      // i_max is the largest palette step count plus one over all surface series, and a null step
      // list counts as 1. For example, palettes with 3 and 5 steps give i_max = 6. With no surface
      // series it stays 0. It sizes the effect and is also passed to Render3DSeries.
      int i_max = 0;
      foreach (var surface in surfaceSeriesList)
      {
        var steps = surface.m_palette.m_listSteps != null ? surface.m_palette.m_listSteps.Count + 1 : 1;
        if (steps > i_max)
        {
          i_max = steps;
        }
      }

      // Only enabled lights are counted: directional lights in nClassicLights and point lights in
      // nDotLights. These counts choose the effect variant and the data cursor shader ids.
      int nClassicLights = 0; int nCustomLights = 0; int nDotLights = 0;

      var listDynamic = this.m_view3D.m_listLights;
      if (listDynamic != null)
      {
        foreach (var light in listDynamic ?? Enumerable.Empty<ElvaRo.WPF.ChartingMVVM.Views.View3D.Light3D>())
        {
          if (light.m_bEnabled)
          {
            light?.SetSubNodeOwners(this.m_view3D);

            if (light.m_type == LightType.Directional)
            {
              nClassicLights++;
            }
            else if (light.m_type == LightType.PointOfLight)
            {
              nDotLights++;
            }
          }
        }
      }

      this.m_bClipDrawingOnAxesRange = this.m_view3D.m_bClipDrawingOnAxesRange;
      {
        // With auto fit on, the three primary axes take the range from GetAutoFitRange, with v as
        // the first and w as the second argument of each SetRange. This happens only when that
        // call reports success.
        if (this.m_view3D.m_zoomPanOptions.m_bAutoFit)
        {
          PointDouble3D v, w;
          if (this.m_view3D.m_zoomPanOptions.GetAutoFitRange(out v, out w))
          {
            this.m_view3D.XAxisPrimary3D.SetRange(v.X, w.X);

            this.m_view3D.YAxisPrimary3D.SetRange(v.Y, w.Y);

            this.m_view3D.ZAxisPrimary3D.SetRange(v.Z, w.Z);
          }
        }

        if (bUseTarget)
        {
          // The parameters are passed in the order palette step maximum, directional count, point
          // count, custom count. The effect's values are written only when the load succeeded.
          rd.CurrentEffectSet(rd.LoadEffect(EffectFlags.BasicEffect, new int[] { i_max, nClassicLights, nDotLights, nCustomLights }));

          if (rd.CurrentEffectLoaded())
          {
            rd.CurrentEffectSetTechnique(global::tastd.anfys(46512));
            rd.CurrentEffectSetValue(global::tastd.anfys(46500), this.m_view3D.m_camera.matViewProjection);
            rd.CurrentEffectSetValue(global::tastd.anfys(46544), this.m_view3D.m_camera.relativeViewPos);
            
            rd.CurrentEffectSetValue(global::tastd.anfys(46532), 0);

            // Each value is minus half a box extent; for example, a width of 200 gives -100. This
            // matches the clip planes at plus and minus half the dimensions further down.
            rd.CurrentEffectSetValue(global::tastd.anfys(46536), (float)(-this.m_view3D.m_dimensions.m_dWidth / 2.0));
            rd.CurrentEffectSetValue(global::tastd.anfys(46581), (float)(-this.m_view3D.m_dimensions.m_dHeight / 2.0));
            rd.CurrentEffectSetValue(global::tastd.anfys(46578), (float)(-this.m_view3D.m_dimensions.m_dDepth / 2.0));
            rd.CurrentEffectSetValue(global::tastd.anfys(46591), this.m_bClipDrawingOnAxesRange ? 1 : 0);

            rd.CurrentEffectCommitChanges();

            amxrr(this.m_view3D);
          }
        }

        // One/Zero blending makes the source replace the destination while the frame box and axes
        // are drawn; normal alpha blending is switched on right after them.
        rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.SourceBlend, global::ElvaRo.RenderingDefinitions.BlendOption.One);
        rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.DestinationBlend, global::ElvaRo.RenderingDefinitions.BlendOption.Zero);
      }

      this.DrawFrameBox();

      System.Collections.Generic.List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> axisTexts;
      // Axis texts are collected into axisTexts instead of being drawn here, and are stored in a
      // field at the end of the frame.
      this.DrawAxes3D(out axisTexts);

      rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.SourceBlend, global::ElvaRo.RenderingDefinitions.BlendOption.SourceAlpha);
      rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.DestinationBlend, global::ElvaRo.RenderingDefinitions.BlendOption.InverseSourceAlpha);

      // Walls are sorted again only when the dirty flag is set; otherwise the previous
      // m_listWallsSorted is reused.
      if (this.m_view3D.m_bSortingDirtyInternal)
      {
        // Holds the smallest squared distance from the camera to any point returned by amxrt. It
        // stays at float.MaxValue when that list is empty.
        this.m_view3D.m_fSeriesBoundingBoxClosestDistanceSq = float.MaxValue;
        float targetSquare = float.MaxValue;

        var pointsArray = this.amxrt();

        foreach (var point in pointsArray)
        {
          targetSquare = (float)global::SharpDX.Vector3.DistanceSquared(point, this.m_view3D.m_camera.relativeViewPos);

          if (targetSquare < this.m_view3D.m_fSeriesBoundingBoxClosestDistanceSq)
          {
            this.m_view3D.m_fSeriesBoundingBoxClosestDistanceSq = targetSquare;
          }
        }

        // Each visible wall gets its owner set, is added in the fixed order back, front, bottom,
        // top, left, right, and has its resources rebuilt if flagged, before SortWalls orders the
        // list against the closest distance.
        var closestToCamAndVisiableWalls = new List<WallBase>();
        if (null != this.m_view3D.m_wallBack && this.m_view3D.m_wallBack.m_bVisible)
        {
          this.m_view3D.m_wallBack.SetSubNodeOwners(this.m_view3D);

          closestToCamAndVisiableWalls.Add(this.m_view3D.m_wallBack);

          if (this.m_view3D.m_wallBack.m_bRecalculateRequired)
          {
            this.m_view3D.m_wallBack.Resources_Rebuild();
          }
        }
        if (null != this.m_view3D.m_wallFront && this.m_view3D.m_wallFront.m_bVisible)
        {
          this.m_view3D.m_wallFront.SetSubNodeOwners(this.m_view3D);

          closestToCamAndVisiableWalls.Add(this.m_view3D.m_wallFront);

          if (this.m_view3D.m_wallFront.m_bRecalculateRequired)
          {
            this.m_view3D.m_wallFront.Resources_Rebuild();
          }
        }

        if (null != this.m_view3D.m_wallBottom && this.m_view3D.m_wallBottom.m_bVisible)
        {
          this.m_view3D.m_wallBottom.SetSubNodeOwners(this.m_view3D);

          closestToCamAndVisiableWalls.Add(this.m_view3D.m_wallBottom);

          if (this.m_view3D.m_wallBottom.m_bRecalculateRequired)
          {
            this.m_view3D.m_wallBottom.Resources_Rebuild();
          }
        }
        if (null != this.m_view3D.m_wallTop && this.m_view3D.m_wallTop.m_bVisible)
        {
          this.m_view3D.m_wallTop.SetSubNodeOwners(this.m_view3D);

          closestToCamAndVisiableWalls.Add(this.m_view3D.m_wallTop);

          if (this.m_view3D.m_wallTop.m_bRecalculateRequired)
          {
            this.m_view3D.m_wallTop.Resources_Rebuild();
          }
        }
        if (null != this.m_view3D.m_wallLeft && this.m_view3D.m_wallLeft.m_bVisible)
        {
          this.m_view3D.m_wallLeft.SetSubNodeOwners(this.m_view3D);

          closestToCamAndVisiableWalls.Add(this.m_view3D.m_wallLeft);

          if (this.m_view3D.m_wallLeft.m_bRecalculateRequired)
          {
            this.m_view3D.m_wallLeft.Resources_Rebuild();
          }
        }
        if (null != this.m_view3D.m_wallRight && this.m_view3D.m_wallRight.m_bVisible)
        {
          this.m_view3D.m_wallRight.SetSubNodeOwners(this.m_view3D);

          closestToCamAndVisiableWalls.Add(this.m_view3D.m_wallRight);

          if (this.m_view3D.m_wallRight.m_bRecalculateRequired)
          {
            this.m_view3D.m_wallRight.Resources_Rebuild();
          }
        }

        // The flag is cleared only after SortWalls returns, so a throw inside it leaves the flag
        // set for the next frame.
        this.m_view3D.m_listWallsSorted = this.SortWalls(closestToCamAndVisiableWalls, this.m_view3D.m_fSeriesBoundingBoxClosestDistanceSq);
        this.m_view3D.m_bSortingDirtyInternal = false;
      }


      rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.Lighting, true);

      // The first wall pass runs before the clip planes are configured below; the second pass,
      // DrawWalls(true), runs after the rectangles and polygons.
      this.DrawWalls(false);

      // The six planes bound a box centred on the origin at half the width, height and depth; for
      // example, a width of 200 keeps -100 <= x <= 100. The mask (1 << 6) - 1 = 63 enables planes
      // 0 to 5.
      if (this.m_bClipDrawingOnAxesRange)
      {
        rd.SetClipPlane(0, new RawVector4(-1f, 0, 0, (float)(this.m_view3D.m_dimensions.m_dWidth / 2.0))); // -x
        rd.SetClipPlane(1, new RawVector4(1f, 0, 0, (float)(this.m_view3D.m_dimensions.m_dWidth / 2.0))); // +x
        rd.SetClipPlane(2, new RawVector4(0, 0, -1f, (float)(this.m_view3D.m_dimensions.m_dDepth / 2.0))); // -z
        rd.SetClipPlane(3, new RawVector4(0, 0, 1f, (float)(this.m_view3D.m_dimensions.m_dDepth / 2.0))); // +z
        rd.SetClipPlane(4, new RawVector4(0, -1, 0, (float)(this.m_view3D.m_dimensions.m_dHeight / 2.0))); // -y
        rd.SetClipPlane(5, new RawVector4(0, 1, 0, (float)(this.m_view3D.m_dimensions.m_dHeight / 2.0))); // +y

        int clipPlanes = (1 << 6) - 1;

        rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.ClipPlaneEnable, clipPlanes);
      }
      else
      {
        rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.ClipPlaneEnable, 0);
      }
      
      // dle stays null unless feature 10 is enabled. In that case Render3DSeries fills it, and it
      // becomes the stored series titles list.
      System.Collections.Generic.List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> dle = null;

      rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.Lighting, true);
      if (this._featureNumbers[10] > 0)
      {
        // Mesh models are drawn in two groups, split by their rendering order setting, one before
        // and one after the series.
        this.DrawMeshModels(MeshModelRenderingOrder.BeforeSeries);

        dle = new System.Collections.Generic.List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
        this.Render3DSeries(out dle, i_max, nClassicLights, nDotLights);

        this.DrawMeshModels(MeshModelRenderingOrder.AfterSeries);
        rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.ZEnable, global::ElvaRo.RenderingDefinitions.ZBufferType.UseZBuffer);
      }

      // When an effect is loaded, three of its colour parameters are reset after the series pass:
      // to opaque white, opaque black and opaque white.
      if (rd.CurrentEffectLoaded())
      {
        rd.CurrentEffectSetValue(global::tastd.anfys(46562), new RawColor4(1f, 1f, 1f, 1f));
        rd.CurrentEffectSetValue(global::tastd.anfys(46359), new RawColor4(0f, 0f, 0f, 1f));
        rd.CurrentEffectSetValue(global::tastd.anfys(46341), new RawColor4(1f, 1f, 1f, 1));
        rd.CurrentEffectCommitChanges();
      }

      // restore render target and viewport
      rd.SetViewPort(chartRectRD);
      rd.SetClipRect(chartRectRD);
      // Each return to the margin-area viewport is followed by this recalculation and a fresh
      // view-projection matrix for the device.
      this.m_view3D.CalcCameraProjectionScaling();
      
      rd.SetViewAndProjectionMatrix(this.m_view3D.m_camera.matViewProjection);

      if (this._featureNumbers[10] > 0)
      {
        rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.Lighting, true);

        this.DrawRectangles3D();

        this.DrawPolygons3D();
      }

      // Clipping is switched off here, so the second DrawWalls pass and the highlights are drawn
      // outside the axis box as well.
      if (this.m_bClipDrawingOnAxesRange)
      {
        rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.ClipPlaneEnable, 0);
      }

      rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.Lighting, true);
      this.DrawWalls(true);

      if (this._featureNumbers[10] > 0)
      {
        this.DrawZoomBox3D();
      }

      // Depth testing is turned off, and the full-window viewport with an empty clip rectangle is
      // restored. The orientation arrows then position themselves in window pixels from the client
      // size.
      rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.ZEnable, global::ElvaRo.RenderingDefinitions.ZBufferType.DontUseZBuffer);



      rd.SetViewPort(windowViewRD);

      rd.SetClipRect(RectangleRD.Empty);

      if (this.m_view3D.m_orientationArrowsOptions.m_bArrowVisible)
      {
        this.DrawOrientationArrows();
      }

      // The margin-area viewport and camera scaling are restored for the volume models, which draw
      // with counterclockwise culling.
      rd.SetViewPort(chartRectRD);
      rd.SetClipRect(chartRectRD);
      this.m_view3D.CalcCameraProjectionScaling();

      rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.CullMode, global::ElvaRo.RenderingDefinitions.Cull.Counterclockwise);
      if (this._featureNumbers[17] > 0)
      {
        this.RenderVolumeModels();
      }

      rd.SetViewPort(windowViewRD);

      // These are the frame's outputs. The series titles list is null when feature 10 is off.
      this.m_rectClipWithMarginsForView3D = chartRectRD;
      this.m_rectOrigViewPortForView3D = windowViewRD;
      this.m_listSeriesTitlesForView3D = dle;
      this.m_listAxisBtdisForView3D = axisTexts;
      this.m_legendBoxRenderingSpecsForView3D = chartPathMat;

      // The device goes back to 2D drawing before RenderContent, which runs only when
      // m_bUsedOITBlending is false.
      rd.InitializeXYDraw();

      if (!this.m_bUsedOITBlending)
      {
        this.RenderContent();
      }

      if (rd != null && rd.IsValidDevice() && o3D != null)
      {
        // While the mouse is over the chart, the data cursor is updated at the last device event
        // position, using the same light counts that chose the effect.
        if (this.m_bMouseIsOver)
        {
          PointFloat xy = new PointFloat((float)this.m_d2UserInteractiveDeviceEventCoord.X, (float)this.m_d2UserInteractiveDeviceEventCoord.Y);
          o3D.m_dataCursor.SetShaderProgramIds(0, nClassicLights, nDotLights);
          this.UpdateDataCursor(o3D.m_dataCursor, xy, false);
        }
      }

      // Scaling is recomputed once more before margin change listeners are notified.
      o3D.CalcCameraProjectionScaling();

      o3D.FireMarginChangeEvent();
    }

    /// <summary>
    /// Draws X, Y and Z arrows that keep a fixed pixel length, anchored near the lower-left corner
    /// of the window. The orthographic camera matrices replace the normal ones for the duration of
    /// the call and are restored at the end.
    /// </summary>
    private void DrawOrientationArrows()
    {
      var rd = this.m_rd;

      rd.SetTransform(global::ElvaRo.RenderingDefinitions.TransformState.View, this.m_view3D.m_camera.matView);
      // The current projection and view-projection are saved for restoring at the end. While they
      // are replaced, the screen conversions below use the orthographic view.
      global::SharpDX.Matrix savedCameraWorldTransform = this.m_view3D.m_camera.matProjection;
      rd.SetTransform(global::ElvaRo.RenderingDefinitions.TransformState.Projection, this.m_view3D.m_camera.matProjectionLegacyOrthographic);
      global::SharpDX.Matrix savedCameraViewTransform = this.m_view3D.m_camera.matViewProjection;
      this.m_view3D.m_camera.matViewProjection = this.m_view3D.m_camera.matViewForLegacyOrthographic;

      float arrowLength = (float)this.m_view3D.m_orientationArrowsOptions.m_dArrowLength;
      float margin = 10.0f;
      // The anchor in window pixels sits the arrow length plus a 10-pixel margin inside the left
      // and bottom chart margins. For example, length 50, left margin 40, client height 600 and
      // bottom margin 30 give (100, 510).
      global::SharpDX.Vector2 vectorWin =
        new global::SharpDX.Vector2(arrowLength + margin + this.m_view3D.m_iMarginLeft,
          this.m_iClientSizeH - arrowLength - margin - this.m_view3D.m_iMarginBottom);
      global::SharpDX.Vector3 vectorWin1 = new global::SharpDX.Vector3(vectorWin.X, vectorWin.Y, 0f);
      global::SharpDX.Vector3 vectorWin2 = new global::SharpDX.Vector3(vectorWin.X, vectorWin.Y, 1f);
      // Unprojecting the anchor at depths 0 and 1 gives the near point and the ray direction
      // through it; the arrows start 100 world units along that ray from the near point.
      global::SharpDX.Vector3 nearWorld =
        global::SharpDX.Vector3.Unproject(vectorWin1, 0, 0, this.m_iClientSizeW, this.m_iClientSizeH, 0, 1.0f, this.m_view3D.m_camera.matViewProjection);
      global::SharpDX.Vector3 farWorld =
        global::SharpDX.Vector3.Unproject(vectorWin2, 0, 0, this.m_iClientSizeW, this.m_iClientSizeH, 0, 1.0f,
          this.m_view3D.m_camera.matViewProjection) -
        nearWorld;
      farWorld.Normalize();
      global::SharpDX.Vector3 farWorldFixed = nearWorld + farWorld * 100;

      var listDynamic = amxrn(this.m_activeView3D);

      rd.SetLighting(listDynamic, this.m_activeView3D.m_camera.relativeViewPos);

      this.SetExportRenderStates(false);
      rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.ZEnable, true);

      // The on-screen length of a 10-unit step along each world axis is measured at the arrow
      // origin. The longest of the three lengths sets the arrow scale, so the arrows keep their
      // pixel size under any rotation.
      float toleranceStep = 10.0f;
      global::SharpDX.Vector2 v0l = this.m_activeView3D.Convert3DWorldCoordToScreenCoordVector(new Vector3(farWorldFixed.X - toleranceStep / 2, farWorldFixed.Y, farWorldFixed.Z), false);
      global::SharpDX.Vector2 v0r = this.m_activeView3D.Convert3DWorldCoordToScreenCoordVector(new Vector3(farWorldFixed.X + toleranceStep / 2, farWorldFixed.Y, farWorldFixed.Z), false);

      global::SharpDX.Vector2 v1d = this.m_activeView3D.Convert3DWorldCoordToScreenCoordVector(new Vector3(farWorldFixed.X, farWorldFixed.Y - toleranceStep / 2, farWorldFixed.Z), false);
      global::SharpDX.Vector2 v1u = this.m_activeView3D.Convert3DWorldCoordToScreenCoordVector(new Vector3(farWorldFixed.X, farWorldFixed.Y + toleranceStep / 2, farWorldFixed.Z), false);

      global::SharpDX.Vector2 v2b = this.m_activeView3D.Convert3DWorldCoordToScreenCoordVector(new Vector3(farWorldFixed.X, farWorldFixed.Y, farWorldFixed.Z - toleranceStep / 2), false);
      global::SharpDX.Vector2 v2u = this.m_activeView3D.Convert3DWorldCoordToScreenCoordVector(new Vector3(farWorldFixed.X, farWorldFixed.Y, farWorldFixed.Z + toleranceStep / 2), false);

      double distX = (v0r.X - v0l.X) * (v0r.X - v0l.X) + (v0r.Y - v0l.Y) * (v0r.Y - v0l.Y);
      double distY = (v1u.X - v1d.X) * (v1u.X - v1d.X) + (v1u.Y - v1d.Y) * (v1u.Y - v1d.Y);
      double distZ = (v2u.X - v2b.X) * (v2u.X - v2b.X) + (v2u.Y - v2b.Y) * (v2u.Y - v2b.Y);
      // Ties go to the later axis: distX equal to distY leads to comparing distY with distZ, and
      // distY equal to distZ picks Z.
      double longestWinDistance;
      if (distX > distY)
      {
        if (distX > distZ)
        {
          longestWinDistance = Math.Sqrt(distX);
        }
        else
        {
          longestWinDistance = Math.Sqrt(distZ);
        }
      }
      else if (distY > distZ)
      {
        longestWinDistance = Math.Sqrt(distY);
      }
      else
      {
        longestWinDistance = Math.Sqrt(distZ);
      }

      // Pixels are turned back into world units: arrow length times 10 units per
      // longestWinDistance pixels. For example, length 50 with a 10-unit step spanning 25 pixels
      // gives a shaft of 20 units.
      float arrowWidthClip = (arrowLength * toleranceStep / (float)longestWinDistance);
      // The head value is derived the same way from m_dArrowWidth. The cones below take three
      // times it, plus a fifth of the shaft length.
      float arrowHeadLength = (float)this.m_view3D.m_orientationArrowsOptions.m_dArrowWidth * toleranceStep / (float)longestWinDistance;

      Vector3[] inPoints = new Vector3[2];

      inPoints[0] = farWorldFixed;
      inPoints[1] = farWorldFixed + new Vector3(arrowWidthClip, 0, 0); //xAxis

      Vector3[] inPoints2 = new Vector3[2];
      inPoints2[0] = farWorldFixed;
      inPoints2[1] = farWorldFixed + new Vector3(0, arrowWidthClip, 0); //yAxis

      Vector3[] inPoints3 = new Vector3[2];
      inPoints3[0] = farWorldFixed;
      inPoints3[1] = farWorldFixed + new Vector3(0, 0, arrowWidthClip); //zAxis

      global::ElvaRo.RenderingEngine.DrawData model1 = rd.MakeLineDrawData3D(inPoints, true, arrowHeadLength, global::ElvaRo.RenderingDefinitions.LineOptimization.Normal, global::ElvaRo.RenderingDefinitions.LinePattern.Solid, 1,
        global::ElvaRo.RenderingDefinitions.LineAntialias.None, this.m_view3D.m_orientationArrowsOptions.m_colorArrowX, global::ElvaRo.RenderingDefinitions.LineJointMitering.Mitered);
      global::ElvaRo.RenderingEngine.DrawData model2 = rd.MakeLineDrawData3D(inPoints2, true, arrowHeadLength, global::ElvaRo.RenderingDefinitions.LineOptimization.Normal, global::ElvaRo.RenderingDefinitions.LinePattern.Solid, 1,
        global::ElvaRo.RenderingDefinitions.LineAntialias.None, this.m_view3D.m_orientationArrowsOptions.m_colorArrowY, global::ElvaRo.RenderingDefinitions.LineJointMitering.Mitered);
      global::ElvaRo.RenderingEngine.DrawData model3 = rd.MakeLineDrawData3D(inPoints3, true, arrowHeadLength, global::ElvaRo.RenderingDefinitions.LineOptimization.Normal, global::ElvaRo.RenderingDefinitions.LinePattern.Solid, 1,
        global::ElvaRo.RenderingDefinitions.LineAntialias.None, this.m_view3D.m_orientationArrowsOptions.m_colorArrowZ, global::ElvaRo.RenderingDefinitions.LineJointMitering.Mitered);

      // The Y cone is not rotated, so the cone's own axis is +Y. The X cone turns -90 degrees
      // about Z onto +X, the Z cone turns +90 degrees about X onto +Z, and each is then moved to
      // its shaft tip.
      global::SharpDX.Matrix finalRotationArrow1 = global::SharpDX.Matrix.RotationZ((float)-Math.PI / 2) *
                                                  global::SharpDX.Matrix.Translation(inPoints[1]);
      global::ElvaRo.RenderingEngine.DrawData model4 = rd.MakeConeDrawData3D(arrowHeadLength * 3.0f, arrowWidthClip / 5.0f, 20, finalRotationArrow1,
        this.m_view3D.m_orientationArrowsOptions.m_colorArrowX);

      global::SharpDX.Matrix finalRotationArrow2 = global::SharpDX.Matrix.Translation(inPoints2[1]);
      global::ElvaRo.RenderingEngine.DrawData model5 = rd.MakeConeDrawData3D(arrowHeadLength * 3.0f, arrowWidthClip / 5.0f, 20, finalRotationArrow2,
        this.m_view3D.m_orientationArrowsOptions.m_colorArrowY);

      global::SharpDX.Matrix finalRotationArrow3 = global::SharpDX.Matrix.RotationX((float)Math.PI / 2) *
                                                  global::SharpDX.Matrix.Translation(inPoints3[1]);
      global::ElvaRo.RenderingEngine.DrawData model6 = rd.MakeConeDrawData3D(arrowHeadLength * 3.0f, arrowWidthClip / 5.0f, 20, finalRotationArrow3,
        this.m_view3D.m_orientationArrowsOptions.m_colorArrowZ);

      // Shafts are drawn before heads. All six draw data objects are then disposed, because they
      // are rebuilt on every call.
      rd.DrawWith3DDrawData(model1);
      rd.DrawWith3DDrawData(model2);
      rd.DrawWith3DDrawData(model3);

      rd.DrawWith3DDrawData(model4);
      rd.DrawWith3DDrawData(model5);
      rd.DrawWith3DDrawData(model6);

      global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref model1);
      global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref model2);
      global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref model3);
      global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref model4);
      global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref model5);
      global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref model6);

      // Undoes what the method changed: lights off, the saved projection and view-projection put
      // back, and depth testing off again as it was on entry.
      rd.DisableLights();
      rd.SetTransform(global::ElvaRo.RenderingDefinitions.TransformState.Projection, savedCameraWorldTransform);
      this.m_view3D.m_camera.matViewProjection = savedCameraViewTransform;
      rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.ZEnable, false);
    }

    /// <summary>
    /// Nothing is drawn when m_eZoomBoxStyle is 0 or when the zoom box has no draw data. The zoom
    /// box colour is used as the diffuse material, and culling is off so both faces show.
    /// </summary>
    private void DrawZoomBox3D()
    {
      if (this.m_view3D == null || this.m_view3D.m_eZoomBoxStyle == 0)
      {
        return;
      }

      if (this.m_view3D.m_ddZoomBox != null)
      {
        var listDynamic = amxrn(this.m_view3D);
        this.m_rd.SetLighting(listDynamic, this.m_view3D.m_camera.relativeViewPos);

        this.m_rd.SetTransform(global::ElvaRo.RenderingDefinitions.TransformState.View, this.m_view3D.m_camera.matView);
        this.m_rd.SetTransform(global::ElvaRo.RenderingDefinitions.TransformState.Projection, this.m_view3D.m_camera.matProjection);
        this.m_rd.SetTransform(global::ElvaRo.RenderingDefinitions.TransformState.World, global::SharpDX.Matrix.Identity);

        this.m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.SpecularEnable, true);
        this.m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.CullMode, global::ElvaRo.RenderingDefinitions.Cull.None);

        var chyData = new RenderingEngineBase.Material();
        // highlight color
        chyData.m_diffuseColor = this.m_view3D.m_zoomPanOptions.m_colorZoomBox;
        this.m_rd.SetMaterial(chyData);

        // The filled box is skipped when the zoom box colour has zero alpha, but the edge is drawn
        // in either case.
        if (0 < this.m_view3D.m_zoomPanOptions.m_colorZoomBox.A)
        {
          this.m_rd.DrawWith3DDrawData(this.m_view3D.m_ddZoomBox);
        }
        this.m_rd.DrawWith3DDrawData(this.m_view3D.m_ddZoomBoxEdge);

        // Specular, ambient, material, lights and culling are reset to the same values the other
        // helpers here leave behind.
        this.m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.SpecularEnable, false);

        this.m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.Ambient, RenderingDefinitions.ColorRD.Black.ToArgb());

        this.m_rd.SetMaterial(this.m_view3D.m_materialDefault);

        this.m_rd.DisableLights();

        this.m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.CullMode, global::ElvaRo.RenderingDefinitions.Cull.Counterclockwise);
      }
    }

    /// <summary>
    /// Visible rectangles are split into opaque and transparent; a rectangle is transparent when
    /// its material's diffuse alpha or its image alpha is below 255. Rectangles flagged for a fill
    /// update get their owner set and their draw data regenerated before drawing.
    /// </summary>
    private void DrawRectangles3D()
    {
			int rectCount = 0;
			var rectangles3DTransparent = new List<Rectangle3D>(m_view3D.m_listRectangles != null ? m_view3D.m_listRectangles.Count : 0);
			var rectangles3DOpaque = new List<Rectangle3D>(m_view3D.m_listRectangles != null ? m_view3D.m_listRectangles.Count : 0);

			if (m_view3D.m_listRectangles != null)
			{
				foreach (var rectangle in m_view3D.m_listRectangles)
				{
					if (rectangle.m_bVisible)
					{
						if (rectangle.m_rectangleFill.m_material.DiffuseColor.A < 255 || rectangle.m_rectangleFill.m_iImageAlpha < 255)
							rectangles3DTransparent.Add(rectangle);
						else
							rectangles3DOpaque.Add(rectangle);

						if (rectangle.m_rectangleFillNeesUpdate)
						{
							rectangle.SetSubNodeOwners(m_view3D);
							rectangle.GenerateDrawData();
						}

						rectCount++;
					}
				}
			}

			// With no visible rectangle, the method returns before changing any device state.
			if (rectCount == 0)
				return;

			var Lights = amxrn(m_view3D);
			m_rd.SetLighting(Lights, m_view3D.m_camera.relativeViewPos);

			m_rd.SetTransform(TransformState.View, m_view3D.m_camera.matView);
			m_rd.SetTransform(TransformState.Projection, m_view3D.m_camera.matProjection);

			m_rd.SetRenderState(RenderState.SpecularEnable, true);
			m_rd.SetRenderState(RenderState.CullMode, Cull.None);
			// Wrap addressing and linear filtering are set once for all rectangles. Image fills
			// set linear filtering again and reset it to none after their draw.
			m_rd.SetSamplerState(0, SamplerState.AddressU, TextureAddress.Wrap);
			m_rd.SetSamplerState(0, SamplerState.AddressV, TextureAddress.Wrap);
			m_rd.SetSamplerState(0, SamplerState.AddressW, TextureAddress.Wrap);
			m_rd.SetSamplerState(0, SamplerState.MinFilter, TextureFilter.Linear);
			m_rd.SetSamplerState(0, SamplerState.MagFilter, TextureFilter.Linear);
			m_rd.EnableAntiAlias(true);

			// Sort the rectangles closest distance from camera to rectangle center.
			var comparer = new Comparison<Rectangle3D>((rectangle1, rectangle2) => CompareRectanglesByDistance(rectangle1, rectangle2));
			rectangles3DTransparent.Sort(comparer);
			// Transparent rectangles are appended after the opaque ones, in distance order, so
			// they blend over what is already drawn.
			rectangles3DOpaque.AddRange(rectangles3DTransparent);
			foreach (var rectangle in rectangles3DOpaque)
			{
				rectangle.UpdateOrientation(m_view3D);
				bool bOITBlending = false;
				// PrepareItemRenderingMode may turn on OIT blending through the ref flag;
				// RestoreOITBlending undoes it after this rectangle.
				PrepareItemRenderingMode(rectangle, ref bOITBlending, new [] { rectangle.m_drawData }, true);
				m_rd.SetTransform(TransformState.World, rectangle.m_rectangleOrientation);
			
				var fill = rectangle.m_rectangleFill;
				int iImageAlpha = 255;
				if (fill.m_bUseImage)
				{
					m_rd.SetRenderState(RenderState.AlphaBlendEnable, true);
					m_rd.SetRenderState(RenderState.SourceBlendAlpha, BlendOption.SourceAlpha);
					m_rd.SetRenderState(RenderState.DestinationBlendAlpha, BlendOption.InverseSourceAlpha);
					m_rd.SetRenderState(RenderState.BlendOperationAlpha, BlendOperation.Add);
					m_rd.SetSamplerState(0, SamplerState.MinFilter, TextureFilter.Linear);
					m_rd.SetSamplerState(0, SamplerState.MagFilter, TextureFilter.Linear);

					// A texture is created only when an image exists and the held id is negative
					// or disposed. It is built with the fill's image alpha.
					if (fill.m_image != null && (fill.m_texture < 0 || m_rd.IsTextureDisposed(fill.m_texture)))
						fill.m_texture = m_rd.CreateTexture(fill.m_bitmapData, fill.m_iImageAlpha);

					m_rd.SetTexture(0, fill.m_texture);

					iImageAlpha = fill.m_iImageAlpha;
				}
				else
				{
					m_rd.SetTexture(0, -1);
				}

				// Highlighted rectangles get a new material whose emissive colour blends toward
				// the highlight colour. Blink uses the blink gradient and adds one to
				// m_iActiveEffectCount, Simple uses the default highlight gradient, and any other
				// mode keeps the original emissive colour.
				if (rectangle.IsHighlighted())
				{
					var originalMaterial = fill.m_material.m_material;
					ColorRD highlightColor = originalMaterial.m_emissiveColor;
					if (rectangle.m_mouseHighlight == Highlight.Blink)
					{
						++m_iActiveEffectCount;
						highlightColor = m_colorBlinkGradient;
					}
					else if (rectangle.m_mouseHighlight == Highlight.Simple)
					{
						highlightColor = DefaultColors.SimpleHighlightGradient.ToColorRD();
					}

					// Apply highlight colors to original material.
					var newMaterial = default(RenderingEngineBase.Material);
					newMaterial.m_ambientColor = originalMaterial.m_ambientColor;
					newMaterial.m_diffuseColor = originalMaterial.m_diffuseColor;
					// The highlight colour is mixed at 50 into the original emissive colour.
					newMaterial.m_emissiveColor = originalMaterial.m_emissiveColor.CalculateGradient(highlightColor, 50);
					newMaterial.m_fSpecularPower = originalMaterial.m_fSpecularPower;
					newMaterial.m_specularColor = originalMaterial.m_specularColor;

					// An image alpha below 255 replaces the diffuse alpha; for example, 128 gives
					// a half-transparent tint.
					if (iImageAlpha < 255)
						newMaterial.m_diffuseColor = ColorRD.FromArgb(iImageAlpha, newMaterial.m_diffuseColor);
					
					m_rd.SetMaterial(newMaterial);
				}
				else 
				{
					// This path edits the shared fill material in place for SetMaterial and then
					// writes back the saved diffuse colour, so the stored material keeps its own
					// alpha.
					var originalMaterial = fill.m_material.m_material.m_diffuseColor;
					if (iImageAlpha < 255)
						fill.m_material.m_material.m_diffuseColor = ColorRD.FromArgb(iImageAlpha, fill.m_material.m_material.m_diffuseColor);
					
					m_rd.SetMaterial(fill.m_material.m_material);

					fill.m_material.m_material.m_diffuseColor = originalMaterial;
				}

				m_rd.DrawWith3DDrawData(rectangle.m_drawData);

				if (fill.m_bUseImage)
				{
					m_rd.SetSamplerState(0, SamplerState.MinFilter, TextureFilter.None);
					m_rd.SetSamplerState(0, SamplerState.MagFilter, TextureFilter.None);
				}

				RestoreOITBlending(bOITBlending);
			}

			// After the loop, shared state is reset: no texture, identity world, specular off,
			// black ambient, default material, lights off and counterclockwise culling.
			m_rd.SetTexture(0, -1);
			m_rd.SetTransform(TransformState.World, m_mtxIdentity);
			m_rd.SetRenderState(RenderState.SpecularEnable, false);
			m_rd.SetRenderState(RenderState.Ambient, ColorRD.Black.ToArgb());
			m_rd.SetMaterial(m_view3D.m_materialDefault);
			m_rd.DisableLights();
			m_rd.SetRenderState(RenderState.CullMode, Cull.Counterclockwise);
		}

    /// <summary>
    /// Builds a new rendering light list from the view's enabled lights only, copying type,
    /// colours, target, location and the spotlight and attenuation values field by field. It
    /// returns an empty list when the view has no lights. The light type is cast by its numeric
    /// value, so the two LightType enums must agree.
    /// </summary>
    internal static ElvaRo.WPF.BindableCharting.RDLight3DList amxrn(View3DBase view)
    {
      var lights = new ElvaRo.WPF.BindableCharting.RDLight3DList();

      if (view.m_listLights != null)
      {
        var listOfLights = view.m_listLights;
        foreach (var light in listOfLights ?? Enumerable.Empty<ElvaRo.WPF.ChartingMVVM.Views.View3D.Light3D>())
        {
          if (light.m_bEnabled)
          {
            lights.Add(new ElvaRo.RenderingDefinitions.Light3D(light.m_bEnabled, (ElvaRo.RenderingDefinitions.LightType)light.m_type, light.m_ARGBamb, light.m_ARGBdiff, light.m_ARGBspec,
              new ElvaRo.RenderingDefinitions.PointDouble3D(light.m_target.X, light.m_target.Y, light.m_target.Z),
              light.m_bLocationFromCamera,
              new ElvaRo.RenderingDefinitions.PointDouble3D(light.m_location.X, light.m_location.Y, light.m_location.Z),
              light.m_dSpotlightDistribution,
              light.m_dSpotlightConeAngle, light.m_dAttn0, light.m_dAttn1, light.m_dAttn2));
          }
        }
      }

      return lights;
    }

    #endregion
  }
}
