/*
 * Holds a voxel volume for a 3D chart view as one flat BGRA byte buffer of stacked slices, and
 * hands it to the chart's renderer as a GPU volume object. Every loader (slice map from a file or
 * bitmap, a folder of slice files, an array of bitmap frames) ends in LoadFromBytes, which stores
 * the bytes, marks the image out of date and asks the chart to redraw. DrawModel runs at render
 * time: it builds or refreshes the GPU volume when the bytes are marked stale, pushes every
 * sampling, transfer and clipping setting to it, and then rebuilds the model matrix.
 * IsPositionOver inverts that matrix to test a mouse ray against the volume. Get_Outlines builds
 * the corners of the slice-range box from the same size, rotation and position values. Property
 * setters re-parent their value objects and go through OnPropertyChanged, which sets the
 * options-changed flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.TypeConverters;

using SharpDX;
using SharpDX.Mathematics.Interop;
using Matrix = SharpDX.Matrix;
using Vector3 = SharpDX.Vector3;

namespace ElvaRo.WPF.Charting.Views.View3D
{
    /// <summary>
    /// Volume model.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Volume model.")]
    public class VolumeModel : TransparencyRenderItem
    {
        /// <summary>
        /// Edge lengths of the model in world units. Construct sets them to 100 on each side, and
        /// UpdateModelMatrix uses them as the scaling part of the model matrix.
        /// </summary>
        internal SizeDoubleXYZ m_size;
        /// <summary>
        /// Rotation angles in degrees. UpdateModelMatrix and Get_Outlines take Y as yaw, X as pitch
        /// and Z as roll.
        /// </summary>
        internal PointDoubleXYZ m_rotation;
        /// <summary>
        /// Model center in axis values, not world coordinates. It is mapped through the bound axes
        /// before it is used as a translation.
        /// </summary>
        internal PointDoubleXYZ m_position;
        /// <summary>
        /// Chooses whether m_xAxis resolves to the view's primary or secondary X axis. The Y and Z
        /// bindings work the same way.
        /// </summary>
        internal Axis3DBinding m_xAxisBinding;
        internal Axis3DBinding m_yAxisBinding;
        internal Axis3DBinding m_zAxisBinding;

        /// <summary>
        /// Per-channel brightness and darkness of the transfer function. DrawModel casts each
        /// channel to float and passes it to the renderer.
        /// </summary>
        internal PointRGB m_brightness;
        internal PointRGB m_darkness;

        internal bool m_ClipColorRange;

        /// <summary>
        /// Sub-box of the volume to render, in fractions of each dimension. The default covers 0..1
        /// on every axis, so the whole volume is shown.
        /// </summary>
        internal RangeXYZ m_sliceRange;
        /// <summary>
        /// Per-channel minimum and maximum. Construct sets it to 0.1..1 on every channel, and
        /// DrawModel passes it unchanged to UpdateVolumeThreashold.
        /// </summary>
        internal RangeRGB m_threshold;

        /// <summary>
        /// Color band that DrawModel hands to UpdateColorToClip together with m_ClipColorRange.
        /// Construct sets both ends to black and leaves the flag off.
        /// </summary>
        internal RangeRGB m_ColorRangeToClip;

        internal SamplingRateOptions m_samplingRateOptions;

        /// <summary>
        /// Raw BGRA bytes (4 per pixel) of the whole slice map. They are kept after upload, so
        /// DrawModel can rebuild the GPU volume from them whenever it has been dropped.
        /// </summary>
        internal byte[] m_imgData;
        /// <summary>
        /// The frames last given to LoadFromSlices(BitmapFrame[]). SetData compares against them to
        /// skip reloading identical input. They are not serialized, unlike m_imgData.
        /// </summary>
        [NonSerialized] internal BitmapFrame[] m_img;

        /// <summary>
        /// Pixel width and height of the whole slice-map image, not of a single slice.
        /// LoadFromBytes checks the data length against these two values.
        /// </summary>
        internal int m_width;
        internal int m_height;

        /// <summary>
        /// Construct sets this to int.MaxValue. Every loader overwrites it with the actual slice
        /// count before any GPU volume is created.
        /// </summary>
        internal int m_amountOfSlices;

        internal float m_opacity;
        internal float m_smoothness;
        internal int m_emptySpaceSkipping;

        /// <summary>
        /// True while m_imgData is newer than the GPU volume. DrawModel clears it after its create,
        /// update or size-warning step, so each load produces at most one size warning.
        /// </summary>
        internal bool m_imgOutOfDate = true;
        internal RayFunction m_rayFunction = RayFunction.Isosurface;

        /// <summary>
        /// Set by every property change, load and re-parenting. DrawModel clears it only after it
        /// has recomputed the model matrix.
        /// </summary>
        [NonSerialized] internal bool m_voluneModelOptionsChanged = true;

        /// <summary>
        /// Last pick ray received from the view. The public IsPositionOver(int, int) reuses it
        /// because it has no ray argument of its own.
        /// </summary>
        [NonSerialized] private Ray m_ptRay;
        [NonSerialized] internal Axis3DBase m_xAxis;
        [NonSerialized] internal Axis3DBase m_yAxis;
        [NonSerialized] internal Axis3DBase m_zAxis;
        /// <summary>
        /// Renderer-side volume object. It is created lazily in DrawModel, disposed in DeleteModel,
        /// and never serialized.
        /// </summary>
        [NonSerialized] internal ElvaRo.RenderingEngine.VolumeData m_volume;
        /// <summary>
        /// World transform of the model: scaling, then rotation, then translation. IsPositionOver
        /// inverts it to bring pick rays into model space.
        /// </summary>
        [NonSerialized] internal Matrix m_matReal;

        /// <summary>
        /// Assigning null does not leave Size null. Size_set replaces it with a fresh 100x100x100
        /// size that is already parented to this model.
        /// </summary>
        private void SetSize(SizeDoubleXYZ sizeDoubleXyz)
        {
            m_size = sizeDoubleXyz;
            if (m_size != null)
            {
                m_size.SetNewParent(this);
            }
            else
            {
                Size_set();
            }
            OnPropertyChanged(this, this, 0, "");
        }

        /// <summary>
        /// A null rotation is replaced with a new 0,0,0 rotation owned by this model, so DrawModel
        /// and Get_Outlines always have a value to read.
        /// </summary>
        private void SetRotation(PointDoubleXYZ pointDoubleXyz)
        {
            m_rotation = pointDoubleXyz;
            if (m_rotation != null)
            {
                m_rotation.SetNewParent(this);
            }
            else
            {
                m_rotation_set();
            }
            OnPropertyChanged(this, this, 0, "");
        }

        /// <summary>
        /// A null position is replaced with the 55,50,50 default. A non-null value is re-parented,
        /// so its own changes reach this model.
        /// </summary>
        private void SetPosition(PointDoubleXYZ value)
        {
            m_position = value;
            if (m_position != null)
            {
                m_position.SetNewParent(this);
            }
            else
            {
                m_position_set();
            }
            OnPropertyChanged(this, this, 0, "");
        }

        /// <summary>
        /// Without a View3D owner the axis is cleared; UpdateModelMatrix resolves it again once
        /// the model has one.
        /// </summary>
        private void SetXAxisBinding(Axis3DBinding value)
        {
            m_xAxisBinding = value;
            View3D view = m_Parent as View3D;
            if (view == null)
            {
                m_xAxis = null;
            }
            else if (m_xAxisBinding == Axis3DBinding.Primary)
            {
                m_xAxis = view.m_XAxisPrimary3D;
            }
            else
            {
                m_xAxis = view.m_XAxisSecondary3D;
            }
            OnPropertyChanged(this, this, 96, "");
        }

        private void SetYAxisBinding(Axis3DBinding value)
        {
            m_yAxisBinding = value;
            View3D view = m_Parent as View3D;
            if (view == null)
            {
                m_yAxis = null;
            }
            else if (m_yAxisBinding == Axis3DBinding.Primary)
            {
                m_yAxis = view.m_YAxisPrimary3D;
            }
            else
            {
                m_yAxis = view.m_YAxisSecondary3D;
            }
            OnPropertyChanged(this, this, 4192, "");
        }

        private void SetZAxisBinding(Axis3DBinding value)
        {
            m_zAxisBinding = value;
            View3D view = m_Parent as View3D;
            if (view == null)
            {
                m_zAxis = null;
            }
            else if (m_zAxisBinding == Axis3DBinding.Primary)
            {
                m_zAxis = view.m_ZAxisPrimary3D;
            }
            else
            {
                m_zAxis = view.m_ZAxisSecondary3D;
            }
            OnPropertyChanged(this, this, 96, "");
        }

        /// <summary>
        /// Takes the square-map layout: ceil(sqrt(count)) slices per row. The result is 0 when a
        /// row would reach the renderer's texture limit. For example, 100 slices of 256x200 pixels
        /// give 10 per row, and 10*256 = 2560 must be below MaxTextureSize for 10 to be returned.
        /// </summary>
        private int GetSlicesPerRow(int width, int height, int imgCound)
        {
            int slicesPerRow = (int) Math.Ceiling(Math.Sqrt(imgCound));
            var largest = width > height ? width : height;
            if (slicesPerRow * largest < m_Chart.m_rd.MaxTextureSize())
            {
                return slicesPerRow;
            }
            return 0;
        }

        /// <summary>
        /// Leaves every field at its default. Construct is not called, so no sub-objects exist
        /// until they are assigned.
        /// </summary>
        public VolumeModel()
        {
            
        }

        /// <summary>
        /// Constructor for 2D usage
        /// <param name="chart">The parent LightningChart object</param>
        /// </summary>
        public VolumeModel(LightningChart chart)
        {
            // m_Chart must be set before Construct and the load. Load errors are reported through
            // m_Chart.OnChartMessage, and LoadFromBytes asks the chart for a redraw.
            m_Chart = chart;
            Construct();
        }

        /// <summary>
        /// Constructor for 2D usage
        /// <param name="chart">The parent LightningChart object</param>
        /// <param name="folderPath">The folder path to read the volume data from</param>
        /// </summary>
        public VolumeModel(LightningChart chart, string folderPath)
        {
            m_Chart = chart;
            Construct();
            LoadFromSlices(folderPath);
        }

        /// <summary>
        /// With no chart, the m_Chart?. calls in LoadFromSlices skip every error report, so a
        /// failed load leaves the model empty without any message.
        /// </summary>
        public VolumeModel(string folderPath)
        {
            Construct();
            LoadFromSlices(folderPath);
        }

        /// <summary>
        /// No chart is set here either. LoadFromSliceMap still lets exceptions it does not catch
        /// escape, such as the ArgumentException from LoadFromBytes.
        /// </summary>
        public VolumeModel(string filePath, int AmountOfSlices)
        {
            Construct();
            LoadFromSliceMap(filePath, AmountOfSlices);
        }

        /// <summary>
        /// Constructor for 2D usage
        /// <param name="chart">The parent LightningChart object</param>
        /// <param name="filePath">Path to file containing slice map</param>
        /// <param name="amountOfSlices">Amount of slices in the slice map</param>
        /// </summary>
        public VolumeModel(LightningChart chart, string filePath, int amountOfSlices)
        {
            m_Chart = chart;
            Construct();
            LoadFromSliceMap(filePath, amountOfSlices);
        }

        /// <param name="chart">The parent LightningChart object</param>
        /// <param name="imgs">Bitmap frames containing data that will be displayed</param>
        public VolumeModel(LightningChart chart, BitmapFrame[] imgs)
        {
            m_Chart = chart;
            Construct();
            LoadFromSlices(imgs);
        }

        /// <summary>
        /// <param name="chart">The parent LightningChart object</param>
        /// <param name="img">Bitmap frame containing data that will be displayed</param>
        /// <param name="amountOfSlices">Amount of slices model contains</param>
        /// </summary>
        public VolumeModel(LightningChart chart, BitmapFrame img, int amountOfSlices)
        {
            m_Chart = chart;
            Construct();
            LoadFromSliceMap(img, amountOfSlices);
        }

        /// <summary>
        /// <param name="chart">The parent LightningChart object</param>
        /// <param name="data">Data bytes that will be displayed</param>
        /// <param name="width">Width of image data</param>
        /// <param name="height">Height of image data</param>
        /// <param name="slicesAmount">Amount of slice the model contains</param>
        /// </summary>
        public VolumeModel(LightningChart chart, byte[] data, int width, int height, int slicesAmount)
        {
            m_Chart = chart;
            Construct();
            LoadFromBytes(data, width, height, slicesAmount);
        }

        /// <summary>
        /// <param name="img">Bitmap image containing all slices</param>
        /// <param name="AmountOfSlices">Amount of slices image contains</param>
        /// </summary>
        public void LoadFromSliceMap(BitmapFrame img, int AmountOfSlices)
        {
            // A null frame is ignored without error. Any other frame is first converted to 32-bit
            // BGRA, so the copied buffer always has 4 bytes per pixel and the stride is
            // PixelWidth*4.
            if (img != null)
            {
                var convertedImg = ChartTools.BitmapFrameTo32BGRA(img);
                byte[] data = new byte[convertedImg.PixelWidth * convertedImg.PixelHeight * 4];
                convertedImg.CopyPixels(data, convertedImg.PixelWidth * 4, 0);
                LoadFromBytes(data, convertedImg.PixelWidth, convertedImg.PixelHeight, AmountOfSlices);
            }
        }

        /// <summary>
        /// Load volume model from raw bytes
        /// </summary>
        /// <param name="data">Data bytes that will be displayed</param>
        /// <param name="width">Width of each slice</param>
        /// <param name="height">Height of each slice</param>
        /// <param name="slicesAmount">Amount of slice the model contains</param>
        public void LoadFromBytes(byte[] data, int width, int height, int slicesAmount)
        {
            // The buffer must be exactly 4 bytes per pixel of the full image. For example, a
            // 512x512 slice map needs 1048576 bytes, and anything else throws before any state is
            // changed.
            if (data != null && data.Length == width * height * 4)
            {
                m_imgData = data;
                m_width = width;
                m_height = height;
                m_amountOfSlices = slicesAmount;
                // Marking both flags makes the next DrawModel upload the new bytes and push all
                // settings again. The existing GPU volume is updated in place, not recreated.
                m_imgOutOfDate = true;
                m_voluneModelOptionsChanged = true;
                if (m_Chart != null)
                {
                    m_Chart.RequestInvalidate();
                }
            }
            else
            {
                throw new ArgumentException("Data does not match the width and height dimensions.");
            }
        }

        /// <summary>
        /// Load volume model from sequence of slices
        /// <param name="filePath">Path to avaicu file containing slice map</param>
        /// <param name="amountOfSlices">Amount of slices in the slice map</param>
        /// </summary>
        public void LoadFromSliceMap(string filePath, int amountOfSlices)
        {
            // Only memory and missing-path errors become chart warnings. Other failures, such as
            // WriteVolume getting no image or a length mismatch in LoadFromBytes, propagate to the
            // caller.
            try
            {
                var volume = ChartTools.LoadMap(filePath);
                WriteVolume(volume, amountOfSlices);
            }
            catch (OutOfMemoryException e)
            {
                m_Chart?.OnChartMessage(MessageSeverity.Warning, MessageType.VolumeModelError, this,
                    "The Volume image is too large to be rendered by GPU.", "", false, e);
            }
            catch (FileNotFoundException e)
            {
                m_Chart?.OnChartMessage(MessageSeverity.Warning, MessageType.VolumeModelNotFound, this,
                    "Requested file was not found.", "", false, e);
            }
            catch (DirectoryNotFoundException e)
            {
                m_Chart?.OnChartMessage(MessageSeverity.Warning, MessageType.VolumeModelNotFound, this,
                    "Requested file was not found.", "", false, e);
            }
        }

        /// <summary>
        /// Load volume model from a set of slices
        /// <param name="imgs">2D image data used to display the model</param>
        /// </summary>
        public bool LoadFromSlices(BitmapFrame[] imgs)
        {
            // The frames are stored before conversion, so m_img changes even when GetBaseProviders
            // returns null. In that case nothing is loaded and the method returns false.
            m_img = imgs;
            var slices = ChartTools.GetBaseProviders(m_img);
            if (slices != null)
            {
                var volume = ChartTools.CreateMapForBaseProvider(slices, true);
                WriteVolume(volume, slices.Length);
            }
            return slices != null;
        }

        /// <summary>
        /// Load volume model from files in folder
        /// <param name="folderPath">Path to files containing volume data</param>
        /// </summary>
        public void LoadFromSlices(string folderPath)
        {
            // The generic catch at the end also catches the exception thrown in the else branch
            // below. Every failure therefore becomes a chart warning instead of reaching the
            // caller.
            try
            {
                var slices = ChartTools.GetBaseProvidersFromFolder(folderPath);
                if (slices != null)
                {
                    var volume = ChartTools.CreateMapForBaseProvider(slices, true);
                    WriteVolume(volume, slices.Length);
                }
                else
                {
                    throw new Exception(
                        "Avaicu files could not be loaded for an unexpected reason. Ensure all relevant files to be loaded are directly in folder specified, and that they follow a naming pattern that allows them to be ordered consistently.");
                }
            }
            catch (OutOfMemoryException e)
            {
                m_Chart?.OnChartMessage(MessageSeverity.Warning, MessageType.VolumeModelError, this,
                    "The Volume Image is too large to be rendered by GPU.", e.StackTrace, false, e);
            }
            catch (FileNotFoundException e)
            {
                m_Chart?.OnChartMessage(MessageSeverity.Warning, MessageType.VolumeModelNotFound, this,
                    "Requested path was not found.", e.StackTrace, false, e);
            }
            catch (DirectoryNotFoundException e)
            {
                m_Chart?.OnChartMessage(MessageSeverity.Warning, MessageType.VolumeModelNotFound, this,
                    "Requested path was not found.", e.StackTrace, false, e);
            }
            catch (Exception e)
            {
                m_Chart?.OnChartMessage(MessageSeverity.Warning, MessageType.VolumeModelError, this,
                    e.Message, e.StackTrace, false, e);
            }
        }

        /// <summary>
        /// Only replaces the chart reference. A GPU volume that already exists is not moved to the
        /// new renderer.
        /// </summary>
        public void SetChart(LightningChart chart)
        {
            m_Chart = chart;
        }

        /// <summary>
        /// The bindings are set before Construct because Construct ends in AxisBindingsChanged,
        /// which resolves them to the owner's axes when a parent is present.
        /// </summary>
        public VolumeModel(View3D owner) : base(owner)
        {
            m_xAxisBinding = Axis3DBinding.Primary;
            m_yAxisBinding = Axis3DBinding.Primary;
            m_zAxisBinding = Axis3DBinding.Primary;
            Construct();
        }

        public VolumeModel(View3D owner, Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis) : base(owner)
        {
            m_xAxisBinding = xAxis;
            m_yAxisBinding = yAxis;
            m_zAxisBinding = zAxis;
            Construct();
        }

        /// <summary>
        /// The slice count comes from the caller because the image only knows its pixel size. A
        /// null image throws, and LoadFromSlices(string) turns that into a chart warning.
        /// </summary>
        private void WriteVolume(global::ElvaRo.RenderingDefinitions.IBitmapData volume, int amountOfSlices)
        {
            if (volume != null)
            {
                ElvaRo.RenderingDefinitions.SizeFloat size = volume.GetSize();
                LoadFromBytes(volume.GetData(false), (int) size.Width, (int) size.Height, amountOfSlices);
            }
            else
            {
                throw new Exception("Failed to create volume image from source file(s).");
            }
        }

        /// <summary>
        /// Creates every sub-object with this model as parent, so their changes reach
        /// OnPropertyChanged. The sampling defaults are on: manual rate 512, target 20 FPS,
        /// automatic range 128..512.
        /// </summary>
        protected void Construct()
        {
            m_brightness = new PointRGB(this, 1, 1, 1);
            m_darkness = new PointRGB(this, 0, 0, 0);

            m_ClipColorRange = false;

            m_ColorRangeToClip = new RangeRGB(this, new PointRGB(0, 0, 0), new PointRGB(0, 0, 0));
            m_ColorRangeToClip.SetNewParent(this);

            m_sliceRange = new RangeXYZ(this, new PointDoubleXYZ(0, 0, 0), new PointDoubleXYZ(1, 1, 1));
            m_sliceRange.SetNewParent(this);

            m_threshold = new RangeRGB(this, new PointRGB(0.1f, 0.1f, 0.1f), new PointRGB(1, 1, 1));
            m_threshold.SetNewParent(this);

            m_samplingRateOptions = new SamplingRateOptions()
            {
                Enabled = true,
                Inerthness = 25,
                ManualSamplingRate = 512,
                TargetFPS = 20,
                SamplingRateRange = new RangeInt(128, 512)
            };
            m_samplingRateOptions.SetNewParent(this);

            m_rayFunction = RayFunction.Isosurface;
            m_voluneModelOptionsChanged = true;

            // Stays at int.MaxValue only until a loader writes the real count.
            m_amountOfSlices = int.MaxValue;
            m_opacity = 1;
            m_smoothness = 1;
            m_emptySpaceSkipping = 128;
            
            // Size, rotation and position are set only after the other sub-objects exist.
            // AxisBindingsChanged does nothing when there is no parent yet.
            Size_set();
            m_rotation_set();
            m_position_set();
            AxisBindingsChanged();
        }

        private void Size_set()
        {
            m_size = new SizeDoubleXYZ(this, 100, 100, 100);
        }

        private void m_rotation_set()
        {
            m_rotation = new PointDoubleXYZ(this, 0, 0, 0);
        }

        private void m_position_set()
        {
            m_position = new PointDoubleXYZ(this, 55, 50, 50);
        }

        /// <summary>
        /// Child objects and the GPU volume are disposed only when disposing is true. All
        /// references are cleared in both cases, so a finalizer pass releases nothing itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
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

                if (m_volume != null)
                {
                    m_volume.Dispose();
                }

                DeleteModel();
            }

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
            m_img = null;
            m_volume = null;
            m_imgData = null;
            m_ColorRangeToClip = null;
            m_voluneModelOptionsChanged = true;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Reloads only when the incoming frames differ from m_img in count or in any element's
        /// Equals. Assigning the same frames again leaves the GPU volume untouched.
        /// </summary>
        private void SetData(BitmapFrame[] bitmapFrames)
        {
            if (m_img == null)
            {
                LoadFromSlices(bitmapFrames);
                return;
            }

            if (bitmapFrames.Length != m_img.Length)
            {
                LoadFromSlices(bitmapFrames);
                return;
            }

            for (int i = 0; i < bitmapFrames.Length; i++)
            {
                if (!bitmapFrames[i].Equals(m_img[i]))
                {
                    LoadFromSlices(bitmapFrames);
                    return;
                }
            }
        }

        /// <summary>
        /// Drops the GPU volume only while the chart is valid and has a renderer. The kept
        /// m_imgData lets DrawModel rebuild it on the next frame.
        /// </summary>
        internal void ResetModelDXResources()
        {
            if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false) && m_Chart.m_rd != null)
            {
                DeleteModel();
            }
        }

        /// <summary>
        /// m_imgOutOfDate is raised only when a volume existed. The options flag is always raised,
        /// so the next draw pushes all settings again.
        /// </summary>
        internal void DeleteModel()
        {
            if (m_volume != null)
            {
                m_volume.Dispose();
                m_volume = null;
                m_imgOutOfDate = true;
            }

            m_voluneModelOptionsChanged = true;
        }

        /// <summary>
        /// Does nothing until both a renderer and image bytes exist. Renderer failures inside the
        /// try become RecoverableError messages, and the model matrix is still recomputed after the
        /// catch.
        /// </summary>
        internal void DrawModel()
        {
            if (m_Chart.m_rd != null && m_imgData != null)
            {
                try
                {
                    if (m_imgOutOfDate)
                    {
                        // Both image sides are checked against the renderer's largest texture
                        // side. If either is larger, a warning is sent and no GPU volume is
                        // created or updated.
                        int maximumSide = m_Chart.m_rd.MaxTextureSize();
                        if (maximumSide < m_width || maximumSide < m_height)
                        {
                            m_Chart.OnChartMessage(MessageSeverity.Warning, MessageType.VolumeModelError, this,
                                "The Volume Image is too large to be rendered by GPU.", "", false, null);
                        }
                       else if (m_volume != null)
                        {
                            m_Chart.m_rd.UpdateVolume(m_volume, m_imgData, m_width, m_height, m_amountOfSlices);
                        }
                        else
                        {
                            m_volume = m_Chart.m_rd.CreateVolume(m_imgData, m_width, m_height, m_amountOfSlices);
                        }

                        m_imgOutOfDate = false;
                    }

                    // Runs when the GPU object was dropped without the data flag being set, so an
                    // existing byte buffer that fits the GPU limit always gets a GPU object attempt here.
                    if (m_volume == null && m_width <= m_Chart.m_rd.MaxTextureSize() && m_height <= m_Chart.m_rd.MaxTextureSize())
                    {
                        m_volume = m_Chart.m_rd.CreateVolume(m_imgData, m_width, m_height, m_amountOfSlices);
                    }

                    if (m_volume == null)
                    {
                        return;
                    }

                    // Every setting is sent again on each draw, whether or not it changed.
                    // Renderer-side state therefore always matches the current property values.
                    m_Chart.m_rd.UpdateVolumeSamplingRateOptions(m_volume, m_samplingRateOptions.m_enabled, m_samplingRateOptions.m_manualSamplingRate,m_samplingRateOptions.m_targetFPS, m_samplingRateOptions.SamplingRateRange.m_min, m_samplingRateOptions.SamplingRateRange.m_max,m_samplingRateOptions.m_inerthness);
                    m_Chart.m_rd.UpdateVolumeBrtightness(m_volume, (float)m_brightness.m_dR, (float)m_brightness.m_dG, (float)m_brightness.m_dB);
                    m_Chart.m_rd.UpdateVolumeRayFunction(m_volume, (global::ElvaRo.WPF.BindableCharting.RayFunction)m_rayFunction);
                    m_Chart.m_rd.UpdateVolumeDarkness(m_volume, (float)m_darkness.m_dR, (float)m_darkness.m_dG, (float)m_darkness.m_dB);
                    // The slice range goes over as min X,Y,Z and then max X,Y,Z. The threshold and
                    // clip range that follow go over as min R,G,B and then max R,G,B.
                    m_Chart.m_rd.UpdateVolumeSliceRange(m_volume, (float)m_sliceRange.m_min.m_dX, (float)m_sliceRange.m_min.m_dY, (float)m_sliceRange.m_min.m_dZ, (float)m_sliceRange.m_max.m_dX, (float)m_sliceRange.m_max.m_dY, (float)m_sliceRange.m_max.m_dZ);
                    m_Chart.m_rd.UpdateVolumeThreashold(m_volume, (float)m_threshold.m_min.m_dR, (float)m_threshold.m_min.m_dG, (float)m_threshold.m_min.m_dB, (float)m_threshold.m_max.m_dR, (float)m_threshold.m_max.m_dG, (float)m_threshold.m_max.m_dB);
                    m_Chart.m_rd.UpdateColorToClip(m_volume, (float)m_ColorRangeToClip.m_min.m_dR, (float)m_ColorRangeToClip.m_min.m_dG, (float)m_ColorRangeToClip.m_min.m_dB, (float)m_ColorRangeToClip.m_max.m_dR, (float)m_ColorRangeToClip.m_max.m_dG, (float)m_ColorRangeToClip.m_max.m_dB,m_ClipColorRange);
                    m_Chart.m_rd.UpdateVolumeOpacity(m_volume, m_opacity);
                    m_Chart.m_rd.UpdateVolumeSmoothness(m_volume, m_smoothness);
                    m_Chart.m_rd.UpdateVolumeEmptySpaceSkippingSamplingRate(m_volume, m_emptySpaceSkipping);
                }
                catch (Exception e)
                {
                    m_Chart.OnChartMessage(MessageSeverity.RecoverableError, MessageType.VolumeModelError, this, "DrawVolumeModel failed.", e.StackTrace, false, e);
                }

                // Prepare matrix for use in model interaction (mouse hover + tooltip)
                if (m_Parent != null)
                {
                    // The flag is cleared only here, so a model without a parent keeps reporting
                    // changed options.
                    UpdateModelMatrix();
                    m_voluneModelOptionsChanged = false;
                }
            }
        }

        /// <summary>
        /// Tries to resolve the axes first. If any axis, the chart, its renderer or a transform
        /// input is still missing, it returns and leaves the previous m_matReal in place.
        /// </summary>
        private void UpdateModelMatrix()
        {
            if (m_xAxis == null || m_yAxis == null || m_zAxis == null)
            {
                AxisBindingsChanged();
            }

            if (m_rotation == null || m_position == null || m_Parent == null || m_xAxis == null || m_yAxis == null ||
                m_zAxis == null || m_Chart == null || m_Chart.m_rd == null)
                return;

            // Degrees are converted to radians. For example, Rotation 90,0,0 gives pitch PI/2 with
            // zero yaw and roll.
            Matrix matRotation = Matrix.RotationYawPitchRoll((float)(Math.PI * m_rotation.m_dY / 180),
                (float)(Math.PI * m_rotation.m_dX / 180), (float)(Math.PI * m_rotation.m_dZ / 180));

            View3D m_view = m_Parent as View3D;
            // The position is in axis values. Each axis maps it onto the view's extent along that
            // direction, so the model follows axis range changes.
            float posX = m_xAxis.ValueToCoordinate(m_position.X, m_view.m_dimensions.m_dWidth);
            float posY = m_yAxis.ValueToCoordinate(m_position.Y, m_view.m_dimensions.m_dHeight);
            float posZ = m_zAxis.ValueToCoordinate(m_position.Z, m_view.m_dimensions.m_dDepth);

            Matrix matScaling = Matrix.Scaling((float)m_size.m_dWidth, (float)m_size.m_dHeight, (float)m_size.m_dDepth);
            // SharpDX uses row vectors, so this product applies scaling along the model axes
            // first, then rotation, then translation, as Get_Outlines does with its sized box.
            m_matReal = matScaling * matRotation * Matrix.Translation(posX, posY, posZ);
        }

        /// <summary>
        /// Resolves each binding to the parent view's primary or secondary axis. Without a parent
        /// it keeps the current axes, which may be null.
        /// </summary>
        private void AxisBindingsChanged()
        {
            if (m_Parent == null)
            {
                return;
            }

            View3D m_view = m_Parent as View3D;
            if (m_xAxisBinding == Axis3DBinding.Primary)
            {
                m_xAxis = m_view.m_XAxisPrimary3D;
            }
            else
            {
                m_xAxis = m_view.m_XAxisSecondary3D;
            }

            if (m_yAxisBinding == Axis3DBinding.Primary)
            {
                m_yAxis = m_view.m_YAxisPrimary3D;
            }
            else
            {
                m_yAxis = m_view.m_YAxisSecondary3D;
            }

            if (m_zAxisBinding == Axis3DBinding.Primary)
            {
                m_zAxis = m_view.m_ZAxisPrimary3D;
            }
            else
            {
                m_zAxis = m_view.m_ZAxisSecondary3D;
            }
        }

        /// <summary>
        /// Stores the ray before the base handles the event, so a later IsPositionOver(int, int)
        /// call during that handling tests against this ray.
        /// </summary>
        internal bool InteractiveObjectStateChanged(UserInteractiveDeviceEventArgs e, UserInteractiveDeviceEventType type, Ray ptRay, global::ElvaRo.Common.InternalEnums.PositionOverStatus mouseCursorType)
        {
            m_ptRay = ptRay;
            bool changed = base.InteractiveDeviceStateChanged(e, type, mouseCursorType, true, false, false);
            return changed;
        }

        /// <summary>
        /// Check if given position hits the outer transparent shell.
        /// <param name="x">X position of the tooltip point in pixel units</param>
        /// <param name="y">Y position of the tooltip point in pixel units</param>
        /// </summary>
        public bool IsPositionOver(int x, int y)
        {
            float _;
            return IsPositionOver(x, y, m_ptRay, out _);
        }

        /// <summary>
        /// intersectionPointX is -1 when no test was made (no volume, or interaction off), 0 on a
        /// miss, and the renderer's result on a hit.
        /// </summary>
        internal bool IsPositionOver(int x, int y, Ray ptRay, out float intersectionPointX)
        {
            m_ptRay = ptRay;
            intersectionPointX = -1;

            if (m_volume == null)
            {
                return false;
            }

            if (!m_bUserInteraction)
            {
                return false;
            }

            //Check ray intersects to model box AABBox, if fails, it just return false
            Matrix _matVolInv = m_matReal;
            // The inverse model matrix maps world space into the unit model space. The direction
            // uses TransformNormal so translation is ignored, and the origin uses
            // TransformCoordinate so it is moved.
            _matVolInv.Invert();
            Vector3 rayDir = new Vector3(ptRay.Direction.X, ptRay.Direction.Y, ptRay.Direction.Z);
            Vector3.TransformNormal(ref rayDir, ref _matVolInv, out rayDir);
            Vector3 rayPos = new Vector3(ptRay.Position.X, ptRay.Position.Y, ptRay.Position.Z);
            Vector3.TransformCoordinate(ref rayPos, ref _matVolInv, out rayPos);
            Ray localRay = new Ray(rayPos, rayDir);

            float funcResult = 0;
            Vector3[] noPoints = null;
            if (m_Chart.m_rd.IsMouseOverVolumeData(m_volume, x, y, localRay, noPoints, noPoints, out funcResult, true))
            {
                intersectionPointX = funcResult;
                return true;
            }
            else
            {
                intersectionPointX = 0;
                return false;
            }
        }

        /// <summary>
        /// Appends the eight corners of the slice-range box to the list without clearing it.
        /// Nothing is added when the parent is not a View3D.
        /// </summary>
        internal void Get_Outlines<T>(ref T _outline) where T : IList<Vector3>
        {
            if (m_Parent is View3D)
            {
                //Slice out volume box, and calculate from there coordinates for disk slices box
                float offsetX = (float)(m_sliceRange.m_min.m_dX + (m_sliceRange.m_max.m_dX - m_sliceRange.m_min.m_dX) / 2 - 0.5);
                // Converts the slice range midpoint from 0..1 to an offset from the model center.
                // For example, min 0.2 and max 0.6 give 0.4-0.5 = -0.1, which is -10 units at
                // width 100.
                float offsetY = (float)(m_sliceRange.m_min.m_dY + (m_sliceRange.m_max.m_dY - m_sliceRange.m_min.m_dY) / 2 - 0.5);
                float offsetZ = (float)(m_sliceRange.m_min.m_dZ + (m_sliceRange.m_max.m_dZ - m_sliceRange.m_min.m_dZ) / 2 - 0.5);
                float centerX = (float)(offsetX * m_size.m_dWidth);
                float centerY = (float)(offsetY * m_size.m_dHeight);
                float centerZ = (float)(offsetZ * m_size.m_dDepth);
                // Box edges are the slice-range fraction times the model size. For example,
                // 0.2..0.6 on a 100-wide model gives a 40-wide box.
                ElvaRo.RenderingDefinitions.SizeFloat3D boxDims = new ElvaRo.RenderingDefinitions.SizeFloat3D((float)((m_sliceRange.m_max.m_dX - m_sliceRange.m_min.m_dX)*m_size.m_dWidth), (float)((m_sliceRange.m_max.m_dY - m_sliceRange.m_min.m_dY) * m_size.m_dHeight), (float)((m_sliceRange.m_max.m_dZ - m_sliceRange.m_min.m_dZ) * m_size.m_dDepth));

                global::ElvaRo.RenderingDefinitions.RectFloat3D _box = new global::ElvaRo.RenderingDefinitions.RectFloat3D(new global::ElvaRo.RenderingDefinitions.PointFloat3D(centerX, centerY, centerZ), boxDims);
                Matrix matRotation = Matrix.RotationYawPitchRoll((float)(Math.PI * m_rotation.m_dY / 180),
                    (float)(Math.PI * m_rotation.m_dX / 180), (float)(Math.PI * m_rotation.m_dZ / 180));

                //Position
                View3D m_view = m_Parent as View3D;
                Vector3 _pos = new Vector3(m_xAxis.ValueToCoordinate(m_position.m_dX, m_view.m_dimensions.m_dWidth),
                    m_yAxis.ValueToCoordinate(m_position.m_dY, m_view.m_dimensions.m_dHeight),
                    m_zAxis.ValueToCoordinate(m_position.m_dZ, m_view.m_dimensions.m_dDepth));

                for (int i = 0; i < _box.Corners.Length; i++)
                {
                    // Size is already built into the box, so each corner is only rotated and then
                    // offset by the axis-mapped position.
                    _outline.Add(_pos + Vector3.TransformCoordinate(new Vector3(_box.Corners[i].X, _box.Corners[i].Y, _box.Corners[i].Z), matRotation));
                }
            }
        }

        /// <summary>
        /// String information of the view object.
        /// </summary>
        public override string ToString()
        {
            // Returns an empty string, so the model shows no text label wherever ToString is used.
            return "";
        }

        /// <summary>
        /// Any change reported by this model or its children raises the options flag. The sender is
        /// replaced with this model before the base is notified.
        /// </summary>
        internal override void OnPropertyChanged(object sender, object e, uint modifiedProperty, string propName)
        {
            m_voluneModelOptionsChanged = true;
            base.OnPropertyChanged(this, e, modifiedProperty, propName);
        }

        internal override bool SetNewParent(IChartNodeInt pNode)
        {
            bool bChanged = base.SetNewParent(pNode);
            // Only the base re-parenting result sets the flag. Changes reported by the child
            // objects below are returned but do not set it.
            m_voluneModelOptionsChanged |= bChanged;

            //Matrix needs to be calculated with known axis dimensions to calculate transformation for mouse interaction.
            AxisBindingsChanged();

            if (m_size != null)
            {
                bChanged |= m_size.SetNewParent(this);
            }

            if (m_rotation != null)
            {
                bChanged |= m_rotation.SetNewParent(this);
            }

            if (m_position != null)
            {
                bChanged |= m_position.SetNewParent(this);
            }

            if (m_brightness != null)
            {
                bChanged |= m_brightness.SetNewParent(this);
            }

            if (m_darkness != null)
            {
                bChanged |= m_darkness.SetNewParent(this);
            }

            if (m_ColorRangeToClip != null)
            {
                bChanged |= m_ColorRangeToClip.SetNewParent(this);
            }

            if (m_sliceRange != null)
            {
                bChanged |= m_sliceRange.SetNewParent(this);
            }

            if (m_threshold != null)
            {
                bChanged |= m_threshold.SetNewParent(this);
            }

            if (m_samplingRateOptions != null)
            {
                bChanged |= m_samplingRateOptions.SetNewParent(this);
            }

            if (m_position != null)
            {
                bChanged |= m_position.SetNewParent(this);
            }

            return bChanged;
        }

        /// <summary>
        /// Size of the model.
        /// </summary>
        [Description("Point size.")]
        public SizeDoubleXYZ Size
        {
            get => m_size;
            set => SetSize(value);
        }

        /// <summary>
        /// Rotation of the model, in degrees.
        /// </summary>
        [Description("Rotating angles, in degrees.")]
        public PointDoubleXYZ Rotation
        {
            get => m_rotation;
            set => SetRotation(value);
        }

        /// <summary>
        /// Position of the model center.
        /// </summary>
        [Description("Position.")]
        public PointDoubleXYZ Position
        {
            get => m_position;
            set => SetPosition(value);
        }

        /// <summary>
        /// X Axis binding.
        /// </summary>
        [Description("X axis binding.")]
        public Axis3DBinding XAxisBinding
        {
            get => m_xAxisBinding;
            set => SetXAxisBinding(value);
        }

        /// <summary>
        /// Y axis binding.
        /// </summary>
        [Description("Y axis binding.")]
        public Axis3DBinding YAxisBinding
        {
            get => m_yAxisBinding;
            set => SetYAxisBinding(value);
        }

        /// <summary>
        /// Z Axis binding.
        /// </summary>
        [Description("Z axis binding.")]
        public Axis3DBinding ZAxisBinding
        {
            get => m_zAxisBinding;
            set => SetZAxisBinding(value);
        }

        /// <summary>
        /// Setting frames goes through SetData, which loads only when they differ from the current
        /// ones. Reading returns the stored frames, which are null for byte or file loads.
        /// </summary>
        [Description("Model bitmap data.")]
        [DefaultValue("")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public BitmapFrame[] Data
        {
            get => m_img;
            set => SetData(value);
        }


        /// <summary>
        /// Is model visible.
        /// </summary>
        [Description("Visible.")]
        public bool Visible
        {
            get => m_bVisible;
            set
            {
                // Unlike most setters here, this one does not set the options flag directly. It
                // relies on OnPropertyChanged to raise it.
                m_bVisible = value;
                OnPropertyChanged(this, 0, 0, "");
            }
        }

        /// <summary>
        /// Replacing the options object re-parents it, so later changes to its fields also reach
        /// OnPropertyChanged.
        /// </summary>
        [Description("Set of setting for Sampling Rate Manager.")]
        public SamplingRateOptions SamplingRateOptions
        {
            get => m_samplingRateOptions;
            set
            {
                m_samplingRateOptions = value;
                if (m_samplingRateOptions != null)
                {
                    m_samplingRateOptions.SetNewParent(this);
                }

                m_voluneModelOptionsChanged = true;
                OnPropertyChanged(this, 0, 0, "");
            }
        }

        [Description("Enum specifies Ray Function, which is used to render the model.")]
        public RayFunction RayFunction
        {
            get => m_rayFunction;
            set
            {
                // The value is cast to the bindable RayFunction enum when DrawModel sends it, so
                // only values shared by both enums map cleanly.
                m_rayFunction = value;
                m_voluneModelOptionsChanged = true;
                OnPropertyChanged(this, 0, 0, "");
            }
        }

        [Description("Brightness option of the transfer function.")]
        public PointRGB Brightness
        {
            get => m_brightness;
            set
            {
                m_brightness = value;
                if (m_brightness != null)
                {
                    m_brightness.SetNewParent(this);
                }

                m_voluneModelOptionsChanged = true;
                OnPropertyChanged(this, this, 0, "");
            }
        }

        [Description("Darkness option of the transfer function.")]
        public PointRGB Darkness
        {
            get => m_darkness;
            set
            {
                m_darkness = value;
                if (m_darkness != null)
                {
                    m_darkness.SetNewParent(this);
                }

                m_voluneModelOptionsChanged = true;
                OnPropertyChanged(this, 0, 0, "");
            }
        }

        [Description("Clip color range")]
        public RangeRGB ColorRangeToClip
        {
            get => m_ColorRangeToClip;
            set
            {
                m_ColorRangeToClip = value;
                if (m_ColorRangeToClip != null)
                {
                    m_ColorRangeToClip.SetNewParent(this);
                }

                m_voluneModelOptionsChanged = true;
                OnPropertyChanged(this, 0, 0, "");
            }
        }

        [Description("Clips color range in volume model")]
        public bool ClipColorRange
        {
            get => m_ClipColorRange;
            set
            {
                m_ClipColorRange = value;
                m_voluneModelOptionsChanged = true;
                OnPropertyChanged(this, 0, 0, "");
            }
        }

        [Description("Slice Range settings per every dimension.")]
        public RangeXYZ SliceRange
        {
            get => m_sliceRange;
            set
            {
                m_sliceRange = value;
                if (m_sliceRange != null)
                {
                    m_sliceRange.SetNewParent(this);
                }

                m_voluneModelOptionsChanged = true;
                OnPropertyChanged(this, 0, 0, "");
            }
        }

        [Description("Threshold settings, to cut away unaccepted part of the model.")]
        public RangeRGB Threshold
        {
            get => m_threshold;
            set
            {
                m_threshold = value;
                if (m_threshold != null)
                {
                    m_threshold.SetNewParent(this);
                }

                m_voluneModelOptionsChanged = true;
                OnPropertyChanged(this, 0, 0, "");
            }
        }

        [Description("Opacity for semi-transparent volume rendering.")]
        public double Opacity
        {
            get => m_opacity;
            set
            {
                // Stored as float, so reading it back can differ slightly from the set value. For
                // example, 0.1 reads back as about 0.10000000149.
                m_opacity = (float)value;
                m_voluneModelOptionsChanged = true;
                OnPropertyChanged(this, 0, 0, "");
            }
        }

        [Description("Smoothness settings for Iso-Surface rendering.")]
        public double Smoothness
        {
            get => m_smoothness;
            set
            {
                m_smoothness = (float)value;
                m_voluneModelOptionsChanged = true;
                OnPropertyChanged(this, 0, 0, "");
            }
        }

        [Description(
            "Sampling rate for empty space skipping settings. Low level increases performance, but can reveal some artifacts.")]
        public int EmptySpaceSkipping
        {
            get => m_emptySpaceSkipping;
            set
            {
                // DrawModel passes this value to the renderer's empty space skipping call.
                // Construct sets it to 128.
                m_emptySpaceSkipping = value;
                m_voluneModelOptionsChanged = true;
                OnPropertyChanged(this, 0, 0, "");
            }
        }
    }
}
