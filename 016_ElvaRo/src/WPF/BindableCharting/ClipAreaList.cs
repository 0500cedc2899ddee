using System.Collections.Generic;

namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    /// Each ClipArea element must be serializable, or saving this list fails.
    /// </summary>
    [System.Serializable]
    public class ClipAreaList : List<ClipArea>
    {
    }
}
