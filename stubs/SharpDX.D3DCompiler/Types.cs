// Stand-in for SharpDX.D3DCompiler (not served here): the types and members ElvaRo.Core's
// shader code calls. There is no HLSL compiler: compiling gives a result with errors, and a
// reflection has no resource bindings.
using System;

namespace SharpDX.D3DCompiler
{
    [Flags]
    public enum ShaderFlags
    {
        None = 0,
        Debug = 1,
        SkipOptimization = 4,
        EnableBackwardsCompatibility = 4096,
        OptimizationLevel3 = 32768
    }

    public class ShaderBytecode : DisposeBase
    {
        public ShaderBytecode(byte[] data)
        {
            Data = data ?? new byte[0];
        }

        public byte[] Data { get; private set; }

        public static implicit operator byte[](ShaderBytecode bytecode)
        {
            return bytecode == null ? null : bytecode.Data;
        }

        /// <summary>
        /// No compiler is at hand: the result has errors and no bytecode.
        /// </summary>
        public static CompilationResult Compile(string shaderSource, string entryPoint, string profile, ShaderFlags shaderFlags, Direct3D.ShaderMacro[] defines, string sourceFileName)
        {
            return new CompilationResult(null, new Result(unchecked((int)0x80004005)), "No HLSL compiler is available for " + entryPoint + " (" + profile + ").");
        }

        protected override void Dispose(bool disposing)
        {
        }
    }

    /// <summary>
    /// A compilation's result; it is its own bytecode, which is empty when it has errors.
    /// </summary>
    public class CompilationResult : ShaderBytecode
    {
        public CompilationResult(byte[] bytecode, Result resultCode, string message) : base(bytecode)
        {
            ResultCode = resultCode;
            Message = message;
        }

        public ShaderBytecode Bytecode
        {
            get { return HasErrors ? null : this; }
        }

        public bool HasErrors
        {
            get { return ResultCode.Failure; }
        }

        public string Message { get; private set; }

        public Result ResultCode { get; private set; }
    }

    public struct InputBindingDescription
    {
        public string Name;
        public int BindPoint;
        public int BindCount;
    }

    public class ShaderReflection : DisposeBase
    {
        public ShaderReflection(byte[] shaderBytecode)
        {
        }

        /// <summary>
        /// Without a compiler there is no reflection data: every resource is at slot 0.
        /// </summary>
        public InputBindingDescription GetResourceBindingDescription(string name)
        {
            return new InputBindingDescription { Name = name };
        }

        protected override void Dispose(bool disposing)
        {
        }
    }
}
