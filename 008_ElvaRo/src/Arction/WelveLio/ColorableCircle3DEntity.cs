using System.Windows.Forms;
using System.Drawing;

namespace Arction.WelveLio
{
    /// <summary>
    /// Serializes ColorableCircle3D properties.
    /// </summary>
    internal class ColorableCircle3DEntity : iXMLEntity
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public ColorableCircle3DEntity()
            : base()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="radius">Radius of the circle (including border).</param>
        /// <param name="color">Color of the circle.</param>
        public ColorableCircle3DEntity(Point3DF radius, ColorSetting color)
            : base()
        {
            m_radius = radius;
            // The brush color is handed to ColorSerializer under a fixed key, and its alpha is
            // also kept below as its own opacity entry.
            ColorSerializer.SetBrushColor(StringTable.Get(48050), color);
            // The alpha byte is scaled to 0..1 with float division: A = 255 gives 1.0, A = 128
            // gives about 0.502, A = 0 gives 0. Integer division by 255 would give 0 for every
            // alpha below 255.
            m_opacity = (Point3DF)(color.Color.A / 255.0f);
        } 
        /// <summary>
        /// Get XML node name.
        /// </summary>
        public override string XMLNodeName { get { return StringTable.Get(49382); } }

        /// <summary>
        /// Get / Set opacity.
        /// </summary> 
        public Point3DF m_opacity { get { return (Point3DF)m_entries[StringTable.Get(49389)]; } set { m_entries[StringTable.Get(49392)] = value; } }
        /// <summary>
        /// Get / Set radius.
        /// </summary>
        public Point3DF m_radius { get { return (Point3DF)m_entries[StringTable.Get(49287)]; } set { m_entries[StringTable.Get(49292)] = value; } }
    }
}
