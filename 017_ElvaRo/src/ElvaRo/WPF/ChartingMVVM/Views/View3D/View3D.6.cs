/*
 * Routes pointer input in a 3D chart view (button presses, moves and wheel scrolls) to axes,
 * walls, series, models, rectangles, polygons, the legend box, annotations and axis titles. It
 * also rebuilds runtime state after deserialization. Ray hit testing gathers a distance-tagged
 * result from each visible object the ray meets, sorts the results by distance, and the nearest
 * one wins. Shared state carries between calls: mtxni.mtsbb holds the item that has claimed the
 * current input, mtxnk the item that took the last claimed button press, and mtywx the ray built
 * from the device position. The move and wheel handlers set mtywx, and the button-down handler
 * reuses it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SharpDX;

using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.Series3D;

using ElvaRo.RenderingDefinitions;
using PointF3 = SharpDX.Vector3;

using FrameBoxD = jjkvs;
using UserInteractiveObjectD = jjkro;
using SeriesPalette3D = jjkni;
using HitTestResult3D = jjkug;
using ThreadingOptions = jjkim;

namespace ElvaRo.WPF.ChartingMVVM.Views.View3D
{
    public partial class View3D : View3DBase
    {
        #region Methods (Handling interactive device events)

        /// <summary>
        /// Only axes, rectangles and polygons are handled here, and all other items go to the base
        /// handler. Each of the three is sent the button-down with the stored ray mtywx and mttmw.
        /// The item claims the input only if its state has left Idle and nothing else holds
        /// mtxni.mtsbb. In that case the previous mtxnk is set to idle, the item becomes mtxnk, and
        /// true is returned.
        /// </summary>
        protected override bool HandleDeviceButtonDownAction(UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, UserInteractiveObject item)
        {
            if (item is Axis3DBase)
            {
                (item as Axis3DBase).mtyxw(eventArguments, UserInteractiveDeviceEventType.ButtonDown, mtywx, UserInteractiveObjectD.mttmw);
                // Both conditions must hold: the item already got the event, but if another item
                // claimed this cycle first, the press is still reported as unhandled.
                if (item.mtwlw != UserInteractiveObject.InteractionState.Idle
                    && mtxni.mtsbb == null)
                {
                    mtxni.mtsbb = item;
                    // Only a different item is set to idle, so pressing the same item again keeps
                    // its state.
                    if (mtxnk != item)
                        ViewBase.SetInteractiveObjectToIdle(mtxnk);
                    mtxnk = item;
                    return true;
                }

                // For these three types a declined press returns false directly and never reaches
                // the base handler.
                return false;
            }
            else if (item is Rectangle3D)
            {
                (item as Rectangle3D).mtyxw(eventArguments, UserInteractiveDeviceEventType.ButtonDown, mtywx, UserInteractiveObjectD.mttmw);
                if (item.mtwlw != UserInteractiveObject.InteractionState.Idle
                    && mtxni.mtsbb == null)
                {
                    mtxni.mtsbb = item;
                    if (mtxnk != item)
                        ViewBase.SetInteractiveObjectToIdle(mtxnk);
                    mtxnk = item;
                    return true;
                }

                return false;
            }
            else if (item is Polygon3D)
            {
                (item as Polygon3D).mtyxw(eventArguments, UserInteractiveDeviceEventType.ButtonDown, mtywx, UserInteractiveObjectD.mttmw);
                if (item.mtwlw != UserInteractiveObject.InteractionState.Idle
                    && mtxni.mtsbb == null)
                {
                    mtxni.mtsbb = item;
                    if (mtxnk != item)
                        ViewBase.SetInteractiveObjectToIdle(mtxnk);
                    mtxnk = item;
                    return true;
                }
                return false;
            }

            return base.HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, item);
        }

        /// <summary>
        /// Returns the nearest visible object under the ray, or null. Candidates are tested in this
        /// order: meshes, volumes, series (in parallel), walls, axes, rectangles and polygons. Each
        /// hit adds a result with its distance to mtyqk, which is then sorted ascending. For
        /// example, a mesh hit at 4.2 and a wall hit at 1.5 sort to wall then mesh, so the wall is
        /// returned.
        /// </summary>
        private object HitTest3DObjects(UserInteractiveDeviceEventArgs eventArguments, SharpDX.Ray ray)
        {
            object hitObject = null;

            List<SeriesBase3D> allSeries = this.GetAll3DSeries();
            if (mtyqk == null)
            {
                // The capacity of 10 only sets the starting size; the list grows when there are
                // more hits.
                mtyqk = new List<HitTestResult3D>(10);
            }
            else
            {
                // The list is reused across calls, so its contents stay valid only until the next
                // hit test.
                mtyqk.Clear();
            }

            // The device position is cast to int, which truncates toward zero: 120.8 becomes 120.
            Double2 devicePosition = mtqcj.mtutn;
            int x = (int)devicePosition.X;
            int y = (int)devicePosition.Y;

            // A single out variable is shared by the sequential tests below; each test overwrites
            // it before its value is used.
            float distance = 0f;

            if (m_listMeshModels != null)
            {
                foreach (MeshModel mesh in m_listMeshModels)
                {
                    // Meshes also need m_bUserInteraction, while volumes, walls, axes, rectangles
                    // and polygons below are filtered on visibility only.
                    if (mesh.m_bVisible && mesh.m_bUserInteraction)
                    {
                        if (mesh.mtyxx(x, y, ray, out distance))
                        {
                            HitTestResult3D meshResult = CreateHitTestResult(eventArguments, distance, mesh);
                            mtyqk.Add(meshResult);
                        }
                    }
                }
            }

            if (m_listVolumeModels != null)
            {
                foreach (VolumeModel volume in m_listVolumeModels)
                {
                    if (volume.m_bVisible)
                    {
                        if (volume.mtyxx(x, y, ray, out distance))
                        {
                            HitTestResult3D result = CreateHitTestResult(eventArguments, distance, volume);
                            mtyqk.Add(result);
                        }
                    }
                }
            }

            // Series results are appended from worker threads, so their position in mtyqk is not
            // fixed until the sort below.
            HitTestSeries(allSeries, mtyqk, x, y, ray, eventArguments);

            IEnumerable<WallBase> walls = GetWalls();
            foreach (WallBase wall in walls)
            {
                if (wall.m_bVisible)
                {
                    if (wall.mtyxx(x, y, ray, out distance))
                    {
                        // A wall that is hit is kept only when mtzkw, given the camera's mtysd,
                        // returns false.
                        if (!wall.mtzkw(m_camera.mtysd))
                        {
                            HitTestResult3D result = CreateHitTestResult(eventArguments, distance, wall);
                            mtyqk.Add(result);
                        }
                    }
                }
            }

            IEnumerable<Axis3DBase> axes = GetAxes();
            foreach (Axis3DBase axis in axes)
            {
                Axis3DBase.xkyil hitPart = Axis3DBase.xkyil.mttmv;
                if (axis.m_bVisible)
                {
                    // The || short-circuits: when mtyxx hits, mucqn is not called and the distance
                    // comes from mtyxx. Otherwise mucqn both tests and sets it.
                    if (axis.mtyxx(x, y, ray, out distance, out hitPart)
                        || axis.mucqn(ray, out distance))
                    {
                        HitTestResult3D result = CreateHitTestResult(eventArguments, distance, axis);
                        mtyqk.Add(result);
                    }
                }
            }

            if (m_listRectangles != null)
            {
                foreach (Rectangle3D rectangle in m_listRectangles)
                {
                    if (rectangle.m_bVisible)
                    {
                        if (rectangle.mtyxx(x, y, ray, out distance))
                        {
                            HitTestResult3D result = CreateHitTestResult(eventArguments, distance, rectangle);
                            mtyqk.Add(result);
                        }
                    }
                }
            }

            if (m_listPolygons != null)
            {
                foreach (Polygon3D polygon in m_listPolygons)
                {
                    Vector3 hitPoint;
                    if (polygon.m_bVisible)
                    {
                        if (polygon.mtyxx(x, y, ray, out distance, out hitPoint))
                        {
                            HitTestResult3D result = CreateHitTestResult(eventArguments, distance, polygon);
                            mtyqk.Add(result);
                        }
                    }
                }
            }

            // List.Sort is not a stable sort, so when two results have the same distance, which
            // one ends up first is not fixed.
            Comparison<HitTestResult3D> comparison = new Comparison<HitTestResult3D>(CompareHitTestDistance);
            mtyqk.Sort(comparison);

            // No hits at all yields null, which callers treat as "nothing under the pointer".
            if (0 < mtyqk.Count)
                hitObject = mtyqk[0].mtwun;
            else
                hitObject = null;

            return hitObject;
        }

        /// <summary>
        /// Tests every series against the ray with Parallel.ForEach, using the options in
        /// ThreadingOptions.mtpwk. Parallel.ForEach returns only after all iterations finish, so
        /// the caller sees every series hit once the method returns. Hidden series are skipped
        /// before their hit test runs.
        /// </summary>
        internal void HitTestSeries(List<SeriesBase3D> seriesList, List<HitTestResult3D> results, int x, int y, SharpDX.Ray ray, UserInteractiveDeviceEventArgs eventArguments)
        {
            // The lock object is created per call, so it only serialises this loop's own workers
            // writing to results. No other code may touch the list while the loop runs.
            object resultsLock = new object();
            Parallel.ForEach(seriesList, ThreadingOptions.mtpwk, series =>
            {
                // Each iteration has its own distance, so threads never overwrite one another's
                // value.
                float distance = 0;
                if (series.m_bVisible && series.mtyxx(x, y, ray, out distance))
                {
                    HitTestResult3D tmp = CreateHitTestResult(eventArguments, distance, series);
                    lock (resultsLock)
                    {
                        // List<T> is not thread safe, so each Add is done under the lock.
                        results.Add(tmp);
                    }
                }
            });
        }

        /// <summary>
        /// Bundles the hit object, its ray distance and the event's button state into one result
        /// for sorting and dispatch.
        /// </summary>
        internal static HitTestResult3D CreateHitTestResult(UserInteractiveDeviceEventArgs eventArguments, float distance, object hitObject)
        {
            return new HitTestResult3D()
            {
                mtwun = hitObject,
                mtwuo = distance,
                mtwup = eventArguments.ButtonsState,
            };
        }

        /// <summary>
        /// Orders results by ascending distance: 1.5 against 4.2 gives -1, equal distances give 0.
        /// If either distance is NaN, both comparisons are false and 1 is returned.
        /// </summary>
        internal static int CompareHitTestDistance(HitTestResult3D first, HitTestResult3D second)
        {
            if (first.mtwuo < second.mtwuo)
                return -1;
            else if (first.mtwuo == second.mtwuo)
                return 0;
            else
                return 1;
        }

        /// <summary>
        /// Handles a pointer move, and the first handler that returns true ends the cycle. Order:
        /// the item already holding mtxni.mtsbb, the chart title, the scroll bars, the legend box,
        /// annotations, then the nearest ray hit. After that come fallbacks for series, meshes,
        /// volumes, axis titles, walls and rectangles. Returns false if chart or mtucu is null. If
        /// the base handler returns true, this method stops and returns false.
        /// </summary>
        protected override bool UserInteractiveDeviceMoved(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            if (chart == null || mtucu == null)
                return false;

            bool bDeviceIsOutsideGraphArea = (m_bUserInteractiveDeviceIsOverGraph == false);

            Double2 devicePosition = mtqcj.mtutn;
            int x = (int)devicePosition.X;
            int y = (int)devicePosition.Y;
            // The ray is rebuilt from the truncated position before anything else, so the hit test
            // and a later button-down both use this move's ray.
            mtywx = mtzip(new SharpDX.Vector2((float)x, (float)y));

            if (base.UserInteractiveDeviceMoved(eventArguments, eventType, chart))
                return false;

            UserInteractiveObject currentCycleInteractionItem = null;
            // An item that holds the claim and is in an active state (not IdleOver, Idle or
            // Release) gets the move first. It is then left out of the checks further down, so it
            // does not get the same move twice.
            if (mtxni.mtsbb is UserInteractiveObject)
            {
                UserInteractiveObject activeItem = mtxni.mtsbb as UserInteractiveObject;
                if (activeItem.mtwlw != UserInteractiveObject.InteractionState.IdleOver
                    && activeItem.mtwlw != UserInteractiveObject.InteractionState.Idle
                    && activeItem.mtwlw != UserInteractiveObject.InteractionState.Release)
                {
                    currentCycleInteractionItem = activeItem;

                    bool bResult = false;

                    // Axes, walls, series, meshes and volumes get the overload with the event type
                    // and mttmw. Any other item type uses the overload that takes false for the
                    // outside-graph flag.
                    if (activeItem is Axis3DBase)
                        bResult = HandleDeviceMoveAction(eventArguments, eventType, activeItem, UserInteractiveObjectD.mttmw);
                    else if (activeItem is WallBase)
                        bResult = HandleDeviceMoveAction(eventArguments, eventType, activeItem, UserInteractiveObjectD.mttmw);
                    else if (activeItem is SeriesBase3D)
                        bResult = HandleDeviceMoveAction(eventArguments, eventType, activeItem, UserInteractiveObjectD.mttmw);
                    else if (activeItem is MeshModel)
                        bResult = HandleDeviceMoveAction(eventArguments, eventType, activeItem, UserInteractiveObjectD.mttmw);
                    else if (activeItem is VolumeModel)
                        bResult = HandleDeviceMoveAction(eventArguments, eventType, activeItem, UserInteractiveObjectD.mttmw);
                    else
                        bResult = HandleDeviceMoveAction(eventArguments, false, activeItem);

                    if (bResult)
                        return true;

                    // The active item declined the move, so the claim is released and the items
                    // below may take it.
                    mtxni.mtsbb = null;
                }
                else
                {
                    // Only Idle drops the claim here; an item in IdleOver or Release keeps
                    // mtxni.mtsbb.
                    if (activeItem.mtwlw == UserInteractiveObject.InteractionState.Idle)
                        mtxni.mtsbb = null;
                }
            }

            // The casts to object make this a reference comparison between the title and the
            // active item.
            if (mtqcj.m_title.m_bVisible && mtqcj.m_title.m_bUserInteraction && (object)currentCycleInteractionItem != (object)mtqcj.m_title)
                if (HandleDeviceMoveAction(eventArguments, bDeviceIsOutsideGraphArea, mtqcj.m_title))
                    return true;

            if (HandleHorizontalScrollBarsDeviceMove(eventArguments, bDeviceIsOutsideGraphArea, currentCycleInteractionItem))
                return true;
            if (HandleVerticalScrollBarsDeviceMove(eventArguments, bDeviceIsOutsideGraphArea, currentCycleInteractionItem))
                return true;

            List<SeriesBase3D> allSeries = GetAll3DSeries();
            // mtxgb and mtxgc are cleared on every move before the legend is evaluated, even when
            // the legend is hidden.
            if (m_legendBox3D != null)
            {
                m_legendBox3D.mtxgb = null;
                m_legendBox3D.mtxgc = null;

                if (m_legendBox3D.m_bVisible && m_legendBox3D.m_bUserInteraction
                    && m_legendBox3D != currentCycleInteractionItem)
                {
                    bool bForceUpdate = false;

                    // Hover pass: each series' legend entry is tested at (x, y) with mtxkk. Only
                    // the first hit is highlighted, because bHovered blocks later matches even if
                    // entries overlap. Every other entry, and its owner series, gets the highlight
                    // set to false.
                    if (m_legendBox3D.LegendBoxTitleStateUpdateEnabled())
                    {
                        bool bHovered = false;
                        m_legendBox3D.mtxgn = false;

                        foreach (SeriesBase3D series in allSeries)
                        {
                            // Each series is treated as its own legend entry, and mtxkj gives the
                            // owning series whose highlight flag mtwmn is tracked.
                            LegendBoxObject legendObject = (LegendBoxObject)series;
                            bool bOldHighlight = false;
                            bool bNewHighlight = false;

                            SeriesBase3D ownerSeries = legendObject.mtxkj as SeriesBase3D;
                            if (ownerSeries != null)
                            {
                                bOldHighlight = ownerSeries.mtwmn;
                                IHighlightingItemInt highlightingItem = ownerSeries as IHighlightingItemInt;

                                if (!bHovered && legendObject.mtxkk(x, y, m_legendBox3D, this))
                                {
                                    if (legendObject is IHighlightingItemInt)
                                        (legendObject as IHighlightingItemInt).muegs(true);
                                    if (highlightingItem != null)
                                        highlightingItem.muegu(true);

                                    bForceUpdate = true;
                                    bHovered = true;
                                }
                                else
                                {
                                    if (legendObject is IHighlightingItemInt)
                                        (legendObject as IHighlightingItemInt).muegs(false);
                                    if (highlightingItem != null)
                                        highlightingItem.muegu(false);

                                    // A change in the owner's flag forces a legend update even
                                    // though the pointer is not over this entry.
                                    if (bOldHighlight != ownerSeries.mtwmn)
                                        bForceUpdate = true;
                                }

                                bNewHighlight = ownerSeries.mtwmn;
                            }

                            // For a null owner both flags stay false, so UpdateLegendHighlight is
                            // not called.
                            if (bOldHighlight != bNewHighlight)
                                UpdateLegendHighlight(bNewHighlight, ownerSeries);
                        }

                        // While hovering an entry the legend stores its state in mtwlx, sets mtxgn
                        // and mtwly, and claims the input if it is unclaimed. It then ends the
                        // cycle before annotations and hit testing.
                        if (bHovered)
                        {
                            m_legendBox3D.mtwlx = m_legendBox3D.mtwlw;
                            m_legendBox3D.mtxgn = true;
                            if (mtxni.mtsbb == null)
                                mtxni.mtsbb = m_legendBox3D;

                            m_legendBox3D.mtwly = true;

                            return true;
                        }
                    }
                    
                    // When the hover pass ran, it already reset mtxgn to false. So this clean-up
                    // only acts when the pass was skipped, the highlight is still flagged and the
                    // legend is Idle: it clears the highlight on every owner series once.
                    if (m_legendBox3D.mtxgn
                        && m_legendBox3D.mtwlw == UserInteractiveObject.InteractionState.Idle)
                    {
                        foreach (SeriesBase3D series in allSeries)
                        {
                            SeriesBase3D ownerSeries = ((LegendBoxObject)series).mtxkj as SeriesBase3D;
                            if (ownerSeries != null)
                            {
                                IHighlightingItemInt highlightingItem = ownerSeries as IHighlightingItemInt;
                                if (highlightingItem != null)
                                    highlightingItem.muegu(false);
                            }
                        }
                        m_legendBox3D.mtxgn = false;
                    }

                    // The legend's scroll bars are tried before the legend box itself; either one
                    // handling the move marks the legend with mtwly if a highlight changed.
                    if (HandleDeviceMoveOnLegendBoxScrollBars(m_legendBox3D, eventArguments, bDeviceIsOutsideGraphArea))
                    {
                        if (bForceUpdate)
                            m_legendBox3D.mtwly = true;

                        return true;
                    }

                    if (HandleDeviceMoveAction(eventArguments, bDeviceIsOutsideGraphArea, m_legendBox3D))
                    {
                        if (bForceUpdate)
                            m_legendBox3D.mtwly = true;

                        return true;
                    }

                    // A highlight change alone also ends the cycle, so no other item gets this
                    // move.
                    if (bForceUpdate)
                        return true;
                }
            }

            // Annotations are walked from the last in the list to the first, so later annotations
            // get the move before earlier ones.
            for (int i = m_listAnnotations.Count - 1; 0 <= i; i--)
            {
                Annotation3D annotation = m_listAnnotations[i];
                if (annotation.m_bVisible
                    && annotation != currentCycleInteractionItem)
                {
                    if (HandleDeviceMoveAction(eventArguments, bDeviceIsOutsideGraphArea, annotation))
                        return true;
                }
            }

            // The nearest hit object is offered the move first, with mttmu. If it accepts and
            // mtxnj is a different object, mtxnj is set to idle.
            UserInteractiveObject hitObject = HitTest3DObjects(eventArguments, mtywx) as UserInteractiveObject;

            if (hitObject != null
                && HandleDeviceMoveAction(eventArguments, eventType, hitObject, UserInteractiveObjectD.mttmu))
            {
                if (mtxnj != null
                    && mtxnj != (object)hitObject)
                {
                    ViewBase.SetInteractiveObjectToIdle(mtxnj as UserInteractiveObject);
                }

                return true;
            }

            // The fallback loops give mttmu to the object the ray hit and mttmv to all others. If
            // the hit object declined above, it can be offered the move a second time here.
            foreach (SeriesBase3D series in allSeries)
            {
                UserInteractiveObjectD hitState = UserInteractiveObjectD.mttmv;
                if (hitObject == series)
                    hitState = UserInteractiveObjectD.mttmu;

                if (series.m_bVisible && series != currentCycleInteractionItem)
                    if (HandleDeviceMoveAction(eventArguments, eventType, series, hitState))
                        return true;
            }

            if (m_listMeshModels != null)
            {
                foreach (MeshModel mesh in m_listMeshModels)
                {
                    if (mesh.m_bVisible && mesh != currentCycleInteractionItem)
                    {
                        UserInteractiveObjectD hitState = UserInteractiveObjectD.mttmv;
                        if (hitObject == mesh)
                            hitState = UserInteractiveObjectD.mttmu;

                        if (HandleDeviceMoveAction(eventArguments, eventType, mesh, hitState))
                            return true;
                    }
                }
            }

            if (m_listVolumeModels != null)
            {
                foreach (VolumeModel volume in m_listVolumeModels)
                {
                    if (volume.m_bVisible && volume != currentCycleInteractionItem)
                    {
                        UserInteractiveObjectD hitState = UserInteractiveObjectD.mttmv;
                        if (hitObject == volume)
                            hitState = UserInteractiveObjectD.mttmu;

                        if (HandleDeviceMoveAction(eventArguments, eventType, volume, hitState))
                            return true;
                    }
                }
            }

            // Axis titles are not hit tested here; each interactive title gets the move with
            // mttmw, in the order the list builds them.
            List<AxisTitle3D> axisTitles = GetInteractiveAxisTitles(currentCycleInteractionItem);
            foreach (AxisTitle3D title in axisTitles)
            {
                UserInteractiveObjectD hitState = UserInteractiveObjectD.mttmw;
                if (HandleDeviceMoveAction(eventArguments, eventType, title, hitState))
                    return true;
            }

            IEnumerable<WallBase> walls = GetWalls();
            foreach (WallBase wall in walls)
            {
                UserInteractiveObjectD hitState = UserInteractiveObjectD.mttmv;
                if (hitObject == wall)
                    hitState = UserInteractiveObjectD.mttmu;

                // The hit state is set for every wall, but hidden walls and the active item are
                // skipped before the call.
                if (wall.m_bVisible && wall != currentCycleInteractionItem)
                    if (HandleDeviceMoveAction(eventArguments, eventType, wall, hitState))
                        return true;
            }

            if (m_listRectangles != null)
            {
                foreach (Rectangle3D rectangle in m_listRectangles)
                {
                    UserInteractiveObjectD hitState = UserInteractiveObjectD.mttmv;
                    if (hitObject == rectangle)
                        hitState = UserInteractiveObjectD.mttmu;

                    if (rectangle.m_bVisible && rectangle != currentCycleInteractionItem)
                        if (HandleDeviceMoveAction(eventArguments, eventType, rectangle, hitState))
                            return true;
                }
            }

            // No item handled the move.
            return false;
        }

        /// <summary>
        /// Collects the titles of the primary then secondary X, Y and Z axes, up to six. A title is
        /// included only when its axis exists and is visible, and the title exists, is visible,
        /// takes user interaction and is not excludedItem. This order sets their priority in the
        /// move handler.
        /// </summary>
        private List<AxisTitle3D> GetInteractiveAxisTitles(UserInteractiveObject excludedItem)
        {
            List<AxisTitle3D> titles = new List<AxisTitle3D>(6);

            if (m_XAxisPrimary3D != null
                && m_XAxisPrimary3D.m_bVisible
                && m_XAxisPrimary3D.Title != null)
            {
                AxisTitle3D title = m_XAxisPrimary3D.Title;
                if (title.m_bVisible && title.m_bUserInteraction)
                {
                    if (title != excludedItem)
                    {
                        titles.Add(title);
                    }
                }
            }

            if (m_YAxisPrimary3D != null
                && m_YAxisPrimary3D.m_bVisible
                && m_YAxisPrimary3D.Title != null)
            {
                AxisTitle3D title = m_YAxisPrimary3D.Title;
                if (title.m_bVisible && title.m_bUserInteraction)
                {
                    if (title != excludedItem)
                    {
                        titles.Add(title);
                    }
                }
            }

            if (m_ZAxisPrimary3D != null
                && m_ZAxisPrimary3D.m_bVisible
                && m_ZAxisPrimary3D.Title != null)
            {
                AxisTitle3D title = m_ZAxisPrimary3D.Title;
                if (title.m_bVisible && title.m_bUserInteraction)
                {
                    if (title != excludedItem)
                    {
                        titles.Add(title);
                    }
                }
            }

            if (m_XAxisSecondary3D != null
                && m_XAxisSecondary3D.m_bVisible
                && m_XAxisSecondary3D.Title != null)
            {
                AxisTitle3D title = m_XAxisSecondary3D.Title;
                if (title.m_bVisible && title.m_bUserInteraction)
                {
                    if (title != excludedItem)
                    {
                        titles.Add(title);
                    }
                }
            }

            if (m_YAxisSecondary3D != null
                && m_YAxisSecondary3D.m_bVisible
                && m_YAxisSecondary3D.Title != null)
            {
                AxisTitle3D title = m_YAxisSecondary3D.Title;
                if (title.m_bVisible && title.m_bUserInteraction)
                {
                    if (title != excludedItem)
                    {
                        titles.Add(title);
                    }
                }
            }

            if (m_ZAxisSecondary3D != null
                && m_ZAxisSecondary3D.m_bVisible
                && m_ZAxisSecondary3D.Title != null)
            {
                AxisTitle3D title = m_ZAxisSecondary3D.Title;
                if (title.m_bVisible && title.m_bUserInteraction)
                {
                    if (title != excludedItem)
                    {
                        titles.Add(title);
                    }
                }
            }

            return titles;
        }

        /// <summary>
        /// A null series is ignored. Callers reach this only inside the branch that has already
        /// checked m_legendBox3D for null.
        /// </summary>
        private void UpdateLegendHighlight(bool highlight, SeriesBase3D series)
        {
            if (series != null)
            {
                m_legendBox3D.mtyjt(highlight, series);
            }
        }

        /// <summary>
        /// If a wheel action is set and the nearest hit is an axis that mucqn also confirms, that
        /// axis is panned or zoomed and claims the input. PanAll and ZoomAll apply the same step to
        /// the primary and secondary axes of the hit axis's dimension. Otherwise the wheel goes to
        /// the base handler when no item holds mtxnk. If one does, it goes to that item when it is
        /// active or is an annotation with mtwlz set.
        /// </summary>
        public override bool WheelScrolled(UserInteractiveDeviceEventArgs eventArguments, LightningChart chart)
        {
            if (chart == null)
            {
                return false;
            }

            bool bDeviceIsOutsideGraphArea = (m_bUserInteractiveDeviceIsOverGraph == false);

            if (m_zoomPanOptions.m_mouseWheelAction != AxisWheelAction.None)
            {
                Double2 devicePosition = mtqcj.mtutn;
                int x = (int)devicePosition.X;
                int y = (int)devicePosition.Y;
                // The ray is rebuilt here too, so mtywx matches the pointer position at the time
                // of the scroll.
                mtywx = mtzip(new SharpDX.Vector2((float)x, (float)y));
                UserInteractiveObject hitObject = HitTest3DObjects(eventArguments, mtywx) as UserInteractiveObject;

                if (hitObject != null && hitObject is Axis3DBase)
                {
                    Axis3DBase axis = hitObject as Axis3DBase;

                    float distance = 0.0f;
                    // The hit test can pick an axis through mtyxx alone, so mucqn is checked again
                    // before any wheel action is applied.
                    if (axis.mucqn(mtywx, out distance))
                    {
                        // Only a positive Delta counts as scrolling up; a Delta of zero is treated
                        // as down.
                        bool bScrolledUp = (0.0 < eventArguments.Delta);

                        if (m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.Pan)
                        {
                            PanAxisByWheel(bScrolledUp, axis);
                            mtxni.mtsbb = axis;
                            return true;
                        }
                        else if (m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.PanAll)
                        {
                            if (axis is AxisX3D)
                            {
                                PanAxisByWheel(bScrolledUp, m_XAxisPrimary3D);
                                PanAxisByWheel(bScrolledUp, m_XAxisSecondary3D);
                            }
                            else if (axis is AxisY3D)
                            {
                                PanAxisByWheel(bScrolledUp, m_YAxisPrimary3D);
                                PanAxisByWheel(bScrolledUp, m_YAxisSecondary3D);
                            }
                            else if (axis is AxisZ3D)
                            {
                                PanAxisByWheel(bScrolledUp, m_ZAxisPrimary3D);
                                PanAxisByWheel(bScrolledUp, m_ZAxisSecondary3D);
                            }
                            mtxni.mtsbb = axis;
                            return true;
                        }
                        else if (m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.Zoom)
                        {
                            // mucqp gives the cursor's position along the axis, which becomes the
                            // fixed point of the zoom.
                            ZoomAxisByWheel(bScrolledUp, axis, axis.mucqp(mtywx));
                            mtxni.mtsbb = axis;
                            return true;
                        }
                        else if (m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.ZoomAll)
                        {
                            // The position is worked out once from the hit axis and shared by both
                            // axes of that dimension.
                            float zoomPosition = axis.mucqp(mtywx);
                            if (axis is AxisX3D)
                            {
                                ZoomAxisByWheel(bScrolledUp, m_XAxisPrimary3D, zoomPosition);
                                ZoomAxisByWheel(bScrolledUp, m_XAxisSecondary3D, zoomPosition);
                            }
                            else if (axis is AxisY3D)
                            {
                                ZoomAxisByWheel(bScrolledUp, m_YAxisPrimary3D, zoomPosition);
                                ZoomAxisByWheel(bScrolledUp, m_YAxisSecondary3D, zoomPosition);
                            }
                            else if (axis is AxisZ3D)
                            {
                                ZoomAxisByWheel(bScrolledUp, m_ZAxisPrimary3D, zoomPosition);
                                ZoomAxisByWheel(bScrolledUp, m_ZAxisSecondary3D, zoomPosition);
                            }
                            mtxni.mtsbb = axis;
                            return true;
                        }
                    }
                }
            }

            // The base handler gets the wheel first only when no item holds mtxnk.
            if (mtxnk == null
                && base.WheelScrolled(eventArguments, chart))
            {
                return true;
            }


            // If mtzic is set, the mtxnk item is not consulted and false is returned.
            if (!mtzic && mtxnk != null)
            {
                UserInteractiveObject activeItem = mtxnk;
                bool bReactsToWheel = ((activeItem.mtwlw != UserInteractiveObject.InteractionState.IdleOver
                    && activeItem.mtwlw != UserInteractiveObject.InteractionState.Idle));
                    
                if (activeItem is Annotation3D)
                {
                    // An annotation with mtwlz reacts to the wheel even while in Idle or IdleOver.
                    bReactsToWheel |= (activeItem as Annotation3D).mtwlz;
                }

                if (bReactsToWheel)
                {
                    activeItem.muegv(eventArguments, UserInteractiveDeviceEventType.WheelScrolled, UserInteractiveObjectD.mttmw, false, bDeviceIsOutsideGraphArea, false);

                    // The item claims the input only if the wheel leaves it in a non-Idle state;
                    // otherwise false is returned.
                    if (activeItem.mtwlw != UserInteractiveObject.InteractionState.Idle)
                    {
                        if (mtxni.mtsbb == null)
                            mtxni.mtsbb = activeItem;
                        return true;
                    }
                }
                else
                {
                    if (base.WheelScrolled(eventArguments, chart))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Shifts the axis by 1% of its span while keeping the span. Scrolling up lowers both ends:
        /// a range of 0..50 becomes -0.5..49.5, and scrolling down makes it 0.5..50.5. After
        /// SetRange, mucua is given the old limits.
        /// </summary>
        private void PanAxisByWheel(bool scrolledUp, Axis3DBase axis)
        {
            // Both m_bUserInteraction and m_bAllowMouseScrolling must be set, or the axis is left
            // as it is.
            if (!axis.m_bUserInteraction || !axis.m_bAllowMouseScrolling)
                return;

            int direction = scrolledUp ? -1 : 1;
            double oldMinimum = axis.m_dMinimum;
            double oldMaximum = axis.m_dMaximum;
            double range = axis.m_dMaximum - axis.m_dMinimum;

            double newMinimum = axis.m_dMinimum + direction * range / 100.0;

            // The counter mtuvg is raised under the mtutv lock before SetRange and lowered after
            // it, so it is non-zero while the range change is in progress.
            lock (mtqcj.mtutv)
                ++mtqcj.mtuvg;

            axis.SetRange(newMinimum, newMinimum + range);
            axis.mucua(oldMinimum, oldMaximum);

            lock (mtqcj.mtutv)
                --mtqcj.mtuvg;
        }

        /// <summary>
        /// Zooms around the cursor position, given in the same units as the view dimension of this
        /// axis (width for X, height for Y, depth otherwise). relativePosition = (half - position)
        /// / length: with length 100, position 0 gives 0.5 and position -50 gives 1.0. Linear axes
        /// scale the value range by the zoom factor around the value mucqd returns for the cursor.
        /// Other scale types scale the coordinate span and convert both ends back to values with
        /// mucqd.
        /// </summary>
        private void ZoomAxisByWheel(bool zoomIn, Axis3DBase axis, double position)
        {
            if (!axis.m_bUserInteraction || !axis.m_bAllowMouseScaling)
                return;

            double zoomFactor = m_zoomPanOptions.m_dZoomFactor;
            double axisLength = 0.0;
            if (axis.m_dimension == AxisDimension3D.X)
                axisLength = m_dimensions.m_dWidth;
            else if (axis.m_dimension == AxisDimension3D.Y)
                axisLength = m_dimensions.m_dHeight;
            else
                axisLength = m_dimensions.m_dDepth;
            double halfLength = axisLength / 2;


            double newMinimum = 0.0, newMaximum = 0.0;

            if (axis.m_scaleType == AxisScaleType.Linear)
            {
                double relativePosition = (halfLength - position) / axisLength;
                double range = axis.m_dMaximum - axis.m_dMinimum;
                // Zooming in divides the range and zooming out multiplies it. With range 100 and
                // factor 2, zooming in gives 50 and zooming out gives 200.
                double newRange = zoomIn ? (range / zoomFactor) : (range * zoomFactor);
                double center = axis.mucqd(position, axisLength);

                // On a reversed axis the offsets swap sides, so the value range mirrors the
                // non-reversed case around the cursor value.
                if (axis.m_bReversed)
                {
                    newMinimum = center + newRange * (1.0 - relativePosition);
                    newMaximum = center - newRange * (relativePosition);
                }
                else
                {
                    // With a cursor value of 50, relativePosition 0.5 and newRange 50, the new
                    // range is 25..75. With relativePosition 1.0 the minimum lands exactly on the
                    // cursor value.
                    newMinimum = center - newRange * (1.0 - relativePosition);
                    newMaximum = center + newRange * (relativePosition);
                }

                lock (mtqcj.mtutv)
                    ++mtqcj.mtuvg;

                axis.SetRange(newMinimum, newMaximum);

                lock (mtqcj.mtutv)
                    --mtqcj.mtuvg;
            }
            else
            {
                double relativePosition = (halfLength - position) / axisLength;
                // The coordinate span is scaled instead of the value range. With length 100,
                // position 0 and factor 2, zooming in gives a span of 50 from -25 to 25, and mucqd
                // converts each end to a value.
                double factor = zoomIn ? (1.0 / zoomFactor) : zoomFactor;
                double newLength = axisLength * factor;
                double startCoordinate = position - (1.0 - relativePosition) * newLength;
                double endCoordinate = startCoordinate + newLength;

                newMinimum = axis.mucqd(startCoordinate, axisLength);
                newMaximum = axis.mucqd(endCoordinate, axisLength);

                lock (mtqcj.mtutv)
                    ++mtqcj.mtuvg;

                // A reversed axis gets its two mapped limits swapped before SetRange.
                if (!axis.m_bReversed)
                    axis.SetRange(newMinimum, newMaximum);
                else
                    axis.SetRange(newMaximum, newMinimum);

                lock (mtqcj.mtutv)
                    --mtqcj.mtuvg;
            }
        }

        #endregion

        #region Methods (Serialization)
        
        /// <summary>
        /// Runs after deserialization, in the order shown. It creates fresh wall lists, resets the
        /// palette to mtrbe, zeroes the vectors and sets no button action. mtzbe is set to
        /// double.MinValue in every coordinate and the frame box is rebuilt from m_frameBoxInt.
        /// Last, the six wall fields are put into mtzan and each is given this view through muegn;
        /// mtzam stays empty.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            mtzam = new List<WallBase>();
            mtzan = new List<WallBase>();
            mtzay = SeriesPalette3D.mtrbe;

            mtzaz = new Vector3();
            mtzba = new Vector3();

            mtzbd = UserInteractiveDeviceButtonAction3D.None;
            mtzbe = new PointDouble3D(double.MinValue, double.MinValue, double.MinValue);

            mtzbl = new PointDouble3D();
            mtzbm = new PointDouble3D();

            mtzbk = new FrameBoxD(this, m_frameBoxInt);

            // mtzan gets the walls in the order bottom, top, left, right, back, front, which is
            // the order GetWalls-based loops may see them in if they read this list.
            mtzan.Add(m_wallBottom);
            mtzan.Add(m_wallTop);
            mtzan.Add(m_wallLeft);
            mtzan.Add(m_wallRight);
            mtzan.Add(m_wallBack);
            mtzan.Add(m_wallFront);
            m_wallBottom.muegn(this);
            m_wallTop.muegn(this);
            m_wallLeft.muegn(this);
            m_wallRight.muegn(this);
            m_wallFront.muegn(this);
            m_wallBack.muegn(this);
        }

        #endregion
    }
}
