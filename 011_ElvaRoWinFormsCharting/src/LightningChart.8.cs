/*
 * Picks the image for a dynamic chart background and copies palette steps. Built-in backgrounds
 * are found by searching the executing assembly's embedded resource names for a key returned by
 * tcxcn.pwimw, while the Custom option reads its image from m_CustomDynamicTheme instead.
 * GetDynamicBackgroundImage hands each key to LoadResourceImage, which returns null when nothing
 * matches.
 */
using System.Windows.Forms;
using System.Drawing;

using Microsoft.Win32;
using System.IO;



namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// 2D real-time chart control.
	/// </summary>
	public sealed partial class LightningChart : System.Windows.Forms.UserControl, IChartNode, IChartNodeInt
	{
		#region ThemeUtils


		/// <summary>
		/// Custom returns m_CustomDynamicTheme's own image without touching resources, and any enum
		/// value not tested here returns null.
		/// </summary>
		private Image GetDynamicBackgroundImage(DynamicBackgroundImage backgroundImage)
		{

			if (backgroundImage == DynamicBackgroundImage.BrickWall)
				return LoadResourceImage(tcxcn.pwimw(23009));
			else if (backgroundImage == DynamicBackgroundImage.Magma)
				return LoadResourceImage(tcxcn.pwimw(23007));
			else if (backgroundImage == DynamicBackgroundImage.TurquoiseHexagon)
				return LoadResourceImage(tcxcn.pwimw(22993));
			else if (backgroundImage == DynamicBackgroundImage.Auroras)
				return LoadResourceImage(tcxcn.pwimw(22982));
			else if (backgroundImage == DynamicBackgroundImage.BrushedMetal)
				return LoadResourceImage(tcxcn.pwimw(23090));
			else if (backgroundImage == DynamicBackgroundImage.Paper)
				return LoadResourceImage(tcxcn.pwimw(23084));
			else if (backgroundImage == DynamicBackgroundImage.RedCarbon)
				return LoadResourceImage(tcxcn.pwimw(23078));
			else if (backgroundImage == DynamicBackgroundImage.WorldCyberSpace)
				return LoadResourceImage(tcxcn.pwimw(23069));
			else if (backgroundImage == DynamicBackgroundImage.Custom)
				return m_CustomDynamicTheme.CustomDynamicBackgroundImage;
			else
				return null;
		}

		private Image LoadResourceImage(string resourceName)
		{
			// An empty string means no match was found, which leads to the null return below.
			string fullResourceName = "";
			System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
			string[] resourceNames = assembly.GetManifestResourceNames();
			
			foreach (string v in resourceNames)
			{
				// This is a substring match that stops at the first hit, so when several resource
				// names contain the key, the one listed first by the assembly is used.
				if (v.Contains(resourceName))
				{
					fullResourceName = v;
					break;
				}
			}
			if (string.IsNullOrEmpty(fullResourceName)) return(null);
			Stream stream = assembly.GetManifestResourceStream(fullResourceName);
			if (stream == null) return(null);
			return(Image.FromStream(stream));
		}

		private PaletteStep CopyPaletteStep(PaletteStep source)
		{
			// The new step takes its max value by plain assignment, while nvjes and m_colorUI are
			// set through ChartTools.cyjfg.
			PaletteStep t = new PaletteStep();
			t.m_dMaxValue = source.m_dMaxValue;
			ChartTools.cyjfg(ref t.nvjes, source.nvjes, ref t.m_colorUI);
			return t;
		}

		#endregion


	}
}
