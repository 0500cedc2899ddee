/*
 * Code-behind for the recording user control; beyond loading its XAML it adds no behaviour.
 */
namespace CyreNia.View {
    using GalaSoft.MvvmLight.Messaging;
    using CyreNia.Model;
    using System.Windows.Controls;

    /// <summary>Interaktionslogik für RecordingView.xaml</summary>
    public partial class RecordingView : UserControl {
        public RecordingView() {
            InitializeComponent();
        }
    }
}
