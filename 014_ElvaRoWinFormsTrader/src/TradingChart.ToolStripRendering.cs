/*
 * Part of the TradingChart control, holding older helpers plus the ToolStrip painting used by its
 * menus. The helpers keep _securityInfo set to the entry matching the chart's Symbol, and hand
 * OHLC data to setStockData on the UI thread using the stored _rangeStart and _rangeEnd.
 * AtomToolstripRenderer builds an AtomColorTable from its constructor colours and passes it to the
 * professional renderer base, which reads the table for menu and margin colours. The renderer then
 * overrides painting itself: it fills each strip background, draws hand-coded line icons chosen by
 * the strip's Name and by iconType, and recolours text, arrows and check marks with one border
 * colour.
 */
#region Imports

using System;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Trader.Properties;
using ElvaRo.WinForms.Trader.Routines;

#endregion Imports

namespace ElvaRo.WinForms.Trader
{
    #region TradingChart

    public partial class TradingChart : DataAwareControl
    {
        /// <summary>
        /// Takes no arguments, so a handler gets no detail of the change and must read what it
        /// needs from the chart itself.
        /// </summary>
        public delegate void OhlcDataModifiedEventHandler();

        #region Fields

        private static string strDeploymentKey = String.Empty;

        #endregion Fields

        #region Obsolete methods

        /// <summary>
        /// Keeps _securityInfo pointing at the details for the chart's own Symbol. A null array is reported
        /// through cjunf and changes nothing.
        /// </summary>
        private void UpdateChartSecurityInfo(SecurityInfo[] securityInfoArr)
        {
            if (securityInfoArr != null)
            {
                // Scans the whole array without breaking, so when several entries share the
                // chart's Symbol the last one wins. An empty array leaves _securityInfo unchanged.
                for (var i = 0; i < securityInfoArr.Length; i++)
                    if (Symbol == securityInfoArr[i].Symbol)
                    {
                        _securityInfo = securityInfoArr[i];
                    }
            }
            else
            {
                ShowLicenseError("securityInfoArr found null (17432)");
            }
        }

        /// <summary>
        /// Behaves the same as UpdateChartSecurityInfo: a full scan where the last matching Symbol
        /// wins. Only the number in the null-array message differs.
        /// </summary>
        private void UpdateChartSecurityInfoLive(SecurityInfo[] securityInfoArr)
        {
            if (securityInfoArr != null)
            {
                for (var i = 0; i < securityInfoArr.Length; i++)
                    if (Symbol == securityInfoArr[i].Symbol)
                    {
                        _securityInfo = securityInfoArr[i];
                    }
            }
            else
            {
                ShowLicenseError("securityInfoArr found null (17367)");
            }
        }

        /// <summary>
        /// The parameter order and types must match setStockData, because PopulateData hands Invoke
        /// an object array in exactly this order.
        /// </summary>
        private delegate void PopulateDataObsolete(string dataSentFeedSymbol, OhlcData[] data, DateTime startTime, DateTime endTime);

        private void PopulateData(OhlcData[] data, int totalSymbolCount, string dataSentFeedSymbol)
        {
            // Invoke blocks the calling thread until cjuow has run on the UI thread. It throws if
            // the control's handle has not been created yet. The arguments are passed in the order
            // the delegate declares: symbol, data, then the two times taken from _rangeStart and _rangeEnd.
            this.Invoke(
                new PopulateDataObsolete(setStockData),
                new object[]
                {
                    dataSentFeedSymbol, data, _rangeStart, _rangeEnd
                });
        }

        #endregion Obsolete methods

    }

    #region ToolStrip Rendering Classes

    class AtomToolstripRenderer : ToolStripProfessionalRenderer
    {
        /// <summary>
        /// The colours are spread between the table and this renderer. The base table gets
        /// buttonSelectedBorder, borderColor as its buttonBorder, frameColor as menuBorder,
        /// bottomColor as buttonPressed and buttonColor as menuItemSelected. bottomColor and
        /// buttonColor are never used by the renderer's own overrides.
        /// </summary>
        public AtomToolstripRenderer(int iconType, Color frameColor, Color bottomColor, Color buttonColor, Color borderColor, Color buttonSelectedBorder, Color buttonSelectedGradient) :
            base(new AtomColorTable(buttonSelectedBorder, borderColor, frameColor, bottomColor, buttonColor))
        {
            this.iconType = iconType;
            this.borderColor = borderColor;
            // The strip fill uses the same colour the table returns for all three image-margin
            // gradient stops, so the fill and the menu image margin match.
            this.backgroundColor = buttonSelectedBorder;
            this.selectedColor = buttonSelectedGradient;
        }

        int iconType;
        Color backgroundColor;
        Color borderColor;
        Color selectedColor;

        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
        {
            // The strip outline is drawn in the selected-gradient colour with a 2-pixel pen, not
            // in borderColor.
            Pen pen = new Pen(selectedColor, 2);
            e.Graphics.DrawRectangle(pen, e.AffectedBounds);
            pen.Dispose();
        }

        protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
        {
            // bounds is used for the fill and again by the line-chart icon, whose shaded area
            // reaches down to three pixels above bounds.Bottom.
            Rectangle bounds = e.AffectedBounds;

            var whitePen = new Pen(borderColor);

            using (Brush brush = new SolidBrush(backgroundColor))
            {
                e.Graphics.FillRectangle(brush, bounds);
            }

            // The icons belong to the background and use fixed coordinates from the strip's
            // top-left corner. Items painted afterwards at the same spot cover them. Strips with
            // any other Name get only the fill.
            if (e.ToolStrip.Name == "tsMenuMain")
            {
                // Each closed outline is a body three pixels wide with a one-pixel-wide wick above
                // and below. The first body spans y 10 to 22, with its wick reaching 8 and 24.
                // Each next shape sits higher.
                e.Graphics.DrawLines(whitePen, new Point[]
                {
                new Point(4,10), new Point(4,22), new Point(6,22),
                new Point(6,24), new Point(7,24), new Point(7,22),
                new Point(9,22), new Point(9,10), new Point(7,10),
                new Point(7,8), new Point(6,8), new Point(6,10),
                new Point(4,10)
                });
                e.Graphics.DrawLines(whitePen, new Point[]
                {
                new Point(12,9), new Point(12,18), new Point(14,18),
                new Point(14,20), new Point(15,20), new Point(15,18),
                new Point(17,18), new Point(17,9), new Point(15,9),
                new Point(15,7), new Point(14,7), new Point(14,9),
                new Point(12,9)
                });
                e.Graphics.DrawLines(whitePen, new Point[]
                {
                new Point(20,6), new Point(20,18), new Point(22,18),
                new Point(22,20), new Point(23,20), new Point(23,18),
                new Point(25,18), new Point(25,6), new Point(23,6),
                new Point(23,4), new Point(22,4), new Point(22,6),
                new Point(20,6)
                });
                // These two short strokes join neighbours. For example, (9,16) to (12,14) links
                // the first body's right edge to the second body's left edge.
                e.Graphics.DrawLines(whitePen, new Point[]
                {
                new Point(9,16), new Point(12,14)
                });
                e.Graphics.DrawLines(whitePen, new Point[]
                {
                new Point(17,14), new Point(20,12)
                });
            }

            else if (e.ToolStrip.Name == "tsShortcut")
            {
                // A single DrawLines call connects consecutive points, so the stroke from (13,13)
                // to (5,5) joins the small square outline to the larger shape.
                e.Graphics.DrawLines(whitePen, new Point[]
                {
                new Point(13, 13), new Point(13,15), new Point(14,16),
                new Point(15,16), new Point(16,15), new Point(16,14),
                new Point(15,13), new Point(13,13),

                new Point(5,5), new Point(9,19), new Point(16,22),
                new Point(22,16), new Point(16,22), new Point(18,24),
                new Point(24,18), new Point(22,16), new Point(19,9),
                new Point(5,5),

                });
            }

            else if (e.ToolStrip.Name == "tsTools")
            {
                // 0 - Volume
                if (iconType == 0)
                {
                    // iconType is fixed per renderer instance, so each instance shows one tsTools
                    // icon. A value outside 0 to 3 leaves that strip with just the fill.
                    e.Graphics.DrawLines(whitePen, new Point[]
                    {
                    new Point(6, 10), new Point(6, 22), new Point(9, 22), new Point(9, 25),
                    new Point(9, 22), new Point(12, 22), new Point(12, 22), new Point(12, 10),
                    new Point(9, 10), new Point(9, 7), new Point(9, 10), new Point(6, 10)
                    });
                    e.Graphics.DrawLines(whitePen, new Point[]
                    {
                    new Point(17, 7), new Point(17, 19), new Point(20, 19), new Point(20, 22),
                    new Point(20, 19), new Point(23, 19), new Point(23, 7), new Point(20, 7),
                    new Point(20, 4), new Point(20, 7), new Point(17, 7)
                    });
                }

                // 1 - Flickering
                else if (iconType == 1)
                {
                    // Only each wick's vertical stroke is kept, plus a tick to the left and one to
                    // the right. For example, the first runs from (6,10) to (9,10), down x=9 to
                    // y=25, back to 22, then out to (12,22).
                    e.Graphics.DrawLines(whitePen, new Point[]
                     {
                       new Point(6, 10), new Point(9, 10), new Point(9, 7), new Point(9, 25),
                       new Point(9, 22), new Point(12, 22)
                     });
                    e.Graphics.DrawLines(whitePen, new Point[]
                    {
                       new Point(17, 19), new Point(20, 19), new Point(20, 22), new Point(20, 4),
                       new Point(20, 7), new Point(23, 7)
                    });
                }

                // 2 - Wrapping
                else if (iconType == 2)
                {
                    // One open polyline through four points, ending higher on the right than where
                    // it starts.
                    e.Graphics.DrawLines(whitePen, new Point[] {
                    new Point(3,22), new Point(11,12), new Point(19,18), new Point(27,8)
                });
                }

                // 3 - Line chart
                else if (iconType == 3)
                {
                    // Points convert implicitly to PointF here. The gray area under the polyline
                    // is filled before the line is drawn, so the line stays on top.
                    e.Graphics.FillPolygon(Brushes.Gray, new PointF[]
                    {
                        new Point(3, 22),  new Point(11, 12), new Point(19, 18), new Point(27, 8), new Point(27, bounds.Bottom-3), new Point(3, bounds.Bottom-3)
                    });

                    e.Graphics.DrawLines(whitePen, new Point[] {
                        new Point(3,22), new Point(11,12), new Point(19,18), new Point(27,8)
                    });
                }
            }

            else if (e.ToolStrip.Name == "tsMenuIndicatorManager")
            {
                // An outer ellipse 23 by 21 at (3,4) with small circles placed inside it. The two
                // polylines that follow cross the upper right of the shape.
                e.Graphics.DrawEllipse(whitePen, new RectangleF(3, 4, 23, 21));
                e.Graphics.DrawEllipse(whitePen, new RectangleF(14, 6, 4, 4));
                e.Graphics.DrawEllipse(whitePen, new RectangleF(8, 8, 4, 4));
                e.Graphics.DrawEllipse(whitePen, new RectangleF(5, 13, 4, 4));
                e.Graphics.DrawEllipse(whitePen, new RectangleF(8, 18, 4, 4));
                e.Graphics.DrawEllipse(whitePen, new RectangleF(14, 20, 4, 4));
                e.Graphics.DrawEllipse(whitePen, new RectangleF(16, 12, 8, 6));

                e.Graphics.DrawLines(whitePen, new Point[]
                {
                    new Point(17, 16), new Point(28, 5), new Point(27, 5), new Point(19, 13), new Point(20, 14)
                });
                e.Graphics.DrawLines(whitePen, new Point[]
                {
                    new Point(24, 7), new Point(21, 10), new Point(23, 12), new Point(26, 9)
                });
            }
            // The pen is released once, after whichever branch ran; the fill brush was already
            // released by its using block.
            whitePen.Dispose();
        }

        protected override void OnRenderItemCheck(ToolStripItemImageRenderEventArgs e)
        {
            // Anti-aliasing smooths the two diagonal strokes of the check.
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

            // Worked example: a 16 by 16 ImageRectangle at (0,0) gives the points (3,8), (7,12)
            // and (13,4). The middle x is 1 + 6.4, truncated to 7 by the int cast.
            Rectangle r = new Rectangle(e.ImageRectangle.Location, e.ImageRectangle.Size);

            Pen blackPen = new Pen(borderColor, 1);

            // draw a check
            e.Graphics.DrawLines(blackPen, new Point[]
                {
                    new Point(r.Left+3, (int)(r.Top + r.Height*.5)),
                    new Point((int)(r.Left+1 + r.Width*.4), r.Bottom-4),
                    new Point(r.Right-3, r.Top + 4)
                });

            blackPen.Dispose();

        }

        /// <summary>
        /// Only defers to the base, so menu item highlights come from the colour table's
        /// MenuItemSelected and gradient values.
        /// </summary>
        protected override void OnRenderMenuItemBackground(ToolStripItemRenderEventArgs e)
        {
            base.OnRenderMenuItemBackground(e);
        }

        protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
        {
            // Text colour is set before the base draws the text, because the base paints with
            // e.TextColor.
            e.TextColor = borderColor;
            base.OnRenderItemText(e);
        }

        protected override void OnRenderArrow(ToolStripArrowRenderEventArgs e)
        {
            // As with the text, the colour must be set before the base call, which draws with
            // e.ArrowColor.
            e.ArrowColor = borderColor;
            base.OnRenderArrow(e);
        }

        protected override void Initialize(ToolStrip ts)
        {
            // Set before base.Initialize, so drop-downs of any strip using this renderer open to
            // the right by default.
            ts.DefaultDropDownDirection = ToolStripDropDownDirection.Right;

            base.Initialize(ts);
        }

        protected override void InitializeItem(ToolStripItem item)
        {
            // Forces left-to-right layout on menu items even when a parent uses right-to-left.
            // Other item types are left unchanged.
            if (item is ToolStripMenuItem)
                (item as ToolStripMenuItem).RightToLeft = RightToLeft.No;

            base.InitializeItem(item);
        }
    }

    class AtomColorTable : ProfessionalColorTable
    {
        Color buttonSelectedBorder;
        Color buttonBorder;
        Color menuBorder;
        Color buttonPressed;
        Color menuItemSelected;

        public AtomColorTable(Color buttonSelectedBorder, Color buttonBorder, Color menuBorder, Color buttonPressed, Color menuItemSelected)
        {
            this.buttonSelectedBorder = buttonSelectedBorder;
            this.buttonBorder = buttonBorder;
            this.menuBorder = menuBorder;
            this.buttonPressed = buttonPressed;
            this.menuItemSelected = menuItemSelected;
        }

        /// <summary>
        /// MenuItemBorder and ButtonSelectedBorder both return menuBorder, which the renderer fills
        /// from its frameColor argument.
        /// </summary>
        public override Color MenuItemBorder
        {
            get { return menuBorder; }
        }

        /// <summary>
        /// Returns the buttonPressed field, which holds the renderer's bottomColor argument.
        /// </summary>
        public override Color MenuBorder
        {
            get { return buttonPressed; }
        }

        public override Color MenuItemSelected
        {
            get { return menuItemSelected; }
        }

        public override Color ButtonSelectedBorder
        {
            get { return menuBorder; }
        }

        /// <summary>
        /// All three image-margin stops return the same colour, so the margin is flat rather than
        /// graded.
        /// </summary>
        public override Color ImageMarginGradientBegin
        {
            get { return buttonSelectedBorder; }
        }

        public override Color ImageMarginGradientMiddle
        {
            get { return buttonSelectedBorder; }
        }

        public override Color ImageMarginGradientEnd
        {
            get { return buttonSelectedBorder; }
        }

        public override Color MenuItemPressedGradientBegin
        {
            // Alpha 50 out of 255 makes buttonBorder about one-fifth opaque. The pressed and
            // selected item gradients are all this same tint over whatever lies beneath.
            get { return Color.FromArgb(50, buttonBorder); }
        }

        public override Color MenuItemPressedGradientMiddle
        {
            get { return Color.FromArgb(50, buttonBorder); }
        }

        public override Color MenuItemPressedGradientEnd
        {
            get { return Color.FromArgb(50, buttonBorder); }
        }

        public override Color MenuItemSelectedGradientBegin
        {
            get { return Color.FromArgb(50, buttonBorder); }
        }

        public override Color MenuItemSelectedGradientEnd
        {
            get { return Color.FromArgb(50, buttonBorder); }
        }
    }
    #endregion ToolStrip Rendering Classes

}
#endregion TradingChart
