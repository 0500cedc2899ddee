/*
 * Combines several software-rendered motif objects into one by growing the first valid object's
 * buffers and appending the others' vertex, triangle, quad or index arrays. The depth-taking
 * MergeObjects first filters out invalid motifs and shifts the first one through
 * ModifyObjectDepth. It then passes the list to the general MergeObjects, which picks a target,
 * resizes its arrays (retrying once after a forced garbage collection on OutOfMemoryException) and
 * copies the remaining objects in list order. The private indexed-motif MergeObjects follows the
 * same resize-and-copy pattern and uses MergeIndices to rebase appended indices by the number of
 * vertices already present. The mtqcv field decides throughout whether verticesExt or vertices is
 * the array being merged or shifted.
 */
using System;
using System.Collections.Generic;
using ElvaRo.WPF.ChartingMVVM;

namespace ElvaRo.RenderingEngine
{
    /// <summary>
    /// DirectX9 Rendering engine for LanneRen.
    /// </summary>
    internal partial class RenderingEngine_DirectX9 : RenderingEngineBase
    {
        /// <summary>
        /// Merges a list of software rendering engine objects into one.
        /// </summary>
        /// <param name="objectsList">List of software rendering objects. Objects must be compatible with this rendering engine.</param>
        /// <param name="preserveOriginalObjects">Not used by this engine</param>
        /// <param name="disposeOriginalObjects">Take over the original objects: clear the list and dispose merged objects instead of cloning the first one</param>
        /// <returns></returns>
        public override IRenderingEngineObject MergeObjects(List<IRenderingEngineObject> objectsList, bool preserveOriginalObjects = false, bool disposeOriginalObjects = true)
        {
            // An empty list gives null, and nothing is cleared or disposed.
            if (objectsList.Count == 0)
                return null;

            // With a single entry no buffers are merged. When disposeOriginalObjects is true the
            // caller's list is cleared and the same instance is returned, handing ownership back
            // through the result. Otherwise a CloneThis copy is returned and the list is left as
            // it was. This path does not call IsValid.
            if (objectsList.Count == 1)
            {
                if (objectsList[0] == null)
                    return null;
                else
                {
                    IRenderingEngineObject returnObj = objectsList[0];
                    if (returnObj == null) throw new ArgumentException("RenderingEngine_Software_Version3.MergeObjects() - Incompatible object from other rendering engine.");
                    else
                    {
                        if (disposeOriginalObjects)
                            objectsList.Clear();
                        else
                            returnObj = returnObj.CloneThis();
                        return returnObj;
                    }
                }
            }
            else
            {
                // retObj becomes the merge target: the first entry that is non-null and passes
                // IsValid(false), either taken as is or cloned. Every later valid entry goes into
                // objectsToDispose and is appended to the target. Entries that are null or fail
                // IsValid are neither merged nor disposed by this method.
                IRenderingEngineObject retObj = null;
                List<IRenderingEngineObject> objectsToDispose = new List<IRenderingEngineObject>();
                foreach (object o in objectsList)
                {
                    if (o != null)
                    {
                        IRenderingEngineObject obj = o as IRenderingEngineObject;
                        if (obj != null && obj.IsValid(false))
                        {
                            if (retObj == null)
                            {
                                if (disposeOriginalObjects)
                                    retObj = obj;
                                else
                                    retObj = obj.CloneThis();
                            }
                            else
                                objectsToDispose.Add(obj);
                        }
                    }
                }

                // The list is cleared before any merging. When disposeOriginalObjects is true the
                // method owns the entries from here on, including on the null-return paths below.
                if (disposeOriginalObjects)
                    objectsList.Clear();

                if (retObj == null)
                    return null;

                // Only one valid entry was found, so it is returned without any resize.
                if (objectsToDispose.Count == 0)
                    return retObj;

                // Worked example: a target with 100 vertices plus two others with 50 and 30 gives
                // a totalVerticesCount of 180. The target array grows to 180, and the others are
                // copied in at offsets 100 and 150.
                if (retObj is SoftwareRenderingEngine_Motif)  //Collect buffers merge
                {
                    SoftwareRenderingEngine_MotifType motifType = ((SoftwareRenderingEngine_Motif)retObj).MotifType;
                    SoftwareRenderingEngine_Motif soft_retObj = (SoftwareRenderingEngine_Motif)retObj;
                    try
                    {
                        // Point sprites, segments and rows store plain vertex lists, so merging
                        // them is simple concatenation of verticesExt or of vertices, depending on
                        // mtqcv.
                        if (motifType == SoftwareRenderingEngine_MotifType.PointMotif_PointSprite_Vertical || motifType == SoftwareRenderingEngine_MotifType.PointMotif_PointSprite_Horizontal ||
                            motifType == SoftwareRenderingEngine_MotifType.SegmentsMotif || motifType == SoftwareRenderingEngine_MotifType.RowMotif)
                        {
                            // firstVerticesCount is the write offset into the grown array. It
                            // starts at the target's current VerticesCount and advances by each
                            // appended length.
                            int totalVerticesCount = soft_retObj.VerticesCount;
                            int firstVerticesCount = totalVerticesCount;
                            // The foreach casts every entry to SoftwareRenderingEngine_Motif. An
                            // entry of another type throws InvalidCastException, which the outer
                            // catch turns into a disposed target and a null result.
                            foreach (SoftwareRenderingEngine_Motif o in objectsToDispose)
                            {
                                if (o != null)
                                {
                                    if (mtqcv)
                                    {
                                        if (o.verticesExt != null)
                                            totalVerticesCount += o.verticesExt.Length;
                                    }
                                    else
                                    {
                                        if (o.vertices != null)
                                            totalVerticesCount += o.vertices.Length;
                                    }
                                }
                            }

                            // Array.Resize allocates a new array and copies the existing elements
                            // into it, so the target's own data stays at the front and only the
                            // tail is filled below.
                            try
                            {
                                if (mtqcv)
                                    Array.Resize(ref soft_retObj.verticesExt, totalVerticesCount);
                                else
                                    Array.Resize(ref soft_retObj.vertices, totalVerticesCount);
                            }
                            catch (OutOfMemoryException)
                            {
                                // On OutOfMemoryException a full collection is forced and the
                                // resize is tried exactly once more.
                                GC.Collect();
                                try
                                {
                                    if (mtqcv)
                                        Array.Resize(ref soft_retObj.verticesExt, totalVerticesCount);
                                    else
                                        Array.Resize(ref soft_retObj.vertices, totalVerticesCount);
                                }
                                catch (OutOfMemoryException)
                                {
                                    // A second failure reports a recoverable MemoryAllocationError
                                    // and disposes the target. When the method owns the inputs it
                                    // also disposes and clears the appended objects, then returns
                                    // null.
                                    InvokeMessageEvent(MessageSeverity.RecoverableError, EngineMessageType.MemoryAllocationError, EngineMessageType.MemoryAllocationError.ToStringI(), "jjkjr.cs: function - MergeObjects()", this, soft_retObj, DateTime.Now);
                                    soft_retObj.Dispose();
                                    if (disposeOriginalObjects)
                                        RenderingEngineObjectUtils.DisposeAndClear<IRenderingEngineObject>(objectsToDispose);
                                    return null;
                                }
                            }

                            // The o != soft_retObj check skips the target itself, so it is never
                            // copied into its own buffer if the same instance also appears later
                            // in the list.
                            foreach (SoftwareRenderingEngine_Motif o in objectsToDispose)
                            {
                                if (o != null && o != soft_retObj)
                                {
                                    if (mtqcv)
                                    {
                                        if (o.verticesExt != null)
                                        {
                                            int length = o.verticesExt.Length;
                                            Array.Copy(o.verticesExt, 0, soft_retObj.verticesExt, firstVerticesCount, length);
                                            firstVerticesCount += length;
                                        }
                                    }
                                    else if (o.vertices != null)
                                    {
                                        int length = o.vertices.Length;
                                        Array.Copy(o.vertices, 0, soft_retObj.vertices, firstVerticesCount, length);
                                        firstVerticesCount += length;
                                    }
                                }
                            }
                        }
                        else if (motifType == SoftwareRenderingEngine_MotifType.TrianglesMotif || motifType == SoftwareRenderingEngine_MotifType.QdshCrossesMotif)
                        {
                            // Triangle and cross motifs keep their data in tris. The starting
                            // offset and the initial total both come from the target's
                            // VerticesCount, and the total then grows by each appended tris
                            // length.
                            int totalTris = soft_retObj.VerticesCount;
                            int firstTriCount = totalTris;
                            foreach (SoftwareRenderingEngine_Motif o in objectsToDispose)
                            {
                                if (o != null && o.tris != null)
                                    totalTris += o.tris.Length;
                            }

                            try
                            {
                                // This uses the same resize-with-one-retry pattern as the vertex
                                // branch, applied to tris.
                                Array.Resize(ref soft_retObj.tris, totalTris);
                            }
                            catch (OutOfMemoryException)
                            {
                                GC.Collect();
                                try
                                {
                                    Array.Resize(ref soft_retObj.tris, totalTris);
                                }
                                catch (OutOfMemoryException)
                                {
                                    InvokeMessageEvent(MessageSeverity.RecoverableError, EngineMessageType.MemoryAllocationError, EngineMessageType.MemoryAllocationError.ToStringI(), "jjkjr.cs: function - MergeObjects()", this, soft_retObj, DateTime.Now);
                                    soft_retObj.Dispose();
                                    if (disposeOriginalObjects)
                                        RenderingEngineObjectUtils.DisposeAndClear<IRenderingEngineObject>(objectsToDispose);
                                    return null;
                                }
                            }
                            // Appended tris are placed after the starting offset in list order.
                            // Entries whose tris is null are skipped and leave no gap.
                            foreach (SoftwareRenderingEngine_Motif o in objectsToDispose)
                            {
                                if (o != null && o.tris != null)
                                {
                                    int length = o.tris.Length;
                                    Array.Copy(o.tris, 0, soft_retObj.tris, firstTriCount, length);
                                    firstTriCount += length;
                                }
                            }
                        }
                        else if (motifType == SoftwareRenderingEngine_MotifType.QuadsMotif)
                        {
                            // Quad motifs merge their quadsGL arrays the same way, starting from
                            // the target's VerticesCount.
                            int totalQuadsGL = soft_retObj.VerticesCount;
                            int firstQuadsGLCount = totalQuadsGL;
                            foreach (SoftwareRenderingEngine_Motif o in objectsToDispose)
                            {
                                if (o != null && o.quadsGL != null)
                                    totalQuadsGL += o.quadsGL.Length;
                            }

                            try
                            {
                                Array.Resize(ref soft_retObj.quadsGL, totalQuadsGL);
                            }
                            catch (OutOfMemoryException)
                            {
                                GC.Collect();
                                try
                                {
                                    Array.Resize(ref soft_retObj.quadsGL, totalQuadsGL);
                                }
                                catch (OutOfMemoryException)
                                {
                                    InvokeMessageEvent(MessageSeverity.RecoverableError, EngineMessageType.MemoryAllocationError, EngineMessageType.MemoryAllocationError.ToStringI(), "jjkjr.cs: function - MergeObjects()", this, soft_retObj, DateTime.Now);
                                    soft_retObj.Dispose();
                                    if (disposeOriginalObjects)
                                        RenderingEngineObjectUtils.DisposeAndClear<IRenderingEngineObject>(objectsToDispose);
                                    return null;
                                }
                            }

                            // Each quadsGL array is copied at the running offset, which then
                            // advances by that array's length.
                            foreach (SoftwareRenderingEngine_Motif o in objectsToDispose)
                            {
                                if (o != null && o.quadsGL != null)
                                {
                                    int length = o.quadsGL.Length;
                                    Array.Copy(o.quadsGL, 0, soft_retObj.quadsGL, firstQuadsGLCount, length);
                                    firstQuadsGLCount += length;
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // Any other exception during merging disposes the target and makes the
                        // method return null. The finally block still runs afterwards.
                        soft_retObj.Dispose();
                        soft_retObj = null;
                    }
                    finally
                    {
                        // When disposeOriginalObjects is true, every appended source is disposed
                        // after its data has been copied, on success or failure alike. When it is
                        // false the sources stay with the caller and the target is a clone.
                        if (disposeOriginalObjects)
                        {
                            foreach (SoftwareRenderingEngine_Motif o in objectsToDispose)
                            {
                                if (o != null)
                                    o.Dispose();
                            }
                            objectsToDispose.Clear();
                        }
                        objectsToDispose = null;
                    }
                    // Motif types that match none of the branches fall through to here, and the
                    // target is returned holding only its own data.
                    return soft_retObj;
                }
                else if (retObj is SoftwareRenderingEngine_IndexedMotif) //Indexed rendering
                {
                    // Indexed motifs carry separate vertex and index buffers. Both totals are
                    // summed first, and ResizeView then grows the target once for both.
                    SoftwareRenderingEngine_IndexedMotif soft_retObj = (SoftwareRenderingEngine_IndexedMotif)retObj;
                    try
                    {
                        int totalVertsCount = soft_retObj.VertsCount;
                        int totalIndicesCount = soft_retObj.IndicesCount;
                        int firstVertsCount = totalVertsCount;
                        int firstIndicesCount = totalIndicesCount;

                        //Allocate memory
                        foreach (object o in objectsToDispose)
                        {
                            if (o != null)
                            {
                                totalVertsCount += ((SoftwareRenderingEngine_IndexedMotif)o).VertsCount;
                                totalIndicesCount += ((SoftwareRenderingEngine_IndexedMotif)o).IndicesCount;
                            }
                        }


                        //Resize & merge contents
                        Type vertsType = ((SoftwareRenderingEngine_IndexedMotif)objectsToDispose[0]).GetVertsType();
                        // The vertex type passed to ResizeView is read from the first appended
                        // object, not from the target.
                        try
                        {
                            soft_retObj.ResizeView(vertsType, totalVertsCount, totalIndicesCount);
                        }
                        catch (OutOfMemoryException)
                        {
                            // As in the other branches, a collection is forced and the resize
                            // retried once. A second failure reports the error, disposes the
                            // target and returns null.
                            GC.Collect();
                            try
                            {
                                soft_retObj.ResizeView(vertsType, totalVertsCount, totalIndicesCount);
                            }
                            catch (OutOfMemoryException)
                            {
                                InvokeMessageEvent(MessageSeverity.RecoverableError, EngineMessageType.MemoryAllocationError, EngineMessageType.MemoryAllocationError.ToStringI(), "jjkjr.cs: function - MergeObjects()", this, soft_retObj, DateTime.Now);
                                soft_retObj.Dispose();
                                if (disposeOriginalObjects)
                                    objectsToDispose.Clear();
                                return null;
                            }
                        }
                        // Objects with no vertices are skipped. Each call passes the current
                        // vertex and index offsets, and both then advance by that object's counts.
                        // Example: a target with 10 verts and 12 indices merging one with 4 and 6
                        // writes at offsets 10 and 12 and ends at 14 and 18.
                        foreach (object o in objectsToDispose)
                        {
                            if (o != null && ((SoftwareRenderingEngine_IndexedMotif)o).VertsCount > 0)
                            {
                                soft_retObj.MergeSoftwareRenderingEngine_IndexedMotif(
                                    (SoftwareRenderingEngine_IndexedMotif)o,
                                    firstVertsCount,
                                    firstIndicesCount);
                                firstVertsCount += ((SoftwareRenderingEngine_IndexedMotif)o).VertsCount;
                                firstIndicesCount += ((SoftwareRenderingEngine_IndexedMotif)o).IndicesCount;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // On any exception the target is disposed and null is returned, while the
                        // finally block still releases the sources.
                        soft_retObj.Dispose();
                        soft_retObj = null;
                    }
                    finally
                    {
                        // Appended sources are disposed only when this call owns them; either way
                        // objectsToDispose is dropped.
                        if (disposeOriginalObjects)
                        {
                            foreach (object o in objectsToDispose)
                            {
                                if (o != null)
                                    ((SoftwareRenderingEngine_IndexedMotif)o).Dispose();
                            }
                            objectsToDispose.Clear();
                        }
                        objectsToDispose = null;
                    }

                    return soft_retObj;
                }
                else
                    return null;
            }
        }
        /// <summary>
        /// This overload for indexed motifs always takes ownership. It clears the input list and
        /// returns the first entry as the target, with the other entries' data appended.
        /// </summary>
        private IRenderingEngineObject MergeObjects(List<SoftwareRenderingEngine_IndexedMotif> objectsList)
        {
            if (objectsList.Count == 0)
                return null;

            // A null first entry yields null, and the caller's list is left untouched.
            if (objectsList[0] == null)
                return null;

            // A single entry is returned as is, after the list is cleared.
            if (objectsList.Count == 1)
            {
                SoftwareRenderingEngine_IndexedMotif returnObj = objectsList[0];
                objectsList.Clear();
                return returnObj;
            }

            // The entries are copied into a local list before the caller's list is cleared, so
            // that list is empty on every path past this point.
            List<SoftwareRenderingEngine_IndexedMotif> objectsToDispose = new List<SoftwareRenderingEngine_IndexedMotif>();
            foreach (object o in objectsList)
                objectsToDispose.Add(o as SoftwareRenderingEngine_IndexedMotif);
            // Entries from the second one onward are released through DisposeResource once their
            // arrays have been copied below.
            objectsList.Clear();
            objectsList = null;

            SoftwareRenderingEngine_IndexedMotif retObj = objectsToDispose[0];

            int totalObjectsCount = objectsToDispose.Count;
            int totalIndicesCount = 0;
            // Only segment and vertical point-sprite indexed motifs have their buffers
            // concatenated. For any other type this block is skipped, entries 1 onward are still
            // released, and the first entry is returned alone.
            if (retObj.MotifType == SoftwareRenderingEngine_IndexedMotifType.SegmentsMotif || retObj.MotifType == SoftwareRenderingEngine_IndexedMotifType.PointMotif_PointSprite_Vertical)
            {
                // The totals include the target's own arrays because the loop starts at 0. For
                // each object the index total adds indices16 where present, and indices32
                // otherwise.
                int totalVerticesCount = 0;
                for (int i = 0; i < totalObjectsCount; i++)
                {
                    SoftwareRenderingEngine_IndexedMotif o = objectsToDispose[i];
                    if (o != null)
                    {
                        if (o.vertices != null)
                            totalVerticesCount += o.vertices.Length;
                        if (o.indices16 != null)
                            totalIndicesCount += o.indices16.Length;
                        else if (o.indices32 != null)
                            totalIndicesCount += o.indices32.Length;
                    }
                }

                // The write offsets start at the target's current vertex and index lengths.
                int firstVerticesCount = retObj.vertices.Length;
                int firstIndicesCount = 0;
                if (retObj.indices16 != null)
                    firstIndicesCount = retObj.indices16.Length;
                else if (retObj.indices32 != null)
                    firstIndicesCount = retObj.indices32.Length;

                // Only the index array the target already uses is grown, and the other width stays
                // null.
                try
                {
                    Array.Resize(ref retObj.vertices, totalVerticesCount);
                    if (retObj.indices16 != null)
                        Array.Resize(ref retObj.indices16, totalIndicesCount);
                    else if (retObj.indices32 != null)
                        Array.Resize(ref retObj.indices32, totalIndicesCount);
                }
                catch (OutOfMemoryException)
                {
                    // After a forced collection the resize is tried once more. A second failure
                    // reports the error, releases entries 1 onward through DisposeResource and
                    // returns null.
                    GC.Collect();
                    try
                    {
                        Array.Resize(ref retObj.vertices, totalVerticesCount);
                        if (retObj.indices16 != null)
                            Array.Resize(ref retObj.indices16, totalIndicesCount);
                        else if (retObj.indices32 != null)
                            Array.Resize(ref retObj.indices32, totalIndicesCount);
                    }
                    catch (OutOfMemoryException)
                    {
                        InvokeMessageEvent(MessageSeverity.RecoverableError, EngineMessageType.MemoryAllocationError, EngineMessageType.MemoryAllocationError.ToStringI(), "jjkjr.cs: function - MergeObjects()", this, retObj, DateTime.Now);
                        for (int i = 1; i < totalObjectsCount; i++)
                            IRenderingEngineObject.DisposeResource(objectsToDispose[i]);
                        return null;
                    }
                }

                // Entries whose vertices are null are skipped together with their indices.
                // MergeIndices receives the vertex offset before it advances, so appended indices
                // point at their own vertices in the grown array.
                for (int i = 1; i < totalObjectsCount; i++)
                {
                    SoftwareRenderingEngine_IndexedMotif o = objectsToDispose[i];
                    if (o != null && o.vertices != null)
                    {
                        int length = o.vertices.Length;
                        Array.Copy(o.vertices, 0, retObj.vertices, firstVerticesCount, length);
                        MergeIndices(retObj, ref firstIndicesCount, firstVerticesCount, o);
                        firstVerticesCount += length;
                    }
                }
            }
            // Sources are released once their data is copied. Index 0 is the returned target and
            // is therefore skipped.
            for (int i = 1; i < totalObjectsCount; i++)
                IRenderingEngineObject.DisposeResource(objectsToDispose[i]);
            return retObj;
        }

        /// <summary>
        /// Appends the source's indices to the target starting at firstIndicesCount, adds
        /// vertexOffset to each one, then advances firstIndicesCount. Example: source indices 0,1,2
        /// with vertexOffset 100 become 100,101,102. 16-bit indices are used only when both objects
        /// have indices16, and 32-bit only when both have indices32. A width mismatch copies
        /// nothing and leaves firstIndicesCount unchanged.
        /// </summary>
        private static void MergeIndices(SoftwareRenderingEngine_IndexedMotif target, ref int firstIndicesCount, int vertexOffset, SoftwareRenderingEngine_IndexedMotif source)
        {
            if (target.indices16 != null && source.indices16 != null)
            {
                int length = source.indices16.Length;
                Array.Copy(source.indices16, 0, target.indices16, firstIndicesCount, length);
                for (int i = firstIndicesCount; i < firstIndicesCount + length; i++)
                    target.indices16[i] += (ushort)vertexOffset;
                firstIndicesCount += length;
                return;
            }
            if (target.indices32 != null && source.indices32 != null)
            {
                int length = source.indices32.Length;
                Array.Copy(source.indices32, 0, target.indices32, firstIndicesCount, length);
                for (int i = firstIndicesCount; i < firstIndicesCount + length; i++)
                    target.indices32[i] += (uint)vertexOffset;
                firstIndicesCount += length;
            }
        }


        #region Static
        /// <summary>
        /// Calls EnableDrawing count times on the canvas. A null canvas is ignored, and a count of
        /// zero or less does nothing.
        /// </summary>
        internal static void EnableDrawing_Direct3D9(Direct3D9Canvas direct3D9, int count = 1)
        {
            if (direct3D9 == null) return;
            for (int i = 0; i < count; i++)
                direct3D9.EnableDrawing();
        }
        /// <summary>
        /// This is the counterpart that calls DisableDrawing count times, with the same handling of
        /// null and non-positive counts.
        /// </summary>
        private static void DisableDrawing_Direct3D9(Direct3D9Canvas _canvas, int count = 1)
        {
            if (_canvas == null) return;
            for (int i = 0; i < count; i++)
                _canvas.DisableDrawing();
        }
        #endregion Static




        /// <summary>
        /// Merge render objects after applying the depth offset
        /// </summary>
        /// <param name="objectsList"></param>
        /// <param name="depth"></param>
        /// <returns></returns>
        public override IRenderingEngineObject MergeObjects(List<IRenderingEngineObject> objectsList, float depth, bool preserveOriginalObjects = false)
        {
            // A null list, an empty list or a null first entry returns null before any object is
            // touched.
            if (objectsList == null || objectsList.Count == 0 || objectsList[0] == null)
                return null;

            // Entries that are not SoftwareRenderingEngine_Motif are neither kept nor disposed.
            // Invalid motifs are disposed right away so they are never merged.
            List<SoftwareRenderingEngine_Motif> objectsListToMerge = new List<SoftwareRenderingEngine_Motif>();
            //Do not merge invalid objects
            foreach (object o in objectsList)
            {
                SoftwareRenderingEngine_Motif o1 = o as SoftwareRenderingEngine_Motif;
                if (o1 != null)
                {
                    if (o1.IsValid(false))
                        objectsListToMerge.Add(o1);
                    else
                        o1.Dispose();
                }
            }

            if (objectsListToMerge.Count == 0 || objectsListToMerge[0] == null)
                return null;
            int totalObjectsCount = objectsListToMerge.Count;
            // With a single valid motif the caller's list is reduced to just that motif, and
            // ModifyObjectDepth shifts it and returns it.
            if (totalObjectsCount == 1)
            {
                objectsList.Clear();
                objectsList.Add(objectsListToMerge[0]);
                return ModifyObjectDepth(objectsList, depth);
            }

            // From here the method owns all the motifs, and the caller's list is emptied.
            objectsList.Clear();
            objectsList = null;
            SoftwareRenderingEngine_Motif returnObj = objectsListToMerge[0];
            // ModifyObjectDepth keeps only the first entry of the list it receives and clears that
            // list. processList therefore holds just the target during the call and is empty
            // afterwards. Only this first motif gets the depth offset; the rest are merged
            // unchanged.
            List<IRenderingEngineObject> processList = new List<IRenderingEngineObject>(totalObjectsCount);
            processList.Add(returnObj);
            returnObj = ModifyObjectDepth(processList, depth) as SoftwareRenderingEngine_Motif;
            objectsListToMerge.RemoveAt(0);

            //Now 1 object less
            processList.Add(returnObj);
            processList.AddRange(objectsListToMerge);
            objectsListToMerge.Clear();
            objectsListToMerge = null;
            // preserveOriginalObjects binds to the second parameter of the general overload.
            // disposeOriginalObjects takes its default of true, so the merged sources are disposed
            // and processList is cleared.
            return MergeObjects(processList, preserveOriginalObjects);
        }
        /// <summary>
        /// Modify depth of software rendering engine objects
        /// </summary>
        /// <param name="objectsList">Software rendering engine objects list</param>
        /// <param name="depth">Depth padding</param>
        /// <returns>Modified software rendering object</returns>
        public override IRenderingEngineObject ModifyObjectDepth(List<IRenderingEngineObject> objectsList, float depth)
        {
            // Only the first motif is kept; every later entry is disposed and the list is cleared,
            // so the caller gets back at most that one object. A first motif with no vertices is
            // disposed and null is returned.
            if (objectsList == null || objectsList.Count == 0)
                return null;
            if ((objectsList[0] as SoftwareRenderingEngine_Motif).VerticesCount < 1)
            {
                (objectsList[0] as SoftwareRenderingEngine_Motif).Dispose();
                objectsList.Clear();
                return null;
            }

            SoftwareRenderingEngine_Motif singleRenderingObject = objectsList[0] as SoftwareRenderingEngine_Motif;

            for (int i = 1; i < objectsList.Count; i++)
                (objectsList[i] as SoftwareRenderingEngine_Motif).Dispose();
            objectsList.Clear();

            // With a depth of zero no data changes. The object is returned only if it is still
            // valid and is disposed otherwise.
            if (depth == 0)
            {
                if (singleRenderingObject.IsValid(false))
                    return singleRenderingObject;
                singleRenderingObject.Dispose();
                return null;
            }

            if (singleRenderingObject != null)
            {
                if (!singleRenderingObject.IsValid(false))
                {
                    singleRenderingObject.Dispose();
                    return null;
                }
                // Vertex-list motifs shift every Z by depth, in verticesExt or vertices depending
                // on mtqcv. For example, a depth of 0.5 moves Z from 2.0 to 2.5.
                if (singleRenderingObject.MotifType == SoftwareRenderingEngine_MotifType.PointMotif_PointSprite_Vertical || singleRenderingObject.MotifType == SoftwareRenderingEngine_MotifType.PointMotif_PointSprite_Horizontal
                    || singleRenderingObject.MotifType == SoftwareRenderingEngine_MotifType.SegmentsMotif || singleRenderingObject.MotifType == SoftwareRenderingEngine_MotifType.RowMotif)
                {
                    if (mtqcv)
                    {
                        if (singleRenderingObject.verticesExt != null)
                        {
                            int length = singleRenderingObject.verticesExt.Length;
                            for (int i = 0; i < length; i++)
                                singleRenderingObject.verticesExt[i].Z += depth;
                        }
                    }
                    else if (singleRenderingObject.vertices != null)
                    {
                        int length = singleRenderingObject.vertices.Length;
                        for (int i = 0; i < length; i++)
                            singleRenderingObject.vertices[i].Z += depth;
                    }
                }
                else if (singleRenderingObject.MotifType == SoftwareRenderingEngine_MotifType.TrianglesMotif || singleRenderingObject.MotifType == SoftwareRenderingEngine_MotifType.QdshCrossesMotif)
                {
                    // For triangle and cross motifs the offset is added to the X component of each
                    // tris element.
                    if (singleRenderingObject.tris != null)
                    {
                        int length = singleRenderingObject.tris.Length;
                        for (int i = 0; i < length; i++)
                            singleRenderingObject.tris[i].X += depth;
                    }
                }
                else if (singleRenderingObject.MotifType == SoftwareRenderingEngine_MotifType.QuadsMotif && singleRenderingObject.quadsGL != null)
                {
                    // Quad motifs shift the Z of each quadsGL element by depth.
                    int length = singleRenderingObject.quadsGL.Length;
                    for (int i = 0; i < length; i++)
                        singleRenderingObject.quadsGL[i].Z += depth;
                }
                // Motif types not listed above are returned with their data unchanged.
                return singleRenderingObject;
            }
            return null;
        }
    }
}
