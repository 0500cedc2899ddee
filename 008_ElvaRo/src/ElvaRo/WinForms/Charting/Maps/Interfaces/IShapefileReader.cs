// IShapefileReader, for MapConverter's shape-file conversion.
using System.Collections.Generic;
using System.Text;

namespace ElvaRo.WinForms.Charting.Maps.Interfaces
{
    internal interface IShapefileReader
    {
        List<SHPRecord> ReadDBFData(string file);

        /// <summary>
        /// Settable per reader, so one reader's encoding choice does not affect another.
        /// </summary>
        Encoding TextEncoding { get; set; }
    }
}
