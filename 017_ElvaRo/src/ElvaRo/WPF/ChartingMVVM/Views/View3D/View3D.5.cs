/*
 * Handles pointer button presses and releases for the 3D view and applies the axis zoom these
 * gestures trigger. DeviceButtonDown offers the press to the title, the scrollbars, the legend
 * box, the annotations, the axis titles and then the picked scene object, in that order. If none
 * of them takes it, GetButtonAction maps the pressed buttons to a rotate, pan or zoom action, and
 * IsInsideGraphPlane limits zooms to the graph planes. DeviceButtonUp either finishes a pending
 * zoom gesture and sets mtzay back to Idle, or sends the release to the same elements and then
 * dispatches it to the picked object. State set on press, such as mtzbb, the camera snapshots and
 * the mtzhy/mtzhz actions, is held in fields that these methods and muehc share.
 */
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Series3D;
using ElvaRo.WPF.ChartingMVVM.Titles;
using SharpDX;
using System;
using System.Collections.Generic;
using System.Windows;
using GDIP = System.Drawing;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.ChartingMVVM.Views.View3D
{
    /// <summary>
    /// 3D view class.
    /// </summary>
    public partial class View3D : View3DBase
    {
        #region --  Helpers  --


        /// <summary>
        /// Runs the base version first, then works on mtqcj.m_view3D. The current action mtzhy is
        /// copied into mtzhz before mtzhy is cleared to None, so the copy must stay ahead of the
        /// reset or the action would be lost. mtzic is then set to false.
        /// </summary>
        internal override void muehc()
        {
            base.muehc();

            mtqcj.m_view3D.mtzhz = mtqcj.m_view3D.mtzhy;

            mtqcj.m_view3D.mtzhy = UserInteractiveDeviceButtonAction3D.None;

            mtqcj.m_view3D.mtzic = false;
        }

        /// <summary>
        /// Method for performing the zoom operation.
        /// </summary>
        /// <param name="axis">Axis to perform on.</param>
        /// <param name="factor">Zoom factor.</param>
        private void ZoomAxis(Axis3DBase axis, double factor)
        {
            // Linear axes scale the half-range about its centre. Logarithmic axes scale the
            // exponents of the two bounds instead.
            if (axis.m_scaleType == AxisScale.Linear)
            {
                // Example: minimum 0, maximum 10 and factor 2 give a half-range of 5 and a centre
                // of 5. The half-range grows to 10, so the new range is -5..15. A factor below 1
                // narrows the range around the same centre.
                double range = (axis.m_dMaximum - axis.m_dMinimum) / 2;
                double center = axis.m_dMinimum + range;
                range = range * factor;

                double newMinimum = center - range;
                double newMaximum = center + range;

                // SetRange is called only when at least one bound really changes, so an unchanged
                // range triggers no update.
                if ((axis.m_dMinimum != newMinimum) || (axis.m_dMaximum != newMaximum))
                {
                    axis.SetRange(newMinimum, newMaximum);
                }
            }
            else
            {
                // The log of the minimum is divided by the factor and the log of the maximum is
                // multiplied by it. Example: base 10, range 10..1000 and factor 2 give exponents 1
                // and 3. These become 0.5 and 6, so the new range is about 3.16..1000000.
                double minValue = Math.Log(axis.m_dMinimum, axis.m_dLogBase);
                minValue = minValue / factor;

                double newMinimum = Math.Pow(axis.m_dLogBase, minValue);

                double maxValue = Math.Log(axis.m_dMaximum, axis.m_dLogBase);
                maxValue = maxValue * factor;

                double newMaximum = Math.Pow(axis.m_dLogBase, maxValue);
                // Math.Pow returns infinity when the exponent is too large for a double. The bound
                // is then clamped to double.MaxValue so that SetRange gets a finite value.
                if (double.IsInfinity(newMaximum))
                {
                    newMaximum = double.MaxValue;
                }

                // The lower bound never drops below the axis's m_dZeroLogClamp, whatever the
                // factor produced.
                if (newMinimum < axis.m_dZeroLogClamp)
                {
                    newMinimum = axis.m_dZeroLogClamp;
                }

                if ((axis.m_dMinimum != newMinimum) || (axis.m_dMaximum != newMaximum))
                {
                    axis.SetRange(newMinimum, newMaximum);
                }
            }

            // Runs whether or not SetRange was called. The field values are pushed into the
            // Minimum and Maximum dependency properties with SetCurrentValue, which changes the
            // effective value without replacing any binding set on them.
            axis.SetCurrentValue(Axes.AxisBase.MinimumProperty, axis.m_dMinimum);
            axis.SetCurrentValue(Axes.AxisBase.MaximumProperty, axis.m_dMaximum);
        }

        /// <summary>
        /// Raise the CameraViewChanged event.
        /// </summary>
        protected override void RaiseCameraViewChangedEvent()
        {
            // The call goes ahead only when the mtyql handler is set. It is invoked through
            // mtqcj.mtvej with the camera, this view and mtucu as arguments, in that order.
            if (this.mtyql != null)
                this.mtqcj.mtvej(this.mtyql, new object[] { this.m_camera, this, this.mtucu });
        }

        /// <summary>
        /// Raise the Dimensions3DChanged event.
        /// </summary>
        protected override void RaiseDimensionsChangedEvent()
        {
            // Same pattern for the mtyqm handler. The arguments are the current width, height and
            // depth of m_dimensions, followed by this view and mtucu.
            if (this.mtyqm != null)
                this.mtqcj.mtvej(this.mtyqm, new object[] { this.m_dimensions.m_dWidth, this.m_dimensions.m_dHeight, this.m_dimensions.m_dDepth, this, this.mtucu });
        }

        #endregion


        #region --  Mouse Handling  --


        /// <summary>
        /// Returns true as soon as any element takes the press. It returns false at once when mtucu
        /// or chart is null, and also when no element takes the press and the button mapping yields
        /// no action, or yields a zoom that was rejected.
        /// </summary>
        protected override bool DeviceButtonDown(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            if (this.mtucu == null || chart == null)
                return false;

            // mtzbb is built from m_pnMouseDownCoord after the base call has run.
            // IsInsideGraphPlane reads mtzbb further down, so this assignment has to stay ahead of
            // it.
            base.DeviceButtonDown(eventArguments, eventType, chart);

            this.mtzbb = mtzip(new Vector2((float)this.m_pnMouseDownCoord.X, (float)this.m_pnMouseDownCoord.Y));

            // The value is the negation of m_bUserInteractiveDeviceIsOverGraph. It is passed
            // unchanged to every handler in this method.
            bool cursorInsideGraph = !this.m_bUserInteractiveDeviceIsOverGraph;

            // The mtqcj.mtutn coordinates are truncated to ints for the legend box tests and the
            // pan start. The chart's own mtutn coordinate stays a double and is used for picking
            // and rotation.
            Double2 pnMouseDownCoord = this.mtqcj.mtutn;
            int chartGraphMouseDownX = (int)pnMouseDownCoord.X;
            int chartGraphMouseDownY = (int)pnMouseDownCoord.Y;

            Double2 pnTargetMouseDownCoord = chart.mtutn;

            #region --  Title  --

            // The title is offered the press only when it is visible and user interaction is on. A
            // true result ends the method.
            if (this.mtqcj.m_title.m_bVisible && this.mtqcj.m_title.m_bUserInteraction)
            {
                if (this.HandleDeviceButtonDownAction(eventArguments, cursorInsideGraph, this.mtqcj.m_title))
                    return true;
            }
            #endregion

            #region --  Scrollbars  --

            // Horizontal scrollbars are tried before vertical ones. Either one taking the press
            // returns true.
            if (this.HandleHorizontalScrollBarsDeviceButtonDown(eventArguments, eventType, cursorInsideGraph))
                return true;
            if (this.HandleVerticalScrollBarsDeviceButtonDown(eventArguments, eventType, cursorInsideGraph))
                return true;
            #endregion

            #region --  Legend Box  --

            if (this.m_legendBox3D != null && this.m_legendBox3D.m_bVisible && m_legendBox3D.m_bUserInteraction)
            {
                // An inclusive rectangle test against mtxfx, so a press exactly on the Right or
                // Bottom edge still counts as inside.
                if (chartGraphMouseDownX >= this.m_legendBox3D.mtxfx.X && chartGraphMouseDownX <= this.m_legendBox3D.mtxfx.Right && chartGraphMouseDownY >= this.m_legendBox3D.mtxfx.Y && chartGraphMouseDownY <= this.m_legendBox3D.mtxfx.Bottom)
                {
                    // Both mtxgc and mtxgb are cleared before the series are tested against the
                    // press.
                    this.m_legendBox3D.mtxgc = null;
                    this.m_legendBox3D.mtxgb = null;

                    List<Series3D.SeriesBase3D> seriesList = GetAll3DSeries();

                    // With checkboxes shown, each series is tested with mtxkl; without them, with
                    // mtxkm. The first series that returns true ends the method.
                    if (this.m_legendBox3D.m_bShowCheckboxes)
                    {
                        foreach (Series3D.SeriesBase3D series in seriesList)
                        {
                            if (series.mtxkl(chartGraphMouseDownX, chartGraphMouseDownY, this.m_legendBox3D, this))
                                return true;
                        }
                    }
                    else
                    {
                        foreach (Series3D.SeriesBase3D series in seriesList)
                        {
                            if (series.mtxkm(chartGraphMouseDownX, chartGraphMouseDownY, this.m_legendBox3D, this))
                                return true;
                        }
                    }
                }

                // The legend scrollbars and the generic legend action run even when the press
                // falls outside mtxfx, as long as the legend is visible and interactive.
                if (this.HandleDeviceButtonDownOnLegendBoxScrollBars(this.m_legendBox3D, eventArguments, eventType, cursorInsideGraph))
                    return true;

                if (this.HandleDeviceButtonDownAction(eventArguments, cursorInsideGraph, this.m_legendBox3D))
                    return true;
            }

            #endregion

            #region --  Titles / annotations  --

            #region --  Annotations  --

            // Annotations are walked from the last index to the first, so later entries in the
            // list get the first chance. The first one that takes the press wins.
            int count = this.m_listAnnotations.Count;
            if (0 < count)
            {
                for (int id = count - 1; 0 <= id; id--)
                {
                    Annotation3D annotation = this.m_listAnnotations[id];
                    if (this.HandleDeviceButtonDownAction(eventArguments, cursorInsideGraph, annotation))
                        return true;
                }
            }
            #endregion

            // Every axis title returned by mtzee(null) is offered the press in turn, and the first
            // that takes it returns true.
            foreach (AxisTitle3D axisTitle in this.mtzee(null))
            {
                if (this.HandleDeviceButtonDownAction(eventArguments, cursorInsideGraph, axisTitle))
                    return true;
            }

            #endregion


            #region --  UI  --

            // The chart coordinate goes through jjkrh.mtrcv and mtzip, and the result is stored in
            // mtywx. mtzea then picks an object at that point. A result that is not a
            // UserInteractiveObject becomes null and is skipped.
            this.mtywx = mtzip(jjkrh.mtrcv(pnTargetMouseDownCoord));
            UserInteractiveObject userInteractiveObject = mtzea(eventArguments, this.mtywx) as UserInteractiveObject;
            if (userInteractiveObject != null && this.HandleDeviceButtonDownAction(eventArguments, cursorInsideGraph, userInteractiveObject))
                return true;


            bool primaryPressed = eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Primary);
            bool tertiaryPressed = eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Tertiary);
            bool secondaryPressed = eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Secondary);

            // Only reached when no element above took the press. The result follows the fixed
            // priority order of GetButtonAction.
            UserInteractiveDeviceButtonAction3D actionToUse = this.GetButtonAction(primaryPressed, tertiaryPressed, secondaryPressed);
            if (actionToUse == UserInteractiveDeviceButtonAction3D.Rotate)
            {
                // The rotation start state is kept in fields so it outlives this call: the pointer
                // id passed to mtytn, mtzhx, the camera target and location, mtzia, mtzib and the
                // three camera rotation angles.
                this.mtytn(pnTargetMouseDownCoord, eventArguments.PointerId);
                this.mtzhx = jjkrh.mttld(pnTargetMouseDownCoord, jjkrs.mtrvz);

                // The camera target is stored as doubles and is narrowed to floats here to build
                // the Vector3.
                this.m_vPanZoomStartCamTarget = new Vector3((float)this.m_camera.m_target.m_dX, (float)this.m_camera.m_target.m_dY, (float)this.m_camera.m_target.m_dZ);
                this.m_vPanZoomStartCamLocation = this.m_camera.mtysd;
                this.mtzia = this.m_camera.mtysb;
                this.mtzib = this.m_camera.mtyse;

                this.m_dCamRotationXOnStart = this.m_camera.m_dRotationX;
                this.m_dCamRotationYOnStart = this.m_camera.m_dRotationY;
                this.m_dCamRotationZOnStart = this.m_camera.m_dRotationZ;

                return true;
            }
            else if (actionToUse == UserInteractiveDeviceButtonAction3D.Pan)
            {
                // A free pan starts at the int press position with no test against the graph
                // planes.
                mueia(chartGraphMouseDownX, chartGraphMouseDownY, actionToUse);
                return true;
            }
            else
            {
                // Runs for every action except Rotate and Pan, including None and the plane pans.
                // Only the zoom branch uses the result, but the call also overwrites mtzbc and,
                // for single-axis zooms, mtzbd.
                bool insideGraph = IsInsideGraphPlane(actionToUse);

                // Plane pans start wherever the press lands, whatever insideGraph is.
                if (actionToUse == UserInteractiveDeviceButtonAction3D.PanPrimaryXZ ||
                    actionToUse == UserInteractiveDeviceButtonAction3D.PanPrimaryXY ||
                    actionToUse == UserInteractiveDeviceButtonAction3D.PanPrimaryYZ)
                {
                    mueia(chartGraphMouseDownX, chartGraphMouseDownY, actionToUse);
                    return true;
                }

                if (actionToUse == UserInteractiveDeviceButtonAction3D.ZoomXY ||
                    actionToUse == UserInteractiveDeviceButtonAction3D.ZoomXZ ||
                    actionToUse == UserInteractiveDeviceButtonAction3D.ZoomYZ ||
                    actionToUse == UserInteractiveDeviceButtonAction3D.ZoomX ||
                    actionToUse == UserInteractiveDeviceButtonAction3D.ZoomY ||
                    actionToUse == UserInteractiveDeviceButtonAction3D.ZoomZ)
                {
                    //  Mouse outside the chart?
                    if (!this.m_zoomPanOptions.m_bLimitZoomInsideGraph || (this.m_zoomPanOptions.m_bLimitZoomInsideGraph && insideGraph))
                    {
                        mueia(chartGraphMouseDownX, chartGraphMouseDownY, actionToUse);
                        return true;
                    }
                    else
                    {
                        // A rejected zoom sets both mtzhz and mtzhy to None and falls through to
                        // return false.
                        this.mtzhz = this.mtzhy = UserInteractiveDeviceButtonAction3D.None;
                    }
                }
            }
            #endregion

            return false;
        }

        /// <summary>
        /// Returns true when a zoom gesture ends or when any handler changed something. Only mtucu
        /// is checked for null here.
        /// </summary>
        protected override bool DeviceButtonUp(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            if (mtucu == null)
            {
                return false;
            }
            bool cursorInsideGraph = !this.m_bUserInteractiveDeviceIsOverGraph;

            // Both flags are passed by ref through every release handler below. They collect
            // whether the UI element may go idle and whether anything was changed.
            bool setUITleToIdle = true;
            bool modifiedSomethingOnThisPointerUp = false;

            // The move state is read before it is reset, so the later return values can compare
            // against it.
            View3DMouseMoveState mouseMove = this.mtzay;

            // A non-idle move state ends the gesture here. In that case the title, scrollbars,
            // legend and other release handlers are not called at all.
            if (mouseMove != View3DMouseMoveState.Idle)
            {
                if (mouseMove == View3DMouseMoveState.SelectingZoomRect)
                {
                    // Each corner component pairs mtzaz with mtzba through Math.Min and Math.Max,
                    // so the drag direction does not matter. Example: X values of 30 and -10 send
                    // -10 to mucqd as the low end and 30 as the high end. Each component is
                    // converted with the dimension that matches its axis.
                    this.mtzbl.X = m_XAxisPrimary3D.mucqd(Math.Min(mtzaz.X, mtzba.X), m_dimensions.m_dWidth);
                    this.mtzbl.Y = m_YAxisPrimary3D.mucqd(Math.Min(mtzaz.Y, mtzba.Y), m_dimensions.m_dHeight);
                    this.mtzbl.Z = m_ZAxisPrimary3D.mucqd(Math.Min(mtzaz.Z, mtzba.Z), m_dimensions.m_dDepth);

                    this.mtzbm.X = m_XAxisPrimary3D.mucqd(Math.Max(mtzaz.X, mtzba.X), m_dimensions.m_dWidth);
                    this.mtzbm.Y = m_YAxisPrimary3D.mucqd(Math.Max(mtzaz.Y, mtzba.Y), m_dimensions.m_dHeight);
                    this.mtzbm.Z = m_ZAxisPrimary3D.mucqd(Math.Max(mtzaz.Z, mtzba.Z), m_dimensions.m_dDepth);

                    // Each primary axis gets its new low and high ends, with the low end always
                    // passed first.
                    this.m_XAxisPrimary3D.SetRange(this.mtzbl.X, this.mtzbm.X);
                    this.m_YAxisPrimary3D.SetRange(this.mtzbl.Y, this.mtzbm.Y);
                    this.m_ZAxisPrimary3D.SetRange(this.mtzbl.Z, this.mtzbm.Z);

                    // The secondary axes use the same corners but convert them through their own
                    // mucqd. Their new ranges therefore follow their own scales rather than
                    // copying the primary values.
                    double x1 = this.m_XAxisSecondary3D.mucqd(Math.Min(mtzaz.X, mtzba.X), this.m_dimensions.m_dWidth);
                    double y1 = this.m_YAxisSecondary3D.mucqd(Math.Min(mtzaz.Y, mtzba.Y), this.m_dimensions.m_dHeight);
                    double z1 = this.m_ZAxisSecondary3D.mucqd(Math.Min(mtzaz.Z, mtzba.Z), this.m_dimensions.m_dDepth);

                    double x2 = this.m_XAxisSecondary3D.mucqd(Math.Max(mtzaz.X, mtzba.X), this.m_dimensions.m_dWidth);
                    double y2 = this.m_YAxisSecondary3D.mucqd(Math.Max(mtzaz.Y, mtzba.Y), this.m_dimensions.m_dHeight);
                    double z2 = this.m_ZAxisSecondary3D.mucqd(Math.Max(mtzaz.Z, mtzba.Z), this.m_dimensions.m_dDepth);

                    this.m_XAxisSecondary3D.SetRange(x1, x2);
                    this.m_YAxisSecondary3D.SetRange(y1, y2);
                    this.m_ZAxisSecondary3D.SetRange(z1, z2);
                }
                else if (mouseMove == View3DMouseMoveState.SelectingZoomArrows)
                {
                    // All affected axes use the same m_dAxisZoomOutFactor. mtzhz picks which axes
                    // change, and each chosen axis is zoomed on both its primary and secondary
                    // instance. An mtzhz outside these six values zooms nothing.
                    double factor = this.m_zoomPanOptions.m_dAxisZoomOutFactor;

                    if (this.mtzhz == UserInteractiveDeviceButtonAction3D.ZoomXY)
                    {
                        ZoomAxis(this.m_XAxisPrimary3D, factor);
                        ZoomAxis(this.m_YAxisPrimary3D, factor);
                        ZoomAxis(this.m_XAxisSecondary3D, factor);
                        ZoomAxis(this.m_YAxisSecondary3D, factor);
                    }
                    else if (this.mtzhz == UserInteractiveDeviceButtonAction3D.ZoomXZ)
                    {
                        ZoomAxis(this.m_XAxisPrimary3D, factor);
                        ZoomAxis(this.m_XAxisSecondary3D, factor);
                        ZoomAxis(this.m_ZAxisPrimary3D, factor);
                        ZoomAxis(this.m_ZAxisSecondary3D, factor);
                    }
                    else if (this.mtzhz == UserInteractiveDeviceButtonAction3D.ZoomYZ)
                    {
                        ZoomAxis(this.m_ZAxisPrimary3D, factor);
                        ZoomAxis(this.m_YAxisPrimary3D, factor);
                        ZoomAxis(this.m_YAxisSecondary3D, factor);
                        ZoomAxis(this.m_ZAxisSecondary3D, factor);
                    }
                    else if (this.mtzhz == UserInteractiveDeviceButtonAction3D.ZoomX)
                    {
                        ZoomAxis(this.m_XAxisPrimary3D, factor);
                        ZoomAxis(this.m_XAxisSecondary3D, factor);
                    }
                    else if (this.mtzhz == UserInteractiveDeviceButtonAction3D.ZoomY)
                    {
                        ZoomAxis(this.m_YAxisPrimary3D, factor);
                        ZoomAxis(this.m_YAxisSecondary3D, factor);
                    }
                    else if (this.mtzhz == UserInteractiveDeviceButtonAction3D.ZoomZ)
                    {
                        ZoomAxis(this.m_ZAxisPrimary3D, factor);
                        ZoomAxis(this.m_ZAxisSecondary3D, factor);
                    }
                    // mtzhz is cleared after an arrow zoom, so a later release cannot repeat it.
                    this.mtzhz = UserInteractiveDeviceButtonAction3D.None;
                }

                // mouseMove was not Idle inside this branch and mtzay has just been set to Idle,
                // so the comparison below always returns true here.
                this.mtzay = View3DMouseMoveState.Idle;

                return mouseMove != this.mtzay;
            }

            // Despite the names, these ints hold the release position. They are truncated from
            // mtqcj.mtutn just as on press.
            Double2 pnMouseUpCoord = this.mtqcj.mtutn;
            int chartGraphMouseDownX = (int)pnMouseUpCoord.X;
            int chartGraphMouseDownY = (int)pnMouseUpCoord.Y;

            #region --  Title  --

            if (this.mtqcj.m_title.m_bVisible && this.mtqcj.m_title.m_bUserInteraction)
            {
                // Unlike on press, the release handlers do not end the method. They only update
                // the ref flags, so the later handlers still run.
                this.HandleDeviceButtonUpAction(eventArguments, eventType, cursorInsideGraph, ref setUITleToIdle, ref modifiedSomethingOnThisPointerUp, this.mtqcj.m_title);
            }
            #endregion

            #region --  Scrollbars  --

            this.HandleHorizontalScrollBarsDeviceButtonUp(eventArguments, eventType, cursorInsideGraph, ref setUITleToIdle, ref modifiedSomethingOnThisPointerUp);
            this.HandleVerticalScrollBarsDeviceButtonUp(eventArguments, eventType, cursorInsideGraph, ref setUITleToIdle, ref modifiedSomethingOnThisPointerUp);
            #endregion

            #region --  Legend Box  --

            if (this.m_legendBox3D != null && this.m_legendBox3D.m_bVisible && this.m_legendBox3D.m_bUserInteraction)
            {
                // The same inclusive rectangle test as on press, here against the release
                // position.
                if (chartGraphMouseDownX >= this.m_legendBox3D.mtxfx.X && chartGraphMouseDownX <= this.m_legendBox3D.mtxfx.Right && chartGraphMouseDownY >= this.m_legendBox3D.mtxfx.Y && chartGraphMouseDownY <= this.m_legendBox3D.mtxfx.Bottom)
                {
                    // mtxgb is cleared here and tested again after mtxkn runs. A series'
                    // visibility flips only when mtxkn has left mtxgb non-null.
                    this.m_legendBox3D.mtxgb = null;
                    this.m_legendBox3D.mtxgc = null;

                    List<Series3D.SeriesBase3D> seriesList = GetAll3DSeries();
                    if (this.m_legendBox3D.m_bShowCheckboxes)
                    {
                        foreach (Series3D.SeriesBase3D seriesBase3D in seriesList)
                        {
                            if (seriesBase3D.mtxkn(chartGraphMouseDownX, chartGraphMouseDownY, this.m_legendBox3D, this))
                            {
                                bool recalculate = false;

                                if (this.m_legendBox3D.mtxgb != null)
                                {
                                    // Visibility is flipped on the field and mirrored into
                                    // VisibleProperty with SetCurrentValue. Hiding or showing a
                                    // BarSeries3D also triggers mtzcx.
                                    seriesBase3D.m_bVisible = !seriesBase3D.m_bVisible;

                                    recalculate |= seriesBase3D is Series3D.BarSeries3D;
                                    seriesBase3D.SetCurrentValue(Series3D.SeriesBase3D.VisibleProperty, seriesBase3D.m_bVisible);
                                }

                                if (recalculate)
                                {
                                    this.mtzcx();
                                }

                                // Any series whose mtxkn returns true ends the method with true,
                                // whether or not it toggled visibility.
                                return true;
                            }
                        }
                    }
                    else
                    {
                        // Without checkboxes, the first series whose mtxko returns true ends the
                        // method.
                        foreach (Series3D.SeriesBase3D seriesBase3D in seriesList)
                        {
                            if (seriesBase3D.mtxko(chartGraphMouseDownX, chartGraphMouseDownY, this.m_legendBox3D, this))
                            {
                                return true;
                            }
                        }
                    }
                }

                // Reached for a visible, interactive legend when no series ended the method,
                // including releases outside mtxfx.
                this.HandleDeviceButtonUpOnLegendBoxScrollBars(this.m_legendBox3D, eventArguments, eventType, cursorInsideGraph, ref setUITleToIdle, ref modifiedSomethingOnThisPointerUp);
                this.HandleDeviceButtonUpAction(eventArguments, eventType, cursorInsideGraph, ref setUITleToIdle, ref modifiedSomethingOnThisPointerUp, this.m_legendBox3D);
            }

            #endregion

            #region --  Annotations  --

            // Every annotation gets the release, from last to first, and no result stops the loop.
            int count = this.m_listAnnotations.Count;
            if (0 < count)
            {
                for (int id = count - 1; 0 <= id; id--)
                {
                    Annotation3D annotation = this.m_listAnnotations[id];
                    this.HandleDeviceButtonUpAction(eventArguments, eventType, cursorInsideGraph, ref setUITleToIdle, ref modifiedSomethingOnThisPointerUp, annotation);
                }
            }
            #endregion

            #region --  Titles  --

            foreach (AxisTitle3D axisTitle in this.mtzee(null))
            {
                // Each title uses its own modified flag. After the handler, mtxni.mtsbb is cleared
                // when it points at this title and the title's mtwmm is false. The local flag is
                // then ORed into the overall one.
                bool localModifiedSomethingOnThisPointerUp = false;
                this.HandleDeviceButtonUpAction(eventArguments, eventType, cursorInsideGraph, ref setUITleToIdle, ref localModifiedSomethingOnThisPointerUp, axisTitle);
                if (this.mtxni.mtsbb == axisTitle && !axisTitle.mtwmm)
                    this.mtxni.mtsbb = null;
                modifiedSomethingOnThisPointerUp |= localModifiedSomethingOnThisPointerUp;
            }

            #endregion

            // The object is picked again at the int release position. Unlike on press, the
            // position is not passed through jjkrh.mtrcv first.
            this.mtywx = mtzip(new Vector2((float)chartGraphMouseDownX, (float)chartGraphMouseDownY));
            UserInteractiveObject hitObject = this.mtzea(eventArguments, this.mtywx) as UserInteractiveObject;

            // mtyto is called on the camera whether or not an object was picked.
            this.m_camera.mtyto();
            bool hitObjectModified = false;
            if (hitObject != null)
            {
                // The first matching type test wins, so a type that derives from an earlier one in
                // this chain never reaches its own branch. Picked objects of any other type leave
                // hitObjectModified false.
                if (hitObject is Axis3DBase)
                {
                    hitObjectModified = ((Axis3DBase)hitObject).mtyxw(eventArguments, eventType, this.mtywx, View3DPointerUpSearchMode.SearchForTrueReturns);
                }
                else if (hitObject is WallBase)
                {
                    hitObjectModified = ((WallBase)hitObject).mtyxw(eventArguments, eventType, this.mtywx, View3DPointerUpSearchMode.SearchForTrueReturns);
                }
                else if (hitObject is Series3D.SeriesBase3D)
                {
                    hitObjectModified = ((Series3D.SeriesBase3D)hitObject).mtyxw(eventArguments, eventType, this.mtywx, View3DPointerUpSearchMode.SearchForTrueReturns);
                }
                else if (hitObject is MeshModel)
                {
                    hitObjectModified = ((MeshModel)hitObject).mtyxw(eventArguments, eventType, this.mtywx, View3DPointerUpSearchMode.SearchForTrueReturns);
                }
                else if (hitObject is VolumeModel)
                {
                    hitObjectModified = ((VolumeModel)hitObject).mtyxw(eventArguments, eventType, this.mtywx, View3DPointerUpSearchMode.SearchForTrueReturns);
                }
                else if (hitObject is Rectangle3D)
                {
                    hitObjectModified = ((Rectangle3D)hitObject).mtyxw(eventArguments, eventType, this.mtywx, View3DPointerUpSearchMode.SearchForTrueReturns);
                }
                else if (hitObject is Polygon3D)
                {
                    hitObjectModified = ((Polygon3D)hitObject).mtyxw(eventArguments, eventType, this.mtywx, View3DPointerUpSearchMode.SearchForTrueReturns);
                }
            }


            // A picked object that reports a change is set to idle only when an earlier handler
            // had already cleared setUITleToIdle. It is stored in mtsbb only when mtsbb is empty,
            // so an owner set earlier is kept.
            if (hitObjectModified)
            {
                if (!setUITleToIdle)
                {
                    ViewBase.SetInteractiveObjectToIdle(hitObject);
                }

                if (this.mtxni.mtsbb == null)
                {
                    this.mtxni.mtsbb = hitObject;
                }

                setUITleToIdle = false;
                modifiedSomethingOnThisPointerUp = true;
            }

            // When mtyqk has more than one entry, every entry from index 1 onward has its mtwun
            // set to idle. The first entry is left as it is.
            if (1 < this.mtyqk.Count)
            {
                for (int idx = 1; idx < this.mtyqk.Count; idx++)
                    ViewBase.SetInteractiveObjectToIdle(this.mtyqk[idx].mtwun as UserInteractiveObject);
            }

            // When nothing changed, the result is true only if mtzay now differs from the state
            // read at the start of the method.
            if (!modifiedSomethingOnThisPointerUp)
            {
                return mouseMove != this.mtzay;
            }

            return true;
        }

        /// <summary>
        /// The action types are checked in a fixed priority order: Rotate, Pan, PanPrimaryXY,
        /// PanPrimaryXZ, PanPrimaryYZ, ZoomXY, ZoomXZ, ZoomYZ, ZoomX, ZoomY, ZoomZ. Each check
        /// pairs the left mapping with primary, the middle mapping with tertiary and the right
        /// mapping with secondary. Example: left mapped to Pan and right to Rotate with both
        /// buttons pressed gives Rotate. Returns None when no pressed button has a listed mapping.
        /// </summary>
        private UserInteractiveDeviceButtonAction3D GetButtonAction(bool primaryPressed, bool tertiaryPressed, bool secondaryPressed)
        {
            if ((primaryPressed && this.m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.Rotate) ||
                 (tertiaryPressed && this.m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.Rotate) ||
                 (secondaryPressed && this.m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.Rotate))
            {
                return UserInteractiveDeviceButtonAction3D.Rotate;
            }

            if ((primaryPressed && this.m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.Pan) ||
                 (tertiaryPressed && this.m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.Pan) ||
                 (secondaryPressed && this.m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.Pan))
            {
                return UserInteractiveDeviceButtonAction3D.Pan;
            }

            if ((primaryPressed && this.m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.PanPrimaryXY) ||
                 (tertiaryPressed && this.m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.PanPrimaryXY) ||
                 (secondaryPressed && this.m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.PanPrimaryXY))
            {
                return UserInteractiveDeviceButtonAction3D.PanPrimaryXY;
            }

            if ((primaryPressed && this.m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.PanPrimaryXZ) ||
                 (tertiaryPressed && this.m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.PanPrimaryXZ) ||
                 (secondaryPressed && this.m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.PanPrimaryXZ))
            {
                return UserInteractiveDeviceButtonAction3D.PanPrimaryXZ;
            }

            if ((primaryPressed && this.m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.PanPrimaryYZ) ||
                 (tertiaryPressed && this.m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.PanPrimaryYZ) ||
                 (secondaryPressed && this.m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.PanPrimaryYZ))
            {
                return UserInteractiveDeviceButtonAction3D.PanPrimaryYZ;
            }

            if ((primaryPressed && this.m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.ZoomXY) ||
                 (tertiaryPressed && this.m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.ZoomXY) ||
                 (secondaryPressed && this.m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.ZoomXY))
            {
                return UserInteractiveDeviceButtonAction3D.ZoomXY;
            }

            if ((primaryPressed && this.m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.ZoomXZ) ||
                       (tertiaryPressed && this.m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.ZoomXZ) ||
                 (secondaryPressed && this.m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.ZoomXZ))
            {
                return UserInteractiveDeviceButtonAction3D.ZoomXZ;
            }

            if ((primaryPressed && this.m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.ZoomYZ) ||
                    (tertiaryPressed && this.m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.ZoomYZ) ||
                 (secondaryPressed && this.m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.ZoomYZ))
            {
                return UserInteractiveDeviceButtonAction3D.ZoomYZ;
            }

            if ((primaryPressed && this.m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.ZoomX) ||
                    (tertiaryPressed && this.m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.ZoomX) ||
                 (secondaryPressed && this.m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.ZoomX))
            {
                return UserInteractiveDeviceButtonAction3D.ZoomX;
            }

            if ((primaryPressed && this.m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.ZoomY) ||
                 (tertiaryPressed && this.m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.ZoomY) ||
                 (secondaryPressed && this.m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.ZoomY))
            {
                return UserInteractiveDeviceButtonAction3D.ZoomY;
            }

            if ((primaryPressed && this.m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.ZoomZ) ||
                 (tertiaryPressed && this.m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.ZoomZ) ||
                 (secondaryPressed && this.m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.ZoomZ))
            {
                return UserInteractiveDeviceButtonAction3D.ZoomZ;
            }

            return UserInteractiveDeviceButtonAction3D.None;
        }

        /// <summary>
        /// Projects mtzbb onto a graph plane through mtzeh (XY), mtzei (XZ) or mtzej (YZ). The
        /// result goes into the field mtzbc, and bounds are checked only when the projection
        /// returns true. The plane is centred on the origin with half the dimensions as limits; for
        /// example, width 200 and height 100 accept X in -100..100 and Y in -50..50. Any other
        /// action returns false and leaves mtzbd unchanged.
        /// </summary>
        private bool IsInsideGraphPlane(UserInteractiveDeviceButtonAction3D action)
        {
            if (action == UserInteractiveDeviceButtonAction3D.ZoomXY || action == UserInteractiveDeviceButtonAction3D.PanPrimaryXY)
            {
                if (mtzeh(ref this.mtzbb, out this.mtzbc))
                {
                    float x = (float)(m_dimensions.m_dWidth / 2);
                    float y = (float)(m_dimensions.m_dHeight / 2);

                    if (-x <= this.mtzbc.X && this.mtzbc.X <= x && -y <= this.mtzbc.Y && this.mtzbc.Y <= y)
                    {
                        return true;
                    }
                }
            }
            else if (action == UserInteractiveDeviceButtonAction3D.ZoomXZ || action == UserInteractiveDeviceButtonAction3D.PanPrimaryXZ)
            {
                if (mtzei(ref this.mtzbb, out this.mtzbc))
                {
                    float x = (float)(m_dimensions.m_dWidth / 2);
                    float z = (float)(m_dimensions.m_dDepth / 2);

                    if (-x <= this.mtzbc.X && this.mtzbc.X <= x && -z <= this.mtzbc.Z && this.mtzbc.Z <= z)
                    {
                        return true;
                    }
                }
            }
            else if (action == UserInteractiveDeviceButtonAction3D.ZoomYZ || action == UserInteractiveDeviceButtonAction3D.PanPrimaryYZ)
            {
                if (mtzej(ref this.mtzbb, out this.mtzbc))
                {
                    float y = (float)(m_dimensions.m_dHeight / 2);
                    float z = (float)(m_dimensions.m_dDepth / 2);

                    if (-y <= this.mtzbc.Y && this.mtzbc.Y <= y && -z <= this.mtzbc.Z && this.mtzbc.Z <= z)
                    {
                        return true;
                    }
                }
            }
            else if (action == UserInteractiveDeviceButtonAction3D.ZoomX)
            {
                // A single-axis zoom tries two planes that contain its axis. mtzbd records the
                // last plane whose projection succeeded, or stays None when neither did, and mtzbc
                // is overwritten by each attempt.
                this.mtzbd = UserInteractiveDeviceButtonAction3D.None;

                if (mtzei(ref this.mtzbb, out this.mtzbc))
                {
                    this.mtzbd = UserInteractiveDeviceButtonAction3D.ZoomXZ;

                    float x = (float)(m_dimensions.m_dWidth / 2);
                    float z = (float)(m_dimensions.m_dDepth / 2);

                    if (-x <= this.mtzbc.X && this.mtzbc.X <= x && -z <= this.mtzbc.Z && this.mtzbc.Z <= z)
                    {
                        return true;
                    }
                    else if (mtzeh(ref this.mtzbb, out this.mtzbc))
                    {
                        this.mtzbd = UserInteractiveDeviceButtonAction3D.ZoomXY;

                        float y = (float)(m_dimensions.m_dHeight / 2);

                        if (-x <= this.mtzbc.X && this.mtzbc.X <= x && -y <= this.mtzbc.Y && this.mtzbc.Y <= y)
                        {
                            return true;
                        }
                    }
                }
                else if (mtzeh(ref this.mtzbb, out this.mtzbc))
                {
                    this.mtzbd = UserInteractiveDeviceButtonAction3D.ZoomXY;

                    float x = (float)(m_dimensions.m_dWidth / 2);
                    float y = (float)(m_dimensions.m_dHeight / 2);

                    if (-x <= this.mtzbc.X && this.mtzbc.X <= x && -y <= this.mtzbc.Y && this.mtzbc.Y <= y)
                    {
                        return true;
                    }
                }
            }
            else if (action == UserInteractiveDeviceButtonAction3D.ZoomY)
            {
                this.mtzbd = UserInteractiveDeviceButtonAction3D.None;

                // ZoomY tries XY first, then YZ, in the same way.
                if (mtzeh(ref this.mtzbb, out this.mtzbc))
                {
                    this.mtzbd = UserInteractiveDeviceButtonAction3D.ZoomXY;

                    float x = (float)(m_dimensions.m_dWidth / 2);
                    float y = (float)(m_dimensions.m_dHeight / 2);

                    if (-x <= this.mtzbc.X && this.mtzbc.X <= x && -y <= this.mtzbc.Y && this.mtzbc.Y <= y)
                    {
                        return true;
                    }
                    else if (mtzej(ref this.mtzbb, out this.mtzbc))
                    {
                        this.mtzbd = UserInteractiveDeviceButtonAction3D.ZoomYZ;

                        float z = (float)(m_dimensions.m_dDepth / 2);

                        if (-z <= this.mtzbc.Z && this.mtzbc.Z <= z && -y <= this.mtzbc.Y && this.mtzbc.Y <= y)
                        {
                            return true;
                        }
                    }
                }
                else if (mtzej(ref this.mtzbb, out this.mtzbc))
                {
                    this.mtzbd = UserInteractiveDeviceButtonAction3D.ZoomYZ;

                    float y = (float)(m_dimensions.m_dHeight / 2);
                    float z = (float)(m_dimensions.m_dDepth / 2);

                    if (-z <= this.mtzbc.Z && this.mtzbc.Z <= z && -y <= this.mtzbc.Y && this.mtzbc.Y <= y)
                    {
                        return true;
                    }
                }
            }
            else if (action == UserInteractiveDeviceButtonAction3D.ZoomZ)
            {
                this.mtzbd = UserInteractiveDeviceButtonAction3D.None;

                // ZoomZ tries XZ first, then YZ. Reaching the end means no projected plane
                // contained the press point.
                if (mtzei(ref this.mtzbb, out this.mtzbc))
                {
                    this.mtzbd = UserInteractiveDeviceButtonAction3D.ZoomXZ;

                    float x = (float)(m_dimensions.m_dWidth / 2);
                    float z = (float)(m_dimensions.m_dDepth / 2);

                    if (-x <= this.mtzbc.X && this.mtzbc.X <= x && -z <= this.mtzbc.Z && this.mtzbc.Z <= z)
                    {
                        return true;
                    }
                    else if (mtzej(ref this.mtzbb, out this.mtzbc))
                    {
                        this.mtzbd = UserInteractiveDeviceButtonAction3D.ZoomYZ;

                        float y = (float)(m_dimensions.m_dHeight / 2);

                        if (-z <= this.mtzbc.Z && this.mtzbc.Z <= z && -y <= this.mtzbc.Y && this.mtzbc.Y <= y)
                        {
                            return true;
                        }
                    }
                }
                else if (mtzej(ref this.mtzbb, out this.mtzbc))
                {
                    this.mtzbd = UserInteractiveDeviceButtonAction3D.ZoomYZ;

                    float y = (float)(m_dimensions.m_dHeight / 2);
                    float z = (float)(m_dimensions.m_dDepth / 2);

                    if (-z <= this.mtzbc.Z && this.mtzbc.Z <= z && -y <= this.mtzbc.Y && this.mtzbc.Y <= y)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        #endregion
    }
}
