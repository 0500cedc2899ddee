/*
 * Sets up the chart control's shared static state and its WPF registration, and gives it a
 * parameterless constructor. The static constructor runs once, before the type is first used. It
 * fills in static defaults and registers the dependency properties, each with its own change
 * callback. It also registers two bubbling mouse routed events and hooks Width and Height changes
 * to ChartPropertiesChanged. The TransformChanged event keeps its handlers in the field amxdm,
 * updated by lock-free compare-and-swap loops, so several threads can subscribe or unsubscribe at
 * once.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;

using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.ChartingMVVM
{
  /// <summary>Chart control.</summary>
  public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable, IComponentConnector
  {
    /// <summary>
    /// Internal event with custom accessors, so subscribers are stored in amxdm rather than in a
    /// compiler-generated field.
    /// </summary>
    internal event TransformChangedEvent TransformChanged
    {
      add
      {
        // Take a snapshot of the current handler list; each pass of the loop builds a new list
        // from this snapshot.
        TransformChangedEvent transformChangedEvent = this.amxdm;
        TransformChangedEvent transformChangedEvent2;
        do
        {
          transformChangedEvent2 = transformChangedEvent;
          // Delegate.Combine returns a new delegate and leaves the snapshot unchanged; if the
          // snapshot is null, the result is just value.
          TransformChangedEvent value2 = (TransformChangedEvent)Delegate.Combine(transformChangedEvent2, value);
          // CompareExchange writes value2 only if amxdm still holds the snapshot, and returns what
          // amxdm held. If another thread changed it in between, the returned value differs, and
          // the loop retries from that newer list.
          transformChangedEvent = Interlocked.CompareExchange(ref this.amxdm, value2, transformChangedEvent2);
        }
        while ((object)transformChangedEvent != transformChangedEvent2);
      }
      remove
      {
        // Same snapshot-and-retry pattern as add, so a concurrent add or remove is never lost.
        TransformChangedEvent transformChangedEvent = this.amxdm;
        TransformChangedEvent transformChangedEvent2;
        do
        {
          transformChangedEvent2 = transformChangedEvent;
          // Delegate.Remove removes the last occurrence of value's invocation list. If value is
          // not subscribed, the snapshot comes back unchanged, and removing the only handler gives
          // null.
          TransformChangedEvent value2 = (TransformChangedEvent)Delegate.Remove(transformChangedEvent2, value);
          transformChangedEvent = Interlocked.CompareExchange(ref this.amxdm, value2, transformChangedEvent2);
        }
        while ((object)transformChangedEvent != transformChangedEvent2);
      }
    }

    /// <summary>
    /// Runs once per AppDomain before any instance or static member is used, so every registration
    /// below exists before the first chart is built.
    /// </summary>
    static LightningChart()
    {
      LightningChart.LC_NAME = "LightningChartV11_WPF_MVVM";
      LightningChart.m_KeyDebugZoom = ElvaRo.Common.InternalEnums.ModKeys.Alt;
      LightningChart.m_iEngineInitFailCountLimit = 10;
      // These two strings are stored as given and are not interpreted here.
      LightningChart.m_strEngineErrorMsg = "{c51ee76b-aa81-4b32-a2bb-4cc48bf62d91}";
      LightningChart.m_strLimitedFrameRate = "{2825d85d-b13a-41a5-bfd6-cb9d39b49caa}";
      LightningChart.ShcoreDLL = IntPtr.Zero;
      // Five colors in spectrum order, from red to violet.
      LightningChart.ColorSpectrumArray = new ColorRD[5]
      {
        ColorRD.Red,
        ColorRD.Yellow,
        ColorRD.Green,
        ColorRD.Blue,
        ColorRD.Violet
      };
      // Alpha 200 of 255 makes the hint text about 78% opaque (200/255 ≈ 0.78).
      LightningChart.m_colorHintText = ColorRD.FromArgb(200, 247, 194, 0);
      LightningChart.m_fTriangleEdgeInc = 1f;
      LightningChart.m_iLicenseProblemFrameInterval = 800;
      LightningChart.m_iLicenseProblemLimitType = ElvaRo.Common.InternalEnums.FRLimitTypesInt.AsyncTimer;
      // The created, disposed and total chart counters all start at zero and are shared by every
      // chart instance.
      LightningChart.m_iCreatedChartsCount = 0;
      LightningChart.m_iDisposedChartsCount = 0;
      LightningChart.m_iTotalChartCount = 0;
      LightningChart.m_iSetDeploymentKeyCount = 0;
      LightningChart.m_iSetUwpDeveloperKeyCount = 0;
      LightningChart.m_iMaxRenderingGap = 4000;
      LightningChart.TotalChartCountChanged = null;
      // Empty key, no pending change, and one lock object shared across all instances to guard the
      // deployment key fields.
      LightningChart.DeploymentKey = string.Empty;
      LightningChart.HasDeploymentKeyChanged = false;
      LightningChart.DeploymentKeyLock = new object();
      // Each Register call gives the property name, value type, owner type, default value and
      // change callback. ColorTheme defaults to Dark, and changes are handled by
      // OnColorThemeChanged. Registering the same name twice for one owner throws, which is why
      // this happens only in the static constructor.
      LightningChart.ColorThemeProperty = DependencyProperty.Register("ColorTheme", typeof (ColorTheme), typeof (LightningChart), new PropertyMetadata((object) ColorTheme.Dark, new PropertyChangedCallback(LightningChart.OnColorThemeChanged)));
      LightningChart.ChartNameProperty = DependencyProperty.Register("ChartName", typeof (string), typeof (LightningChart), new PropertyMetadata((object) null, new PropertyChangedCallback(LightningChart.OnChartNameChanged)));
      LightningChart.BackgroundProperty = DependencyProperty.Register("Background", typeof (Brush), typeof (LightningChart), new PropertyMetadata((object) null, new PropertyChangedCallback(LightningChart.OnChartBackgroundChanged)));
      LightningChart.HorizontalScrollBarsProperty = DependencyProperty.Register("HorizontalScrollBars", typeof (HorizontalScrollBarCollection), typeof (LightningChart), new PropertyMetadata((object) null, new PropertyChangedCallback(LightningChart.OnHorizontalScrollBarCollectionChanged)));
      LightningChart.VerticalScrollBarsProperty = DependencyProperty.Register("VerticalScrollBars", typeof (VerticalScrollBarCollection), typeof (LightningChart), new PropertyMetadata((object) null, new PropertyChangedCallback(LightningChart.OnVerticalScrollBarCollectionChanged)));
      LightningChart.ChartManagerProperty = DependencyProperty.Register("ChartManager", typeof (ElvaRo.WPF.ChartingMVVM.ChartManager.ChartManager), typeof (LightningChart), new PropertyMetadata((object) null, new PropertyChangedCallback(LightningChart.OnChartManagerChanged)));
      // nameof(ChartBackground) resolves to "ChartBackground". This property is separate from the
      // Brush-typed Background registered above.
      LightningChart.ChartBackgroundProperty = DependencyProperty.Register(nameof (ChartBackground), typeof (Fill), typeof (LightningChart), new PropertyMetadata((object) null, new PropertyChangedCallback(LightningChart.OnChartBackgroundFillChanged)));
      LightningChart.TitleProperty = DependencyProperty.Register("Title", typeof (ElvaRo.WPF.ChartingMVVM.Titles.ChartTitle), typeof (LightningChart), new PropertyMetadata((object) null, new PropertyChangedCallback(LightningChart.OnChartTitleChanged)));
      LightningChart.View3DProperty = DependencyProperty.Register("View3D", typeof (ElvaRo.WPF.ChartingMVVM.Views.View3D.View3D), typeof (LightningChart), new PropertyMetadata((object) null, new PropertyChangedCallback(LightningChart.OnView3DChanged)));
      LightningChart.ViewXYProperty = DependencyProperty.Register("ViewXY", typeof (ElvaRo.WPF.ChartingMVVM.Views.ViewXY.ViewXY), typeof (LightningChart), new PropertyMetadata((object) null, new PropertyChangedCallback(LightningChart.OnViewXYChanged)));
      LightningChart.ViewPolarProperty = DependencyProperty.Register("ViewPolar", typeof (ElvaRo.WPF.ChartingMVVM.Views.ViewPolar.ViewPolar), typeof (LightningChart), new PropertyMetadata((object) null, new PropertyChangedCallback(LightningChart.OnViewPolarChanged)));
      LightningChart.ViewSmithProperty = DependencyProperty.Register("ViewSmith", typeof (ElvaRo.WPF.ChartingMVVM.Views.ViewSmith.ViewSmith), typeof (LightningChart), new PropertyMetadata((object) null, new PropertyChangedCallback(LightningChart.OnViewSmithChanged)));
      LightningChart.ViewPie3DProperty = DependencyProperty.Register("ViewPie3D", typeof (ElvaRo.WPF.ChartingMVVM.Views.ViewPie3D.ViewPie3D), typeof (LightningChart), new PropertyMetadata((object) null, new PropertyChangedCallback(LightningChart.OnViewPie3DChanged)));
      // ActiveView defaults to ViewXY, and changing it goes through OnChartTypeChanged.
      LightningChart.ActiveViewProperty = DependencyProperty.Register("ActiveView", typeof (ActiveView), typeof (LightningChart), new PropertyMetadata((object) ActiveView.ViewXY, new PropertyChangedCallback(LightningChart.OnChartTypeChanged)));
      // EffectAnimator holds a DispatcherTimer, so its ticks run on the dispatcher thread of the
      // timer's owner.
      LightningChart.EffectAnimatorProperty = DependencyProperty.Register("EffectAnimator", typeof (DispatcherTimer), typeof (LightningChart), new PropertyMetadata((object) null, new PropertyChangedCallback(LightningChart.OnEffectControllerTimerChanged)));
      LightningChart.ChartRenderOptionsProperty = DependencyProperty.Register("ChartRenderOptions", typeof (ElvaRo.WPF.ChartingMVVM.Views.RenderOptionsCommon), typeof (LightningChart), new PropertyMetadata((object) null, new PropertyChangedCallback(LightningChart.OnChartRenderOptionsPropertyChanged)));
      LightningChart.OptionsProperty = DependencyProperty.Register("Options", typeof (ChartOptions), typeof (LightningChart), new PropertyMetadata((object) null, new PropertyChangedCallback(LightningChart.OnOptionsPropertyChanged)));
      LightningChart.OutputStreamProperty = DependencyProperty.Register("OutputStream", typeof (Stream), typeof (LightningChart), new PropertyMetadata((object) null, new PropertyChangedCallback(LightningChart.OnOutputStreamPropertyChanged)));
      // Both routed events use the bubble strategy, so they travel from this chart up through its
      // ancestors. Handlers take MouseButtonEventHandler arguments.
      LightningChart.MouseDownEvent = EventManager.RegisterRoutedEvent("MouseDown", RoutingStrategy.Bubble, typeof (MouseButtonEventHandler), typeof (LightningChart));
      LightningChart.MouseUpEvent = EventManager.RegisterRoutedEvent("MouseUp", RoutingStrategy.Bubble, typeof (MouseButtonEventHandler), typeof (LightningChart));
      LightningChart.ColorSpectrumArray = new ColorRD[5]
      {
        ColorRD.Red,
        ColorRD.Yellow,
        ColorRD.Green,
        ColorRD.Blue,
        ColorRD.Violet
      };
      // OverrideMetadata must run before the property is used on this type, which the static
      // constructor guarantees. Afterwards, changing Width or Height on a LightningChart calls
      // ChartPropertiesChanged.
      FrameworkElement.WidthProperty.OverrideMetadata(typeof (LightningChart), (PropertyMetadata) new FrameworkPropertyMetadata(new PropertyChangedCallback(ChartPropertiesChanged)));
      FrameworkElement.HeightProperty.OverrideMetadata(typeof (LightningChart), (PropertyMetadata) new FrameworkPropertyMetadata(new PropertyChangedCallback(ChartPropertiesChanged)));
    }

    /// <summary>
    /// The cast to RenderingSettings picks the overload that takes a RenderingSettings, so a chart
    /// built in XAML or with no arguments goes through the same path with null settings.
    /// </summary>
    public LightningChart() : this((RenderingSettings) null)
    {
    }
  }
}
