// ISHPRecord: joined from 016_ElvaRo/src/WPF/BindableCharting/Maps/Interfaces/ISHPRecord.cs (the 016 flavour's copy; 008 holds none, 011's ShapeFileReader.cs is a rewrite on types no part declares) for MapConverter's shape-file conversion.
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
