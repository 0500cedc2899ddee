/*
 * Declares ViewXY's public Panned and YAxisGapChanged events and the CLR wrappers for the
 * BarViewOptions, Border, ZoomPanOptions and YAxes dependency properties. Each setter goes through
 * SetValue, so any changed callback registered for that property runs on assignment, and each
 * getter reads the current effective value.
 */
using System.Windows;
using System.ComponentModel;
using System.Windows.Controls;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
    partial class ViewXY
    {

        #region ----- Events ------

        [Category("Chart")]
        [Description("Panning has ended.")]
        public event PannedEventHandler Panned;

        [Category("Chart")]
        [Description("Occurs when the y-axis gap is reduced to zero, if y-axes do not fit with applied gap to graph area.")]
        public event YAxisGapChangedEventHandler YAxisGapChanged;
        #endregion

        #region ----- Dependency Properties -----

        /// <summary>
        /// Identifies the BarViewOptions dependency property.
        /// </summary>
        [Category("Chart")]
        [Description("Gets or sets bar view options for Bar series. This is a dependency property.")]
        public BarViewOptions BarViewOptions
        {
            // The getter casts directly, so a stored value of another type would throw here.
            get { return (BarViewOptions)GetValue(BarViewOptionsProperty); }
            set { SetValue(BarViewOptionsProperty, value); }
        }


        /// <summary>
        /// Identifies the Border dependency property.
        /// </summary>
        [Category("Chart")]
        [Description("Gets or sets Border Values ViewXY. This is a dependency property.")]
        public ThinBorderXY Border
        {
            get { return (ThinBorderXY)GetValue(BorderProperty); }
            set { SetValue(BorderProperty, value); }
        }

        /// <summary>
        /// Identifies the ZoomPanOptions dependency property.
        /// </summary>
        [Category("Chart")]
        [Description("Gets or sets zoom, pan and auto-fit options. This is a dependency property.")]
        public ZoomPanOptions ZoomPanOptions
        {
            get { return (ZoomPanOptions)GetValue(ZoomPanOptionsProperty); }
            set { SetValue(ZoomPanOptionsProperty, value); }
        }


        /// <summary>
        /// Identifies YAxes dependency property.
        /// </summary>
        [Category("Chart")]
        [Description("Gets or sets Y axis collection. This is a dependency property.")]
        public Axes.AxisYCollection YAxes
        {
            // Unlike the other getters, this one uses as, so a value that is not an
            // AxisYCollection reads back as null instead of throwing.
            get { return GetValue(YAxesProperty) as Axes.AxisYCollection; }
            set { SetValue(YAxesProperty, value); }
        }
        #endregion ----- Dependency Properties -----
    }
}
