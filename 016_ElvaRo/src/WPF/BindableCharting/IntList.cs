using System.Collections.Generic;

namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    /// This list holds int values, which serialize directly once the attribute is present.
    /// </summary>
    [System.Serializable]
    public class IntList : List<int>
    {
    }
}
