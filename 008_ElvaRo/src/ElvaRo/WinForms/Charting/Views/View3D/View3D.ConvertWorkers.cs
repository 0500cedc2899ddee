// Written from the callers: the per-call worker objects of View3D.3's parallel screen converters (dgndw<TPoint>,
// Convert3DWorldCoordsToScreenCoords, dgndy, dgnea), declared in no part (008 names them aebqk/aebql/aebqm/aebqn;
// 011 View3D.3 writes the same loops as lambdas). Fields are the ones the callers set; the loop bodies are those of
// 016 View3D.3 at the same statements: ConvertSeriesPointsToScreenCoordsInner, Convert3DWorldCoordsToScreenCoords
// (CoordXYZ[] and PointFloat3DWithIndex[] forms) and ValuesToCoordsW. The point caller keeps no Y axis (only its
// minimum and scale), so a logarithmic Y value is placed from them as 011's twin does.
using System;
using System.Collections.Generic;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Series3D;
using SharpDX;

namespace ElvaRo.WinForms.Charting.Views.View3D
{
    public partial class View3D
    {
        // Screen position of a projected world point, rounded away from zero (016's statements).
        private static void ProjectToScreen(Matrix m, float x, float y, float z, float w, float h, float left, float top, out float vx, out float vy)
        {
            Vector3 coordScreen = Vector3.TransformCoordinate(new Vector3(x, y, z), m);
            vx = w / 2f * coordScreen.X + left + w / 2f;
            vy = h / 2f + top - coordScreen.Y * h / 2f;
        }

        private static int RoundAway(float v)
        {
            return v < 0 ? (int)(v - 0.5f) : (int)(v + 0.5f);
        }

        private sealed class aebqk<TPoint>
        {
            internal IList<SeriesPoint3D> tibwj;
            internal IList<PointLineSeries3D.SortedPoint> tibwk;
            internal IList<SeriesPointCompactColored3D> tibwl;
            internal IList<SeriesPointCompact3D> tibwm;
            internal bool tibwn, tibwo;
            internal double tibwp;
            internal ElvaRo.WinForms.Charting.PointInt[] tibwq;
            internal bool tibwr, tibws, tibwx, tibwy, tibxc, tibxd;
            internal double tibwt, tibwu, tibwv, tibwz, tibxa, tibxb, tibxe, tibxf, tibxg;
            internal AxisX3D tibww;
            internal AxisZ3D tibxh;
            internal Matrix tibxi;
            internal float tibxj, tibxk, tibxl, tibxm;

            internal void kheak(int i)
            {
                double dCX, dCY, dCZ;
                if (tibwj != null) { dCX = tibwj[i].X; dCY = tibwj[i].Y; dCZ = tibwj[i].Z; }
                else if (tibwk != null) { dCX = tibwk[i].Value.X; dCY = tibwk[i].Value.Y; dCZ = tibwk[i].Value.Z; }
                else if (tibwm != null) { dCX = tibwm[i].X; dCY = tibwm[i].Y; dCZ = tibwm[i].Z; }
                else if (tibwl != null) { dCX = tibwl[i].X; dCY = tibwl[i].Y; dCZ = tibwl[i].Z; }
                else { dCX = dCY = dCZ = double.NaN; }

                // A data-breaking gap gets the int.MinValue marker instead of a screen position.
                if (tibwn && (tibwo ? (double.IsNaN(dCX) || double.IsNaN(dCY) || double.IsNaN(dCZ))
                                    : (dCX == tibwp || dCY == tibwp || dCZ == tibwp)))
                {
                    tibwq[i].X = int.MinValue;
                    tibwq[i].Y = int.MinValue;
                    return;
                }

                float x = tibwr ? (float)(tibws ? tibwt / 2 - (dCX - tibwu) * tibwv : -tibwt / 2 + (dCX - tibwu) * tibwv)
                                : tibww.LogAxisValueToCoord(dCX, tibwt);
                double dy = tibwx ? (dCY - tibxa) * tibxb : (Math.Log10(dCY) - Math.Log10(tibxa)) * tibxb;
                float y = (float)(tibwy ? tibwz / 2 - dy : -tibwz / 2 + dy);
                float z = tibxc ? (float)(tibxd ? tibxe / 2 - (dCZ - tibxf) * tibxg : -tibxe / 2 + (dCZ - tibxf) * tibxg)
                                : tibxh.LogAxisValueToCoord(dCZ, tibxe);

                float vx, vy;
                ProjectToScreen(tibxi, x, y, z, tibxj, tibxl, tibxk, tibxm, out vx, out vy);
                tibwq[i].X = RoundAway(vx);
                tibwq[i].Y = RoundAway(vy);
            }
        }

        private sealed class aebql
        {
            internal CoordXYZ[] fkfpo;
            internal Matrix fkfpp;
            internal float fkfpq, fkfpr, fkfpt, fkfpu;
            internal ElvaRo.WinForms.Charting.PointInt[] fkfps;

            internal void cdfic(int i)
            {
                float vx, vy;
                ProjectToScreen(fkfpp, fkfpo[i].X, fkfpo[i].Y, fkfpo[i].Z, fkfpq, fkfpt, fkfpr, fkfpu, out vx, out vy);
                fkfps[i].X = RoundAway(vx);
                fkfps[i].Y = RoundAway(vy);
            }
        }

        private sealed class aebqm
        {
            internal ElvaRo.RenderingDefinitions.PointFloat3DWithIndex[] hyyuj;
            internal Matrix hyyuk;
            internal float hyyul, hyyum, hyyuo, hyyup;
            internal PointWithIndex[] hyyun;

            internal void imqoz(int i)
            {
                float vx, vy;
                ProjectToScreen(hyyuk, hyyuj[i].X, hyyuj[i].Y, hyyuj[i].Z, hyyul, hyyuo, hyyum, hyyup, out vx, out vy);
                // Shifted by half away from zero but not truncated, as 016 does for the indexed form.
                hyyun[i].X = vx < 0 ? vx - 0.5f : vx + 0.5f;
                hyyun[i].Y = vy < 0 ? vy - 0.5f : vy + 0.5f;
                hyyun[i].Index = hyyuj[i].Index;
            }
        }

        private sealed class aebqn
        {
            internal SurfacePoint[,] xywln;
            internal float[,] xywlo;
            internal bool xywlp;
            internal double xywlq, xywlr, xywls, xywlu;
            internal AxisY3D xywlt;
            internal int xywlv, xywlw;

            private float Coord(int r, int c)
            {
                double v = xywln[r, c].Y;
                return xywlp ? (float)(-xywlq + (v - xywlr) * xywls) : xywlt.LogAxisValueToCoord(v, xywlu);
            }

            // One row (dimension 0) per task.
            internal void mebtn(int r)
            {
                for (int c = 0; c < xywlv; c++)
                    xywlo[r, c] = Coord(r, c);
            }

            // One column (dimension 1) per task.
            internal void mebto(int c)
            {
                for (int r = 0; r < xywlw; r++)
                    xywlo[r, c] = Coord(r, c);
            }
        }
    }
}
