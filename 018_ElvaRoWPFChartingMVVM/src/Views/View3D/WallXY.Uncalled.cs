// Out of the build: first-commit members of WallXY.cs, kept verbatim. Uncalled (no caller in 015-018 under this or any name found); written on members declared nowhere.
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using SharpDX;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using ElvaRo.RenderingDefinitions;
using Color = System.Windows.Media.Color;

namespace ElvaRo.WPF.ChartingMVVM.Views.View3D
{
	public partial class WallXY
	{
        /// <summary>
        /// Builds the wall's grid line vertex pairs: X grid lines run vertically across the full
        /// height, Y grid lines run horizontally across the full width, all on the wall's z plane.
        /// Outputs stay null for an axis that is not found or has no grid data.
        /// </summary>
        internal override void GetGridCatDimIndex(out int[] primaryIndex, out int[] secondaryIndex, out Vector3[] primaryGrid, out Vector3[] primarySubGrid, out Vector3[] secondaryGrid, out Vector3[] secondarySubGrid)
        {
            // The index arrays stay null unless the matching axis block runs.
            primaryIndex = null;
            secondaryIndex = null;

            Axes.AxisX3D xAxis = null;
            Axes.AxisY3D yAxis = null;

            // The owner is expected to be a View3D; any other owner makes v3d null and the axis
            // lookups below throw.
            var v3d = m_owner as View3D;

            // A GridAxis value other than Primary or Secondary leaves xAxis null, so no X grid is
            // built.
            if (m_xGridAxis == GridAxis.Primary)
                xAxis = v3d.m_XAxisPrimary3D;
            else if (m_xGridAxis == GridAxis.Secondary)
                xAxis = v3d.m_XAxisSecondary3D;

            if (m_yGridAxis == GridAxis.Primary)
                yAxis = v3d.m_YAxisPrimary3D;
            else if (m_yGridAxis == GridAxis.Secondary)
                yAxis = v3d.m_YAxisSecondary3D;

            Vector3[] par_gl = null;
            Vector3[] par_gl_sub = null;
            Vector3[] par_gp = null;
            Vector3[] par_gp_sub = null;

            // Front sits at minus half the depth and Back at plus half. Any other wall type keeps
            // z at 0. Example: depth 100 gives z = -50 for Front and 50 for Back.
            float z = 0;

            if (m_wallType == WallType.Front)
                z = (float)(-v3d.m_dimensions.m_dDepth / 2);
            else if (m_wallType == WallType.Back)
                z = (float)(v3d.m_dimensions.m_dDepth / 2);

            // m_gridLData only gates this block; the positions come from custom ticks or
            // GetWallGridDivisions instead.
            if (xAxis != null && xAxis.m_gridLData != null)
            {
                double[] vlocations = new double[0];

                if (xAxis.m_bCustomTicksEnabled)
                    vlocations = GetCustomTickValues(xAxis.m_listSortedCustomGrids);
                else
                    vlocations = GetWallGridDivisions(xAxis);

                // The strip step is worked out from the full location count, before locations
                // outside the axis range are dropped.
                int count = vlocations.Length;

                m_iGridStep = GetGridStripDivision(xAxis, count, GridStripSelection.Primary);

                // Sized for the worst case of two vertices per location; trimmed to the used
                // length after the loop.
                par_gl = new Vector3[(count * 2)];
                primaryIndex = new int[count];

                int pos = 0;
                float castx = 0;
                float width = (float)v3d.m_dimensions.m_dWidth;
                // Lines span from +height/2 to -height/2. Example: height 80 gives endpoints at y
                // = 40 and y = -40.
                float ypt = (float)(v3d.m_dimensions.m_dHeight / 2);
                float ynpt = -ypt;

                int customIdx = 0;

                for (int i = 0; i < count; i++)
                {
                    double loc = vlocations[i];

                    // Only locations inside [Minimum, Maximum], ends included, get a line; the
                    // rest are skipped without taking a slot.
                    if (xAxis.m_dMinimum <= loc && loc <= xAxis.m_dMaximum)
                    {
                        castx = xAxis.AxisValueToCoord(loc, width);

                        par_gl[pos++] = new Vector3(castx, ypt, z);
                        par_gl[pos++] = new Vector3(castx, ynpt, z);

                        // Custom tick indices are recorded only for kept locations, so
                        // primaryIndex lines up with the kept line pairs rather than with
                        // vlocations.
                        if (xAxis.m_bCustomTicksEnabled)
                            UpdateCustomTickIndex(primaryIndex, ref customIdx, loc, xAxis.m_listCustomAxisTicks);
                    }
                }

                // Trims the buffer to the vertices actually written. When every location is out of
                // range, this gives an empty array rather than null.
                if (par_gl.Length >= pos)
                    System.Array.Resize<Vector3>(ref par_gl, pos);

                // Without custom ticks customIdx stays 0, so primaryIndex ends up empty.
                if (primaryIndex.Length != customIdx)
                    System.Array.Resize<int>(ref primaryIndex, customIdx);

                // Minor grid lines use the axis's own m_gridLSData positions and the same range
                // filter, with no custom tick handling.
                if (xAxis.m_gridLSData != null)
                {
                    int len = xAxis.m_gridLSData.Length;

                    par_gl_sub = new Vector3[len * 2];

                    pos = 0;

                    for (int i = 0; i < len; i++)
                    {
                        double loc = xAxis.m_gridLSData[i];

                        if (xAxis.m_dMinimum <= loc && loc <= xAxis.m_dMaximum)
                        {
                            castx = xAxis.AxisValueToCoord(loc, width);

                            par_gl_sub[pos++] = new Vector3(castx, ypt, z);
                            par_gl_sub[pos++] = new Vector3(castx, ynpt, z);
                        }
                    }

                    if (par_gl_sub.Length >= pos)
                        System.Array.Resize<Vector3>(ref par_gl_sub, pos);
                }
            }

            // Same steps as the X block, but these lines run horizontally across the width at each
            // Y location.
            if (yAxis != null && yAxis.m_gridLData != null)
            {
                double[] vlocations = new double[0];

                if (yAxis.m_bCustomTicksEnabled)
                    vlocations = GetCustomTickValues(yAxis.m_listSortedCustomGrids);
                else
                    vlocations = GetWallGridDivisions(yAxis);

                int count = vlocations.Length;

                // The Y step is kept in m_jGridStep, separate from the X step in m_iGridStep.
                m_jGridStep = GetGridStripDivision(yAxis, count, GridStripSelection.Secondary);

                par_gp = new Vector3[(count * 2)];
                secondaryIndex = new int[count];

                int pos = 0;
                float caspt = 0;
                float height = (float)v3d.m_dimensions.m_dHeight;
                // Lines span from -width/2 to +width/2. Example: width 120 gives x = -60 and x =
                // 60.
                float xpt = -(float)(v3d.m_dimensions.m_dWidth / 2);
                float xnpt = -xpt;

                int customIdx = 0;

                for (int i = 0; i < count; i++)
                {
                    double loc = vlocations[i];

                    if (yAxis.m_dMinimum <= loc && loc <= yAxis.m_dMaximum)
                    {
                        caspt = yAxis.AxisValueToCoord(loc, height);

                        par_gp[pos++] = new Vector3(xpt, caspt, z);
                        par_gp[pos++] = new Vector3(xnpt, caspt, z);

                        if (yAxis.m_bCustomTicksEnabled)
                            UpdateCustomTickIndex(secondaryIndex, ref customIdx, loc, yAxis.m_listCustomAxisTicks);
                    }
                }

                if (par_gp.Length >= pos)
                    System.Array.Resize<Vector3>(ref par_gp, pos);

                // As with X, this is empty unless custom ticks are enabled.
                if (secondaryIndex.Length != customIdx)
                    System.Array.Resize<int>(ref secondaryIndex, customIdx);

                if (yAxis.m_gridLSData != null)
                {
                    int len = yAxis.m_gridLSData.Length;

                    par_gp_sub = new Vector3[len * 2];

                    pos = 0;

                    for (int i = 0; i < len; i++)
                    {
                        double loc = yAxis.m_gridLSData[i];

                        if (yAxis.m_dMinimum <= loc && loc <= yAxis.m_dMaximum)
                        {
                            caspt = yAxis.AxisValueToCoord(loc, height);

                            par_gp_sub[pos++] = new Vector3(xpt, caspt, z);
                            par_gp_sub[pos++] = new Vector3(xnpt, caspt, z);
                        }
                    }

                    if (par_gp_sub.Length >= pos)
                        System.Array.Resize<Vector3>(ref par_gp_sub, pos);
                }
            }

            primaryGrid = par_gl;
            primarySubGrid = par_gl_sub;

            secondaryGrid = par_gp;
            secondarySubGrid = par_gp_sub;
        }
	}
}
