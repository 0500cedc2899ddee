/*
 * Holds a volume dataset, a tiled map of image slices kept as one BGRA byte array, as a renderable
 * item of a 3D view, with its rendering options exposed as WPF dependency properties. Every
 * loading route (file, folder, frame collection, single tiled frame or raw bytes) ends in
 * LoadFromBytes, which stores the bytes, the map's width and height and the slice count, and marks
 * both the GPU upload (m_imgOutOfDate) and the draw data (m_bIsDrawDataDirty) stale. The property
 * changed callbacks copy new values into the m_ fields and set the dirty flag. RebuildDrawVolume
 * later creates or updates the renderer volume, pushes every option to it and recomputes the world
 * matrix that picking inverts, so hit tests depend on a rebuild having run with an owner.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Interop;

using SharpDX;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.TypeConverters;
using ElvaRo.RenderingEngine;
using InternalEnums = ElvaRo.Common.InternalEnums;



namespace ElvaRo.WPF.BindableCharting.Views.View3D
{
    /// <summary>
    /// The m_ fields below are what rendering and picking read; the dependency properties are the
    /// public face and their changed callbacks keep the fields in step. Fields marked NonSerialized
    /// are skipped by binary serialization, while the byte map, its sizes and the option objects
    /// are kept.
    /// </summary>
    [Description("Volume model.")]
    [Serializable()]
    [TypeConverter(typeof(GeneralTypeConverter))]
    public class VolumeModel : TransparencyRenderItem
    {
        /// <summary>
        /// Size, Rotation, Position, the axis bindings, Data and Visible read back through
        /// GetValue; their callbacks store the value in the matching m_ field or act on it.
        /// </summary>
        [Description("Gets or sets size. This is a dependency property.")]
        public SizeDoubleXYZ Size
        {
            get { return (SizeDoubleXYZ)GetValue(SizeProperty); }
            set { SetValue(SizeProperty, value); }
        }

        [Description("Gets or sets rotating angles, in degrees. This is a dependency property.")]
        public PointDoubleXYZ Rotation
        {
            get { return (PointDoubleXYZ)GetValue(RotationProperty); }
            set { SetValue(RotationProperty, value); }
        }

        [Description("Gets or sets position. This is a dependency property.")]
        public PointDoubleXYZ Position
        {
            get { return (PointDoubleXYZ)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }

        [Description("Gets or sets X axis binding. This is a dependency property.")]
        public Axis3DBinding XAxisBinding
        {
            get { return (Axis3DBinding)GetValue(XAxisBindingProperty); }
            set { SetValue(XAxisBindingProperty, value); }
        }

        [Description("Gets or sets Y axis binding. This is a dependency property.")]
        public Axis3DBinding YAxisBinding
        {
            get { return (Axis3DBinding)GetValue(YAxisBindingProperty); }
            set { SetValue(YAxisBindingProperty, value); }
        }

        [Description("Gets or sets Z axis binding. This is a dependency property.")]
        public Axis3DBinding ZAxisBinding
        {
            get { return (Axis3DBinding)GetValue(ZAxisBindingProperty); }
            set { SetValue(ZAxisBindingProperty, value); }
        }

        /// <summary>
        /// Assigning a different collection reference runs DataChanged, which reloads the whole
        /// volume through LoadFromSlices; the metadata default is an empty collection.
        /// </summary>
        [Description("Gets or sets model file name. This is a dependency property.")]
        [System.ComponentModel.DefaultValue("")]
        public BitmapFrameCollection Data
        {
            get { return (BitmapFrameCollection)GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }

        /// <summary>
        /// VisibleChanged writes this value into the inherited m_bVisible field and marks the draw
        /// data dirty.
        /// </summary>
        [Description("Gets or sets if model is visible. This is a dependency property.")]
        public bool Visible
        {
            get { return (bool)GetValue(VisibleProperty); }
            set { SetValue(VisibleProperty, value); }
        }

        /// <summary>
        /// From here on the getters return the m_ field, not GetValue; the setter goes through
        /// SetValue, whose changed callback assigns the field, so a read after a write returns the
        /// same object.
        /// </summary>
        [Description("Set of setting for Sampling Rate Manager.")]
        public SamplingRateOptions SamplingRateOptions
        {
            get { return this.m_samplingRateOptions; }
            set { SetValue(SamplingRateOptionsProperty, value); }
        }

        [Description("Enum specifies Ray Function, which is used to render the model.")]
        public ElvaRo.WPF.BindableCharting.RayFunction RayFunction
        {
            get { return this.m_rayFunction; }
            set { SetValue(RayFunctionProperty, value); }
        }

        /// <summary>
        /// XmlIgnore and the Hidden designer visibility keep this object out of XML serialization
        /// and designer-generated code; only the value set at run time reaches the renderer.
        /// </summary>
        [Description("Brightness option of the transfer function.")]
        [XmlIgnore]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public PointRGB Brightness
        {
            get { return this.m_brightness; }
            set { SetValue(BrightnessProperty, value); }
        }

        [Description("Darkness option of the transfer function.")]
        [XmlIgnore]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public PointRGB Darkness
        {
            get { return this.m_darkness; }
            set { SetValue(DarknessProperty, value); }
        }

        [Description("Slice Range settings per every dimension.")]
        [XmlIgnore]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public RangeXYZ SliceRange
        {
            get { return this.m_sliceRange; }
            set { SetValue(SliceRangeProperty, value); }
        }

        /// <summary>
        /// The low and high RGB corners are sent to the renderer together with ClipColorRange in
        /// one UpdateColorToClip call during RebuildDrawVolume.
        /// </summary>
        [Description("Color clip settings, to cut away range of colors.")]
        [XmlIgnore]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public RangeRGB ColorRangeToClip
        {
            get { return this.m_ColorRangeToClip; }
            set { SetValue(ColorRangeToClipProperty, value); }
        }

        /// <summary>
        /// Passed as the last argument of the same renderer call that receives ColorRangeToClip, so
        /// the range takes effect through that call only as this flag permits.
        /// </summary>
        [Description("Enables Color clipping ability")]
        public bool ClipColorRange
        {
            get { return this.m_ClipColorRange; }
            set { SetValue(ClipColorRangeProperty, value); }
        }

        [Description("Threshold settings, to cut away unaccepted part of the model.")]
        [XmlIgnore]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public RangeRGB Threshold
        {
            get { return this.m_threshold; }
            set { SetValue(ThresholdProperty, value); }
        }

        /// <summary>
        /// Exposed as double but stored as float in m_opacity; for example 0.1 is kept as the
        /// nearest float, about 0.10000000149.
        /// </summary>
        [Description("Opacity for semi-transparent volume rendering.")]
        public double Opacity
        {
            get { return this.m_opacity; }
            set { SetValue(OpacityProperty, value); }
        }


        [Description("Smoothness settings for Iso-Surface rendering.")]
        public double Smoothness
        {
            get { return this.m_smoothness; }
            set { SetValue(SmoothnessProperty, value); }
        }


        /// <summary>
        /// Sent unchanged to the renderer by UpdateVolumeEmptySpaceSkippingSamplingRate; Construct
        /// and the property metadata both start it at 128.
        /// </summary>
        [Description("Sampling rate for empty space skipping settings. Low level increases performance, but can reveal some artifacts.")]
        public int EmptySpaceSkipping
        {
            get { return this.m_emptySpaceSkipping; }
            set { SetValue(EmptySpaceSkippingProperty, value); }
        }

        /// <summary>
        /// Mirror fields read by RebuildDrawVolume, RecalculateTransformMatrix, GetPoints and
        /// IsPositionOver; they are written by the property setters, the changed callbacks and
        /// Construct.
        /// </summary>
        internal SizeDoubleXYZ m_size;
        internal PointDoubleXYZ m_rotation;
        internal PointDoubleXYZ m_position;
        internal Axis3DBinding m_xAxisBinding;
        internal Axis3DBinding m_yAxisBinding;
        internal Axis3DBinding m_zAxisBinding;
        internal PointRGB m_brightness;
        internal PointRGB m_darkness;
        internal bool m_ClipColorRange;
        internal RangeXYZ m_sliceRange;
        internal RangeRGB m_threshold;
        internal RangeRGB m_ColorRangeToClip;
        internal SamplingRateOptions m_samplingRateOptions;
        /// <summary>
        /// The whole tiled map in BGRA order, always width * height * 4 bytes when set by
        /// LoadFromBytes; the same array is passed to CreateVolume or UpdateVolume on each upload.
        /// </summary>
        internal byte[] m_imgData;

        /// <summary>
        /// Last collection given to LoadFromSlices; DataChanged compares new values to it by
        /// reference and SetData compares it frame by frame.
        /// </summary>
        [NonSerialized()]
        internal BitmapFrameCollection m_imgs;
        /// <summary>
        /// Pixel width and height of the complete tiled map, not of one slice; RebuildDrawVolume
        /// checks them against the renderer's maximum texture size.
        /// </summary>
        internal int m_width;
        internal int m_height;
        /// <summary>
        /// Number of slices packed in the map; Construct sets it to int.MaxValue, and only a load
        /// sets a real count.
        /// </summary>
        internal int m_amountOfSlices;
        internal float m_opacity;
        internal float m_smoothness;
        internal int m_emptySpaceSkipping;
        internal RayFunction m_rayFunction = WPF.BindableCharting.RayFunction.Isosurface;
        /// <summary>
        /// True means m_imgData has not yet been uploaded; RebuildDrawVolume clears it after an
        /// upload attempt, and LoadFromBytes and FreeDrawData set it again.
        /// </summary>
        internal bool m_imgOutOfDate = true;

        /// <summary>
        /// Set by every property change and load; cleared only in RebuildDrawVolume, and there only
        /// when the item has an owner.
        /// </summary>
        [NonSerialized()]
        internal bool m_bIsDrawDataDirty = true;
        /// <summary>
        /// Last pick ray handed in, kept so the two-argument IsPositionOver can reuse it.
        /// </summary>
        [NonSerialized()]
        private SharpDX.Ray m_pickRay;
        [NonSerialized()]
        internal Axis3DBase m_xAxis;
        [NonSerialized()]
        internal Axis3DBase m_yAxis;
        [NonSerialized()]
        internal Axis3DBase m_zAxis;
        /// <summary>
        /// Renderer-side volume created from m_imgData; null until the first successful rebuild and
        /// after FreeDrawData.
        /// </summary>
        [NonSerialized()]
        internal VolumeData m_volume;
        /// <summary>
        /// World transform built as scale, then rotate, then translate by
        /// RecalculateTransformMatrix; IsPositionOver inverts it to bring pick rays into the
        /// volume's local space.
        /// </summary>
        [NonSerialized()]
        internal Matrix m_worldTransformMatrice;

        #region "Common functions"

        //--------------------------COMMON METHODS--------------------------

        /// <summary>
        /// Default LanneRenLC.WPF.Charting.Views.View3D.VolumeModel constructor.
        /// </summary>
        public VolumeModel()
        {
        }

        /// <summary>
        /// LanneRenLC.WPF.Charting.Views.View3D.VolumeModel constructor with chart
        /// </summary>
        /// <param name="chart">Chart object that contains the VolumeModel</param>
        public VolumeModel(LightningChart chart)
        {
            // The chart is set before Construct and the load so LoadFromBytes can request a redraw
            // and load failures can be reported as chart messages.
            m_chart = chart;
            Construct();
        }

        /// <summary>
        /// LanneRenLC.WPF.Charting.Views.View3D.VolumeModel constructor with chart object reference
        /// </summary>
        /// <param name="chart"> Chart object</param>
        /// <param name="folderPath">Folder path of image slices</param>
        public VolumeModel(LightningChart chart, string folderPath)
        {
            // LoadFromSlices(string) catches its own failures; with the chart set here they arrive
            // as warning messages instead of being dropped.
            m_chart = chart;
            Construct();
            LoadFromSlices(folderPath);
        }

        /// <summary>
        /// LanneRenLC.WPF.Charting.Views.View3D.VolumeModel constructor with folder path.
        /// </summary>
        /// <param name="folderPath">Path to all 2D image files containing visible parts. Requires absolute path. VolumeModel flips Y axis of the images so that first item begins at bottom.</param>
        /// <remarks>Note that the sorting of the image files is done with file path</remarks>
        public VolumeModel(string folderPath)
        {
            // No chart is set, so folder load failures are caught and not reported, and
            // LoadFromBytes does not request rendering.
            Construct();
            LoadFromSlices(folderPath);
        }

        /// <summary>
        /// LanneRenLC.WPF.Charting.Views.View3D.VolumeModel constructor with chart object reference
        /// </summary>
        /// <param name="chart"> Chart object</param>
        /// <param name="imgs">Image slices of the model</param>
        public VolumeModel(LightningChart chart, BitmapFrameCollection imgs)
        {
            m_chart = chart;
            Construct();
            // This overload of LoadFromSlices has no exception handling, so conversion or map
            // errors propagate out of the constructor.
            LoadFromSlices(imgs);
        }

        /// <summary>
        /// LanneRenLC.WPF.Charting.Views.View3D.VolumeModel constructor with sliced volume image.
        /// </summary>
        /// <param name="filePath">Sliced volume image path, for example "C:\\temp\\model.jpg". Requires absolute path. VolumeModel flips Y axis of the images so that first item begins at bottom.</param>
        public VolumeModel(string filePath, int AmountOfSlices)
        {
            Construct();
            // LoadFromSliceMap(string, int) catches only out-of-memory and file-not-found; with no
            // chart both are dropped, and other exceptions reach the caller.
            LoadFromSliceMap(filePath, AmountOfSlices);
        }

        /// <summary>
        /// LanneRenLC.WPF.Charting.Views.View3D.VolumeModel constructor with chart object reference and sliced volume image.
        /// </summary>
        /// <param name="chart"> Chart object</param>
        /// <param name="filePath">Sliced volume image path</param>
        public VolumeModel(LightningChart chart, string filePath, int amountOfSlices)
        {
            m_chart = chart;
            Construct();
            LoadFromSliceMap(filePath, amountOfSlices);
        }

        /// <summary>
        /// LanneRenLC.WPF.Charting.Views.View3D.VolumeModel constructor with chart object reference and sliced volume image.
        /// </summary>
        /// <param name="chart"> Chart object</param>
        /// <param name="img">BitmapFrame image to be the source of the check texture</param>
        /// <param name="amountOfSlices">Amount of slices if the img is a tiled map</param>
        public VolumeModel(LightningChart chart, System.Windows.Media.Imaging.BitmapFrame img, int amountOfSlices)
        {
            m_chart = chart;
            Construct();
            // A null frame is ignored, leaving the model without data; Construct has set
            // m_amountOfSlices to int.MaxValue.
            LoadFromSliceMap(img, amountOfSlices);
        }

        /// <summary>
        /// LanneRenLC.WPF.Charting.Views.View3D.VolumeModel constructor which takes image width, height and amount of slices. Also takes data which is one byte array containing all information in BGRA order from "bottom left corner" one row at a time.
        /// </summary>
        /// <param name="data">Data as byte array. Must contain all information in BGRA order from "bottom left corner" one row at a time</param>
        /// <param name="slicesAmount">Slices amount must be bigger than 1</param>
        public VolumeModel(LightningChart chart, byte[] data, int width, int height, int slicesAmount)
        {
            m_chart = chart;
            Construct();
            // LoadFromBytes throws ArgumentException when the array length does not match width *
            // height * 4, and that exception leaves the constructor.
            LoadFromBytes(data, width, height, slicesAmount);
        }

        /// <summary>
        /// LanneRenLC.WPF.Charting.Views.View3D.VolumeModel. Loads the model from sliced volume image.
        /// </summary>
        /// <param name="img">Actual BitmapSource what contains the image. Y axis will be flipped so that first item is representing bottom of the texture stack.</param>
        public void LoadFromSliceMap(BitmapFrame img, int AmountOfSlices)
        {
            if (img != null)
            {
                // Four bytes per pixel for BGRA; a 2048 x 2048 tiled map needs 2048 * 2048 * 4 =
                // 16,777,216 bytes.
                byte[] imgBgraData = new byte[img.PixelWidth * img.PixelHeight * 4];
                // Converting to 32-bit BGRA makes the pixel layout match the buffer size and
                // stride used in the next line, whatever the source format was.
                FormatConvertedBitmap format = ChartTools.BitmapFrameTo32BGRA(img);//no flipping as GPU is handling differences.
                // Stride is width * 4 bytes per row, so rows are copied with no padding and the
                // buffer ends exactly full.
                format.CopyPixels(imgBgraData, img.PixelWidth * 4, 0);
                // The frame's pixel size becomes the size of the whole map; the caller's slice
                // count tells the renderer how many tiles it holds.
                LoadFromBytes(imgBgraData, img.PixelWidth, img.PixelHeight, AmountOfSlices);
            }
        }

        /// <summary>
        /// VolumeModel from bytes. Loads and initializes the model from data it is given.
        /// </summary>
        /// <param name="data">Data as byte array. Must contain all information in BGRA order from "bottom left corner" one row at a time</param>
        /// <param name="width">Image width</param>
        /// <param name="height">Image height</param>
        /// <param name="slicesAmount">Image slices amount</param>
        public void LoadFromBytes(byte[] data, int width, int height, int slicesAmount)
        {
            // The only validation is length: for width 4, height 2 the array must hold 4 * 2 * 4 =
            // 32 bytes, and any other length or a null array throws. The slice count is not
            // checked here.
            if (data != null && data.Length == width * height * 4)
            {
                // Stores the caller's array reference, so later edits to that array reach the GPU
                // at the next upload, which only happens once m_imgOutOfDate is set again.
                m_imgData = data;
                m_width = width;
                m_height = height;
                m_amountOfSlices = slicesAmount;
                // Both flags are needed: m_imgOutOfDate makes RebuildDrawVolume re-upload the
                // bytes, and m_bIsDrawDataDirty tells the rendering side a rebuild is due.
                m_imgOutOfDate = true;
                m_bIsDrawDataDirty = true;
                // Without a chart nothing is redrawn now; the data waits until a chart renders
                // this item.
                if (m_chart != null)
                    m_chart.RequestRenderingWpf();
            }
            else throw new ArgumentException("VolumeModel LoadFromBytes() failed. Data missing or data length mismatch with width and height.");
        }

        /// <summary>
        /// Loads model from sliced volume image.
        /// </summary>
        /// <param name="filePath">Sliced volume image path.</param>
        public void LoadFromSliceMap(string filePath, int amountOfSlices)
        {
            try
            {
                // Reads the file into bitmap data that LoadFromTiledBitmap unpacks into bytes; a
                // missing file surfaces as FileNotFoundException, caught below.
                ElvaRo.RenderingDefinitions.IBitmapData imgSource = ChartTools.ConvertToIBitmap(filePath);
                // A null bitmap makes LoadFromTiledBitmap throw a general Exception, and a length
                // mismatch throws ArgumentException; neither is caught by the handlers below, so
                // both reach the caller.
                this.LoadFromTiledBitmap(imgSource, amountOfSlices);
            }
            catch (System.OutOfMemoryException ex)
            {
                // Warnings are raised only when a chart is set; without one the failure is
                // swallowed and the previous data stays loaded.
                if (m_chart != null)
                    m_chart.HandleChartMessage(MessageSeverity.Warning, MessageType.VolumeModelError, this, "The model is too big.", "", false, ex);
            }
            catch (FileNotFoundException e)
            {
                if (m_chart != null)
                    m_chart.HandleChartMessage(MessageSeverity.Warning, MessageType.VolumeModelNotFound, this, "Path is wrong.", "", false, e);
            }
        }

        /// <summary>
        /// Returns if this was successfull or not.
        /// </summary>
        /// <param name="imgs">BitmapFrame of images</param>
        /// <returns></returns>
        public bool LoadFromSlices(BitmapFrameCollection imgs)
        {
            // Stored before conversion, so even if conversion fails, DataChanged and SetData later
            // compare against this collection.
            m_imgs = imgs;
            // Converts each frame to bitmap data; a null result means the frames could not be used
            // and nothing is loaded.
            ElvaRo.RenderingDefinitions.IBitmapData[] images = ChartTools.ConvertImagesToIBitmapDataArray(m_imgs, true);
            if (images != null)
            {
                // Packs all slices into one tiled map; the number of converted images becomes the
                // slice count, so 64 frames give a slice count of 64.
                ElvaRo.RenderingDefinitions.IBitmapData map = ChartTools.CreateMap(images, true);
                LoadFromTiledBitmap(map, images.Length);
            }
            // Reports only whether conversion produced images; a failure inside CreateMap or
            // LoadFromTiledBitmap throws instead of returning false.
            return images != null;

        }

        /// <summary>
        /// Loads model from slices. Script goes through all image files which are valid and initializes the rendering. Folder path must be absolute path. The system will flip the Y axis of the images so that first item starts from "bottom of the slices".
        /// </summary>
        /// <param name="folderPath">Folder path of image slices</param>
        public void LoadFromSlices(string folderPath)
        {
            try
            {
                // Unlike the collection overload, every failure here, including the exception
                // thrown below, ends as a chart message when a chart is set and nothing is rethrown.
                ElvaRo.RenderingDefinitions.IBitmapData[] images = ChartTools.LoadImagesToIBitmapDataArray(folderPath, true);
                if (images != null)
                {
                    ElvaRo.RenderingDefinitions.IBitmapData map = ChartTools.CreateMap(images, true);
                    LoadFromTiledBitmap(map, images.Length);
                }
                else
                {
                    // A null image array is turned into an exception so the general handler below
                    // reports it with the rest.
                    throw new Exception("VolumeModel can't use files in the path. Check folder content and its access rights.");
                }
            }
            catch (System.OutOfMemoryException ex)
            {
                // These handlers pass the stack trace as detail text, while the file-path overload
                // of LoadFromSliceMap passes an empty string.
                if (m_chart != null)
                    m_chart.HandleChartMessage(MessageSeverity.Warning, MessageType.VolumeModelError, this, "The model is too big.", ex.StackTrace, false, ex);
            }
            catch (FileNotFoundException e)
            {
                if (m_chart != null)
                    m_chart.HandleChartMessage(MessageSeverity.Warning, MessageType.VolumeModelNotFound, this, "Path is wrong.", e.StackTrace, false, e);
            }
            catch (Exception e)
            {
                if (m_chart != null)
                    m_chart.HandleChartMessage(MessageSeverity.Warning, MessageType.VolumeModelError, this, e.Message, e.StackTrace, false, e);
            }
        }

        /// <summary>
        /// Only replaces the reference: no reload, no redraw request and no change to the dirty
        /// flags.
        /// </summary>
        public void SetChart(LightningChart chart)
        {
            this.m_chart = chart;
        }
        #endregion


        #region "View3D functions"

        //--------------------------VIEW3D SPECIFIC METHODS--------------------------

        public VolumeModel(View3D owner)
            : base(owner)
        {
            // The fields match the Primary metadata default of the binding properties, so no
            // SetCurrentValue is needed; Construct then resolves the axis objects from the owner.
            m_xAxisBinding = Axis3DBinding.Primary;
            m_yAxisBinding = Axis3DBinding.Primary;
            m_zAxisBinding = Axis3DBinding.Primary;
            Construct();
        }
        
	    public VolumeModel(View3D owner, Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis)
		    : base(owner)
	    {
            m_xAxisBinding = xAxis;
            m_yAxisBinding = yAxis;
            m_zAxisBinding = zAxis;
            // The fields are assigned first, so the changed callbacks find equal values and return
            // early; the axis objects are resolved by UpdateAxesFromOwner inside Construct
            // instead.
            SetCurrentValue(XAxisBindingProperty, m_xAxisBinding);
            SetCurrentValue(YAxisBindingProperty, m_yAxisBinding);
            SetCurrentValue(ZAxisBindingProperty, m_zAxisBinding);
            Construct();
	    }
        #endregion


        #region "Property setters"

        /// <summary>
        /// A null value is replaced by a fresh default node through CreateSize; a non-null node is
        /// made a sub node of this item so its own changes relay up.
        /// </summary>
        private void SetSize(SizeDoubleXYZ value)
        {
            m_size = value;
            if (m_size != null)
                m_size.SetSubNodeOwners(this);
            else
                CreateSize();

            // Goes through the override below, which marks the draw data dirty before relaying the
            // change to the base.
            ChildPropertyChanged(this, this, 0, "");
        }

        private void SetRotation(PointDoubleXYZ value)
        {
            m_rotation = value;
            if (m_rotation != null)
                m_rotation.SetSubNodeOwners(this);
            else
                CreateRotation();

            // Same pattern as SetSize: null falls back to CreateRotation, whose default is zero
            // rotation on all three axes.
            ChildPropertyChanged(this, this, 0, "");
        }

        private void SetPosition(PointDoubleXYZ value)
        {
            m_position = value;
            if (m_position != null)
                m_position.SetSubNodeOwners(this);
            else
                CreatePosition();

            // Null falls back to CreatePosition, which places the model at axis values 55, 50, 50.
            ChildPropertyChanged(this, this, 0, "");
        }

        private void SetXAxisBinding(Axis3DBinding value)
        {
            m_xAxisBinding = value;
            // The owner may be missing or not a View3D; then the axis reference becomes null and
            // RecalculateTransformMatrix leaves the matrix unchanged until axes can be resolved.
            View3D owner = m_owner as View3D;

            if (owner == null)
                m_xAxis = null;
            else if (m_xAxisBinding == Axis3DBinding.Primary)
                m_xAxis = owner.m_XAxisPrimary3D;
            else
                m_xAxis = owner.m_XAxisSecondary3D;

            ChildPropertyChanged(this, this, 96, "");
        }

        private void SetYAxisBinding(Axis3DBinding value)
        {
            m_yAxisBinding = value;
            View3D owner = m_owner as View3D;

            if (owner == null)
                m_yAxis = null;
            else if (m_yAxisBinding == Axis3DBinding.Primary)
                m_yAxis = owner.m_YAxisPrimary3D;
            else
                m_yAxis = owner.m_YAxisSecondary3D;

            ChildPropertyChanged(this, this, 4192, "");
        }

        private void SetZAxisBinding(Axis3DBinding value)
        {
            m_zAxisBinding = value;
            View3D owner = m_owner as View3D;

            if (owner == null)
                m_zAxis = null;
            else if (m_zAxisBinding == Axis3DBinding.Primary)
                m_zAxis = owner.m_ZAxisPrimary3D;
            else
                m_zAxis = owner.m_ZAxisSecondary3D;

            ChildPropertyChanged(this, this, 96, "");
        }

        /// <summary>
        /// Returns how many tiles a square grid needs per side, or 0 when that grid would not fit
        /// the renderer's maximum texture size. Example: 100 slices of 256 x 256 give
        /// ceil(sqrt(100)) = 10 tiles per side and 10 * 256 = 2560 pixels; with a limit of 16384 it
        /// returns 10. Needs m_chart and its renderer to be set.
        /// </summary>
        private int OptimalTextureSize(int width, int height, int size)
        {
            int tilesPerSide = (int)Math.Ceiling(Math.Sqrt(size));
            // The larger slice side decides the fit, so non-square slices are measured by their
            // longer edge.
            int largerSide = width > height ? width : height;
            if (tilesPerSide * largerSide < m_chart.m_rd.MaxTextureSize())
                return tilesPerSide;

            return 0;
        }

        #endregion


        /// <summary>
        /// Internal help function.
        /// </summary>
        /// <param name="bitmap"></param>
        private void LoadFromTiledBitmap(ElvaRo.RenderingDefinitions.IBitmapData bitmap, int sliceCount)
        {
            if (bitmap != null)
            {
                // The size arrives as floats and is truncated to int pixel counts before
                // LoadFromBytes checks the byte length against them.
                ElvaRo.RenderingDefinitions.SizeFloat size = bitmap.GetSize();
                // The returned bytes must be exactly width * height * 4 long, or LoadFromBytes
                // throws ArgumentException.
                this.LoadFromBytes(bitmap.GetData(false), (int)size.Width, (int)size.Height, sliceCount);
            }
            else throw new Exception("No valid bitmap when trying to create VolumeModel from bitmap data.");
        }

        /// <summary>
        /// Initializes VolumeModel
        /// </summary>
        protected void Construct()
        {
            // Builds the default option objects owned by this item; the metadata defaults are
            // single objects shared by every VolumeModel, so each instance gets its own here.
            m_brightness = new PointRGB(this, 1d, 1d, 1d);
            m_darkness = new PointRGB(this, 0d, 0d, 0d);
            m_ClipColorRange = false;
            // An all-zero clip range, with clipping switched off in the next line.
            m_ColorRangeToClip = new RangeRGB(this, new PointRGB(0,0,0), new PointRGB(0,0,0));
            m_ColorRangeToClip.SetSubNodeOwners(this);
            // Slice range 0 to 1 on each axis covers the whole volume; GetPoints uses these
            // fractions to size and center the bounding box.
            m_sliceRange = new RangeXYZ(this, new PointDoubleXYZ(0, 0, 0), new PointDoubleXYZ(1f, 1f, 1f));
            m_sliceRange.SetSubNodeOwners(this);
            // Threshold from 0.1 to 1 on each colour channel.
            m_threshold = new RangeRGB(this, new PointRGB(0.1f, 0.1f, 0.1f), new PointRGB(1f, 1f, 1f));
            m_threshold.SetSubNodeOwners(this);
            // Sampling rate manager defaults: enabled, 20 FPS target, rates between 128 and 512,
            // manual rate 512 and an inertia value of 25, all sent to the renderer on each
            // rebuild.
            m_samplingRateOptions = new SamplingRateOptions();
            m_samplingRateOptions.Enabled = true;
            m_samplingRateOptions.Inerthness = 25;
            m_samplingRateOptions.ManualSamplingRate = 512;
            m_samplingRateOptions.TargetFPS = 20;
            m_samplingRateOptions.SamplingRateRange = new RangeInt(128, 512);
            m_samplingRateOptions.SetSubNodeOwners(this);
            m_rayFunction = WPF.BindableCharting.RayFunction.Isosurface;
            m_bIsDrawDataDirty = true;
            // int.MaxValue marks that no data has been loaded; every load overwrites it with the
            // real slice count.
            m_amountOfSlices = int.MaxValue;
            m_opacity = 1f;
            m_smoothness = 1.0f;
            m_emptySpaceSkipping = 128;

            #region "CREATE SUBITEMS"
            // Each Create method assigns its field before SetCurrentValue, so the changed callback
            // sees the same reference and returns without recursing into SetSize, SetRotation or
            // SetPosition.
            CreateSize();
            CreateRotation();
            CreatePosition();
            // Resolves the axis objects when an owner exists; the chart-only constructors have
            // none, so the axes stay null until SetSubNodeOwners runs.
            UpdateAxesFromOwner();

            #endregion  
            // SetCurrentValue stores the per-instance objects in the dependency properties without
            // replacing bindings; the callbacks find the fields already equal and return, so no
            // invalidation happens during construction.
            SetCurrentValue(BrightnessProperty, m_brightness);
            SetCurrentValue(DarknessProperty, m_darkness);

            // ColorRangeToClip and ClipColorRange are not pushed; their getters read the fields,
            // so reads still return the objects built above.
            SetCurrentValue(SliceRangeProperty, m_sliceRange);
            SetCurrentValue(ThresholdProperty, m_threshold);
            SetCurrentValue(SamplingRateOptionsProperty, m_samplingRateOptions);
            SetCurrentValue(RayFunctionProperty, m_rayFunction);
            // Float fields are widened to double to match the property types; the callbacks
            // compare the same widened values, so 1f versus 1.0 returns early.
            SetCurrentValue(OpacityProperty, (double)m_opacity);
            SetCurrentValue(SmoothnessProperty, (double)m_smoothness);
            SetCurrentValue(EmptySpaceSkippingProperty, m_emptySpaceSkipping);
        }

        #region "Create subnodes"

        private void CreateSize()
        {
            //Set to default values
            m_size = new SizeDoubleXYZ(this, 100, 100, 100);
            SetCurrentValue(SizeProperty, m_size);
        }

        private void CreateRotation()
        {
            //Set to default values
            m_rotation = new PointDoubleXYZ(this, 0, 0, 0);
            SetCurrentValue(RotationProperty, m_rotation);

        }

        private void CreatePosition()
        {
            //Set to default values
            m_position = new PointDoubleXYZ(this, 55, 50, 50);
            SetCurrentValue(PositionProperty, m_position);
        }

        #endregion


        //Handle removing

        protected override void Dispose(bool disposing)
        {
            // Child nodes and the renderer volume are disposed only when called from Dispose; the
            // finalizer path only clears references below.
            if (disposing)
            {
                if (m_position != null)
                    m_position.Dispose();;

                if (m_rotation != null)
                    m_rotation.Dispose();;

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
                    m_ColorRangeToClip.Dispose();

                if (m_samplingRateOptions != null)
                    m_samplingRateOptions.Dispose();

                if (m_volume != null)
                    m_volume.Dispose();

                // Leaves m_volume null with both the upload flag and the draw-dirty flag set.
                FreeDrawData();
            }

            // References are cleared in both paths so the item no longer holds the byte map, child
            // nodes or axes after disposal.
            m_position = null;
            m_rotation = null;
            m_size = null;

            m_xAxis = null;
            m_yAxis = null;
            m_zAxis = null;

            m_brightness = null;
            m_darkness = null;
            m_sliceRange = null;
            m_threshold = null;
            m_samplingRateOptions = null;

            m_imgs = null;
            m_volume = null;
            m_imgData = null;
            m_ColorRangeToClip = null;
            m_bIsDrawDataDirty = true;

            // The base is disposed last, after this item's own resources.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Reloads only when the collection differs from m_imgs: no previous collection, a
        /// different length, or any frame at the same index that is not Equals. Example: the same
        /// three frames give no reload; adding a fourth reloads all four.
        /// </summary>
        private void SetData(BitmapFrameCollection data)
        {
            if (m_imgs == null)
            {
                LoadFromSlices(data);
                return;
            }

            if (data.Length != m_imgs.Length)
            {
                LoadFromSlices(data);
                return;
            }

            for (int i = 0; i < data.Length; i++)
            {
                if (!data[i].Equals(m_imgs[i]))
                {
                    LoadFromSlices(data);
                    return;
                }
            }
        }


        internal void Reset()
        {
            // Only frees the GPU volume while the chart is valid and has a renderer; otherwise
            // nothing changes, the flags included.
            if (m_chart.IsValidRef(false) && m_chart.m_rd != null)
            {
                FreeDrawData();
            }
        }

        /// <summary>
        /// Releases the renderer volume but keeps m_imgData, so the next RebuildDrawVolume can
        /// create it again from the stored bytes.
        /// </summary>
        internal void FreeDrawData()
        {
            if (m_volume != null)
            {
                m_volume.Dispose();
                m_volume = null;
                // Set only when a volume existed, so the next rebuild uploads the bytes into a new
                // volume.
                m_imgOutOfDate = true;
            }
            // Marked dirty even when no volume existed, so a rebuild is always requested.
            m_bIsDrawDataDirty = true;
        }

        /// <summary>
        /// Runs only with a renderer and loaded bytes; otherwise it returns with m_bIsDrawDataDirty
        /// still set. It uploads the bytes when out of date, sends every option to the renderer,
        /// then recomputes the transform.
        /// </summary>
        internal void RebuildDrawVolume()
        {
            if (m_chart.m_rd != null && m_imgData != null)
            {
                try
                {
                    if (m_imgOutOfDate)
                    {
                        int maxTextureSize = m_chart.m_rd.MaxTextureSize();
                        // Compares the whole tiled map, not one slice: a 4 x 4 grid of 512 x 512
                        // slices is 2048 x 2048 and passes only if the limit is at least 2048.
                        if (maxTextureSize < m_width || maxTextureSize < m_height)
                        {
                            string infoToUser = "";
                            infoToUser += "Texture size is too big for the Feature Level or Volume Rendering is not supported by adapter.";

                            // The warning is raised once per load, because m_imgOutOfDate is
                            // cleared below even though nothing was uploaded.
                            m_chart.HandleChartMessage(MessageSeverity.Warning, MessageType.VolumeModelError, this, infoToUser, "", false, null);
                        }
                        else
                        {
                            if (m_volume != null)
                            {
                                // An existing volume is refreshed in place with the new bytes,
                                // size and slice count instead of being recreated.
                                m_chart.m_rd.UpdateVolume(m_volume, this.m_imgData, this.m_width, this.m_height, this.m_amountOfSlices);
                            }
                            else
                            {
                                m_volume = m_chart.m_rd.CreateVolume(this.m_imgData, this.m_width, this.m_height, this.m_amountOfSlices);
                            }
                        }
                        // Cleared after any attempt, so a map that does not fit does not raise the
                        // warning on every rebuild.
                        m_imgOutOfDate = false;
                    }

                    // This runs whether or not the upload branch ran, so a volume is created
                    // whenever none exists at this point and the map fits the renderer limit.
                    if (m_volume == null && m_width <= m_chart.m_rd.MaxTextureSize() && m_height <= m_chart.m_rd.MaxTextureSize())
                        m_volume = m_chart.m_rd.CreateVolume(this.m_imgData, this.m_width, this.m_height, this.m_amountOfSlices);
                    // Without a volume none of the option updates or the transform run, and the
                    // dirty flag stays set.
                    if (m_volume == null)
                        return;
                    // Every option is sent on each rebuild, whichever one changed, so the renderer
                    // always matches the current m_ fields.
                    m_chart.m_rd.UpdateVolumeSamplingRateOptions(m_volume, m_samplingRateOptions.m_enabled, m_samplingRateOptions.m_manualSamplingRate, m_samplingRateOptions.m_targetFPS, m_samplingRateOptions.m_samplingRateRange.m_min, m_samplingRateOptions.m_samplingRateRange.m_max, m_samplingRateOptions.m_inerthness);
                    m_chart.m_rd.UpdateVolumeBrtightness(m_volume, (float)m_brightness.m_dR, (float)m_brightness.m_dG, (float)m_brightness.m_dB);
                    m_chart.m_rd.UpdateVolumeRayFunction(m_volume, this.m_rayFunction);
                    m_chart.m_rd.UpdateVolumeDarkness(m_volume, (float)m_darkness.m_dR, (float)m_darkness.m_dG, (float)m_darkness.m_dB);
                    m_chart.m_rd.UpdateVolumeSliceRange(m_volume, (float)m_sliceRange.m_min.m_dX, (float)m_sliceRange.m_min.m_dY, (float)m_sliceRange.m_min.m_dZ, (float)m_sliceRange.m_max.m_dX, (float)m_sliceRange.m_max.m_dY, (float)m_sliceRange.m_max.m_dZ);
                    m_chart.m_rd.UpdateVolumeThreashold(m_volume, (float)m_threshold.m_min.m_dR, (float)m_threshold.m_min.m_dG, (float)m_threshold.m_min.m_dB, (float)m_threshold.m_max.m_dR, (float)m_threshold.m_max.m_dG, (float)m_threshold.m_max.m_dB);
                    m_chart.m_rd.UpdateColorToClip(m_volume, (float)m_ColorRangeToClip.m_min.m_dR, (float)m_ColorRangeToClip.m_min.m_dG, (float)m_ColorRangeToClip.m_min.m_dB, (float)m_ColorRangeToClip.m_max.m_dR, (float)m_ColorRangeToClip.m_max.m_dG, (float)m_ColorRangeToClip.m_max.m_dB, m_ClipColorRange);
                    m_chart.m_rd.UpdateVolumeOpacity(m_volume, m_opacity);
                    m_chart.m_rd.UpdateVolumeSmoothness(m_volume, m_smoothness);
                    m_chart.m_rd.UpdateVolumeEmptySpaceSkippingSamplingRate(m_volume, m_emptySpaceSkipping);
                }
                catch (Exception ex)
                {
                    // Any renderer failure becomes a recoverable error message; execution
                    // continues to the transform update below.
                    m_chart.HandleChartMessage(MessageSeverity.RecoverableError, MessageType.VolumeModelError, this, "Unhandled error in Volume models. Please report to LanneRen SDK developers.", ex.StackTrace, false, ex);
                }

                // The world matrix needs the owner's axes and dimensions, so without an owner the
                // dirty flag is left set and the rebuild is repeated later.
                if (m_owner != null)
                {
                    RecalculateTransformMatrix();
                    m_bIsDrawDataDirty = false;
                }
            }
        }


        /// <summary>
        /// Builds the world matrix from size, rotation and position; when an input is missing it
        /// returns and the previous matrix stays in place.
        /// </summary>
        private void RecalculateTransformMatrix()
        {
            // Axes can be null if bindings were set before an owner existed, so they are resolved
            // again here.
            if (m_xAxis == null || m_yAxis == null || m_zAxis == null)
                UpdateAxesFromOwner();

            if (m_rotation == null || m_position == null || m_owner == null || m_xAxis == null || m_yAxis == null || m_zAxis == null || m_chart == null || m_chart.m_rd == null)
                return;

            // Rotation.Y is the yaw, X the pitch and Z the roll, each converted from degrees: 90
            // becomes PI * 90 / 180, about 1.5708 radians.
            Matrix rotationMatrix = Matrix.RotationYawPitchRoll((float)(System.Math.PI * m_rotation.m_dY / 180), (float)(System.Math.PI * m_rotation.m_dX / 180), (float)(System.Math.PI * m_rotation.m_dZ / 180));
            View3D owner = (m_owner as View3D);
            // Position values become world coordinates through each bound axis and the matching
            // view dimension (width, height, depth).
            float x = m_xAxis.ValueToCoordW(m_position.X, owner.m_dimensions.m_dWidth);
            float y = m_yAxis.ValueToCoordW(m_position.Y, owner.m_dimensions.m_dHeight);
            float z = m_zAxis.ValueToCoordW(m_position.Z, owner.m_dimensions.m_dDepth);
            Matrix scalingMatrix = Matrix.Scaling((float)(m_size.m_dWidth), (float)(m_size.m_dHeight), (float)(m_size.m_dDepth));
            // SharpDX uses row vectors, so a point is scaled first, then rotated, then moved. Size
            // therefore stretches along the volume's own axes before rotation, as in GetPoints.
            m_worldTransformMatrice = scalingMatrix * rotationMatrix * Matrix.Translation(x, y, z);
        }

        /// <summary>
        /// Resolves each binding to the owner's primary or secondary axis; it does nothing when
        /// there is no owner, which leaves the current axes unchanged.
        /// </summary>
        private void UpdateAxesFromOwner()
        {
            if (m_owner == null)
                return;

            View3D owner = m_owner as View3D;

            if (m_xAxisBinding == Axis3DBinding.Primary)
                m_xAxis = owner.m_XAxisPrimary3D;
            else
                m_xAxis = owner.m_XAxisSecondary3D;

            if (m_yAxisBinding == Axis3DBinding.Primary)
                m_yAxis = owner.m_YAxisPrimary3D;
            else
                m_yAxis = owner.m_YAxisSecondary3D;

            if (m_zAxisBinding == Axis3DBinding.Primary)
                m_zAxis = owner.m_ZAxisPrimary3D;
            else
                m_zAxis = owner.m_ZAxisSecondary3D;
        }

        /// <summary>
        /// Stores the ray first so that IsPositionOver(x, y) uses this event's ray, then hands the
        /// event to the base handler.
        /// </summary>
        internal bool InteractiveObjectStateChanged(UserInteractiveDeviceEventArgs eventArgs, UserInteractiveDeviceEventType eventType, Ray pickRay, ElvaRo.Common.InternalEnums.PositionOverStatus mouseOverStatus)
        {
            m_pickRay = pickRay;
            return InteractiveDeviceStateChanged(eventArgs, eventType, mouseOverStatus, true, false, false);
        }

        /// <summary>
        /// Uses the last stored ray, so it answers for the most recent interaction event, not for a
        /// new ray.
        /// </summary>
        public bool IsPositionOver(int x, int y)
        {
            float distance;
            return (IsPositionOver(x, y, m_pickRay, out distance));
        }

        /// <summary>
        /// Distance is -1 when no test was done (no volume or interaction off), 0 on a miss and the
        /// renderer's hit distance on a hit.
        /// </summary>
        internal bool IsPositionOver(int x, int y, SharpDX.Ray pickRay, out float distance)
        {
            m_pickRay = pickRay;
            distance = -1f;

            if (this.m_volume == null)
                return false;

            if (!this.m_bUserInteraction)
                return false;

            // Inverting the world matrix maps world space into the volume's unscaled, unrotated
            // local space, where the renderer tests the ray.
            Matrix worldTransformInversed = m_worldTransformMatrice;
            worldTransformInversed.Invert();

            SharpDX.Vector3 rayDirViewSpace = new SharpDX.Vector3(pickRay.Direction.X, pickRay.Direction.Y, pickRay.Direction.Z);
            // TransformNormal ignores translation, as a direction must; TransformCoordinate below
            // applies it to the origin.
            SharpDX.Vector3.TransformNormal(ref rayDirViewSpace, ref worldTransformInversed, out rayDirViewSpace);
            SharpDX.Vector3 rayOriViewSpace = new SharpDX.Vector3(pickRay.Position.X, pickRay.Position.Y, pickRay.Position.Z);
            SharpDX.Vector3.TransformCoordinate(ref rayOriViewSpace, ref worldTransformInversed, out rayOriViewSpace);

            SharpDX.Ray pickRayVolume = new SharpDX.Ray(rayOriViewSpace, rayDirViewSpace);


            float dist = 0.0f;


            SharpDX.Vector3[] ip = null;
            // Null is passed for both point arrays, so only the hit flag and distance are used
            // from the renderer.
            if (m_chart.m_rd.IsMouseOverVolumeData(this.m_volume, x, y, pickRayVolume, ip, ip, out dist, true))
            {
                distance = dist;
                return true;
            }
            else
            {
                distance = 0;
            }

            return false;
        }

        /// <summary>
        /// Appends world-space corners of the box covered by the slice range to coords; nothing is
        /// added unless the owner is a View3D.
        /// </summary>
        internal void GetPoints<T>(ref T coords) where T : IList<Vector3>
        {
            if (m_owner is View3D)
            {
                // Slice-range center shifted by 0.5, because the volume spans -0.5 to 0.5 around
                // its origin. Example: X range 0.5 to 1 gives 0.75 - 0.5 = 0.25.
                float x = (float)(m_sliceRange.m_min.m_dX + (m_sliceRange.m_max.m_dX - m_sliceRange.m_min.m_dX) / 2 - 0.5);
                float y = (float)(m_sliceRange.m_min.m_dY + (m_sliceRange.m_max.m_dY - m_sliceRange.m_min.m_dY) / 2 - 0.5);
                float z = (float)(m_sliceRange.m_min.m_dZ + (m_sliceRange.m_max.m_dZ - m_sliceRange.m_min.m_dZ) / 2 - 0.5);

                // Scaled to model size: with width 100, the 0.25 offset becomes 25 units.
                float xs = (float)(x * m_size.m_dWidth);
                float ys = (float)(y * m_size.m_dHeight);
                float zs = (float)(z * m_size.m_dDepth);

                // Box size is the range span times the model size; a 0.5 to 1 X range on width 100
                // gives 50 units.
                ElvaRo.RenderingDefinitions.SizeFloat3D volumeModeSliceSize = new ElvaRo.RenderingDefinitions.SizeFloat3D((float)((m_sliceRange.m_max.m_dX - m_sliceRange.m_min.m_dX) * m_size.m_dWidth), (float)((m_sliceRange.m_max.m_dY - m_sliceRange.m_min.m_dY) * m_size.m_dHeight), (float)((m_sliceRange.m_max.m_dZ - m_sliceRange.m_min.m_dZ) * m_size.m_dDepth));
                ElvaRo.RenderingDefinitions.RectFloat3D volumeModeSliceRect = new ElvaRo.RenderingDefinitions.RectFloat3D(new ElvaRo.RenderingDefinitions.PointFloat3D(xs, ys, zs), volumeModeSliceSize);


                // Same yaw, pitch and roll mapping as RecalculateTransformMatrix, so the corners
                // match the rendered orientation.
                Matrix rotationMatrix = Matrix.RotationYawPitchRoll((float)(System.Math.PI * m_rotation.m_dY / 180), (float)(System.Math.PI * m_rotation.m_dX / 180), (float)(System.Math.PI * m_rotation.m_dZ / 180));
                View3D owner = (m_owner as View3D);
                Vector3 volumeModePosition = new Vector3(m_xAxis.ValueToCoordW(m_position.m_dX, owner.m_dimensions.m_dWidth), m_yAxis.ValueToCoordW(m_position.m_dY, owner.m_dimensions.m_dHeight), m_zAxis.ValueToCoordW(m_position.m_dZ, owner.m_dimensions.m_dDepth));
                
                for (int i = 0; i < volumeModeSliceRect.Corners.Length; i++)
                {
                    // Corners are already scaled, so they are only rotated and then moved to the
                    // world position, matching the scale-rotate-translate order of the world
                    // matrix.
                    coords.Add(volumeModePosition + Vector3.TransformCoordinate(new Vector3(volumeModeSliceRect.Corners[i].X, volumeModeSliceRect.Corners[i].Y, volumeModeSliceRect.Corners[i].Z), rotationMatrix));
                }
            }
        }


        /// <summary>
        /// HELP FUNCTION - not to be used unless specifically instructed to by the support
        /// </summary>
        public override string ToString()
        {
            // Returns an empty string for every instance.
            return "";
        }

        internal override void ChildPropertyChanged(object relayer, object source, uint flags, string param)
        {
            // Any child change marks the draw data dirty; this item passes itself as relayer, so
            // the parent sees the VolumeModel as the source path.
            m_bIsDrawDataDirty = true;
            base.ChildPropertyChanged(this, source, flags, param);
        }

        internal override bool SetSubNodeOwners(IChartNodeInt ownerNode)
        {
            // Only the base result is OR-ed into the dirty flag here; the child results are
            // combined into the return value.
            bool ret = base.SetSubNodeOwners(ownerNode);
            m_bIsDrawDataDirty |= ret;

            // A new owner may have different axis objects, so the bindings are resolved again
            // before the children are re-owned.
            UpdateAxesFromOwner();

            if (m_size != null)
                ret |= m_size.SetSubNodeOwners(this);

            if (m_rotation != null)
                ret |= m_rotation.SetSubNodeOwners(this);

            if (m_position != null)
                ret |= m_position.SetSubNodeOwners(this);

            if (m_brightness != null)
                ret |= m_brightness.SetSubNodeOwners(this);

            if (m_darkness != null)
                ret |= m_darkness.SetSubNodeOwners(this);

            if (m_ColorRangeToClip != null)
                ret |= m_ColorRangeToClip.SetSubNodeOwners(this);

            if (m_sliceRange != null)
                ret |= m_sliceRange.SetSubNodeOwners(this);

            if (m_threshold != null)
                ret |= m_threshold.SetSubNodeOwners(this);

            if (m_samplingRateOptions != null)
                ret |= m_samplingRateOptions.SetSubNodeOwners(this);

            if (m_position != null)
                ret |= m_position.SetSubNodeOwners(this);
           
            return ret;
        }

        #region "PROPERTY CHANGED CALLBACKS"
        //--------------------------WPF DEPENDENCY PROPERTY CHANGED CALLBACKS--------------------------
        internal static void SizeChanged(System.Windows.DependencyObject d,
            System.Windows.DependencyPropertyChangedEventArgs e)
        {
            VolumeModel dpsc = (VolumeModel)d;
            SizeDoubleXYZ newVal = (SizeDoubleXYZ)e.NewValue;

            // Reference equality makes SetCurrentValue from CreateSize a no-op here, preventing
            // recursion.
            if (dpsc.m_size == newVal)
                return;

            // A null value ends in SetSize creating a default 100 x 100 x 100 node.
            dpsc.SetSize(newVal);
        }

        internal static void RotationChanged(System.Windows.DependencyObject d,
            System.Windows.DependencyPropertyChangedEventArgs e)
        {
            VolumeModel dpsc = (VolumeModel)d;
            PointDoubleXYZ newVal = (PointDoubleXYZ)e.NewValue;

            if (dpsc.m_rotation == newVal)
                return;

            dpsc.SetRotation(newVal);
        }

        internal static void PositionChanged(System.Windows.DependencyObject d,
            System.Windows.DependencyPropertyChangedEventArgs e)
        {
            VolumeModel dpsc = (VolumeModel)d;
            PointDoubleXYZ newVal = (PointDoubleXYZ)e.NewValue;

            if (dpsc.m_position == newVal)
                return;

            dpsc.SetPosition(newVal);
        }

        internal static void XAxisBindingChanged(System.Windows.DependencyObject d,
            System.Windows.DependencyPropertyChangedEventArgs e)
        {
            VolumeModel dpsc = (VolumeModel)d;
            Axis3DBinding newVal = (Axis3DBinding)e.NewValue;

            // Equal enum values return early, which is how the constructor that takes bindings
            // avoids re-resolving axes before Construct.
            if (dpsc.m_xAxisBinding == newVal)
                return;

            dpsc.SetXAxisBinding(newVal);
        }

        internal static void YAxisBindingChanged(System.Windows.DependencyObject d,
            System.Windows.DependencyPropertyChangedEventArgs e)
        {
            VolumeModel dpsc = (VolumeModel)d;
            Axis3DBinding newVal = (Axis3DBinding)e.NewValue;

            if (dpsc.m_yAxisBinding == newVal)
                return;

            dpsc.SetYAxisBinding(newVal);
        }

        internal static void ZAxisBindingChanged(System.Windows.DependencyObject d,
            System.Windows.DependencyPropertyChangedEventArgs e)
        {
            VolumeModel dpsc = (VolumeModel)d;
            Axis3DBinding newVal = (Axis3DBinding)e.NewValue;

            if (dpsc.m_zAxisBinding == newVal)
                return;

            dpsc.SetZAxisBinding(newVal);
        }


        internal static void DataChanged(System.Windows.DependencyObject d,
            System.Windows.DependencyPropertyChangedEventArgs e)
        {
            VolumeModel dpsc = (VolumeModel)d;
            BitmapFrameCollection newVal = (BitmapFrameCollection)e.NewValue;

            // Reference comparison: assigning the same collection again, even after editing its
            // frames, does not reload.
            if (dpsc.m_imgs == newVal)
                return;

            // The success flag is ignored and exceptions from the collection overload propagate
            // into the property set.
            dpsc.LoadFromSlices(newVal);
            dpsc.m_bIsDrawDataDirty = true;
        }

        internal static void VisibleChanged(System.Windows.DependencyObject d,
            System.Windows.DependencyPropertyChangedEventArgs e)
        {
            VolumeModel dpsc = (VolumeModel)d;
            bool newVal = (bool)e.NewValue;
            if (dpsc.m_bVisible == newVal)
                return;

            // Unlike the other option callbacks, this does not call InvalidateChart; it only marks
            // the draw data dirty.
            dpsc.m_bVisible = newVal;
            dpsc.m_bIsDrawDataDirty = true;
        }

        internal static void SamplingRateOptionsChanged(System.Windows.DependencyObject d,
           System.Windows.DependencyPropertyChangedEventArgs e)
        {
            VolumeModel dpsc = (VolumeModel)d;

            SamplingRateOptions newVal = (SamplingRateOptions)e.NewValue;

            // Reference check: changes made inside the same options object do not come through
            // this callback.
            if (object.ReferenceEquals(dpsc.m_samplingRateOptions, newVal))
                return;

            dpsc.m_samplingRateOptions = newVal;

            // A shared or foreign options object is re-owned so its later changes relay to this
            // item.
            if (dpsc.m_samplingRateOptions.m_owner != dpsc)
                dpsc.m_samplingRateOptions.SetSubNodeOwners(dpsc);

            dpsc.m_bIsDrawDataDirty = true;
            // Requests a redraw so RebuildDrawVolume sends the new options.
            dpsc.InvalidateChart();
        }

        internal static void RayFunctionChanged(System.Windows.DependencyObject d,
            System.Windows.DependencyPropertyChangedEventArgs e)
        {
            VolumeModel dpsc = (VolumeModel)d;
            RayFunction newVal = (RayFunction)e.NewValue;
            if (dpsc.m_rayFunction == newVal)
                return;

            // The ray function is sent to the renderer on the next rebuild through
            // UpdateVolumeRayFunction.
            dpsc.m_rayFunction = newVal;
            dpsc.m_bIsDrawDataDirty = true;
            dpsc.InvalidateChart();
        }

        internal static void BrightnessChanged(System.Windows.DependencyObject d,
          System.Windows.DependencyPropertyChangedEventArgs e)
        {
            VolumeModel dpsc = (VolumeModel)d;
            PointRGB newVal = (PointRGB)e.NewValue;
            if (object.ReferenceEquals(dpsc.m_brightness, newVal))
                return;

            dpsc.m_brightness = newVal;
            // Same ownership hand-over as the sampling options; the same pattern follows for
            // darkness, slice range, clip range and threshold.
            if (dpsc.m_brightness.m_owner != dpsc)
                dpsc.m_brightness.SetSubNodeOwners(dpsc);

            dpsc.m_bIsDrawDataDirty = true;
            dpsc.InvalidateChart();
        }

        internal static void DarknessChanged(System.Windows.DependencyObject d,
           System.Windows.DependencyPropertyChangedEventArgs e)
        {
            VolumeModel dpsc = (VolumeModel)d;
            PointRGB newVal = (PointRGB)e.NewValue;
            if (object.ReferenceEquals(dpsc.m_darkness, newVal))
                return;

            dpsc.m_darkness = newVal;
            if (dpsc.m_darkness.m_owner != dpsc)
                dpsc.m_darkness.SetSubNodeOwners(dpsc);

            dpsc.m_bIsDrawDataDirty = true;
            dpsc.InvalidateChart();
        }

        internal static void SliceRangeChanged(System.Windows.DependencyObject d,
           System.Windows.DependencyPropertyChangedEventArgs e)
        {
            VolumeModel dpsc = (VolumeModel)d;
            RangeXYZ newVal = (RangeXYZ)e.NewValue;
            if (object.ReferenceEquals(dpsc.m_sliceRange, newVal))
                return;

            dpsc.m_sliceRange = newVal;
            if (dpsc.m_sliceRange.m_owner != dpsc)
                dpsc.m_sliceRange.SetSubNodeOwners(dpsc);

            dpsc.m_bIsDrawDataDirty = true;
            dpsc.InvalidateChart();
        }

        internal static void ColorRangeToClipChanged(System.Windows.DependencyObject d,
           System.Windows.DependencyPropertyChangedEventArgs e)
        {
            VolumeModel dpsc = (VolumeModel)d;
            RangeRGB newVal = (RangeRGB)e.NewValue;
            if (object.ReferenceEquals(dpsc.m_ColorRangeToClip, newVal))
                return;

            dpsc.m_ColorRangeToClip = newVal;
            // Reads through the property getter, which returns the field just assigned, so it acts
            // on the same object.
            if (dpsc.m_ColorRangeToClip.m_owner != dpsc)
                dpsc.ColorRangeToClip.SetSubNodeOwners(dpsc);

            dpsc.m_bIsDrawDataDirty = true;
            dpsc.InvalidateChart();
        }

        internal static void ClipColorRangeChanged(System.Windows.DependencyObject d,
           System.Windows.DependencyPropertyChangedEventArgs e)
        {
            VolumeModel dpsc = (VolumeModel)d;
            bool newVal = (bool)(e.NewValue);
            // object.Equals on the boxed bools compares values, so equal flags return early.
            if (object.Equals(dpsc.m_ClipColorRange, newVal))
                return;

            dpsc.m_ClipColorRange = newVal;

            dpsc.m_bIsDrawDataDirty = true;
            dpsc.InvalidateChart();
        }

        internal static void ThresholdChanged(System.Windows.DependencyObject d,
           System.Windows.DependencyPropertyChangedEventArgs e)
        {
            VolumeModel dpsc = (VolumeModel)d;
            RangeRGB newVal = (RangeRGB)e.NewValue;
            if (object.ReferenceEquals(dpsc.m_threshold, newVal))
                return;

            dpsc.m_threshold = newVal;
            if (dpsc.m_threshold.m_owner != dpsc)
                dpsc.m_threshold.SetSubNodeOwners(dpsc);

            dpsc.m_bIsDrawDataDirty = true;
            dpsc.InvalidateChart();
        }

        internal static void OpacityChanged(System.Windows.DependencyObject d,
           System.Windows.DependencyPropertyChangedEventArgs e)
        {
            VolumeModel dpsc = (VolumeModel)d;
            double newVal = (double)e.NewValue;
            // The float field is widened to double for the compare, so a stored 0.1f (about
            // 0.10000000149) does not equal 0.1.
            if (dpsc.m_opacity == newVal)
                return;

            dpsc.m_opacity = (float)newVal;

            dpsc.m_bIsDrawDataDirty = true;
            dpsc.InvalidateChart();
        }

        internal static void SmoothnessChanged(System.Windows.DependencyObject d,
           System.Windows.DependencyPropertyChangedEventArgs e)
        {
            VolumeModel dpsc = (VolumeModel)d;
            double newVal = (double)e.NewValue;
            if (dpsc.m_smoothness == newVal)
                return;

            // Same float narrowing as opacity: the renderer receives the float value.
            dpsc.m_smoothness = (float)newVal;

            dpsc.m_bIsDrawDataDirty = true;
            dpsc.InvalidateChart();
        }

        internal static void EmptySpaceSkippingChanged(System.Windows.DependencyObject d,
         System.Windows.DependencyPropertyChangedEventArgs e)
        {
            VolumeModel dpsc = (VolumeModel)d;
            int newVal = (int)e.NewValue;
            // Value compare of the boxed ints; equal counts return early without a redraw.
            if (object.Equals(dpsc.m_emptySpaceSkipping, newVal))
                return;

            dpsc.m_emptySpaceSkipping = newVal;

            dpsc.m_bIsDrawDataDirty = true;
            dpsc.InvalidateChart();
        }
        #endregion


        #region "Dependency properties"
        //--------------------------DEPENDENCY PROPERTIES--------------------------

        /// <summary>
        /// Identifies the LanneRenLC.WPF.Charting.Views.View3D.Size dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty SizeProperty =
                System.Windows.DependencyProperty.Register("Size",
                typeof(SizeDoubleXYZ),
                typeof(VolumeModel),
                new System.Windows.PropertyMetadata(null, new System.Windows.PropertyChangedCallback(SizeChanged)));

        /// <summary>
        /// Identifies the LanneRenLC.WPF.Charting.Views.View3D.Rotation dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty RotationProperty =
                System.Windows.DependencyProperty.Register("Rotation",
                typeof(PointDoubleXYZ),
                typeof(VolumeModel),
                new System.Windows.PropertyMetadata(null, new System.Windows.PropertyChangedCallback(RotationChanged)));

        /// <summary>
        /// Identifies the LanneRenLC.WPF.Charting.Views.View3D.Position dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty PositionProperty =
                System.Windows.DependencyProperty.Register("Position",
                typeof(PointDoubleXYZ),
                typeof(VolumeModel),
                new System.Windows.PropertyMetadata(null, new System.Windows.PropertyChangedCallback(PositionChanged)));

        /// <summary>
        /// Identifies the LanneRenLC.WPF.Charting.Views.View3D.XAxisBinding dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty XAxisBindingProperty =
                System.Windows.DependencyProperty.Register("XAxisBinding",
                typeof(Axis3DBinding),
                typeof(VolumeModel),
                new System.Windows.PropertyMetadata(Axis3DBinding.Primary, new System.Windows.PropertyChangedCallback(XAxisBindingChanged)));

        /// <summary>
        /// Identifies the LanneRenLC.WPF.Charting.Views.View3D.YAxisBinding dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty YAxisBindingProperty =
                System.Windows.DependencyProperty.Register("YAxisBinding",
                typeof(Axis3DBinding),
                typeof(VolumeModel),
                new System.Windows.PropertyMetadata(Axis3DBinding.Primary, new System.Windows.PropertyChangedCallback(YAxisBindingChanged)));

        /// <summary>
        /// Identifies the LanneRenLC.WPF.Charting.Views.View3D.ZAxisBinding dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty ZAxisBindingProperty =
                System.Windows.DependencyProperty.Register("ZAxisBinding",
                typeof(Axis3DBinding),
                typeof(VolumeModel),
                new System.Windows.PropertyMetadata(Axis3DBinding.Primary, new System.Windows.PropertyChangedCallback(ZAxisBindingChanged)));

        /// <summary>
        /// Identifies the LanneRenLC.WPF.Charting.Views.View3D.Data dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty DataProperty =
                System.Windows.DependencyProperty.Register("Data",
                typeof(BitmapFrameCollection),
                typeof(VolumeModel),
                new System.Windows.PropertyMetadata(new BitmapFrameCollection(), new System.Windows.PropertyChangedCallback(DataChanged)));

        /// <summary>
        /// Identifies the LanneRenLC.WPF.Charting.Views.View3D.Visible dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty VisibleProperty =
                System.Windows.DependencyProperty.Register("Visible",
                typeof(bool),
                typeof(VolumeModel),
                new System.Windows.PropertyMetadata(true, new System.Windows.PropertyChangedCallback(VisibleChanged)));

        /// <summary>
        /// Identifies the LanneRenLC.WPF.Charting.Views.View3D.SamplingRateOptions dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty SamplingRateOptionsProperty =
                System.Windows.DependencyProperty.Register("SamplingRateOptions",
                typeof(SamplingRateOptions),
                typeof(VolumeModel),
                new System.Windows.PropertyMetadata(new SamplingRateOptions(), new System.Windows.PropertyChangedCallback(SamplingRateOptionsChanged)));

        /// <summary>
        /// Identifies the LanneRenLC.WPF.Charting.Views.View3D.RayFunction dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty RayFunctionProperty =
                System.Windows.DependencyProperty.Register("RayFunction",
                typeof(RayFunction),
                typeof(VolumeModel),
                new System.Windows.PropertyMetadata(ElvaRo.WPF.BindableCharting.RayFunction.Isosurface, new System.Windows.PropertyChangedCallback(RayFunctionChanged)));

        /// <summary>
        /// Identifies the LanneRenLC.WPF.Charting.Views.View3D.Brightness dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty BrightnessProperty =
                System.Windows.DependencyProperty.Register("Brightness",
                typeof(PointRGB),
                typeof(VolumeModel),
                new System.Windows.PropertyMetadata(new PointRGB(1, 1, 1), new System.Windows.PropertyChangedCallback(BrightnessChanged)));

        /// <summary>
        /// Identifies the LanneRenLC.WPF.Charting.Views.View3D.Darkness dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty DarknessProperty =
                System.Windows.DependencyProperty.Register("Darkness",
                typeof(PointRGB),
                typeof(VolumeModel),
                new System.Windows.PropertyMetadata(new PointRGB(0, 0, 0), new System.Windows.PropertyChangedCallback(DarknessChanged)));

        /// <summary>
        /// Identifies the LanneRenLC.WPF.Charting.Views.View3D.SliceRange dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty SliceRangeProperty =
                System.Windows.DependencyProperty.Register("SliceRange",
                typeof(RangeXYZ),
                typeof(VolumeModel),
                new System.Windows.PropertyMetadata(new RangeXYZ(new PointDoubleXYZ(0, 0, 0), new PointDoubleXYZ(1f, 1f, 1f)), new System.Windows.PropertyChangedCallback(SliceRangeChanged)));

        /// <summary>
        /// Identifies the LanneRenLC.WPF.Charting.Views.View3D.ColorRangeToClip dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty ColorRangeToClipProperty =
                System.Windows.DependencyProperty.Register("ColorRangeToClip",
                typeof(RangeRGB),
                typeof(VolumeModel),
                new System.Windows.PropertyMetadata(new RangeRGB(new PointRGB(0, 0, 0), new PointRGB(0, 0, 0)), new System.Windows.PropertyChangedCallback(ColorRangeToClipChanged)));

        /// <summary>
        /// Identifies the LanneRenLC.WPF.Charting.Views.View3D.ClipColorRange dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty ClipColorRangeProperty =
                System.Windows.DependencyProperty.Register("ClipColorRange",
                typeof(bool),
                typeof(VolumeModel),
                new System.Windows.PropertyMetadata(false, new System.Windows.PropertyChangedCallback(ClipColorRangeChanged)));

        /// <summary>
        /// Identifies the LanneRenLC.WPF.Charting.Views.View3D.Threshold dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty ThresholdProperty =
                System.Windows.DependencyProperty.Register("Threshold",
                typeof(RangeRGB),
                typeof(VolumeModel),
                new System.Windows.PropertyMetadata(new RangeRGB(new PointRGB(1, 1, 1), new PointRGB(1, 1, 1)), new System.Windows.PropertyChangedCallback(ThresholdChanged)));

        /// <summary>
        /// Identifies the LanneRenLC.WPF.Charting.Views.View3D.Opacity dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty OpacityProperty =
                System.Windows.DependencyProperty.Register("Opacity",
                typeof(double),
                typeof(VolumeModel),
                new System.Windows.PropertyMetadata(1d, new System.Windows.PropertyChangedCallback(OpacityChanged)));

        /// <summary>
        /// Identifies the LanneRenLC.WPF.Charting.Views.View3D.Smoothness dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty SmoothnessProperty =
             System.Windows.DependencyProperty.Register("Smoothness",
                typeof(double),
                typeof(VolumeModel),
                new System.Windows.PropertyMetadata(1d, new System.Windows.PropertyChangedCallback(SmoothnessChanged)));

        /// <summary>
        /// Identifies the LanneRenLC.WPF.Charting.Views.View3D.EmptySpaceSkipping dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty EmptySpaceSkippingProperty =
             System.Windows.DependencyProperty.Register("EmptySpaceSkipping",
                typeof(int),
                typeof(VolumeModel),
                new System.Windows.PropertyMetadata(128, new System.Windows.PropertyChangedCallback(EmptySpaceSkippingChanged)));

        #endregion
        #region "WPF Freezeable pattern members"

        //--------------------------WPF Freezable Pattern--------------------------
        /// <summary>
        /// Implements LanneRenLC.WPF.Charting.Views.View3D.VolumeModel.CreateInstanceCore.
        /// </summary>
        /// <returns>freezable</returns>
        protected override System.Windows.Freezable CreateInstanceCore()
        {
            // The clone is built through the chart constructor, so it starts from Construct
            // defaults with the same chart; that constructor does not copy m_ fields such as
            // m_imgData or m_volume.
            return (new VolumeModel(m_chart));
        }

        #endregion

    }
}
