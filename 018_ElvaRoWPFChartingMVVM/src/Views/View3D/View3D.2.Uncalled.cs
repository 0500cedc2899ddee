// Out of the build: first-commit members of View3D.2.cs, kept verbatim. Uncalled (no caller in 015-018 under this or any name found); written on members declared nowhere.
using System;
using System.Collections.Generic;
using SharpDX;
using System.Windows;
using System.ComponentModel;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.DataCursor;
using ElvaRo.WPF.ChartingMVVM.Series3D;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;

namespace ElvaRo.WPF.ChartingMVVM.Views.View3D
{
	public partial class View3D
	{
        /// <summary>This is fully private.</summary>
        /// <param name="value">This is fully private.</param>
        private void ValidateXAxisYPrimary(AxisX3D value)
        {
            // The old axis is disposed only when a different instance replaces it. Assigning the
            // same axis again keeps it alive.
            if (m_XAxisPrimary3D != null && m_XAxisPrimary3D != value)
            {
                m_XAxisPrimary3D.Dispose();
            }
            // After a null assignment, this field is immediately rebuilt with the default primary
            // X axis, so it never stays null here.
            m_XAxisPrimary3D = value;
            if (m_XAxisPrimary3D != null)
            {
                // The new axis is attached to this view as its owner node.
                m_XAxisPrimary3D.SetChartNode(this);
            }
            else
            {
                Views3DInitXAxisPrimary();
            }
            // Visibility and flat-shading state are revalidated after every axis swap, because
            // they depend on the current axes.
            ValidateIsVisible();
            ValidateFlatShadingInfo();
        }
        /// <param name="value">This is fully private.</param>
        private void ValidateXAxisYSecondary(AxisX3D value)
        {
            // The same replacement rules apply to the secondary X axis: dispose only a different
            // old instance, and rebuild the defaults on null.
            if (m_XAxisSecondary3D != null && m_XAxisSecondary3D != value)
            {
                m_XAxisSecondary3D.Dispose();
            }
            m_XAxisSecondary3D = value;
            if (m_XAxisSecondary3D != null)
            {
                m_XAxisSecondary3D.SetChartNode(this);
            }
            else
            {
                Views3DInitXAxisSecondary();
            }
            ValidateIsVisible();
            ValidateFlatShadingInfo();
        }
        /// <param name="value">This is fully private.</param>
        private void ValidateYAxisYPrimary(AxisY3D value)
        {
            // The same replacement rules apply to the primary Y axis. A null value rebuilds it as
            // visible at the front left.
            if (m_YAxisPrimary3D != null && m_YAxisPrimary3D != value)
            {
                m_YAxisPrimary3D.Dispose();
            }
            m_YAxisPrimary3D = value;
            if (m_YAxisPrimary3D != null)
            {
                m_YAxisPrimary3D.SetChartNode(this);
            }
            else
            {
                Views3DInitYAxisPrimary();
            }
            ValidateIsVisible();
            ValidateFlatShadingInfo();
        }
        /// <param name="value">This is fully private.</param>
        private void ValidateYAxisYSecondary(AxisY3D value)
        {
            // The same replacement rules apply to the secondary Y axis. A null value rebuilds it
            // hidden at the back right.
            if (m_YAxisSecondary3D != null && m_YAxisSecondary3D != value)
            {
                m_YAxisSecondary3D.Dispose();
            }
            m_YAxisSecondary3D = value;
            if (m_YAxisSecondary3D != null)
            {
                m_YAxisSecondary3D.SetChartNode(this);
            }
            else
            {
                Views3DInitYAxisSecondary();
            }
            ValidateIsVisible();
            ValidateFlatShadingInfo();
        }
	}
}
