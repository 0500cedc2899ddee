/*
 * A clickable color swatch plus static helpers that ask the user for a new file color.
 * SelectedColor is a dependency property whose change callback repaints the swatch rectangle.
 * Mouse enter and leave switch the swatch border between a thick green and a thin black outline
 * and swap the cursor between hand and arrow. Both SelectNewColour overloads open a modal
 * CustomColorSelector owned by the main window, starting from white. If a non-white color comes
 * back, they store it on each file's model and hand the files to the main window so its graphs are
 * redrawn.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using UHPC_Plot.UHPC_File;

namespace UHPC_Plot.UserControls
{
    /// <summary>
    /// Interaction logic for CustomColorPicker.xaml
    /// </summary>
    public partial class CustomColorPicker : UserControl
    {

        /// <summary>
        /// Shared hover and normal border brushes, created once rather than on every mouse event.
        /// </summary>
        public static readonly SolidColorBrush GREEN = new SolidColorBrush(Colors.DarkGreen);
        public static readonly SolidColorBrush BLACK = new SolidColorBrush(Colors.Black);

        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register(
                "SelectedColor", typeof(System.Windows.Media.Color), typeof(CustomColorPicker),
                new FrameworkPropertyMetadata(OnSelectedColorPropertyChanged));

        public System.Windows.Media.Color SelectedColor
        {
            get { return (System.Windows.Media.Color)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        /// <summary>
        /// Runs on every change of SelectedColor, whether set in code or through a binding, so the
        /// swatch always shows the current value.
        /// </summary>
        private static void OnSelectedColorPropertyChanged
                (DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as CustomColorPicker).recContent.Fill = new SolidColorBrush((System.Windows.Media.Color)e.NewValue);
        }

        public CustomColorPicker()
        {
            InitializeComponent();
        }
        public static void SelectNewColour(UHPCFile file)
        {
            // White is both the starting color and the value that means no choice was made.
            CustomColorSelector newWin = new CustomColorSelector(Colors.White);
            newWin.Width = 550;
            newWin.Height = 650;
            newWin.Owner = MainWindow.INSTANCE;
            newWin.ShowDialog();
            // If the dialog was closed without a pick, the color is still white and nothing
            // changes; a side effect is that white itself can never be assigned to a file.
            if (newWin.SelectedColor == Colors.White) return;
            file.FileModel.Color = newWin.SelectedColor;
            // The single file is wrapped in a list because AddFilesToEachGraph takes a list.
            List<UHPCFile> filesToUpdate = new List<UHPCFile>();
            filesToUpdate.Add(file);
            MainWindow.INSTANCE.AddFilesToEachGraph(filesToUpdate);

        }
        public static void SelectNewColour(List<UHPCFile> files)
        {
            CustomColorSelector newWin = new CustomColorSelector(Colors.White);
            newWin.Width = 550;
            newWin.Height = 650;
            newWin.Owner = MainWindow.INSTANCE;
            newWin.ShowDialog();
            if (newWin.SelectedColor == Colors.White) return;
            // Every file in the selection gets the same color, and all of them are redrawn in one
            // call.
            foreach(UHPCFile file in files)
            {
                file.FileModel.Color = newWin.SelectedColor;
            }
            
            MainWindow.INSTANCE.AddFilesToEachGraph(files);
        }

        private void recContent_MouseEnter(object sender, MouseEventArgs e)
        {
            recContentBorder.BorderBrush = GREEN;
            recContentBorder.BorderThickness = new Thickness(3);

            // The hand cursor signals that the swatch can be clicked; MouseLeave restores the
            // arrow.
            this.Cursor = Cursors.Hand;
        }

        private void recContent_MouseLeave(object sender, MouseEventArgs e)
        {
            recContentBorder.BorderBrush = BLACK;
            recContentBorder.BorderThickness = new Thickness(1);

            this.Cursor = Cursors.Arrow;
        }
    }
}
