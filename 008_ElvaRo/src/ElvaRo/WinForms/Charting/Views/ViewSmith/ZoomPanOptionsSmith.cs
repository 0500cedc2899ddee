/*
 * Zoom-pan options for the Smith view that add nothing to ZoomPanOptionsRound. The owner
 * constructor accepts only a Smith view and passes it straight to the base.
 */
using ElvaRo.WinForms.Charting.Views.ViewRound;
using System;
using System.ComponentModel;

namespace ElvaRo.WinForms.Charting.Views.ViewSmith
{
    [Serializable()]
    [TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
    [Description("Zoom, pan options for Smith view")]
    public class ZoomPanOptionsSmith : ElvaRo.WinForms.Charting.Views.ViewRound.ZoomPanOptionsRound
    {
        public ZoomPanOptionsSmith() : base()
        {
        }

        public ZoomPanOptionsSmith(ViewSmithBase owner) : base(owner)
        {
        }
    }
}
