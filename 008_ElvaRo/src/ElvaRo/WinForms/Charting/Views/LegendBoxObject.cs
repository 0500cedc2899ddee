/*
 * Tracks where one legend entry's check box, color icon and title were laid out, and turns pointer
 * positions over those rectangles into highlight and click state. Each handler returns true when
 * the pointer falls on its rectangle. It writes the result into the legend box (nvjhw, nvjhx, the
 * highlight fields and the fire-event flag) and into the view's HighlightedItem. Hovering over a
 * title also toggles the series' m_bOver and makes the matching series kind refresh on each
 * change. This class only reads the three rectangles, and resets them to Empty after
 * deserialization.
 */
using ElvaRo.WinForms.Charting.SeriesPolar;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.Views.ViewPie3D;
using ElvaRo.WinForms.Charting.Views.ViewRound;
using System;
using System.Runtime.Serialization;

namespace ElvaRo.WinForms.Charting.Views
{
    [Serializable]
    public class LegendBoxObject : IDisposable
    {
        /// <summary>
        /// The series, pie slice, round item or sector this entry stands for. HandleMouseMove tells
        /// these apart by casting. The field is not serialized, so a deserialized entry holds null
        /// here until it is assigned again.
        /// </summary>
        [NonSerialized]
        internal object m_objSeries;
        /// <summary>
        /// Hit rectangles, compared directly with the pointer positions passed to the handlers.
        /// They are not serialized and are reset to Empty after deserialization.
        /// </summary>
        [NonSerialized]
        internal RenderingDefinitions.RectangleRD m_rectCheckBox = RenderingDefinitions.RectangleRD.Empty;
        [NonSerialized]
        internal RenderingDefinitions.RectangleRD m_rectColorBox = RenderingDefinitions.RectangleRD.Empty;
        [NonSerialized]
        internal RenderingDefinitions.RectangleRD m_rectTitle = RenderingDefinitions.RectangleRD.Empty;

        public LegendBoxObject() { }

        internal LegendBoxObject(object objSeries)
        {
            this.m_objSeries = objSeries;
        }

        /// <summary>
        /// Field initializers do not run when the formatter recreates the object. Without this
        /// method the three rectangles would come back as default structs instead of Empty.
        /// </summary>
        [OnDeserialized]
        void SetValuesOnDeserialized(StreamingContext c)
        {
            m_rectCheckBox = RenderingDefinitions.RectangleRD.Empty;
            m_rectColorBox = RenderingDefinitions.RectangleRD.Empty;
            m_rectTitle = RenderingDefinitions.RectangleRD.Empty;
        }

        /// <summary>
        /// Only drops the series reference. The series itself is not disposed here, so its lifetime
        /// is left to its other holders.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            this.m_objSeries = null;
        }

        #region IDisposable Members

        public void Dispose()
        {
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        #endregion

        /// <summary>
        /// True only when both the current point and the point where the button went down lie
        /// inside rect, edges included (X..Right, Y..Bottom). A press that starts outside and is
        /// dragged in does not count: with rect X 10..30, a press at X 5 followed by a move to X 20
        /// gives false.
        /// </summary>
        bool IsMouseInsideRectangle(int iX, int iY, PointInt ptMouseDown, RenderingDefinitions.RectangleRD rect)
        {
            return
                (rect.X <= iX && iX <= rect.Right)
                    && (rect.Y <= iY && iY <= rect.Bottom) &&
                (rect.X <= ptMouseDown.X && ptMouseDown.X <= rect.Right)
                    && (rect.Y <= ptMouseDown.Y && ptMouseDown.Y <= rect.Bottom); ;
        }

        /// <summary>
        /// Hover tracking for the title. Returns true only while highlighting on title hover is
        /// enabled and both the pointer and the chart's lmtfd point are inside m_rectTitle. An
        /// object that is not a UserInteractiveObject is ignored and gives false.
        /// </summary>
        internal bool HandleMouseMove(int iX, int iY, LegendBoxBase legendBox, ViewBase view)
        {
            UserInteractiveObject series = this.m_objSeries as UserInteractiveObject;
            if (series != null)
            {
                // The else-if chains below act only on the first non-null cast, in this order.
                SeriesBaseXY seriesXY = series as SeriesBaseXY;
                Series3D.SeriesBase3D series3D = this.m_objSeries as Series3D.SeriesBase3D;
                ViewPie3D.PieSlice pieSlice = this.m_objSeries as ViewPie3D.PieSlice;
                ViewRound.RoundItemBase roundItem = this.m_objSeries as ViewRound.RoundItemBase;
                Sector sector = this.m_objSeries as SeriesPolar.Sector;

                // Kept so that the refresh work runs only on the transition into or out of hover,
                // not on every move.
                bool bWasOver = series.m_bOver;
                if (legendBox.m_bHighlightSeriesWhenMouseOverTitle
                    && IsMouseInsideRectangle(iX, iY, new PointInt((int)view.m_Chart.lmtfd.X, (int)view.m_Chart.lmtfd.Y), m_rectTitle))
                {
                    // Found.
                    view.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = legendBox;
                    legendBox.nvjhx = this.m_objSeries;
                    // The event flag is raised only on entry; staying over the title sets it
                    // false.
                    legendBox.m_bFireUserInteractiveEvent = !bWasOver;
                    series.m_bOver = true;
                    // On entry, each series kind drops its draw data through its own FreeDrawData.
                    // A pie slice has no such call here, so it is marked as changed instead.
                    if(!bWasOver)
                    {
                        if (seriesXY != null)
                        {
                            seriesXY.FreeDrawData(false);
                        }
                        else if (series3D != null)
                        {
                            series3D.FreeDrawData();
                        }
                        else if (pieSlice != null)
                        {
                            pieSlice.m_bPropertiesChanged = true;
                        }
                        else if (roundItem != null)
                        {
                            roundItem.FreeDrawData(false);
                        }
                        else if (sector != null)
                        {
                            sector.FreeDrawData();
                        }
                    }
                    return true;
                }
                else
                {
                    // Any other position clears hover. When this clears an earlier hover, the same
                    // per-kind refresh runs and the event flag is raised, but the method still
                    // returns false.
                    series.m_bOver = false;
                    if (bWasOver != series.m_bOver)
                    {
                        legendBox.nvjhx = this.m_objSeries;
                        legendBox.m_bFireUserInteractiveEvent = true;
                        if (seriesXY != null)
                        {
                            seriesXY.FreeDrawData(false);
                        }
                        else if (series3D != null)
                        {
                            series3D.FreeDrawData();
                        }
                        else if (pieSlice != null)
                        {
                            pieSlice.m_bPropertiesChanged = true;
                        }
                        else if (roundItem != null)
                        {
                            roundItem.FreeDrawData(false);
                        }
                        else if (sector != null)
                        {
                            sector.FreeDrawData();
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Shared by the hover and press handlers. It takes the view highlight for this legend box
        /// and records which part was hit. nvjhw holds the series only for a check box hit, and
        /// nvjhx only for a title hit; the other is cleared, so an icon hit clears both.
        /// </summary>
        private void OnPositionMarked(LegendBoxBase legendBox, ViewBase view, LegendBoxInteractionItem item)
        {
            view.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = legendBox;
            legendBox.m_currentlyHighlightedIcon = item;
            legendBox.m_currentlyHighlightedItem = this.m_objSeries;
            legendBox.nvjhw = item == LegendBoxInteractionItem.CheckBox ? this.m_objSeries : null;
            legendBox.nvjhx = item == LegendBoxInteractionItem.Title ? this.m_objSeries : null;
        }

        /// <summary>
        /// Check box hover and release: both the pointer and the view's mouse-down point must be
        /// inside m_rectCheckBox. On primary release the legend box goes to IdleOver with the event
        /// flag set. While the button is not released, nvjhw is cleared again, so the check box
        /// target is kept only on release. Returns true whenever the rectangle is hit, released or
        /// not.
        /// </summary>
        internal bool HandleMouseOver(ElvaRo.WinForms.Charting.UserInteractiveDeviceEventArgs e,
            LegendBoxBase legendBox, ViewBase view)
        {
            if (!legendBox.m_bShowCheckboxes)
                return false;

            int x = (int)e.Position.X;
            int y = (int)e.Position.Y;

            if (IsMouseInsideRectangle(x, y, view.m_pnMouseDownCoord, this.m_rectCheckBox))
            {
                OnPositionMarked(legendBox, view, LegendBoxInteractionItem.CheckBox);

                if(e.IsButtonReleased(UserInteractiveDeviceButton.Primary))
                {
                    legendBox.m_eInteraction = UserInteractiveObject.InteractionState.IdleOver;
                    legendBox.m_bFireUserInteractiveEvent = true;

                    UserInteractiveObject itemParent = view.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem as UserInteractiveObject;
                    if (itemParent != null)
                        itemParent.m_eInteraction = UserInteractiveObject.InteractionState.Idle;
                }
                else
                    legendBox.nvjhw = null;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Icon hover tests only the current point with Contains, without the mouse-down check the
        /// check box needs. It is skipped when icons are hidden.
        /// </summary>
        internal bool HandleMouseOverIcon(ElvaRo.WinForms.Charting.UserInteractiveDeviceEventArgs e,
            LegendBoxBase legendBox, ViewBase view)
        {
            if (!legendBox.m_bShowIcons)
                return false;

            int x = (int)e.Position.X;
            int y = (int)e.Position.Y;

            if (this.m_rectColorBox.Contains(x, y))
            {
                OnPositionMarked(legendBox, view, LegendBoxInteractionItem.Icon);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Unlike the check box and icon handlers, this one tests no visibility flag.
        /// </summary>
        internal bool HandleMouseOverTitle(ElvaRo.WinForms.Charting.UserInteractiveDeviceEventArgs e,
            LegendBoxBase legendBox, ViewBase view)
        {
            int x = (int)e.Position.X;
            int y = (int)e.Position.Y;

            if (this.m_rectTitle.Contains(x, y))
            {
                OnPositionMarked(legendBox, view, LegendBoxInteractionItem.Title);
                return true;
            }

            return false;
        }

        /// <summary>
        /// The previously highlighted item is read and set to Idle before this legend box replaces
        /// it; swapping these steps would idle the new owner instead. Unlike OnPositionMarked, this
        /// method leaves m_currentlyHighlightedItem and nvjhx untouched.
        /// </summary>
        internal bool HandleCheckBoxMouseDown(ElvaRo.WinForms.Charting.UserInteractiveDeviceEventArgs e,
            LegendBoxBase legendBox, ViewBase view)
        {
            int x = (int)e.Position.X;
            int y = (int)e.Position.Y;

            if (IsMouseInsideRectangle(x, y, view.m_pnMouseDownCoord, this.m_rectCheckBox))
            {
                // Remove mouse-over active state from the currently active LegendBox.
                UserInteractiveObject itemParent = view.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem as UserInteractiveObject;
                if (itemParent != null)
                    itemParent.m_eInteraction = UserInteractiveObject.InteractionState.Idle;

                view.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = legendBox;
                legendBox.nvjhw = this.m_objSeries;
                legendBox.m_currentlyHighlightedIcon = LegendBoxInteractionItem.CheckBox;
                legendBox.m_eInteraction = UserInteractiveObject.InteractionState.IdleOver;
                legendBox.m_bFireUserInteractiveEvent = true;
                return true;
            }

            return false;
        }

        /// <summary>
        /// When m_bMoveFromSeriesTitle is set, the title hit is still marked, but nvjhx is cleared
        /// and false is returned, so the press is not reported as handled by the title.
        /// </summary>
        internal bool HandleTitleMouseDown(ElvaRo.WinForms.Charting.UserInteractiveDeviceEventArgs e,
            LegendBoxBase legendBox, ViewBase view)
        {
            int x = (int)e.Position.X;
            int y = (int)e.Position.Y;

            if (IsMouseInsideRectangle(x, y, view.m_pnMouseDownCoord, this.m_rectTitle))
            {
                OnPositionMarked(legendBox, view, LegendBoxInteractionItem.Title);
                if (legendBox.m_bMoveFromSeriesTitle == false)
                {
                    legendBox.nvjhx = this.m_objSeries;
                    return true;
                }
                else
                {
                    legendBox.nvjhx = null;
                }
            }

            return false;
        }
    }
}
