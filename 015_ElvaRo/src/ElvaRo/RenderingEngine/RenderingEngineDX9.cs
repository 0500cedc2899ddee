/*
 * Draws one rendering command through Direct3D 9 via SharpDX, with rbeph acting as the device.
 * Render sorts commands into geometry and image kinds. For geometry it switches on the command
 * type, picks the first vertex array that is present and large enough, and hands it to
 * DrawPrimitivesUser with a primitive type and optional 16- or 32-bit indices. Line and line-strip
 * commands go to rbepa instead, through a Begin/Draw/End sequence. Some branches swap the device's
 * vertex declaration or format, or its antialiasing state, for one draw and then put the shared
 * state back so later commands see it unchanged.
 */
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingEngine.Commands;
using SharpDX;
using SharpDX.Direct3D9;
using System;
using ResolutionN = System.Drawing.Point;
using ElvaRo;
using System.Windows.Forms;

namespace ElvaRo.RenderingEngine
{
    /// <summary>
    /// DirectX9 Rendering engine for LightningChart.
    /// </summary>
    partial class RenderingEngineDX9 : RenderingEngineBase
    {
        #region Public Methods

        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        /// <param name="graphicsCommandToRender"></param>
        public override void Render( IRenderingCommand graphicsCommandToRender )
        {
            // Nothing can be drawn without rbeph, so every command is dropped when it is null,
            // image commands included.
            if( rbeph == null )
                return;

            // A null command is ignored, and so is one that is neither a geometry command nor an
            // image command.
            if( graphicsCommandToRender != null )
            {
                if( graphicsCommandToRender is VertexGeometryRenderingCommand )
                {
                    // The 'is' test above has already checked the type, so this 'as' cast cannot
                    // yield null here.
                    VertexGeometryRenderingCommand geometryCommand = graphicsCommandToRender as VertexGeometryRenderingCommand;
                    // Validation failure skips the command before any device state is touched, so
                    // no state needs restoring on this path.
                    if(!geometryCommand.ValidateVertices(false))
                        return;

                    // Any exception thrown while drawing ends up in the empty catch below, so
                    // Render returns quietly and the remaining commands are still drawn.
                    try
                    {
                        // Each case tries its vertex arrays in a fixed order and draws only the
                        // first usable one. A command that fills several arrays therefore renders
                        // just one of them.
                        switch(geometryCommand.Type)
                        {
                            case VertexGeometryRenderingCommand.CommandType.LinePointsList:
                                // Capture the current antialiasing setting so it can be restored
                                // once this one command has been drawn.
                                bool wasAntialiasing = (m_AntiAliasState == RenderingEngineBase.RenderingAntialiasingState.Enabled);
                                // Antialiasing is switched on only for commands from the secondary
                                // domain and off for all others, whatever the engine had before.
                                this.SetAntialiasingState(geometryCommand.DomainProvenance == RenderingCommandDomainProvenance.SecondaryDomain);
                                // Lightweight1Vertices are used only while rbems is true. When
                                // rbems is false, or the array holds fewer than two vertices, the
                                // Lightweight2 and then the textured arrays are tried next.
                                if( rbems && (geometryCommand.Lightweight1Vertices != null) && ( geometryCommand.Lightweight1Vertices.Length > 1 ) )
                                {
                                    // A line list needs at least two vertices. Each consecutive
                                    // pair forms one segment, so 6 vertices give 3 separate
                                    // segments.
                                    this.DrawPrimitivesUser<LightweightVertex1>( PrimitiveType.LineList, geometryCommand.Lightweight1Vertices, true );
                                }
                                else if(geometryCommand.Lightweight2Vertices != null && geometryCommand.Lightweight2Vertices.Length > 1)
                                {
                                    this.DrawPrimitivesUser<LightweightVertex2>( PrimitiveType.LineList, geometryCommand.Lightweight2Vertices, true );
                                }
                                else if(geometryCommand.TexturedVertices != null && geometryCommand.TexturedVertices.Length > 1)
                                {
                                    // Line lists are the only line case that falls back to
                                    // textured vertices.
                                    this.DrawPrimitivesUser<LightweightVertex2Texture7>(PrimitiveType.LineList, geometryCommand.TexturedVertices, true);
                                }
                                // Put back the antialiasing state captured before the draw, so
                                // this command's setting does not carry over to the next command.
                                this.SetAntialiasingState( wasAntialiasing );
                                break;

                            // Works like the line-list case, but each vertex joins the previous
                            // one. Four vertices give three connected segments.
                            case VertexGeometryRenderingCommand.CommandType.LinePointsStrip:
                                bool wasAntialiasingStrip = (m_AntiAliasState == RenderingEngineBase.RenderingAntialiasingState.Enabled);
                                this.SetAntialiasingState(geometryCommand.DomainProvenance == RenderingCommandDomainProvenance.SecondaryDomain);
                                // Here rbems fully decides the branch. If it is true and
                                // Lightweight1Vertices is missing or too short, nothing is drawn,
                                // and the Lightweight2 array is not tried.
                                if( rbems )
                                {
                                    if(geometryCommand.Lightweight1Vertices != null && geometryCommand.Lightweight1Vertices.Length > 1)
                                    {
                                        this.DrawPrimitivesUser<LightweightVertex1>( PrimitiveType.LineStrip, geometryCommand.Lightweight1Vertices, true );
                                    }
                                }
                                else if(geometryCommand.Lightweight2Vertices != null && geometryCommand.Lightweight2Vertices.Length > 1)
                                {
                                    this.DrawPrimitivesUser<LightweightVertex2>( PrimitiveType.LineStrip, geometryCommand.Lightweight2Vertices, true );
                                }
                                // Restore the antialiasing state saved for the strip before
                                // leaving the case.
                                this.SetAntialiasingState( wasAntialiasingStrip );
                                break;

                            // Points leave the antialiasing state as it is, and a single vertex is
                            // enough to draw, unlike the two-vertex minimum for lines.
                            case VertexGeometryRenderingCommand.CommandType.Points:
                                // As with line lists, Lightweight1 is preferred only when rbems is
                                // true, then Lightweight2, then the textured array.
                                if( rbems && geometryCommand.Lightweight1Vertices != null && geometryCommand.Lightweight1Vertices.Length != 0 )
                                {
                                    this.DrawPrimitivesUser<LightweightVertex1>( PrimitiveType.PointList, geometryCommand.Lightweight1Vertices, true );
                                }
                                else if(geometryCommand.Lightweight2Vertices != null && geometryCommand.Lightweight2Vertices.Length != 0)
                                {
                                    this.DrawPrimitivesUser<LightweightVertex2>( PrimitiveType.PointList, geometryCommand.Lightweight2Vertices, true );
                                }
                                else if(geometryCommand.TexturedVertices != null && geometryCommand.TexturedVertices.Length != 0)
                                {
                                    this.DrawPrimitivesUser<LightweightVertex2Texture7>( PrimitiveType.PointList, geometryCommand.TexturedVertices, true );
                                }
                                break;

                            // Segments are drawn through rbepa in screen coordinates from
                            // LinePoints, not through vertex buffers, so the width, pattern and
                            // per-segment colour all apply.
                            case VertexGeometryRenderingCommand.CommandType.Line:
                                if(geometryCommand.LinePoints != null)
                                {
                                    // Zero or one point leaves the loop below without drawing,
                                    // though Begin and End are still called.
                                    int pointCount = geometryCommand.LinePoints.Length;
                                    // Configure width, stipple pattern, pattern scale and
                                    // antialiasing on rbepa before Begin, because they apply to
                                    // every Draw call until End.
                                    this.rbepa.Width = geometryCommand.LineWidth;
                                    this.rbepa.Pattern = (int)geometryCommand.LinePattern;
                                    this.rbepa.PatternScale = (float)geometryCommand.LinePatternScale;
                                    // This case copies the engine's current antialiasing state
                                    // rather than choosing it by domain as the vertex-line cases
                                    // do.
                                    this.rbepa.Antialias = (m_AntiAliasState == RenderingEngineBase.RenderingAntialiasingState.Enabled);

                                    // One two-element buffer is reused for every segment and
                                    // overwritten with the pair of endpoints before each Draw.
                                    var coords = new SharpDX.Mathematics.Interop.RawVector2[2];

                                    // The single LineColor is converted once through its ARGB
                                    // integer. It stays the colour for every segment unless
                                    // LineColors is supplied.
                                    var lineColor = new SharpDX.ColorBGRA( geometryCommand.LineColor.ToArgb() );

                                    this.rbepa.Begin();

                                    // The step sets how points pair up. A step of 2 reads the
                                    // points as separate pairs, and a step of 1 chains every point
                                    // to the next one.
                                    int incremental = 2;
                                    if(geometryCommand.LineColors != null)
                                    {
                                        incremental = 1;
                                    }

                                    // The bound is pointCount - 1, so point i + 1 always exists.
                                    // With LineColors, 4 points give segments 0-1, 1-2 and 2-3;
                                    // without them, 4 points give only 0-1 and 2-3.
                                    for(int i = 0; i < pointCount - 1; i += incremental)
                                    {
                                        // Endpoints i and i + 1 make up the current segment, and
                                        // the loop bound keeps i + 1 inside the array.
                                        coords[0] = geometryCommand.LinePoints[i];
                                        coords[1] = geometryCommand.LinePoints[i + 1];

                                        if(geometryCommand.LineColors != null)
                                        {
                                            // A segment takes the colour at its starting index, so
                                            // for 4 points the entries LineColors[0..2] are read
                                            // and the last entry is not used.
                                            lineColor = geometryCommand.LineColors[i];
                                        }

                                        // Each segment is its own Draw call, so with colours per
                                        // segment the points never merge into one polyline.
                                        this.rbepa.Draw(coords, lineColor);
                                    }

                                    // End closes the Begin above. The pair has to stay balanced on
                                    // this path, because rbepa is shared by the Line and LineStrip
                                    // cases.
                                    this.rbepa.End();
                                }
                                break;

                            case VertexGeometryRenderingCommand.CommandType.LineStrip:
                                // The strip is drawn only when it has at least two points. Unlike
                                // the Line case, Begin and End are skipped otherwise.
                                if(geometryCommand.LinePoints != null && geometryCommand.LinePoints.Length > 1)
                                {
                                    this.rbepa.Width = geometryCommand.LineWidth;
                                    this.rbepa.Pattern = (int)geometryCommand.LinePattern;
                                    this.rbepa.PatternScale = (float)geometryCommand.LinePatternScale;
                                    this.rbepa.Antialias = (m_AntiAliasState == RenderingEngineBase.RenderingAntialiasingState.Enabled);

                                    // The ColorBGRA is built channel by channel from LineColor's
                                    // A, B, G and R values instead of through ToArgb as in the
                                    // Line case.
                                    var stripColor = new ColorBGRA();
                                    stripColor.A = geometryCommand.LineColor.A;
                                    stripColor.B = geometryCommand.LineColor.B;
                                    stripColor.G = geometryCommand.LineColor.G;
                                    stripColor.R = geometryCommand.LineColor.R;

                                    this.rbepa.Begin();
                                    // The whole point array is passed in one Draw, so consecutive
                                    // points join into a single polyline in one colour.
                                    this.rbepa.Draw( geometryCommand.LinePoints, stripColor );
                                    this.rbepa.End();
                                }
                                break;

                            // Three or more vertices are needed for a triangle. Lightweight1,
                            // Lightweight2 and CDlightweight2 are tried in that order, and each
                            // prefers Indices16, then Indices32, then drawing without indices.
                            case VertexGeometryRenderingCommand.CommandType.TriangleListSingleColour:
                                if(geometryCommand.Lightweight1Vertices != null && geometryCommand.Lightweight1Vertices.Length >= 3)
                                {
                                    if(geometryCommand.Indices16 != null)
                                    {
                                        DrawPrimitivesUser<LightweightVertex1, ushort>( PrimitiveType.TriangleList, geometryCommand.Lightweight1Vertices, geometryCommand.Indices16 );
                                    }
                                    else if(geometryCommand.Indices32 != null)
                                    {
                                        DrawPrimitivesUser<LightweightVertex1, uint>( PrimitiveType.TriangleList, geometryCommand.Lightweight1Vertices, geometryCommand.Indices32 );
                                    }
                                    else
                                    {
                                        // Without indices, every three vertices form a triangle,
                                        // so 6 vertices give 2 triangles.
                                        this.DrawPrimitivesUser<LightweightVertex1>( PrimitiveType.TriangleList, geometryCommand.Lightweight1Vertices, true );
                                    }
                                }
                                else if(geometryCommand.Lightweight2Vertices != null && geometryCommand.Lightweight2Vertices.Length >= 3)
                                {
                                    // In paletted mode a temporary declaration is bound for this
                                    // draw: a transformed Float3 position at offset 0 and a Color
                                    // element read as a single float at offset 12.
                                    if(m_IsPrimitiveVerticesPalettedByValue)
                                    {
                                        if( rbeof != null )
                                        {
                                            // Dispose the declaration held in rbeof before
                                            // replacing it, so the field owns only one live
                                            // declaration at a time.
                                            rbeof.Dispose();
                                        }
                                        rbeof = new SharpDX.Direct3D9.VertexDeclaration( rbeph,
                                                            new[]
                                                            {
                                                                new SharpDX.Direct3D9.VertexElement(0, 0, SharpDX.Direct3D9.DeclarationType.Float3, SharpDX.Direct3D9.DeclarationMethod.Default, SharpDX.Direct3D9.DeclarationUsage.PositionTransformed, 0),
                                                                new SharpDX.Direct3D9.VertexElement(0, 12, SharpDX.Direct3D9.DeclarationType.Float1, SharpDX.Direct3D9.DeclarationMethod.Default, SharpDX.Direct3D9.DeclarationUsage.Color, 0),
                                                                SharpDX.Direct3D9.VertexElement.VertexDeclarationEnd
                                                            } );
                                        // The temporary layout must be bound before drawing, or
                                        // the Lightweight2 vertices would be read with the
                                        // standard declaration.
                                        rbeph.VertexDeclaration = rbeof;

                                        if(geometryCommand.Indices16 != null)
                                        {
                                            DrawPrimitivesUser<LightweightVertex2, ushort>( PrimitiveType.TriangleList, geometryCommand.Lightweight2Vertices, geometryCommand.Indices16 );
                                        }
                                        else if(geometryCommand.Indices32 != null)
                                        {
                                            DrawPrimitivesUser<LightweightVertex2, uint>( PrimitiveType.TriangleList, geometryCommand.Lightweight2Vertices, geometryCommand.Indices32 );
                                        }
                                        else
                                        {
                                            this.DrawPrimitivesUser<LightweightVertex2>( PrimitiveType.TriangleList, geometryCommand.Lightweight2Vertices, true );
                                        }

                                        // After the draw the temporary declaration is released,
                                        // and rbeof is rebuilt from LightweightVertex2.Declaration
                                        // and bound again. Later commands and the Triangle case,
                                        // which rebinds rbeof, then find the standard layout.
                                        rbeof.Dispose();
                                        rbeof = new SharpDX.Direct3D9.VertexDeclaration(rbeph, LightweightVertex2.Declaration);
                                        rbeph.VertexDeclaration = rbeof;
                                    }
                                    else
                                    {
                                        // When not paletted, whatever declaration is already bound
                                        // on the device is used unchanged.
                                        if(geometryCommand.Indices16 != null)
                                        {
                                            DrawPrimitivesUser<LightweightVertex2, ushort>( PrimitiveType.TriangleList, geometryCommand.Lightweight2Vertices, geometryCommand.Indices16 );
                                        }
                                        else if(geometryCommand.Indices32 != null)
                                        {
                                            DrawPrimitivesUser<LightweightVertex2, uint>( PrimitiveType.TriangleList, geometryCommand.Lightweight2Vertices, geometryCommand.Indices32 );
                                        }
                                        else
                                        {
                                            this.DrawPrimitivesUser<LightweightVertex2>( PrimitiveType.TriangleList, geometryCommand.Lightweight2Vertices, true );
                                        }
                                    }
                                }
                                else if(geometryCommand.CDlightweight2Vertices != null && geometryCommand.CDlightweight2Vertices.Length >= 3)
                                {
                                    // CDlightweight2 vertices are reached only when neither
                                    // lightweight array has three vertices, and they are drawn
                                    // with the currently bound declaration.
                                    if(geometryCommand.Indices16 != null)
                                    {
                                        DrawPrimitivesUser<CDlightweightVertex2, ushort>( PrimitiveType.TriangleList, geometryCommand.CDlightweight2Vertices, geometryCommand.Indices16 );
                                    }
                                    else if(geometryCommand.Indices32 != null)
                                    {
                                        DrawPrimitivesUser<CDlightweightVertex2, uint>( PrimitiveType.TriangleList, geometryCommand.CDlightweight2Vertices, geometryCommand.Indices32 );
                                    }
                                    else
                                    {
                                        this.DrawPrimitivesUser<CDlightweightVertex2>( PrimitiveType.TriangleList, geometryCommand.CDlightweight2Vertices, true );
                                    }
                                }
                                break;

                            // Same selection and paletted-declaration handling as the
                            // triangle-list case, but drawn as a strip, so n vertices give n - 2
                            // triangles (5 vertices give 3).
                            case VertexGeometryRenderingCommand.CommandType.TriangleStripSingleColour:
                                if(geometryCommand.Lightweight1Vertices != null && geometryCommand.Lightweight1Vertices.Length >= 3)
                                {
                                    if(geometryCommand.Indices16 != null)
                                    {
                                        DrawPrimitivesUser<LightweightVertex1, ushort>( PrimitiveType.TriangleStrip, geometryCommand.Lightweight1Vertices, geometryCommand.Indices16 );
                                    }
                                    else if(geometryCommand.Indices32 != null)
                                    {
                                        DrawPrimitivesUser<LightweightVertex1, uint>( PrimitiveType.TriangleStrip, geometryCommand.Lightweight1Vertices, geometryCommand.Indices32 );
                                    }
                                    else
                                    {
                                        this.DrawPrimitivesUser<LightweightVertex1>( PrimitiveType.TriangleStrip, geometryCommand.Lightweight1Vertices, true );
                                    }
                                }
                                else if(geometryCommand.Lightweight2Vertices != null && geometryCommand.Lightweight2Vertices.Length >= 3)
                                {
                                    // Builds the same temporary paletted layout as the
                                    // triangle-list case, and afterwards restores the
                                    // LightweightVertex2 declaration in rbeof.
                                    if(m_IsPrimitiveVerticesPalettedByValue)
                                    {
                                        if( rbeof != null )
                                        {
                                            rbeof.Dispose();
                                        }
                                        rbeof = new SharpDX.Direct3D9.VertexDeclaration( rbeph,
                                                            new[]
                                                            {
                                                                new SharpDX.Direct3D9.VertexElement(0, 0, SharpDX.Direct3D9.DeclarationType.Float3, SharpDX.Direct3D9.DeclarationMethod.Default, SharpDX.Direct3D9.DeclarationUsage.PositionTransformed, 0),
                                                                new SharpDX.Direct3D9.VertexElement(0, 12, SharpDX.Direct3D9.DeclarationType.Float1, SharpDX.Direct3D9.DeclarationMethod.Default, SharpDX.Direct3D9.DeclarationUsage.Color, 0),
                                                                SharpDX.Direct3D9.VertexElement.VertexDeclarationEnd
                                                            } );
                                        rbeph.VertexDeclaration = rbeof;

                                        if(geometryCommand.Indices16 != null)
                                        {
                                            DrawPrimitivesUser<LightweightVertex2, ushort>( PrimitiveType.TriangleStrip, geometryCommand.Lightweight2Vertices, geometryCommand.Indices16 );
                                        }
                                        else if(geometryCommand.Indices32 != null)
                                        {
                                            DrawPrimitivesUser<LightweightVertex2, uint>( PrimitiveType.TriangleStrip, geometryCommand.Lightweight2Vertices, geometryCommand.Indices32 );
                                        }
                                        else
                                        {
                                            this.DrawPrimitivesUser<LightweightVertex2>( PrimitiveType.TriangleStrip, geometryCommand.Lightweight2Vertices, true );
                                        }

                                        // Restore the standard LightweightVertex2 declaration so
                                        // the temporary paletted layout does not affect later
                                        // draws.
                                        rbeof.Dispose();
                                        rbeof = new SharpDX.Direct3D9.VertexDeclaration(rbeph, LightweightVertex2.Declaration);
                                        rbeph.VertexDeclaration = rbeof;
                                    }
                                    else
                                    {
                                        if(geometryCommand.Indices16 != null)
                                        {
                                            DrawPrimitivesUser<LightweightVertex2, ushort>( PrimitiveType.TriangleStrip, geometryCommand.Lightweight2Vertices, geometryCommand.Indices16 );
                                        }
                                        else if(geometryCommand.Indices32 != null)
                                        {
                                            DrawPrimitivesUser<LightweightVertex2, uint>( PrimitiveType.TriangleStrip, geometryCommand.Lightweight2Vertices, geometryCommand.Indices32 );
                                        }
                                        else
                                        {
                                            this.DrawPrimitivesUser<LightweightVertex2>( PrimitiveType.TriangleStrip, geometryCommand.Lightweight2Vertices, true );
                                        }
                                    }
                                }
                                else if(geometryCommand.CDlightweight2Vertices != null && geometryCommand.CDlightweight2Vertices.Length >= 3)
                                {
                                    if(geometryCommand.Indices16 != null)
                                    {
                                        DrawPrimitivesUser<CDlightweightVertex2, ushort>( PrimitiveType.TriangleStrip, geometryCommand.CDlightweight2Vertices, geometryCommand.Indices16 );
                                    }
                                    else if(geometryCommand.Indices32 != null)
                                    {
                                        DrawPrimitivesUser<CDlightweightVertex2, uint>( PrimitiveType.TriangleStrip, geometryCommand.CDlightweight2Vertices, geometryCommand.Indices32 );
                                    }
                                    else
                                    {
                                        this.DrawPrimitivesUser<CDlightweightVertex2>( PrimitiveType.TriangleStrip, geometryCommand.CDlightweight2Vertices, true );
                                    }
                                }
                                break;

                            // Textured triangles are drawn as a list. The first branch needs a
                            // texture that exists and is not disposed, and the second draws the
                            // same vertices with no texture bound here.
                            case VertexGeometryRenderingCommand.CommandType.Triangle:
                                if(geometryCommand.TexturedVertices != null && geometryCommand.TexturedVertices.Length >= 3 && (geometryCommand.Texture != null) && !geometryCommand.Texture.IsDisposed)
                                {
                                    // The texture is cast to Texture2DDX9 so its DeviceTexture can
                                    // be bound to stage 0.
                                    var imageTexture = geometryCommand.Texture as Texture2DDX9;

                                    rbeph.SetTexture( 0, imageTexture.DeviceTexture );

                                    // Set a fixed-function format of pre-transformed position,
                                    // diffuse colour and one texture-coordinate set. In Direct3D 9
                                    // this replaces the bound vertex declaration.
                                    rbeph.VertexFormat = VertexFormat.PositionRhw | VertexFormat.Diffuse | VertexFormat.Texture1;

                                    if(geometryCommand.Indices16 != null)
                                    {
                                        DrawPrimitivesUser<LightweightVertex2Texture7, ushort>( PrimitiveType.TriangleList, geometryCommand.TexturedVertices, geometryCommand.Indices16 );
                                    }
                                    else if(geometryCommand.Indices32 != null)
                                    {
                                        DrawPrimitivesUser<LightweightVertex2Texture7, uint>( PrimitiveType.TriangleList, geometryCommand.TexturedVertices, geometryCommand.Indices32 );
                                    }
                                    else
                                    {
                                        this.DrawPrimitivesUser<LightweightVertex2Texture7>( PrimitiveType.TriangleList, geometryCommand.TexturedVertices, true );
                                    }

                                    // Rebind the declaration held in rbeof, because setting
                                    // VertexFormat above replaced it. Without this, later draws
                                    // would use the textured format.
                                    rbeph.VertexDeclaration = rbeof;
                                    // Be sure to remove the texture, so it does not clash with other render states
                                    rbeph.SetTexture( 0, null );
                                }
                                else if(geometryCommand.TexturedVertices != null && geometryCommand.TexturedVertices.Length >= 3)
                                {
                                    // Without a usable texture, the same format change and
                                    // declaration restore are done around a draw with the same
                                    // vertices.
                                    rbeph.VertexFormat = VertexFormat.PositionRhw | VertexFormat.Diffuse | VertexFormat.Texture1;

                                    if(geometryCommand.Indices16 != null)
                                    {
                                        DrawPrimitivesUser<LightweightVertex2Texture7, ushort>( PrimitiveType.TriangleList, geometryCommand.TexturedVertices, geometryCommand.Indices16 );
                                    }
                                    else if(geometryCommand.Indices32 != null)
                                    {
                                        DrawPrimitivesUser<LightweightVertex2Texture7, uint>( PrimitiveType.TriangleList, geometryCommand.TexturedVertices, geometryCommand.Indices32 );
                                    }
                                    else
                                    {
                                        this.DrawPrimitivesUser<LightweightVertex2Texture7>( PrimitiveType.TriangleList, geometryCommand.TexturedVertices, true );
                                    }

                                    rbeph.VertexDeclaration = rbeof;
                                }
                                break;

                            case VertexGeometryRenderingCommand.CommandType.Quad:
                                // quad handled as two triangles (not as two triangle strips)
                                if(geometryCommand.CDlightweight2Vertices != null && geometryCommand.CDlightweight2Vertices.Length >= 3)
                                {
                                    // In paletted mode rbeoh is rebuilt on every quad. The layout
                                    // is a Float2 position at offset 0 and a Float1 PointSize
                                    // element at offset 8.
                                    if(m_IsPrimitiveVerticesPalettedByValue)
                                    {
                                        if(rbeoh != null)
                                        {
                                            rbeoh.Dispose();
                                        }
                                        rbeoh = new SharpDX.Direct3D9.VertexDeclaration(rbeph,
                                                            new[]
                                                            {
                                                                new SharpDX.Direct3D9.VertexElement(0, 0, SharpDX.Direct3D9.DeclarationType.Float2, SharpDX.Direct3D9.DeclarationMethod.Default, SharpDX.Direct3D9.DeclarationUsage.Position, 0),
                                                                new SharpDX.Direct3D9.VertexElement(0, 8, SharpDX.Direct3D9.DeclarationType.Float1, SharpDX.Direct3D9.DeclarationMethod.Default, SharpDX.Direct3D9.DeclarationUsage.PointSize, 0),
                                                                SharpDX.Direct3D9.VertexElement.VertexDeclarationEnd
                                                            } );
                                        // The format is set before the declaration so that the
                                        // declaration, bound last, is the one the device uses for
                                        // this draw.
                                        this.rbeph.VertexFormat = CD_LightweightVertex1.Format;
                                        rbeph.VertexDeclaration = rbeoh;
                                    }

                                    // If CDlightweight1Vertices is present, it is drawn in place
                                    // of the CDlightweight2 array, and only with Indices32. The
                                    // Indices16 and non-indexed options below are then not used.
                                    if(geometryCommand.CDlightweight1Vertices != null)
                                    {
                                        DrawPrimitivesUser<CD_LightweightVertex1, uint>( PrimitiveType.TriangleList, geometryCommand.CDlightweight1Vertices, geometryCommand.Indices32 );
                                    }
                                    else if(geometryCommand.Indices16 != null)
                                    {
                                        DrawPrimitivesUser<CDlightweightVertex2, ushort>( PrimitiveType.TriangleList, geometryCommand.CDlightweight2Vertices, geometryCommand.Indices16 );
                                    }
                                    else if(geometryCommand.Indices32 != null)
                                    {
                                        DrawPrimitivesUser<CDlightweightVertex2, uint>( PrimitiveType.TriangleList, geometryCommand.CDlightweight2Vertices, geometryCommand.Indices32 );
                                    }
                                    else
                                    {
                                        this.DrawPrimitivesUser<CDlightweightVertex2>( PrimitiveType.TriangleList, geometryCommand.CDlightweight2Vertices, true );
                                    }

                                    // The paletted cleanup replaces rbeoh with a declaration from
                                    // CDlightweightVertex2.Declaration and binds the declaration
                                    // held in rbeof on the device.
                                    if(m_IsPrimitiveVerticesPalettedByValue)
                                    {
                                        rbeoh.Dispose();
                                        rbeoh = new SharpDX.Direct3D9.VertexDeclaration(rbeph, CDlightweightVertex2.Declaration);
                                        rbeph.VertexDeclaration = rbeof;
                                    }
                                }
                                else if(geometryCommand.CDlightweight1Vertices != null && geometryCommand.CDlightweight1Vertices.Length >= 3)
                                {
                                    // This branch runs only when CDlightweight2Vertices has fewer
                                    // than three entries and CDlightweight1Vertices has at least
                                    // three.
                                    if(m_IsPrimitiveVerticesPalettedByValue)
                                    {
                                        // Unlike the other temporary declarations, rbeoj is
                                        // created once and then reused, and it is not disposed or
                                        // replaced here.
                                        if(rbeoj == null)
                                        {
                                            // The rbeoj layout holds a single Float3 position at
                                            // offset 0.
                                            rbeoj = new SharpDX.Direct3D9.VertexDeclaration(rbeph,
                                                            new[]
                                                            {
                                                                new SharpDX.Direct3D9.VertexElement(0, 0, SharpDX.Direct3D9.DeclarationType.Float3, SharpDX.Direct3D9.DeclarationMethod.Default, SharpDX.Direct3D9.DeclarationUsage.Position, 0),
                                                                SharpDX.Direct3D9.VertexElement.VertexDeclarationEnd
                                                            } );

                                        }

                                        // Once bound, rbeoj stays on the device after this draw,
                                        // because this branch does not restore another
                                        // declaration.
                                        rbeph.VertexDeclaration = rbeoj;
                                    }

                                    // The index choice follows the other triangle cases:
                                    // Indices16, then Indices32, then every three vertices as one
                                    // triangle.
                                    if(geometryCommand.Indices16 != null)
                                    {
                                        DrawPrimitivesUser<CD_LightweightVertex1, ushort>( PrimitiveType.TriangleList, geometryCommand.CDlightweight1Vertices, geometryCommand.Indices16 );
                                    }
                                    else if(geometryCommand.Indices32 != null)
                                    {
                                        DrawPrimitivesUser<CD_LightweightVertex1, uint>( PrimitiveType.TriangleList, geometryCommand.CDlightweight1Vertices, geometryCommand.Indices32 );
                                    }
                                    else
                                    {
                                        this.DrawPrimitivesUser<CD_LightweightVertex1>( PrimitiveType.TriangleList, geometryCommand.CDlightweight1Vertices, true );
                                    }


                                }
                                // A command type with no matching case, or one whose arrays fail
                                // every length check, falls through here and draws nothing.
                                break;
                        }

                    }
                    catch(Exception)
                    {
                    }

                }
                else if(graphicsCommandToRender is ImageRenderingCommand)
                {
                    // The 'is' test has already confirmed the type, so the cast succeeds, and the
                    // work is handed to DrawImage.
                    ImageRenderingCommand imageRenderingCommand = graphicsCommandToRender as ImageRenderingCommand;

                    // DrawImage checks rbeph and the command type again, so it can also be called
                    // directly with any IRenderingCommand.
                    this.DrawImage(imageRenderingCommand);
                }
            }

        }

        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        /// <param name="graphicsCommandToRender"></param>
        public override void DrawImage( IRenderingCommand graphicsCommandToRender )
        {
            // Without rbeph there is nothing to generate vertices for, so the call returns at
            // once.
            if( rbeph == null )
                return;

            // A command that is not an ImageRenderingCommand becomes null here and is ignored
            // below.
            ImageRenderingCommand imageRenderingCommand = graphicsCommandToRender as ImageRenderingCommand;

            if( imageRenderingCommand == null )
                return;

            // The flag passed to GenerateWholeViewportVertices is true exactly when the command
            // carries no Vertices, and false otherwise.
            if( imageRenderingCommand.Vertices == null )
            {
                // Return straight after the call so GenerateWholeViewportVertices runs only once,
                // with the flag set to true.
                GenerateWholeViewportVertices( imageRenderingCommand, true );
                return;
            }

            // Reached only when Vertices is set, so the flag passed is false.
            GenerateWholeViewportVertices( imageRenderingCommand, false );
        }

        #endregion
    }
}
