/*
 * Gives Smith views their own zoom and pan options type; it adds nothing to the round options, and
 * its owner constructor accepts only a Smith view.
 */
using System.Windows;
using ElvaRo.WPF.Charting.Views.ViewRound;
using System.ComponentModel;
using System;

namespace ElvaRo.WPF.Charting.Views.ViewSmith
{
	[Serializable]
	[TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
	[Description("Zoom, pan options for Smith view")]
	public class ZoomPanOptionsSmith : ElvaRo.WPF.Charting.Views.ViewRound.ZoomPanOptionsRound
	{
		public ZoomPanOptionsSmith()
		{
		}

		public ZoomPanOptionsSmith(ViewSmithBase owner) : base(owner)
		{
		}
	}
}
