namespace Arction.WelveLio
{
    /// <summary>
    /// Class for a color changeable 3D closed shape.
    /// </summary>
    internal class ColorableClosedShape3D : iXMLEntity
    {

        #region constructors n destructors
        
        /// <summary>
        /// Left empty so the entity can be built first and filled through m_vertices.
        /// </summary>
        public ColorableClosedShape3D() : base()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="vertices">Vertices to be connected.</param>
        public ColorableClosedShape3D(NormalizedPoint3D vertices)
            : base()
        {
            // A single NormalizedPoint3D value holds the vertices and is stored as passed. The
            // parameterless constructor leaves the vertex entry unset.
            m_vertices = vertices;
        }

        #endregion constructors n destructors
        
        #region Properties
        /// <summary>
        /// Get XML node name.
        /// </summary>
        public override string XMLNodeName { get { return StringTable.Get(50162); } }


        /// <summary>
        /// Get / Set vertices.
        /// </summary>
        public NormalizedPoint3D m_vertices { get { return (NormalizedPoint3D)m_entries[StringTable.Get(50170)]; } set { m_entries[StringTable.Get(50051)] = value; } }
        
        #endregion Properties

            
    }
        
}//Arction.WelveLio.pwetm
