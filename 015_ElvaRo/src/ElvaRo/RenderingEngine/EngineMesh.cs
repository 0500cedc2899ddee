/*
 * Holds one mesh as per-corner index lists into a shared ObjectFileDataBase, plus expanded
 * Vertices, Normals and TU lists, and chains meshes through Next into a singly linked list. Create
 * fills a new ObjectFileDataBase from raw arrays and copies its index lists onto the mesh.
 * UsePrecalculatedNormals then turns those indices into the expanded lists. Copy builds a mesh
 * that shares the same ObjectFileDataBase and expands it again, while UpdateColors replaces the
 * per-vertex colors stored in that shared data. Dispose releases DrawData and, through Next, every
 * mesh after this one.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ElvaRo.RenderingDefinitions;
using SharpDX;

namespace ElvaRo.RenderingEngine
{
    internal class EngineMesh
    {
        public List<Vector3> Vertices;
        public List<Vector3> Normals;
        public List<Vector2> TU;
        public MaterialBuffer Material;
        public List<int> VerticeIndex;
        public List<int> NormalIndex;
        public List<int> TUIndex;
        public MeshType MeshType;
        public ObjectFileDataBase ObjectFileData;
        public bool Clockwise = false;
        public EngineMesh Next;
        public DrawData DrawData = null;
        public bool HasTransparentColors = false;
        public Vector3 IntersectionPoint;
        public int NearestTriangleCoordinateIndex;
        public Vector3[] NearestTriangleCoordinates = null;

        /// <summary>
        /// Set once by the constructor. Create copies it into ObjectFileData.CopyNormals and keeps
        /// the normals and normal indices only when it is true.
        /// </summary>
        private bool m_copyNormals = false;

        public EngineMesh(int count, MeshType mt, bool copyNormals = false)
        {
            Vertices = new List<Vector3>(count);
            Normals = new List<Vector3>(count);
            TU = new List<Vector2>(count);
            VerticeIndex = new List<int>(count);
            NormalIndex = new List<int>(count);
            TUIndex = new List<int>(count);
            Material = new MaterialBuffer(RenderingEngineBase.GetDefaultMaterial(), null);
            MeshType = mt;
            Next = null;
            NearestTriangleCoordinates = new Vector3[3];
            NearestTriangleCoordinateIndex = -1;
            m_copyNormals = copyNormals;
        }

        public void DisposeTextures()
        {
            if (DrawData != null)
                DrawData.DisposeTextures();
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Each mesh disposes its own DrawData and then calls Next.Dispose, which repeats
                // this step down the chain.
                DrawData.DisposeAndNull(ref DrawData);

                if (Next != null)
                    Next.Dispose();
            }

            // These run even when disposing is false, so the mesh always drops its draw data and
            // its chain link.
            DrawData = null;
            Next = null;
        }

        internal bool HasData()
        {
            // Checks only the index list, so a mesh counts as having data before
            // UsePrecalculatedNormals has filled Vertices.
            return 0 < VerticeIndex.Count;
        }

        /// <summary>
        /// Rebuilds Vertices, Normals and TU from scratch so that they line up corner by corner
        /// with VerticeIndex. For example, VerticeIndex {2,0,1} gives Vertices {V[2],V[0],V[1]}.
        /// </summary>
        internal void UsePrecalculatedNormals(ObjectFileDataBase objectFileData)
        {
            ObjectFileData = objectFileData;

            Vertices.Clear();
            Normals.Clear();
            TU.Clear();

            Vertices.Capacity = VerticeIndex.Count;
            if (0 < NormalIndex.Count)
                Normals.Capacity = NormalIndex.Count;
            if (0 < TUIndex.Count)
                TU.Capacity = TUIndex.Count;

            for (int i = 0; i < VerticeIndex.Count; ++i)
            {
                int verticeIndex = VerticeIndex[i];
                Vertices.Add(ObjectFileData.Vertices[verticeIndex]);

                // When NormalIndex is empty, the normal is read at the vertex index instead. The
                // normals array must then reach the highest vertex index used.
                if (0 < NormalIndex.Count)
                    Normals.Add(ObjectFileData.Normals[NormalIndex[i]]);
                else if (ObjectFileData.Normals != null && ObjectFileData.Normals.Length != 0)
                    Normals.Add(ObjectFileData.Normals[verticeIndex]);

                // A missing or out-of-range texture index skips that corner, so TU can end up
                // shorter than Vertices and stop matching it corner by corner.
                if (i < TUIndex.Count && 0 <= TUIndex[i] && TUIndex[i] < ObjectFileData.TU.Length)
                    TU.Add(ObjectFileData.TU[TUIndex[i]]);
            }

            // Appends the whole normals array after the per-corner normals. With 3 corners and 4
            // stored normals, Normals holds 7 entries.
            if (ObjectFileData.CopyNormals)
            {
                if (ObjectFileData.Normals != null && ObjectFileData.Normals.Length != 0)
                    Normals.AddRange(ObjectFileData.Normals);
            }
        }

        public int Count()
        {
            int amount = 0;
            // Counts this mesh and every mesh reached through Next, so a mesh with no Next returns
            // 1.
            for (EngineMesh em = this; em != null; em = em.Next)
            {
                ++amount;
            }

            return amount;
        }

        /// <summary>
        /// Writes to the ObjectFileDataBase, which Copy shares between meshes, so every copy sees
        /// the change. A null array clears the colors.
        /// </summary>
        public void UpdateColors(int[] colors)
        {
            if (colors == null)
            {
                HasTransparentColors = false;
                ObjectFileData.VerticeColors = null;
            }
            else
            {
                // An array whose length is not the vertex count is ignored, and the colors and the
                // transparency flag stay as they were.
                if (colors.Length != ObjectFileData.Vertices.Length)
                    return;

                // Reuses the existing color array when its length already matches.
                if (ObjectFileData.VerticeColors == null || ObjectFileData.VerticeColors.Length != colors.Length)
                    ObjectFileData.VerticeColors = new int[colors.Length];

                System.Array.Copy(colors, ObjectFileData.VerticeColors, colors.Length);

                HasTransparentColors = CheckTransparentColors(colors);
            }
        }

        /// <summary>
        /// Index and list data go into new lists, but ObjectFileData is shared by reference. Only
        /// the material field is carried over from the source's MaterialBuffer.
        /// </summary>
        public EngineMesh Copy()
        {
            EngineMesh em = new EngineMesh(1, MeshType);

            em.ObjectFileData = ObjectFileData;
            em.Material = new MaterialBuffer();
            em.Material.material = Material.material;
            em.MeshType = MeshType;
            
            if (NormalIndex != null && 0 < NormalIndex.Count)
            {
                em.NormalIndex = new List<int>(NormalIndex.Count);
                foreach (int ind in NormalIndex)
                    em.NormalIndex.Add(ind);
            }

            if (Normals != null && 0 < Normals.Count)
            {
                em.Normals = new List<Vector3>(Normals.Count);
                foreach (Vector3 ind in Normals)
                    em.Normals.Add(ind);
            }

            if (TU != null && 0 < TU.Count)
            {
                em.TU = new List<Vector2>(TU.Count);
                foreach (Vector2 ind in TU)
                    em.TU.Add(ind);
            }

            if (TUIndex != null && 0 < TUIndex.Count)
            {
                em.TUIndex = new List<int>(TUIndex.Count);
                foreach (int ind in TUIndex)
                    em.TUIndex.Add(ind);
            }

            if (VerticeIndex != null && 0 < VerticeIndex.Count)
            {
                em.VerticeIndex = new List<int>(VerticeIndex.Count);
                foreach (int ind in VerticeIndex)
                    em.VerticeIndex.Add(ind);
            }

            if (Vertices != null && 0 < Vertices.Count)
            {
                em.Vertices = new List<Vector3>(Vertices.Count);
                foreach (Vector3 ind in Vertices)
                    em.Vertices.Add(ind);
            }

            // Replaces the copied Vertices, Normals and TU with lists rebuilt from the copied
            // indices. When a source list is empty, the copy keeps the empty list from its
            // constructor.
            em.UsePrecalculatedNormals(em.ObjectFileData);

            em.HasTransparentColors = HasTransparentColors;

            return em;
        }

        /// <summary>
        /// One indices array serves as the vertex, texture and normal index, so positions, normals
        /// and texture coordinates must be parallel arrays indexed the same way.
        /// </summary>
        internal void Create( Vector3[] positions, Vector3[] normals, int[] colors, int[] indices, Vector2[] textureCoordinates, IBitmapData bitmap)
        {
            // fill the objectFileData with intended content
            ObjectFileData = new ObjectFileDataBase(positions.Length);
            ObjectFileData.CopyNormals = m_copyNormals;
            ObjectFileData.Vertices = new Vector3[positions.Length];
            System.Array.Copy(positions, ObjectFileData.Vertices, positions.Length);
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
                // if there is no indices array, create an index array containing 0,1,2,...,positions.Length - 1
                ObjectFileData.VerticeIndex.Clear();
                ObjectFileData.VerticeIndex.Capacity = positions.Length;
                for (int i = 0; i < positions.Length; i++)
                {
                    ObjectFileData.VerticeIndex.Add(i);
                    if (bitmap != null)
                        ObjectFileData.TUIndex.Add(i);
                }
            }

            VerticeIndex.Clear();
            VerticeIndex.AddRange(ObjectFileData.VerticeIndex);

            TUIndex.Clear();
            if (bitmap != null)
                TUIndex.AddRange(ObjectFileData.TUIndex);

            NormalIndex.Clear();
            // Without copyNormals, the normals argument is dropped entirely: neither the indices
            // nor the array are stored.
            if (m_copyNormals)
            {
                if (normals != null)
                {
                    if (0 < ObjectFileData.NormalIndex.Count)
                        NormalIndex.AddRange(ObjectFileData.NormalIndex);

                    ObjectFileData.Normals = new Vector3[normals.Length];
                    System.Array.Copy(normals, ObjectFileData.Normals, normals.Length);
                }
            }

            if (colors != null)
            {
                ObjectFileData.VerticeColors = new int[colors.Length];
                System.Array.Copy(colors, ObjectFileData.VerticeColors, colors.Length);
                HasTransparentColors = CheckTransparentColors(colors);
            }

            if (textureCoordinates != null)
            {
                ObjectFileData.TU = new Vector2[textureCoordinates.Length];
                System.Array.Copy(textureCoordinates, ObjectFileData.TU, textureCoordinates.Length);
            }
            // TUIndex is filled only when a bitmap is given. Without one, TUIndex stays empty, so
            // UsePrecalculatedNormals produces no TU entries even when texture coordinates are
            // passed.
            Material.texture = bitmap;
        }

        private bool CheckTransparentColors(int[] colors)
        {
            for (int i = 0; i < colors.Length; ++i)
            {
                // Treats the top byte as alpha. The mask is needed because >> sign-extends a
                // negative int. For 0x80FF0000 the byte is 0x80, which is below 0xff, so the mesh
                // counts as transparent. For 0xFF000000 the shift gives -1, which masks to 0xff,
                // so that color counts as opaque.
                if(((uint)(colors[i] >> 24) & 0xff) < 0xff)
                    return true;
            }

            return false;
        }
    }
}
