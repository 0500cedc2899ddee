// Uncalled members of AnnotationXY.cs, moved here verbatim (kept out of the build): nothing in any part calls them, and
// it is a rewrite on members declared nowhere. The README lists this file.
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.TypeConverters;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System;
    using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
    using SizeFloat = ElvaRo.RenderingDefinitions.SizeFloat;

namespace ElvaRo.WinForms.Charting.Annotations
{
    public class AnnotationXY : AnnotationBase
    {
        /// <summary>
        /// Same as angpv but uses plain axis mapping without a value range, and measures text with
        /// the second renderer.
        /// </summary>
        internal override SizeFloat angpw()
        {
            SizeFloat size;
            size.Width = 0;
            size.Height = 0;
            if (m_sizing == AnnotationXYSizing.ScreenCoordinates)
            {
                size.Width = (float)m_sizeScreenCoords.m_dWidth;
                size.Height = (float)m_sizeScreenCoords.m_dHeight;
            }
            else if (m_sizing == AnnotationXYSizing.AxisValuesBoundaries)
            {
                size.Width = natkp.ValueToCoord(m_boundsAxisValues.m_dXMax, false) - natkp.ValueToCoord(m_boundsAxisValues.m_dXMin, false);
                if (size.Width < 0) size.Width = -size.Width;
                size.Height = amzcq.ValueToCoord(m_boundsAxisValues.m_dYMax, false) - amzcq.ValueToCoord(m_boundsAxisValues.m_dYMin, false);
                if (size.Height < 0) size.Height = -size.Height;
            }
            else if (m_sizing == AnnotationXYSizing.Automatic)
            {
                if (natzp.IsEmpty && m_Chart.lmtlq != null)
                {
                    anfuj(true);
                }
                if (m_style == AnnotationStyle.Triangle || m_style == AnnotationStyle.TriangleArrow)
                {
                    anfvf(natzp, ref size);
                }
                else
                {
                    size.Width = natzp.Width + 2 * m_iAutoSizePadding;
                    size.Height = natzp.Height + 2 * m_iAutoSizePadding;
                }
                if (m_textStyle.m_shadow.m_style == TextShadowStyle.DropShadow)
                {
                    size.Width += m_textStyle.m_shadow.m_offset.m_iX;
                    size.Height += m_textStyle.m_shadow.m_offset.m_iY;
                }
                else if (m_textStyle.m_shadow.m_style == TextShadowStyle.HighContrast)
                {
                    size.Width += 2;
                    size.Height += 2;
                }
            }
            return size;
        }

    }
}
