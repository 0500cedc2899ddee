/*
 * Holds a 3D volume built from image slices and draws it in a View3D. Every loader (separate slice
 * images, a folder of them, one slice-map image, or raw bytes) ends in LoadFromBytes, which stores
 * one byte array of four bytes per pixel together with its width, height and slice count.
 * LoadFromBytes only sets m_imgOutOfDate and m_modelMatrixOutOfDate. Rendering settings are WPF
 * dependency properties whose change callbacks copy the value into an m_ field, make the model
 * owner of the new object and invalidate the chart. During drawing, HandleImageData creates or
 * refills the engine volume when the image is out of date, pushes every setting to it and rebuilds
 * the model matrix from Size, Rotation and the Position mapped through the bound axes.
 * testModelWithRay and GetBoundingBoxCorners use that same transform for hit tests and bounds.
 */
namespace ElvaRo.WPF.ChartingMVVM.Views.View3D
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Numerics;
    using System.Windows;
    using Axes;
    using RenderingDefinitions;
    using VolumeShader = ElvaRo.RenderingEngine.VolumeData; // the volume draw data the core's CreateVolume/UpdateVolume* take

    /// <summary>
    /// Each renderable setting is kept twice: in a dependency property, and in an m_ field that the
    /// property's change callback updates. HandleImageData, PerformModelMatrix and the hit tests
    /// read the field. Several getters (SamplingRateOptions, RayFunction, Brightness and the other
    /// transfer settings) return the field rather than GetValue, so the field is what both the
    /// renderer and callers see.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
    [Description("Volume model.")]
    public class VolumeModel : HighlightingItemBase
    {
        /// <summary>
        /// Builds a model with no chart and no owner. ConstructAxisLink returns early without an
        /// owner, so the final axes stay null until SetSubNodeOwners or PerformModelMatrix resolves
        /// them.
        /// </summary>
        public VolumeModel() : base()
        {
            Construct();
        }

        /// <summary>
        /// CreateInstanceCore uses this constructor, so a Freezable clone is tied to the same
        /// chart.
        /// </summary>
        public VolumeModel(LightningChart chart)
        {
            this.m_chart = chart;
            Construct();
        }

        public VolumeModel(LightningChart chart, string folderPath)
        {
            // The chart is set before loading so that LoadFromSlices can report a missing folder
            // or an out-of-memory condition through it, and LoadFromBytes can invalidate it.
            this.m_chart = chart;

            Construct();

            this.LoadFromSlices(folderPath);
        }

        /// <param name="folderPath"></param>
        public VolumeModel(string folderPath)
        {
            // With no chart, every failure caught by LoadFromSlices is discarded, because the
            // reports go through m_chart?. The model then simply has no image data.
            Construct();

            this.LoadFromSlices(folderPath);
        }

        /// <param name="filePath"></param>
        /// <param name="AmountOfSlices"></param>
        public VolumeModel(string filePath, int AmountOfSlices)
        {
            // LoadFromSliceMap catches only memory and file or directory errors. A null map (the
            // exception thrown in LoadFromBytesBitmap) or a byte array of the wrong length
            // (ArgumentException from LoadFromBytes) escapes this constructor.
            Construct();

            this.LoadFromSliceMap(filePath, AmountOfSlices);
        }

        /// <param name="chart"></param>
        /// <param name="filePath"></param>
        /// <param name="amountOfSlices"></param>
        public VolumeModel(LightningChart chart, string filePath, int amountOfSlices)
        {
            this.m_chart = chart;

            Construct();

            this.LoadFromSliceMap(filePath, amountOfSlices);
        }

        /// <param name="chart"></param>
        /// <param name="imgs"></param>
        public VolumeModel(LightningChart chart, System.Windows.Media.Imaging.BitmapFrame[] imgs)
        {
            this.m_chart = chart;

            Construct();

            // This path has no try/catch, so conversion exceptions leave the constructor. A null
            // result from GetBaseProviders just leaves the model empty.
            LoadFromSlices(imgs);
        }

        /// <param name="chart"></param>
        /// <param name="img"></param>
        /// <param name="amountOfSlices"></param>
        public VolumeModel(LightningChart chart, System.Windows.Media.Imaging.BitmapFrame img, int amountOfSlices)
        {
            this.m_chart = chart;

            Construct();

            // LoadFromSliceMap ignores a null frame, so the model ends up without data instead of
            // throwing.
            LoadFromSliceMap(img, amountOfSlices);
        }

        /// <param name="chart"></param>
        /// <param name="data"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="slicesAmount"></param>
        public VolumeModel(LightningChart chart, byte[] data, int width, int height, int slicesAmount)
        {
            this.m_chart = chart;

            Construct();

            // LoadFromBytes throws ArgumentException when data is null or its length is not 4 *
            // width * height, and construction fails with it.
            this.LoadFromBytes(data, width, height, slicesAmount);
        }

        /// <summary>
        /// Turns one image that holds every slice into 4-byte pixels and hands them to
        /// LoadFromBytes with the slice count. A null image is ignored and the current data stays
        /// as it was.
        /// </summary>
        public void LoadFromSliceMap(System.Windows.Media.Imaging.BitmapFrame img, int AmountOfSlices)
        {
            if (img != null)
            {
                // Four bytes per pixel: a 256 x 512 map needs 256 * 512 * 4 = 524288 bytes, which
                // is exactly the length LoadFromBytes demands.
                byte[] arr = new byte[img.PixelWidth * img.PixelHeight * 4];
                // Converting to 32-bit BGRA first gives four bytes per pixel whatever the source
                // format. The row stride of PixelWidth * 4 (1024 bytes for a 256-wide map) then
                // matches the buffer layout.
                ChartTools.BitmapFrameTo32BGRA(img).CopyPixels(arr, img.PixelWidth * 4, 0);
                LoadFromBytes(arr, img.PixelWidth, img.PixelHeight, AmountOfSlices);
            }
        }

        /// <summary>
        /// Every load path ends here. The method stores the bytes and dimensions and only marks
        /// them for upload; the engine volume is created or refilled later, in HandleImageData
        /// during drawing.
        /// </summary>
        public void LoadFromBytes(byte[] data, int width, int height, int slicesAmount)
        {
            // Data must be present and hold exactly four bytes per pixel of the whole map. For 64
            // x 64 that is 16384 bytes, and 16383 or 16385 throws. slicesAmount is not checked and
            // reaches the engine unchanged.
            if (data != null && data.Length == 4 * width * height)
            {
                // The array is kept by reference, so later writes by the caller change the stored
                // data. Those writes reach the engine only when a load sets m_imgOutOfDate again.
                this.m_imgData = data;
                this.m_width = width;
                this.m_height = height;
                this.m_amountOfSlices = slicesAmount;
                // m_imgOutOfDate makes HandleImageData create or refill the engine volume, and
                // m_modelMatrixOutOfDate marks the matrix for rebuilding.
                this.m_imgOutOfDate = true;
                this.m_modelMatrixOutOfDate = true;

                // Without a chart nothing is redrawn now. The flags set above still cause the
                // upload once HandleImageData runs.
                if (this.m_chart != null)
                {
                    this.m_chart.InvalidateVisual();
                }
            }
            else
            {
                throw new ArgumentException("Invalid 4 channel byte array. Array length must be equal [4 * width * height].");
            }
        }

        /// <param name="filePath"></param>
        /// <param name="amountOfSlices"></param>
        public void LoadFromSliceMap(string filePath, int amountOfSlices)
        {
            // Memory errors and missing file or directory errors become chart warnings. Any other
            // exception, including those from LoadFromBytesBitmap and LoadFromBytes, reaches the
            // caller.
            try
            {
                ElvaRo.RenderingDefinitions.IBitmapData bytesBitmap = ChartTools.LoadMap(filePath);

                this.LoadFromBytesBitmap(bytesBitmap, amountOfSlices);
            }
            catch (OutOfMemoryException e)
            {
                // With m_chart?. a model without a chart drops the warning silently and keeps its
                // previous data.
                this.m_chart?.HandleChartMessage(MessageSeverity.Warning, MessageType.VolumeModelError, this, 
                    "Not enough memory to execute this action.", "", false, e);
            }
            catch (System.IO.FileNotFoundException e)
            {
                this.m_chart?.HandleChartMessage(MessageSeverity.Warning, MessageType.VolumeModelNotFound, this, 
                    "Failed to find file", "", false, e);
            }
            catch (System.IO.DirectoryNotFoundException e)
            {
                this.m_chart?.HandleChartMessage(MessageSeverity.Warning, MessageType.VolumeModelNotFound, this, 
                    "Failed to find file", "", false, e);
            }
        }

        /// <summary>
        /// Returns false when GetBaseProviders yields null, and then nothing is loaded. Exceptions
        /// from stitching or from LoadFromBytes are not caught here.
        /// </summary>
        public bool LoadFromSlices(System.Windows.Media.Imaging.BitmapFrame[] imgs)
        {
            // The frames are stored before conversion. The Data getter returns them, and AddData
            // compares against them, even when conversion produced nothing.
            m_imgFrames = imgs;

            ElvaRo.RenderingDefinitions.IBitmapData[] ret = ChartTools.GetBaseProviders(m_imgFrames);

            if (ret != null)
            {
                // The slice count is the number of providers: 40 frames give a 40-slice volume
                // stitched into one map.
                LoadFromBytesBitmap(ChartTools.CreateMapForBaseProvider(ret, true), ret.Length);
            }

            return ret != null;
        }

        /// <summary>
        /// Loads every slice image found in a folder. Exceptions raised inside the try, including
        /// one for a null result, are reported through the chart rather than rethrown. Without a
        /// chart the failure is silent.
        /// </summary>
        public void LoadFromSlices(string folderPath)
        {
            try
            {
                ElvaRo.RenderingDefinitions.IBitmapData[] slices = ChartTools.GetBaseProvidersFromFolder(folderPath);

                if (slices != null)
                {
                    LoadFromBytesBitmap(ChartTools.CreateMapForBaseProvider(slices, true), slices.Length);
                }
                else
                {
                    // A null result is turned into an exception so that the general catch below
                    // reports it with this message.
                    throw new Exception("Failed to load slices");
                }
            }
            catch (OutOfMemoryException e)
            {
                // The specific catches must stay before catch (Exception), because C# rejects
                // specific catches placed after a general one. They also choose the not-found
                // message type instead of the general error.
                this.m_chart?.HandleChartMessage(MessageSeverity.Warning, MessageType.VolumeModelError, this,
                    "Not enough memory to execute this action.", e.StackTrace, false, e);
            }
            catch (System.IO.FileNotFoundException e)
            {
                this.m_chart?.HandleChartMessage(MessageSeverity.Warning, MessageType.VolumeModelNotFound, this,
                    "Failed to find folder.", e.StackTrace, false, e);
            }
            catch (System.IO.DirectoryNotFoundException e)
            {
                this.m_chart?.HandleChartMessage(MessageSeverity.Warning, MessageType.VolumeModelNotFound, this,
                    "Failed to find folder.", e.StackTrace, false, e);
            }
            catch (Exception e)
            {
                this.m_chart?.HandleChartMessage(MessageSeverity.Warning, MessageType.VolumeModelError, this,
                    e.Message, e.StackTrace, false, e);
            }
        }

        /// <param name="chart"></param>
        public void SetChart(LightningChart chart)
        {
            // Only replaces the chart reference. No redraw is requested and nothing is reloaded,
            // and a volume already created through the previous chart stays in m_shader.
            this.m_chart = chart;
        }

        public VolumeModel(View3D owner)
            : base(owner)
        {
            // The bindings are written before Construct because Construct ends with
            // ConstructAxisLink, which reads them to pick the owner's primary or secondary axes.
            this.m_xAxisBinding = Axis3DBinding.Primary;
            this.m_yAxisBinding = Axis3DBinding.Primary;
            this.m_zAxisBinding = Axis3DBinding.Primary;
            Construct();
        }

        public VolumeModel(View3D owner, Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis)
            : base(owner)
        {
            this.m_xAxisBinding = xAxis;
            this.m_yAxisBinding = yAxis;
            this.m_zAxisBinding = zAxis;
            // SetCurrentValue keeps the dependency properties in step with the fields. Each change
            // callback finds the field already equal and returns, so the axes are resolved by
            // Construct and not by SetXAxisBinding and its siblings.
            SetCurrentValue(XAxisBindingProperty, this.m_xAxisBinding);
            SetCurrentValue(YAxisBindingProperty, this.m_yAxisBinding);
            SetCurrentValue(ZAxisBindingProperty, this.m_zAxisBinding);
            Construct();
        }

        /// <summary>
        /// Shared by the file and folder loaders; forwards the stitched map's pixels and size to
        /// LoadFromBytes. A null map throws: the folder loader reports that exception and the file
        /// loader lets it through.
        /// </summary>
        private void LoadFromBytesBitmap(ElvaRo.RenderingDefinitions.IBitmapData img, int AmountOfSlices)
        {
            if (img != null)
            {
                ElvaRo.RenderingDefinitions.SizeFloat size = img.GetSize();
                // The size is given in floats, and the casts truncate it. LoadFromBytes then
                // rejects the data if the truncated size does not match the byte count.
                LoadFromBytes(img.GetData(false), (int)size.Width, (int)size.Height, AmountOfSlices);
            }
            else
            {
                throw new Exception("Stiching image failed");
            }
        }

        /// <summary>
        /// Sets every setting to its default and is called by every constructor. The fields are
        /// filled first and the dependency properties afterwards, which decides how the change
        /// callbacks behave during construction.
        /// </summary>
        protected void Construct()
        {
            m_brightness = new PointRGB(this, 1.0d, 1.0d, 1.0d );
            m_darkness = new PointRGB(this, 0.0d, 0.0d, 0.0d );
            m_ClipColorRange = false;
            m_ColorRangeToClip = new RangeRGB(this, new PointRGB(0, 0, 0), new PointRGB(0, 0, 0));
            // SetSubNodeOwners(this) makes the model the owner of each sub-node, so edits to it
            // propagate to this model.
            m_ColorRangeToClip.SetSubNodeOwners(this);
            // A slice range from (0,0,0) to (1,1,1) covers the whole volume in each dimension.
            // GetBoundingBoxCorners scales this unit range by Size.
            m_sliceRange = new RangeXYZ(this, new PointDoubleXYZ(0, 0, 0), new PointDoubleXYZ(1, 1, 1) ); 
            m_sliceRange.SetSubNodeOwners(this);
            // The per-instance threshold runs from 0.1 to 1 on each channel and replaces the
            // metadata default for this model.
            m_threshold = new RangeRGB(this, new PointRGB(0.1f, 0.1f, 0.1f), new PointRGB(1.0d, 1.0d, 1.0d) ); 
            m_threshold.SetSubNodeOwners(this);
            // HandleImageData passes these values to the engine through
            // UpdateVolumeSamplingRateOptions on every call.
            m_samplingRateOptions = new SamplingRateOptions()
            {
                Enabled = true,
                Inerthness = 25,
                ManualSamplingRate = 512,
                TargetFPS = 20,
                SamplingRateRange = new RangeInt(128, 512),
            };
            m_samplingRateOptions.SetSubNodeOwners(this);

            m_rayFunction = ElvaRo.WPF.ChartingMVVM.RayFunction.Isosurface;
            m_modelMatrixOutOfDate = true;
            // The slice count stays int.MaxValue until a load sets it. No engine call uses it
            // before then, because HandleImageData requires m_imgData.
            m_amountOfSlices = int.MaxValue;
            m_opacity = 1.0f;
            m_smoothness = 1f;
            m_emptySpaceSkipping = 128;

            // Size, rotation and position must exist before any matrix build. ConstructAxisLink
            // does nothing while the model has no owner.
            InitialDefaultsSize();
            InitialDefaultsRotation();
            InitialDefaultsPosition();
            ConstructAxisLink();

            // Each field already holds the value passed here, so every change callback finds it
            // equal and returns at once, and construction causes no chart invalidation. The float
            // fields compare equal too, since 1.0f widens to 1.0. SetCurrentValue also leaves any
            // binding on the property in place.
            SetCurrentValue(VolumeModel.BrightnessProperty, m_brightness );
            SetCurrentValue(VolumeModel.DarknessProperty, m_darkness );
            SetCurrentValue(VolumeModel.SliceRangeProperty, m_sliceRange );
            SetCurrentValue(VolumeModel.ThresholdProperty, m_threshold );
            SetCurrentValue(VolumeModel.SamplingRateOptionsProperty, m_samplingRateOptions);
            SetCurrentValue(VolumeModel.RayFunctionProperty, m_rayFunction );
            SetCurrentValue(VolumeModel.OpacityProperty, (double)m_opacity );
            SetCurrentValue(VolumeModel.SmoothnessProperty,(double)m_smoothness );
            SetCurrentValue(VolumeModel.EmptySpaceSkippingProperty, m_emptySpaceSkipping );
        }

        private void InitialDefaultsSize()
        {
            // Default extent of 100 on each axis. PerformModelMatrix uses these values as scale
            // factors.
            m_size = new SizeDoubleXYZ(this, 100d, 100d, 100d);
            SetCurrentValue(SizeProperty, m_size);
        }

        private void InitialDefaultsRotation()
        {
            m_rotation = new PointDoubleXYZ(this, 0d, 0d, 0d);
            SetCurrentValue(RotationProperty, m_rotation);
        }

        private void InitialDefaultsPosition()
        {
            // These are axis values. PerformModelMatrix and GetBoundingBoxCorners turn them into
            // coordinates through the bound axes.
            m_position = new PointDoubleXYZ(this, 55d, 50d, 50d);
            SetCurrentValue(PositionProperty, m_position);
        }

        /// <summary>
        /// Gets or sets size. This is a dependency property.
        /// </summary>
        [Description("Gets or sets size. This is a dependency property.")]
        public SizeDoubleXYZ Size
        {
            get
            {
                return (SizeDoubleXYZ)GetValue(SizeProperty);
            }
            set
            {
                SetValue(SizeProperty, value);
            }
        }

        /// <summary>
        /// The metadata default is null. Construct puts a per-instance SizeDoubleXYZ in its place,
        /// and SetSize turns a later null back into that default.
        /// </summary>
        public static readonly DependencyProperty SizeProperty =
            DependencyProperty.Register("Size", typeof(SizeDoubleXYZ), typeof(VolumeModel), new PropertyMetadata(null,
            new PropertyChangedCallback(OnSizePropertyChanged)));

        /// <summary>
        /// A null value is not kept. InitialDefaultsSize creates a new 100 x 100 x 100 size and
        /// calls SetCurrentValue, which re-enters OnSizePropertyChanged, finds m_size already equal
        /// and returns.
        /// </summary>
        private void SetSize(SizeDoubleXYZ value)
        {
            this.m_size = value;
            if (this.m_size != null)
            {
                this.m_size.SetSubNodeOwners(this);
            }
            else
            {
                InitialDefaultsSize();
            }
            // The ChildPropertyChanged override sets m_modelMatrixOutOfDate, so a new size
            // rebuilds the matrix on the next draw.
            ChildPropertyChanged(this, this, 0u, "");
        }

        private static void OnSizePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VolumeModel automobile = (VolumeModel)d;
            SizeDoubleXYZ value = (SizeDoubleXYZ)e.NewValue;
            // Do not repeat an assignment. When properties are bound with each other could cause an infinite loop.
            if (automobile.m_size == value) return;
            automobile.SetSize(value);
        }

        /// <summary>
        /// Gets or sets rotating angles, in degrees. This is a dependency property.
        /// </summary>
        [Description("Gets or sets rotating angles, in degrees. This is a dependency property.")]
        public PointDoubleXYZ Rotation
        {
            get
            {
                return (PointDoubleXYZ)GetValue(RotationProperty);
            }
            set
            {
                SetValue(RotationProperty, value);
            }
        }

        public static readonly DependencyProperty RotationProperty =
            DependencyProperty.Register("Rotation", typeof(PointDoubleXYZ), typeof(VolumeModel), new PropertyMetadata(null,
            new PropertyChangedCallback(OnRotationPropertyChanged)));

        /// <summary>
        /// Handles null like SetSize: the default zero rotation replaces it, and its
        /// SetCurrentValue re-enters the callback and stops at the equality check.
        /// </summary>
        private void SetRotation(PointDoubleXYZ value)
        {
            this.m_rotation = value;
            if (this.m_rotation != null)
            {
                this.m_rotation.SetSubNodeOwners(this);
            }
            else
            {
                InitialDefaultsRotation();
            }
            ChildPropertyChanged(this, this, 0u, "");
        }

        private static void OnRotationPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VolumeModel automobile = (VolumeModel)d;
            PointDoubleXYZ value = (PointDoubleXYZ)e.NewValue;
            // Do not repeat an assignment. When properties are bound with each other could cause an infinite loop.
            if (automobile.m_rotation == value) return;
            automobile.SetRotation(value);
        }

        /// <summary>
        /// Gets or sets position. This is a dependency property.
        /// </summary>
        [Description("Gets or sets position. This is a dependency property.")]
        public PointDoubleXYZ Position
        {
            get
            {
                return (PointDoubleXYZ)GetValue(PositionProperty);
            }
            set
            {
                SetValue(PositionProperty, value);
            }
        }

        public static readonly DependencyProperty PositionProperty =
            DependencyProperty.Register("Position", typeof(PointDoubleXYZ), typeof(VolumeModel), new PropertyMetadata(null,
            new PropertyChangedCallback(OnPositionPropertyChanged)));

        /// <summary>
        /// A null value is replaced by the default position, again through SetCurrentValue and the
        /// early return in OnPositionPropertyChanged.
        /// </summary>
        private void SetPosition(PointDoubleXYZ value)
        {
            this.m_position = value;
            if (this.m_position != null)
            {
                this.m_position.SetSubNodeOwners(this);
            }
            else
            {
                InitialDefaultsPosition();
            }
            ChildPropertyChanged(this, this, 0u, "");
        }

        private static void OnPositionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VolumeModel automobile = (VolumeModel)d;
            PointDoubleXYZ value = (PointDoubleXYZ)e.NewValue;
            // Do not repeat an assignment. When properties are bound with each other could cause an infinite loop.
            if (automobile.m_position == value) return;
            automobile.SetPosition(value);
        }

        /// <summary>
        /// Gets or sets X axis binding. This is a dependency property.
        /// </summary>
        [Description("Gets or sets X axis binding. This is a dependency property.")]
        [DefaultValue(Axis3DBinding.Primary)]
        public Axis3DBinding XAxisBinding
        {
            get
            {
                return (Axis3DBinding)GetValue(XAxisBindingProperty);
            }
            set
            {
                SetValue(XAxisBindingProperty, value);
            }
        }

        public static readonly DependencyProperty XAxisBindingProperty =
            DependencyProperty.Register("XAxisBinding", typeof(Axis3DBinding), typeof(VolumeModel), new PropertyMetadata(Axis3DBinding.Primary,
            new PropertyChangedCallback(OnXAxisBindingPropertyChanged)));

        /// <summary>
        /// Picks the primary or secondary X axis of the owning View3D; when the owner is not a
        /// View3D, the axis resolved earlier is kept. Either way ChildPropertyChanged marks the
        /// matrix, since Position.X is mapped through this axis.
        /// </summary>
        private void SetXAxisBinding(Axis3DBinding value)
        {
            this.m_xAxisBinding = value;
            View3D view = m_owner as View3D;
            if (view != null)
            {
                if (this.m_xAxisBinding == Axis3DBinding.Primary)
                    this.m_XAxisFinal = view.m_XAxisPrimary3D;
                else
                    this.m_XAxisFinal = view.m_XAxisSecondary3D;
            }

            ChildPropertyChanged(this, this, 96u, "");
        }

        private static void OnXAxisBindingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VolumeModel automobile = (VolumeModel)d;
            Axis3DBinding value = (Axis3DBinding)e.NewValue;
            // Do not repeat an assignment. When properties are bound with each other could cause an infinite loop.
            if (automobile.m_xAxisBinding == value) return;
            automobile.SetXAxisBinding(value);
        }

        /// <summary>
        /// Gets or sets Y axis binding. This is a dependency property.
        /// </summary>
        [Description("Gets or sets Y axis binding. This is a dependency property.")]
        [DefaultValue(Axis3DBinding.Primary)]
        public Axis3DBinding YAxisBinding
        {
            get
            {
                return (Axis3DBinding)GetValue(YAxisBindingProperty);
            }
            set
            {
                SetValue(YAxisBindingProperty, value);
            }
        }

        public static readonly DependencyProperty YAxisBindingProperty =
            DependencyProperty.Register("YAxisBinding", typeof(Axis3DBinding), typeof(VolumeModel), new PropertyMetadata(Axis3DBinding.Primary,
            new PropertyChangedCallback(OnYAxisBindingPropertyChanged)));

        /// <summary>
        /// Works like SetXAxisBinding, for the Y axis and Position.Y.
        /// </summary>
        private void SetYAxisBinding(Axis3DBinding value)
        {
            this.m_yAxisBinding = value;
            View3D view = m_owner as View3D;
            if (view != null)
            {
                if (this.m_yAxisBinding == Axis3DBinding.Primary)
                {
                    this.m_YAxisFinal = view.m_YAxisPrimary3D;
                }
                else
                {
                    this.m_YAxisFinal = view.m_YAxisSecondary3D;
                }
            }
            ChildPropertyChanged(this, this, 4192u, "");
        }

        private static void OnYAxisBindingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VolumeModel automobile = (VolumeModel)d;
            Axis3DBinding value = (Axis3DBinding)e.NewValue;
            // Do not repeat an assignment. When properties are bound with each other could cause an infinite loop.
            if (automobile.m_yAxisBinding == value) return;
            automobile.SetYAxisBinding(value);
        }

        /// <summary>
        /// Gets or sets Z axis binding. This is a dependency property.
        /// </summary>
        [Description("Gets or sets Z axis binding. This is a dependency property.")]
        [DefaultValue(Axis3DBinding.Primary)]
        public Axis3DBinding ZAxisBinding
        {
            get
            {
                return (Axis3DBinding)GetValue(ZAxisBindingProperty);
            }
            set
            {
                SetValue(ZAxisBindingProperty, value);
            }
        }

        public static readonly DependencyProperty ZAxisBindingProperty =
            DependencyProperty.Register("ZAxisBinding", typeof(Axis3DBinding), typeof(VolumeModel), new PropertyMetadata(Axis3DBinding.Primary,
            new PropertyChangedCallback(OnZAxisBindingPropertyChanged)));

        /// <summary>
        /// Works like SetXAxisBinding, for the Z axis and Position.Z.
        /// </summary>
        private void SetZAxisBinding(Axis3DBinding value)
        {
            this.m_zAxisBinding = value;
            View3D view = m_owner as View3D;
            if (view != null)
            {
                if (this.m_zAxisBinding == Axis3DBinding.Primary)
                    this.m_ZAxisFinal = view.m_ZAxisPrimary3D;
                else
                    this.m_ZAxisFinal = view.m_ZAxisSecondary3D;
            }
            ChildPropertyChanged(this, this, 96u, "");
        }

        /// <summary>
        /// Resolves all three final axes from the current bindings at once. Construct,
        /// SetSubNodeOwners and PerformModelMatrix (when an axis is still null) call it. Without an
        /// owner it leaves the axes as they are.
        /// </summary>
        private void ConstructAxisLink()
        {
            if (m_owner == null) return;
            View3D view = m_owner as View3D;
            if (this.m_xAxisBinding == Axis3DBinding.Primary)
                this.m_XAxisFinal = view.m_XAxisPrimary3D;
            else
                this.m_XAxisFinal = view.m_XAxisSecondary3D;

            if (this.m_yAxisBinding == Axis3DBinding.Primary)
                this.m_YAxisFinal = view.m_YAxisPrimary3D;
            else
                this.m_YAxisFinal = view.m_YAxisSecondary3D;

            if (this.m_zAxisBinding == Axis3DBinding.Primary)
                this.m_ZAxisFinal = view.m_ZAxisPrimary3D;
            else
                this.m_ZAxisFinal = view.m_ZAxisSecondary3D;
        }

        private static void OnZAxisBindingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VolumeModel automobile = (VolumeModel)d;
            Axis3DBinding value = (Axis3DBinding)e.NewValue;
            // Do not repeat an assignment. When properties are bound with each other could cause an infinite loop.
            if (automobile.m_zAxisBinding == value) return;
            automobile.SetZAxisBinding(value);
        }

        /// <summary>
        /// Gets or sets model file name. This is a dependency property.
        /// </summary>
        [Description("Gets or sets model file name. This is a dependency property.")]
        [DefaultValue("")]
        public System.Windows.Media.Imaging.BitmapFrame[] Data
        {
            // No dependency property backs this value; the getter returns the frames that
            // LoadFromSlices stored.
            get
            {
                return (this.m_imgFrames);
            }
            set
            {
                // AddData reloads only when the frames differ, but the matrix flag and the chart
                // invalidation below run on every set.
                AddData(value);
                this.m_modelMatrixOutOfDate = true;
                this.InvalidateChart(0u, null);
            }
        }

        /// <summary>
        /// Gets or sets if model is visible. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if model is visible. This is a dependency property.")]
        [DefaultValue(true)]
        public bool Visible
        {
            get
            {
                return (bool)GetValue(VisibleProperty);
            }
            set
            {
                SetValue(VisibleProperty, value);
            }
        }

        public static readonly DependencyProperty VisibleProperty =
            DependencyProperty.Register("Visible", typeof(bool), typeof(VolumeModel), new PropertyMetadata(true,
            new PropertyChangedCallback(OnVisiblePropertyChanged)));

        /// <summary>
        /// Only the field and the matrix flag change. Unlike the other settings, this path requests
        /// no chart invalidation.
        /// </summary>
        private void SetVisibility(bool value)
        {
            if (m_bVisible != value)
            {
                this.m_bVisible = value;
                this.m_modelMatrixOutOfDate = true;
            }
        }

        private static void OnVisiblePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VolumeModel automobile = (VolumeModel)d;
            bool value = (bool)e.NewValue;
            if (automobile.m_bVisible == value) return;
            automobile.SetVisibility(value);
        }

        /// <summary>
        /// Set of setting for Sampling Rate Manager.
        /// </summary>
        [Description("Set of setting for Sampling Rate Manager.")]
        public SamplingRateOptions SamplingRateOptions
        {
            // Returns the field that OnSamplingRatePropertyChanged keeps in sync, not the value
            // from GetValue.
            get
            {
                return m_samplingRateOptions;
            }
            set
            {
                SetValue(VolumeModel.SamplingRateOptionsProperty, value);
            }
        }

        public static readonly DependencyProperty SamplingRateOptionsProperty =
         DependencyProperty.Register("SamplingRateOptions", typeof(SamplingRateOptions), typeof(VolumeModel), new PropertyMetadata(new SamplingRateOptions(),
         new PropertyChangedCallback(OnSamplingRatePropertyChanged)));

        private void SetSamplingRateOption(SamplingRateOptions value)
        {
            this.m_samplingRateOptions = value;
            // The owner is reassigned only when it differs, so an object this model already owns
            // is not walked again.
            if (this.m_samplingRateOptions.m_owner != this)
                this.m_samplingRateOptions.SetSubNodeOwners(this);

            this.m_modelMatrixOutOfDate = true;
            this.InvalidateChart(0u, null);
        }

        private static void OnSamplingRatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VolumeModel automobile = (VolumeModel)d;
            SamplingRateOptions value = (SamplingRateOptions)e.NewValue;
            // Do not repeat an assignment. When properties are bound with each other could cause an infinite loop.
            if (automobile.m_samplingRateOptions == value) return;
            automobile.SetSamplingRateOption(value);
        }

        /// <summary>
        /// Enum specifies Ray Function, which is used to render the model.
        /// </summary>
        [Description("Enum specifies Ray Function, which is used to render the model.")]
        public RayFunction RayFunction
        {
            get
            {
                return m_rayFunction;
            }
            set
            {
                SetValue(VolumeModel.RayFunctionProperty, value);
            }
        }

        public static readonly DependencyProperty RayFunctionProperty =
           DependencyProperty.Register("RayFunction", typeof(RayFunction), typeof(VolumeModel), new PropertyMetadata(ElvaRo.WPF.ChartingMVVM.RayFunction.Isosurface,
           new PropertyChangedCallback(OnRayFunctionPropertyChanged)));

        private void SetRayFunction(RayFunction value)
        {
            this.m_rayFunction = value;
            this.m_modelMatrixOutOfDate = true;
            this.InvalidateChart(0u, null);
        }

        private static void OnRayFunctionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VolumeModel automobile = (VolumeModel)d;
            RayFunction value = (RayFunction)e.NewValue;
            // Do not repeat an assignment. When properties are bound with each other could cause an infinite loop.
            if (automobile.m_rayFunction == value) return;
            automobile.SetRayFunction(value);
        }

        /// <summary>
        /// Brightness option of the transfer function.
        /// </summary>
        [Description("Brightness option of the transfer function.")]
        [DefaultValue(typeof(PointRGB), "new PointRGB(1, 1, 1)")]
        public PointRGB Brightness
        {
            get
            {
                return m_brightness;
            }
            set
            {
                SetValue(VolumeModel.BrightnessProperty, value);
            }
        }

        /// <summary>
        /// The metadata default is one instance shared by all models. Construct gives each model
        /// its own instance through SetCurrentValue.
        /// </summary>
        public static readonly DependencyProperty BrightnessProperty =
           DependencyProperty.Register("Brightness", typeof(PointRGB), typeof(VolumeModel), new PropertyMetadata(new PointRGB(1d, 1d, 1d),
           new PropertyChangedCallback(OnBrightnessPropertyChanged)));

        private static void OnBrightnessPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VolumeModel model = (VolumeModel)d;
            PointRGB value = (PointRGB)e.NewValue;
            // Do not repeat an assignment. When properties are bound with each other could cause an infinite loop.
            if (model.m_brightness == value) return;
            // The field is updated before the invalidation, so the HandleImageData run that the
            // redraw triggers sends the new colour through UpdateVolumeBrtightness.
            model.m_brightness = value;
            if (model.m_brightness.m_owner != model)
                model.m_brightness.SetSubNodeOwners(model);

            model.m_modelMatrixOutOfDate = true;
            model.InvalidateChart(0u, null);
        }

        /// <summary>
        /// Darkness option of the transfer function.
        /// </summary>
        [Description("Darkness option of the transfer function.")]
        [DefaultValue(typeof(PointRGB), "new PointRGB(0, 0, 0)")]
        public PointRGB Darkness
        {
            get
            {
                return m_darkness;
            }
            set
            {
                SetValue(VolumeModel.DarknessProperty, value);
            }
        }

        public static readonly DependencyProperty DarknessProperty =
           DependencyProperty.Register("Darkness", typeof(PointRGB), typeof(VolumeModel), new PropertyMetadata(new PointRGB(0d, 0d, 0d),
           new PropertyChangedCallback(OnDarknessPropertyChanged)));

        private static void OnDarknessPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VolumeModel model = (VolumeModel)d;
            PointRGB value = (PointRGB)e.NewValue;
            // Do not repeat an assignment. When properties are bound with each other could cause an infinite loop.
            if (model.m_darkness == value) return;
            // Follows the same order as Brightness. The colour reaches the engine through
            // UpdateVolumeDarkness on the next HandleImageData.
            model.m_darkness = value;
            if (model.m_darkness.m_owner != model)
                model.m_darkness.SetSubNodeOwners(model);

            model.m_modelMatrixOutOfDate = true;
            model.InvalidateChart(0u, null);
        }

        /// <summary>
        /// Slice Range settings per every dimension.
        /// </summary>
        [Description("Slice Range settings per every dimension.")]
        [DefaultValue(typeof(RangeXYZ), "new PointDoubleXYZ(0, 0, 0), new PointDoubleXYZ(1, 1, 1)")]
        public RangeXYZ SliceRange
        {
            get
            {
                return m_sliceRange;
            }
            set
            {
                SetValue(VolumeModel.SliceRangeProperty, value);
            }
        }

        public static readonly DependencyProperty SliceRangeProperty =
           DependencyProperty.Register("SliceRange", typeof(RangeXYZ), typeof(VolumeModel), new PropertyMetadata(new RangeXYZ(new PointDoubleXYZ(0d, 0d, 0d), new PointDoubleXYZ(1d, 1d, 1d)),
           new PropertyChangedCallback(OnSliceRangePropertyChanged)));

        private static void OnSliceRangePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VolumeModel model = (VolumeModel)d;
            RangeXYZ value = (RangeXYZ)e.NewValue;
            // Do not repeat an assignment. When properties are bound with each other could cause an infinite loop.
            if (model.m_sliceRange == value) return;
            // The range feeds both UpdateVolumeSliceRange and GetBoundingBoxCorners, so drawing
            // and the bounding box use the same part of the volume.
            model.m_sliceRange = value;
            if (model.m_sliceRange.m_owner != model)
                model.m_sliceRange.SetSubNodeOwners(model);

            model.m_modelMatrixOutOfDate = true;
            model.InvalidateChart(0u, null);
        }

        /// <summary>
        /// Color clip settings, to cut away range of colors.
        /// </summary>
        [Description("Color clip settings, to cut away range of colors.")]
        [DefaultValue(typeof(RangeRGB), "new PointRGB(0.0, 0.0, 0.0), new PointRGB(0.0, 0.0, 0.0)")]
        public RangeRGB ColorRangeToClip
        {
            get
            {
                return this.m_ColorRangeToClip;
            }
            set
            {
                SetValue(VolumeModel.ColorRangeToClipProperty, value);
            }
        }

        public static readonly DependencyProperty ColorRangeToClipProperty =
           DependencyProperty.Register("ColorRangeToClip", typeof(RangeRGB), typeof(VolumeModel), new PropertyMetadata(new RangeRGB(new PointRGB(0d, 0d, 0d), new PointRGB(0d, 0d, 0d)),
           new PropertyChangedCallback(OnColorRangeToClipPropertyChanged)));

        private static void OnColorRangeToClipPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VolumeModel model = (VolumeModel)d;
            RangeRGB value = (RangeRGB)e.NewValue;
            // Do not repeat an assignment. When properties are bound with each other could cause an infinite loop.
            if (model.m_ColorRangeToClip == value) return;
            // The range goes to UpdateColorToClip together with the ClipColorRange flag, so
            // changing either setting re-sends both.
            model.m_ColorRangeToClip = value;
            if (model.m_ColorRangeToClip.m_owner != model)
                model.ColorRangeToClip.SetSubNodeOwners(model);

            model.m_modelMatrixOutOfDate = true;
            model.InvalidateChart(0u, null);
        }

        /// <summary>
        /// Enables Color clipping ability
        /// </summary>
        [Description("Enables Color clipping ability")]
        [DefaultValue(typeof(bool), "false")]
        public bool ClipColorRange
        {
            get
            {
                return this.m_ClipColorRange;
            }
            set
            {
                SetValue(VolumeModel.ClipColorRangeProperty, value);
            }
        }

        public static readonly DependencyProperty ClipColorRangeProperty =
           DependencyProperty.Register("ClipColorRange", typeof(bool), typeof(VolumeModel), new PropertyMetadata(false,
           new PropertyChangedCallback(OnClipColorRangePropertyChanged)));

        private static void OnClipColorRangePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VolumeModel model = (VolumeModel)d;
            bool value = (bool)e.NewValue;
            // Do not repeat an assignment. When properties are bound with each other could cause an infinite loop.
            if (model.m_ClipColorRange == value) return;
            // The flag is passed as the last argument of UpdateColorToClip, next to the
            // ColorRangeToClip bounds.
            model.m_ClipColorRange = value;
            model.m_modelMatrixOutOfDate = true;
            model.InvalidateChart(0u, null);
        }

        /// <summary>
        /// Threshold settings, to cut away unaccepted part of the model.
        /// </summary>
        [Description("Threshold settings, to cut away unaccepted part of the model.")]
        [DefaultValue(typeof(RangeRGB), "new PointRGB(0, 0, 0), new PointRGB(1, 1, 1)")]
        public RangeRGB Threshold
        {
            get
            {
                return m_threshold;
            }
            set
            {
                SetValue(VolumeModel.ThresholdProperty, value);
            }
        }

        /// <summary>
        /// Construct replaces this metadata default per instance with a range of 0.1 to 1 on each
        /// channel.
        /// </summary>
        public static readonly DependencyProperty ThresholdProperty =
           DependencyProperty.Register("Threshold", typeof(RangeRGB), typeof(VolumeModel), new PropertyMetadata(new RangeRGB(new PointRGB(1d, 1d, 1d), new PointRGB(1d, 1d, 1d)),
           new PropertyChangedCallback(OnThresholdPropertyChanged)));

        private static void OnThresholdPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VolumeModel model = (VolumeModel)d;
            RangeRGB value = (RangeRGB)e.NewValue;
            // Do not repeat an assignment. When properties are bound with each other could cause an infinite loop.
            if (model.m_threshold == value) return;
            model.m_threshold = value;
            if (model.m_threshold.m_owner != model)
                model.m_threshold.SetSubNodeOwners(model);

            model.m_modelMatrixOutOfDate = true;
            model.InvalidateChart(0u, null);
        }

        /// <summary>
        /// Opacity for semi-transparent volume rendering.
        /// </summary>
        [Description("Opacity for semi-transparent volume rendering.")]
        [DefaultValue(typeof(double), "1")]
        public double Opacity
        {
            get
            {
                return m_opacity;
            }
            set
            {
                SetValue(VolumeModel.OpacityProperty, value);
            }
        }

        public static readonly DependencyProperty OpacityProperty =
           DependencyProperty.Register("Opacity", typeof(double), typeof(VolumeModel), new PropertyMetadata(1d,
           new PropertyChangedCallback(OnOpacityPropertyChanged)));

        private static void OnOpacityPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VolumeModel model = (VolumeModel)d;
            double value = (double)e.NewValue;
            // Do not repeat an assignment. When properties are bound with each other could cause an infinite loop.
            if (model.m_opacity == value) return;
            // Stored as float for the engine, so a value such as 0.1 is kept as the nearest float,
            // and the getter returns that float widened back to double.
            model.m_opacity = (float)value;
            model.m_modelMatrixOutOfDate = true;
            model.InvalidateChart(0u, null);
        }

        /// <summary>
        /// Smoothness settings for Iso-Surface rendering.
        /// </summary>
        [Description("Smoothness settings for Iso-Surface rendering.")]
        [DefaultValue(typeof(double), "1")]
        public double Smoothness
        {
            get
            {
                return m_smoothness;
            }
            set
            {
                SetValue(VolumeModel.SmoothnessProperty, value);
            }
        }

        public static readonly DependencyProperty SmoothnessProperty =
           DependencyProperty.Register("Smoothness", typeof(double), typeof(VolumeModel), new PropertyMetadata(1d,
           new PropertyChangedCallback(OnSmoothnessPropertyChanged)));

        private static void OnSmoothnessPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VolumeModel model = (VolumeModel)d;
            double value = (double)e.NewValue;
            // Do not repeat an assignment. When properties are bound with each other could cause an infinite loop.
            if (model.m_smoothness == value) return;
            // Narrowed to float like Opacity, then sent with UpdateVolumeSmoothness.
            model.m_smoothness = (float)value;
            model.m_modelMatrixOutOfDate = true;
            model.InvalidateChart(0u, null);
        }

        /// <summary>
        /// Sampling rate for empty space skipping settings. Low level increases performance, but can reveal some artifacts.
        /// </summary>
        [Description("Sampling rate for empty space skipping settings. Low level increases performance, but can reveal some artifacts.")]
        [DefaultValue(typeof(int), "128")]
        public int EmptySpaceSkipping
        {
            get
            {
                return this.m_emptySpaceSkipping;
            }
            set
            {
                SetValue(VolumeModel.EmptySpaceSkippingProperty, value);
            }
        }

        public static readonly DependencyProperty EmptySpaceSkippingProperty =
           DependencyProperty.Register("EmptySpaceSkipping", typeof(int), typeof(VolumeModel), new PropertyMetadata(128,
           new PropertyChangedCallback(OnEmptySpaceSkippingPropertyChanged)));

        private static void OnEmptySpaceSkippingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VolumeModel model = (VolumeModel)d;
            int value = (int)e.NewValue;
            // Do not repeat an assignment. When properties are bound with each other could cause an infinite loop.
            if (model.m_emptySpaceSkipping == value) return;
            // Passed unchanged to UpdateVolumeEmptySpaceSkippingSamplingRate on the next
            // HandleImageData.
            model.m_emptySpaceSkipping = value;
            model.m_modelMatrixOutOfDate = true;
            model.InvalidateChart(0u, null);
        }

        /// <summary>
        /// Freezable cloning needs this factory. The new instance gets the same chart and starts
        /// from Construct's defaults.
        /// </summary>
        protected override
            Freezable CreateInstanceCore()
        {
            return new VolumeModel(m_chart);
        }

        /// <summary>
        /// Releases the resources. Internal use only.
        /// </summary>
        /// <param name="disposing">A Boolean value that indicates whether the Dispose method was called.</param>
        protected override void Dispose(Boolean disposing)
        {
            // The sub-nodes and the engine volume are disposed only when disposing is true.
            if (disposing)
            {
                if (m_position != null)
                    m_position.Dispose();
                if (m_rotation != null)
                    m_rotation.Dispose();
                if (m_size != null)
                    m_size.Dispose();

                if (m_brightness != null)
                    m_brightness.Dispose();
                if (m_darkness != null)
                    m_darkness.Dispose();

                if (m_sliceRange != null)
                    m_sliceRange.Dispose();
                if (m_threshold != null)
                    m_threshold.Dispose();
                if (m_ColorRangeToClip != null)
                    this.m_ColorRangeToClip.Dispose();
                if (m_samplingRateOptions != null)
                    m_samplingRateOptions.Dispose();

                if (this.m_shader != null)
                {
                    this.m_shader.Dispose();
                }

                DisposeVolume();
            }

            // The references are cleared on both paths. The axes are only unlinked, not disposed,
            // because they come from the owning view.
            m_position = null;
            m_rotation = null;
            m_size = null;
            m_XAxisFinal = null;
            m_YAxisFinal = null;
            m_ZAxisFinal = null;
            m_brightness = null;
            m_darkness = null;
            m_sliceRange = null;
            m_threshold = null;
            this.m_ColorRangeToClip = null;
            m_samplingRateOptions = null;
            m_imgFrames = null;
            m_shader = null;
            m_imgData = null;

            m_modelMatrixOutOfDate = true;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Reloads through LoadFromSlices when there were no frames, when the count changed, or
        /// when any frame differs by Equals; an identical set is left alone. With three frames
        /// where only the second differs, the loop stops at i = 1 and reloads all three.
        /// </summary>
        private void AddData(System.Windows.Media.Imaging.BitmapFrame[] imgs)
        {
            if (m_imgFrames == null)
            {
                LoadFromSlices(imgs);
                return;
            }

            if (imgs.Length != m_imgFrames.Length)
            {
                LoadFromSlices(imgs);
                return;
            }

            for (int i = 0; i < imgs.Length; i++)
            {
                if (!imgs[i].Equals(m_imgFrames[i]))
                {
                    LoadFromSlices(imgs);
                    return;
                }
            }
        }

        /// <summary>
        /// The source frames. They are not serialized, so a deserialized model keeps only the byte
        /// data.
        /// </summary>
        [NonSerialized]
        internal System.Windows.Media.Imaging.BitmapFrame[] m_imgFrames;
        /// <summary>
        /// BGRA bytes of the whole slice map, four per pixel. m_width and m_height describe the
        /// whole map, which is also what HandleImageData checks against the texture limit.
        /// </summary>
        internal byte[] m_imgData;

        internal int m_width;
        internal int m_height;
        internal int m_amountOfSlices;

        /// <summary>
        /// The last ray passed in by MoveModel or testModelWithRay. IsPositionOver reuses it
        /// because it receives only screen coordinates.
        /// </summary>
        [NonSerialized]
        private SharpDX.Ray m_mousePositionToPerform;
        // Internal sizes
        internal SizeDoubleXYZ m_size;
        // Internal rotations
        internal PointDoubleXYZ m_rotation;
        // Internal positions
        internal PointDoubleXYZ m_position;
        // Internal axis usage
        internal Axis3DBinding m_xAxisBinding;
        internal Axis3DBinding m_yAxisBinding;
        internal Axis3DBinding m_zAxisBinding;
        /// <summary>
        /// Axes resolved from the bindings. PerformModelMatrix and GetBoundingBoxCorners map
        /// Position through them.
        /// </summary>
        [NonSerialized]
        internal Axis3DBase m_XAxisFinal;
        [NonSerialized]
        internal Axis3DBase m_YAxisFinal;
        [NonSerialized]
        internal Axis3DBase m_ZAxisFinal;

        internal PointRGB m_brightness;
        internal PointRGB m_darkness;
        internal bool m_ClipColorRange;
        internal RangeXYZ m_sliceRange;
        internal RangeRGB m_threshold;
        internal RangeRGB m_ColorRangeToClip;
        internal SamplingRateOptions m_samplingRateOptions;
        internal RayFunction m_rayFunction = ElvaRo.WPF.ChartingMVVM.RayFunction.Isosurface;
        /// <summary>
        /// Set by every load and by DisposeVolume. HandleImageData clears it after its upload
        /// attempt.
        /// </summary>
        internal bool m_imgOutOfDate = true;
        internal float m_opacity;
        internal float m_smoothness;
        internal int m_emptySpaceSkipping;

        /// <summary>
        /// Set by loads, by property changes and by ChildPropertyChanged. Cleared only in
        /// HandleImageData after PerformModelMatrix has been called.
        /// </summary>
        [NonSerialized]
        internal bool m_modelMatrixOutOfDate = true;

        /// <summary>
        /// The engine volume made by CreateVolume. It is null until the first successful upload,
        /// and null again after DisposeVolume.
        /// </summary>
        [NonSerialized]
        internal VolumeShader m_shader;
        /// <summary>
        /// Built by PerformModelMatrix. testModelWithRay inverts it to bring rays into model space.
        /// </summary>
        [NonSerialized]
        internal SharpDX.Matrix m_modelMatrix;

        /// <summary>
        /// Releases the engine volume and marks the image for upload, so the next HandleImageData
        /// creates a new volume from the kept m_imgData.
        /// </summary>
        internal void DisposeVolume()
        {
            if (m_shader != null)
            {
                m_shader.Dispose();
                m_shader = null;
                m_imgOutOfDate = true;
            }
            m_modelMatrixOutOfDate = true;
        }

        /// <summary>
        /// Runs while the chart draws, and needs m_chart set, because m_chart.m_rd is read without
        /// a null check. Order: upload the data if it changed, make sure a volume exists, push
        /// every setting, then rebuild the model matrix.
        /// </summary>
        internal void HandleImageData()
        {
            // Without a rendering device or loaded data nothing happens, and the matrix is not
            // rebuilt either.
            if (m_chart.m_rd != null && m_imgData != null)
            {
                try
                {
                    if (m_imgOutOfDate)
                    {
                        // The map's width and height are each compared with the device limit. With
                        // a limit of 2048, a 4096 x 512 map gives a warning and no volume.
                        int maxXYSize = m_chart.m_rd.MaxTextureSize();
                        if (maxXYSize < m_width || maxXYSize < m_height)
                        {
                            m_chart.HandleChartMessage(MessageSeverity.Warning, MessageType.VolumeModelError, this,
                                "Volume model supports max square size " + maxXYSize.ToString() + ", but slice size is [" + m_width + "," + m_height + "], visualization broken.", "", false, null);
                        }
                        else
                        {
                            if (m_shader != null)
                            {
                                m_chart.m_rd.UpdateVolume(m_shader, m_imgData, m_width, m_height, m_amountOfSlices);
                            }
                            else
                            {
                                m_shader = m_chart.m_rd.CreateVolume(m_imgData, m_width, m_height, m_amountOfSlices);
                            }
                        }
                        // Cleared even after an oversize warning, so the warning appears once per
                        // load and not on every frame.
                        m_imgOutOfDate = false;
                    }

                    // Creates the volume when the data is current but no volume exists. Repeating
                    // the size check keeps an oversize map without a volume.
                    if (m_shader == null && m_width <= m_chart.m_rd.MaxTextureSize() && m_height <= m_chart.m_rd.MaxTextureSize())
                    {
                        m_shader = m_chart.m_rd.CreateVolume(m_imgData, m_width, m_height, m_amountOfSlices);
                    }

                    // Without a volume there is nothing to configure. Returning here also skips
                    // the matrix rebuild and leaves m_modelMatrixOutOfDate set.
                    if (m_shader == null)
                    {
                        return;
                    }
                    // From here on every setting is sent on every call, whatever changed, so the
                    // engine holds the current field values after each draw.
                    m_chart.m_rd.UpdateVolumeSamplingRateOptions(
                        m_shader,
                        m_samplingRateOptions.m_enabled,
                        m_samplingRateOptions.m_manualSamplingRate,
                        m_samplingRateOptions.m_targetFPS,
                        m_samplingRateOptions.m_samplingRateRange.m_min,
                        m_samplingRateOptions.m_samplingRateRange.m_max,
                        m_samplingRateOptions.m_inerthness);

                    m_chart.m_rd.UpdateVolumeBrtightness(
                        m_shader,
                        (float)m_brightness.m_dR,
                        (float)m_brightness.m_dG,
                        (float)m_brightness.m_dB);

                    m_chart.m_rd.UpdateVolumeRayFunction(
                        m_shader,
                        (ElvaRo.WPF.BindableCharting.RayFunction)m_rayFunction); // the engine's enum: same members and values as the chart's

                    m_chart.m_rd.UpdateVolumeDarkness(
                        m_shader,
                        (float)m_darkness.m_dR,
                        (float)m_darkness.m_dG,
                        (float)m_darkness.m_dB);

                    m_chart.m_rd.UpdateVolumeSliceRange(
                        m_shader,
                        (float)m_sliceRange.m_min.m_dX,
                        (float)m_sliceRange.m_min.m_dY,
                        (float)m_sliceRange.m_min.m_dZ,
                        (float)m_sliceRange.m_max.m_dX,
                        (float)m_sliceRange.m_max.m_dY,
                        (float)m_sliceRange.m_max.m_dZ);
                    m_chart.m_rd.UpdateVolumeThreashold(
                        m_shader,
                        (float)m_threshold.m_min.m_dR,
                        (float)m_threshold.m_min.m_dG,
                        (float)m_threshold.m_min.m_dB,
                        (float)m_threshold.m_max.m_dR,
                        (float)m_threshold.m_max.m_dG,
                        (float)m_threshold.m_max.m_dB);
                    m_chart.m_rd.UpdateColorToClip(
                        m_shader,
                        (float)this.m_ColorRangeToClip.m_min.m_dR,
                        (float)this.m_ColorRangeToClip.m_min.m_dG,
                        (float)this.m_ColorRangeToClip.m_min.m_dB,
                        (float)this.m_ColorRangeToClip.m_max.m_dR,
                        (float)this.m_ColorRangeToClip.m_max.m_dG,
                        (float)this.m_ColorRangeToClip.m_max.m_dB, 
                        this.m_ClipColorRange
                        );
                    m_chart.m_rd.UpdateVolumeOpacity(
                        m_shader,
                        (float)this.m_opacity);
                    m_chart.m_rd.UpdateVolumeSmoothness(
                        m_shader,
                        (float)this.m_smoothness);
                    m_chart.m_rd.UpdateVolumeEmptySpaceSkippingSamplingRate(
                        m_shader,
                        this.m_emptySpaceSkipping);
                }
                catch (Exception e)
                {
                    // Engine failures are reported as recoverable and do not stop the matrix
                    // rebuild below.
                    m_chart.HandleChartMessage(MessageSeverity.RecoverableError, MessageType.VolumeModelError, this, "Cannot render volumes", e.StackTrace, false, e);
                }

                // The matrix depends on the owning view's axes and dimensions, so it is built, and
                // the flag cleared, only when an owner exists.
                if (m_owner != null)
                {
                    PerformModelMatrix();
                    this.m_modelMatrixOutOfDate = false;
                }
            }
        }

        /// <summary>
        ///     Generates 'm_modelMatrix' matrix.
        /// </summary>
        private void PerformModelMatrix()
        {
            // Builds m_modelMatrix: scale by Size, rotate by Rotation given in degrees, then move
            // to Position mapped from axis values to coordinates. Y is used as yaw, X as pitch and
            // Z as roll, so a rotation of (0, 90, 0) becomes a yaw of PI / 2. Axes that are still
            // null are resolved through ConstructAxisLink first.
            if (m_XAxisFinal == null || m_YAxisFinal == null || m_ZAxisFinal == null)
            {
                ConstructAxisLink();
            }

            // Ignore if important parts needed to generate matrix are not yet initialized
            // This should not happen, but added for security
            if (m_rotation == null || m_position == null || m_owner == null || m_XAxisFinal == null || m_YAxisFinal == null || m_ZAxisFinal == null || m_chart == null || m_chart.m_rd == null)
            {
                return;
            }

            // Generate rotation matrix
            SharpDX.Matrix m_rotationMatrix = SharpDX.Matrix.RotationYawPitchRoll((float)((Math.PI * m_rotation.m_dY) / 180.0), (float)((Math.PI * m_rotation.m_dX) / 180.0), (float)((Math.PI * m_rotation.m_dZ) / 180.0));

            // Find offset on XYZ axles
            View3D view = m_owner as View3D;
            // Each axis turns its position value into a coordinate across the matching view
            // dimension: width for X, height for Y, depth for Z.
            float fOffsetX = m_XAxisFinal.AxisValueToCoord(m_position.X, view.m_dimensions.m_dWidth);
            float fOffsetY = m_YAxisFinal.AxisValueToCoord(m_position.Y, view.m_dimensions.m_dHeight);
            float fOffsetZ = m_ZAxisFinal.AxisValueToCoord(m_position.Z, view.m_dimensions.m_dDepth);

            // Resize Matrix
            SharpDX.Matrix resizeMatrix = SharpDX.Matrix.Scaling((float)m_size.m_dWidth, (float)m_size.m_dHeight, (float)m_size.m_dDepth);

            // SharpDX multiplies row vectors, so a point is scaled by Size first, then rotated,
            // then translated. An unequal Size stretches along the model's own axes, as in
            // GetBoundingBoxCorners.
            m_modelMatrix = resizeMatrix * m_rotationMatrix * SharpDX.Matrix.Translation(fOffsetX, fOffsetY, fOffsetZ);
        }

        /// <summary>
        /// Check if ray from UserInteractiveDeviceEventArgs, passed from UserInput, intersects with model. If yes, move model to another position. 
        /// </summary>
        /// <param name="e">UserInteractiveDeviceEventArgs containing ray, cursor position, mouse/keyboard data</param>
        internal bool MoveModel(UserInteractiveDeviceEventArgs e, UserInteractiveDeviceEventType type, SharpDX.Ray mousePositionToPerform, global::ElvaRo.Common.InternalEnums.PositionOverStatus source)
        {
            // The ray is stored before the base handling runs, so IsPositionOver, which gets only
            // screen coordinates, tests this ray.
            this.m_mousePositionToPerform = mousePositionToPerform;
            return InteractiveDeviceStateChanged(e, type, source, true, false, false);
        }

        /// <summary>
        /// Tests the last stored ray and discards the hit distance.
        /// </summary>
        public bool IsPositionOver(int x, int y)
        {
            float dist;
            return testModelWithRay(x, y, this.m_mousePositionToPerform, out dist);
        }

        /// <summary>
        /// Hit test against the volume. distance stays -1 when there is no volume or user
        /// interaction is off, is 0 on a miss, and holds the engine's distance on a hit.
        /// </summary>
        internal bool testModelWithRay(int x, int y, SharpDX.Ray mousePositionToPerform, out float distance)
        {
            // Stored so that later IsPositionOver calls test the same ray.
            this.m_mousePositionToPerform = mousePositionToPerform;
            distance = -1;
            if (m_shader == null)
            {
                return false;
            }

            if (!m_bUserInteraction)
            {
                return false;
            }

            // Matrix needed for direction and mouse position to put them into models perspective
            SharpDX.Matrix invertedModelMatrix = m_modelMatrix;
            // Inverting brings the ray from chart space into the model's own space, where the
            // engine tests the volume. The matrix used is the one built by the last
            // HandleImageData.
            invertedModelMatrix.Invert();

            SharpDX.Vector3 newMousePositionDirection = new SharpDX.Vector3(mousePositionToPerform.Direction.X, mousePositionToPerform.Direction.Y, mousePositionToPerform.Direction.Z);
            // TransformNormal leaves out translation, which a direction must not receive; the
            // ray's start point below uses TransformCoordinate, which applies it.
            SharpDX.Vector3.TransformNormal(ref newMousePositionDirection, ref invertedModelMatrix, out newMousePositionDirection);

            SharpDX.Vector3 newMousePositionPosition = new SharpDX.Vector3(mousePositionToPerform.Position.X, mousePositionToPerform.Position.Y, mousePositionToPerform.Position.Z);
            SharpDX.Vector3.TransformCoordinate(ref newMousePositionPosition, ref invertedModelMatrix, out newMousePositionPosition);

            SharpDX.Ray transformedRay = new SharpDX.Ray(newMousePositionPosition, newMousePositionDirection);

            float distanceInt = 0;

            if (m_chart.m_rd.IsMouseOverVolumeData(m_shader, x, y, transformedRay, null, null, out distanceInt, true))
            {
                distance = distanceInt;
                return true;
            }
            else
            {
                distance = 0;
                return false;
            }
        }

        /// <summary>
        /// Adds the corners of the visible slice box, in chart coordinates, to the given list.
        /// </summary>
        internal void GetBoundingBoxCorners<T>(ref T corners) where T : IList<SharpDX.Vector3>
        {
            // Adds points only for a View3D owner. Corners are appended, so anything already in
            // the caller's list stays.
            if (m_owner is View3D)
            {
                // Subtracting 0.5 centres the unit slice range on the origin. The full range 0..1
                // gives a centre of 0. A range of 0.5..1 on X gives 0.75 - 0.5 = 0.25, which with
                // a width of 100 is an offset of 25 and a box width of 50.
                float centerX = (float)(m_sliceRange.m_min.m_dX + (m_sliceRange.m_max.m_dX - m_sliceRange.m_min.m_dX) / 2d - 0.5);
                float centerY = (float)(m_sliceRange.m_min.m_dY + (m_sliceRange.m_max.m_dY - m_sliceRange.m_min.m_dY) / 2d - 0.5);
                float centerZ = (float)(m_sliceRange.m_min.m_dZ + (m_sliceRange.m_max.m_dZ - m_sliceRange.m_min.m_dZ) / 2d - 0.5);
                float offsetX = (float)(centerX * m_size.m_dWidth);
                float offsetY = (float)(centerY * m_size.m_dHeight);
                float offsetZ = (float)(centerZ * m_size.m_dDepth);
                ElvaRo.RenderingDefinitions.SizeFloat3D boxSize = new ElvaRo.RenderingDefinitions.SizeFloat3D(
                    (float)((m_sliceRange.m_max.m_dX - m_sliceRange.m_min.m_dX) * m_size.m_dWidth),
                    (float)((m_sliceRange.m_max.m_dY - m_sliceRange.m_min.m_dY) * m_size.m_dHeight),
                    (float)((m_sliceRange.m_max.m_dZ - m_sliceRange.m_min.m_dZ) * m_size.m_dDepth));
                ElvaRo.RenderingDefinitions.RectFloat3D box = new ElvaRo.RenderingDefinitions.RectFloat3D(new ElvaRo.RenderingDefinitions.PointFloat3D(offsetX, offsetY, offsetZ), boxSize);

                // Uses the same yaw, pitch and roll order as PerformModelMatrix, so the corners
                // turn with the drawn volume. Scaling is already in boxSize and the offsets, so no
                // scaling matrix is applied.
                SharpDX.Matrix rotationMatrix = SharpDX.Matrix.RotationYawPitchRoll((float)((Math.PI * m_rotation.m_dY) / 180.0), (float)((Math.PI * m_rotation.m_dX) / 180.0), (float)((Math.PI * m_rotation.m_dZ) / 180.0));

                View3D view = m_owner as View3D;
                SharpDX.Vector3 translation = new SharpDX.Vector3(
                    m_XAxisFinal.AxisValueToCoord(m_position.m_dX, view.m_dimensions.m_dWidth),
                    m_YAxisFinal.AxisValueToCoord(m_position.m_dY, view.m_dimensions.m_dHeight),
                    m_ZAxisFinal.AxisValueToCoord(m_position.m_dZ, view.m_dimensions.m_dDepth));

                // The box's Corners array decides how many points are added. Each corner is
                // rotated about the model origin and then moved by the position mapped through the
                // bound axes.
                for (int i = 0; i < box.Corners.Length; i++)
                {
                    corners.Add(translation + SharpDX.Vector3.TransformCoordinate(new SharpDX.Vector3(box.Corners[i].X, box.Corners[i].Y, box.Corners[i].Z), rotationMatrix));
                }
            }
        }

        public override
        string ToString()
        {
            return "";
        }

        /// <summary>
        /// Any change a sub-node reports marks the model matrix for rebuilding, and the
        /// notification is then passed on with this model as the caller.
        /// </summary>
        internal override
            void ChildPropertyChanged(Object whoCalled, Object source, uint callerIndex, string operationName)
        {
            this.m_modelMatrixOutOfDate = true;
            base.ChildPropertyChanged(this, source, callerIndex, operationName);
        }

        /// <summary> Called from parent node, after the Owner object has been set. Sets this node and its children nodes / owner. </summary>
        /// <returns> "forceChartAreaPositionUpdate" -variable </returns>
        internal override
            bool SetSubNodeOwners(IChartNodeInt whoCalled)
        {
            // Runs when the parent sets a new owner. The axes are re-resolved against the owner's
            // view, every non-null sub-node is re-owned, and the results are ORed into the
            // returned flag.
            Boolean ret = base.SetSubNodeOwners(whoCalled);
            // A true result from the base also marks the matrix, since a new owner can bring
            // different axes and dimensions.
            this.m_modelMatrixOutOfDate = this.m_modelMatrixOutOfDate || ret;

            ConstructAxisLink();

            if (m_size != null)
            {
                ret |= m_size.SetSubNodeOwners(this);
            }
            if (m_rotation != null)
            {
                ret |= m_rotation.SetSubNodeOwners(this);
            }
            if (m_position != null)
            {
                ret |= m_position.SetSubNodeOwners(this);
            }
            if (m_brightness != null)
            {
                ret |= m_brightness.SetSubNodeOwners(this);
            }
            if (m_darkness != null)
            {
                ret |= m_darkness.SetSubNodeOwners(this);
            }
            if (this.m_ColorRangeToClip != null)
            {
                ret |= this.m_ColorRangeToClip.SetSubNodeOwners(this);
            }
            if (m_sliceRange != null)
            {
                ret |= m_sliceRange.SetSubNodeOwners(this);
            }
            if (m_threshold != null)
            {
                ret |= m_threshold.SetSubNodeOwners(this);
            }
            if (m_samplingRateOptions != null)
            {
                ret |= m_samplingRateOptions.SetSubNodeOwners(this);
            }
             
            if (m_position != null)
            {
                ret |= m_position.SetSubNodeOwners(this);
            }

            // True when the base call or any sub-node reported true.
            return ret;
        }
    }
}
