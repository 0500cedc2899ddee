// Stand-in for the Xceed data grid's Row: a content container bound to one item of its grid's context, with the
// cells of its columns (this stand-in lays out no columns) and the brushes of a selected row.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Xceed.Wpf.DataGrid
{
    public class Row : ContentControl
    {
        public static readonly DependencyProperty SelectionBackgroundProperty = DependencyProperty.Register(
            nameof(SelectionBackground), typeof(Brush), typeof(Row), new PropertyMetadata(SystemColors.HighlightBrush));

        public static readonly DependencyProperty SelectionForegroundProperty = DependencyProperty.Register(
            nameof(SelectionForeground), typeof(Brush), typeof(Row), new PropertyMetadata(SystemColors.HighlightTextBrush));

        public Collection<Cell> Cells { get; } = new Collection<Cell>();

        public Brush SelectionBackground
        {
            get => (Brush)GetValue(SelectionBackgroundProperty);
            set => SetValue(SelectionBackgroundProperty, value);
        }

        public Brush SelectionForeground
        {
            get => (Brush)GetValue(SelectionForegroundProperty);
            set => SetValue(SelectionForegroundProperty, value);
        }

        protected internal virtual void PrepareContainer(DataGridContext dataGridContext, object item)
        {
            SetValue(DataGridControl.DataGridContextProperty, dataGridContext);
            DataContext = item;
        }

        protected internal virtual void ClearContainer()
        {
            ClearValue(FrameworkElement.DataContextProperty);
        }
    }
}
