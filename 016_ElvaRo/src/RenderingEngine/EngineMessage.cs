/*
 * Holds a model as a singly linked chain of EngineMesh nodes, each with its own material and with
 * index lists into an ObjectFileDataBase that the nodes share. A MaterialBuffer wraps a material,
 * a loaded texture and the bitmap info the texture came from. A node is filled either by the OBJ
 * parser or by Create from raw arrays, and UsePrecalculatedNormals then expands the indexed data
 * into flat per-corner vertex, normal and texture-coordinate lists. DrawData keeps the generated
 * rendering resources, and Dispose walks the chain onward from the node it is called on.
 */
using ElvaRo.RenderingDefinitions;
using SharpDX;
using System.Collections.Generic;

namespace ElvaRo.RenderingEngine
{
    /// <summary>
    /// Information about bitmap used as texture in mesh. Original file name
    /// of the bitmap and possibly a set of text lines that specify what is shown in the bitmap.
    /// </summary>
    struct BitmapInfo
    {
        /// <summary>
        /// File name of the bitmap including absolute directory path.
        /// </summary>
        public string Filename;
        /// <summary>
        /// Lines of text WITHIN the texture bitmap. This can be for
        /// example a set of text lines that appear in the bitmap of a LED displya.
        /// </summary>
        public string[] LineSet;

        /// <summary>
        /// Stores both references as given; the line set is kept as it is and is later joined back
        /// into a path by the image loader.
        /// </summary>
        public BitmapInfo(string fileName, string[] lineSet)
        {
            Filename = fileName;
            LineSet = lineSet;
        }
    }


    /// <summary>
    /// Buffer structure that holds material and texture data separate from the mesh.
    /// This is used as a helper structure as we use linked surface materials that must
    /// be replaced from time to time.
    /// </summary>
    struct MaterialBuffer
    {
        public RenderingEngineBase.Material material;
        public BitmapInfo BitmapInfo;
        public IBitmapData texture;

        /// <summary>
        /// A struct constructor must assign every field, so BitmapInfo starts with a null file name
        /// and null lines, which LoadTexture treats as "no texture".
        /// </summary>
        public MaterialBuffer(RenderingEngineBase.Material material,
            IBitmapData texture)
        {
            this.material = material;
            this.texture = texture;
            BitmapInfo = new BitmapInfo(null, null);
        }
    }

    /// <summary>
    /// EngineMesh is a linked mesh that consists of ObjectFileData and DrawData components.
    /// The ObjectFileData contains the modeled data and the DrawData the generated
    /// rendering engine data. Also has a link to the next surface if there are more
    /// than one.
    /// </summary>
    class EngineMesh
    {
        #region Public fields

        /// <summary>
        /// Temporary storage for the vertices of modeled data.
        /// </summary>
        public List<Vector3> Vertices;

        /// <summary>
        /// Temporary storage for the normals of modeled data.
        /// </summary>
        public List<Vector3> Normals;

        /// <summary>
        /// Temporary storage for the texture coordinates of modeled data.
        /// </summary>
        public List<Vector2> TU;
        
        /// <summary>
        /// Temporary storage for the material of modeled data.
        /// </summary>
        public MaterialBuffer Material;

        /// <summary>
        /// Vertice indexes.
        /// </summary>
        public List<int> VerticeIndex;

        /// <summary>
        /// Normals' indexes.
        /// </summary>
        public List<int> NormalIndex;

        /// <summary>
        /// Texture coordinates' indexes.
        /// </summary>
        public List<int> TUIndex;

        /// <summary>
        /// Type of the modeled mesh.
        /// </summary>
        public MeshType MeshType;

        /// <summary>
        /// Modeled object files data. Filled when parsing modeled file. Mainly used
        /// when drawing the mesh.
        /// </summary>
        public ObjectFileDataBase ObjectFileData;

        /// <summary>
        /// Object containing all the necessary data for DirectX 11 to draw the mesh,
        /// that is, buffers for vertex, index, shader pointers, normals, materials,
        /// texture etc.
        /// </summary>
        public DrawData DrawData;

        /// <summary>
        /// The next mesh in the linked list of meshes.
        /// </summary>
        public EngineMesh Next;

        /// <summary>
        /// Stores the flag for clockwise/counterclockwise winding in shape cache
        /// </summary>
        public bool Clockwise;

        /// <summary>
        /// Used to disable transparency for components that have full transparency.
        /// </summary>
        public bool HasTransparentColors;

        /// <summary>
        /// Used in MousePositionToBitmap method. Used to find the point on mesh
        /// that was clicked with mouse in 3D coordinate space.
        /// </summary>
        public Vector3 IntersectionPoint;

        /// <summary>
        /// Used in MousePositionToBitmap. Used to find a nearest triangle in the
        /// mesh that was clicked with mouse in 3D coordinate space.
        /// </summary>
        public Vector3[] NearestTriangleCoordinates;
        
        /// <summary>
        /// Used in MousePositionToBitmap.
        /// </summary>
        public int NearestTriangleCoordinateIndex;

        #endregion

        #region Private fields
        /// <summary>
        /// Copied by Create into ObjectFileData.CopyNormals, and it decides there whether supplied
        /// normals and their indices are kept at all.
        /// </summary>
        bool m_copyNormals;
        #endregion

        #region Public methods

        /// <summary>
        /// Initializes the linked surface mesh.
        /// </summary>
        /// <param name="count">Number of total items</param>
        /// <param name="mt">Engine mesh type.</param>
        /// <param name="copyNormals">Indicates whether to copy normals.</param>
        public EngineMesh(int count, MeshType mt, bool copyNormals = false)
        {
            // Every list is pre-sized to count and starts empty; the parser passes 10, Copy passes
            // 1.
            Vertices = new List<Vector3>(count);
            Normals = new List<Vector3>(count);
            TU = new List<Vector2>(count);
            VerticeIndex = new List<int>(count);
            NormalIndex = new List<int>(count);
            TUIndex = new List<int>(count);
            // Each node starts with the default material and no texture until the parser or Create
            // assigns one.
            Material = new MaterialBuffer(RenderingEngineBase.GetDefaultMaterial(), null);
            MeshType = mt;
            Next = null;
            NearestTriangleCoordinates = new Vector3[3];
            // -1 marks that no nearest triangle has been found yet; the three-element array holds
            // one triangle's corners.
            NearestTriangleCoordinateIndex = -1;

            m_copyNormals = copyNormals;
        }

        /// <summary>
        /// Disposes of the textures of this mesh.
        /// </summary>
        public void DisposeTextures()
        {
            // Only the textures go; the rest of DrawData and the Next chain stay alive.
            if (DrawData != null)
            {
                DrawData.DisposeTextures();
            }
        }


        /// <summary>
        /// Disposes of this mesh.
        /// </summary>
        public void Dispose()
        {
            // SuppressFinalize is called after disposal so the runtime does not queue this object
            // for finalization again.
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposing draws down the chain recursively, so the recursion depth equals the
                // number of nodes after this one.
                DrawData.DisposeAndNull(ref DrawData);

                if (Next != null)
                {
                    Next.Dispose();
                }
            }

            // Links are cleared in every case so that a disposed node no longer holds onto
            // rendering data or to the rest of the chain.
            DrawData = null;
            Next = null;
        }

        /// <summary>
        /// Checks whether the mesh has modeled data.
        /// </summary>
        /// <returns>True if the mesh has vertex indices.</returns>
        internal bool HasData()
        {
            // Only vertex indices count: a node that has texture or normal indices but no vertex
            // indices is treated as empty, which is how the parser decides whether a usemtl line
            // needs a new node.
            return VerticeIndex.Count > 0;
        }

        /// <summary>
        /// Fills vertices, normals and texture coordinates from the given file data.
        /// </summary>
        /// <param name="objectFileData">File data where normals are computed.</param>
        internal void UsePrecalculatedNormals(ObjectFileDataBase objectFileData)
        {
            // Flat lists are rebuilt from scratch on every call, so calling this again after the
            // indices change replaces the old expansion instead of appending to it.
            ObjectFileData = objectFileData;
            Vertices.Clear();
            Normals.Clear();
            TU.Clear();

            // Capacity is set from the index counts because one output entry is produced per
            // index, not per source element.
            Vertices.Capacity = VerticeIndex.Count;
            if (NormalIndex.Count > 0)
                Normals.Capacity = NormalIndex.Count;
            if (TUIndex.Count > 0)
                TU.Capacity = TUIndex.Count;
            
            // Each index position a is one face corner: for example VerticeIndex [0,1,2] with
            // NormalIndex [5,5,5] yields three positions and three copies of normal 5.
            for (int a = 0; a < VerticeIndex.Count; a++)
            {
                int i = VerticeIndex[a];
                Vertices.Add(ObjectFileData.Vertices[i]);
                if (NormalIndex.Count > 0)
                    Normals.Add(ObjectFileData.Normals[NormalIndex[a]]);
                else
                {
                    // With no normal indices, normals are taken per vertex by the same index i,
                    // but only when the file data actually holds normals.
                    if (ObjectFileData.Normals != null)
                    {
                        if (ObjectFileData.Normals.Length > 0)
                            Normals.Add(ObjectFileData.Normals[i]);
                    }
                }
                // Texture coordinates are added only while there is a matching index and it falls
                // within the TU array; out-of-range or negative indices are skipped, so TU can end
                // up shorter than Vertices.
                if (a < TUIndex.Count)
                {
                    if (TUIndex[a] >= 0)
                    {
                        if (TUIndex[a] < ObjectFileData.TU.Length)
                        {
                            TU.Add(ObjectFileData.TU[TUIndex[a]]);
                        }
                    }
                }
            }
            // add ObjectFileData.Normals to the normals list
            if (ObjectFileData.CopyNormals)
            {
                // This appends the complete normal array after any per-corner normals added above,
                // so Normals may then hold more entries than Vertices.
                if (ObjectFileData.Normals != null)
                {
                    if (ObjectFileData.Normals.Length > 0)
                        Normals.AddRange(ObjectFileData.Normals);
                }
            }
        }

        /// <summary>
        /// Compute the number of items in the linked list.
        /// </summary>
        /// <returns>The number of items in the linked list.</returns>
        public int Count()
        {
            // Counts this node and every node after it; nodes before this one in the chain are not
            // counted.
            int count = 0;
            EngineMesh node;
            for (node = this; node != null; node = node.Next)
                count++;
            return count;
        }

        /// <summary>
        /// Update color list of the object file data linked with this mesh.
        /// </summary>
        /// <param name="colors">New set of vertex-specific ABGR colors.</param>
        public void UpdateColors(int[] colors)
        {
            // A null array removes the per-vertex colors and clears the transparency flag.
            if (colors == null)
            {
                HasTransparentColors = false;
                ObjectFileData.VerticeColors = null;
                return;
            }
            // A color array whose length differs from the vertex count is ignored without any
            // change or error.
            if (colors.Length != ObjectFileData.Vertices.Length)
            {
                return;
            }
            // The existing array is reused when its length already matches, so only the contents
            // are overwritten.
            if (ObjectFileData.VerticeColors == null ||
                ObjectFileData.VerticeColors.Length != colors.Length)
            {
                ObjectFileData.VerticeColors = new int[colors.Length];
            }
            System.Array.Copy(
                colors, ObjectFileData.VerticeColors, colors.Length);

            // HasTransparentColors is recomputed from the new colors, so one color with alpha
            // below 255 marks the whole mesh.
            HasTransparentColors = CheckTransparentColors(colors);
        }

        /// <summary>
        /// Creates a copy of this mesh without copying mesh's object file data.
        /// </summary>
        /// <returns></returns>
        public EngineMesh Copy()
        {
            // The copy starts as a fresh node with capacity 1; any list left empty in the source
            // keeps the copy's own new empty list.
            EngineMesh result = new EngineMesh(1, MeshType,false);

            // The file data is shared by reference, so color changes through UpdateColors on
            // either mesh are seen by both.
            result.ObjectFileData = this.ObjectFileData;
            // Only the material values carry over; the copy's texture and bitmap info are left at
            // their struct defaults.
            result.Material = new MaterialBuffer();
            result.Material.material = this.Material.material;
            result.MeshType = this.MeshType;

            if (NormalIndex != null && NormalIndex.Count > 0)
            {
                result.NormalIndex = new List<int>(NormalIndex.Count);
                foreach (int a in NormalIndex)
                    result.NormalIndex.Add(a);
            }
            if (Normals != null && Normals.Count > 0)
            {
                result.Normals = new List<Vector3>(Normals.Count);
                foreach (Vector3 a in Normals)
                    result.Normals.Add(a);
            }
            if (TU != null && TU.Count > 0)
            {
                result.TU = new List<Vector2>(TU.Count);
                foreach (Vector2 a in TU)
                    result.TU.Add(a);
            }
            if (TUIndex != null && TUIndex.Count > 0)
            {
                result.TUIndex = new List<int>(TUIndex.Count);
                foreach (int a in TUIndex)
                    result.TUIndex.Add(a);
            }
            if (VerticeIndex != null && VerticeIndex.Count > 0)
            {
                result.VerticeIndex = new List<int>(VerticeIndex.Count);
                foreach (int a in VerticeIndex)
                    result.VerticeIndex.Add(a);
            }
            // Vertices, Normals and TU copied here are cleared and rebuilt from the shared file
            // data by UsePrecalculatedNormals below, so only the index lists really decide the
            // copy's contents.
            if (Vertices != null && Vertices.Count > 0)
            {
                result.Vertices = new List<Vector3>(Vertices.Count);
                foreach (Vector3 a in Vertices)
                    result.Vertices.Add(a);
            }
            
            // This requires ObjectFileData to be set, since the expansion reads its Vertices
            // array.
            result.UsePrecalculatedNormals(result.ObjectFileData);
            result.HasTransparentColors = this.HasTransparentColors;

            return result;
        }

        /// <summary>
        /// Builds file data and index lists from arrays that have already been computed, instead of
        /// from OBJ text; positions must not be null, and the texture coordinates are indexed with
        /// the same indices as the positions.
        /// </summary>
        internal void Create(Vector3[] positions, Vector3[] normals, int[] colors,
            int[] indices, Vector2[] textureCoordinates, IBitmapData bitmap)
        {
            // The positions array is copied, so later changes to the caller's array do not reach
            // the mesh.
            ObjectFileData = new ObjectFileDataBase(positions.Length);

            // object file data
            ObjectFileData.CopyNormals = m_copyNormals;

            ObjectFileData.Vertices = new Vector3[positions.Length];
            System.Array.Copy(positions, ObjectFileData.Vertices, positions.Length);
            // With explicit indices, texture indices repeat the vertex indices only when a bitmap
            // is given, and normal indices do the same only when normals are given.
            if (indices != null)
            {
                ObjectFileData.VerticeIndex = new List<int>(indices.Length);
                ObjectFileData.VerticeIndex.AddRange(indices);
                if (bitmap != null)
                {
                    ObjectFileData.TUIndex = new List<int>(indices.Length);
                    ObjectFileData.TUIndex.AddRange(indices);
                }
                if (normals != null)
                {
                    ObjectFileData.NormalIndex = new List<int>(indices.Length);
                    ObjectFileData.NormalIndex.AddRange(indices);
                }
            }
            else
            {
                // Without indices, an identity index 0..n-1 is built, for example three positions
                // give [0,1,2] and, with a bitmap, the same [0,1,2] as texture indices.
                ObjectFileData.VerticeIndex.Clear();
                ObjectFileData.VerticeIndex.Capacity = positions.Length;
                for (int i = 0; i < positions.Length; i++)
                {
                    ObjectFileData.VerticeIndex.Add(i);
                    if (bitmap != null)
                    {
                        ObjectFileData.TUIndex.Add(i);
                    }
                }
            }

            // mesh
            VerticeIndex.Clear();
            // The mesh's own index lists are refilled from the file data so they match what
            // UsePrecalculatedNormals will expand.
            VerticeIndex.AddRange(ObjectFileData.VerticeIndex);

            TUIndex.Clear();
            if (bitmap != null)
            {
                TUIndex.AddRange(ObjectFileData.TUIndex);
            }

            NormalIndex.Clear();
            // Normals are kept only when the mesh was constructed with copyNormals; otherwise the
            // supplied normals are dropped along with any normal indices.
            if (m_copyNormals)
            {
                if (normals != null)
                {
                    if (ObjectFileData.NormalIndex.Count > 0)
                    {
                        NormalIndex.AddRange(ObjectFileData.NormalIndex);
                    }
                    ObjectFileData.Normals = new Vector3[normals.Length];
                    System.Array.Copy(normals, ObjectFileData.Normals, normals.Length);
                }
            }

            // Colors are copied and the transparency flag is taken from their alpha bytes; a null
            // array leaves both VerticeColors and the flag unchanged.
            if (colors != null)
            {
                ObjectFileData.VerticeColors = new int[colors.Length];
                System.Array.Copy(
                    colors, ObjectFileData.VerticeColors, colors.Length);
                HasTransparentColors = CheckTransparentColors(colors);
            }

            if (textureCoordinates != null)
            {
                ObjectFileData.TU = new Vector2[textureCoordinates.Length];
                System.Array.Copy(
                    textureCoordinates, ObjectFileData.TU, textureCoordinates.Length);
            }

            // The bitmap is stored as the texture without being copied; the material itself stays
            // as it was.
            Material.texture = bitmap;
        }
        #endregion

        #region Private methods
        
        /// <summary>
        /// Alpha is read from the top byte of each packed color: 0x80FFFFFF gives (0x80FFFFFF
        /// &gt;&gt; 24) &amp; 0xFF = 128, which is below 255, so the result is true; the mask keeps
        /// the arithmetic shift of a negative int from carrying sign bits into the value.
        /// </summary>
        private bool CheckTransparentColors(int[] colors)
        {
            for (int i = 0; i < colors.Length; i++)
                if (((colors[i]>>24)&0xFF) < 255)
                    return true;

            return false;
        }
        #endregion
    }
}
