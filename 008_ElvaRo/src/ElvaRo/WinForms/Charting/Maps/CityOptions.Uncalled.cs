// CityOptions: members that nothing in any part calls, on names declared nowhere, moved verbatim from CityOptions.cs
// (nothing in any part calls it (016's copy is uncalled too); it builds fonts through FontProperty, declared nowhere). Kept out of the build; the README lists this file.
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF;
using ElvaRo.WinForms.Charting;
using ElvaRo;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;
using System;
namespace ElvaRo.WinForms.Charting.Maps
{
public partial class CityOptions : ChartNode
{
		/// <summary>
		/// Creates default population categories.
		/// </summary>
		/// <returns></returns>
		public static PopulationCategoryCollection CreateDefaultPopulationCategories()
		{
			PopulationCategoryCollection cpc = new PopulationCategoryCollection();

			FontProperty[] fp = new FontProperty[]{
												new FontProperty(global::gtbbp.ljpln(43158), 8, true, false),
												new FontProperty(global::gtbbp.ljpln(43158), 8, true, false),
												new FontProperty(global::gtbbp.ljpln(43158), 9, true, false),
												new FontProperty(global::gtbbp.ljpln(43158), 10, true, false),
												new FontProperty(global::gtbbp.ljpln(43158), 11, true, false),
												new FontProperty(global::gtbbp.ljpln(43158), 12, true, false)
												};

			Color white = Colors.White;
			Color cyan = Colors.Cyan;
			Color green = Colors.Green;
			Color lime = Colors.Lime;
			Color skyBlue = Colors.SkyBlue;
			Color red = Colors.Red;

			PointShapeStyle[] pss = new PointShapeStyle[]{
												new PointShapeStyle(null, Shape.Rectangle, 
															Color.FromArgb(200, white.R, white.G, white.B), Colors.Black, 
															Colors.Black, Color.FromArgb(128, white.R, white.G, white.B),
															3, 3, 0, 45, 1, GradientFillPoint.Edge, Direction.None, null),
												new PointShapeStyle(null, Shape.Rectangle, 
															Color.FromArgb(200, cyan.R, cyan.G, cyan.B), Colors.Black, 
															Colors.Black, Color.FromArgb(128, white.R, white.G, white.B),
															5, 5, 0, 45, 1, GradientFillPoint.Edge, Direction.None, null),
												new PointShapeStyle(null, Shape.Rectangle, 
															Color.FromArgb(200, green.R, green.G, green.B), Colors.Black, 
															Colors.Green, Color.FromArgb(128, white.R, white.G, white.B),
															5, 5, 0, 45, 1, GradientFillPoint.Edge, Direction.None, null),
												new PointShapeStyle(null, Shape.Rectangle, 
															Color.FromArgb(200, lime.R, lime.G, lime.B), Colors.Black, 
															Colors.Blue, Color.FromArgb(128, white.R, white.G, white.B),
															7, 7, 0, 0, 1, GradientFillPoint.Edge, Direction.None, null),
												new PointShapeStyle(null, Shape.Rectangle, 
															Color.FromArgb(200, red.R, red.G, red.B), Colors.Black, 
															Colors.Orange, Color.FromArgb(128, white.R, white.G, white.B),
															9, 9, 0, 0, 1, GradientFillPoint.Edge, Direction.None, null),
												new PointShapeStyle(null, Shape.Rectangle, 
															Color.FromArgb(200, skyBlue.R, skyBlue.G, skyBlue.B), Colors.Black, 
															Colors.Red, Color.FromArgb(128, white.R, white.G, white.B),
															11, 11, 0, 0, 1, GradientFillPoint.Edge, Direction.None, null),
												};
			uint[] p = new uint[]{ 0, 10000, 100000, 500000, 1000000, 10000000 };

			for( int i = 0; i < 6; i++ )
			{
				PopulationCategory pc = new PopulationCategory( null, p[i] );
				pc.m_cityTitle.FromRaw( fp[i] );
				// The default point style made by the category is disposed before the shared
				// default style replaces it.
				if( pc.m_pointStyle != null ) pc.m_pointStyle.Dispose();
				pc.SetCurrentValue( PopulationCategory.PointStyleProperty, pss[i] );
				cpc.Add( pc );
			}

			return cpc;
		}
// --- moved members end ---
}
}
