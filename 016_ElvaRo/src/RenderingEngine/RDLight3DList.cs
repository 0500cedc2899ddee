using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    /// The lights of a 3D view, handed to an engine's SetLighting.
    /// </summary>
    [System.Serializable]
    internal class RDLight3DList : List<Light3D>
    {
    }
}
