/*
 * Code-behind for the test user control, which only loads its XAML content.
 */
namespace CyreNia.View {
    using System.Windows.Controls;

    /// <summary>Interaction logic for TestView.xaml</summary>
    public partial class TestView : UserControl {
        public TestView() {
            InitializeComponent();
        }
    }
}
