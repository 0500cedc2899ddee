/*
 * Disposable shader effect contract that names its shader file and builds SharpDX macros from
 * integer values.
 */
using System;

namespace ElvaRo.Shaders11
{
    internal interface IShaderEffect: IDisposable
    {
        int[] GetDefaultMacroValues();
        string GetShaderFileName();
        SharpDX.Direct3D.ShaderMacro[] CreateShaderMacros(int[] macroValues);
    }
}
