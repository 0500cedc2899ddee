/*
 * Holds a volumetric image, which is a stack of slices tiled into one slice map of 4 bytes per
 * pixel, together with the settings used to render it as a box inside a View3D. Every public load
 * method ends in LoadFromBytes, which stores the pixels and raises m_imgOutOfDate and
 * m_modelChanged. UpdateModel3D later creates or refreshes the renderer's volume model, pushes the
 * current settings to it and rebuilds the world matrix through UpdateWvp. WPF dependency
 * properties sit in front of the m_ fields: most change callbacks copy the new value into its
 * field, attach nested value objects to this model and call AttachedCall. Hit testing and
 * GetPointCoords reuse the same rotation, size and axis-mapped position.
 */
using System;
using System.Windows;
using System.ComponentModel;
using System.Windows.Media.Imaging;
using System.IO;
using ElvaRo.RenderingDefinitions;
using System.Collections.Generic;
using SharpDX;
using ElvaRo.WPF.ChartingMVVM;
using ElvaRo.WPF.ChartingMVVM.Views.View3D;

namespace ElvaRo.WPF.ChartingMVVM.Views.View3D {
  /// <summary>Implements Volume model.</summary>
  [Serializable]
  [Description("Volume model.")]
  public class VolumeModel : TransparencyRenderItem
  {
    /// <summary>
    /// Say whether the owner View3D's primary or secondary axis maps Position into scene
    /// coordinates on each dimension. AxisBinding_Reset and the *AxisBinding_SetValue methods turn
    /// these into m_XAxis3D, m_YAxis3D and m_ZAxis3D.
    /// </summary>
    internal Axis3DBinding m_xAxisBinding;
    internal Axis3DBinding m_yAxisBinding;
    internal Axis3DBinding m_zAxisBinding;
    /// <summary>
    /// Sent as the last argument of SetVolumeModelColorRangeToClip in UpdateModel3D, alongside the
    /// bounds in m_ColorRangeToClip.
    /// </summary>
    internal bool m_ClipColorRange;
    
    /// <summary>
    /// Slice map pixels, 4 bytes per pixel, so the length is always 4 * m_width * m_height once
    /// LoadFromBytes accepts them. LoadFromBytes keeps the caller's array reference, so later
    /// writes to that array change this model's data without raising m_imgOutOfDate.
    /// </summary>
    internal byte[] m_imgData = null;
    /// <summary>
    /// Last frame array handed to LoadFromSlices. SlicesPropertyChangedCallback compares new Data
    /// values against it by reference, so the same array is not loaded twice. It is not serialized
    /// and is null after deserialization.
    /// </summary>
    [NonSerialized] internal BitmapFrame[] m_Slices = null;
    /// <summary>
    /// Pixel size of the whole slice map, not of one slice. UpdateModel3D checks both values
    /// against the device's maximum texture size before uploading.
    /// </summary>
    internal int m_width = 0;
    internal int m_height = 0;

    /// <summary>
    /// Latest camera ray passed to an internal IsPositionOver overload. The public
    /// IsPositionOver(x, y) has no ray of its own and reuses this one.
    /// </summary>
    [NonSerialized] Ray m_ray;
    /// <summary>
    /// Axis objects resolved from the bindings, used to map Position into scene coordinates. They
    /// stay null until an owner View3D is known, and they are not serialized.
    /// </summary>
    [NonSerialized] internal ElvaRo.WPF.ChartingMVVM.Axes.Axis3DBase m_XAxis3D;
    [NonSerialized] internal ElvaRo.WPF.ChartingMVVM.Axes.Axis3DBase m_YAxis3D;
    [NonSerialized] internal ElvaRo.WPF.ChartingMVVM.Axes.Axis3DBase m_ZAxis3D;
    /// <summary>
    /// Renderer-side model created through Chart.m_rd. It is null until UpdateModel3D first
    /// succeeds, and again after Dispose_Model3D or Dispose.
    /// </summary>
    [NonSerialized] internal DX11VolumeModel m_model3D;
    /// <summary>
    /// World matrix built by UpdateWvp from rotation, size and the axis-mapped position.
    /// IsPositionOver inverts a copy of it to bring the camera ray into the model's local space.
    /// </summary>
    [NonSerialized] internal Matrix m_wvp;

    /// <summary>
    /// These initializers apply before any constructor body runs, and they are the only values a
    /// model made by the parameterless constructor gets. The other constructors call Construct,
    /// which replaces the nested value objects with ones created with this model passed in.
    /// </summary>
    internal SizeDoubleXYZ m_size = new SizeDoubleXYZ(100, 100, 100);
    internal PointDoubleXYZ m_rotation = new PointDoubleXYZ(0, 0, 0);
    internal PointDoubleXYZ m_position = new PointDoubleXYZ(55, 50, 50);

    /// <summary>
    /// True while m_imgData has not yet reached the renderer. LoadFromBytes sets it, and so does
    /// Dispose_Model3D when it drops a live model. UpdateModel3D clears it after its upload step.
    /// </summary>
    internal bool m_imgOutOfDate = true;

    /// <summary>
    /// Per-channel settings that UpdateModel3D narrows to float before sending. Darkness is also
    /// the base that the mouse-over highlight lowers.
    /// </summary>
    internal PointRGB m_brightness = new PointRGB(1, 1, 1);
    internal PointRGB m_darkness = new PointRGB(0, 0, 0);
    internal RangeXYZ m_sliceRange = new RangeXYZ(new PointDoubleXYZ(0, 0, 0), new PointDoubleXYZ(1, 1, 1));
    /// <summary>
    /// The threshold starts at 0.1 per channel, both here and in Construct. ThresholdProperty
    /// registers 0 as its default minimum instead.
    /// </summary>
    internal RangeRGB m_threshold = new RangeRGB(new PointRGB(0.1, 0.1, 0.1), new PointRGB(1, 1, 1));
    internal RangeRGB m_ColorRangeToClip = new RangeRGB(new PointRGB(0, 0, 0), new PointRGB(0, 0, 0));
    /// <summary>
    /// Passed field by field to SetVolumeModelSamplingRate: enabled, manual rate 512, target 20
    /// frames per second, rate range 128 to 512, Inerthness 25. Construct rebuilds an identical
    /// instance.
    /// </summary>
    internal SamplingRateOptions m_samplingRateOptions = new SamplingRateOptions()
    {
      Enabled = true,
      Inerthness = 25,
      ManualSamplingRate = 512,
      TargetFPS = 20,
      SamplingRateRange = new RangeInt(128, 512)
    };
    internal RayFunction m_rayFunction = RayFunction.Isosurface;
    /// <summary>
    /// Dirty flag for the render state. Loads, OnAttachedEvent, a successful Attach, mouse-over
    /// transitions and disposal all set it. Only the end of UpdateModel3D clears it, and only when
    /// there is an owner.
    /// </summary>
    [NonSerialized] internal bool m_modelChanged = true;
    /// <summary>
    /// Placeholder slice count until data is loaded. LoadFromBytes replaces it with the caller's
    /// count, or with the number of images in the LoadFromSlices paths.
    /// </summary>
    internal int m_amountOfSlices = int.MaxValue;
    internal float m_opacity = 1;
    internal float m_smoothness = 1;
    /// <summary>
    /// Sent to SetVolumeModelEmptySpaceSkipping. 128 matches the registered default of
    /// EmptySpaceSkippingProperty.
    /// </summary>
    internal int m_emptySpaceSkipping = 128;

    /// <summary>
    /// SizePropertyChangedCallback calls this after it has ruled out the same instance. A non-null
    /// size is attached to this model. A null size is replaced through Size_Reset with a fresh 100,
    /// 100, 100 object; Size_Reset's SetCurrentValue re-enters the callback, which returns at once
    /// because m_size already holds that object. OnAttachedEvent then marks the model changed.
    /// </summary>
    private void Size_SetValue(SizeDoubleXYZ value)
    {
      m_size = value;

      if (m_size != null)
      {
        m_size.Attach(this);

      }
      else
      {
        Size_Reset();
      }

      OnAttachedEvent(this, this, 0, "");
    }

    /// <summary>
    /// Same pattern as Size_SetValue. A null rotation falls back to 0, 0, 0 through Rotation_Reset,
    /// which also writes the replacement back into RotationProperty.
    /// </summary>
    private void Rotation_SetValue(PointDoubleXYZ value)
    {
      m_rotation = value;

      if (m_rotation != null)
      {
        m_rotation.Attach(this);
      }
      else
      {
        Rotation_Reset();
      }

      OnAttachedEvent(this, this, 0, "");
    }

    /// <summary>
    /// Same pattern as Size_SetValue. A null position falls back to 55, 50, 50 through
    /// Position_Reset before the change is flagged.
    /// </summary>
    private void Position_SetValue(PointDoubleXYZ value)
    {
      m_position = value;

      if (m_position != null)
      {
        m_position.Attach(this);
      }
      else
      {
        Position_Reset();
      }

      OnAttachedEvent(this, this, 0, "");
    }

    /// <summary>
    /// Looks the axis up at once from the owning View3D when there is one; otherwise it is resolved later.
    /// </summary>
    private void XAxisBinding_SetValue(Axis3DBinding value)
    {
      m_xAxisBinding = value;

      View3D owner = Owner as View3D;

      // Without a View3D owner the axis is cleared. UpdateWvp and Attach later call
      // AxisBinding_Reset, which looks the axis up again once an owner exists.
      if (owner == null)
      {
        this.m_XAxis3D = null;
      }
      else if (m_xAxisBinding == Axis3DBinding.Primary)
      {
        this.m_XAxis3D = owner.m_XAxisPrimary3D;
      }
      else
      {
        this.m_XAxis3D = owner.m_XAxisSecondary3D;
      }

      // OnAttachedEvent sets m_modelChanged and forwards this dirty-flag value to the base class
      // unchanged.
      OnAttachedEvent(this, this, 96, "");
    }

    private void YAxisBinding_SetValue(Axis3DBinding value)
    {
      m_yAxisBinding = value;

      View3D owner = Owner as View3D;

      if (owner == null)
      {
        this.m_YAxis3D = null;
      }
      else if (m_yAxisBinding == Axis3DBinding.Primary)
      {
        this.m_YAxis3D = owner.m_YAxisPrimary3D;
      }
      else
      {
        this.m_YAxis3D = owner.m_YAxisSecondary3D;
      }

      // The Y binding passes its own flag value, while the X and Z bindings share the same one.
      OnAttachedEvent(this, this, 4192, "");
    }

    private void ZAxisBinding_SetValue(Axis3DBinding value)
    {
      m_zAxisBinding = value;

      View3D owner = Owner as View3D;

      if (owner == null)
      {
        this.m_ZAxis3D = null;
      }
      else if (m_zAxisBinding == Axis3DBinding.Primary)
      {
        this.m_ZAxis3D = owner.m_ZAxisPrimary3D;
      }
      else
      {
        this.m_ZAxis3D = owner.m_ZAxisSecondary3D;
      }

      OnAttachedEvent(this, this, 96, "");
    }

    private int GetMaxSlicesOnRow(int width, int height, int maxAmountOfSlices)
    {
      int columns = (int)Math.Ceiling(Math.Sqrt(maxAmountOfSlices));
      int maxImgSide = width > height ? width : height;

      if (columns * maxImgSide < Chart.m_rd.GetMaxTextureSize())
      {
        return columns;
      }
      else
      {
        return 0;
      }
    }

    /// <summary>
    /// Creates an empty volume model.
    /// </summary>
    public VolumeModel()
    {
    }

    /// <summary>
    /// Creates a volume model for the given chart.
    /// </summary>
    /// <param name="chart"></param>
    public VolumeModel(LightningChart chart)
    {
      // Chart is assigned before anything loads so that LoadFromBytes can raise Chart.LC3DChanged.
      // Construct then sets up default settings owned by this model.
      Chart = chart;
      Construct();
    }

    /// <summary>
    /// Creates a volume model for the given chart and loads slices from a folder.
    /// </summary>
    /// <param name="chart"></param>
    /// <param name="folderPath"></param>
    public VolumeModel(LightningChart chart, string folderPath)
    {
      // Chart must be set before LoadFromSlices, because that method's error handlers report
      // through Chart.AddMessage and a successful load notifies Chart.LC3DChanged.
      Chart = chart;
      Construct();
      LoadFromSlices(folderPath);
    }

    /// <summary>
    /// Creates a volume model and loads slices from a folder.
    /// </summary>
    /// <param name="folderPath"></param>
    public VolumeModel(string folderPath)
    {
      // No chart is assigned here, so a successful load skips the LC3DChanged notification in
      // LoadFromBytes until SetChart or Chart is used.
      Construct();
      LoadFromSlices(folderPath);
    }

    /// <summary>
    /// Creates a volume model and loads a slice map from a file.
    /// </summary>
    /// <param name="filePath"></param>
    /// <param name="AmountOfSlices"></param>
    public VolumeModel(string filePath, int AmountOfSlices)
    {
      Construct();
      LoadFromSliceMap(filePath, AmountOfSlices);
    }

    /// <summary>
    /// Removes this model from the owning chart's View3D volume list only when
    /// m_removeFromCollection is set and every link from Owner down to m_listVolumeModels exists.
    /// Otherwise it does nothing.
    /// </summary>
    internal override void RemoveFromCollection(ChartNode item)
    {
      if (m_removeFromCollection && Owner != null && Owner.Chart != null && Owner.Chart.m_view3D.m_listVolumeModels != null)
      {
        Owner.Chart.m_view3D.m_listVolumeModels.Remove((VolumeModel)item);
      }
    }

    /// <summary>
    /// Creates a volume model for the given chart and loads a slice map from a file.
    /// </summary>
    /// <param name="chart"></param>
    /// <param name="filePath"></param>
    /// <param name="amountOfSlices"></param>
    public VolumeModel(LightningChart chart, string filePath, int amountOfSlices)
    {
      Chart = chart;
      Construct();
      LoadFromSliceMap(filePath, amountOfSlices);
    }

    /// <summary>
    /// Creates a volume model for the given chart from slice images.
    /// </summary>
    /// <param name="chart"></param>
    /// <param name="imgs"></param>
    public VolumeModel(LightningChart chart, BitmapFrame[] imgs)
    {
      Chart = chart;
      Construct();
      LoadFromSlices(imgs);
    }

    /// <summary>
    /// Creates a volume model for the given chart from a slice map image.
    /// </summary>
    /// <param name="chart"></param>
    /// <param name="img"></param>
    /// <param name="amountOfSlices"></param>
    public VolumeModel(LightningChart chart, BitmapFrame img, int amountOfSlices)
    {
      Chart = chart;
      Construct();
      LoadFromSliceMap(img, amountOfSlices);
    }

    /// <summary>
    /// Creates a volume model for the given chart from a byte array.
    /// </summary>
    /// <param name="chart"></param>
    /// <param name="data"></param>
    /// <param name="width"></param>
    /// <param name="height"></param>
    /// <param name="slicesAmount"></param>
    public VolumeModel(LightningChart chart, byte[] data, int width, int height, int slicesAmount)
    {
      Chart = chart;
      Construct();
      LoadFromBytes(data, width, height, slicesAmount);
    }

    /// <summary>
    /// Loads Volume data from a slice map image.
    /// </summary>
    /// <param name="img"></param>
    /// <param name="AmountOfSlices"></param>
    public void LoadFromSliceMap(BitmapFrame img, int AmountOfSlices)
    {
      // A null image is ignored without an error. Any other image is first converted to 32-bit
      // BGRA so that each pixel takes exactly the 4 bytes LoadFromBytes requires.
      if (img != null)
      {
        byte[] imgData = new byte[img.PixelWidth * img.PixelHeight * 4];
        BitmapFrame heightmapSource = ChartTools.BitmapFrameTo32BGRA(img);
        // The stride is one row of 4-byte pixels. For a 1024 x 512 map the buffer holds 1024 * 512
        // * 4 = 2,097,152 bytes, with 4096 bytes per row.
        heightmapSource.CopyPixels(imgData, img.PixelWidth * 4, 0);

        LoadFromBytes(imgData, img.PixelWidth, img.PixelHeight, AmountOfSlices);
      }
    }

    /// <summary>
    /// Loads Volume data from a byte array.
    /// </summary>
    /// <param name="data"></param>
    /// <param name="width"></param>
    /// <param name="height"></param>
    /// <param name="slicesAmount"></param>
    public void LoadFromBytes(byte[] data, int width, int height, int slicesAmount)
    {
      // Null data, or a length other than 4 bytes per pixel, ends in ArgumentException and leaves
      // the current volume unchanged. slicesAmount is not checked against the image. Example:
      // width 512 and height 256 need exactly 4 * 512 * 256 = 524,288 bytes.
      if (data != null && data.Length == 4 * width * height)
      {
        m_imgData = data;
        m_width = width;
        m_height = height;
        m_amountOfSlices = slicesAmount;

        // Both flags are needed. m_imgOutOfDate makes the next UpdateModel3D upload the pixels,
        // and m_modelChanged marks the render state dirty. The chart is told of the change only
        // when one is attached.
        m_imgOutOfDate = true;
        m_modelChanged = true;
        if (Chart != null)
        {
          Chart.LC3DChanged();
        }
      }
      else
      {
        throw new ArgumentException("Invalid parameters");
      }
    }

    /// <summary>
    /// Loads Volume data from the file system. 
    /// </summary>
    /// <param name="filePath"></param>
    /// <param name="amountOfSlices"></param>
    public void LoadFromSliceMap(string filePath, int amountOfSlices)
    {
      // The slice count comes from the caller, not from the image. Only out-of-memory and missing
      // file or folder errors become warnings through Chart.AddMessage. Any other exception,
      // including LoadBaseItemFromSlices' own for a null image, reaches the caller.
      try
      {
        ImageFormat slices = ChartTools.LoadSliceMapFromFile(filePath); 
        LoadBaseItemFromSlices(slices, amountOfSlices);
        
      }
      catch (OutOfMemoryException ex)
      {
        Chart.AddMessage(MessageSeverity.Warning, MessageType.VolumeModelError, this, "Out of memory", "", false, ex);
      }
      catch (FileNotFoundException ex)
      {
        Chart.AddMessage(MessageSeverity.Warning, MessageType.VolumeModelNotFound,this,"Texture file not found","",false,ex);
      }
      catch (DirectoryNotFoundException ex)
      {
        Chart.AddMessage(MessageSeverity.Warning, MessageType.VolumeModelNotFound, this,"Texture file not found", "", false, ex);
      }
    }

    /// <summary>
    /// Loads Volume data from slice images.
    /// </summary>
    /// <param name="imgs"></param>
    /// <see cref="ChartTools.LoadSlicesFromFiles"/>
    public bool LoadFromSlices(BitmapFrame[] imgs)
    {
      // m_Slices takes the new frames before any conversion, so it holds them even when loading
      // fails. SlicesPropertyChangedCallback relies on it to recognise a repeated Data value.
      m_Slices = imgs;
      // The slice count is the number of images ChartTools returns; for example, 200 frames give
      // amountOfSlices 200. ToNonIndexed turns the array into the single ImageFormat that
      // LoadBaseItemFromSlices reads.
      ImageFormat[] slices = ChartTools.LoadSlicesFromFiles(m_Slices, true);
      if (slices != null)
      {
        LoadBaseItemFromSlices(ChartTools.ToNonIndexed(slices, true), slices.Length);
      }

      // Returns false only when ChartTools produced no slices. Exceptions from
      // LoadBaseItemFromSlices or LoadFromBytes are not caught here and reach the caller.
      return slices != null;
    }

    /// <summary>
    /// Loads Volume data from the file system.
    /// </summary>
    /// <param name="folderPath"></param>
    /// <see cref="ChartTools.LoadSlicesFromDirectory"/>
    public void LoadFromSlices(string folderPath)
    {
      // Every exception from the load becomes a warning through Chart.AddMessage, with the stack
      // trace as detail. The specific handlers come before the general one, so missing files and
      // folders get the not-found message type.
      try
      {
        // A null result is turned into an exception so that the general handler below reports it
        // the same way as any other failure.
        ImageFormat[] slices = ChartTools.LoadSlicesFromDirectory(folderPath, true);
        if (slices != null)
        {
          LoadBaseItemFromSlices(ChartTools.ToNonIndexed(slices, true), slices.Length);
        }
        else
        {
          throw new Exception("Unknown error : could not load slices from the files");
        }
      }
      catch (OutOfMemoryException ex)
      {
        Chart.AddMessage(MessageSeverity.Warning, MessageType.VolumeModelError, this, "Out of memory", ex.StackTrace, false, ex);
      }
      catch (FileNotFoundException ex)
      {
        Chart.AddMessage(MessageSeverity.Warning, MessageType.VolumeModelNotFound,this,"Slices file not found", ex.StackTrace, false, ex);
      }
      catch (DirectoryNotFoundException ex)
      {
        Chart.AddMessage(MessageSeverity.Warning, MessageType.VolumeModelNotFound, this,"Slices file not found", ex.StackTrace, false, ex);
      }
      catch (Exception ex)
      {
        Chart.AddMessage(MessageSeverity.Warning, MessageType.VolumeModelError, this,ex.Message, ex.StackTrace, false, ex);
      }
    }  
    /// <summary>
    /// Set chart object. Required for bitmap loading.
    /// </summary>
    /// <param name="chart"></param>
    public void SetChart(LightningChart chart)
    {
      Chart = chart;
    }

    /// <summary>
    /// Creates a volume model owned by the given 3D view.
    /// </summary>
    /// <param name="owner"></param>
    public VolumeModel(View3D owner) : base(owner)
    {
      // The bindings are set before Construct, whose AxisBinding_Reset resolves them against this
      // owner's primary axes.
      m_xAxisBinding = Axis3DBinding.Primary;
      m_yAxisBinding = Axis3DBinding.Primary;
      m_zAxisBinding = Axis3DBinding.Primary;
      Construct();
    }

    /// <summary>
    /// Creates a volume model owned by the given 3D view, with axis bindings.
    /// </summary>
    /// <param name="owner"></param>
    /// <param name="xAxis"></param>
    /// <param name="yAxis"></param>
    /// <param name="zAxis"></param>
    public VolumeModel(View3D owner,
      Axis3DBinding xAxis,
      Axis3DBinding yAxis,
      Axis3DBinding zAxis) : base(owner)
    {
      m_xAxisBinding = xAxis;
      m_yAxisBinding = yAxis;
      m_zAxisBinding = zAxis;

      // The fields are assigned first. If WPF runs the binding callbacks for these values, the
      // callbacks find them equal and skip the *AxisBinding_SetValue methods. Construct then
      // resolves the axes.
      SetCurrentValue(XAxisBindingProperty, this.m_xAxisBinding);
      SetCurrentValue(YAxisBindingProperty, this.m_yAxisBinding);
      SetCurrentValue(ZAxisBindingProperty, this.m_zAxisBinding);

      Construct();

    }

    private void LoadBaseItemFromSlices(ImageFormat slices, int amountOfSlices)
    {
      if (slices != null)
      {
        // The dimensions come back as floats and are truncated to ints. getData(false) supplies
        // the pixel bytes, and LoadFromBytes throws if their length is not 4 * width * height.
        SizeFloat size = slices.getDimensions();
        LoadFromBytes(slices.getData(false), (int)size.Width, (int)size.Height, amountOfSlices);
      }
      else
      {
        throw new Exception("Invalid Imaging");
      }
    }

    /// <summary>
    /// Restores every rendering setting to its default, creating nested value objects with this
    /// model passed in, and then mirrors the values into their dependency properties. Each field
    /// already holds the value given to SetCurrentValue, so any change callback that runs returns
    /// on its equality test instead of applying the value again.
    /// </summary>
    protected void Construct()
    {
      m_brightness = new PointRGB(this, 1, 1, 1);
      m_darkness = new PointRGB(this, 0, 0, 0);
      m_ClipColorRange = false;
      m_ColorRangeToClip = new RangeRGB(this, new PointRGB(0, 0, 0), new PointRGB(0, 0, 0));
      m_sliceRange = new RangeXYZ(this, new PointDoubleXYZ(0, 0, 0), new PointDoubleXYZ(1, 1, 1));
      m_threshold = new RangeRGB(this, new PointRGB(0.1, 0.1, 0.1), new PointRGB(1, 1, 1));
      m_samplingRateOptions = new SamplingRateOptions()
      {
        Enabled = true,
        Inerthness = 25,
        ManualSamplingRate = 512,
        TargetFPS = 20,
        SamplingRateRange = new RangeInt(128, 512)
      };
      m_rayFunction = RayFunction.Isosurface;
      m_modelChanged = true;
      m_amountOfSlices = int.MaxValue;
      m_opacity = 1;
      m_smoothness = 1;
      m_emptySpaceSkipping = 128;

      // The reset methods also assign their field before calling SetCurrentValue, for the same
      // reason. AxisBinding_Reset does nothing until an owner exists.
      Size_Reset();
      Rotation_Reset();
      Position_Reset();
      AxisBinding_Reset();

      SetCurrentValue(BrightnessProperty, m_brightness);
      SetCurrentValue(DarknessProperty, m_darkness);
      SetCurrentValue(SliceRangeProperty, m_sliceRange);
      SetCurrentValue(ThresholdProperty, m_threshold);
      SetCurrentValue(SamplingRateOptionsProperty, m_samplingRateOptions);
      SetCurrentValue(RayFunctionProperty, m_rayFunction);
      // Opacity and smoothness are kept as float but registered as double, so they are widened
      // here and narrowed again in their callbacks.
      SetCurrentValue(OpacityProperty, (double)m_opacity);
      SetCurrentValue(SmoothnessProperty, (double)m_smoothness);
      SetCurrentValue(EmptySpaceSkippingProperty, m_emptySpaceSkipping);
    }

    /// <summary>
    /// Used by Construct and whenever Size is set to null. Assigning m_size first makes the
    /// re-entrant SizePropertyChangedCallback return early.
    /// </summary>
    private void Size_Reset()
    {
      m_size = new SizeDoubleXYZ(this, 100, 100, 100);
      SetCurrentValue(SizeProperty, m_size);
    }

    private void Rotation_Reset()
    {
      m_rotation = new PointDoubleXYZ(this, 0, 0, 0);
      SetCurrentValue(RotationProperty, m_rotation);
    }

    private void Position_Reset()
    {
      m_position = new PointDoubleXYZ(this, 55, 50, 50);
      SetCurrentValue(PositionProperty, m_position);
    }

    /// <summary>
    /// Releases the resources of the model.
    /// </summary>
    /// <param name="disposing"></param>
    protected override void Dispose(bool disposing)
    {
      // Nested value objects and the renderer model are released only on an explicit dispose. The
      // references below are cleared on both paths.
      if (disposing)
      {
        if (m_position != null)
        {
          m_position.Dispose();
        }

        if (m_rotation != null)
        {
          m_rotation.Dispose();
        }

        if (m_size != null)
        {
          m_size.Dispose();
        }

        if (m_brightness != null)
        {
          m_brightness.Dispose();
        }

        if (m_darkness != null)
        {
          m_darkness.Dispose();
        }

        if (m_sliceRange != null)
        {
          m_sliceRange.Dispose();
        }

        if (m_threshold != null)
        {
          m_threshold.Dispose();
        }

        if (m_ColorRangeToClip != null)
        {
          m_ColorRangeToClip.Dispose();
        }

        if (m_samplingRateOptions != null)
        {
          m_samplingRateOptions.Dispose();
        }
        Dispose_Model3D();
      }

      this.m_position = null;
      this.m_rotation = null;
      this.m_size = null;
      this.m_XAxis3D = null;
      this.m_YAxis3D = null;
      this.m_ZAxis3D = null;
      this.m_brightness = null;
      this.m_darkness = null;
      this.m_sliceRange = null;
      this.m_threshold = null;
      this.m_samplingRateOptions = null;
      this.m_Slices = null;
      this.m_model3D = null;
      this.m_imgData = null;
      this.m_ColorRangeToClip = null;
      // The flag stays set, so any later UpdateModel3D treats the model as dirty.
      this.m_modelChanged = true;

      base.Dispose(disposing);
    }

    private void SlicesTest(BitmapFrame[] input)
    {
      if (m_Slices == null)
      {
        LoadFromSlices(input);
      }
      else if (input.Length != m_Slices.Length)
      {
        LoadFromSlices(input);
      }
      else
      {
        for (int i = 0; i < input.Length; i++)
        {
          if (!input[i].Equals(m_Slices[i]))
          {
            LoadFromSlices(input);
            return;
          }
        }
      }
    }

    /// <summary>
    /// When the rendering device changes, the old renderer-side model is dropped. Dispose_Model3D
    /// raises m_imgOutOfDate so that the next UpdateModel3D uploads the pixels to the new device.
    /// </summary>
    internal void Device3DChanged()
    {
      if (RenderingTools.IsRenderingActive(Chart, false) && Chart.m_rd != null)
      {
        Dispose_Model3D();
      }
    }

    /// <summary>
    /// m_imgOutOfDate is raised only when a model existed; without one, UpdateModel3D creates a
    /// fresh model from m_imgData anyway. m_modelChanged is raised in every case.
    /// </summary>
    internal void Dispose_Model3D()
    {
      if (m_model3D != null)
      {
        m_model3D.Dispose();
        m_model3D = null;
        m_imgOutOfDate = true;
      }

      m_modelChanged = true;
    }

    /// <summary>
    /// Does nothing until a renderer and pixel data both exist. Otherwise it brings the renderer's
    /// texture up to date, reusing the existing model's memory or creating a box model. It then
    /// sends each setting, narrowed to float where needed, and finally rebuilds the world matrix
    /// through UpdateWvp.
    /// </summary>
    internal void UpdateModel3D()
    {
      if (Chart.m_rd != null && m_imgData != null)
      {
        try
        {
          if (m_imgOutOfDate)
          {
            // A slice map wider or taller than the device's largest texture is not uploaded, and a
            // warning is posted instead. m_imgOutOfDate is still cleared below, so the warning
            // comes back only after new data arrives or the model is dropped.
            int maxTextureSize = Chart.m_rd.GetMaxTextureSize();
            if (maxTextureSize < m_width || maxTextureSize < m_height)
            {
              Chart.AddMessage(MessageSeverity.Warning, MessageType.VolumeModelError, this, "Texture of too high resolution", "", false, null);
            }
            else if (m_model3D != null)
            {
              Chart.m_rd.UpdateVolumeModelMemory(m_model3D, m_imgData, m_width, m_height, m_amountOfSlices);
            }
            else
            {
              m_model3D = Chart.m_rd.CreateVolumeModelBox(m_imgData, m_width, m_height, m_amountOfSlices);
            }
            m_imgOutOfDate = false;
          }

          // Creates the model when the upload step left none, for instance when the image was
          // flagged out of date only by LoadFromBytes and a model was created just above.
          if (m_model3D == null)
          {
            m_model3D = Chart.m_rd.CreateVolumeModelBox(m_imgData, m_width, m_height, m_amountOfSlices);
          }

          // If the renderer returns no model, no settings can be applied. Returning here also
          // skips UpdateWvp and leaves m_modelChanged set.
          if (m_model3D == null)
          {
            return;
          }

          Chart.m_rd.SetVolumeModelSamplingRate(
            m_model3D,
            m_samplingRateOptions.m_enabled,
            m_samplingRateOptions.m_manualSamplingRate,
            m_samplingRateOptions.m_targetFPS,
            m_samplingRateOptions.m_samplingRateRange.m_min,
            m_samplingRateOptions.m_samplingRateRange.m_max,
            m_samplingRateOptions.m_inerthness);


          if (m_brightness != null)
          {
            Chart.m_rd.SetVolumeModelBrightness(m_model3D,
              (float)m_brightness.m_dR,
              (float)m_brightness.m_dG,
              (float)m_brightness.m_dB);
          }
          if (m_rayFunction != null)
          {
            Chart.m_rd.SetVolumeModelRayFunction(m_model3D, m_rayFunction);
          }
          if (m_darkness != null)
          {
            // While the mouse is over this model and highlighting is on, each darkness channel is
            // sent 0.1 lower; for example, 0.3 becomes 0.2 and 0 becomes -0.1. The stored
            // m_darkness is not changed.
            if (Chart.m_view3D.m_mouseOverTracker.CurrentItem == (object)this && m_mouseHighlight != MouseOverHighlight.None)
            {
              Chart.m_rd.SetVolumeModelDarkness(m_model3D,
              (float)(m_darkness.m_dR - 0.1f),
              (float)(m_darkness.m_dG - 0.1f),
              (float)(m_darkness.m_dB - 0.1f));
            }
            else
            {
              Chart.m_rd.SetVolumeModelDarkness(m_model3D,
              (float)m_darkness.m_dR,
              (float)m_darkness.m_dG,
              (float)m_darkness.m_dB);
            }
          }
          if (m_sliceRange != null)
          {
            Chart.m_rd.SetVolumeModelSliceRange(m_model3D,
              (float)m_sliceRange.m_min.m_dX,
              (float)m_sliceRange.m_min.m_dY,
              (float)m_sliceRange.m_min.m_dZ,
              (float)m_sliceRange.m_max.m_dX,
              (float)m_sliceRange.m_max.m_dY,
              (float)m_sliceRange.m_max.m_dZ);
          }
          if (m_threshold != null)
          {
            Chart.m_rd.SetVolumeModelThreshold(m_model3D,
              (float)m_threshold.m_min.m_dR,
              (float)m_threshold.m_min.m_dG,
              (float)m_threshold.m_min.m_dB,
              (float)m_threshold.m_max.m_dR,
              (float)m_threshold.m_max.m_dG,
              (float)m_threshold.m_max.m_dB);
          }
          if (m_ColorRangeToClip != null)
          {
            Chart.m_rd.SetVolumeModelColorRangeToClip(m_model3D,
              (float)m_ColorRangeToClip.m_min.m_dR,
              (float)m_ColorRangeToClip.m_min.m_dG,
              (float)m_ColorRangeToClip.m_min.m_dB,
              (float)m_ColorRangeToClip.m_max.m_dR,
              (float)m_ColorRangeToClip.m_max.m_dG,
              (float)m_ColorRangeToClip.m_max.m_dB, 
              m_ClipColorRange);
          }
          if (m_opacity != null)
          {
            Chart.m_rd.SetVolumeModelOpacity(m_model3D, m_opacity);
          }
          if (m_smoothness != null)
          {
            Chart.m_rd.SetVolumeModelSmoothness(m_model3D, m_smoothness);
          }
          if (m_emptySpaceSkipping != null)
          {
            Chart.m_rd.SetVolumeModelEmptySpaceSkipping(m_model3D, m_emptySpaceSkipping);
          }  
        }
        catch (Exception ex)
        {
          // Any failure during upload or while applying settings becomes a recoverable error
          // message rather than an exception. Execution then continues, and the world matrix is
          // still rebuilt below.
          Chart.AddMessage(MessageSeverity.RecoverableError, MessageType.VolumeModelError, this, "Error when loading texture file", ex.StackTrace, false, ex);
        }
        // m_modelChanged is cleared only when there is an owner, because UpdateWvp needs the
        // owner's axes and View3D dimensions to place the model.
        if (Owner != null)
        {
          UpdateWvp();
          m_modelChanged = false;
        }
      }
    }

    /// <summary>
    /// First tries to resolve any missing axes. If any input is still missing, it returns without
    /// error and keeps the previous m_wvp.
    /// </summary>
    private void UpdateWvp()
    {
      if (m_XAxis3D == null || m_YAxis3D == null || m_ZAxis3D == null)
      {
        AxisBinding_Reset();
      }

      if (this.m_rotation == null
        || this.m_position == null
        || Owner == null
        || m_XAxis3D == null
        || m_YAxis3D == null
        || m_ZAxis3D == null
        || Chart == null
        || Chart.m_rd == null)
      {
        return;
      }

      // Rotation is stored in degrees and converted to radians, with Y as yaw, X as pitch and Z as
      // roll. Example: a rotation of (0, 90, 0) gives a yaw of pi / 2, a quarter turn about the
      // vertical axis.
      Matrix rotationMatrix = Matrix.RotationYawPitchRoll(
        (float)((Math.PI * m_rotation.m_dY) / 180.0),
        (float)((Math.PI * m_rotation.m_dX) / 180.0),
        (float)((Math.PI * m_rotation.m_dZ) / 180.0));

      View3D View3Downer = Owner as View3D;
      // Position is in axis units. Each bound axis maps its value across the matching View3D
      // dimension, so the same Position lands elsewhere after an axis range changes.
      float fPosX = m_XAxis3D.ValueToAxisCoordinatesF(m_position.X, View3Downer.m_dimensions.m_dWidth);

      float fPosY = m_YAxis3D.ValueToAxisCoordinatesF(m_position.Y, View3Downer.m_dimensions.m_dHeight);
      float fPosZ = m_ZAxis3D.ValueToAxisCoordinatesF(m_position.Z, View3Downer.m_dimensions.m_dDepth);

      Matrix scaleMatrix = Matrix.Scaling(
        (float)m_size.m_dWidth,
        (float)m_size.m_dHeight,
        (float)m_size.m_dDepth);

      // SharpDX multiplies row vectors, so a vertex is first rotated, then scaled by Size along
      // the scene axes, then moved to the axis-mapped position.
      m_wvp = rotationMatrix * scaleMatrix * Matrix.Translation(fPosX, fPosY, fPosZ);
    }

    /// <summary>
    /// Chooses the primary or secondary axis of the owner View3D for each binding. With no owner it
    /// returns and leaves the current axes unchanged.
    /// </summary>
    private void AxisBinding_Reset()
    {
      if (Owner == null)
      {
        return;
      }

      View3D View3Downer = Owner as View3D;

      if (m_xAxisBinding == Axis3DBinding.Primary)
      {
        this.m_XAxis3D = View3Downer.m_XAxisPrimary3D;
      }
      else
      {
        this.m_XAxis3D = View3Downer.m_XAxisSecondary3D;
      }

      if (m_yAxisBinding == Axis3DBinding.Primary)
      {
        this.m_YAxis3D = View3Downer.m_YAxisPrimary3D;
      }
      else
      {
        this.m_YAxis3D = View3Downer.m_YAxisSecondary3D;
      }

      if (m_zAxisBinding == Axis3DBinding.Primary)
      {
        this.m_ZAxis3D = View3Downer.m_ZAxisPrimary3D;
      }
      else
      {
        this.m_ZAxis3D = View3Downer.m_ZAxisSecondary3D;
      }
    }

    /// <summary>
    /// Handles mouse interaction by storing the ray and the mouse-over state before delegating to
    /// the base hit test.
    /// </summary>
    internal bool IsPositionOver(UserInteractiveDeviceEventArgs args, UserInteractiveDeviceEventType eventType, Ray rayFromCamera, InteractionType interaction)
    {
      m_ray = rayFromCamera;

      // The model is marked changed when the pointer moves while already over it, or enters while
      // it was not over it, so that UpdateModel3D refreshes the darkness highlight. Any other
      // combination clears the flag.
      m_modelChanged = ((isCurrentMouseOverItem == true) && (interaction == InteractionType.Move)) || ((isCurrentMouseOverItem == false) && (interaction == InteractionType.Enter));
      isCurrentMouseOverItem = interaction == InteractionType.Enter;

      return base.IsPositionOver(args, eventType, interaction, true, false, false);
    }

    /// <summary>
    /// Checks whether the given screen position is over the model.
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <returns></returns>
    public bool IsPositionOver(int x, int y)
    {
      // Uses the ray stored by the latest internal hit test; the distance result is discarded.
      float distance = -1;
      return IsPositionOver(x, y, m_ray, out distance);
    }

    /// <summary>
    /// distance is -1 when no test runs (no renderer model, or user interaction off), 0 on a miss,
    /// and the renderer's hit distance otherwise.
    /// </summary>
    internal bool IsPositionOver(int x, int y, Ray rayFromCamera, out float distance)
    {
      m_ray = rayFromCamera;
      distance = -1;

      if (m_model3D == null)
      {
        return false;
      }

      if (!m_bUserInteraction)
      {
        return false;
      }

      // Matrix is a struct, so inverting the copy leaves m_wvp untouched. The inverse takes the
      // camera ray into model space: the direction goes through TransformNormal, which ignores
      // translation, and the origin through TransformCoordinate, which applies it.
      Matrix inverseWvp = m_wvp;
      inverseWvp.Invert();

      Vector3 rayDir = new Vector3(rayFromCamera.Direction.X, rayFromCamera.Direction.Y, rayFromCamera.Direction.Z);
      Vector3.TransformNormal(ref rayDir, ref inverseWvp, out rayDir);
      Vector3 rayPos = new Vector3(rayFromCamera.Position.X, rayFromCamera.Position.Y, rayFromCamera.Position.Z);
      Vector3.TransformCoordinate(ref rayPos, ref inverseWvp, out rayPos);

      Ray ray = new Ray(rayPos, rayDir);

      float dist = 0;
      Vector3[] points = null;
      if (Chart.m_rd.IsPositionOverVolumeModel(m_model3D, x, y, ray, points, points, out dist, true))
      {
        distance = dist;
        return true;
      }
      else
      {
        distance = 0;
        return false;
      }
    }

    /// <summary>
    /// Appends the scene-space corner points of the part of the volume selected by the slice range,
    /// without clearing output first. Nothing is added unless the owner is a View3D.
    /// </summary>
    internal void GetPointCoords<T>(ref T output)
     where T : IList<Vector3>
    {
      if (Owner is View3D)
      {
        // The centre of the slice range is measured from the centre of a unit cube. Example: an X
        // range of 0.2 to 0.6 gives 0.2 + 0.2 - 0.5 = -0.1, so with width 100 the centre is at -10
        // and the box is 0.4 * 100 = 40 wide.
        float relPosX = (float)(m_sliceRange.m_min.m_dX + (m_sliceRange.m_max.m_dX - m_sliceRange.m_min.m_dX) / 2 - 0.5);
        float relPosY = (float)(m_sliceRange.m_min.m_dY + (m_sliceRange.m_max.m_dY - m_sliceRange.m_min.m_dY) / 2 - 0.5);
        float relPosZ = (float)(m_sliceRange.m_min.m_dZ + (m_sliceRange.m_max.m_dZ - m_sliceRange.m_min.m_dZ) / 2 - 0.5);

        float posX = (float)(relPosX * m_size.m_dWidth);
        float posY = (float)(relPosY * m_size.m_dHeight);
        float posZ = (float)(relPosZ * m_size.m_dDepth);

        SizeFloat3D sizeBox = new SizeFloat3D(
          (float)((m_sliceRange.m_max.m_dX - m_sliceRange.m_min.m_dX) * m_size.m_dWidth),
          (float)((m_sliceRange.m_max.m_dY - m_sliceRange.m_min.m_dY) * m_size.m_dHeight),
          (float)((m_sliceRange.m_max.m_dZ - m_sliceRange.m_min.m_dZ) * m_size.m_dDepth));

        BoundingBox3D bBox = new BoundingBox3D(new PointFloat3D(posX, posY, posZ), sizeBox);

        // Size is applied here by scaling the box offsets directly, before rotation. The corners
        // are then rotated about the model origin and shifted by the axis-mapped position, without
        // using m_wvp.
        Matrix rotationMatrix = Matrix.RotationYawPitchRoll(
          (float)((Math.PI * m_rotation.m_dY) / 180.0),
          (float)((Math.PI * m_rotation.m_dX) / 180.0),
          (float)((Math.PI * m_rotation.m_dZ) / 180.0));

        View3D View3Downer = Owner as View3D;
        Vector3 posVect = new Vector3(m_XAxis3D.ValueToAxisCoordinatesF(m_position.m_dX, View3Downer.m_dimensions.m_dWidth),
          m_YAxis3D.ValueToAxisCoordinatesF(m_position.m_dY, View3Downer.m_dimensions.m_dHeight),
          m_ZAxis3D.ValueToAxisCoordinatesF(m_position.m_dZ, View3Downer.m_dimensions.m_dDepth));

        for (int i = 0; i < bBox.m_points.Length; i++)
        {
          output.Add(posVect + Vector3.TransformCoordinate(new Vector3(bBox.m_points[i].X, bBox.m_points[i].Y, bBox.m_points[i].Z), rotationMatrix));
        }
      }
    }

    /// <summary>
    /// Returns an empty string.
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
      return "";
    }

    /// <summary>
    /// Each change reported by a setter or a nested value object marks the model changed, then
    /// forwards the notification with this model as the sender.
    /// </summary>
    internal override void OnAttachedEvent(object sender, object source, uint dirtyFlags, string propName)
    {
      m_modelChanged = true;
      base.OnAttachedEvent(this, source, dirtyFlags, propName);
    }

    /// <summary>
    /// Attaches the model, resolves its axes from the new owner and re-attaches each nested value
    /// object. A successful base attach marks the model changed, and the result is true when any of
    /// the attach calls returned true.
    /// </summary>
    internal override bool Attach(IChartNodeInt parent)
    {
      bool ok = base.Attach(parent);
      m_modelChanged |= ok;

      AxisBinding_Reset();

      if (m_size != null)
      {
        ok |= m_size.Attach(this);
      }

      if (m_rotation != null)
      {
        ok |= m_rotation.Attach(this);
      }

      if (m_position != null)
      {
        ok |= m_position.Attach(this);
      }

      if (m_brightness != null)
      {
        ok |= m_brightness.Attach(this);
      }

      if (m_darkness != null)
      {
        ok |= m_darkness.Attach(this);
      }

      if (m_ColorRangeToClip != null)
      {
        ok |= m_ColorRangeToClip.Attach(this);
      }

      if (m_sliceRange != null)
      {
        ok |= m_sliceRange.Attach(this);
      }

      if (m_threshold != null)
      {
        ok |= m_threshold.Attach(this);
      }

      if (m_samplingRateOptions != null)
      {
        ok |= m_samplingRateOptions.Attach(this);
      }

      if (m_position != null)
      {
        ok |= m_position.Attach(this);
      }

      return ok;
    }

    /// <summary>
    /// The property callbacks share one pattern: ignore a value that equals the current field,
    /// apply it through the matching setter or field, then call AttachedCall(0, null).
    /// </summary>
    internal static void SizePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      VolumeModel This = (VolumeModel)d;
      SizeDoubleXYZ value = (SizeDoubleXYZ)e.NewValue;

      if (This.m_size == value)
      {
        return;
      }

      This.Size_SetValue(value);
      This.AttachedCall(0, null);
    }

    internal static void RotationPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      VolumeModel This = (VolumeModel)d;
      PointDoubleXYZ value = (PointDoubleXYZ)e.NewValue;

      if (This.m_rotation == value)
      {
        return;
      }

      This.Rotation_SetValue(value);
      This.AttachedCall(0, null);
    }

    internal static void PositionPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      VolumeModel This = (VolumeModel)d;
      PointDoubleXYZ value = (PointDoubleXYZ)e.NewValue;

      if (This.m_position == value)
      {
        return;
      }

      This.Position_SetValue(value);
      This.AttachedCall(0, null);
    }

    /// <summary>
    /// Enums compare by value, so setting the binding already in use does nothing.
    /// </summary>
    internal static void XAxisBindingPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      VolumeModel This = (VolumeModel)d;
      Axis3DBinding value = (Axis3DBinding)e.NewValue;

      if (This.m_xAxisBinding == value)
      {
        return;
      }

      This.XAxisBinding_SetValue(value);
      This.AttachedCall(0, null);
    }

    internal static void YAxisBindingPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      VolumeModel This = (VolumeModel)d;
      Axis3DBinding value = (Axis3DBinding)e.NewValue;

      if (This.m_yAxisBinding == value)
      {
        return;
      }

      This.YAxisBinding_SetValue(value);
      This.AttachedCall(0, null);
    }

    internal static void ZAxisBindingPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      VolumeModel This = (VolumeModel)d;
      Axis3DBinding value = (Axis3DBinding)e.NewValue;

      if (This.m_zAxisBinding == value)
      {
        return;
      }

      This.ZAxisBinding_SetValue(value);
      This.AttachedCall(0, null);
    }

    /// <summary>
    /// Null Data is ignored, so clearing the property leaves the loaded volume in place. The
    /// reference check against m_Slices stops the array that LoadFromSlices has just stored from
    /// loading twice.
    /// </summary>
    internal static void SlicesPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      VolumeModel This = (VolumeModel)d;
      BitmapFrame[] frames = (BitmapFrame[])e.NewValue;

      if (frames == null || This.m_Slices == frames)
      {
        return;
      }

      This.LoadFromSlices(frames);
      This.AttachedCall(0, null);
    }

    /// <summary>
    /// Only m_bVisible changes. The renderer model and the image data are kept while the model is
    /// hidden.
    /// </summary>
    internal static void VisiblePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      VolumeModel This = (VolumeModel)d;
      bool value = (bool)e.NewValue;

      if (This.m_bVisible == value)
      {
        return;
      }

      This.m_bVisible = value;
      This.AttachedCall(0, null);
    }

    /// <summary>
    /// A value whose Owner is not this model is attached to it. The null-conditional calls let a
    /// null value through without attaching it.
    /// </summary>
    internal static void SamplingRateOptionsPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      VolumeModel This = (VolumeModel)d;
      SamplingRateOptions value = (SamplingRateOptions)e.NewValue;

      if (This.m_samplingRateOptions == value || ChartTools.Validate(value))
      {
        return;
      }

      This.m_samplingRateOptions = value;
      if (This.m_samplingRateOptions?.Owner != (object)This)
      {
        This.m_samplingRateOptions?.Attach(This);
      }
      This.AttachedCall(0, null);
    }


    /// <summary>
    /// The new function reaches the renderer on the next UpdateModel3D.
    /// </summary>
    internal static void RayFunctionPropertyChangedCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      VolumeModel This = (VolumeModel)d;
      RayFunction value = (RayFunction)e.NewValue;

      if (This.m_rayFunction == value)
      {
        return;
      }

      This.m_rayFunction = value;
      This.AttachedCall(0, null);
    }

    /// <summary>
    /// Uses the same attach pattern as SamplingRateOptions. The channels are sent as floats on the
    /// next UpdateModel3D.
    /// </summary>
    internal static void BrightnessPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      VolumeModel This = (VolumeModel)d;
      PointRGB value = (PointRGB)e.NewValue;

      if (This.m_brightness == value || ChartTools.Validate(value))
      {
        return;
      }

      This.m_brightness = value;
      if (This.m_brightness?.Owner != (object)This)
      {
        This.m_brightness?.Attach(This);
      }
      This.AttachedCall(0, null);
    }

    /// <summary>
    /// The stored value is the base that UpdateModel3D lowers by 0.1 per channel while the
    /// mouse-over highlight is active.
    /// </summary>
    internal static void DarknessPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      VolumeModel This = (VolumeModel)d;
      PointRGB value = (PointRGB)e.NewValue;

      if (This.m_darkness == value || ChartTools.Validate(value))
      {
        return;
      }

      This.m_darkness = value;
      if (This.m_darkness?.Owner != (object)This)
      {
        This.m_darkness?.Attach(This);
      }
      This.AttachedCall(0, null);
    }

    /// <summary>
    /// Besides limiting rendering, the range decides which corners GetPointCoords reports.
    /// </summary>
    internal static void SliceRangePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      VolumeModel This = (VolumeModel)d;
      RangeXYZ value = (RangeXYZ)e.NewValue;

      if (This.m_sliceRange == value || ChartTools.Validate(value))
      {
        return;
      }

      This.m_sliceRange = value;
      if (This.m_sliceRange?.Owner != (object)This)
      {
        This.m_sliceRange?.Attach(This);
      }
      This.AttachedCall(0, null);
    }

    internal static void ColorRangeToClipPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e) 
    {
      VolumeModel This = (VolumeModel)d;
      RangeRGB value = (RangeRGB)e.NewValue;

      if (This.m_ColorRangeToClip == value || ChartTools.Validate(value))
      {
        return;
      }

      This.m_ColorRangeToClip = value;
      if (This.m_ColorRangeToClip?.Owner != (object)This)
      {
        This.m_ColorRangeToClip?.Attach(This);
      }
      This.AttachedCall(0, null);
    }

    /// <summary>
    /// Only toggles the flag. The clip bounds in m_ColorRangeToClip are still sent on every
    /// UpdateModel3D.
    /// </summary>
    internal static void ClipColorRangePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e) 
    {
      VolumeModel This = (VolumeModel)d;
      bool value = (bool)e.NewValue;

      if (This.m_ClipColorRange == value)
      {
        return;
      }

      This.m_ClipColorRange = value;
      This.AttachedCall(0, null);
    }

    internal static void ThresholdPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      VolumeModel This = (VolumeModel)d;
      RangeRGB value = (RangeRGB)e.NewValue;

      if (This.m_threshold == value || ChartTools.Validate(value))
      {
        return;
      }

      This.m_threshold = value;
      if (This.m_threshold?.Owner != (object)This)
      {
        This.m_threshold?.Attach(This);
      }
      This.AttachedCall(0, null);
    }


    /// <summary>
    /// The double is narrowed to float before the comparison, so two doubles that round to the same
    /// float count as no change.
    /// </summary>
    internal static void OpacityPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      VolumeModel This = (VolumeModel)d;
      float value = (float)(double)e.NewValue;

      if (This.m_opacity == value)
      {
        return;
      }

      This.m_opacity = value;
      This.AttachedCall(0, null);
    }

    /// <summary>
    /// Uses the same double-to-float narrowing and comparison as the opacity callback.
    /// </summary>
    internal static void SmoothnessPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      VolumeModel This = (VolumeModel)d;
      float value = (float)(double)e.NewValue;

      if (This.m_smoothness == value)
      {
        return;
      }

      This.m_smoothness = value;
      This.AttachedCall(0, null);
    }

    /// <summary>
    /// The value is sent to the renderer unchanged on the next UpdateModel3D.
    /// </summary>
    internal static void EmptySpaceSkippingPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      VolumeModel This = (VolumeModel)d;
      int value = (int)e.NewValue;

      if (This.m_emptySpaceSkipping == value)
      {
        return;
      }

      This.m_emptySpaceSkipping = value;
      This.AttachedCall(0, null);
    }
    #region Properties

    /// <summary>
    /// Gets or sets size. This is a dependency property.
    /// </summary>
    /// <see cref="RotationProperty"/>
    /// <see cref="PositionProperty"/>
    [Description("Gets or sets size. This is a dependency property.")]
    public SizeDoubleXYZ Size
    {
      // Returns the dependency property value, not m_size. Until Construct or a setter stores a
      // value, this is the registered default (1, 1, 1), while the field starts at 100, 100, 100.
      get { return (SizeDoubleXYZ)GetValue(SizeProperty); }
      set { SetValue(SizeProperty, value); }
    }

    /// <summary>
    /// Gets or sets rotating angles, in degrees. This is a dependency property.
    /// </summary>
    /// <see cref="SizeProperty"/>
    /// <see cref="PositionProperty"/>
    [Description("Gets or sets rotating angles, in degrees. This is a dependency property.")]
    public PointDoubleXYZ Rotation
    {
      // Given in degrees and converted to radians in UpdateWvp and GetPointCoords.
      get { return (PointDoubleXYZ)GetValue(RotationProperty); }
      set { SetValue(RotationProperty, value); }
    }

    /// <summary>
    /// Gets or sets position. This is a dependency property.
    /// </summary>
    /// <see cref="SizeProperty"/>
    /// <see cref="RotationProperty"/>
    [Description("Gets or sets position. This is a dependency property.")]
    public PointDoubleXYZ Position
    {
      // Given in axis units and mapped through the bound axes. The registered default is (0, 0,
      // 0), while Construct stores 55, 50, 50.
      get { return (PointDoubleXYZ)GetValue(PositionProperty); }
      set { SetValue(PositionProperty, value); }
    }

    /// <summary>
    /// Gets or sets X axis binding. This is a dependency property.
    /// </summary>
    /// <see cref="YAxisBinding"/>
    /// <see cref="ZAxisBinding"/>
    [Description("Gets or sets X axis binding. This is a dependency property.")]
    public Axis3DBinding XAxisBinding
    {
      // When the owner is a View3D, setting this looks the axis up again immediately; otherwise
      // the lookup waits for Attach or UpdateWvp.
      get { return (Axis3DBinding)GetValue(XAxisBindingProperty); }
      set { SetValue(XAxisBindingProperty, value); }
    }

    /// <summary>
    /// Gets or sets Y axis binding. This is a dependency property.
    /// </summary>
    /// <see cref="XAxisBinding"/>
    /// <see cref="ZAxisBinding"/>
    [Description("Gets or sets Y axis binding. This is a dependency property.")]
    public Axis3DBinding YAxisBinding
    {
      get { return (Axis3DBinding)GetValue(YAxisBindingProperty); }
      set { SetValue(YAxisBindingProperty, value); }
    }

    /// <summary>
    /// Gets or sets Z axis binding. This is a dependency property.
    /// </summary>
    /// <see cref="XAxisBinding"/>
    /// <see cref="YAxisBinding"/>
    [Description("Gets or sets Z axis binding. This is a dependency property.")]
    public Axis3DBinding ZAxisBinding
    {
      get { return (Axis3DBinding)GetValue(ZAxisBindingProperty); }
      set { SetValue(ZAxisBindingProperty, value); }
    }

    /// <summary>
    /// Gets or sets the array of slices for the volume. This is a dependency property.
    /// </summary>
    /// <see cref="VisibleProperty"/>
    [Description("Gets or sets model file name. This is a dependency property.")]
    [DefaultValue("")]
    public BitmapFrame[] Data
    {
      // Setting a new array reloads the volume through LoadFromSlices. Loads through the other
      // methods do not update this property.
      get { return (BitmapFrame[])GetValue(DataProperty); }
      set { SetValue(DataProperty, value); }
    }

    /// <summary>
    /// Gets or sets if model is visible. This is a dependency property.
    /// </summary>
    /// <see cref="Data"/>
    [Description("Gets or sets if model is visible. This is a dependency property.")]
    public bool Visible
    {
      // Defaults to true; a change only updates m_bVisible.
      get { return (bool)GetValue(VisibleProperty); }
      set { SetValue(VisibleProperty, value); }
    }

    /// <summary>
    /// Set of setting for Sampling Rate Manager.
    /// </summary>
    [Description("Set of setting for Sampling Rate Manager.")]
    public SamplingRateOptions SamplingRateOptions
    {
      // Replacing the whole object runs the change callback. UpdateModel3D reads its m_ fields
      // when sending the sampling rate.
      get { return (SamplingRateOptions)GetValue(SamplingRateOptionsProperty); }
      set { SetValue(SamplingRateOptionsProperty, value); }
    }

    /// <summary>
    /// Enum specifies Ray Function, which is used to render the model.
    /// </summary>
    /// <see cref="RayFunction"/>
    [Description("Enum specifies Ray Function, which is used to render the model.")]
    public RayFunction RayFunction
    {
      get { return (RayFunction)GetValue(RayFunctionProperty); }
      set { SetValue(RayFunctionProperty, value); }
    }

    /// <summary>
    /// Brightness option of the transfer function.
    /// </summary>
    /// <see cref="DarknessProperty"/>
    [Description("Brightness option of the transfer function.")]
    public PointRGB Brightness
    {
      get { return (PointRGB)GetValue(BrightnessProperty); }
      set { SetValue(BrightnessProperty, value); }
    }

    /// <summary>
    /// Darkness option of the transfer function.
    /// </summary>
    /// <see cref="BrightnessProperty"/>
    [Description("Darkness option of the transfer function.")]
    public PointRGB Darkness
    {
      get { return (PointRGB)GetValue(DarknessProperty); }
      set { SetValue(DarknessProperty, value); }
    }

    /// <summary>
    /// Slice Range settings per every dimension.
    /// </summary>
    /// <see cref="ThresholdProperty"/>
    [Description("Slice Range settings per every dimension.")]
    public RangeXYZ SliceRange
    {
      get { return (RangeXYZ)GetValue(SliceRangeProperty); }
      set { SetValue(SliceRangeProperty, value); }
    }

    /// <summary>
    /// Color clip settings, to cut away range of colors.
    /// </summary>
    /// <see cref="ClipColorRangeProperty"/>
    [Description("Color clip settings, to cut away range of colors.")]
    public RangeRGB ColorRangeToClip
    {
      get { return (RangeRGB)GetValue(ColorRangeToClipProperty); }
      set { SetValue(ColorRangeToClipProperty, value); }
    }

    /// <summary>
    /// Enables Color clipping ability
    /// </summary>
    /// <see cref="ColorRangeToClipProperty"/>
    [Description("Enables Color clipping ability")]
    public bool ClipColorRange
    {
      get { return (bool)GetValue(ClipColorRangeProperty); }
      set { SetValue(ClipColorRangeProperty, value); }
    }

    /// <summary>
    /// Threshold settings, to cut away unaccepted part of the model.
    /// </summary>
    /// <see cref="BrightnessProperty"/>
    /// <see cref="DarknessProperty"/>
    /// <see cref="SliceRangeProperty"/>
    [Description("Threshold settings, to cut away unaccepted part of the model.")]
    public RangeRGB Threshold
    {
      // The registered default minimum is 0 per channel, while the field and Construct use 0.1.
      get { return (RangeRGB)GetValue(ThresholdProperty); }
      set { SetValue(ThresholdProperty, value); }
    }


    /// <summary>
    /// Opacity for semi-transparent volume rendering.
    /// </summary>
    [Description("Opacity for semi-transparent volume rendering.")]
    public double Opacity
    {
      // Kept as a float in m_opacity and sent to the renderer in that form.
      get { return (double)GetValue(OpacityProperty); }
      set { SetValue(OpacityProperty, value); }
    }


    /// <summary>
    /// Smoothness settings for Iso-Surface rendering.
    /// </summary>
    [Description("Smoothness settings for Iso-Surface rendering.")]
    public double Smoothness
    {
      get { return (double)GetValue(SmoothnessProperty); }
      set { SetValue(SmoothnessProperty, value); }
    }


    /// <summary>
    /// Sampling rate for empty space skipping settings. Low level increases performance, but can reveal some artifacts.
    /// </summary>
    [Description("Sampling rate for empty space skipping settings. Low level increases performance, but can reveal some artifacts.")]
    public int EmptySpaceSkipping
    {
      // Defaults to 128, matching m_emptySpaceSkipping.
      get { return (int)GetValue(EmptySpaceSkippingProperty); }
      set { SetValue(EmptySpaceSkippingProperty, value); }
    }

    #endregion Properties

    #region Code

    /// <summary>
    /// Clones new instance from this instance.
    /// </summary>
    /// <returns> new instance </returns>
    protected override Freezable CreateInstanceCore()
    {
      // Uses the parameterless constructor, which skips Construct, so the new instance starts from
      // the field initializers and the registered property defaults.
      return new VolumeModel(); 
    } 

    /// <summary>
    /// Identifies the SizeProperty dependency property.
    /// </summary>
    public static readonly DependencyProperty SizeProperty = DependencyProperty.Register("Size",
      typeof(SizeDoubleXYZ), typeof(VolumeModel), new PropertyMetadata(new SizeDoubleXYZ(1, 1, 1), SizePropertyChangedCallback));

    /// <summary>
    /// Identifies the RotationProperty dependency property.
    /// </summary>
    public static readonly DependencyProperty RotationProperty = DependencyProperty.Register("Rotation",
      typeof(PointDoubleXYZ), typeof(VolumeModel), new PropertyMetadata(new PointDoubleXYZ(0, 0, 0), RotationPropertyChangedCallback));

    /// <summary>
    /// Identifies the PositionProperty dependency property.
    /// </summary>
    public static readonly DependencyProperty PositionProperty = DependencyProperty.Register("Position",
      typeof(PointDoubleXYZ), typeof(VolumeModel), new PropertyMetadata(new PointDoubleXYZ(0, 0, 0), PositionPropertyChangedCallback));

    /// <summary>
    /// Identifies the XAxisBindingProperty dependency property.
    /// </summary>
    public static readonly DependencyProperty XAxisBindingProperty = DependencyProperty.Register("XAxisBinding",
      typeof(Axis3DBinding), typeof(VolumeModel), new PropertyMetadata(Axis3DBinding.Primary, XAxisBindingPropertyChangedCallback));

    /// <summary>
    /// Identifies the YAxisBindingProperty dependency property.
    /// </summary>
    public static readonly DependencyProperty YAxisBindingProperty = DependencyProperty.Register("YAxisBinding",
      typeof(Axis3DBinding), typeof(VolumeModel), new PropertyMetadata(Axis3DBinding.Primary, YAxisBindingPropertyChangedCallback));

    /// <summary>
    /// Identifies the ZAxisBindingProperty dependency property.
    /// </summary>
    public static readonly DependencyProperty ZAxisBindingProperty = DependencyProperty.Register("ZAxisBinding",
      typeof(Axis3DBinding), typeof(VolumeModel), new PropertyMetadata(Axis3DBinding.Primary, ZAxisBindingPropertyChangedCallback));

    /// <summary>
    /// Identifies the DataProperty dependency property.
    /// </summary>
    public static readonly DependencyProperty DataProperty = DependencyProperty.Register("Data",
      typeof(BitmapFrame[]), typeof(VolumeModel), new PropertyMetadata(null, SlicesPropertyChangedCallback));

    /// <summary>
    /// Identifies the VisibleProperty dependency property.
    /// </summary>
    public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register("Visible",
      typeof(bool), typeof(VolumeModel), new PropertyMetadata(true, VisiblePropertyChangedCallback));

    /// <summary>
    /// Identifies the SamplingRateOptionsProperty dependency property.
    /// </summary>
    public static readonly DependencyProperty SamplingRateOptionsProperty = DependencyProperty.Register("SamplingRateOptions",
      typeof(SamplingRateOptions), typeof(VolumeModel), new PropertyMetadata(new SamplingRateOptions(), SamplingRateOptionsPropertyChangedCallback));

    /// <summary>
    /// Identifies the RayFunctionProperty dependency property.
    /// </summary>
    public static readonly DependencyProperty RayFunctionProperty = DependencyProperty.Register("RayFunction",
      typeof(RayFunction), typeof(VolumeModel), new PropertyMetadata(RayFunction.Isosurface, RayFunctionPropertyChangedCallBack));

    /// <summary>
    /// Identifies the BrightnessProperty dependency property.
    /// </summary>
    public static readonly DependencyProperty BrightnessProperty = DependencyProperty.Register("Brightness",
      typeof(PointRGB), typeof(VolumeModel), new PropertyMetadata(new PointRGB(1, 1, 1), BrightnessPropertyChangedCallback));

    /// <summary>
    /// Identifies the DarknessProperty dependency property.
    /// </summary>
    public static readonly DependencyProperty DarknessProperty = DependencyProperty.Register("Darkness",
      typeof(PointRGB), typeof(VolumeModel), new PropertyMetadata(new PointRGB(0, 0, 0), DarknessPropertyChangedCallback));

    /// <summary>
    /// Identifies the SliceRangeProperty dependency property.
    /// </summary>
    public static readonly DependencyProperty SliceRangeProperty = DependencyProperty.Register("SliceRange",
      typeof(RangeXYZ), typeof(VolumeModel), new PropertyMetadata(new RangeXYZ(new PointDoubleXYZ(0, 0, 0), new PointDoubleXYZ(1, 1, 1)), SliceRangePropertyChangedCallback));

    /// <summary>
    /// Identifies the ColorRangeToClipProperty dependency property.
    /// </summary>
    public static readonly DependencyProperty ColorRangeToClipProperty = DependencyProperty.Register("ColorRangeToClip",
      typeof(RangeRGB), typeof(VolumeModel), new PropertyMetadata(new RangeRGB(new PointRGB(0, 0, 0), new PointRGB(0, 0, 0)), ColorRangeToClipPropertyChangedCallback));

    /// <summary>
    /// Identifies the ClipColorRangeProperty dependency property.
    /// </summary>
    public static readonly DependencyProperty ClipColorRangeProperty = DependencyProperty.Register("ClipColorRange",
      typeof(bool), typeof(VolumeModel), new PropertyMetadata(false, ClipColorRangePropertyChangedCallback));


    /// <summary>
    /// Identifies the ThresholdProperty dependency property.
    /// </summary>
    public static readonly DependencyProperty ThresholdProperty = DependencyProperty.Register("Threshold",
      typeof(RangeRGB), typeof(VolumeModel), new PropertyMetadata(new RangeRGB(new PointRGB(0, 0, 0), new PointRGB(1, 1, 1)), ThresholdPropertyChangedCallback));

    /// <summary>
    /// Identifies the OpacityProperty dependency property.
    /// </summary>
    public static readonly DependencyProperty OpacityProperty = DependencyProperty.Register("Opacity",
      typeof(double), typeof(VolumeModel), new PropertyMetadata((double)1.0, OpacityPropertyChangedCallback));

    /// <summary>
    /// Identifies the SmoothnessProperty dependency property.
    /// </summary>
    public static readonly DependencyProperty SmoothnessProperty = DependencyProperty.Register("Smoothness",
      typeof(double), typeof(VolumeModel), new PropertyMetadata((double)1.0, SmoothnessPropertyChangedCallback));

    /// <summary>
    /// Identifies the EmptySpaceSkippingProperty dependency property.
    /// </summary>
    public static readonly DependencyProperty EmptySpaceSkippingProperty = DependencyProperty.Register("EmptySpaceSkipping",
      typeof(int), typeof(VolumeModel), new PropertyMetadata(128, EmptySpaceSkippingPropertyChangedCallback));

    #endregion Code
  }
}
