/*
 * Keeps a chart annotation and a horizontal constant line in step so that both mark one y value at
 * axisX.Maximum. The constructor creates both objects and adds them to the view at once. Callers
 * then move them with SetValueLabelPositionAndText, recolour them with SetValueLabelColor, and
 * choose what shows with SetValueLabelType, SetVisibility and setVisibility. Visible, ClipLine and
 * valueLabelType are the stored state that the visibility methods combine. Dispose removes both
 * objects from the view and the owner's _indicatorPanes; after that the other methods cannot be
 * used, because they dereference the nulled objects without checks.
 */
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace ElvaRo.WinForms.Trader
{
    /// <summary>
    /// Represents a label on y-axis to indicate last value. Value label includes an Annotation and
    /// a horizontal line constant on YAxis.
    /// </summary>
    internal class ValueLabel
    {
        /// <summary>
        /// Trading chart owning the value label.
        /// </summary>
        internal TradingChart tc;
        /// <summary>
        /// View containing the axes.
        /// </summary>
        internal ViewXY view;
        /// <summary>
        /// X-axis for the value label.
        /// </summary>
        internal AxisX axisX;
        /// <summary>
        /// Y-axis for the value label.
        /// </summary>
        internal AxisY axisY;
        /// <summary>
        /// Value label Annotation.
        /// </summary>
        internal AnnotationXY valueLabel;
        /// <summary>
        /// Value label line ConstantLine.
        /// </summary>
        internal ConstantLine valueLine;

        /// <summary>
        /// Records whether the label, the line, both or neither should show. Set to LabelAndLine
        /// when the objects are created.
        /// </summary>
        internal ValueLabelType valueLabelType;

        /// <summary>
        /// Flag for visibility of the line.
        /// </summary>
        internal bool Visible;
        /// <summary>
        /// Flag for clipping the line to ses inside yAxis grap segment.
        /// </summary>
        internal bool ClipLine;

        /// <summary>
        /// Constructor for ValueLabel.
        /// </summary>
        /// <param name="tc"></param>
        /// <param name="axisX"></param>
        /// <param name="axisY"></param>
        internal ValueLabel(TradingChart tc, AxisX axisX, AxisY axisY)
        {
            this.tc = tc;
            // The view is read from the chart here, so the chart must already have its _viewXY.
            this.view = tc._viewXY;
            this.axisX = axisX;
            this.axisY = axisY;
            Visible = true;
            ClipLine = true;

            createAxisAnnotationAndLineConstant();
        }

        private void createAxisAnnotationAndLineConstant()
        {
            valueLabel = new AnnotationXY(view, axisX, axisY);
            valueLabel.AllowUserInteraction = false;
            valueLabel.ClipInsideGraph = false;
            valueLabel.RenderBehindAxes = false;
            valueLabel.Highlight = Highlight.Off;
            valueLabel.BorderLineStyle.Width = 1;
            valueLabel.Fill.GradientFill = GradientFill.Solid;
            valueLabel.AutoSizePadding = 5;
            valueLabel.Anchor.SetValues(0, 0.5);
            valueLabel.Style = AnnotationStyle.Arrow;
            // The label sits 10 units along x from its target, and the target is given in axis
            // values that SetValueLabelPositionAndText fills in.
            valueLabel.LocationCoordinateSystem = CoordinateSystem.RelativeCoordinatesToTarget;
            valueLabel.LocationRelativeOffset.SetValues(10, 0);
            valueLabel.TargetCoordinateSystem = AnnotationTargetCoordinates.AxisValues;
            view.Annotations.Add(valueLabel);

            valueLine = new ConstantLine(view, axisX, axisY);
            // The Tag lets code that holds only the line find its ValueLabel.
            valueLine.Tag = this;
            valueLine.AllowUserInteraction = false;
            valueLine.Highlight = Highlight.Off;
            valueLine.LineStyle.Width = 1;
            valueLine.LineStyle.Pattern = LinePattern.Solid;
            // Starts white until SetValueLabelColor sets the real colour.
            valueLine.LineStyle.Color = Color.FromArgb(255, 255, 255, 255);
            // Follows ClipLine, which starts true. SetVisibilityOfYOutofBoundsValue changes both
            // together.
            valueLine.LimitYToStackSegment = true;
            valueLine.ShowInLegendBox = false;
            valueLine.IncludeInAutoFit = false;
            view.ConstantLines.Add(valueLine);

            valueLabelType = ValueLabelType.LabelAndLine;

        }

        /// <summary>
        /// Removes the annotation and constant line from the view.
        /// </summary>
        internal void Dispose()
        {
            // Unregisters from the owning chart's _indicatorPanes before removing the chart
            // objects.
            tc._indicatorPanes.Remove(this);
            // The null checks make a second Dispose call skip removal from the view.
            if (valueLabel != null)
            {
                view.Annotations.Remove(valueLabel);
                valueLabel.Dispose();
                valueLabel = null;
            }
            if (valueLine != null)
            {
                view.ConstantLines.Remove(valueLine);
                valueLine.Dispose();
                valueLine = null;
            }
        }

        internal void SetAxis(int yAxisIndex)
        {
            // yAxisIndex must be a valid index into view.YAxes. The stored axisY, which
            // setVisibility reads, and both chart objects all switch to that axis.
            this.axisY = view.YAxes[yAxisIndex];
            valueLabel.AssignYAxisIndex = yAxisIndex;
            valueLine.AssignYAxisIndex = yAxisIndex;
        }

        internal void SetValueLabelType(ValueLabelType labelType)
        {
            valueLabelType = labelType;
            // When hidden, only the stored type changes; SetVisibility applies it later.
            if (Visible)
            {
                if (labelType == ValueLabelType.LabelAndLine)
                {
                    valueLabel.Visible = true;
                    valueLine.Visible = true;
                }
                else if (labelType == ValueLabelType.Label)
                {
                    valueLabel.Visible = true;
                    valueLine.Visible = false;
                }
                else if (labelType == ValueLabelType.Line)
                {
                    valueLabel.Visible = false;
                    valueLine.Visible = true;
                }
                else
                {
                    valueLabel.Visible = false;
                    valueLine.Visible = false;
                }
            }
        }

        internal void SetValueLabelPositionAndText(double value = double.MinValue)
        {
            // double.MinValue is the default and means "no new value". Only the label's x target
            // then follows the current axisX.Maximum, for example after the x range scrolls.
            if(value != double.MinValue)
            {
                this.valueLine.Value = value;
                this.valueLabel.TargetAxisValues.SetValues(this.axisX.Maximum, value);
                string label = "";
                if (value == 0)
                {
                    label = "0.00";
                }
                else if (Math.Abs(value) < 0.0001)
                {
                    label = value.ToString("#.#E+00");
                }
                else if (Math.Abs(value) < 0.01)
                {
                    label = value.ToString("##.####");
                }
                else
                {
                    // Values of 0.01 and above in size are formatted by ChartRoutines.ToKMB.
                    label = Routines.ChartRoutines.ToKMB(value);
                }
                this.valueLabel.Text = label;
            }
            else
            {
                this.valueLabel.TargetAxisValues.X = this.axisX.Maximum;
            }
        }

        internal void SetValueLabelColor(Color color)
        {
            this.valueLabel.Fill.Color = color;
            this.valueLabel.ArrowLineStyle.Color = color;
            // The border always uses UIButtonColor, whatever colour is passed in.
            this.valueLabel.BorderLineStyle.Color = Definitions.AppearanceSettings.UIButtonColor;
            this.valueLine.LineStyle.Color = color;

            // Text colour for light fills: ForegroundColor blended toward black by
            // ChartTools.CalcGradient with 90.
            Color darkColor = ChartTools.CalcGradient(Definitions.AppearanceSettings.ForegroundColor, Color.FromArgb(255, 0, 0, 0), 90);

            // Weighted brightness using the Rec. 709 luminance weights, ranging from 0 to 255.
            double sqrt = 0.2126 * color.R + 0.7152 * color.G + 0.0722 * color.B;
            // Light fills get dark text. For example, (0,128,0) scores 91.5 and takes darkColor.
            // (150,0,0) scores 31.9 with no channel over 200, so it takes light text.
            if (color.R > 200 || color.G > 200 || sqrt > 60)
            {
                this.valueLabel.TextStyle.Color = darkColor;
            }
            else
            {
                // Light text comes from BackgroundColor under the BrushedMetal, Paper and White
                // appearances, and from AxisLabelsColor otherwise.
                if (this.tc._appearance == Appearance.BrushedMetal || this.tc._appearance == Appearance.Paper || this.tc._appearance == Appearance.White)
                {
                    this.valueLabel.TextStyle.Color = Definitions.AppearanceSettings.BackgroundColor;
                }
                else
                {
                    this.valueLabel.TextStyle.Color = Definitions.AppearanceSettings.AxisLabelsColor;
                }   
            }
        }

        internal void SetVisibilityOfYOutofBoundsValue(bool value)
        {
            this.ClipLine = value;
            // ClipLine and the line's LimitYToStackSegment are kept equal.
            this.valueLine.LimitYToStackSegment = value;
            setVisibility();
        }

        /// <summary>
        /// Recomputes only the label's visibility and leaves the line's visibility untouched.
        /// </summary>
        internal void setVisibility()
        {
            // Example with an axis from 0 to 100 and a value of 120. With ClipLine true the label
            // hides. With ClipLine false, Visible true and type Label, it stays shown.
            if(this.valueLine.Value < this.axisY.Minimum || this.valueLine.Value > this.axisY.Maximum)
            {
                if(!this.ClipLine && this.Visible && (this.valueLabelType == ValueLabelType.LabelAndLine || this.valueLabelType == ValueLabelType.Label))
                {
                    this.valueLabel.Visible = true;
                }
                else
                {
                    this.valueLabel.Visible = false;
                }
            }
            else
            {
                // Inside the axis range, the label shows whenever Visible is true and its type
                // includes a label.
                this.valueLabel.Visible = this.Visible && (this.valueLabelType == ValueLabelType.LabelAndLine || this.valueLabelType == ValueLabelType.Label);
            }
        }

        /// <summary>
        /// Does not check the axis range, so call setVisibility afterwards to hide an out-of-range
        /// label.
        /// </summary>
        internal void SetVisibility(bool value)
        {
            Visible = value;
            valueLabel.Visible = value;
            valueLine.Visible = value;
            if(value)
            {
                // Reapplying the stored type hides the part that type excludes, for example the
                // label for type Line.
                SetValueLabelType(valueLabelType);
            }
            else
            {
                valueLabel.Visible = false;
                valueLine.Visible = false;
            }
        }
    }
}
