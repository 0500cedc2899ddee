/*
 * Turns the text of a Wavefront .obj model into a chain of EngineMesh objects linked through Next,
 * and keeps the vertex, normal, UV and vertex color arrays that the meshes share on this object.
 * Parse splits the text into lines and calls ParseFaces. ParseFaces first runs GetObjItemCounts,
 * which normalizes the whitespace of each line in place and counts items so the arrays can be
 * sized once, and then reads the lines again in order. Material library lines go through parseMTL
 * and ParseMTLContent into a dictionary from name to MaterialBuffer. Each new or restyled mesh
 * takes its material, texture and transparency flag from UpdateMeshMaterial. Face and line records
 * only add indices to the current mesh, and a new mesh starts on usemtl or when faces and lines
 * alternate.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Globalization;
using System.Reflection;
using System.Text;

using ElvaRo.RenderingDefinitions;

using SharpDX;

namespace ElvaRo.RenderingEngine {
    // Holds 3d object vertice, UV and Normal data,
    // which is used to create EngineMeshes, which
    // again contain their references to this data.
    // This is also responsible for parsing .obj and .mtl
    // file information, and passing this information to
    // EngineMesh objects.
    internal class ObjectFileDataBase
    {
        /// <summary>
        /// Filled by ParseFaces in file order and sized by the count pass; Z is negated on read.
        /// </summary>
        public Vector3[] Vertices;
        /// <summary>
        /// Filled in the order of the vn lines; Z is negated so normals match the mirrored
        /// vertices.
        /// </summary>
        public Vector3[] Normals;
        /// <summary>
        /// V is stored as 1 minus the file value, so a file V of 0.2 becomes 0.8.
        /// </summary>
        public Vector2[] TU;        // Texture UV

        public List<int> VerticeIndex;
        public List<int> NormalIndex;
        public List<int> TUIndex;
        public List<int> LineIndex;	// z buffering stuff is not needed when drawing lines.

        /// <summary>
        /// One packed RGBA int per vertex from Color4.ToRgba, set only for v lines that carry at
        /// least three color values; set back to null after parsing when no vertex had any.
        /// </summary>
        public int[] VerticeColors;

        public bool CopyNormals;    // Copy vertice indices to normal indices

        /// <summary>
        /// count only presizes the three index lists; the data arrays stay null until ParseFaces
        /// allocates them from the counted totals.
        /// </summary>
        public ObjectFileDataBase(int count)
        {
            // After conversion all the elements need to be copied to all
            // the meshes. We don't want a lot of separated arrays so we
            // are always using full arrays. (eg. vertice count must be the same as the normal lists)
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

        #region parsing

        /// <summary>
        /// Shared split sets: newLine cuts the file into lines, space cuts a normalized line into
        /// tokens, slash cuts v/vt/vn points, doubleBSlash cuts paths into folders, and dot takes
        /// the assembly name off a model name.
        /// </summary>
        public static char[] newLine = new char[] { '\n' };
        public static char[] space = new char[] { ' ' };
        public static char[] slash = new char[] { '/' };
        public static char[] doubleBSlash = new char[] { '\\' };
        public static char[] dot = new char[] { '.' };

        /// <summary>
        /// The returned mesh is the head of the chain, and Clockwise is set on the head only; the
        /// same flag also picks the fan order inside ParseFaces.
        /// </summary>
        public EngineMesh Parse(string modelString, string modelName, bool clockwise)
        {
            // Splitting only on '\n' leaves a trailing '\r' on CRLF lines; RemoveSpaces in the
            // count pass strips it before any token is compared.
            string[] modelLines = modelString.Split(newLine);
            EngineMesh meshes = ParseFaces(modelLines, modelName, clockwise);
            meshes.Clockwise = clockwise;
            return meshes;
        }

        /// <summary>
        /// Loops through .obj file content and saves all the important data needed
        /// for object rendering.
        /// </summary>
        /// <param name="modelLines"></param>
        /// <param name="modelName"></param>
        /// <returns></returns>
        private EngineMesh ParseFaces(string[] modelLines, string modelName, bool clockwiseWinding)
        {
            // Shared by every mtllib line in the file; keys are lower-case material names, and the
            // empty key holds the defaults that come before the first newmtl.
            Dictionary<string, MaterialBuffer> materials = new Dictionary<string, MaterialBuffer>();

            // meshes is the mesh being filled, which is the tail of the chain, while nextMesh
            // keeps the head that is walked at the end and returned.
            EngineMesh meshes = new EngineMesh(10, MeshType.Unspecified, false), nextMesh = meshes;
            string meshMaterialName = "";

            nextMesh.ObjectFileData = this;
            int totalVerticeCount = 0, totalNormalCount = 0, totalTUCount = 0,
                totalMaterialCount = 0, totalFaceCount = 0;
            // Running counts of the items read so far; they are the write positions in the arrays
            // and the base for negative, relative indices in f and l records.
            int currentVertice = 0, currentNormal = 0, currentTU = 0;
            bool useDefaultcolors = true;

            // Must run before the arrays are allocated and before the main loop, because it both
            // sizes the arrays and rewrites every line with single spaces, which the plain
            // Split(space) below depends on.
            GetObjItemCounts(ref modelLines, out totalVerticeCount, out totalNormalCount,
                             out totalTUCount, out totalMaterialCount, out totalFaceCount);

            Vertices = new Vector3[totalVerticeCount];
            Normals = new Vector3[totalNormalCount];
            TU = new Vector2[totalTUCount];
            VerticeColors = new int[totalVerticeCount];


            for (int i = 0; i < modelLines.Length; i++)
            {	// Loop thru line by line

                string line = modelLines[i];
                if (line.Length < 1) continue;

                string[] data = line.Split(space);

                // A missing or unreadable library is ignored, so faces that name its materials
                // fall back to the default material in UpdateMeshMaterial.
                if (data[0] == "mtllib")
                { // pass the whole line containing filename to mtl parser
                    try
                    {
                        parseMTL(ref materials, modelName, data);
                    }
                    catch (Exception)
                    {
                        // Material could not be found or parsed.
                    }
                }
                else if (data[0] == "usemtl")
                {
                    if (data.Length > 1)
                    {
                        // Lower-cased to match the lower-cased names that ParseMTLContent stores.
                        meshMaterialName = data[1].ToLower();
                        // A new mesh starts only when HasData reports that the current one holds
                        // data, so consecutive usemtl lines, or one before any face, only restyle
                        // the current mesh.
                        if (meshes.HasData())
                        {
                            meshes.Next = new EngineMesh(10, MeshType.Unspecified, false);
                            meshes = meshes.Next;
                            meshes.Vertices = new List<Vector3>(100);
                            meshes.Normals = new List<Vector3>(100);

                        }
                        // Runs whether or not a mesh was started, so the latest usemtl always
                        // decides the material of the mesh being filled.
                        UpdateMeshMaterial(materials, meshes, meshMaterialName);
                    }
                }
                else if (data[0] == "vn")
                {	// normal
                    Normals[currentNormal++] = new Vector3( // set the normal (mirrors at Z)
                        float.Parse(data[1], CultureInfo.InvariantCulture),
                        float.Parse(data[2], CultureInfo.InvariantCulture),
                        -float.Parse(data[3], CultureInfo.InvariantCulture)
                        );
                }
                else if (data[0] == "vt")
                {	// texture print within a texture
                    TU[currentTU++] = new Vector2( // set the texture U+V coordinates (set in 1 - the actual value because the OpenGL models are mirrored)
                        float.Parse(data[1], CultureInfo.InvariantCulture),
                        1.0f - float.Parse(data[2], CultureInfo.InvariantCulture));
                }
                else if (data[0] == "v")
                {	// Vertex (point)
                    Vertices[currentVertice++] = new Vector3(  // Set the vertice (mirrors at Z)
                             float.Parse(data[1], CultureInfo.InvariantCulture),
                             float.Parse(data[2], CultureInfo.InvariantCulture),
                             -float.Parse(data[3], CultureInfo.InvariantCulture)
                        );
                    // Seven tokens mean x y z plus r g b, and an eighth token is alpha; otherwise
                    // alpha is 1. For example, 'v 0 1 2 1 0 0' stores opaque red for this vertex,
                    // and vertices without colors keep 0.
                    if (7 <= data.Length)
                    {
                        // nums -> Color4 (rgba)
                        VerticeColors[currentVertice - 1] = new Color4(
                            float.Parse(data[4], CultureInfo.InvariantCulture),
                            float.Parse(data[5], CultureInfo.InvariantCulture),
                            float.Parse(data[6], CultureInfo.InvariantCulture),
                            8 == data.Length ? float.Parse(data[7], CultureInfo.InvariantCulture) : 1).ToRgba(); // alpha
                        // One colored vertex is enough to keep the color array after parsing.
                        useDefaultcolors = false;
                    }
                }
                else if (data[0] == "f" || data[0] == "fo")
                {   // we are building filled polygons from models

                    //makes sure that we are calling the right back mesh when using usemtl lines
                    if (meshes.MeshType == MeshType.Unspecified)
                    { // Specify the first mesh object
                        // An Unspecified mesh becomes a face mesh. This type change happens even
                        // when the record is then skipped for having too few points.
                        meshes.MeshType = MeshType.Face;
                        UpdateMeshMaterial(materials, meshes, meshMaterialName);
                    }
                    else if (meshes.MeshType == MeshType.Line)
                    { // Add new face mesh.
                        // A line mesh is closed and a face mesh follows it, so no mesh mixes
                        // filled faces with lines.
                        meshes.Next = new EngineMesh(10, MeshType.Face, false);
                        meshes = meshes.Next;
                        UpdateMeshMaterial(materials, meshes, meshMaterialName);
                    }

                    // Fewer than three points cannot form a triangle, so the record adds no
                    // indices, though the mesh type change above has already happened.
                    if (data.Length < 4) continue;

                    // The first point is the shared apex of a triangle fan over the polygon.
                    string[] index = data[1].Split(slash);
                    if (clockwiseWinding)
                    {
                        // Fan triangulation: points p1..pn give the triangles (p1, pk, pk+1) for k
                        // from 2 to n-1. For example, 'f 1 2 3 4' has data.Length 5, so jj is 2
                        // then 3, which gives (1,2,3) and (1,3,4): six index entries, each made
                        // zero-based by AddFaceTrianglePointIndexes.
                        for (int jj = 2; jj <= data.Length - 2; jj++)
                        {
                            // Indices are resolved against the counts read so far, so a negative
                            // index counts back from the latest vertex, UV or normal.
                            AddFaceTrianglePointIndexes(this, meshes, currentVertice, currentTU, currentNormal, index);

                            string[] pointIndex = data[jj].Split(slash);
                            AddFaceTrianglePointIndexes(this, meshes, currentVertice, currentTU, currentNormal, pointIndex);

                            pointIndex = data[jj + 1].Split(slash);
                            AddFaceTrianglePointIndexes(this, meshes, currentVertice, currentTU, currentNormal, pointIndex);
                        }
                    }
                    else
                    {
                        // Emits the same fan triangles from last to first, here (1,3,4) then
                        // (1,2,3); each triangle keeps the point order apex, jj, jj+1.
                        for (int jj = data.Length - 2; jj >= 2; jj--)
                        {
                            AddFaceTrianglePointIndexes(this, meshes, currentVertice, currentTU, currentNormal, index);

                            string[] pointIndex = data[jj].Split(slash);
                            AddFaceTrianglePointIndexes(this, meshes, currentVertice, currentTU, currentNormal, pointIndex);

                            pointIndex = data[jj + 1].Split(slash);
                            AddFaceTrianglePointIndexes(this, meshes, currentVertice, currentTU, currentNormal, pointIndex);
                        }
                    }
                }
                else if (data[0] == "l")
                {
                    if (meshes.MeshType == MeshType.Unspecified)
                    {
                        // Mirrors the face case: lines get their own mesh so they never share a
                        // mesh with filled faces.
                        meshes.MeshType = MeshType.Line;
                        UpdateMeshMaterial(materials, meshes, meshMaterialName);
                    }
                    else if (meshes.MeshType == MeshType.Face)
                    {						// We need a new line mesh
                        meshes.Next = new EngineMesh(10, MeshType.Line, false);
                        meshes = meshes.Next;
                        UpdateMeshMaterial(materials, meshes, meshMaterialName);
                    }

                    // Only the first two points of an l record are read, so 'l 1 2 3' adds just
                    // the segment 1-2, and normals are not read for lines.
                    for (int jj = 1; jj <= 2; jj++)
                    {
                        string[] index = data[jj].Split(slash);

                        if (index[0].Length > 0)
                        {
                            int vn = int.Parse(index[0]);
                            // Same index rule as for faces: a 1-based index drops by one, and a
                            // negative index counts back from the vertices read so far, so -1
                            // after 8 vertices gives 7.
                            if (vn < 0) vn = currentVertice + vn;
                            else vn--;
                            meshes.VerticeIndex.Add(vn);
                        }
                        if (1 < index.Length && index[1].Length > 0)
                        {
                            int tn = int.Parse(index[1]);
                            if (tn < 0) tn = currentTU + tn;
                            else tn--;
                            meshes.TUIndex.Add(tn);
                        }
                    }
                }
            }
            // Without any vertex colors the array is dropped, and the meshes take their color from
            // their material.
            if (useDefaultcolors)
            {
                if (VerticeColors != null)
                    VerticeColors = null; // no need to implement vertice colors, material.color is as good
            }
            // Goes back to the head so that every mesh in the chain, not only the last one, is
            // passed this object through UsePrecalculatedNormals once all arrays are filled.
            meshes = nextMesh;

            for (; meshes != null; meshes = meshes.Next)
            {
                meshes.UsePrecalculatedNormals(this);
            }
            return nextMesh;
        }

        /// <summary>
        /// Counts record kinds with the same first-token tests as the main loop, so the array sizes
        /// match exactly the writes made there. It also writes each normalized line back into
        /// modelLines, so the caller's array holds the cleaned lines that the main loop then reads.
        /// </summary>
        private void GetObjItemCounts(ref string[] modelLines, out int totalVerticeCount, out int totalNormalCount,
                                      out int totalTUCount, out int totalMaterialCount, out int totalFaceCount)
        {
            totalVerticeCount = 0;
            totalNormalCount = 0;
            totalTUCount = 0;
            totalMaterialCount = 0;
            totalFaceCount = 0;

            for (int i = 0; i < modelLines.Length; i++)
            {
                string line = modelLines[i];
                if (line.Length == 0) continue;

                line = RemoveSpaces(line);
                modelLines[i] = line;

                // A line made only of whitespace or '\r' is empty after normalizing, and both
                // passes skip it.
                if (line.Length < 1) continue;

                string[] data = line.Split(space);

                if (data[0] == "vn") totalNormalCount++;
                else if (data[0] == "vt") totalTUCount++;
                else if (data[0] == "v") totalVerticeCount++;
                else if (data[0] == "f" || data[0] == "fo") totalFaceCount++;
                else if (data[0] == "usemtl") totalMaterialCount++;
            }
        }


        /// <summary>
        /// Collapses each run of spaces, tabs and carriage returns into one space and drops them at
        /// both ends. For example, '  v 1\t\t2 \r' becomes 'v 1 2': leading blanks are skipped
        /// because isLastSpace starts true, the tab pair and the space each become one space, the
        /// final '\r' is never written, and the trailing space is trimmed after the loop.
        /// </summary>
        public static unsafe string RemoveSpaces( string source )
        {
            int sourceLength = source.Length;
            if(sourceLength == 0 || (sourceLength == 1 && source[0] == '\r') ) return "";            
            // The output is never longer than the source, so a buffer of the source length always
            // suffices.
            char[] buffer = new char[sourceLength];
            char[] destination = null;
            bool isLastSpace = true;
            int destinationLength = 0;

            fixed( char* sourcePointer = source )
            {
                for ( int i = 0; i < sourceLength; i++ )
                {
                    char currentChar = sourcePointer[i];
                    if( currentChar == ' ' || currentChar == '\r' || currentChar == '\t' )
                    {
                        if ( isLastSpace ) continue;
                        // A blank in the last position is never written, because it could only
                        // become a trailing space.
                        if ( i < sourceLength - 1 )
                        {
                            isLastSpace = true;
                            buffer[destinationLength++] = ' ';
                        }
                    }
                    else
                    {
                        buffer[destinationLength++] = currentChar;
                        isLastSpace = false;
                    }
                }
                
                while ( 0 < destinationLength && buffer[destinationLength - 1] == ' ' )
                {
                    destinationLength--;
                }            
                // Copies only when the result is shorter; otherwise the buffer itself becomes the
                // source of the string.
                if( destinationLength < buffer.Length )
                {
                    destination = new char[destinationLength];
                    Array.Copy(buffer, destination, destinationLength);
                }
                else destination = buffer;
            } 
            return new string(destination);
        }
        /// <summary>
        /// Turns one 'v', 'v/vt', 'v//vn' or 'v/vt/vn' point into zero-based entries on the mesh's
        /// own index lists. An empty field adds nothing, so '3//5' adds vertex 2 and normal 4 but
        /// no UV. The three lists stay in step only when every point in a mesh gives the same
        /// fields.
        /// </summary>
        private static void AddFaceTrianglePointIndexes(ObjectFileDataBase objectFileData, EngineMesh mesh,
                                                        int verticeIndex, int tuIndex, int normalIndex,
                                                        string[] index)
        {
            if (0 < index[0].Length)
            {
                int vn = int.Parse(index[0]);
                // -1 with verticeIndex 8 gives 7, the last vertex read, and a positive 1 gives 0.
                if (vn < 0) vn = verticeIndex + vn;
                else vn--;
                mesh.VerticeIndex.Add(vn);
            }
            if (1 < index.Length && 0 < index[1].Length)
            {
                int tn = int.Parse(index[1]);
                if (tn < 0) tn = tuIndex + tn;
                else tn--;
                mesh.TUIndex.Add(tn);
            }
            if (2 < index.Length && 0 < index[2].Length)
            {
                // Backslashes are trimmed from the normal field, and a value that still fails to
                // parse is dropped instead of throwing, unlike the vertex and UV fields.
                string indexValue = index[2].Trim(new char[] { '\\' });
                int nn;
                if (int.TryParse(indexValue, out nn))
                {
                    if (nn < 0) nn = normalIndex + nn;
                    else nn--;
                    mesh.NormalIndex.Add(nn);
                }
            }
        }

        #endregion parsing

        #region material parsing

        /// <summary>
        /// Loads the text of the library named on an mtllib line, first from the model's folder and
        /// then from an embedded resource, and hands that text, or null, to ParseMTLContent.
        /// mtllibName holds the file content, not a name.
        /// </summary>
        private void parseMTL(ref Dictionary<string, MaterialBuffer> materials, string modelName, string[] line)
        {
            string mtllibName = null;
            if (modelName != null)
            {
                string[] pathTokens = modelName.Split(doubleBSlash);
                // Rebuilds the model's folder from every backslash-separated part except the last,
                // so 'C:\models\car.obj' gives 'C:\models\'. A model name without backslashes
                // keeps its whole name followed by a backslash.
                string objectFilePath = pathTokens[0] + "\\";
                for (int i = 1; i < pathTokens.Length - 1; i++)
                    objectFilePath += pathTokens[i] + "\\";

                // The library name tokens are joined again with a space after each one, so names
                // that contain spaces survive tokenizing.
                for (int i = 1; i < line.Length; i++)
                    objectFilePath += line[i] + " ";

                // .mtl file can have quotation marks and might have additional '\r' character in the name.
                objectFilePath = objectFilePath.Replace("\"", "").Replace("mtl\r", "mtl");

                if (File.Exists(objectFilePath))
                    mtllibName = File.ReadAllText(objectFilePath);
                else
                { // try embedded resources

                    // The fallback uses the text before the first dot of the model name as an
                    // assembly name and looks for '<assembly>.Resources.<last token>' with spaces
                    // removed. Assembly.Load throws when no such assembly exists, and ParseFaces
                    // catches that.
                    pathTokens = modelName.Split(dot);
                    System.Reflection.Assembly modelAssembly = Assembly.Load(pathTokens[0]);
                    string modelMTLResourceName = string.Format("{0}.Resources.{1}", modelAssembly.GetName().Name, line[line.Length - 1]); ;

                    using (Stream resourceStreamMTL = modelAssembly.GetManifestResourceStream(modelMTLResourceName.Replace(" ", "")))
                    {
                        if (resourceStreamMTL != null)
                        {
                            int length = (int)resourceStreamMTL.Length;
                            byte[] objectData = new byte[length];
                            resourceStreamMTL.Read(objectData, 0, length);
                            mtllibName = Encoding.ASCII.GetString(objectData);
                        }
                    }
                }
            }
            // Runs even with null content, which then registers only the default material under
            // the empty name.
            ParseMTLContent(ref materials, modelName, mtllibName);
        }

        /// <summary>
        /// Builds one MaterialBuffer per newmtl block. Each newmtl stores the block before it under
        /// that block's name and starts a fresh default, and the final block is stored after the
        /// loop. The defaults before the first newmtl go under the empty name, and a repeated name
        /// replaces the earlier entry, also across several mtllib lines.
        /// </summary>
        private void ParseMTLContent(ref Dictionary<string, MaterialBuffer> materials, string modelName, string mtlStr)
        {
            // Starts from the engine default, so a block only overrides the values it lists.
            MaterialBuffer lastMaterialBuffer = new MaterialBuffer(RenderingEngineBase.GetDefaultMaterial(), null);
            string lastMaterialName = "";

            if (mtlStr != null)
            {
                char[] separator = new char[] { '\n' };
                char[] separator2 = new char[] { ' ' };

                foreach (var o in mtlStr.Split(separator))
                {
                    // A malformed line, such as a color with values missing, throws and is skipped
                    // on its own while the block goes on. Colors scale 0..1 floats to 0..255 with
                    // truncation: 'Kd 0.5 1 0' gives 127, 255, 0 and keeps the current alpha, and
                    // Ks and Ke force alpha 255. 'd 0.5' sets the diffuse alpha to 127, 'Tr 0.25'
                    // sets it to 255 minus 63.75, which is 191, and whichever of d and Tr comes
                    // later wins. Ka is read but ignored.
                    try
                    {
                        // Trim white space before and after the string.
                        string mtlLine = RemoveSpaces(o);
                        // The whole line is lower-cased, so material names and texture file names
                        // are stored and compared in lower case.
                        string[] mtlLineTokens = mtlLine.ToLower().Split(separator2);

                        if (mtlLineTokens[0] == "newmtl")
                        {
                            // Add material to materials dictionary if its not already there
                            if (materials.ContainsKey(lastMaterialName))
                            {
                                materials[lastMaterialName] = lastMaterialBuffer;
                            }
                            else
                            {
                                materials.Add(lastMaterialName, lastMaterialBuffer);
                            }
                            lastMaterialBuffer = new MaterialBuffer(RenderingEngineBase.GetDefaultMaterial(), null);
                            lastMaterialName = mtlLineTokens[1].ToLower();
                        }
                        else
                        {
                            // An ambient, diffuse or specular map line each sets the single
                            // BitmapInfo, so the last map line in a block wins.
                            if (mtlLineTokens[0] == "map_ka" || mtlLineTokens[0] == "map_kd" || mtlLineTokens[0] == "map_ks")
                            {
                                BitmapInfo lastBitmapInfo = new BitmapInfo(modelName, mtlLineTokens);
                                lastMaterialBuffer.BitmapInfo = lastBitmapInfo;
                            }
                            else if (mtlLineTokens[0] == "ka") { } // Ambient color
                            else if (mtlLineTokens[0] == "kd") // Diffuse color
                                lastMaterialBuffer.material.m_diffuseColor = ColorRD.FromArgb(lastMaterialBuffer.material.m_diffuseColor.A,
                                    (int)(255 * float.Parse(mtlLineTokens[1], CultureInfo.InvariantCulture)),
                                    (int)(255 * float.Parse(mtlLineTokens[2], CultureInfo.InvariantCulture)),
                                    (int)(255 * float.Parse(mtlLineTokens[3], CultureInfo.InvariantCulture)));

                            else if (mtlLineTokens[0] == "ks") // Specular color
                                lastMaterialBuffer.material.m_specularColor = ColorRD.FromArgb(255,
                                    (int)(255 * float.Parse(mtlLineTokens[1], CultureInfo.InvariantCulture)),
                                    (int)(255 * float.Parse(mtlLineTokens[2], CultureInfo.InvariantCulture)),
                                    (int)(255 * float.Parse(mtlLineTokens[3], CultureInfo.InvariantCulture)));

                            else if (mtlLineTokens[0] == "ke") // Emissive color
                                lastMaterialBuffer.material.m_emissiveColor = ColorRD.FromArgb(255,
                                    (int)(255 * float.Parse(mtlLineTokens[1], CultureInfo.InvariantCulture)),
                                    (int)(255 * float.Parse(mtlLineTokens[2], CultureInfo.InvariantCulture)),
                                    (int)(255 * float.Parse(mtlLineTokens[3], CultureInfo.InvariantCulture)));
                            else if (mtlLineTokens[0] == "tr") // non standard alpha
                                lastMaterialBuffer.material.m_diffuseColor = ColorRD.FromArgb((int)(255 - 255 * float.Parse(mtlLineTokens[1], CultureInfo.InvariantCulture)), lastMaterialBuffer.material.m_diffuseColor);

                            else if (mtlLineTokens[0] == "d") // alpha
                                lastMaterialBuffer.material.m_diffuseColor = ColorRD.FromArgb((int)(255 * float.Parse(mtlLineTokens[1], CultureInfo.InvariantCulture)), lastMaterialBuffer.material.m_diffuseColor);

                            else if (mtlLineTokens[0] == "ns") // highlight/luster
                                lastMaterialBuffer.material.m_fSpecularPower = float.Parse(mtlLineTokens[1], CultureInfo.InvariantCulture);
                        }
                    }
                    catch (Exception)
                    {
                        // Skip the line.
                    }
                }
            }

            // Add the material to the materials dictionary.
            if (materials.ContainsKey(lastMaterialName))
            {
                materials[lastMaterialName] = lastMaterialBuffer;
            }
            else
            {
                materials.Add(lastMaterialName, lastMaterialBuffer);
            }
        }

        /// <summary>
        /// A known name copies its material and BitmapInfo and loads a fresh texture on every call,
        /// so each mesh gets its own texture object even when meshes share a material. An unknown
        /// name gives the engine default and no texture, and leaves BitmapInfo and
        /// HasTransparentColors as they were. Without any mtllib line the dictionary is empty, so
        /// every mesh gets the default.
        /// </summary>
        private void UpdateMeshMaterial(Dictionary<string, MaterialBuffer> materials, EngineMesh currentMesh, string materialName)
        {
            if (materials.ContainsKey(materialName))
            {
                currentMesh.Material.material = materials[materialName].material;
                currentMesh.Material.BitmapInfo = materials[materialName].BitmapInfo;
                currentMesh.Material.texture = LoadTexture(materials[materialName].BitmapInfo);
                // A mesh counts as transparent when its diffuse or specular alpha is below 255,
                // for example after 'd 0.5'.
                currentMesh.HasTransparentColors = materials[materialName].material.m_diffuseColor.A < 255 || materials[materialName].material.m_specularColor.A < 255;
            }
            else
            {
                currentMesh.Material.material = RenderingEngineBase.GetDefaultMaterial();
                currentMesh.Material.texture = null;
            }
        }

        /// <summary>
        /// Returns null when the material names no texture file or the image cannot be loaded;
        /// otherwise it wraps the loaded image in a BitmapDataWinForms.
        /// </summary>
        private IBitmapData LoadTexture(BitmapInfo bitmapInfo)
        {
            if (string.IsNullOrEmpty(bitmapInfo.Filename))
                return null;

            // LoadImage receives the BitmapInfo file name as its base path and the stored map line
            // tokens as the name to resolve.
            using (Image textureBitmap = ObjectFileDataBase.LoadImage(bitmapInfo.Filename, bitmapInfo.LineSet))
            { // loads an image from .mtl in any given format
                if (textureBitmap != null)
                {
                    // we are letting RGB into samplers and byte colors to select the color of the object that we imported
                    BitmapDataWinForms winBitmap = new BitmapDataWinForms(textureBitmap, false);

                    return winBitmap;
                }
            }
            return null;
        }

        /// <summary>
        /// Resolves the file named by line tokens 1 onward, relative to the folder of modelName
        /// unless the path is already rooted. It falls back to an embedded resource in the assembly
        /// named by the text before the first dot of modelName, and any failure gives null instead
        /// of an exception.
        /// </summary>
        internal static Image LoadImage(string modelName, string[] line)
        {
            Image textureBitmap = null;
            if (modelName != null)
            {
                string objectFilePath = "";
                for (int i = 1; i < line.Length; i++)
                    objectFilePath += line[i] + " ";

                if (!Path.IsPathRooted(objectFilePath))
                { // path is relative

                    string[] pathTokens = modelName.Split(doubleBSlash);
                    string textureFilePath = pathTokens[0] + "\\";
                    for (int i = 1; i < pathTokens.Length - 1; i++)
                        textureFilePath += pathTokens[i] + "\\";

                    // Quotes, '\r' and every '..' are removed from the folder part, and doubled
                    // backslashes are collapsed, before the texture name is appended.
                    textureFilePath = textureFilePath.Replace("\"", "").Replace("\r", "").Replace("..", "").Replace("\\\\", "\\");

                    // RemoveSpaces then collapses runs of blanks and drops the trailing space left
                    // by the join.
                    objectFilePath = RemoveSpaces(textureFilePath + objectFilePath);
                }

                try
                {
                    if (File.Exists(objectFilePath))
                    {
                        textureBitmap = Image.FromFile(objectFilePath);
                    }
                    else
                    {
                        string[] pathTokens = modelName.Split(dot);
                        Assembly modelAssembly = Assembly.Load(pathTokens[0]);

                        string modelTextureResourceName = string.Format("{0}.Resources.{1}", modelAssembly.GetName().Name, line[line.Length - 1]); ;

                        using (Stream resourceStreamBitmap = modelAssembly.GetManifestResourceStream(modelTextureResourceName.Replace(" ", "")))
                        {
                            // Image.FromStream needs its stream for the whole life of the image,
                            // so the image is copied into a new Bitmap before the stream is
                            // closed.
                            if (resourceStreamBitmap != null)
                                using (Image streamImage = Image.FromStream(resourceStreamBitmap))
                                    textureBitmap = new Bitmap(streamImage);
                        }
                    }
                }
                catch (Exception)
                {
                    textureBitmap = null;
                }
            }
            return textureBitmap;
        }
        #endregion
    }
}
