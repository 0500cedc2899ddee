/*
 * Pairs a texture identifier with a list of texture coordinate strings, and MaterialData holds one
 * as its Texture.
 */
using WPFMedia3D = System.Windows.Media.Media3D;
using ElvaRo.WPF.ChartingMVVM.tools.Resources;
using ElvaRo.WPF.ChartingMVVM.tools;
using ElvaRo.WPF.ChartingMVVM.tools.ImageAdapter;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using SWMI = System.Windows.Media.Imaging;

using SD = System.Drawing;
using SDI = System.Drawing.Imaging;
using ElvaRo.RenderingEngine;
using System.Windows.Forms;
using System.Reflection.Emit;

using System.Linq.Expressions;


namespace ElvaRo.WPF.ChartingMVVM.tools.Primitives
{
    internal struct TextureReference
    {
        public string TextureIdentifier;

        public string[] TextureCoordinates;
        /// <summary>
        /// Chaining to this() zeroes every field first, so the struct is fully assigned. Both
        /// fields are then set from the arguments, with null kept as given.
        /// </summary>
        public TextureReference(string textureIdentifier, string[] textureCoordinates) : this()
        {

            TextureIdentifier =
              textureIdentifier;
            TextureCoordinates =
              textureCoordinates;
        }
    }
}
