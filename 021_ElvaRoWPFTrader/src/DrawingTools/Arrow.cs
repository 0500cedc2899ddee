/*
 * Places a single arrow on a trading chart at a point the user picks or drags. ConfigureForTrader
 * picks the axes and builds three chart objects: a hidden annotation drawn as the arrow, a
 * point-line series that owns the event markers, and one ControlPoint whose marker is a
 * transparent drag handle. Dragging the handle calls SetDisplayPoints, which runs RedrawOperation
 * to move the annotation's target to the handle's X and Y and show both. The ArrowType, ArrowColor
 * and ArrowSize callbacks restyle the annotation once it exists. ResetDrawingTool removes and
 * disposes the chart objects.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting.SeriesXY;

namespace ElvaRo.WPF.Trader.DrawingTools
{
    public class Arrow : DrawingTool
    {
        #region Dependency properties

        /// <summary>
        /// The callback moves and recolours the arrow. WPF runs it only when the value actually
        /// changes, so setting UpArrow on a new instance does nothing.
        /// </summary>
        public static readonly DependencyProperty ArrowTypeProperty = DependencyProperty.Register("ArrowType", typeof(ArrowType), typeof(Arrow), new PropertyMetadata(ArrowType.UpArrow, ArrowTypeChanged));
        [Description("Gets or sets the type of the Arrow. Automatically changes also the Arrow color.")]
        [DefaultValue(ArrowType.UpArrow)]
        public ArrowType ArrowType
        {
            get { return (ArrowType)GetValue(ArrowTypeProperty); }
            set { SetValue(ArrowTypeProperty, value); }
        }

        /// <summary>
        /// The default colour comes from the shared appearance settings until a colour is assigned,
        /// either by the caller or by the type-based branches in RedrawOperation and
        /// ArrowTypeChanged.
        /// </summary>
        public static readonly DependencyProperty ArrowColorProperty = DependencyProperty.Register("ArrowColor", typeof(Color), typeof(Arrow), new PropertyMetadata(Definitions.AppearanceSettings.LineSeriesColor, ArrowColorChanged));
        [Description("Gets or sets the color of the Arrow.")]
        public Color ArrowColor
        {
            get { return (Color)GetValue(ArrowColorProperty); }
            set { SetValue(ArrowColorProperty, value); }
        }

        
        /// <summary>
        /// ArrowSize drives three values: the handle symbol's width and height, the line width, and
        /// the distance of the annotation offset. The line width is ArrowSize / 5 in integer
        /// division, so 30 gives 6 and anything under 5 gives 0.
        /// </summary>
        public static readonly DependencyProperty ArrowSizeProperty = DependencyProperty.Register("ArrowSize", typeof(int), typeof(Arrow), new PropertyMetadata(30, ArrowSizeChanged));
        [Description("Gets or sets the width of the trend line.")]
        [DefaultValueAttribute(30)]
        public int ArrowSize
        {
            get { return (int)GetValue(ArrowSizeProperty); }
            set { SetValue(ArrowSizeProperty, value); }
        }

        #endregion

        /// <summary>
        /// Both fields are null until UpdateChartObjects runs and again after ResetDrawingTool. The
        /// property callbacks test annotation for null so they skip work during those periods.
        /// </summary>
        private AnnotationXY annotation;
        private FreeformPointLineSeries trackLine;

        /// <summary>
        /// changeColor gates the offset and colour block in RedrawOperation. customColor records
        /// that ArrowColor has changed, which stops RedrawOperation and SetArrowColor from
        /// replacing it.
        /// </summary>
        private bool changeColor = true;
        private bool customColor = false;

        public Arrow()
            : base()
        {         
        }

        #region Private methods

        private void UpdateChartObjects()
        {
            // The annotation starts hidden and non-interactive. It moves only when RedrawOperation
            // follows the control point, not by dragging the annotation itself.
            annotation = new AnnotationXY(_chart, _axisX, _axisY);
            annotation.Tag = this;
            annotation.AllowUserInteraction = false;
            annotation.TextStyle.Visible = false;
            annotation.Style = AnnotationStyle.RectangleArrow;
            annotation.ArrowLineStyle.Color = ArrowColor;
            annotation.ArrowLineStyle.Width = ArrowSize/5;
            annotation.ArrowStyleBegin = ArrowStyle.Arrow;
            annotation.TargetCoordinateSystem = AnnotationTargetCoordinates.AxisValues;
            annotation.LocationCoordinateSystem = CoordinateSystem.RelativeCoordinatesToTarget;
            // The initial offset matches UpArrow, the default type. Other types get their offset
            // from ArrowTypeChanged or RedrawOperation.
            annotation.LocationRelativeOffset.SetValues(0, ArrowSize);
            annotation.Visible = false;
            _chart.Annotations.Add(annotation);

            // The series must be created and assigned before pt1.Init, because Init adds its
            // marker to the list returned by GenerateMarkers, which reads trackLine.
            trackLine = new FreeformPointLineSeries(_chart, _axisX, _axisY);
            trackLine.Tag = this;
            trackLine.ShowInLegendBox = false;
            trackLine.IncludeInAutoFit = false;
            _chart.FreeformPointLineSeries.Add(trackLine);

            ControlPoint pt1 = new ControlPoint();
            pt1.Init(this, trackLine);
            ControlPoints.Add(pt1);

            // The handle has no border and a fully transparent fill sized to ArrowSize. This makes
            // it an invisible hit area over the arrow that can still be dragged.
            pt1.eventMarker.Symbol.BorderWidth = 0;
            pt1.eventMarker.Symbol.Width = ArrowSize;
            pt1.eventMarker.Symbol.Height = ArrowSize;

            pt1.eventMarker.Symbol.Color1 = Color.FromArgb(0,0,0,0); //invisible;
            pt1.eventMarker.Highlight = Highlight.Off;
        }

        internal override void ConfigureForTrader(TradingChart chart)
        {
            base.ConfigureForTrader(chart);

            // The axes must be set before UpdateChartObjects, because the annotation and series
            // constructors take them.
            _axisX = _trader.xAxisMain;
            _axisY = _trader.TraderYAxisFromDrawingTool(this);
            UpdateChartObjects();
        }

        internal override System.Collections.Generic.List<Charting.EventMarkers.SeriesEventMarker> GenerateMarkers()
        {
            // This throws if called while trackLine is null, that is, before ConfigureForTrader or
            // after ResetDrawingTool.
            return trackLine.SeriesEventMarkers;            
        }

        internal override void ResetDrawingTool()
        {
            // Each object is removed from the chart, disposed and nulled. The null checks make a
            // second reset a no-op for these two objects.
            if (trackLine != null)
            {
                trackLine.SeriesEventMarkers.Clear();
                _chart.FreeformPointLineSeries.Remove(trackLine);
                trackLine.Dispose();
                trackLine = null;
            }

            if (annotation != null)
            {
                _chart.Annotations.Remove(annotation);
                annotation.Dispose();
                annotation = null;
            }

            base.ResetDrawingTool();
        }

        internal override void SetDisplayPoints()
        {
            // This is called from the control point's drag handler, and the redraw runs through
            // PerformToolAction.
            PerformToolAction(new Action(RedrawOperation));
        }

        /// <summary>
        /// Without a custom colour, this picks a colour by type: green for UpArrow, red for
        /// DownArrow, and the same blue for LeftArrow and any other type. Assigning a different
        /// ArrowColor runs ArrowColorChanged, which sets customColor, so later calls only reapply
        /// the stored colour. The custom branch needs annotation to exist.
        /// </summary>
        internal void SetArrowColor()
        {
            if (customColor)
            {
                annotation.ArrowLineStyle.Color = ArrowColor;
            }
            else
            {
                if (ArrowType == ArrowType.UpArrow)
                {
                    ArrowColor = Color.FromArgb(255, 20, 255, 20);
                }
                else if (ArrowType == ArrowType.DownArrow)
                {
                    ArrowColor = Color.FromArgb(255, 255, 20, 20);
                }
                else if (ArrowType == ArrowType.LeftArrow)
                {
                    ArrowColor = Color.FromArgb(255, 50, 50, 255);
                }
                else
                {
                    ArrowColor = Color.FromArgb(255, 50, 50, 255);
                }
            }
        }

        #endregion

        #region Dependency property updates
        private static void ArrowTypeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            Arrow arrow = (Arrow)obj;

            // Before UpdateChartObjects there is nothing to restyle, and RedrawOperation applies
            // the type later.
            if (arrow.annotation == null)
                return;

            arrow.PerformToolAction(new Action(
                                    delegate()
                                    {
                                        // Each branch puts the offset on one axis with a sign
                                        // chosen per type. For example, ArrowSize 30 gives (0, 30)
                                        // for UpArrow, (0, -30) for DownArrow, (30, 0) for
                                        // LeftArrow and (-30, 0) otherwise. Assigning a different
                                        // ArrowColor here runs ArrowColorChanged, which sets
                                        // customColor.
                                        if ((ArrowType)args.NewValue == ArrowType.UpArrow)
                                        {
                                            arrow.annotation.LocationRelativeOffset.SetValues(0, arrow.ArrowSize);
                                            arrow.ArrowColor = Color.FromArgb(255, 20, 255, 20);
                                        }
                                        else if ((ArrowType)args.NewValue == ArrowType.DownArrow)
                                        {
                                            arrow.annotation.LocationRelativeOffset.SetValues(0, -arrow.ArrowSize);
                                            arrow.ArrowColor = Color.FromArgb(255, 255, 20, 20);
                                        }
                                        else if ((ArrowType)args.NewValue == ArrowType.LeftArrow)
                                        {
                                            arrow.annotation.LocationRelativeOffset.SetValues(arrow.ArrowSize, 0);
                                            arrow.ArrowColor = Color.FromArgb(255, 50, 50, 255);
                                        }
                                        else
                                        {
                                            arrow.annotation.LocationRelativeOffset.SetValues(-arrow.ArrowSize, 0);
                                            arrow.ArrowColor = Color.FromArgb(255, 50, 50, 255);
                                        }
                                    }));
        }

        private static void ArrowColorChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            Arrow arrow = (Arrow)obj;
            // This is set before the null check, so a colour assigned before the chart objects
            // exist still counts as custom.
            arrow.customColor = true;

            if (arrow.annotation == null)
                return;

            arrow.PerformToolAction(new Action(
                                        delegate()
                                        {
                                            // The new value comes from the event args rather than
                                            // being read back from the property.
                                            arrow.annotation.ArrowLineStyle.Color = (Color)args.NewValue;
                                        }));
        }

        private static void ArrowSizeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            Arrow arrow = (Arrow)obj;

            if (arrow.annotation == null)
                return;

            arrow.PerformToolAction(new Action(
                                        delegate()
                                        {
                                            // ControlPoints[0] is the handle created together with
                                            // the annotation in UpdateChartObjects.
                                            arrow.ControlPoints[0].eventMarker.Symbol.Width = (int)args.NewValue;
                                            arrow.ControlPoints[0].eventMarker.Symbol.Height = (int)args.NewValue;
                                            arrow.annotation.ArrowLineStyle.Width = (int)args.NewValue / 5;
                                            // This repeats ArrowTypeChanged's per-type layout with
                                            // the new size. For example, changing to 40 on
                                            // DownArrow gives an offset of (0, -40) and a line
                                            // width of 8.
                                            if (arrow.ArrowType == ArrowType.UpArrow)
                                            {
                                                arrow.annotation.LocationRelativeOffset.SetValues(0, (int)args.NewValue);
                                            }
                                            else if (arrow.ArrowType == ArrowType.DownArrow)
                                            {
                                                arrow.annotation.LocationRelativeOffset.SetValues(0, -(int)args.NewValue);
                                            }
                                            else if (arrow.ArrowType == ArrowType.LeftArrow)
                                            {
                                                arrow.annotation.LocationRelativeOffset.SetValues((int)args.NewValue, 0);
                                            }
                                            else
                                            {
                                                arrow.annotation.LocationRelativeOffset.SetValues(-(int)args.NewValue, 0);
                                            }
                                        }));
        }

        #endregion

        #region Private methods

        private void RedrawOperation()
        {
            // Arrow uses only one control point, at index 0.
            ControlPoint point = ControlPoints[0];

            // During the first mouse phase, the handle is hidden and the annotation is left as it
            // is. Only calculations are updated, and the method returns before any positioning.
            if (_drawinPhase == UserInputState.FIRST_LEFT_MOUSE)
            {
                point.Visible = false;
                this.Update(DrawingToolsUpdateFlags.Calculations);
                return;
            }

            // While changeColor is true, every redraw reapplies the type's offset and, unless
            // customColor is set, the type's colour. The colour assignment itself then sets
            // customColor through ArrowColorChanged when the value differs.
            if (changeColor)
            {
                if (ArrowType == ArrowType.UpArrow)
                {
                    annotation.LocationRelativeOffset.SetValues(0, ArrowSize);
                    if (!customColor)
                    {
                        ArrowColor = Color.FromArgb(255, 20, 255, 20);
                    }
                }
                else if (ArrowType == ArrowType.DownArrow)
                {
                    annotation.LocationRelativeOffset.SetValues(0, -ArrowSize);
                    if (!customColor)
                    {
                        ArrowColor = Color.FromArgb(255, 255, 20, 20);
                    }
                }
                else if (ArrowType == ArrowType.LeftArrow)
                {
                    annotation.LocationRelativeOffset.SetValues(ArrowSize, 0);
                    if (!customColor)
                    {
                        ArrowColor = Color.FromArgb(255, 50, 50, 255);
                    }
                }
                else
                {
                    annotation.LocationRelativeOffset.SetValues(-ArrowSize, 0);
                    if (!customColor)
                    {
                        ArrowColor = Color.FromArgb(255, 50, 50, 255);
                    }
                }
            }

            // The annotation's target is the handle's axis values, so the arrow follows the
            // dragged point. The annotation becomes visible only here.
            annotation.TargetAxisValues.SetValues(point.X, point.Y);
            point.Visible = true;
            annotation.Visible = true;

            this.Update(DrawingToolsUpdateFlags.Calculations);
        }

        #endregion
    }
}
