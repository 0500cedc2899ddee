/*
 * Describes one 3D light: on/off state, light type, ambient, diffuse and specular colors,
 * position, direction, range, falloff and three attenuation factors. The only constructor assigns
 * every field from its arguments. The field initialisers (active, gtasf.vnseu, black ambient,
 * white diffuse and specular) are therefore always replaced.
 */
namespace ElvaRo.RenderingDefinitions
{
	internal class RDLight3D
	{
		public RDLight3D(bool lightActive,gtasf lightType,ColorRD lightAmbientColor, ColorRD lightDiffuseColor, ColorRD lightSpecularColor, PointDouble3D lightPosition, bool lightDirectional, PointDouble3D lightDirection, double lightRange, double lightFalloff, double lightAttenuation0, double lightAttenuation1, double lightAttenuation2)
		{
			Active = lightActive;
			LightType = lightType;
			AmbientColor = lightAmbientColor;
			DiffuseColor = lightDiffuseColor;
			SpecularColor = lightSpecularColor;
			Position = lightPosition;
			Directional = lightDirectional;
			Direction = lightDirection;
			Range = lightRange;
			Falloff = lightFalloff;
			Attenuation0 =lightAttenuation0;
			Attenuation1 = lightAttenuation1;
			Attenuation2 = lightAttenuation2;
		}
		public bool Active = true;

		public gtasf LightType = gtasf.vnseu;

		public ColorRD AmbientColor = ColorRD.Black;

		public ColorRD DiffuseColor = ColorRD.White;

		public ColorRD SpecularColor = ColorRD.White;

		public PointDouble3D Position;

		public bool Directional;

		public PointDouble3D Direction;

		public double Range;

		public double Falloff;

		public double Attenuation0;

		public double Attenuation1;

		public double Attenuation2;
	}
}
