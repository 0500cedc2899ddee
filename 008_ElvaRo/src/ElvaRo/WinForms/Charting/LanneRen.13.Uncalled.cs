// Uncalled members of LanneRen.13.cs, moved here verbatim (kept out of the build): nothing in any part calls them, and
// it runs on names no part declares (cdDIT, PointFloat.euocf, MathRoutines.npnze).
using System;
using System.Collections.Generic;
using System.Linq;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Views.View3D;
using ElvaRo.WinForms.Charting.Series3D;

namespace ElvaRo.WinForms.Charting
{
    public sealed partial class LightningChart : System.Windows.Forms.UserControl, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Returns the point where the line from center toward target meets the edge of rect,
        /// taking the rectangle's rotation into account.
        /// </summary>
        private PointFloat ibiqm(PointFloat center,
            PointFloat target, RectangleRD rect,
            double angle)
        {
            // Angles that are a whole number of turns, within cdDIT, count as unrotated and skip
            // both rotations.
            bool isRotated = Math.Abs(angle % 6.283185307179586) > cdDIT;

            PointFloat direction = target - center;
            if (isRotated)
            {
                // The direction is rotated into the rectangle's own frame, and the result is
                // rotated back at line 593.
                direction.euocf((float) angle);
            }

            // This is a float division, so a zero direction.Y gives infinity or NaN rather than an
            // exception.
            PointFloat edgeOffset = MathRoutines.npnze(rect.Width / 2f,
                rect.Height / 2f, (-direction.X) / direction.Y) *
                                    (float) (direction.Y < 0f ? -1 : 1);
            if (isRotated)
            {
                edgeOffset.euocf(-(float) angle);
            }

            return center - edgeOffset;
        }

    }
}
