/*
 * Holds one drawable piece of geometry in two forms. Root holds the shared indexed source data:
 * positions, colours, opacity, texture coordinates and index lists. Coords, Colors and
 * TextureCoords are flat per-index lists that Build expands from it. SetData fills Root and the
 * index lists, and Build must run afterwards to produce the flat data. Clone copies a mesh and
 * rebuilds it against the same Root. Meshes link through Next into a chain that GetChainLength
 * counts and Dispose tears down along with each mesh's RenderObject.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using ElvaRo.WPF.ChartingMVVM.tools;
using ElvaRo.WPF.ChartingMVVM.tools.Resources;
using SD = System.Drawing;
using SDI = System.Drawing.Imaging;
using ElvaRo.RenderingEngine;
using System.Windows.Media.Effects;

using SharpDX;

using System.Windows.Forms;


namespace ElvaRo.WPF.ChartingMVVM.tools.Primitives
{
    internal class PrimitiveMesh
    {
        /// <summary>
        /// Build fills these flat positions with one entry per element of Indexes; they are not the
        /// shared source positions.
        /// </summary>
        public List<Vector3>
          Coords;

        public MaterialData Material;

        /// <summary>
        /// Holds indexes into Root.amwpk, and Build sets Coords[i] from Root.amwpk[Indexes[i]].
        /// </summary>
        public List<int>
          Indexes;

        public List<Vector3>
          Colors;


        /// <summary>
        /// When not empty, entry i indexes Root.amwpl for entry i of Indexes. When empty, Build
        /// reuses the position index for colours.
        /// </summary>
        public List<int>
          ColorIndexes;

        public List<Vector2>
          TextureCoords;


        /// <summary>
        /// Entry i picks a Root.amwpm coordinate for entry i of Indexes. Out-of-range entries are
        /// skipped, so TextureCoords can end up shorter than Coords.
        /// </summary>
        public List<int>
          TextureIndexes;

        public tasoi Primitive;

        /// <summary>
        /// Shared source data: Clone hands the same object to the copy, so opacity changes made
        /// through either mesh show in both.
        /// </summary>
        public tasop Root;

        /// <summary>
        /// Points to the next mesh in the chain, which Dispose follows recursively.
        /// </summary>
        public PrimitiveMesh Next;

        public bool
          IsMarked;

        /// <summary>
        /// True when any opacity value has an alpha byte below 255; see ContainsTransparency.
        /// </summary>
        public bool
          IsTransparent;

        public Vector3
          Center;

        public Vector3[]
          TriangleVertices;

        /// <summary>
        /// Stays -1 until assigned elsewhere, and the constructor sets it to -1 again.
        /// </summary>
        public int
          SortIndex =
            -1;

        /// <summary>
        /// SetData copies this into Root.amwqi and uses it to decide whether source colours and
        /// colour indexes are kept.
        /// </summary>
        private bool
          m_perVertexColors;

        public global::ElvaRo.RenderingEngine.DrawData RenderObject;


        /// <summary>
        /// Disposes the render object's textures but keeps the object itself, and does nothing
        /// while RenderObject is null.
        /// </summary>
        public void Update()
        {
            if (RenderObject != null)
            {
                RenderObject.DisposeTextures();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes and nulls this mesh's render object, then the rest of the chain, so recursion
        /// depth equals the chain length. Both fields are nulled even when disposing is false.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref RenderObject);
                if (Next != null)
                {
                    Next.Dispose();
                }
            }
            RenderObject = null;
            Next = null;
        }

        /// <summary>
        /// initNumOfItems only sets the starting capacity of the six lists. The material starts
        /// from RenderingEngineBase.amwru with no image.
        /// </summary>
        public PrimitiveMesh(int initNumOfItems, tasoi primitive, bool perVertexColors = false)
        {
            Coords = new List<Vector3>(initNumOfItems);
            Colors = new List<Vector3>(initNumOfItems);
            TextureCoords = new List<Vector2>(initNumOfItems);
            Indexes = new List<int>(initNumOfItems);
            ColorIndexes = new List<int>(initNumOfItems);
            TextureIndexes = new List<int>(initNumOfItems);
            Material = new MaterialData(ElvaRo.RenderingEngine.RenderingEngineBase.amwru(), null);
            Primitive = primitive;
            Next = null;
            TriangleVertices = new Vector3[3];
            SortIndex = -1;
            m_perVertexColors = perVertexColors;
        }

        internal bool HasIndexes()
        {
            return 0 < Indexes.Count;
        }

        /// <summary>
        /// Rebuilds the flat lists from Root through the index lists, so it must run after SetData
        /// or after any index change. For example, Indexes 0,1,2,2,3,0 over four positions yield
        /// six Coords, with the shared corners repeated.
        /// </summary>
        internal void Build(tasop root)
        {
            Root = root;
            Coords.Clear();
            Colors.Clear();
            TextureCoords.Clear();
            Coords.Capacity = Indexes.Count;
            if (0 < ColorIndexes.Count)
            {
                Colors.Capacity = ColorIndexes.Count;
            }
            if (0 < TextureIndexes.Count)
            {
                TextureCoords.Capacity = TextureIndexes.Count;
            }
            for (int i = 0; i < Indexes.Count; i++)
            {
                int index = Indexes[i];
                Coords.Add(Root.amwpk[index]);
                // For each entry the colour comes from the colour index list if there is one.
                // Otherwise it comes from the position index when Root has colours, and otherwise
                // no colour is added.
                if (0 < ColorIndexes.Count)
                {
                    Colors.Add(Root.amwpl[ColorIndexes[i]]);
                }
                else if (Root.amwpl != null && Root.amwpl.Length != 0)
                {
                    Colors.Add(Root.amwpl[index]);
                }
                if (i < TextureIndexes.Count && 0 <= TextureIndexes[i] && TextureIndexes[i] < Root.amwpm.Length)
                {
                    TextureCoords.Add(Root.amwpm[TextureIndexes[i]]);
                }
            }
            // With per-vertex colours on, the whole source colour array is appended after the
            // per-index colours. For example, six indexes and four source colours give ten
            // entries.
            if (Root.amwqi && Root.amwpl != null && Root.amwpl.Length != 0)
            {
                Colors.AddRange(Root.amwpl);
            }
        }

        /// <summary>
        /// Counts this mesh and every mesh after it through Next, so a lone mesh gives 1. The chain
        /// must not loop back on itself.
        /// </summary>
        public int GetChainLength()
        {
            int count = 0;
            for (PrimitiveMesh mesh = this; mesh != null; mesh = mesh.Next)
            {
                count++;
            }
            return count;
        }

        /// <summary>
        /// A null array turns transparency off and drops Root's opacity. An array whose length
        /// differs from the number of source positions is ignored with no change. An existing
        /// opacity array of matching length is reused.
        /// </summary>
        public void SetVertexOpacity(int[] vertexOpacity)
        {
            if (vertexOpacity == null)
            {
                IsTransparent = false;
                Root.amwqh = null;
                return;
            }
            if (vertexOpacity.Length != Root.amwpk.Length)
            {
                return;
            }
            if (Root.amwqh == null || Root.amwqh.Length != vertexOpacity.Length)
            {
                Root.amwqh = new int[vertexOpacity.Length];
            }
            Array.Copy(vertexOpacity, Root.amwqh, vertexOpacity.Length);
            IsTransparent = ContainsTransparency(vertexOpacity);
        }

        /// <summary>
        /// The copy gets fresh lists, the same Root, only the material's RenderingModule, and
        /// IsTransparent. Build then recomputes Coords, Colors and TextureCoords from the copied
        /// index lists, replacing the copies made here. Per-vertex colours are off in the clone,
        /// and IsMarked, Center and SortIndex are not carried over.
        /// </summary>
        public PrimitiveMesh Clone()
        {
            PrimitiveMesh clone = new PrimitiveMesh(1, Primitive);
            clone.Root = Root;
            clone.Material = default(MaterialData);
            clone.Material.RenderingModule = Material.RenderingModule;
            clone.Primitive = Primitive;
            if (ColorIndexes != null && 0 < ColorIndexes.Count)
            {
                clone.ColorIndexes = new List<int>(ColorIndexes.Count);
                foreach (int item in ColorIndexes)
                {
                    clone.ColorIndexes.Add(item);
                }
            }
            if (Colors != null && 0 < Colors.Count)
            {
                clone.Colors = new List<Vector3>(Colors.Count);
                foreach (Vector3 item2 in Colors)
                {
                    clone.Colors.Add(item2);
                }
            }
            if (TextureCoords != null && 0 < TextureCoords.Count)
            {
                clone.TextureCoords = new List<Vector2>(TextureCoords.Count);
                foreach (Vector2 item3 in TextureCoords)
                {
                    clone.TextureCoords.Add(item3);
                }
            }
            if (TextureIndexes != null && 0 < TextureIndexes.Count)
            {
                clone.TextureIndexes = new List<int>(TextureIndexes.Count);
                foreach (int item4 in TextureIndexes)
                {
                    clone.TextureIndexes.Add(item4);
                }
            }
            if (Indexes != null && 0 < Indexes.Count)
            {
                clone.Indexes = new List<int>(Indexes.Count);
                foreach (int item5 in Indexes)
                {
                    clone.Indexes.Add(item5);
                }
            }
            if (Coords != null && 0 < Coords.Count)
            {
                clone.Coords = new List<Vector3>(Coords.Count);
                foreach (Vector3 item6 in Coords)
                {
                    clone.Coords.Add(item6);
                }
            }
            clone.Build(clone.Root);
            clone.IsTransparent = IsTransparent;
            return clone;
        }

        /// <summary>
        /// Replaces Root with a new tasop holding copies of the given arrays, sets the index lists
        /// and records the image. Build must still run to fill the flat lists. Without idIndexes,
        /// each position is its own index from 0 to n-1.
        /// </summary>
        internal void SetData(Vector3[] sourceCoords, Vector3[] sourceColors, int[] sourceOpacity, int[] idIndexes, Vector2[] textureCoords, tasjl image)
        {
            this.Root = new tasop(sourceCoords.Length);
            this.Root.amwqi = m_perVertexColors;
            this.Root.amwpk = new Vector3[sourceCoords.Length];
            System.Array.Copy(sourceCoords, this.Root.amwpk, sourceCoords.Length);

            // The same id list serves as the position indexes and, when an image or colours are
            // given, as texture and colour indexes too.
            if (idIndexes != null)
            {
                this.Root.amwpo = new List<int>(idIndexes.Length);
                this.Root.amwpo.AddRange(idIndexes);
                if (image != null)
                {
                    this.Root.amwpq = new List<int>(idIndexes.Length);
                    this.Root.amwpq.AddRange(idIndexes);
                }
                if (sourceColors != null)
                {
                    this.Root.amwpp = new List<int>(idIndexes.Length);
                    this.Root.amwpp.AddRange(idIndexes);
                }
            }
            else
            {
                this.Root.amwpo.Clear();
                this.Root.amwpo.Capacity = sourceCoords.Length;

                for (int i = 0; i < sourceCoords.Length; i++)
                {
                    this.Root.amwpo.Add(i);
                    if (image != null)
                    {
                        this.Root.amwpq.Add(i);
                    }
                }
            }
            this.Indexes.Clear();
            this.Indexes.AddRange(this.Root.amwpo);
            this.TextureIndexes.Clear();
            if (image != null)
            {
                this.TextureIndexes.AddRange(this.Root.amwpq);
            }
            this.ColorIndexes.Clear();
            // Source colours and colour indexes are kept only with per-vertex colours on;
            // otherwise sourceColors is ignored.
            if (this.m_perVertexColors && sourceColors != null)
            {
                if (0 < this.Root.amwpp.Count)
                {
                    this.ColorIndexes.AddRange(this.Root.amwpp);
                }
                this.Root.amwpl = new Vector3[sourceColors.Length];
                Array.Copy(sourceColors, this.Root.amwpl, sourceColors.Length);
            }
            // A null sourceOpacity leaves IsTransparent as it was.
            if (sourceOpacity != null)
            {
                this.Root.amwqh = new int[sourceOpacity.Length];
                Array.Copy(sourceOpacity, this.Root.amwqh, sourceOpacity.Length);
                this.IsTransparent = ContainsTransparency(sourceOpacity);
            }
            if (textureCoords != null)
            {
                this.Root.amwpm = new Vector2[textureCoords.Length];
                System.Array.Copy(textureCoords, this.Root.amwpm, textureCoords.Length);
            }
            this.Material.Image = image;
        }

        /// <summary>
        /// Reads each value's top byte as alpha, and the mask removes sign extension from the
        /// shift. 0xFFFFFFFF has alpha 255 and counts as opaque, while 0x80FFFFFF has alpha 128 and
        /// marks transparency. An empty array gives false.
        /// </summary>
        private bool ContainsTransparency(int[] opacity)
        {
            for (int i = 0; i < opacity.Length; i++)
            {
                if ((uint)((opacity[i] >> 24) & 255) < 255u)
                {
                    return true;
                }
            }
            return false;
        }


    }
}
