using ElvaRo.WinForms.Charting.TypeConverters;
using System.ComponentModel;
using System.IO;
using System;

namespace ElvaRo.WinForms.Charting.Maps
{
    public class MapHeader
    {
        #region Public properties

        /// <summary>
        /// Map description.
        /// </summary>
        [ Description( "Map description." ),
            DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )
        ]
        public String Description { get { return (m_strDescription); } }

        /// <summary>
        /// Map name.
        /// </summary>
        [ Description( "Map name." ),
            DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )
        ]
        public String Name { get { return (m_strName); } }

        /// <summary>
        /// Map file name.
        /// </summary>
        [ Description( "Map file name." ),
            DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )
        ]
        public String FileName { get { return (m_strFileName); } }

        #endregion
        #region Internal properties & methods

        internal String m_strDescription = null;
        internal String m_strName = null;
        internal String m_strFileName = null;

        /// <summary>
        /// The first string in the stream is read and discarded so that the reader is positioned at
        /// the description. Only the description is filled here, so Name and FileName stay null
        /// unless set elsewhere.
        /// </summary>
        internal void readHeader( BinaryReader reader )
        {
            // Skipped on purpose; removing this read would shift the description onto the wrong
            // string.
            reader.ReadString( );

            // Read header.
            m_strDescription = reader.ReadString( );
        }

        #endregion
    }
}
