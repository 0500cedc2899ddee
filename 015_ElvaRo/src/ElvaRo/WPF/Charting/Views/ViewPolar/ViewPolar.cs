/*
 * Implements a polar chart view that owns the polar axes and the polar data cursor, and routes
 * pointer and wheel input to axes, line series and area series. Every handler asks the base view
 * first. m_iAxisCount holds the axis count last handled; when the list length differs from it,
 * CheckAxisCountState frees axis draw data, spreads the axes' start angles and runs
 * HandleViewChanged. HandleViewChanged recomputes each axis's diameter from the zoomed natural
 * diameter, shrinking it by the label height of the axis before. CalcLegendBoxLayout measures
 * legend entries into rows and columns.
 */
using System;
using System.Linq;
using System.Windows;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Controls;
using ElvaRo.WPF.Charting.Views;
using ElvaRo.WPF.Charting.Views.ViewXY;
using ElvaRo.WPF.Charting.Views.ViewRound;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting.Titles;
using ElvaRo.WPF.Charting.SeriesPolar;
using ElvaRo.WPF.Charting.EventMarkers;
using ElvaRo.WPF.Charting.DataCursor;

namespace ElvaRo.WPF.Charting.Views.ViewPolar
{
  /// <summary>
  /// The <see cref="ViewPolar"/> class specifies the polar view parameters.
  /// </summary>
  [Serializable]
  public class ViewPolar : ViewPolarBase
  {
      // Fields that this class reads and writes and that none of its files declared.
      internal double m_fDiameterAxisRoundPx;

      // Fields that this class reads and writes and that none of its files declared.
      internal double currentZoomedDiameter;
      /// <summary>
      /// Half of m_fDiameterAxisRoundPx, stored as a float at the end of each HandleViewChanged
      /// pass.
      /// </summary>
      internal float m_fDiameterAxisRound;

    #region Attributes

    /// <summary>
    /// Axis count as last handled. SetNewParent and UpdateViewItemCount compare it with the list
    /// length to detect added or removed axes. It is not serialized; CreateAxes sets it again after
    /// construction.
    /// </summary>
    [NonSerialized]
    protected int m_iAxisCount = 0;

    /// <summary>
    /// The view owns this cursor. It is disposed in Dispose, and by HandleDataCursor when another
    /// instance replaces it.
    /// </summary>
    internal DataCursorPolar m_dataCursor = null;

    /// <summary>
    /// When true, UpdateAxesPlacements spreads the axes evenly around the circle. When false, every
    /// axis gets start angle 0.
    /// </summary>
    internal bool m_bAxisAutoPlacement = true;

    /// <summary>
    /// List of polar axes.
    /// </summary>
    internal AxisPolarList m_listAxesPolar = new AxisPolarList();

    #endregion

    #region Construction

    public ViewPolar() {}

    public ViewPolar(LightningChart owner) : base(owner)
    {
    }

    /// <summary>
    /// Axes and the data cursor are created before the base step, so m_listAxesPolar and
    /// m_dataCursor are already set when base.Construct runs.
    /// </summary>
    protected override void Construct()
    {
      CreateAxes();
      CreateDataCursor();

      base.Construct();
    }

    internal override void CreateDataCursor()
    {
      m_dataCursor = new DataCursor.DataCursorPolar(this);
    }

    /// <summary>
    /// Only a disposing call releases the axes and the cursor. The fields are set to null in both
    /// cases, so later code in this class sees them as null.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (m_listAxesPolar != null)
          global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeAllAndClear(m_listAxesPolar);

        //Dispose data cursor
        if (m_dataCursor != null)
          m_dataCursor.Dispose();
      }
      m_listAxesPolar = null;
      m_dataCursor = null;
      CleanUpDataCursorDrawData(disposing);

      base.Dispose(disposing);
    }

    /// <summary>
    /// Each axis is re-parented to this view, and the results are ORed so any one change makes the
    /// call report true. The axis-count check runs only when the list length differs from
    /// m_iAxisCount, and ret is returned in every case.
    /// </summary>
    internal override bool SetNewParent(IChartNodeInt sender)
    {
      bool ret = base.SetNewParent(sender);
      if (m_listAxesPolar != null)
        foreach (AxisPolar axis in m_listAxesPolar)
          ret |= axis.SetNewParent(this);

      if (m_listAxesPolar != null)
      // If axis has been added or removed, move rest of the axes and inform auto placements...
      if (m_listAxesPolar.Count != m_iAxisCount)
          ret |= CheckAxisCountState();
          return ret;
    }

    /// <summary>
    /// Update placements of axes.
    /// </summary>
    private void UpdateAxesPlacements()
    {
      // The running angle starts at 0 for the first axis. Each later axis gets the previous angle
      // minus dPos.
      double dPlacement = 0;

      // dPos is negative, so subtracting it adds 2π/n per axis. With 4 axes dPos is −π/2 and the
      // start angles become 0, π/2, π and 3π/2. With auto placement off, dPos stays 0 and all axes
      // share angle 0.
      double dPos = 0;
      // Calculate position...
      if (m_bAxisAutoPlacement)
        dPos = -(2 * Math.PI) / m_listAxesPolar.Count;

      // With an empty list the division above gives an infinity, but this loop then does nothing.
      foreach (AxisPolar axis in m_listAxesPolar)
      {
        axis.mrenderedAmpltAxisStartAngle = dPlacement;
        dPlacement -= dPos;
      }
    }

    /// <summary>
    /// Handles the view data changed.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="eventArguments">The event arguments.</param>
    /// <param name="iEnumFlagsChangedProperties">The i enum flags changed properties.</param>
    /// <param name="strData">The string data.</param>
    internal override void OnPropertyChanged(object sender, object eventArguments, uint iEnumFlagsChangedProperties, string strData)
    {
      base.OnPropertyChanged(sender, eventArguments, iEnumFlagsChangedProperties, strData);
    }

    internal override DataCursor.DataCursor GetActiveDataCursor()
    {
      return m_dataCursor;
    }

    #endregion

    #region Functionality

    /// <summary>
    /// Creates default axes.
    /// </summary>
    private void CreateAxes()
    {
      // A null or empty list is replaced by a new list holding one axis parented to this view, so
      // the view always has at least one axis.
      if ((m_listAxesPolar == null) || (m_listAxesPolar.Count == 0))
      {
        m_listAxesPolar = new AxisPolarList();
        AxisPolar axis = new AxisPolar(this);
        m_listAxesPolar.Add(axis);
      }
      // Recording the count here keeps the next SetNewParent or UpdateViewItemCount from treating
      // the fresh axis as a change.
      m_iAxisCount = m_listAxesPolar.Count;

      UpdateAxesPlacements();
    }

    public override void FreeMarkersDrawData(bool creatingDeviceOrDisposing = false)
    {
      base.FreeMarkersDrawData(creatingDeviceOrDisposing);
    }

    /// <summary>
    /// Validates the view.
    /// </summary>
    /// <returns>True if redraw is needed.</returns>
    internal override bool UpdateViewItemCount()
    {
      // Returns true when the axis count changed or the base view reports a change. The chart hint
      // text is refreshed on every call while a chart is attached.
      bool bChanged = false;

      // Check whether axes have changed...
      if (m_listAxesPolar != null)
      if (m_iAxisCount != m_listAxesPolar.Count)
      {
        bChanged = true;
        // The result is not used here, because bChanged is already true on this path.
        CheckAxisCountState();
      }

      if (base.UpdateViewItemCount())
        bChanged = true;

      if (m_Chart!=null)
        m_Chart.UpdateHintText();

      return bChanged;
    }

    /// <summary>
    /// Handles a change in the number of axes.
    /// </summary>
    /// <returns>True if the axis count changed.</returns>
    private bool CheckAxisCountState()
    {
      // Runs after axes were added or removed. It drops cached axis drawings, and legend icons
      // when the legend is visible, then spreads the axes again and recomputes the view geometry.
      if (m_Chart != null)
        m_Chart.UpdateHintText();

      FreeAxesDrawData();
      if (m_legendBox != null && m_legendBox.m_bVisible)
        FreeAllLegendBoxIconData();

      // Compared before m_iAxisCount is updated, so a call made because of a mismatch returns
      // true.
      bool bRedraw = !(m_iAxisCount == m_listAxesPolar.Count);

      // Updating the count first means UpdateAxesPlacements and HandleViewChanged run against the
      // new axis set.
      m_iAxisCount = m_listAxesPolar.Count;
      // Update new placements...
      UpdateAxesPlacements();
      HandleViewChanged();
      return bRedraw;
    }

    /// <summary>
    /// Sector primitives are freed together with every axis's draw data.
    /// </summary>
    internal override void FreeAxesDrawData()
    {
      if (m_listAxesPolar != null)
      foreach (AxisPolar axis in m_listAxesPolar)
      axis.FreeDrawData();
      if (m_listSectors != null)
      foreach (Sector sec in m_listSectors)
        sec.FreePrimitives();
    }

    /// <summary>
    /// Frees the draw data of the objects bound to the given axis.
    /// </summary>
    /// <param name="axis">The axis whose objects' draw data is freed.</param>
    private void FreeDrawData(AxisPolar axis)
    {
      // Free axis annotation draw data...
      if (m_listAnnotations != null)
        foreach (AnnotationPolar ap in m_listAnnotations)
          if (ap.m_axis == axis)
            ap.FreeDrawData(ElvaRo.Common.InternalEnums.FreeDrawDataReason.None);

      //Free axis markers data
      List<RoundItemBase> list = GetRoundItems();
      // Only round items bound to the given axis lose their draw data. Items on other axes keep
      // theirs.
      if (list != null)
        foreach (RoundItemBase roundAxisObject in list)
          if (roundAxisObject.m_axis == axis)
            roundAxisObject.FreeDrawData(false);

      // Sectors are matched through their own polar axis reference.
      if (m_listSectors != null)
        foreach (Sector sec in m_listSectors)
        {
          if ((sec.m_axisPolar == axis))
            sec.FreePrimitives();
        }

      // The data cursor is freed whatever the axis, using the reason currently stored in
      // m_freeDrawDataReason.
      if (m_dataCursor != null)
        m_dataCursor.FreeDrawData(m_freeDrawDataReason);

      // A second cleanup pass runs with true only when the stored reason is EngineChanged.
      CleanUpDataCursorDrawData(m_freeDrawDataReason == ElvaRo.Common.InternalEnums.FreeDrawDataReason.EngineChanged);
    }

    /// <summary>
    /// Handles action made to a device object. This method determines which chart object the
    /// device has touched, if any.
    /// </summary>
    /// <param name="eventArguments">The arguments of the device event.</param>
    /// <param name="bIsOutsideGraphArea">Determines if device object is outside of the chart's
    /// graph area.</param>
    /// <returns>True, if the touched object was found, false otherwise.</returns>
    protected override bool DeviceButtonDownCheck(ObjectType type, UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, bool front = true)
    {
      // The base view gets the first chance. Axes and series are tested only when it handles
      // nothing.
      if (base.DeviceButtonDownCheck(type, eventArguments, bIsOutsideGraphArea, front))
        return true;

      switch (type)
      {
        case ObjectType.Axis:
          // Axes are walked from the last index back to 0, so a later axis wins over an earlier
          // one at the same spot. An axis takes part only if it is visible and shows its diameter
          // line or its angular circle.
          for (int iAxisIndex = m_listAxesPolar.Count - 1; 0 <= iAxisIndex; iAxisIndex--)
          {
            AxisPolar axis = m_listAxesPolar[iAxisIndex];
            if (axis.m_bVisible)
            {
              if (axis.m_bDiamAxisLineVisible || axis.m_bAngularAxisCircleVisible)
              {
                if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, axis))
                  return true;
              }
            }
          }
          break;
        case ObjectType.Series:
          // Line series are tested before area series, each list from its end backwards. The first
          // series that handles the press stops the search.
          for (int iSeriesIndex = m_listPolarLineSeries.Count - 1; 0 <= iSeriesIndex; iSeriesIndex--)
          {
            PointLineSeriesPolar series = m_listPolarLineSeries[iSeriesIndex];
            if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, series))
              return true;
          }
          for (int iSeriesIndex = m_listAreaSeriesPolar.Count - 1; 0 <= iSeriesIndex; iSeriesIndex--)
          {
            AreaSeriesPolar series = m_listAreaSeriesPolar[iSeriesIndex];
            if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, series))
              return true;
          }
          break;
      }

      return false;
    }

    /// <summary>
    /// Handles action made to a device object stopping. This method determines which chart object the
    /// device has touched, if any.
    /// </summary>
    /// <param name="eventArguments">The arguments of the device event.</param>
    /// <param name="eventType">Type of the event.</param>
    /// <param name="bIsOutsideGraphArea">Determines if device object is outside of the chart's
    /// graph area.</param>
    /// <param name="bMousedObjectFirst">if set to <c>true</c> [b mousedobject first].</param>
    /// <param name="bExit">if set to <c>true</c> [b exit].</param>
    protected override void DeviceButtonUpCheck(ObjectType Type, UserInteractiveDeviceEventArgs eventArguments,
        UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, ref bool bMousedObjectFirst, ref bool bExit, bool Front = true)
    {
      // The base result is not checked. Every axis, then every line and area series, still gets
      // the release, with bMousedObjectFirst and bExit carried between calls by ref.
      base.DeviceButtonUpCheck(Type, eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, Front);

      switch (Type)
      {
        case ObjectType.Axis:
          if (0 >= m_listAxesPolar.Count)
            return;

          for (int iAxisIndex = m_listAxesPolar.Count - 1; 0 <= iAxisIndex; iAxisIndex--)
          {
            // Each axis gets the current drawing center before hit handling, so the test uses the
            // present geometry.
            m_listAxesPolar[iAxisIndex].m_centerPoint = DrawingCenter;
            UserInteractiveObject userInteractive = m_listAxesPolar[iAxisIndex];
            HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, userInteractive);
          }
          break;
        case ObjectType.Series:
          {
            if (0 < m_listPolarLineSeries.Count)
            {
              for (int iSeriesIndex = m_listPolarLineSeries.Count - 1; 0 <= iSeriesIndex; iSeriesIndex--)
              {
                UserInteractiveObject userInteractive = m_listPolarLineSeries[iSeriesIndex];
                HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, userInteractive);
              }
            }

            if (0 < m_listAreaSeriesPolar.Count)
            {
              for (int iSeriesIndex = m_listAreaSeriesPolar.Count - 1; 0 <= iSeriesIndex; iSeriesIndex--)
              {
                UserInteractiveObject userInteractive = m_listAreaSeriesPolar[iSeriesIndex];
                HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, userInteractive);
              }
            }
            break;
          }
      }
    }

    /// <summary>
    /// Handles action made to a device object when device has clicked chart.
    /// </summary>
    /// <param name="eventArguments">The arguments of the device event.</param>
    /// <param name="eventType">Type of the event.</param>
    /// <param name="bIsOutsideGraphArea">Determines if device object is outside of the chart's
    /// graph area.</param>
    /// <returns>True if click action was able to perform.</returns>
    protected override bool DeviceButtonClickCheck(ObjectType Type, UserInteractiveDeviceEventArgs eventArguments,
      UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, bool Front = true)
    {
      // Axes are tested before series, from the last index back. The first object left in a
      // non-idle state is stored in mibMouseOn and ends the check.
      if (base.DeviceButtonClickCheck(Type, eventArguments, eventType, bIsOutsideGraphArea, Front))
        return true;

      switch (Type)
      {
        case ObjectType.Axis:
          int nAxes = m_listAxesPolar.Count;
          if (0 < nAxes)
          {
            for (int iAxisIndex = nAxes - 1; 0 <= iAxisIndex; iAxisIndex--)
            {
              AxisPolar axis = m_listAxesPolar[iAxisIndex];
              axis.m_centerPoint = DrawingCenter;
              axis.InteractiveDeviceStateChanged(
                eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown,
                false, bIsOutsideGraphArea, false);

              // An axis counts only if it is non-idle and also reports a mouse-over state. Series
              // need only the non-idle state.
              if (UserInteractiveObject.InteractionState.Idle != axis.m_interactionState && AxisRoundBase.MouseOverState.None != axis.m_mouseOverState)
              {
                // Mark this because deeper axes and series are not validated
                // and we must clear those values later.
                mibMouseOn.Item = axis;
                return true;
              }
            }
          }
          break;
        case ObjectType.Series:
          int nPolarLineSeries = m_listPolarLineSeries.Count;
          if (0 < nPolarLineSeries)
          {
            for (int iSeriesIndex = nPolarLineSeries - 1; 0 <= iSeriesIndex; iSeriesIndex--)
            {
              PointLineSeriesPolar series = m_listPolarLineSeries[iSeriesIndex];

              series.InteractiveDeviceStateChanged(
                eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown,
                false, bIsOutsideGraphArea, false);

              if (UserInteractiveObject.InteractionState.Idle != series.m_interactionState)
              {
                // Mark this because deeper axes and series are not validated
                // and we must clear those values later.
                mibMouseOn.Item = series;
                return true;
              }
            }
          }
          int nAreaSeries = m_listAreaSeriesPolar.Count;
          if (0 < nAreaSeries)
          {
            for (int iSeriesIndex = nAreaSeries - 1; 0 <= iSeriesIndex; iSeriesIndex--)
            {
              AreaSeriesPolar series = m_listAreaSeriesPolar[iSeriesIndex];
              series.InteractiveDeviceStateChanged(
                eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown,
                false, bIsOutsideGraphArea, false);

              if (UserInteractiveObject.InteractionState.Idle != series.m_interactionState)
              {
                // Mark this because deeper axes and series are not validated
                // and we must clear those values later.
                mibMouseOn.Item = series;
                return true;
              }
            }
          }
          break;
      }
      return false;
    }

    /// <summary>
    /// Resets every axis's mouse-over state to None before a check pass, so DeviceButtonClickCheck
    /// sees only states set in the current pass.
    /// </summary>
    protected override void UserDeviceCheckStarting()
    {
      foreach (AxisPolar axis in m_listAxesPolar)
        axis.m_mouseOverState = AxisRoundBase.MouseOverState.None;
    }

    /// <summary>
    /// Handles action made to a device object with device is moving. This method determines
    /// which chart object the device has touched, if any.
    /// </summary>
    /// <param name="eventArguments">The arguments of the device event.</param>
    /// <param name="bIsOutsideGraphArea">Determines if device object is outside of the chart's
    /// graph area.</param>
    /// <param name="mibHandled">The handled object.</param>
    /// <returns>True, if handling succeeded, false otherwise.</returns>
    protected override bool HandleDeviceMoved(ObjectType Type, UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, UserInteractiveObject mibHandled, bool Front = true)
    {
      // mibHandled is skipped in both the axis and series loops, so the object already handling
      // the move is not offered it again.
      if (base.HandleDeviceMoved(Type, eventArguments, bIsOutsideGraphArea, mibHandled, Front))
        return true;

      switch (Type)
      {
        case ObjectType.Axis:
          for (int iAxisIndex = m_listAxesPolar.Count - 1; 0 <= iAxisIndex; iAxisIndex--)
          {
            AxisPolarBase axis = m_listAxesPolar[iAxisIndex];
            axis.m_centerPoint = DrawingCenter;
            if (axis!= mibHandled && HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, axis))
              return true;
          }
          break;
        case ObjectType.Series:
          for (int iSeriesIndex = m_listPolarLineSeries.Count - 1; 0 <= iSeriesIndex; iSeriesIndex--)
          {
            SeriesBasePolar series = m_listPolarLineSeries[iSeriesIndex];
            if (series!= mibHandled && HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, series))
              return true;
          }
          for (int iSeriesIndex = m_listAreaSeriesPolar.Count - 1; 0 <= iSeriesIndex; iSeriesIndex--)
          {
            SeriesBasePolar series = m_listAreaSeriesPolar[iSeriesIndex];
            if (series!= mibHandled && HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, series))
              return true;
          }
          break;
      }
      return false;
    }

    /// <summary>
    /// Returns false with no parent. When a wheel action is configured and an axis was hit, the
    /// axis state changes, draw data is freed and true is returned without calling the base view.
    /// Otherwise the base view handles the wheel.
    /// </summary>
    public override bool WheelScrolled(UserInteractiveDeviceEventArgs eventArguments, LightningChart chart)
    {
      if (m_Parent == null)
        return false;

      if (m_zoomPanOptions.m_axisMouseWheelAction != AxisWheelAction.None)
      {
        // The event position is rounded to integer pixels before the hit tests.
        PointInt point = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointInt(
          new ElvaRo.RenderingDefinitions.Double2(eventArguments.Position.X, eventArguments.Position.Y), global::ElvaRo.Common.InternalEnums.RoundingType.Direct);
        int iPositionX = point.X;
        int iPositionY = point.Y;

        bool bAxisUnderMouse = false;
        bool bAxisAlreadyHandeled = false;
        // Rotate and Pan or Zoom apply to the single axis under the mouse. RotateAll, PanAll and
        // ZoomAll leave these flags false, so the loop changes nothing and the all-axes blocks
        // below apply the step once per axis.
        bool bRotateAxis = m_zoomPanOptions.m_axisRotateAction == PolarAxisRotateAction.Rotate;
        bool bPanAxis = m_zoomPanOptions.m_axisMouseWheelAction == AxisWheelAction.Pan;
        bool bZoomAxis = m_zoomPanOptions.m_axisMouseWheelAction == AxisWheelAction.Zoom;
        bool bUp = 0 < eventArguments.Delta;
        // Pan or Zoom axis...
        foreach (AxisPolar axis in m_listAxesPolar)
        {
          // The drag area is tested only when some rotate action is set. Once an axis is over it,
          // bAxisAlreadyHandeled stays true, and later axes skip the pan and zoom test.
          if (m_zoomPanOptions.m_axisRotateAction != PolarAxisRotateAction.None)
            if (axis.IsOverDragArea(iPositionX, iPositionY))
            {
              if (bRotateAxis)
              {
                // The ^ binds before ?:. Wheel up on a non-reversed axis gives true ^ false, so +1
                // degree. On a reversed axis it gives true ^ true, so −1 degree. The radian origin
                // is then derived from the degree value.
                axis.m_dAngleOriginUI += bUp ^ axis.m_bReversed ? 1 : -1;
                axis.mangleOriginRad = MathRoutines.DegreesAsRadians(axis.m_dAngleOriginUI);
                axis.recomputeRenderedAngles();
                axis.m_bStyleDepedentParamsValidated = true;

                // Only objects bound to this axis lose their draw data, plus the data cursor.
                FreeDrawData(axis);
              }
              bAxisAlreadyHandeled = true;
            }

          if (!bAxisAlreadyHandeled)
          if (m_zoomPanOptions.m_axisMouseWheelAction != AxisWheelAction.None)
          if (axis.IsOverAxisLabelTitle(iPositionX, iPositionY))
          {
            if (bPanAxis)
              WheelPanOnAxis(bUp, axis);
            else if (bZoomAxis)
              WheelZoomOnAxis(bUp, axis, iPositionX, iPositionY);

            bAxisUnderMouse = true;
          }
        }
        // RotateAll turns every axis by one degree in its own wheel direction, then frees all axis
        // and series draw data.
        if (bAxisAlreadyHandeled && m_zoomPanOptions.m_axisRotateAction == PolarAxisRotateAction.RotateAll)
        {
          foreach (AxisPolar axis in m_listAxesPolar)
          {
            axis.m_dAngleOriginUI += bUp ^ axis.m_bReversed ? 1 : -1;
            axis.mangleOriginRad = MathRoutines.DegreesAsRadians(axis.m_dAngleOriginUI);
            axis.recomputeRenderedAngles();
            axis.m_bStyleDepedentParamsValidated = true;
          }
          FreeAxesDrawData();
          FreeAllSeriesDrawData(false);
          return true;
        }
        // PanAll and ZoomAll apply only when the mouse is over an axis label or title and no drag
        // area was hit.
        if (!bAxisAlreadyHandeled && bAxisUnderMouse)
        {
          if (m_zoomPanOptions.m_axisMouseWheelAction == AxisWheelAction.PanAll)
          {
            foreach (AxisPolar axis in m_listAxesPolar)
              WheelPanOnAxis(bUp, axis);
            FreeAxesDrawData();
            FreeAllSeriesDrawData(false);
            return true;
          }
          else if (m_zoomPanOptions.m_axisMouseWheelAction == AxisWheelAction.ZoomAll)
          {
            foreach (AxisPolar axis in m_listAxesPolar)
              WheelZoomOnAxis(bUp, axis, iPositionX, iPositionY);
            FreeAxesDrawData();
            FreeAllSeriesDrawData(false);
            return true;
          }
        }

        // Covers the single-axis Rotate, Pan and Zoom cases, which still need the shared draw data
        // freed.
        if (bAxisUnderMouse || bAxisAlreadyHandeled)
        {
          FreeAxesDrawData();
          FreeAllSeriesDrawData(false);
          return true;
        }
      }

      return base.WheelScrolled(eventArguments, chart);
    }

    /// <summary>
    /// True maps to EngineChanged and false to None for the cursor's free call.
    /// </summary>
    internal override void FreeDataCursorDrawData(bool bFreeAllAxes)
    {
      if (m_dataCursor != null)
        m_dataCursor.FreeDrawData(bFreeAllAxes ? ElvaRo.Common.InternalEnums.FreeDrawDataReason.EngineChanged : ElvaRo.Common.InternalEnums.FreeDrawDataReason.None);
    }

    /// <summary>
    /// Event markers are freed after the base series data, with the same flag.
    /// </summary>
    internal override void FreeAllSeriesDrawData(bool bFreeAll = false)
    {
      base.FreeAllSeriesDrawData(bFreeAll);

      if (m_listEventMarkers != null)
      {
        foreach (PolarEventMarker emkr in m_listEventMarkers)
          emkr.FreeDrawData(bFreeAll);
      }
    }

    /// <summary>
    /// Returns 0 without axes. Otherwise the base radius calculation uses the first axis.
    /// </summary>
    protected override double CalcRadius(double zoomFactor)
    {
      if (m_listAxesPolar.Count <= 0)
        return 0;

      return base.CalcRadius(zoomFactor, m_listAxesPolar[0]);
    }
    /// <summary>
    /// Recomputes axis geometry. Each axis gets the drawing center and a diameter. Unless the axis
    /// sets UsePreviousAxisDiameter, the diameter is reduced by the label height of the axis before
    /// it. Example: natural 400 px at zoom 1.5 gives 600; if the first axis reports labels 20 px
    /// high, the second axis gets 580.
    /// </summary>
    protected override void HandleViewChanged()
    {
      if (m_listAxesPolar != null)
      {
        ElvaRo.RenderingDefinitions.PointFloat center = DrawingCenter;
        // diameter is reduced inside the loop, while currentZoomedDiameter keeps the unreduced
        // value.
        double diameter = m_fDiameterNaturalPx * m_dZoomScale;
        double _currentZoomedDiameter = m_fDiameterNaturalPx * m_dZoomScale;

        currentZoomedDiameter = _currentZoomedDiameter;

        // Without a chart or a value in m_rd, the method returns here. The base view update and
        // the series calls below are skipped as well.
        if (m_Chart == null || m_Chart.m_rd == null)
          return;

        double outerRadius = 0;
        bool firstAxis = true;
        double prevLabelHeight = 0;

        if (m_listAxesPolar != null)
        foreach (AxisPolar axis in m_listAxesPolar)
        {
          axis.m_centerPoint = center;
          if (!axis.UsePreviousAxisDiameter)
            diameter -= prevLabelHeight;

          // The first axis's grid diameter becomes the view's round-axis size in pixels.
          outerRadius = axis.CalculateAxisDiameter(diameter);
          axis.m_dGridDiameterMax = outerRadius;
          if (firstAxis)
          {
            m_fDiameterAxisRoundPx = axis.m_dGridDiameterMax;
            firstAxis = false;
          }

          axis.m_bInvalidated = true;

          // The label font height is measured through the chart with the axis label font. It is
          // passed to rbqdy, and rbqeb is then read as the reduction for the next axis.
          var fontHeight =
            m_Chart.rbjbe("Qwkt_4356678", axis.m_labelsFont).Height;

          axis.rbqdy(fontHeight);
          prevLabelHeight = axis.rbqeb;
          axis.m_bInvalidated = true;
          axis.m_bInvalidatedLabel = true;
        }
        var gvRad = (float)(m_fDiameterAxisRoundPx / 2);
        m_fDiameterAxisRound = gvRad;

        // The squared outer radius comes from the unreduced zoomed diameter. Example: 600 px gives
        // 300² = 90000.
        this.m_dOuterRadSq = Math.Pow(currentZoomedDiameter / 2, 2);
        if (m_listSectors != null)
          foreach (Sector sector in m_listSectors)
            sector.m_bInvalidatedAllSectors = true;
      }
      ElvaRo.RenderingDefinitions.PointFloat center1 = DrawingCenter;

      base.HandleViewChanged();

      // The center is compared across the base update, and the axes are re-centered only if the
      // base step moved it.
      if (center1 != DrawingCenter && m_listAxesPolar!=null)
        foreach (AxisPolar axis in m_listAxesPolar)
          axis.m_centerPoint = DrawingCenter;

      // Every line and area series gets rboba after the geometry update.
      if (m_listPolarLineSeries != null)
      foreach (var polarLineSeries in m_listPolarLineSeries)
        polarLineSeries.rboba();

      if (m_listAreaSeriesPolar != null)
      foreach (var areaSeriesPolar in m_listAreaSeriesPolar)
        areaSeriesPolar.rboba();
    }

    #endregion

    #region Public interface

    /// <summary>
    /// Gets the view's corner values using view's selected polar axis.
    /// </summary>
    /// <param name="leftTopCorner">The left top corner.</param>
    /// <param name="rightBottomCorner">The right bottom corner.</param>
    public void GetViewCornerValues(int AxisIndex, out PointPolar leftTopCorner, out PointPolar rightBottomCorner)
    {
      // A null axis list throws, and an index past the last axis throws ArgumentException.
      if (m_listAxesPolar == null)
        throw new Exception("Null pointer exception");
      if (AxisIndex > m_listAxesPolar.Count - 1)
        throw new ArgumentException("No such axis index");

      AxisPolar axis = m_listAxesPolar[AxisIndex];
      // Pixel (0,0) and m_pfViewArea are used as the view's top-left and bottom-right corners and
      // converted into the chosen axis's polar values.
      leftTopCorner = axis.CoordToValue(new PointFloat(0, 0), false);
      rightBottomCorner = axis.CoordToValue(m_pfViewArea, false);
    }

    /// <summary>
    /// Gets the view's corner values using view's selected polar axis.
    /// </summary>
    /// <param name="leftTopCorner">The left top corner.</param>
    /// <param name="rightTopCorner">The right top corner.</param>
    /// <param name="rightBottomCorner">The right bottom corner.</param>
    /// <param name="leftBottomCorner">The left bottom corner.</param>
    public void GetViewCornerValues(int AxisIndex, out PointPolar leftTopCorner, out PointPolar rightTopCorner, out PointPolar rightBottomCorner, out PointPolar leftBottomCorner)
    {
      if (m_listAxesPolar == null)
        throw new Exception("Null axit not found.");
      if (AxisIndex > m_listAxesPolar.Count - 1)
        throw new ArgumentException("No such axis index");

      AxisPolar axis = m_listAxesPolar[AxisIndex];
      // m_pfViewArea gives the far corner. The other two corners mix its X or Y with 0.
      PointFloat positionBottomCorner = m_pfViewArea;
      leftTopCorner = axis.CoordToValue(new PointFloat(0, 0), false);
      rightTopCorner = axis.CoordToValue(new PointFloat(positionBottomCorner.X, 0), false);
      rightBottomCorner = axis.CoordToValue(positionBottomCorner, false);
      leftBottomCorner = axis.CoordToValue(new PointFloat(0, positionBottomCorner.Y), false);
    }

    /// <summary>
    /// Zooms to the specified corner values using selected axis, maintaining aspect ratio.
    /// </summary>
    /// <param name="Corner1">The first corner.</param>
    /// <param name="Corner2">The second corner.</param>
    /// <param name="AxisIndex">Index of the axis.</param>
    public void Zoom(PointPolar Corner1, PointPolar Corner2, int AxisIndex = 0)
    {
      if (m_listAxesPolar == null)
        throw new Exception("Null pointer exception");
      if (AxisIndex > m_listAxesPolar.Count - 1)
        throw new ArgumentException("No such axis index");

      AxisPolar axis = m_listAxesPolar[AxisIndex];
      // Both polar corners are turned into pixel coordinates on the chosen axis.
      PointFloat leftTopCorner = axis.ValueToCoord(Corner1, false);
      PointFloat rightBottomCorner = axis.ValueToCoord(Corner2, false);

      // Width and height are plain differences, so they can be negative when Corner2 lies left of
      // or above Corner1. Example: (100,50) and (300,250) give x 100, y 50, width 200, height 200.
      RectangleXYF rect = new RectangleXYF(leftTopCorner.X, leftTopCorner.Y, rightBottomCorner.X - leftTopCorner.X, rightBottomCorner.Y - leftTopCorner.Y);
      // The rectangle is adjusted for aspect ratio before the view zooms to it.
      FixAspectRatio(ref rect, true);

      ZoomToCoordRect(rect);
    }

    /// <summary>
    /// Handles the ZoomCenter property of view.
    /// </summary>
    /// <param name="NewValue">The new value.</param>
    private void HandleZoomCenter(PointUnitCircle NewValue)
    {
      // When SetZoomCenter rejects the value, NewValue is overwritten with the current center's
      // values. NewValue then becomes the stored center in both cases, and the replaced instance
      // is disposed.
      if (m_pucZoomCenter != NewValue)
      {
        if (!SetZoomCenter(NewValue, true))
          NewValue.SetValues(m_pucZoomCenter);
        PointUnitCircle old = m_pucZoomCenter;
        m_pucZoomCenter = NewValue;
        m_pucZoomCenter.SetNewParent(this);
        old.Dispose();
      }
    }

    /// <summary>
    /// Frees image views.
    /// </summary>
    internal override void FreeAllBitmapFillTextures()
    {
      // Each bitmap fill is reached through null checks at every level: annotations, event marker
      // symbols, sectors, area series titles and line series titles. The base view frees its own
      // fills last.
      if (m_listAnnotations != null)
        foreach (AnnotationPolar annotation in m_listAnnotations)
        {
          if (annotation.m_fill != null)
          if (annotation.m_fill.m_bitmapFill != null)
            annotation.m_fill.m_bitmapFill.DisposeTexture();
        }
      if (m_listEventMarkers != null)
        foreach (PolarEventMarker evemarker in m_listEventMarkers)
          if (evemarker.m_symbol != null)
            evemarker.m_symbol.DeleteBitmaps();
      if (m_listSectors != null)
      foreach (Sector sector in m_listSectors)
      {
        if (sector.m_fill != null)
        if (sector.m_fill.m_bitmapFill != null)
          sector.m_fill.m_bitmapFill.DisposeTexture();
      }
      if (m_listAreaSeriesPolar != null)
        foreach (AreaSeriesPolar series in m_listAreaSeriesPolar)
          if (series.m_title != null)
            if (series.m_title.m_fill != null)
              if (series.m_title.m_fill.m_bitmapFill != null)
                series.m_title.m_fill.m_bitmapFill.DisposeTexture();
      if (m_listPolarLineSeries != null)
        foreach (PointLineSeriesPolar series in m_listPolarLineSeries)
          if (series.m_title != null)
            if (series.m_title.m_fill != null)
              if (series.m_title.m_fill.m_bitmapFill != null)
                series.m_title.m_fill.m_bitmapFill.DisposeTexture();

      base.FreeAllBitmapFillTextures();
    }

    /// <summary>
    /// Handles when margins have changed.
    /// </summary>
    protected override void HandleMarginsChanged()
    {
      base.HandleMarginsChanged();
    }

    /// <summary>
    /// Returns null unless the parent is a LightningChart. It first decides whether palette scales
    /// are shown, then sets the row height, the entry widths and the row and column counts.
    /// taweo.rblmb turns these into position and size.
    /// </summary>
    internal global::LegendBoxPolarLayout CalcLegendBoxLayout(float legendBoxScaleSize, global::ElvaRo.WPF.Charting.LightningChart.MeasureTextHandler graphics)
    {
      LightningChart lc = m_Parent as LightningChart;
      if (lc == null)
        return null;

      LegendBoxPolar lb = m_legendBox as LegendBoxPolar;

      var seriesList = GetRoundItems();

      int maxHeight = 0;

      bool isPaletteLegendBox = false;
      bool isAllPaletteSeries = false;
      bool isShowInLegendBoxSet = false;

      // A palette counts only for a line series not in LineStyle whose palette has steps. Any
      // intensity grid series counts as well. Any item shown in the legend makes the series title
      // font set the minimum height.
      if (seriesList != null)
        foreach (RoundItemBase axisObject in seriesList)
        {
          if (axisObject is PointLineSeriesPolar)
          {
            var polarLineSeries = axisObject as PointLineSeriesPolar;
            if (polarLineSeries.m_palette != null && polarLineSeries.m_ColorStyle != PolarColorStyle.LineStyle
              && polarLineSeries.m_palette.Steps.Count > 0
              )
              isPaletteLegendBox = true;
            else
              isAllPaletteSeries = false;
          }
          else if (axisObject is IntensityGridSeriesPolar)
            isPaletteLegendBox = true;
          else
            isAllPaletteSeries = false;

          if (axisObject.m_bShowInLegendBox)
            isShowInLegendBoxSet = true;
        }

      if (isShowInLegendBoxSet)
      {
        int size = global::LegendBoxLayout.MeasureTextHeight(lb.m_fontSeriesTitle, graphics);
        if (maxHeight < size)
          maxHeight = size;
      }

      var viewLayout = new global::LegendBoxPolarLayout(lb, graphics, legendBoxScaleSize, maxHeight);
      // Units box size and palette item height: used only inside this measure.
      int unitBoxMinWidth = 0, unitBoxMinHeight = 0, seriesItemHeight = 0;
      viewLayout.HasAxes = isPaletteLegendBox;
      viewLayout.ShowSeriesTitles = isAllPaletteSeries;

      // A hidden legend scale turns off the palette section even when palette series exist.
      if (lb.m_scale != null && !lb.m_scale.m_bVisible)
        viewLayout.HasAxes = false;

      if (viewLayout.HasAxes)
      {
        int iValuesMaxWidth = 0;
        int iValuesMaxHeight = 0;
        int iUnitsMaxWidth = 0;
        int iUnitsMaxHeight = 0;
        int iTitlesMaxWidth = 0;
        int iTitlesMaxHeight = 0;

        // Starts the scale width at twice the scale border width.
        int scaleWidth = lb.m_scale.m_iScaleBorderWidth*2; //only border
        bool paletteLegendBoxShowsTitles = false;
        
        // List of palettes in all series.
        if (seriesList != null)
        foreach (RoundItemBase axisObject in seriesList)
        {
          ValueRangePalette palette = null;
          string sLegendBoxTitle = "";
          BorderedFilledTitle title = null;
          if (axisObject is PointLineSeriesPolar)
          {
            PointLineSeriesPolar series = axisObject as PointLineSeriesPolar;
            if (!series.m_bShowInLegendBox)
              continue;
            palette = series.m_palette;
            title = series.m_title;
            sLegendBoxTitle = series.m_strUnitsText;
          }
          else if (axisObject is IntensityGridSeriesPolar)
          {
            IntensityGridSeriesPolar series = axisObject as IntensityGridSeriesPolar;
            if (!series.m_bShowInLegendBox)
              continue;
            palette = series.m_palette;
            title = series.m_title;
            sLegendBoxTitle = series.m_strUnitsText;
          }
          else
            continue;

          // Sizes for each shown palette series are gathered by ref across iterations.
          // paletteLegendBoxShowsTitles keeps only the value from the last series processed.
          taweo.rbllu(
            lb, lb.m_scale, viewLayout.ShowSeriesTitles, lb.m_layout, 4,
            viewLayout.TitleFont, viewLayout.ValueFont,
            viewLayout.UnitsFont, scaleWidth, axisObject, palette, title,
            sLegendBoxTitle, graphics, ref viewLayout.IconWidth,
            ref viewLayout.TitleHeight, ref unitBoxMinWidth,
            ref unitBoxMinHeight,
            ref iValuesMaxWidth, ref iValuesMaxHeight, ref iUnitsMaxWidth, ref iUnitsMaxHeight,
            ref iTitlesMaxWidth, ref iTitlesMaxHeight,
            ref viewLayout.Scale, ref seriesItemHeight, ref viewLayout.TextWidth);

          paletteLegendBoxShowsTitles = taweo.rbllz(palette);
        }

        // The largest sizes gathered above are passed to taweo.rbllv, which sets the layout's
        // three origins.
        taweo.rbllv(
          lb, lb.m_scale,
          viewLayout.IconWidth, viewLayout.TitleHeight,
          unitBoxMinWidth, unitBoxMinHeight,
          iValuesMaxWidth, iValuesMaxHeight, iUnitsMaxWidth, iUnitsMaxHeight,
          iTitlesMaxWidth, iTitlesMaxHeight,
          viewLayout.Scale, seriesItemHeight,
          paletteLegendBoxShowsTitles, viewLayout.ValueFont, scaleWidth, graphics,
          ref viewLayout.Origin, ref viewLayout.ContentOrigin, ref viewLayout.ItemOrigin);
      }
      else
      {
        foreach (PointLineSeriesPolar series in m_listPolarLineSeries)
          if (series.m_title != null)
          {
            string title = series.m_title.m_strTitleText;
            if (!string.IsNullOrEmpty(title))
            {
              // TextWidth ends up holding the largest title line count here. seriesItemHeight
              // holds the tallest line plus 5. Example: lines measuring 14 px in a two-line title
              // give 19 × 2 = 38.
              string[] split = title.Split('\n');
              if (viewLayout.TextWidth < split.Length)
                viewLayout.TextWidth = split.Length;

              foreach (string str in split)
              {
                seriesItemHeight = (int)Math.Max(
                  seriesItemHeight,
                  5 + graphics(str, viewLayout.TitleFont).Height);
              }
            }
          }
        seriesItemHeight = seriesItemHeight * viewLayout.TextWidth;
      }

      // Preparations for presenting category labels
      viewLayout.RowHeight = Math.Max(viewLayout.RowHeight, (maxHeight + 8));
      viewLayout.RowHeight = Math.Max(viewLayout.RowHeight, (5 + viewLayout.Padding * 2));
      viewLayout.RowHeight = Math.Max(viewLayout.RowHeight, seriesItemHeight);
      // Series titles stay shown only if every item is a palette line series or an intensity grid
      // series. An empty list keeps true.
      viewLayout.ShowSeriesTitles = true;

      if (seriesList != null)
        foreach (RoundItemBase axisObject in seriesList)
        {
          if (axisObject is PointLineSeriesPolar)
          {
            PointLineSeriesPolar series = axisObject as PointLineSeriesPolar;
            if (series.m_palette != null && series.m_ColorStyle != PolarColorStyle.LineStyle
              && series.m_palette.Steps.Count > 0
              )
              continue;
            viewLayout.ShowSeriesTitles = false;
            break;
          }
          else if (axisObject is IntensityGridSeriesPolar)
            continue;
          else
          {
            viewLayout.ShowSeriesTitles = false;
            break;
          }
        }
      

      string text = "";
      int allCatItemCount = 0;
      // Each series category adds its title once, at the first shown item in that category, and
      // the break stops further entries of that category.
      if (lb.m_enumCategorization == PolarLegendBoxCategorization.SeriesType)
      {
        if (m_listAreaSeriesPolar != null)
          foreach (AreaSeriesPolar area in m_listAreaSeriesPolar)
            if (area.m_bShowInLegendBox)
            {
              ViewBase.MeasureLegendTitle(graphics, lb.rbmiq, viewLayout, ref viewLayout.HasAreaSeries, ref allCatItemCount);
              break;
            }
        if (m_listPolarLineSeries != null)
          foreach (PointLineSeriesPolar area in m_listPolarLineSeries)
            if (area.m_bShowInLegendBox)
            {
              ViewBase.MeasureLegendTitle(graphics, lb.rbmir, viewLayout, ref viewLayout.HasPointSeries, ref allCatItemCount);
              break;
            }
        if (m_listSectors != null)
          foreach (Sector area in m_listSectors)
            if (area.m_bShowInLegendBox)
            {
              ViewBase.MeasureLegendTitle(graphics, lb.rbmis, viewLayout, ref viewLayout.HasSectors, ref allCatItemCount);
              break;
            }
        if (m_listIntensityGridSeries != null)
          foreach (IntensityGridSeriesPolar area in m_listIntensityGridSeries)
            if (area.m_bShowInLegendBox)
            {
              ViewBase.MeasureLegendTitle(graphics, lb.rbmit, viewLayout, ref viewLayout.HasMarkers, ref allCatItemCount);
              break;
            }
      }
      else if (lb.m_enumCategorization == PolarLegendBoxCategorization.Axes)
      {
        // With axis categorization, each axis adds one item. ScrollOffset becomes the widest axis
        // title width.
        allCatItemCount += m_listAxesPolar != null ? m_listAxesPolar.Count : 0;
        if (m_listAxesPolar != null)
          foreach (AxisPolar axis in m_listAxesPolar)
          {
            var size = graphics(axis.m_title.m_strTitleText, viewLayout.CategoryFont);
            if (size.Width > viewLayout.ScrollOffset)
              viewLayout.ScrollOffset = (int) size.Width;
          }
      }

      if (lb.m_layout == LegendBoxLayout.Horizontal || lb.m_layout == LegendBoxLayout.HorizontalRowSpan)
      {
        // Each item whose TryGetMessage returns true adds one column. Palette line series are
        // measured with their value scale, and other items as plain entries. Shown sectors with
        // titles add columns too.
        if (seriesList != null)
          foreach (RoundItemBase axisObject in seriesList)
          if (axisObject.TryGetMessage(out text))
          {
              allCatItemCount++;

              if (axisObject is PointLineSeriesPolar && ((PointLineSeriesPolar)axisObject).m_ColorStyle != PolarColorStyle.LineStyle && axisObject.m_palette != null && axisObject.m_palette.Steps.Count > 0)
              {
                var textSize = graphics(text, viewLayout.TitleFont);
                var series = axisObject as PointLineSeriesPolar;
                taweo.rbllx(
                lb, lb.m_scale, viewLayout.ShowSeriesTitles, 4,
                graphics, ref viewLayout.Scale, series,
                series.m_palette, series.m_strLegendBoxValuesFormat, ref textSize);
              }
              else
              {
                ViewBase.MeasureLegendEntry(graphics, lb, viewLayout, text);
              }
          }

        foreach (Sector sector in m_listSectors)
          if (sector.m_title != null && sector.m_bShowInLegendBox)
          {
            allCatItemCount++;
            ViewBase.MeasureLegendEntry(graphics, lb, viewLayout, sector.m_title.m_strTitleText);
          }

        viewLayout.ColumnWidth = Math.Max(viewLayout.ColumnWidth, viewLayout.ScrollOffset);
        viewLayout.ColumnWidth = Math.Max(viewLayout.ColumnWidth, (int) viewLayout.Scale);

        viewLayout.ColumnCount = allCatItemCount;
        viewLayout.RowCount = 1;

        // With row spanning and too wide a row, the rows grow until all items fit. Example: width
        // 100, 7 items, limit 300 give 3 rows and 2 columns; 6 < 7, so rows become 4.
        if (viewLayout.ColumnWidth * allCatItemCount > lc.rbixd && lb.m_layout == LegendBoxLayout.HorizontalRowSpan)
        { //fit items in multiple rows if necessary
          viewLayout.RowCount = (int) Math.Ceiling((viewLayout.ColumnWidth * (float)allCatItemCount / lc.rbixd));
          if (viewLayout.RowCount > allCatItemCount)
            viewLayout.RowCount = allCatItemCount;

          viewLayout.ColumnCount = (int) Math.Floor((float) allCatItemCount/(float) viewLayout.RowCount);
          while (viewLayout.ColumnCount > 0)
          {
            if (viewLayout.ColumnCount*viewLayout.RowCount >= allCatItemCount)
              break;
            viewLayout.RowCount++;
          }
        }
      }
      else
      {
        // Vertical layouts stack one row per entry, and Scale is widened to the widest entry.
        // Example: text 80, checkbox 12, icon 16 give 4 + 84 + 16 + 20 = 124.
        int titleHeight = 0;
        if (seriesList != null)
        {
          foreach (RoundItemBase axisObject in seriesList)
            if (axisObject.TryGetMessage(out text))
            {
              var textSize = graphics(text, viewLayout.TitleFont);
              titleHeight += viewLayout.RowHeight;
              bool paletteFormat = false;
              if (axisObject is PointLineSeriesPolar)
              {
                PointLineSeriesPolar series = (axisObject as PointLineSeriesPolar);
                if (series.m_ColorStyle != PolarColorStyle.LineStyle && series.m_palette != null && series.m_palette.Steps.Count > 0)
                {
                  taweo.rbllx(
                  lb, lb.m_scale, viewLayout.ShowSeriesTitles, 4,
                  graphics, ref viewLayout.Scale, series,
                  series.m_palette, series.m_strLegendBoxValuesFormat, ref textSize);
                  paletteFormat = true;
                }
              }
              else if (axisObject is IntensityGridSeriesPolar)
              {
                IntensityGridSeriesPolar intensitySeries = (axisObject as IntensityGridSeriesPolar);
                if (intensitySeries.m_palette != null && intensitySeries.m_palette.Steps.Count > 0)
                {
                  taweo.rbllx(
                  lb, lb.m_scale, viewLayout.ShowSeriesTitles, 4,
                  graphics, ref viewLayout.Scale, intensitySeries,
                  intensitySeries.m_palette, intensitySeries.m_strLegendBoxValuesFormat, ref textSize);
                  paletteFormat = true;
                }
              }

              if (!paletteFormat)
              {
                int extraWidth = 4; //left border integer
                extraWidth += (int)textSize.Width + 4; //gap to text;
                if (lb.m_bShowCheckboxes)
                  extraWidth += lb.m_iCheckBoxSize + 4;
                if (lb.m_bShowIcons)
                  extraWidth += lb.m_iIconWidth + 4;

                if (viewLayout.Scale < extraWidth)
                  viewLayout.Scale = extraWidth;
              }
            }
            
        }
        if (m_listSectors != null)
          foreach (Sector sector in m_listSectors)
            if( sector.m_title != null && sector.m_bShowInLegendBox)
            {
              titleHeight += viewLayout.RowHeight;
              string title = sector.m_title.m_strTitleText;
              var textSize = graphics(title, viewLayout.TitleFont);
              // Sector entries add no 4-pixel text gap, unlike series entries.
              int extraWidth = 4; //left border integer
              extraWidth += (int) textSize.Width;
              if (lb.m_bShowCheckboxes)
                extraWidth += lb.m_iCheckBoxSize + 4;
              if (lb.m_bShowIcons)
                extraWidth += lb.m_iIconWidth + 4;

              if (viewLayout.Scale < extraWidth)
                viewLayout.Scale = extraWidth;
            }

        int categoryTitlesHeight = 0;

        // One title row is added per non-empty category list, whether or not its items are shown.
        // With axis categorization, one row is added per axis.
        if (lb.m_enumCategorization == PolarLegendBoxCategorization.SeriesType)
        {
          if (m_listPolarLineSeries != null && m_listPolarLineSeries.Count > 0)
            categoryTitlesHeight += viewLayout.RowHeight;
          if (m_listAreaSeriesPolar != null && m_listAreaSeriesPolar.Count > 0)
            categoryTitlesHeight += viewLayout.RowHeight;
          if (m_listSectors != null && m_listSectors.Count > 0)
            categoryTitlesHeight += viewLayout.RowHeight;
          if (m_listIntensityGridSeries != null && m_listIntensityGridSeries.Count > 0)
            categoryTitlesHeight += viewLayout.RowHeight;
        }
        else if (lb.m_enumCategorization == PolarLegendBoxCategorization.Axes)
          categoryTitlesHeight += m_listAxesPolar != null ? m_listAxesPolar.Count * viewLayout.RowHeight : 0;

        int allItemsHeight = titleHeight + categoryTitlesHeight;


        // The column must fit the widest entry, and also the widest axis title plus one checkbox.
        viewLayout.ColumnWidth = Math.Max(viewLayout.ColumnWidth, (int)viewLayout.Scale);
        viewLayout.ColumnWidth = Math.Max(viewLayout.ColumnWidth, viewLayout.ScrollOffset + lb.m_iCheckBoxSize);

        //fit items to columns
        viewLayout.RowCount = (int)(allItemsHeight / (float)viewLayout.RowHeight);
        // With column spanning and too tall a stack, the columns grow until the rows fit. Example:
        // row 20, total 200, limit 90 give 3 columns and 3 rows; 9 < 10, so columns become 4.
        if (allItemsHeight > lc.rbixc && lb.m_layout == LegendBoxLayout.VerticalColumnSpan)
        {
          viewLayout.ColumnCount = (int) Math.Ceiling((float) allItemsHeight/(float) lc.rbixc);
          viewLayout.RowCount = (int) ((float) allItemsHeight/(float) viewLayout.ColumnCount/viewLayout.RowHeight);
          while (viewLayout.RowCount > 0)
          {
            if (viewLayout.ColumnCount*viewLayout.RowCount >= allItemsHeight/viewLayout.RowHeight)
              break;
            viewLayout.ColumnCount++;
          }
        }
      }

      taweo.rblmb(
        lc, lb, viewLayout.ColumnCount,
        viewLayout.ColumnWidth, viewLayout.RowCount,
        viewLayout.RowHeight,
        out viewLayout.X, out viewLayout.Y,
        out viewLayout.Width, out viewLayout.Height,
        viewLayout.Padding);
      // The chart's polar legend pass reads the row height as ItemHeight, as the XY measure pass sets it.
      viewLayout.ItemHeight = viewLayout.RowHeight;

      return viewLayout;
    }

    /// <summary>
    /// Creates the default polar axes: A valid polar view always has to have one polar axis,
    /// so this method creates one default axis and returns it.
    /// </summary>
    /// <returns>A list containing a single newly created default axis.</returns>
    public static List<AxisPolar> CreateDefaultPolarAxes()
    {
      // The axis is built with the parameterless constructor, so it has no parent view yet.
      return new List<AxisPolar>(1) { new ElvaRo.WPF.Charting.Axes.AxisPolar() };
    }

    /// <summary>
    /// The bool is cast straight to the free-reason enum as 1 or 0.
    /// </summary>
    private void CleanUpDataCursorDrawData(bool bFreeAllAxes)
    {
      if (m_dataCursor != null)
        m_dataCursor.FreeDrawData((global::ElvaRo.Common.InternalEnums.FreeDrawDataReason)(bFreeAllAxes ? 1 : 0));
    }

    /// <summary>
    /// The current cursor is disposed only when a different instance replaces it. A null value
    /// leaves the view without a cursor.
    /// </summary>
    internal void HandleDataCursor(DataCursorPolar enumValue)
    {
      if (m_dataCursor != null)
      if ((m_dataCursor != enumValue))
        m_dataCursor.Dispose();
      m_dataCursor = enumValue;
      if (m_dataCursor != null)
        m_dataCursor.SetNewParent(this);
    }

    #endregion

    #region Interface - BaseView

    /// <summary>
    /// Polar axis list.
    /// </summary>
    [Category("Chart")]
    [Description("Polar axis list.")]
    public AxisPolarList Axes
    {
      get
      {
        return m_listAxesPolar;
      }
      // After the swap, a null list makes CreateAxes build a default one, and an empty list gets
      // one new axis. m_iAxisCount is not updated on the non-null path, so the next count check
      // reports the change.
      set
      {
        // The old axes are disposed and the list is cleared before the new list is taken, unless
        // the caller passes the same list instance back.
        if (value != m_listAxesPolar)
        {
          foreach (AxisPolar _axis in m_listAxesPolar)
          {
            if (_axis != null)
              _axis.Dispose();
          }
          m_listAxesPolar.Clear();
        }
        m_listAxesPolar = value;
        if (m_listAxesPolar != null)
        {
          if (m_listAxesPolar.Count < 1)
            m_listAxesPolar.Add(new AxisPolar(this));

          foreach (AxisPolar axis in m_listAxesPolar)
            axis.SetNewParent(this);
          UpdateAxesPlacements();
        }
        else
        {
          CreateAxes();
        }

        if (m_Chart != null)
          m_Chart.UpdateHintText();

        OnPropertyChanged(this, this, 0, "");
      }
    }

    /// <summary>
    /// Visible views center as unit circle coordinates.
    /// </summary>
    [Category("Chart")]
    [Description("Visible views center as unit circle coordinates.")]
    public PointUnitCircle ZoomCenter
    {
      get { return m_pucZoomCenter; }
      set { HandleZoomCenter(value); }
    }

    /// <summary>
    /// Auto Placement of Amplitude Axis.
    /// </summary>
    [Description("Auto Placement of Amplitude Axis.")]
    public bool AxisAutoPlacement
    {
      get { return this.m_bAxisAutoPlacement; }
      // Placements are recomputed as soon as the flag is set.
      set
      {
        this.m_bAxisAutoPlacement = value;
        this.UpdateAxesPlacements();
        OnPropertyChanged(this, this, 1024, null);
      }
    }

    /// <summary>
    /// Data cursor shows series data value at or near mouse position.
    /// </summary>
    [Category("Chart")]
    [Description("Data cursor shows series data value at or near mouse position.")]
    public DataCursor.DataCursorPolar DataCursor
    {
      get { return m_dataCursor; }
      // Replaces and re-parents the cursor, then raises the view's change notification.
      set 
      {
        HandleDataCursor(value);
        OnPropertyChanged(this, this, 0, "");
      }
    }

    #endregion
  }
}
