/*
 * Handles the chart's mouse, key, layout, render, theme and axis events, and the change
 * notifications of the indicator, drawing-tool and heatmap collections. It also offers public
 * methods to fit, clear, query and set the shown time range and to open a symbol. Mouse handlers
 * pass pointer positions to every drawing tool and the data cursor, and close the search and
 * time-range bars. Collection handlers attach new items to this chart or, depending on the `level`
 * license value, reject them, and dispose of removed items. Many handlers only set flags that
 * Chart_Rendered reads and resets after the next render, so that work runs once layout is known;
 * `updateIndicatorPositions` works the other way round, with false meaning its pass is pending.
 */
using System;
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.Licensing;
using ElvaRo.WinForms.Trader.DrawingTools;
using ElvaRo.WinForms.Trader.SpecialCharts;
using ElvaRo.WinForms.Trader.TechnicalIndicators;

namespace ElvaRo.WinForms.Trader
{
    /// <summary>
    /// TradingChart is an out-of-the-box financial charting component. 
    /// It has all the functionality you already know from your old stock analysis solution and more. 
    /// It is the perfect choice when you are looking for advanced financial charting capabilities with minimal effort. 
    /// Basically, you only have to tell on what symbol you want to look at, what chart type you prefer, 
    /// from what period to what period you want data from, and you are done! 
    /// Also, TradingChart comes with built-in Internet data fetching capability. 
    /// When you are using this capability, you don’t even have to fetch the most recent historical data from available Internet sources first. 
    /// If no data is available locally, you can ask the TradingChart to automatically fetch the latest historical data from Internet. 
    /// And TradingChart is not just limited to basic OHLC stock data. 
    /// Optionally, TradingChart can automatically fetch fundamental data from Internet and it can overlay pictures from Wikipedia if the company has an article written there.
    /// 
    /// Fundamentally, the TradingChart component is always laid out the same way - 
    /// the main chart view on the top and a navigator view at the bottom as shown in the image below. 
    /// But the difference here is that all the essential components have already been seamlessly laid out together for you!
    /// </summary>
    public partial class TradingChart : DataAwareControl
    {
        #region Events
        /// <summary>
        /// Scans every feature list. A match on (Feature)PackedItemWidth returns Full at once. A
        /// match on the value 10 only records Trial and the scan goes on, so a later Full match
        /// still wins. With no match, or an empty featureLists, the result is None.
        /// </summary>
        private LicenseLevel GetFeatureLevel(LicenseInfo info)
        {
            LicenseLevel level = LicenseLevel.None;
            foreach (FeatureList fl in info.featureLists)
            {
                if (fl.feature == (Feature)PackedItemWidth)
                {
                    level = LicenseLevel.Full;
                    break;
                }
                if (fl.feature == (Feature)10)
                {
                    level = LicenseLevel.Trial;
                }
            }
            return level;
        }

        /// <summary>
        /// Each click flips the toolbar, so two clicks leave it as it was.
        /// </summary>
        private void window_Click(object sender, MouseEventArgs e)
        {
            ShowToolbar = !ShowToolbar;
        }
        /// <summary>
        /// Only Delete is handled. Tools under the pointer, or highlighted, are gathered first and
        /// removed after the loop, because removing from _drawingTools while it is being enumerated
        /// would invalidate the enumerator.
        /// </summary>
        private void chart_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                List<DrawingTool> toBeRemoved = new List<DrawingTool>();
                foreach (DrawingTool drawingTool in _drawingTools)
                {
                    if (drawingTool is Arrow)
                    {
                        // MousePosition is in screen coordinates, so it is converted to the
                        // chart's client coordinates before the hit test against the marker.
                        Point mousePosition = _chart.PointToClient(MousePosition);
                        if(drawingTool.ControlPoints[0]._marker.IsPositionOver(mousePosition.X, mousePosition.Y))
                            toBeRemoved.Add(drawingTool);
                    }
                    else if(drawingTool is Ellipse)
                    {
                        Ellipse element = drawingTool as Ellipse;
                        Point mousePosition = _chart.PointToClient(MousePosition);
                        if (element._annotation.IsPositionOver(mousePosition.X, mousePosition.Y))
                            toBeRemoved.Add(drawingTool);
                    }
                    // Freehand, horizontal-line and vertical-line tools are chosen by the
                    // highlight state of their series or line, not by a position test.
                    if (drawingTool is FreehandAnnotation)
                    {
                        if (((FreehandAnnotation)drawingTool)._polygonSeries.IsHighlighted())
                            toBeRemoved.Add(drawingTool);
                    }
                    else if (drawingTool is HorizontalLine)
                    {
                        if (((HorizontalLine)drawingTool)._ConstantLine.IsHighlighted())
                            toBeRemoved.Add(drawingTool);
                    }
                    else if (drawingTool is PlainText)
                    {
                        // PlainText and TextBox tools are hit-tested on their text annotation, so
                        // the pointer must be over the text itself.
                        PlainText element = drawingTool as PlainText;
                        Point mousePosition = _chart.PointToClient(MousePosition);
                        if (element._annotationText.IsPositionOver(mousePosition.X, mousePosition.Y))
                            toBeRemoved.Add(drawingTool);
                    }
                    else if(drawingTool is ElvaRo.WinForms.Trader.DrawingTools.TextBox)
                    {
                        ElvaRo.WinForms.Trader.DrawingTools.TextBox element = drawingTool as ElvaRo.WinForms.Trader.DrawingTools.TextBox;
                        Point mousePosition = _chart.PointToClient(MousePosition);
                        if (element.annotation.IsPositionOver(mousePosition.X, mousePosition.Y))
                            toBeRemoved.Add(drawingTool);
                    }
                    else if (drawingTool is VerticalLine)
                    {
                        if (((VerticalLine)drawingTool)._lineSeriesCursor.IsHighlighted())
                            toBeRemoved.Add(drawingTool);
                    }
                    else
                    {
                        // Any other tool type is chosen when at least one of its control-point
                        // markers is highlighted.
                        foreach (ControlPoint cp in drawingTool.ControlPoints)
                        {
                            if (cp._marker.IsHighlighted())
                                toBeRemoved.Add(drawingTool);
                        }
                    }
                }
                // Removal happens here, outside the enumeration of _drawingTools above.
                foreach (DrawingTool tool in toBeRemoved)
                {
                    _drawingTools.Remove(tool);
                }
            }
        }
        private void chart_MouseDown(object sender, MouseEventArgs e)
        {
            // Panning is set up only for the button whose zoom-pan action is Pan; with another
            // action the press is left to the chart's own zoom handling.
            if (e.Button == MouseButtons.Left)
            {
                if (ZoomPanLeftButtonAction == ZoomPanMouseButtonAction.Pan)
                    DetermineMousePanning(e.Location);
            }
            else if (e.Button == MouseButtons.Right)
            {
                if (ZoomPanRightButtonAction == ZoomPanMouseButtonAction.Pan)
                    DetermineMousePanning(e.Location);
                // The right-button press position is kept as _lastMousePosition.
                _lastMousePosition = e.Location;
            }
        }
        private void chart_MouseUp(object sender, MouseEventArgs e)
        {
            // On a left release, panning is first restored if a gesture was cancelled. The release
            // point is then given to each tool through PointerPressed, all inside one update
            // batch.
            if (e.Button == MouseButtons.Left)
            {
                if(_gestureCancelProcessing)
                    ReturnOriginalMousePanning();
                _chart.BeginUpdate();
                foreach (DrawingTool tool in _drawingTools)
                {
                    tool.PointerPressed(sender, new System.Windows.Point(e.X, e.Y));
                }
                foreach (ConstantLine line in _chart.ViewXY.ConstantLines)
                {
                    // A constant line titled CurrentPricePos is retitled CurrentPriceNeg on each
                    // left release; lines with any other title are left alone.
                    if(line.Title.Text == Localization.Strings.CurrentPricePos)
                        line.Title.Text = Localization.Strings.CurrentPriceNeg;
                }
                _chart.EndUpdate();
            }
            else if (e.Button == MouseButtons.Right)
            {
                if (_gestureCancelProcessing)
                    ReturnOriginalMousePanning();
            }
            // Any release, of any button, closes the symbol search bar and the time-range bar if
            // they are open.
            if (_searchBarVisible)
            {
                _searchBarVisible = false;
                _symbolSearch.Visible = false;
            }
            if (_timeRangeBarVisible)
            {
                _timeRangeBarVisible = false;
                TimeRangeBar.Visible = false;
            }
        }
        private void chart_MouseMove(object sender, MouseEventArgs e)
        {
            // The data cursor follows the pointer only once it exists. Every drawing tool then
            // gets the move, all within one update batch.
            _chart.BeginUpdate();
            if(_dataCursor != null)
                DataCursor.SetPositionFromPoint(e.Location);
            foreach (DrawingTool tool in _drawingTools)
            {
                tool.PointerMoved(sender, new System.Windows.Point(e.X, e.Y));
            }
            _chart.EndUpdate();
        }
        private void chart_AxesLayoutCalculated(object sender, EventArgs e)
        {
            // Runs each time the axes are laid out. Zoom and pan are switched back on, and three
            // passes are queued for Chart_Rendered: setting updateIndicatorPositions to false asks
            // for the constant-line pass, and the data cursor and indicator appearance are
            // refreshed.
            _chart.BeginUpdate();
            SetZoomAndPanSettings(true);
            updateIndicatorPositions = false;
            updateDataCursor = true;
            updateIndicatorAppearance = true;
            ToggleIndicatorsXCoords();
            SetXAxisInterlaced();
            // The secondary annotation is placed 100 px to the right of the title's draw rectangle
            // and 80% of the title's height below its top. For example, X=10, Width=200, Y=5 and
            // Height=30 give (310, 29).
            _secondaryAnnotation.LocationScreenCoords.SetValues(_chart.Title.DrawRectangle.X + _chart.Title.DrawRectangle.Width + 100, _chart.Title.DrawRectangle.Y + _chart.Title.DrawRectangle.Height * 0.8);
            foreach (Indicator indicator in Indicators)
            {
                // Segment indicators place their remove buttons from the new layout.
                if (indicator is SegmentIndicator)
                {
                    (indicator as SegmentIndicator).UpdateRemoveButtonPosition();
                }
            }
            SetTimeScaleLabelPadding();
            // The symbol (loading) annotation sits 17 px from the left, one time-scale row above the bottom of the margins
            // rectangle.
            _primaryAnnotation.LocationScreenCoords.SetValues(17, _chart.ViewXY.GetMarginsRect().Bottom - TimeScaleRowHeight);
            _chart.EndUpdate();
        }
        private void chart_DoubleClick(object sender, MouseEventArgs e)
        {
            // A double click hides the chart's message.
            ShowLicenseError("");
        }

        /// <summary>
        /// Scales the chart to fit the view.
        /// </summary>
        public void ZoomToFit()
        {
            // All axes are zoomed to fit first. Then the price axis alone is fitted again with
            // ZoomToFitVerticalPadding; its changed result is not used.
            _chart.BeginUpdate();
            _chart.ViewXY.ZoomToFit();
            bool changed = false;
            _priceAxis.Fit(ZoomToFitVerticalPadding, out changed, true, true);
            // The data cursor is marked for a refresh after the next render, once the new ranges
            // are drawn.
            updateDataCursor = true;
            _chart.EndUpdate();
        }

        private void _indicators_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            _chart.BeginUpdate();
            // Any add or remove asks Chart_Rendered to recompute the time-scale padding and the
            // remove-button positions.
            _updateIndicatorsCloseButton = true;
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                List<Indicator> toBeGrabbed = new List<Indicator>();
                foreach (Indicator newIndicator in e.NewItems)
                {
                    // Trial level below _Limiter admits only types whose last dotted ToString
                    // segment is in BasicBoth; for instance "A.B.Name" is checked as "Name".
                    if(level == LicenseLevel.Trial && _indicators.Count < _Limiter)
                    {
                        string[] strArr = newIndicator.ToString().Split('.');
                        if (!BasicBoth.Contains(strArr[strArr.Length-1]))
                        {
                            // A rejected indicator is still attached to this chart, then removed
                            // from Indicators and torn down, and a message box is shown.
                            // `continue` skips the rest of the loop for it, so it never reaches
                            // the update batch.
                            newIndicator.AttachToChart(this);
                            Indicators.Remove(newIndicator);
                            newIndicator.RemoveIndicator();
                            System.Windows.Forms.MessageBox.Show(Localization.Strings.IndicatorLimitFree);
                            continue;
                        }
                    }
                    // None level rejects every indicator. Trial rejects every indicator once the
                    // collection count has reached _Limiter, whatever its type.
                    if (level == LicenseLevel.None || (level == LicenseLevel.Trial && _indicators.Count >= _Limiter))
                    {
                        newIndicator.AttachToChart(this);
                        Indicators.Remove(newIndicator);
                        newIndicator.RemoveIndicator();
                        System.Windows.Forms.MessageBox.Show(Localization.Strings.UnsupportedFeature);
                        continue;
                    }
                    // Only an indicator without an owner is attached, so one that is already
                    // attached is not attached again.
                    if (newIndicator._owner == null)
                        newIndicator.AttachToChart(this);

                    // Segment indicators change the x layout, so the constant-line pass and a
                    // Fibonacci-arc recalculation are queued.
                    if (newIndicator is SegmentIndicator)
                    {
                        updateIndicatorPositions = false;
                        ToggleIndicatorsXCoords();
                    }
                    updateDataCursor = true;
                    // SecondarySymbol items are attached but left out of the batched appearance
                    // and data update.
                    if(!(newIndicator is SecondarySymbol))
                        toBeGrabbed.Add(newIndicator);
                }

                // All accepted indicators get their appearance and data updated in one call.
                UpdateIndicators(toBeGrabbed, IndicatorUpdateFlags.Appearance | IndicatorUpdateFlags.Data);
            }
            if(e.Action == NotifyCollectionChangedAction.Remove)
            {
                // Each removed indicator is torn down. Removing a segment indicator queues the
                // same layout passes as adding one.
                foreach (Indicator oldIndicator in e.OldItems)
                {
                    if (oldIndicator is SegmentIndicator)
                    {
                        updateIndicatorPositions = false;
                        ToggleIndicatorsXCoords();
                    }
                    updateDataCursor = true;
                    oldIndicator.RemoveIndicator();
                }
            }
            _chart.EndUpdate();
        }
        internal void ToggleIndicatorsXCoords()
        {
            // The flag is set only when at least one FibonacciArc exists. When it is set,
            // Chart_Rendered then recalculates every drawing tool, not just the arcs.
            if (_drawingTools.OfType<FibonacciArc>().Any())
            {
                updateFibonacciArcsX = true;
            }
        }
        internal void ToggleStatusTimeRange()
        {
            // The constant-line pass is queued only when some constant line carries the
            // NoDataFound title. The loop stops at the first one found.
            foreach (ConstantLine line in _chart.ViewXY.ConstantLines)
            {
                if (line.Title.Text == Localization.Strings.NoDataFound)
                {
                    updateIndicatorPositions = false;
                    break;
                }
            }
        }
        internal void MarkDataCursorUpdatedForIndicators()
        {
            // Lets indicators ask for the data cursor to be repositioned after the next render.
            updateDataCursor = true;
        }
        internal void SetChartLabelWidth()
        {
            // The text width (X of MeasureText) of the LOGARITHMIC string in the x label's font is
            // converted from DIPs to pixels, and the label's vertical offset is added.
            double height = DpiHelper.DipToPx((float)_chart.MeasureText(Localization.Strings.LOGARITHMIC, _dataCursor._xLabel.TextStyle.Font).X, true) + _dataCursor._xLabel.LocationRelativeOffset.Y;
            // The axis is only thickened, never thinned. For example, 70 px plus an offset of 15
            // gives 85, so the thickness becomes 85; 50 plus 15 gives 65 and leaves the thickness
            // unchanged.
            if (height > 80)
            {
                _xAxis.AxisThickness = height;
            }
        }
        internal void SetZoomAndPanSettings(bool value)
        {
            // True allows horizontal wheel zoom, panning with the primary button and the data
            // cursor; false turns all three off together.
            if (value)
            {
                _chart.ViewXY.ZoomPanOptions.WheelZooming = WheelZooming.Horizontal;
                _chart.ViewXY.ZoomPanOptions.DevicePrimaryButtonAction = UserInteractiveDeviceButtonAction.Pan;
                _dataCursor.SetEnabled(true);
            }
            else
            {
                _chart.ViewXY.ZoomPanOptions.WheelZooming = WheelZooming.Off;
                _chart.ViewXY.ZoomPanOptions.DevicePrimaryButtonAction = UserInteractiveDeviceButtonAction.None;
                _dataCursor.SetEnabled(false);
            }
        }
        private void _drawingTools_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            _chart.BeginUpdate();
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                List<DrawingTool> toBeGrabbed = new List<DrawingTool>();
                foreach (DrawingTool newDrawingTool in e.NewItems)
                {
                    // The same Trial rule as for indicators: below _Limiter, only types whose last
                    // ToString segment is in BasicBoth are admitted.
                    if (level == LicenseLevel.Trial && _drawingTools.Count < _Limiter)
                    {
                        string[] strArr = newDrawingTool.ToString().Split('.');
                        if (!BasicBoth.Contains(strArr[strArr.Length - 1]))
                        {
                            // A rejected tool is attached, disposed and only then removed from
                            // DrawingTools, which differs from the indicator order. A message box
                            // is shown.
                            newDrawingTool._addTo(this);
                            newDrawingTool._dispose();
                            DrawingTools.Remove(newDrawingTool);
                            System.Windows.Forms.MessageBox.Show(Localization.Strings.DrawingToolLimitFree);
                            continue;
                        }
                    }
                    // None level rejects every tool; Trial rejects every tool once the count has
                    // reached _Limiter.
                    if (level == LicenseLevel.None || (level == LicenseLevel.Trial && _drawingTools.Count >= _Limiter))
                    {
                        newDrawingTool._addTo(this);
                        newDrawingTool._dispose();
                        DrawingTools.Remove(newDrawingTool);
                        System.Windows.Forms.MessageBox.Show(Localization.Strings.UnsupportedFeature);
                        continue;
                    }
                    // Attaching is skipped for a tool that already has an owner.
                    if (newDrawingTool._owner == null)
                        newDrawingTool._addTo(this);

                    toBeGrabbed.Add(newDrawingTool);
                }

                // Accepted tools have their calculations run in one batch.
                HandleDrawingToolUpdate(toBeGrabbed, DrawingToolsUpdateFlags.Calculations);
            }
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                // Removed tools are disposed here, as happens for tools removed by the Delete key
                // or by DisposeAllDrawingTools.
                foreach (var drawingTool in e.OldItems)
                {
                    ((DrawingTool)drawingTool)._dispose();
                }
            }
            _chart.EndUpdate();
        }
        private void Heatmaps_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            _chart.BeginUpdate();
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (Heatmap newHeatmap in e.NewItems)
                {
                    // Heatmaps need Full level; Trial has no allowance here. A rejected heatmap is
                    // built, disposed and removed, and a message box is shown.
                    if (level != LicenseLevel.Full)
                    {
                        newHeatmap.ConstructObjects(this);
                        newHeatmap.Dispose();
                        Heatmaps.Remove(newHeatmap);
                        System.Windows.Forms.MessageBox.Show(Localization.Strings.UnsupportedFeature);
                    }else if (newHeatmap._owner == null)
                        newHeatmap.ConstructObjects(this);
                }
            }
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                // Removed heatmaps are disposed.
                foreach (var heatmap in e.OldItems)
                {
                    ((Heatmap)heatmap).Dispose();
                }
            }
            _chart.EndUpdate();
        }
        /// <summary>
        /// Removes all currently shown indicators from the chart.
        /// </summary>
        public void DisposeAllIndicators()
        {
            // Nothing is done before the chart exists.
            if (_chart != null)
            {
                _chart.BeginUpdate();
                // A ToList snapshot is iterated because each Remove changes Indicators during the
                // loop.
                foreach (Indicator indicator in Indicators.ToList())
                {
                    Indicators.Remove(indicator);
                }
                _chart.EndUpdate();
            }
        }
        /// <summary>
        /// Removes all currently shown drawing tools from the chart.
        /// </summary>
        public void DisposeAllDrawingTools()
        {
            if (_chart != null)
            {
                _chart.BeginUpdate();
                // A snapshot again, as each Remove changes DrawingTools while it is looped over.
                foreach (DrawingTool drawingTool in this.DrawingTools.ToList())
                {
                    this.DrawingTools.Remove(drawingTool);
                }
                _chart.EndUpdate();
            }
        }
        /// <summary>
        /// Completely clears the chart of previous data. New data can then be drawn on it.
        /// </summary>
        /// <param name="clearIndicators"> Specifies if indicators are deleted. </param>
        /// <param name="clearDrawingTools"> Specifies if dawing tools are deleted. </param>
        public void ClearData(bool clearIndicators, bool clearDrawingTools)
        {
            // When the chart does not yet exist, nothing is cleared, not even the cached data.
            if (_chart != null)
            {
                // The high-low, stock and line series lose their points. Indicators and drawing
                // tools stay unless their flags are true.
                _highLowSeries.Clear();
                _stockSeries.Clear();
                _lineSeries.Clear();
                _ohlcData = null;
                // The shared Definitions.cachedData is cleared along with the instance copy, so both
                // stay in step.
                Definitions.cachedData = null;
                if (clearIndicators)
                {
                    DisposeAllIndicators();
                }
                if (clearDrawingTools)
                {
                    DisposeAllDrawingTools();
                }
            }
        }
        private void Chart_Rendered(object sender, AfterRenderingEventArgs e)
        {
            // The first block runs only when at least one pass is pending;
            // updateIndicatorPositions is inverted, so false means pending. Each flag is reset
            // before its pass runs.
            if (!updateIndicatorPositions || updateFibonacciArcsX || updatePanAmount || updateDataCursor || updateIndicatorAppearance)
            {
                this._chart.BeginUpdate();
                if (!updateIndicatorPositions)
                {
                    // Only constant lines titled NoDataFound have their Y value updated.
                    updateIndicatorPositions = true;
                    foreach (ConstantLine line in _chart.ViewXY.ConstantLines)
                    {
                        if (line.Title.Text == Localization.Strings.NoDataFound)
                        {
                            UpdateConstantLineYValue(line);
                        }
                    }
                }
                if (updateFibonacciArcsX)
                {
                    updateFibonacciArcsX = false;
                    List<DrawingTool> toBeGrabbed = new List<DrawingTool>();
                    // All drawing tools are recalculated, not only the Fibonacci arcs that set the
                    // flag.
                    foreach (DrawingTool drawingTool in _drawingTools)
                    {
                        toBeGrabbed.Add(drawingTool);
                    }
                    HandleDrawingToolUpdate(toBeGrabbed, DrawingToolsUpdateFlags.Calculations);
                }
                if (updatePanAmount)
                {
                    // The pan pass resizes the x label area, restores zoom and pan, refreshes
                    // indicator appearance and remove buttons, and interlaces the x axis unless
                    // the time scale was clicked.
                    updatePanAmount = false;
                    SetChartLabelWidth();
                    SetZoomAndPanSettings(true);
                    UpdateIndicators(_indicators.ToList<Indicator>(), IndicatorUpdateFlags.Appearance);
                    foreach (Indicator indicator in Indicators)
                    {
                        if (indicator is SegmentIndicator)
                        {
                            (indicator as SegmentIndicator).UpdateRemoveButtonPosition();
                        }
                    }
                    if (!timeScaleWasClicked)
                    {
                        SetXAxisInterlaced();
                    }
                    // The current message text is shown again, then the view is fitted, which also
                    // queues a data-cursor refresh.
                    ShowLicenseError(_secondaryAnnotation.Text);
                    ZoomToFit();
                }
                if (updateDataCursor)
                {
                    updateDataCursor = false;
                    // The cursor is moved to the current mouse position, converted to this
                    // control's client coordinates.
                    _dataCursor.SetPositionFromPoint(this.PointToClient(MousePosition));
                }
                if(updateIndicatorAppearance)
                {
                    updateIndicatorAppearance = false;
                    UpdateIndicators(_indicators.ToList<Indicator>(), IndicatorUpdateFlags.Appearance);
                }
                this._chart.EndUpdate();
            }
            if(_updateIndicatorsCloseButton)
            {
                this._chart.BeginUpdate();
                // Time-scale padding and remove buttons are recomputed after the render that
                // follows an indicator add or remove.
                SetTimeScaleLabelPadding();
                foreach (Indicator indicator in Indicators)
                {
                    if (indicator is SegmentIndicator)
                    {
                        (indicator as SegmentIndicator).UpdateRemoveButtonPosition();
                    }
                }
                _updateIndicatorsCloseButton = false;
                this._chart.EndUpdate();
            }
            #region Connection handling
            //Connection
            if (_indicatorList.Count > 0)
            {
                // The handler is detached while pending indicators are processed and attached
                // again afterwards, so a render raised inside this block does not call it.
                this._chart.AfterRendering -= new ElvaRo.WinForms.Charting.LightningChart.AfterRenderingEventHandler(this.Chart_Rendered);
                this._chart.BeginUpdate();
                // _indicatorVisibility is indexed in step with _indicatorList, so both must always
                // be added to, and emptied, together.
                for (int i = 0; i < _indicatorList.Count; i++)
                {
                    if (_indicatorVisibility[i])
                    {
                        //Full update needed.
                        _indicatorList[i].SetSource(null, 0);
                    }
                    else
                    {
                        //Underlying newData changed. No full change required.
                        UpdateIndicators(new List<Indicator>() { _indicatorList[i] }, IndicatorUpdateFlags.Data);
                    }
                }
                _indicatorList.Clear();
                _indicatorVisibility.Clear();
                this._chart.EndUpdate();
                this._chart.AfterRendering += new ElvaRo.WinForms.Charting.LightningChart.AfterRenderingEventHandler(this.Chart_Rendered);
            }
            #endregion
        }
        private void Chart_MarginsChanged(object sender, MarginsChangedEventArgs e)
        {
            // Margin changes recompute the padding and remove buttons at once. The pending
            // close-button flag is cleared because its pass has just run.
            _chart.BeginUpdate();
            SetTimeScaleLabelPadding();
            foreach (Indicator indicator in Indicators)
            {
                if (indicator is SegmentIndicator)
                {
                    (indicator as SegmentIndicator).UpdateRemoveButtonPosition();
                }
            }
            _updateIndicatorsCloseButton = false;
            _chart.EndUpdate();
        }
        private void chart_ColorThemeChanged(object sender, ElvaRo.WinForms.Charting.LightningChart.ColorThemeChangedEvent e)
        {
            _chart.BeginUpdate();
            // Both X axes get a fully transparent colour, alpha 0, before the theme is
            // applied.
            _xAxis.AxisColor = Color.FromArgb(0, 255, 255, 255);
            _timeScaleAxis.AxisColor = Color.FromArgb(0, 255, 255, 255);
            // Each chart theme maps to the appearance of the same name.
            switch (e.Theme)
            {
                case ColorTheme.TurquoiseHexagon:
                    SetAppearance(Appearance.TurquoiseHexagon);
                    break;
                case ColorTheme.Magma:
                    SetAppearance(Appearance.Magma);
                    break;
                case ColorTheme.Auroras:
                    SetAppearance(Appearance.Auroras);
                    break;
                case ColorTheme.BrushedMetal:
                    SetAppearance(Appearance.BrushedMetal);
                    break;
                case ColorTheme.RedCarbon:
                    SetAppearance(Appearance.RedCarbon);
                    break;
                case ColorTheme.Paper:
                    SetAppearance(Appearance.Paper);
                    break;
                case ColorTheme.CyberSpace:
                    SetAppearance(Appearance.CyberSpace);
                    break;
                // Dark has no own appearance and, like any unlisted theme, uses Wall.
                case ColorTheme.Dark:
                    SetAppearance(Appearance.Wall);
                    break;
                default:
                    SetAppearance(Appearance.Wall);
                    break;
            }
            _chart.EndUpdate();
            // Cleared only after the appearance is applied and the update batch is closed.
            isUpdatingColors = false;
        }
        private void axisY_RangeChanged(object sender, RangeChangedEventArgs e)
        {
            // Detaches this handler from _timeScaleAxis while _xAxis is given the new range, then
            // attaches it again.
            _timeScaleAxis.RangeChanged -= new AxisBase.RangeChangedEventHandler(axisY_RangeChanged);
            _xAxis.SetRange(e.NewMin, e.NewMax);
            _timeScaleAxis.RangeChanged += new AxisBase.RangeChangedEventHandler(axisY_RangeChanged);
        }
        private void chart_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            bool changed;
            // A double click fits only the x axis; the changed result is ignored.
            _xAxis.Fit(out changed, true);
        }
        /// <summary>
        /// Gets the time range for loaded data. By default, range is set to 1 year.
        /// </summary>
        /// <param name="startTime">Holds the output start-time in <see cref="DateTime"/>.</param>
        /// <param name="endTime">Holds the output end-time in <see cref="DateTime"/>.</param>
        public void GetTimeRange(out DateTime startTime, out DateTime endTime)
        {
            // Returns the stored range fields, not the visible axis range.
            startTime = _startTime;
            endTime = _endTime;
        }

        /// <summary>
        /// Gets the X-Axis values
        /// </summary>
        /// <param name="minimum">Gets the X-axis minimum value.</param>
        /// <param name="maximum">Holds the X-axis maximum value.</param>
        public void GetXAxisMinMax(out double minimum, out double maximum)
        {
            // These are the visible x values, not DateTimes; DateTimeToXValue maps times into this
            // scale.
            minimum = _xAxis.Minimum;
            maximum = _xAxis.Maximum;
        }

        /// <summary>
        /// Gets the y-axis values.
        /// </summary>
        /// <param name="minimum">Gets the Y-axis minimum value.</param>
        /// <param name="maximum">Gets the Y-axis maximum value.</param>
        public void GetYAxisMinMax(out double minimum, out double maximum)
        {
            // Read from the price axis.
            minimum = _priceAxis.Minimum;
            maximum = _priceAxis.Maximum;
        }

        /// <summary>
        /// Sets the time range the chart should display.
        /// </summary>
        /// <param name="startTime">Start time as <see cref="DateTime"/>.</param>
        /// <param name="endTime">End time as <see cref="DateTime"/>.</param>
        /// <param name="dropDataOutsideRange">If true, data outside the start-end range is dropped and data fetched (from internet or cache) from the start-end time.</param>
        public void SetTimeRange(DateTime startTime, DateTime endTime, bool dropDataOutsideRange = true)
        {
            // Calling with the stored range does nothing. An end at or before the start shows a
            // message and keeps the stored range.
            if (startTime != _startTime || endTime != _endTime)
            {
                if (endTime <= startTime)
                {
                    ShowLicenseError(Localization.Strings.SetTimeIncorrect);
                    return;
                }
                if (_ohlcData != null && _ohlcData.Length > 0)
                {
                    if (!dropDataOutsideRange)
                    {
                        // Without dropping, only the visible x range changes and the bars stay
                        // loaded.
                        _xAxis.SetRange(DateTimeToXValue(startTime), DateTimeToXValue(endTime));
                    }
                    else
                    {
                        OhlcData[] newData = null;

                        if (chartButton)
                        {
                            // After OpenSymbol or a search selection (chartButton), either a fresh
                            // fetch is started or a slice of the loaded data is taken, as
                            // UpdateFromBeginNeeded decides.
                            if (UpdateFromBeginNeeded(startTime, endTime))
                            {
                                setDataFromMethod(Symbol, startTime, endTime);
                            }
                            else
                            {
                                newData = GetSlicedFinancialData(startTime, endTime, null);
                            }
                        }
                        else if (_ohlcData != null && _ohlcData.Length > 0)
                        {
                            List<OhlcData> tmp = new List<OhlcData>();
                            foreach (var data in this._ohlcData)
                            {
                                // Both ends are inclusive. For example, bars on the 1st, 2nd and
                                // 3rd with a range from the 2nd to the 3rd keep two bars.
                                if (data.DateTime >= startTime && data.DateTime <= endTime)
                                {
                                    tmp.Add(data);
                                }
                            }
                            if (tmp.Count > 0)
                            {
                                newData = tmp.ToArray();
                            }
                        }

                        if (newData != null)
                        {
                            YourData_Process(newData, false, true);
                        }
                        else
                        {
                            ShowLicenseError(Localization.Strings.NoDataFoundWithRange);
                        }
                    }
                }
                else
                {
                    // Without loaded data only a message is shown, but the new range is still
                    // stored below.
                    ShowLicenseError(Localization.Strings.NoDataFoundPan + startTime.ToShortDateString() + Localization.Strings.With + endTime.ToShortDateString());
                }
                _startTime = startTime;
                _endTime = endTime;
                // Drawing tools are cleared on a range change only under the NewDataAndTimeRange
                // setting.
                if(AutoClearDrawingTools == ClearDrawingTools.NewDataAndTimeRange)
                {
                    DisposeAllDrawingTools();
                }
                // A custom range unchecks every range button, giving it a regular font and the
                // current appearance's menu background.
                foreach (ToggleButton btn in GetAllRangeButtons())
                {
                    btn.IsChecked = false;
                    btn.Font = new Font(btn.Font, FontStyle.Regular);
                    btn.BackColor = _appearanceSettings[(int)_appearance].MenuBackground;
                }
                _toolbarButton1.IsChecked = false;
            }
        }

        /// <summary>
        /// Opens the symbol and fetches historical data for it.
        /// </summary>
        public void OpenSymbol()
        {
            // The security search runs with UpdateChartSecurityInfo as its callback. usesMain and
            // chartButton are set, so later SetTimeRange calls take the fetch-or-slice path.
            SearchSecurityTask(Symbol, new Action<SecurityInfo[]>(UpdateChartSecurityInfo));
            usesMain = true;
            chartButton = true;
            // A checked _toolbarButton1 supplies its own period through updateTimePeriod, so the
            // stored range is not fetched.
            if(_toolbarButton1.IsChecked)
            {
                updateTimePeriod(_toolbarButton1, null);
                return;
            }
            setDataFromMethod(Symbol, _startTime, _endTime);
        }


        /// <summary>
        /// Opens the symbol and fetches historical data for it.
        /// </summary>
        /// <param name="startTime">Time range start</param>
        /// <param name="endTime">Time range end</param>
        public void OpenSymbol(DateTime startTime, DateTime endTime)
        {
            // An end at or before the start only shows a message; nothing is fetched or stored.
            if(endTime > startTime)
            {
                // UpdateChartSecurityInfoLive is the callback here, unlike in the parameterless
                // overload.
                SearchSecurityTask(Symbol, new Action<SecurityInfo[]>(UpdateChartSecurityInfoLive));
                usesMain = true;
                chartButton = true;
                _startTime = startTime;
                _endTime = endTime;
                // The fetched bars are shown between _rangeStart and _rangeEnd (setStockData), as
                // the range buttons set them before their fetch.
                _rangeStart = startTime;
                _rangeEnd = endTime;
                foreach (ToggleButton btn in GetAllRangeButtons())
                {
                    btn.IsChecked = false;
                    btn.Font = new Font(btn.Font, FontStyle.Regular);
                    btn.BackColor = _appearanceSettings[(int)_appearance].MenuBackground;
                }
                // _toolbarButton1 is unchecked as well, so the given range is used instead of its
                // period.
                _toolbarButton1.IsChecked = false;
                setDataFromMethod(Symbol, startTime, endTime);
            }
            else
            {
                ShowLicenseError(Localization.Strings.EndTimeBeforeStartTime);
            }
        }

        #endregion
        private void iRetriever_SearchSelectionChanged(SearchGridSelectionChangedEventArgs searchResult)
        {
            // A null selection is ignored. The selected result is stored, and its symbol is then
            // opened like OpenSymbol() but without a new security search.
            if(searchResult.SelectedSearchResult != null)
            {
                _securityInfo = searchResult.SelectedSearchResult;
                Symbol = searchResult.SelectedSearchResult.Symbol;
                usesMain = true;
                chartButton = true;
                if (_toolbarButton1.IsChecked)
                {
                    updateTimePeriod(_toolbarButton1, null);
                    return;
                }
                setDataFromMethod(Symbol, _startTime, _endTime);
            }
        }

        // The search bar's lookup found nothing: the chart's message line says so.
        private void symbolSearch_OnSearchFailed(object sender, EventArgs e)
        {
            ShowLicenseError(Localization.Strings.NoDataFound);
        }

        // The search bar closes once the focus leaves it, as it does on a click in the chart
        // (chart_MouseUp).
        private void textBox_LostFocus(object sender, EventArgs e)
        {
            // The search bar stays open while focus moves to another control inside it; it closes
            // only when focus leaves it entirely.
            if (!_symbolSearch.ContainsFocus)
            {
                _searchBarVisible = false;
                _symbolSearch.Visible = false;
            }
        }

        // Called by the resize pass and the pan pass in Chart_Rendered.
        private void SetXAxisInterlaced()
        {
        }

        // Called by XAxisRangeChanged unless the price axis is logarithmic.
        private void SetYAxesRanges()
        {
        }

        // Called by the AxisOnRight setter after the axes are placed.
        private void AdjustChartMargins()
        {
        }
    }
}
