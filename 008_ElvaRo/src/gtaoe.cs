/*
 * Parses Wavefront OBJ text (v, vn, vt, f, l, usemtl, mtllib) into position, normal,
 * texture-coordinate and packed-color arrays held on this object, plus a linked chain of gtaoa
 * parts that carry index lists and a material. Parsing takes two passes: CountElements sizes the
 * arrays, then ParseModel fills them and appends indices to the current part. A new part starts
 * when the material changes or when faces and lines alternate. MTL libraries and texture images
 * come from a file beside the given path or, failing that, from an embedded assembly resource.
 * After the last line, every part in the chain is handed this object through uugxj.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using Color4 = SharpDX.Color4;
using Vector2 = SharpDX.Vector2;
using Vector3 = SharpDX.Vector3;

internal class gtaoe
{
    /// <summary>
    /// Vertex positions, one slot per v line, with z negated on read.
    /// </summary>
    public Vector3[] roapo;

    /// <summary>
    /// Normals, one slot per vn line, with z negated like the positions.
    /// </summary>
    public Vector3[] roapp;

    /// <summary>
    /// Texture coordinates, one slot per vt line, with the second component stored as 1 minus the
    /// file value.
    /// </summary>
    public Vector2[] roapq;

    public List<int> roapr;

    public List<int> roaps;

    public List<int> roapt;

    public List<int> roapu;

    /// <summary>
    /// Packed RGBA color per vertex from Color4.ToRgba; ParseModel sets it back to null when no v
    /// line carried a color.
    /// </summary>
    public int[] roapv;

    public bool roapw;

    /// <summary>
    /// Capacity only presizes roapr, roaps and roapt; roapu starts empty and the arrays stay null
    /// until ParseModel allocates them.
    /// </summary>
    public gtaoe(int capacity)
    {
        roapo = null;
        roapp = null;
        roapq = null;
        roapr = new List<int>(capacity);
        roaps = new List<int>(capacity);
        roapt = new List<int>(capacity);
        roapu = new List<int>();
        roapv = null;
        roapw = false;
    }

    /// <summary>
    /// Deep copy: arrays are cloned and lists rebuilt, so their elements (all value types) are not
    /// shared with the source; null members stay null.
    /// </summary>
    internal gtaoe ylryc()
    {
        gtaoe copy = new gtaoe((roapr == null) ? 0 : roapr.Count);
        copy.roapw = roapw;
        copy.roapo = ((roapo == null) ? null : ((Vector3[])roapo.Clone()));
        copy.roapp = ((roapp == null) ? null : ((Vector3[])roapp.Clone()));
        copy.roapq = ((roapq == null) ? null : ((Vector2[])roapq.Clone()));
        copy.roapv = ((roapv == null) ? null : ((int[])roapv.Clone()));
        copy.roapr = ((roapr == null) ? null : new List<int>(roapr));
        copy.roaps = ((roaps == null) ? null : new List<int>(roaps));
        copy.roapt = ((roapt == null) ? null : new List<int>(roapt));
        copy.roapu = ((roapu == null) ? null : new List<int>(roapu));
        return copy;
    }

    /// <summary>
    /// The first argument is read as the model text itself, not as a path; only the head part of
    /// the returned chain gets the resource flag.
    /// </summary>
    public gtaoa ylryd(string modelFileOrString, string mtlFileOrString, bool isContentFromResources)
    {
        gtaoa result = ParseModel(modelFileOrString, mtlFileOrString, isContentFromResources);
        result.sclnb = isContentFromResources;
        return result;
    }

    /// <summary>
    /// Joins physical lines that end in a backslash into one logical line and normalizes it with
    /// ylryk. For example, "f 1 2 \" followed by "3 4" becomes "f 1 2 3 4": the backslash and
    /// trailing blanks are stripped, and one space is inserted between pieces. If input ends
    /// mid-continuation, the text gathered so far is returned; null means end of input.
    /// </summary>
    private static string ReadLogicalLine(StringReader reader)
    {
        string line = reader.ReadLine();
        if (line == null)
        {
            return null;
        }
        if (!EndsWithLineContinuation(line))
        {
            return ylryk(line);
        }
        StringBuilder builder = new StringBuilder(StripLineContinuation(line));
        string nextLine;
        while ((nextLine = reader.ReadLine()) != null)
        {
            bool continues = EndsWithLineContinuation(nextLine);
            string part = (continues ? StripLineContinuation(nextLine) : nextLine).Trim();
            if (builder.Length > 0 && part.Length > 0)
            {
                builder.Append(' ');
            }
            builder.Append(part);
            if (!continues)
            {
                break;
            }
        }
        return ylryk(builder.ToString());
    }

    /// <summary>
    /// True when the last non-whitespace character is a backslash; empty or all-blank lines give
    /// false.
    /// </summary>
    private static bool EndsWithLineContinuation(string line)
    {
        int index = line.Length - 1;
        for (; 0 <= index && char.IsWhiteSpace(line[index]); index--)
        {
        }
        return 0 <= index && line[index] == '\\';
    }

    /// <summary>
    /// Precondition: EndsWithLineContinuation returned true, so index lands on the backslash and
    /// the result is the text before it without trailing blanks.
    /// </summary>
    private static string StripLineContinuation(string line)
    {
        int index = line.Length - 1;
        for (; 0 <= index && char.IsWhiteSpace(line[index]); index--)
        {
        }
        return line.Substring(0, index).TrimEnd(Array.Empty<char>());
    }

    /// <summary>
    /// Matches the whole first token only, because the character after the keyword must be a space.
    /// "v" matches "v 1 2 3" and "v" but not "vn 0 0 1". This relies on ylryk having turned tabs
    /// into single spaces.
    /// </summary>
    private static bool StartsWithKeyword(string line, string keyword)
    {
        if (line.Length < keyword.Length)
        {
            return false;
        }
        if (line.Length > keyword.Length && line[keyword.Length] != ' ')
        {
            return false;
        }
        return string.CompareOrdinal(line, 0, keyword, 0, keyword.Length) == 0;
    }

    private gtaoa ParseModel(string modelText, string mtlFileOrString, bool isContentFromResources)
    {
        Dictionary<string, gtanz> materials = new Dictionary<string, gtanz>();
        // The chain starts with one part in state mjqvr, meaning no faces or lines yet; first is
        // kept as the head that is returned.
        gtaoa part = new gtaoa(10, gtanx.mjqvr, appearFromCenter: false);
        gtaoa first = part;
        string materialName = "";
        first.sclmy = this;
        int vertexCount = 0;
        int normalCount = 0;
        int texCoordCount = 0;
        int lineCount = 0;
        int faceCount = 0;
        bool noVertexColors = true;
        // Arrays are sized exactly from the first pass, so the fill indices below stay in range as
        // long as both passes classify lines alike.
        CountElements(modelText, out vertexCount, out normalCount, out texCoordCount, out lineCount, out faceCount);
        roapo = new Vector3[vertexCount];
        roapp = new Vector3[normalCount];
        roapq = new Vector2[texCoordCount];
        // One color slot per vertex; slots stay zero unless their v line has color fields.
        roapv = new int[vertexCount];
        int vertexIndex = 0;
        int normalIndex = 0;
        int texCoordIndex = 0;
        StringReader reader = new StringReader(modelText ?? string.Empty);
        string line;
        while ((line = ReadLogicalLine(reader)) != null)
        {
            if (line.Length < 1)
            {
                continue;
            }
            // Lines were normalized to single spaces, so this split yields no empty fields.
            string[] fields = line.Split(new char[1] { ' ' });
            if (fields[0] == "mtllib")
            {
                // Any failure while loading the library is ignored; names that never got
                // registered fall back to the default material in ApplyMaterial.
                try
                {
                    LoadMaterialLibrary(ref materials, mtlFileOrString, fields);
                }
                catch (Exception)
                {
                }
            }
            else if (fields[0] == "usemtl")
            {
                // Names are lowercased to match the keys ParseMaterials stores, since that method
                // lowercases every line.
                if (1 < fields.Length)
                {
                    materialName = fields[1].ToLower();
                    // A fresh part is chained on only when uugxi is true for the current one;
                    // otherwise the current part is reused and simply receives the new material.
                    if (part.uugxi())
                    {
                        part.sclna = new gtaoa(10, gtanx.mjqvr, appearFromCenter: false);
                        part = part.sclna;
                        part.sclmq = new List<Vector3>(100);
                        part.sclmr = new List<Vector3>(100);
                    }
                    ApplyMaterial(materials, part, materialName);
                }
            }
            else if (fields[0] == "g" && lineCount == 0 && 1 < fields.Length && materials.ContainsKey(fields[1].ToLower()))
            {
                materialName = fields[1].ToLower();
                if (part.uugxi())
                {
                    part.sclna = new gtaoa(10, gtanx.mjqvr, appearFromCenter: false);
                    part = part.sclna;
                    part.sclmq = new List<Vector3>(100);
                    part.sclmr = new List<Vector3>(100);
                }
                ApplyMaterial(materials, part, materialName);
            }
            else if (fields[0] == "vn")
            {
                // Negating z here and for positions flips the coordinate handedness for every
                // vertex and normal consistently.
                roapp[normalIndex++] = new Vector3(float.Parse(fields[1], CultureInfo.InvariantCulture), float.Parse(fields[2], CultureInfo.InvariantCulture), 0f - float.Parse(fields[3], CultureInfo.InvariantCulture));
            }
            else if (fields[0] == "vt")
            {
                // The v coordinate is flipped, so "vt 0.25 0.8" is stored as (0.25, 0.2).
                roapq[texCoordIndex++] = new Vector2(float.Parse(fields[1], CultureInfo.InvariantCulture), 1f - float.Parse(fields[2], CultureInfo.InvariantCulture));
            }
            else if (fields[0] == "v")
            {
                roapo[vertexIndex++] = new Vector3(float.Parse(fields[1], CultureInfo.InvariantCulture), float.Parse(fields[2], CultureInfo.InvariantCulture), 0f - float.Parse(fields[3], CultureInfo.InvariantCulture));
                // Seven fields mean x y z r g b; an eighth supplies alpha, otherwise alpha is 1.
                // The color is packed into an int by ToRgba.
                if (7 <= fields.Length)
                {
                    roapv[vertexIndex - 1] = new Color4(float.Parse(fields[4], CultureInfo.InvariantCulture), float.Parse(fields[5], CultureInfo.InvariantCulture), float.Parse(fields[6], CultureInfo.InvariantCulture), (fields.Length == 8) ? float.Parse(fields[7], CultureInfo.InvariantCulture) : float.Parse("1.0", CultureInfo.InvariantCulture)).ToRgba();
                    noVertexColors = false;
                }
            }
            else if (fields[0] == "f" || fields[0] == "fo")
            {
                // An empty part becomes a face part; a part already holding lines is left alone
                // and a new face part is chained on with the current material.
                if (part.sclmx == gtanx.mjqvr)
                {
                    part.sclmx = gtanx.mjqvs;
                    ApplyMaterial(materials, part, materialName);
                }
                else if (part.sclmx == gtanx.mjqvt)
                {
                    part.sclna = new gtaoa(10, gtanx.mjqvs, appearFromCenter: false);
                    part = part.sclna;
                    ApplyMaterial(materials, part, materialName);
                }
                // A polygon with n corners is fan-triangulated around its first corner into n-2
                // triangles. For "f 1 2 3 4", the resource branch emits (1,2,3) then (1,3,4),
                // while the file branch emits (1,3,4) then (1,2,3). Winding within each triangle
                // is the same in both branches; only the triangle order differs.
                if (4 <= fields.Length)
                {
                    string[] firstCorner = fields[1].Split(new char[1] { '/' });
                    if (isContentFromResources)
                    {
                        for (int i = 2; i <= fields.Length - 2; i++)
                        {
                            // Counts of elements read so far are passed so that negative, relative
                            // indices resolve against them.
                            AddFaceVertex(this, part, vertexIndex, texCoordIndex, normalIndex, firstCorner);
                            string[] corner = fields[i].Split(new char[1] { '/' });
                            AddFaceVertex(this, part, vertexIndex, texCoordIndex, normalIndex, corner);
                            corner = fields[i + 1].Split(new char[1] { '/' });
                            AddFaceVertex(this, part, vertexIndex, texCoordIndex, normalIndex, corner);
                        }
                    }
                    else
                    {
                        for (int i = fields.Length - 2; 2 <= i; i--)
                        {
                            AddFaceVertex(this, part, vertexIndex, texCoordIndex, normalIndex, firstCorner);
                            string[] corner = fields[i].Split(new char[1] { '/' });
                            AddFaceVertex(this, part, vertexIndex, texCoordIndex, normalIndex, corner);
                            corner = fields[i + 1].Split(new char[1] { '/' });
                            AddFaceVertex(this, part, vertexIndex, texCoordIndex, normalIndex, corner);
                        }
                    }
                }
            }
            else
            {
                // Every other keyword, including comments, o and s, is skipped.
                if (!(fields[0] == "l"))
                {
                    continue;
                }
                // Mirror of the face case: an empty part becomes a line part; a part holding faces
                // gets a new line part chained after it.
                if (part.sclmx == gtanx.mjqvr)
                {
                    part.sclmx = gtanx.mjqvt;
                    ApplyMaterial(materials, part, materialName);
                }
                else if (part.sclmx == gtanx.mjqvs)
                {
                    part.sclna = new gtaoa(10, gtanx.mjqvt, appearFromCenter: false);
                    part = part.sclna;
                    ApplyMaterial(materials, part, materialName);
                }
                // Only the first two endpoints of an l line are read. Positive 1-based indices
                // become 0-based, and negative ones count back from the vertices read so far: with
                // 10 read, -1 becomes 9.
                for (int j = 1; j <= 2; j++)
                {
                    string[] indices = fields[j].Split(new char[1] { '/' });
                    if (indices[0].Length > 0)
                    {
                        int vertex = int.Parse(indices[0]);
                        vertex = ((vertex >= 0) ? (vertex - 1) : (vertexIndex + vertex));
                        part.sclmu.Add(vertex);
                    }
                    if (1 < indices.Length && indices[1].Length > 0)
                    {
                        int texCoord = int.Parse(indices[1]);
                        texCoord = ((texCoord >= 0) ? (texCoord - 1) : (texCoordIndex + texCoord));
                        part.sclmw.Add(texCoord);
                    }
                }
            }
        }
        // Drops the color array when no vertex had a color, so consumers see null instead of
        // all-zero colors.
        if (noVertexColors && roapv != null)
        {
            roapv = null;
        }
        // Parts are finalized only after all shared arrays are complete, because each receives
        // this object.
        part = first;
        for (; part != null; part = part.sclna)
        {
            part.uugxj(this);
        }
        return first;
    }

    /// <summary>
    /// Counts the same keywords ParseModel fills; ParseModel uses lineCount to decide whether g
    /// lines switch materials.
    /// </summary>
    private void CountElements(string modelText, out int vertexCount, out int normalCount, out int texCoordCount, out int lineCount, out int faceCount)
    {
        vertexCount = 0;
        normalCount = 0;
        texCoordCount = 0;
        lineCount = 0;
        faceCount = 0;
        StringReader reader = new StringReader(modelText ?? string.Empty);
        string line;
        while ((line = ReadLogicalLine(reader)) != null)
        {
            if (line.Length < 1)
            {
                continue;
            }
            if (StartsWithKeyword(line, "vn"))
            {
                normalCount++;
                continue;
            }
            if (StartsWithKeyword(line, "vt"))
            {
                texCoordCount++;
                continue;
            }
            // StartsWithKeyword needs a space after the keyword, so "vn" and "vt" lines are never
            // also counted here.
            if (StartsWithKeyword(line, "v"))
            {
                vertexCount++;
                continue;
            }
            if (StartsWithKeyword(line, "fo") || StartsWithKeyword(line, "f"))
            {
                faceCount++;
                continue;
            }
            if (StartsWithKeyword(line, "l"))
            {
                lineCount++;
            }
        }
    }

    /// <summary>
    /// Collapses runs of spaces, tabs and carriage returns into one space, drops leading ones, and
    /// trims trailing spaces. For example, "\tv  1\t2 \r" becomes "v 1 2". The leading tab is
    /// skipped because afterSpace starts true, and a blank in the last position never emits a
    /// space. Other whitespace characters are kept as ordinary text.
    /// </summary>
    public static string ylryk(string text)
    {
        int length = text.Length;
        if (length == 0 || (length == 1 && text[0] == '\r'))
        {
            return "";
        }
        char[] buffer = new char[length];
        char[] result = null;
        bool afterSpace = true;
        int count = 0;
        unsafe
        {
            fixed (char* chars = text)
            {
                for (int i = 0; i < length; i++)
                {
                    char ch = chars[i];
                    if (ch == ' ' || ch == '\r' || ch == '\t')
                    {
                        if (!afterSpace && i < length - 1)
                        {
                            afterSpace = true;
                            buffer[count++] = ' ';
                        }
                    }
                    else
                    {
                        buffer[count++] = ch;
                        afterSpace = false;
                    }
                }
                for (; 0 < count && buffer[count - 1] == ' '; count--)
                {
                }
                // The buffer is copied only when normalization shortened the text.
                if (count < buffer.Length)
                {
                    result = new char[count];
                    Array.Copy(buffer, result, count);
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
    /// A corner is "v/vt/vn", 1-based or negative-relative. An empty slot, as in "3//5", adds
    /// nothing to that list, so the three index lists can end up with different lengths. Bad vertex
    /// or texture numbers throw through int.Parse, while an unreadable normal is just skipped.
    /// </summary>
    private static void AddFaceVertex(gtaoe model, gtaoa part, int vertexCount, int texCoordCount, int normalCount, string[] indices)
    {
        if (0 < indices[0].Length)
        {
            int vertex = int.Parse(indices[0]);
            vertex = ((vertex >= 0) ? (vertex - 1) : (vertexCount + vertex));
            part.sclmu.Add(vertex);
        }
        if (1 < indices.Length && 0 < indices[1].Length)
        {
            int texCoord = int.Parse(indices[1]);
            texCoord = ((texCoord >= 0) ? (texCoord - 1) : (texCoordCount + texCoord));
            part.sclmw.Add(texCoord);
        }
        if (2 >= indices.Length || 0 >= indices[2].Length || !int.TryParse(indices[2].Trim('\\'), out var normal))
        {
            return;
        }
        normal = ((normal >= 0) ? (normal - 1) : (normalCount + normal));
        part.sclmv.Add(normal);
    }

    /// <summary>
    /// The path is the directory of mtlFileOrString plus the mtllib arguments joined with
    /// underscores, with '/' removed and the underscore after ".mtl" dropped. With
    /// "C:\models\car.mtl" and "mtllib my car.mtl", the result is "C:\models\my_car.mtl". If no
    /// such file exists, the resource "&lt;assembly&gt;.Resources.&lt;last argument&gt;" is tried,
    /// with underscores removed and the assembly named by the text before the first dot.
    /// </summary>
    private void LoadMaterialLibrary(ref Dictionary<string, gtanz> materials, string mtlFileOrString, string[] fields)
    {
        string content = null;
        if (mtlFileOrString != null)
        {
            string[] segments = mtlFileOrString.Split('\\');
            string path = segments[0] + "\\";
            for (int i = 1; i < segments.Length - 1; i++)
            {
                path = path + segments[i] + "\\";
            }
            for (int j = 1; j < fields.Length; j++)
            {
                path = path + fields[j] + "_";
            }
            path = path.Replace("/", "").Replace(".mtl_", ".mtl");
            if (File.Exists(path))
            {
                content = File.ReadAllText(path);
            }
            else
            {
                segments = mtlFileOrString.Split('.');
                Assembly assembly = Assembly.Load(segments[0]);
                string name = assembly.GetName().Name + ".Resources." + fields[fields.Length - 1];
                using (Stream stream = assembly.GetManifestResourceStream(name.Replace("_", "")))
                {
                    if (stream != null)
                    {
                        int length = (int)stream.Length;
                        byte[] bytes = new byte[length];
                        stream.Read(bytes, 0, length);
                        content = Encoding.ASCII.GetString(bytes);
                    }
                }
            }
        }
        // Runs even when no content was found, so at least a default material ends up stored under
        // the empty name.
        ParseMaterials(ref materials, mtlFileOrString, content);
    }

    /// <summary>
    /// The material being built is stored when the next newmtl starts and once more at the end.
    /// Anything set before the first newmtl therefore lands under the empty name, and a repeated
    /// name keeps its later definition. Each line's errors are swallowed, so a bad line loses only
    /// its own setting.
    /// </summary>
    private void ParseMaterials(ref Dictionary<string, gtanz> materials, string mtlFileOrString, string content)
    {
        gtanz material = new gtanz(RenderingEngineBase.hnqcz(), null);
        string name = "";
        if (content != null)
        {
            char[] lineSeparator = new char[1] { '\n' };
            char[] fieldSeparator = new char[1] { ' ' };
            string[] lines = content.Split(lineSeparator);
            foreach (string line in lines)
            {
                try
                {
                    // Lowercasing applies to the whole line, texture file names included.
                    string[] fields = ylryk(line).ToLower().Split(fieldSeparator);
                    if (fields[0] == "newmtl")
                    {
                        if (materials.ContainsKey(name))
                        {
                            materials[name] = material;
                        }
                        else
                        {
                            materials.Add(name, material);
                        }
                        material = new gtanz(RenderingEngineBase.hnqcz(), null);
                        name = fields[1].ToLower();
                    }
                    else if (fields[0] == "map_kd" || ((fields[0] == "map_kd" || fields[0] == "map_d") && string.IsNullOrEmpty(material.iljyh.flmyp)))
                    {
                        if (1 < fields.Length && !string.IsNullOrWhiteSpace(fields[fields.Length - 1]))
                        {
                            material.iljyh = new gtany(mtlFileOrString, fields);
                        }
                    }
                    else if (fields[0] == "map_bump")
                    {
                        if (1 < fields.Length && !string.IsNullOrWhiteSpace(fields[fields.Length - 1]))
                        {
                            material.iljyj = true;
                            material.iljyl = new gtany(mtlFileOrString, fields);
                        }
                    }
                    else if (fields[0] != "transparency")
                    {
                        if (fields[0] == "double_sided_transparency")
                        {
                            // Sets RGB from three 0..1 values scaled by 255, keeping the existing
                            // alpha.
                            material.iljyg.cwyhl = ColorRD.FromArgb((int)material.iljyg.cwyhl.A, (int)(255f * float.Parse(fields[1], CultureInfo.InvariantCulture)), (int)(255f * float.Parse(fields[2], CultureInfo.InvariantCulture)), (int)(255f * float.Parse(fields[3], CultureInfo.InvariantCulture)));
                        }
                        else if (fields[0] == "diffuse_back_color")
                        {
                            material.iljyg.cwyho = ColorRD.FromArgb(255, (int)(255f * float.Parse(fields[1], CultureInfo.InvariantCulture)), (int)(255f * float.Parse(fields[2], CultureInfo.InvariantCulture)), (int)(255f * float.Parse(fields[3], CultureInfo.InvariantCulture)));
                        }
                        else if (fields[0] == "diffuse_back_color")
                        {
                            material.iljyg.cwyhm = ColorRD.FromArgb(255, (int)(255f * float.Parse(fields[1], CultureInfo.InvariantCulture)), (int)(255f * float.Parse(fields[2], CultureInfo.InvariantCulture)), (int)(255f * float.Parse(fields[3], CultureInfo.InvariantCulture)));
                        }
                        else if (fields[0] == "diffuse_back_transparency")
                        {
                            // Alpha is stored inverted: a value of 0.25 gives 255 - 63.75,
                            // truncated to 191.
                            material.iljyg.cwyhl = ColorRD.FromArgb((int)(255f - 255f * float.Parse(fields[1], CultureInfo.InvariantCulture)), material.iljyg.cwyhl);
                        }
                        else if (fields[0] == "diffuse_alpha")
                        {
                            // Alpha is stored directly: 0.5 gives 127 after truncation.
                            material.iljyg.cwyhl = ColorRD.FromArgb((int)(255f * float.Parse(fields[1], CultureInfo.InvariantCulture)), material.iljyg.cwyhl);
                        }
                        else if (fields[0] == "diffuse_specular_level")
                        {
                            material.iljyg.cwyhn = float.Parse(fields[1], CultureInfo.InvariantCulture);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }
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
    /// When only a bump texture exists, or it names the same file as the diffuse one, it is moved
    /// into the diffuse slot. This edits the dictionary entry, so later parts using the name see
    /// the moved state. New texture objects are created on every call, one per part.
    /// </summary>
    private void ApplyMaterial(Dictionary<string, gtanz> materials, gtaoa part, string materialName)
    {
        if (materials.ContainsKey(materialName))
        {
            gtanz material = materials[materialName];
            if (!string.IsNullOrEmpty(material.iljyl.flmyp) && (string.IsNullOrEmpty(material.iljyh.flmyp) || IsSameTexture(material.iljyh, material.iljyl)))
            {
                material.iljyh = material.iljyl;
                material.iljyl = new gtany(null, null);
            }
            part.sclmt.iljyg = material.iljyg;
            // iljyk is set when the material flag is already true, or when a bump map is present
            // and the cwyhl alpha is 0.
            part.sclmt.iljyk = material.iljyk || (material.iljyj && material.iljyg.cwyhl.A == 0);
            part.sclmt.iljyh = material.iljyh;
            part.sclmt.iljyi = CreateTexture(material.iljyh);
            part.sclmt.iljyl = material.iljyl;
            part.sclmt.iljym = CreateTexture(material.iljyl);
            part.sclnd = material.iljyj;
            // sclnc is set only for parts without a bump map whose cwyhl or cwyho color has alpha
            // below 255.
            part.sclnc = !part.sclnd && (material.iljyg.cwyhl.A < byte.MaxValue || material.iljyg.cwyho.A < byte.MaxValue);
        }
        else
        {
            // An unknown name gets the default color and no textures; iljyh and iljyl keep
            // whatever they held.
            part.sclmt.iljyg = RenderingEngineBase.hnqcz();
            part.sclmt.iljyi = null;
            part.sclmt.iljym = null;
        }
    }

    /// <summary>
    /// Texture entries with no fields never count as the same, even when both are empty.
    /// </summary>
    private static bool IsSameTexture(gtany texture, gtany other)
    {
        if (texture.flmyq == null || texture.flmyq.Length == 0 || other.flmyq == null || other.flmyq.Length == 0)
        {
            return false;
        }
        return string.Equals(GetTextureKey(texture), GetTextureKey(other), StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Joins the fields after the keyword, removes the option words "-s " and "-bm " but not their
    /// values, and turns '/' into '\'. So "map_bump -bm 1 tex/a.png" gives "1 tex\a.png". Repeated
    /// ".." pairs are collapsed until none remain.
    /// </summary>
    private static string GetTextureKey(gtany texture)
    {
        string key = "";
        for (int i = 1; i < texture.flmyq.Length; i++)
        {
            key = key + texture.flmyq[i] + " ";
        }
        key = ylryk(key).Replace("-s ", "").Replace("-bm ", "").Replace('/', '\\');
        while (key.Contains("..\\.."))
        {
            key = key.Replace("..\\..", "..\\");
        }
        return key;
    }

    /// <summary>
    /// Returns null when no file is named or no image could be loaded; the Image is disposed on
    /// leaving the block, after gtanp has been constructed from it.
    /// </summary>
    private gtass CreateTexture(gtany texture)
    {
        if (string.IsNullOrEmpty(texture.flmyp))
        {
            return null;
        }
        using (Image image = ylrys(texture.flmyp, texture.flmyq))
        {
            if (image != null)
            {
                return new gtanp(image, sclir: false);
            }
        }
        return null;
    }

    /// <summary>
    /// Builds the image path from the fields after the keyword, joined by spaces. A relative path
    /// is prefixed with the directory of sourcePath after '/', "..", doubled backslashes and "\.\"
    /// have been stripped, then normalized by ylryk. If no file exists, the embedded resource
    /// "&lt;assembly&gt;.Resources.&lt;last field&gt;" is tried with spaces removed. Any exception
    /// yields null.
    /// </summary>
    internal static Image ylrys(string sourcePath, string[] fields)
    {
        Image image = null;
        if (sourcePath != null)
        {
            string path = "";
            for (int i = 1; i < fields.Length; i++)
            {
                path = path + fields[i] + " ";
            }
            if (!Path.IsPathRooted(path))
            {
                string[] segments = sourcePath.Split('\\');
                string directory = segments[0] + "\\";
                for (int j = 1; j < segments.Length - 1; j++)
                {
                    directory = directory + segments[j] + "\\";
                }
                directory = directory.Replace("/", "").Replace("..", "").Replace("\\\\", "")
                    .Replace("\\.\\", "\\");
                path = ylryk(directory + path);
            }
            try
            {
                if (File.Exists(path))
                {
                    image = Image.FromFile(path);
                }
                else
                {
                    string[] segments = sourcePath.Split('.');
                    Assembly assembly = Assembly.Load(segments[0]);
                    string name = assembly.GetName().Name + ".Resources" + "." + fields[fields.Length - 1];
                    using (Stream stream = assembly.GetManifestResourceStream(name.Replace(" ", "")))
                    {
                        if (stream != null)
                        {
                            image = Image.FromStream(stream);
                        }
                    }
                }
            }
            catch (Exception)
            {
                image = null;
            }
        }
        return image;
    }

    /// <summary>
    /// Shared separator arrays for newline, space, slash, backslash and dot.
    /// </summary>
    public static char[] roapx = new char[] { '\n' };

    public static char[] roapy = new char[] { ' ' };

    public static char[] roapz = new char[] { '/' };

    public static char[] roaqa = new char[] { '\\' };

    public static char[] roaqb = new char[] { '.' };
}
