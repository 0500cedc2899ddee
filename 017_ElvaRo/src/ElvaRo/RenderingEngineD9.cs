/*
 * Builds vertex and index data for simple 3D shapes in a DirectX 9 rendering engine: triangle
 * lists read from OBJ text, a box, a sphere, a cylinder or cone, a torus, and a built-in pattern
 * with separate edge lines. Each maker fills an array of RenderingEngineType_D9 vertices
 * (position, normal, ARGB color) and a uint index array. Depending on the mParent creation mode of
 * the engine instance, the indices go into a device index buffer through CreateIndexBuffer or stay
 * as a plain array in mVertexIndices. TransformModel later moves the vertices of an existing
 * object and rebuilds its normals from whichever index source it holds. Translate rewrites only
 * the normals stored inside a Direct3D 9 mesh vertex buffer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SharpDX;
using SharpDX.Direct3D9;
using System.Windows.Forms;

using System.Resources;
using System.Drawing;
using ElvaRo.RenderingEngine;

namespace ElvaRo
{
    /// <summary>
    /// DirectX9 Rendering engine for LightningChart.
    /// </summary>
    partial class RenderingEngineD9 : ElvaRo.RenderingEngine.RenderingEngineBase
    {
        /// <summary>
        /// Create Vertex and name array from OBJ-file string.
        /// </summary>
        /// <param name="xData"></param>
        /// <returns></returns>
        private RenderingEngineType_D9[] Read_OBJ(string xData)
        {
            // Every face corner becomes its own output vertex, so the result is an unindexed
            // triangle list with three vertices per face and no vertex sharing between faces.
            List<RenderingEngineType_D9> _vertices = new List<RenderingEngineType_D9>(); // Used for creating Mesh (triangle pattern)
            // Positions and normals are collected in file order. OBJ face indices are 1-based into
            // these lists, so every 'v' and 'vn' line must come before any face that refers to it;
            // otherwise the list lookup throws ArgumentOutOfRangeException.
            List<Vector3> _vertexPos = new List<Vector3>(); // Vertex positions.
            List<Vector3> _vertexNormal = new List<Vector3>(); // Vertex normals.
            char[] _splitLine = { '\n' };
            char[] _splitSpace = { ' ' };
            char[] _splitSlash = { '/' };
            // Splitting on '\n' alone leaves a trailing '\r' on Windows-style lines. float.Parse
            // and Convert.ToInt32 both accept trailing white space, so the last token of such a
            // row still parses.
            String[] _row_lines = xData.Split(_splitLine);


            foreach (string _single_row in _row_lines)
            {
                // Tokens are split on single spaces and read by position, so fields 1 to 3 assume
                // exactly one space between them. A blank row yields one empty token that matches
                // no branch and is skipped.
                String[] _row_data = _single_row.Replace("\n", "").Split(_splitSpace);
                // The "vn" test runs first so normal rows are never taken by a later branch. The
                // 'v' test uses exact equality, so rows such as "vt" fall through and, holding no
                // 'f', are ignored.
                if (_row_data[0].Contains("vn"))
                {
                    // Parsing uses the invariant culture, so '.' is the decimal separator whatever
                    // the machine locale.
                    _vertexNormal.Add(new Vector3(float.Parse(_row_data[1], System.Globalization.CultureInfo.InvariantCulture), float.Parse(_row_data[2], System.Globalization.CultureInfo.InvariantCulture), float.Parse(_row_data[3], System.Globalization.CultureInfo.InvariantCulture)));
                }
                else if (_row_data[0].Contains("#"))
                {
                }
                else if (_row_data[0] == "v")
                {
                    // Positions are stored as read, with no scaling or centring.
                    _vertexPos.Add(new Vector3(float.Parse(_row_data[1], System.Globalization.CultureInfo.InvariantCulture), float.Parse(_row_data[2], System.Globalization.CultureInfo.InvariantCulture), float.Parse(_row_data[3], System.Globalization.CultureInfo.InvariantCulture)));
                }
                else if (_row_data[0].Contains("f"))
                {
                    // Only the first three corners of a face are read, so a polygon with more
                    // corners contributes just its first triangle.
                    for (int _line_i = 1; _line_i <= 3; _line_i++)
                    {
                        // Each corner has the form position/texcoord/normal. Field 0 and field 2
                        // are used, and the texture index in field 1 is ignored. For example,
                        // "3/7/2" takes _vertexPos[2] and _vertexNormal[1]. A corner without a
                        // normal field, such as "3" or "3/7", leaves field 2 missing and throws
                        // IndexOutOfRangeException.
                        String[] _face_values = _row_data[_line_i].Split(_splitSlash);
                        RenderingEngineType_D9 _v = new RenderingEngineType_D9();
                        _v.pos = _vertexPos[Convert.ToInt32(_face_values[0]) - 1];
                        _v.normals = _vertexNormal[Convert.ToInt32(_face_values[2]) - 1];
                        // All parsed vertices get the same opaque gray, because the text supplies
                        // no color.
                        _v.color = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(135, 135, 135).ToArgb();
                        _vertices.Add(_v);
                    }

                }
            }
            return _vertices.ToArray();
        }


        /// <summary>
        /// Make box mesh.
        /// </summary>
        /// <param name="xWidth"></param>
        /// <param name="xHeight"></param>
        /// <param name="xDepth"></param>
        /// <returns></returns>
        public override RenderingGraphicsObject MakeBox(float xWidth, float xHeight, float xDepth)
        {
            // The box is centred on the origin. Each input size is halved to get the extent on
            // either side of zero; for example, xWidth 2 gives X from -1 to 1.
            RenderingGraphicsObject_D9 _newRenderingObject = new RenderingGraphicsObject_D9(this);
            _newRenderingObject.mObjectType = RenderingObjectType_D9.TriangleList;

            float _length = 0;
            float _width = 0;
            float _height = 0;

            // _length is the half size along X, _width along Y and _height along Z.
            _length = xWidth / 2.0f;
            _width = xHeight / 2.0f;
            _height = xDepth / 2.0f;

            //Simplify box to one mesh with 24 vertices and 36 indices

            RenderingEngineType_D9[] _vertices = new RenderingEngineType_D9[24];
            // No corner is shared between faces. Each of the six faces gets its own four vertices
            // carrying that face's normal, which keeps lighting flat per face. Faces are written
            // in the order -Z, +X, +Z, -X, +Y, -Y, and _vc ends at 24.
            int _vc = 0;
            _vertices[_vc].pos = new Vector3(-_length, -_width, -_height);
            _vertices[_vc++].normals = new Vector3(0.0f, 0.0f, -1.0f);
            _vertices[_vc].pos = new Vector3(-_length, _width, -_height);
            _vertices[_vc++].normals = new Vector3(0.0f, 0.0f, -1.0f);
            _vertices[_vc].pos = new Vector3(_length, -_width, -_height);
            _vertices[_vc++].normals = new Vector3(0.0f, 0.0f, -1.0f);
            _vertices[_vc].pos = new Vector3(_length, _width, -_height);
            _vertices[_vc++].normals = new Vector3(0.0f, 0.0f, -1.0f);
            _vertices[_vc].pos = new Vector3(_length, -_width, -_height);
            _vertices[_vc++].normals = new Vector3(1.0f, 0.0f, 0.0f);
            _vertices[_vc].pos = new Vector3(_length, _width, -_height);
            _vertices[_vc++].normals = new Vector3(1.0f, 0.0f, 0.0f);
            _vertices[_vc].pos = new Vector3(_length, -_width, _height);
            _vertices[_vc++].normals =new Vector3(1.0f, 0.0f, 0.0f);
            _vertices[_vc].pos = new Vector3(_length, _width, _height);
            _vertices[_vc++].normals = new Vector3(1.0f, 0.0f, 0.0f);
            _vertices[_vc].pos = new Vector3(_length, -_width, _height);
            _vertices[_vc++].normals = new Vector3(0.0f, 0.0f, 1.0f);
            _vertices[_vc].pos = new Vector3(_length, _width, _height);
            _vertices[_vc++].normals = new Vector3(0.0f, 0.0f, 1.0f);
            _vertices[_vc].pos = new Vector3(-_length, -_width, _height);
            _vertices[_vc++].normals = new Vector3(0.0f, 0.0f, 1.0f);
            _vertices[_vc].pos = new Vector3(-_length, _width, _height);
            _vertices[_vc++].normals = new Vector3(0.0f, 0.0f, 1.0f);
            _vertices[_vc].pos = new Vector3(-_length, -_width, _height);
            _vertices[_vc++].normals = new Vector3(-1.0f, 0.0f, 0.0f);
            _vertices[_vc].pos = new Vector3(-_length, _width, _height);
            _vertices[_vc++].normals = new Vector3(-1.0f, 0.0f, 0.0f);
            _vertices[_vc].pos = new Vector3(-_length, -_width, -_height);
            _vertices[_vc++].normals = new Vector3(-1.0f, 0.0f, 0.0f);
            _vertices[_vc].pos = new Vector3(-_length, _width, -_height);
            _vertices[_vc++].normals = new Vector3(-1.0f, 0.0f, 0.0f);
            _vertices[_vc].pos = new Vector3(-_length, _width, -_height);
            _vertices[_vc++].normals = new Vector3(0.0f, 1.0f, 0.0f);
            _vertices[_vc].pos = new Vector3(-_length, _width, _height);
            _vertices[_vc++].normals = new Vector3(0.0f, 1.0f, 0.0f);
            _vertices[_vc].pos = new Vector3(_length, _width, -_height);
            _vertices[_vc++].normals = new Vector3(0.0f, 1.0f, 0.0f);
            _vertices[_vc].pos = new Vector3(_length, _width, _height);
            _vertices[_vc++].normals = new Vector3(0.0f, 1.0f, 0.0f);
            _vertices[_vc].pos = new Vector3(_length, -_width, -_height);
            _vertices[_vc++].normals = new Vector3(0.0f, -1.0f, 0.0f);
            _vertices[_vc].pos = new Vector3(_length, -_width, _height);
            _vertices[_vc++].normals = new Vector3(0.0f, -1.0f, 0.0f);
            _vertices[_vc].pos = new Vector3(-_length, -_width, -_height);
            _vertices[_vc++].normals = new Vector3(0.0f, -1.0f, 0.0f);
            _vertices[_vc].pos = new Vector3(-_length, -_width, _height);
            _vertices[_vc++].normals = new Vector3(0.0f, -1.0f, 0.0f);
            // Color is applied in a second pass over every vertex written above. Here _vc equals
            // the array length, 24.
            int _color = ElvaRo.RenderingDefinitions.ColorRD.White.ToArgb();
            int _loop_count;
            for(_loop_count = 0; _loop_count < _vc; _loop_count++)
            {
                _vertices[_loop_count].color = _color;
            }

            // Face k uses vertices 4k to 4k+3, split into triangles (4k, 4k+1, 4k+2) and (4k+2,
            // 4k+1, 4k+3), which share the edge from 4k+1 to 4k+2. For the -Z face that gives
            // (0,1,2) and (2,1,3), 36 indices in total.
            uint[] _indices = new uint[] { 0, 1, 2 , 2, 1, 3,
                                       4, 5, 6, 6, 5, 7,
                                       8, 9, 10, 10, 9, 11,
                                       12, 13, 14, 14, 13, 15,
                                       16, 17, 18, 18, 17, 19,
                                       20, 21, 22, 22, 21, 23};
            // mParent decides where the indices live. In CreateMesh mode they go into a device
            // index buffer in mIndices; otherwise the raw array is kept in mVertexIndices. This
            // method sets only one of the two.
            if (mParent == RenderingObjectCreationType_D9.CreateMesh)
            {
                _newRenderingObject.mIndices=CreateIndexBuffer(_indices);               
            } else _newRenderingObject.mVertexIndices = _indices;

            _newRenderingObject.mVertices = _vertices;
            return _newRenderingObject;
        }

        /// <summary>
        /// Make triangle mesh and edge lines of a shape pattern.
        /// </summary>
        /// <param name="xTriangleList">Triangle list object. Created if not given.</param>
        /// <param name="xLineList">Line list object of the edges.</param>
        /// <param name="xShapePattern">Shape pattern data.</param>
        /// <param name="xScaleByMirrorPlane"></param>
        /// <param name="xTransform"></param>
        /// <param name="xMirrorScale"></param>
        /// <param name="xFaceColor">Color of the faces.</param>
        /// <param name="xTextureRequest"></param>
        /// <param name="xEdgeColorEnabled"></param>
        /// <param name="xEdgeLineRequest"></param>
        /// <param name="xEdgeColor">Color of the edge lines.</param>
        /// <param name="xPatternType">Selects how the shape pattern is read.</param>
        public override void MakeBox(ref RenderingGraphicsObject xTriangleList,
                                     ref RenderingGraphicsObject xLineList, 
                                     ShapePattern_D9 xShapePattern, 
                                     bool xScaleByMirrorPlane, 
                                     Vector3 xTransform, 
                                     Vector3 xMirrorScale, 
                                     int xFaceColor, 
                                     TextureOrColorRequestType_D9 xTextureRequest, 
                                     int xEdgeColorEnabled, 
                                     EdgeColorRequestTypeD9 xEdgeLineRequest, 
                                     int xEdgeColor, 
                                     ObjPattern_D9 xPatternType)
        {
            // A D9 object passed in is refilled in place. Anything else, including null, is
            // replaced by a fresh object of the right list type, which is written back through the
            // ref parameter.
            RenderingGraphicsObject_D9 _triangleListObject = null;
            RenderingGraphicsObject_D9 _lineListObject = null;

            if (xTriangleList is RenderingGraphicsObject_D9)
            {
                _triangleListObject = xTriangleList as RenderingGraphicsObject_D9;
            }
            else
            {
                _triangleListObject = new RenderingGraphicsObject_D9(this);
                _triangleListObject.mObjectType = RenderingObjectType_D9.TriangleList;
                xTriangleList = _triangleListObject;
            }

            if (xLineList is RenderingGraphicsObject_D9)
            {
                _lineListObject = xLineList as RenderingGraphicsObject_D9;
            }
            else
            {
                _lineListObject = new RenderingGraphicsObject_D9(this);
                _lineListObject.mObjectType = RenderingObjectType_D9.LineList;
                xLineList = _lineListObject;
            }

            // The read_*FromBuildIn helpers return the solid geometry (positions, normals,
            // triangle indices) and also a separate set of outline points with their own line
            // indices.
            Vector3[] _sourceVertex = null;
            Vector3[] _sourceNormal = null;
            uint[] _indices = null;
            Vector3[] _sourceBoxLinePoints = null;
            uint[] _sourceBoxIndicesLine = null;

            // Only eCube, eSphere and eArrow are handled. Any other value leaves the source arrays
            // null, and the Length access after the switch throws NullReferenceException.
            switch (xPatternType)
            {
                case ObjPattern_D9.eCube:
                    read_boxFromBuildIn(xShapePattern, xScaleByMirrorPlane, xTransform, xMirrorScale, out _sourceVertex, out _sourceNormal, out _indices, out _sourceBoxLinePoints, out _sourceBoxIndicesLine);
                    break;

                case ObjPattern_D9.eSphere:
                    read_sphereFromBuildIn(xShapePattern, xScaleByMirrorPlane, xTransform, xMirrorScale, out _sourceVertex, out _sourceNormal, out _indices, out _sourceBoxLinePoints, out _sourceBoxIndicesLine);
                    break;

                case ObjPattern_D9.eArrow:
                    read_arrowFromBuildIn(xShapePattern, xScaleByMirrorPlane, xTransform, xMirrorScale, out _sourceVertex, out _sourceNormal, out _indices, out _sourceBoxLinePoints, out _sourceBoxIndicesLine);
                    break;
            }

            // Positions and normals are copied one to one, so the helper must return arrays of
            // equal length. Every vertex gets xFaceColor.
            int _nVertices = _sourceVertex.Length;
            _triangleListObject.mVertices = new RenderingEngineType_D9[_nVertices];

            for (int i = 0; i < _nVertices; i++)
            {
                _triangleListObject.mVertices[i].pos = _sourceVertex[i];
                _triangleListObject.mVertices[i].normals = _sourceNormal[i];
                _triangleListObject.mVertices[i].color = xFaceColor;                
            }

            // Triangle indices are stored as a plain array here, whatever mParent is.
            _triangleListObject.mVertexIndices = _indices;

            // The line vertex array is kept when it already has the outline point count, and
            // reallocated otherwise.
            _nVertices = _sourceBoxLinePoints.Length;
            if (_lineListObject.mLineVertices == null || (_lineListObject.mLineVertices.Length != _nVertices))
            {
                _lineListObject.mLineVertices = new LineVertexType_D9[_nVertices];
            }

            // magic number for scale
            _sourceBoxLinePoints = ScaleVertices(mLineScaling, _sourceBoxLinePoints, 0.5f);
            // Outline points are expanded through the line index array into a flat list with one
            // entry per index, in index order. For example, indices {0,1,1,2} give P0, P1, P1, P2.
            _nVertices = _sourceBoxIndicesLine.Length;
            Vector3[]  _sourceBoxLine = new Vector3[_nVertices];


            for (int i = 0; i < _nVertices; i++)
            {
                _sourceBoxLine[i] = _sourceBoxLinePoints[_sourceBoxIndicesLine[i]];
            }
            // xLineList is replaced by the object MakeLineList returns, using width 1 and a solid
            // style. The int edge color is converted to ColorRD for that call.
            xLineList = (RenderingGraphicsObject_D9)MakeLineList(_sourceBoxLine, true, 1f,
                                DashStyleD9.Solid, xTextureRequest, xEdgeColorEnabled, xEdgeLineRequest, (ElvaRo.RenderingDefinitions.ColorRD)xEdgeColor, LineJoinD9.Default);
        }

        /// <summary>
        /// Make sphere mesh.
        /// </summary>
        /// <param name="xRadius"></param>
        /// <param name="xSlices"></param>
        /// <param name="xStacks"></param>
        /// <returns></returns>
        public override RenderingGraphicsObject MakeSphere(float xRadius, int xSlices, int xStacks)
        {
            // The sphere is centred on the origin with its poles on the Y axis. Index 0 is the top
            // pole, followed by xStacks - 1 rings of xSlices vertices each, and the bottom pole is
            // the last index.
            RenderingGraphicsObject_D9 _newShape = new RenderingGraphicsObject_D9(this);
            _newShape.mObjectType = RenderingObjectType_D9.TriangleList;

            float _x, _y, _z, _ringRadius, _theta, _phi;
            uint _v_count = 0;

            // Set white color.
            int _vertexColor = ElvaRo.RenderingDefinitions.ColorRD.White.ToArgb();

            // The vertex array is sized larger than needed and trimmed after filling. The index
            // count is exact: 3 per slice for each cap plus 6 per slice for each of the xStacks -
            // 2 bands between rings. For xSlices 4 and xStacks 3, 18 slots are trimmed to 10
            // vertices, and 12 + 24 + 12 = 48 indices. With xStacks below 2 the index size is zero
            // or negative, so at least 2 stacks are needed.
            RenderingEngineType_D9[] _resultVertices = new RenderingEngineType_D9[2 + (xStacks + 1) * xSlices];
            uint[] _resultIndices = new uint[xSlices * 3 * 2 + (xStacks - 2) * 6 * xSlices];

            // Top pole.
            _resultVertices[_v_count].pos = new Vector3(0.0f, xRadius, 0.0f);
            _resultVertices[_v_count].color = _vertexColor;
            _resultVertices[_v_count++].normals = new Vector3(0.0f, 1.0f, 0.0f);

            // Phi runs down from the top pole to the bottom pole in xStacks steps, and theta runs
            // once around the Y axis in xSlices steps.
            double _phiStep = Math.PI / xStacks;
            double _thetaStep = 2.0 * Math.PI / xSlices;

            // Stacks 1 to xStacks - 1 produce the rings, because stack 0 and stack xStacks are the
            // poles, which are written separately. For radius 1 and xStacks 3, phi 60 degrees
            // gives y 0.5 and ring radius about 0.866, and phi 120 degrees gives y -0.5 with the
            // same ring radius.
            for (int _stack = 1; _stack < xStacks; _stack++)
            {
                _phi = (float)(_stack * _phiStep);
                _y = (float)(xRadius * Math.Cos(_phi));
                _ringRadius = (float)(Math.Sin(_phi) * xRadius);

                for (int _slice = 0; _slice < xSlices; _slice++)
                {
                    _theta = (float)(_slice * _thetaStep);
                    _x = (float)(_ringRadius * Math.Cos(_theta));
                    _z = (float)(_ringRadius * Math.Sin(_theta));

                    _resultVertices[_v_count].pos = new Vector3(_x, _y, _z);
                    _resultVertices[_v_count].color = _vertexColor;
                    // For a sphere centred at the origin, the normalised position is the outward
                    // normal.
                    _resultVertices[_v_count++].normals = Vector3.Normalize(new Vector3(_x, _y, _z));
                }
            }

            // Bottom pole.
            _resultVertices[_v_count].pos = new Vector3(0.0f, -xRadius, 0.0f);
            _resultVertices[_v_count].color = _vertexColor;
            _resultVertices[_v_count++].normals = new Vector3(0.0f, -1.0f, 0.0f);

            // Trims the unused slots so the vertex array holds exactly the vertices the index
            // array refers to.
            if (_resultVertices.Length != (int)_v_count)
            {
                Array.Resize(ref _resultVertices, (int)_v_count);
            }

            int _iCount = 0;

            // Top cap.
            for (uint _slice = 1; _slice <= xSlices; _slice++)
            {
                // Each top-cap triangle is (pole, next ring vertex, current ring vertex) over ring
                // vertices 1 to xSlices, and the last slice wraps its neighbour back to 1. For
                // xSlices 4 the triangles are (0,2,1), (0,3,2), (0,4,3) and (0,1,4).
                _resultIndices[_iCount++] = 0;
                if (_slice == xSlices)
                {
                    _resultIndices[_iCount++] = 1;
                }
                else _resultIndices[_iCount++] = _slice + 1;
                _resultIndices[_iCount++] = _slice;
            }

            // Rings between the caps.
            uint _baseIndex = 1;
            // Ring s starts at index 1 + s * xSlices, so each band joins ring _stack to ring
            // _stack + 1.
            uint _ringVertexCount = (uint)xSlices;
            // The xStacks - 1 rings bound xStacks - 2 bands. The uint and int comparison is done
            // in long, so xStacks below 2 runs no band.
            for (uint _stack = 0; _stack < xStacks - 2; _stack++)
            {
                for (uint _slice = 0; _slice < xSlices; _slice++)
                {
                    uint _upperRight = 0;
                    uint _lowerLeft = _baseIndex + (_stack + 1) * _ringVertexCount + _slice;
                    uint _lowerRight = 0;

                    // On the last slice, both right-hand corners wrap back to the first vertex of
                    // their ring.
                    if (_slice == xSlices - 1)
                    {
                        _upperRight = _baseIndex + _stack * _ringVertexCount;
                        _lowerRight = _baseIndex + (_stack + 1) * _ringVertexCount;
                    }
                    else
                    {
                        _upperRight = _baseIndex + _stack * _ringVertexCount + _slice + 1;
                        _lowerRight = _baseIndex + (_stack + 1) * _ringVertexCount + _slice + 1;
                    }

                    // Each band quad is split into (upper left, upper right, lower left) and
                    // (lower left, upper right, lower right).
                    _resultIndices[_iCount++] = _baseIndex + _stack * _ringVertexCount + _slice;
                    _resultIndices[_iCount++] = _upperRight;
                    _resultIndices[_iCount++] = _lowerLeft;
                    _resultIndices[_iCount++] = _lowerLeft;
                    _resultIndices[_iCount++] = _upperRight;
                    _resultIndices[_iCount++] = _lowerRight;
                }
            }

            // Bottom cap.
            uint _lastIndex = _v_count - 1;
            // _baseIndex now points at the first vertex of the last ring, which sits just before
            // the bottom pole.
            _baseIndex = _lastIndex - _ringVertexCount;
            for (uint _slice = 0; _slice < xSlices; _slice++)
            {
                // Bottom-cap triangles are (pole, current, next), the reverse of the top cap's
                // order. For the last slice, _lastIndex - 1 equals _baseIndex + _slice, and the
                // neighbour wraps to _baseIndex.
                _resultIndices[_iCount++] = _lastIndex;
                if (_slice == xSlices - 1)
                {
                    _resultIndices[_iCount++] = _lastIndex - 1;
                    _resultIndices[_iCount++] = _baseIndex;
                }
                else
                {
                    _resultIndices[_iCount++] = _baseIndex + _slice;
                    _resultIndices[_iCount++] = _baseIndex + _slice + 1;
                }
            }

            // The index storage follows the same mParent rule as MakeBox.
            if (mParent == RenderingObjectCreationType_D9.CreateMesh)
            {
                _newShape.mIndices = CreateIndexBuffer(_resultIndices); // Create Mesh
            }
            else _newShape.mVertexIndices = _resultIndices;

            _newShape.mVertices = _resultVertices;
            // Bounds are refreshed only once the vertex array is in place on the object.
            _newShape.UpdateBounds();

            return _newShape;
        }

        /// <summary>
        /// Make cylinder or cone mesh.
        /// </summary>
        /// <param name="xBottomRadius"></param>
        /// <param name="xTopRadius"></param>
        /// <param name="xHeight"></param>
        /// <param name="xSides"></param>
        /// <param name="xStacks"></param>
        /// <returns></returns>
        public override RenderingGraphicsObject MakeCylinder(float xBottomRadius, float xTopRadius, float xHeight, int xSides, int xStacks)
        {
            // As ARGB ints, the -1 values are 0xFFFFFFFF. This overload takes the top color before
            // the bottom color.
            return MakeCylinder(xBottomRadius, xTopRadius, xHeight, xSides, xStacks, -1, -1);  // White at both ends
        }

        /// <summary>
        /// Make cylinder or cone mesh with color interpolated from bottom to top.
        /// </summary>
        internal RenderingGraphicsObject MakeCylinder(float xBottomRadius, float xTopRadius, float xHeight, int xSides, int xStacks, int xTopColor, int xBottomColor)
        {                           
            // The axis is Z, with the bottom cap at -xHeight/2 and the top cap at +xHeight/2. Each
            // side wedge is built completely before the angle advances: the bottom cap triangle,
            // then one quad per stack, then the top cap triangle. As a result, no vertex is shared
            // between wedges or between a cap and the wall.
            RenderingGraphicsObject_D9 _newRenderingObject = new RenderingGraphicsObject_D9(this);
            _newRenderingObject.mObjectType = RenderingObjectType_D9.TriangleList;

            uint _v_count = 0;
            int _iCount = 0;
            float _halfHeight = xHeight / 2.0f;

            // The sizes are exact. Each side uses 3 cap vertices at each end plus 4 per stack, and
            // 3 cap indices at each end plus 6 per stack. For xSides 8 and xStacks 2 that gives
            // 8*6 + 8*2*4 = 112 vertices and 8*6 + 8*2*6 = 144 indices.
            RenderingEngineType_D9[] _resultVertices = new RenderingEngineType_D9[6 * xSides + xSides * xStacks * 4];
            uint[] _resultIndices = new uint[6 * xSides + xSides * xStacks * 6];

            double _angle_1 = 0.0;
            double _angle_2 = (2.0 * System.Math.PI) / xSides;
            float _colorScale = 0;       // Used for color interpolation in stack direction


            for (int i = 0; i < xSides; i++)
            {
                // The last side starts at -_angle_2 instead of the accumulated angle. It therefore
                // ends exactly at angle 0, where the first side began, and the seam closes without
                // summed rounding error. For xSides 4 the sides span 0 to 90, 90 to 180, 180 to
                // 270 and then -90 to 0 degrees.
                if (i == xSides - 1)
                {
                    _angle_1 = -_angle_2;
                }

                // Lower cap.
                float _angleCos0 = (float)System.Math.Cos(_angle_1);
                float _angleCos1 = (float)System.Math.Cos(_angle_1 + _angle_2);
                float _angleSin0 = (float)System.Math.Sin(_angle_1);
                float _angleSin1 = (float)System.Math.Sin(_angle_1 + _angle_2);
                // The bottom cap triangle is (centre, next angle, current angle), with every
                // normal pointing along -Z.
                _resultIndices[_iCount++] = _v_count;
                _resultVertices[_v_count].pos = new Vector3(0.0f, 0.0f, -_halfHeight); // Vertex
                _resultVertices[_v_count].color = xBottomColor;
                _resultVertices[_v_count++].normals = new Vector3(0.0f, 0.0f, -1.0f);

                float _x = _angleCos1 * xBottomRadius;
                float _y = _angleSin1 * xBottomRadius;
                _resultIndices[_iCount++] = _v_count;
                _resultVertices[_v_count].pos = new Vector3(_x, _y, -_halfHeight);
                _resultVertices[_v_count].color = xBottomColor;
                _resultVertices[_v_count++].normals = new Vector3(0.0f, 0.0f, -1.0f);

                // The lower next and lower current corners carry the top edge of one stack into
                // the bottom edge of the next, so stacked quads meet at identical coordinates.
                float _lowerNextX = _x;
                float _lowerNextY = _y;

                float _lowerCurrentX = _angleCos0 * xBottomRadius;
                float _lowerCurrentY = _angleSin0 * xBottomRadius;
                _resultIndices[_iCount++] = _v_count;
                _resultVertices[_v_count].pos = new Vector3(_lowerCurrentX, _lowerCurrentY, -_halfHeight);
                _resultVertices[_v_count].color = xBottomColor;
                _resultVertices[_v_count++].normals = new Vector3(0.0f, 0.0f, -1.0f);


                // Stacks.
                float _radiusStep = (xTopRadius - xBottomRadius) / xStacks;
                float _stackRadius = xBottomRadius;
                float _heightStep = xHeight / xStacks;
                float _stackPosition = -_halfHeight;
                float _nextStackPosition = _stackPosition + _heightStep;
                int _lowerColor = xBottomColor;
                int _upperColor = xTopColor;

                for (int j = 0; j < xStacks; j++)
                {
                    // Recomputing the radius and position from the top values keeps accumulated
                    // float steps from leaving the last stack short of the top cap.
                    if (j == xStacks - 1) // Last stack ends exactly at the top
                    {
                        _stackRadius = xTopRadius - _radiusStep;
                        _stackPosition = _halfHeight - _heightStep;
                        _nextStackPosition = _halfHeight;
                    }
                    else
                    {
                        _nextStackPosition = _stackPosition + _heightStep;
                    }

                    // interpolate color with distance

                    if (1 < xStacks)
                    {
                        if (j == 0)                 // lower cap gets lower color
                        {
                            _lowerColor = xBottomColor;
                        }
                        else
                        {
                            _colorScale = (float)j / (float)(xStacks - 1);
                            _lowerColor = InterPolateColor(xBottomColor, xTopColor, _colorScale);
                        }
                            
                        _colorScale = (float)(j + 1) / (float)(xStacks - 1);
                        
                        if (1.0f <= _colorScale)                                                               // Last index has single color
                        {  
                            _upperColor = xTopColor;
                        } else _upperColor = InterPolateColor(xBottomColor, xTopColor, _colorScale);
                    }

                    // Lower corner at current angle
                    _resultIndices[_iCount++] = _v_count;
                    _resultVertices[_v_count].pos = new Vector3(_lowerCurrentX, _lowerCurrentY, _stackPosition);
                    _resultVertices[_v_count++].color = _lowerColor;

                    // Lower corner at next angle
                    if (j == 0)
                    {
                        // The first stack computes its lower next corner from the bottom radius.
                        // Later stacks reuse the previous stack's upper next corner.
                        _x = _angleCos1 * _stackRadius;
                        _y = _angleSin1 * _stackRadius;
                    } else
                    {
                        _x = _lowerNextX;    // Get the corner from previous stack layer
                        _y = _lowerNextY;
                    }

                    _resultIndices[_iCount++] = _v_count;
                    _resultVertices[_v_count].pos = new Vector3(_x, _y, _stackPosition);
                    _resultVertices[_v_count++].color = _lowerColor;

                    // Upper corner at current angle
                    _x = _angleCos0 * (_stackRadius + _radiusStep);
                    _y = _angleSin0 * (_stackRadius + _radiusStep);
                    // This upper corner becomes the lower current corner of the following stack.
                    _lowerCurrentX = _x;
                    _lowerCurrentY = _y;

                    _resultIndices[_iCount++] = _v_count;
                    _resultVertices[_v_count].pos = new Vector3(_x, _y, _nextStackPosition);
                    _resultVertices[_v_count++].color = _upperColor;

                    // Previous indices index - 1
                    _resultIndices[_iCount++] = _v_count - 1;
                    // Previous indices index - 2
                    _resultIndices[_iCount++] = _v_count - 2;

                    // Upper corner at next angle
                    _x = _angleCos1 * (_stackRadius + _radiusStep);
                    _y = _angleSin1 * (_stackRadius + _radiusStep);
                    _lowerNextX = _x;
                    _lowerNextY = _y;

                    _resultIndices[_iCount++] = _v_count;
                    _resultVertices[_v_count].pos = new Vector3(_x, _y, _nextStackPosition);
                    _resultVertices[_v_count++].color = _upperColor;

                    // Get normals
                    Vector3 _calculatedNormals = calculateNormals(ref _resultVertices, (int)_v_count - 4);

                    // When the helper returns an exact zero vector, the normal is rebuilt from the
                    // quad's second triangle. The last three index entries are the upper current,
                    // lower next and upper next vertices. The edges run from upper next to the
                    // other two, and their cross product is normalised.
                    if (_calculatedNormals.X == 0 && _calculatedNormals.Y == 0 && _calculatedNormals.Z == 0)
                    {
                        Vector3 _edge1 = new Vector3(_resultVertices[_resultIndices[_iCount-3]].pos.X - _resultVertices[_resultIndices[_iCount - 1]].pos.X, _resultVertices[_resultIndices[_iCount - 3]].pos.Y - _resultVertices[_resultIndices[_iCount - 1]].pos.Y, _resultVertices[_resultIndices[_iCount - 3]].pos.Z - _resultVertices[_resultIndices[_iCount - 1]].pos.Z);
                       
                        Vector3 _edge2 = new Vector3(_resultVertices[_resultIndices[_iCount - 2]].pos.X - _resultVertices[_resultIndices[_iCount - 1]].pos.X, _resultVertices[_resultIndices[_iCount - 2]].pos.Y - _resultVertices[_resultIndices[_iCount - 1]].pos.Y, _resultVertices[_resultIndices[_iCount - 2]].pos.Z - _resultVertices[_resultIndices[_iCount - 1]].pos.Z);

                        _calculatedNormals = Vector3.Normalize(Vector3.Cross(_edge1, _edge2));
                    }


                    // All four vertices of this quad, v_count - 4 up to v_count - 1, get the same
                    // normal.
                    for (uint _gi = _v_count - 4; _gi < _v_count; _gi++)
                    {
                        _resultVertices[_gi].normals = _calculatedNormals;
                    }

                    // Advancing both values after every stack places the next stack's lower edge
                    // at this stack's upper edge.
                    _stackRadius += _radiusStep;
                    _stackPosition += _heightStep;

                }

                // Upper cap.
                _x = _angleCos1 * xTopRadius;
                _y = _angleSin1 * xTopRadius;
                _resultIndices[_iCount++] = _v_count;
                _resultVertices[_v_count].pos = new Vector3(_x, _y, _halfHeight);
                _resultVertices[_v_count].color = xTopColor;
                _resultVertices[_v_count++].normals = new Vector3(0.0f, 0.0f, 1.0f);

                _resultIndices[_iCount++] = _v_count;
                _resultVertices[_v_count].pos = new Vector3(0.0f, 0.0f, _halfHeight);
                _resultVertices[_v_count].color = xTopColor;
                _resultVertices[_v_count++].normals = new Vector3(0.0f, 0.0f, 1.0f);

                _x = _angleCos0 * xTopRadius;
                _y = _angleSin0 * xTopRadius;
                _resultIndices[_iCount++] = _v_count;
                _resultVertices[_v_count].pos = new Vector3(_x, _y, _halfHeight);
                _resultVertices[_v_count].color = xTopColor;
                _resultVertices[_v_count++].normals = new Vector3(0.0f, 0.0f, 1.0f);

                // Advancing here makes the next side start where this one ended.
                _angle_1 += _angle_2;
            }

            // The index storage follows the same mParent rule as the other makers.
            if (mParent == RenderingObjectCreationType_D9.CreateMesh)
            {
                _newRenderingObject.mIndices = CreateIndexBuffer(_resultIndices); // Create Mesh
            }
            else _newRenderingObject.mVertexIndices = _resultIndices;
            
            _newRenderingObject.mVertices = _resultVertices;
            // Bounds are refreshed after the vertex array is stored.
            _newRenderingObject.UpdateBounds();

            return _newRenderingObject;
        }

        /// <summary>
        /// Make cylinder or cone mesh with alternative color assignment and without bounds update.
        /// </summary>
        private object MakeCylinderRaw(float xBottomRadius, float xTopRadius, float xHeight, int xSides, int xStacks, int xBottomColor, int xTopColor)
        {
            // Builds the same geometry, array sizes and index order as MakeCylinder. However, it
            // takes the bottom color before the top color, returns the object typed as object, and
            // does not refresh bounds.
            RenderingGraphicsObject_D9 _newRenderingObject = new RenderingGraphicsObject_D9(this);
            _newRenderingObject.mObjectType = RenderingObjectType_D9.TriangleList;

            uint _v_count = 0;
            int _iCount = 0;
            float _halfHeight = xHeight / 2.0f;

            RenderingEngineType_D9[] _resultVertices = new RenderingEngineType_D9[6 * xSides + xSides * xStacks * 4];
            uint[] _resultIndices = new uint[6 * xSides + xSides * xStacks * 6];

            double _angle_1 = 0.0;
            double _angle_2 = (2.0 * System.Math.PI) / xSides;
            float _colorScale = 0;

            for (int i = 0; i < xSides; i++)
            {
                // The seam is handled as in MakeCylinder: the last side spans -_angle_2 to 0.
                if (i == xSides - 1)
                {
                    _angle_1 = -_angle_2;
                }

                // Lower cap.
                float _angleCos0 = (float)System.Math.Cos(_angle_1);
                float _angleCos1 = (float)System.Math.Cos(_angle_1 + _angle_2);
                float _angleSin0 = (float)System.Math.Sin(_angle_1);
                float _angleSin1 = (float)System.Math.Sin(_angle_1 + _angle_2);
                _resultIndices[_iCount++] = _v_count;
                _resultVertices[_v_count].pos = new Vector3(0.0f, 0.0f, -_halfHeight);
                _resultVertices[_v_count].color = xBottomColor;
                _resultVertices[_v_count++].normals = new Vector3(0.0f, 0.0f, -1.0f);

                float _x = _angleCos1 * xBottomRadius;
                float _y = _angleSin1 * xBottomRadius;
                _resultIndices[_iCount++] = _v_count;
                _resultVertices[_v_count].pos = new Vector3(_x, _y, -_halfHeight);
                _resultVertices[_v_count].color = xBottomColor;
                _resultVertices[_v_count++].normals = new Vector3(0.0f, 0.0f, -1.0f);

                float _lowerNextX = _x;
                float _lowerNextY = _y;

                float _lowerCurrentX = _angleCos0 * xBottomRadius;
                float _lowerCurrentY = _angleSin0 * xBottomRadius;
                _resultIndices[_iCount++] = _v_count;
                _resultVertices[_v_count].pos = new Vector3(_lowerCurrentX, _lowerCurrentY, -_halfHeight);
                _resultVertices[_v_count].color = xBottomColor;
                _resultVertices[_v_count++].normals = new Vector3(0.0f, 0.0f, -1.0f);

                // Stacks.
                float _radiusStep = (xTopRadius - xBottomRadius) / xStacks;
                float _stackRadius = xBottomRadius;
                float _heightStep = xHeight / xStacks;
                float _stackPosition = -_halfHeight;
                float _nextStackPosition = _stackPosition + _heightStep;
                int _lowerColor = xBottomColor;
                int _upperColor = xTopColor;

                for (int j = 0; j < xStacks; j++)
                {
                    if (j == xStacks - 1)
                    {
                        _stackRadius = xTopRadius - _radiusStep;
                        _stackPosition = _halfHeight - _heightStep;
                        _nextStackPosition = _halfHeight;
                    }
                    else
                    {
                        _nextStackPosition = _stackPosition + _heightStep;
                    }

                    // The interpolation parameters are computed as in MakeCylinder; only the
                    // vertices they are assigned to differ below.
                    if (1 < xStacks)
                    {
                        if (j == 0)
                        {
                            _lowerColor = xBottomColor;
                        }
                        else
                        {
                            _colorScale = (float)j / (float)(xStacks - 1);
                            _lowerColor = InterPolateColor(xBottomColor, xTopColor, _colorScale);
                        }

                        _colorScale = (float)(j + 1) / (float)(xStacks - 1);

                        if (1.0f <= _colorScale)
                        {
                            _upperColor = xTopColor;
                        } else _upperColor = InterPolateColor(xBottomColor, xTopColor, _colorScale);
                    }

                    _resultIndices[_iCount++] = _v_count;
                    _resultVertices[_v_count].pos = new Vector3(_lowerCurrentX, _lowerCurrentY, _stackPosition);
                    // Colors per quad vertex here are as follows: the lower current corner takes
                    // _upperColor, the lower next corner takes xTopColor, and both upper corners
                    // take _lowerColor.
                    _resultVertices[_v_count++].color = _upperColor;

                    if (j == 0)
                    {
                        _x = _angleCos1 * _stackRadius;
                        _y = _angleSin1 * _stackRadius;
                    } else
                    {
                        _x = _lowerNextX;
                        _y = _lowerNextY;
                    }

                    _resultIndices[_iCount++] = _v_count;
                    _resultVertices[_v_count].pos = new Vector3(_x, _y, _stackPosition);
                    _resultVertices[_v_count++].color = xTopColor;

                    _x = _angleCos0 * (_stackRadius + _radiusStep);
                    _y = _angleSin0 * (_stackRadius + _radiusStep);
                    _lowerCurrentX = _x;
                    _lowerCurrentY = _y;

                    _resultIndices[_iCount++] = _v_count;
                    _resultVertices[_v_count].pos = new Vector3(_x, _y, _nextStackPosition);
                    _resultVertices[_v_count++].color = _lowerColor;

                    _resultIndices[_iCount++] = _v_count - 1;
                    _resultIndices[_iCount++] = _v_count - 2;

                    _x = _angleCos1 * (_stackRadius + _radiusStep);
                    _y = _angleSin1 * (_stackRadius + _radiusStep);
                    _lowerNextX = _x;
                    _lowerNextY = _y;

                    _resultIndices[_iCount++] = _v_count;
                    _resultVertices[_v_count].pos = new Vector3(_x, _y, _nextStackPosition);
                    _resultVertices[_v_count++].color = _lowerColor;

                    // The normal per quad and the zero-vector fallback work as in MakeCylinder.
                    Vector3 _calculatedNormals = calculateNormals(ref _resultVertices, (int)_v_count - 4);

                    if (_calculatedNormals.X == 0 && _calculatedNormals.Y == 0 && _calculatedNormals.Z == 0)
                    {
                        Vector3 _edge1 = new Vector3(_resultVertices[_resultIndices[_iCount - 3]].pos.X - _resultVertices[_resultIndices[_iCount - 1]].pos.X, _resultVertices[_resultIndices[_iCount - 3]].pos.Y - _resultVertices[_resultIndices[_iCount - 1]].pos.Y, _resultVertices[_resultIndices[_iCount - 3]].pos.Z - _resultVertices[_resultIndices[_iCount - 1]].pos.Z);

                        Vector3 _edge2 = new Vector3(_resultVertices[_resultIndices[_iCount - 2]].pos.X - _resultVertices[_resultIndices[_iCount - 1]].pos.X, _resultVertices[_resultIndices[_iCount - 2]].pos.Y - _resultVertices[_resultIndices[_iCount - 1]].pos.Y, _resultVertices[_resultIndices[_iCount - 2]].pos.Z - _resultVertices[_resultIndices[_iCount - 1]].pos.Z);

                        _calculatedNormals = Vector3.Normalize(Vector3.Cross(_edge1, _edge2));
                    }

                    for (uint _gi = _v_count - 4; _gi < _v_count; _gi++)
                    {
                        _resultVertices[_gi].normals = _calculatedNormals;
                    }

                    _stackRadius += _radiusStep;
                    _stackPosition += _heightStep;
                }

                // Upper cap.
                _x = _angleCos1 * xTopRadius;
                _y = _angleSin1 * xTopRadius;
                _resultIndices[_iCount++] = _v_count;
                _resultVertices[_v_count].pos = new Vector3(_x, _y, _halfHeight);
                _resultVertices[_v_count].color = xTopColor;
                _resultVertices[_v_count++].normals = new Vector3(0.0f, 0.0f, 1.0f);

                _resultIndices[_iCount++] = _v_count;
                _resultVertices[_v_count].pos = new Vector3(0.0f, 0.0f, _halfHeight);
                _resultVertices[_v_count].color = xTopColor;
                _resultVertices[_v_count++].normals = new Vector3(0.0f, 0.0f, 1.0f);

                _x = _angleCos0 * xTopRadius;
                _y = _angleSin0 * xTopRadius;
                _resultIndices[_iCount++] = _v_count;
                _resultVertices[_v_count].pos = new Vector3(_x, _y, _halfHeight);
                _resultVertices[_v_count].color = xTopColor;
                _resultVertices[_v_count++].normals = new Vector3(0.0f, 0.0f, 1.0f);

                _angle_1 += _angle_2;
            }

            // Indices are stored by the same mParent rule.
            if (mParent == RenderingObjectCreationType_D9.CreateMesh)
            {
                _newRenderingObject.mIndices = CreateIndexBuffer(_resultIndices);
            }
            else _newRenderingObject.mVertexIndices = _resultIndices;

            _newRenderingObject.mVertices = _resultVertices;

            return _newRenderingObject;
        }

        /// <summary>
        /// Make torus mesh.
        /// </summary>
        public override RenderingGraphicsObject MakeTorus(float xDiameter, float xOuterDiameter, int xParallels, int xMeridians)
        {
            // The torus lies around the Z axis. Phi walks around the ring and theta walks around
            // the tube cross-section. A point is (cos phi * (R + r cos theta), sin phi * (R + r
            // cos theta), r sin theta), where R is the scaled xDiameter and r is half the scaled
            // difference of the two diameters.
            RenderingGraphicsObject_D9 _newShape = new RenderingGraphicsObject_D9(this);
            _newShape.mObjectType = RenderingObjectType_D9.TriangleList;

            float _theta = 0.0f;  // longitude
            float _phi = 0.0f;  // latitude

            int _paral = xParallels + 1;
            int _meridians = xMeridians;
            // Both diameters are scaled by the same factor before use. The scaled xDiameter itself
            // is used as R, not half of it.
            xDiameter *= 1.40f;
            xOuterDiameter *= 1.40f;

            // For xDiameter 1 and xOuterDiameter 2, scaling gives 1.4 and 2.8, so the tube radius
            // is 0.7 around a centre line at distance 1.4.
            float _diameter = (xOuterDiameter - xDiameter) / 2.0f;

            RenderingEngineType_D9[] _resultVertices = new RenderingEngineType_D9[6 * xParallels * xMeridians];
            uint[] _resultIndices = new uint[6 * xParallels * xMeridians];

            // Set white color.
            int _vertexColor = ElvaRo.RenderingDefinitions.ColorRD.White.ToArgb();

            // 6.28318548F is 2 pi in single precision, so each step is one full turn divided by
            // xMeridians for phi and by xParallels for theta.
            float _phiStep = 6.28318548F / xMeridians;
            float _thetaStep = 6.28318548F / xParallels;
            uint _v_count = 0;
            int _iCount = 0;

            for (int m = 0; m < _meridians; m++)
            {
                // As with the cylinder, the last meridian starts at -_phiStep, so it ends at 0 and
                // closes the ring without summed rounding error.
                if (m == xMeridians - 1)
                {
                    _phi = -1 * _phiStep;
                }
                else
                    _phi = _phiStep * m;
                // n runs from 0 to xParallels inclusive, but n 0 writes nothing. n xParallels - 1
                // uses theta -step, and n xParallels uses a full turn, which covers the band
                // starting at 0. For xParallels 4 the bands start at 90, 180, -90 and 360 degrees,
                // one per quarter.
                for (int n = 0; n < _paral; n++)
                {

                    if (n == xParallels - 1)
                    {
                        _theta = -_thetaStep;
                    }

                    else
                        _theta = _thetaStep * n;

                    float _x = (Convert.ToSingle(Math.Cos(_phi) * (xDiameter + _diameter * Math.Cos(_theta))));
                    float _y = (Convert.ToSingle(Math.Sin(_phi) * (xDiameter + _diameter * Math.Cos(_theta))));
                    float _nz = Convert.ToSingle((Math.Sin(_theta)) * _diameter);

                    // Each band quad writes four vertices: a (phi, theta), b (phi + step, theta),
                    // c (phi, theta + step) and d (phi + step, theta + step). It also writes six
                    // indices forming (a, b, c) and (b, d, c).
                    if (n != 0)
                    {
                        _resultIndices[_iCount++] = _v_count;
                        _resultVertices[_v_count].color = _vertexColor;
                        _resultVertices[_v_count++].pos = new Vector3(_x, _y, _nz);

                        _x = (Convert.ToSingle(Math.Cos(_phi + _phiStep) * (xDiameter + _diameter * Math.Cos(_theta))));
                        _y = (Convert.ToSingle(Math.Sin(_phi + _phiStep) * (xDiameter + _diameter * Math.Cos(_theta))));
                        _nz = Convert.ToSingle((Math.Sin(_theta)) * _diameter);

                        _resultIndices[_iCount++] = _v_count;
                        _resultVertices[_v_count].color = _vertexColor;
                        _resultVertices[_v_count++].pos = new Vector3(_x, _y, _nz);


                        _x = Convert.ToSingle(Math.Cos(_phi) * (xDiameter + _diameter * Math.Cos(_theta + _thetaStep)));
                        _y = Convert.ToSingle(Math.Sin(_phi) * (xDiameter + _diameter * Math.Cos(_theta + _thetaStep)));
                        _nz = Convert.ToSingle((Math.Sin(_theta + _thetaStep)) * _diameter);

                        _resultIndices[_iCount++] = _v_count;
                        _resultVertices[_v_count].color = _vertexColor;
                        _resultVertices[_v_count++].pos = new Vector3(_x, _y, _nz);



                        // calculateNormals is given a's index. The normal of triangle a, b, c is
                        // reused for d, so each quad is flat-shaded.
                        Vector3 _calculatedNormals = calculateNormals(ref _resultVertices, (int)_v_count - 3);

                        _resultVertices[_v_count - 3].normals = _calculatedNormals;
                        _resultVertices[_v_count - 2].normals = _calculatedNormals;
                        _resultVertices[_v_count - 1].normals = _calculatedNormals;

                        // v_count - 2 is b here, which opens the second triangle.
                        _resultIndices[_iCount++] = _v_count - 2;

                        _x = Convert.ToSingle(Math.Cos(_phi + _phiStep) * (xDiameter + _diameter * Math.Cos(_theta + _thetaStep)));
                        _y = Convert.ToSingle(Math.Sin(_phi + _phiStep) * (xDiameter + _diameter * Math.Cos(_theta + _thetaStep)));
                        _nz = Convert.ToSingle((Math.Sin(_theta + _thetaStep)) * _diameter);

                        _resultIndices[_iCount++] = _v_count;
                        _resultVertices[_v_count].color = _vertexColor;
                        _resultVertices[_v_count].normals = _calculatedNormals;
                        _resultVertices[_v_count++].pos = new Vector3(_x, _y, _nz);
                        // After d is written, v_count - 2 is c, which closes triangle (b, d, c).
                        _resultIndices[_iCount++] = _v_count - 2;
                    }

                }
            }

            // Indices are stored by the same mParent rule as the other makers.
            if (mParent == RenderingObjectCreationType_D9.CreateMesh)
            {
                _newShape.mIndices = CreateIndexBuffer(_resultIndices); // Create Mesh
            }
            else _newShape.mVertexIndices = _resultIndices;
            
            _newShape.mVertices = _resultVertices;
            _newShape.UpdateBounds();

            return _newShape;
        }

        /// <summary>
        /// No texture is created: the input data is not read, and the result is null.
        /// </summary>
        public override RenderingTextureObject CreateTexture(byte[] xData, int xWidth, int xHeight, int xStride)
        {
            return null;
        }

        /// <summary>
        /// Transform vertices of the model and recalculate its normals.
        /// </summary>
        /// <param name="xD3DObject"></param>
        /// <param name="xTransformMatrix"></param>
        public override void TransformModel(RenderingGraphicsObject xD3DObject, ref Matrix xTransformMatrix)
        {
            // Objects of any other engine type are left untouched. Positions are transformed in
            // place with TransformCoordinate, which divides by the resulting w. The normals are
            // then rebuilt from the new positions rather than transformed.
            if (xD3DObject is RenderingGraphicsObject_D9)
            {
                RenderingGraphicsObject_D9 _renderSource = (xD3DObject as RenderingGraphicsObject_D9);
                if (_renderSource.mVertices != null && _renderSource.mVertices.Length > 0)
                {
                    for (int i = 0; i < _renderSource.mVertices.Length; i++)
                    {
                        Vector3.TransformCoordinate(ref _renderSource.mVertices[i].pos, ref xTransformMatrix, out _renderSource.mVertices[i].pos);
                    }

                    // The normal rebuild uses the first index source present. It tries the device
                    // index buffer, read back as indices, then the plain index array, then the
                    // vertices alone.
                    if (_renderSource.mIndices != null && _renderSource.mIndices.Length > 0)
                    {
                        CreateVertexNormal(_renderSource.mVertices, ReadIndexBuffer(_renderSource.mIndices), true);
                    }
                    else if (_renderSource.mVertexIndices != null && _renderSource.mVertexIndices.Length > 0)
                    {
                        CreateVertexNormal(_renderSource.mVertices, _renderSource.mVertexIndices, true);                        
                    }
                    else CreateVertexNormal(_renderSource.mVertices, true);
                    // Bounds are refreshed after the positions have moved.
                    _renderSource.UpdateBounds();
                }
            }
        }

        /// <summary>
        /// Texture coordinates are left unchanged.
        /// </summary>
        public override void TransformTextureCoord(object xTextureObject)
        {
        }


        /// <summary>
        /// No device copy is made; the object is cloned through the base class helper.
        /// </summary>
        public override object CopyDataInHardware(object xTextureObject)
        {
            return RenderingEngineBase.CloneObject(xTextureObject);
        }

        /// <summary>
        /// Transform vertex normals of the mesh.
        /// </summary>
        /// <param name="xMesh"></param>
        /// <param name="xTransform"></param>
        internal static void Translate(Mesh xMesh, Matrix xTransform)
        {
            // Only the normals change, and the positions in the buffer are left as they are. The
            // vertex layout is chosen from the FVF: with no texture-count bits set, vertices are
            // read as VertexPositionNormal_D9; otherwise they are read as
            // VertexPositionNormalTexture_D9.
            VertexBuffer _vbuffer = xMesh.VertexBuffer;


            if ((((int)VertexFormat.TextureCountMask) & ((int)_vbuffer.Description.Fvf)) == 0)
            {

                using (DataStream _descriptor = _vbuffer.Lock(0, _vbuffer.Description.SizeInBytes,
                               LockFlags.None))
                {
                    // The vertex count is the buffer size divided by a 24-byte stride.
                    int _vertCount = _vbuffer.Description.SizeInBytes / 24;

                    VertexPositionNormal_D9[] vertices = new VertexPositionNormal_D9[_vertCount];
                    _descriptor.ReadRange(vertices, 0, _vertCount);

                    for (int i = 0; i < _vertCount; i++)
                    {
                        // TransformNormal uses only the upper 3x3 part of the matrix, so any
                        // translation leaves the normals unchanged. The results are not
                        // renormalised, so a scaling matrix changes their length.
                        vertices[i].normals = Vector3.TransformNormal(vertices[i].normals, xTransform);
                    }

                    // Rewinding to the start makes the write overwrite exactly the vertices that
                    // were read.
                    _descriptor.Position = 0;
                    _descriptor.WriteRange(vertices, 0, _vertCount);

                    _vbuffer.Unlock();
                }

            }
            else
            {
                using (DataStream _descriptor = _vbuffer.Lock(0, _vbuffer.Description.SizeInBytes, LockFlags.None))
                {
                    // The vertex count uses the stride of the textured vertex type.
                    int _vertCount = _vbuffer.Description.SizeInBytes / VertexPositionNormalTexture_D9.SizeInBytes;
                    VertexPositionNormalTexture_D9[] vertices = new VertexPositionNormalTexture_D9[_vertCount];
                    
                    _descriptor.ReadRange(vertices, 0, _vertCount);

                    for (int i = 0; i < _vertCount; i++)
                    {
                        vertices[i].normals = Vector3.TransformNormal(vertices[i].normals, xTransform);
                    }

                    _descriptor.Position = 0;
                    _descriptor.WriteRange(vertices, 0, _vertCount);

                    _vbuffer.Unlock();
                } 
            }
            // The buffer object taken from the mesh at the start is disposed after it has been
            // locked, rewritten and unlocked.
            _vbuffer.Dispose();
        }
    }


}
