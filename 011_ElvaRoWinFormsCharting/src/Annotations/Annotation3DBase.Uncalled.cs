// Uncalled members of Annotation3DBase.cs, moved here verbatim (kept out of the build): nothing in any part calls them, and
// it is a rewrite on members declared nowhere (m_szTextMeasured). The README lists this file.
using System;
using System.ComponentModel;
using ComponentModel = System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.WinForms.Charting.Views.View3D;
    using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
    using SizeFloat = ElvaRo.RenderingDefinitions.SizeFloat;

namespace ElvaRo.WinForms.Charting.Annotations
{
    public class Annotation3DBase : AnnotationBase
    {
        internal override SizeFloat getRenderSizeGeneric()
        {
            SizeFloat szFloatTot = new SizeFloat();
            szFloatTot.Width = 0;
            szFloatTot.Height = 0;
            if (m_sizing == Annotation3DSizing.ScreenCoordinates)
            {
                szFloatTot.Width = (float)m_sizeScreenCoords.Width;
                szFloatTot.Height = (float)m_sizeScreenCoords.Height;
            }
            else if (m_sizing == Annotation3DSizing.Automatic)
            {
                if (natzp.IsEmpty)
                {
                    if (m_Chart.m_rd != null) natzp = m_Chart.MeasureTextRenderSize(m_strText, m_textStyle.m_font);
                }
                if (m_style == AnnotationStyle.Triangle || m_style == AnnotationStyle.TriangleArrow)
                {
                    this.updateTriangleXYSize(natzp, ref szFloatTot);
                }
                else
                {
                    szFloatTot.Width = (m_szTextMeasured.Width + 2 * m_iAutoSizePadding);
                    szFloatTot.Height = (m_szTextMeasured.Height + 2 * m_iAutoSizePadding);
                }
                if (m_textStyle.m_shadow.Style == TextShadowStyle.DropShadow)
                {
                    szFloatTot.Width += m_textStyle.m_shadow.m_offset.X;
                    szFloatTot.Height += m_textStyle.m_shadow.m_offset.Y;
                }
                else if (m_textStyle.m_shadow.Style == TextShadowStyle.HighContrast)
                {
                    szFloatTot.Width += 2f;
                    szFloatTot.Height += 2f;
                }
            }
            return szFloatTot;
        }

    }
}
