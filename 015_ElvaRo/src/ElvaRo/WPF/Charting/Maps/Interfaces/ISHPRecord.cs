// ISHPRecord: joined from 016_ElvaRo/src/WPF/BindableCharting/Maps/Interfaces/ISHPRecord.cs (the 016_ElvaRo flavour's copy); 015 and 023 hold none.
using System.Collections.Generic;
using System.ComponentModel;

namespace ElvaRo.WPF.Charting.Maps.Interfaces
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
