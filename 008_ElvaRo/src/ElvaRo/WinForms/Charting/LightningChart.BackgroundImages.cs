/*
 * Picks a chart's dynamic background image. Built-in choices are loaded by searching the executing
 * assembly's embedded manifest resources for a name fragment, and the Custom choice returns the
 * image held by m_CustomDynamicTheme.
 */
using System;
using System.Drawing;
using System.IO;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using LightningChart = ElvaRo.WinForms.Charting.LightningChart;

namespace ElvaRo.WinForms.Charting
{
	public sealed partial class LightningChart : System.Windows.Forms.UserControl
	{
		#region BUILTIN_THEMES

		/// <summary>
		/// Return dynamic background image of (dynamic)theme.
		/// </summary>
		Image GetDynamicsBackgroundImage(DynamicBackgroundImage enumBackgroundImage)
		{
			// Each built-in value passes a string from gtbbp.ljpln to FindDynamicBackgrImage, so a
			// missing resource gives null rather than an error.
			if (enumBackgroundImage == DynamicBackgroundImage.BrickWall)
			{
				return FindDynamicBackgrImage(gtbbp.ljpln(82593));
			}
			else if (enumBackgroundImage == DynamicBackgroundImage.Magma)
			{
				return FindDynamicBackgrImage(gtbbp.ljpln(82607));
			}
			else if (enumBackgroundImage == DynamicBackgroundImage.TurquoiseHexagon)
			{
				return FindDynamicBackgrImage(gtbbp.ljpln(82577));
			}
			else if (enumBackgroundImage == DynamicBackgroundImage.Auroras)
			{
				return FindDynamicBackgrImage(gtbbp.ljpln(82566));
			}
			else if (enumBackgroundImage == DynamicBackgroundImage.BrushedMetal)
			{
				return FindDynamicBackgrImage(gtbbp.ljpln(82674));
			}
			else if (enumBackgroundImage == DynamicBackgroundImage.Paper)
			{
				return FindDynamicBackgrImage(gtbbp.ljpln(82684));
			}
			else if (enumBackgroundImage == DynamicBackgroundImage.RedCarbon)
			{
				return FindDynamicBackgrImage(gtbbp.ljpln(82662));
			}
			else if (enumBackgroundImage == DynamicBackgroundImage.WorldCyberSpace)
			{
				return FindDynamicBackgrImage(gtbbp.ljpln(82669));
			}
			else if (enumBackgroundImage == DynamicBackgroundImage.Custom)
			{
				// Custom gives null until a custom dynamic theme has been assigned.
				if (m_CustomDynamicTheme == null)
				{
					return null;
				}
				else
				{
					return m_CustomDynamicTheme.CustomDynamicBackgroundImage;
				}
			}
			else
			{
				// Any enum value not handled above gives null.
				return null;
			}
		}

		Image FindDynamicBackgrImage(string sResourceName)
		{
			string nameImages = "";
			System.Reflection.Assembly thisAss = System.Reflection.Assembly.GetExecutingAssembly();
			// The name only has to contain the fragment, and the first match in
			// GetManifestResourceNames order is used.
			foreach (string name in thisAss.GetManifestResourceNames())
			{
				if (name.Contains(sResourceName))
				{
					nameImages = name;
					break;
				}
			}
			// If no resource name matched, the method returns null instead of throwing.
			if (string.IsNullOrEmpty(nameImages))
			{
				return null;
			}
			Stream stream = thisAss.GetManifestResourceStream(nameImages);
			if (stream == null)
			{
				return null;
			}
			// Image.FromStream throws ArgumentException if the resource data is not a valid image.
			return Image.FromStream(stream);
		}

		#endregion
	}
}
