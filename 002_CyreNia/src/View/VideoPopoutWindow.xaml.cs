/*
 * Window code-behind for the video popout; it only loads its XAML-defined content.
 */
namespace CyreNia.View {
    using GalaSoft.MvvmLight.Ioc;
    using GalaSoft.MvvmLight.Threading;
    using GalaSoft.MvvmLight.Views;
    using System.Windows;
    using CyreNia.ViewModel;

    public partial class VideoPopoutWindow : Window {
        public VideoPopoutWindow() {
            InitializeComponent();
        }
    }
}
