// The per-call worker object of View3D.ScreenCoords's parallel point converter dgndw<TPoint> (aebqk). Its three sibling workers are in
// View3D.CoordMappers under plain names (ScreenCoordProjector, IndexedPointProjector, SurfaceValueMapper). Fields are the ones dgndw
// sets; the loop body is ConvertSeriesPointsToScreenCoordsInner (data-break marker int.MinValue, rounding away from zero as
// ScreenCoordProjector does). dgndw keeps no Y axis (only its minimum and scale), so a logarithmic Y value is placed from
// them.
using System;
using System.Collections.Generic;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Series3D;
using SharpDX;

namespace ElvaRo.WinForms.Charting.Views.View3D
{
    public partial class View3D
    {
        // Screen position of a projected world point, rounded away from zero.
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
    }
}
