// SetWallMaterials, under the name the theme pass of LanneRen.ThemeBasics calls (ApplyWallColors; the 6th of the 8 arguments
// is the back wall's current specular power). The View3D walls and Material3D hold the same DPs.
using System.Windows.Media;
using ElvaRo.WPF.Charting.Views.View3D;

namespace ElvaRo.WPF.Charting
{
    public sealed partial class LightningChart
    {
    /// <summary>
    /// Applies one material and two strip colours to all six walls. gridStrip1 goes to the first
    /// axis of each wall's name (X, Y or X) and gridStrip2 to the second (Y, Z or Z).
    /// </summary>
    internal void ApplyWallColors(View3D v, Color ambient, Color diffuse, Color emissive, Color specular, float specularPower, Color gridStrip1, Color gridStrip2)
    {
      v.m_wallBack.m_material.SetCurrentValue(Material3D.AmbientColorProperty, ambient.ToCurrentPlat());
      v.m_wallBack.m_material.SetCurrentValue(Material3D.DiffuseColorProperty, diffuse.ToCurrentPlat());
      v.m_wallBack.m_material.SetCurrentValue(Material3D.EmissiveColorProperty, emissive.ToCurrentPlat());
      v.m_wallBack.m_material.SetCurrentValue(Material3D.SpecularColorProperty, specular.ToCurrentPlat());
      v.m_wallBack.m_material.SetCurrentValue(Material3D.SpecularPowerProperty, (double)specularPower);
      v.m_wallBack.SetCurrentValue(WallXY.GridStripColorYProperty, gridStrip2.ToCurrentPlat());
      v.m_wallBack.SetCurrentValue(WallXY.GridStripColorXProperty, gridStrip1.ToCurrentPlat());

      v.m_wallFront.m_material.SetCurrentValue(Material3D.AmbientColorProperty, ambient.ToCurrentPlat());
      v.m_wallFront.m_material.SetCurrentValue(Material3D.DiffuseColorProperty, diffuse.ToCurrentPlat());
      v.m_wallFront.m_material.SetCurrentValue(Material3D.EmissiveColorProperty, emissive.ToCurrentPlat());
      v.m_wallFront.m_material.SetCurrentValue(Material3D.SpecularColorProperty, specular.ToCurrentPlat());
      v.m_wallFront.m_material.SetCurrentValue(Material3D.SpecularPowerProperty, (double)specularPower);
      v.m_wallFront.SetCurrentValue(WallXY.GridStripColorYProperty, gridStrip2.ToCurrentPlat());
      v.m_wallFront.SetCurrentValue(WallXY.GridStripColorXProperty, gridStrip1.ToCurrentPlat());

      v.m_wallLeft.m_material.SetCurrentValue(Material3D.AmbientColorProperty, ambient.ToCurrentPlat());
      v.m_wallLeft.m_material.SetCurrentValue(Material3D.DiffuseColorProperty, diffuse.ToCurrentPlat());
      v.m_wallLeft.m_material.SetCurrentValue(Material3D.EmissiveColorProperty, emissive.ToCurrentPlat());
      v.m_wallLeft.m_material.SetCurrentValue(Material3D.SpecularColorProperty, specular.ToCurrentPlat());
      v.m_wallLeft.m_material.SetCurrentValue(Material3D.SpecularPowerProperty, (double)specularPower);
      v.m_wallLeft.SetCurrentValue(WallYZ.GridStripColorZProperty, gridStrip2.ToCurrentPlat());
      v.m_wallLeft.SetCurrentValue(WallYZ.GridStripColorYProperty, gridStrip1.ToCurrentPlat());

      v.m_wallRight.m_material.SetCurrentValue(Material3D.AmbientColorProperty, ambient.ToCurrentPlat());
      v.m_wallRight.m_material.SetCurrentValue(Material3D.DiffuseColorProperty, diffuse.ToCurrentPlat());
      v.m_wallRight.m_material.SetCurrentValue(Material3D.EmissiveColorProperty, emissive.ToCurrentPlat());
      v.m_wallRight.m_material.SetCurrentValue(Material3D.SpecularColorProperty, specular.ToCurrentPlat());
      v.m_wallRight.m_material.SetCurrentValue(Material3D.SpecularPowerProperty, (double)specularPower);
      v.m_wallRight.SetCurrentValue(WallYZ.GridStripColorZProperty, gridStrip2.ToCurrentPlat());
      v.m_wallRight.SetCurrentValue(WallYZ.GridStripColorYProperty, gridStrip1.ToCurrentPlat());

      v.m_wallTop.m_material.SetCurrentValue(Material3D.AmbientColorProperty, ambient.ToCurrentPlat());
      v.m_wallTop.m_material.SetCurrentValue(Material3D.DiffuseColorProperty, diffuse.ToCurrentPlat());
      v.m_wallTop.m_material.SetCurrentValue(Material3D.EmissiveColorProperty, emissive.ToCurrentPlat());
      v.m_wallTop.m_material.SetCurrentValue(Material3D.SpecularColorProperty, specular.ToCurrentPlat());
      v.m_wallTop.m_material.SetCurrentValue(Material3D.SpecularPowerProperty, (double)specularPower);
      v.m_wallTop.SetCurrentValue(WallXZ.GridStripColorZProperty, gridStrip2.ToCurrentPlat());
      v.m_wallTop.SetCurrentValue(WallXZ.GridStripColorXProperty, gridStrip1.ToCurrentPlat());

      v.m_wallBottom.m_material.SetCurrentValue(Material3D.AmbientColorProperty, ambient.ToCurrentPlat());
      v.m_wallBottom.m_material.SetCurrentValue(Material3D.DiffuseColorProperty, diffuse.ToCurrentPlat());
      v.m_wallBottom.m_material.SetCurrentValue(Material3D.EmissiveColorProperty, emissive.ToCurrentPlat());
      v.m_wallBottom.m_material.SetCurrentValue(Material3D.SpecularColorProperty, specular.ToCurrentPlat());
      v.m_wallBottom.m_material.SetCurrentValue(Material3D.SpecularPowerProperty, (double)specularPower);
      v.m_wallBottom.SetCurrentValue(WallXZ.GridStripColorZProperty, gridStrip2.ToCurrentPlat());
      v.m_wallBottom.SetCurrentValue(WallXZ.GridStripColorXProperty, gridStrip1.ToCurrentPlat());
    }
    }
}
