/*
 * Configures the volume shader effect for the base class: the shader file name, default allocation
 * values, two light-count macros built from those values, and the compile flags. Each member
 * supplies one setting, and none of them keeps state.
 */
using System.Collections.Generic;
using SharpDX;
using SharpDX.D3DCompiler;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.DXGI; 
using ElvaRo.Charting;
using ElvaRo.ChartComponents;
using ElvaRo.Diagnostics;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine11;
using ElvaRo.RenderingEngine;
using DictToTextureDict3 = System.Collections.Generic.Dictionary<int, System.Collections.Generic.KeyValuePair<int, ElvaRo.RenderingEngine11.TextureUV>>;
using DictToTextureDict = System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<int, ElvaRo.RenderingEngine11.TextureUV>>;
using EffectFlags = ElvaRo.RenderingDefinitions.EffectFlags;

namespace ElvaRo.Shaders11
{
internal class ShaderEffectVolume : ShaderEffectBase
{
    /// <summary>
    /// Private and parameterless; it hands the base a newly created engine and the volume effect
    /// flag.
    /// </summary>
    private ShaderEffectVolume() : base(new RenderingEngine11.RenderingEngine11(), EffectFlags.VolumeEffect){}

        #region BaseClass
        protected override string GetShaderFileName()
        {return ShaderFileName;}
        internal static string ShaderFileName
        {get {return "Volume";} }        

        public override int[] GetDefaultMacroValues()
        {return DefaultMacroValues;}
        internal static int[] DefaultMacroValues
        {get {return new int[]{ 100, 100 };} }        

        internal static ShaderMacro[] CraeteDefaultShaderMacros()
        {return CreateShaderMacros(DefaultMacroValues);}
        protected override ShaderMacro[] CreateShaderMacrosInt(int[] allocs)
        {return CreateShaderMacros(allocs);}        

        /// <summary>
        /// Builds two macros from allocs and raises each count to at least 100 without writing back
        /// into allocs. For example, {50, 250} gives DIRECTIONAL_LIGHT_MAX_COUNT 100 and
        /// POINT_LIGHT_MAX_COUNT 250; allocs needs at least two entries.
        /// </summary>
        public static ShaderMacro[] CreateShaderMacros(int[] allocs)
        {
            ShaderMacro[] result = new ShaderMacro[2];

            //Dirs
             int dirLightCount = allocs[0];
             if (dirLightCount < 100) dirLightCount = 100;
             result[0].Name = "DIRECTIONAL_LIGHT_MAX_COUNT";             
             result[0].Definition = dirLightCount.ToString();                         

            //Points
             int pointLightCount = allocs[1];
             if (pointLightCount < 100) pointLightCount = 100;
             result[1].Name = "POINT_LIGHT_MAX_COUNT";
             result[1].Definition = pointLightCount.ToString();             

             return result;
        }

        /// <summary>
        /// Every macro index shares one constraint.
        /// </summary>
        protected override MacroValueConstraint GetMacroValueConstraint(int macroIndex)
        {return MacroValueConstraint.LessOrEqual;}
        /// <summary>
        /// Every entry point compiles at optimization level 3.
        /// </summary>
        internal override ShaderFlags GetFlags(string strEntryPoint)
        {return ShaderFlags.OptimizationLevel3;}
        #endregion
}
}  
