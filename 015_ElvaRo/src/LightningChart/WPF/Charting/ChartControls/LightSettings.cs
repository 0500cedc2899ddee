/*
 * Stores the settings of one light: on/off state, type, ambient, diffuse and specular colors, a
 * position, a target point with a flag to use it, and five numeric parameters.
 */
using System;
using Microsoft.Win32;
using ElvaRo;
using ElvaRo.RenderingDefinitions;
namespace LightningChart.WPF.Charting.ChartControls
{
	internal class LightSettings
	{
		public PointDouble3D Position;

		public bool UseTarget;

		public PointDouble3D Target;

		public double Parameter1;

		public double Parameter2;

		public double Parameter3;

		public double Parameter4;

		public double Parameter5;

		/// <summary>
		/// These initializers never survive construction, because the only constructor assigns
		/// Enabled, Type and the three colors from its arguments.
		/// </summary>
		public bool Enabled = true;

		public tavwf Type = tavwf.rbgty;

		public ColorRD AmbientColor = ColorRD.Black;

		public ColorRD DiffuseColor = ColorRD.White;

		public ColorRD SpecularColor = ColorRD.White;

		public LightSettings(bool enabled, tavwf type, ColorRD ambientColor, ColorRD diffuseColor, ColorRD specularColor, PointDouble3D position, bool useTarget, PointDouble3D target, double parameter1, double parameter2, double parameter3, double parameter4, double parameter5)
		{
			Enabled = enabled;
			Type = type;
			AmbientColor = ambientColor;
			DiffuseColor = diffuseColor;
			SpecularColor = specularColor;
			Position = position;
			UseTarget = useTarget;
			Target = target;
			Parameter1 = parameter1;
			Parameter2 = parameter2;
			Parameter3 = parameter3;
			Parameter4 = parameter4;
			Parameter5 = parameter5;
		}
	}
}
