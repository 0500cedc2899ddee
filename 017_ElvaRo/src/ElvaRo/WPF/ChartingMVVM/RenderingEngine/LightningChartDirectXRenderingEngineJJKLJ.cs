/*
 * Creates and registers textures, selects and feeds shader effects, trims leading geometry from
 * shapes, and draws check boxes for a DirectX 11 rendering engine. Every texture-creating path
 * ends in the private four-argument mtqig overload, which checks the device and size, builds a
 * dynamic Texture2D, wraps it in jjklo and registers it with mttfk.mttqv to get the index it
 * returns. The current effect lives in mtqef. mudvq swaps it for one of six held effects, chosen
 * by mtrju and a name, and copies the old effect's mtqsd items into the new one. The mudvr
 * overloads forward shader variables to mtqef and do nothing while it is null. The check box
 * geometry is cached in mtrkp and reused across calls.
 */
using System;
using SharpDX;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using SharpDX.Mathematics.Interop;
using ElvaRo;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingDefinitions.Messages;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.ChartingMVVM;

namespace ElvaRo.WPF.ChartingMVVM.RenderingEngine
{
    /// <summary>
    /// DirectX 11 specific rendering engine
    /// </summary>
    internal partial class LightningChartDirectXRenderingEngine : RenderingEngineBase, jjknq
    {
        /// <summary>
        /// Computes the unit normal of the triangle whose vertices start at the given index.
        /// </summary>
        /// <param name="vertices">Vertex array (positions from 'index' to 'index + 2' are used).</param>
        /// <param name="index">Index of the first triangle vertex.</param>
        /// <returns>Normalized normal vector.</returns>
        private Vector3 mtqih(ref jjkjc[] vertices, int index)
        {
            // The normal comes from the cross product of the two edges that leave the first
            // vertex, so its direction follows the winding order of the three vertices. The caller
            // must make sure index + 2 is inside the array.
            Vector3 origin = vertices[index].mtpzl;
            Vector3 edge1 = new Vector3(
                vertices[index + 1].mtpzl.X - origin.X,
                vertices[index + 1].mtpzl.Y - origin.Y,
                vertices[index + 1].mtpzl.Z - origin.Z);
            Vector3 edge2 = new Vector3(
                vertices[index + 2].mtpzl.X - origin.X,
                vertices[index + 2].mtpzl.Y - origin.Y,
                vertices[index + 2].mtpzl.Z - origin.Z);
            // Cross(edge1, edge2) points away from the side on which the vertices run
            // counter-clockwise. Swapping the second and third vertices flips the sign.
            return Vector3.Normalize(Vector3.Cross(edge1, edge2));
        }

        public override int mudyk(int width, int height)
        {
            // Passes straight through to mudyl, so both overrides give the same kind of registered
            // texture index.
            return mudyl(width, height);
        }

        /// <summary>
        /// Creates a texture of the given size and registers it.
        /// </summary>
        /// <param name="width">Texture width</param>
        /// <param name="height">Texture height</param>
        /// <returns>Texture index.</returns>
        public override int mudyl(int width, int height)
        {
            // mtrqs supplies the Texture2D for this size. The wrapper is registered as it comes
            // back, and the returned value is the index mttfk hands out.
            Texture2D texture = this.mtrqs(width, height);
            jjklo wrapper = new jjklo(this, texture, false);
            return mttfk.mttqv(wrapper, true);
        }

        /// <summary>
        /// Create new texture where the color depends on whether the pixel value is true or false.
        /// </summary>
        /// <param name="pixels">Booleans are directly mapped to pixels (FALSE = transparent pixel; TRUE = non-transparent pixel).</param>
        /// <param name="color">Color for TRUE values (only: ARGB values used)</param>
        /// <param name="geometry">Texture geometry (only: Width and Height values used)</param>
        /// <returns>Texture index. Negative value indicates an error.</returns>
        public override int mtqig(bool[] pixels, ColorRD color, RectangleRD geometry)
        {
            // A null mask is refused with the same -1 error value that the byte overload uses.
            if (pixels == null)
                return -1;

            // The geometry values are truncated toward zero, so a width of 15.9 becomes 15. Only
            // Width and Height are read.
            int width = (int)geometry.Width;
            int height = (int)geometry.Height;
            // The buffer size follows the mask length, not width * height, so the caller must pass
            // a mask with exactly width * height entries in row order.
            int count = pixels.Length;

            // Four bytes per pixel. New byte arrays start at zero, so every false pixel stays with
            // all channels and alpha at zero.
            byte[] bytes = new byte[count * 4];

            byte alpha = color.A;
            byte red = color.R;
            byte green = color.G;
            byte blue = color.B;

            color.mtssf();
            for (int j = 0; j < count; j++)
            {
                if (pixels[j])
                {
                    // Pixel j takes bytes 4j through 4j+3. For example, j = 3 writes bytes 12, 13,
                    // 14 and 15.
                    int i = 4 * j;
                    // Note: little-endian style BGRA is used
                    bytes[i + 0] = blue; //B
                    bytes[i + 1] = green; //G
                    bytes[i + 2] = red; //R
                    bytes[i + 3] = alpha; //A
                }
            }

            // Goes on to the byte-array overload, which fixes the texture alpha factor at 255, so
            // transparency comes only from the per-pixel alpha bytes.
            return mtqig(bytes, width, height);
        }

        /// <summary>
        /// Create new texture from byte array.
        /// </summary>
        /// <param name="pixels">Input array with interleaved pixel channel values.</param>
        /// <param name="width">Texture width</param>
        /// <param name="height">Texture height</param>
        /// <returns>Texture index. Negative value indicates an error.</returns>
        public override int mtqig(byte[] pixels, int width, int height)
        {
            // An alpha of 255 makes the wrapper's mtsar factor 1.0, so pixel data is used without
            // extra fading.
            return this.mtqig(pixels, width, height, 255);
        }

        /// <summary>
        /// Create new texture from byte array with given transparency and optional colors.
        /// </summary>
        /// <param name="pixels">Input array with interleaved pixel channel values.</param>
        /// <param name="width">Texture width</param>
        /// <param name="height">Texture height</param>
        /// <param name="alpha">Texture transparency in [0 - 255] where 255 = opaque.</param>
        /// <param name="colors">Optional color array.</param>
        /// <returns>Texture index. Negative value indicates an error.</returns>
        private int mtqig(byte[] pixels, int width, int height, int alpha, ColorRD[] colors = null)
        {
            // mudzv gives the largest side length allowed. Each dimension is checked against it
            // separately.
            int maxSize = this.mudzv();

            // Each failed check takes the same path: a warning message goes out through mttun and
            // -1 is returned, and no texture is created. A 0 x 10 request, or any request while
            // the device mtrfd is null, ends here.
            if (this.mtrfd == null || width <= 0 || height <= 0 || (width > maxSize || height > maxSize))
            {
                this.mttun(MessageSeverity.Warning, EngineMessageType.TextureCreateError,
                           jjkvg.mttqg(EngineMessageType.TextureCreateError), jjkxj.mudtt(7419), this, null, DateTime.Now);
                return -1;
            }

            jjklo a_Texture;
            try
            {
                Texture2DDescription a_TextureDesc = new Texture2DDescription();
                a_TextureDesc.ArraySize = 1;
                a_TextureDesc.BindFlags = BindFlags.ShaderResource;
                a_TextureDesc.CpuAccessFlags = CpuAccessFlags.Write;
                a_TextureDesc.OptionFlags = ResourceOptionFlags.None;
                a_TextureDesc.MipLevels = 1;
                // With a color array the texels are single-channel unsigned bytes, and mttws gives
                // the wrapper the colors those values are read against. Without one, the engine's
                // own format mtrff is used.
                a_TextureDesc.Format = (colors != null) ? Format.R8_UInt : this.mtrff;
                a_TextureDesc.SampleDescription.Count = 1;
                a_TextureDesc.SampleDescription.Quality = 0;
                // Dynamic usage together with CPU write access lets mtqky put the pixel bytes into
                // the texture after it has been created. Only one mip level and one array slice
                // are made.
                a_TextureDesc.Usage = ResourceUsage.Dynamic;
                a_TextureDesc.Width = width;
                a_TextureDesc.Height = height;

                Texture2D a_Tex = new Texture2D(this.mtrfd, a_TextureDesc);
                a_Texture = new jjklo(this, a_Tex, false);
                // The wrapper gets its colors and owning engine set before mtqky uploads the pixel
                // array.
                this.mttws(a_Texture, colors);
                a_Texture.mtpzy = this;
                this.mtqky(a_Texture, pixels);
                a_Texture.mttzr = 1.0f;
                a_Texture.mttzs = 1.0f;
                // The 0–255 alpha is scaled to 0.0–1.0. For example, 128 gives about 0.502.
                a_Texture.mtsar = alpha / 255.0f;
            }
            catch (SharpDXException a_ex)
            {
                this.mttun(MessageSeverity.Warning, EngineMessageType.TextureCreateError, jjkvg.mttqg(EngineMessageType.TextureCreateError), jjkxj.mudtt(7936) + a_ex, this, null, DateTime.Now);
                return -1;
            }

            // Registration happens only after the texture has been fully set up, so a failed
            // creation never takes an index.
            return mttfk.mttqv(a_Texture, true);
        }

        /// <summary>
        /// Create new texture from input values.
        /// </summary>
        /// <param name="source">Input values or null.</param>
        /// <param name="alpha">Texture transparency in [0 - 255] where 255 = opaque.</param>
        /// <returns>Texture index. Negative value indicates an error.</returns>
        public override int mtqig(jjknp source, int alpha)
        {
            // A null source gives -1 without any warning message, unlike the size checks in the
            // worker overload.
            if (source != null)
            {
                SizeFloat size = source.mtuoq();
                // The size is truncated to whole pixels. If muedl returns a color array, the
                // texture is created in the single-channel R8_UInt format.
                return this.mtqig(source.muedk(true), (int)size.Width, (int)size.Height, alpha, source.muedl());
            }

            return -1;
        }

        public override void mudvm()
        {
            // Begins work on the current effect, then raises mtrjv. mudvn undoes both, so calls
            // must come in pairs. The counter moves even when no effect is set.
            if (mtqef != null)
                mtqef.mtzlc();
            mtrjv++;
        }

        public override void mudvo(int index)
        {
            if (mtqef != null)
                mtqef.mueco(index);
        }

        public override void mudvs()
        {
            if (mtqef != null)
                mtqef.muecm();
        }

        public override void mudvn()
        {
            if (mtqef != null)
                mtqef.mtzld();
            // Lowers the counter that mudvm raised. An unpaired call leaves mtrjv off by one.
            mtrjv--;
        }

        public override void mudvp()
        {
            if (mtqef != null)
                mtqef.muecp();
        }

        public override bool muebe()
        {
            // Reports false whenever no effect is set, otherwise the effect's own mtqud flag.
            return (mtqef != null && mtqef.mtqud);
        }

        public override void mudvj(object effect)
        {
            // Any object that is not a jjkkq throws InvalidCastException here. Null is accepted
            // and turns off all the forwarding methods below.
            mtqef = (jjkkq)effect;
        }

        public override void mudvq(string effectName)
        {
            // The name is stored even when it matches none of the pairs below, and in that case
            // mtqef stays as it was.
            mtrmd = effectName;
            // mtrju picks which pair of held effects can be chosen. The same name does nothing
            // under a different flag.
            if (mtrju == EffectFlags.BasicEffect)
            {
                if (mtrmd == jjkxj.mudtt(8011))
                {
                    // Before switching, every item in the current effect's mtqsd is handed to the
                    // target through mtqtt, so settings carry over. Nothing is copied when the
                    // target is already current or no effect is set.
                    if (mtqef != mtrjm && mtqef != null)
                    {
                        foreach (object item in mtqef.mtqsd)
                        {
                            mtrjm.mtqtt(item);
                        }
                    }
                    mtqef = mtrjm;
                }
                else if (mtrmd == jjkxj.mudtt(8120))
                {
                    if (mtqef != mtrjn && mtqef != null)
                    {
                        foreach (object item in mtqef.mtqsd)
                        {
                            mtrjn.mtqtt(item);
                        }
                    }
                    mtqef = mtrjn;
                }
            }
            else if (mtrju == EffectFlags.BlurEffect)
            {
                // Same carry-over and switch as the basic pair, but between mtrjq and mtrjr.
                if (mtrmd == jjkxj.mudtt(8078))
                {
                    if (mtqef != mtrjq && mtqef != null)
                    {
                        foreach (object item in mtqef.mtqsd)
                        {
                            mtrjq.mtqtt(item);
                        }
                    }
                    mtqef = mtrjq;
                }
                else if (mtrmd == jjkxj.mudtt(8089))
                {
                    if (mtqef != mtrjr && mtqef != null)
                    {
                        foreach (object item in mtqef.mtqsd)
                        {
                            mtrjr.mtqtt(item);
                        }
                    }
                    mtqef = mtrjr;
                }
            }
            else if (mtrju == EffectFlags.PersistentIntensityEffect)
            {
                // Same carry-over and switch as the basic pair, but between mtrjs and mtrjt.
                if (mtrmd == jjkxj.mudtt(8087))
                {
                    if (mtqef != mtrjs && mtqef != null)
                    {
                        foreach (object item in mtqef.mtqsd)
                        {
                            mtrjs.mtqtt(item);
                        }
                    }
                    mtqef = mtrjs;
                }
                else if (mtrmd == jjkxj.mudtt(8177))
                {
                    if (mtqef != mtrjt && mtqef != null)
                    {
                        foreach (object item in mtqef.mtqsd)
                        {
                            mtrjt.mtqtt(item);
                        }
                    }
                    mtqef = mtrjt;
                }
            }
        }

        /// <summary>
        /// Set shader variable using a texture
        /// </summary>
        /// <param name="name">Shader variable name</param>
        /// <param name="textureIndex">Texture index</param>
        public override void mtqgz(string name, int textureIndex)
        {
            // The index is looked up in mttfk. An entry that is not a jjklo reaches the effect as
            // null.
            if (mtqef != null)
                mtqef.mtqtt(name, mttfk.mttqx(textureIndex) as jjklo);
        }

        /// <summary>
        /// Set shader variable using a matrix
        /// </summary>
        /// <param name="name">Shader variable name</param>
        /// <param name="value">Matrix</param>
        public override void mudvr(string name, SharpDX.Matrix value)
        {
            if (mtqef != null)
                mtqef.mtqtt(name, value);
        }

        /// <summary>
        /// Set shader variable using a 3D vector
        /// </summary>
        /// <param name="name">Shader variable name</param>
        /// <param name="value">3D vector</param>
        public override void mudvr(string name, SharpDX.Vector3 value)
        {
            if (mtqef != null)
                mtqef.mtqtt(name, value);
        }

        /// <summary>
        /// Set shader variable to boolean state
        /// </summary>
        /// <param name="name">Shader variable name</param>
        /// <param name="value">Boolean state</param>
        public override void mudvr(string name, bool value)
        {
            if (mtqef != null)
                mtqef.mtqtt(name, value);
        }

        /// <summary>
        /// Set shader variable to int32 state
        /// </summary>
        /// <param name="name">Shader variable name</param>
        /// <param name="value">Int32 state</param>
        public override void mudvr(string name, int value)
        {
            if (mtqef != null)
            {
                // Three names get special handling here; all other names go straight to mtqtt.
                if (jjkxj.mudtt(7682) == name)
                {
                    // Negative values for this name and the next are dropped without any message.
                    if (0 <= value)
                    {
                        mtqef.mtqtz(value);
                    }
                }
                else if (jjkxj.mudtt(7710) == name)
                {
                    if (0 <= value)
                    {
                        mtqef.mtqua(value);
                    }
                }
                else if (jjkxj.mudtt(7788) == name)
                {
                    // This name first makes mtrjs the current effect, copying the old effect's
                    // items into it as mudvq does, and then passes the value to mtqtz. Negative
                    // values are not filtered in this case.
                    if (mtqef != mtrjs && mtqef != null)
                    {
                        foreach (object item in mtqef.mtqsd)
                        {
                            mtrjs.mtqtt(item);
                        }
                    }
                    mtqef = mtrjs;
                    mtqef.mtqtz(value);
                }
                else
                {
                    mtqef.mtqtt(name, value);
                }
            }
        }

        /// <summary>
        /// Set shader variable using a single precision value
        /// </summary>
        /// <param name="name">Shader variable name</param>
        /// <param name="value">Single precision floating point value</param>
        public override void mudvr(string name, float value)
        {
            if (mtqef != null)
                mtqef.mtqtt(name, value);
        }

        /// <summary>
        /// Set shader variable using a single color
        /// </summary>
        /// <param name="name">Shader variable name</param>
        /// <param name="value">Color</param>
        public override void mudvr(string name, SharpDX.Color4 value)
        {
            if (mtqef != null)
                mtqef.mtqtt(name, new RawColor4(value.Red, value.Green, value.Blue, value.Alpha));
        }

        /// <summary>
        ///  Set generic shader variable using an object
        /// </summary>
        /// <param name="name">Shader variable name</param>
        /// <param name="value">Structure matching the shader variable in type and size.</param>
        public override void mudvr<T>(string name, T value)
        {
            // The value goes through unchanged, so its layout must match the shader variable as
            // the summary requires.
            if (mtqef != null)
                mtqef.mtqtt(name, value);
        }

        /// <summary>
        /// Remove polygons, line(s) and point(s) from left/beginning of the shape, modified polys are also updated.
        /// </summary>
        /// <param name="shapeObject">Targeted shape</param>
        /// <param name="threshold">Threshold</param>
        public override void mueap(jjksk shapeObject, float threshold)
        {
            // Only jjklc shapes are handled; anything else returns without a change. Exactly one
            // vertex array is trimmed: mtrac, then mtqzt, then mtqzv, whichever is first non-null.
            jjklc shape = shapeObject as jjklc;
            if (shape == null) return;
            PrimitiveTopology topology = shape.mtran;
            if (shape.mtrac != null)
            {
                PointFloat[] points = shape.mtrac;
                int len = points.Length;
                int ONE = 0;
                // Counts leading points whose X is strictly greater than the threshold and stops
                // at the first one that is not. For X = [5, 4, 1, 6] and threshold 3, ONE is 2 and
                // [1, 6] remains.
                for (int i = 0; i < len; i++)
                {
                    if (!(points[i].X > threshold)) break;
                    ONE++;
                }
                int REMAIN = len - ONE;
                shape.mtrac = new PointFloat[REMAIN];
                Array.Copy(points, ONE, shape.mtrac, 0, REMAIN);
                jjkld s = shape as jjkld;
                // For a jjkld, the int array mtrbl is trimmed by the same count, so it stays lined
                // up with the points. It must be at least as long as mtrac.
                if (s != null)
                {
                    int[] t = s.mtrbl;
                    s.mtrbl = new int[REMAIN];
                    Array.Copy(t, ONE, s.mtrbl, 0, REMAIN);
                }
            }
            else if (shape.mtqzt != null)
            {
                jjkjh[] data = shape.mtqzt;
                int len = data.Length;
                int ONE = 0;
                if (topology == PrimitiveTopology.PointList
                    || topology == PrimitiveTopology.LineList
                    || topology == PrimitiveTopology.LineStrip)
                {
                    for (int i = 0; i < len; i++)
                    {
                        if (!(data[i].mtpzo > threshold)) break;
                        ONE++;
                    }
                    // In a line list, vertices go in pairs. If ONE is 3 it is lowered to 2, so the
                    // start of the pair that is only half above the threshold is kept.
                    if (topology == PrimitiveTopology.LineList && (ONE % 2) != 0) //keep line list vertices in pairs
                        ONE--;
                    int REMAIN = len - ONE;
                    jjkjh[] newdata = new jjkjh[REMAIN];
                    Array.Copy(data, ONE, newdata, 0, REMAIN);

                    shape.mtqzt = newdata;
                }
                else
                {
                    // Every topology not matched above is treated as triangles. A triangle is
                    // removed only if all three vertices are above the threshold. With 9 vertices
                    // where only the first triangle qualifies, ONE is 1 and the 6 vertices from
                    // index 3 on are kept.
                    int DivideBY3 = data.Length;
                    int divided = DivideBY3 / 3;
                    for (int i = 0; i < divided; i++)
                    {
                        if (!(data[i * 3].mtpzo > threshold && data[i * 3 + 1].mtpzo > threshold && data[i * 3 + 2].mtpzo > threshold))
                            break;
                        ONE++;
                    }
                    int REMAIN = DivideBY3 - ONE * 3;
                    jjkjh[] newdata = new jjkjh[REMAIN];
                    Array.Copy(data, ONE * 3, newdata, 0, REMAIN);
                    shape.mtqzt = newdata;
                }
                // The vertex count field mtrao is set to the new array length, so it matches what
                // is left.
                shape.mtrao = shape.mtqzt.Length;
            }
            else if (shape.mtqzv != null)
            {
                jjkje[] data = shape.mtqzv;
                int len = data.Length;
                int ONE = 0;
                if (topology == PrimitiveTopology.PointList
                    || topology == PrimitiveTopology.LineList
                    || topology == PrimitiveTopology.LineStrip)
                {
                    for (int i = 0; i < len; i++)
                    {
                        if (!(data[i].mtpzo > threshold)) break;
                        ONE++;
                    }
                    if (topology == PrimitiveTopology.LineList && (ONE % 2) != 0) //keep line list vertices in pairs
                        ONE--;
                    int REMAIN = len - ONE;
                    jjkje[] newdata = new jjkje[REMAIN];
                    Array.Copy(data, ONE, newdata, 0, REMAIN);
                    shape.mtqzv = newdata;
                }
                else if (topology == PrimitiveTopology.LineListWithAdjacency)
                {
                    // Adjacency line lists go in groups of four vertices. A group is removed only
                    // when all four are above the threshold. Leftover vertices past the last full
                    // group are never removed.
                    int XDivide4 = data.Length / 4;
                    for (int i = 0; i < XDivide4; i++)
                    {
                        if (!(data[(i * 4) + 0].mtpzo > threshold &&
                              data[(i * 4) + 1].mtpzo > threshold &&
                              data[(i * 4) + 2].mtpzo > threshold &&
                              data[(i * 4) + 3].mtpzo > threshold)) break;
                        ONE++;
                    }

                    int REMAIN = data.Length - (ONE * 4);
                    jjkje[] newdata = new jjkje[REMAIN];
                    Array.Copy(data, ONE * 4, newdata, 0, REMAIN);
                    shape.mtqzv = newdata;
                }
                else
                {
                    int DivideBY3 = data.Length;
                    int divide = DivideBY3 / 3;
                    for (int i = 0; i < divide; i++)
                    {
                        if (!(data[i * 3].mtpzo > threshold && data[i * 3 + 1].mtpzo > threshold && data[i * 3 + 2].mtpzo > threshold))
                            break;
                        ONE++;
                    }
                    int REMAIN = DivideBY3 - ONE * 3;
                    jjkje[] newdata = new jjkje[REMAIN];
                    Array.Copy(data, ONE * 3, newdata, 0, REMAIN);
                    shape.mtqzv = newdata;
                }
                shape.mtrao = shape.mtqzv.Length;
            }
            else if (shape.mtqzy != null)
            {
                // A shape whose only vertex array is mtqzy cannot be trimmed and throws, so muect
                // is not reached.
                throw new Exception(jjkxj.mudtt(7806));
            }
            // muect runs after every successful trim, including one that removed nothing.
            shape.muect();
        }

        /// <summary>
        /// Remove polygons, line(s) and point(s) below the threshold from the beginning of the shape.
        /// </summary>
        /// <param name="shapeObject">Targeted shape</param>
        /// <param name="threshold">Threshold</param>
        public override void mueaq(jjksk shapeObject, float threshold)
        {
            // Mirror of mueap that drops leading geometry strictly below the threshold instead of
            // above it. Shape checks and array priority are the same.
            jjklc shape = shapeObject as jjklc;
            if (shape == null) return;
            PrimitiveTopology topology = shape.mtran;
            if (shape.mtrac != null)
            {
                PointFloat[] points = shape.mtrac;
                int len = points.Length;
                int ONE = 0;
                // For X = [1, 2, 5, 0] and threshold 3, ONE is 2 and [5, 0] remains. The trailing
                // 0 stays because counting stops at the first value not below the threshold.
                for (int i = 0; i < len; i++)
                {
                    if (!(points[i].X < threshold)) break;
                    ONE++;
                }
                int REMAIN = len - ONE;
                shape.mtrac = new PointFloat[REMAIN];
                Array.Copy(points, ONE, shape.mtrac, 0, REMAIN);
                jjkld s = shape as jjkld;
                if (s != null)
                {
                    int[] t = s.mtrbl;
                    s.mtrbl = new int[REMAIN];
                    Array.Copy(t, ONE, s.mtrbl, 0, REMAIN);
                }
            }
            else if (shape.mtqzt != null)
            {
                jjkjh[] data = shape.mtqzt;
                int len = data.Length;
                int ONE = 0;
                if (topology == PrimitiveTopology.PointList
                    || topology == PrimitiveTopology.LineList
                    || topology == PrimitiveTopology.LineStrip)
                {
                    for (int i = 0; i < len; i++)
                    {
                        if (!(data[i].mtpzo < threshold)) break;
                        ONE++;
                    }
                    // The pair rule is the same as in mueap: an odd count is lowered by one.
                    if (topology == PrimitiveTopology.LineList && (ONE % 2) != 0) //keep line list vertices in pairs
                        ONE--;
                    int REMAIN = len - ONE;
                    // As in the method above, the vertex count field is reset after trimming.
                    shape.mtqzt = new jjkjh[REMAIN];
                    Array.Copy(data, ONE, shape.mtqzt, 0, REMAIN);
                }
                else if (topology == PrimitiveTopology.TriangleList)
                {
                    // In this array only TriangleList is trimmed by whole triangles. Other
                    // topologies leave mtqzt as it was, and mtrao is still reset below.
                    int DivideBY3 = data.Length;
                    int divided = DivideBY3 / 3;
                    for (int i = 0; i < divided; i++)
                    {
                        if (!(data[i * 3].mtpzo < threshold && data[i * 3 + 1].mtpzo < threshold && data[i * 3 + 2].mtpzo < threshold))
                            break;
                        ONE++;
                    }
                    int REMAIN = DivideBY3 - ONE * 3;
                    shape.mtqzt = new jjkjh[REMAIN];
                    Array.Copy(data, ONE * 3, shape.mtqzt, 0, REMAIN);
                }
                shape.mtrao = shape.mtqzt.Length;
            }
            else if (shape.mtqzv != null)
            {
                jjkje[] data = shape.mtqzv;
                int len = data.Length;
                int ONE = 0;
                if (topology == PrimitiveTopology.PointList
                    || topology == PrimitiveTopology.LineList
                    || topology == PrimitiveTopology.LineStrip)
                {
                    for (int i = 0; i < len; i++)
                    {
                        if (!(data[i].mtpzo < threshold)) break;
                        ONE++;
                    }
                    if (topology == PrimitiveTopology.LineList && (ONE % 2) != 0) //keep line list vertices in pairs
                        ONE--;
                    int REMAIN = len - ONE;
                    shape.mtqzv = new jjkje[REMAIN];
                    Array.Copy(data, ONE, shape.mtqzv, 0, REMAIN);
                }
                else if (topology == PrimitiveTopology.TriangleList)
                {
                    int divided = len / 3;
                    for (int i = 0; i < divided; i++)
                    {
                        if (!(data[i * 3].mtpzo < threshold && data[i * 3 + 1].mtpzo < threshold && data[i * 3 + 2].mtpzo < threshold))
                            break;
                        ONE++;
                    }
                    int REMAIN = len - ONE * 3;
                    shape.mtqzv = new jjkje[REMAIN];
                    Array.Copy(data, ONE * 3, shape.mtqzv, 0, REMAIN);
                }
                else if (topology == PrimitiveTopology.LineListWithAdjacency)
                {
                    int XDivide4 = len / 4;
                    for (int i = 0; i < XDivide4; i++)
                    {
                        // A group of four is removed only if all four vertices are below the
                        // threshold. With 10 vertices where the first two groups qualify, ONE is 2
                        // and the last 2 vertices remain.
                        if (!(data[(i * 4) + 0].mtpzo < threshold &&
                              data[(i * 4) + 1].mtpzo < threshold &&
                              data[(i * 4) + 2].mtpzo < threshold &&
                              data[(i * 4) + 3].mtpzo < threshold)) break;
                        ONE++;
                    }

                    int REMAIN = len - (ONE * 4);
                    jjkje[] newdata = new jjkje[REMAIN];
                    Array.Copy(data, ONE * 4, newdata, 0, REMAIN);
                    shape.mtqzv = newdata;
                }
                shape.mtrao = shape.mtqzv.Length;
            }
            else if (shape.mtqzy != null)
            {
                // As in mueap, an mtqzy-only shape throws before muect is called.
                throw new Exception(jjkxj.mudtt(7756));
            }
            shape.muect();
        }

        public override void mudvg()
        {
        }

        public override void mudzf()
        {
        }

        public override void mttdk()
        {
            // Starts from the description of the current depth-stencil state, or from a default
            // one if none exists yet, so only depth writing changes.
            DepthStencilStateDescription description = new DepthStencilStateDescription();
            if (mtrem != null)
                description = mtrem.Description;
            // Depth writing is turned fully on in the description. All the other fields copied
            // from the old state stay as they were.
            description.DepthWriteMask = DepthWriteMask.All;
            // The description has already been read, so mtrem can now be handed to mttqz before it
            // is replaced.
            RenderingEngineBase.mttqz(ref mtrem);
            mtrem = mtrrn(lhkma.mtrvr, description);
            // The new state is bound with stencil reference 0, and the render targets from mtree
            // are bound again afterward.
            mtred.OutputMerger.SetDepthStencilState(mtrem, 0);
            mtred.OutputMerger.SetRenderTargets(mtree);
        }

        public override void mtthe(ref object item)
        {
            // Passes the reference straight to jjksk.mttrk, so any reset of the caller's variable
            // comes from there.
            jjksk.mttrk(ref item);
        }

        public override void mtqiu(ref object item)
        {
            // A non-disposable item becomes null before reaching mttqz. The ref goes to a local,
            // so the caller's item variable is not changed by this method.
            IDisposable disposable = item as IDisposable;
            RenderingEngineBase.mttqz(ref disposable);
        }

        public override void mueaj(object texture)
        {
            // Only jjklo wrappers are affected. Any other object, or null, is ignored.
            jjklo wrapper = texture as jjklo;
            if (wrapper != null)
                wrapper.mtsav(false);
        }

        public override void mttkn(ref jjksx item)
        {
            // Disposes the item and clears the caller's variable, so a second call with it does
            // nothing.
            if (item != null)
            {
                item.Dispose();
                item = null;
            }
        }

        public override void mttkn(int id)
        {
            // The base class handles the id first. The check below then releases any of the three
            // cached objects tied to that id.
            base.mttkn(id);
            // Negative ids skip the cached-object pass. While mtrme is set, nested or concurrent
            // calls also skip it instead of waiting.
            if (0 <= id && !mtrme)
            {
                bool lockTaken = false;
                // mtrme is set only after the lock has been entered and is cleared in finally, so
                // an exception while disposing cannot leave it stuck on.
                mtrku.Enter(ref lockTaken);
                mtrme = true;
                try
                {
                    // Each of mtrkr, mtrks and mtrkq is checked separately, so more than one can
                    // be disposed in one call if they share the id.
                    if (mtrkr != null && mtrkr.mtqah == id)
                    {
                        mtrkr.Dispose();
                        mtrkr = null;
                    }
                    if (mtrks != null && mtrks.mtqah == id)
                    {
                        mtrks.Dispose();
                        mtrks = null;
                    }
                    if (mtrkq != null && mtrkq.mtqah == id)
                    {
                        mtrkq.Dispose();
                        mtrkq = null;
                    }
                }
                finally
                {
                    mtrme = false;
                    // The lock is released only if Enter reported that it was taken.
                    if (lockTaken)
                        mtrku.Exit(false);
                }
            }
        }

        public override void mtqit(ref object item)
        {
            IDisposable disposable = item as IDisposable;
            RenderingEngineBase.mttqz(ref disposable);
        }

        /// <summary>
        /// Draws a check box frame and, when checked, its mark.
        /// </summary>
        public override void mttec(int left, int top, int size, int thickness, bool isChecked, ColorRD frameColor, ColorRD markColor, CheckmarkStyle style)
        {
            // Without a device nothing is built or drawn.
            if (mtrfd == null)
                return;

            // The frame is four edge strips, each a rectangle made of two triangles, so 4 × 2 × 3
            // = 24 vertices. A mark adds four triangles, which is 12 vertices.
            int frameVertexCount = 24;
            int markVertexCount = 12;
            int vertexCount = frameVertexCount;
            if (isChecked)
                vertexCount += markVertexCount;

            float x = left;
            float y = top;
            float s = size;
            float t = thickness;

            jjkje[] vertices;
            // The cached shape's array is reused only when its length fits this call. Switching
            // between checked (36) and unchecked (24) makes a new array.
            if (mtrkp == null)
                vertices = new jjkje[vertexCount];
            else if (mtrkp.mtqzv.Length == vertexCount)
                vertices = mtrkp.mtqzv;
            else
                vertices = new jjkje[vertexCount];

            int index = 0;
            // Both colors are turned into packed integers once, then stamped onto each vertex of
            // their part.
            int frameArgb = frameColor.mtssf();
            int markArgb = markColor.mtssf();

            // Only the color and the two fields written below are set. Any other vertex fields
            // keep what the reused array held.
            for (int k = 0; k < frameVertexCount; k++)
                vertices[index + k].mtpzj = frameArgb;

            // top edge
            vertices[index].mtpzo = x;
            // Top and bottom strips span the full width. The left and right strips run only from y
            // + t to y + s − t, so corners are not drawn twice. For size 16 and thickness 2 at (0,
            // 0), the left strip covers x 0–2 and y 2–14.
            vertices[index++].mtpzp = y;
            vertices[index].mtpzo = x + s;
            vertices[index++].mtpzp = y + t;
            vertices[index].mtpzo = x;
            vertices[index++].mtpzp = y + t;
            vertices[index].mtpzo = x + s;
            vertices[index++].mtpzp = y;
            vertices[index].mtpzo = x + s;
            vertices[index++].mtpzp = y + t;
            vertices[index].mtpzo = x;
            vertices[index++].mtpzp = y;

            // bottom edge
            vertices[index].mtpzo = x;
            vertices[index++].mtpzp = y + s - t;
            vertices[index].mtpzo = x + s;
            vertices[index++].mtpzp = y + s;
            vertices[index].mtpzo = x;
            vertices[index++].mtpzp = y + s;
            vertices[index].mtpzo = x + s;
            vertices[index++].mtpzp = y + s - t;
            vertices[index].mtpzo = x + s;
            vertices[index++].mtpzp = y + s;
            vertices[index].mtpzo = x;
            vertices[index++].mtpzp = y + s - t;

            // left edge
            vertices[index].mtpzo = x;
            vertices[index++].mtpzp = y + t;
            vertices[index].mtpzo = x + t;
            vertices[index++].mtpzp = y + t;
            vertices[index].mtpzo = x;
            vertices[index++].mtpzp = y + s - t;
            vertices[index].mtpzo = x + t;
            vertices[index++].mtpzp = y + t;
            vertices[index].mtpzo = x + t;
            vertices[index++].mtpzp = y + s - t;
            vertices[index].mtpzo = x;
            vertices[index++].mtpzp = y + s - t;

            // right edge
            vertices[index].mtpzo = x + s - t;
            vertices[index++].mtpzp = y + t;
            vertices[index].mtpzo = x + s;
            vertices[index++].mtpzp = y + t;
            vertices[index].mtpzo = x + s - t;
            vertices[index++].mtpzp = y + s - t;
            vertices[index].mtpzo = x + s;
            vertices[index++].mtpzp = y + t;
            vertices[index].mtpzo = x + s;
            vertices[index++].mtpzp = y + s - t;
            vertices[index].mtpzo = x + s - t;
            vertices[index++].mtpzp = y + s - t;

            // The mark fills the last 12 vertices, placed as fractions of the box size from its
            // top-left corner.
            if (isChecked)
            {
                for (int k = 0; k < markVertexCount; k++)
                    vertices[index + k].mtpzj = markArgb;

                if (style == CheckmarkStyle.Thin)
                {
                    // With size 20 at (0, 0), this first vertex lands at (3, 7). The thin mark is
                    // two quads: a short stroke down to the bottom and a long one up to the right.
                    vertices[index].mtpzo = x + s * 0.15f;
                    vertices[index++].mtpzp = y + s * 0.35f;
                    vertices[index].mtpzo = x + s * 0.45f;
                    vertices[index++].mtpzp = y + s * 0.65f;
                    vertices[index].mtpzo = x + s * 0.45f;
                    vertices[index++].mtpzp = y + s * 0.85f;
                    vertices[index].mtpzo = x + s * 0.15f;
                    vertices[index++].mtpzp = y + s * 0.35f;
                    vertices[index].mtpzo = x + s * 0.45f;
                    vertices[index++].mtpzp = y + s * 0.85f;
                    vertices[index].mtpzo = x + s * 0.15f;
                    vertices[index++].mtpzp = y + s * 0.55f;
                    vertices[index].mtpzo = x + s * 0.45f;
                    vertices[index++].mtpzp = y + s * 0.65f;
                    vertices[index].mtpzo = x + s * 0.85f;
                    vertices[index++].mtpzp = y + s * 0.2f;
                    vertices[index].mtpzo = x + s * 0.45f;
                    vertices[index++].mtpzp = y + s * 0.85f;
                    vertices[index].mtpzo = x + s * 0.45f;
                    vertices[index++].mtpzp = y + s * 0.85f;
                    vertices[index].mtpzo = x + s * 0.85f;
                    vertices[index++].mtpzp = y + s * 0.2f;
                    vertices[index].mtpzo = x + s * 0.85f;
                    vertices[index++].mtpzp = y + s * 0.4f;
                }
                else if (style == CheckmarkStyle.Thick)
                {
                    // Same two-stroke layout as the thin mark, but the short stroke starts higher
                    // and the long one reaches higher, to 0.1 of the size.
                    vertices[index].mtpzo = x + s * 0.15f;
                    vertices[index++].mtpzp = y + s * 0.25f;
                    vertices[index].mtpzo = x + s * 0.45f;
                    vertices[index++].mtpzp = y + s * 0.55f;
                    vertices[index].mtpzo = x + s * 0.45f;
                    vertices[index++].mtpzp = y + s * 0.85f;
                    vertices[index].mtpzo = x + s * 0.15f;
                    vertices[index++].mtpzp = y + s * 0.25f;
                    vertices[index].mtpzo = x + s * 0.45f;
                    vertices[index++].mtpzp = y + s * 0.85f;
                    vertices[index].mtpzo = x + s * 0.15f;
                    vertices[index++].mtpzp = y + s * 0.55f;
                    vertices[index].mtpzo = x + s * 0.45f;
                    vertices[index++].mtpzp = y + s * 0.55f;
                    vertices[index].mtpzo = x + s * 0.85f;
                    vertices[index++].mtpzp = y + s * 0.1f;
                    vertices[index].mtpzo = x + s * 0.45f;
                    vertices[index++].mtpzp = y + s * 0.85f;
                    vertices[index].mtpzo = x + s * 0.45f;
                    vertices[index++].mtpzp = y + s * 0.85f;
                    vertices[index].mtpzo = x + s * 0.85f;
                    vertices[index++].mtpzp = y + s * 0.1f;
                    vertices[index].mtpzo = x + s * 0.85f;
                    vertices[index++].mtpzp = y + s * 0.4f;
                }
                else if (style == CheckmarkStyle.XMark)
                {
                    // Two diagonal bars of two triangles each, set inside the box. With size 100
                    // the first vertex is at (9.3, 20.7).
                    vertices[index].mtpzo = x + s * 0.093f;
                    vertices[index++].mtpzp = y + s * 0.207f;
                    vertices[index].mtpzo = x + s * 0.207f;
                    vertices[index++].mtpzp = y + s * 0.093f;
                    vertices[index].mtpzo = x + s * 0.907f;
                    vertices[index++].mtpzp = y + s * 0.793f;
                    vertices[index].mtpzo = x + s * 0.093f;
                    vertices[index++].mtpzp = y + s * 0.207f;
                    vertices[index].mtpzo = x + s * 0.907f;
                    vertices[index++].mtpzp = y + s * 0.793f;
                    vertices[index].mtpzo = x + s * 0.793f;
                    vertices[index++].mtpzp = y + s * 0.907f;
                    vertices[index].mtpzo = x + s * 0.207f;
                    vertices[index++].mtpzp = y + s * 0.907f;
                    vertices[index].mtpzo = x + s * 0.093f;
                    vertices[index++].mtpzp = y + s * 0.793f;
                    vertices[index].mtpzo = x + s * 0.793f;
                    vertices[index++].mtpzp = y + s * 0.093f;
                    vertices[index].mtpzo = x + s * 0.207f;
                    vertices[index++].mtpzp = y + s * 0.907f;
                    vertices[index].mtpzo = x + s * 0.793f;
                    vertices[index++].mtpzp = y + s * 0.093f;
                    vertices[index].mtpzo = x + s * 0.907f;
                    vertices[index++].mtpzp = y + s * 0.207f;
                }
            }

            // The first call creates the cached shape as a triangle list. Later calls only swap in
            // the vertex array and set mttrl on the existing shape.
            if (mtrkp == null)
            {
                mtrkp = new jjklc(this);
                mtrkp.mtran = PrimitiveTopology.TriangleList;
                mtrkp.mtqzv = vertices;
                mtrkp.mtrao = vertices.Length;
                mtrkp.mtraq = 12;
                mtrkp.mtqzr = jjklc.qmcfl.mtqzv;
            }
            else
            {
                mtrkp.mtqzv = vertices;
                mtrkp.mtrao = vertices.Length;
                mtrkp.mttrl = true;
            }
            // Both paths end by drawing the cached shape through mttde.
            mttde((jjksk)mtrkp);
        }

        public override bool mueba(jjksk shapeObject)
        {
            jjklc shape = shapeObject as jjklc;
            // True only for a jjklc whose mtqzy array exists and has at least one entry. This is
            // the same array that makes mueap and mueaq throw.
            return shape != null && shape.mtqzy != null && shape.mtqzy.Length != 0;
        }
    }
}
