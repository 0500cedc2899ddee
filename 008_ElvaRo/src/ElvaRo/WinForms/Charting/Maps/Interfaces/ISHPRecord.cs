// ISHPRecord, for MapConverter's shape-file conversion.
using System.Collections.Generic;
using System.ComponentModel;

namespace ElvaRo.WinForms.Charting.Maps.Interfaces
{
    internal interface ISHPRecord : INotifyPropertyChanged
    {
        bool Included { get; set; }

        string Name { get; set; }

        /// <summary>
        /// Keys, Types and ValuesRaw are independent lists. Nothing in this contract forces equal
        /// lengths.
        /// </summary>
        List<string> Keys { get; set; }

        List<string> Types { get; set; }

        List<byte[]> ValuesRaw { get; set; }
    }
}
