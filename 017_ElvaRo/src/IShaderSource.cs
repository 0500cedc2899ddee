/// <summary>
/// Supplies shader source text, integer keys and macros chosen by keys; disposable.
/// </summary>
internal interface IShaderSource : System.IDisposable
{
    int[] GetKeys();
    string GetSource();
    SharpDX.Direct3D.ShaderMacro[] GetMacros(int[] keys);
}
