using ElvaRo.RenderingDefinitions;
using SharpDX.Direct3D;

namespace ElvaRo.Shaders11
{
    /// <summary>
    /// The basic shader effect of the Direct3D 11 engine, for all plain 2D and 3D drawing. Its
    /// macros size the tables of the basic shader: contour steps, directional lights, point lights
    /// and circle sectors. The solid-color variant ignores vertex colors.
    /// </summary>
    internal class ShaderEffectBasic : ShaderEffectBase
    {
        private readonly bool m_bSolidColor;

        public ShaderEffectBasic(RenderingEngine11.RenderingEngine11 re, EffectFlags effect, int[] tableAllocs, bool solidColor)
            : base(re, effect, tableAllocs)
        {
            m_bSolidColor = solidColor;
        }

        internal bool SolidColor
        {
            get { return m_bSolidColor; }
        }

        protected override string GetShaderFileName()
        {
            return ShaderFileName;
        }

        internal static string ShaderFileName
        {
            get { return "BasicEffect"; }
        }

        public override int[] GetDefaultMacroValues()
        {
            return DefaultMacroValues;
        }

        /// <summary>
        /// The engine's defaults: 21 contour steps, one directional and one point light, 32 circle
        /// sectors.
        /// </summary>
        internal static int[] DefaultMacroValues
        {
            get { return new int[] { 21, 1, 1, 32 }; }
        }

        protected override ShaderMacro[] CreateShaderMacrosInt(int[] macroValues)
        {
            return CreateShaderMacros(macroValues);
        }

        /// <summary>
        /// Takes the contour step, directional light, point light and circle sector counts, in
        /// that order; a missing value takes its default.
        /// </summary>
        internal static ShaderMacro[] CreateShaderMacros(params int[] macroValues)
        {
            int[] values = DefaultMacroValues;
            for (int i = 0; macroValues != null && i < macroValues.Length && i < values.Length; i++)
            {
                values[i] = macroValues[i];
            }
            return new ShaderMacro[]
            {
                new ShaderMacro("CONTOUR_ENTRY_COUNT", values[0].ToString()),
                new ShaderMacro("DIRECTIONAL_LIGHT_MAX_COUNT", values[1].ToString()),
                new ShaderMacro("POINT_LIGHT_MAX_COUNT", values[2].ToString()),
                new ShaderMacro("CIRCLE_SECTOR_COUNT", values[3].ToString())
            };
        }

        /// <summary>
        /// A shader built for larger tables serves smaller ones.
        /// </summary>
        protected override MacroValueConstraint GetMacroValueConstraint(int macroIndex)
        {
            return MacroValueConstraint.LessOrEqual;
        }
    }
}
