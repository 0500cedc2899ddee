// Stand-in for the Xceed toolkit's DoubleUpDown: a nullable double Value.
namespace Xceed.Wpf.Toolkit
{
    public class DoubleUpDown : UpDownBase<double?>
    {
    }
}
