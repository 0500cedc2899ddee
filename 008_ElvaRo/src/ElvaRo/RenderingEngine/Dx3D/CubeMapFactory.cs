/*
 * Builds and combines SharpDX-backed geometry buffers for the Direct3D side of the rendering
 * engine. The merge routines take a list of GeometryBindedDx inputs and pick the first non-empty
 * one as the result. They grow its vertex and index arrays to the summed sizes and append the
 * other inputs' data, rebasing indices through UpdateIndex. WPF-bound inputs go to
 * MergeWpfGeometries instead, and the bake overload runs BakeTransform on the first input before
 * delegating to the plain merge. ExpandIndices turns an IndexMap-addressed buffer into a flat
 * vertex array, CopyMeshBuffers clones geometries, and the primitive builders fill VertexP1 arrays
 * with positions, normals, colours and triangle-list indices for a box, a sphere, a cylinder or
 * cone, and a ring-shaped band.
 */
using SharpDX;
using SharpDX.Mathematics.Interop;
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Text;

namespace ElvaRo.RenderingEngine.Dx3D
{
    internal partial class CubeMapFactory : ElvaRo.RenderingEngine.RenderingEngineBase, ElvaRo.RenderingEngineStatic
    {
        #region MergeGeometries       

        /// <summary>
        /// Merges several bound geometries into one and returns it, or null when nothing can be
        /// merged. The result is the first input with vertices: the instance itself when keepInputs
        /// is true, otherwise a copy of it. It is grown in place to hold the rest. With keepInputs
        /// true the caller's list is emptied and the other inputs are disposed once copied.
        /// copyData is only forwarded to MergeWpfGeometries. Each branch reads the matching buffer
        /// of every other input, so all inputs need main's layout.
        /// </summary>
        public override BaseDefinitions.IExternalGeometry MergeGeometries( List<BaseDefinitions.IExternalGeometry> geometries, bool copyData = false, bool keepInputs = true, bool requireUniqueVertices = true )
        {
            if ( (geometries == null) || (geometries.Count == 0) ) return null;
           
            // A single input is returned as is (or as a copy) without any buffer work; a null
            // entry gives null.
            if ( geometries.Count == 1 )
            {
                if (geometries[ 0 ] == null) return null;

                GeometryBindedBase inst = geometries[ 0 ] as GeometryBindedBase;
                
                // Anything that is neither a GeometryBindedBase nor a WPF geometry is rejected
                // with an ArgumentException.
                if ( inst == null && !(geometries[0] is WpfDX.GeometryBindedWpf) )
                    throw new ArgumentException( Log.GetString( Log.stringID.str20537 ) );
                if ( inst == null ) return this.MergeWpfGeometries( geometries, copyData, keepInputs, requireUniqueVertices );
                
                // With keepInputs true the list is emptied and the input itself is handed back;
                // otherwise the caller keeps the list and gets a copy.
                if( keepInputs ) geometries.Clear();
                else inst = (GeometryBindedBase)inst.Copy(); 
                
                return inst;
            }
            // The type of the first entry decides the path: if it is a WPF geometry, the whole
            // list goes to MergeWpfGeometries whatever the other entries are.
            if ( geometries[ 0 ] is WpfDX.GeometryBindedWpf ) return this.MergeWpfGeometries( geometries, copyData, keepInputs, requireUniqueVertices );
                       
            GeometryBindedDx main = null;
            
            // Holds the inputs after main in list order; their data is appended to main in this
            // order, which fixes where each one's vertices land.
            List<GeometryBindedDx> mergeAgainst = new List<GeometryBindedDx>( geometries.Count - 1 );
            GeometryBindedDx merge = null;

            // indCount sums vertex counts (UsedVerticesCount), matCount sums index array lengths
            // and texCount sums texture coordinate counts; these become the final array sizes.
            // Example: inputs with 4 and 6 vertices and 6 and 12 indices give indCount 10 and
            // matCount 18.
            int indCount = 0;
            int matCount = 0;
            int texCount = 0;

            // ensure correct types, get size parameters
            for (int i = 0; i < geometries.Count; i++)
            {
                // Entries that are not GeometryBindedDx are skipped and contribute nothing.
                merge = geometries[i] as GeometryBindedDx;
                if (merge == null) continue;
                // One input with a non-zero PlatformDataSelfType ends the merge with null and the
                // list is not cleared, though empty inputs seen before it may already have been
                // disposed.
                if(merge.PlatformDataSelfType != 0) return null;
                                
                int count = merge.UsedVerticesCount;
                // Inputs without used vertices are left out; with keepInputs true they are
                // disposed here, since they never reach the result.
                if (count == 0)
                {
                    if(keepInputs) merge.Dispose();
                    continue;
                }
                                
                // The first non-empty input becomes main; its own counts are included in the
                // totals, so the totals cover main plus everything appended.
                if (main == null)
                {
                    if( keepInputs ) main = merge;
                    else main = (GeometryBindedDx)merge.Copy();
                }
                else mergeAgainst.Add( merge );

                indCount += count;
                if (merge.Indices != null)
                {
                    matCount += merge.Indices.Length;
                    // Every input that carries indices, main included, is marked as using them.
                    merge.IndicesUsed = true;
                }
                texCount += merge.TextCoordinatesCount;
            }

            // Clears the caller's list when inputs are consumed; the local reference is dropped
            // either way.
            if( keepInputs ) geometries.Clear();
            geometries = null;

            // Reached when every input was empty, skipped or not a Dx geometry.
            if (main == null) return null;

            // When main has texture coordinates, only texture coordinates (and Attributes1 for
            // attributed geometries) are appended and the method returns here; vertex and index
            // buffers are not merged on this path.
            if (0 < texCount && main.TextCoordinates != null && main.TextCoordinates.Length != 0)
            {
                AttributedGeometryBindedDx mainD = main as AttributedGeometryBindedDx;

                // Grows main's coordinate array to the summed count, keeping main's own
                // coordinates at the front; ResizeAttributes gets the same count so Attributes1
                // stays parallel to the coordinates.
                if(main.TextCoordinates != null) Array.Resize( ref main.TextCoordinates, texCount );
                if(mainD != null) mainD.ResizeAttributes( texCount );

                // Writing starts right after main's coordinates. Example: main has 4 and the next
                // two inputs have 3 and 5, so they land at 4..6 and 7..11, for a total of 12.
                int texInd = main.TextCoordinatesCount;

                foreach (GeometryBindedDx current in mergeAgainst)
                {
                    int count = current.TextCoordinatesCount;

                    if (0 < count)
                    {
                        Array.Copy(current.TextCoordinates, 0, main.TextCoordinates, texInd, count);

                        AttributedGeometryBindedDx currD = current as AttributedGeometryBindedDx;
                        // Attributes are copied only when both main and the input are attributed
                        // geometries, to the same offsets as their coordinates.
                        if (currD != null && mainD != null) Array.Copy( currD.Attributes1, 0, mainD.Attributes1, texInd, count );

                        texInd += count;
                    }

                    // When inputs are consumed, each one is disposed right after its data is
                    // copied.
                    if( keepInputs ) current.Dispose();
                }

                main.TextCoordinatesCount = texCount;
                main.TextCoordinatesUsed = true;                
                main.UpdateFlags();

                // Emptied so the disposed inputs are no longer referenced from here.
                mergeAgainst.Clear();
                return main;
            }

            // Exactly one branch runs, chosen by main's first non-null buffer in the order
            // Vertices, VerticeStride01, VerticesP1, Vertices2Color, VerticesOffsetTex; if none is
            // set, nothing is appended.
            try
            {
                int verticeInd = 0;
                int currentVert = 0;
                int currentInd = 0;

                // currentInd is where the next input's indices are written and starts after main's
                // own indices; if main has no indices, no input's indices are copied, because
                // UpdateIndex needs both sides.
                if (main.Indices != null)
                {
                    currentInd   = main.Indices.Length;
                }

                if (main.Vertices != null)
                {
                    // currentVert is both the write position for the next input's vertices and the
                    // offset added to that input's indices.
                    currentVert = main.Vertices.Length;

                    // Grows the vertex array to the summed vertex count and the index array to the
                    // summed index length, keeping main's own data at the front.
                    Array.Resize( ref main.Vertices, indCount );
                    if (main.Indices != null) Array.Resize( ref main.Indices, matCount );
                    
                    foreach ( GeometryBindedDx current in mergeAgainst )
                    {
                        verticeInd = current.Vertices.Length;
                        Array.Copy(current.Vertices, 0, main.Vertices, currentVert, verticeInd);

                        // Appends this input's indices, shifted by the position its vertices were
                        // copied to.
                        UpdateIndex( main, ref currentInd, currentVert, current );

                        currentVert += verticeInd;
                    }

                    main.VerticesCount = main.Vertices.Length;
                    main.VerticeSize   = 24;
                    main.BufferType = GeometryBindedDx.BuffType.Vertex;
                    
                }
                else if (main.VerticeStride01 != null)
                {
                    // Strip vertices are tracked by VerticeStride01Count, which can be smaller
                    // than the array when the array came from the pool, so the write position
                    // starts from the count, not the length.
                    currentVert = main.VerticeStride01Count;

                    // Joining strips needs two bridge vertices per appended input, so the target
                    // size grows by 2 for each. Example: a 4-vertex strip plus a 3-vertex strip
                    // gives 4 + 3 + 2 = 9.
                    if (requireUniqueVertices) indCount += mergeAgainst.Count * 2;

                    // Small unpooled arrays are resized directly, to indCount plus extra, so the
                    // array can be longer than the count recorded below. Larger arrays, or arrays
                    // already from the pool, are replaced by a rented array with main's vertices
                    // copied over.
                    if (indCount < 100 && !main.VerticeStride01Pooled)
                    {
                        int extra = 0;
                        if (requireUniqueVertices) extra = 2 * mergeAgainst.Count;
                        Array.Resize( ref main.VerticeStride01, indCount + extra );
                    }
                    else
                    {
                        bool pooled;
                        // RentStrideVertices returns the array and whether it came from the pool;
                        // that flag decides later whether the array must be returned.
                        VertexStrip[] rented = RentStrideVertices( null, indCount, out pooled );
                        Array.Copy( main.VerticeStride01, 0, rented, 0, main.VerticeStride01Count );
                        // The old array goes back to the shared pool only if it was rented, and
                        // only after its contents were copied out; clearArray false leaves its
                        // contents in place.
                        if (main.VerticeStride01Pooled) ArrayPool<VertexStrip>.Shared.Return( main.VerticeStride01, false );
                        main.VerticeStride01 = rented;
                        main.VerticeStride01Pooled = pooled;
                    }

                    // The count is set to the final total before the copies, so it covers the
                    // bridge vertices and all appended strips.
                    main.VerticeStride01Count = indCount;
                    if (main.Indices != null) Array.Resize( ref main.Indices, matCount );
                    
                    foreach (GeometryBindedDx current in mergeAgainst)
                    {
                        if (requireUniqueVertices)
                        {
                            // The bridge repeats main's last vertex and then the next strip's
                            // first vertex, copying only position and colour. The triangles they
                            // form are degenerate, so the strips join without drawing connecting
                            // faces. Example: main holds 0..3, slot 4 copies vertex 3, slot 5
                            // copies the input's vertex 0, and the input goes to 6..8.
                            main.VerticeStride01[ currentVert ].Position = main.VerticeStride01[ currentVert - 1 ].Position;
                            main.VerticeStride01[ currentVert ].Color = main.VerticeStride01[ currentVert - 1 ].Color;
                            main.VerticeStride01[ currentVert + 1 ].Position = current.VerticeStride01[ 0 ].Position;
                            main.VerticeStride01[ currentVert + 1 ].Color = current.VerticeStride01[ 0 ].Color;
                            currentVert += 2;
                        }

                        verticeInd = current.VerticeStride01Count;
                        Array.Copy(current.VerticeStride01, 0, main.VerticeStride01, currentVert, verticeInd);

                        // Indices are offset by currentVert after the bridge, so they point at the
                        // copied strip, not at the bridge slots.
                        UpdateIndex(main, ref currentInd, currentVert, current);

                        currentVert += verticeInd;
                    }

                    main.VerticesCount = main.VerticeStride01Count;
                    main.VerticeSize = 12;
                    main.BufferType = GeometryBindedDx.BuffType.VertexStrip;
                    
                }
                else if (main.VerticesP1 != null)
                {
                    // Same pattern as the Vertices branch for the VertexP1 layout: grow to the
                    // summed sizes, copy each input after the previous one and rebase its indices.
                    currentVert = main.VerticesP1.Length;

                    Array.Resize( ref main.VerticesP1, indCount );
                    if (main.Indices != null) Array.Resize( ref main.Indices, matCount );
                    
                    foreach (GeometryBindedDx current in mergeAgainst)
                    {
                        verticeInd = current.VerticesP1.Length;
                        Array.Copy(current.VerticesP1, 0, main.VerticesP1, currentVert, verticeInd);

                        UpdateIndex( main, ref currentInd, currentVert, current );

                        currentVert += verticeInd;
                    }

                    main.VerticesCount = main.VerticesP1.Length;
                    main.VerticeSize = 28;
                    main.BufferType = GeometryBindedDx.BuffType.VertexP1;
                    
                }
                else if (main.Vertices2Color != null)
                {
                    // Same pattern for the two-colour layout.
                    currentVert = main.Vertices2Color.Length;

                    Array.Resize( ref main.Vertices2Color, indCount );
                    if( main.Indices != null ) Array.Resize( ref main.Indices, matCount );

                    foreach ( GeometryBindedDx current in mergeAgainst )
                    {
                        verticeInd = current.Vertices2Color.Length;
                        Array.Copy( current.Vertices2Color, 0, main.Vertices2Color, currentVert, verticeInd );

                        UpdateIndex( main, ref currentInd, currentVert, current );

                        currentVert += verticeInd;
                    }

                    main.VerticesCount = main.Vertices2Color.Length;
                    main.VerticeSize = 28;
                    main.BufferType = GeometryBindedDx.BuffType.Vertex2Color;
                }
                else if (main.VerticesOffsetTex != null)
                {
                    // Same pattern for the offset-texture layout.
                    currentVert = main.VerticesOffsetTex.Length;

                    Array.Resize( ref main.VerticesOffsetTex, indCount );
                    if( main.Indices != null ) Array.Resize( ref main.Indices, matCount );

                    foreach ( GeometryBindedDx current in mergeAgainst )
                    {
                        verticeInd = current.VerticesOffsetTex.Length;
                        Array.Copy( current.VerticesOffsetTex, 0, main.VerticesOffsetTex, currentVert, verticeInd );

                        UpdateIndex( main, ref currentInd, currentVert, current );

                        currentVert += verticeInd;
                    }

                    main.VerticesCount = main.VerticesOffsetTex.Length;
                    main.VerticeSize = 16;
                    main.BufferType = GeometryBindedDx.BuffType.VertexOffsetTex;
                }

                // IndicesCount follows the grown index array, whichever branch ran.
                if ( main.Indices != null ) main.IndicesCount = main.Indices.Length;

            }
            catch (Exception)
            {
                // Rethrows unchanged with the original stack trace; nothing is undone, so main may
                // already be partly grown when an exception leaves the try block.
                throw;

            }

            // With keepInputs true the appended inputs are disposed now that their data lives in
            // main.
            if( keepInputs )
            {
                foreach (GeometryBindedDx current in mergeAgainst) if (current != null) current.Dispose();
                mergeAgainst.Clear();
            }

            mergeAgainst = null;

            // Flags are refreshed after all counts are set, and IndicesUsed is forced on for the
            // result.
            main.UpdateFlags();
            main.IndicesUsed = true;

            return main;
        }

        /// <summary>
        /// Appends current's indices to main.Indices at currentInd, adding currentVert (where
        /// current's vertices start in main) to each, and advances currentInd past them. Nothing
        /// happens unless both main and current have index arrays, and currentInd then stays where
        /// it is.
        /// </summary>
        static void UpdateIndex( GeometryBindedDx main, ref int currentInd, int currentVert, GeometryBindedDx current )
        {
            if ( (main.Indices != null) && (current.Indices != null) )
            {
                int index = current.Indices.Length;
                Array.Copy( current.Indices, 0, main.Indices, currentInd, index );
                // Example: current's indices [0, 1, 2] copied after main's 4 vertices become [4,
                // 5, 6].
                for ( int i = currentInd; i < currentInd + index; i++ ) main.Indices[ i ] += ( uint )currentVert;

                currentInd = currentInd + index;
                main.IndicesUsed = true;
            }
        }

        #endregion

        #region BakeMerge

        /// <summary>
        /// Bakes the bake value into the first geometry with BakeTransform and merges the result
        /// with the others through the overload above. The caller's list is emptied on every path
        /// except the one-entry case, which passes the list straight to BakeTransform.
        /// </summary>
        public override BaseDefinitions.IExternalGeometry MergeGeometries( List<BaseDefinitions.IExternalGeometry> geometries, float bake, bool keepInputs = true, bool requireUniqueVertices = true)
        {
            if (( geometries == null ) || (geometries.Count == 0)) return null;

            // A null first entry discards the whole list and gives null.
            if (geometries[ 0 ] == null)
            {
                geometries.Clear(); 
                return null;
            }

            int cnt = geometries.Count;
            // A single geometry is only baked; the result is cast to GeometryBindedBase, so a
            // non-matching type comes back as null.
            if ( cnt == 1 ) return this.BakeTransform( geometries, bake ) as GeometryBindedBase;
            
            // The first entry is taken out of the list and passed alone to BakeTransform. The
            // baked result is then appended after whatever BakeTransform leaves in the request
            // list, followed by the remaining inputs.
            GeometryBindedBase copy0 = geometries[ 0 ] as GeometryBindedBase;
            geometries.RemoveAt( 0 );
            List<BaseDefinitions.IExternalGeometry> requestGeometries = new List<BaseDefinitions.IExternalGeometry>( cnt );
            requestGeometries.Add( copy0 );
            copy0 = this.BakeTransform( requestGeometries, bake ) as GeometryBindedBase;
            requestGeometries.Add( copy0 );
            requestGeometries.AddRange( geometries );
            geometries.Clear();
            
            // The merge consumes the request list (keepInputs true), and the caller's keepInputs
            // is passed on as copyData, which the merge only uses on the WPF path.
            return MergeGeometries( requestGeometries, copyData: keepInputs, keepInputs: true, requireUniqueVertices: requireUniqueVertices );
        }

        #endregion

        #region ClearUnusedArrays

        /// <summary>
        /// Has no effect for this engine; the argument is ignored.
        /// </summary>
        public override void ClearUnusedMeshBuffers(object IExternalGeometry)
        {
        }
        #endregion

        #region Copy and expand

        /// <summary>
        /// Returns a copy chosen by type: an array of Dx geometries gives a new array of element
        /// copies, a single Dx geometry gives its Copy(), an ExternalObjectDx gives a CloneObject
        /// result, and anything else gives null.
        /// </summary>
        public override object CopyMeshBuffers(object geometry)
        {
            // The array case is tested first; an array is not a GeometryBindedDx and would
            // otherwise fall through to null.
            if (geometry is GeometryBindedDx[])
            {
                GeometryBindedDx[] source = geometry as GeometryBindedDx[];
                GeometryBindedDx[] copies = new GeometryBindedDx[source.Length];
                for (int i = 0; i < source.Length; i++)
                {
                    copies[i] = (GeometryBindedDx)source[i].Copy();
                }
                return copies;
            }
            if (geometry is GeometryBindedDx) return (geometry as GeometryBindedDx).Copy();
            if (geometry is ExternalObjectDx) return ElvaRo.RenderingEngine.RenderingEngineBase.CloneObject(geometry);
            return null;
        }

        /// <summary>
        /// keepIndices is ignored, so both overloads behave the same.
        /// </summary>
        public override BaseDefinitions.IExternalGeometry ExpandIndices(BaseDefinitions.IExternalGeometry geometry, bool keepIndices)
        {
            return ExpandIndices(geometry);
        }

        /// <summary>
        /// Builds a new, non-indexed triangle-list geometry by reading the source vertices through
        /// IndexMap, so each IndexMap entry becomes one output vertex. Only the first non-null
        /// buffer in the order VerticesNormalTex, VerticesP1, Vertices2Color, VerticesSingle is
        /// used, and without an IndexMap the result has no vertices. Non-Dx input gives null, and
        /// the result gets no index array.
        /// </summary>
        public override BaseDefinitions.IExternalGeometry ExpandIndices(BaseDefinitions.IExternalGeometry geometry)
        {
            GeometryBindedDx source = geometry as GeometryBindedDx;
            if (source == null) return null;

            GeometryBindedDx extGeom = new GeometryBindedDx(this);
            extGeom.Topology = SharpDX.Direct3D.PrimitiveTopology.TriangleList;

            if (source.VerticesNormalTex != null)
            {
                if (source.IndexMap != null)
                {
                    int count = source.IndexMap.Length;
                    extGeom.VerticesNormalTex = new VertexPNT[count];
                    extGeom.VerticeSize = 36;
                    extGeom.BufferType = GeometryBindedDx.BuffType.VertexNormalTex;
                    extGeom.VerticesCount = count;
                    // Example: IndexMap [0, 1, 2, 2, 1, 3] gives six vertices, with source
                    // vertices 1 and 2 repeated.
                    for (int i = 0; i < count; i++)
                        extGeom.VerticesNormalTex[i] = source.VerticesNormalTex[(int)source.IndexMap[i]];
                }
            }
            else if (source.VerticesP1 != null)
            {
                if (source.IndexMap != null)
                {
                    int count = source.IndexMap.Length;
                    extGeom.VerticeSize = 28;
                    extGeom.BufferType = GeometryBindedDx.BuffType.VertexP1;
                    extGeom.VerticesCount = count;
                    extGeom.VerticesP1 = new VertexP1[count];
                    for (int i = 0; i < count; i++)
                        extGeom.VerticesP1[i] = source.VerticesP1[(int)source.IndexMap[i]];
                }
            }
            else if (source.Vertices2Color != null)
            {
                if (source.IndexMap != null)
                {
                    int count = source.IndexMap.Length;
                    extGeom.VerticeSize = 28;
                    extGeom.BufferType = GeometryBindedDx.BuffType.Vertex2Color;
                    extGeom.VerticesCount = count;
                    extGeom.Vertices2Color = new VertexP2[count];
                    for (int i = 0; i < count; i++)
                        extGeom.Vertices2Color[i] = source.Vertices2Color[(int)source.IndexMap[i]];
                }
            }
            else if (source.VerticesSingle != null && source.IndexMap != null)
            {
                int count = source.IndexMap.Length;
                extGeom.VerticeSize = 16;
                extGeom.BufferType = GeometryBindedDx.BuffType.VertexSingle;
                extGeom.VerticesCount = count;
                extGeom.VerticesSingle = new VertexSingle[count];
                for (int i = 0; i < count; i++)
                    extGeom.VerticesSingle[i] = source.VerticesSingle[(int)source.IndexMap[i]];
            }

            return extGeom;
        }

        #endregion

        #region Primitives

        /// <summary>
        /// Builds an axis-aligned box centred on the origin as 24 VertexP1 vertices and 36 indices.
        /// There are four vertices per face, so each face carries its own flat normal, and two
        /// triangles per face.
        /// </summary>
        public override BaseDefinitions.IExternalGeometry CubePrimitive(float Width, float Height, float Depth)
        {
            GeometryBindedDx extGeom = new GeometryBindedDx(this);
            extGeom.Topology = SharpDX.Direct3D.PrimitiveTopology.TriangleList;

            int index = 0;
            // Half extents: a Width of 2 puts the x faces at -1 and +1.
            float w2 = Width / 2f;
            float h2 = Height / 2f;
            float d2 = Depth / 2f;

            VertexP1[] vertices = new VertexP1[4 * 6];

            // Faces are written in the order -Z, +X, +Z, -X, +Y, -Y, and within each face the four
            // corners follow one pattern, so a single index pattern serves all faces.
            vertices[index].Position = new Vector3(-w2, -h2, -d2);
            vertices[index++].Normal = new Vector3(0, 0, -1);

            vertices[index].Position = new Vector3(-w2, h2, -d2);
            vertices[index++].Normal = new Vector3(0, 0, -1);

            vertices[index].Position = new Vector3(w2, -h2, -d2);
            vertices[index++].Normal = new Vector3(0, 0, -1);

            vertices[index].Position = new Vector3(w2, h2, -d2);
            vertices[index++].Normal = new Vector3(0, 0, -1);

            vertices[index].Position = new Vector3(w2, -h2, -d2);
            vertices[index++].Normal = new Vector3(1, 0, 0);

            vertices[index].Position = new Vector3(w2, h2, -d2);
            vertices[index++].Normal = new Vector3(1, 0, 0);

            vertices[index].Position = new Vector3(w2, -h2, d2);
            vertices[index++].Normal = new Vector3(1, 0, 0);

            vertices[index].Position = new Vector3(w2, h2, d2);
            vertices[index++].Normal = new Vector3(1, 0, 0);

            vertices[index].Position = new Vector3(w2, -h2, d2);
            vertices[index++].Normal = new Vector3(0, 0, 1);

            vertices[index].Position = new Vector3(w2, h2, d2);
            vertices[index++].Normal = new Vector3(0, 0, 1);

            vertices[index].Position = new Vector3(-w2, -h2, d2);
            vertices[index++].Normal = new Vector3(0, 0, 1);

            vertices[index].Position = new Vector3(-w2, h2, d2);
            vertices[index++].Normal = new Vector3(0, 0, 1);

            vertices[index].Position = new Vector3(-w2, -h2, d2);
            vertices[index++].Normal = new Vector3(-1, 0, 0);

            vertices[index].Position = new Vector3(-w2, h2, d2);
            vertices[index++].Normal = new Vector3(-1, 0, 0);

            vertices[index].Position = new Vector3(-w2, -h2, -d2);
            vertices[index++].Normal = new Vector3(-1, 0, 0);

            vertices[index].Position = new Vector3(-w2, h2, -d2);
            vertices[index++].Normal = new Vector3(-1, 0, 0);

            vertices[index].Position = new Vector3(-w2, h2, -d2);
            vertices[index++].Normal = new Vector3(0, 1, 0);

            vertices[index].Position = new Vector3(-w2, h2, d2);
            vertices[index++].Normal = new Vector3(0, 1, 0);

            vertices[index].Position = new Vector3(w2, h2, -d2);
            vertices[index++].Normal = new Vector3(0, 1, 0);

            vertices[index].Position = new Vector3(w2, h2, d2);
            vertices[index++].Normal = new Vector3(0, 1, 0);

            vertices[index].Position = new Vector3(w2, -h2, -d2);
            vertices[index++].Normal = new Vector3(0, -1, 0);

            vertices[index].Position = new Vector3(w2, -h2, d2);
            vertices[index++].Normal = new Vector3(0, -1, 0);

            vertices[index].Position = new Vector3(-w2, -h2, -d2);
            vertices[index++].Normal = new Vector3(0, -1, 0);

            vertices[index].Position = new Vector3(-w2, -h2, d2);
            vertices[index++].Normal = new Vector3(0, -1, 0);

            // All 24 corners get white as their packed ARGB colour.
            int White = ElvaRo.RenderingDefinitions.ColorRD.White.ToArgb();
            for (int i = 0; i < index; i++)
            {
                vertices[i].ColorL = White;
            }

            // Face k uses 4k + (0, 1, 2) and 4k + (2, 1, 3), splitting its four corners into two
            // triangles along the diagonal between corners 1 and 2.
            uint[] indices = new uint[] { 0,1,2,2,1,3, 4,5,6,6,5,7, 8,9,10,10,9,11, 12,13,14,14,13,15, 16,17,18,18,17,19, 20,21,22,22,21,23 };

            extGeom.Indices = indices;
            extGeom.IndicesUsed = true;
            extGeom.VerticesCount = index;
            extGeom.VerticeSize = 28;
            extGeom.BufferType = GeometryBindedDx.BuffType.VertexP1;
            extGeom.VerticesP1 = vertices;

            return extGeom;
        }

        /// <summary>
        /// Builds a sphere centred on the origin with its poles on the Y axis: a top pole,
        /// VerticalSegments - 1 rings of HorizontalSegments vertices, and a bottom pole. Normals
        /// point outward from the centre. The index array size assumes at least two vertical
        /// segments.
        /// </summary>
        public override BaseDefinitions.IExternalGeometry XZSpherePrimitive(float Radius, int HorizontalSegments, int VerticalSegments)
        {
            GeometryBindedDx extGeom = new GeometryBindedDx(this);
            extGeom.Topology = SharpDX.Direct3D.PrimitiveTopology.TriangleList;
            extGeom.VerticeSize = 28;
            extGeom.BufferType = GeometryBindedDx.BuffType.VertexP1;

            uint vertex = 0;
            int White = ElvaRo.RenderingDefinitions.ColorRD.White.ToArgb();

            // Allocated for more vertices than are written; 2 + (VerticalSegments - 1) *
            // HorizontalSegments are used and the array is trimmed after the rings. Example: 4
            // horizontal and 3 vertical segments allocate 18 and use 10.
            VertexP1[] vertices = new VertexP1[2 + (VerticalSegments+1) * HorizontalSegments];
            // A fan of HorizontalSegments triangles at each pole plus two triangles per quad in
            // each of the VerticalSegments - 2 bands between rings. Example: 4 and 3 give 24 + 24
            // = 48 indices.
            uint[] indices = new uint[HorizontalSegments * 3 * 2 + (VerticalSegments - 2) * 6 * HorizontalSegments];

            vertices[vertex].Position = new Vector3(0, Radius, 0);
            vertices[vertex].ColorL = White;
            vertices[vertex++].Normal = new Vector3(0, 1, 0);

            // Ring v sits at polar angle v * PI / VerticalSegments from the top, with height
            // Radius * cos and ring radius Radius * sin of that angle; v = 0 and v =
            // VerticalSegments would be the poles, which are written separately.
            double VStep = (Math.PI / VerticalSegments);
            double HStep = (2 * Math.PI / HorizontalSegments);
            for (int v = 1; v < VerticalSegments; v++)
            {
                float w = (float)(v * VStep);
                float y = (float)(Radius * Math.Cos(w));
                float r = (float)(Math.Sin(w) * Radius);

                for (int h = 0; h < HorizontalSegments; h++)
                {
                    float angle = (float)(h * HStep);
                    float x = (float)(r * Math.Cos(angle));
                    float z = (float)(r * Math.Sin(angle));
                    vertices[vertex].Position = new Vector3(x, y, z);
                    vertices[vertex].ColorL = White;
                    vertices[vertex++].Normal = Vector3.Normalize(new Vector3(x, y, z));
                }
            }
            vertices[vertex].Position = new Vector3(0, -Radius, 0);
            vertices[vertex].ColorL = White;
            vertices[vertex++].Normal = new Vector3(0, -1, 0);

            if (vertices.Length != (int)vertex) Array.Resize(ref vertices, (int)vertex);

            int index = 0;
            // Top fan: triangle (0, i + 1, i) for each ring vertex, the last one wrapping to
            // vertex 1. Example with 4 segments: (0,2,1), (0,3,2), (0,4,3), (0,1,4).
            for (uint i = 1; i <= HorizontalSegments; i++)
            {
                indices[index++] = 0;
                if (i == HorizontalSegments)
                    indices[index++] = 1;
                else
                    indices[index++] = i + 1;
                indices[index++] = i;
            }
            // BIndex is the first ring vertex after the top pole and CIndex the ring size, so ring
            // j starts at BIndex + j * CIndex.
            uint BIndex = 1, CIndex = (uint)HorizontalSegments;

            for (uint j = 0; j < VerticalSegments - 2; j++)
            {
                for (uint i = 0; i < HorizontalSegments; i++)
                {
                    uint AIndex = 0, DIndex = 0;
                    // For vertex i of ring j, topLeft is the same vertex on ring j + 1, and AIndex
                    // and DIndex are the next vertex on rings j and j + 1; at the last i they wrap
                    // to the start of each ring.
                    uint topLeft = BIndex + (j + 1) * CIndex + i;
                    if (i == HorizontalSegments - 1)
                    {
                        AIndex = BIndex + j * CIndex;
                        DIndex = BIndex + (j + 1) * CIndex;
                    }
                    else
                    {
                        AIndex = BIndex + j * CIndex + i + 1;
                        DIndex = BIndex + (j + 1) * CIndex + i + 1;
                    }

                    // Two triangles per quad: (ring j at i, ring j next, ring j+1 at i) and (ring
                    // j+1 at i, ring j next, ring j+1 next).
                    indices[index++] = (BIndex + j * CIndex + i);
                    indices[index++] = AIndex;
                    indices[index++] = (topLeft);

                    indices[index++] = topLeft;
                    indices[index++] = AIndex;
                    indices[index++] = DIndex;
                }
            }
            // lastvertIndex is the bottom pole and lastIndex the first vertex of the last ring.
            // Example with 4 and 3: pole 9 and last ring 5..8 give (9,5,6), (9,6,7), (9,7,8) and
            // the wrapping (9,8,5).
            uint lastvertIndex = vertex - 1;
            uint lastIndex = lastvertIndex - CIndex;
            for (uint i = 0; i < HorizontalSegments; i++)
            {
                indices[index++] = (lastvertIndex);
                if (i == HorizontalSegments - 1)
                {
                    indices[index++] = lastvertIndex - 1;
                    indices[index++] = lastIndex;
                }
                else
                {
                    indices[index++] = (lastIndex + i);
                    indices[index++] = (lastIndex + i + 1);
                }
            }

            extGeom.Indices = indices;
            extGeom.IndicesCount = index;
            extGeom.IndicesUsed = true;
            extGeom.VerticesP1 = vertices;
            extGeom.VerticeSize = 28;
            extGeom.BufferType = GeometryBindedDx.BuffType.VertexP1;
            extGeom.VerticesCount = (int)vertex;
            
            return extGeom;
        }

        /// <summary>
        /// Builds an all-white cylinder through the coloured builder, using the same colour for
        /// both ends.
        /// </summary>
        public override BaseDefinitions.IExternalGeometry CylinderPrimitive(float bottomRadius, float topRadius, float Height, int Tessellation, int Steps)
        {
            int White = ElvaRo.RenderingDefinitions.ColorRD.White.ToArgb();
            return this.createCylinderPrimitive(bottomRadius, topRadius, Height, Tessellation, Steps, White, White);
        }
        /// <summary>
        /// Builds a capped cylinder or cone along the Z axis from -Height/2 to +Height/2, the
        /// radius changing linearly from bottomRadius to topRadius. Each of Tessellation slices
        /// gets a bottom cap triangle, Steps side quads and a top cap triangle. Vertices are not
        /// shared between slices, caps or quads, so each quad gets a flat normal. Colours blend
        /// from bottomColor to topColor over the steps.
        /// </summary>
        internal BaseDefinitions.IExternalGeometry createCylinderPrimitive(float bottomRadius, float topRadius, float Height, int Tessellation, int Steps, int topColor, int bottomColor)
        {
            GeometryBindedDx extGeom = new GeometryBindedDx(this);
            extGeom.Topology = SharpDX.Direct3D.PrimitiveTopology.TriangleList;

            uint verticeCount = 0;
            int index = 0;
            float halfheight = Height / 2f;

            // Per slice: 3 + 3 cap vertices and indices plus 4 vertices and 6 indices per step.
            // Example: 8 slices and 2 steps give 48 + 64 = 112 vertices and 48 + 96 = 144 indices.
            VertexP1[] vertices = new VertexP1[6 * Tessellation + Tessellation * Steps * 4];
            uint[] indices = new uint[6 * Tessellation + Tessellation * Steps * 6];

            double rad = 0;
            double step = (2 * Math.PI / Tessellation);

            float fraction = 0f;

            for (int i = 0; i < Tessellation; i++)
            {
                // The last slice uses rad = -step, the same angle as (Tessellation - 1) * step, so
                // its far edge lands exactly on angle 0 where the first slice began rather than on
                // an accumulated sum.
                if (i == Tessellation - 1)
                    rad = -step;

                // a and c are the cos and sin of the slice's start angle, and b and d those of its
                // end angle; every point of the slice is one of these pairs times a radius.
                float a = (float)Math.Cos(rad);
                float b = (float)Math.Cos(rad + step);

                float c = (float)Math.Sin(rad);
                float d = (float)Math.Sin(rad + step);
                // Bottom cap triangle: centre, end-angle edge point, start-angle edge point, all
                // with normal -Z.
                indices[index++] = (verticeCount);
                vertices[verticeCount].Position = new Vector3(0, 0, -halfheight);
                vertices[verticeCount].ColorL = bottomColor;
                vertices[verticeCount++].Normal = new Vector3(0, 0, -1);

                float x = b * bottomRadius;
                float y = d * bottomRadius;
                indices[index++] = (verticeCount);
                vertices[verticeCount].Position = new Vector3(x, y, -halfheight);
                vertices[verticeCount].ColorL = bottomColor;
                vertices[verticeCount++].Normal = new Vector3(0, 0, -1);

                float x2 = a * bottomRadius;
                float y2 = c * bottomRadius;
                indices[index++] = (verticeCount);
                vertices[verticeCount].Position = new Vector3(x2, y2, -halfheight);
                vertices[verticeCount].ColorL = bottomColor;
                vertices[verticeCount++].Normal = new Vector3(0, 0, -1);

                // Per step the radius changes by radiusStep and the height by heightStep. Example:
                // radii 2 to 1 over 4 steps with Height 8 give radiusStep -0.25 and heightStep 2.
                float radiusStep = (topRadius - bottomRadius) / Steps;
                float radius = bottomRadius;

                float heightStep = Height / Steps;
                float za = -halfheight;

                // prevX and prevY carry the start-angle point of the previous step's upper edge,
                // so each quad's lower edge reuses the exact values of the quad below; at the
                // first step they are the bottom cap points.
                float prevX = x2;
                float prevY = y2;
                float prevX2 = x;
                float prevY2 = y;

                float zNext = za + heightStep;

                int lowerColor = bottomColor;
                int upperColor = topColor;

                for (int j = 0; j < Steps; j++)
                {
                    // The last step pins za, zNext and radius, so its upper edge ends exactly at
                    // halfheight and at topRadius (radius + radiusStep), matching the top cap.
                    if (j == Steps - 1)
                    {
                        radius = topRadius - radiusStep;
                        za = halfheight - heightStep;
                        zNext = halfheight;
                    }
                    else
                    {
                        zNext = za + heightStep;
                    }

                    // With more than one step, the lower colour of step j blends at fraction j /
                    // (Steps - 1) and the upper at (j + 1) / (Steps - 1), becoming topColor from 1
                    // on. Example with 3 steps: step 0 runs from bottom to the halfway blend, step
                    // 1 from halfway to top, and step 2 blends at 1 below and is topColor above.
                    // With one step the initial bottom and top colours are used.
                    if (1 < Steps)
                    {
                        if (j == 0)
                        {
                            lowerColor = bottomColor;
                        }
                        else
                        {
                            fraction = (float)j / (float)(Steps - 1);
                            lowerColor = InterpolateColor(bottomColor, topColor, fraction);
                        }

                        fraction = (float)(j + 1) / (float)(Steps - 1);
                        if (1f <= fraction)
                            upperColor = topColor;
                        else
                            upperColor = InterpolateColor(bottomColor, topColor, fraction);
                    }

                    // Quad corners: v0 at the start angle, lower edge; v1 at the end angle, lower;
                    // v2 at the start angle, upper; v3 at the end angle, upper.
                    x = prevX;
                    y = prevY;
                    indices[index++] = (verticeCount);
                    vertices[verticeCount].Position = new Vector3(x, y, za);
                    vertices[verticeCount++].ColorL = lowerColor;

                    // At the first step the end-angle lower point is computed from the bottom
                    // radius; later steps reuse the previous upper point.
                    if (j == 0)
                    {
                        x2 = b * radius;
                        y2 = d * radius;
                    }
                    else
                    {
                        x2 = prevX2;
                        y2 = prevY2;
                    }

                    indices[index++] = (verticeCount);
                    vertices[verticeCount].Position = new Vector3(x2, y2, za);
                    vertices[verticeCount++].ColorL = lowerColor;

                    prevX = x2 = a * (radius + radiusStep);
                    prevY = y2 = c * (radius + radiusStep);

                    indices[index++] = (verticeCount);
                    vertices[verticeCount].Position = new Vector3(x2, y2, zNext);
                    vertices[verticeCount++].ColorL = upperColor;

                    // The quad's triangles are (v0, v1, v2) and (v2, v1, v3), with the second
                    // one's indices written before v3 itself.
                    indices[index++] = (verticeCount - 1);
                    indices[index++] = verticeCount - 2;

                    prevX2 = x2 = b * (radius + radiusStep);
                    prevY2 = y2 = d * (radius + radiusStep);

                    indices[index++] = (verticeCount);
                    vertices[verticeCount].Position = new Vector3(x2, y2, zNext);
                    vertices[verticeCount++].ColorL = upperColor;

                    // calculateNormal is given the quad's first vertex, and its result is applied
                    // to all four corners.
                    Vector3 surfaceNormal = calculateNormal(ref vertices, (int)verticeCount - 4);

                    // If that gives a zero vector, the normal is recomputed as the normalised
                    // cross product of the edges v2 - v3 and v1 - v3 of the second triangle, read
                    // back through the last three indices.
                    if (surfaceNormal.X == 0 && surfaceNormal.Y == 0 && surfaceNormal.Z == 0)
                    {
                        Vector3 v1 = new Vector3(vertices[indices[index - 3]].Position.X - vertices[indices[index - 1]].Position.X, vertices[indices[index - 3]].Position.Y - vertices[indices[index - 1]].Position.Y, vertices[indices[index - 3]].Position.Z - vertices[indices[index - 1]].Position.Z);
                        Vector3 v2 = new Vector3(vertices[indices[index - 2]].Position.X - vertices[indices[index - 1]].Position.X, vertices[indices[index - 2]].Position.Y - vertices[indices[index - 1]].Position.Y, vertices[indices[index - 2]].Position.Z - vertices[indices[index - 1]].Position.Z);
                        surfaceNormal = Vector3.Normalize(Vector3.Cross(v1, v2));
                    }
                    for (uint k = verticeCount - 4; k < verticeCount; k++)
                    {
                        vertices[k].Normal = surfaceNormal;
                    }

                    radius += radiusStep;
                    za += heightStep;
                }

                // Top cap triangle: end-angle point, centre, start-angle point at topRadius, with
                // normal +Z; the vertex order runs the other way round from the bottom cap.
                x = b * topRadius;
                y = d * topRadius;
                indices[index++] = (verticeCount);
                vertices[verticeCount].Position = new Vector3(x, y, halfheight);
                vertices[verticeCount].ColorL = topColor;
                vertices[verticeCount++].Normal = new Vector3(0, 0, 1);

                indices[index++] = (verticeCount);
                vertices[verticeCount].Position = new Vector3(0, 0, halfheight);
                vertices[verticeCount].ColorL = topColor;
                vertices[verticeCount++].Normal = new Vector3(0, 0, 1);

                x = a * topRadius;
                y = c * topRadius;
                indices[index++] = (verticeCount);
                vertices[verticeCount].Position = new Vector3(x, y, halfheight);
                vertices[verticeCount].ColorL = topColor;
                vertices[verticeCount++].Normal = new Vector3(0, 0, 1);

                // Advances the start angle; the final slice overrides it at the top of the loop.
                rad += step;
            }

            extGeom.Indices = indices;
            extGeom.IndicesUsed = true;
            extGeom.VerticesCount = (int)verticeCount;
            extGeom.VerticeSize = 28;
            extGeom.BufferType = GeometryBindedDx.BuffType.VertexP1;
            extGeom.VerticesP1 = vertices;
            
            return extGeom;
        }
        /// <summary>
        /// Builds a white ring-shaped band around the Z axis. It uses segmentsV steps around the
        /// ring and segmentsU steps around the cross-section, each cell made of two triangles with
        /// four fresh vertices sharing one flat normal.
        /// </summary>
        public override BaseDefinitions.IExternalGeometry BandPrimitive(float major, float minor, int segmentsU, int segmentsV)
        {
            float Theta = 0;
            float Phi = 0;
            int indIndex = 0;
            uint verticeIndex = 0;

            int LHorizontalSegments = segmentsU + 1;
            int LVerticalSegments = segmentsV;

            major *= 1.4f;
            minor *= 1.4f;

            // After scaling, major is the radius of the centre circle and mnr, half the difference
            // of the scaled radii, is the cross-section radius. Example: major 1 and minor 2
            // become 1.4 and 2.8 with mnr 0.7, so points lie 0.7 to 2.1 from the axis.
            float mnr = (minor - major) / 2;

            GeometryBindedDx extGeom = new GeometryBindedDx(this);
            extGeom.Topology = SharpDX.Direct3D.PrimitiveTopology.TriangleList;

            // The vertex array is sized for six vertices per cell, but only four are written, and
            // VerticesCount records the number used; the index array is filled exactly.
            VertexP1 [ ] vertices = new VertexP1 [ 6 * segmentsU * segmentsV ];
            uint [ ] indices = new uint [ 6 * segmentsU * segmentsV ];

            int color = ElvaRo.RenderingDefinitions.ColorRD.White.ToArgb();
            // 6.2831855f is 2π as a float, so each step divides a full turn.
            float ThetaStep = 6.2831855f / segmentsV;
            float PhiStep = 6.2831855f / segmentsU;

            for (int a = 0; a < LVerticalSegments; a++)
            {
                // The last row uses -ThetaStep, the same angle as (segmentsV - 1) * ThetaStep, so
                // the row closes exactly at theta = 0.
                if (a == segmentsV - 1)
                    Theta = -ThetaStep;
                else
                    Theta = ThetaStep * a;
                for (int b = 0; b < LHorizontalSegments; b++)
                {
                    // b runs from 1 to segmentsU, since b = 0 is skipped below. b = segmentsU - 1
                    // uses -PhiStep and b = segmentsU uses a full turn; these stand for the cells
                    // at (segmentsU - 1) * PhiStep and at 0. Each of the segmentsU cells around
                    // the cross-section is therefore made once.
                    if (b == segmentsU - 1)
                        Phi = -PhiStep;
                    else
                        Phi = PhiStep * b;

                    // Phi sets the distance from the axis (major + mnr * cos Phi) and the height
                    // (mnr * sin Phi), and Theta turns the point around the Z axis.
                    float x = (float)Math.Cos(Theta) * (major + mnr * (float)Math.Cos(Phi));
                    float y = (float)Math.Sin(Theta) * (major + mnr * (float)Math.Cos(Phi));
                    float z = (float)Math.Sin(Phi) * mnr;

                    if (b != 0)
                    {
                        // Cell corners: v0 at (Theta, Phi), v1 at (Theta + step, Phi), v2 at
                        // (Theta, Phi + step) and v3 with both angles stepped.
                        indices [ indIndex++ ] = verticeIndex;
                        vertices[verticeIndex].Position = new Vector3(x, y, z);
                        vertices[verticeIndex++].ColorL = color;

                        float x2 = (float)(Math.Cos(Theta + ThetaStep) * (major + mnr * (float)Math.Cos(Phi)));
                        float y2 = (float)(Math.Sin(Theta + ThetaStep) * (major + mnr * (float)Math.Cos(Phi)));
                        float z2 = (float)Math.Sin(Phi) * mnr;
                        indices [ indIndex++ ] = verticeIndex;
                        vertices[verticeIndex].Position = new Vector3(x2, y2, z2);
                        vertices[verticeIndex++].ColorL = color;

                        float x3 = (float)Math.Cos(Theta) * (major + mnr * (float)Math.Cos(Phi + PhiStep));
                        float y3 = (float)Math.Sin(Theta) * (major + mnr * (float)Math.Cos(Phi + PhiStep));
                        float z3 = (float)Math.Sin(Phi + PhiStep) * mnr;
                        indices [ indIndex++ ] = verticeIndex;
                        vertices[verticeIndex].Position = new Vector3(x3, y3, z3);
                        vertices[verticeIndex++].ColorL = color;

                        // The normal calculateNormal gives at v0 is assigned to all four corners.
                        Vector3 surfaceNormal = calculateNormal(ref vertices, (int)verticeIndex - 3);

                        vertices[verticeIndex - 3].Normal = surfaceNormal;
                        vertices[verticeIndex - 2].Normal = surfaceNormal;
                        vertices[verticeIndex - 1].Normal = surfaceNormal;
                        // Triangles are (v0, v1, v2) and (v1, v3, v2); verticeIndex - 2 means v1
                        // here and v2 once v3 has been added.
                        indices [ indIndex++ ] = verticeIndex - 2;

                        float x4 = (float)Math.Cos(Theta + ThetaStep) * (major + mnr * (float)Math.Cos(Phi + PhiStep));
                        float y4 = (float)Math.Sin(Theta + ThetaStep) * (major + mnr * (float)Math.Cos(Phi + PhiStep));
                        float z4 = (float)Math.Sin(Phi + PhiStep) * mnr;
                        indices [ indIndex++ ] = verticeIndex;
                        vertices[verticeIndex].Position = new Vector3(x4, y4, z4);
                        vertices[verticeIndex].ColorL = color;
                        vertices[verticeIndex++].Normal = surfaceNormal;

                        indices [ indIndex++ ] = verticeIndex - 2;
                    }
                }
            }

            extGeom.Indices = indices;
            extGeom.IndicesUsed = true;
            // Four vertices per cell, fewer than the array length.
            extGeom.VerticesCount = (int)verticeIndex;
            extGeom.VerticeSize = 28;
            extGeom.BufferType = GeometryBindedDx.BuffType.VertexP1;
            extGeom.VerticesP1 = vertices;

            return extGeom;
        }
        #endregion

        /// <summary>
        /// Creates an external manager bound to this engine and fills it through
        /// LoadExternalManager from binaryAssets between beginIndex and endIndex, using dumpsize.
        /// </summary>
        public override ElvaRo.ChartDefinitions.Message.ExternalManager NewExternalManager(byte[] binaryAssets, int beginIndex, int endIndex, int dumpsize)
        {
            ExternalManagerDx manager = new ExternalManagerDx(this);
            LoadExternalManager(manager, binaryAssets, beginIndex, endIndex, dumpsize);
            return manager;
        }        

    }
}
