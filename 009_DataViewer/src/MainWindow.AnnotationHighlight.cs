/*
 * Restyles the chart's annotations, line-series cursors and slope-finder canvas items to match
 * ldData.colorTheme (0 to 3), and handles mouse input on annotations and on their option popups.
 * Each element is routed by its integer Tag. Tags below 1000 open a cursor-options popup, 1000 to
 * 1999 open a text dialog, 2001 to 12999 are slope-finder items drawn on the canvas, and 13001 to
 * 112999 are cursors. UpdateAnnotationAndCursorColors resets everything to the theme's base look,
 * while HighlightAnnotation and UnhighlightLines change single items. The mouse handlers remove
 * the close symbol when a button is pressed and add it back when the button is released.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Media.Media3D;

using System.Timers;

using dmslib;
using ElvaRo;
using ElvaRo.WPF.Charting.Views.ViewXY;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Annotations;

using System.Xml.Serialization;

namespace DataViewer
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region [Update annotation and cursors colors]
        /// <summary>
        /// Brings every annotation and cursor of _chart back to the base look of
        /// _ldData.colorTheme. For a theme outside 0 to 3, the annotation highlight is still
        /// cleared and cursor widths are still set, but no colours change.
        /// </summary>
        private void UpdateAnnotationAndCursorColors(LightningChart _chart, LDData _ldData)
        {
            RemoveCloseSymbol();
            ChartViewSettingsType chartViewSettings = _ldData.chartViewSettings;
            // Every change up to the EndUpdate at the end of the method is bracketed by this call,
            // so the chart applies the whole restyle together.
            _chart.BeginUpdate();
            foreach (AnnotationXY item in _chart.ViewXY.Annotations)
            {
                #region [clasic]

                // Highlight is turned off for every annotation whatever the theme. The fill and
                // text assignments below then undo the gradient and colours that
                // HighlightAnnotation sets.
                item.Highlight = Highlight.Off;
                // Where a property is assigned twice, the later value is the one that stays. Theme
                // 0 therefore ends with no border, a light blue fill and gradient, and black text.
                if (_ldData.colorTheme == 0)
                {
                    item.BorderVisible = false;
                    item.Fill.Color = Colors.Red;
                    item.Fill.Color = Colors.LightBlue;
                    item.Fill.GradientColor = Colors.Red;
                    item.Fill.GradientColor = Colors.LightBlue;
                    item.TextStyle.Color = Colors.Red;
                    item.TextStyle.Color = Colors.Black;
                }
                else if (_ldData.colorTheme == 1)
                {
                    item.BorderVisible = false;
                    item.Fill.Color = Colors.Red;
                    item.Fill.Color = Colors.LightGray;
                    item.Fill.GradientColor = Colors.Red;
                    item.Fill.GradientColor = Colors.LightGray;
                    item.TextStyle.Color = Colors.Red;
                    item.TextStyle.Color = Colors.Black;
                }
                else if (_ldData.colorTheme == 2)
                {
                    item.BorderVisible = false;
                    item.Fill.Color = Colors.Red;
                    // Theme 2 uses the RGB blue (123, 164, 198) for both the fill and the
                    // gradient, so the annotation shows as one solid colour.
                    item.Fill.Color = Color.FromRgb(123, 164, 198);
                    item.Fill.GradientColor = Colors.Red;
                    item.Fill.GradientColor = Color.FromRgb(123, 164, 198);
                    item.TextStyle.Color = Colors.Red;
                    item.TextStyle.Color = Colors.Black;

                }
                else if(_ldData.colorTheme == 3)
                {
                    // Theme 3 is the only theme that shows a border: gray, around a white fill.
                    item.BorderVisible = true;
                    item.BorderLineStyle.Color = Colors.Gray;
                    item.Fill.Color = Colors.Red;
                    item.Fill.Color = Colors.White;
                    item.Fill.GradientColor = Colors.Red;
                    item.Fill.GradientColor = Colors.White;
                    item.TextStyle.Color = Colors.Red;
                    item.TextStyle.Color = Colors.Black;
                }
            }

            // This block runs after the theme loop, so an annotation in eventListWithAnnotations
            // gets its fill overwritten by its event colours. State and type combinations not
            // listed below keep the theme fill. A null list skips the block.
            if (eventListWithAnnotations != null)
            {
                for (int i = 0; i < eventListWithAnnotations.Count; i++)
                {
                    // Fill.Color encodes the event type (orange for Beginning, red for End), and
                    // GradientColor encodes the state (green when Started, the same colour when
                    // Paused). For example, End plus Started gives a fill that runs from red to
                    // green.
                    if (eventListWithAnnotations[i].eventData.TypeOfEvent == EventLogger.EventType.Types.Beginning && eventListWithAnnotations[i].eventData.EventState == EventLogger.EventType.States.Paused)
                    {
                        eventListWithAnnotations[i].annotation.Fill.Color = Colors.Orange;
                        eventListWithAnnotations[i].annotation.Fill.GradientColor = Colors.Orange;
                    }
                    else if (eventListWithAnnotations[i].eventData.TypeOfEvent == EventLogger.EventType.Types.Beginning && eventListWithAnnotations[i].eventData.EventState == EventLogger.EventType.States.Started)
                    {
                        eventListWithAnnotations[i].annotation.Fill.Color = Colors.Orange;
                        eventListWithAnnotations[i].annotation.Fill.GradientColor = Colors.Green;
                    }
                    else if (eventListWithAnnotations[i].eventData.TypeOfEvent == EventLogger.EventType.Types.End && eventListWithAnnotations[i].eventData.EventState == EventLogger.EventType.States.Paused)
                    {
                        eventListWithAnnotations[i].annotation.Fill.Color = Colors.Red;
                        eventListWithAnnotations[i].annotation.Fill.GradientColor = Colors.Red;
                    }
                    else if (eventListWithAnnotations[i].eventData.TypeOfEvent == EventLogger.EventType.Types.End && eventListWithAnnotations[i].eventData.EventState == EventLogger.EventType.States.Started)
                    {
                        eventListWithAnnotations[i].annotation.Fill.Color = Colors.Red;
                        eventListWithAnnotations[i].annotation.Fill.GradientColor = Colors.Green;
                    }
                }
            }
            #endregion
            // Every cursor's Tag must hold a boxed int, or the cast throws an
            // InvalidCastException. Cursors get Highlight.Simple, whereas annotations are set to
            // Off.
            foreach (LineSeriesCursor item in _chart.ViewXY.LineSeriesCursors)
            {
                #region [clasic]

                item.Highlight = Highlight.Simple;
                // Widths by tag: 2001 to 12999 gives 4, 13001 to 112999 gives 1, and anything else
                // gives 2. That includes exactly 2000, 13000 and 113000; for example, a cursor
                // tagged 13000 gets width 2.
                if (((int)item.Tag) > 2000 && ((int)item.Tag) < 13000)
                    item.LineStyle.Width = 4;
                else if (((int)item.Tag) > 13000 && ((int)item.Tag) < 113000)
                    item.LineStyle.Width = 1;
                else
                    item.LineStyle.Width = 2;

                if (_ldData.colorTheme == 0)
                {
                    // In every theme, slope-finder cursors are hidden by giving them a transparent
                    // colour; they stay in the collection.
                    if (((int)item.Tag) > 2000 && ((int)item.Tag) < 13000)
                        ShowOrHideSlopeFinderCursors(item, false);
                    else if (((int)item.Tag) > 13000 && ((int)item.Tag) < 113000)
                    {
                        item.LineStyle.Color = Colors.DarkGray;
                        // In theme 0, cursors in the 13001 to 112999 range end up dark slate (71,
                        // 73, 87), and all other non-slope-finder cursors end up light blue.
                        item.LineStyle.Color = Color.FromRgb(71, 73, 87);
                    }
                    else
                    {
                        item.LineStyle.Color = Colors.Red;
                        item.LineStyle.Color = Colors.LightBlue;
                    }

                    // In theme 0, all three TrackPoint colours are light blue; in themes 1 to 3
                    // they are slate.
                    item.TrackPoint.Color1 = Colors.LightBlue;
                    item.TrackPoint.Color2 = Colors.LightBlue;
                    item.TrackPoint.Color3 = Colors.LightBlue;

                    // The call sits inside the cursor loop, so the slope-finder canvas items are
                    // recoloured once per cursor. With no cursors it never runs, and those items
                    // keep their previous brush.
                    UpdateSlopeFinderLines(Brushes.White);
                }
                else if (_ldData.colorTheme == 1)
                {
                    if (((int)item.Tag) > 2000 && ((int)item.Tag) < 13000)
                        ShowOrHideSlopeFinderCursors(item, false);
                    else if (((int)item.Tag) < 13000 || ((int)item.Tag) >= 113000)
                    {
                        item.LineStyle.Color = Colors.DarkGray;
                        item.LineStyle.Color = Color.FromRgb(71, 73, 87);
                    }
                    else
                    {
                        item.LineStyle.Color = Colors.Red;
                        item.LineStyle.Color = Color.FromRgb(71, 73, 87);
                    }

                    item.TrackPoint.Color1 = Color.FromRgb(71, 73, 87);
                    item.TrackPoint.Color2 = Color.FromRgb(71, 73, 87);
                    item.TrackPoint.Color3 = Color.FromRgb(71, 73, 87);

                    UpdateSlopeFinderLines(new SolidColorBrush(Color.FromRgb(71, 73, 87)));

                }
                else if (_ldData.colorTheme == 2)
                {
                    if (((int)item.Tag) > 2000 && ((int)item.Tag) < 13000)
                        ShowOrHideSlopeFinderCursors(item, false);
                    else if (((int)item.Tag) < 13000 || ((int)item.Tag) >= 113000)
                    {
                        item.LineStyle.Color = Colors.DarkGray;
                        item.LineStyle.Color = Color.FromRgb(71, 73, 87);
                    }
                    else
                    {
                        item.LineStyle.Color = Colors.Red;
                        item.LineStyle.Color = Color.FromRgb(71, 73, 87);
                    }

                    item.TrackPoint.Color1 = Color.FromRgb(71, 73, 87);
                    item.TrackPoint.Color2 = Color.FromRgb(71, 73, 87);
                    item.TrackPoint.Color3 = Color.FromRgb(71, 73, 87);

                    UpdateSlopeFinderLines(new SolidColorBrush(Color.FromRgb(71, 73, 87)));
                    
                }
                else if(_ldData.colorTheme == 3)
                {
                    if (((int)item.Tag) > 2000 && ((int)item.Tag) < 13000)
                        ShowOrHideSlopeFinderCursors(item, false);
                    else if (((int)item.Tag) < 13000 || ((int)item.Tag) >= 113000)
                    {
                        item.LineStyle.Color = Colors.DarkGray;
                        item.LineStyle.Color = Color.FromRgb(71, 73, 87);
                    }
                    else
                    {
                        // Only in theme 3 do the two branches differ. Tags 13000 to 112999 end
                        // gray, and the other non-slope-finder cursors end slate.
                        item.LineStyle.Color = Colors.Red;
                        item.LineStyle.Color = Colors.Gray;
                    }

                    item.TrackPoint.Color1 = Color.FromRgb(71, 73, 87);
                    item.TrackPoint.Color2 = Color.FromRgb(71, 73, 87);
                    item.TrackPoint.Color3 = Color.FromRgb(71, 73, 87);

                    UpdateSlopeFinderLines(new SolidColorBrush(Color.FromRgb(71, 73, 87)));
                }
                #endregion
            }
            _chart.EndUpdate();
        }

        /// <summary>
        /// Visibility is expressed only through colour: false makes the line transparent. True
        /// picks the theme colour from the ldData field rather than from a parameter: gray for
        /// theme 0, slate for themes 1 to 3, and no change for any other theme.
        /// </summary>
        private void ShowOrHideSlopeFinderCursors(LineSeriesCursor cursor, bool visible)
        {
            if (visible)
            {
                if (ldData.colorTheme == 0)
                {
                    cursor.LineStyle.Color = Colors.Red;
                    cursor.LineStyle.Color = Colors.Gray;
                }
                else if (ldData.colorTheme == 1)
                {
                    cursor.LineStyle.Color = Colors.Red;
                    cursor.LineStyle.Color = Color.FromRgb(71, 73, 87);
                }
                else if (ldData.colorTheme == 2)
                {
                    cursor.LineStyle.Color = Colors.Red;
                    cursor.LineStyle.Color = Color.FromRgb(71, 73, 87);
                }
                else if (ldData.colorTheme == 3)
                {
                    cursor.LineStyle.Color = Colors.Red;
                    cursor.LineStyle.Color = Color.FromRgb(71, 73, 87);
                }
            }
            else
            {
                cursor.LineStyle.Color = Colors.Red;
                cursor.LineStyle.Color = Colors.Transparent;
            }
        }

        /// <summary>
        /// For each annotation tagged 2001 to 12999, walks every child of the canvas and applies
        /// the brush. It reads the chart field, not the chart passed to
        /// UpdateAnnotationAndCursorColors.
        /// </summary>
        private void UpdateSlopeFinderLines(Brush color)
        {
            foreach (AnnotationXY item in chart.ViewXY.Annotations)
            {
                if (((int)item.Tag) > 2000 && ((int)item.Tag) < 13000)
                {
                    int annTag = (int)item.Tag;
                    foreach (Object item1 in canvas.Children)
                    {
                        // The three locals are created again for each child, so each child is
                        // handled on its own iteration. Every Line child is stroked whatever its
                        // Tag, and a CrossPointSymbol is coloured through symbol1 only when its
                        // Tag equals annTag. With two annotations in range, each Line is therefore
                        // stroked twice.
                        Line line = null;
                        CrossPointSymbol symbol1 = null;
                        CrossPointSymbol symbol2 = null;
                        if (item1 is Line)
                        {
                            Line childItim = item1 as Line;
                            line = childItim;
                        }
                        if (item1 is CrossPointSymbol)
                        {
                            CrossPointSymbol childItim = item1 as CrossPointSymbol;
                            // Every CrossPointSymbol child must carry an int Tag for this
                            // comparison.
                            if ((int)childItim.Tag == annTag)
                            {
                                if (symbol1 == null)
                                    symbol1 = childItim;
                                else
                                    symbol2 = childItim;
                            }
                        }
                        if (line != null)
                            line.Stroke = color;

                        if (symbol1 != null)
                            symbol1.SetColor(color);

                        if (symbol2 != null)
                            symbol2.SetColor(color);
                    }
                }
            }
        }

        #endregion

        #region [Highlight Annotation]
        /// <summary>
        /// Applies highlight colours to the annotation whose Tag equals tag. A tag in 13001 to
        /// 112999 also highlights the annotation tagged 13000; for example, tag 20000 lights both
        /// annotation 20000 and annotation 13000.
        /// </summary>
        private void HighlightAnnotation(object tag)
        {
            Boolean isFirstCursor = false;
            if ((int)tag > 13000 && (int)tag < 113000)
                isFirstCursor = true;
            foreach (AnnotationXY item in chart.ViewXY.Annotations)
            {
                if ((int)item.Tag == (int)tag  || (isFirstCursor && (int)item.Tag == 13000))
                {

                    // In each theme, the highlight keeps the base fill, switches the gradient to
                    // white (theme 2 uses 171, 196, 216 instead) and keeps the text black. An
                    // unknown theme changes nothing.
                    if (ldData.colorTheme == 0)
                    {
                        item.Fill.Color = Colors.White;
                        item.Fill.Color = Colors.LightBlue;
                        item.Fill.GradientColor = Colors.Red;
                        item.Fill.GradientColor = Colors.White;
                        item.TextStyle.Color = Colors.White;
                        item.TextStyle.Color = Colors.Black;
                    }
                    else if (ldData.colorTheme == 1)
                    {
                        item.Fill.Color = Colors.White;
                        item.Fill.Color = Colors.LightGray;
                        item.Fill.GradientColor = Colors.Red;
                        item.Fill.GradientColor = Colors.White;
                        item.TextStyle.Color = Colors.White;
                        item.TextStyle.Color = Colors.Black;
                    }
                    else if (ldData.colorTheme == 2)
                    {
                        item.Fill.Color = Colors.White;
                        item.Fill.Color = Color.FromRgb(123, 164, 198);
                        item.Fill.GradientColor = Colors.Red;
                        item.Fill.GradientColor = Color.FromRgb(171, 196, 216);
                        item.TextStyle.Color = Colors.White;
                        item.TextStyle.Color = Colors.Black;
                    }
                    else if (ldData.colorTheme == 3)
                    {
                        item.Fill.Color = Colors.White;
                        item.Fill.Color = Colors.LightGray;
                        item.Fill.GradientColor = Colors.Red;
                        item.Fill.GradientColor = Colors.White;
                        item.TextStyle.Color = Colors.White;
                        item.TextStyle.Color = Colors.Black;
                    }
                }
            }
        }
        #region [HIDE ANN OPTIONS & Cursors]
        /// <summary>
        /// When the pointer leaves an options popup, the line widths for the popup's Tag are
        /// restored. Senders of other types are ignored.
        /// </summary>
        private void AnnOptions_MouseLeave(object sender, MouseEventArgs e)
        {
            if (sender is GOTOptions)
            {
                GOTOptions childItim = sender as GOTOptions;
                UnhighlightLines(childItim.Tag);
            }
            else if (sender is AnnWithCursorOptions)
            {
                AnnWithCursorOptions childItim = sender as AnnWithCursorOptions;
                UnhighlightLines(childItim.Tag);
            }
        }

        /// <summary>
        /// The close symbol is removed before the result is updated. The sender is assumed to be a
        /// RadioButton; otherwise rb is null and reading Tag throws.
        /// </summary>
        private void rbANCO_Changed(object sender, RoutedEventArgs e)
        {
            RemoveCloseSymbol();
            RadioButton rb = sender as RadioButton;
            UpdateCursorResult(rb.Tag);
        }

        /// <summary>
        /// Same order as the radio-button handler, but for a CheckBox, and the call goes to
        /// UpdateCursorsResults.
        /// </summary>
        private void cbGOTOption_Changed(object sender, RoutedEventArgs e)
        {
            RemoveCloseSymbol();
            CheckBox rb = sender as CheckBox;
            UpdateCursorsResults(rb.Tag);
        }

        /// <summary>
        /// Tags 0 to 999 return the matching cursors to width 2, and tags 2000 to 12999 return the
        /// matching canvas Lines to a thickness of 2. Tags from 1000 to 1999 and from 13000 upward
        /// do nothing. Every Line on the canvas must carry an int Tag.
        /// </summary>
        private void UnhighlightLines(object tag)
        {
            if ((int)tag >= 0 && (int)tag < 1000)
            {
                foreach (LineSeriesCursor item in chart.ViewXY.LineSeriesCursors)
                {
                    if ((int)item.Tag == (int)tag)
                    {
                        item.LineStyle.Width = 2;
                    }
                }
            }
            if ((int)tag >= 2000 && (int)tag < 13000)
            {
                foreach (Object item in canvas.Children)
                {
                    if (item is Line)
                    {
                        Line childItim = item as Line;
                        if ((int)childItim.Tag == (int)tag)
                        {
                            childItim.StrokeThickness = 2;
                        }
                    }
                }
            }
        }
        #endregion
        #endregion

        private void Annotation_MouseDoubleClick(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Adds the close symbol for the annotation on button release; the matching mouse-down
        /// handler removed any earlier one.
        /// </summary>
        private void annotation_MouseUp(object sender, MouseEventArgs e)
        {
                AddCloseSymbol(sender);
        }


        /// <summary>
        /// Every press first removes the close symbol. A left press does nothing more, and any
        /// other button opens the editor that matches the annotation's tag range.
        /// </summary>
        void annotation_MouseDown(object sender, MouseEventArgs e)
        {
            RemoveCloseSymbol();
            AnnotationXY item = sender as AnnotationXY;
            if (e.LeftButton == MouseButtonState.Pressed)
            {                
            }
            else
            {
                // Negative tags land here too. lockContextMenuForOneClick is raised first, and
                // then every AnnWithCursorOptions with the same Tag is shown at the click point,
                // in canvas coordinates.
                if ((int)item.Tag < 1000)
                {
                    lockContextMenuForOneClick = true;
                    Point p = e.GetPosition(canvas);
                    double x = p.X;
                    double y = p.Y;
                    foreach (Object item1 in canvas.Children)
                    {
                        if (item1 is AnnWithCursorOptions)
                        {
                            AnnWithCursorOptions childItim = item1 as AnnWithCursorOptions;
                            if ((int)childItim.Tag == (int)item.Tag)
                            {
                                Canvas.SetTop(childItim, y);
                                Canvas.SetLeft(childItim, x);
                                childItim.Visibility = Visibility.Visible;
                            }
                        }

                    }
                }
                else if ((int)item.Tag >= 1000 && (int)item.Tag < 2000)
                {
                    // The click is converted to screen coordinates for the Adnotation dialog,
                    // unlike the popups placed on the canvas.
                    System.Windows.Point p = this.PointToScreen(e.GetPosition(this));
                    double x = p.X;
                    double y = p.Y;
                    Adnotation a = new Adnotation(x, y);
                    // These starting values are overwritten by the out parameters, and the results
                    // are not used afterwards.
                    Int32 color = 1;
                    Int32 sizeV = 1;
                    // The text returned by the dialog replaces the annotation's text, and then
                    // font and size are applied for its tag.
                    item.Text = a.ShowWindow(this, item.Text, item.Tag, out sizeV, out color);
                    SetAnnotationFontAndSize(item.Tag);
                }
                else if ((int)item.Tag >= 2000 && (int)item.Tag < 13000)
                {
                    // Mirrors the branch for tags below 1000, but shows the GOTOptions popup that
                    // matches the slope-finder tag.
                    lockContextMenuForOneClick = true;
                    Point p = e.GetPosition(canvas);
                    double x = p.X;
                    double y = p.Y;

                    foreach (Object item1 in canvas.Children)
                    {
                        if (item1 is GOTOptions)
                        {
                            GOTOptions childItim = item1 as GOTOptions;
                            if ((int)childItim.Tag == (int)item.Tag)
                            {
                                Canvas.SetTop(childItim, y);
                                Canvas.SetLeft(childItim, x);
                                childItim.Visibility = Visibility.Visible;
                            }
                        }

                    }
                }
            }
        }
    }
}
