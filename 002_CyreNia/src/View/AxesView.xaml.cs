/*
 * Code-behind for the axes user control; it only loads its XAML-defined content.
 */
namespace CyreNia.View {
    using System.Windows.Controls;

    /// <summary>Interaktionslogik für AxesView.xaml</summary>
    public partial class AxesView : UserControl {
        public AxesView() {
            InitializeComponent();
        }
    }
}
