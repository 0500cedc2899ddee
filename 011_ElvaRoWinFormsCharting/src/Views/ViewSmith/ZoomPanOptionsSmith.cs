/*
 * Gives Smith views their own zoom and pan options type. It adds nothing to ZoomPanOptionsRound,
 * and the owner constructor casts the Smith view to ViewRoundBase and passes it to the round base
 * constructor.
 */
namespace ElvaRo.WinForms.Charting.Views.ViewSmith
{
    using ElvaRo.RenderingDefinitions;
    using ElvaRo.WinForms.Charting.SmithSeriesModel;
    using ElvaRo.WinForms.Charting.Views.ViewRound;
    using System;
    using System.ComponentModel;

    /// <summary>
    /// Zoom pan and autofit options for Smith chart view
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(WinForms.Charting.TypeConverters.GeneralTypeConverter))]
    [Description("Zoom, pan options for Smith view")]
    public class ZoomPanOptionsSmith : ZoomPanOptionsRound
    {
        public ZoomPanOptionsSmith()
        {

        }

        public ZoomPanOptionsSmith(ViewSmithBase owner) : base((ViewRoundBase)owner)
        {

        }
    }
}
