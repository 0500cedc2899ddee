// hierarchy: declared nowhere in the repository. Written from its only caller, layerform: one map
// area's attribute record, its field names and, at the same indices, the field values as the raw
// bytes read from the shape file's table (layerform decodes them with its Encoding).
using System.Collections.Generic;

namespace Maps_WPF_2D_CS
{
    internal class hierarchy
    {
        /// <summary>Field (column) names of the area record.</summary>
        internal List<string> fieldnames = new List<string>();

        /// <summary>Raw field values, one per entry of fieldnames.</summary>
        internal List<byte[]> rawareaname = new List<byte[]>();
    }
}
