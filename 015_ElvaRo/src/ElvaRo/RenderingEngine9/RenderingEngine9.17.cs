/*
 * Turns one DrawData3DDirectX record into Direct3D 9 draw calls. The record's Type picks a case.
 * Inside a case, the first non-null index array (16-bit, then 32-bit, then none) and the first
 * filled vertex array pick a branch. Each branch sets the fixed-function VertexFormat and a
 * matching vertex declaration field before drawing. Indexed branches call
 * DrawIndexedUserPrimitives directly, non-indexed ones go through SlicingDrawUserPrimitives, the
 * DxLine types go through m_dxLine, and Dots with instance geometry uses two-stream hardware
 * instancing. Render3DInstances repeats a draw callback once per instance position, setting the
 * effect's WorldViewProjection each time and optionally recoloring the vertex array in place. Line
 * and dot cases turn multisample antialiasing off for their draws and set it back on afterwards.
 */
using System;
using System.Diagnostics;
using SharpDX;
using SharpDX.Direct3D9;
using System.Drawing;
using Drawing = System.Drawing;
using SharpDX.Windows;
using System.Windows;
using System.Windows.Controls;
using SharpDX.Mathematics.Interop;

using ElvaRo.RenderingDefinitions;
using ElvaRo.PropertyClasses;
using ElvaRo.PropertyClasses.SeriesProperties;

namespace ElvaRo.RenderingEngine9
{
    internal partial class RenderingEngine9 : RenderingEngine.RenderingEngineBase
    {
        #region RenderingEngineBase
        /// <summary>
        /// Draws one record. The flag is only forwarded to SlicingDrawUserPrimitives in the
        /// branches that pass it through; several branches pass a fixed true or false instead.
        /// </summary>
        private void DrawWith3DDrawDataInner(DrawData3DDirectX dd, bool useVerticeTypeToUpdateVertexDeclaration = true)
        {
            // With no device there is nothing to draw into, so the call quietly does nothing.
            if (m_dxDevice == null) return;

            // A Type with no matching case, or a case whose arrays are all null or too short,
            // draws nothing and leaves device state as it was.
            switch (dd.Type)
            {
                #region TriangleStrip
                // Within this case, 16-bit indices take precedence over 32-bit ones, and unindexed
                // arrays are used only when both index arrays are null.
                case DrawDataType3D.TriangleStripPrimitives:
                    if (dd.Indices16 != null)
                    {
                        // The length test of more than two vertices is the minimum for one
                        // triangle. Shorter arrays skip this branch and fall to the next vertex
                        // kind.
                        if (dd.PrimitiveVerticesWithNormals != null && dd.PrimitiveVerticesWithNormals.Length > 2)
                        {
                            //Obsolete in DX9, but still use in practice to improve performance:
                            m_dxDevice.VertexFormat = SharpDX.Direct3D9.VertexFormat.PositionNormal | SharpDX.Direct3D9.VertexFormat.Diffuse;
                            // The declaration is assigned after the format, so the declaration
                            // describing this vertex layout is the one the draw uses.
                            m_dxDevice.VertexDeclaration = m_vdPositionNormalColored;

                            // The primitive count is taken as the index count minus two.
                            // For example, 300 indices give 298 primitives.
                            m_dxDevice.DrawIndexedUserPrimitives(
                                SharpDX.Direct3D9.PrimitiveType.TriangleStrip,
                                0,
                                dd.PrimitiveVerticesWithNormals.Length,
                                dd.Indices16.Length - 2,
                                dd.Indices16,
                                SharpDX.Direct3D9.Format.Index16,
                                dd.PrimitiveVerticesWithNormals);
                        }

                        else if (dd.PrimitiveVerticesValue != null && 2 < dd.PrimitiveVerticesValue.Length)
                        {
                            //Obsolete in DX9, but still use in practice to improve performance:
                            m_dxDevice.VertexFormat = SharpDX.Direct3D9.VertexFormat.Position | SharpDX.Direct3D9.VertexFormat.Diffuse;
                            m_dxDevice.VertexDeclaration = m_vdPositionValue;

                            // The vertex count is the whole array length with a base index of 0,
                            // so every index must address a slot in this array. A strip of 50
                            // indices here yields 48 triangles.
                            m_dxDevice.DrawIndexedUserPrimitives(
                                SharpDX.Direct3D9.PrimitiveType.TriangleStrip,
                                0,
                                dd.PrimitiveVerticesValue.Length,
                                dd.Indices16.Length - 2,
                                dd.Indices16,
                                SharpDX.Direct3D9.Format.Index16,
                                dd.PrimitiveVerticesValue);
                        }
                    }
                    else if (dd.Indices32 != null)
                    {
                        // This with-normals 32-bit path is the only indexed strip branch that can
                        // be repeated per instance.
                        if (dd.PrimitiveVerticesWithNormals != null && dd.PrimitiveVerticesWithNormals.Length > 2)
                        {
                            //Obsolete in DX9, but still use in practice to improve performance:
                            m_dxDevice.VertexFormat = SharpDX.Direct3D9.VertexFormat.PositionNormal | SharpDX.Direct3D9.VertexFormat.Diffuse;
                            m_dxDevice.VertexDeclaration = m_vdPositionNormalColored;

                            // The draw is wrapped in an Action so the same call can run once
                            // directly or once per instance through Render3DInstances.
                            var act = new Action(() => 
                            { 
                                m_dxDevice.DrawIndexedUserPrimitives(
                                        SharpDX.Direct3D9.PrimitiveType.TriangleStrip,
                                        0,
                                        dd.PrimitiveVerticesWithNormals.Length,
                                        dd.Indices32.Length - 2,
                                        dd.Indices32,
                                        SharpDX.Direct3D9.Format.Index32,
                                        dd.PrimitiveVerticesWithNormals);
                                });

                            // When Is3DPoints is set, Render3DInstances invokes the action once
                            // for each entry of Instance3DPos, each time with that instance's
                            // world transform. Otherwise the strip is drawn a single time with the
                            // current effect matrices.
                            if (dd.Is3DPoints)
                                Render3DInstances(dd, act);
                            else
                                act.Invoke();

                        }

                        else if (dd.PrimitiveVerticesValue != null && 2 < dd.PrimitiveVerticesValue.Length)
                        {
                            //Obsolete in DX9, but still use in practice to improve performance:
                            m_dxDevice.VertexFormat = SharpDX.Direct3D9.VertexFormat.Position | SharpDX.Direct3D9.VertexFormat.Diffuse;
                            m_dxDevice.VertexDeclaration = m_vdPositionValue;

                            // Value vertices in the 32-bit path are drawn once, with no
                            // per-instance repetition.
                            m_dxDevice.DrawIndexedUserPrimitives(
                                SharpDX.Direct3D9.PrimitiveType.TriangleStrip,
                                0,
                                dd.PrimitiveVerticesValue.Length,
                                dd.Indices32.Length - 2,
                                dd.Indices32,
                                SharpDX.Direct3D9.Format.Index32,
                                dd.PrimitiveVerticesValue);
                        }

                        else if (dd.PositionNormalValue != null && 2 < dd.PositionNormalValue.Length)
                        {
                            //Obsolete in DX9, but still use in practice to improve performance:
                            m_dxDevice.VertexFormat = SharpDX.Direct3D9.VertexFormat.PositionNormal | SharpDX.Direct3D9.VertexFormat.Diffuse;
                            // PositionNormalValue is checked only in the 32-bit index path of this
                            // case. With Indices16 set, such data reaches no branch here.
                            m_dxDevice.VertexDeclaration = m_vdPositionNormalValue;

                            m_dxDevice.DrawIndexedUserPrimitives(
                                SharpDX.Direct3D9.PrimitiveType.TriangleStrip,
                                0,
                                dd.PositionNormalValue.Length,
                                dd.Indices32.Length - 2,
                                dd.Indices32,
                                SharpDX.Direct3D9.Format.Index32,
                                dd.PositionNormalValue);
                        }
                    }
                    else
                    {
                        // Without indices, this branch saves the device's current declaration and
                        // format and restores them after drawing. Later draws therefore see the
                        // same vertex layout they had before this call.
                        if (dd.PrimitiveVerticesWithNormals != null && dd.PrimitiveVerticesWithNormals.Length > 2)
                        {
                            //Obsolete in DX9, but still use in practice to improve performance:

                            var vd = m_dxDevice.VertexDeclaration;
                            // The format is saved together with the declaration because setting
                            // one on a Direct3D 9 device replaces the other's effect.
                            var vf = m_dxDevice.VertexFormat;
                            
                            m_dxDevice.VertexFormat = SharpDX.Direct3D9.VertexFormat.PositionNormal | SharpDX.Direct3D9.VertexFormat.Diffuse;
                            m_dxDevice.VertexDeclaration = m_vdPositionNormalColored;

                            // The caller's flag is passed through unchanged here.
                            SlicingDrawUserPrimitives(
                                SharpDX.Direct3D9.PrimitiveType.TriangleStrip,
                                dd.PrimitiveVerticesWithNormals,
                                useVerticeTypeToUpdateVertexDeclaration);

                            // The restore also runs format first and declaration second, so the
                            // saved declaration ends up active on the device.
                            m_dxDevice.VertexFormat = vf;
                            m_dxDevice.VertexDeclaration = vd;
                        }

                        else if (dd.PrimitiveVertices != null && dd.PrimitiveVertices.Length > 2 && !dd.Is3DPoints)
                        {
                            //Obsolete in DX9, but still use in practice to improve performance:

                            var vd = m_dxDevice.VertexDeclaration;
                            // The !Is3DPoints test means plain vertices marked as 3D points skip
                            // this branch. They reach the last PrimitiveVertices branch, which
                            // draws per instance and does not save or restore state.
                            var vf = m_dxDevice.VertexFormat;

                            // The plain vertices carry only position and diffuse color, with no
                            // normal.
                            m_dxDevice.VertexFormat = SharpDX.Direct3D9.VertexFormat.Position | SharpDX.Direct3D9.VertexFormat.Diffuse;
                            m_dxDevice.VertexDeclaration = m_vdPositionColored;

                            SlicingDrawUserPrimitives(
                                SharpDX.Direct3D9.PrimitiveType.TriangleStrip,
                                dd.PrimitiveVertices,
                                useVerticeTypeToUpdateVertexDeclaration);

                            m_dxDevice.VertexFormat = vf;
                            m_dxDevice.VertexDeclaration = vd;
                        }
                        else if (dd.PositionInstancedTexColored != null && dd.PositionInstancedTexColored.Length != 0)
                        {
                            //Obsolete in DX9, but still use in practice to improve performance:

                            var vd = m_dxDevice.VertexDeclaration;
                            // This branch accepts any non-empty array, unlike the other branches,
                            // which require more than two vertices.
                            var vf = m_dxDevice.VertexFormat;

                            // These vertices use the m_vdPositionPosInsColorTex declaration, which
                            // is applied after the format.
                            m_dxDevice.VertexFormat = SharpDX.Direct3D9.VertexFormat.PositionNormal | SharpDX.Direct3D9.VertexFormat.Diffuse;
                            m_dxDevice.VertexDeclaration = m_vdPositionPosInsColorTex;

                            // Stage 0 receives the texture named by dd.TextureID before any
                            // instance is drawn. Only format and declaration are restored at the
                            // end, so the texture remains bound afterwards.
                            SetTexture(0, dd.TextureID);

                            // The draw is held in a delegate so that Render3DInstances can call it
                            // once per instance.
                            Action act = new Action(() =>
                            {
                                SlicingDrawUserPrimitives(
                                SharpDX.Direct3D9.PrimitiveType.TriangleStrip,
                                dd.PositionInstancedTexColored,
                                useVerticeTypeToUpdateVertexDeclaration);
                            });



                            // Either path runs inside the saved-state window, so the restore below
                            // happens only after the last instance is drawn.
                            if (dd.Is3DPoints)
                                Render3DInstances(dd, act);
                            else
                                act.Invoke();

                            // The restore happens after all instances are drawn, not after each
                            // one.
                            m_dxDevice.VertexFormat = vf;
                            m_dxDevice.VertexDeclaration = vd;
                        }
                        else if (dd.PositionNormalTextured != null && dd.PositionNormalTextured.Length > 2)
                        {
                            //Obsolete in DX9, but still use in practice to improve performance:
                            m_dxDevice.VertexFormat = SharpDX.Direct3D9.VertexFormat.PositionNormal | SharpDX.Direct3D9.VertexFormat.Texture1;
                            // Textured vertices pass false to SlicingDrawUserPrimitives whatever
                            // the caller's flag was. No texture is set in this branch, so it draws
                            // with whatever is already bound on the device.
                            m_dxDevice.VertexDeclaration = m_vdPositionNormalTextured;

                            SlicingDrawUserPrimitives(
                                SharpDX.Direct3D9.PrimitiveType.TriangleStrip,
                                dd.PositionNormalTextured,
                                false);
                        }
                        else if (dd.PrimitiveVertices != null && 2 < dd.PrimitiveVertices.Length)
                        {
                            //Obsolete in DX9, but still use in practice to improve performance:
                            m_dxDevice.VertexFormat = SharpDX.Direct3D9.VertexFormat.Position | SharpDX.Direct3D9.VertexFormat.Diffuse;
                            // This branch does not restore format or declaration, so
                            // m_vdPositionColored stays set after the method returns.
                            m_dxDevice.VertexDeclaration = m_vdPositionColored;

                            // Plain vertices are wrapped so they can be drawn once or repeated per
                            // instance with per-instance transforms and colors.
                            Action act = new Action(() => {
                            SlicingDrawUserPrimitives(
                                SharpDX.Direct3D9.PrimitiveType.TriangleStrip,
                                dd.PrimitiveVertices,
                                false);
                            });

                            // Render3DInstances may overwrite the Color of every vertex in
                            // dd.PrimitiveVertices before each repetition.
                            if (dd.Is3DPoints)
                                Render3DInstances(dd, act);
                            else
                                act.Invoke();
                        }
                    }
                    // No strip branch re-enables anything here, because this case never changes
                    // render states.
                    break;
                #endregion

                #region TriangleList
                // The index precedence matches the strip case, but the primitive count is the
                // index count divided by three. For example, 300 indices give 100 triangles; with
                // 301, integer division still gives 100 and the last index is ignored.
                case DrawDataType3D.TriangleListPrimitives:
                    if (dd.Indices16 != null)
                    {
                        // At least three vertices are required, the size of one triangle.
                        if (dd.PrimitiveVerticesWithNormals != null && dd.PrimitiveVerticesWithNormals.Length > 2)
                        {
                            //Obsolete in DX9, but still use in practice to improve performance:
                            m_dxDevice.VertexFormat = SharpDX.Direct3D9.VertexFormat.PositionNormal | SharpDX.Direct3D9.VertexFormat.Diffuse;
                            // The with-normals layout is declared through
                            // m_vdPositionNormalColored here, the same as in the indexed strip
                            // case.
                            m_dxDevice.VertexDeclaration = m_vdPositionNormalColored;

                            // The vertex count passed is the full array length, so indices may
                            // reach any vertex in it.
                            m_dxDevice.DrawIndexedUserPrimitives(
                                SharpDX.Direct3D9.PrimitiveType.TriangleList,
                                0,
                                dd.PrimitiveVerticesWithNormals.Length,
                                dd.Indices16.Length / 3,
                                dd.Indices16,
                                SharpDX.Direct3D9.Format.Index16,
                                dd.PrimitiveVerticesWithNormals);
                        }

                        else if (dd.PrimitiveVerticesValue != null && 2 < dd.PrimitiveVerticesValue.Length)
                        {
                            //Obsolete in DX9, but still use in practice to improve performance:
                            m_dxDevice.VertexFormat = SharpDX.Direct3D9.VertexFormat.Position | SharpDX.Direct3D9.VertexFormat.Diffuse;
                            m_dxDevice.VertexDeclaration = m_vdPositionValue;

                            // Value vertices use m_vdPositionValue and the same divide-by-three
                            // primitive count.
                            m_dxDevice.DrawIndexedUserPrimitives(
                                SharpDX.Direct3D9.PrimitiveType.TriangleList,
                                0,
                                dd.PrimitiveVerticesValue.Length,
                                dd.Indices16.Length / 3,
                                dd.Indices16,
                                SharpDX.Direct3D9.Format.Index16,
                                dd.PrimitiveVerticesValue);
                        }
                    }
                    else if (dd.Indices32 != null)
                    {
                        // Only this 32-bit with-normals branch of the indexed list paths supports
                        // per-instance repetition.
                        if (dd.PrimitiveVerticesWithNormals != null && dd.PrimitiveVerticesWithNormals.Length > 2)
                        {
                            //Obsolete in DX9, but still use in practice to improve performance:
                            m_dxDevice.VertexFormat = SharpDX.Direct3D9.VertexFormat.PositionNormal | SharpDX.Direct3D9.VertexFormat.Diffuse;
                            m_dxDevice.VertexDeclaration = m_vdPositionNormalColored;

                            // The lambda captures dd, so each invocation reads the current arrays.
                            // It therefore picks up colors Render3DInstances has just written.
                            var act = new Action(() => {m_dxDevice.DrawIndexedUserPrimitives(
                                     SharpDX.Direct3D9.PrimitiveType.TriangleList,
                                     0,
                                     dd.PrimitiveVerticesWithNormals.Length,
                                     dd.Indices32.Length / 3,
                                     dd.Indices32,
                                     SharpDX.Direct3D9.Format.Index32,
                                     dd.PrimitiveVerticesWithNormals); });

                            // Each instance is drawn with its own world transform, and the same
                            // index list is drawn again each time.
                            if (dd.Is3DPoints)
                                Render3DInstances(dd, act);
                            else
                                act.Invoke();
                        }

                        else if (dd.PrimitiveVerticesValue != null && 2 < dd.PrimitiveVerticesValue.Length)
                        {
                            //Obsolete in DX9, but still use in practice to improve performance:
                            m_dxDevice.VertexFormat = SharpDX.Direct3D9.VertexFormat.Position | SharpDX.Direct3D9.VertexFormat.Diffuse;
                            m_dxDevice.VertexDeclaration = m_vdPositionValue;

                            // A single draw with no instance handling.
                            m_dxDevice.DrawIndexedUserPrimitives(
                                SharpDX.Direct3D9.PrimitiveType.TriangleList,
                                0,
                                dd.PrimitiveVerticesValue.Length,
                                dd.Indices32.Length / 3,
                                dd.Indices32,
                                SharpDX.Direct3D9.Format.Index32,
                                dd.PrimitiveVerticesValue); 
                        }

                        else if (dd.PositionNormalValue != null && 2 < dd.PositionNormalValue.Length)
                        {
                            //Obsolete in DX9, but still use in practice to improve performance:
                            m_dxDevice.VertexFormat = SharpDX.Direct3D9.VertexFormat.PositionNormal | SharpDX.Direct3D9.VertexFormat.Diffuse;
                            // The declaration is assigned before the draw call that follows
                            // directly.
                            m_dxDevice.VertexDeclaration = m_vdPositionNormalValue;
                            // 32-bit indices here address the PositionNormalValue array, for
                            // example 90 indices drawing 30 triangles.
                            m_dxDevice.DrawIndexedUserPrimitives(
                                SharpDX.Direct3D9.PrimitiveType.TriangleList,
                                0,
                                dd.PositionNormalValue.Length,
                                dd.Indices32.Length / 3,
                                dd.Indices32,
                                SharpDX.Direct3D9.Format.Index32,
                                dd.PositionNormalValue);
                        }
                    }
                    else
                    {
                        // The unindexed with-normals list branch saves the device's declaration
                        // and format around the draw, just as the strip branch does.
                        if (dd.PrimitiveVerticesWithNormals != null && dd.PrimitiveVerticesWithNormals.Length > 2)
                        {
                            //Obsolete in DX9, but still use in practice to improve performance:
                            var vd = m_dxDevice.VertexDeclaration;
                            // Both values are restored after the draw below.
                            var vf = m_dxDevice.VertexFormat;


                            // This branch sets Position, Diffuse and Texture1 as the format and
                            // m_vdPositionPosInsColor as the declaration. That differs from the
                            // normal-based layout the strip case uses for the same array.
                            m_dxDevice.VertexFormat = SharpDX.Direct3D9.VertexFormat.Position 
                                                | SharpDX.Direct3D9.VertexFormat.Diffuse
                                                | SharpDX.Direct3D9.VertexFormat.Texture1;

                            // The declaration is set last, so it governs how the vertex data is
                            // read.
                            m_dxDevice.VertexDeclaration = m_vdPositionPosInsColor;
                            // The caller's flag is forwarded.
                            SlicingDrawUserPrimitives(
                                SharpDX.Direct3D9.PrimitiveType.TriangleList,
                                dd.PrimitiveVerticesWithNormals,
                                useVerticeTypeToUpdateVertexDeclaration);

                            // Restoring the earlier state keeps this draw's layout from leaking
                            // into later draws.
                            m_dxDevice.VertexFormat = vf;
                            m_dxDevice.VertexDeclaration = vd;
                        }

                        else if (dd.PositionInstancedTexColored != null && dd.PositionInstancedTexColored.Length != 0)
                        {
                            //Obsolete in DX9, but still use in practice to improve performance:
                            var vd = m_dxDevice.VertexDeclaration;
                            // State is saved before the instanced textured draw so it can be put
                            // back after all repetitions.
                            var vf = m_dxDevice.VertexFormat;

                            // The list case sets a format without normals here, while the strip
                            // case uses PositionNormal with the same declaration.
                            m_dxDevice.VertexFormat = SharpDX.Direct3D9.VertexFormat.Position | SharpDX.Direct3D9.VertexFormat.Diffuse | SharpDX.Direct3D9.VertexFormat.Texture1;
                            // The declaration for position, instance color and texture data.
                            m_dxDevice.VertexDeclaration = m_vdPositionPosInsColorTex;

                            // The texture is bound once, before any instance is drawn, and stays
                            // bound after this branch returns.
                            SetTexture(0, dd.TextureID);

                            // The repetition logic lives in Render3DInstances; this delegate only
                            // performs one sliced draw.
                            var act = new Action(() =>
                                {
                                    SlicingDrawUserPrimitives(
                                    SharpDX.Direct3D9.PrimitiveType.TriangleList,
                                    dd.PositionInstancedTexColored,
                                    useVerticeTypeToUpdateVertexDeclaration);
                                });

                            // When Is3DPoints is set, the list is drawn once per Instance3DPos
                            // entry.
                            if (dd.Is3DPoints)
                                Render3DInstances(dd, act);
                            else
                                act.Invoke();

                            // Only format and declaration are restored here; the texture stays
                            // set.
                            m_dxDevice.VertexFormat = vf;
                            m_dxDevice.VertexDeclaration = vd;
                        }

                        else if (dd.PositionNormalTextured != null && dd.PositionNormalTextured.Length > 2)
                        {
                            //Obsolete in DX9, but still use in practice to improve performance:
                            m_dxDevice.VertexFormat = SharpDX.Direct3D9.VertexFormat.PositionNormal | SharpDX.Direct3D9.VertexFormat.Texture1;
                            // Textured list vertices use m_vdPositionNormalTextured.
                            m_dxDevice.VertexDeclaration = m_vdPositionNormalTextured;
                            // The flag is fixed at false here, and no texture is set by this
                            // branch.
                            SlicingDrawUserPrimitives(
                                SharpDX.Direct3D9.PrimitiveType.TriangleList,
                                dd.PositionNormalTextured,
                                false);
                        }

                        else if (dd.PrimitiveVertices != null && 2 < dd.PrimitiveVertices.Length)
                        {
                            //Obsolete in DX9, but still use in practice to improve performance:
                            m_dxDevice.VertexFormat = SharpDX.Direct3D9.VertexFormat.Position | SharpDX.Direct3D9.VertexFormat.Diffuse;
                            // No save and restore in this branch, so m_vdPositionColored stays
                            // active after return.
                            m_dxDevice.VertexDeclaration = m_vdPositionColored;

                            // The wrapped draw always passes false for the flag.
                            Action act = new Action(() => {SlicingDrawUserPrimitives(
                                SharpDX.Direct3D9.PrimitiveType.TriangleList,
                                dd.PrimitiveVertices,
                                false);
                    });

                            // Instances may rewrite every vertex's Color in dd.PrimitiveVertices
                            // before each draw.
                            if (dd.Is3DPoints)
                                Render3DInstances(dd, act);
                            else
                                act.Invoke();
                        }
                    }
                    // No render state was changed in this case, so nothing needs restoring.
                    break;
                #endregion

                #region TriangleListValue
                // This case reads only PositionNormalValue; all other vertex arrays in dd are
                // ignored.
                case DrawDataType3D.TriangleListPrimitivesValue:
                    if (dd.Indices16 != null)
                    {
                        // At least three vertices are required, as for any triangle list.
                        if (dd.PositionNormalValue != null && dd.PositionNormalValue.Length > 2)
                        {
                            //Obsolete in DX9, but still use in practice to improve performance:
                            m_dxDevice.VertexFormat = SharpDX.Direct3D9.VertexFormat.PositionNormal | SharpDX.Direct3D9.VertexFormat.Diffuse;
                            m_dxDevice.VertexDeclaration = m_vdPositionNormalValue;

                            // The primitive count is a third of the indices; for example, 48
                            // indices give 16 triangles.
                            m_dxDevice.DrawIndexedUserPrimitives(
                                SharpDX.Direct3D9.PrimitiveType.TriangleList,
                                0,
                                dd.PositionNormalValue.Length,
                                dd.Indices16.Length / 3,
                                dd.Indices16,
                                SharpDX.Direct3D9.Format.Index16,
                                dd.PositionNormalValue);
                        }
                    }
                    else if (dd.Indices32 != null)
                    {
                        if (dd.PositionNormalValue != null && dd.PositionNormalValue.Length > 2)
                        {
                            //Obsolete in DX9, but still use in practice to improve performance:
                            m_dxDevice.VertexFormat = SharpDX.Direct3D9.VertexFormat.PositionNormal | SharpDX.Direct3D9.VertexFormat.Diffuse;
                            m_dxDevice.VertexDeclaration = m_vdPositionNormalValue;

                            m_dxDevice.DrawIndexedUserPrimitives(
                                SharpDX.Direct3D9.PrimitiveType.TriangleList,
                                0,
                                dd.PositionNormalValue.Length,
                                dd.Indices32.Length / 3,
                                dd.Indices32,
                                SharpDX.Direct3D9.Format.Index32,
                                dd.PositionNormalValue);
                        }
                    }
                    else
                    {
                        // Without indices, the value vertices are drawn as consecutive triangles.
                        if (dd.PositionNormalValue != null && dd.PositionNormalValue.Length > 2)
                        {
                            //Obsolete in DX9, but still use in practice to improve performance:
                            m_dxDevice.VertexFormat = SharpDX.Direct3D9.VertexFormat.PositionNormal | SharpDX.Direct3D9.VertexFormat.Diffuse;
                            m_dxDevice.VertexDeclaration = m_vdPositionNormalValue;
                            // The flag is fixed at true here, whatever the caller passed.
                            SlicingDrawUserPrimitives(
                                SharpDX.Direct3D9.PrimitiveType.TriangleList,
                                dd.PositionNormalValue,
                                true);
                        }
                    }
                    break;
                #endregion

                #region TriangleTextured
                // This case reads only PositionNormalTextured, and no texture is bound in it.
                // Whatever texture is already set on the device is used.
                case DrawDataType3D.TexturedTriangleListPrimitives:
                    if (dd.Indices16 != null)
                    {
                        // The 16-bit index path is tried first, like in the other cases.
                        if (dd.PositionNormalTextured != null && dd.PositionNormalTextured.Length > 2)
                        {
                            //Obsolete in DX9, but still use in practice to improve performance:
                            m_dxDevice.VertexFormat = SharpDX.Direct3D9.VertexFormat.PositionNormal | SharpDX.Direct3D9.VertexFormat.Texture1 ;
                            m_dxDevice.VertexDeclaration = m_vdPositionNormalTextured;

                            // For example, 36 indices draw 12 textured triangles.
                            m_dxDevice.DrawIndexedUserPrimitives(
                                SharpDX.Direct3D9.PrimitiveType.TriangleList,
                                0,
                                dd.PositionNormalTextured.Length,
                                dd.Indices16.Length / 3,
                                dd.Indices16,
                                SharpDX.Direct3D9.Format.Index16,
                                dd.PositionNormalTextured);
                        }
                    }
                    else if (dd.Indices32 != null)
                    {
                        if (dd.PositionNormalTextured != null && dd.PositionNormalTextured.Length > 2)
                        {
                            //Obsolete in DX9, but still use in practice to improve performance:
                            m_dxDevice.VertexFormat = SharpDX.Direct3D9.VertexFormat.PositionNormal | SharpDX.Direct3D9.VertexFormat.Texture1;
                            m_dxDevice.VertexDeclaration = m_vdPositionNormalTextured;

                            m_dxDevice.DrawIndexedUserPrimitives(
                                SharpDX.Direct3D9.PrimitiveType.TriangleList,
                                0,
                                dd.PositionNormalTextured.Length,
                                dd.Indices32.Length / 3,
                                dd.Indices32,
                                SharpDX.Direct3D9.Format.Index32,
                                dd.PositionNormalTextured);
                        }
                    }
                    else
                    {
                        // Without indices, the array is drawn directly as a list.
                        if (dd.PositionNormalTextured != null && dd.PositionNormalTextured.Length > 2)
                        {
                            //Obsolete in DX9, but still use in practice to improve performance:
                            m_dxDevice.VertexFormat = SharpDX.Direct3D9.VertexFormat.PositionNormal | SharpDX.Direct3D9.VertexFormat.Texture1;
                            m_dxDevice.VertexDeclaration = m_vdPositionNormalTextured;
                            // The flag is fixed at true here.
                            SlicingDrawUserPrimitives(
                                SharpDX.Direct3D9.PrimitiveType.TriangleList,
                                dd.PositionNormalTextured,
                                true);
                        }
                    }
                    break;
                #endregion

                #region LineList
                // Antialiasing is switched off before any line branch runs. At the end of the case
                // it is set back to true, whatever value it had before.
                case DrawDataType3D.LineListPrimitives:

                    // Disable Anti-aliasing
                    m_dxDevice.SetRenderState(SharpDX.Direct3D9.RenderState.MultisampleAntialias, false);

                    // With-normals vertices are checked before the index arrays, so they are drawn
                    // unindexed even if indices exist.
                    if (dd.PrimitiveVerticesWithNormals != null && dd.PrimitiveVerticesWithNormals.Length > 2)
                    {
                        //Obsolete in DX9, but still use in practice to improve performance:
                        m_dxDevice.VertexFormat = SharpDX.Direct3D9.VertexFormat.Position
                                                | SharpDX.Direct3D9.VertexFormat.Diffuse
                                                | SharpDX.Direct3D9.VertexFormat.Texture1;
                        m_dxDevice.VertexDeclaration = m_vdPositionPosInsColor;

                        // The caller's flag is forwarded for this branch.
                        SlicingDrawUserPrimitives(
                            SharpDX.Direct3D9.PrimitiveType.LineList,
                            dd.PrimitiveVerticesWithNormals,
                            useVerticeTypeToUpdateVertexDeclaration);
                    }
                    else
                    {
                        // Format and declaration are set before the vertex check. The device state
                        // changes even when no draw follows.
                        if (dd.Indices16 != null)
                        {

                            m_dxDevice.VertexFormat = SharpDX.Direct3D9.VertexFormat.Position | SharpDX.Direct3D9.VertexFormat.Diffuse;
                            m_dxDevice.VertexDeclaration = m_vdPositionColored;

                            // Each line uses two indices, so the count is half the indices; for
                            // example, 10 indices give 5 lines. Indexed lines still require more
                            // than two vertices.
                            if (dd.PrimitiveVertices != null && dd.PrimitiveVertices.Length > 2)
                            {
                                m_dxDevice.DrawIndexedUserPrimitives(
                                SharpDX.Direct3D9.PrimitiveType.LineList,
                                0,
                                dd.PrimitiveVertices.Length,
                                dd.Indices16.Length / 2,
                                dd.Indices16,
                                SharpDX.Direct3D9.Format.Index16,
                                dd.PrimitiveVertices);
                            }
                        }
                        else if (dd.Indices32 != null)
                        {
                            // Same setup as the 16-bit path, with Index32 data.
                            m_dxDevice.VertexFormat = SharpDX.Direct3D9.VertexFormat.Position | SharpDX.Direct3D9.VertexFormat.Diffuse;
                            m_dxDevice.VertexDeclaration = m_vdPositionColored;

                            // For example, 20 indices draw 10 separate segments over
                            // PrimitiveVertices.
                            if (dd.PrimitiveVertices != null && dd.PrimitiveVertices.Length > 2)
                            {
                                m_dxDevice.DrawIndexedUserPrimitives(
                                SharpDX.Direct3D9.PrimitiveType.LineList,
                                0,
                                dd.PrimitiveVertices.Length,
                                dd.Indices32.Length / 2,
                                dd.Indices32,
                                SharpDX.Direct3D9.Format.Index32,
                                dd.PrimitiveVertices);
                            }
                        }
                        else
                        {
                            // Unindexed lines need only two vertices, enough for one segment.
                            if (dd.PrimitiveVertices != null && dd.PrimitiveVertices.Length > 1)
                            {
                                //Obsolete in DX9, but still use in practice to improve performance:
                                m_dxDevice.VertexFormat = SharpDX.Direct3D9.VertexFormat.Position | SharpDX.Direct3D9.VertexFormat.Diffuse;
                                m_dxDevice.VertexDeclaration = m_vdPositionColored;

                                // Wrapping the draw lets these line lists be repeated per instance
                                // too.
                                Action act = new Action(() =>
                                {
                                    SlicingDrawUserPrimitives(
                                    SharpDX.Direct3D9.PrimitiveType.LineList,
                                    dd.PrimitiveVertices,
                                    true);
                                });

                                // Render3DInstances may recolor PrimitiveVertices before each
                                // repetition.
                                if (dd.Is3DPoints)
                                    Render3DInstances(dd, act);
                                else
                                    act.Invoke();
                            }
                            else if (dd.PrimitiveVerticesValue != null && 1 < dd.PrimitiveVerticesValue.Length)
                            {
                                //Obsolete in DX9, but still use in practice to improve performance:
                                m_dxDevice.VertexFormat = SharpDX.Direct3D9.VertexFormat.Position | SharpDX.Direct3D9.VertexFormat.Diffuse;
                                m_dxDevice.VertexDeclaration = m_vdPositionValue;
                                // Value vertices are never repeated per instance in this branch.
                                SlicingDrawUserPrimitives(
                                    SharpDX.Direct3D9.PrimitiveType.LineList,
                                    dd.PrimitiveVerticesValue,
                                    useVerticeTypeToUpdateVertexDeclaration);
                            }
                        }
                    }

                    //Enable Anti-aliasing again
                    m_dxDevice.SetRenderState(SharpDX.Direct3D9.RenderState.MultisampleAntialias, true);
                    // The re-enable above runs whichever branch drew, and also when none did.
                    break;
                #endregion

                #region LineStrip
                // Line strips are drawn only from unindexed PrimitiveVertices; index arrays are
                // ignored here.
                case DrawDataType3D.LineStripPrimitives:

                    //Obsolete in DX9, but still use in practice to improve performance:
                    m_dxDevice.VertexFormat = SharpDX.Direct3D9.VertexFormat.Position | SharpDX.Direct3D9.VertexFormat.Diffuse;
                    // Format and declaration are set before the length check, so they change even
                    // when nothing is drawn.
                    m_dxDevice.VertexDeclaration = m_vdPositionColored;

                    // Disable Anti-aliasing
                    m_dxDevice.SetRenderState(SharpDX.Direct3D9.RenderState.MultisampleAntialias, false);

                    // Two vertices are enough for one strip segment; three give two connected
                    // segments.
                    if (dd.PrimitiveVertices != null && dd.PrimitiveVertices.Length > 1)
                    {
                        // The flag is fixed at true here.
                        SlicingDrawUserPrimitives(
                            SharpDX.Direct3D9.PrimitiveType.LineStrip,
                            dd.PrimitiveVertices,
                            true);
                    }

                    //Enable Anti-aliasing again
                    m_dxDevice.SetRenderState(SharpDX.Direct3D9.RenderState.MultisampleAntialias, true);

                    // Antialiasing has already been set back on just before this break.
                    break;
                #endregion

                #region LinesDxLine
                // DxLine cases draw through m_dxLine instead of the device's vertex pipeline. The
                // line's width, pattern, pattern scale and antialiasing come from dd for each
                // call.
                case DrawDataType3D.LinesDxLine:
                    if (dd.DxLineVectors != null)
                    {
                        // The vectors are consumed two at a time, so each pair becomes one
                        // separate segment.
                        int nCount = dd.DxLineVectors.Length;
                        // The line settings are applied before Begin so they hold for every
                        // segment drawn in this batch.
                        m_dxLine.Width = dd.LineWidth;
                        m_dxLine.Pattern = (int)dd.LinePattern;
                        m_dxLine.PatternScale = (float)dd.LinePatternScale;
                        // Any LineAntiAliasing mode other than Off turns antialiasing on.
                        m_dxLine.Antialias = (dd.LineAntiAliasing != AALineMode.Off);

                        // One two-element buffer is reused for every segment instead of a new
                        // array each time.
                        Vector3[] vectorPair = new Vector3[2];

                        // All segments are drawn between a single Begin and End pair.
                        m_dxLine.Begin();

                        // RawColorBGRA takes its components in blue, green, red, alpha order, so
                        // LineColor's channels are passed in that order.
                        var colorDx = new SharpDX.Mathematics.Interop.RawColorBGRA(dd.LineColor.B, dd.LineColor.G, dd.LineColor.R, dd.LineColor.A);
                        // The viewport transform is computed once and shared by every segment.
                        var transpMatrix = GetTransformMatrixForViewport();

                        // The index steps by two. For example, 6 vectors give 3 disconnected
                        // segments: 0–1, 2–3 and 4–5.
                        for (int i = 0; i < nCount; i += 2)
                        {
                            vectorPair[0] = dd.DxLineVectors[i];
                            vectorPair[1] = dd.DxLineVectors[i + 1];

                            // Each segment is projected through the same matrix and drawn in the
                            // same color.
                            m_dxLine.DrawTransform(vectorPair, transpMatrix, colorDx);
                        }

                        // End closes the batch opened by Begin.
                        m_dxLine.End();
                    }
                    break;
                #endregion

                #region LineValue
                // LineValue draws value vertices as separate lines, with antialiasing off during
                // the draw.
                case DrawDataType3D.LineValue:

                    //Obsolete in DX9, but still use in practice to improve performance:
                    m_dxDevice.VertexFormat = SharpDX.Direct3D9.VertexFormat.Position | SharpDX.Direct3D9.VertexFormat.Diffuse;
                    // The layout is set once for all three index paths of this case.
                    m_dxDevice.VertexDeclaration = m_vdPositionValue;

                    // Disable Anti-aliasing
                    m_dxDevice.SetRenderState(SharpDX.Direct3D9.RenderState.MultisampleAntialias, false);

                    // The 16-bit index path takes precedence when both index arrays are present.
                    if (dd.Indices16 != null)
                    {
                        // Indexed value lines require more than two vertices.
                        if (dd.PrimitiveVerticesValue != null && dd.PrimitiveVerticesValue.Length > 2)
                        {
                            // Half the index count gives the line count; for example, 8 indices
                            // draw 4 lines.
                            m_dxDevice.DrawIndexedUserPrimitives(
                                SharpDX.Direct3D9.PrimitiveType.LineList,
                                0,
                                dd.PrimitiveVerticesValue.Length,
                                dd.Indices16.Length / 2,
                                dd.Indices16,
                                SharpDX.Direct3D9.Format.Index16,
                                dd.PrimitiveVerticesValue);
                        }
                    }
                    else if (dd.Indices32 != null)
                    {
                        // This is the same check as the 16-bit path, using 32-bit indices.
                        if (dd.PrimitiveVerticesValue != null && dd.PrimitiveVerticesValue.Length > 2)
                        {
                            // For example, 40 indices draw 20 lines.
                            m_dxDevice.DrawIndexedUserPrimitives(
                                SharpDX.Direct3D9.PrimitiveType.LineList,
                                0,
                                dd.PrimitiveVerticesValue.Length,
                                dd.Indices32.Length / 2,
                                dd.Indices32,
                                SharpDX.Direct3D9.Format.Index32,
                                dd.PrimitiveVerticesValue);
                        }
                    }
                    else
                    {
                        // Unindexed value lines need only two vertices.
                        if (dd.PrimitiveVerticesValue != null && dd.PrimitiveVerticesValue.Length > 1)
                        {
                            // The flag is fixed at true here.
                            SlicingDrawUserPrimitives(
                                SharpDX.Direct3D9.PrimitiveType.LineList,
                                dd.PrimitiveVerticesValue,
                                true);
                        }
                    }

                    //Enable Anti-aliasing again
                    m_dxDevice.SetRenderState(SharpDX.Direct3D9.RenderState.MultisampleAntialias, true);
                    // Antialiasing is set back to true before leaving the case.
                    break;
                #endregion

                #region LineStripDxLine
                // Unlike LinesDxLine, the whole array is drawn as one connected polyline. For
                // example, 4 vectors give 3 joined segments. At least two vectors are required.
                case DrawDataType3D.LineStripDxLine:
                    if (dd.DxLineVectors != null && dd.DxLineVectors.Length > 1)
                    {
                        // Width, pattern, pattern scale and antialiasing come from dd, as in the
                        // list variant.
                        m_dxLine.Width = dd.LineWidth;
                        m_dxLine.Pattern = (int)dd.LinePattern;
                        m_dxLine.PatternScale = (float)dd.LinePatternScale;
                        m_dxLine.Antialias = (dd.LineAntiAliasing != AALineMode.Off);

                        // The color is built before Begin and applies to the whole polyline.
                        var colorDx = new SharpDX.Mathematics.Interop.RawColorBGRA(dd.LineColor.B, dd.LineColor.G, dd.LineColor.R, dd.LineColor.A);
                        
                        // Begin and End bracket a single DrawTransform call.
                        m_dxLine.Begin();

                        // The same viewport transform helper as the list variant.
                        var transpMatrix = GetTransformMatrixForViewport();

                        // The array is passed whole, so no per-segment loop is needed.
                        m_dxLine.DrawTransform(dd.DxLineVectors, transpMatrix, colorDx);
                        // End closes the batch opened by Begin.
                        m_dxLine.End();
                    }
                    break;
                #endregion

                #region Dots
                // Dots turn off antialiasing and set it back to true at the end of the case.
                case DrawDataType3D.Dots:
                    m_dxDevice.SetRenderState(SharpDX.Direct3D9.RenderState.MultisampleAntialias, false);

                    // With Instance3DGeometry present, every dot is drawn through one instanced
                    // call. Otherwise PrimitiveVertices is drawn as a point list.
                    if (dd.Instance3DGeometry != null)
                    {
                        // Vertex buffers are rebuilt only when their source arrays change. The
                        // dirty flags are cleared after upload so later frames reuse the same
                        // buffers.
                        if (dd.VertexDataDirty)
                        {
                            // The buffer is passed by ref, so UpdateVertexBuffer can replace the
                            // buffer held in dd.
                            UpdateVertexBuffer(ref dd.geometryBuffer, dd.Instance3DGeometry);
                            dd.VertexDataDirty = false;
                        }

                        if (dd.InstanceDataDirty)
                        {
                            // The per-instance buffer is filled from PrimitiveVertices and is
                            // separate from the shared geometry.
                            UpdateVertexBuffer(ref dd.instanceBuffer, dd.PrimitiveVertices);
                            dd.InstanceDataDirty = false;
                        }

                        // The index buffer is created lazily, once per record. Its four indices 0
                        // to 3 drawn as a triangle strip form two triangles, one quad.
                        if (dd.vertexIndexs == null)
                        {
                            // The index width follows m_indexBufferFormat. This overwrites
                            // dd.Indices32 or dd.Indices16 before building the buffer from them.
                            if (m_indexBufferFormat == IndexBufferFormat.Format32)
                                dd.Indices32 = new uint[] { 0, 1, 2, 3 };
                            else
                                dd.Indices16 = new ushort[] { 0, 1, 2, 3 };

                            // The "as" cast stores null if the returned buffer is not an
                            // IndexBufferExt, which leads to this block running again on the next
                            // call.
                            dd.vertexIndexs = StoreIndexBufferDataFromIndices(dd.vertexIndexs, dd, true) as IndexBufferExt;
                        }

                        // Stream 0 is marked as indexed geometry repeated dd.PrimitiveCount times,
                        // and stream 1 as instance data advancing one element per instance. This
                        // is the Direct3D 9 instancing setup. For example, a PrimitiveCount of 500
                        // draws the quad 500 times, each with the next 16-byte instance element.
                        m_dxDevice.Indices = dd.vertexIndexs;

                        // Set stream source #0 to the vertex buffer containing the triangle vertices, each with a stride of 12 bytes (one Vector3)
                        m_dxDevice.SetStreamSourceFrequency(0, dd.PrimitiveCount, StreamSource.IndexedData);
                        // The offset is 0, so the geometry is read from the start of the buffer.
                        m_dxDevice.SetStreamSource(0, dd.geometryBuffer, 0, 12);

                        // Set stream source #1 to a vertex buffer containing the instance data, each with a stride of 16 bytes (one Vector4)
                        m_dxDevice.SetStreamSourceFrequency(1, 1, StreamSource.InstanceData);
                        // Instance data also starts at offset 0 and advances one 16-byte element
                        // per repetition.
                        m_dxDevice.SetStreamSource(1, dd.instanceBuffer, 0, 16);

                        // Set the vertex declaration that's specifying which vertex stream contains what
                        m_dxDevice.VertexDeclaration = m_vdInstanced3DRect;

                        // Make the actual draw call
                        m_dxDevice.DrawIndexedPrimitive(PrimitiveType.TriangleStrip, 0, 0, 4, 0, 2);

                        // Both stream frequencies are reset so later non-instanced draws are not
                        // repeated.
                        m_dxDevice.ResetStreamSourceFrequency(0);
                        m_dxDevice.ResetStreamSourceFrequency(1);
                    }
                    else
                    {
                        // Obsolete in DX9, but still use in practice to improve performance:
                        m_dxDevice.VertexFormat = SharpDX.Direct3D9.VertexFormat.Position | SharpDX.Direct3D9.VertexFormat.Diffuse;
                        // Without instance geometry, dots use the plain position and color layout.
                        m_dxDevice.VertexDeclaration = m_vdPositionColored;

                        // Each vertex becomes one point. The flag is fixed at true here.
                        SlicingDrawUserPrimitives(
                            SharpDX.Direct3D9.PrimitiveType.PointList,
                            dd.PrimitiveVertices,
                            true);
                    }
                    
                    // Enable Anti-aliasing again
                    m_dxDevice.SetRenderState(SharpDX.Direct3D9.RenderState.MultisampleAntialias, true);
                    // Antialiasing is set back to true before leaving the case.
                    break;
                #endregion

                #region DotsValue
                // DotsValue draws PrimitiveVerticesValue as points, with no instancing and no
                // length check before the draw.
                case DrawDataType3D.DotsValue:
                    // Disable Anti-aliasing
                    m_dxDevice.SetRenderState(SharpDX.Direct3D9.RenderState.MultisampleAntialias, false);

                    // Obsolete in DX9, but still use in practice to improve performance:
                    m_dxDevice.VertexFormat = SharpDX.Direct3D9.VertexFormat.Position | SharpDX.Direct3D9.VertexFormat.Diffuse;
                    // The declaration is set after the format, so it is the layout in effect.
                    m_dxDevice.VertexDeclaration = m_vdPositionValue;

                    // The flag is fixed at true here.
                    SlicingDrawUserPrimitives(
                        SharpDX.Direct3D9.PrimitiveType.PointList,
                        dd.PrimitiveVerticesValue,
                        true);

                    //Enable Anti-aliasing again
                    m_dxDevice.SetRenderState(SharpDX.Direct3D9.RenderState.MultisampleAntialias, true);
                    // Antialiasing was set back to true just above.
                    break;
                #endregion
            }
        }

        /// <summary>
        /// Invokes drawPrimivites once per Instance3DPos entry. Before each call it sets the
        /// effect's WorldViewProjection to that instance's scale and position combined with the
        /// current view and projection, and optionally recolors the vertex array.
        /// </summary>
        private void Render3DInstances(DrawData3DDirectX dd, Action drawPrimivites)
        {
            // View times projection is rebuilt from the current view and projection matrices, not
            // read from m_viewAndProjectionMatrix.
            SharpDX.Matrix vpMat = m_matrixView * m_matrixProjection;
            // The combined matrix is saved here and written back after the loop.
            SharpDX.Matrix currentvpMat = m_viewAndProjectionMatrix;

            // The loop count comes from Instance3DPos. Instance3DSizes, Instance2DSizes and
            // InstanceColor are read at the same index i, so each one used must have at least that
            // many entries.
            for (int i = 0; i < dd.Instance3DPos.Length; i++)
            {
                SharpDX.Matrix scaleMatrix;
                // 3D sizes scale all three axes by the point dimensions. 2D sizes leave Z at 1 and
                // ignore PointDepth. With no sizes, every instance gets the same scale. For
                // example, size (2,3,4) with PointWidth, PointHeight and PointDepth of 0.5 gives a
                // scale of (1,1.5,2).
                if (dd.Instance3DSizes != null)
                    scaleMatrix = SharpDX.Matrix.Scaling(dd.Instance3DSizes[i].X * dd.PointWidth, dd.Instance3DSizes[i].Y * dd.PointHeight, dd.Instance3DSizes[i].Z * dd.PointDepth);
                else if (dd.Instance2DSizes != null)
                    scaleMatrix = SharpDX.Matrix.Scaling(dd.Instance2DSizes[i].X * dd.PointWidth, dd.Instance2DSizes[i].Y * dd.PointHeight, 1);
                else
                    scaleMatrix = SharpDX.Matrix.Scaling(dd.PointWidth, dd.PointHeight, dd.PointDepth);

                // Scaling comes before translation in SharpDX's row-vector order, so vertices are
                // scaled around the origin and then moved. For example, vertex (1,0,0) with X
                // scale 2 at position (10,0,0) ends at (12,0,0).
                SharpDX.Matrix worldMatrix = scaleMatrix * SharpDX.Matrix.Translation(new Vector3(dd.Instance3DPos[i].X, dd.Instance3DPos[i].Y, dd.Instance3DPos[i].Z));

                // The effect receives world × view × projection. Committing immediately lets the
                // next draw, inside an active effect pass, use the new value.
                CurrentEffectSetValue("WorldViewProjection", worldMatrix * vpMat);
                CurrentEffectCommitChanges();

                // Colors overwrite the Color of every vertex in the first non-null array, in place
                // in dd. After the loop, that array keeps the last instance's color.
                if (dd.InstanceColor != null)
                {
                    if (dd.PrimitiveVerticesWithNormals != null)
                    {
                        for (int j = 0; j < dd.PrimitiveVerticesWithNormals.Length; j++)
                            dd.PrimitiveVerticesWithNormals[j].Color = dd.InstanceColor[i];
                    }
                    else if (dd.PrimitiveVertices != null)
                    {
                        for (int j = 0; j < dd.PrimitiveVertices.Length; j++)
                            dd.PrimitiveVertices[j].Color = dd.InstanceColor[i];
                    }
                    else if (dd.PositionInstancedTexColored != null)
                    {
                        for (int j = 0; j < dd.PositionInstancedTexColored.Length; j++)
                            dd.PositionInstancedTexColored[j].Color = dd.InstanceColor[i];
                    }
                }

                // The callback reads the same dd arrays, so the color just written applies to this
                // draw.
                drawPrimivites();
            }

            // The combined view-projection field is set back to the value it had before the loop.
            m_viewAndProjectionMatrix = currentvpMat;
        }
        #endregion
    }
}
