// ImageLayer (series): AxisX/AxisY/ViewXY and the chart's image-layer pass name ElvaRo.WPF.Charting.SeriesXY.ImageLayer.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Titles;
using ElvaRo.WPF.Charting.TypeConverters;

using ElvaRo.WPF.Charting.Views;
using ElvaRo.WPF.Charting.Views.ViewXY;

using LRD = ElvaRo.RenderingDefinitions;
using LRE = ElvaRo.RenderingEngine;

namespace ElvaRo.WPF.Charting.SeriesXY
{
    /// <summary>
    /// ImageLayer contains images rendered at given position and size.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof (GeneralTypeConverter))]
    [Description("ImageLayer contains images rendered at given position and size.")]
    public class ImageLayer : SeriesBaseXY
    {
        #region --- Delegate events ---
        /// <summary>
        /// The delegate to use for handlers that receive the ProgressEvent event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the ProgressEvent event.")]
        public delegate void ImageLayerConversionProgressEventHandler(
            Object sender, ImageLayerProgressEventArgs e);

        /// <summary>
        /// Indicates progress of ImageLayer conversion process.
        /// </summary>
        [Category("Chart"),
         Description("Indicates progress of ImageLayer conversion process.")]
        [field: NonSerialized]
        public event ImageLayerConversionProgressEventHandler ProgressEvent;
        #endregion

        #region --- Dependency properties ---
        /// <summary>
        /// Get or set if assuming image palette colors to be increasing and so color selection can use palette index average instead of search for closest color based on average color calculation.
        /// </summary>
        [Description(
             "Get or set if assuming image palette colors to be increasing and so color selection can use palette index average instead of search for closest color based on average color calculation."
         )]
        [DefaultValue(false)]
        public bool UseColorPaletteOptimization
        {
            get { return (bool) GetValue(UseColorPaletteOptimizationProperty); }
            set { SetValue(UseColorPaletteOptimizationProperty, value); }
        }

        /// <summary>
        /// Get or set sublayer image conversion thread priority.
        /// </summary>
        [DefaultValue(ThreadPriority.BelowNormal)]
        [Description("Get or set sublayer image conversion thread priority.")]
        public ThreadPriority ConversionThreadPriority
        {
            get { return (ThreadPriority) GetValue(ConversionThreadPriorityProperty); }
            set { SetValue(ConversionThreadPriorityProperty, value); }
        }

        /// <summary>
        /// Get or set Rendering layer index.
        /// Use this to force certain sublayer images to be rendered instead of automatically derived sublayer.
        /// Restore automatic by setting this to -1.
        /// </summary>
        [Description(
             "Get or set Rendering layer index. Use this to force certain sublayer images to be rendered instead of automatically derived sublayer. Restore automatic by setting this to -1."
         )]
        [DefaultValue(-1)]
        public int RenderingLayer
        {
            get { return (int) GetValue(RenderingLayerProperty); }
            set { SetValue(RenderingLayerProperty, value); }
        }

        /// <summary>
        /// Get or set rendering order. Affect whether layer is drawn before or after axis.
        /// </summary>
        [Description("Get or set rendering order. Affect whether layer is drawn before or after axis.")]
        public ImageLayerRenderingOrder RenderingOrder
        {
            get { return (ImageLayerRenderingOrder) GetValue(RenderingOrderProperty); }
            set { SetValue(RenderingOrderProperty, value); }
        }

        /// <summary>
        /// Get or set layer title.
        /// </summary>
        [Description("Get or set layer title.")]
        public SeriesTitle Title
        {
            get { return (SeriesTitle) GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// Get or set LegendBox icon color.
        /// </summary>
        [Description("Get or set LegendBox icon color.")]
        public Color LegendBoxIconColor
        {
            get { return (Color) GetValue(LegendBoxIconColorProperty); }
            set { SetValue(LegendBoxIconColorProperty, value); }
        }

        #region --- Declare dependency properties ---
        /// <summary>
        /// Get or set if assuming image palette colors to be increasing and so color selection can use palette index average instead of search for closest color based on average color calculation.
        /// </summary>
        public static readonly DependencyProperty UseColorPaletteOptimizationProperty =
            RegisterDependencyProperty<bool, ImageLayer>("UseColorPaletteOptimization", false,
                                                         UseColorPaletteOptimizationChanged);

        /// <summary>
        /// Get or set sublayer image conversion thread priority.
        /// </summary>
        public static readonly DependencyProperty ConversionThreadPriorityProperty =
            RegisterDependencyProperty<ThreadPriority, ImageLayer>("ConversionThreadPriority",
                                                                   ThreadPriority.BelowNormal,
                                                                   ConversionThreadPriorityChanged);

        /// <summary>
        /// Get or set Rendering layer index.
        /// Use this to force certain sublayer images to be rendered instead of automatically derived sublayer.
        /// Restore automatic by setting this to -1.
        /// </summary>
        public static readonly DependencyProperty RenderingLayerProperty =
            RegisterDependencyProperty<int, ImageLayer>("RenderingLayer", -1, RenderingLayerChanged);

        /// <summary>
        /// Get or set rendering order. Affect whether layer is drawn before or after axis.
        /// </summary>
        public static readonly DependencyProperty RenderingOrderProperty =
            RegisterDependencyProperty<ImageLayerRenderingOrder, ImageLayer>("RenderingOrder",
                                                                             ImageLayerRenderingOrder.BeforeAxisGrid,
                                                                             RenderingOrderChanged);

        /// <summary>
        /// Get or set layer title.
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
            RegisterDependencyProperty<SeriesTitle, ImageLayer>("Title", null, SeriesTitleChanged);

        /// <summary>
        /// Get or set LegendBox icon color.
        /// </summary>
        public static readonly DependencyProperty LegendBoxIconColorProperty =
            RegisterDependencyProperty<Color, ImageLayer>("LegendBoxIconColor", Colors.LightYellow,
                                                          LegendBoxIconColorChanged);
        #endregion
        #region --- Changed Callbacks ---
        /// <summary>
        /// Each callback copies the new value into the field used by the drawing and conversion
        /// code, and invalidates the chart only when the value actually changed.
        /// </summary>
        internal static void UseColorPaletteOptimizationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var series = (ImageLayer) d;
            var bUseColorPaletteOptimization = (bool) e.NewValue;
            if (series.m_bUseColorPaletteOptimization == bUseColorPaletteOptimization)
            {
                return;
            }

            // Read during palette averaging, so it affects pixels averaged from then on; sublayers
            // already built are not redone.
            series.m_bUseColorPaletteOptimization = bUseColorPaletteOptimization;
            series.OnPropertyChanged(series, series, 0u, "");
        }

        internal static void ConversionThreadPriorityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var series = (ImageLayer) d;
            var threadPriority = (ThreadPriority) e.NewValue;
            if (series.m_threadPriority == threadPriority)
            {
                return;
            }

            // Read only when EndAddingImages starts a conversion thread; a running thread keeps
            // its priority.
            series.m_threadPriority = threadPriority;
            series.OnPropertyChanged(series, series, 0u, "");
        }

        internal static void RenderingLayerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var series = (ImageLayer) d;
            var iActiveLayer = (int) e.NewValue;
            if (series.m_iRenderingLayer == iActiveLayer)
            {
                return;
            }

            series.m_iRenderingLayer = iActiveLayer;
            series.OnPropertyChanged(series, series, 0u, "");
        }

        internal static void RenderingOrderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var series = (ImageLayer) d;
            var renderingOrder = (ImageLayerRenderingOrder) e.NewValue;
            if (series.m_renderingOrder == renderingOrder)
            {
                return;
            }

            series.m_renderingOrder = renderingOrder;
            series.OnPropertyChanged(series, series, 0u, "");
        }

        internal static void SeriesTitleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var series = (ImageLayer) d;
            var value = (SeriesTitle) e.NewValue;
            if (series.m_title == value)
            {
                return;
            }

            series.SetTitle(value);
            series.OnPropertyChanged(series, series, 0u, "");
        }

        internal static void LegendBoxIconColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var series = (ImageLayer) d;
            var value = (Color) e.NewValue;
            if (series.m_colorIconRectUI == value)
            {
                return;
            }

            series.m_colorIconRectUI = value;
            series.OnPropertyChanged(series, series, 0u, "");
        }
        #endregion
        #endregion

        #region --- Declare CLR properties ---
        /// <summary>
        /// Palette index written into indexed sublayer pixels that no source image covers.
        /// </summary>
        [NonSerialized]
        internal int m_iBaseColorIndex;

        internal bool m_bUseColorPaletteOptimization;
        [NonSerialized]
        internal int m_iActiveLayer;

        internal int m_iRenderingLayer = -1;
        /// <summary>
        /// Index 0 holds the base tiles; later entries are coarser sublayers in creation order.
        /// </summary>
        [NonSerialized]
        internal List<ImageLayerImages> m_listLayerInfo;

        internal ImageLayerRenderingOrder m_renderingOrder;
        /// <summary>
        /// True while images are being added or sublayers are being built.
        /// </summary>
        [NonSerialized]
        internal bool m_bRunningConversion;
        [NonSerialized]
        internal bool m_bEnableRunningConversion;
        [NonSerialized]
        internal LRE.DrawData m_ddLegendBoxIcon;

        // Only the image layer reads it.
        [NonSerialized]
        internal bool m_bRefreshDraw = true;

        internal SeriesTitle m_title;
        internal Color m_colorIconRectUI = Colors.LightYellow;

        internal ThreadPriority m_threadPriority = ThreadPriority.BelowNormal;
        #endregion

        #region --- Declare public functions ---
        /// <summary>
        /// Constructor
        /// </summary>
        public ImageLayer()
            : this(null, null, null)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="owner"></param>
        public ImageLayer(IChartNode owner, AxisX axisX, AxisY axisY)
            : base(owner)
        {
            m_axisX = axisX;
            m_axisY = axisY;
            Construct();
        }

        /// <summary>
        /// Entry point of the conversion thread started by EndAddingImages.
        /// </summary>
        void ThreadStartSublayerCreation(Object tsp)
        {
            var threadStartParams = (ThreadStartParams) tsp;
            AddImageData(threadStartParams.Data, threadStartParams.SubLevelCount);
        }

        /// <summary>
        /// Start adding images to Layer.
        /// </summary>
        public void StartAddingImages()
        {
            // Only marks conversion as running; images already in the layer are kept.
            m_bRunningConversion = true;
        }

        /// <summary>
        /// Ends adding images to Layer.
        /// </summary>
        /// <param name="subLayerCount">Number of sublayers to be created automatically from added images (0 or negative value for none)</param>
        /// <param name="baseColorIndex">Base color index to be used if there are no images to fill in totally empty pixel data.</param>
        public void EndAddingImages(int subLayerCount, int baseColorIndex = 0)
        {
            // At least one image must have been added before this call, since the base layer is
            // indexed directly.
            m_listLayerInfo[0].m_state = ImageLayerImages.State.LoadingImagesFinished;
            m_iBaseColorIndex = baseColorIndex;
            if (ProgressEvent != null)
            {
                ProgressEvent(this,
                              new ImageLayerProgressEventArgs
                              {
                                  LayerIndex = 0,
                                  LayerImageCount = m_listLayerInfo[0].m_imageData.Count,
                                  Finished = true
                              });
            }

            // Zero or negative means no sublayers: the conversion flag is cleared and no thread
            // starts.
            if (subLayerCount < 1)
            {
                m_bRunningConversion = false;
                return;
            }

            m_bRunningConversion = true;
            // A dedicated thread is used so ConversionThreadPriority can be applied. It is a
            // foreground thread, so it keeps the process running until it finishes or sees
            // conversion disabled.
            var thread = new Thread(ThreadStartSublayerCreation)
                         {
                             Name = "LanneRen - Processing ImageLayer",
                             Priority = m_threadPriority
                         };
            // ToArray gives the thread its own snapshot, so images added to the base layer
            // afterwards are not part of this sublayer build.
            thread.Start(new ThreadStartParams
                         {
                             Data = m_listLayerInfo[0].m_imageData.ToArray(),
                             SubLevelCount = subLayerCount
                         });
        }

        /// <summary>
        /// Allow or disable sublayer conversion.
        /// </summary>
        /// <param name="enable"></param>
        public void EnableSublayerConversion(bool enable)
        {
            // The conversion loops poll this flag. False makes them stop at their next check and
            // leave the current sublayer unfinished, and a new sublayer build then ends without
            // adding layers.
            m_bEnableRunningConversion = enable;
        }

        /// <summary>
        /// Add image data to the layer. This should be called multiple times after StartAddingImages() has been called.
        /// </summary>
        /// <param name="imageData"></param>
        public void AddImageData(LayerImageData imageData)
        {
            // Conversion happens before the lock. Nothing is added when the image can't be
            // converted or when the layer has been disposed, which leaves m_listLayerInfo null.
            imageData.m_backBufferIdToBeReleased = ChartTools.Make32BitBitmapData(imageData.Image);
            if (imageData.m_backBufferIdToBeReleased == null || m_listLayerInfo == null)
            {
                return;
            }

            // Only the bitmap data is kept. A texture of -1 means not yet created, which
            // RebuildDrawData picks up.
            imageData.Image = null;
            imageData.m_imageId = -1;

            // Bounds come from centre and size, with Y growing upward: PositionX 10 and SizeX 4
            // give left 8 and right 12.
            double left = imageData.PositionX - imageData.SizeX / 2, right = imageData.PositionX + imageData.SizeX / 2;
            double top = imageData.PositionY + imageData.SizeY / 2, bottom = imageData.PositionY - imageData.SizeY / 2;
            int imageCount;
            // Serializes concurrent single-image adds on the base layer.
            lock (m_listLayerInfo)
            {
                ImageLayerImages layerImages;

                if (m_listLayerInfo.Count < 1)
                {
                    layerImages = new ImageLayerImages
                                  {
                                      Left = imageData.PositionX - imageData.SizeX / 2,
                                      Right = imageData.PositionX + imageData.SizeX / 2,
                                      Top = imageData.PositionY + imageData.SizeY / 2,
                                      Bottom = imageData.PositionY - imageData.SizeY / 2,
                                  };
                    m_listLayerInfo.Add(layerImages);
                }
                else
                {
                    // Later images only widen the base bounds.
                    layerImages = m_listLayerInfo[0];
                    if (left < layerImages.Left)
                    {
                        layerImages.Left = left;
                    }

                    if (layerImages.Right < right)
                    {
                        layerImages.Right = right;
                    }

                    if (bottom < layerImages.Bottom)
                    {
                        layerImages.Bottom = bottom;
                    }

                    if (layerImages.Top < top)
                    {
                        layerImages.Top = top;
                    }

                    // Set back to LoadingImages so a layer still receiving images is not treated
                    // as finished.
                    layerImages.m_state = ImageLayerImages.State.LoadingImages;
                }

                layerImages.AddData(imageData);
            }
            imageCount = m_listLayerInfo[0].m_imageData.Count;
            if (ProgressEvent != null)
            {
                ProgressEvent(this,
                              new ImageLayerProgressEventArgs
                              {
                                  LayerIndex = m_listLayerInfo.Count - 1,
                                  LayerImageCount = m_listLayerInfo[0].m_imageData.Count,
                                  Finished = false
                              });
            }
            else
            {
                // Without a progress handler the chart is redrawn every 50 images, at 50, 100, 150
                // and so on.
                if (imageCount%50 == 0)
                {
                    m_Chart?.UpdateChartNow();
                }
            }
        }

        /// <summary>
        /// Adds image data to the layer.
        /// </summary>
        /// <param name="imageData">Array of the image data.</param>
        /// <param name="subLayerCount">Number of sublayers to be created automatically from added images (0 or negative value for none)</param>
        public void AddImageData(LayerImageData[] imageData, int subLayerCount)
        {
            // At least one sublayer is attempted.
            if (subLayerCount < 1)
            {
                subLayerCount = 1;
            }

            m_bRunningConversion = true;
            // Start values that any real bound replaces; double.MinValue is the most negative
            // double, so it serves as the start for the maxima.
            double dLeft = double.MaxValue;
            double dTop = double.MinValue;
            double dRight = double.MinValue;
            double dBottom = double.MaxValue;
            object objLock = new object();
            // Each worker keeps its own (left, top, right, bottom) extremes and merges them into
            // the shared bounds under objLock once at the end. The lock is therefore taken once
            // per worker rather than once per image.
            Parallel.For(0, imageData.Length, () => { return new Tuple<double, double, double, double>(double.MaxValue, double.MinValue, double.MinValue, double.MaxValue); }, 
                (i, state, tupleClosest) =>
                {
                    // Images already converted, for example by the single-image overload, keep
                    // their bitmap data; only the rest are converted here.
                    if (imageData[i].m_backBufferIdToBeReleased == null)
                    {
                        imageData[i].m_backBufferIdToBeReleased = ChartTools.Make32BitBitmapData(imageData[i].Image);
                        imageData[i].Image = null;
                        imageData[i].m_imageId = -1;
                    }

                    double left = imageData[i].PositionX - imageData[i].SizeX / 2;
                    double top = imageData[i].PositionY + imageData[i].SizeY / 2;
                    double right = imageData[i].PositionX + imageData[i].SizeX / 2;
                    double bottom = imageData[i].PositionY - imageData[i].SizeY / 2;
                    if (left < tupleClosest.Item1)
                    {
                        tupleClosest = new Tuple<double, double, double, double>(left, tupleClosest.Item2, tupleClosest.Item3, tupleClosest.Item4);
                    }
                    if (tupleClosest.Item2 < top)
                    {
                        tupleClosest = new Tuple<double, double, double, double>(tupleClosest.Item1, top, tupleClosest.Item3, tupleClosest.Item4);

                    }
                    if (tupleClosest.Item3 < right)
                    {
                        tupleClosest = new Tuple<double, double, double, double>(tupleClosest.Item1, tupleClosest.Item2, right, tupleClosest.Item4);
                    }
                    if (bottom < tupleClosest.Item4)
                    {
                        tupleClosest = new Tuple<double, double, double, double>(tupleClosest.Item1, tupleClosest.Item2, tupleClosest.Item3, bottom);
                    }
                    // Break stops further iterations from starting. The flag is checked again
                    // after the loop, and the method then returns without adding any layer.
                    if (!m_bEnableRunningConversion)
                    {
                        state.Break();
                    }
                    return tupleClosest;
                },
                (tupleClosest) =>
                    {
                        lock (objLock)
                        {
                            if (tupleClosest.Item1 < dLeft)
                            {
                                dLeft = tupleClosest.Item1;

                            }
                            if (dTop < tupleClosest.Item2)
                            {
                                dTop = tupleClosest.Item2;

                            }
                            if (dRight < tupleClosest.Item3)
                            {
                                dRight = tupleClosest.Item3;

                            }
                            if (tupleClosest.Item4 < dBottom)
                            {
                                dBottom = tupleClosest.Item4;

                            }
                        }
                    }
                );

            if (!m_bEnableRunningConversion)
            {
                m_bRunningConversion = false;
                return;
            }
            // This set becomes the base layer only when none exists. Otherwise it only supplies
            // the rows for the sublayers, and the existing base layer's bounds are widened.
            ImageLayerImages layerImages = new ImageLayerImages()
            {
                Left = dLeft,
                Top = dTop,
                Right = dRight,
                Bottom = dBottom
            };
            layerImages.AddData(imageData);
            if (m_listLayerInfo.Count < 1)
            {
                m_listLayerInfo.Add(layerImages);
            }
            else
            {
                if (dLeft < m_listLayerInfo[0].Left)
                {
                    m_listLayerInfo[0].Left = dLeft;
                }
                if (m_listLayerInfo[0].Right < dRight)
                {
                    m_listLayerInfo[0].Right = dRight;
                }
                if (dBottom < m_listLayerInfo[0].Bottom)
                {
                    m_listLayerInfo[0].Bottom = dBottom;
                }
                if (m_listLayerInfo[0].Top < dTop)
                {
                    m_listLayerInfo[0].Top = dTop;
                }
            }

            // First copy images to per row images.
            List<ImageDataOnRow> listRows = new List<ImageDataOnRow>((int)Math.Sqrt(imageData.Length));
            int iRowIndex = -1;
            for (int i = 0; i < layerImages.m_imageData.Count; i++)
            {
                LayerImageData id = layerImages.m_imageData[i];
                if (id == null)
                {
                    continue;
                }
                // A following image stays on the current row when its centre Y is within a quarter
                // of its height of that row's Y; with SizeY 8 the tolerance is 2. Only otherwise
                // are all rows searched, so images given row by row skip the search.
                if (iRowIndex == -1 || id.SizeY / 4 < Math.Abs(id.PositionY - listRows[iRowIndex].PositionY))
                {
                    iRowIndex = FindNearestRow(listRows, id.PositionY, id.SizeY);
                    if (iRowIndex < 0)
                    {
                        listRows.Add(new ImageDataOnRow(10)
                        {
                            PositionY = id.PositionY
                        });
                        iRowIndex = listRows.Count - 1;
                    }
                }
                listRows[iRowIndex].OriginalImageData.Add(id);
            }
            // Sort image on rows by X.
            for (int i = 0; i < listRows.Count; i++)
            {
                listRows[i].OriginalImageData.Sort(
                    (LayerImageData id1, LayerImageData id2) => { return id1.PositionX < id2.PositionX ? -1 : 1; }
                    );
            }
            // Sort rows by Y.
            listRows.Sort(
                (ImageDataOnRow row1, ImageDataOnRow row2) => { return row1.PositionY < row2.PositionY ? 1 : row1.PositionY == row2.PositionY ? 0 : -1; }
                );

            // Every image is assumed to share the pixel size of the first one, whose bitmap data
            // must exist; an empty array has no first image.
            LRD.SizeFloat originalImageSize = layerImages.m_imageData[0].m_backBufferIdToBeReleased.GetSize();
            int iOriginalWidth = (int)originalImageSize.Width;
            int iOriginalHeight = (int)originalImageSize.Height;
            // World units per pixel vertically, used for choosing a layer by zoom. A span of 1000
            // over 100 rows of 256-pixel tiles gives 1000 / 256 / 100, about 0.039.
            layerImages.AveragePixelSize = (dTop - dBottom) / iOriginalHeight / listRows.Count;

            // Start creating smaller zoom versions by halving the number of images per row on each sublayer.
            int iImagesOnRowCount = listRows.Count / 2;
            while (0 < subLayerCount-- && 8 <= iImagesOnRowCount)
            {
                if (!m_bEnableRunningConversion)
                {
                    m_bRunningConversion = false;
                    return;
                }
                layerImages = new ImageLayerImages()
                    {
                        Left = dLeft,
                        Top = dTop,
                        Right = dRight,
                        Bottom = dBottom,
                        m_state = ImageLayerImages.State.ConvertingImagesToTextures
                    };
                // The sublayer is added before it is filled, so progress events can report its
                // index and the renderer can see it; its state keeps it from being taken as ready.
                m_listLayerInfo.Add(layerImages);
                UpdateImageLayerWithImages(layerImages, dLeft, dTop, dRight, dBottom, 
                    iOriginalWidth, iOriginalHeight, listRows, iImagesOnRowCount);

                // Same measure for the new grid: 1000 / 256 / 32 is about 0.12 for a 32-tile grid,
                // so coarser layers have larger values.
                layerImages.AveragePixelSize = (dTop - dBottom) / iOriginalHeight / iImagesOnRowCount;

                iImagesOnRowCount /= 2;
            }
            m_bRunningConversion = false;
        }

        /// <summary>
        /// Get the minimum and maximum values of the data.
        /// </summary>
        /// <param name="xMin">Minimum value on horizontal axis.</param>
        /// <param name="xMax">Maximum value on horizontal axis.</param>
        /// <param name="yMin">Minimum value on vertical axis.</param>
        /// <param name="yMax">Maximum value on vertical axis.</param>
        /// <returns>True if got value(s), false if no data to calculate values from.</returns>
        public bool GetMinMaxValues(out double xMin, out double xMax, out double yMin, out double yMax)
        {
            // Top level
            if (0 < m_listLayerInfo.Count)
            {
                // Bounds of the base layer, which also enclose every sublayer, since sublayers use
                // the same bounds.
                xMin = m_listLayerInfo[0].Left;
                xMax = m_listLayerInfo[0].Right;
                yMax = m_listLayerInfo[0].Top;
                yMin = m_listLayerInfo[0].Bottom;
                return true;
            }
            xMin = 0d;
            xMax = 0d;
            yMin = 0d;
            yMax = 0d;
            return false;
        }
        #endregion

        #region --- Declare private functions ---
        /// <summary>
        /// Linear search for the first row whose Y is within a quarter of sizeY; returns -1 when
        /// none matches, so the caller makes a new row.
        /// </summary>
        private int FindNearestRow(List<ImageDataOnRow> listRows, double positionY, double sizeY)
        {
            for (int i = 0; i < listRows.Count; i++)
            {
                if (Math.Abs(positionY - listRows[i].PositionY) <= sizeY / 4)
                {
                    return i;
                }
            }
            return -1;
        }

        internal bool IsTitleShownInLegendBox(out String titleText)
        {
            titleText = GetTitleText();
            return m_bShowInLegendBox;
        }

        internal string GetTitleText()
        {
            if (m_title == null)
            {
                return null;
            }
            return m_title.m_strTitleText;
        }

        /// <summary>
        /// Any previous title is disposed before the default "Layer" title replaces it.
        /// </summary>
        protected override void CreateTitle()
        {
            base.CreateTitle();
            if (m_title != null)
            {
                m_title.Dispose();
            }
            m_title = new SeriesTitle(this, FontUsage.ImageLayerTitle);
            m_title.m_strTitleText = "Layer";
            SetCurrentValue(TitleProperty, m_title);
            SetCurrentValue(TitleBase.TextProperty, m_title.m_strTitleText);
        }

        void SetTitle(SeriesTitle value)
        {
            SetTitle(ref m_title, value);
        }

        /// <summary>
        /// With palette optimization on, the arithmetic mean of the indices is used, which assumes
        /// colours change steadily with index: indices 10 and 13 give 11. Otherwise an averaged
        /// ARGB colour is matched to the nearest palette entry by squared distance, with the lowest
        /// index winning ties. Callers pass a non-empty list.
        /// </summary>
        private byte Average(ref List<byte> bytes, ref LRD.ColorRD[] aPalette)
        {
            if (m_bUseColorPaletteOptimization)
            {
                int sum = bytes[0];
                for (int i = 1; i < bytes.Count; i++)
                {
                    sum += bytes[i];
                }

                return (byte) (sum/bytes.Count);
            }
            int r = aPalette[bytes[0]].R;
            int g = aPalette[bytes[0]].G;
            int b = aPalette[bytes[0]].B;
            int a = aPalette[bytes[0]].A;

            for (int i = 1; i < bytes.Count; i++)
            {
                r += aPalette[bytes[i]].R;
                g += aPalette[bytes[i]].G;
                b += aPalette[bytes[i]].B;
                a += aPalette[bytes[i]].A;
            }

            int iClosestDistance = int.MaxValue;
            int iClosestIndex = 0;
            var colorAverage = new LRD.ColorRD((byte) (a/bytes.Count), (byte) (r/bytes.Count), (byte) (g/bytes.Count),
                                               (byte) (b/bytes.Count));
            for (int i = 0; i < aPalette.Length; i++)
            {
                // The squared distance peaks at 4 × 255², which is 260100 and well within int.
                int iDist = (aPalette[i].A - colorAverage.A)*(aPalette[i].A - colorAverage.A) +
                            (aPalette[i].R - colorAverage.R)*(aPalette[i].R - colorAverage.R) +
                            (aPalette[i].G - colorAverage.G)*(aPalette[i].G - colorAverage.G) +
                            (aPalette[i].B - colorAverage.B)*(aPalette[i].B - colorAverage.B);
                if (iDist < iClosestDistance)
                {
                    iClosestDistance = iDist;
                    iClosestIndex = i;
                }
            }

            return (byte) iClosestIndex;
        }

        /// <summary>
        /// Channel-wise integer mean, truncated: R values 10 and 13 give 11. The list must be
        /// non-empty.
        /// </summary>
        private LRD.ColorRD Average(List<LRD.ColorRD> colors)
        {
            int r = colors[0].R;
            int g = colors[0].G;
            int b = colors[0].B;
            int a = colors[0].A;

            for (int i = 1; i < colors.Count; i++)
            {
                r += colors[i].R;
                g += colors[i].G;
                b += colors[i].B;
                a += colors[i].A;
            }

            return new LRD.ColorRD((byte) (a/colors.Count), (byte) (r/colors.Count), (byte) (g/colors.Count),
                                   (byte) (b/colors.Count));
        }

        /// <summary>
        /// Fills one sublayer as an n by n grid over the given bounds. Each new tile has the pixel
        /// size of a base tile, and each of its pixels averages every source pixel inside its share
        /// of the world area. A 1000-unit span with n = 8 gives 125-unit tiles, and with 256-pixel
        /// tiles about 0.49 units per output pixel.
        /// </summary>
        private bool UpdateImageLayerWithImages(ImageLayerImages imageLayerImages, double left, double top,
                                                double right, double bottom,
                                                int imageWidth, int imageHeight, List<ImageDataOnRow> listRows,
                                                int imageCountPerNewImagePerRow)
        {
            // Bounds are normalized so that left is below right and top is above bottom.
            if (right < left)
            {
                LRE.Tools.Swap(ref left, ref right);
            }

            if (top < bottom)
            {
                LRE.Tools.Swap(ref top, ref bottom);
            }

            double dXRange = right - left;
            double dYRange = top - bottom;
            double dXRangeStep = dXRange / imageCountPerNewImagePerRow;
            double dYRangeStep = dYRange / imageCountPerNewImagePerRow;

            LRD.IBitmapData originalData = listRows[0].OriginalImageData[0].m_backBufferIdToBeReleased;
            LRD.SizeFloat originalImageSize = originalData.GetSize();
            double originalWidth = originalImageSize.Width;
            double originalHeight = originalImageSize.Height;
            int iImageWidth = (int) originalWidth;
            int iImageHeight = (int) originalHeight;
            int iByteCount = originalData.GetStride()*iImageHeight;
            LRD.ColorRD[] aPalette = originalData.GetPalette();
            // A palette means one index byte per pixel; without one, each pixel is four ARGB
            // bytes.
            int iByteCountPerPixel = aPalette == null ? 4 : 1;

            List<LayerImageData> listImageData = new List<LayerImageData>();
            double dSubStepX = dXRangeStep/originalWidth;
            double dSubStepY = dYRangeStep/originalHeight;
            int iTotalImagesCountPerLayer = 0;
            int iLayerIndex = m_listLayerInfo.IndexOf(imageLayerImages);
            imageLayerImages.m_state = ImageLayerImages.State.ConvertingImagesToTextures;

            // The outer loop runs over tile columns and the inner loop over the pixel columns of
            // one tile. The byte and colour lists are created per pixel column, so workers never
            // share them.
            Parallel.For(0, imageCountPerNewImagePerRow, (iCol, stateRow) =>
            {
                double dLeft = left + iCol * dXRangeStep;
                double dRight = dLeft + dXRangeStep;
                var stopwatch = new System.Diagnostics.Stopwatch();
                stopwatch.Start();
                for (int i = 0; i < imageCountPerNewImagePerRow; i++)
                {
                    LRD.IBitmapData newData;
                    double dTop = top - i * dYRangeStep;
                    double dBottom = dTop - dYRangeStep;
                    // Copy images inside this rectangle together to a big image.
                    byte[] aBitmap = new byte[iByteCount];
                    bool bFoundData = false;

                    Parallel.For(0, iImageWidth, (iX, stateWidth) =>
                    {
                        var bytes = new List<byte>(1000);
                        var colors = new List<LRD.ColorRD>(1000);
                        for (int j = 0; j < iImageHeight; j++)
                        {
                            if (!m_bEnableRunningConversion)
                            {
                                break;
                            }
                            byte c = 0;

                            LRD.ColorRD fullColor = LRD.ColorRD.Transparent;
                            bool bFoundColor = false;
                            double dX1 = dLeft + iX * dSubStepX;
                            double dY1 = dTop - j * dSubStepY;
                            if (iByteCountPerPixel == 1)
                            {
                                bytes.Clear();
                                if (GetColorsAt(listRows, dX1, dY1,
                                                dX1 + dSubStepX, dY1 - dSubStepY,
                                                bytes, null))
                                {
                                    c = Average(ref bytes, ref aPalette);
                                    bFoundColor = true;
                                }
                            }
                            else
                            {
                                colors.Clear();
                                if (GetColorsAt(listRows, dX1, dY1,
                                                dX1 + dSubStepX, dY1 - dSubStepY,
                                                null, colors))
                                {
                                    fullColor = Average(colors);
                                    bFoundColor = true;
                                }
                            }
                            // Output rows are imageWidth pixels long with no padding, matching the
                            // stride given to the new bitmap data below. Each inner iteration owns
                            // one pixel column x, so parallel writes into aBitmap never touch the
                            // same bytes.
                            int index = (iX + j * imageWidth) * iByteCountPerPixel;
                            if (bFoundColor)
                            {
                                // Only ever set to true, so any column that finds a pixel marks
                                // the whole tile as having data.
                                bFoundData = true;
                                if (4 == iByteCountPerPixel)
                                {
                                    fullColor.WriteToByteArray(aBitmap, index);
                                }
                            }
                            else
                            {
                                // No image to process, use default color.
                                c = (byte) m_iBaseColorIndex;
                            }
                            if (iByteCountPerPixel == 1)
                            {
                                aBitmap[index] = c;
                            }
                        }
                        if (!m_bEnableRunningConversion)
                        {
                            stateWidth.Break();
                        }
                    }
                    );
                    if (!m_bEnableRunningConversion)
                    {
                        stateRow.Break();
                    }
                    // Tiles with no source pixels at all are not added, so a sublayer may hold
                    // fewer than n by n tiles.
                    if (bFoundData)
                    {
                        newData = new LRE.BitmapDataBase(aBitmap, originalImageSize, imageWidth * iByteCountPerPixel)
                                  {
                                      m_palette = aPalette
                                  };
                        // Sublayer tiles are stored with their top-left corner in PositionX and
                        // PositionY, unlike base tiles, which are stored by centre. Render places
                        // tiles of layers above 0 by corner, so changing only one side shifts
                        // every coarse tile by half its size.
                        imageLayerImages.AddData(new LayerImageData(dLeft, dTop, dRight - dLeft, dTop - dBottom, null)
                                                 {
                                                     m_backBufferIdToBeReleased = newData,
                                                     m_imageId = -1
                                                 }
                            );
                        m_bRefreshDraw = true;
                        Interlocked.Increment(ref iTotalImagesCountPerLayer);
                    }
                    if (500 < stopwatch.ElapsedMilliseconds)
                    {
                        // This runs on the conversion thread inside parallel workers, so handlers
                        // are called off the UI thread and possibly from several threads at once.
                        // Each worker reports at most about every 500 ms.
                        if (ProgressEvent != null)
                        {
                            ProgressEvent(this,
                                          new ImageLayerProgressEventArgs
                                          {
                                              LayerIndex = iLayerIndex,
                                              LayerImageCount = imageLayerImages.m_imageData.Count,
                                              Finished = false
                                          });
                        }
                        stopwatch.Restart();
                    }
                }
                return;
            }
                );
            // On cancel the layer keeps the ConvertingImagesToTextures state and no finished event
            // is raised.
            if (!m_bEnableRunningConversion)
            {
                return false;
            }

            m_bRefreshDraw |= listImageData.Count > 0;
            // Marked finished only after all tiles are added, so RebuildDrawData can turn it into
            // TexturesConverted once every tile has a texture.
            imageLayerImages.m_state = ImageLayerImages.State.LoadingImagesFinished;
            if (ProgressEvent != null)
            {
                ProgressEvent(this,
                              new ImageLayerProgressEventArgs
                              {
                                  LayerIndex = iLayerIndex,
                                  LayerImageCount = imageLayerImages.m_imageData.Count,
                                  Finished = true
                              });
            } 
            return listImageData.Count > 0;
        }

        /// <summary>
        /// Collects every source pixel inside the world rectangle, either as palette indices into
        /// colors or as ARGB values into fullColors; exactly one list is passed. Returns false when
        /// nothing is found or conversion is disabled.
        /// </summary>
        private unsafe bool GetColorsAt(List<ImageDataOnRow> listRows, double left, double top,
            double right, double bottom, List<byte> colors,
            List<LRD.ColorRD> fullColors)
        {
            int iStartRow = -1;
            int iEndRow = listRows.Count - 1;
            // The loop leaves iStartRow at the last row scanned whose top edge is at or above the
            // query top. It stops at the first row whose bottom edge is at or below the query
            // bottom; when no row ends that low, iEndRow stays the last row. Row edges use the
            // height of the row's first image.
            for (int i = 0; i < listRows.Count; i++)
            {
                if (!m_bEnableRunningConversion)
                {
                    return false;
                }
                if (top <= listRows[i].PositionY + listRows[i].OriginalImageData[0].SizeY / 2)
                {
                    iStartRow = i;
                }
                if (listRows[i].PositionY - listRows[i].OriginalImageData[0].SizeY / 2 <= bottom)
                {
                    iEndRow = i;
                    break;
                }
            }
            if (iStartRow < 0)
            {
                return false;
            }

            for (int i = iStartRow; i <= iEndRow; i++)
            {
                for (int j = 0; j < listRows[i].OriginalImageData.Count; j++)
                {
                    LayerImageData id = listRows[i].OriginalImageData[j];
                    if (id.m_backBufferIdToBeReleased == null)
                    {
                        continue;
                    }
                    double dImageWidth = id.SizeX;
                    double dRight = id.PositionX + dImageWidth / 2;
                    // Images on a row are sorted by X, so images ending left of the rectangle are
                    // skipped and the first one starting right of it ends the row.
                    if (dRight < left)
                    {
                        continue;
                    }
                    double dLeft = id.PositionX - dImageWidth / 2;
                    if (right < dLeft)
                    {
                        break;
                    }
                    double dImageHeight = id.SizeY;
                    double dTop = id.PositionY + dImageHeight / 2;
                    double dBottom = id.PositionY - dImageHeight / 2;

                    // Calculate image coordinates that are within wanted range.
                    LRD.IBitmapData data = listRows[i].OriginalImageData[j].m_backBufferIdToBeReleased;
                    byte[] bitmap = data.GetData(false);
                    LRD.SizeFloat imageSize = data.GetSize();
                    int iStride = data.GetStride();
                    double dStepX = dImageWidth / imageSize.Width;
                    double dStepY = dImageHeight / imageSize.Height;
                    // Pixel ranges inside the image, with Y counted down from the image top. For
                    // an image 100 units wide and 200 pixels wide, one pixel is 0.5 units, so a
                    // query left edge 10 units inside starts at pixel 20.
                    int xCoordStart = dLeft < left ? (int) ((left - dLeft) / dStepX) : 0;
                    int yCoordStart = top < dTop ? (int) ((dTop - top) / dStepY) : 0;
                    int xCoordEnd = (int) (right < dRight ? ((right - dLeft) / dStepX) : imageSize.Width - 1);
                    int yCoordEnd = (int) (dBottom < bottom ? ((dTop - bottom) / dStepY) : imageSize.Height - 1);
                    // Clamp to the last pixel, since a query edge on or past the image edge maps
                    // to Width.
                    if (imageSize.Width <= xCoordEnd)
                    {
                        xCoordEnd = (int) (imageSize.Width - 1);
                    }
                    if (imageSize.Height <= yCoordEnd)
                    {
                        yCoordEnd = (int) (imageSize.Height - 1);
                    }

                    // Go through the image coordinates and gather colors or pixel colors.
                    for (int y = yCoordStart; y <= yCoordEnd; y++)
                    {
                        int iRowIndex = y*iStride;
                        for (int x = xCoordStart; x <= xCoordEnd; x++)
                        {
                            if (colors != null)
                            {
                                byte c = bitmap[x + iRowIndex];
                                colors.Add(c);
                            }
                            else if (fullColors != null)
                            {
                                // A 32-bit pixel is read as one int from the four bytes at x * 4
                                // in the row; fixed pins the array while the pointer is used.
                                fixed (byte* bPtr = &bitmap[x*4 + iRowIndex])
                                {
                                    int color = *((int*) bPtr);
                                    var c = LRD.ColorRD.FromArgb(color);

                                    fullColors.Add(c);
                                }
                            }

                            if (!m_bEnableRunningConversion)
                            {
                                return false;
                            }
                        }
                    }
                }
            }

            if (colors != null)
            {
                return 0 < colors.Count;
            }
            return fullColors != null && 0 < fullColors.Count;
        }

        private int GetRenderingLayer(bool ignoreState = true)
        {
            if (0 <= m_iRenderingLayer && 0 < m_listLayerInfo.Count)
            {
                if (m_iRenderingLayer < m_listLayerInfo.Count)
                {
                    return m_iRenderingLayer;
                }
                return m_iRenderingLayer - 1;
            }

            // Y-axis units per plot pixel. An axis range of 500 over a 500-pixel plot gives 1.0,
            // and the layer whose AveragePixelSize is closest wins, the first one on ties.
            double dVisualResolution = (m_axisY.m_dMaximum - m_axisY.m_dMinimum)/
                                       (m_Chart.rbixc - m_Chart.rbjfa - m_Chart.rbjey);

            // Starts at layer 0, so when ignoreState is false and no layer has textures ready,
            // layer 0 is used.
            int iRenderingLayer = 0;
            double dClosestResolutionDeltaY = double.MaxValue;
            for (int i = 0; i < m_listLayerInfo.Count; i++)
            {
                double dResolutionDeltaY = Math.Abs(m_listLayerInfo[i].AveragePixelSize - dVisualResolution);
                if (dResolutionDeltaY < dClosestResolutionDeltaY)
                {
                    if (ignoreState || m_listLayerInfo[i].m_state == ImageLayerImages.State.TexturesConverted)
                    {
                        dClosestResolutionDeltaY = dResolutionDeltaY;
                        iRenderingLayer = i;
                    }
                }
            }
            return iRenderingLayer;
        }

        internal void RebuildDrawData(LRE.IRenderingEngine engine)
        {
            int iRenderingLayer = GetRenderingLayer();
            if (0 <= iRenderingLayer && iRenderingLayer < m_listLayerInfo.Count)
            {
                if (m_listLayerInfo[iRenderingLayer].m_state == ImageLayerImages.State.ConvertingImagesToTextures ||
                    m_listLayerInfo[iRenderingLayer].m_state == ImageLayerImages.State.LoadingImages ||
                    m_listLayerInfo[iRenderingLayer].m_state == ImageLayerImages.State.LoadingImagesFinished)
                {
                    m_bRefreshDraw = false;
                    ImageLayerImages ili = m_listLayerInfo[iRenderingLayer];
                    List<LayerImageData> litd = ili.m_imageData;
                    int iCountLeft = litd.Count;
                    for (int i = 0; i < litd.Count; i++)
                    {
                        if (litd[i] != null)
                        {
                            if (litd[i].m_imageId < 0)
                            {
                                if (litd[i].m_backBufferIdToBeReleased != null)
                                {
                                    if (litd[i].m_backBufferIdToBeReleased.GetData(false) != null &&
                                        0 < litd[i].m_backBufferIdToBeReleased.GetSize().Width)
                                    {
                                        ili.m_imageData[i].m_imageId = engine.CreateTexture(
                                            ili.m_imageData[i].m_backBufferIdToBeReleased, 255);
                                    }
                                    iCountLeft--;
                                }
                            }
                            else
                            {
                                iCountLeft--;
                            }
                        }
                    }

                    // A tile counts as done when it has a texture, or when it has bitmap data even
                    // if that data was empty and no texture was made. The layer becomes
                    // TexturesConverted only when every tile is done and loading has finished, so
                    // a layer still in LoadingImages keeps being rebuilt as images arrive.
                    if (iCountLeft == 0)
                    {
                        if (ili.m_state == ImageLayerImages.State.LoadingImagesFinished ||
                            ili.m_state == ImageLayerImages.State.ConvertingImagesToTextures)
                        {
                            ili.m_state = ImageLayerImages.State.TexturesConverted;
                        }
                    }
                }
            }
        }

        internal void Render(LRE.IRenderingEngine engine)
        {
            if (m_listLayerInfo == null || m_listLayerInfo.Count < 1)
            {
                return;
            }

            // First choose ignoring texture state, so the layer that best fits the zoom gets its
            // textures built. Then choose again among layers whose textures are ready, which falls
            // back to layer 0, so a coarser layer appears only once it is complete.
            int iRenderingLayer = GetRenderingLayer();

            if (m_listLayerInfo[iRenderingLayer].m_state != ImageLayerImages.State.TexturesConverted)
            {
                RebuildDrawData(engine);
            }
            iRenderingLayer = GetRenderingLayer(false);

            if (iRenderingLayer == 0 && m_listLayerInfo[0].m_state != ImageLayerImages.State.TexturesConverted)
            {
                //!! Redraw this until layer is ready.
                m_Chart.rbixa = 1;
            }

            ImageLayerImages ili = m_listLayerInfo[iRenderingLayer];

            // Plot area in client pixels. Tiles wholly outside it are not drawn, and partly
            // visible ones are drawn whole.
            int iClipLeft = m_Chart.rbjex;
            int iClipRight = m_Chart.rbixd - m_Chart.rbjez;
            int iClipTop = m_Chart.rbjey;
            int iClipBottom = m_Chart.rbixc - m_Chart.rbjfa;

            bool dx9 = engine.GetDirectX() == 9;
            if (dx9)
            {
                engine.CurrentEffectSet(engine.LoadEffect(LRD.EffectFlags.BasicEffect, new[] {1, 0, 0, 0}));
                if (engine.CurrentEffectLoaded())
                {
                    engine.CurrentEffectSetTechnique("BasicEffect");
                    engine.CurrentEffectBegin();
                    // Orthographic projection with top 0 and bottom at the client height, so
                    // effect coordinates are client pixels with Y downward.
                    engine.CurrentEffectSetValue("WorldViewProjection",
                                                 SharpDX.Matrix.OrthoOffCenterLH(0, m_Chart.rbixd,
                                                                                 m_Chart.rbixc, 0, 0, 1));
                    engine.CurrentEffectSetValue("ShaderIndex", 23);
                    engine.CurrentEffectSetValue("VSShaderIndex", 8);
                }
            }
            else
            {
                // Change filters for shrinking and magnification to linear.
                engine.SetSamplerState(0, LRD.SamplerState.MinFilter, LRD.TextureFilter.Linear);
                engine.SetSamplerState(0, LRD.SamplerState.MagFilter, LRD.TextureFilter.Linear);
                engine.SetSamplerState(1, LRD.SamplerState.MinFilter, LRD.TextureFilter.Linear);
                engine.SetSamplerState(1, LRD.SamplerState.MagFilter, LRD.TextureFilter.Linear);
                // Change texture address to clamp, so gpu doesn't wrap pixels on image borders.
                engine.SetSamplerState(0, LRD.SamplerState.AddressU, LRD.TextureAddress.Clamp);
                engine.SetSamplerState(1, LRD.SamplerState.AddressU, LRD.TextureAddress.Clamp);
            }

            int iCount = ili.m_imageData.Count;
            for (int i = 0; i < iCount; i++)
            {
                // Tiles without a texture are skipped. A redraw is requested unless the tile's
                // bitmap data exists but is empty.
                if (ili.m_imageData[i].m_imageId < 0)
                {
                    if (ili.m_imageData[i].m_backBufferIdToBeReleased == null || 0 < ili.m_imageData[i].m_backBufferIdToBeReleased.GetSize().Width)
                    {
                        //!! Redraw this until layer is ready.
                        m_Chart.rbixa = 1;
                    }
                    continue;
                }

                int iX;
                int iY;
                int iWidth;
                int iHeight;
                // Layer 0 tiles are positioned by centre, so their edges are centre ± half size.
                // Sublayer tiles are positioned by top-left corner, so they extend SizeX to the
                // right and SizeY downward from the position.
                if (iRenderingLayer == 0)
                {
                    iX = MathRoutines.RoundToInt(m_axisX.ValueToCoordPx(
                        ili.m_imageData[i].PositionX - ili.m_imageData[i].SizeX/2, false));
                    iWidth = MathRoutines.RoundToInt(m_axisX.ValueToCoordPx(
                        ili.m_imageData[i].PositionX + ili.m_imageData[i].SizeX/2, false)) - iX;
                    iY = MathRoutines.RoundToInt(m_axisY.ValueToCoordNonDPI(
                        ili.m_imageData[i].PositionY + ili.m_imageData[i].SizeY/2));
                    iHeight = MathRoutines.RoundToInt(m_axisY.ValueToCoordNonDPI(
                        ili.m_imageData[i].PositionY - ili.m_imageData[i].SizeY/2)) - iY;
                }
                else
                {
                    iX = MathRoutines.RoundToInt(m_axisX.ValueToCoordPx(
                        ili.m_imageData[i].PositionX, false));
                    iWidth = MathRoutines.RoundToInt(m_axisX.ValueToCoordPx(
                        ili.m_imageData[i].PositionX + ili.m_imageData[i].SizeX, false)) - iX;
                    iY = MathRoutines.RoundToInt(m_axisY.ValueToCoordNonDPI(
                        ili.m_imageData[i].PositionY));
                    iHeight = MathRoutines.RoundToInt(m_axisY.ValueToCoordNonDPI(
                        ili.m_imageData[i].PositionY - ili.m_imageData[i].SizeY)) - iY;
                }

                if (iClipLeft <= iX + iWidth && iX <= iClipRight &&
                    iClipTop <= iY + iHeight && iY <= iClipBottom)
                {
                    if (dx9)
                    {
                        // The effect needs each tile's pixel size.
                        LRD.SizeFloat size = ili.m_imageData[i].m_backBufferIdToBeReleased.GetSize();
                        engine.CurrentEffectSetValue("Size",
                                                     new LRD.PointFloat(size.Width, size.Height));
                    }
                    engine.DrawTexture(ili.m_imageData[i].m_imageId, iX, iY, iWidth, iHeight);
                }
            }

            if (dx9)
            {
                engine.CurrentEffectEnd();
            }
        }

        protected override void Construct()
        {
            base.Construct();
            m_bVisible = true;
            m_renderingOrder = ImageLayerRenderingOrder.AfterAxisGrid;
            m_bRefreshDraw = true;

            m_bEnableRunningConversion = true;
            CreateTitle();

            InitializeFields();

            // Pushes the field values into the dependency properties; the changed callbacks then
            // find them equal and return. This makes AfterAxisGrid the starting rendering order,
            // although the property's registered default is BeforeAxisGrid.
            SetCurrentValue(RenderingOrderProperty, m_renderingOrder);
            SetCurrentValue(TitleProperty, m_title);
        }

        private void InitializeFields()
        {
            m_listLayerInfo = new List<ImageLayerImages>();
        }

        internal void CreateLegendBoxIconDrawData(int iconX, int iconY, int iconWidth, int iconHeight,
                                                  out LRD.PointFloat[] triangleCorners,
                                                  out LRD.ColorRD[] cornerColors)
        {
            // Four equal rectangles, each drawn as two triangles of three corners. One is centred
            // at the top, two sit side by side below it, and one at the bottom lines up with the
            // top one, with 2-pixel gaps. A 20 by 20 icon gives rectangles 8 wide and 4 high.
            int iRectWidth = (iconWidth - 4)/2;
            int iRectHeight = (iconHeight - 4)/4;
            LRD.ColorRD color = m_colorIconRectUI.ToColorRD();

            // iconY arrives as the icon's vertical centre and is turned into its top.
            iconY -= iconHeight/2;
            int iLeft = iconX + iconWidth/2 - iRectWidth/2;
            int iTop = iconY + 2;

            // 6 triangle corners are needed for one rectangle.
            triangleCorners = new LRD.PointFloat[24]; // 24 points (4 * 6 = number of rectangles * 6)
            cornerColors = new LRD.ColorRD[24]; // 24 colors (4 * 6 = number of rectangles * 6)

            // First rectangle
            int iRectIndex = 0;
            // First triangle.
            cornerColors[iRectIndex] = color;
            triangleCorners[iRectIndex++] = new LRD.PointFloat(iLeft, iTop);
            cornerColors[iRectIndex] = color;
            triangleCorners[iRectIndex++] = new LRD.PointFloat(iLeft, iTop + iRectHeight);
            cornerColors[iRectIndex] = color;
            triangleCorners[iRectIndex++] = new LRD.PointFloat(iLeft + iRectWidth, iTop);
            // Second triangle.
            cornerColors[iRectIndex] = color;
            triangleCorners[iRectIndex++] = new LRD.PointFloat(iLeft + iRectWidth, iTop);
            cornerColors[iRectIndex] = color;
            triangleCorners[iRectIndex++] = new LRD.PointFloat(iLeft, iTop + iRectHeight);
            cornerColors[iRectIndex] = color;
            triangleCorners[iRectIndex++] = new LRD.PointFloat(iLeft + iRectWidth, iTop + iRectHeight);

            // Second rectangle.
            int iRectLeft = iLeft - iRectWidth/2 - 1;
            iTop += iRectHeight + 2;
            // First triangle.
            cornerColors[iRectIndex] = color;
            triangleCorners[iRectIndex++] = new LRD.PointFloat(iRectLeft, iTop);
            cornerColors[iRectIndex] = color;
            triangleCorners[iRectIndex++] = new LRD.PointFloat(iRectLeft, iTop + iRectHeight);
            cornerColors[iRectIndex] = color;
            triangleCorners[iRectIndex++] = new LRD.PointFloat(iRectLeft + iRectWidth, iTop);
            // Second triangle.
            cornerColors[iRectIndex] = color;
            triangleCorners[iRectIndex++] = new LRD.PointFloat(iRectLeft + iRectWidth, iTop);
            cornerColors[iRectIndex] = color;
            triangleCorners[iRectIndex++] = new LRD.PointFloat(iRectLeft, iTop + iRectHeight);
            cornerColors[iRectIndex] = color;
            triangleCorners[iRectIndex++] = new LRD.PointFloat(iRectLeft + iRectWidth, iTop + iRectHeight);

            // Third rectangle.
            iRectLeft += iRectWidth + 2;
            // First triangle.
            cornerColors[iRectIndex] = color;
            triangleCorners[iRectIndex++] = new LRD.PointFloat(iRectLeft, iTop);
            cornerColors[iRectIndex] = color;
            triangleCorners[iRectIndex++] = new LRD.PointFloat(iRectLeft, iTop + iRectHeight);
            cornerColors[iRectIndex] = color;
            triangleCorners[iRectIndex++] = new LRD.PointFloat(iRectLeft + iRectWidth, iTop);
            // Second triangle.
            cornerColors[iRectIndex] = color;
            triangleCorners[iRectIndex++] = new LRD.PointFloat(iRectLeft + iRectWidth, iTop);
            cornerColors[iRectIndex] = color;
            triangleCorners[iRectIndex++] = new LRD.PointFloat(iRectLeft, iTop + iRectHeight);
            cornerColors[iRectIndex] = color;
            triangleCorners[iRectIndex++] = new LRD.PointFloat(iRectLeft + iRectWidth, iTop + iRectHeight);

            // Last indicator rectangle.
            iRectLeft = iLeft;
            iTop += iRectHeight + 2;
            // First triangle.
            cornerColors[iRectIndex] = color;
            triangleCorners[iRectIndex++] = new LRD.PointFloat(iRectLeft, iTop);
            cornerColors[iRectIndex] = color;
            triangleCorners[iRectIndex++] = new LRD.PointFloat(iRectLeft, iTop + iRectHeight);
            cornerColors[iRectIndex] = color;
            triangleCorners[iRectIndex++] = new LRD.PointFloat(iRectLeft + iRectWidth, iTop);
            // Second triangle.
            cornerColors[iRectIndex] = color;
            triangleCorners[iRectIndex++] = new LRD.PointFloat(iRectLeft + iRectWidth, iTop);
            cornerColors[iRectIndex] = color;
            triangleCorners[iRectIndex++] = new LRD.PointFloat(iRectLeft, iTop + iRectHeight);
            cornerColors[iRectIndex] = color;
            triangleCorners[iRectIndex++] = new LRD.PointFloat(iRectLeft + iRectWidth, iTop + iRectHeight);
        }

        internal override void FreeLegendBoxIconData()
        {
            base.FreeLegendBoxIconData();
            if (m_ddLegendBoxIcon != null)
            {
                m_ddLegendBoxIcon.Dispose();
                m_ddLegendBoxIcon = null;
            }
        }

        internal override void FreeDrawData(bool engineChanged = false)
        {
            base.FreeDrawData(engineChanged);
            if (engineChanged)
            {
                // Mark images as ConvertingImagesToTextures after DirectX change so that their textures are recreated.
                if (m_listLayerInfo != null)
                {
                    for (int i = 0; i < m_listLayerInfo.Count; i++)
                    {
                        if (m_listLayerInfo[i].m_state == ImageLayerImages.State.TexturesConverted)
                        {
                            m_listLayerInfo[i].m_state = ImageLayerImages.State.ConvertingImagesToTextures;
                        }
                        // After an engine change every texture index belongs to the old engine, so
                        // each is disposed and reset to -1, and RebuildDrawData then creates new
                        // ones.
                        for (int j = 0; j < m_listLayerInfo[i].m_imageData.Count; j++)
                        {
                            int iTexture = m_listLayerInfo[i].m_imageData[j].m_imageId;
                            if (0 <= iTexture)
                            {
                                m_Chart?.DisposeTexture(ref iTexture);
                                m_listLayerInfo[i].m_imageData[j].m_imageId = -1;
                            }
                        }
                    }
                }
                if (m_ddLegendBoxIcon != null)
                {
                    m_ddLegendBoxIcon.Dispose();
                    m_ddLegendBoxIcon = null;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_listLayerInfo != null)
                {
                    foreach (ImageLayerImages lim in m_listLayerInfo)
                    {
                        for (int i = 0; i < lim.m_imageData.Count; i++)
                        {
                            lim.m_imageData[i].Image = null;
                            lim.m_imageData[i].m_backBufferIdToBeReleased = null;
                            int iTexture = lim.m_imageData[i].m_imageId;
                            m_Chart?.DisposeTexture(ref iTexture);
                            lim.m_imageData[i].m_imageId = -1;
                        }
                        lim.m_imageData = null;
                    }
                }
            }
            // Set to null even when not disposing; later single-image adds then return early.
            m_listLayerInfo = null;
            base.Dispose(disposing);
        }

        [System.Runtime.Serialization.OnDeserialized]
        private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // The layer list is not serialized, so it is recreated empty after deserialization;
            // without this it stays null.
            InitializeFields();
        }

        public override string ToString()
        {
            return "";
        }

        public override void Clear()
        {
            // Textures are disposed first, while the tiles holding their indices still exist.
            // Clear also removes the base layer, so new images must be added before
            // EndAddingImages.
            FreeDrawData(true);
            m_listLayerInfo.Clear();
        }

        #region --- Clone functions ---
        /// <summary>
        /// CreateInstanceCore
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new ImageLayer();
        }
        #endregion
        #endregion
    }
}
