/*
 * Holds a chart layer of positioned bitmaps plus lower-resolution copies built from them, and
 * draws whichever copy best fits the current Y-axis zoom. m_listImageLayerWrappers keeps the
 * full-resolution images at index 0 and one wrapper per downsampled level after it, and entry 0's
 * bounds feed GetMinMaxValues. Images enter through either AddImageData overload. Sublayers are
 * built by ConvertImageToSubLayer, which averages the source pixels under each output pixel,
 * either directly or on a thread that EndAddingImages starts. At paint time RegisterLayerBitmaps
 * uploads textures for the chosen level, and Paint maps each image's world rectangle to screen
 * pixels and draws it.
 */
namespace ElvaRo.WPF.ChartingMVVM.SeriesXY
{
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Diagnostics;
  using System.Runtime.Serialization;
  using System.Text;
  using System.Threading;
  using System.Threading.Tasks;
  using System.Windows;
  using System.Windows.Media;
  using System.Windows.Media.Imaging;
  using ElvaRo.RenderingDefinitions;
  using ElvaRo.RenderingEngine;
  using ElvaRo.WPF.ChartingMVVM.Axes;
  using ElvaRo.WPF.ChartingMVVM.Titles;
  using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;

  /// <summary>
  /// ImageLayer contains images rendered at given position and size.
  /// </summary>
  [Serializable]
  [Description("ImageLayer contains images rendered at given position and size.")]
  public class ImageLayer : SeriesBaseXY
  {
    #region Internal fields

    /// <summary>
    /// Backing copy of RenderingOrder. Construct sets it to AfterAxisGrid and pushes that value
    /// into the property, so a new layer starts with AfterAxisGrid even though the registered
    /// default is BeforeAxisGrid.
    /// </summary>
    internal ImageLayerRenderingOrder m_renderingOrder;

    /// <summary>
    /// Read by GetClosestColorIndex on the conversion threads; when true, 8-bit sublayer pixels
    /// take the mean palette index instead of a nearest-color search.
    /// </summary>
    internal bool m_bUseColorPaletteOptimization;

    /// <summary>
    /// Kept in step with the Title property through SetTitle, and replaced by CreateTitle.
    /// </summary>
    internal SeriesTitle m_title;

    /// <summary>
    /// Assigned to the conversion thread only when EndAddingImages creates it, so a change affects
    /// threads started later, not one already running.
    /// </summary>
    internal ThreadPriority m_threadPriority = ThreadPriority.BelowNormal;

    /// <summary>
    /// A value of -1 lets FindRenderingLayer choose the level from the zoom; 0 or more forces that
    /// level.
    /// </summary>
    internal int m_iRenderingLayer = -1;

    internal Color m_colorIconRectUI = Colors.LightYellow;

    /// <summary>
    /// Smallest tiles-per-side count for which a sublayer is built. For example, 40 image rows give
    /// levels of 20 and 10 tiles per side, and the loop stops before building one of 5.
    /// </summary>
    private const int MINIMUM_LAYER_SIZE = 8;

    #endregion

    /// <summary>
    /// Indicates progress of ImageLayer conversion process.
    /// </summary>
    /// <param name="sender">Image layer.</param>
    /// <param name="e">Progress information.</param>
    [Description("The delegate to use for handlers that receive the ProgressEvent event.")]
    public delegate void ImageLayerConversionProgressEventHandler(object sender, ImageLayerProgressEventArgs e);

    #region Dependency properties

    /// <summary>
    /// Identifies the <see cref="UseColorPaletteOptimization"/> dependency property. 
    /// </summary>
    public static readonly DependencyProperty UseColorPaletteOptimizationProperty = ChartNode.RegisterDependencyProperty<bool, ImageLayer>(nameof(UseColorPaletteOptimization), false, (o, e) =>
    {
      ImageLayer node = (ImageLayer)o;
      bool val = (bool)e.NewValue;
      // Returning on an unchanged value avoids a redraw; each callback in this region stores the
      // new value in its backing field and then calls InvalidateChart.
      if (node.m_bUseColorPaletteOptimization == val)
      {
        return;
      }
      node.m_bUseColorPaletteOptimization = val;
      node.InvalidateChart(0u, null);
    });

    /// <summary>
    /// Identifies the <see cref="ConversionThreadPriority"/> dependency property. 
    /// </summary>
    public static readonly DependencyProperty ConversionThreadPriorityProperty = ChartNode.RegisterDependencyProperty<ThreadPriority, ImageLayer>(nameof(ConversionThreadPriority), ThreadPriority.BelowNormal, (o, e) =>
    {
      ImageLayer node = (ImageLayer)o;
      ThreadPriority val = (ThreadPriority)e.NewValue;
      if (node.m_threadPriority == val)
      {
        return;
      }
      node.m_threadPriority = val;
      node.InvalidateChart(0u, null);
    });

    /// <summary>
    /// Identifies the <see cref="RenderingLayer"/> dependency property. 
    /// </summary>
    public static readonly DependencyProperty RenderingLayerProperty = ChartNode.RegisterDependencyProperty<int, ImageLayer>(nameof(RenderingLayer), -1, (o, e) =>
    {
      ImageLayer node = (ImageLayer)o;
      int val = (int)e.NewValue;
      if (node.m_iRenderingLayer == val)
      {
        return;
      }
      node.m_iRenderingLayer = val;
      node.InvalidateChart(0u, null);
    });

    /// <summary>
    /// Identifies the <see cref="RenderingOrder"/> dependency property. 
    /// </summary>
    public static readonly DependencyProperty RenderingOrderProperty = ChartNode.RegisterDependencyProperty<ImageLayerRenderingOrder, ImageLayer>(nameof(RenderingOrder), ImageLayerRenderingOrder.BeforeAxisGrid, (o, e) =>
    {
      ImageLayer node = (ImageLayer)o;
      ImageLayerRenderingOrder val = (ImageLayerRenderingOrder)e.NewValue;
      if (node.m_renderingOrder == val)
      {
        return;
      }
      node.m_renderingOrder = val;
      node.InvalidateChart(0u, null);
    });

    /// <summary>
    /// Identifies the <see cref="Title"/> dependency property. 
    /// </summary>
    public static readonly DependencyProperty TitleProperty = ChartNode.RegisterDependencyProperty<SeriesTitle, ImageLayer>(nameof(Title), null, (o, e) =>
    {
      ImageLayer node = (ImageLayer)o;
      SeriesTitle value = (SeriesTitle)e.NewValue;
      // Titles are compared by reference, and the new one is stored through SetTitle rather than
      // by plain assignment.
      if (node.m_title == value)
      {
        return;
      }
      node.SetTitle(value);
      node.InvalidateChart(0u, null);
    });

    /// <summary>
    /// Identifies the <see cref="LegendBoxIconColor"/> dependency property. 
    /// </summary>
    public static readonly DependencyProperty LegendBoxIconColorProperty = ChartNode.RegisterDependencyProperty<Color, ImageLayer>(nameof(LegendBoxIconColor), Colors.LightYellow, (o, e) =>
    {
      ImageLayer node = (ImageLayer)o;
      Color val = (Color)e.NewValue;
      if (node.m_colorIconRectUI == val)
      {
        return;
      }
      node.m_colorIconRectUI = val;
      node.InvalidateChart(0u, null);
    });

    #endregion
    #region Public properties

    /// <summary>
    /// Get or set if assuming image palette colors to be increasing and so color selection can use palette index average instead of search for closest color based on average color calculation.
    /// </summary>
    [Description("Get or set if assuming image palette colors to be increasing and so color selection can use palette index average instead of search for closest color based on average color calculation.")]
    [DefaultValue(false)]
    public bool UseColorPaletteOptimization
    {
      get
      {
        // These getters read the dependency properties, while the drawing and conversion code
        // reads the m_ fields that the callbacks above keep in step.
        return (bool)GetValue(UseColorPaletteOptimizationProperty);
      }
      set
      {
        SetValue(UseColorPaletteOptimizationProperty, value);
      }
    }

    /// <summary>
    /// Get or set sublayer image conversion thread priority.
    /// </summary>
    [Description("Get or set sublayer image conversion thread priority.")]
    [DefaultValue(ThreadPriority.BelowNormal)]
    public ThreadPriority ConversionThreadPriority
    {
      get
      {
        return (ThreadPriority)GetValue(ConversionThreadPriorityProperty);
      }
      set
      {
        SetValue(ConversionThreadPriorityProperty, value);
      }
    }

    /// <summary>
    /// Get or set Rendering layer index. Use this to force certain sublayer images to be rendered instead of automatically derived sublayer. Restore automatic by setting this to -1.
    /// </summary>
    [Description("Get or set Rendering layer index. Use this to force certain sublayer images to be rendered instead of automatically derived sublayer. Restore automatic by setting this to -1.")]
    [DefaultValue(-1)]
    public int RenderingLayer
    {
      get
      {
        return (int)GetValue(RenderingLayerProperty);
      }
      set
      {
        SetValue(RenderingLayerProperty, value);
      }
    }

    /// <summary>
    /// Get or set rendering order. Affect whether layer is drawn before or after axis.
    /// </summary>
    [Description("Get or set rendering order. Affect whether layer is drawn before or after axis.")]
    public ImageLayerRenderingOrder RenderingOrder
    {
      get
      {
        return (ImageLayerRenderingOrder)GetValue(RenderingOrderProperty);
      }
      set
      {
        SetValue(RenderingOrderProperty, value);

      }
    }

    /// <summary>
    /// Get or set layer title.
    /// </summary>
    [Description("Get or set layer title.")]
    public SeriesTitle Title
    {
      get
      {

        return (SeriesTitle)GetValue(TitleProperty);
      }
      set
      {
        SetValue(TitleProperty, value);
      }
    }

    /// <summary>
    /// Get or set LegendBox icon color.
    /// </summary>
    [Description("Get or set LegendBox icon color.")]
    public Color LegendBoxIconColor
    {
      get
      {
        return (Color)GetValue(LegendBoxIconColorProperty);
      }
      set
      {
        SetValue(LegendBoxIconColorProperty, value);
      }
    }

    /// <summary>
    /// Indicates progress of ImageLayer conversion process.
    /// </summary>
    [Category("Chart")]
    [Description("Indicates progress of ImageLayer conversion process.")]
    [field: NonSerialized]
    public event ImageLayerConversionProgressEventHandler ProgressEvent;

    #endregion Public properties
    #region Private data

    /// <summary>
    /// Palette index written into 8-bit sublayer pixels that no source image covers;
    /// EndAddingImages sets it from baseColorIndex.
    /// </summary>
    [NonSerialized]//not all preparation can be serialized and for now its not considered to be important
    internal int m_iColorPaletteOptimizationIndex;

    [NonSerialized]//not all preparation can be serialized and for now its not considered to be important
    internal int m_iRenderingLayerValue;

    /// <summary>
    /// Index 0 is the full-resolution level and each later entry is a coarser level. The list is
    /// rebuilt empty after deserialization and set to null by Dispose.
    /// </summary>
    [NonSerialized]//not all preparation can be serialized and for now its not considered to be important
    internal List<ImageLayerWrapper> m_listImageLayerWrappers;

    /// <summary>
    /// Set by StartAddingImages and while the array overload of AddImageData runs; cleared when
    /// that overload finishes or stops early.
    /// </summary>
    [NonSerialized]//not all preparation can be serialized and for now its not considered to be important
    internal bool m_bAddingImages;

    /// <summary>
    /// Construct sets this to true. EnableSublayerConversion changes it, and the conversion loops
    /// on every worker thread check it repeatedly. When it is false at the check after bounds
    /// gathering, the array overload of AddImageData returns without adding the batch.
    /// </summary>
    [NonSerialized]//not all preparation can be serialized and for now its not considered to be important
    internal bool m_bAutomaticalSublayerConversionEnabled;

    /// <summary>
    /// Released by both FreeLegendBoxIconData and FreeDrawData(true).
    /// </summary>
    [NonSerialized]//not all preparation can be serialized and for now its not considered to be important
    internal global::ElvaRo.RenderingEngine.DrawData m_painterIconUI;

    #endregion

    #region Constructors/Desctructor

    /// <summary>
    /// Default constructor
    /// </summary>
    public ImageLayer()
        : this(null, null, null)
    {
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="owner">Parent node.</param>
    /// <param name="axisX">X axis.</param>
    /// <param name="axisY">Y axis.</param>
    public ImageLayer(IChartNode owner, AxisX axisX, AxisY axisY)
        : base(owner)
    {
      // The axes are stored before Construct runs, and Construct creates the title and the empty
      // wrapper list that both AddImageData overloads need.
      m_axisX = axisX;
      m_axisY = axisY;
      Construct();
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Internal method for sublayer conversion thread
    /// </summary>
    /// <param name="obj">ConvertThreadFuncParams</param>
    private void ConvertSubLayerThreadFunc(object obj)
    {
      // Runs on the thread started by EndAddingImages. The images in the array already have
      // m_regHolder set, so the array overload skips converting them again and goes straight to
      // grouping and building sublayers.
      ConvertThreadFuncParams param = (ConvertThreadFuncParams)obj;
      AddImageData(param.dataArray, param.subLayerCount);
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Call this function to enable adding multiple image data using separate thread. Add them using AddImageData method. End adding images by EndAddingImages method.
    /// </summary>
    public void StartAddingImages()
    {
      // This only sets the flag; images are still added one at a time through the single-image
      // AddImageData.
      m_bAddingImages = true;
    }

    /// <summary>
    /// Call this function to end adding images and give possibility to custimize optimization process.
    /// </summary>
    /// <param name="subLayerCount">Count of additional lower resolution images to be created.</param>
    /// <param name="baseColorIndex">Index of the color that will be used as default value in case when no image exists.</param>
    public void EndAddingImages(int subLayerCount, int baseColorIndex = 0)
    {
      // Indexes wrapper 0 directly, so at least one image must have been added first; otherwise
      // the list indexer throws.
      m_listImageLayerWrappers[0].m_status = ImageLayerWrapper.Status.Completed;
      m_iColorPaletteOptimizationIndex = baseColorIndex;
      if (ProgressEvent != null)
      {
        // Reports the full-resolution level as finished, with its image count, before any sublayer
        // work starts.
        ProgressEvent(this, new ImageLayerProgressEventArgs() { LayerIndex = 0, LayerImageCount = m_listImageLayerWrappers[0].m_images.Count, Finished = true });
      }
      // A count below 1 means no sublayers, so adding ends here without starting a thread.
      if (subLayerCount < 1)
      {
        m_bAddingImages = false;
        return;
      }
      // The flag stays raised while the background thread builds the sublayers; AddImageData
      // clears it at the end.
      m_bAddingImages = true;
      Thread convertSubLayerThread = new Thread(new ParameterizedThreadStart(ConvertSubLayerThreadFunc));
      convertSubLayerThread.Name = nameof(ConvertSubLayerThreadFunc);
      convertSubLayerThread.Priority = m_threadPriority;
      // The thread receives an array copy of the base list's references, so it works on a fixed
      // set even if more images are added afterwards.
      convertSubLayerThread.Start(new ConvertThreadFuncParams() { dataArray = m_listImageLayerWrappers[0].m_images.ToArray(), subLayerCount = subLayerCount });
    }

    /// <summary>
    /// Call this function to pause routine which converts sublayer images to lower resolutions and continue it later.
    /// </summary>
    /// <param name="enable">true - enable sublayer conversion, false - disable sublayer conversion.</param>
    public void EnableSublayerConversion(bool enable)
    {
      // Clearing the flag makes the conversion loops return at their next check of it.
      m_bAutomaticalSublayerConversionEnabled = enable;
    }

    /// <summary>
    /// Add one image to the base layer.
    /// </summary>
    /// <param name="imageData">Image with its position and size.</param>
    public void AddImageData(LayerImageData imageData)
    {
      // The WPF image is converted to the engine's bitmap form first. If that gives null, or the
      // wrapper list is null after Dispose, the image is dropped without notice.
      imageData.m_regHolder = ChartTools.BitmapToBaseProvider(imageData.Image);
      if (imageData.m_regHolder == null || m_listImageLayerWrappers == null)
      {
        return;
      }
      // After conversion only m_regHolder holds the pixels. An m_id of -1 means no texture exists
      // yet, which RegisterLayerBitmaps and Paint check for.
      imageData.Image = null;
      imageData.m_id = -1;
      // Positions are image centers, with Y growing upward. For example, PositionX 10 and SizeX 4
      // give left 8 and right 12, and PositionY 50 with SizeY 6 gives top 53 and bottom 47.
      double left = imageData.PositionX - imageData.SizeX / 2;
      double right = imageData.PositionX + imageData.SizeX / 2;
      double top = imageData.PositionY + imageData.SizeY / 2;
      double bottom = imageData.PositionY - imageData.SizeY / 2;
      int imageCount;
      // The lock covers creating the base wrapper and widening its bounds, so concurrent callers
      // cannot both create wrapper 0 or lose a bounds update.
      lock (m_listImageLayerWrappers)
      {
        ImageLayerWrapper wrapper;
        if (m_listImageLayerWrappers.Count < 1)
        {
          // The first image creates the base wrapper, whose bounds start as that image's own
          // rectangle.
          wrapper = new ImageLayerWrapper() { m_minx = left, m_maxx = right, m_maxy = top, m_miny = bottom };
          m_listImageLayerWrappers.Add(wrapper);
        }
        else
        {
          wrapper = m_listImageLayerWrappers[0];
          if (left < wrapper.m_minx)
          {
            wrapper.m_minx = left;
          }
          if (wrapper.m_maxx < right)
          {
            wrapper.m_maxx = right;
          }
          if (bottom < wrapper.m_miny)
          {
            wrapper.m_miny = bottom;
          }
          if (wrapper.m_maxy < top)
          {
            wrapper.m_maxy = top;
          }
          // Returning the status to Adding makes RegisterLayerBitmaps scan this level again, so
          // the new image, still at m_id -1, gets a texture even if the level was already
          // Uploaded.
          wrapper.m_status = ImageLayerWrapper.Status.Adding;
        }
        wrapper.AddImages(imageData);
      }
      imageCount = m_listImageLayerWrappers[0].m_images.Count;
      // With a handler attached, the event is raised and the method returns, so the every-50th
      // call below runs only when no handler is attached. LayerIndex is the index of the last
      // wrapper.
      if (ProgressEvent != null)
      {
        ProgressEvent(this, new ImageLayerProgressEventArgs() { LayerIndex = m_listImageLayerWrappers.Count - 1, LayerImageCount = m_listImageLayerWrappers[0].m_images.Count, Finished = false });
        return;
      }
      // Runs on image counts 50, 100, 150 and so on.
      if (imageCount % 50 == 0)
      {
        m_chart?._MessageCountDeploymentKeyUpdate();
      }
    }

    /// <summary>
    /// Add multiple images and create lower resolution sublayers of them.
    /// </summary>
    /// <param name="imageData">Images with their positions and sizes.</param>
    /// <param name="subLayerCount">Count of additional lower resolution layers to be created.</param>
    public void AddImageData(LayerImageData[] imageData, int subLayerCount)
    {
      // A count below 1 is raised to 1, so this overload always tries to build at least one
      // sublayer.
      if (subLayerCount < 1)
      {
        subLayerCount = 1;
      }
      m_bAddingImages = true;
      // Each bound starts at the opposite extreme, so the first image replaces all four.
      double minX = double.MaxValue;
      double maxY = double.MinValue;
      double maxX = double.MinValue;
      double minY = double.MaxValue;
      object boundsLock = new object();

      // Each worker keeps its own bounds tuple (Item1 min left, Item2 max top, Item3 max right,
      // Item4 min bottom). The tuples are merged once per worker in the final delegate, so the
      // shared values are not locked for every image.
      Parallel.For(0, imageData.Length,
        () => new Tuple<double, double, double, double>(double.MaxValue, double.MinValue, double.MinValue, double.MaxValue),
        (i, state, bounds) =>
        {
          // Images that already have a bitmap, such as those passed from EndAddingImages, are not
          // converted again.
          if (imageData[i].m_regHolder == null)
          {
            imageData[i].m_regHolder = ChartTools.BitmapToBaseProvider(imageData[i].Image);
            imageData[i].Image = null;
            imageData[i].m_id = -1;
          }
          double left = imageData[i].PositionX - imageData[i].SizeX / 2;
          double top = imageData[i].PositionY + imageData[i].SizeY / 2;
          double right = imageData[i].PositionX + imageData[i].SizeX / 2;
          double bottom = imageData[i].PositionY - imageData[i].SizeY / 2;
          if (left < bounds.Item1)
          {
            bounds = new Tuple<double, double, double, double>(left, bounds.Item2, bounds.Item3, bounds.Item4);
          }
          if (bounds.Item2 < top)
          {
            bounds = new Tuple<double, double, double, double>(bounds.Item1, top, bounds.Item3, bounds.Item4);
          }
          if (bounds.Item3 < right)
          {
            bounds = new Tuple<double, double, double, double>(bounds.Item1, bounds.Item2, right, bounds.Item4);
          }
          if (bottom < bounds.Item4)
          {
            bounds = new Tuple<double, double, double, double>(bounds.Item1, bounds.Item2, bounds.Item3, bottom);
          }
          if (!m_bAutomaticalSublayerConversionEnabled)
          {
            // Break lets iterations with lower indexes finish but starts no higher ones, and the
            // check after the loop then abandons the batch.
            state.Break();
          }
          return bounds;
        },
        bounds =>
        {
          // The final delegate runs on several threads, so merging into the shared bounds needs
          // the lock.
          lock (boundsLock)
          {
            if (bounds.Item1 < minX)
            {
              minX = bounds.Item1;
            }
            if (maxY < bounds.Item2)
            {
              maxY = bounds.Item2;
            }
            if (maxX < bounds.Item3)
            {
              maxX = bounds.Item3;
            }
            if (bounds.Item4 < minY)
            {
              minY = bounds.Item4;
            }
          }
        });

      // Conversion was switched off during bounds gathering, so the batch is not added.
      if (!m_bAutomaticalSublayerConversionEnabled)
      {
        m_bAddingImages = false;
        return;
      }

      // This wrapper collects the whole batch. It becomes the base level only when the list is
      // empty; otherwise just the base bounds are widened, and this wrapper is used only for the
      // row grouping below.
      ImageLayerWrapper wrapper = new ImageLayerWrapper() { m_minx = minX, m_maxy = maxY, m_maxx = maxX, m_miny = minY };
      wrapper.AddImages(imageData);
      if (m_listImageLayerWrappers.Count < 1)
      {
        m_listImageLayerWrappers.Add(wrapper);
      }
      else
      {
        if (minX < m_listImageLayerWrappers[0].m_minx)
        {
          m_listImageLayerWrappers[0].m_minx = minX;
        }
        if (m_listImageLayerWrappers[0].m_maxx < maxX)
        {
          m_listImageLayerWrappers[0].m_maxx = maxX;
        }
        if (minY < m_listImageLayerWrappers[0].m_miny)
        {
          m_listImageLayerWrappers[0].m_miny = minY;
        }
        if (m_listImageLayerWrappers[0].m_maxy < maxY)
        {
          m_listImageLayerWrappers[0].m_maxy = maxY;
        }
      }

      // Group images into rows by their Y position
      List<LayerImageGroup> rows = new List<LayerImageGroup>((int)Math.Sqrt(imageData.Length));
      // The list capacity assumes a roughly square grid, for example about 20 rows for 400 images.
      // A rowIndex of -1 forces a row search for the first image.
      int rowIndex = -1;
      for (int i = 0; i < wrapper.m_images.Count; i++)
      {
        LayerImageData image = wrapper.m_images[i];
        if (image == null)
        {
          continue;
        }
        // Consecutive images stay in the current row while their center is within a quarter of
        // their height of the row's Y. With SizeY 8 the tolerance is 2, so Y 101 joins row 100 but
        // Y 103 triggers a search and, failing that, a new row.
        if (rowIndex == -1 || image.SizeY / 4 < Math.Abs(image.PositionY - rows[rowIndex].Value))
        {
          rowIndex = SearchLayerPosition(rows, image.PositionY, image.SizeY);
          if (rowIndex < 0)
          {
            // A new row takes the Y of its first image as its Value, and later images are compared
            // against that value.
            rows.Add(new LayerImageGroup(10) { Value = image.PositionY });
            rowIndex = rows.Count - 1;
          }
        }
        rows[rowIndex].Images.Add(image);
      }
      for (int i = 0; i < rows.Count; i++)
      {
        // Rows are ordered left to right, which lets ConvertImageToLowerResolution stop scanning a
        // row once an image starts right of the target area.
        rows[i].Images.Sort((a, b) => a.PositionX < b.PositionX ? -1 : 1);
      }
      // Rows are ordered by descending Y, so index 0 is the top row, matching the top-down scan in
      // ConvertImageToLowerResolution.
      rows.Sort((a, b) =>
      {
        if (a.Value < b.Value)
        {
          return 1;
        }
        if (a.Value != b.Value)
        {
          return -1;
        }
        return 0;
      });

      // The pixel size of the first batch image is used as the pixel size of every sublayer tile.
      SizeFloat imageSize = wrapper.m_images[0].m_regHolder.GetSize();
      int width = (int)imageSize.Width;
      int height = (int)imageSize.Height;
      // World Y units covered per pixel row at this level. For example, a Y span of 1000,
      // 100-pixel-high images and 10 rows give 1000 / 100 / 10 = 1. FindRenderingLayer compares
      // this value with the zoom.
      wrapper.m_averageStepX = (maxY - minY) / height / rows.Count;

      // Each level is tileCount by tileCount tiles of the same pixel size, so halving tileCount
      // halves the resolution. Because of the post-decrement, a subLayerCount of 2 allows at most
      // two levels.
      int tileCount = rows.Count / 2;
      while ((0 < subLayerCount--) && (MINIMUM_LAYER_SIZE <= tileCount))
      {
        // Checked before each level so a disable request stops the build between levels as well as
        // inside them.
        if (!m_bAutomaticalSublayerConversionEnabled)
        {
          m_bAddingImages = false;
          return;
        }
        // The wrapper is appended before conversion so IndexOf gives its layer index for progress
        // events. RegisterLayerBitmaps also accepts the Converting status, so tiles can be
        // uploaded as they appear.
        wrapper = new ImageLayerWrapper() { m_minx = minX, m_maxy = maxY, m_maxx = maxX, m_miny = minY, m_status = ImageLayerWrapper.Status.Converting };
        m_listImageLayerWrappers.Add(wrapper);
        ConvertImageToSubLayer(wrapper, minX, maxY, maxX, minY, width, height, rows, tileCount);
        // With fewer tiles each pixel row covers more world units. For example, a span of 1000,
        // 100-pixel tiles and 5 tiles per side give 2.
        wrapper.m_averageStepX = (maxY - minY) / height / tileCount;
        // Next layer down
        tileCount /= 2;
      }
      // Reached after the last level or once tileCount falls below MINIMUM_LAYER_SIZE.
      m_bAddingImages = false;
    }

    #endregion Public methods

    /// <summary>
    /// Removes given node from the image layer list of the chart.
    /// </summary>
    /// <param name="node">Node to remove.</param>
    internal override void muegk(ChartNode node)
    {
      // Removal happens only when the owner disposed this layer and every link down to the view's
      // image layer list exists.
      if (m_bIsDisposedByOwner && m_owner != null && m_owner.Chart != null && m_owner.Chart.m_viewXY.m_listImageLayers != null)
      {
        m_owner.Chart.ViewXY.m_listImageLayers.Remove((ImageLayer)node);
      }
    }

    /// <summary>
    /// Get minimum and maximum image positions of the base layer.
    /// </summary>
    /// <param name="xMin">Minimum image position X.</param>
    /// <param name="xMax">Maximum image position X.</param>
    /// <param name="yMin">Minimum image position Y.</param>
    /// <param name="yMax">Maximum image position Y.</param>
    /// <returns><c>true</c> if data can be returned.</returns>
    public bool GetMinMaxValues(out double xMin, out double xMax, out double yMin, out double yMax)
    {
      // Reports the base level's outer image edges (center plus or minus half the size). With no
      // images it returns false and all four values are 0.
      if (0 < m_listImageLayerWrappers.Count)
      {
        xMin = m_listImageLayerWrappers[0].m_minx;
        xMax = m_listImageLayerWrappers[0].m_maxx;
        yMax = m_listImageLayerWrappers[0].m_maxy;
        yMin = m_listImageLayerWrappers[0].m_miny;
        return true;
      }
      xMin = xMax = yMin = yMax = 0;
      return false;
    }

    /// <summary>
    /// Linear search that returns the first row whose Y is within a quarter of the given height of
    /// y, or -1. For example, with height 8, y 98 matches a row at 100.
    /// </summary>
    private int SearchLayerPosition(List<LayerImageGroup> layers, double y, double height)
    {
      for (int i = 0; i < layers.Count; i++)
      {
        if (Math.Abs(y - layers[i].Value) <= height / 4)
        {
          return i;
        }
      }
      return -1;
    }

    #region Implementation of SeriesBaseXY

    /// <summary>
    /// The caption can be null when no title exists; visibility comes only from m_bShowInLegendBox.
    /// </summary>
    internal override bool IsTitleShownInLegendBox(out string getcaption)
    {
      getcaption = GetTitleText();
      return this.m_bShowInLegendBox;
    }

    internal override string GetTitleText()
    {
      if (m_title == null)
      {
        return null;
      }
      return m_title.m_strTitleText;
    }

    /// <summary>
    /// Any previous title is disposed before the replacement is created with its default text.
    /// </summary>
    protected override void CreateTitle()
    {
      base.CreateTitle();

      if (m_title != null)
      {
        m_title.Dispose();
      }

      m_title = new SeriesTitle(this, FontUsage.ImageLayerTitle);
      m_title.m_strTitleText = "ImageLayer1";
      // SetCurrentValue keeps any binding on the property. Because m_title already equals the new
      // title, the TitleProperty callback returns without calling SetTitle again.
      SetCurrentValue(TitleProperty, m_title);
      SetCurrentValue(TitleBase.TextProperty, m_title.m_strTitleText);
    }

    /// <summary>
    /// Goes through mtvbr rather than plain assignment.
    /// </summary>
    private void SetTitle(SeriesTitle xTitle)
    {
      mtvbr(ref m_title, xTitle);
    }
    #endregion

    /// <summary>
    /// Callers pass only non-empty lists, because ConvertImageToLowerResolution returns true only
    /// when it collected at least one value. The palette is not changed here.
    /// </summary>
    private byte GetClosestColorIndex(List<byte> colorIndexes, ref ColorRD[] palette)
    {
      if (m_bUseColorPaletteOptimization)
      { // Palette is in order of use order predictions
        // Integer mean of the indexes, truncated; for example 10, 12 and 15 give 37 / 3 = 12.
        int index = colorIndexes[0];
        for (int i = 1; i < colorIndexes.Count; i++)
        {
          index += colorIndexes[i];
        }
        return (byte)(index / colorIndexes.Count);
      }
      // Otherwise each ARGB channel is averaged over the looked-up palette colors. For example,
      // averaging black and white gives 127 in each of R, G and B.
      int totalR = palette[colorIndexes[0]].R;
      int totalG = palette[colorIndexes[0]].G;
      int totalB = palette[colorIndexes[0]].B;
      int totalA = palette[colorIndexes[0]].A;
      for (int i = 1; i < colorIndexes.Count; i++)
      {
        totalR += palette[colorIndexes[i]].R;
        totalG += palette[colorIndexes[i]].G;
        totalB += palette[colorIndexes[i]].B;
        totalA += palette[colorIndexes[i]].A;
      }
      // Squared ARGB distance to every palette entry. Only a strictly smaller distance replaces
      // the best, so ties keep the lowest index.
      int leastDistance = int.MaxValue;
      int leastDistanceIndex = 0;
      ColorRD avg = new ColorRD((byte)(totalA / colorIndexes.Count), (byte)(totalR / colorIndexes.Count), (byte)(totalG / colorIndexes.Count), (byte)(totalB / colorIndexes.Count));
      for (int i = 0; i < palette.Length; i++)
      {
        int difference = (palette[i].A - avg.A) * (palette[i].A - avg.A) + (palette[i].R - avg.R) * (palette[i].R - avg.R) + (palette[i].G - avg.G) * (palette[i].G - avg.G) + (palette[i].B - avg.B) * (palette[i].B - avg.B);
        if (difference < leastDistance)
        {
          leastDistance = difference;
          leastDistanceIndex = i;
        }
      }
      return (byte)leastDistanceIndex;
    }

    /// <summary>
    /// Truncating channel means; for example, R values 100 and 201 give 150.
    /// </summary>
    private ColorRD GetClosestColorArgb(List<ColorRD> colors)
    {
      int totalR = colors[0].R;
      int totalG = colors[0].G;
      int totalB = colors[0].B;
      int totalA = colors[0].A;
      for (int i = 1; i < colors.Count; i++)
      {
        totalR += colors[i].R;
        totalG += colors[i].G;
        totalB += colors[i].B;
        totalA += colors[i].A;
      }
      return new ColorRD((byte)(totalA / colors.Count), (byte)(totalR / colors.Count), (byte)(totalG / colors.Count), (byte)(totalB / colors.Count));
    }

    private bool ConvertImageToSubLayer(ImageLayerWrapper wrapper, double left, double top, double right, double bottom, int width, int height, List<LayerImageGroup> layers, int tileCount)
    {
      #region Get sublayer area to convert

      // The bounds are normalized so that left is at most right and top is at least bottom before
      // any sizes are computed.
      if (right < left)
      {
        ElvaRo.RenderingEngine.Tools.Swap(ref left, ref right);
      }
      if (top < bottom)
      {
        ElvaRo.RenderingEngine.Tools.Swap(ref top, ref bottom);
      }

      // Calculate scaling factors
      double originalWidth = right - left;
      double originalHeight = top - bottom;

      // The area is split into equal tiles; for example, a width of 1000 with 10 tiles per side
      // gives tiles 100 units wide.
      double tileWidth = originalWidth / tileCount;
      double tileHeight = originalHeight / tileCount;
      #endregion Get sublayer area to convert

      // Pixel size, stride, and palette all come from the first image of the top row, and every
      // tile uses that same format. A palette means one index byte per pixel; no palette means 4
      // bytes per pixel.
      IBitmapData firstBitmap = layers[0].Images[0].m_regHolder;
      SizeFloat imageSize = firstBitmap.GetSize();
      double imageWidth = imageSize.Width;
      double imageHeight = imageSize.Height;
      int pixelWidth = (int)imageWidth;
      int pixelHeight = (int)imageHeight;
      int bufferSize = firstBitmap.GetStride() * pixelHeight;
      ColorRD[] palette = firstBitmap.GetPalette();
      int bytesPerPixel = palette == null ? 4 : 1;
      // World units per output pixel; for example, a 100-unit tile of a 256-pixel image gives
      // about 0.39.
      double pixelSizeX = tileWidth / imageWidth;
      double pixelSizeY = tileHeight / imageHeight;
      int createdCount = 0;
      // Only used to label progress events.
      int layerIndex = m_listImageLayerWrappers.IndexOf(wrapper);
      wrapper.m_status = ImageLayerWrapper.Status.Converting;

      // The outer loop runs tile columns in parallel. Each column worker walks its tiles top to
      // bottom and keeps its own stopwatch for progress reporting.
      Parallel.For(0, tileCount, (xTile, tileState) =>
      {
        double tileLeft = left + xTile * tileWidth;
        double tileRight = tileLeft + tileWidth;
        Stopwatch stopwatch = new Stopwatch();
        stopwatch.Start();
        for (int yTile = 0; yTile < tileCount; yTile++)
        {
          double tileTop = top - yTile * tileHeight;
          double tileBottom = tileTop - tileHeight;
          // Each tile gets a fresh zeroed buffer of stride times height bytes.
          byte[] pixels = new byte[bufferSize];
          bool hasPixels = false;

          // Pixel columns also run in parallel. Each worker has its own index and color lists, so
          // the lists are not shared between threads, and hasPixels is only ever set to true.
          Parallel.For(0, pixelWidth, (xPixel, pixelState) =>
          {
            List<byte> indexes = new List<byte>(1000);
            List<ColorRD> argbs = new List<ColorRD>(1000);
            for (int yPixel = 0; yPixel < pixelHeight; yPixel++)
            {
              if (!m_bAutomaticalSublayerConversionEnabled)
              {
                break;
              }
              byte value = 0;
              ColorRD colorValue = ColorRD.Transparent;
              bool hasValue = false;
              // Each output pixel samples the world rectangle that starts at its top-left corner
              // and extends one pixel size right and down.
              double currentX = tileLeft + xPixel * pixelSizeX;
              double currentY = tileTop - yPixel * pixelSizeY;

              if (bytesPerPixel == 1)
              { // 8 bit with Color Palette:
                indexes.Clear();
                if (ConvertImageToLowerResolution(layers, currentX, currentY, currentX + pixelSizeX, currentY - pixelSizeY, indexes, null))
                {
                  value = GetClosestColorIndex(indexes, ref palette);
                  hasValue = true;
                }
              }
              else
              { // 32 bit Color as ARGB:
                argbs.Clear();
                if (ConvertImageToLowerResolution(layers, currentX, currentY, currentX + pixelSizeX, currentY - pixelSizeY, null, argbs))
                {
                  colorValue = GetClosestColorArgb(argbs);
                  hasValue = true;
                }
              }
              // Row-major offset that uses width, the first batch image's pixel width. For
              // example, xPixel 3 and yPixel 2 with width 256 and 4 bytes per pixel give (3 + 512)
              // × 4 = 2060.
              int dataIndex = (xPixel + yPixel * width) * bytesPerPixel;
              if (hasValue)
              {
                hasPixels = true;
                if (bytesPerPixel == 4)
                {
                  colorValue.WriteToByteArray(pixels, dataIndex);
                }
              }
              else
              {
                // In the 8-bit case, uncovered pixels get the base color index. In the 32-bit case
                // they stay as zero bytes.
                value = (byte)m_iColorPaletteOptimizationIndex;
              }
              if (bytesPerPixel == 1)
              {
                pixels[dataIndex] = value;
              }
            }
            if (!m_bAutomaticalSublayerConversionEnabled)
            {
              pixelState.Break();
            }
          });

          // Checked after each tile, so a disable request stops the column loop once the current
          // tile is done.
          if (!m_bAutomaticalSublayerConversionEnabled)
          {
            tileState.Break();
          }
          // Tiles with no covered pixel are not stored, so a level can have fewer than tileCount
          // squared images.
          if (hasPixels)
          {
            IBitmapData bitmap = new BitmapDataBase(pixels, imageSize, width * bytesPerPixel)
            { m_palette = palette };
            // The tile's left-top corner is stored as its position. Paint draws every level above
            // 0 from PositionX and PositionY as the corner, whereas base images use their center.
            wrapper.AddImages(new LayerImageData(tileLeft, tileTop, tileRight - tileLeft, tileTop - tileBottom, null)
            {
              m_regHolder = bitmap,
              m_id = -1
            });
            // Marks that new content exists for the next redraw.
            m_bRefreshDraw = true;
            Interlocked.Increment(ref createdCount);
          }
          // Progress is reported at most about every 500 ms per column worker.
          if (500L < stopwatch.ElapsedMilliseconds)
          {
            if (ProgressEvent != null)
            {
              ProgressEvent(this, new ImageLayerProgressEventArgs() { LayerIndex = layerIndex, LayerImageCount = wrapper.m_images.Count, Finished = false });
            }
            stopwatch.Restart();
          }
        }
      });

      // A stopped conversion returns false and leaves the wrapper in Converting.
      if (!m_bAutomaticalSublayerConversionEnabled)
      {
        return false;
      }
      // The wrapper is marked Completed, so RegisterLayerBitmaps can promote it to Uploaded once
      // all of its tiles have textures.
      this.m_bRefreshDraw |= (0 < createdCount);
      wrapper.m_status = ImageLayerWrapper.Status.Completed;
      if (ProgressEvent != null)
      {
        ProgressEvent(this, new ImageLayerProgressEventArgs() { LayerIndex = layerIndex, LayerImageCount = wrapper.m_images.Count, Finished = true });
      }
      return 0 < createdCount;
    }

    /// <summary>
    /// Calculate one pixel of a lower resolution version of the source images at given coordinates
    /// </summary>
    /// <param name="layers">Source image rows</param>
    /// <param name="left">Left X coordinate</param>
    /// <param name="top">Top Y coordinate</param>
    /// <param name="right">Right X coordinate</param>
    /// <param name="bottom">Bottom Y coordinate</param>
    /// <param name="indexes">Optional color index list to hold</param>
    /// <param name="argbs">Optional argb list to hold if colors</param>
    /// <returns>True if pixel has image in it</returns>
    private unsafe bool ConvertImageToLowerResolution(List<LayerImageGroup> layers, double left, double top, double right, double bottom, List<byte> indexes, List<ColorRD> argbs)
    {
      // Get index of row on top of the target area
      int firstLayer = -1;
      // lastLayer defaults to the bottom row. In the loop, firstLayer keeps moving down while a
      // row's top edge (using its first image's SizeY) reaches the area top. The loop stops at the
      // first row whose bottom edge reaches the area bottom. For example, rows at Y 100 and 90
      // with SizeY 10 and an area from 96 to 94 give rows 0 and 1.
      int lastLayer = layers.Count - 1;
      for (int i = 0; i < layers.Count; i++)
      {
        if (!m_bAutomaticalSublayerConversionEnabled)
        {
          return false;
        }
        if (top <= (layers[i].Value + (layers[i].Images[0].SizeY / 2)))
        {
          firstLayer = i;
        }
        if ((layers[i].Value - (layers[i].Images[0].SizeY / 2)) <= bottom)
        {
          lastLayer = i;
          break;
        }
      }
      // No row reaches the top of the area, so the pixel has no source.
      if (firstLayer < 0)
      {
        return false; // starts out of range
      }

      for (int j = firstLayer; j <= lastLayer; j++)
      {
        for (int i = 0; i < layers[j].Images.Count; i++)
        {
          LayerImageData currData = layers[j].Images[i];

          if (currData.m_regHolder == null)
          {
            continue;
          }
          double lsizeX = currData.SizeX;
          double lX2 = currData.PositionX + (lsizeX / 2);
          // Images that end left of the area are skipped. Because rows are sorted by X, the first
          // image starting right of the area ends the row.
          if (lX2 < left)
          {
            continue; // end before left
          }
          double lX1 = currData.PositionX - (lsizeX / 2);
          if (right < lX1)
          {
            break; // starts after right
          }
          double lsizeY = currData.SizeY;
          double lY2 = currData.PositionY + (lsizeY / 2);
          double lY1 = currData.PositionY - (lsizeY / 2);

          IBitmapData currMl = layers[j].Images[i].m_regHolder;
          byte[] currMlPixels = currMl.GetData(false);
          SizeFloat sourceSize = currMl.GetSize();
          int currMlStride = currMl.GetStride();
          // World units per source pixel. For example, an image from X 0 with SizeX 100 and 200
          // pixels gives 0.5, so an area from 10 to 11 covers source columns 20 through 22
          // inclusive.
          double xs = lsizeX / sourceSize.Width;
          double ys = lsizeY / sourceSize.Height;
          int xIndex = lX1 < left ? (int)((left - lX1) / xs) : 0;
          // Source rows count down from the image's top edge, because pixel row 0 is the top.
          int yIndex = lY2 > top ? (int)((lY2 - top) / ys) : 0;

          int end = (int)(right < lX2 ? (right - lX1) / xs : (sourceSize.Width - 1));
          int yEnd = (int)(lY1 < bottom ? (lY2 - bottom) / ys : (sourceSize.Height - 1));

          // End indexes are clamped to the last source column and row.
          if (sourceSize.Width <= end)
          {
            end = (int)(sourceSize.Width - 1);
          }
          if (sourceSize.Height <= yEnd)
          {
            yEnd = (int)(sourceSize.Height - 1);
          }

          for (int yIn = yIndex; yIn <= yEnd; yIn++)
          {
            // The stride gives the start of each source row.
            int yPixelPos = yIn * currMlStride;
            for (int xIn = xIndex; xIn <= end; xIn++)
            {
              if (indexes != null)
              {
                byte indexData = currMlPixels[xIn + yPixelPos];
                indexes.Add(indexData);
              }
              else if (argbs != null)
              {
                // The array is pinned so that four bytes can be read as one int and passed to
                // ColorRD.FromArgb.
                fixed (byte* pixelsPosition = &currMlPixels[(xIn * 4) + yPixelPos])
                {
                  ColorRD argbData = ColorRD.FromArgb(*(int*)pixelsPosition);
                  argbs.Add(argbData);
                }
              }
              // Checked for every source pixel so a disable request returns quickly even inside
              // large images.
              if (!m_bAutomaticalSublayerConversionEnabled)
              {
                return false;
              }
            }
          }
        }
      }
      // A pixel counts as covered only when at least one source value was collected.
      if (indexes != null)
      {
        return 0 < indexes.Count;
      }
      else if (argbs != null)
      {
        return 0 < argbs.Count;
      }
      else
      {
        return false;
      }
    }

    /// <summary>
    /// Chooses the level whose world units per row of pixels is closest to the current Y axis units
    /// per screen pixel. For example, a Y range of 1000 over a 500-pixel plot gives 2, so a level
    /// with m_averageStepX 2.1 beats one with 1. With includeNotUploaded false, only levels already on
    /// the GPU are considered, and the result falls back to 0.
    /// </summary>
    private int FindRenderingLayer(bool includeNotUploaded = true)
    {
      // A RenderingLayer value of 0 or more overrides the zoom-based choice whenever any wrapper
      // exists.
      if ((0 <= this.m_iRenderingLayer) && (0 < m_listImageLayerWrappers.Count))//forced entry
      {
        if (m_iRenderingLayer < m_listImageLayerWrappers.Count)
        {
          return m_iRenderingLayer;
        }
        return m_iRenderingLayer - 1;
      }

      // Calculate pixel resolution as axis ranges, its quick way to check width
      double axisRange = this.m_axisY.m_dMaximum - this.m_axisY.m_dMinimum;
      // The plot height is the client height minus the top and bottom margins.
      double pixelResolution = axisRange / (this.m_chart.m_iClientSizeH - m_chart.m_iMarginBottom - m_chart.m_iMarginTop);

      int imageLayerSufficientIndex = 0;
      double imageLayerSufficientDistance = double.MaxValue;

      for (int i = 0; i < m_listImageLayerWrappers.Count; i++)
      {
        double distance = Math.Abs(m_listImageLayerWrappers[i].m_averageStepX - pixelResolution);
        if (distance < imageLayerSufficientDistance)
        {
          // Only a strictly smaller distance wins, so ties keep the earlier, finer level. When
          // includeNotUploaded is false, a closer level that is not yet uploaded is passed over
          // and the search continues.
          if (includeNotUploaded || m_listImageLayerWrappers[i].m_status == ImageLayerWrapper.Status.Uploaded)
          {
            imageLayerSufficientDistance = distance;
            imageLayerSufficientIndex = i;
          }
        }
      }
      return imageLayerSufficientIndex;
    }

    internal void RegisterLayerBitmaps(IRenderingEngine renderingEngine)
    {
      // Uses the best level regardless of upload state, so the level that fits the zoom is the one
      // uploaded.
      int rendInterval = FindRenderingLayer(true);
      if (0 <= rendInterval && rendInterval < m_listImageLayerWrappers.Count)
      {
        ImageLayerWrapper.Status wrapperType = m_listImageLayerWrappers[rendInterval].m_status;
        // Uploaded levels are skipped, so nothing is rescanned until FreeDrawData or a new image
        // changes the status.
        if (wrapperType == ImageLayerWrapper.Status.Converting
            || wrapperType == ImageLayerWrapper.Status.Adding
            || wrapperType == ImageLayerWrapper.Status.Completed)
        {
          m_bRefreshDraw = false;
          // Get list
          ImageLayerWrapper wrapper = m_listImageLayerWrappers[rendInterval];
          List<LayerImageData> images = wrapper.m_images;
          // Counts down once for each image that already has a texture or has a bitmap to upload.
          // Null entries and images without a bitmap keep the count above zero, so the level is
          // not promoted.
          int missingbitmapCount = images.Count;
          for (int i = 0; i < images.Count; i++)
          {
            if (images[i] != null)
            {
              if (images[i].m_id < 0)
              {
                if (images[i].m_regHolder != null)
                {
                  // Bitmaps with no data or zero width count as handled but keep m_id -1, and
                  // Paint later skips them.
                  if (images[i].m_regHolder.GetData(false) != null && 0 < images[i].m_regHolder.GetSize().Width)
                  {
                    wrapper.m_images[i].m_id = renderingEngine.CreateTexture(wrapper.m_images[i].m_regHolder, 255);
                  }
                  missingbitmapCount--;
                }
              }
              else
              {
                missingbitmapCount--;
              }
            }
          }
          if (missingbitmapCount == 0)
          {
            // Adding levels are not promoted, so the base level keeps being rescanned while images
            // are still being added.
            if (wrapper.m_status == ImageLayerWrapper.Status.Completed || wrapper.m_status == ImageLayerWrapper.Status.Converting)
            {
              wrapper.m_status = ImageLayerWrapper.Status.Uploaded;
            }
          }
        }
      }
    }

    internal void Paint(IRenderingEngine renderingEngine)
    {
      // Nothing has been added yet, so there is nothing to draw.
      if (m_listImageLayerWrappers == null || m_listImageLayerWrappers.Count < 1)
      {
        return;
      }
      // Uploads the best-fitting level first, then picks the closest level that is already
      // uploaded for drawing. While a fine level is still uploading, a coarser uploaded one is
      // shown, falling back to 0.
      int rendInterval = FindRenderingLayer(true);
      if (m_listImageLayerWrappers[rendInterval].m_status != ImageLayerWrapper.Status.Uploaded)
      {
        RegisterLayerBitmaps(renderingEngine);
      }
      rendInterval = FindRenderingLayer(false);
      if (rendInterval == 0 && m_listImageLayerWrappers[0].m_status != ImageLayerWrapper.Status.Uploaded)
      {
        // The same chart field is set below when an image still lacks a texture.
        m_chart.m_iActiveEffectCount = 1;
      }

      // Get correct wrapper
      ImageLayerWrapper wrapper = m_listImageLayerWrappers[rendInterval];

      // Bounds of the data area in client pixels, used for culling.
      int areaLeft = m_chart.m_iMarginLeft;
      int areaRight = m_chart.m_iClientSizeW - m_chart.m_iMarginRight;
      int areaTop = m_chart.m_iMarginTop;
      int areaBottom = m_chart.m_iClientSizeH - m_chart.m_iMarginBottom;

      // When GetDirectX returns 9, drawing goes through the engine's effect. OrthoOffCenterLH maps
      // client pixels with y pointing down (left 0, right width, bottom height, top 0). The other
      // path sets linear filtering and clamped U addressing on samplers 0 and 1.
      bool isDirectX = renderingEngine.GetDirectX() == 9;
      if (isDirectX)
      {
        renderingEngine.CurrentEffectSet(renderingEngine.LoadEffect(EffectFlags.BasicEffect, new int[] { 1, 0, 0, 0 }));
        if (renderingEngine.CurrentEffectLoaded())
        {
          renderingEngine.CurrentEffectSetTechnique("BasicEffect");
          renderingEngine.CurrentEffectBegin();
          renderingEngine.CurrentEffectSetValue("WorldViewProjection", SharpDX.Matrix.OrthoOffCenterLH(0f, m_chart.m_iClientSizeW, m_chart.m_iClientSizeH, 0f, 0f, 1f));
          renderingEngine.CurrentEffectSetValue("ShaderIndex", 23);
          renderingEngine.CurrentEffectSetValue("VSShaderIndex", 8);
        }
      }
      else
      {
        renderingEngine.SetSamplerState(0, SamplerState.MinFilter, TextureFilter.Linear);
        renderingEngine.SetSamplerState(0, SamplerState.MagFilter, TextureFilter.Linear);
        renderingEngine.SetSamplerState(1, SamplerState.MinFilter, TextureFilter.Linear);
        renderingEngine.SetSamplerState(1, SamplerState.MagFilter, TextureFilter.Linear);
        renderingEngine.SetSamplerState(0, SamplerState.AddressU, TextureAddress.Clamp);
        renderingEngine.SetSamplerState(1, SamplerState.AddressU, TextureAddress.Clamp);
      }

      List<LayerImageData> imageData = wrapper.m_images;

      int iCount = imageData.Count;

      #region Draw new images

      // Each image of the chosen level is converted to a screen rectangle, culled against the data
      // area, and drawn as a texture.
      for (int iDL = 0; iDL < iCount; iDL++)
      {
        // Image not registered yet
        if (imageData[iDL].m_id < 0)
        {
          // Images still waiting for a texture are skipped. The chart field is set unless the
          // image has a bitmap of zero width.
          if (imageData[iDL].m_regHolder == null || 0 < imageData[iDL].m_regHolder.GetSize().Width)
          {
            m_chart.m_iActiveEffectCount = 1;
          }
          continue;
        }
        int left;
        int top;
        int width;
        int height;
        // Base images are positioned by center, so half the size is taken on each side; for
        // example, X 10 and SizeX 4 map from 8 to 12. Sublayer tiles are positioned by their
        // left-top corner.
        if (rendInterval == 0)
        {
          left = MathRoutines.RoundToInt(m_axisX.mtyav(imageData[iDL].PositionX - (imageData[iDL].SizeX / 2), false, null));
          width = MathRoutines.RoundToInt(m_axisX.mtyav(imageData[iDL].PositionX + imageData[iDL].SizeX / 2, false, null)) - left;

          top = MathRoutines.RoundToInt(m_axisY.ValueToCoordNonDPI(imageData[iDL].PositionY + imageData[iDL].SizeY / 2));
          height = MathRoutines.RoundToInt(m_axisY.ValueToCoordNonDPI(imageData[iDL].PositionY - imageData[iDL].SizeY / 2)) - top;
        }
        else
        {
          left = MathRoutines.RoundToInt(m_axisX.mtyav(imageData[iDL].PositionX, false, null));
          width = MathRoutines.RoundToInt(m_axisX.mtyav(imageData[iDL].PositionX + imageData[iDL].SizeX, false, null)) - left;

          top = MathRoutines.RoundToInt(m_axisY.ValueToCoordNonDPI(imageData[iDL].PositionY));
          height = MathRoutines.RoundToInt(m_axisY.ValueToCoordNonDPI(imageData[iDL].PositionY - imageData[iDL].SizeY)) - top;

        }
        // Check width negativity
        if (width < 0)
        {
          // Images lying entirely outside the data area are skipped. A negative width or height
          // arises when an axis maps larger values to smaller pixel coordinates.
          if ((left - width) < areaLeft || areaRight < (left + width))
          {
            continue; // Outside data area
          }
        }
        else
        {
          if ((left + width) < areaLeft || areaRight < left)
          {
            continue; // Outside data area
          }
        }
        // Check height negativity
        if (height < 0)
        {
          if ((top - height) < areaTop || areaBottom < (top + height))
          {
            continue; // Outside data area
          }
        }
        else
        {
          if ((top + height) < areaTop || areaBottom < top)
          {
            continue; // Outside data area
          }
        }

        if (isDirectX)
        {
          // The DirectX path also gives the effect the texture's pixel size.
          SizeFloat imageSize = imageData[iDL].m_regHolder.GetSize();
          renderingEngine.CurrentEffectSetValue("Size", new ElvaRo.RenderingDefinitions.PointFloat(imageSize.Width, imageSize.Height));
        }
        renderingEngine.DrawTexture(imageData[iDL].m_id, left, top, width, height);
      }// End of for loop going trough all images

      if (isDirectX)
      {
        // Closes the effect begun before the loop.
        renderingEngine.CurrentEffectEnd();
      }
      #endregion
    }

    protected override void Construct()
    {
      // The base setup runs first. The fields are then set and the title and empty wrapper list
      // are created, and finally SetCurrentValue copies the fields into their dependency
      // properties without breaking bindings.
      base.Construct();
      m_bVisible = true;
      m_renderingOrder = ImageLayerRenderingOrder.AfterAxisGrid;
      m_bRefreshDraw = true;
      m_bAutomaticalSublayerConversionEnabled = true;
      CreateTitle();
      CreateWrapperList();
      SetCurrentValue(SeriesBaseXY.VisibleProperty, m_bVisible);
      SetCurrentValue(RenderingOrderProperty, m_renderingOrder);
      SetCurrentValue(TitleProperty, m_title);
    }

    private void CreateWrapperList()
    {
      m_listImageLayerWrappers = new List<ImageLayerWrapper>();
    }


    internal override void FreeLegendBoxIconData()
    {
      // Disposes the icon drawing data after the base class frees its own.
      base.FreeLegendBoxIconData();

      if (m_painterIconUI != null)
      {
        m_painterIconUI.Dispose();
        m_painterIconUI = null;
      }
    }

    /// <summary>
    /// Free up any memory and GPU resources taken by series.
    /// </summary>
    /// <param name="dataToo">Indicates if only UI memory should be freed (false value) or also data memory (true value)</param>
    internal override void FreeDrawData(bool dataToo = false)
    {
      // Without dataToo only the base class frees its data. With it, every texture is released and
      // every image is reset to m_id -1, while the bitmaps in m_regHolder stay.
      base.FreeDrawData(dataToo);

      if (dataToo)
      {
        if (m_listImageLayerWrappers != null)
        {
          for (int i = 0; i < m_listImageLayerWrappers.Count; i++)
          {
            if (m_listImageLayerWrappers[i].m_status == ImageLayerWrapper.Status.Uploaded)
            {
              // Uploaded levels are demoted to Converting, so the next Paint registers their
              // textures again from the retained bitmaps.
              m_listImageLayerWrappers[i].m_status = ImageLayerWrapper.Status.Converting;
            }
            for (int j = 0; j < m_listImageLayerWrappers[i].m_images.Count; j++)
            {
              int bitmapIndex = m_listImageLayerWrappers[i].m_images[j].m_id;
              if (0 <= bitmapIndex)
              {
                if (m_chart != null)
                {
                  // The texture is released through the chart, and m_id is reset separately below.
                  ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(m_chart, ref bitmapIndex);
                }

                m_listImageLayerWrappers[i].m_images[j].m_id = -1;
              }
            }
          }
        }
        if (m_painterIconUI != null)
        {
          m_painterIconUI.Dispose();
          m_painterIconUI = null;
        }
      }
    }

    #region Destructor

    /// <summary>
    /// Destructor
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      // With disposing true, pixel holders and textures are released and each wrapper's image list
      // is set to null. In every case the title and wrapper list references are then cleared,
      // which makes the single-image AddImageData return early.
      if (disposing)
      {
        if (m_listImageLayerWrappers != null)
        {
          foreach (ImageLayerWrapper imageLayerWrapper in this.m_listImageLayerWrappers)
          {
            for (int j = 0; j < imageLayerWrapper.m_images.Count; j++)
            {
              imageLayerWrapper.m_images[j].Image = null;
              imageLayerWrapper.m_images[j].m_regHolder = null;
              int bitmapIndex = imageLayerWrapper.m_images[j].m_id;
              if (m_chart != null)
              {
                ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(m_chart, ref bitmapIndex);
              }
              imageLayerWrapper.m_images[j].m_id = -1;
            }
            imageLayerWrapper.m_images = null;
          }
        }

        if (this.m_title != null)
        {
          this.m_title.Dispose();
        }
      }
      this.m_title = null;
      this.m_listImageLayerWrappers = null;

      base.Dispose(disposing);
    }
    #endregion Destructor

    /// <summary>
    /// Internal method for deserialization
    /// </summary>
    /// <param name="context">Serialization context</param>
    [OnDeserialized]
    private void OnDeserializedMethod(StreamingContext context)
    {
      // The wrapper list is not serialized, so it is rebuilt empty and no image data is restored.
      CreateWrapperList();
    }

    /// <summary>
    /// Get string representation of ImageLayer
    /// </summary>
    /// <returns>ImageLayer as string.</returns>
    public override string ToString()
    {
      StringBuilder buf = new StringBuilder();
      return buf.ToString();
    }

    /// <summary>
    /// Clear all image data and free GPU resources.
    /// </summary>
    public override void Clear()
    {
      // Textures are released while the list still holds their ids. Emptying the list then makes
      // GetMinMaxValues return false and Paint draw nothing.
      FreeDrawData(true);
      this.m_listImageLayerWrappers.Clear();
    }

    protected override System.Windows.Freezable CreateInstanceCore()
    {
      // Freezable cloning creates the copy through the default constructor, with no owner or axes.
      return new ImageLayer();
    }
  }
}
