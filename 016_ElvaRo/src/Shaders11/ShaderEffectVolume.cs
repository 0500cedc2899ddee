/*
 * Describes a volume shader effect built from the Volume shader file. It uses two light-count
 * macros, each raised to at least 100, and compiles with the highest optimization level. The only
 * constructor is private and creates its own RenderingEngine11, while the static members supply
 * defaults and macros without needing an instance.
 */
using System.Windows.Media;

using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using D3D11 = SharpDX.Direct3D11;
using SharpDX.D3DCompiler;
using SharpDX.Mathematics.Interop;



using RectangleF = System.Drawing.RectangleF;
using PointF = System.Drawing.PointF;
using SharpDX;



namespace ElvaRo.Shaders11
{
    internal class ShaderEffectVolume : ShaderEffectBase
    {
        private ShaderEffectVolume() : base(new ElvaRo.RenderingEngine11.RenderingEngine11(), ElvaRo.RenderingDefinitions.EffectFlags.VolumeEffect)
        {
        }

        protected override string GetShaderFileName()
        {
            return ShaderFileName;
        }

        internal static string ShaderFileName
        {
            get
            {
                return "Volume";
            }
        }

        public override int[] GetDefaultMacroValues()
        {
            return DefaultMacroValues;
        }

        internal static int[] DefaultMacroValues
        {
            get
            {
                return new int[] { 100, 100 };
            }
        }

        internal static ShaderMacro[] CraeteDefaultShaderMacros()
        {
            return CreateShaderMacros(DefaultMacroValues);
        }

        protected override ShaderMacro[] CreateShaderMacrosInt(int[] allocs)
        {
            return CreateShaderMacros(allocs);
        }

        /// <summary>
        /// Each count is clamped to a minimum of 100 without changing the caller's array. For
        /// example, {50, 250} gives DIRECTIONAL_LIGHT_MAX_COUNT=100 and POINT_LIGHT_MAX_COUNT=250.
        /// The array must hold at least two values.
        /// </summary>
        public static ShaderMacro[] CreateShaderMacros(int[] allocs)
        {
            ShaderMacro[] macros = new ShaderMacro[2];

            int al_dlight = allocs[0];
            if (al_dlight < 100) al_dlight = 100;
            macros[0].Name = "DIRECTIONAL_LIGHT_MAX_COUNT";
            macros[0].Definition = al_dlight.ToString();

            int al_plight = allocs[1];
            if (al_plight < 100) al_plight = 100;
            macros[1].Name = "POINT_LIGHT_MAX_COUNT";
            macros[1].Definition = al_plight.ToString();

            return macros;
        }

        /// <summary>
        /// Returns the same constraint for every macro index.
        /// </summary>
        protected override MacroValueConstraint GetMacroValueConstraint(int macroIndex)
        {
            return MacroValueConstraint.LessOrEqual;
        }

        /// <summary>
        /// Every entry point gets the same flags, whatever strEntryPoint is.
        /// </summary>
        internal override SharpDX.D3DCompiler.ShaderFlags GetFlags(string strEntryPoint)
        {
            ShaderFlags flags = SharpDX.D3DCompiler.ShaderFlags.OptimizationLevel3;
            return flags;
        }
    }
}
