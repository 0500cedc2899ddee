/*
 * Defines a vertex made of a position and a float intensity, 16 bytes with three position floats
 * plus one, exposing its position through tasod like ColorVertex.
 */
using System.Windows;
using WPFMedia3D = System.Windows.Media.Media3D;
using System.Windows.Controls;
using SharpDX;


namespace ElvaRo.WPF.ChartingMVVM.tools.Resources
{
    internal struct IntensityVertex :
      tasod
    {
        public Vector3 Position;

        public float Intensity;

        public const int SizeInBytes =
          16;

        public IntensityVertex(float x, float y, float z, float unitIntens)
        {
            this.Position.X =
              x;
            this.Position.Y =
              y;
            this.Position.Z =
              z;
            this.Intensity =
              unitIntens;
        }

        /// <summary>
        /// The int intensity converts to float without scaling, so 3 is stored as 3.0.
        /// </summary>
        public IntensityVertex(Vector3 coords, int unitIntens)
        {
            this.Position =
              coords;
            this.Intensity =
              unitIntens;
        }

        /// <summary>
        /// Setting the position through a boxed tasod copy leaves the original struct unchanged.
        /// </summary>
        Vector3
          tasod.angqf
        {
            get
            {
                return
                  this.Position;
            }
            set
            {
                this.Position =
                  value;
            }
        }
    }
}
