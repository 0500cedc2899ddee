/*
 * Holds one legend entry's item and the two screen rectangles laid out for it (the object area and
 * the title area), and hit-tests mouse positions against them. UpdateMouseOverTitle finds the
 * item's runtime type among five item kinds. It switches that item's title-hover flag, marks the
 * legend box dirty, and invalidates the item's drawn data when the flag changes. The
 * CheckMouseDown methods need both the passed point and the view's recorded mouse-down point
 * inside a rectangle; on a hit they make the legend box the view's interactive object. The item
 * and rectangles are not serialized, and the rectangles are reset after deserialization.
 */
using System;
using System.Runtime.Serialization;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Series3D;

namespace
ElvaRo.WPF.ChartingMVVM.Views
{
    /// <summary>
    /// Each instance pairs one legend item with its laid-out rectangles. The owning LegendBoxBase
    /// and ViewBase are passed into every hit-test method rather than stored here, so the same
    /// entry carries no back-references.
    /// </summary>
    [Serializable()]
    public class LegendBoxObject : IDisposable
    {
        /// <summary>
        /// Kept as plain object because the legend can list XY series, 3D series, pie slices, round
        /// items and polar sectors; UpdateMouseOverTitle recovers the concrete type with is-checks.
        /// Being NonSerialized, it is not written out, so a deserialized instance carries no item
        /// until one is assigned.
        /// </summary>
        [NonSerialized]
        internal object
          m_item;
        /// <summary>
        /// The object area is tested by CheckMouseDown and CheckMouseDownForMove, and the title
        /// area by every hit test. All tests treat both edges as inclusive: with X = 10 and Right =
        /// 60, x = 10 and x = 60 both count as inside, while x = 61 does not.
        /// </summary>
        [NonSerialized]
        internal
          RectangleRD
          m_rectObjectArea = RectangleRD.Empty,
          m_rectTitleArea = RectangleRD.Empty;
        /// <summary>
        /// Leaves m_item null, so UpdateMouseOverTitle matches none of its type branches and
        /// returns false for such an entry.
        /// </summary>
        public LegendBoxObject()
        {
        }
        /// <summary>
        /// Binds the entry to the item it stands for in the legend; the rectangles keep their Empty
        /// initial values until set.
        /// </summary>
        internal
          LegendBoxObject(object
        item)
        {
            this.m_item = item;
        }
        /// <summary>
        /// Field initializers do not run when a formatter rebuilds the object, so the NonSerialized
        /// rectangles are set back to Empty here explicitly.
        /// </summary>
        [OnDeserialized]
        void OnDeserialized(StreamingContext
          context)
        {
            m_rectObjectArea =
              RectangleRD.Empty;
            m_rectTitleArea =
              RectangleRD.Empty;
        }
        /// <summary>
        /// Only drops the reference to the item; the item itself is not disposed, and the disposing
        /// flag is not consulted. Derived classes can override this to release more.
        /// </summary>
        protected virtual
          void Dispose(bool
          disposing)
        {
            m_item
              = null;
        }
        /// <summary>
        /// The public entry point always passes true, so an override can tell an explicit Dispose
        /// call apart from any other caller.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
            Dispose(true);
        }
        /// <summary>
        /// Returns true only when title highlighting is enabled on the legend box, and both (x, y)
        /// and the view's current mouse position lie inside the title area. Each item type repeats
        /// the same pattern with its own hover flag and invalidation call: entering the title marks
        /// the box dirty only on the transition, and leaving it marks the box dirty only if the
        /// item had been hovered.
        /// </summary>
        internal
          bool UpdateMouseOverTitle(int
          x, int
          y, LegendBoxBase
          legendBox, ViewBase
          view)
        {
            // The branches are tried in order; the first type the item matches decides which hover
            // flag and invalidation call are used.
            if (m_item is
              SeriesBaseXY)
            {
                SeriesBaseXY
                  seriesXY = m_item as SeriesBaseXY;
                // Captures the hover state from the previous call before it is changed below, so
                // that entering and leaving can be detected as transitions.
                bool
                  bMouseOver = false;
                if (seriesXY != null)
                {
                    bMouseOver =
                        seriesXY.
                        bMouseOverTitleArea;
                }
                // Requiring the view's mouse position as well as the passed point means a point
                // that disagrees with the view's mouse state does not count as hovering.
                if (legendBox.m_bHighlightSeriesWhenMouseOverTitle &&
                    x >= m_rectTitleArea.X && x <= m_rectTitleArea.Right &&
                    y >= m_rectTitleArea.Y && y <= m_rectTitleArea.Bottom &&
                    view.MouseState.Position.X >= m_rectTitleArea.X &&
                    view.MouseState.Position.X <= m_rectTitleArea.Right &&
                    view.MouseState.Position.Y >= m_rectTitleArea.Y &&
                    view.MouseState.Position.Y <= m_rectTitleArea.Bottom)
                {
                    view.InteractionInfo.InteractiveObject
                      = legendBox;
                    legendBox.m_objMouseOverObject =
                        m_item;
                    // Becomes true only when the pointer has just entered the title. If the item
                    // was already hovered, the flag is assigned false, so moving within the title
                    // causes no redraw request.
                    legendBox.bDirty
                        = !
                        bMouseOver;
                    if (seriesXY != null)
                    {
                        seriesXY.
                          bMouseOverTitleArea =
                          true;
                        if (!
                            bMouseOver)
                        {
                            // Draw data is freed only on the transition into hover, not on every
                            // mouse move inside the title.
                            seriesXY.
                                FreeDrawData
                                (false);
                        }
                    }
                    return true;
                }
                if (seriesXY != null)
                {
                    // Clearing the flag first lets the comparison below detect that the pointer
                    // has just left. For example, if it was true before and is now false, the box
                    // is marked dirty and draw data is freed; if it was already false, nothing
                    // happens.
                    seriesXY.bMouseOverTitleArea = false;
                }
                if (seriesXY != null && bMouseOver !=
                    seriesXY.
                    bMouseOverTitleArea)
                {
                    // The item is recorded as the mouse-over object even on this leaving path,
                    // before the redraw is requested.
                    legendBox.m_objMouseOverObject =
                        m_item;
                    legendBox.bDirty = true;
                    seriesXY.
                        FreeDrawData
                        (false);
                }
            }
            else if (m_item is
              SeriesBase3D)
            {
                // Same flow as the XY branch, except the 3D series frees its draw data through the
                // parameterless FreeDrawData.
                SeriesBase3D
                  series3D =
                  m_item as SeriesBase3D;
                bool
                  bMouseOver = false;
                if (series3D != null)
                {
                    bMouseOver =
                        series3D.
                        bMouseOverTitleArea;
                }
                if (legendBox.m_bHighlightSeriesWhenMouseOverTitle &&
                    x >= m_rectTitleArea.X && x <= m_rectTitleArea.Right &&
                    y >= m_rectTitleArea.Y && y <= m_rectTitleArea.Bottom &&
                    view.MouseState.Position.X >= m_rectTitleArea.X &&
                    view.MouseState.Position.X <= m_rectTitleArea.Right &&
                    view.MouseState.Position.Y >= m_rectTitleArea.Y &&
                    view.MouseState.Position.Y <= m_rectTitleArea.Bottom)
                {
                    view.InteractionInfo.InteractiveObject
                      = legendBox;
                    legendBox.m_objMouseOverObject =
                        m_item;
                    legendBox.bDirty
                        = !
                        bMouseOver;
                    if (series3D != null)
                    {
                        series3D.
                          bMouseOverTitleArea =
                          true;
                        if (!
                            bMouseOver)
                        {
                            series3D.
                                FreeDrawData
                                ();
                        }
                    }
                    return true;
                }
                if (series3D != null)
                {
                    series3D.bMouseOverTitleArea = false;
                }
                if (series3D != null && bMouseOver !=
                    series3D.
                    bMouseOverTitleArea)
                {
                    legendBox.m_objMouseOverObject =
                        m_item;
                    legendBox.bDirty = true;
                    series3D.
                        FreeDrawData
                        ();
                }
            }
            else if (m_item is
              ViewPie3D.
              PieSlice)
            {
                // Pie slices have no FreeDrawData call here; instead their
                // invalidateGraphicsDrawnData flag is raised on both the entering and the leaving
                // transition.
                ViewPie3D.
                    PieSlice
                  series2D =
                      m_item as ViewPie3D.
                          PieSlice;
                bool
                  bMouseOver = false;
                if (series2D != null)
                {
                    bMouseOver =
                        series2D.
                        bMouseOverTitleArea;
                }
                if (legendBox.m_bHighlightSeriesWhenMouseOverTitle &&
                    x >= m_rectTitleArea.X && x <= m_rectTitleArea.Right &&
                    y >= m_rectTitleArea.Y && y <= m_rectTitleArea.Bottom &&
                    view.MouseState.Position.X >= m_rectTitleArea.X &&
                    view.MouseState.Position.X <= m_rectTitleArea.Right &&
                    view.MouseState.Position.Y >= m_rectTitleArea.Y &&
                    view.MouseState.Position.Y <= m_rectTitleArea.Bottom)
                {
                    view.InteractionInfo.InteractiveObject
                      = legendBox;
                    legendBox.m_objMouseOverObject =
                        m_item;
                    legendBox.bDirty
                        = !
                        bMouseOver;
                    if (series2D != null)
                    {
                        series2D.
                          bMouseOverTitleArea =
                          true;
                        if (!
                            bMouseOver)
                        {
                            (m_item as ViewPie3D.PieSlice).invalidateGraphicsDrawnData = true;
                        }
                    }
                    return true;
                }
                if (series2D != null)
                {
                    series2D.bMouseOverTitleArea = false;
                }
                if (series2D != null && bMouseOver !=
                    series2D.
                    bMouseOverTitleArea)
                {
                    legendBox.m_objMouseOverObject =
                        m_item;
                    legendBox.bDirty = true;
                    (m_item as ViewPie3D.PieSlice).invalidateGraphicsDrawnData = true;
                }
            }
            else if (m_item is
              ViewRound.RoundItemBase)
            {
                // Same flow as the XY branch, using the round item's own hover flag and
                // FreeDrawData(false).
                ViewRound.RoundItemBase
                  roundItemBase =
                      m_item as ViewRound.RoundItemBase;
                bool
                  bMouseOver = false;
                if (roundItemBase != null)
                {
                    bMouseOver =
                        roundItemBase.
                        bMouseOverTitleArea;
                }
                if (legendBox.m_bHighlightSeriesWhenMouseOverTitle &&
                    x >= m_rectTitleArea.X && x <= m_rectTitleArea.Right &&
                    y >= m_rectTitleArea.Y && y <= m_rectTitleArea.Bottom &&
                    view.MouseState.Position.X >= m_rectTitleArea.X &&
                    view.MouseState.Position.X <= m_rectTitleArea.Right &&
                    view.MouseState.Position.Y >= m_rectTitleArea.Y &&
                    view.MouseState.Position.Y <= m_rectTitleArea.Bottom)
                {
                    view.InteractionInfo.InteractiveObject
                      = legendBox;
                    legendBox.m_objMouseOverObject =
                        m_item;
                    legendBox.bDirty
                        = !
                        bMouseOver;
                    if (roundItemBase != null)
                    {
                        roundItemBase.
                          bMouseOverTitleArea =
                          true;
                        if (!
                            bMouseOver)
                        {
                            roundItemBase.
                                FreeDrawData
                                (false);
                        }
                    }
                    return true;
                }
                if (roundItemBase != null)
                {
                    roundItemBase.bMouseOverTitleArea = false;
                }
                if (roundItemBase != null && bMouseOver !=
                    roundItemBase.
                    bMouseOverTitleArea)
                {
                    legendBox.m_objMouseOverObject =
                        m_item;
                    legendBox.bDirty = true;
                    roundItemBase.
                        FreeDrawData
                        (false);
                }
            }
            else if (m_item is
              SeriesPolar.
              Sector)
            {
                // Polar sectors refresh through UpdateData instead of freeing draw data, both when
                // the pointer enters the title and when it leaves.
                SeriesPolar.
                    Sector
                  series2D =
                      m_item as SeriesPolar.
                          Sector;
                bool
                  bMouseOver = false;
                if (series2D != null)
                {
                    bMouseOver =
                        series2D.
                        bMouseOverTitleArea;
                }
                if (legendBox.m_bHighlightSeriesWhenMouseOverTitle &&
                    x >= m_rectTitleArea.X && x <= m_rectTitleArea.Right &&
                    y >= m_rectTitleArea.Y && y <= m_rectTitleArea.Bottom &&
                    view.MouseState.Position.X >= m_rectTitleArea.X &&
                    view.MouseState.Position.X <= m_rectTitleArea.Right &&
                    view.MouseState.Position.Y >= m_rectTitleArea.Y &&
                    view.MouseState.Position.Y <= m_rectTitleArea.Bottom)
                {
                    view.InteractionInfo.InteractiveObject
                      = legendBox;
                    legendBox.m_objMouseOverObject =
                        m_item;
                    legendBox.bDirty
                        = !
                        bMouseOver;
                    if (series2D != null)
                    {
                        series2D.
                          bMouseOverTitleArea =
                          true;
                        if (!
                            bMouseOver)
                        {
                            series2D.
                                UpdateData();
                        }
                    }
                    return true;
                }
                if (series2D != null)
                {
                    series2D.bMouseOverTitleArea = false;
                }
                if (series2D != null && bMouseOver !=
                    series2D.
                    bMouseOverTitleArea)
                {
                    legendBox.m_objMouseOverObject =
                        m_item;
                    legendBox.bDirty = true;
                    series2D.
                        UpdateData();
                }
            }
            // Reached when the item matches none of the five types, including a null item, or when
            // a matched branch's title hit test failed.
            return false;
        }
        /// <summary>
        /// The object area is checked first. A hit there claims the interaction for the legend box
        /// without recording the item as the mouse-over object. A title hit does record it, but it
        /// is checked only when m_bMoveFromSeriesTitle is off.
        /// </summary>
        internal bool
          CheckMouseDown(int x, int
          y, LegendBoxBase
          legendBox, ViewBase
          view)
        {
            // Both the current point and the stored mouse-down coordinate must fall inside the
            // object area, so a press that started elsewhere and was dragged in does not count.
            if (x >= m_rectObjectArea.X &&
                x <= m_rectObjectArea.Right &&
                y >= m_rectObjectArea.Y &&
                y <= m_rectObjectArea.Bottom &&
                view.m_pnMouseDownCoord.X >= m_rectObjectArea.X &&
                view.m_pnMouseDownCoord.X <= m_rectObjectArea.Right &&
                view.
                    m_pnMouseDownCoord.Y >=
                    m_rectObjectArea.Y &&
                view.
                    m_pnMouseDownCoord.Y <=
                    m_rectObjectArea.Bottom)
            {
                view.InteractionInfo.InteractiveObject =
                    legendBox;
                return true;
            }
            else if (!
                legendBox.m_bMoveFromSeriesTitle &&
                x >= m_rectTitleArea.X && x <= m_rectTitleArea.Right &&
                y >= m_rectTitleArea.Y && y <= m_rectTitleArea.Bottom &&
                view.m_pnMouseDownCoord.X >= m_rectTitleArea.X &&
                view.m_pnMouseDownCoord.X <= m_rectTitleArea.Right &&
                view.
                    m_pnMouseDownCoord.Y >=
                    m_rectTitleArea.Y &&
                view.
                    m_pnMouseDownCoord.Y <=
                    m_rectTitleArea.Bottom)
            {
                view.InteractionInfo.InteractiveObject =
                    legendBox;
                legendBox.m_objMouseOverObject =
                    m_item;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Title-only version of CheckMouseDown. The object area is ignored, and the method returns
        /// false whenever m_bMoveFromSeriesTitle is set.
        /// </summary>
        internal bool
          CheckMouseDownTitle(int x, int
          y, LegendBoxBase
          legendBox, ViewBase
          view)
        {
            if (!
                legendBox.m_bMoveFromSeriesTitle &&
                x >= m_rectTitleArea.X && x <= m_rectTitleArea.Right &&
                y >= m_rectTitleArea.Y && y <= m_rectTitleArea.Bottom &&
                view.m_pnMouseDownCoord.X >= m_rectTitleArea.X &&
                view.m_pnMouseDownCoord.X <= m_rectTitleArea.Right &&
                view.
                    m_pnMouseDownCoord.Y >=
                    m_rectTitleArea.Y &&
                view.
                    m_pnMouseDownCoord.Y <=
                    m_rectTitleArea.Bottom)
            {
                view.InteractionInfo.InteractiveObject =
                    legendBox;
                legendBox.m_objMouseOverObject =
                    m_item;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Like CheckMouseDown, but an object-area hit also starts a move. The previous interactive
        /// object is put back to Idle, the item becomes the legend box's moving object, the box
        /// enters IdleOver and is marked dirty. A title hit behaves exactly as in CheckMouseDown.
        /// </summary>
        internal bool
          CheckMouseDownForMove(int x, int
          y, LegendBoxBase
          legendBox, ViewBase
          view)
        {
            if (x >= m_rectObjectArea.X &&
                x <= m_rectObjectArea.Right &&
                y >= m_rectObjectArea.Y &&
                y <= m_rectObjectArea.Bottom &&
                view.m_pnMouseDownCoord.X >= m_rectObjectArea.X &&
                view.m_pnMouseDownCoord.X <= m_rectObjectArea.Right &&
                view.
                    m_pnMouseDownCoord.Y >=
                    m_rectObjectArea.Y &&
                view.
                    m_pnMouseDownCoord.Y <=
                    m_rectObjectArea.Bottom)
            {
                // The as-cast yields null when the current interactive object is absent or is not
                // a UserInteractiveObject, and in that case no state is reset.
                UserInteractiveObject
                  oldInteractiveObject =
                      view.InteractionInfo.InteractiveObject as
                      UserInteractiveObject;
                if (oldInteractiveObject != null)
                {
                    // Resetting the old owner before replacing it keeps two objects from both
                    // holding an active interaction state. If the old owner is this legend box, it
                    // is set to Idle and then to IdleOver just below.
                    oldInteractiveObject.
                      mode =
                      UserInteractiveObject.
                          InteractionState.Idle;
                }
                view.InteractionInfo.InteractiveObject =
                    legendBox;
                legendBox.m_objMovingObject =
                    m_item;
                legendBox.mode =
                    UserInteractiveObject.
                        InteractionState.
                        IdleOver;
                // The box is marked dirty so that the change to IdleOver is redrawn.
                legendBox.bDirty = true;
                return true;
            }
            else if (!
                legendBox.m_bMoveFromSeriesTitle &&
                x >= m_rectTitleArea.X && x <= m_rectTitleArea.Right &&
                y >= m_rectTitleArea.Y && y <= m_rectTitleArea.Bottom &&
                view.m_pnMouseDownCoord.X >= m_rectTitleArea.X &&
                view.m_pnMouseDownCoord.X <= m_rectTitleArea.Right &&
                view.
                    m_pnMouseDownCoord.Y >=
                    m_rectTitleArea.Y &&
                view.
                    m_pnMouseDownCoord.Y <=
                    m_rectTitleArea.Bottom)
            {
                // A title hit here selects the item as the mouse-over object but sets no moving
                // object, mode or dirty flag.
                view.InteractionInfo.InteractiveObject =
                    legendBox;
                legendBox.m_objMouseOverObject =
                    m_item;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Performs the same title test with the same effects as CheckMouseDownTitle, and returns
        /// false whenever m_bMoveFromSeriesTitle is set.
        /// </summary>
        internal bool
          CheckMouseDownTitleForMove(int x, int
          y, LegendBoxBase
          legendBox, ViewBase
          view)
        {
            if (!
                legendBox.m_bMoveFromSeriesTitle &&
                x >= m_rectTitleArea.X && x <= m_rectTitleArea.Right &&
                y >= m_rectTitleArea.Y && y <= m_rectTitleArea.Bottom &&
                view.m_pnMouseDownCoord.X >= m_rectTitleArea.X &&
                view.m_pnMouseDownCoord.X <= m_rectTitleArea.Right &&
                view.
                    m_pnMouseDownCoord.Y >=
                    m_rectTitleArea.Y &&
                view.
                    m_pnMouseDownCoord.Y <=
                    m_rectTitleArea.Bottom)
            {
                view.InteractionInfo.InteractiveObject =
                    legendBox;
                legendBox.m_objMouseOverObject =
                    m_item;
                return true;
            }
            return false;
        }
    };
};
