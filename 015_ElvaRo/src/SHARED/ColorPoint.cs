/*
 * A notifying value object that holds an integer Color, a clamp flag, a range string and three
 * lists, with a copy constructor that duplicates them. Each setter returns early when the value is
 * equal (string equality for Range, reference equality for the lists), so a repeated assignment
 * raises no change.
 */
using System;
using System.Collections.Generic;


namespace SHARED
{
    internal class ColorPoint : ElvaRo.WPF.Charting.Maps.NotifyPropertyChanges, tawgd
    {
        internal int Color;

        public bool Clamp 
        {
            get { return m_bClamp; } 
            set { if (value == m_bClamp) return; m_bClamp = value; NotifyPropertyChanged("Clamp"); }
        }

        public string Range 
        {
            get { return m_strRange; }
            // Raises the change under the name "Range"; listeners that filter by name
            // will see a Range change.
            set { if (value == m_strRange) return; m_strRange = value; NotifyPropertyChanged("Range"); }
        }

        public List<String> Names 
        {
            get { return m_vecNames; }
            // The list setters raise the change with an empty name rather than the property's own
            // name.
            set { if (value == m_vecNames) return; m_vecNames = value; NotifyPropertyChanged(""); }
        }

        public List<String> RENAMEPOS 
        {
            get { return m_vecRENAMEPOS; }
            set { if (value == m_vecRENAMEPOS) return; m_vecRENAMEPOS = value; NotifyPropertyChanged(""); }
        }

        public List<byte[]> ValuesRaw
        {
            get { return m_vecValues; }
            set { if (value == m_vecValues) return; m_vecValues = value; NotifyPropertyChanged(""); }
        }

        #region Private
        bool m_bClamp;
        string m_strRange;
        List<String> m_vecNames;
        List<String> m_vecRENAMEPOS;
        List<byte[]> m_vecValues;
        #endregion

        /// <summary>
        /// Starts all three lists empty so none is null. Assigning through the setters raises a
        /// change for each one.
        /// </summary>
        public ColorPoint()
        {
            Names = new List<String>();
            RENAMEPOS = new List<String>();
            ValuesRaw = new List<byte[]>();
        }
        public ColorPoint(ColorPoint src)
        {
            this.Color = src.Color; 
            this.Clamp = src.Clamp;

            // The name lists are copied into new lists, so adding to one object's list leaves the
            // other unchanged.
            this.Names = new List<String>(src.Names);
            this.Range = src.Range; 
            this.RENAMEPOS = new List<String>(src.RENAMEPOS);

            { int n = src.ValuesRaw != null ? src.ValuesRaw.Count : 0;
                // A null source list gives an empty list with capacity 0.
                this.ValuesRaw = new List<byte[]>(n);
                for (int i = 0; i < n; i++)
                {
                    // Each byte array is copied into a fresh array of the same length, so the two
                    // objects share no value buffers.
                    this.ValuesRaw.Add(new byte[src.ValuesRaw[i].Length]);
                    (src.ValuesRaw[i]).CopyTo(this.ValuesRaw[i], 0);
                }
            }
        }

    }
}
