/*
 * Holds unsigned HRESULT-style error codes that the SharpDX rendering paths compare against.
 */
namespace ElvaRo.RenderingDefinitions
{
    internal enum SDXExceptionValues : uint
    {
        OutOfMemory = 0x8007000E,
    }
}
