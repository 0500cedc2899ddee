/*
 * Defines mesh kinds, with zero meaning unspecified, and a settable SharpDX Vector3 position
 * contract.
 */
using SharpDX;

namespace ElvaRo.RenderingEngine
{
    internal enum MeshType
    {
        Unspecified = 0,
        Face = 1,
        Line = 2
    }

    internal interface IPositionContainer
    {
        Vector3 Position { get; set; }
    }
}
