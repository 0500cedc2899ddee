// SHPRecord, for MapConverter's shape-file conversion.
using ElvaRo.WinForms.Charting.Maps.Interfaces;

using System.Collections.Generic;

namespace ElvaRo.WinForms.Charting.Maps
{
    internal class SHPRecord : NotifyPropertyChanges, ISHPRecord
    {
        public SHPRecord()
        {
            Keys = new List<string>();
            Types = new List<string>();
            ValuesRaw = new List<byte[]>();
        }

        /// <summary>
        /// Deep copy: Keys and Types get new lists (the strings are shared), and each raw value
        /// gets its own byte array, so editing the copy never changes the source. A null Keys or
        /// Types on the source throws.
        /// </summary>
        public SHPRecord(SHPRecord other)
        {
            Color = other.Color;
            Included = other.Included;
            Keys = new List<string>(other.Keys);
            Name = other.Name;
            Types = new List<string>(other.Types);

            // A null ValuesRaw on the source gives an empty list rather than an exception.
            int amount = other.ValuesRaw != null ? other.ValuesRaw.Count : 0;
            ValuesRaw = new List<byte[]>(amount);
            for (int i = 0; i < amount; i++)
            {
                ValuesRaw.Add(new byte[other.ValuesRaw[i].Length]);
                other.ValuesRaw[i].CopyTo(ValuesRaw[i], 0);
            }
        }

        internal int Color;

        private bool m_bIncluded;
        public bool Included
        {
            get => m_bIncluded;
            set
            {
                // Setting the same value again raises no change event.
                if (value == m_bIncluded) return;
                m_bIncluded = value;
                NotifyPropertyChanged("Included");
            }
        }

        private string m_strName;
        public string Name
        {
            get => m_strName;
            set
            {
                if (value == m_strName) return;
                m_strName = value;
                NotifyPropertyChanged("Name");
            }
        }

        private List<string> m_listKeys;
        public List<string> Keys
        {
            get => m_listKeys;
            set
            {
                // Only a different list instance raises a change; adding to or removing from the
                // current list raises nothing.
                if (value == m_listKeys) return;
                m_listKeys = value;
                // An empty property name tells bound views that every property may have changed,
                // not only Keys.
                NotifyPropertyChanged("");
            }
        }
        private List<string> m_listTypes;
        public List<string> Types
        {
            get => m_listTypes;
            set
            {
                if (value == m_listTypes) return;
                m_listTypes = value;
                NotifyPropertyChanged("");
            }
        }

        private List<byte[]> m_listValuesRaw;
        public List<byte[]> ValuesRaw
        {
            get => m_listValuesRaw;
            set
            {
                if (value == m_listValuesRaw) return;
                m_listValuesRaw = value;
                NotifyPropertyChanged("");
            }
        }
    }
}
