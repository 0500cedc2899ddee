using System;
using System.Windows;
using System.Windows.Controls;

namespace DataViewer
{
    public class HorizontalceOrVerticalAnnotations : UserControl
    {
    }
}
