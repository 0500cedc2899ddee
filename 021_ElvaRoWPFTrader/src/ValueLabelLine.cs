/*
 * Marks a value on a chart's Y axis using a horizontal constant line plus an arrow label, both
 * added to the parent TradingChart's ViewXY1. SetValue moves the line and the label and formats
 * the label text. The other methods derive what is shown from three fields: Enabled,
 * myValueLabelType and ValueInsideAxesRange. Close removes the object from the parent's
 * volumeGridLines list, then detaches and disposes both chart objects and sets them to null. After
 * Close, any other method will dereference null.
 */
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Views.ViewXY;
using ElvaRo.WPF.Trader.Routines;
using System;
using System.Windows.Media;

namespace ElvaRo.WPF.Trader
{
    #region --- Internal ---
    internal class ValueLabelLine
    {
        #region --- Internal ---
        internal TradingChart parentForm;
        internal ViewXY Fuselage;
        internal AxisX wing;
        internal AxisY engine;
        internal AnnotationXY TextObject;
        internal ConstantLine LineObject;
        internal ValueLabelType myValueLabelType;
        internal bool Enabled;
        internal bool ValueInsideAxesRange;
        #endregion

        #region - constructor -
        /// <summary>
        /// Both Enabled and ValueInsideAxesRange start true, and the setup step sets the type to
        /// LabelAndLine, so a new instance shows both its label and its line.
        /// </summary>
        internal ValueLabelLine(TradingChart parentForm, AxisX wing, AxisY engine)
        {
            this.parentForm = parentForm;
            Fuselage = this.parentForm.ViewXY1;

            this.wing = wing;
            this.engine = engine;
            Enabled = true;
            ValueInsideAxesRange = true;

            setupValueLabelLine();
        }

        private void setupValueLabelLine()
        {
            // The target is given in axis values, and the location is a relative offset of (10, 0)
            // from it. With anchor (0, 0.5), this places the label's left middle beside the marked
            // point.
            TextObject = new AnnotationXY(Fuselage, wing, engine);
            TextObject.AllowUserInteraction = false;
            TextObject.ClipInsideGraph = false;
            TextObject.RenderBehindAxes = false;
            TextObject.Highlight = ElvaRo.WPF.Charting.Highlight.None;
            TextObject.BorderLineStyle.Width = 1;
            TextObject.Fill.GradientFill = GradientFill.None;

            TextObject.AutoSizePadding = 5;
            TextObject.Anchor.SetValues(0, 0.5);
            TextObject.Style = AnnotationStyle.SingleArrow;
            TextObject.LocationCoordinateSystem = CoordinateSystem.Relative;
            TextObject.LocationRelativeOffset.SetValues(10, 0);
            TextObject.TargetCoordinateSystem = AnnotationTargetCoordinates.AxisValues;
            Fuselage.Annotations.Add(TextObject);

            LineObject = new ConstantLine(Fuselage, wing, engine);
            // Tag lets code that only holds the ConstantLine find the ValueLabelLine that owns it.
            LineObject.Tag = this;
            LineObject.AllowUserInteraction = false;
            LineObject.Highlight = ElvaRo.WPF.Charting.Highlight.None;
            LineObject.LineStyle.Width = 1;
            LineObject.LineStyle.Pattern = LinePattern.Solid;
            LineObject.LineStyle.Color = Color.FromArgb(255, 255, 255, 255);
            LineObject.LimitYToStackSegment = true;
            LineObject.ShowInLegendBox = false;
            // With IncludeInAutoFit off, the marker's value does not stretch the axis when it
            // auto-fits.
            LineObject.IncludeInAutoFit = false;
            Fuselage.ConstantLines.Add(LineObject);

            myValueLabelType = ValueLabelType.LabelAndLine;
        }

        #endregion

        #region -- Methods --
        internal void Close()
        {
            // The null checks make a repeated Close skip the detach and dispose steps.
            parentForm.volumeGridLines.Remove(this);
            if (TextObject != null)
            {
                Fuselage.Annotations.Remove(TextObject);
                TextObject.Dispose();
                TextObject = null;
            }
            if (LineObject != null)
            {
                Fuselage.ConstantLines.Remove(LineObject);
                LineObject.Dispose();
                LineObject = null;
            }
        }

        internal void SetSelectedYAxis(int yAxisIndex)
        {
            // Replacing engine makes UpdateValueLabelVisibility compare against the new axis
            // range. The index must be valid in Fuselage.YAxes.
            engine = Fuselage.YAxes[yAxisIndex];
            TextObject.AssignYAxisIndex = yAxisIndex;
            LineObject.AssignYAxisIndex = yAxisIndex;
        }

        internal void ConfigValueLabelType(ValueLabelType type)
        {
            // The type is stored even while disabled, so a later SetEnabled(true) reapplies it.
            // Any type other than these three hides both objects.
            myValueLabelType = type;
            if (Enabled)
            {
                if (type == ValueLabelType.LabelAndLine)
                {
                    TextObject.Visible = true;
                    LineObject.Visible = true;
                }
                else if (type == ValueLabelType.Label)
                {
                    TextObject.Visible = true;
                    LineObject.Visible = false;
                }
                else if (type == ValueLabelType.Line)
                {
                    TextObject.Visible = false;
                    LineObject.Visible = true;
                }
                else
                {
                    TextObject.Visible = false;
                    LineObject.Visible = false;
                }
            }
        }
        
        /// <summary>
        /// double.MinValue means no new value. In that case only the label's X target is re-pinned
        /// to wing.Maximum, which keeps the label at the axis end after the X range changes.
        /// </summary>
        internal void SetValue(double value = double.MinValue)
        {
            if (value != double.MinValue)
            {
                LineObject.Value = value;

                TextObject.TargetAxisValues.SetValues(wing.Maximum, value);

                var text = "";
                // Example formats: 0 gives "0.00", 0.00005 gives "0.000050", and -0.005 gives
                // "-0.0050". Larger magnitudes go to ToKMB.
                if (value == 0) text = "0.00";
                else if (Math.Abs(value) < 0.0001) text = value.ToString("0.000000");
                else if (Math.Abs(value) < 0.01) text = value.ToString("0.0000");
                else text = value.ToKMB();

                TextObject.Text = text;
            }
            else
            {
                TextObject.TargetAxisValues.X = wing.Maximum;
            }
        }

        //ValueLabelFillColor
        internal void SetValueLabelStyle(Color labelFillColor)
        {
            TextObject.Fill.Color = labelFillColor;
            TextObject.ArrowLineStyle.Color = labelFillColor;
            // The border takes the UI button color rather than the fill color, so the label keeps
            // an outline on any fill.
            TextObject.BorderLineStyle.Color = Definitions.AppearanceSettings.UIButtonColor;
            LineObject.LineStyle.Color = labelFillColor;

            var foreground = ChartTools.CalcGradient(Definitions.AppearanceSettings.ForegroundColor, Color.FromArgb(255, 0, 0, 0), 90.0);
            // Luminance uses the Rec. 709 weights. Pure red (255,0,0) passes the R test and gets
            // the foreground text color. (0,100,0) gives 71.5 > 60, so it also takes the
            // foreground color. (0,0,200) gives about 14.4 and falls through to the theme-based
            // color.
            var intensity = 0.2126 * labelFillColor.R + 0.7152 * labelFillColor.G + 0.0722 * labelFillColor.B;

            if (labelFillColor.R > 200 || labelFillColor.G > 200 || intensity > 60)
            {
                TextObject.TextStyle.Color = foreground;
            }
            else
            {
                // On these light themes a dark fill takes the background color as its text color;
                // on other themes it takes the axis label color.
                if (parentForm.color == Appearance.BrushedMetal || parentForm.color == Appearance.Paper || parentForm.color == Appearance.White)
                {
                    TextObject.TextStyle.Color = Definitions.AppearanceSettings.BackgroundColor;
                }
                else
                {
                    TextObject.TextStyle.Color = Definitions.AppearanceSettings.AxisLabelsColor;
                }
            }
        }

        /// <summary>
        /// Passing true makes the label hide while the value is outside the current Y axis range.
        /// Passing false keeps the label showing. The line's LimitYToStackSegment follows the same
        /// flag.
        /// </summary>
        internal void SetHidden(bool value)
        {
            ValueInsideAxesRange = value;
            LineObject.LimitYToStackSegment = value;
            UpdateValueLabelVisibility();
        }

        /// <summary>
        /// Only the label's visibility is decided here; the line is left as it is. Example: with an
        /// axis range of 0 to 100 and a value of 150, the label is hidden when ValueInsideAxesRange
        /// is true. When it is false, the label shows, provided the control is enabled and the type
        /// includes a label.
        /// </summary>
        internal void UpdateValueLabelVisibility()
        {
            if (LineObject.Value < engine.Minimum || LineObject.Value > engine.Maximum)
            {
                if (!ValueInsideAxesRange && Enabled && (myValueLabelType == ValueLabelType.LabelAndLine || myValueLabelType == ValueLabelType.Label))
                {
                    TextObject.Visible = true;
                }
                else
                {
                    TextObject.Visible = false;
                }
            }
            else
            {
                if (Enabled && (myValueLabelType == ValueLabelType.LabelAndLine || myValueLabelType == ValueLabelType.Label))
                {
                    TextObject.Visible = true;
                }
                else
                {
                    TextObject.Visible = false;
                }
            }
        }

        /// <summary>
        /// Enabling first shows both objects, and ConfigValueLabelType then hides whichever one the
        /// stored type excludes. Disabling hides both, whatever the type.
        /// </summary>
        internal void SetEnabled(bool value)
        {
            Enabled = value;
            TextObject.Visible = value;
            LineObject.Visible = value;
            if (value)
            {
                ConfigValueLabelType(myValueLabelType);
            }
            else
            {
                TextObject.Visible = false;
                LineObject.Visible = false;
            }
        }
        #endregion
    }//end class
    #endregion
}//end namespace ElvaRo.WPF.Trader
