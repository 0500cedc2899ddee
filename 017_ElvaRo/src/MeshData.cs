/*
 * Parses Wavefront OBJ text and its MTL material libraries into a linked chain of MeshGeometry
 * nodes that all share this object's position, normal, texture-coordinate and color arrays.
 * LoadObj splits the text into lines and hands them to ParseObj. ParseObj first runs CountElements
 * to normalize whitespace and size the shared arrays. It then reads the lines again, filling those
 * arrays and appending per-node index lists, and starts a new node whenever the material or the
 * primitive kind changes. Material libraries are read from disk or, failing that, from an
 * assembly's embedded resources, and ApplyMaterial copies the named material and its texture onto
 * a node; at the end each node's Build turns its indices into per-corner lists.
 */
using SharpDX;
using System.Collections.Generic;
/// <summary>
/// Lighting chart 3D geometric objects
/// </summary>
internal class MeshData
{
    /// <summary>
    /// Positions in file order, with z negated on read; face and line indices stored in the nodes
    /// are 0-based positions in this array.
    /// </summary>
    public Vector3[] Vertices;
    /// <summary>
    /// Vector vector list
    /// </summary>
    public Vector3[] Normals;
    /// <summary>
    /// Texture Vector list
    /// </summary>
    public Vector2[] TextureCoordinates;
    /// <summary>
    /// Index required to configure vertex (SharpDX Object Type)
    /// </summary>
    public List<int> VertexIndices;
    /// <summary>
    /// Index required to configure a normal vector (SharpDX Object type)
    /// </summary>
    public List<int> NormalIndices;
    /// <summary>
    /// Index required to configure a texture vector (SharpDX Object type)
    /// </summary>
    public List<int> TextureIndices;
    /// <summary>
    /// Index required to configure a color index (SharpDX Object type)
    /// </summary>
    public List<int> ColorIndices;
    /// <summary>
    /// Vertex color array
    /// </summary>
    public int[] VertexColors;
    /// <summary>
    /// Are the normals used?
    /// </summary>
    public bool UseNormals;
    /// <summary>
    /// Only the index lists are allocated here; the data arrays stay null until ParseObj sizes them
    /// from CountElements or MeshGeometry.SetMesh fills them.
    /// </summary>
    public MeshData(int capacity)
    {
        this.Vertices = null;
        this.Normals = null;
        this.TextureCoordinates = null;
        this.VertexIndices = new List<int>(capacity);
        this.NormalIndices = new List<int>(capacity);
        this.TextureIndices = new List<int>(capacity);
        this.ColorIndices = new List<int>();
        this.VertexColors = null;
        this.UseNormals = false;
    }
    /// <summary>
    /// Read wavefront obj data.(Read all grids in the file)
    /// </summary>
    /// <param name="text">Wavefront Obj Text</param>
    /// <param name="path">File paths (image paths used as resources, etc.)</param>
    /// <param name="keepWindingOrder">Keep the face winding order of the file</param>
    /// <returns></returns>
    public MeshGeometry LoadObj(string text, string path, bool keepWindingOrder)
    {
        // Splits only on '\n'; the '\r' left at the end of each CRLF line is removed later by
        // CleanWhitespace inside CountElements.
        string[] lines = text.Split(MeshData.LineSeparator);
        MeshGeometry geometry = this.ParseObj(lines, path, keepWindingOrder);
        // Set on the head node only; the other nodes in the chain keep the default false.
        geometry.KeepWindingOrder = keepWindingOrder;
        return geometry;
    }
    /// <summary>
    /// Read wavefront obj data (read all grids in the file)
    /// </summary>
    /// <param name="lines">Wavefront OBJ Text(split)</param>
    /// <param name="path">File paths (image paths used as resources, etc.)</param>
    /// <param name="keepWindingOrder">Keep the face winding order of the file</param>
    /// <returns>Read geometry</returns>
    private MeshGeometry ParseObj(string[] lines, string path, bool keepWindingOrder)
    {
        // Filled by LoadMaterialLibrary, keyed by lowercase material name, and read by
        // ApplyMaterial each time a node needs a material.
        Dictionary<string, jjkso> materials = new Dictionary<string, jjkso>();
        //-------
        //Essentials
        MeshGeometry current = new MeshGeometry(10, jjksm.mttrz);
        MeshGeometry first = current;
        string materialName = "";
        // Only the head gets Data here; nodes created during parsing receive it from Build at the
        // end.
        first.Data = this;
        int vertexCount = 0;
        int normalCount = 0;
        int textureCount = 0;
        int lineCount = 0;
        int faceCount = 0;
        bool noColors = true;
        // Must run before the loop: it rewrites lines in place with collapsed whitespace, which
        // the single-space splits below rely on, and its counts size the arrays the loop fills by
        // running index, so counted and stored keywords must stay in step or the array writes go
        // out of range.
        this.CountElements(ref lines, out vertexCount, out normalCount, out textureCount, out lineCount, out faceCount);
        this.Vertices = new Vector3[vertexCount];
        this.Normals = new Vector3[normalCount];
        this.TextureCoordinates = new Vector2[textureCount];
        // Allocated for every vertex up front and dropped after the loop if no vertex line carried
        // color.
        this.VertexColors = new int[vertexCount];
        int vertexIndex = 0;
        int normalIndex = 0;
        int textureIndex = 0;

        for (int lineIndex = 0; lineIndex < lines.Length; lineIndex++)
        {
            string line = lines[lineIndex];
            // Lines that CountElements emptied (blank or whitespace-only) are skipped here.
            if (line.Length < 1) { continue; }
            string[] parts = line.Split(MeshData.Spacer);
            //Material library
            if (parts[0] == jjkxj.mudtt(17827))
            {
                try
                {
                    // Any failure while locating or parsing the library is swallowed, and parsing
                    // goes on with whatever materials were already loaded.
                    this.LoadMaterialLibrary(ref materials, path, parts);
                }
                catch (System.Exception)
                {
                }
            }
            //Material name
            else if (parts[0] == jjkxj.mudtt(17804))
            {
                if (1 < parts.Length)
                {
                    // Lowercased to match ParseMaterials, which lowercases every name it stores.
                    materialName = parts[1].ToLower();
                    // A node that already has indices is closed and a fresh one started, so each
                    // node draws with one material; a node without indices is reused and only gets
                    // the new material.
                    if (current.HasIndices())
                    {
                        current.Next = new MeshGeometry(10, jjksm.mttrz);
                        current = current.Next;
                        current.Vertices = new System.Collections.Generic.List<Vector3>(100);
                        current.Normals = new System.Collections.Generic.List<Vector3>(100);
                    }
                    this.ApplyMaterial(materials, current, materialName);
                }
            }
            //Vertex normal vector
            else if (parts[0] == jjkxj.mudtt(17795))
            {
                // z is negated, mirroring along the z axis the same way vertex positions are.
                // Fewer than three numbers after the keyword cause an exception that is not caught
                // anywhere in ParseObj.
                this.Normals[normalIndex++] = new Vector3(
                    float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture),
                    float.Parse(parts[2], System.Globalization.CultureInfo.InvariantCulture),
                    -float.Parse(parts[3], System.Globalization.CultureInfo.InvariantCulture));
            }
            //Vertex Texture Coordinates
            else if (parts[0] == jjkxj.mudtt(17798))
            {
                // The second coordinate is flipped: a file value of 0.25 is stored as 0.75.
                this.TextureCoordinates[textureIndex++] = new Vector2(
                    float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture),
                    1.0f - float.Parse(parts[2], System.Globalization.CultureInfo.InvariantCulture));
            }
            //Vertex coordinates
            else if (parts[0] == jjkxj.mudtt(17817))
            {
                //Standard
                this.Vertices[vertexIndex++] = new Vector3(
                    float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture),
                    float.Parse(parts[2], System.Globalization.CultureInfo.InvariantCulture),
                    -float.Parse(parts[3], System.Globalization.CultureInfo.InvariantCulture));
                //Extension (vertex color information as SharpDX.Color4 (RGBA))
                if (7 <= parts.Length)
                {
                    // Seven parts mean position plus RGB; exactly eight supplies alpha from
                    // parts[7], otherwise alpha is parsed from a fixed string. Color4.ToRgba packs
                    // the four floats into one int, stored at vertexIndex - 1 because the index
                    // was already advanced for this vertex.
                    this.VertexColors[vertexIndex - 1] = new SharpDX.Color4(
                        float.Parse(parts[4], System.Globalization.CultureInfo.InvariantCulture),
                        float.Parse(parts[5], System.Globalization.CultureInfo.InvariantCulture),
                        float.Parse(parts[6], System.Globalization.CultureInfo.InvariantCulture),
                        parts.Length == 8 ? float.Parse(parts[7], System.Globalization.CultureInfo.InvariantCulture) : float.Parse(jjkxj.mudtt(17819), System.Globalization.CultureInfo.InvariantCulture))
                        .ToRgba();
                    // One colored vertex is enough to keep the whole VertexColors array; vertices
                    // without color keep 0 in it.
                    noColors = false;
                }
            }
            //Triangle composition
            else if (parts[0] == jjkxj.mudtt(17821) || parts[0] == jjkxj.mudtt(17823))
            {
                //Mesh Configuration Management. If the new configuration is not configured or is configured as a point, it is adjusted to the net configuration.
                if (current.PrimitiveType == jjksm.mttrz)
                {
                    // A node still at jjksm.mttrz becomes a face node in place and receives the
                    // current material.
                    current.PrimitiveType = jjksm.mttsa;
                    this.ApplyMaterial(materials, current, materialName);
                }
                else if (current.PrimitiveType == jjksm.mttsb)
                {
                    // A face after line segments starts a new jjksm.mttsa node, so no node mixes
                    // faces with line segments.
                    current.Next = new MeshGeometry(10, jjksm.mttsa);
                    current = current.Next;
                    this.ApplyMaterial(materials, current, materialName);
                }
                //Insert a new triangle in the existing network
                if (4 <= parts.Length)
                {
                    string[] firstCorner = parts[1].Split(MeshData.IndexSeparator);
                    if (keepWindingOrder)
                    {
                        // Fan triangulation around the first corner: each step emits corners 1, k
                        // and k+1. For a quad "a b c d" (five parts) this gives (a,b,c) then
                        // (a,c,d).
                        for (int k = 2; k <= parts.Length - 2; k++)
                        {
                            // The counts passed are the elements read so far, which resolves
                            // negative indices against the data seen before this face.
                            MeshData.AddFaceVertex(this, current, vertexIndex, textureIndex, normalIndex, firstCorner);
                            string[] corner = parts[k].Split(MeshData.IndexSeparator);
                            MeshData.AddFaceVertex(this, current, vertexIndex, textureIndex, normalIndex, corner);
                            corner = parts[k + 1].Split(MeshData.IndexSeparator);
                            MeshData.AddFaceVertex(this, current, vertexIndex, textureIndex, normalIndex, corner);
                        }
                    }
                    else
                    {
                        // The same fan triangles in reverse sequence: for "a b c d" this gives
                        // (a,c,d) then (a,b,c); the corner order inside each triangle is
                        // unchanged.
                        for (int k = parts.Length - 2; 2 <= k; k--)
                        {
                            MeshData.AddFaceVertex(this, current, vertexIndex, textureIndex, normalIndex, firstCorner);
                            string[] corner = parts[k].Split(MeshData.IndexSeparator);
                            MeshData.AddFaceVertex(this, current, vertexIndex, textureIndex, normalIndex, corner);
                            corner = parts[k + 1].Split(MeshData.IndexSeparator);
                            MeshData.AddFaceVertex(this, current, vertexIndex, textureIndex, normalIndex, corner);
                        }
                    }
                }
            }
            //Line segment configuration
            else if (parts[0] == jjkxj.mudtt(17810))
            {
                //Mesh Configuration Management. If it is not configured as a new one or not configured as a net, it is modified to be configured as a point.
                if (current.PrimitiveType == jjksm.mttrz)
                {
                    // Mirrors the face logic: a fresh node becomes jjksm.mttsb, while a face node
                    // is closed and a new jjksm.mttsb node started.
                    current.PrimitiveType = jjksm.mttsb;
                    this.ApplyMaterial(materials, current, materialName);
                }
                else if (current.PrimitiveType == jjksm.mttsa)
                {
                    current.Next = new MeshGeometry(10, jjksm.mttsb);
                    current = current.Next;
                    this.ApplyMaterial(materials, current, materialName);
                }
                // Only the first two points after the keyword are read; further points are
                // ignored, and a line with a single point throws on parts[2].
                for (int point = 1; point <= 2; point++)
                {
                    string[] indices = parts[point].Split(MeshData.IndexSeparator);
                    if (0 < indices[0].Length)
                    {
                        // OBJ indices are 1-based, so 1 becomes 0; a negative index counts back
                        // from the vertices read so far, so -1 with 8 vertices read becomes 7, the
                        // latest vertex.
                        int index = int.Parse(indices[0]);
                        if (index < 0)
                        {
                            index = vertexIndex + index;
                        }
                        else
                        {
                            index--;
                        }
                        current.VertexIndices.Add(index);
                    }
                    // Texture indices are read for line points, but normal indices are not.
                    if (1 < indices.Length && 0 < indices[1].Length)
                    {
                        int index = int.Parse(indices[1]);
                        if (index < 0)
                        {
                            index = textureIndex + index;
                        }
                        else
                        {
                            index--;
                        }
                        current.TextureIndices.Add(index);
                    }
                }
            }
        }
        // When no vertex line had color the array is dropped, leaving VertexColors null as for a
        // mesh that was never given colors.
        if (noColors && this.VertexColors != null)
        {
            this.VertexColors = null;
        }
        //Scene Infrastructure
        current = first;
        while (current != null)
        {
            current.Build(this);
            current = current.Next;
        }
        return first;
    }

    /// <summary>
    /// Configure Wavefront Obj List. (Count the number of vertices, vertex normals, texture coordinates, line segments and faces through the split script)
    /// </summary>
    /// <param name="lines">Wavefront OBJ list</param>
    /// <param name="vertexCount">Number of vertices defined</param>
    /// <param name="normalCount">Number of normal vectors defined</param>
    /// <param name="textureCount">Number of texture vectors defined</param>
    /// <param name="lineCount">Number of line segments</param>
    /// <param name="faceCount">Number of faces</param>
    private void CountElements(ref string[] lines, out int vertexCount, out int normalCount, out int textureCount, out int lineCount, out int faceCount)
    {
        vertexCount = 0;
        normalCount = 0;
        textureCount = 0;
        lineCount = 0;
        faceCount = 0;
        for (int i = 0; i < lines.Length; i++)
        {
            string line = lines[i];
            if (line.Length == 0) { continue; }
            // Writes the collapsed line back into the caller's array, so ParseObj's second pass
            // reads the cleaned lines.
            line = MeshData.CleanWhitespace(line);
            lines[i] = line;
            if (line.Length < 1) { continue; }
            string[] parts = line.Split(MeshData.Spacer);
            // Each matched keyword adds one to its count, and faces are counted under either of
            // two keywords, just as ParseObj accepts two.
            if (parts[0] == jjkxj.mudtt(17887))
            {
                normalCount++;
            }
            else if (parts[0] == jjkxj.mudtt(17874))
            {
                textureCount++;
            }
            else if (parts[0] == jjkxj.mudtt(17877))
            {
                vertexCount++;
            }
            else if (parts[0] == jjkxj.mudtt(17879) || parts[0] == jjkxj.mudtt(17449))
            {
                faceCount++;
            }
            else if (parts[0] == jjkxj.mudtt(17452))
            {
                lineCount++;
            }
        }
    }
    /// <summary>
    /// Clean all spacers in the string. (Down to "Q1 w2 e3 r4")
    /// </summary>
    /// <param name="text">cleaning string</param>
    /// <returns>Cleaned string</returns>
    public static string CleanWhitespace(string text)
    {
        int length = text.Length;
        // A lone '\r', which is what a blank CRLF line leaves after splitting on '\n', returns
        // empty.
        if (length == 0 || length == 1 && text[0] == '\r')
        {
            return "";
        }
        char[] buffer = new char[length];
        char[] result = null;
        // Starting as true drops all leading whitespace.
        bool lastWasSpace = true;
        int count = 0;
        unsafe
        {
            // fixed pins the string so its characters can be read through a pointer; this needs
            // the project to allow unsafe code.
            fixed (char* chars = text)
            {
                for (int i = 0; i < length; i++)
                {
                    char character = chars[i];
                    //Skip the blank space found
                    if (character == ' ' || character == '\r' || character == '\t')
                    {
                        // Runs of space, tab and '\r' collapse into one space, and whitespace at
                        // the final character is never written. For example, two spaces, v, a tab,
                        // 1, two spaces, 2 and a '\r' become "v 1 2".
                        if (!lastWasSpace && i < length - 1)
                        {
                            lastWasSpace = true;
                            buffer[count++] = ' ';
                        }
                    }
                    else
                    {
                        buffer[count++] = character;
                        lastWasSpace = false;
                    }
                }
                //Delete the last remaining blank space
                while (0 < count && buffer[count - 1] == ' ')
                {
                    count--;
                }
                // The text is copied into a shorter array only when characters were removed;
                // otherwise the working buffer itself becomes the string.
                if (count < buffer.Length)
                {
                    result = new char[count];
                    System.Array.Copy(buffer, result, count);
                }
                else
                {
                    result = buffer;
                }
            }
        }
        return new string(result);
    }
    /// <summary>
    /// Configure vertex / normal vector / texture vector. The face corner holds (vertex/texture/normal) indices.
    /// </summary>
    /// <param name="data"></param>
    /// <param name="geometry"></param>
    /// <param name="vertexCount"></param>
    /// <param name="textureCount"></param>
    /// <param name="normalCount"></param>
    /// <param name="indices"></param>
    private static void AddFaceVertex(MeshData data, MeshGeometry geometry, int vertexCount, int textureCount, int normalCount, string[] indices)
    {
        // A corner such as "3/7/2" splits into vertex, texture and normal parts; an empty part, as
        // in "3//2", is skipped, so that corner adds a vertex and a normal index but no texture
        // index. Each index becomes 0-based or, when negative, counts back from the totals passed
        // in.
        if (0 < indices[0].Length)
        {
            // int.Parse throws on a malformed vertex or texture index, and the exception leaves
            // LoadObj.
            int vertexIndex = int.Parse(indices[0]);
            if (vertexIndex < 0)
            {
                vertexIndex = vertexCount + vertexIndex;
            }
            else
            {
                vertexIndex--;
            }
            geometry.VertexIndices.Add(vertexIndex);
        }
        if (1 < indices.Length && 0 < indices[1].Length)
        {
            int textureIndex = int.Parse(indices[1]);
            if (textureIndex < 0)
            {
                textureIndex = textureCount + textureIndex;
            }
            else
            {
                textureIndex--;
            }
            geometry.TextureIndices.Add(textureIndex);
        }
        int normalIndex;
        // Normals use TryParse after trimming backslashes from both ends, so a bad normal index is
        // skipped instead of throwing.
        if (2 < indices.Length && 0 < indices[2].Length && int.TryParse(indices[2].Trim(new char[] { '\\' }), out normalIndex))
        {
            if (normalIndex < 0)
            {
                normalIndex = normalCount + normalIndex;
            }
            else
            {
                normalIndex--;
            }
            geometry.NormalIndices.Add(normalIndex);
        }
    }
    /// <summary>
    /// Loads the material library
    /// </summary>
    /// <param name="materials">Material key set</param>
    /// <param name="path">File path</param>
    /// <param name="parts">Formatted List</param>
    private void LoadMaterialLibrary(ref Dictionary<string, jjkso> materials, string path, string[] parts)
    {
        string text = null;
        if (path != null)
        {
            // The directory of path is rebuilt from its backslash-separated segments with the last
            // one dropped: for C:\models\car.obj only "C:" and "models" are kept, each followed by
            // a fixed separator string.
            string[] folders = path.Split(MeshData.PathSeparator);
            string fileName = folders[0] + jjkxj.mudtt(17443);
            for (int i = 1; i < folders.Length - 1; i++)
            {
                fileName = fileName + folders[i] + jjkxj.mudtt(17443);
            }
            for (int i = 1; i < parts.Length; i++)
            {
                // Every word after the keyword is appended with a fixed suffix, and the next line
                // then applies two string substitutions to the joined name.
                fileName = fileName + parts[i] + jjkxj.mudtt(18690);
            }
            fileName = fileName.Replace(jjkxj.mudtt(18692), "").Replace(jjkxj.mudtt(18694), jjkxj.mudtt(18715));
            if (System.IO.File.Exists(fileName))
            {
                text = System.IO.File.ReadAllText(fileName);
            }

            else
            {
                // When no such file exists, path is read as a resource name: its first
                // dot-separated segment names the assembly to load, and the resource name is that
                // assembly's name, a fixed infix and the last library word, with the suffix
                // removed.
                folders = path.Split(MeshData.NameSeparator);
                System.Reflection.Assembly assembly = System.Reflection.Assembly.Load(folders[0]);
                string resourceName = assembly.GetName().Name + jjkxj.mudtt(18719) + parts[parts.Length - 1];
                using (System.IO.Stream stream = assembly.GetManifestResourceStream(resourceName.Replace(jjkxj.mudtt(18690), "")))
                {
                    // A missing resource gives a null stream and leaves text null.
                    if (stream != null)
                    {
                        int size = (int)stream.Length;
                        byte[] bytes = new byte[size];
                        stream.Read(bytes, 0, size);
                        text = System.Text.Encoding.ASCII.GetString(bytes);
                    }
                }
            }
        }
        // Runs even when nothing was found, including when path is null; ParseMaterials then still
        // stores a default material under the empty name.
        this.ParseMaterials(ref materials, path, text);
    }
    /// <summary>
    /// Picks and configures material set-ups.
    /// </summary>
    /// <param name="materials">Material Setup Key Setting</param>
    /// <param name="path">The context that needs the path to the texture file.</param>
    /// <param name="text">MTL Text</param>
    private void ParseMaterials(ref Dictionary<string, jjkso> materials, string path, string text)
    {
        // material and name hold the entry being read; it is stored only when the next
        // new-material keyword arrives or the text ends.
        jjkso material = new jjkso(ElvaRo.RenderingEngine.RenderingEngineBase.mttus(), null);
        string name = "";
        if (text != null)
        {
            char[] lineSeparator = new char[] { '\n' };
            char[] spacer = new char[] { ' ' };
            foreach (string line in text.Split(lineSeparator))
            {
                try
                {
                    // Lines are lowercased before splitting, so keywords match case-insensitively
                    // and stored names match the lowercased name that ParseObj looks up. A
                    // malformed line is skipped by the catch below without ending the parse.
                    string[] words = MeshData.CleanWhitespace(line).ToLower().Split(spacer);
                    if (words[0] == jjkxj.mudtt(18780))
                    {
                        // On its first run this stores whatever was read before any name under the
                        // empty key; a repeated name overwrites the earlier entry.
                        if (materials.ContainsKey(name))
                        {
                            materials[name] = material;
                        }
                        else
                        {
                            materials.Add(name, material);
                        }
                        //----------
                        material = new jjkso(ElvaRo.RenderingEngine.RenderingEngineBase.mttus(), null);
                        name = words[1].ToLower();
                    }
                    else if (words[0] == jjkxj.mudtt(18613) || words[0] == jjkxj.mudtt(18670) || words[0] == jjkxj.mudtt(18679))
                    {
                        // Any of three map keywords replaces the material's mttsf with a jjksn
                        // built from path and the whole word list.
                        material.mttsf = new jjksn(path, words);
                    }
                    else if (words[0] == jjkxj.mudtt(18638))
                    {
                    }
                    else if (words[0] == jjkxj.mudtt(18625))
                    {
                        // Channel values are read as 0-1 floats, scaled by 255 and truncated, so
                        // 0.5 gives 127; mtsql's current alpha is kept.
                        material.mttse.mtsql = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(
                            material.mttse.mtsql.A, (int)(255 * float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture)),
                            (int)(255 * float.Parse(words[2], System.Globalization.CultureInfo.InvariantCulture)),
                            (int)(255 * float.Parse(words[3], System.Globalization.CultureInfo.InvariantCulture)));
                    }
                    else if (words[0] == jjkxj.mudtt(18628))
                    {
                        // Same scaling, with alpha fixed at 255.
                        material.mttse.mtsqm = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(
                            255, (int)(255 * float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture)),
                            (int)(255 * float.Parse(words[2], System.Globalization.CultureInfo.InvariantCulture)),
                            (int)(255 * float.Parse(words[3], System.Globalization.CultureInfo.InvariantCulture)));
                    }
                    else if (words[0] == jjkxj.mudtt(18631))
                    {
                        // Same scaling into mttyy, with alpha fixed at 255.
                        material.mttse.mttyy = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(
                            255, (int)(255 * float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture)),
                            (int)(255 * float.Parse(words[2], System.Globalization.CultureInfo.InvariantCulture)),
                            (int)(255 * float.Parse(words[3], System.Globalization.CultureInfo.InvariantCulture)));
                    }
                    else if (words[0] == jjkxj.mudtt(18650))
                    {
                        // Alpha becomes 255 minus the scaled value, so 0.2 gives 204; mtsql's RGB
                        // is kept.
                        material.mttse.mtsql = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(
                            (int)(255 - (255 * float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture))), material.mttse.mtsql);
                    }
                    else if (words[0] == jjkxj.mudtt(18653))
                    {
                        // Alpha is the scaled value itself, so 0.8 gives 204.
                        material.mttse.mtsql = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(
                            (int)(255 * float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture)), material.mttse.mtsql);
                    }
                    else if (words[0] == jjkxj.mudtt(18655))
                    {
                        material.mttse.mttyz = float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture);
                    }
                }
                catch (System.Exception)
                {
                }
            }
        }
        // Stores the last material read; with null text this is the default material under the
        // empty name.
        if (materials.ContainsKey(name))
        {
            materials[name] = material;
        }
        else
        {
            materials.Add(name, material);
        }
    }
    /// <summary>
    /// Apply the material to a mesh node
    /// </summary>
    /// <param name="materials">Material Lighting Information Configuration</param>
    /// <param name="geometry">Net object</param>
    /// <param name="name">Material name</param>
    private void ApplyMaterial(Dictionary<string, jjkso> materials, MeshGeometry geometry, string name)
    {
        //Find Rendering Rule
        if (materials.ContainsKey(name))
        {
            // The node takes the material's mttse and mttsf, plus a texture created from that
            // mttsf.
            geometry.RenderOptions.mttse = materials[name].mttse;
            geometry.RenderOptions.mttsf = materials[name].mttsf;
            geometry.RenderOptions.mttsg = this.CreateTexture(materials[name].mttsf);
            // Transparent when mtsql's alpha is under 255, or otherwise when mtsqm's alpha is; for
            // a material whose mtsqm was set in ParseMaterials (alpha 255), only mtsql decides.
            geometry.IsTransparent = (((255 <= materials[name].mttse.mtsql.A) ? (materials[name].mttse.mtsqm.A < 255) : true));
            return;
        }
        //Set the default rendering rule if you cannot find it.
        geometry.RenderOptions.mttse = ElvaRo.RenderingEngine.RenderingEngineBase.mttus();
        geometry.RenderOptions.mttsg = null;
    }
    /// <summary>
    /// Generate texture sets for map objects that require lighting maps.
    /// </summary>
    /// <param name="map">Lighting Map Setup Information</param>
    /// <returns>Texture composition</returns>
    private jjknp CreateTexture(jjksn map)
    {
        // An empty or null mttsc yields no texture, without touching the file system.
        if (string.IsNullOrEmpty(map.mttsc))
        {
            return null;
        }
        // The image is disposed when this block ends, after jjkse has been constructed from it; a
        // null image also ends in a null return.
        using (System.Drawing.Image image = MeshData.LoadImage(map.mttsc, map.mttsd))
        {
            if (image != null)
            {
                return new jjkse(image, false);
            }
        }
        return null;
    }
    /// <summary>
    /// Get the map from the specified path
    /// </summary>
    /// <param name="basePath">Resource name reference point</param>
    /// <param name="parts">File paths</param>
    /// <returns></returns>
    internal static System.Drawing.Image LoadImage(string basePath, string[] parts)
    {
        System.Drawing.Image image = null;
        // A null basePath returns null without any lookup.
        if (basePath != null)
        {
            string fileName = "";
            // The words after the keyword form the file name, each followed by a fixed suffix.
            for (int i = 1; i < parts.Length; i++)
            {
                fileName = fileName + parts[i] + jjkxj.mudtt(19433);
            }
            // A relative name gets basePath's directory in front, built as in LoadMaterialLibrary
            // with the last segment dropped, then four string substitutions, and the whole result
            // has its whitespace collapsed.
            if (!System.IO.Path.IsPathRooted(fileName))
            {
                string[] folders = basePath.Split(MeshData.PathSeparator);
                string folder = folders[0] + jjkxj.mudtt(19435);
                for (int i = 1; i < folders.Length - 1; i++)
                {
                    folder = folder + folders[i] + jjkxj.mudtt(19435);
                }
                folder = folder.Replace(jjkxj.mudtt(19455), "").Replace(jjkxj.mudtt(20315), "").Replace(jjkxj.mudtt(20317), "").Replace(jjkxj.mudtt(20304), jjkxj.mudtt(19435));
                fileName = MeshData.CleanWhitespace(folder + fileName);
            }
            // Any exception from the file or resource load is caught and turns into a null result.
            try
            {
                if (System.IO.File.Exists(fileName))
                {
                    image = System.Drawing.Image.FromFile(fileName);
                }
                else
                {
                    // Fallback to an embedded resource: the first dot-separated segment of
                    // basePath names the assembly, and the resource name is that assembly's name,
                    // a fixed infix and the last word, with the suffix removed.
                    string[] names = basePath.Split(MeshData.NameSeparator);
                    System.Reflection.Assembly assembly = System.Reflection.Assembly.Load(names[0]);
                    string resourceName = assembly.GetName().Name + jjkxj.mudtt(20307) + parts[parts.Length - 1];
                    using (System.IO.Stream stream = assembly.GetManifestResourceStream(resourceName.Replace(jjkxj.mudtt(19433), "")))
                    {
                        if (stream != null)
                        {
                            System.Drawing.Image loaded = System.Drawing.Image.FromStream(stream);
                            image = loaded;
                        }
                    }
                }
            }
            catch (System.Exception)
            {
                image = null;
            }
        }
        return image;
    }
    /// <summary>
    /// 줄분리용 
    /// </summary>
    public static char[] LineSeparator = new char[] { '\n' };
    /// <summary>
    /// 스페이서용
    /// </summary>
    public static char[] Spacer = new char[] { ' ' };
    /// <summary>
    /// 구분자용
    /// </summary>
    public static char[] IndexSeparator = new char[] { '/' };
    /// <summary>
    /// 경로용
    /// </summary>
    public static char[] PathSeparator = new char[] { '\\' };
    /// <summary>
    /// Assembly name separator
    /// </summary>
    public static char[] NameSeparator = new char[] { '.' };
}
