/*
 * Builds and queries the render sections that this part of the jjkjr engine works on. mueau turns
 * a columns×rows grid of points into a vertex array with two triangles per cell, and can also
 * produce a line section, a text section and mask objects. mueaw and mueax scroll the Y values of
 * existing grid sections by one row. mueay hit-tests a section in 2D by its kind, and mueaz
 * hit-tests it against a ray. The engine fields mtqgk and mtqgj steer the build: mtqgk is compared
 * with index counts, and mtqgj picks 32-bit (mtqaf) or 16-bit (mtqae) index storage, so every
 * reader checks both arrays.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using SharpDX;
using SharpDX.Direct3D9;
using ElvaRo.WPF.ChartingMVVM;
using System.Windows;

internal partial class jjkjr : RenderingEngineBase
{
#pragma warning disable IDE1006 // Naming Styles

#pragma warning disable IDE0060 // Remove unused parameter


    /// <summary>
    /// Builds a grid section from grid, which is indexed [x][y], and returns it through the out
    /// parameters. The outputs are set only when the gate below passes and no buffer exception
    /// occurs. In mask mode, the section goes into one of two mask slot pairs instead of into
    /// surfaceSection.
    /// </summary>
    public override void mueau(double value1, double value2, bool windingOrder, int maskSet, float floatValue1, float floatValue2, int columns, int rows, out jjksk surfaceSection, out jjksk lineSection, out jjksk textSection, int vertexCount, int triangleCount, out int maskId, bool disableMask, jjknd renderMode, jjkmm colorMode, jjkmi style, jjkmk maskKind, bool extraFlag, bool withLines, bool withText, int colorCode, jjkof[][] grid, ref object maskData1, ref object maskData2, ref object maskData3, ref object maskData4, ref object maskLines1, ref object maskLines2, ref int state, ref bool bufferError)
    {
        // Every output is preset here, so each path that returns early or fails leaves a null
        // section and a maskId of -1.
        surfaceSection = null;
        lineSection = null;
        textSection = null;
        maskId = -1;


        // These are cell counts per axis. A grid of 3 columns and 3 rows has 2×2 cells.
        var vertCountX = columns - 1;
        var vertCountY = rows - 1;
        // This is true when the device capacity mtqgk can hold the index count of the whole grid.
        // It decides both mask mode and whether sections pass through mudxb.
        var needsAdvancedIndexing = mtqka(columns, rows);

        // Mask mode needs one of the two render modes and enough capacity. disableMask overrides
        // it to false.
        var surfaceMaskMode = (renderMode == jjknd.mtskq || renderMode == jjknd.mtskp) && needsAdvancedIndexing;
        if(disableMask)
        {
            surfaceMaskMode = false;
        }

        // The two bar styles force the build even in colour mode mtsib.
        var barMode = style == jjkmi.mtshp || style == jjkmi.mtshq;

        // When colorMode is mtsib and neither a bar style nor disableMask applies, nothing is
        // built and all outputs keep their preset values.
        if (colorMode != jjkmm.mtsib || barMode || disableMask)
        {
            jjkjo section = new jjkjo(this);
            // vertexCount must be at least columns*rows, because the loop below writes one vertex
            // per grid point. A larger value leaves zeroed vertices at the end of the array.
            section.mtqbn = new jjkkn[vertexCount];

            section.mtqam = jjkjp.mtqbw;

            // In modes mtsib and mtsie, every vertex gets the single colorCode.
            if (colorMode == jjkmm.mtsib || colorMode == jjkmm.mtsie)
            {
                for (int i = 0; i < vertexCount; i++)
                    section.mtqbn[i].mtpzj = colorCode;
            }

            // In palette mode, each vertex takes its own colour code from its grid point inside
            // the loop. In the other modes, the value set above, or the default, stays.
            bool surfacePaletteMode = colorMode == jjkmm.mtsid;
            //set ColorCode only if needed

            int kai = 0;

            // Vertices are stored row by row, so the vertex index is y*columns + x. With 3
            // columns, grid[1][2] becomes vertex 7. Every index array below depends on this
            // layout.
            for (int y = 0; y < rows; y++)
            {
                for (int x = 0; x < columns; x++)
                {
                    section.mtqbn[kai].mtpzo = grid[x][y].mtpzo;
                    section.mtqbn[kai].mtpzp = grid[x][y].mtpzp;
                    // Every vertex gets 1 in mtqsc, and the grid value mtpzn is narrowed from
                    // double to float into mtqrx.
                    section.mtqbn[kai].mtqsc = 1f;
                    section.mtqbn[kai].mtqrx = (float)grid[x][y].mtpzn;

                    if (surfacePaletteMode)
                    {
                        section.mtqbn[kai].mtpzj = grid[x][y].mtpzj;
                    }
                    kai++;
                }
            }


            int i2 = 0;
            // Each triangle takes three indices and each cell writes six. triangleCount must
            // therefore be at least 2*(columns-1)*(rows-1) for the writes below to stay inside
            // tris.
            int trisCount = triangleCount * 3;
            try
            {
                uint[] tris = new uint[trisCount];


                if ((renderMode == jjknd.mtskq || renderMode == jjknd.mtskp))
                {
                    // This only logs a performance warning. The build still continues with the
                    // full index array.
                    if (trisCount > mtqgk)
                    {
                        mttun(MessageSeverity.Warning, EngineMessageType.PerformanceWarning, string.Format(@"Calculated triangle count is {0} but device capacity is {1} triangles. Missing Indexing(Enhanced): lower performance.", trisCount, mtqgk), "", this, this, DateTime.Now);
                    }
                }

                bool winding = windingOrder;
                // For each cell, the corners are TL = y*columns+x, TR = TL+1, BL = TL+columns and
                // BR = BL+1. Slot 0 is always TL and slot 3 is always BL.
                for (int y = 0; y < vertCountY; y++)
                {
                    for (int x = 0; x < vertCountX; x++)
                    {
                        tris[i2] = (uint)((y * columns) + x);
                        tris[i2 + 3] = (uint)(((y + 1) * columns) + x);
                        // With winding true, the cell becomes TL,BL,TR and BL,BR,TR. With 3
                        // columns, cell (0,0) gives 0,3,1 and 3,4,1.
                        if (winding)
                        {
                            tris[i2 + 2] = (uint)((y * columns) + x + 1);
                            tris[i2 + 1] = (uint)(((y + 1) * columns) + x);

                            tris[i2 + 5] = (uint)((y * columns) + x + 1);
                            tris[i2 + 4] = (uint)(((y + 1) * columns) + x + 1);
                        }
                        else
                        {
                            // With winding false, the same cell becomes TL,TR,BL and BL,TR,BR.
                            // With 3 columns, cell (0,0) gives 0,1,3 and 3,1,4.
                            tris[i2 + 1] = (uint)((y * columns) + x + 1);
                            tris[i2 + 2] = (uint)(((y + 1) * columns) + x);

                            tris[i2 + 4] = (uint)((y * columns) + x + 1);
                            tris[i2 + 5] = (uint)(((y + 1) * columns) + x + 1);
                        }
                        // The six indices of one cell are written at once, so i2 advances in steps
                        // of six. After the loop, i2 equals 6*(columns-1)*(rows-1).
                        i2 += 6;
                    }
                }

                // i2 is reused as the write position for the line index array.
                i2 = 0;

                uint[] trisLine = null;
                if (withLines)
                {
                    // The line index array splits each cell along the other diagonal, TL–BR, and
                    // both of its triangles start at TL. With 3 columns and winding true, cell
                    // (0,0) gives 0,4,1 and 0,3,4. With winding false, it gives 0,1,4 and 0,4,3.
                    trisLine = new uint[trisCount];

                    for (int y = 0; y < rows - 1; y++)
                    {
                        for (int x = 0; x < columns - 1; x++)
                        {

                            trisLine[i2] = (uint)((y * columns) + x);
                            trisLine[i2 + 3] = (uint)((y * columns) + x);
                            if (winding)
                            {

                                trisLine[i2 + 2] = (uint)((y * columns) + x + 1);
                                trisLine[i2 + 1] = (uint)(((y + 1) * columns) + x + 1);
                                trisLine[i2 + 5] = (uint)(((y + 1) * columns) + x + 1);
                                trisLine[i2 + 4] = (uint)(((y + 1) * columns) + x);
                            }
                            else
                            {
                                trisLine[i2 + 1] = (uint)((y * columns) + x + 1);
                                trisLine[i2 + 2] = (uint)(((y + 1) * columns) + x + 1);

                                trisLine[i2 + 4] = (uint)(((y + 1) * columns) + x + 1);
                                trisLine[i2 + 5] = (uint)(((y + 1) * columns) + x);
                            }
                            i2 += 6;


                        }
                    }
                }

            // Exactly one of the two index arrays is filled. mtqgj equal to mtqlp keeps 32-bit
            // indices in mtqaf. Any other value stores a 16-bit copy made by mtqjz in mtqae.
            if (mtqgj == osffd.mtqlp)
                {
                    section.mtqaf = tris;
                }
                else
                {
                    section.mtqae = jjkjr.mtqjz(tris);

                }

                // The vertex array is captured before mudxb may replace section, so that the line
                // section below shares the vertices built above.
                jjkkn[] sec = section.mtqbn;
                if (!needsAdvancedIndexing)
                {
                    // When the grid index count exceeds capacity, the section is passed through
                    // mudxb. The 'as' cast yields null if mudxb returns something that is not a
                    // jjkjo.
                    section = mudxb(section, false) as jjkjo;
                }

                if (withLines)
                {
                    // The line section reuses the surface vertex array sec and differs only in its
                    // index array trisLine. It gets the same storage choice and the same mudxb
                    // step as the surface section.
                    var sectionLines = new jjkjo(this);
                    sectionLines.mtqbn = sec;
                    sectionLines.mtqam = jjkjp.mtqbw;
                    if (mtqgj == osffd.mtqlp)
                    {
                        sectionLines.mtqaf = trisLine;
                    }
                    else
                    {
                        sectionLines.mtqae = jjkjr.mtqjz(trisLine);

                    }

                    if (!needsAdvancedIndexing)
                    {
                        sectionLines = mudxb(sectionLines, false) as jjkjo;

                    }
                    lineSection = sectionLines;
                }

                // Mask mode only occurs when needsAdvancedIndexing is true, so here section is
                // still the object built above and was not passed through mudxb.
                if (surfaceMaskMode)
                {
                    // maskSet 0 selects the slots maskData1, maskData2 and maskLines1. Any other
                    // value selects maskData3, maskData4 and maskLines2. Only mudyt returns
                    // maskId.
                    if (maskSet == 0)
                    {
                        maskData1 = mudyt(maskData1, section, false, out maskId);
                        maskData2 = mudyy(maskData2, section, false);

                        if (withLines)
                        {
                            maskLines1 = mudyy(maskLines1, lineSection, false);
                        }

                    }
                    else
                    {
                        maskData3 = mudyt(maskData3, section, false, out maskId);
                        maskData4 = mudyy(maskData4, section, false);

                        if (withLines)
                        {
                            maskLines2 = mudyy(maskLines2, lineSection, false);
                        }
                    }
                    // In mask mode, state is set to 8 and section is cleared. surfaceSection
                    // therefore comes out null, and the surface is reachable only through the mask
                    // objects. lineSection is still returned.
                    state = 8;
                    section = null;

                }

                if (withText)
                {
                    // One label point and one colour code are taken per grid point, in the same
                    // row-major order as the vertices. vertexCount must again be at least
                    // columns*rows.
                    PointFloat[] vcols = new PointFloat[vertexCount];
                    int[] vcodes = new int[vertexCount];

                    int k = 0;
                    for (int y = 0; y < rows; y++)
                    {
                        for (int x = 0; x < columns; x++)
                        {
                            vcols[k].X = grid[x][y].mtpzo;
                            vcols[k].Y = grid[x][y].mtpzp;
                            vcodes[k] = grid[x][y].mtpzj;
                            k++;
                        }
                    }

                    // The text section always uses the same fixed layout values and colours. Only
                    // the positions and codes come from the grid.
                    textSection = mudxz(vcols, 5, 5, 0, 45, jjkmt.mtsjl, jjkms.mtsjd, jjkmp.mtsiu, ColorRD.White, ColorRD.Black, ColorRD.Gray, ColorRD.Black, vcodes);
                }
                // surfaceSection is assigned only after all other steps. A caught exception
                // therefore leaves it null, while lineSection may already be set.
                surfaceSection = section;
            }
            catch (OutOfMemoryException e)
            {

                // Allocation failures of the index arrays end up here. bufferError tells the
                // caller the section was not built. The exception is only logged, not rethrown.
                bufferError = true;

                mttun(MessageSeverity.RecoverableError, EngineMessageType.SharpDXBufferCreationError, jjkvg.mttqg(EngineMessageType.SharpDXBufferCreationError), @"FillIdxBuffer " + e.ToString(), this, null, DateTime.Now);


            }
            catch (SharpDX.SharpDXException e)
            {
                // SharpDX failures inside the try get the same handling as out-of-memory:
                // bufferError is set and the exception is logged with the same message type.
                bufferError = true;
                mttun(MessageSeverity.RecoverableError, EngineMessageType.SharpDXBufferCreationError, jjkvg.mttqg(EngineMessageType.SharpDXBufferCreationError), @"FillIdxBuffer " + e.ToString(), this, null, DateTime.Now);

            }

        }

    }

    /// <summary>
    /// Registers the texture held by a jjkjo section and returns its id, or -1. The id is returned
    /// only when the texture is live and its level-0 size equals width×height.
    /// </summary>
    public override void mueav(jjksk sectionObject, out int textureId, int width, int height)
    {
        var section = sectionObject as jjkjo;
        textureId = -1;
        // Nothing is registered for a non-jjkjo section, for one without an mtqag object, or when
        // mtqag's flag mtqxf is set.
        if(section !=null  && section.mtqag != null && !section.mtqag.mtqxf)
        {
            // muecc runs before the texture is read. It runs even when the size check below later
            // fails.
            section.mtqag.muecc();
            var texture = (section.mtqag as jjkjz).mtqro;

            if (texture != null && !texture.IsDisposed )
            {
                var desc = texture.GetLevelDescription(0);
                // Only a level-0 size that matches exactly counts. A 256×256 texture against a
                // request of 256×128 leaves textureId at -1.
                if (desc.Width == width && desc.Height == height)
                {
                    // The id from mttfk is stored in the output, on the mtqag object and on the
                    // section, so the three always match after a success.
                    int id = mttfk.mttqy(section.mtqag);
                    textureId = id;
                    section.mtqag.mttqh = id;
                    section.mtqah = id;
                    
                }
            }
        }
        
        
    }


    /// <summary>
    /// Scrolls an indexed grid section, one vertex per grid point in row-major order, by one row.
    /// Only vertex Y values change; X, Z and the index arrays stay as they are.
    /// </summary>
    public override void mueaw(jjksk sectionObject, int columns, int rows, int newCount, bool skipUpdate, bool updateFlag, ref float[] newRow)
    {
        var section = sectionObject as jjkjn;
        if (section == null)
        {
            return;
        }


        int srcI = 0, dstI = 0;
        // Each row y takes over as row y-1, and the old row 0 is dropped. With 3 columns and 2
        // rows, the Y values of vertices 3..5 move to 0..2.
        for (int y = 1; y < rows; y++)
        {
            for (int x = 0; x < columns; x++)
            {
                srcI = (y * columns) + x;
                dstI = ((y - 1) * columns) + x;
                section.mtqan[dstI].mtpzl.Y = section.mtqan[srcI].mtpzl.Y;
            }
        }

        // The last row gets newRow for its first newCount columns. newCount must not exceed
        // columns or newRow's length. Columns past newCount keep the Y values they had before the
        // shift.
        for (int x = 0; x < newCount; x++)
        {
            dstI = ((rows - 1) * columns) + x;
            section.mtqan[dstI].mtpzl.Y = newRow[x];
        }



        // The index array is taken from mtqaf, or rebuilt by mtqkf from the 16-bit mtqae when that
        // array exists, so mtqkh always receives 32-bit indices.
        uint[] tris = section.mtqaf;
        if (section.mtqae != null)
        {
            tris = mtqkf(section.mtqae);
        }

        // skipUpdate lets the caller defer pushing the changed vertices through mtqkh, for example
        // to batch several scrolls.
        if (!skipUpdate)
        {
            mtqkh(section.mtqan, tris, updateFlag);
        }

    }

    /// <summary>
    /// Scrolls a non-indexed grid section by one row. Each cell owns six consecutive vertices, and
    /// row rowIndex is rebuilt from previousRow and newRow. Both rows need at least columns
    /// entries.
    /// </summary>
    public override void mueax(jjksk sectionObject, int columns, int rows, int newCount, bool skipUpdate, bool updateFlag, int rowIndex, float[] previousRow, ref float[] newRow)
    {
        var section = sectionObject as jjkjn;
        if (section == null)
        {
            return;
        }

        int srcI = 0, dstI = 0;
        // Cell rows 1..rows-2 each move down one cell row, copying all six vertex Y values of a
        // cell. The first cell row is dropped.
        for (int y = 1; y < rows - 1; y++)
        {
            for (int x = 0; x < columns - 1; x++)
            {
                // The cell at (x,y) starts at vertex ((y*(columns-1))+x)*6. With 4 columns, cell
                // (1,2) starts at (2*3+1)*6 = 42.
                srcI = ((y * (columns - 1)) + x) * 6;
                dstI = (((y - 1) * (columns - 1)) + x) * 6;
                for (int i = 0; i < 6; i++)
                {
                    section.mtqan[dstI + i].mtpzl.Y = section.mtqan[srcI + i].mtpzl.Y;
                }
            }
        }

        //last row

        for (int x = 0; x < columns - 1; x++)
        {

            // The rebuilt cell row is rowIndex, chosen by the caller, not derived from rows.
            dstI = (rowIndex * (columns - 1)) + x;
            dstI = dstI * 6;

            // The six vertices form two triangles: (prev[x], prev[x+1], new[x]) and (new[x],
            // prev[x+1], new[x+1]).
            section.mtqan[dstI].mtpzl.Y = previousRow[x];
            section.mtqan[dstI + 1].mtpzl.Y = previousRow[x + 1];
            section.mtqan[dstI + 2].mtpzl.Y = newRow[x];
            section.mtqan[dstI + 3].mtpzl.Y = newRow[x];
            // Vertex 4 repeats vertex 1, which is previousRow[x+1], so both triangles share that
            // corner.
            section.mtqan[dstI + 4].mtpzl.Y = section.mtqan[dstI + 1].mtpzl.Y;
            section.mtqan[dstI + 5].mtpzl.Y = newRow[x + 1];

        }

        // No index array is passed here, because this section layout draws its vertices in order.
        if (!skipUpdate)
        {
            mtqkc(section.mtqan, updateFlag);
        }

    }

    /// <summary>
    /// Copies a 32-bit index array into a new 16-bit array of the same length.
    /// </summary>
    internal static ushort[] mtqjz(uint[] values)
    {

        int sz = values.Length;
        ushort[] trisOut = new ushort[sz];
        for (int i = 0; i < sz; i++)
        {
            // The cast keeps only the low 16 bits of each value, so each index must stay below
            // 65536 to keep pointing at the same vertex.
            trisOut[i] = (ushort)values[i];
        }
        return trisOut;
    }

    /// <summary>
    /// Returns true when the 2D point lies on a jjkjo section. The test depends on the section kind
    /// mtqam: segment pairs, polylines, triangle lists or an indexed grid. Unknown kinds and
    /// non-jjkjo objects give false.
    /// </summary>
    public override bool mueay(jjksk sectionObject, float positionX, float positionY)
    {
        // Only X is checked for NaN. A NaN in positionY reaches the comparisons below, and those
        // are all false for NaN.
        if (float.IsNaN(positionX))
        {
            return false;
        }

        var section = sectionObject as jjkjo;
        if (section != null)
        {
            switch (section.mtqam)
            {
                // This kind is a list of separate segments taken as point pairs, from mtqao or, if
                // that is empty, from mtqbi. A trailing odd point is ignored.
                case jjkjp.mtqbp:
                    {
                        if (section.mtqao != null && section.mtqao.Length > 1)
                        {
                            var pts = section.mtqao;
                            var segCount = pts.Length / 2;

                            // mtqaa is the full stroke width. Half of it is the distance allowed
                            // on each side of the segment.
                            var strokeWidth = section.mtqaa / 2.0f;
                            for (int i = 0; i < segCount * 2; i += 2)
                            {
                                SharpDX.Vector2 pt1 = new SharpDX.Vector2(pts[i].mtpzo, pts[i].mtpzp);
                                SharpDX.Vector2 pt2 = new SharpDX.Vector2(pts[i + 1].mtpzo, pts[i + 1].mtpzp);

                                SharpDX.Vector2 checkPos = new SharpDX.Vector2(positionX, positionY);
                                var angle = mttvc(pt1.X, pt1.Y, pt2.X, pt2.Y);

                                pt2.X -= pt1.X;
                                pt2.Y -= pt1.Y;

                                checkPos.X -= pt1.X;
                                checkPos.Y -= pt1.Y;

                                // The point is moved so pt1 is the origin and then rotated by
                                // minus mttvc's result. The bounds below treat the rotated segment
                                // as lying on the X axis from 0 to its length.
                                checkPos = SharpDX.Vector2.TransformCoordinate(checkPos, Matrix.RotationZ(-angle));


                                // A 1-unit margin is added on every side. For a segment of length
                                // 10 and stroke width 4, X must lie in [-1, 11] and Y in [-3, 3].
                                if(checkPos.X >= -1f && checkPos.X <= pt2.Length() + 1 && checkPos.Y >= -strokeWidth - 1 && checkPos.Y <= strokeWidth + 1)
                                {
                                    return true;
                                }
                            }
                            
                        }
                        else if (section.mtqbi != null && section.mtqbi.Length > 1)
                        {
                            // mtqbi is used only when mtqao is null or has fewer than two points.
                            // The same band test is applied to each pair.
                            var pts = section.mtqbi;
                            var segCount = pts.Length / 2;

                            var strokeWidth = section.mtqaa / 2.0f;
                            for (int i = 0; i < segCount * 2; i += 2)
                            {
                                SharpDX.Vector2 pt1 = new SharpDX.Vector2(pts[i].mtpzo, pts[i].mtpzp);
                                SharpDX.Vector2 pt2 = new SharpDX.Vector2(pts[i + 1].mtpzo, pts[i + 1].mtpzp);

                                SharpDX.Vector2 checkPos = new SharpDX.Vector2(positionX, positionY);
                                var angle = mttvc(pt1.X, pt1.Y, pt2.X, pt2.Y);

                                pt2.X -= pt1.X;
                                pt2.Y -= pt1.Y;

                                checkPos.X -= pt1.X;
                                checkPos.Y -= pt1.Y;

                                checkPos = SharpDX.Vector2.TransformCoordinate(checkPos, Matrix.RotationZ(-angle));


                                if (checkPos.X >= -1f && checkPos.X <= pt2.Length() + 1 && checkPos.Y >= -strokeWidth - 1 && checkPos.Y <= strokeWidth + 1)
                                {
                                    return true;
                                }
                            }

                        }
                    }
                    break;
                // This kind is a polyline: each point joins the one before it. The first array of
                // mtqao, mtqbi or mtqbj that has at least two points is the one tested.
                case jjkjp.mtqbq:
                    {
                        if (section.mtqao != null && section.mtqao.Length > 1)
                        {

                            var pts = section.mtqao;
                            // Here the count is the number of points, and the loop pairs i-1 with
                            // i. Five points give four segments.
                            var segCount = pts.Length;

                            var strokeWidth = section.mtqaa / 2.0f;
                            for (int i = 1; i < segCount; i++)
                            {
                                SharpDX.Vector2 pt1 = new SharpDX.Vector2(pts[i - 1].mtpzo, pts[i - 1].mtpzp);
                                SharpDX.Vector2 pt2 = new SharpDX.Vector2(pts[i].mtpzo, pts[i].mtpzp);

                                SharpDX.Vector2 checkPos = new SharpDX.Vector2(positionX, positionY);
                                var angle = mttvc(pt1.X, pt1.Y, pt2.X, pt2.Y);

                                pt2.X -= pt1.X;
                                pt2.Y -= pt1.Y;

                                checkPos.X -= pt1.X;
                                checkPos.Y -= pt1.Y;

                                checkPos = SharpDX.Vector2.TransformCoordinate(checkPos, Matrix.RotationZ(-angle));

                                if (checkPos.X >= -1f && checkPos.X <= pt2.Length() + 1 && checkPos.Y >= -strokeWidth - 1 && checkPos.Y <= strokeWidth + 1)
                                {
                                    return true;
                                }
                            }

                        }
                        else if (section.mtqbi != null && section.mtqbi.Length > 1)
                        {

                            var pts = section.mtqbi;
                            var segCount = pts.Length;

                            var strokeWidth = section.mtqaa / 2.0f;
                            for (int i = 1; i < segCount; i++)
                            {
                                SharpDX.Vector2 pt1 = new SharpDX.Vector2(pts[i - 1].mtpzo, pts[i - 1].mtpzp);
                                SharpDX.Vector2 pt2 = new SharpDX.Vector2(pts[i].mtpzo, pts[i].mtpzp);

                                SharpDX.Vector2 checkPos = new SharpDX.Vector2(positionX, positionY);
                                var angle = mttvc(pt1.X, pt1.Y, pt2.X, pt2.Y);

                                pt2.X -= pt1.X;
                                pt2.Y -= pt1.Y;

                                checkPos.X -= pt1.X;
                                checkPos.Y -= pt1.Y;

                                checkPos = SharpDX.Vector2.TransformCoordinate(checkPos, Matrix.RotationZ(-angle));

                                if (checkPos.X >= -1f && checkPos.X <= pt2.Length() + 1 && checkPos.Y >= -strokeWidth - 1 && checkPos.Y <= strokeWidth + 1)
                                {
                                    return true;
                                }
                            }

                        }
                        else if (section.mtqbj != null && section.mtqbj.Length > 1)
                        {

                            // mtqbj is the last fallback for polylines and is tested with the same
                            // band as the two sources above.
                            var pts = section.mtqbj;
                            var segCount = pts.Length;

                            var strokeWidth = section.mtqaa / 2.0f;
                            for (int i = 1; i < segCount; i++)
                            {
                                SharpDX.Vector2 pt1 = new SharpDX.Vector2(pts[i - 1].mtpzo, pts[i - 1].mtpzp);
                                SharpDX.Vector2 pt2 = new SharpDX.Vector2(pts[i].mtpzo, pts[i].mtpzp);

                                SharpDX.Vector2 checkPos = new SharpDX.Vector2(positionX, positionY);
                                var angle = mttvc(pt1.X, pt1.Y, pt2.X, pt2.Y);

                                pt2.X -= pt1.X;
                                pt2.Y -= pt1.Y;

                                checkPos.X -= pt1.X;
                                checkPos.Y -= pt1.Y;

                                checkPos = SharpDX.Vector2.TransformCoordinate(checkPos, Matrix.RotationZ(-angle));

                                if (checkPos.X >= -1f && checkPos.X <= pt2.Length() + 1 && checkPos.Y >= -strokeWidth - 1 && checkPos.Y <= strokeWidth + 1)
                                {
                                    return true;
                                }
                            }

                        }

                    }
                    break;
                // This kind is segment pairs stored as Vector2 values in mtqbl, with the same band
                // test as the other kinds.
                case jjkjp.mtqbr:
                    {
                        if(section.mtqbl != null && section.mtqbl.Length > 1)
                        {
                            var pts = section.mtqbl;
                            var segCount = pts.Length;

                            var strokeWidth = section.mtqaa / 2.0f;
                            // segCount/2*2 rounds down to an even count, so with 5 points only the
                            // pairs (0,1) and (2,3) are tested.
                            for (int i = 0; i < segCount / 2 * 2; i += 2)
                            {
                                SharpDX.Vector2 pt1 = pts[i];
                                SharpDX.Vector2 pt2 = pts[i + 1];


                                SharpDX.Vector2 checkPos = new SharpDX.Vector2(positionX, positionY);

                                var angle = mttvc(pt1.X, pt1.Y, pt2.X, pt2.Y);
                                pt2.X -= pt1.X;
                                pt2.Y -= pt1.Y;

                                checkPos.X -= pt1.X;
                                checkPos.Y -= pt1.Y;

                                checkPos = SharpDX.Vector2.TransformCoordinate(checkPos, Matrix.RotationZ(-angle));


                                if(checkPos.X >= -1f && checkPos.X <= pt2.Length() + 1 && checkPos.Y >= -strokeWidth - 1 && checkPos.Y <= strokeWidth + 1)
                                {
                                    return true;
                                }




                            }

                            
                        }
                    }
                    break;
                // This kind is a polyline over mtqbl Vector2 points, consecutive points forming
                // each segment.
                case jjkjp.mtqbs:
                    {
                        if(section.mtqbl != null && section.mtqbl.Length > 1)
                        {
                            var pts = section.mtqbl;
                            var segCount = pts.Length;

                            var strokeWidth = section.mtqaa / 2.0f;
                            for (int i = 1; i < segCount; i++)
                            {
                                SharpDX.Vector2 pt1 = pts[i-1];
                                SharpDX.Vector2 pt2 = pts[i];


                                SharpDX.Vector2 checkPos = new SharpDX.Vector2(positionX, positionY);

                                var angle = mttvc(pt1.X, pt1.Y, pt2.X, pt2.Y);
                                pt2.X -= pt1.X;
                                pt2.Y -= pt1.Y;

                                checkPos.X -= pt1.X;
                                checkPos.Y -= pt1.Y;

                                checkPos = SharpDX.Vector2.TransformCoordinate(checkPos, Matrix.RotationZ(-angle));


                                if(checkPos.X >= -1f && checkPos.X <= pt2.Length() + 1 && checkPos.Y >= -strokeWidth - 1 && checkPos.Y <= strokeWidth + 1)
                                {
                                    return true;
                                }




                            }


                        }

                    }
                    break;
                // This kind is a triangle list, three points per triangle, taken from mtqao or
                // else mtqbi. The test is the point itself, with mttve's extra argument 1.
                case jjkjp.mtqbt:
                    {
                        if (section.mtqao != null && section.mtqao.Length >= 3)
                        {

                            var pts = section.mtqao;
                            SharpDX.Vector3 v1 = new SharpDX.Vector3(), v2 = new SharpDX.Vector3(), v3 = new SharpDX.Vector3();
                            v1.Z = 0;
                            v2.Z = 0;
                            v3.Z = 0;

                            var posVect = new Vector3(positionX, positionY, 0);

                            var cnt = pts.Length;
                            // The loop steps by three and reads a+1 and a+2, so these arrays are
                            // expected to hold a multiple of three points.
                            for (int a = 0; a < cnt; a += 3)
                            {
                                v1.X = pts[a].mtpzo;
                                v1.Y = pts[a].mtpzp;

                                v2.X = pts[a + 1].mtpzo;
                                v2.Y = pts[a + 1].mtpzp;

                                v3.X = pts[a + 2].mtpzo;
                                v3.Y = pts[a + 2].mtpzp;


                                if (mttve(v1, v2, v3, posVect, 1))
                                {
                                    return true;
                                }
                            }

                        }
                        else if (section.mtqbi != null && section.mtqbi.Length >= 3)
                        {

                            var pts = section.mtqbi;
                            SharpDX.Vector3 v1 = new SharpDX.Vector3(), v2 = new SharpDX.Vector3(), v3 = new SharpDX.Vector3();
                            v1.Z = 0;
                            v2.Z = 0;
                            v3.Z = 0;

                            var posVect = new Vector3(positionX, positionY, 0);

                            var cnt = pts.Length;
                            for (int a = 0; a < cnt; a += 3)
                            {
                                v1.X = pts[a].mtpzo;
                                v1.Y = pts[a].mtpzp;

                                v2.X = pts[a + 1].mtpzo;
                                v2.Y = pts[a + 1].mtpzp;

                                v3.X = pts[a + 2].mtpzo;
                                v3.Y = pts[a + 2].mtpzp;


                                if (mttve(v1, v2, v3, posVect, 1))
                                {
                                    return true;
                                }
                            }

                        }
                        else if (section.mtqbj != null && section.mtqbj.Length >= 3)
                        {
                            // For mtqbj, the point is widened to the four corners of a 2×2 box
                            // around it. A triangle counts as hit if mttve reports any corner
                            // inside it.
                            var pts = section.mtqbj;
                            SharpDX.Vector3 v1 = new SharpDX.Vector3(), v2 = new SharpDX.Vector3(), v3 = new SharpDX.Vector3();
                            v1.Z = 0; v2.Z = 0;v3.Z = 0;

                            var corn0 = new Vector3(positionX - 1, positionY - 1, 0);
                            var corn1 = new Vector3(positionX + 1, positionY - 1, 0);
                            var corn2 = new Vector3(positionX + 1, positionY + 1, 0);
                            var corn3 = new Vector3(positionX - 1, positionY + 1, 0);

                            var cnt = pts.Length;
                            for (int a = 0; a < cnt; a += 3)
                            {
                                v1.X = pts[a].mtpzo;
                                v1.Y = pts[a].mtpzp;

                                v2.X = pts[a + 1].mtpzo;
                                v2.Y = pts[a + 1].mtpzp;

                                v3.X = pts[a + 2].mtpzo;
                                v3.Y = pts[a + 2].mtpzp;


                                if (mttve(v1, v2, v3, corn0) || mttve(v1, v2, v3, corn1) ||
                                    mttve(v1, v2, v3, corn2) || mttve(v1, v2, v3, corn3))
                                {
                                    return true;
                                }
                            }
                           
                        }
                    }
                    break;
                // This kind is the grid section built by mueau. Its triangles come from the index
                // array when there is one, with the same four-corner test.
                case jjkjp.mtqbw:
                    {

                       if(section.mtqbn != null && section.mtqbn.Length >= 3)
                        {
                            var pts = section.mtqbn;
                            SharpDX.Vector3 v1 = new SharpDX.Vector3(), v2 = new SharpDX.Vector3(), v3 = new SharpDX.Vector3();
                            v1.Z = 0; v2.Z = 0;v3.Z = 0;

                            var corn0 = new Vector3(positionX - 1, positionY - 1, 0);
                            var corn1 = new Vector3(positionX + 1, positionY - 1, 0);
                            var corn2 = new Vector3(positionX + 1, positionY + 1, 0);
                            var corn3 = new Vector3(positionX - 1, positionY + 1, 0);

                            // mtqaf is preferred. Otherwise mtqae is widened by mtqkf. With
                            // neither, the vertices are read in order as a plain triangle list.
                            uint[] idx = section.mtqaf ?? (section.mtqae != null ? mtqkf(section.mtqae) : null);
                            var cnt = idx != null ? idx.Length : pts.Length;
                            // The condition a+2 < cnt drops an incomplete last triple. Seven
                            // indices give two triangles.
                            for (int a = 0; a + 2 < cnt; a += 3)
                            {
                                int p0 = idx != null ? (int)idx[a] : a;
                                int p1 = idx != null ? (int)idx[a + 1] : a + 1;
                                int p2 = idx != null ? (int)idx[a + 2] : a + 2;
                                v1.X = pts[p0].mtpzo;
                                v1.Y = pts[p0].mtpzp;

                                v2.X = pts[p1].mtpzo;
                                v2.Y = pts[p1].mtpzp;

                                v3.X = pts[p2].mtpzo;
                                v3.Y = pts[p2].mtpzp;


                                if (mttve(v1, v2, v3, corn0) || mttve(v1, v2, v3, corn1) ||
                                    mttve(v1, v2, v3, corn2) || mttve(v1, v2, v3, corn3))
                                {
                                    return true;
                                }
                            }
                        }
                        
                    }
                    break;

            }


        }
        return false;
    }


    /// <summary>
    /// Casts a ray through the triangles of a jjkjn section. It reports the nearest hit distance
    /// and point, or the first hit when stopAtFirstHit is set.
    /// </summary>
    public override bool mueaz(jjksk sectionObject, float positionX, float positionY, SharpDX.Ray ray, SharpDX.Vector3[] vertices, SharpDX.Vector3[] alternativeVertices, out float closestDistance, out SharpDX.Vector3 hitPoint, bool stopAtFirstHit)
    {
        // With no hit, closestDistance stays float.MaxValue and hitPoint stays NaN in all three
        // components.
        closestDistance = float.MaxValue;
        var section = sectionObject as jjkjn;
        hitPoint = new SharpDX.Vector3(float.NaN, float.NaN, float.NaN);

        if (section == null)
        {
            return false;
        }

        float distance = 0f;
        Vector3[] verts = null;
        // The vertex source is the first non-empty one of: vertices, alternativeVertices,
        // positions from mtqaq, positions from mtqan. With none, the result is false.
        if (vertices != null && vertices.Length != 0)
        {
            verts = vertices;
        }
        else if (alternativeVertices != null && alternativeVertices.Length != 0)
        {
            verts = alternativeVertices;
        }
        else if (section.mtqaq != null)
        {
            List<Vector3> verts2 = new List<Vector3>();
            foreach (var v in section.mtqaq)
            {
                verts2.Add(v.mtpzl);
            }
            verts = verts2.ToArray();
        }
        else if (section.mtqan != null)
        {
            List<Vector3> verts2 = new List<Vector3>();
            foreach (var v in section.mtqan)
            {
                verts2.Add(v.mtpzl);
            }
            verts = verts2.ToArray();
        }

        if (verts != null)
        {
            int indexCount;
            var adv = false;
            // Here the 16-bit mtqae wins over mtqaf. Without an index array, the vertices are
            // taken three at a time in order.
            if (section.mtqae != null)
            {
                indexCount = section.mtqae.Length;
                adv = true;
            }
            else if (section.mtqaf != null)
            {
                indexCount = section.mtqaf.Length;
                adv = true;
            }

            else
            {
                indexCount = verts.Length;
            }

            // The condition i < indexCount-2 skips an incomplete last triple. Each index must be
            // inside verts, whichever source was chosen.
            for (int i = 0; i < indexCount - 2; i += 3)
            {
                uint i0 = (uint)i;
                uint i1 = (uint)i + 1;
                uint i2 = (uint)i + 2;

                if (adv)
                {
                    if (section.mtqae != null)
                    {
                        i0 = section.mtqae[i];
                        i1 = section.mtqae[i + 1];
                        i2 = section.mtqae[i + 2];
                    }
                    else if (section.mtqaf != null)
                    {
                        i0 = section.mtqaf[i];
                        i1 = section.mtqaf[i + 1];
                        i2 = section.mtqaf[i + 2];

                    }
                }


                // hitPoint keeps the point of the nearest hit found so far.
                SharpDX.Vector3 v3Hit;
                // A hit counts by its straight-line distance from the ray origin to the
                // intersection point.
                if (ray.Intersects(ref verts[i0], ref verts[i1], ref verts[i2], out v3Hit))
                {
                    distance = SharpDX.Vector3.Distance(ray.Position, v3Hit);
                    if (distance < closestDistance)
                    {
                        closestDistance = distance;
                        hitPoint = v3Hit;
                    }
                    // With stopAtFirstHit, the first triangle hit in index order is reported, even
                    // if a later triangle would be nearer.
                    if (stopAtFirstHit)
                    {
                        return true;
                    }
                }
            }

        }


        // A hit at a distance equal to float.MaxValue could not be told apart from no hit.
        return closestDistance < (float.MaxValue);
    }

    /// <summary>
    /// Returns true only for a jjkjn section whose vertex array mtqan exists. It may still be
    /// empty.
    /// </summary>
    public override bool mueba(jjksk sectionObject)
    {
        var section = sectionObject as jjkjn;
        if (section != null)
        {
            if (section.mtqan != null)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns true when a jjkjn section has either index array, 32-bit mtqaf or 16-bit mtqae.
    /// </summary>
    public override bool muebb(jjksk sectionObject)
    {
        var section = sectionObject as jjkjn;
        if (section != null)
        {
            if (((section.mtqaf != null) || (section.mtqae != null)))
            {
                return true;
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// Returns the kind stored in a jjkjn section. Any other object, including null, gives
    /// jjkmv.mtqbp.
    /// </summary>
    public override jjkmv mttgd(object sectionObject)
    {
        if (sectionObject is jjkjn)
        {
            return ((jjkjn)sectionObject).mtqam;
        }
        else
        {
            return jjkmv.mtqbp;
        }
    }

    /// <summary>
    /// Reports the X of a section's first point. It returns false when the kind has no point source
    /// or the source is empty, and then firstX is left at float.MinValue.
    /// </summary>
    public override bool muebc(jjksk sectionObject, out float firstX)
    {
        firstX = float.MinValue;
        var section = sectionObject as jjkjo;
        if (section == null)
        {
            return false;
        }
        // For these kinds and mtqbt, mtqbi is preferred over mtqao. This is the reverse of the
        // order mueay uses.
        if (section.mtqam == jjkjp.mtqbx || section.mtqam == jjkjp.mtqbp || section.mtqam == jjkjp.mtqbq)
        {
            if (section.mtqbi != null && section.mtqbi.Length != 0)
            {
                firstX = section.mtqbi[0].mtpzo;
            }
            else if (section.mtqao != null && section.mtqao.Length != 0)
            {

                firstX = section.mtqao[0].mtpzo;
            }

        }
        else if (section.mtqam == jjkjp.mtqbt)
        {
            if (section.mtqbi != null && section.mtqbi.Length != 0)
            {
                firstX = section.mtqbi[0].mtpzo;
            }
            else if (section.mtqao != null && section.mtqao.Length != 0)
            {

                firstX = section.mtqao[0].mtpzo;
            }

        }
        else if (section.mtqam == jjkjp.mtqbs)
        {

            // Segment-pair and polyline kinds stored as Vector2 read the X of their first point
            // directly.
            if (section.mtqbl != null && section.mtqbl.Length != 0)
            {

                firstX = section.mtqbl[0].X;
            }
        }
        else if (section.mtqam == jjkjp.mtqbr)
        {
            if (section.mtqbl != null && section.mtqbl.Length != 0)
            {

                firstX = section.mtqbl[0].X;
            }
        }

        // The result depends on firstX rising above the sentinel, so a real first X of
        // float.MinValue also gives false. The grid kind mtqbw always gives false.
        return firstX > float.MinValue;
    }

    /// <summary>
    /// Returns true when mtqgk is at least the index count of a full grid, which is six indices per
    /// cell.
    /// </summary>
    internal bool mtqka(int columns, int rows)
    {

        // For 3 columns and 3 rows this gives 2*2*2*3 = 24, so mtqgk must be 24 or more.
        var maxCalculatedTriangleCount = 2 * (columns - 1) * (rows - 1) * 3;

        return mtqgk >= maxCalculatedTriangleCount;
    }

    /// <summary>
    /// Adds item to the mtqdg list while holding the lock on mtqfn. The lock only serialises this
    /// add against other code that locks the same mtqfn object.
    /// </summary>
    internal void mtqkb(jjkjk item)
    {
        lock (mtqfn)
        {
            mtqdg.Add(item);
        }

    }
    #pragma warning restore IDE0060 // Remove unused parameter

#pragma warning restore IDE1006 // Naming Styles
}
