/*
 * Serializable holder for the 3D wall grid-strip and material colors plus a specular power, with
 * every value defaulted in the constructor; its setters store values only.
 */
namespace ElvaRo.WPF.BindableCharting
{

    [System.Serializable()]
    public class Wall3DColors
    {
        public System.Windows.Media.Color GridStrip1 { get; set; }

        public System.Windows.Media.Color GridStrip2 { get; set; }

        public System.Windows.Media.Color Ambient { get; set; }

        public System.Windows.Media.Color Specular { get; set; }

        public System.Windows.Media.Color Diffuse { get; set; }

        public System.Windows.Media.Color Emissive { get; set; }

        public double SpecularPower { get; set; }

        public Wall3DColors()
        {
            // The two strip colors share alpha 226 and differ only in gray level, 80 versus 30.
            GridStrip1 = System.Windows.Media.Color.FromArgb(226, 80, 80, 80);
            GridStrip2 = System.Windows.Media.Color.FromArgb(226, 30, 30, 30);
            Ambient = System.Windows.Media.Color.FromArgb(255, 0, 0, 0);
            Emissive = System.Windows.Media.Color.FromArgb(255, 0, 0, 0);
            Specular = System.Windows.Media.Color.FromArgb(255, 169, 169, 169);
            Diffuse = System.Windows.Media.Color.FromArgb(255, 220, 220, 220);
            // Ambient and Emissive default to opaque black, and Specular and Diffuse to light
            // grays.
            SpecularPower = 5.0;
        }
    }
}
