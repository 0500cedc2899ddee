/// <summary>
/// Holds the settings of one light: an enabled flag, an oevtv light type, ambient, diffuse and
/// specular colors, a position, a direction with its UseDirection flag, a range, three attenuation
/// terms and a falloff. The only constructor takes every field as an argument and assigns it, so
/// the field initializers are replaced each time an instance is built. Values are stored as given,
/// with no range checks.
/// </summary>
internal class LightSettings {
    public ElvaRo.RenderingDefinitions.PointDouble3D Position;
    public bool UseDirection;
    public ElvaRo.RenderingDefinitions.PointDouble3D Direction;
    public double Range;
    public double Attenuation0;
    public double Attenuation1;
    public double Attenuation2;
    public double Falloff;
    public bool Enabled = true;
    public oevtv LightType = oevtv.egrqf;
    public ElvaRo.RenderingDefinitions.ColorRD AmbientColor = ElvaRo.RenderingDefinitions.ColorRD.Black;
    public ElvaRo.RenderingDefinitions.ColorRD DiffuseColor = ElvaRo.RenderingDefinitions.ColorRD.White;
    public ElvaRo.RenderingDefinitions.ColorRD SpecularColor = ElvaRo.RenderingDefinitions.ColorRD.White;
    public LightSettings(bool enabled, oevtv lightType, ElvaRo.RenderingDefinitions.ColorRD ambientColor, ElvaRo.RenderingDefinitions.ColorRD diffuseColor, ElvaRo.RenderingDefinitions.ColorRD specularColor, ElvaRo.RenderingDefinitions.PointDouble3D position, bool useDirection, ElvaRo.RenderingDefinitions.PointDouble3D direction, double range, double attenuation0, double attenuation1, double attenuation2, double falloff) {
        Enabled = enabled;
        LightType = lightType;
        AmbientColor = ambientColor;
        DiffuseColor = diffuseColor;
        SpecularColor = specularColor;
        Position = position;
        UseDirection = useDirection;
        Direction = direction;
        Range = range;
        Attenuation0 = attenuation0;
        Attenuation1 = attenuation1;
        Attenuation2 = attenuation2;
        Falloff = falloff;
    }
}
