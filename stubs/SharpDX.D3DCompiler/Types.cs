// Stand-in for SharpDX.D3DCompiler (not served here): the types and members ElvaRo.Core's
// shader code calls. Nothing is compiled: shaders are not rebuilt.
namespace SharpDX.D3DCompiler
{
    public class ShaderBytecode : DisposeBase
    {
        protected override void Dispose(bool disposing) { }
    }

    public class ShaderReflection : DisposeBase
    {
        protected override void Dispose(bool disposing) { }
    }

    public class CompilationResult : DisposeBase
    {
        protected override void Dispose(bool disposing) { }
    }

    [System.Flags]
    public enum ShaderFlags { None = 0 }
}
