using System;

namespace Arction.WelveLio
{
    /// <summary>
    /// Class for a color changeable 3D sphere.
    /// </summary>
    internal class ColorableSphereShape3D : iXMLCompositeEntity
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public ColorableSphereShape3D()
            : base()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public ColorableSphereShape3D(Point3DF radius, Point3DF radiusX)
            : base()
        {
            // The shortest overload sets only radius and X radius. The Y and Z radii, the Z offset
            // and both colors stay unset.
            m_radius = radius;
            m_radiusX = radiusX;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public ColorableSphereShape3D(Point3DF radius, Point3DF radiusX, SupportGradientFillStyle zOffset)
            : base()
        {
            m_radius = radius;
            m_radiusX = radiusX;
            // zOffset is a SupportGradientFillStyle, not a Point3DF, so the Z offset is stored as
            // that enum value.
            m_Z_offset = zOffset;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="radiusY">Y-axis radius.</param>
        /// <param name="radiusZ">Z-axis radius.</param>
        /// <param name="radius">Radius.</param>
        /// <param name="radiusX">X-axis radius.</param>
        /// <param name="zOffset">Z-axis offset.</param>
        public ColorableSphereShape3D(Point3DF radiusY, Point3DF radiusZ, Point3DF radius, Point3DF radiusX, SupportGradientFillStyle zOffset)
            : base()
        {
            // Parameter order differs from the other overloads: the Y and Z radii come first, then
            // radius, X radius and Z offset. All four radii are Point3DF, so a call written in the
            // order of the shorter overloads still compiles and puts values under other entries.
            m_radiusY = radiusY;
            m_radiusZ = radiusZ;
            m_radius = radius;
            m_radiusX = radiusX;
            m_Z_offset = zOffset;
        }
        /// <summary>
        /// Get XML node name.
        /// </summary>
        public override string XMLNodeName { get { return StringTable.Get(47265); } }


        /// <summary>
        /// Get / Set radius.
        /// </summary>
        public Point3DF m_radius { get { return (Point3DF)m_entries[StringTable.Get(47283)]; } set { m_entries[StringTable.Get(47289)] = value; } }
        /// <summary>
        /// Get / Set X-axis radius.
        /// </summary>
        public Point3DF m_radiusX { get { return (Point3DF)m_entries[StringTable.Get(47431)]; } set { m_entries[StringTable.Get(47436)] = value; } }
        /// <summary>
        /// Get / Set Y-axis radius.
        /// </summary>
        public Point3DF m_radiusY { get { return (Point3DF)m_entries[StringTable.Get(47445)]; } set { m_entries[StringTable.Get(47447)] = value; } }
        /// <summary>
        /// Get / Set Z-axis radius.
        /// </summary>
        public Point3DF m_radiusZ { get { return (Point3DF)m_entries[StringTable.Get(47441)]; } set { m_entries[StringTable.Get(47449)] = value; } }
        /// <summary>
        /// Get / Set near color.
        /// </summary>
        public String m_colorNear { get { return (String)m_entries[StringTable.Get(48457)]; } set { m_entries[StringTable.Get(48479)] = value; } }
        /// <summary>
        /// Get / Set Z-axis offset.
        /// </summary>
        public SupportGradientFillStyle m_Z_offset { get { return (SupportGradientFillStyle)m_entries[StringTable.Get(48487)]; } set { m_entries[StringTable.Get(48495)] = value; } }
        /// <summary>
        /// Get / Set far color.
        /// </summary>
        public String m_colorFar { get { return (String)m_entries[StringTable.Get(48405)]; } set { m_entries[StringTable.Get(48417)] = value; } }
    }
}
