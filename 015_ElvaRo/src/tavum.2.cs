/*
 * Extends a Direct3D 11 rendering engine with texture creation, effect handling, buffer trimming,
 * resource release and checkbox drawing. Textures can come from a size, a boolean mask plus a
 * color, raw four-byte pixels, or an image with an optional palette. Each one is wrapped in a
 * tavur and registered with rbhoj, and the integer that rbhoj.rbhzp returns is passed back as the
 * result. Effect calls go to the current effect rbeoc, which technique names switch among
 * pre-built effects, copying parameters across. Primitive buffers can drop leading vertices past
 * an x limit, and the checkbox vertices live in one cached buffer, rbful.
 */
using SharpDX;
using SharpDX.Direct3D; 
using SharpDX.Direct3D11; 
using SharpDX.DXGI; 
using System; 
using ElvaRo.RenderingDefinitions; 
using ElvaRo.RenderingEngine; 
using ElvaRo.WPF.Charting; 

internal partial class tavum : RenderingEngineBase, tavwt
{
  /// <summary>
  /// Returns the unit normal of the triangle that starts at index, so index + 2 must be within the
  /// array. It crosses the edge to vertex index + 1 with the edge to vertex index + 2, so winding
  /// order sets the sign. Example: vertices at (0,0,0), (1,0,0) and (0,1,0) give edges (1,0,0) and
  /// (0,1,0), whose cross product is (0,0,1).
  /// </summary>
  private Vector3 rbese(ref tavsf[] vertices, int index)
  {
    Vector3 origin = vertices[index].rbejm;
    Vector3 vector3_1 = new Vector3(vertices[index + 1].rbejm.X - origin.X, vertices[index + 1].rbejm.Y - origin.Y, vertices[index + 1].rbejm.Z - origin.Z);
    Vector3 vector3_2 = new Vector3(vertices[index + 2].rbejm.X - origin.X, vertices[index + 2].rbejm.Y - origin.Y, vertices[index + 2].rbejm.Z - origin.Z);
    return Vector3.Normalize(Vector3.Cross(vector3_1, vector3_2));
  }

  public override int rbrax(int width, int height) => this.rbray(width, height);

  /// <summary>
  /// Creates the texture through rbgan, wraps it, and returns the id that the rbhoj registry
  /// assigns to the wrapper.
  /// </summary>
  public override int rbray(int width, int height)
  {
    Texture2D texture = this.rbgan(width, height);
    tavur wrapper = new tavur((tavwt) this, texture, false);
    return this.rbhoj.rbhzp((object) wrapper, true);
  }

  /// <summary>
  /// Turns a boolean mask into four-byte pixels stored as B, G, R, A. Pixels whose mask entry is
  /// false keep all four bytes zero. The buffer size comes from mask.Length, while width and height
  /// are the truncated bounds. Example: 6 mask entries with 3 x 2 bounds give 24 bytes. A null mask
  /// returns -1.
  /// </summary>
  public override int rbesd(bool[] mask, ColorRD color, RectangleRD bounds)
  {
    if (mask == null)
      return -1;
    int width = (int) bounds.Width;
    int height = (int) bounds.Height;
    int length = mask.Length;
    byte[] pixels = new byte[length * 4];
    byte a = color.A;
    byte r = color.R;
    byte g = color.G;
    byte b = color.B;
    color.rbhbh();
    for (int index = 0; index < length; ++index)
    {
      if (mask[index])
      {
        // Example: mask entry 5 fills bytes 20 to 23.
        int offset = 4 * index;
        pixels[offset] = b;
        pixels[offset + 1] = g;
        pixels[offset + 2] = r;
        pixels[offset + 3] = a;
      }
    }
    // Goes through the byte overload, so the texture gets full opacity.
    return this.rbesd(pixels, width, height);
  }

  public override int rbesd(byte[] pixels, int width, int height)
  {
    // 255 is turned into an opacity factor of 255 / 255 = 1.
    return this.rbesd(pixels, width, height, (int) byte.MaxValue);
  }

  /// <summary>
  /// Shared builder for every texture from pixel data. It needs a device in rbfoz and a width and
  /// height each between 1 and the limit from rbrci. Otherwise it logs a TextureCreateError warning
  /// and returns -1. The texture is dynamic and CPU-writable with one mip level and one array
  /// slice, so its pixels can be written after creation. A SharpDXException during creation is
  /// logged with its text and also returns -1.
  /// </summary>
  private int rbesd(byte[] pixels, int width, int height, int alpha, ColorRD[] palette = null)
  {
    int maxSize = this.rbrci();
    if (this.rbfoz == null || width <= 0 || height <= 0 || maxSize < width || maxSize < height)
    {
      this.rbidh(ElvaRo.WPF.Charting.MessageSeverity.Warning, EngineMessageType.TextureCreateError, tawej.rbhza<EngineMessageType>(EngineMessageType.TextureCreateError), tawgm.rbqwg(12452), (object) this, (object) null, DateTime.Now);
      return -1;
    }
    tavur wrapper;
    try
    {
      Texture2DDescription description = new Texture2DDescription();
      description.ArraySize = 1;
      description.BindFlags = BindFlags.ShaderResource;
      description.CpuAccessFlags = CpuAccessFlags.Write;
      description.OptionFlags = ResourceOptionFlags.None;
      description.MipLevels = 1;
      // With a palette each texel is a single byte in R8_UNorm format. Without one the engine's
      // own pixel format rbfpb is used.
      description.Format = palette == null ? this.rbfpb : Format.R8_UNorm;
      description.SampleDescription.Count = 1;
      description.SampleDescription.Quality = 0;
      description.Usage = ResourceUsage.Dynamic;
      description.Width = width;
      description.Height = height;
      Texture2D texture = new Texture2D(this.rbfoz, description);
      wrapper = new tavur((tavwt) this, texture, false);
      // The palette is handed to the wrapper before rbeuv writes the pixel bytes into the texture.
      this.rbifk(wrapper, palette);
      wrapper.rbejw = (tavwt) this;
      this.rbeuv(wrapper, pixels);
      wrapper.rbiij = 1f;
      wrapper.rbiik = 1f;
      // Alpha is scaled into the 0 to 1 range. Example: 128 becomes 128 / 255, about 0.502.
      wrapper.rbgkg = (float) alpha / (float) byte.MaxValue;
    }
    catch (SharpDXException ex)
    {
      this.rbidh(ElvaRo.WPF.Charting.MessageSeverity.Warning, EngineMessageType.TextureCreateError, tawej.rbhza<EngineMessageType>(EngineMessageType.TextureCreateError), tawgm.rbqwg(12396) + ((object) ex).ToString(), (object) this, (object) null, DateTime.Now);
      return -1;
    }
    return this.rbhoj.rbhzp((object) wrapper, true);
  }

  /// <summary>
  /// Uses the image's size (truncated to int), its pixels from rbrfy(true) and its palette from
  /// rbrfz. A null image returns -1.
  /// </summary>
  public override int rbesd(tavws image, int alpha)
  {
    if (image != null)
    {
      SizeFloat sizeFloat = image.rbivb();
      return this.rbesd(image.rbrfy(true), (int) sizeFloat.Width, (int) sizeFloat.Height, alpha, image.rbrfz());
    }
    return -1;
  }

  /// <summary>
  /// Paired with rbqya: this one raises the counter rbftr and that one lowers it. The counter
  /// changes even when no effect is set, so the calls must be balanced.
  /// </summary>
  public override void rbqxz()
  {
    if (this.rbeoc != null)
      this.rbeoc.rbnaa();
    ++this.rbftr;
  }

  /// <summary>
  /// Forwards to the current effect and does nothing when none is set.
  /// </summary>
  public override void rbqyb(int value)
  {
    if (this.rbeoc == null)
      return;
    this.rbeoc.rbrfb(value);
  }

  public override void rbqyf()
  {
    if (this.rbeoc == null)
      return;
    this.rbeoc.rbrez();
  }

  public override void rbqya()
  {
    if (this.rbeoc != null)
      this.rbeoc.rbnab();
    --this.rbftr;
  }

  public override void rbqyc()
  {
    if (this.rbeoc == null)
      return;
    this.rbeoc.rbrfc();
  }

  /// <summary>
  /// True only when an effect is set and its rbfdz flag is true.
  /// </summary>
  public override bool rbrdr() => this.rbeoc != null && this.rbeoc.rbfdz;

  /// <summary>
  /// Replaces the current effect. An object that is not a tavtt throws InvalidCastException, and
  /// null clears the effect.
  /// </summary>
  public override void rbqxw(object effect) => this.rbeoc = (tavtt) effect;

  /// <summary>
  /// Stores the technique name, then picks the matching pre-built effect for the mode in rbftq.
  /// Each mode has two candidate effects chosen by name. An unknown name or mode leaves rbeoc
  /// unchanged, though rbfvz still holds the new name.
  /// </summary>
  public override void rbqyd(string technique)
  {
    this.rbfvz = technique;
    if (this.rbftq == EffectFlags.BasicEffect)
    {
      if (this.rbfvz == tawgm.rbqwg(4042))
      {
        // When moving from a different effect, every parameter in the old effect's rbfbz is copied
        // into the new one, so values already set carry over.
        if (this.rbeoc != null && this.rbeoc != this.rbfti)
        {
          foreach (object parameter in this.rbeoc.rbfbz)
            this.rbfti.rbfdp(parameter);
        }
        this.rbeoc = this.rbfti;
      }
      else if (this.rbfvz == tawgm.rbqwg(4094))
      {
        if (this.rbeoc != null && this.rbeoc != this.rbftj)
        {
          foreach (object parameter in this.rbeoc.rbfbz)
            this.rbftj.rbfdp(parameter);
        }
        this.rbeoc = this.rbftj;
      }
    }
    else if (this.rbftq == EffectFlags.BlurEffect)
    {
      if (this.rbfvz == tawgm.rbqwg(3988))
      {
        if (this.rbeoc != null && this.rbeoc != this.rbftm)
        {
          foreach (object parameter in this.rbeoc.rbfbz)
            this.rbftm.rbfdp(parameter);
        }
        this.rbeoc = this.rbftm;
      }
      else if (this.rbfvz == tawgm.rbqwg(3999))
      {
        if (this.rbeoc != null && this.rbeoc != this.rbftn)
        {
          foreach (object parameter in this.rbeoc.rbfbz)
            this.rbftn.rbfdp(parameter);
        }
        this.rbeoc = this.rbftn;
      }
    }
    else
    {
      if (this.rbftq != EffectFlags.PersistentIntensityEffect)
        return;
      if (this.rbfvz == tawgm.rbqwg(3981))
      {
        if (this.rbeoc != null && this.rbeoc != this.rbfto)
        {
          foreach (object parameter in this.rbeoc.rbfbz)
            this.rbfto.rbfdp(parameter);
        }
        this.rbeoc = this.rbfto;
      }
      else if (this.rbfvz == tawgm.rbqwg(3925))
      {
        if (this.rbeoc != null && this.rbeoc != this.rbftp)
        {
          foreach (object parameter in this.rbeoc.rbfbz)
            this.rbftp.rbfdp(parameter);
        }
        this.rbeoc = this.rbftp;
      }
    }
  }

  /// <summary>
  /// Looks up the registered texture by id. A lookup result that is not a tavur is passed to the
  /// effect as null.
  /// </summary>
  public override void rbeqw(string name, int textureId)
  {
    if (this.rbeoc == null)
      return;
    this.rbeoc.rbfdp<tavur>(name, this.rbhoj.rbhzr(textureId) as tavur);
  }

  public override void rbqye(string name, Matrix value)
  {
    if (this.rbeoc == null)
      return;
    this.rbeoc.rbfdp<Matrix>(name, value);
  }

  public override void rbqye(string name, Vector3 value)
  {
    if (this.rbeoc == null)
      return;
    this.rbeoc.rbfdp<Vector3>(name, value);
  }

  public override void rbqye(string name, bool value)
  {
    if (this.rbeoc == null)
      return;
    this.rbeoc.rbfdp<bool>(name, value);
  }

  /// <summary>
  /// Three names get special handling. Two of them ignore negative values and call rbfdv or rbfdw
  /// instead of setting a named parameter.
  /// </summary>
  public override void rbqye(string name, int value)
  {
    if (this.rbeoc == null)
      return;
    if (tawgm.rbqwg(3919) == name)
    {
      if (0 > value)
        return;
      this.rbeoc.rbfdv(value);
    }
    else if (tawgm.rbqwg(3955) == name)
    {
      if (0 > value)
        return;
      this.rbeoc.rbfdw(value);
    }
    else if (tawgm.rbqwg(3937) == name)
    {
      // This name forces a switch to rbfto, copying parameters as rbqyd does. Its value then goes
      // to rbfdv with no check for negative values.
      if ((object) this.rbeoc != (object) this.rbfto && this.rbeoc != null)
      {
        foreach (object parameter in this.rbeoc.rbfbz)
          this.rbfto.rbfdp(parameter);
      }
      this.rbeoc = this.rbfto;
      this.rbeoc.rbfdv(value);
    }
    else
      this.rbeoc.rbfdp<int>(name, value);
  }

  public override void rbqye(string name, float value)
  {
    if (this.rbeoc == null)
      return;
    this.rbeoc.rbfdp<float>(name, value);
  }

  public override void rbqye(string name, Color4 value)
  {
    if (this.rbeoc == null)
      return;
    // The color is rebuilt component by component as a RawColor4 before it is stored.
    this.rbeoc.rbfdp<SharpDX.Mathematics.Interop.RawColor4>(name, new SharpDX.Mathematics.Interop.RawColor4(value.Red, value.Green, value.Blue, value.Alpha));
  }

  public override void rbqye<T>(string name, T value)
  {
    if (this.rbeoc == null)
      return;
    this.rbeoc.rbfdp<T>(name, value);
  }

  /// <summary>
  /// Drops leading vertices whose x is greater than limit. It stops at the first vertex that is
  /// not, so only a leading run is removed. Each vertex layout (PointFloat, tavsk, tavsh) is
  /// trimmed in its own way, and rbfkk is reset to the new vertex count. A buffer that holds only
  /// rbfju throws. rbrfh runs after any trim that does not throw.
  /// </summary>
  public override void rbrdc(tawbn primitive, float limit)
  {
    if (!(primitive is tavuf buffer))
      return;
    PrimitiveTopology topology = buffer.rbfkj;
    if (buffer.rbfjy != null)
    {
      PointFloat[] points = buffer.rbfjy;
      int length = points.Length;
      int sourceIndex = 0;
      for (int index = 0; index < length && points[index].X > limit; ++index)
        ++sourceIndex;
      int newLength = length - sourceIndex;
      buffer.rbfjy = new PointFloat[newLength];
      Array.Copy((Array) points, sourceIndex, (Array) buffer.rbfjy, 0, newLength);
      // The parallel index array is cut at the same offset for the same count, so it must hold at
      // least as many entries as the points.
      if (buffer is tavug indexed)
      {
        int[] indices = indexed.rbflh;
        indexed.rbflh = new int[newLength];
        Array.Copy((Array) indices, sourceIndex, (Array) indexed.rbflh, 0, newLength);
      }
    }
    else if (buffer.rbfjp != null)
    {
      tavsk[] vertices = buffer.rbfjp;
      int length = vertices.Length;
      int sourceIndex = 0;
      if (topology == PrimitiveTopology.PointList || topology == PrimitiveTopology.LineList || topology == PrimitiveTopology.LineStrip)
      {
        for (int index = 0; index < length && vertices[index].rbejo > limit; ++index)
          ++sourceIndex;
        // Line lists keep whole pairs. Example: three leading vertices past the limit means only
        // two are removed, so the second segment stays intact.
        if (topology == PrimitiveTopology.LineList && sourceIndex % 2 != 0)
          --sourceIndex;
        int newLength = length - sourceIndex;
        tavsk[] tavskArray = new tavsk[newLength];
        Array.Copy((Array) vertices, sourceIndex, (Array) tavskArray, 0, newLength);
        buffer.rbfjp = tavskArray;
      }
      else
      {
        // Triangles are removed whole, and only when all three corners pass the limit. Trailing
        // vertices beyond a multiple of three are always kept.
        int triangleCount = length / 3;
        int removed = 0;
        for (int index = 0; index < triangleCount && vertices[index * 3].rbejo > limit && vertices[index * 3 + 1].rbejo > limit && vertices[index * 3 + 2].rbejo > limit; ++index)
          ++removed;
        int newLength = length - removed * 3;
        tavsk[] tavskArray = new tavsk[newLength];
        Array.Copy((Array) vertices, removed * 3, (Array) tavskArray, 0, newLength);
        buffer.rbfjp = tavskArray;
      }
      buffer.rbfkk = buffer.rbfjp.Length;
    }
    else if (buffer.rbfjr != null)
    {
      tavsh[] vertices = buffer.rbfjr;
      int length = vertices.Length;
      int sourceIndex = 0;
      if (topology == PrimitiveTopology.PointList || topology == PrimitiveTopology.LineList || topology == PrimitiveTopology.LineStrip)
      {
        for (int index = 0; index < length && vertices[index].rbejo > limit; ++index)
          ++sourceIndex;
        if (topology == PrimitiveTopology.LineList && sourceIndex % 2 != 0)
          --sourceIndex;
        int newLength = length - sourceIndex;
        tavsh[] tavshArray = new tavsh[newLength];
        Array.Copy((Array) vertices, sourceIndex, (Array) tavshArray, 0, newLength);
        buffer.rbfjr = tavshArray;
      }
      else if (topology == PrimitiveTopology.LineListWithAdjacency)
      {
        // Lines with adjacency are grouped in fours and removed only when all four vertices pass
        // the limit.
        int groupCount = length / 4;
        int removed = 0;
        for (int index = 0; index < groupCount && vertices[index * 4].rbejo > limit && vertices[index * 4 + 1].rbejo > limit && vertices[index * 4 + 2].rbejo > limit && vertices[index * 4 + 3].rbejo > limit; ++index)
          ++removed;
        int newLength = length - removed * 4;
        tavsh[] tavshArray = new tavsh[newLength];
        Array.Copy((Array) vertices, removed * 4, (Array) tavshArray, 0, newLength);
        buffer.rbfjr = tavshArray;
      }
      else
      {
        int triangleCount = length / 3;
        int removed = 0;
        for (int index = 0; index < triangleCount && vertices[index * 3].rbejo > limit && vertices[index * 3 + 1].rbejo > limit && vertices[index * 3 + 2].rbejo > limit; ++index)
          ++removed;
        int newLength = length - removed * 3;
        tavsh[] tavshArray = new tavsh[newLength];
        Array.Copy((Array) vertices, removed * 3, (Array) tavshArray, 0, newLength);
        buffer.rbfjr = tavshArray;
      }
      buffer.rbfkk = buffer.rbfjr.Length;
    }
    else if (buffer.rbfju != null)
      throw new Exception(tawgm.rbqwg(3843));
    buffer.rbrfh();
  }

  /// <summary>
  /// Mirror of rbrdc: it drops leading vertices whose x is less than limit, with the same pair and
  /// group rules. For tavsk arrays only point, line and triangle lists are trimmed. Other
  /// topologies keep their vertices, and rbfkk is simply reset to the array length.
  /// </summary>
  public override void rbrdd(tawbn primitive, float limit)
  {
    if (!(primitive is tavuf buffer))
      return;
    PrimitiveTopology topology = buffer.rbfkj;
    if (buffer.rbfjy != null)
    {
      PointFloat[] points = buffer.rbfjy;
      int length = points.Length;
      int sourceIndex = 0;
      for (int index = 0; index < length && points[index].X < limit; ++index)
        ++sourceIndex;
      int newLength = length - sourceIndex;
      buffer.rbfjy = new PointFloat[newLength];
      Array.Copy((Array) points, sourceIndex, (Array) buffer.rbfjy, 0, newLength);
      if (buffer is tavug indexed)
      {
        int[] indices = indexed.rbflh;
        indexed.rbflh = new int[newLength];
        Array.Copy((Array) indices, sourceIndex, (Array) indexed.rbflh, 0, newLength);
      }
    }
    else if (buffer.rbfjp != null)
    {
      tavsk[] vertices = buffer.rbfjp;
      int length = vertices.Length;
      int sourceIndex = 0;
      if (topology == PrimitiveTopology.PointList || topology == PrimitiveTopology.LineList || topology == PrimitiveTopology.LineStrip)
      {
        for (int index = 0; index < length && vertices[index].rbejo < limit; ++index)
          ++sourceIndex;
        if (topology == PrimitiveTopology.LineList && sourceIndex % 2 != 0)
          --sourceIndex;
        int newLength = length - sourceIndex;
        buffer.rbfjp = new tavsk[newLength];
        Array.Copy((Array) vertices, sourceIndex, (Array) buffer.rbfjp, 0, newLength);
      }
      else if (topology == PrimitiveTopology.TriangleList)
      {
        int triangleCount = length / 3;
        int removed = 0;
        for (int index = 0; index < triangleCount && vertices[index * 3].rbejo < limit && vertices[index * 3 + 1].rbejo < limit && vertices[index * 3 + 2].rbejo < limit; ++index)
          ++removed;
        int newLength = length - removed * 3;
        buffer.rbfjp = new tavsk[newLength];
        Array.Copy((Array) vertices, removed * 3, (Array) buffer.rbfjp, 0, newLength);
      }
      buffer.rbfkk = buffer.rbfjp.Length;
    }
    else if (buffer.rbfjr != null)
    {
      tavsh[] vertices = buffer.rbfjr;
      int length = vertices.Length;
      int sourceIndex = 0;
      if (topology == PrimitiveTopology.PointList || topology == PrimitiveTopology.LineList || topology == PrimitiveTopology.LineStrip)
      {
        for (int index = 0; index < length && vertices[index].rbejo < limit; ++index)
          ++sourceIndex;
        if (topology == PrimitiveTopology.LineList && sourceIndex % 2 != 0)
          --sourceIndex;
        int newLength = length - sourceIndex;
        buffer.rbfjr = new tavsh[newLength];
        Array.Copy((Array) vertices, sourceIndex, (Array) buffer.rbfjr, 0, newLength);
      }
      else if (topology == PrimitiveTopology.TriangleList)
      {
        int triangleCount = length / 3;
        int removed = 0;
        for (int index = 0; index < triangleCount && vertices[index * 3].rbejo < limit && vertices[index * 3 + 1].rbejo < limit && vertices[index * 3 + 2].rbejo < limit; ++index)
          ++removed;
        int newLength = length - removed * 3;
        buffer.rbfjr = new tavsh[newLength];
        Array.Copy((Array) vertices, removed * 3, (Array) buffer.rbfjr, 0, newLength);
      }
      else if (topology == PrimitiveTopology.LineListWithAdjacency)
      {
        int groupCount = length / 4;
        int removed = 0;
        for (int index = 0; index < groupCount && vertices[index * 4].rbejo < limit && vertices[index * 4 + 1].rbejo < limit && vertices[index * 4 + 2].rbejo < limit && vertices[index * 4 + 3].rbejo < limit; ++index)
          ++removed;
        int newLength = length - removed * 4;
        tavsh[] tavshArray = new tavsh[newLength];
        Array.Copy((Array) vertices, removed * 4, (Array) tavshArray, 0, newLength);
        buffer.rbfjr = tavshArray;
      }
      buffer.rbfkk = buffer.rbfjr.Length;
    }
    else if (buffer.rbfju != null)
      throw new Exception(tawgm.rbqwg(3618));
    buffer.rbrfh();
  }

  public override void rbqxt()
  {
  }

  public override void rbrbs()
  {
  }

  /// <summary>
  /// Copies the current depth-stencil description, or starts from a default one, and turns depth
  /// writes on. It then releases the old state through rbhzt and creates a new one through rbgbi.
  /// The new state is bound with stencil reference 0, and the render targets in rbfoa are bound
  /// again.
  /// </summary>
  public override void rbhmk()
  {
    DepthStencilStateDescription description = new DepthStencilStateDescription();
    if (this.rbfoi != null)
      description = this.rbfoi.Description;
    description.DepthWriteMask = DepthWriteMask.All;
    RenderingEngineBase.rbhzt<DepthStencilState>(ref this.rbfoi);
    this.rbfoi = this.rbgbi(tavum.daoej.rbgfi, description);
    this.rbfnz.OutputMerger.SetDepthStencilState(this.rbfoi, 0);
    this.rbfnz.OutputMerger.SetRenderTargets(this.rbfoa);
  }

  public override void rbhqd(ref object item) => tawbn.rbiae(ref item);

  /// <summary>
  /// Resources that do not implement IDisposable reach rbhzt as null.
  /// </summary>
  public override void rbesr(ref object resource)
  {
    IDisposable disposable = resource as IDisposable;
    RenderingEngineBase.rbhzt<IDisposable>(ref disposable);
  }

  /// <summary>
  /// Calls rbgkk(false) on texture wrappers only. Other objects are ignored.
  /// </summary>
  public override void rbrcw(object texture)
  {
    if (!(texture is tavur wrapper))
      return;
    wrapper.rbgkk(false);
  }

  /// <summary>
  /// Disposes the item and clears the caller's reference, so a second call does nothing.
  /// </summary>
  public override void rbhtj(ref tawca item)
  {
    if (item == null)
      return;
    item.Dispose();
    item = (tawca) null;
  }

  /// <summary>
  /// After the base release, this disposes each of the three cached buffers owned by ownerId and
  /// clears its field. A negative id, or a call made while rbfwa is set, returns after the base
  /// call.
  /// </summary>
  public override void rbhtj(int ownerId)
  {
    base.rbhtj(ownerId);
    if (0 > ownerId || this.rbfwa)
      return;
    bool flag = false;
    this.rbfuq.Enter(ref flag);
    // rbfwa is set while the lock is held. Any call that arrives before the finally block resets
    // it returns at once.
    this.rbfwa = true;
    try
    {
      if (this.rbfun != null && this.rbfun.rbeke == ownerId)
      {
        this.rbfun.Dispose();
        this.rbfun = (tavuf) null;
      }
      if (this.rbfuo != null && this.rbfuo.rbeke == ownerId)
      {
        this.rbfuo.Dispose();
        this.rbfuo = (tavuf) null;
      }
      if (this.rbfum != null && this.rbfum.rbeke == ownerId)
      {
        this.rbfum.Dispose();
        this.rbfum = (tavuf) null;
      }
    }
    finally
    {
      this.rbfwa = false;
      // The lock is released only if Enter reported that it was taken.
      if (flag)
        this.rbfuq.Exit(false);
    }
  }

  public override void rbesq(ref object resource)
  {
    IDisposable disposable = resource as IDisposable;
    RenderingEngineBase.rbhzt<IDisposable>(ref disposable);
  }

  /// <summary>
  /// Builds the vertices of a checkbox as a triangle list and draws it. The frame uses 24 vertices:
  /// four bars, each made of two triangles. A checked box adds 12 vertices, four triangles, for the
  /// mark. Nothing is drawn without a device.
  /// </summary>
  public override void rbhnc(
    int x,
    int y,
    int size,
    int thickness,
    bool isChecked,
    ColorRD frameColor,
    ColorRD markColor,
    CheckmarkStyle style)
  {
    if (this.rbfoz == null)
      return;
    int frameVertexCount = 24;
    int markVertexCount = 12;
    int length = frameVertexCount;
    if (isChecked)
      length += markVertexCount;
    float left = (float) x;
    float top = (float) y;
    float extent = (float) size;
    float border = (float) thickness;
    tavsh[] vertices;
    // The cached vertex array is reused only when its length matches, which means 24 vertices when
    // unchecked or 36 when checked.
    if (this.rbful == null)
      vertices = new tavsh[length];
    else if (this.rbful.rbfjr.Length == length)
      vertices = this.rbful.rbfjr;
    else
      vertices = new tavsh[length];
    int vertexIndex = 0;
    int frameArgb = frameColor.rbhbh();
    int markArgb = markColor.rbhbh();

    // Writes one position and advances the shared vertexIndex. Colors are written separately,
    // ahead of the positions they belong to.
    void AddVertex(float vx, float vy)
    {
      vertices[vertexIndex].rbejo = vx;
      vertices[vertexIndex].rbejp = vy;
      ++vertexIndex;
    }

    // vertexIndex is 0 here, so the frame color covers vertices 0 to 23.
    for (int index = 0; index < frameVertexCount; ++index)
      vertices[vertexIndex + index].Color = frameArgb;
    // Bars in order are top, bottom, left and right. Example: x = 10, y = 10, size 16, thickness 2
    // gives a top bar from (10,10) to (26,12) and a bottom bar from (10,24) to (26,26). The left
    // bar runs from (10,12) to (12,24) and the right bar from (24,12) to (26,24).
    AddVertex(left, top);
    AddVertex(left + extent, top + border);
    AddVertex(left, top + border);
    AddVertex(left + extent, top);
    AddVertex(left + extent, top + border);
    AddVertex(left, top);
    AddVertex(left, top + extent - border);
    AddVertex(left + extent, top + extent);
    AddVertex(left, top + extent);
    AddVertex(left + extent, top + extent - border);
    AddVertex(left + extent, top + extent);
    AddVertex(left, top + extent - border);
    AddVertex(left, top + border);
    AddVertex(left + border, top + border);
    AddVertex(left, top + extent - border);
    AddVertex(left + border, top + border);
    AddVertex(left + border, top + extent - border);
    AddVertex(left, top + extent - border);
    AddVertex(left + extent - border, top + border);
    AddVertex(left + extent, top + border);
    AddVertex(left + extent - border, top + extent - border);
    AddVertex(left + extent, top + border);
    AddVertex(left + extent, top + extent - border);
    AddVertex(left + extent - border, top + extent - border);
    if (isChecked)
    {
      // vertexIndex is 24 here, so the mark color covers vertices 24 to 35.
      for (int index = 0; index < markVertexCount; ++index)
        vertices[vertexIndex + index].Color = markArgb;
      if (style == CheckmarkStyle.Thin)
      {
        // Mark points are fractions of the box size measured from its top-left corner. Example:
        // size 16 puts 0.45 at an offset of 7.2.
        AddVertex(left + extent * 0.15f, top + extent * 0.35f);
        AddVertex(left + extent * 0.45f, top + extent * 0.65f);
        AddVertex(left + extent * 0.45f, top + extent * 0.85f);
        AddVertex(left + extent * 0.15f, top + extent * 0.35f);
        AddVertex(left + extent * 0.45f, top + extent * 0.85f);
        AddVertex(left + extent * 0.15f, top + extent * 0.55f);
        AddVertex(left + extent * 0.45f, top + extent * 0.65f);
        AddVertex(left + extent * 0.85f, top + extent * 0.2f);
        AddVertex(left + extent * 0.45f, top + extent * 0.85f);
        AddVertex(left + extent * 0.45f, top + extent * 0.85f);
        AddVertex(left + extent * 0.85f, top + extent * 0.2f);
        AddVertex(left + extent * 0.85f, top + extent * 0.4f);
      }
      else if (style == default(CheckmarkStyle))
      {
        AddVertex(left + extent * 0.15f, top + extent * 0.25f);
        AddVertex(left + extent * 0.45f, top + extent * 0.55f);
        AddVertex(left + extent * 0.45f, top + extent * 0.85f);
        AddVertex(left + extent * 0.15f, top + extent * 0.25f);
        AddVertex(left + extent * 0.45f, top + extent * 0.85f);
        AddVertex(left + extent * 0.15f, top + extent * 0.55f);
        AddVertex(left + extent * 0.45f, top + extent * 0.55f);
        AddVertex(left + extent * 0.85f, top + extent * 0.1f);
        AddVertex(left + extent * 0.45f, top + extent * 0.85f);
        AddVertex(left + extent * 0.45f, top + extent * 0.85f);
        AddVertex(left + extent * 0.85f, top + extent * 0.1f);
        AddVertex(left + extent * 0.85f, top + extent * 0.4f);
      }
      else if (style == CheckmarkStyle.XMark)
      {
        // Two diagonal bars, each made of two triangles, form the cross.
        AddVertex(left + extent * 0.093f, top + extent * 0.207f);
        AddVertex(left + extent * 0.207f, top + extent * 0.093f);
        AddVertex(left + extent * 0.907f, top + extent * 0.793f);
        AddVertex(left + extent * 0.093f, top + extent * 0.207f);
        AddVertex(left + extent * 0.907f, top + extent * 0.793f);
        AddVertex(left + extent * 0.793f, top + extent * 0.907f);
        AddVertex(left + extent * 0.207f, top + extent * 0.907f);
        AddVertex(left + extent * 0.093f, top + extent * 0.793f);
        AddVertex(left + extent * 0.793f, top + extent * 0.093f);
        AddVertex(left + extent * 0.207f, top + extent * 0.907f);
        AddVertex(left + extent * 0.793f, top + extent * 0.093f);
        AddVertex(left + extent * 0.907f, top + extent * 0.207f);
      }
    }
    // The first call creates the cached buffer with triangle-list topology. Later calls only swap
    // in the vertices and set rbiaf on the buffer.
    if (this.rbful == null)
    {
      this.rbful = new tavuf((tavwt) this);
      this.rbful.rbfkj = PrimitiveTopology.TriangleList;
      this.rbful.rbfjr = vertices;
      this.rbful.rbfkk = vertices.Length;
      this.rbful.rbfkm = 12;
      this.rbful.rbfjn = tavuf.ppejf.rbfjr;
    }
    else
    {
      this.rbful.rbfjr = vertices;
      this.rbful.rbfkk = vertices.Length;
      this.rbful.rbiaf = true;
    }
    this.rbhme((tawbn) this.rbful);
  }

  /// <summary>
  /// True only for a tavuf whose rbfju array exists and is not empty.
  /// </summary>
  public override bool rbrdn(tawbn primitive)
  {
    return primitive is tavuf buffer && buffer.rbfju != null && buffer.rbfju.Length != 0;
  }
}
