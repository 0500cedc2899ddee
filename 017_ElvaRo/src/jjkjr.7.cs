/*
 * Turns embedded effect resources into Direct3D9 effects and turns point lists into triangle-list
 * vertex arrays for thick lines. mtqjn loads either a precompiled effect or source compiled with a
 * Macro array, of the kind mtqjp builds from three counts; mtqjo checks one count array against
 * another element by element. The line builders share one scheme: each segment becomes a quad of
 * two triangles, six vertices, offset by half the line width to both sides of the segment's angle.
 * mtqjq joins consecutive points into a polyline, mtqjr takes points as separate pairs, and mtqjs
 * takes pairs and adds round fans at the ends. Each builder has a form that writes an int color
 * into jjkjt vertices, and mtqjq and mtqjr also have a form that writes one float per segment into
 * jjkju vertices.
 */
using System;
using System.IO;
using SharpDX;
using SharpDX.Direct3D9;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

internal partial class jjkjr : ElvaRo.RenderingEngine.RenderingEngineBase
{
    /// <summary>
    /// Looks up the effect as a manifest resource of the executing assembly and creates it on the
    /// mtqfk device. With usePrecompiled set, the resource named by precompiledFileName is loaded
    /// as is and the macros are not used; otherwise the resource named by effectFileName is
    /// compiled with the macros first. compiledEffect receives the stream the effect was created
    /// from, so the caller can keep the compiled bytes.
    /// </summary>
    private Effect mtqjn(string effectFileName, out string errors, Macro[] macros, out Stream compiledEffect, bool usePrecompiled, string precompiledFileName)
    {
        errors = string.Empty;
        compiledEffect = null;
        ShaderFlags shaderFlags = ShaderFlags.None;
        // The same flags value is passed to the compiler and to effect creation on both paths.
        shaderFlags |= ShaderFlags.EnableBackwardsCompatibility;
        // Resource names are built from the namespace of mtqcj's runtime type, then the string
        // from jjkxj.mudtt(3151), then the file name; both paths use the same prefix.
        string resourceNamespace = this.mtqcj.GetType().Namespace;
        if (usePrecompiled)
        {
            string precompiledResourceName = resourceNamespace + jjkxj.mudtt(3151) + precompiledFileName;
            Stream precompiledStream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(precompiledResourceName);
            // The precompiled stream is not disposed here; after the effect is created from it, it
            // is handed back through compiledEffect.
            Effect result = Effect.FromStream(this.mtqfk, precompiledStream, null, null, null, shaderFlags);
            compiledEffect = precompiledStream;
            return result;
        }
        string sourceResourceName = resourceNamespace + jjkxj.mudtt(3151) + effectFileName;
        using (Stream sourceStream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(sourceResourceName))
        {
            // If no resource matches the source name, control falls through to the null return
            // with compiledEffect still null.
            if (sourceStream != null)
            {
                // The macros are applied while the source is preprocessed, so one source file can
                // yield different effects for different macro sets.
                using (EffectCompiler effectCompiler = EffectCompiler.FromStream(sourceStream, macros, null, shaderFlags))
                {
                    compiledEffect = effectCompiler.CompileEffect(shaderFlags);
                }
                // A null compiled stream also leads to the null return.
                if (compiledEffect != null)
                {
                    return Effect.FromStream(this.mtqfk, compiledEffect, null, null, null, shaderFlags);
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Returns true when every entry of required is no greater than the entry at the same index in
    /// available, and false when either array is null or any required entry is larger. An empty
    /// required array gives true. For example, available {4, 2, 8} with required {4, 1, 8} gives
    /// true, while required {5} gives false at index 0.
    /// </summary>
    private bool mtqjo(int[] available, int[] required)
    {
        if (available == null || required == null)
        {
            return false;
        }
        // Only the length of required bounds the loop, so available must have at least as many
        // entries or the indexing throws.
        int count = required.Length;
        for (int i = 0; i < count; i++)
        {
            if (required[i] > available[i])
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Builds twelve preprocessor macros from the first three entries of counts, laying out
    /// consecutive register blocks that start at index 34. Each of the three groups first defines
    /// its count as a number. It then defines two, three or four names whose values are the string
    /// from jjkxj.mudtt(3290) followed by a register index, and each of those blocks advances the
    /// index by the group's count.
    /// </summary>
    private Macro[] mtqjp(int[] counts)
    {
        Macro[] macros = new Macro[12];
        int registerIndex = 34;
        // counts must have at least three entries; later entries are not read.
        int firstCount = counts[0];
        // A count below 1, negative values included, is raised to 1, so every block occupies at
        // least one register and no two names get the same index.
        if (firstCount < 1)
        {
            firstCount = 1;
        }
        macros[0].Name = jjkxj.mudtt(3237);
        macros[0].Definition = firstCount.ToString();
        macros[1].Name = jjkxj.mudtt(3297);
        // The block starts at the current index; the step that follows reserves count registers
        // for it before the next name is placed.
        macros[1].Definition = jjkxj.mudtt(3290) + registerIndex.ToString();
        registerIndex += firstCount;
        macros[2].Name = jjkxj.mudtt(3292);
        macros[2].Definition = jjkxj.mudtt(3290) + registerIndex.ToString();
        registerIndex += firstCount;
        int secondCount = counts[1];
        if (secondCount < 1)
        {
            secondCount = 1;
        }
        macros[3].Name = jjkxj.mudtt(3890);
        macros[3].Definition = secondCount.ToString();
        macros[4].Name = jjkxj.mudtt(3870);
        macros[4].Definition = jjkxj.mudtt(3290) + registerIndex.ToString();
        registerIndex += secondCount;
        macros[5].Name = jjkxj.mudtt(3956);
        macros[5].Definition = jjkxj.mudtt(3290) + registerIndex.ToString();
        registerIndex += secondCount;
        macros[6].Name = jjkxj.mudtt(4013);
        macros[6].Definition = jjkxj.mudtt(3290) + registerIndex.ToString();
        registerIndex += secondCount;
        int thirdCount = counts[2];
        if (thirdCount < 1)
        {
            thirdCount = 1;
        }
        macros[7].Name = jjkxj.mudtt(3975);
        macros[7].Definition = thirdCount.ToString();
        macros[8].Name = jjkxj.mudtt(4077);
        macros[8].Definition = jjkxj.mudtt(3290) + registerIndex.ToString();
        registerIndex += thirdCount;
        macros[9].Name = jjkxj.mudtt(4044);
        macros[9].Definition = jjkxj.mudtt(3290) + registerIndex.ToString();
        registerIndex += thirdCount;
        macros[10].Name = jjkxj.mudtt(3631);
        macros[10].Definition = jjkxj.mudtt(3290) + registerIndex.ToString();
        registerIndex += thirdCount;
        macros[11].Name = jjkxj.mudtt(3587);
        macros[11].Definition = jjkxj.mudtt(3290) + registerIndex.ToString();
        registerIndex += thirdCount;
        // Example: counts {2, 3, 0} places the first group's blocks at 34 and 36. The second
        // group's blocks go to 38, 41 and 44. The third group, clamped to 1, gets 47, 48, 49 and
        // 50. In general the blocks span 2*first + 3*second + 4*third registers from 34.
        return macros;
    }

    /// <summary>
    /// Builds vertices for a connected polyline: segment i runs from points[i] to points[i+1], or
    /// from the last kept point when points[i] lies within the tolerance of it. Returns null for
    /// fewer than two points, else six vertices per segment. Each segment's quad is computed one
    /// iteration ahead, in the next variables, and reused unless the segment must be restarted.
    /// </summary>
    private jjkjt[] mtqjq(PointFloat[] points, float lineWidth, jjkmw pattern, int patternLength, jjkmx joinStyle, jjkna capStyle, int color, int[] colors = null)
    {
        int pointCount = points.Length;
        if (pointCount < 2)
        {
            return null;
        }
        int segmentCount = pointCount - 1;
        // Two triangles of three vertices per segment; for example, 5 points give 4 segments and
        // 24 vertices.
        jjkjt[] vertices = new jjkjt[segmentCount * 2 * 3];
        PointFloat start = default(PointFloat);
        PointFloat startLeft = default(PointFloat);
        PointFloat startRight = default(PointFloat);
        PointFloat end = default(PointFloat);
        PointFloat endLeft = default(PointFloat);
        PointFloat endRight = default(PointFloat);
        PointFloat nextStartRight = default(PointFloat);
        PointFloat nextEnd = default(PointFloat);
        PointFloat nextStart = default(PointFloat);
        PointFloat nextStartLeft = default(PointFloat);
        PointFloat nextEndLeft = default(PointFloat);
        PointFloat nextEndRight = default(PointFloat);
        float angle = 0f;
        float nextAngle = 0f;
        // Each side gets half the width, so a width of 4 puts the edges 2 units from the center
        // line.
        float halfWidth = lineWidth / 2f;
        int vertexIndex = 0;
        float tolerance = 1f;
        PointFloat lastPoint = default(PointFloat);

        // Set when points[i] falls within tolerance of lastPoint; it makes the current segment be
        // rebuilt from lastPoint instead of taking the precomputed next values, and it is cleared
        // once used.
        bool restartSegment = false;
        for (int i = 0; i < segmentCount; i++)
        {
            if (i == 0)
            {
                lastPoint = points[0];
            }
            else
            {
                // A point within 1 unit of the last kept point, on both X and Y, does not start a
                // segment; that segment starts at the last kept point instead.
                if (points[i].X >= lastPoint.X - tolerance && points[i].X <= lastPoint.X + tolerance && points[i].Y >= lastPoint.Y - tolerance && points[i].Y <= lastPoint.Y + tolerance)
                {
                    restartSegment = true;
                }
                else
                {
                    lastPoint = points[i];
                }
            }
            bool isLast = i == segmentCount - 1;
            // Example: points (0,0), (10,0), (10.5,0.5), (20,0). Segment 0 is built here from
            // (0,0) to (10,0). Segment 1 reuses the precomputed quad from (10,0) to (10.5,0.5). At
            // i = 2, the point (10.5,0.5) is within 1 of (10,0), so segment 2 is built here from
            // (10,0) to (20,0) rather than from (10.5,0.5).
            if (i == 0 || restartSegment)
            {
                start = lastPoint;
                end = points[i + 1];
                restartSegment = false;
                // If start and end coincide, angle keeps its previous value, or 0 for the first
                // segment, so the offsets stay defined and the quad collapses to a zero-area strip
                // across the point.
                if (start.X != end.X || start.Y != end.Y)
                {
                    angle = RenderingEngineBase.mttvc(start.X, start.Y, end.X, end.Y);
                }
                // The left edge is offset by halfWidth at angle minus cfPI_Per2 and the right edge
                // at angle plus cfPI_Per2; start and end get the same offset, so each quad has
                // sides parallel to the segment.
                float offsetX = halfWidth * (float)Math.Cos((double)(angle - cfPI_Per2));
                float offsetY = halfWidth * (float)Math.Sin((double)(angle - cfPI_Per2));
                startLeft.X = start.X + offsetX;
                startLeft.Y = start.Y + offsetY;
                endLeft.X = end.X + offsetX;
                endLeft.Y = end.Y + offsetY;
                offsetX = halfWidth * (float)Math.Cos((double)(angle + cfPI_Per2));
                offsetY = halfWidth * (float)Math.Sin((double)(angle + cfPI_Per2));
                startRight.X = start.X + offsetX;
                startRight.Y = start.Y + offsetY;
                endRight.X = end.X + offsetX;
                endRight.Y = end.Y + offsetY;
            }
            else
            {
                // Takes over the quad computed in the previous iteration for points[i] to
                // points[i+1], so this segment starts exactly where the previous one ended.
                angle = nextAngle;
                start = nextStart;
                end = nextEnd;
                startLeft = nextStartLeft;
                endLeft = nextEndLeft;
                startRight = nextStartRight;
                endRight = nextEndRight;
            }
            // The last segment has no following point, so nothing is precomputed for it.
            if (!isLast)
            {
                // Starting the next segment at the current end keeps consecutive quads meeting on
                // the same center point.
                nextStart = end;
                nextEnd = points[i + 2];
                // When the following segment has zero length, it keeps the current angle.
                if (nextEnd.X == nextStart.X && nextStart.Y == nextEnd.Y)
                {
                    nextAngle = angle;
                }
                else
                {
                    nextAngle = RenderingEngineBase.mttvc(nextStart.X, nextStart.Y, nextEnd.X, nextEnd.Y);
                }
                float offsetX = halfWidth * (float)Math.Cos((double)(nextAngle - cfPI_Per2));
                float offsetY = halfWidth * (float)Math.Sin((double)(nextAngle - cfPI_Per2));
                nextStartLeft.X = nextStart.X + offsetX;
                nextStartLeft.Y = nextStart.Y + offsetY;
                nextEndLeft.X = nextEnd.X + offsetX;
                nextEndLeft.Y = nextEnd.Y + offsetY;
                offsetX = halfWidth * (float)Math.Cos((double)(nextAngle + cfPI_Per2));
                offsetY = halfWidth * (float)Math.Sin((double)(nextAngle + cfPI_Per2));
                nextStartRight.X = nextStart.X + offsetX;
                nextStartRight.Y = nextStart.Y + offsetY;
                nextEndRight.X = nextEnd.X + offsetX;
                nextEndRight.Y = nextEnd.Y + offsetY;
            }
            // A non-null colors array replaces color segment by segment and needs at least
            // pointCount - 1 entries.
            if (colors != null)
            {
                color = colors[i];
            }
            // The six vertices form the triangles (startLeft, endRight, startRight) and
            // (startLeft, endLeft, endRight), which together cover the quad split along its
            // diagonal from startLeft to endRight.
            vertices[vertexIndex].mtpzo = startLeft.X;
            vertices[vertexIndex].mtpzp = startLeft.Y;
            vertices[vertexIndex].mtpzj = color;
            vertexIndex++;
            vertices[vertexIndex].mtpzo = endRight.X;
            vertices[vertexIndex].mtpzp = endRight.Y;
            vertices[vertexIndex].mtpzj = color;
            vertexIndex++;
            vertices[vertexIndex].mtpzo = startRight.X;
            vertices[vertexIndex].mtpzp = startRight.Y;
            vertices[vertexIndex].mtpzj = color;
            vertexIndex++;
            vertices[vertexIndex].mtpzo = startLeft.X;
            vertices[vertexIndex].mtpzp = startLeft.Y;
            vertices[vertexIndex].mtpzj = color;
            vertexIndex++;
            vertices[vertexIndex].mtpzo = endLeft.X;
            vertices[vertexIndex].mtpzp = endLeft.Y;
            vertices[vertexIndex].mtpzj = color;
            vertexIndex++;
            vertices[vertexIndex].mtpzo = endRight.X;
            vertices[vertexIndex].mtpzp = endRight.Y;
            vertices[vertexIndex].mtpzj = color;
            vertexIndex++;
        }
        // Trims the array to the number of vertices written, segmentCount * 6.
        Array.Resize<jjkjt>(ref vertices, vertexIndex);
        return vertices;
    }

    /// <summary>
    /// Uses the same polyline geometry, tolerance and restart handling as the color form, but each
    /// vertex carries its segment's values[i] in mtpzn instead of a color; values must have at
    /// least pointCount - 1 entries.
    /// </summary>
    private jjkju[] mtqjq(PointFloat[] points, float lineWidth, jjkmw pattern, int patternLength, jjkmx joinStyle, jjkna capStyle, float[] values)
    {
        int pointCount = points.Length;
        if (pointCount < 2)
        {
            return null;
        }
        int segmentCount = pointCount - 1;
        jjkju[] vertices = new jjkju[segmentCount * 2 * 3];
        PointFloat start = default(PointFloat);
        PointFloat startLeft = default(PointFloat);
        PointFloat startRight = default(PointFloat);
        PointFloat end = default(PointFloat);
        PointFloat endLeft = default(PointFloat);
        PointFloat endRight = default(PointFloat);
        PointFloat nextStartRight = default(PointFloat);
        PointFloat nextEnd = default(PointFloat);
        PointFloat nextStart = default(PointFloat);
        PointFloat nextStartLeft = default(PointFloat);
        PointFloat nextEndLeft = default(PointFloat);
        PointFloat nextEndRight = default(PointFloat);
        float angle = 0f;
        float nextAngle = 0f;
        float halfWidth = lineWidth / 2f;
        int vertexIndex = 0;
        float tolerance = 1f;
        PointFloat lastPoint = default(PointFloat);
        bool restartSegment = false;
        for (int i = 0; i < segmentCount; i++)
        {
            if (i == 0)
            {
                lastPoint = points[0];
            }
            else
            {
                if (points[i].X >= lastPoint.X - tolerance && points[i].X <= lastPoint.X + tolerance && points[i].Y >= lastPoint.Y - tolerance && points[i].Y <= lastPoint.Y + tolerance)
                {
                    restartSegment = true;
                }
                else
                {
                    lastPoint = points[i];
                }
            }
            bool isLast = i == segmentCount - 1;
            if (i == 0 || restartSegment)
            {
                start = lastPoint;
                end = points[i + 1];
                restartSegment = false;
                if (start.X != end.X || start.Y != end.Y)
                {
                    angle = RenderingEngineBase.mttvc(start.X, start.Y, end.X, end.Y);
                }
                float offsetX = halfWidth * (float)Math.Cos((double)(angle - cfPI_Per2));
                float offsetY = halfWidth * (float)Math.Sin((double)(angle - cfPI_Per2));
                startLeft.X = start.X + offsetX;
                startLeft.Y = start.Y + offsetY;
                endLeft.X = end.X + offsetX;
                endLeft.Y = end.Y + offsetY;
                offsetX = halfWidth * (float)Math.Cos((double)(angle + cfPI_Per2));
                offsetY = halfWidth * (float)Math.Sin((double)(angle + cfPI_Per2));
                startRight.X = start.X + offsetX;
                startRight.Y = start.Y + offsetY;
                endRight.X = end.X + offsetX;
                endRight.Y = end.Y + offsetY;
            }
            else
            {
                angle = nextAngle;
                start = nextStart;
                end = nextEnd;
                startLeft = nextStartLeft;
                endLeft = nextEndLeft;
                startRight = nextStartRight;
                endRight = nextEndRight;
            }
            if (!isLast)
            {
                nextStart = end;
                nextEnd = points[i + 2];
                if (nextEnd.X == nextStart.X && nextStart.Y == nextEnd.Y)
                {
                    nextAngle = angle;
                }
                else
                {
                    nextAngle = RenderingEngineBase.mttvc(nextStart.X, nextStart.Y, nextEnd.X, nextEnd.Y);
                }
                float offsetX = halfWidth * (float)Math.Cos((double)(nextAngle - cfPI_Per2));
                float offsetY = halfWidth * (float)Math.Sin((double)(nextAngle - cfPI_Per2));
                nextStartLeft.X = nextStart.X + offsetX;
                nextStartLeft.Y = nextStart.Y + offsetY;
                nextEndLeft.X = nextEnd.X + offsetX;
                nextEndLeft.Y = nextEnd.Y + offsetY;
                offsetX = halfWidth * (float)Math.Cos((double)(nextAngle + cfPI_Per2));
                offsetY = halfWidth * (float)Math.Sin((double)(nextAngle + cfPI_Per2));
                nextStartRight.X = nextStart.X + offsetX;
                nextStartRight.Y = nextStart.Y + offsetY;
                nextEndRight.X = nextEnd.X + offsetX;
                nextEndRight.Y = nextEnd.Y + offsetY;
            }
            vertices[vertexIndex].mtpzo = startLeft.X;
            vertices[vertexIndex].mtpzp = startLeft.Y;
            // All six vertices of segment i share values[i], so the value is constant along a
            // segment and changes only where segments meet.
            vertices[vertexIndex].mtpzn = values[i];
            vertexIndex++;
            vertices[vertexIndex].mtpzo = endRight.X;
            vertices[vertexIndex].mtpzp = endRight.Y;
            vertices[vertexIndex].mtpzn = values[i];
            vertexIndex++;
            vertices[vertexIndex].mtpzo = startRight.X;
            vertices[vertexIndex].mtpzp = startRight.Y;
            vertices[vertexIndex].mtpzn = values[i];
            vertexIndex++;
            vertices[vertexIndex].mtpzo = startLeft.X;
            vertices[vertexIndex].mtpzp = startLeft.Y;
            vertices[vertexIndex].mtpzn = values[i];
            vertexIndex++;
            vertices[vertexIndex].mtpzo = endLeft.X;
            vertices[vertexIndex].mtpzp = endLeft.Y;
            vertices[vertexIndex].mtpzn = values[i];
            vertexIndex++;
            vertices[vertexIndex].mtpzo = endRight.X;
            vertices[vertexIndex].mtpzp = endRight.Y;
            vertices[vertexIndex].mtpzn = values[i];
            vertexIndex++;
        }
        Array.Resize<jjkju>(ref vertices, vertexIndex);
        return vertices;
    }

    /// <summary>
    /// Builds separate thick segments from points taken two at a time, points[0] to points[1],
    /// points[2] to points[3] and so on, with no joining between pairs and no tolerance check.
    /// Returns null for fewer than two points.
    /// </summary>
    private jjkjt[] mtqjr(PointFloat[] points, float lineWidth, jjkmw pattern, int patternLength, jjkmx joinStyle, jjkna capStyle, int color, int[] colors = null)
    {
        int pointCount = points.Length;
        if (pointCount < 2)
        {
            return null;
        }
        int segmentCount = pointCount - 1;
        jjkjt[] vertices = new jjkjt[segmentCount * 2 * 3];
        PointFloat start = default(PointFloat);
        PointFloat startLeft = default(PointFloat);
        PointFloat startRight = default(PointFloat);
        PointFloat end = default(PointFloat);
        PointFloat endLeft = default(PointFloat);
        PointFloat endRight = default(PointFloat);
        float angle = 0f;
        float halfWidth = lineWidth / 2f;
        int vertexIndex = 0;
        // i advances by 2 while the bound is pointCount - 1, so an odd trailing point is skipped;
        // 5 points give the pairs (0,1) and (2,3), the same as 4 points do.
        for (int i = 0; i < segmentCount; i += 2)
        {
            start = points[i];
            end = points[i + 1];
            // A zero-length pair keeps the angle of the previous pair, or 0 for the first pair.
            if (start.X != end.X || start.Y != end.Y)
            {
                angle = RenderingEngineBase.mttvc(start.X, start.Y, end.X, end.Y);
            }
            float offsetX = halfWidth * (float)Math.Cos((double)(angle - cfPI_Per2));
            float offsetY = halfWidth * (float)Math.Sin((double)(angle - cfPI_Per2));
            startLeft.X = start.X + offsetX;
            startLeft.Y = start.Y + offsetY;
            endLeft.X = end.X + offsetX;
            endLeft.Y = end.Y + offsetY;
            offsetX = halfWidth * (float)Math.Cos((double)(angle + cfPI_Per2));
            offsetY = halfWidth * (float)Math.Sin((double)(angle + cfPI_Per2));
            startRight.X = start.X + offsetX;
            startRight.Y = start.Y + offsetY;
            endRight.X = end.X + offsetX;
            endRight.Y = end.Y + offsetY;
            if (colors != null)
            {
                // The color comes from the entry for the pair's first point, so colors is indexed
                // by point and the entries at odd indexes are not read.
                color = colors[i];
            }
            vertices[vertexIndex].mtpzo = startLeft.X;
            vertices[vertexIndex].mtpzp = startLeft.Y;
            vertices[vertexIndex].mtpzj = color;
            vertexIndex++;
            vertices[vertexIndex].mtpzo = endRight.X;
            vertices[vertexIndex].mtpzp = endRight.Y;
            vertices[vertexIndex].mtpzj = color;
            vertexIndex++;
            vertices[vertexIndex].mtpzo = startRight.X;
            vertices[vertexIndex].mtpzp = startRight.Y;
            vertices[vertexIndex].mtpzj = color;
            vertexIndex++;
            vertices[vertexIndex].mtpzo = startLeft.X;
            vertices[vertexIndex].mtpzp = startLeft.Y;
            vertices[vertexIndex].mtpzj = color;
            vertexIndex++;
            vertices[vertexIndex].mtpzo = endLeft.X;
            vertices[vertexIndex].mtpzp = endLeft.Y;
            vertices[vertexIndex].mtpzj = color;
            vertexIndex++;
            vertices[vertexIndex].mtpzo = endRight.X;
            vertices[vertexIndex].mtpzp = endRight.Y;
            vertices[vertexIndex].mtpzj = color;
            vertexIndex++;
        }
        return vertices;
    }

    /// <summary>
    /// Uses the same pairwise geometry as the color form, writing the values entry of each pair's
    /// first point into mtpzn for all six of its vertices.
    /// </summary>
    private jjkju[] mtqjr(PointFloat[] points, float lineWidth, jjkmw pattern, int patternLength, jjkmx joinStyle, jjkna capStyle, float[] values)
    {
        int pointCount = points.Length;
        if (pointCount < 2)
        {
            return null;
        }
        int segmentCount = pointCount - 1;
        jjkju[] vertices = new jjkju[segmentCount * 2 * 3];
        PointFloat start = default(PointFloat);
        PointFloat startLeft = default(PointFloat);
        PointFloat startRight = default(PointFloat);
        PointFloat end = default(PointFloat);
        PointFloat endLeft = default(PointFloat);
        PointFloat endRight = default(PointFloat);
        float angle = 0f;
        float halfWidth = lineWidth / 2f;
        int vertexIndex = 0;
        for (int i = 0; i < segmentCount; i += 2)
        {
            start = points[i];
            end = points[i + 1];
            if (start.X != end.X || start.Y != end.Y)
            {
                angle = RenderingEngineBase.mttvc(start.X, start.Y, end.X, end.Y);
            }
            float offsetX = halfWidth * (float)Math.Cos((double)(angle - cfPI_Per2));
            float offsetY = halfWidth * (float)Math.Sin((double)(angle - cfPI_Per2));
            startLeft.X = start.X + offsetX;
            startLeft.Y = start.Y + offsetY;
            endLeft.X = end.X + offsetX;
            endLeft.Y = end.Y + offsetY;
            offsetX = halfWidth * (float)Math.Cos((double)(angle + cfPI_Per2));
            offsetY = halfWidth * (float)Math.Sin((double)(angle + cfPI_Per2));
            startRight.X = start.X + offsetX;
            startRight.Y = start.Y + offsetY;
            endRight.X = end.X + offsetX;
            endRight.Y = end.Y + offsetY;
            vertices[vertexIndex].mtpzo = startLeft.X;
            vertices[vertexIndex].mtpzp = startLeft.Y;
            vertices[vertexIndex].mtpzn = values[i];
            vertexIndex++;
            vertices[vertexIndex].mtpzo = endRight.X;
            vertices[vertexIndex].mtpzp = endRight.Y;
            vertices[vertexIndex].mtpzn = values[i];
            vertexIndex++;
            vertices[vertexIndex].mtpzo = startRight.X;
            vertices[vertexIndex].mtpzp = startRight.Y;
            vertices[vertexIndex].mtpzn = values[i];
            vertexIndex++;
            vertices[vertexIndex].mtpzo = startLeft.X;
            vertices[vertexIndex].mtpzp = startLeft.Y;
            vertices[vertexIndex].mtpzn = values[i];
            vertexIndex++;
            vertices[vertexIndex].mtpzo = endLeft.X;
            vertices[vertexIndex].mtpzp = endLeft.Y;
            vertices[vertexIndex].mtpzn = values[i];
            vertexIndex++;
            vertices[vertexIndex].mtpzo = endRight.X;
            vertices[vertexIndex].mtpzp = endRight.Y;
            vertices[vertexIndex].mtpzn = values[i];
            vertexIndex++;
        }
        return vertices;
    }

    /// <summary>
    /// Builds thick segments from point pairs, with a round fan at each pair's start and one more
    /// at the end of the last pair. Vertices carry per-point colors, so each line shades from its
    /// start color to its end color. In this builder, color comes before capStyle in the parameter
    /// list.
    /// </summary>
    private jjkjt[] mtqjs(PointFloat[] points, float lineWidth, jjkmw pattern, int patternLength, jjkmx joinStyle, int color, jjkna capStyle, int[] colors)
    {
        int pointCount = points.Length;
        int defaultColor = color;
        // A colors array that is null, or that does not hold exactly one entry per point, is
        // replaced by one filled with color, so colors can be indexed by point below.
        if (colors == null || colors.Length != pointCount)
        {
            colors = new int[pointCount];
            for (int i = 0; i < pointCount; i++)
            {
                colors[i] = defaultColor;
            }
        }
        float halfWidth = lineWidth / 2f;
        // The color fill runs before this check, so fewer than two points still return null.
        if (pointCount < 2)
        {
            return null;
        }
        // Fan resolution grows with the square root of twice the width: width 8 gives 4 + 2*4 = 12
        // slices, width 1 gives 4 + 2*1 = 6, and width 0 gives 4.
        int circleSegments = 4 + 2 * (int)Math.Sqrt(lineWidth + lineWidth);
        SharpDX.Vector2 unitVector = new SharpDX.Vector2(1f, 0f);
        Matrix scaling = Matrix.Scaling(halfWidth, halfWidth, 0f);
        Matrix rotation = Matrix.Identity;
        SharpDX.Vector2[] circle = new SharpDX.Vector2[circleSegments];
        // circle[j] is (1, 0) rotated by j * 2π / circleSegments and scaled to halfWidth; the
        // rotation is set after it is used, so circle[0] uses the identity and lies at (halfWidth,
        // 0).
        for (int j = 0; j < circleSegments; j++)
        {
            circle[j] = unitVector;
            circle[j] = SharpDX.Vector2.TransformCoordinate(circle[j], rotation * scaling);
            rotation = Matrix.RotationZ((j + 1) * 2f * 3.1415927f / circleSegments);
        }
        // One line per pair of points; an odd last point is ignored.
        int lineCount = pointCount / 2;
        // Leaves room for two triangles per line, one fan per line and one extra fan for the final
        // end: with 4 points and 6 slices, lineCount is 2 and the size is (4 + 3*6) * 3 = 66
        // vertices, exactly what the loop writes.
        jjkjt[] vertices = new jjkjt[(lineCount * 2 + (lineCount + 1) * circleSegments) * 3];
        PointFloat start = default(PointFloat);
        PointFloat startLeft = default(PointFloat);
        PointFloat startRight = default(PointFloat);
        PointFloat end = default(PointFloat);
        PointFloat endLeft = default(PointFloat);
        PointFloat endRight = default(PointFloat);
        float angle = 0f;
        int vertexIndex = 0;
        int startColor = 0;
        int endColor = 0;
        for (int k = 0; k < lineCount; k++)
        {
            start = points[k * 2];
            end = points[k * 2 + 1];
            startColor = colors[k * 2];
            endColor = colors[k * 2 + 1];
            // The start fan is made of triangles from the start point to each pair of adjacent
            // circle points, all in the start color.
            for (int l = 0; l < circleSegments; l++)
            {
                vertices[vertexIndex].mtpzo = start.X;
                vertices[vertexIndex].mtpzp = start.Y;
                vertices[vertexIndex].mtpzj = startColor;
                vertexIndex++;
                vertices[vertexIndex].mtpzo = start.X + circle[l].X;
                vertices[vertexIndex].mtpzp = start.Y + circle[l].Y;
                vertices[vertexIndex].mtpzj = startColor;
                vertexIndex++;
                // The last slice wraps to circle[0] to close the disc.
                int nextIndex = l + 1;
                if (l == circleSegments - 1)
                {
                    nextIndex = 0;
                }
                vertices[vertexIndex].mtpzo = start.X + circle[nextIndex].X;
                vertices[vertexIndex].mtpzp = start.Y + circle[nextIndex].Y;
                vertices[vertexIndex].mtpzj = startColor;
                vertexIndex++;
            }
            // A zero-length pair keeps the previous angle, or 0 for the first pair.
            if (start.X != end.X || start.Y != end.Y)
            {
                angle = RenderingEngineBase.mttvc(start.X, start.Y, end.X, end.Y);
            }
            float offsetX = halfWidth * (float)Math.Cos((double)(angle - cfPI_Per2));
            float offsetY = halfWidth * (float)Math.Sin((double)(angle - cfPI_Per2));
            startLeft.X = start.X + offsetX;
            startLeft.Y = start.Y + offsetY;
            endLeft.X = end.X + offsetX;
            endLeft.Y = end.Y + offsetY;
            offsetX = halfWidth * (float)Math.Cos((double)(angle + cfPI_Per2));
            offsetY = halfWidth * (float)Math.Sin((double)(angle + cfPI_Per2));
            startRight.X = start.X + offsetX;
            startRight.Y = start.Y + offsetY;
            endRight.X = end.X + offsetX;
            endRight.Y = end.Y + offsetY;
            // The quad's start vertices take startColor and its end vertices take endColor, so the
            // color is interpolated along the line.
            vertices[vertexIndex].mtpzo = startLeft.X;
            vertices[vertexIndex].mtpzp = startLeft.Y;
            vertices[vertexIndex].mtpzj = startColor;
            vertexIndex++;
            vertices[vertexIndex].mtpzo = endRight.X;
            vertices[vertexIndex].mtpzp = endRight.Y;
            vertices[vertexIndex].mtpzj = endColor;
            vertexIndex++;
            vertices[vertexIndex].mtpzo = startRight.X;
            vertices[vertexIndex].mtpzp = startRight.Y;
            vertices[vertexIndex].mtpzj = startColor;
            vertexIndex++;
            vertices[vertexIndex].mtpzo = startLeft.X;
            vertices[vertexIndex].mtpzp = startLeft.Y;
            vertices[vertexIndex].mtpzj = startColor;
            vertexIndex++;
            vertices[vertexIndex].mtpzo = endLeft.X;
            vertices[vertexIndex].mtpzp = endLeft.Y;
            vertices[vertexIndex].mtpzj = endColor;
            vertexIndex++;
            vertices[vertexIndex].mtpzo = endRight.X;
            vertices[vertexIndex].mtpzp = endRight.Y;
            vertices[vertexIndex].mtpzj = endColor;
            vertexIndex++;
            // Only the last line's end point gets a fan; the ends of earlier lines are rounded
            // only where the next pair starts at the same point.
            if (k == lineCount - 1)
            {
                for (int m = 0; m < circleSegments; m++)
                {
                    vertices[vertexIndex].mtpzo = end.X;
                    vertices[vertexIndex].mtpzp = end.Y;
                    vertices[vertexIndex].mtpzj = endColor;
                    vertexIndex++;
                    vertices[vertexIndex].mtpzo = end.X + circle[m].X;
                    vertices[vertexIndex].mtpzp = end.Y + circle[m].Y;
                    vertices[vertexIndex].mtpzj = endColor;
                    vertexIndex++;
                    int nextIndex = m + 1;
                    if (m == circleSegments - 1)
                    {
                        nextIndex = 0;
                    }
                    vertices[vertexIndex].mtpzo = end.X + circle[nextIndex].X;
                    vertices[vertexIndex].mtpzp = end.Y + circle[nextIndex].Y;
                    vertices[vertexIndex].mtpzj = endColor;
                    vertexIndex++;
                }
            }
        }
        return vertices;
    }
}
