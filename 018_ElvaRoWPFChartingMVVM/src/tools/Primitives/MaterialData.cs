/*
 * Groups what a mesh needs to draw a surface: the rendering material, a texture reference and a
 * tasjl image. The constructor leaves Texture at its default, so only the material and the image
 * are set.
 */
using WPFMedia3D = System.Windows.Media.Media3D;
using ElvaRo.WPF.ChartingMVVM.tools.Resources;
using ElvaRo.WPF.ChartingMVVM.tools;
using ElvaRo.WPF.ChartingMVVM.tools.ImageAdapter;
using System.Windows.Media;
using System.Windows;
using ElvaRo.RenderingEngine;
using SD = System.Drawing;
using ElvaRo.WPF.ChartingMVVM.tools.Primitives;


namespace ElvaRo.WPF.ChartingMVVM.tools.Primitives
{
    internal struct MaterialData
    {

        public MaterialData(ElvaRo.RenderingEngine.RenderingEngineBase.Material renderingModule, tasjl image)
        {
            this.RenderingModule =
              renderingModule;
            this.Texture =
              default(ElvaRo.WPF.ChartingMVVM.tools.Primitives.TextureReference);
            this.Image =
              image;
        }

        /// <summary>
        /// PrimitiveMesh.Clone carries only this field over into the clone's material.
        /// </summary>
        public ElvaRo.RenderingEngine.RenderingEngineBase.Material RenderingModule;

        public ElvaRo.WPF.ChartingMVVM.tools.Primitives.TextureReference Texture;

        public tasjl Image;
    }

}
