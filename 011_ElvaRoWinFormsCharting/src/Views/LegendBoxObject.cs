/*
 * Wraps one legend entry's related object together with two rectangles, vakus for the whole entry
 * and vakut for its title, and answers mouse events by hit-testing those rectangles. Each handler
 * counts a hit only when both the current point and a point stored on the view lie inside the same
 * rectangle, with every edge inclusive. On a hit it stores legendBoxSettings in view.nvjjj.njfqu
 * and returns true. The hover handler also branches on the runtime type of the related object and
 * changes that object's nvjfw flag, doing its redraw work only when the flag actually changes. The
 * rectangles are not serialized and are reset to Empty after deserialization, so they must be
 * assigned again before hit tests can give meaningful results.
 */
using System;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting.Views
{
    /// <summary>
    /// Object that a LegendBox may contain.
    /// </summary>
    [Serializable]
    public class LegendBoxObject : IDisposable
    {
        #region Public properties

        /// <summary>
        /// Related object that is shown in LegendBox.
        /// </summary>
        [System.NonSerialized]
        internal object vakuu = null;

        #endregion

        #region Internal properties

        /// <summary>
        /// Object's drawing area rectangle.
        /// </summary>
        [System.NonSerialized]
        internal RectangleRD vakus = RectangleRD.Empty;

        /// <summary>
        /// Area that is needed for title etc.
        /// </summary>
        [System.NonSerialized]
        internal RectangleRD vakut = RectangleRD.Empty;

        #endregion


        #region Constructors, Initializer, Deserializer

        /// <summary>
        /// Initializes a new instance of the <see cref="LegendBoxObject"></see> class.
        /// </summary>
        /// <param name="_source">Object that is related to this LegendBoxObject.</param>
        internal LegendBoxObject(object _source)
        {
            // The source is stored without a null check; with a null source every type test in
            // enlup fails and that method returns false.
            vakuu = _source;
        }

        /// <summary>
        /// Deserializer.
        /// </summary>
        /// <param name="context">A <see cref="StreamingContext"></see> that indicates in which context the deserialization has been called and provides additional context information.</param>
        [System.Runtime.Serialization.OnDeserialized()]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // Non-serialized fields are not restored from the stream, so both rectangles are set
            // back to Empty explicitly after deserialization.
            vakus = global::ElvaRo.RenderingDefinitions.RectangleRD.Empty;
            vakut = global::ElvaRo.RenderingDefinitions.RectangleRD.Empty;
        }

        #endregion


        #region Dispose

        /// <summary>
        /// Dispose.
        /// </summary>
        /// <param name="disposing">Indicates whether this is related to 'Dispose' (True) or finalizer (False).</param>
        protected virtual void Dispose(bool disposing)
        {
            // Runs whether disposing is true or false, and only drops the reference to the related
            // object, so calling Dispose more than once is harmless here.
            vakuu = null;
        }

        /// <summary>
        /// Dispose.
        /// </summary>
        public void Dispose()
        {
            // The finalizer is suppressed before cleanup runs; Dispose(true) then only clears
            // vakuu.
            System.GC.SuppressFinalize(this);
            Dispose(true);
        }


        #endregion


        #region Events

        /// <summary>
        /// Mouse moves on legend box.
        /// </summary>
        /// <param name="x">X coordinate (pixels).</param>
        /// <param name="y">Y coordinate (pixels).</param>
        /// <param name="legendBoxSettings">LegendBox settings.</param>
        /// <param name="view">View.</param>
        /// <returns>Mouse is over once (title).</returns>
        internal bool enlup(int x, int y, LegendBoxBase legendBoxSettings, ViewBase view)
        {
            // Selects one of five branches by the runtime type of vakuu. Each branch repeats the
            // same pattern and differs only in how it invalidates the object's drawing after a
            // highlight change.
            if (vakuu is ElvaRo.WinForms.Charting.SeriesXY.SeriesBaseXY)
            {
                ElvaRo.WinForms.Charting.SeriesXY.SeriesBaseXY series = vakuu as ElvaRo.WinForms.Charting.SeriesXY.SeriesBaseXY;

                // The previous flag value is captured before any change so that a transition
                // between highlighted and not highlighted can be detected.
                bool wasHighlighted = false;
                if (series != null)
                {
                    wasHighlighted = series.nvjfw;
                }
                // Highlighting needs the setting enabled and both the current point and
                // view.nvjeq.oapef inside the title rectangle. For example, with vakut at X=10,
                // Y=5, Right=60, Bottom=20, the point (30,10) with oapef at (12,18) takes this
                // branch, but oapef at (70,18) falls to the else branch.
                if (legendBoxSettings.m_bHighlightSeriesWhenMouseOverTitle && x >= vakut.X && x <= vakut.Right && y >= vakut.Y && y <= vakut.Bottom && view.nvjeq.oapef.X >= vakut.X && view.nvjeq.oapef.X <= vakut.Right && view.nvjeq.oapef.Y >= vakut.Y && view.nvjeq.oapef.Y <= vakut.Bottom)
                {
                    view.nvjjj.njfqu = legendBoxSettings;
                    legendBoxSettings.nvjhx = vakuu;
                    // nvjfh becomes true only when the series was not highlighted before, so
                    // further moves over the same title leave it false.
                    legendBoxSettings.nvjfh = !wasHighlighted;
                    if (series != null)
                    {
                        series.nvjfw = true;
                        if (!wasHighlighted)
                        {
                            // Drawing data is freed only on the change from not highlighted to
                            // highlighted, so staying over the title does not free it again on
                            // every move.
                            series.FreeDrawData(false);
                        }
                    }
                    // Only a title hit returns true; the un-highlight path below also ends in the
                    // final false.
                    return true;
                }
                else
                {
                    if (series != null)
                    {
                        // Any move that is not a qualifying title hit clears the flag, including
                        // moves made while the highlight setting is off.
                        series.nvjfw = false;
                    }
                    // True only when the flag went from true to false. That case records the
                    // object in nvjhx, forces nvjfh to true and frees drawing data once, while
                    // later moves away do nothing more.
                    if (series != null && wasHighlighted != series.nvjfw)
                    {
                        legendBoxSettings.nvjhx = vakuu;
                        legendBoxSettings.nvjfh = true;
                        series.FreeDrawData(false);
                    }
                }
            }
            else if (vakuu is ElvaRo.WinForms.Charting.Series3D.SeriesBase3D)
            {
                // Same hover logic for 3D series, except that FreeDrawData is called without an
                // argument.
                ElvaRo.WinForms.Charting.Series3D.SeriesBase3D series = vakuu as ElvaRo.WinForms.Charting.Series3D.SeriesBase3D;
                
                bool wasHighlighted = false;
                if (series != null)
                {
                    wasHighlighted = series.nvjfw;
                }
                if (legendBoxSettings.m_bHighlightSeriesWhenMouseOverTitle && x >= vakut.X && x <= vakut.Right && y >= vakut.Y && y <= vakut.Bottom && view.nvjeq.oapef.X >= vakut.X && view.nvjeq.oapef.X <= vakut.Right && view.nvjeq.oapef.Y >= vakut.Y && view.nvjeq.oapef.Y <= vakut.Bottom)
                {
                    view.nvjjj.njfqu = legendBoxSettings;
                    legendBoxSettings.nvjhx = vakuu;
                    legendBoxSettings.nvjfh = !wasHighlighted;
                    if (series != null)
                    {
                        series.nvjfw = true;
                        if (!wasHighlighted)
                        {
                            // Invalidates drawing only on the change to highlighted, as in the XY
                            // branch.
                            series.FreeDrawData();
                        }
                    }
                    return true;
                }
                else
                {
                    if (series != null)
                    {
                        series.nvjfw = false;
                    }
                    if (series != null && wasHighlighted != series.nvjfw)
                    {
                        legendBoxSettings.nvjhx = vakuu;
                        legendBoxSettings.nvjfh = true;
                        // Runs once on the change back from highlighted.
                        series.FreeDrawData();
                    }
                }
            }
            else if (vakuu is ElvaRo.WinForms.Charting.Views.ViewPie3D.PieSlice)
            {
                // Pie slices use the same hover pattern, but invalidation is done by setting nvjoe
                // to true instead of freeing drawing data.
                ElvaRo.WinForms.Charting.Views.ViewPie3D.PieSlice slice = vakuu as ElvaRo.WinForms.Charting.Views.ViewPie3D.PieSlice;

                bool wasHighlighted = false;
                if (slice != null)
                {
                    wasHighlighted = slice.nvjfw;
                }
                if (legendBoxSettings.m_bHighlightSeriesWhenMouseOverTitle && x >= vakut.X && x <= vakut.Right && y >= vakut.Y && y <= vakut.Bottom && view.nvjeq.oapef.X >= vakut.X && view.nvjeq.oapef.X <= vakut.Right && view.nvjeq.oapef.Y >= vakut.Y && view.nvjeq.oapef.Y <= vakut.Bottom)
                {
                    view.nvjjj.njfqu = legendBoxSettings;
                    legendBoxSettings.nvjhx = vakuu;
                    legendBoxSettings.nvjfh = !wasHighlighted;
                    if (slice != null)
                    {
                        slice.nvjfw = true;
                        if (!wasHighlighted)
                        {
                            // Set only on the change to highlighted.
                            slice.nvjoe = true;
                        }
                    }
                    return true;
                }
                else
                {
                    if (slice != null)
                    {
                        slice.nvjfw = false;
                    }
                    if (slice != null && wasHighlighted != slice.nvjfw)
                    {
                        legendBoxSettings.nvjhx = vakuu;
                        legendBoxSettings.nvjfh = true;
                        // Set only on the change away from highlighted.
                        slice.nvjoe = true;
                    }
                }
            }
            else if (vakuu is ElvaRo.WinForms.Charting.SeriesRound.SeriesBaseRound)
            {
                // Round series follow the XY branch exactly, including FreeDrawData(false).
                ElvaRo.WinForms.Charting.SeriesRound.SeriesBaseRound series = vakuu as ElvaRo.WinForms.Charting.SeriesRound.SeriesBaseRound;

                bool wasHighlighted = false;
                if (series != null)
                {
                    wasHighlighted = series.nvjfw;
                }
                if (legendBoxSettings.m_bHighlightSeriesWhenMouseOverTitle && x >= vakut.X && x <= vakut.Right && y >= vakut.Y && y <= vakut.Bottom && view.nvjeq.oapef.X >= vakut.X && view.nvjeq.oapef.X <= vakut.Right && view.nvjeq.oapef.Y >= vakut.Y && view.nvjeq.oapef.Y <= vakut.Bottom)
                {
                    view.nvjjj.njfqu = legendBoxSettings;
                    legendBoxSettings.nvjhx = vakuu;
                    legendBoxSettings.nvjfh = !wasHighlighted;
                    if (series != null)
                    {
                        series.nvjfw = true;
                        if (!wasHighlighted)
                        {
                            series.FreeDrawData(false);
                        }
                    }
                    return true;
                }
                else
                {
                    if (series != null)
                    {
                        series.nvjfw = false;
                    }
                    if (series != null && wasHighlighted != series.nvjfw)
                    {
                        legendBoxSettings.nvjhx = vakuu;
                        legendBoxSettings.nvjfh = true;
                        series.FreeDrawData(false);
                    }
                }
            }
            else if (vakuu is ElvaRo.WinForms.Charting.SeriesPolar.Sector)
            {
                // Polar sectors use the same pattern and call vwcwx on each change of the flag.
                ElvaRo.WinForms.Charting.SeriesPolar.Sector sector = vakuu as ElvaRo.WinForms.Charting.SeriesPolar.Sector;

                bool wasHighlighted = false;
                if (sector != null)
                {
                    wasHighlighted = sector.nvjfw;
                }
                if (legendBoxSettings.m_bHighlightSeriesWhenMouseOverTitle && x >= vakut.X && x <= vakut.Right && y >= vakut.Y && y <= vakut.Bottom && view.nvjeq.oapef.X >= vakut.X && view.nvjeq.oapef.X <= vakut.Right && view.nvjeq.oapef.Y >= vakut.Y && view.nvjeq.oapef.Y <= vakut.Bottom)
                {
                    view.nvjjj.njfqu = legendBoxSettings;
                    legendBoxSettings.nvjhx = vakuu;
                    legendBoxSettings.nvjfh = !wasHighlighted;
                    if (sector != null)
                    {
                        sector.nvjfw = true;
                        if (!wasHighlighted)
                        {
                            // Called only on the change to highlighted.
                            sector.vwcwx();
                        }
                    }
                    return true;
                }
                else
                {
                    if (sector != null)
                    {
                        sector.nvjfw = false;
                    }
                    if (sector != null && wasHighlighted != sector.nvjfw)
                    {
                        legendBoxSettings.nvjhx = vakuu;
                        legendBoxSettings.nvjfh = true;
                        // Called only on the change away from highlighted.
                        sector.vwcwx();
                    }
                }
            }
            // Reached when there is no title hit, when vakuu is null, or when vakuu is none of the
            // five handled types.
            return false;
        }

        /// <summary>
        /// Mouse left-clicks on legend box.
        /// </summary>
        /// <param name="x">X coordinate (pixels).</param>
        /// <param name="y">Y coordinate (pixels).</param>
        /// <param name="legendBoxSettings">LegendBox settings.</param>
        /// <param name="view">View.</param>
        /// <returns>Mouse down once (title).</returns>
        internal bool enluq(int x, int y, LegendBoxBase legendBoxSettings, ViewBase view)
        {
            // The whole-entry rectangle is tested first against the current point and the stored
            // mouse-down point. A hit only records legendBoxSettings and does not touch nvjhx.
            if (x >= vakus.X && x <= vakus.Right && y >= vakus.Y && y <= vakus.Bottom && view.m_pnMouseDownCoord.X >= vakus.X && view.m_pnMouseDownCoord.X <= vakus.Right && view.m_pnMouseDownCoord.Y >= vakus.Y && view.m_pnMouseDownCoord.Y <= vakus.Bottom)
            {
                view.nvjjj.njfqu = legendBoxSettings;
                return true;
            }

            // The title test runs only when m_bMoveFromSeriesTitle is false. A point lying in both
            // rectangles is already handled by the test above, so in that case nvjhx is left
            // unchanged.
            if (!legendBoxSettings.m_bMoveFromSeriesTitle && x >= vakut.X && x <= vakut.Right && y >= vakut.Y && y <= vakut.Bottom && view.m_pnMouseDownCoord.X >= vakut.X && view.m_pnMouseDownCoord.X <= vakut.Right && view.m_pnMouseDownCoord.Y >= vakut.Y && view.m_pnMouseDownCoord.Y <= vakut.Bottom)
            {
                view.nvjjj.njfqu = legendBoxSettings;
                // Records which entry's title was hit; the drag and release handlers set the same
                // field.
                legendBoxSettings.nvjhx = vakuu;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Mouse-drags on legend box.
        /// </summary>
        /// <param name="x">X coordinate (pixels).</param>
        /// <param name="y">Y coordinate (pixels).</param>
        /// <param name="legendBoxSettings">LegendBox settings.</param>
        /// <param name="view">View.</param>
        /// <returns>Mouse down once (title).</returns>
        internal bool enlur(int x, int y, LegendBoxBase legendBoxSettings, ViewBase view)
        {
            // Same title test as the second check in enluq, without the whole-entry test, so a
            // drag can only be claimed from the title.
            if (!legendBoxSettings.m_bMoveFromSeriesTitle && x >= vakut.X && x <= vakut.Right && y >= vakut.Y && y <= vakut.Bottom && view.m_pnMouseDownCoord.X >= vakut.X && view.m_pnMouseDownCoord.X <= vakut.Right && view.m_pnMouseDownCoord.Y >= vakut.Y && view.m_pnMouseDownCoord.Y <= vakut.Bottom)
            {
                view.nvjjj.njfqu = legendBoxSettings;
                legendBoxSettings.nvjhx = vakuu;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Mouse left-clicks on legend box.
        /// </summary>
        /// <param name="x">X coordinate (pixels).</param>
        /// <param name="y">Y coordinate (pixels).</param>
        /// <param name="legendBoxSettings">LegendBox settings.</param>
        /// <param name="view">View.</param>
        /// <returns>Mouse down once (title).</returns>
        internal bool enlus(int x, int y, LegendBoxBase legendBoxSettings, ViewBase view)
        {
            if (x >= vakus.X && x <= vakus.Right && y >= vakus.Y && y <= vakus.Bottom && view.m_pnMouseDownCoord.X >= vakus.X && view.m_pnMouseDownCoord.X <= vakus.Right && view.m_pnMouseDownCoord.Y >= vakus.Y && view.m_pnMouseDownCoord.Y <= vakus.Bottom)
            {
                // The object previously stored in njfqu is reset to Idle before it is replaced
                // below; doing this after the replacement would lose the reference to the old
                // object.
                UserInteractiveObject interactiveObject = view.nvjjj.njfqu as UserInteractiveObject;
                if (interactiveObject != null)
                {
                    // If the stored object is legendBoxSettings itself, the assignment below
                    // overwrites this Idle with IdleOver.
                    interactiveObject.nvjff = UserInteractiveObject.InteractionState.Idle;                        
                }

                view.nvjjj.njfqu = legendBoxSettings;
                // A whole-entry hit records the object in nvjhw, while title hits record it in
                // nvjhx.
                legendBoxSettings.nvjhw = vakuu;
                legendBoxSettings.nvjff = UserInteractiveObject.InteractionState.IdleOver;                    
                // nvjfh is set to true on every whole-entry hit, unlike the hover handler, where
                // it reflects a change of highlight.
                legendBoxSettings.nvjfh = true;
                return true;
            }

            // Falls back to the title test only when the whole-entry test missed, under the same
            // m_bMoveFromSeriesTitle condition as the other handlers.
            if (!legendBoxSettings.m_bMoveFromSeriesTitle && x >= vakut.X && x <= vakut.Right && y >= vakut.Y && y <= vakut.Bottom && view.m_pnMouseDownCoord.X >= vakut.X && view.m_pnMouseDownCoord.X <= vakut.Right && view.m_pnMouseDownCoord.Y >= vakut.Y && view.m_pnMouseDownCoord.Y <= vakut.Bottom)
            {
                view.nvjjj.njfqu = legendBoxSettings;
                legendBoxSettings.nvjhx = vakuu;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Mouse-drags on legend box.
        /// </summary>
        /// <param name="x">X coordinate (pixels).</param>
        /// <param name="y">Y coordinate (pixels).</param>
        /// <param name="legendBoxSettings">LegendBox settings.</param>
        /// <param name="view">View.</param>
        /// <returns>Mouse down once (title).</returns>
        internal bool enlut(int x, int y, LegendBoxBase legendBoxSettings, ViewBase view)
        {
            // Uses the same test and the same effects as enlur: a title hit with
            // m_bMoveFromSeriesTitle false records the settings and the object.
            if (!legendBoxSettings.m_bMoveFromSeriesTitle && x >= vakut.X && x <= vakut.Right && y >= vakut.Y && y <= vakut.Bottom && view.m_pnMouseDownCoord.X >= vakut.X && view.m_pnMouseDownCoord.X <= vakut.Right && view.m_pnMouseDownCoord.Y >= vakut.Y && view.m_pnMouseDownCoord.Y <= vakut.Bottom)
            {
                view.nvjjj.njfqu = legendBoxSettings;
                legendBoxSettings.nvjhx = vakuu;
                return true;
            }
            return false;
        }
        #endregion
    }
}
