// Out of the build: first-commit members of WallXZ.cs, kept verbatim. Uncalled (no caller in 015-018 under this or any name found); written on members declared nowhere.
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
	public partial class WallXZ
	{
        /// <summary>
        /// Builds grid line vertex pairs on the horizontal wall: X grid lines run along depth and Z
        /// grid lines run along width, all at the wall's y height. Outputs stay null for an axis
        /// that is not found or has no grid data.
        /// </summary>
        internal override void GetGridCatDimIndex(out int[] primaryIndex, out int[] secondaryIndex, out Vector3[] primaryGrid, out Vector3[] primarySubGrid, out Vector3[] secondaryGrid, out Vector3[] secondarySubGrid)
        {
            primaryIndex = null;
            secondaryIndex = null;

            Axes.AxisX3D xAxis = null;
            Axes.AxisZ3D zAxis = null;

            // The owner must be a View3D; any other owner makes v3d null and the lookups below
            // throw.
            var v3d = m_owner as View3D;

            // A selection that is neither Primary nor Secondary leaves the axis null, and that
            // grid is skipped.
            if (m_xGridAxis == GridAxis.Primary)
                xAxis = v3d.m_XAxisPrimary3D;
            else if (m_xGridAxis == GridAxis.Secondary)
                xAxis = v3d.m_XAxisSecondary3D;

            if (m_zGridAxis == GridAxis.Primary)
                zAxis = v3d.m_ZAxisPrimary3D;
            else if (m_zGridAxis == GridAxis.Secondary)
                zAxis = v3d.m_ZAxisSecondary3D;

            Vector3[] par_gl = null;
            Vector3[] par_gl_sub = null;
            Vector3[] par_gp = null;
            Vector3[] par_gp_sub = null;

            // Top sits at plus half the height and Bottom at minus half. Other wall types keep y
            // at 0. Example: height 80 gives 40 for Top and -40 for Bottom.
            float y = 0;

            if (m_wallType == WallType.Top)
                y = (float)(v3d.m_dimensions.m_dHeight / 2);
            else if (m_wallType == WallType.Bottom)
                y = (float)(-v3d.m_dimensions.m_dHeight / 2);

            if (xAxis != null && xAxis.m_gridLData != null)
            {
                double[] vlocations = xAxis.m_bCustomTicksEnabled ? GetCustomTickValues(xAxis.m_listSortedCustomGrids) : GetWallGridDivisions(xAxis);
                
                int count = vlocations.Length;

                // The strip step uses the full location count, taken before the range filter.
                m_iGridStep = GetGridStripDivision(xAxis, count, GridStripSelection.Primary);

                // Sized for two vertices per location; trimmed after the loop.
                par_gl = new Vector3[(count * 2)];
                primaryIndex = new int[count];

                int pos = 0;
                float castx = 0;
                float width = (float)v3d.m_dimensions.m_dWidth;
                // X lines span from -depth/2 to +depth/2. Example: depth 100 gives z = -50 and z =
                // 50.
                float zpt = -(float)(v3d.m_dimensions.m_dDepth / 2);
                float znpt = -zpt;

                int customIdx = 0;

                for (int i = 0; i < count; i++)
                {
                    double loc = vlocations[i];

                    // Only locations inside [Minimum, Maximum], ends included, are drawn; skipped
                    // ones take no slot.
                    if (xAxis.m_dMinimum <= loc && loc <= xAxis.m_dMaximum)
                    {
                        castx = xAxis.AxisValueToCoord(loc, width);

                        par_gl[pos++] = new Vector3(castx, y, zpt);
                        par_gl[pos++] = new Vector3(castx, y, znpt);

                        // Custom tick indices follow the kept lines only, so primaryIndex lines up
                        // with the vertex pairs.
                        if (xAxis.m_bCustomTicksEnabled)
                            UpdateCustomTickIndex(primaryIndex, ref customIdx, loc, xAxis.m_listCustomAxisTicks);
                    }
                }

                // Trims to the vertices actually written. An all-out-of-range axis gives an empty
                // array rather than null.
                if (par_gl.Length > pos)
                    System.Array.Resize<Vector3>(ref par_gl, pos);

                // Stays empty unless custom ticks are enabled.
                if (primaryIndex.Length != customIdx)
                    System.Array.Resize<int>(ref primaryIndex, customIdx);

                // Minor lines use m_gridLSData with the same range filter and no custom tick
                // indexing.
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

                            par_gl_sub[pos++] = new Vector3(castx, y, zpt);
                            par_gl_sub[pos++] = new Vector3(castx, y, znpt);
                        }
                    }

                    if (par_gl_sub.Length >= pos)
                        System.Array.Resize<Vector3>(ref par_gl_sub, pos);
                }
            }

            // Same steps as the X block, but these lines run across the width at each Z location,
            // with positions mapped over the depth.
            if (zAxis != null && zAxis.m_gridLData != null)
            {
                double[] vlocations = zAxis.m_bCustomTicksEnabled ? GetCustomTickValues(zAxis.m_listSortedCustomGrids) : GetWallGridDivisions(zAxis);

                int count = vlocations.Length;

                // The Z step is kept in m_jGridStep, apart from the X step in m_iGridStep.
                m_jGridStep = GetGridStripDivision(zAxis, count, GridStripSelection.Secondary);

                par_gp = new Vector3[(count * 2)];
                secondaryIndex = new int[count];

                int pos = 0;
                float caspt = 0;
                float depth = (float)v3d.m_dimensions.m_dDepth;
                // Z lines span from -width/2 to +width/2. Example: width 120 gives x = -60 and x =
                // 60.
                float xpt = -(float)(v3d.m_dimensions.m_dWidth / 2);
                float xnpt = -xpt;

                int customIdx = 0;

                for (int i = 0; i < count; i++)
                {
                    double loc = vlocations[i];

                    if (zAxis.m_dMinimum <= loc && loc <= zAxis.m_dMaximum)
                    {
                        caspt = zAxis.AxisValueToCoord(loc, depth);

                        par_gp[pos++] = new Vector3(xpt, y, caspt);
                        par_gp[pos++] = new Vector3(xnpt, y, caspt);

                        if (zAxis.m_bCustomTicksEnabled)
                            UpdateCustomTickIndex(secondaryIndex, ref customIdx, loc, zAxis.m_listCustomAxisTicks);
                    }
                }

                if (par_gp.Length >= pos)
                    System.Array.Resize<Vector3>(ref par_gp, pos);

                if (secondaryIndex.Length != customIdx)
                    System.Array.Resize<int>(ref secondaryIndex, customIdx);
                
                if (zAxis.m_gridLSData != null)
                {
                    int len = zAxis.m_gridLSData.Length;

                    par_gp_sub = new Vector3[len * 2];

                    pos = 0;

                    for (int i = 0; i < len; i++)
                    {
                        double loc = zAxis.m_gridLSData[i];

                        if (zAxis.m_dMinimum <= loc && loc <= zAxis.m_dMaximum)
                        {
                            caspt = zAxis.AxisValueToCoord(loc, depth);

                            par_gp_sub[pos++] = new Vector3(xpt, y, caspt);
                            par_gp_sub[pos++] = new Vector3(xnpt, y, caspt);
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
