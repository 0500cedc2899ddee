/*
 * Describes one light source for 3D rendering: whether it is on, its type, its ambient, diffuse
 * and specular colours, its target and location points, spotlight settings and three attenuation
 * values.
 */
namespace ElvaRo.RenderingDefinitions
{
	internal class Light3D
	{
		public bool m_bEnabled = true;

		public LightType m_type = LightType.PointOfLight;

		public ColorRD m_ambientColor = ColorRD.Black;

		public ColorRD m_diffuseColor = ColorRD.White;

		public ColorRD m_specularColor = ColorRD.White;

		public PointDouble3D m_target;

		public bool m_bLocationFromCamera;

		public PointDouble3D m_location;

		public double m_dSpotlightDistribution;

		public double m_dSpotlightConeAngle;

		public double m_dAttn0;

		public double m_dAttn1;

		public double m_dAttn2;

		/// <summary>
		/// Stores each argument unchanged with no range checks. The field initializers above are
		/// therefore replaced by whatever the caller passes, and this applies to the three
		/// attenuation values too.
		/// </summary>
		public Light3D(bool enabled, LightType lighttype, ColorRD ambient, ColorRD diffuce, ColorRD specular, PointDouble3D target, bool locationFromCamera, PointDouble3D location, double spotlightDistribution, double spotlightConeAngle, double att0, double att1, double att2)
		{
			m_bEnabled = enabled;
			m_type = lighttype;
			m_ambientColor = ambient;
			m_diffuseColor = diffuce;
			m_specularColor = specular;
			m_target = target;
			m_bLocationFromCamera = locationFromCamera;
			m_location = location;
			m_dSpotlightDistribution = spotlightDistribution;
			m_dSpotlightConeAngle = spotlightConeAngle;
			m_dAttn0 = att0;
			m_dAttn1 = att1;
			m_dAttn2 = att2;
		}
	}
}
