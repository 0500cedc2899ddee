/*
 * Reads OBJ model text into shared arrays of positions, normals, texture coordinates and vertex
 * colors, and splits faces and polylines into a linked chain of EngineMesh nodes whose index lists
 * point into those arrays. Parse splits the text into lines. A first pass counts items and
 * normalizes whitespace in place so the arrays can be sized, and a second pass fills them,
 * starting a new node on each material change or face/line switch. Materials come from an MTL file
 * beside the model or from an assembly resource, and textures are found the same way. Each node
 * then expands its indices through UsePrecalculatedNormals.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Drawing;
using System.Reflection;
using System.Drawing.Imaging;
using SharpDX;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.RenderingEngine
{
    /// <summary>
    /// Contains all the data that is read from .obj model file (obj, mtl and png) files.
    /// The data types are converted from float[] and int[] to Vector3, Vector2, etc. that
    /// save memory and reduce number of parameters needed for function calls in DirectX 11.
    /// The purpose of this object is to store data for any shape in a uniformal way.
    /// That is, ObjectFileDataBase contains all the data parsed from .obj mode file, no 
    /// matter whether a shape defines the triangles in VERTEX_COORD_INDEX format or
    /// VERTEX_COORD_INDEX NORMAL_INDEX TEXTURE_COORD_INDEX. DrawData object contains
    /// the actual data that is drawn by using rendering engine and it has been converted
    /// from ObjectFileDataBase in code. DrawData's Dispose method is called when DrawData
    /// is no longer used.
    /// </summary>
    class ObjectFileDataBase
    {
        #region Public fields

        /// <summary>
        /// Array of vertices of the whole modeled data.
        /// </summary>
        public Vector3[] Vertices;

        /// <summary>
        /// Array of normals of the whoe modeled data.
        /// </summary>
        public Vector3[] Normals;

        /// <summary>
        /// Array of texture coordinates of the whole modeled data.
        /// </summary>
        public Vector2[] TU;
        
        /// <summary>
        /// Contains indices to locations in vertex array pointed by the
        /// indices in normal indices list. This does not contain all the data,
        /// but it points to fragments in the vertex list.
        /// </summary>
        public List<int> VerticeIndex;

        /// <summary>
        /// Contains indices to locations in normal array pointed by the
        /// indices in normal indices list. This does not contain all the data,
        /// but it points to fragments in the normal list.
        /// </summary>
        public List<int> NormalIndex;

        /// <summary>
        /// Contains indices to locations in texture coordinate array pointed by the
        /// indices in texture coordinate indices list. This does not contain all the data,
        /// but it points to fragments in the texture coordinate list.
        /// </summary>
        public List<int> TUIndex;
        
        /// <summary>
        /// Contains indexes supposed to be used for drawing modeled data as
        /// line strip.
        /// </summary>
        public List<int> LineIndex;

        /// <summary>
        /// Set of vertex specific colors.
        /// </summary>
        public int[] VerticeColors;

        /// <summary>
        /// Indicates whether to copy normals or not.
        /// </summary>
        public bool CopyNormals;

        #endregion

        #region Construction
        
        /// <summary>
        /// Constructs an empty object file data filled with reasonable initial values.
        /// </summary>
        /// <param name="count">Initial list capacity.</param>
        public ObjectFileDataBase(int count)
        {
            // The arrays stay null until ParseFaces sizes them from the item counts; the index
            // lists are created empty so callers can add to them at once.
            Vertices = null;
            Normals = null;
            TU = null;
            VerticeIndex = new List<int>(count);
            NormalIndex = new List<int>(count);
            TUIndex = new List<int>(count);
            LineIndex = new List<int>();
            VerticeColors = null;
            CopyNormals = false;
        }
        #endregion

        #region Parsing model data

        /// <summary>
        /// Parses given source string as a modeled data file. At minimum, this should contain vertices.
        /// </summary>
        /// <param name="modelString">Whole file as one string.</param>
        /// <param name="modelName">Model name from which the string comes from.</param>
        /// <param name="clockwise">True if rendering is set to clockwise, false otherwise.</param>
        /// <returns>Next mesh in the sequence.</returns>
        public EngineMesh Parse(string modelString, string modelName, bool clockwise)
        {
            // Splitting only on '\n' leaves a trailing '\r' on Windows line endings; RemoveSpaces
            // strips it during the counting pass.
            string[] lines = modelString.Split(newLine);
            // The returned node is the head of the chain; only the head gets the winding flag
            // here.
            EngineMesh result = ParseFaces(lines, modelName, clockwise);
            result.Clockwise = clockwise;

            return result;
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Parses mesh faces from the given lines of strings.
        /// </summary>
        /// <param name="modelLines">Mesh lines.</param>
        private EngineMesh ParseFaces(string[] modelLines, string modelName,
            bool clockwiseWinding)
        {
            // Materials are keyed by lower-cased name, which is why usemtl names are lower-cased
            // before lookup.
            Dictionary<string, MaterialBuffer> materialSet =
                new Dictionary<string, MaterialBuffer>();

            // The head starts with Unspecified type so that the first face or line decides its
            // type.
            EngineMesh result = new EngineMesh(10, MeshType.Unspecified);
            EngineMesh top = result;
            string mtlName = "";
            int verticeCount = 0, normalCount = 0, tuCount = 0;
            int i = 0, k = 0;
            int materialCount, faceCount;

            // Only the head is linked to the file data here; every node is linked in the final
            // loop through UsePrecalculatedNormals.
            top.ObjectFileData = this;

            // Passed by ref because the counting pass rewrites each line with collapsed
            // whitespace, and the main loop below relies on that to split on single spaces.
            GetObjItemCounts(ref modelLines, out verticeCount, out normalCount, out tuCount, out materialCount, out faceCount);

            // Arrays are sized exactly from the counts, so the running indices k, l and m can
            // never exceed them as long as both passes see the same lines.
            Vertices = new Vector3[verticeCount];
            Normals = new Vector3[normalCount];
            TU = new Vector2[tuCount];
            // Colors get one slot per vertex; any vertex without color values keeps 0 unless no
            // vertex has any, in which case the array is dropped below.
            VerticeColors = new int[verticeCount];
            k = 0;
            int l = 0;
            int m = 0;
            // k, l and m count the vertices, normals and texture coordinates stored so far;
            // negative OBJ indices are resolved against these running counts.
            bool useWhiteColors = true;
            ///////////////////////////////////////////////////////////
            //
            // This part parses model and converts the OBJ format into a linked
            // list that holds links to LineList and TriangleList that contain
            // all the data that is given in OBJ format.
            //
            ///////////////////////////////////////////////////////////
            for (i = 0; i < modelLines.Length; i++)
            {
                // Positions and normals both have their z negated so they stay consistent with
                // each other, and the v texture coordinate is stored as 1 - v.
                string str = modelLines[i];
                if (str.Length < 1)
                {
                    continue;
                }
                // A line that is only whitespace has already been reduced to "" by the counting
                // pass and is skipped above, so items[0] always exists here.
                string[] items = str.Split(space);
                if (items[0] == "mtllib")
                {
                    // load the MTL file containing material descriptions
                    try
                    {
                        // Any failure while reading the material library is swallowed, and meshes
                        // then fall back to the default material through UpdateMeshMaterial.
                        parseMTL(ref materialSet, modelName, items);
                    }
                    catch (Exception)
                    {
                        // material file could not be loaded, default materials are used
                    }
                }
                else if (items[0] == "usemtl")
                {
                    // face element uses a material
                    if (items.Length > 1)
                    {
                        // The chosen name stays current for later faces and lines, including nodes
                        // created on a face/line switch.
                        mtlName = items[1].ToLower();

                        // A new node is started only when the current one already holds vertex
                        // indices, so consecutive usemtl lines before any face just replace the
                        // material of the same node.
                        if (top.HasData())
                        {
                            // current surface already has some items i.e. new surface
                            top.Next = new EngineMesh(10, MeshType.Unspecified);
                            top = top.Next;
                            top.Vertices = new List<Vector3>(100);
                            top.Normals = new List<Vector3>(100);
                        }
                        // Looks up the material, loading its texture, even if the node stays
                        // empty.
                        UpdateMeshMaterial(materialSet, top, mtlName);
                    }
                }
                else if (items[0] == "vn")
                {
                    // normal definition
                    Normals[l++] = new Vector3(
                        float.Parse(items[1], CultureInfo.InvariantCulture),
                        float.Parse(items[2], CultureInfo.InvariantCulture),
                        -float.Parse(items[3], CultureInfo.InvariantCulture));
                }
                else if (items[0] == "vt")
                {
                    // texture parameter vertex definition
                    TU[m++] = new Vector2(
                        float.Parse(items[1], CultureInfo.InvariantCulture),
                        1.0f - float.Parse(items[2], CultureInfo.InvariantCulture));
                }
                else if (items[0] == "v")
                {
                    // vertex position definition
                    Vertices[k++] = new Vector3(
                        float.Parse(items[1], CultureInfo.InvariantCulture),
                        float.Parse(items[2], CultureInfo.InvariantCulture),
                        -float.Parse(items[3], CultureInfo.InvariantCulture));
                    // Seven or more tokens mean r, g and b follow the position, with an optional
                    // alpha as the eighth token; without it alpha is 1, and the color is packed
                    // through Color4.ToRgba.
                    if (items.Length >= 7)
                    {
                        VerticeColors[k - 1] =
                            new Color4(
                                float.Parse(items[4], CultureInfo.InvariantCulture),
                                float.Parse(items[5], CultureInfo.InvariantCulture),
                                float.Parse(items[6], CultureInfo.InvariantCulture),
                                ((items.Length == 8) ?
                                    float.Parse(items[7], CultureInfo.InvariantCulture) :
                                    float.Parse("1", CultureInfo.InvariantCulture)))
                                .ToRgba();
                        // A single colored vertex keeps the whole color array, leaving uncolored
                        // vertices at 0.
                        useWhiteColors = false;
                    }
                }
                else if ((items[0] == "f") || (items[0] == "fo"))
                {
                    // The first face fixes an Unspecified node as a face node; a face after
                    // polylines starts a new face node that reuses the current material name.
                    if (top.MeshType == MeshType.Unspecified)
                    {
                        // empty list, add faces to first one
                        top.MeshType = MeshType.Face;
                        UpdateMeshMaterial(materialSet, top, mtlName);
                    }
                    else if (top.MeshType == MeshType.Line)
                    {
                        // current list is LineList and should be triangle list
                        top.Next = new EngineMesh(10, MeshType.Face);
                        top = top.Next;
                        UpdateMeshMaterial(materialSet, top, mtlName);
                    }
                    // Fewer than three corners are ignored; larger polygons are split into a fan
                    // of triangles around the first corner.
                    if (items.Length >= 4)      // at least, a triangle please, with 3 points
                    {
                        // The first corner's triple is split once and reused as the shared corner
                        // of every fan triangle.
                        string[] triple = items[1].Split(slash);

                        if (clockwiseWinding)
                        {
                            int a = 2;
                            // For "f 1 2 3 4" (five tokens) a runs from 2 to 3 and gives triangles
                            // (1,2,3) then (1,3,4).
                            for (; a <= items.Length - 2; a++)
                            {
                                // The running counts k, m and l are passed so that negative
                                // indices resolve to elements defined before this face.
                                AddFaceTrianglePointIndexes(this, top, k, m, l, triple);
                                string[] currentTriple = items[a].Split(slash);
                                AddFaceTrianglePointIndexes(this, top, k, m, l,
                                    currentTriple);
                                currentTriple = items[a + 1].Split(slash);
                                AddFaceTrianglePointIndexes(this, top, k, m, l,
                                    currentTriple);
                            }
                        }
                        else
                        {
                            string[] currentTriple;
                            // This branch builds the same fan in reverse order: for "f 1 2 3 4", a
                            // runs 3 then 2, giving (1,3,4) then (1,2,3), with each triangle's
                            // corners in the same order as above.
                            int a = items.Length - 2;
                            for (; a >= 2; a--)
                            {
                                AddFaceTrianglePointIndexes(this, top, k, m, l, triple);
                                currentTriple = items[a].Split(slash);
                                AddFaceTrianglePointIndexes(this, top, k, m, l,
                                    currentTriple);
                                currentTriple = items[a + 1].Split(slash);
                                AddFaceTrianglePointIndexes(this, top, k, m, l,
                                    currentTriple);
                            }
                        }
                    }
                }
                else if (items[0] == "l")
                {
                    // polyline
                    if (top.MeshType == MeshType.Unspecified)
                    {
                        // empty list
                        top.MeshType = MeshType.Line;
                        UpdateMeshMaterial(materialSet, top, mtlName);
                    }
                    else if (top.MeshType == MeshType.Face)
                    {
                        // non-matching list
                        top.Next = new EngineMesh(10, MeshType.Line);
                        top = top.Next;
                        UpdateMeshMaterial(materialSet, top, mtlName);
                    }

                    // Only the first two points of an "l" line are read, so each line produces one
                    // segment; tokens after the second are not used.
                    for (int l2 = 1; l2 <= 2; l2++)
                    {
                        string[] item = items[l2].Split(slash);

                        // An empty vertex field adds nothing, so the vertex and texture lists of a
                        // line node can differ in length.
                        if (item[0].Length > 0)
                        {
                            int d = int.Parse(item[0]);
                            if (d < 0)
                            {
                                // A negative index counts back from the vertices seen so far: with
                                // k = 10, -1 gives 9, the last vertex.
                                d = k + d;
                            }
                            else
                            {
                                // OBJ indices are 1-based, so 1 becomes array index 0.
                                d--;
                            }
                            top.VerticeIndex.Add(d);
                        }
                        if (item.Length > 1 && item[1].Length > 0)
                        {
                            // Texture indices follow the same rules, resolved against m, the count
                            // of texture coordinates read so far.
                            int e = int.Parse(item[1]);
                            if (e < 0)
                                e = m + e;
                            else
                                e--;

                            top.TUIndex.Add(e);
                        }
                    }
                }
            }
            // When no vertex carried a color, the array is dropped so that meshes are drawn
            // without per-vertex colors.
            if (useWhiteColors && VerticeColors != null)
            {
                VerticeColors = null;
            }
            // use precalculated normals (which are achieved with quad/triangle data index values)
            top = result;
            // Every node in the chain, including the head, gets its flat vertex, normal and
            // texture lists built from the completed arrays.
            for (; top != null; top = top.Next)
            {
                top.UsePrecalculatedNormals(this);
            }

            // return the top-most mesh of the linked list
            return result;
        }
        /// <summary>
        /// Besides counting, this rewrites modelLines in place with collapsed whitespace, so both
        /// passes see the same token layout; material and face counts are produced but not used by
        /// ParseFaces.
        /// </summary>
        void GetObjItemCounts(ref string[] modelLines, out int totalVerticeCount, out int totalNormalCount, out int totalTUCount, out int totalMaterialCount, out int totalFaceCount)
        {
            totalVerticeCount = 0; totalNormalCount = 0; totalTUCount = 0; totalMaterialCount = 0; totalFaceCount = 0;

            for (int a = 0; a < modelLines.Length; a++)
            {
                string str = modelLines[a];
                if (str.Length == 0)
                {
                    continue;
                }
                // For example "v\t1  2\r" becomes "v 1 2", so a single-space split gives exactly
                // four tokens.
                str = RemoveSpaces(str);
                modelLines[a] = str;
                if (str.Length < 1)
                {
                    continue;
                }
                string[] items = str.Split(space);

                if (items[0] == "vn")
                {
                    // normal definition
                    totalNormalCount++;        
                }
                else if (items[0] == "vt")
                {
                    // texture parameter vertex definition
                    totalTUCount++;
                }
                else if (items[0] == "v")
                {
                    // vertex position definition
                    totalVerticeCount++;
                }
                else if ((items[0] == "f") || (items[0] == "fo"))
                {
                    // face element
                    totalFaceCount++;        
                }
                else if (items[0] == "usemtl")
                {
                    totalMaterialCount++;
                }
            }
        }
        /// <summary>
        /// Removes redundant spaces from a string. Used for faster parsing time.
        /// </summary>
        /// <param name="source">Source string.</param>
        /// <returns>String that has less spaces and no ending spaces.</returns>
        public static string RemoveSpaces(string source)
        {
            // Collapses every run of spaces, tabs and carriage returns into one space, drops
            // leading ones and trims trailing ones.
            int length = source.Length;
            if (length == 0)
            {
                return "";
            }
            else if (length == 1)
            {
                // A lone '\r' is the remnant of an empty Windows line; any other single character
                // goes through the loop below.
                if (source[0] == '\r')
                {
                    return "";
                }
            }
            
            char[] dest = new char[length];
            char[] actDest = null; // the actual string without 0
            // Starting as true makes leading whitespace disappear, because a space is written only
            // after a non-space character.
            bool wasSpace = true;
            int count = 0;
            
            unsafe
            {
                fixed (char* ps = source)
                {
                    for (int i = 0; i < length; i++)
                    {
                        char item = ps[i];
                        if ((item == ' ') || (item == '\r') || (item == '\t'))
                        {
                            // Whitespace in the last position is never written; for "  v\t1  2\r"
                            // the output is "v 1 2".
                            if ((!wasSpace) && (i < (length - 1)))
                            {
                                wasSpace = true;
                                dest[count++] = ' ';
                            }
                        }
                        else
                        {
                            dest[count++] = item;
                            wasSpace = false;
                        }
                    }
                    // Removes the single space that is left when a whitespace run ends just before
                    // the last character.
                    while ((count > 0) && (dest[count - 1] == ' '))
                    {
                        count--;
                    }
                    // The buffer was sized for the worst case, so a shorter result is copied into
                    // an exact-length array before the string is built.
                    if (count < dest.Length)
                    {
                        actDest = new char[count];
                        System.Array.Copy(dest, actDest, count);
                    }
                    else
                    {
                        actDest = dest;
                    }
                }
            }

            return new string(actDest);
        }

        /// <summary>
        /// Adds one face triangle to mesh and object file data.
        /// </summary>
        /// <param name="objectFileData">List that holds all the parsed data.</param>
        /// <param name="mesh">Mesh where data is added.</param>
        /// <param name="index">Vertex triplet.</param>
        static void AddFaceTrianglePointIndexes(ObjectFileDataBase objectFileData,
            EngineMesh mesh, int verticeIndex, int tuIndex, int normalIndex, string[] index)
        {
            // Parses one "v/vt/vn" corner; missing or empty fields add nothing, so the three index
            // lists can end up with different lengths.
            int coordValue;

            if (index[0].Length > 0)
            {
                // int.Parse throws on a non-numeric vertex field, and ParseFaces does not catch
                // it, so the whole parse fails.
                coordValue = int.Parse(index[0]);
                if (coordValue < 0)
                {
                    // Relative indices resolve against the count passed in: with verticeIndex = 8,
                    // -2 gives 6.
                    coordValue = verticeIndex + coordValue;
                }
                else
                {
                    coordValue--;
                }
                mesh.VerticeIndex.Add(coordValue);
            }
            // In "3//5" the middle field is empty, so no texture index is added but the normal
            // index still is.
            if (index.Length > 1) // tu
            {
                if (index[1].Length > 0)
                {
                    coordValue = int.Parse(index[1]);
                    if (coordValue < 0)
                        coordValue = tuIndex + coordValue;
                    else
                        coordValue--;

                    mesh.TUIndex.Add(coordValue);
                }
            }
            if (index.Length > 2) // normal
            {
                // The normal field is parsed with TryParse after backslashes are trimmed, so
                // unlike the other fields a bad value is skipped silently.
                if ((index[2].Length > 0) && 
                    int.TryParse(index[2].Trim(new char[] {'\\'}), out coordValue))
                {
                    if (coordValue < 0)
                    {
                        coordValue = normalIndex + coordValue;
                    }
                    else
                    {
                        coordValue--;
                    }
                    mesh.NormalIndex.Add(coordValue);
                }
            }
        }

        /// <summary>
        /// Shared split delimiters; they are public static arrays, so any code that changes their
        /// contents changes parsing everywhere.
        /// </summary>
        public static char[] newLine = new char[] {'\n'};
        public static char[] space = new char[] {' '};
        public static char[] slash = new char[] {'/'};
        public static char[] doubleBSlash = new char[] {'\\'};
        public static char[] dot = new char[] { '.' };
        
        /// <summary>
        /// Parses MTL part of the linked list of materials. This part is all surfaces' materials'.
        /// </summary>
        /// <param name="materials">Dictionary of all materials.</param>
        /// <param name="line">Line from the mesh file.</param>
        void parseMTL(ref Dictionary<string, MaterialBuffer> materials, string modelName, string[] line)
        {
            // atempt to load, either by filename or resource name
            string mtlStr = null;
            // With a null model name no file or resource is tried, and ParseMTLContent only
            // registers the default material under the empty name.
            if (modelName != null)
            {
                // The directory part is kept by dropping the last backslash-separated segment:
                // "C:\\m\\car.obj" gives "C:\\m\\".
                string[] arrLine = modelName.Split(doubleBSlash);
                string strFullFileName = arrLine[0] + "\\";
                for (int a = 1; a < arrLine.Length - 1; a++)
                {
                    strFullFileName += arrLine[a] + "\\";
                }
                // Tokens after "mtllib" are joined with spaces so that file names containing
                // spaces survive; each token leaves a trailing space.
                for (int a = 1; a < line.Length; a++)
                {
                    strFullFileName += line[a] + " ";
                }
                // Quotes are removed and a "mtl\r" ending becomes "mtl", in case a carriage return
                // remained in the token.
                strFullFileName = strFullFileName.Replace("\"","").Replace("mtl\r", "mtl");
                if (File.Exists(strFullFileName))
                {
                    mtlStr = File.ReadAllText(strFullFileName);
                }
                else
                {
                    // atempt loading from a resource
                    arrLine = modelName.Split(dot);
                    // The resource fallback treats the part of the model name before its first dot
                    // as an assembly name, and Assembly.Load throws if no such assembly exists;
                    // the caller catches that.
                    Assembly thisExe = System.Reflection.Assembly.Load(arrLine[0]);
                    // The resource name is "<assembly name>.Resources." plus the last mtllib
                    // token, with all spaces removed below.
                    string strResourceName = thisExe.GetName().Name +
                        ".Resources." + line[line.Length - 1];

                    using (System.IO.Stream stream = thisExe.GetManifestResourceStream(
                        strResourceName.Replace(" ", "")))
                    {
                        if (stream != null)
                        {
                            int length = (int)stream.Length;
                            byte[] buffer = new byte[length];
                            // Stream.Read may return fewer bytes than asked for; the return value
                            // is not checked, so any unread bytes stay zero.
                            stream.Read(buffer, 0, length);
                            // Resource text is decoded as ASCII, so bytes above 127 become '?'.
                            mtlStr = System.Text.Encoding.ASCII.GetString(buffer);
                        }
                    }
                }
            }
            // Runs even when no file or resource was found, in which case only the default
            // material is added under the current name.
            ParseMTLContent(ref materials, modelName, mtlStr);
        } // parseMTL

        /// <summary>
        /// Reads MTL text line by line into lower-cased named materials, each starting from the
        /// default material, and then stores the last pending material.
        /// </summary>
        void ParseMTLContent(ref Dictionary<string, MaterialBuffer> materials, string modelName, string mtlStr)
        {
            // Settings that come before the first newmtl fill this material, which is stored under
            // the empty name.
            var mat = new MaterialBuffer(RenderingEngineBase.GetDefaultMaterial(), null);
            string mtlName = "";
            if (mtlStr != null)
            {
                char[] lineDelim = new char[] { '\n' };
                char[] splitDelim = new char[] { ' ' };

                string[] lines = mtlStr.Split(lineDelim);
                foreach (string str2 in lines)
                {
                    // A malformed line, such as a "kd" with a missing value, is skipped on its own
                    // while the rest of the file is still read.
                    try
                    {
                        // Lines are normalized and lower-cased, so keywords and material names
                        // match regardless of case.
                        string str3 = RemoveSpaces(str2).ToLower();
                        string[] items = str3.Split(splitDelim);
                        // On each newmtl the pending material is stored under the previous name;
                        // for "newmtl a, kd 1 0 0, newmtl b", "" gets the default, "a" gets red,
                        // and "b" is stored after the loop.
                        if (items[0] == "newmtl") // material name
                        {
                            // conflicts possible
                            if (materials.ContainsKey(mtlName))
                            {
                                // A later definition with the same name replaces the earlier one.
                                materials[mtlName] = mat;
                            }
                            else
                            {
                                materials.Add(mtlName, mat);
                            }

                            // a new mtl, init it again
                            mat = new MaterialBuffer(RenderingEngineBase.GetDefaultMaterial(), null);

                            // conflicts possible in name setting
                            mtlName = items[1].ToLower();
                        }
                        else if ((items[0] == "map_ka") ||
                            (items[0] == "map_kd") ||
                            (items[0] == "map_ks"))
                        {
                            // filename for texture map
                            mat.BitmapInfo = new BitmapInfo(modelName, items);
                        }
                        else if (items[0] == "ka") //  ambient rgb color
                        {
                            // ambient color is not used
                        }
                        else if (items[0] == "kd") //  diffuse rgb color
                        {
                            // Each channel value from 0..1 is scaled to 0..255 and truncated, so
                            // 0.5 becomes 127; the existing alpha is kept so an earlier "d" or
                            // "tr" line still applies.
                            mat.material.m_diffuseColor = 
                                ElvaRo.RenderingDefinitions.ColorRD.FromArgb(
                                mat.material.m_diffuseColor.A,
                                (int)(255.0f * float.Parse(items[1], CultureInfo.InvariantCulture)),
                                (int)(255.0f * float.Parse(items[2], CultureInfo.InvariantCulture)),
                                (int)(255.0f * float.Parse(items[3], CultureInfo.InvariantCulture)));
                        }
                        else if (items[0] == "ks") // specular rgb
                        {
                            // Specular and emissive colors are always stored fully opaque.
                            mat.material.m_specularColor =
                                ElvaRo.RenderingDefinitions.ColorRD.FromArgb(
                                255,
                                (int)(255.0f * float.Parse(items[1], CultureInfo.InvariantCulture)),
                                (int)(255.0f * float.Parse(items[2], CultureInfo.InvariantCulture)),
                                (int)(255.0f * float.Parse(items[3], CultureInfo.InvariantCulture)));
                        }
                        else if (items[0] == "ke") // emissive rgb
                        {
                            mat.material.m_emissiveColor =
                                ElvaRo.RenderingDefinitions.ColorRD.FromArgb(
                                255,
                                (int)(255.0f * float.Parse(items[1], CultureInfo.InvariantCulture)),
                                (int)(255.0f * float.Parse(items[2], CultureInfo.InvariantCulture)),
                                (int)(255.0f * float.Parse(items[3], CultureInfo.InvariantCulture)));
                        }
                        else if (items[0] == "tr") // transparency value
                        {
                            // "tr" is the inverse of opacity: tr 0.25 gives alpha (int)(255 -
                            // 63.75) = 191, and the RGB of the diffuse color is kept.
                            mat.material.m_diffuseColor =
                                ElvaRo.RenderingDefinitions.ColorRD.FromArgb(
                                    (int)(255.0f - 255.0f * float.Parse(items[1], CultureInfo.InvariantCulture)),
                                    mat.material.m_diffuseColor);
                        }
                        else if (items[0] == "d")
                        {
                            // "d" is the opacity itself: d 0.5 gives alpha 127; whichever of "d"
                            // and "tr" comes last wins.
                            mat.material.m_diffuseColor =
                                ElvaRo.RenderingDefinitions.ColorRD.FromArgb(
                                    (int)(255.0f * float.Parse(items[1], CultureInfo.InvariantCulture)),
                                    mat.material.m_diffuseColor);
                        }
                        else if (items[0] == "ns") // specular exponent
                        {
                            // The specular exponent is stored unchanged.
                            mat.material.m_fSpecularPower = float.Parse(items[1], CultureInfo.InvariantCulture);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            // conflicts possible in name setting
            if (materials.ContainsKey(mtlName))
            {
                // The last material has no newmtl after it, so it is stored here; with empty or
                // missing MTL text this stores only the default material under the current name.
                materials[mtlName] = mat;
            }
            else
            {
                materials.Add(mtlName, mat);
            }
        } // parseMTLContent

        /// <summary>
        /// Copies a known material and its texture into the mesh; unknown names fall back to the
        /// default material without a texture.
        /// </summary>
        void UpdateMeshMaterial(Dictionary<string, MaterialBuffer> materials,
            EngineMesh currentMesh, string materialName)
        {
            if (materials.ContainsKey(materialName))
            {
                // update only if the material has been configured
                currentMesh.Material.material = materials[materialName].material;
                currentMesh.Material.BitmapInfo = materials[materialName].BitmapInfo;
                // The texture is loaded from disk or resources on every call, so meshes that use
                // the same material each get their own texture object.
                currentMesh.Material.texture = LoadTexture(materials[materialName].BitmapInfo);

                // Transparency is taken from the material alphas; "d" or "tr" below 1 lowers the
                // diffuse alpha and sets the flag.
                currentMesh.HasTransparentColors = 
                    (materials[materialName].material.m_diffuseColor.A < 255 ||
                    materials[materialName].material.m_specularColor.A < 255);
            }
            else
            {
                // use the default material
                currentMesh.Material.material = RenderingEngineBase.GetDefaultMaterial();
                // BitmapInfo is left unchanged on this path; only the material and texture are
                // reset.
                currentMesh.Material.texture = null;
            }
        } // UpdateMeshMaterial

        /// <summary>
        /// Returns null when no texture map was named or when the image could not be loaded.
        /// </summary>
        IBitmapData LoadTexture(BitmapInfo bitmapInfo)
        {
            if (string.IsNullOrEmpty(bitmapInfo.Filename))
            {
                return null;
            }
            // The image is disposed when the block ends, after the bitmap data has been built from
            // it.
            using (System.Drawing.Image image = LoadImage(
                bitmapInfo.Filename, bitmapInfo.LineSet))
            {
                if (image != null)
                {
                    return new BitmapDataWinForms(image, false);
                }
            }
            return null;
        } // LoadTexture

        /// <summary>
        /// Finds a texture by joining the map tokens into a path, resolving relative paths against
        /// the model's directory and falling back to an assembly resource; returns null on any
        /// failure.
        /// </summary>
        internal static System.Drawing.Image LoadImage(string modelName, string[] line)
        {
            System.Drawing.Image image = null;
            if (modelName != null)
            {
                string mapDiffuse = "";
                // Tokens after the map keyword are joined with spaces to allow file names
                // containing spaces; options that come before the file name end up in the path as
                // well.
                for (int a = 1; a < line.Length; a++)       // full rel/abs path is made
                {
                    mapDiffuse += line[a] + " ";
                }

                // The path is checked before RemoveSpaces runs, so its trailing space is still
                // present here.
                if (!System.IO.Path.IsPathRooted(mapDiffuse))
                {
                    // file name was relative
                    string[] arrLine = modelName.Split(doubleBSlash);
                    string strFullFileName = arrLine[0] + "\\";
                    for (int a = 1; a < arrLine.Length - 1; a++)
                    {
                        strFullFileName += arrLine[a] + "\\";
                    }
                    // Quotes, carriage returns and ".." are removed and doubled backslashes
                    // collapsed, so a relative path always resolves inside the model's directory.
                    strFullFileName = strFullFileName.Replace("\"", "").Replace("\r", "").Replace("..", "").Replace(@"\\", @"\");
                    // RemoveSpaces trims the trailing space but also collapses runs of spaces
                    // inside the path to one.
                    mapDiffuse = RemoveSpaces(strFullFileName + mapDiffuse);
                }
                try
                {
                    // If the resolved path does not exist, the resource lookup below is tried
                    // instead.
                    if (File.Exists(mapDiffuse))        // file name was defined absolutely
                    {
                        // atempt loading from the absolute location
                        image = System.Drawing.Image.FromFile(mapDiffuse);
                    }
                    else
                    {
                        // atempt loading from a resource
                        string[] arrLine = modelName.Split(dot);
                        // The assembly name is taken from the part of the model name before its
                        // first dot, as in parseMTL.
                        Assembly thisExe = System.Reflection.Assembly.Load(arrLine[0]);
                        // The resource name uses only the last map token, so any directory in the
                        // map path is ignored.
                        string strResourceName = thisExe.GetName().Name +
                            ".Resources." + line[line.Length - 1];

                        using (System.IO.Stream stream = thisExe.GetManifestResourceStream(
                            strResourceName.Replace(" ", "")))
                        {
                            if (stream != null)
                            {
                                // The image is copied so that it does not depend on the stream
                                // disposed below.
                                using (System.Drawing.Image streamImage = System.Drawing.Image.FromStream(stream))
                                    image = new System.Drawing.Bitmap(streamImage);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // Any failure, including a missing assembly or an unreadable image, gives null
                    // instead of an exception.
                    image = null;
                }
            }
            // The caller owns the returned image and must dispose it.
            return image;
        } // LoadImage
        #endregion
    }
}
