/*
 * Gathers wireframe meshes for the visible 3D axes and computes the anchor points that place a
 * planar axis line, its start and end quads, ticks and corner zone in 3D space. mtvkn visits the
 * six axes of m_view3D in a fixed order and lets mtvkr produce each axis's pieces through five out
 * parameters. It sorts those pieces into three groups and returns them concatenated in one list,
 * with its work bracketed by two mtter calls. mtvko is pure geometry: from an axis, its relative
 * start and end points and a plane, it derives every output point by offsets along the axis and
 * along one outward direction. Beyond its arguments, it reads only the axis settings and
 * m_view3D's zoom-pan options.
 */
using System;
using System.Collections.Generic;

using Vector3 = SharpDX.Vector3;

namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LanneRen : System.Windows.Controls.ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Collects the wireframe meshes of the visible 3D axes.
        /// </summary>
        private void mtvkn(out List<jjkoa> meshes)
        {
            // These m_rd calls run in this order before any axis is visited, with the two mudvt
            // calls fed from mtuqb.m_camera, so every mtvkr call below comes after them.
            m_rd.mudzf();
            m_rd.mudvt(jjkmb.mtsgc, mtuqb.m_camera.mtysb);
            m_rd.mudvt(jjkmb.mtsgd, mtuqb.m_camera.mtyse);
            // Opens a pair with the mtter call at the end of the method: both pass jjklw.mtsca,
            // here with jjkly.mtrbe and there with jjkly.mtsft. An exception thrown by any call in
            // between leaves the closing call unexecuted.
            m_rd.mtter(jjklw.mtsca, jjkly.mtrbe);
            m_rd.mtyqq(mtuqb.mtzid);

            // Three groups, each filled from all six axes regardless of the dimension in its name.
            // wireframeX takes every first mtvkr output and becomes the returned list, wireframeZ
            // takes the third and second outputs, and wireframeText takes the fifth and fourth.
            List<jjkoa> wireframeX = new List<jjkoa>();
            List<jjkoa> wireframeY = new List<jjkoa>();
            List<jjkoa> wireframeZ = new List<jjkoa>();
            List<jjkoa> wireframeText = new List<jjkoa>();

            // Receivers for mtvkr's out parameters, reused for every axis. Out arguments must be
            // assigned by the callee, so each call overwrites all five and nothing from one axis
            // carries into the next; the null checks only cover outputs the callee left null.
            jjkoa wireframeZTitle = null;
            List<jjkoa> wireframeYTitlePath = null;
            jjkoa wireframeYTitle = null;
            List<jjkoa> wireframeXTitlePath = null;

            // Axes are visited as X primary, X secondary, Y primary, Y secondary, Z primary, Z
            // secondary, and that order is kept inside every group. A hidden axis adds nothing,
            // and mtvkr is not called for it.
            if (m_view3D.m_XAxisPrimary3D.m_bVisible)
            {
                // Each non-null output is routed to its group, with list outputs added by AddRange
                // and single meshes by Add. Within a group, an axis's list always lands before its
                // single mesh.
                mtvkr(m_view3D.m_XAxisPrimary3D, out wireframeY, out wireframeZTitle, out wireframeYTitlePath, out wireframeYTitle, out wireframeXTitlePath);
                if (wireframeY != null)
                {
                    wireframeX.AddRange(wireframeY);
                }
                if (wireframeYTitlePath != null)
                {
                    wireframeZ.AddRange(wireframeYTitlePath);
                }
                if (wireframeZTitle != null)
                {
                    wireframeZ.Add(wireframeZTitle);
                }
                if (wireframeXTitlePath != null)
                {
                    wireframeText.AddRange(wireframeXTitlePath);
                }
                if (wireframeYTitle != null)
                {
                    wireframeText.Add(wireframeYTitle);
                }
            }
            // Same routing as the primary X axis. When both X axes are visible, the primary's
            // pieces precede the secondary's in every group.
            if (m_view3D.m_XAxisSecondary3D.m_bVisible)
            {
                mtvkr(m_view3D.m_XAxisSecondary3D, out wireframeY, out wireframeZTitle, out wireframeYTitlePath, out wireframeYTitle, out wireframeXTitlePath);
                if (wireframeY != null)
                {
                    wireframeX.AddRange(wireframeY);
                }
                if (wireframeYTitlePath != null)
                {
                    wireframeZ.AddRange(wireframeYTitlePath);
                }
                if (wireframeZTitle != null)
                {
                    wireframeZ.Add(wireframeZTitle);
                }
                if (wireframeXTitlePath != null)
                {
                    wireframeText.AddRange(wireframeXTitlePath);
                }
                if (wireframeYTitle != null)
                {
                    wireframeText.Add(wireframeYTitle);
                }
            }
            // The six blocks route identically, so a change to the routing has to be made in all
            // of them to keep the groups aligned.
            if (m_view3D.m_YAxisPrimary3D.m_bVisible)
            {
                mtvkr(m_view3D.m_YAxisPrimary3D, out wireframeY, out wireframeZTitle, out wireframeYTitlePath, out wireframeYTitle, out wireframeXTitlePath);
                if (wireframeY != null)
                {
                    wireframeX.AddRange(wireframeY);
                }
                if (wireframeYTitlePath != null)
                {
                    wireframeZ.AddRange(wireframeYTitlePath);
                }
                if (wireframeZTitle != null)
                {
                    wireframeZ.Add(wireframeZTitle);
                }
                if (wireframeXTitlePath != null)
                {
                    wireframeText.AddRange(wireframeXTitlePath);
                }
                if (wireframeYTitle != null)
                {
                    wireframeText.Add(wireframeYTitle);
                }
            }
            if (m_view3D.m_YAxisSecondary3D.m_bVisible)
            {
                mtvkr(m_view3D.m_YAxisSecondary3D, out wireframeY, out wireframeZTitle, out wireframeYTitlePath, out wireframeYTitle, out wireframeXTitlePath);
                if (wireframeY != null)
                {
                    wireframeX.AddRange(wireframeY);
                }
                if (wireframeYTitlePath != null)
                {
                    wireframeZ.AddRange(wireframeYTitlePath);
                }
                if (wireframeZTitle != null)
                {
                    wireframeZ.Add(wireframeZTitle);
                }
                if (wireframeXTitlePath != null)
                {
                    wireframeText.AddRange(wireframeXTitlePath);
                }
                if (wireframeYTitle != null)
                {
                    wireframeText.Add(wireframeYTitle);
                }
            }
            // The Z axes come last, so their first outputs sit immediately before the wireframeZ
            // group in the returned list.
            if (m_view3D.m_ZAxisPrimary3D.m_bVisible)
            {
                mtvkr(m_view3D.m_ZAxisPrimary3D, out wireframeY, out wireframeZTitle, out wireframeYTitlePath, out wireframeYTitle, out wireframeXTitlePath);
                if (wireframeY != null)
                {
                    wireframeX.AddRange(wireframeY);
                }
                if (wireframeYTitlePath != null)
                {
                    wireframeZ.AddRange(wireframeYTitlePath);
                }
                if (wireframeZTitle != null)
                {
                    wireframeZ.Add(wireframeZTitle);
                }
                if (wireframeXTitlePath != null)
                {
                    wireframeText.AddRange(wireframeXTitlePath);
                }
                if (wireframeYTitle != null)
                {
                    wireframeText.Add(wireframeYTitle);
                }
            }
            if (m_view3D.m_ZAxisSecondary3D.m_bVisible)
            {
                mtvkr(m_view3D.m_ZAxisSecondary3D, out wireframeY, out wireframeZTitle, out wireframeYTitlePath, out wireframeYTitle, out wireframeXTitlePath);
                if (wireframeY != null)
                {
                    wireframeX.AddRange(wireframeY);
                }
                if (wireframeYTitlePath != null)
                {
                    wireframeZ.AddRange(wireframeYTitlePath);
                }
                if (wireframeZTitle != null)
                {
                    wireframeZ.Add(wireframeZTitle);
                }
                if (wireframeXTitlePath != null)
                {
                    wireframeText.AddRange(wireframeXTitlePath);
                }
                if (wireframeYTitle != null)
                {
                    wireframeText.Add(wireframeYTitle);
                }
            }

            // Concatenation fixes the final order: every axis's first output, then the wireframeZ
            // group, then the wireframeText group. Example: with only X primary visible and all
            // outputs non-null, the result is its first list, its third list, its second mesh, its
            // fifth list and its fourth mesh.
            if (wireframeZ != null)
            {
                wireframeX.AddRange(wireframeZ);
            }
            if (wireframeText != null)
            {
                wireframeX.AddRange(wireframeText);
            }

            // The caller receives a newly built list, which is empty rather than null when no axis
            // is visible. It is assigned before the closing mtter call.
            meshes = wireframeX;
            // Closes the mtter pair opened before the axes were visited.
            m_rd.mtter(jjklw.mtsca, jjkly.mtsft);
        }

        #region utilities
        /// <summary>
        /// Returns relative location for planar axis with title, dimension and position relative to the axis line.
        /// </summary>
        private void mtvko(
            ElvaRo.WPF.ChartingMVVM.Axes.Axis3DBase axis,
            Vector3 relativeAxisStart,
            Vector3 relativeAxisEnd,
            Plane3D plane,
            float titleThickness,
            float spaceBeforeScaleIncrement,
            float majorTickHeight,
            float majorTickOffset,
            float minorTickHeight,
            float minorTickOffset,
            out Vector3 axisStart,
            out Vector3 axisEnd,
            out Vector3 axisStartOut,
            out Vector3 axisEndOut,
            out Vector3 titleStart,
            out Vector3 titleEnd,
            out Vector3 spaceBeforeScaleStart,
            out Vector3 spaceBeforeScaleEnd,
            out Vector3 scaleStart,
            out Vector3 scaleEnd,
            out Vector3 outerMajorTickStart,
            out Vector3 innerMajorTickStart,
            out Vector3 majorTickStart,
            out Vector3 majorTickEnd,
            out Vector3 minorTickStart,
            out Vector3 minorTickEnd,
            out Vector3 cornerStart,
            out Vector3 corner)
        {
            // Every out vector starts at zero so that every branch can return with all outputs
            // assigned. Each branch sets only the components it needs: the tick vectors get a
            // single component, and corner components that a branch leaves unset stay zero. A
            // plane and dimension pairing with no branch, such as XZ with a Y axis, returns all
            // zeros.
            axisStart = new Vector3();
            axisEnd = new Vector3();
            axisStartOut = new Vector3();
            axisEndOut = new Vector3();
            titleStart = new Vector3();
            titleEnd = new Vector3();
            spaceBeforeScaleStart = new Vector3();
            spaceBeforeScaleEnd = new Vector3();
            scaleStart = new Vector3();
            scaleEnd = new Vector3();
            outerMajorTickStart = new Vector3();
            innerMajorTickStart = new Vector3();
            majorTickStart = new Vector3();
            majorTickEnd = new Vector3();
            minorTickStart = new Vector3();
            minorTickEnd = new Vector3();
            cornerStart = new Vector3();
            corner = new Vector3();

            // Both tick offsets are moved out by the same spaceBeforeScaleIncrement that shifts
            // the axis line, so the ticks stay clear of the added space. Only the local copies
            // change; the caller's values are untouched.
            majorTickOffset += spaceBeforeScaleIncrement;
            minorTickOffset += spaceBeforeScaleIncrement;

            //alignment offsets
            float majorTickHeightAlignment = 0;
            // Alignment moves a tick within the title band: Center adds half of titleThickness,
            // Far adds all of it, and any other alignment or a null style adds nothing. Example:
            // titleThickness 4 with Center gives 2.
            if (axis.m_majorTickStyle != null)
            {
                if (axis.m_majorTickStyle.m_enumAlignment == Alignment.Center)
                    majorTickHeightAlignment = titleThickness / 2;
                else if (axis.m_majorTickStyle.m_enumAlignment == Alignment.Far)
                    majorTickHeightAlignment = titleThickness;
            }
            // Minor ticks follow the same rule, chosen from their own style. Major and minor ticks
            // can therefore sit at different depths in the band.
            float minorTickHeightAlignment = 0;
            if (axis.m_minorTickStyle != null)
            {
                if (axis.m_minorTickStyle.m_enumAlignment == Alignment.Center)
                    minorTickHeightAlignment = titleThickness / 2;
                else if (axis.m_minorTickStyle.m_enumAlignment == Alignment.Far)
                    minorTickHeightAlignment = titleThickness;
            }

            // grabThickness trims both ends of the axis line when mouse scaling is allowed and is
            // zero otherwise. Example: an axis from X 0 to 100 with grabThickness 5 gives a line
            // from 5 to 95. The nib size is read regardless of scaling, so m_axisDragNib must be
            // non-null.
            var grabThickness = (float)(axis.m_bAllowMouseScaling ? axis.m_axisDragNib.m_size.Width : 0);
            // In every branch, nibWidth is measured along the axis and nibHeight across it, in the
            // direction that spaceBeforeScaleIncrement shifts the line.
            var nibWidth = (float)(axis.m_axisDragNib.m_size.m_dWidth);
            var nibHeight = (float)(axis.m_axisDragNib.m_size.m_dHeight);

            //calculate segment locations
            if (plane == Plane3D.XZ)
            {
                // XZ plane, X axis: the line runs along X and is shifted outward along Z.
                // axisStartOut and axisEndOut lie a further titleThickness out than axisStart and
                // axisEnd, so the two pairs bound a band of that thickness.
                if (axis.m_dimension == AxisDimension3D.X)
                {
                    // spaces
                    axisStart.X = relativeAxisStart.X + grabThickness;
                    axisStart.Y = relativeAxisStart.Y;
                    axisStart.Z = relativeAxisStart.Z + spaceBeforeScaleIncrement;
                    axisEnd.X = relativeAxisEnd.X - grabThickness;
                    axisEnd.Y = relativeAxisEnd.Y;
                    axisEnd.Z = relativeAxisEnd.Z + spaceBeforeScaleIncrement;
                    axisStartOut.X = relativeAxisStart.X + grabThickness;
                    axisStartOut.Y = relativeAxisStart.Y;
                    axisStartOut.Z = relativeAxisStart.Z + spaceBeforeScaleIncrement + titleThickness;
                    axisEndOut.X = relativeAxisEnd.X - grabThickness;
                    axisEndOut.Y = relativeAxisEnd.Y;
                    axisEndOut.Z = relativeAxisEnd.Z + spaceBeforeScaleIncrement + titleThickness;
                    // axis anchors
                    titleStart.X = axisStart.X - grabThickness;
                    // The line above subtracts grabThickness again, so titleStart.X equals
                    // relativeAxisStart.X, the untrimmed start. The Z value lifts titleStart
                    // titleThickness out from the shifted line.
                    titleStart.Y = axisStart.Y;
                    titleStart.Z = axisStart.Z + titleThickness;
                    titleEnd.X = titleStart.X + nibWidth;
                    titleEnd.Y = titleStart.Y;
                    titleEnd.Z = titleStart.Z;
                    // Taken in the order titleStart, titleEnd, spaceBeforeScaleStart,
                    // spaceBeforeScaleEnd, these points are the corners of a nibWidth by nibHeight
                    // rectangle at the axis start. It runs from the untrimmed start along X and
                    // reaches nibHeight back from the lifted edge in Z.
                    spaceBeforeScaleStart.X = titleStart.X + nibWidth;
                    spaceBeforeScaleStart.Y = titleStart.Y;
                    spaceBeforeScaleStart.Z = titleStart.Z - nibHeight;
                    spaceBeforeScaleEnd.X = titleStart.X;
                    spaceBeforeScaleEnd.Y = titleStart.Y;
                    spaceBeforeScaleEnd.Z = titleStart.Z - nibHeight;

                    // The end quad, traced as scaleStart, scaleEnd, outerMajorTickStart,
                    // innerMajorTickStart, starts at the trimmed end and extends nibWidth beyond
                    // it. Example: axisEnd.X 95 with nibWidth 5 spans X 95 to 100.
                    scaleStart.X = axisEnd.X;
                    scaleStart.Y = axisEnd.Y;
                    scaleStart.Z = axisEnd.Z + titleThickness;
                    scaleEnd.X = scaleStart.X + nibWidth;
                    scaleEnd.Y = scaleStart.Y;
                    scaleEnd.Z = scaleStart.Z;
                    outerMajorTickStart.X = scaleStart.X + nibWidth;
                    outerMajorTickStart.Y = scaleStart.Y;
                    outerMajorTickStart.Z = scaleStart.Z - nibHeight;
                    innerMajorTickStart.X = scaleStart.X;
                    innerMajorTickStart.Y = scaleStart.Y;
                    innerMajorTickStart.Z = scaleStart.Z - nibHeight;

                    // Only an AxisX3D gets location-specific placement. For any other axis type,
                    // the quads keep the default placement and corner keeps zero in Y and Z.
                    var xAxis = axis as Axes.AxisX3D;
                    if (xAxis != null)
                    {
                        if (xAxis.m_location == AxisXLocation3D.BottomBack || xAxis.m_location == AxisXLocation3D.TopBack)
                        {
                            // For back locations, all eight quad corners move out by nibHeight -
                            // titleThickness. Example: with titleThickness 4 and nibHeight 10, the
                            // quads span Z -6 to 4 from the line by default and 0 to 10 after the
                            // shift.
                            titleStart.Z += nibHeight - titleThickness;
                            titleEnd.Z += nibHeight - titleThickness;
                            spaceBeforeScaleStart.Z += nibHeight - titleThickness;
                            spaceBeforeScaleEnd.Z += nibHeight - titleThickness;
                            outerMajorTickStart.Z += nibHeight - titleThickness;
                            innerMajorTickStart.Z += nibHeight - titleThickness;
                            scaleStart.Z += nibHeight - titleThickness;
                            scaleEnd.Z += nibHeight - titleThickness;
                            // corner is pushed away by the wheel-area thickness: to positive Z for
                            // back locations, and to positive or negative Y for top or bottom.
                            // Example: an end at Y 0, Z 50 with thickness 3 at TopBack gives Y 3,
                            // Z 53.
                            corner.Z = (float)(relativeAxisEnd.Z + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                            if (xAxis.m_location == AxisXLocation3D.TopBack)
                            {
                                corner.Y = (float)(relativeAxisEnd.Y + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                            }
                            else
                            {
                                corner.Y = (float)(relativeAxisEnd.Y - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                            }
                        }
                        else    // default front axis, this far away from camera
                        {
                            // Every location that is not a back one pushes corner to negative Z.
                            // BottomFront goes to negative Y, and every other such location goes
                            // to positive Y.
                            corner.Z = (float)(relativeAxisEnd.Z - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                            if (xAxis.m_location == AxisXLocation3D.BottomFront)
                            {
                                corner.Y = (float)(relativeAxisEnd.Y - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                            }
                            else//not front bottom so top front
                            {
                                corner.Y = (float)(relativeAxisEnd.Y + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                            }
                        }
                    }

                    // Corner AxisZ shifting
                    cornerStart.X = relativeAxisStart.X;
                    // cornerStart is the raw, unshifted start, and corner.X below takes the raw
                    // end. The two therefore span the full untrimmed axis length.
                    cornerStart.Y = relativeAxisStart.Y;
                    cornerStart.Z = relativeAxisStart.Z;

                    // Handles padding
                    corner.X = relativeAxisEnd.X;

                    // ticks
                    majorTickStart.Z = majorTickOffset + majorTickHeightAlignment;
                    // Ticks are stored as offsets along the outward direction only, not as
                    // positions. Example: offset 2 plus increment 3, height 5 and alignment 2 give
                    // a start of 7 and an end of 12.
                    majorTickEnd.Z = majorTickOffset + majorTickHeight + majorTickHeightAlignment;
                    minorTickStart.Z = minorTickOffset + minorTickHeightAlignment;
                    minorTickEnd.Z = minorTickOffset + minorTickHeight + minorTickHeightAlignment;
                    return;
                }
                else if (axis.m_dimension == AxisDimension3D.Z)
                {
                    // spaces
                    axisStart.X = relativeAxisStart.X + spaceBeforeScaleIncrement;
                    // XZ plane, Z axis: the line runs along Z, is trimmed by grabThickness in Z
                    // and is shifted outward along X. The Out pair lies a further titleThickness
                    // out in X.
                    axisStart.Y = relativeAxisStart.Y;
                    axisStart.Z = relativeAxisStart.Z + grabThickness;
                    axisEnd.X = relativeAxisEnd.X + spaceBeforeScaleIncrement;
                    axisEnd.Y = relativeAxisEnd.Y;
                    axisEnd.Z = relativeAxisEnd.Z - grabThickness;
                    axisStartOut.X = relativeAxisStart.X + spaceBeforeScaleIncrement + titleThickness;
                    axisStartOut.Y = relativeAxisStart.Y;
                    axisStartOut.Z = relativeAxisStart.Z + grabThickness;
                    axisEndOut.X = relativeAxisEnd.X + spaceBeforeScaleIncrement + titleThickness;
                    axisEndOut.Y = relativeAxisEnd.Y;
                    axisEndOut.Z = relativeAxisEnd.Z - grabThickness;
                    // axis anchors
                    titleStart.X = axisStart.X;
                    // titleStart.Z undoes the trim, while titleStart.X stays on the shifted line
                    // with no titleThickness lift. By default, the start quad therefore spans X
                    // from the line out to nibHeight and Z over nibWidth from the untrimmed start.
                    titleStart.Y = axisStart.Y;
                    titleStart.Z = axisStart.Z - grabThickness;
                    titleEnd.X = titleStart.X + nibHeight;
                    titleEnd.Y = titleStart.Y;
                    titleEnd.Z = titleStart.Z;
                    spaceBeforeScaleStart.X = titleStart.X + nibHeight;
                    spaceBeforeScaleStart.Y = titleStart.Y;
                    spaceBeforeScaleStart.Z = titleStart.Z + nibWidth;
                    spaceBeforeScaleEnd.X = titleStart.X;
                    spaceBeforeScaleEnd.Y = titleStart.Y;
                    spaceBeforeScaleEnd.Z = titleStart.Z + nibWidth;

                    // scaleStart is exactly axisEnd, with no lift, and the end quad extends
                    // nibWidth past the trimmed end along Z.
                    scaleStart.X = axisEnd.X;
                    scaleStart.Y = axisEnd.Y;
                    scaleStart.Z = axisEnd.Z;
                    scaleEnd.X = scaleStart.X + nibHeight;
                    scaleEnd.Y = scaleStart.Y;
                    scaleEnd.Z = scaleStart.Z;
                    outerMajorTickStart.X = scaleStart.X + nibHeight;
                    outerMajorTickStart.Y = scaleStart.Y;
                    outerMajorTickStart.Z = scaleStart.Z + nibWidth;
                    innerMajorTickStart.X = scaleStart.X;
                    innerMajorTickStart.Y = scaleStart.Y;
                    innerMajorTickStart.Z = scaleStart.Z + nibWidth;

                    var zAxis = axis as Axes.AxisZ3D;
                    if (zAxis != null)
                    {
                        if (zAxis.m_location == AxisZLocation3D.TopLeft || zAxis.m_location == AxisZLocation3D.BottomLeft)
                        {
                            // Left locations move all eight corners by -(nibHeight -
                            // titleThickness). Example: with nibHeight 10 and titleThickness 4,
                            // the quads span X -6 to 4 from the line instead of 0 to 10.
                            titleStart.X -= nibHeight - titleThickness;
                            titleEnd.X -= nibHeight - titleThickness;
                            spaceBeforeScaleStart.X -= nibHeight - titleThickness;
                            spaceBeforeScaleEnd.X -= nibHeight - titleThickness;
                            outerMajorTickStart.X -= nibHeight - titleThickness;
                            innerMajorTickStart.X -= nibHeight - titleThickness;
                            scaleStart.X -= nibHeight - titleThickness;
                            scaleEnd.X -= nibHeight - titleThickness;
                            // Left locations push corner to negative X. TopLeft raises Y by the
                            // wheel thickness and BottomLeft lowers it.
                            corner.X = (float)(relativeAxisEnd.X - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                            if (zAxis.m_location == AxisZLocation3D.TopLeft)
                            {
                                corner.Y = (float)(relativeAxisEnd.Y + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                            }
                            else
                            {
                                corner.Y = (float)(relativeAxisEnd.Y - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                            }
                        }
                        else
                        {
                            // Every location that is not a left one pushes corner to positive X.
                            // BottomRight lowers Y, and any other such location raises it.
                            corner.X = (float)(relativeAxisEnd.X + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                            if (zAxis.m_location == AxisZLocation3D.BottomRight)
                            {
                                corner.Y = (float)(relativeAxisEnd.Y - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                            }
                            else
                            {
                                corner.Y = (float)(relativeAxisEnd.Y + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                            }
                        }
                    }
                    // Corner AxisX active zone shifting
                    cornerStart.X = relativeAxisStart.X;
                    // As in the X case, cornerStart is the raw start and corner.Z below is the raw
                    // end along the axis.
                    cornerStart.Y = relativeAxisStart.Y;
                    cornerStart.Z = relativeAxisStart.Z;

                    // Handles padding
                    corner.Z = relativeAxisEnd.Z;

                    // The tick offsets go into X, which is the outward direction in this branch.
                    majorTickStart.X = majorTickOffset + majorTickHeightAlignment;
                    majorTickEnd.X = majorTickOffset + majorTickHeight + majorTickHeightAlignment;
                    minorTickStart.X = minorTickOffset + minorTickHeightAlignment;
                    minorTickEnd.X = minorTickOffset + minorTickHeight + minorTickHeightAlignment;
                    return;
                }
            }
            else if (plane == Plane3D.XY)
            {
                // XY plane, X axis: the same layout as the XZ case, with Y as the outward
                // direction. Here the outward shift applies to top locations instead of back ones.
                if (axis.m_dimension == AxisDimension3D.X)
                {
                    // spaces
                    axisStart.X = relativeAxisStart.X + grabThickness;
                    axisStart.Y = relativeAxisStart.Y + spaceBeforeScaleIncrement;
                    axisStart.Z = relativeAxisStart.Z;
                    axisEnd.X = relativeAxisEnd.X - grabThickness;
                    axisEnd.Y = relativeAxisEnd.Y + spaceBeforeScaleIncrement;
                    axisEnd.Z = relativeAxisEnd.Z;
                    axisStartOut.X = relativeAxisStart.X + grabThickness;
                    axisStartOut.Y = relativeAxisStart.Y + spaceBeforeScaleIncrement + titleThickness;
                    axisStartOut.Z = relativeAxisStart.Z;
                    axisEndOut.X = relativeAxisEnd.X - grabThickness;
                    axisEndOut.Y = relativeAxisEnd.Y + spaceBeforeScaleIncrement + titleThickness;
                    axisEndOut.Z = relativeAxisEnd.Z;
                    // axis anchors
                    titleStart.X = axisStart.X - grabThickness;
                    // titleStart matches the XZ X case with Z replaced by Y: it sits at the
                    // untrimmed start in X and is lifted titleThickness in Y, and the quad reaches
                    // nibHeight back down.
                    titleStart.Y = axisStart.Y + titleThickness;
                    titleStart.Z = axisStart.Z;
                    titleEnd.X = titleStart.X + nibWidth;
                    titleEnd.Y = titleStart.Y;
                    titleEnd.Z = titleStart.Z;
                    spaceBeforeScaleStart.X = titleStart.X + nibWidth;
                    spaceBeforeScaleStart.Y = titleStart.Y - nibHeight;
                    spaceBeforeScaleStart.Z = titleStart.Z;
                    spaceBeforeScaleEnd.X = titleStart.X;
                    spaceBeforeScaleEnd.Y = titleStart.Y - nibHeight;
                    spaceBeforeScaleEnd.Z = titleStart.Z;

                    // The end quad starts at the trimmed end, lifted titleThickness in Y, and
                    // extends nibWidth beyond it in X.
                    scaleStart.X = axisEnd.X;
                    scaleStart.Y = axisEnd.Y + titleThickness;
                    scaleStart.Z = axisEnd.Z;
                    scaleEnd.X = scaleStart.X + nibWidth;
                    scaleEnd.Y = scaleStart.Y;
                    scaleEnd.Z = scaleStart.Z;
                    outerMajorTickStart.X = scaleStart.X + nibWidth;
                    outerMajorTickStart.Y = scaleStart.Y - nibHeight;
                    outerMajorTickStart.Z = scaleStart.Z;
                    innerMajorTickStart.X = scaleStart.X;
                    innerMajorTickStart.Y = scaleStart.Y - nibHeight;
                    innerMajorTickStart.Z = scaleStart.Z;

                    var xAxis = axis as Axes.AxisX3D;
                    if (xAxis != null)
                    {
                        if (xAxis.m_location == AxisXLocation3D.TopFront || xAxis.m_location == AxisXLocation3D.TopBack)
                        {
                            // TopFront and TopBack move all eight corners up by nibHeight -
                            // titleThickness, so the quads run from the line up to nibHeight.
                            // Bottom locations keep the default placement.
                            titleStart.Y += nibHeight - titleThickness;
                            titleEnd.Y += nibHeight - titleThickness;
                            spaceBeforeScaleStart.Y += nibHeight - titleThickness;
                            spaceBeforeScaleEnd.Y += nibHeight - titleThickness;
                            outerMajorTickStart.Y += nibHeight - titleThickness;
                            innerMajorTickStart.Y += nibHeight - titleThickness;
                            scaleStart.Y += nibHeight - titleThickness;
                            scaleEnd.Y += nibHeight - titleThickness;
                            // Top locations raise corner.Y by the wheel thickness. TopBack adds
                            // the thickness in Z, and TopFront subtracts it.
                            corner.Y = (float)(relativeAxisEnd.Y + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                            if (xAxis.m_location == AxisXLocation3D.TopBack)
                            {
                                corner.Z = (float)(relativeAxisEnd.Z + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                            }
                            else
                            {
                                corner.Z = (float)(relativeAxisEnd.Z - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                            }
                        }
                        else    // default bottom axis, this far away from camera
                        {
                            // Any location that is not a top one lowers corner.Y. BottomBack adds
                            // the wheel thickness in Z, and every other location subtracts it.
                            corner.Y = (float)(relativeAxisEnd.Y - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                            if (xAxis.m_location == AxisXLocation3D.BottomBack)
                            {
                                corner.Z = (float)(relativeAxisEnd.Z + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                            }
                            else
                            {
                                corner.Z = (float)(relativeAxisEnd.Z - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                            }
                        }
                    }
                    // Corner AxisZ active zone shifting
                    cornerStart.X = relativeAxisStart.X;
                    // The corner span runs from the raw start to the raw end along X, set by
                    // corner.X below.
                    cornerStart.Y = relativeAxisStart.Y;
                    cornerStart.Z = relativeAxisStart.Z;

                    // Handles padding
                    corner.X = relativeAxisEnd.X;

                    // The tick offsets go into Y, the outward direction here.
                    majorTickStart.Y = majorTickOffset + majorTickHeightAlignment;
                    majorTickEnd.Y = majorTickOffset + majorTickHeight + majorTickHeightAlignment;
                    minorTickStart.Y = minorTickOffset + minorTickHeightAlignment;
                    minorTickEnd.Y = minorTickOffset + minorTickHeight + minorTickHeightAlignment;
                    return;
                }
                else if (axis.m_dimension == AxisDimension3D.Y)
                {
                    // spaces
                    axisStart.X = relativeAxisStart.X + spaceBeforeScaleIncrement;
                    // XY plane, Y axis: the line runs along Y, is trimmed in Y and is shifted
                    // outward along X, with the Out pair a further titleThickness out.
                    axisStart.Y = relativeAxisStart.Y + grabThickness;
                    axisStart.Z = relativeAxisStart.Z;
                    axisEnd.X = relativeAxisEnd.X + spaceBeforeScaleIncrement;
                    axisEnd.Y = relativeAxisEnd.Y - grabThickness;
                    axisEnd.Z = relativeAxisEnd.Z;
                    axisStartOut.X = relativeAxisStart.X + spaceBeforeScaleIncrement + titleThickness;
                    axisStartOut.Y = relativeAxisStart.Y + grabThickness;
                    axisStartOut.Z = relativeAxisStart.Z;
                    axisEndOut.X = relativeAxisEnd.X + spaceBeforeScaleIncrement + titleThickness;
                    axisEndOut.Y = relativeAxisEnd.Y - grabThickness;
                    axisEndOut.Z = relativeAxisEnd.Z;
                    // axis anchors
                    titleStart.X = axisStart.X - nibHeight + titleThickness;
                    // titleStart.X defaults to nibHeight - titleThickness inside the line, and
                    // titleStart.Y stays at the trimmed start. The start quad therefore spans X
                    // from axisStart.X + titleThickness - nibHeight to axisStart.X +
                    // titleThickness, and Y from nibWidth below the trimmed start up to it.
                    titleStart.Y = axisStart.Y;
                    titleStart.Z = axisStart.Z;
                    titleEnd.X = titleStart.X;
                    titleEnd.Y = titleStart.Y - nibWidth;
                    titleEnd.Z = titleStart.Z;
                    spaceBeforeScaleStart.X = titleStart.X + nibHeight;
                    spaceBeforeScaleStart.Y = titleStart.Y - nibWidth;
                    spaceBeforeScaleStart.Z = titleStart.Z;
                    spaceBeforeScaleEnd.X = titleStart.X + nibHeight;
                    spaceBeforeScaleEnd.Y = titleStart.Y;
                    spaceBeforeScaleEnd.Z = titleStart.Z;

                    // scaleStart sits nibWidth past the trimmed end in Y, with the same inward X
                    // as the start quad. The end quad reaches back to the trimmed end.
                    scaleStart.X = axisEnd.X + titleThickness - nibHeight;
                    scaleStart.Y = axisEnd.Y + nibWidth;
                    scaleStart.Z = axisEnd.Z;
                    scaleEnd.X = scaleStart.X;
                    scaleEnd.Y = scaleStart.Y - nibWidth;
                    scaleEnd.Z = scaleStart.Z;
                    outerMajorTickStart.X = scaleStart.X + nibHeight;
                    outerMajorTickStart.Y = scaleStart.Y - nibWidth;
                    outerMajorTickStart.Z = scaleStart.Z;
                    innerMajorTickStart.X = scaleStart.X + nibHeight;
                    innerMajorTickStart.Y = scaleStart.Y;
                    innerMajorTickStart.Z = scaleStart.Z;


                    var yAxis = axis as Axes.AxisY3D;
                    if (yAxis != null)
                    {
                        if (yAxis.m_location == AxisYLocation3D.BackRight || yAxis.m_location == AxisYLocation3D.FrontRight)
                        {
                            // BackRight and FrontRight move all corners out by nibHeight -
                            // titleThickness, so the quads span X from the line out to nibHeight.
                            // Left locations keep the inward default.
                            titleStart.X += nibHeight - titleThickness;
                            titleEnd.X += nibHeight - titleThickness;
                            spaceBeforeScaleStart.X += nibHeight - titleThickness;
                            spaceBeforeScaleEnd.X += nibHeight - titleThickness;
                            outerMajorTickStart.X += nibHeight - titleThickness;
                            innerMajorTickStart.X += nibHeight - titleThickness;
                            scaleStart.X += nibHeight - titleThickness;
                            scaleEnd.X += nibHeight - titleThickness;
                            // Right locations push corner to positive X. BackRight pushes Z
                            // positive, and FrontRight pushes it negative.
                            corner.X = (float)(relativeAxisEnd.X + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                            if (yAxis.m_location == AxisYLocation3D.BackRight)
                            {
                                corner.Z = (float)(relativeAxisEnd.Z + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                            }
                            else
                            {
                                corner.Z = (float)(relativeAxisEnd.Z - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                            }
                        }
                        else
                        {
                            // Every location that is not a right one pushes corner to negative X.
                            // BackLeft pushes Z positive, and the others push it negative.
                            corner.X = (float)(relativeAxisEnd.X - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                            if (yAxis.m_location == AxisYLocation3D.BackLeft)
                            {
                                corner.Z = (float)(relativeAxisEnd.Z + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                            }
                            else
                            {
                                corner.Z = (float)(relativeAxisEnd.Z - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                            }
                        }
                    }
                    // The tick and corner steps here are independent of each other, so doing the
                    // ticks first, unlike other branches, changes no result.
                    majorTickStart.X = majorTickOffset + majorTickHeightAlignment;
                    majorTickEnd.X = majorTickOffset + majorTickHeight + majorTickHeightAlignment;
                    minorTickStart.X = minorTickOffset + minorTickHeightAlignment;
                    minorTickEnd.X = minorTickOffset + minorTickHeight + minorTickHeightAlignment;
                    // Corner AxisZ active zone shifting
                    cornerStart.X = relativeAxisStart.X;
                    // cornerStart is the raw start, and corner.Y below is the raw end along Y.
                    cornerStart.Y = relativeAxisStart.Y;
                    cornerStart.Z = relativeAxisStart.Z;

                    // Handles padding
                    corner.Y = relativeAxisEnd.Y;
                    return;
                }
            }
            else if (plane == Plane3D.YZ)
            {
                // YZ plane, Y axis: the same pattern as the XY Y case, with Z as the outward
                // direction. Back locations take the outward shift.
                if (axis.m_dimension == AxisDimension3D.Y)
                {
                    // spaces
                    axisStart.X = relativeAxisStart.X;
                    axisStart.Y = relativeAxisStart.Y + grabThickness;
                    axisStart.Z = relativeAxisStart.Z + spaceBeforeScaleIncrement;
                    axisEnd.X = relativeAxisEnd.X;
                    axisEnd.Y = relativeAxisEnd.Y - grabThickness;
                    axisEnd.Z = relativeAxisEnd.Z + spaceBeforeScaleIncrement;
                    axisStartOut.X = relativeAxisStart.X;
                    axisStartOut.Y = relativeAxisStart.Y + grabThickness;
                    axisStartOut.Z = relativeAxisStart.Z + spaceBeforeScaleIncrement + titleThickness;
                    axisEndOut.X = relativeAxisEnd.X;
                    axisEndOut.Y = relativeAxisEnd.Y - grabThickness;
                    axisEndOut.Z = relativeAxisEnd.Z + spaceBeforeScaleIncrement + titleThickness;
                    // axis anchors
                    titleStart.X = axisStart.X;
                    // By default, the start quad spans Z from titleThickness - nibHeight to
                    // titleThickness relative to the line, and Y from nibWidth below the trimmed
                    // start up to it.
                    titleStart.Y = axisStart.Y;
                    titleStart.Z = axisStart.Z - nibHeight + titleThickness;
                    titleEnd.X = titleStart.X;
                    titleEnd.Y = titleStart.Y - nibWidth;
                    titleEnd.Z = titleStart.Z;
                    spaceBeforeScaleStart.X = titleStart.X;
                    spaceBeforeScaleStart.Y = titleStart.Y - nibWidth;
                    spaceBeforeScaleStart.Z = titleStart.Z + nibHeight;
                    spaceBeforeScaleEnd.X = titleStart.X;
                    spaceBeforeScaleEnd.Y = titleStart.Y;
                    spaceBeforeScaleEnd.Z = titleStart.Z + nibHeight;

                    // The end quad starts nibWidth past the trimmed end in Y and reaches back to
                    // it, with the same inward Z span.
                    scaleStart.X = axisEnd.X;
                    scaleStart.Y = axisEnd.Y + nibWidth;
                    scaleStart.Z = axisEnd.Z - nibHeight + titleThickness;
                    scaleEnd.X = scaleStart.X;
                    scaleEnd.Y = scaleStart.Y - nibWidth;
                    scaleEnd.Z = scaleStart.Z;
                    outerMajorTickStart.X = scaleStart.X;
                    outerMajorTickStart.Y = scaleStart.Y - nibWidth;
                    outerMajorTickStart.Z = scaleStart.Z + nibHeight;
                    innerMajorTickStart.X = scaleStart.X;
                    innerMajorTickStart.Y = scaleStart.Y;
                    innerMajorTickStart.Z = scaleStart.Z + nibHeight;

                    var yAxis = axis as ElvaRo.WPF.ChartingMVVM.Axes.AxisY3D;
                    if (yAxis != null)
                    {
                        if (yAxis.m_location == AxisYLocation3D.BackLeft || yAxis.m_location == AxisYLocation3D.BackRight)
                        {
                            // BackLeft and BackRight shift all corners by nibHeight -
                            // titleThickness. Example: titleThickness 4 and nibHeight 10 move the
                            // Z span from -6..4 to 0..10.
                            titleStart.Z += nibHeight - titleThickness;
                            titleEnd.Z += nibHeight - titleThickness;
                            spaceBeforeScaleStart.Z += nibHeight - titleThickness;
                            spaceBeforeScaleEnd.Z += nibHeight - titleThickness;
                            outerMajorTickStart.Z += nibHeight - titleThickness;
                            innerMajorTickStart.Z += nibHeight - titleThickness;
                            scaleStart.Z += nibHeight - titleThickness;
                            scaleEnd.Z += nibHeight - titleThickness;
                            // Back locations push corner to positive Z. BackLeft goes to negative
                            // X, and BackRight goes to positive X.
                            corner.Z = (float)(relativeAxisEnd.Z + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                            if (yAxis.m_location == AxisYLocation3D.BackLeft)
                            {
                                corner.X = (float)(relativeAxisEnd.X - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                            }
                            else
                            {
                                corner.X = (float)(relativeAxisEnd.X + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                            }
                        }
                        else    // default front axis, this far away from camera
                        {
                            // Every location that is not a back one pushes corner to negative Z.
                            // FrontLeft goes to negative X, and every other such location goes to
                            // positive X.
                            corner.Z = (float)(relativeAxisEnd.Z - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                            if (yAxis.m_location == AxisYLocation3D.FrontLeft)
                            {
                                corner.X = (float)(relativeAxisEnd.X - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                            }
                            else//not front left so front right
                            {
                                corner.X = (float)(relativeAxisEnd.X + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                            }
                        }
                    }
                    // The tick offsets go into Z, the outward direction here.
                    majorTickStart.Z = majorTickOffset + majorTickHeightAlignment;
                    majorTickEnd.Z = majorTickOffset + majorTickHeight + majorTickHeightAlignment;
                    minorTickStart.Z = minorTickOffset + minorTickHeightAlignment;
                    minorTickEnd.Z = minorTickOffset + minorTickHeight + minorTickHeightAlignment;

                    // cornerStart is the raw start, and corner.Y below is the raw end along the
                    // axis.
                    cornerStart.X = relativeAxisStart.X;
                    cornerStart.Y = relativeAxisStart.Y;
                    cornerStart.Z = relativeAxisStart.Z;

                    corner.Y = relativeAxisEnd.Y;
                    return;
                }
                else if (axis.m_dimension == AxisDimension3D.Z)
                {
                    // spaces
                    axisStart.X = relativeAxisStart.X;
                    // YZ plane, Z axis: the line runs along Z, is trimmed by grabThickness and is
                    // shifted outward along Y.
                    axisStart.Y = relativeAxisStart.Y + spaceBeforeScaleIncrement;
                    axisStart.Z = relativeAxisStart.Z + grabThickness;
                    axisEnd.X = relativeAxisEnd.X;
                    axisEnd.Y = relativeAxisEnd.Y + spaceBeforeScaleIncrement;
                    axisEnd.Z = relativeAxisEnd.Z - grabThickness;
                    axisStartOut.X = relativeAxisStart.X;
                    axisStartOut.Y = relativeAxisStart.Y + spaceBeforeScaleIncrement + titleThickness;
                    axisStartOut.Z = relativeAxisStart.Z + grabThickness;
                    axisEndOut.X = relativeAxisEnd.X;
                    axisEndOut.Y = relativeAxisEnd.Y + spaceBeforeScaleIncrement + titleThickness;
                    axisEndOut.Z = relativeAxisEnd.Z - grabThickness;
                    // axis anchors
                    titleStart.X = axisStart.X;
                    // titleStart.Z is nibWidth before the trimmed start, so the start quad spans Z
                    // from there to the trimmed start. In Y, it spans titleThickness - nibHeight
                    // to titleThickness from the line.
                    titleStart.Y = axisStart.Y + titleThickness - nibHeight;
                    titleStart.Z = axisStart.Z - nibWidth;
                    titleEnd.X = titleStart.X;
                    titleEnd.Y = titleStart.Y + nibHeight;
                    titleEnd.Z = titleStart.Z;
                    spaceBeforeScaleStart.X = titleStart.X;
                    spaceBeforeScaleStart.Y = titleStart.Y + nibHeight;
                    spaceBeforeScaleStart.Z = titleStart.Z + nibWidth;
                    spaceBeforeScaleEnd.X = titleStart.X;
                    spaceBeforeScaleEnd.Y = titleStart.Y;
                    spaceBeforeScaleEnd.Z = titleStart.Z + nibWidth;

                    // The end quad starts at the trimmed end in Z and extends nibWidth beyond it,
                    // with the same inward Y span.
                    scaleStart.X = axisEnd.X;
                    scaleStart.Y = axisEnd.Y + titleThickness - nibHeight;
                    scaleStart.Z = axisEnd.Z;
                    scaleEnd.X = scaleStart.X;
                    scaleEnd.Y = scaleStart.Y + nibHeight;
                    scaleEnd.Z = scaleStart.Z;
                    outerMajorTickStart.X = scaleStart.X;
                    outerMajorTickStart.Y = scaleStart.Y + nibHeight;
                    outerMajorTickStart.Z = scaleStart.Z + nibWidth;
                    innerMajorTickStart.X = scaleStart.X;
                    innerMajorTickStart.Y = scaleStart.Y;
                    innerMajorTickStart.Z = scaleStart.Z + nibWidth;

                    var zAxis = axis as ElvaRo.WPF.ChartingMVVM.Axes.AxisZ3D;
                    if (zAxis != null)
                    {
                        if (zAxis.m_location == AxisZLocation3D.TopLeft || zAxis.m_location == AxisZLocation3D.TopRight)
                        {
                            // TopLeft and TopRight move all corners up by nibHeight -
                            // titleThickness. Example: with titleThickness 4 and nibHeight 10, the
                            // Y span goes from -6..4 to 0..10.
                            titleStart.Y += nibHeight - titleThickness;
                            titleEnd.Y += nibHeight - titleThickness;
                            spaceBeforeScaleStart.Y += nibHeight - titleThickness;
                            spaceBeforeScaleEnd.Y += nibHeight - titleThickness;
                            outerMajorTickStart.Y += nibHeight - titleThickness;
                            innerMajorTickStart.Y += nibHeight - titleThickness;
                            scaleStart.Y += nibHeight - titleThickness;
                            scaleEnd.Y += nibHeight - titleThickness;
                            // Top locations raise corner.Y by the wheel thickness. TopLeft goes to
                            // negative X, and TopRight goes to positive X.
                            corner.Y = (float)(relativeAxisEnd.Y + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                            if (zAxis.m_location == AxisZLocation3D.TopLeft)
                            {
                                corner.X = (float)(relativeAxisEnd.X - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                            }
                            else
                            {
                                corner.X = (float)(relativeAxisEnd.X + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                            }
                        }
                        else    // default bottom axis, this far away from camera
                        {
                            // Any location that is not a top one lowers corner.Y. BottomLeft goes
                            // to negative X, and every other such location goes to positive X.
                            corner.Y = (float)(relativeAxisEnd.Y - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                            if (zAxis.m_location == AxisZLocation3D.BottomLeft)
                            {
                                corner.X = (float)(relativeAxisEnd.X - m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                            }
                            else
                            {
                                corner.X = (float)(relativeAxisEnd.X + m_view3D.m_zoomPanOptions.m_dWheelAreaThickness);
                            }
                        }
                    }

                    // Corner AxisZ active zone shifting
                    cornerStart.X = relativeAxisStart.X;
                    // cornerStart is the raw start, and corner.Z below is the raw end along Z.
                    cornerStart.Y = relativeAxisStart.Y;
                    cornerStart.Z = relativeAxisStart.Z;

                    // Handles padding
                    corner.Z = relativeAxisEnd.Z;

                    // The tick offsets go into Y, the outward direction in this branch.
                    majorTickStart.Y = majorTickOffset + majorTickHeightAlignment;
                    majorTickEnd.Y = majorTickOffset + majorTickHeight + majorTickHeightAlignment;
                    minorTickStart.Y = minorTickOffset + minorTickHeightAlignment;
                    minorTickEnd.Y = minorTickOffset + minorTickHeight + minorTickHeightAlignment;
                    return;
                }
            }
        }
        #endregion
    }
}
