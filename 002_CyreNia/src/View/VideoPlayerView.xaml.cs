/*
 * Code-behind for the video player control, which adds two dependency properties that XAML can
 * bind or set: a popout-host flag and a maximum surface size.
 */
namespace CyreNia.View {
    using GalaSoft.MvvmLight.Threading;
    using GalaSoft.MvvmLight.Views;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>Interaction logic for VideoPlayerView.xaml</summary>
    public partial class VideoPlayerView : UserControl {
        /// <summary>
        /// Registered with a default of false, so the control is not a popout host unless the
        /// property is set.
        /// </summary>
        public static readonly DependencyProperty IsPopoutHostProperty = DependencyProperty.Register(
            nameof(IsPopoutHost),
            typeof(bool),
            typeof(VideoPlayerView),
            new PropertyMetadata(false));

        public bool IsPopoutHost {
            get => (bool)GetValue(IsPopoutHostProperty);
            set => SetValue(IsPopoutHostProperty, value);
        }

        /// <summary>
        /// Defaults to 200 when no value is assigned; the property adds no validation or coercion.
        /// </summary>
        public static readonly DependencyProperty SurfaceMaxSizeProperty = DependencyProperty.Register(
            nameof(SurfaceMaxSize),
            typeof(double),
            typeof(VideoPlayerView),
            new PropertyMetadata(200d));

        public double SurfaceMaxSize {
            get => (double)GetValue(SurfaceMaxSizeProperty);
            set => SetValue(SurfaceMaxSizeProperty, value);
        }

        public VideoPlayerView() {
            InitializeComponent();
        }
    }
}
