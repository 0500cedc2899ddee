// Stand-in for the Xceed toolkit's IntegerUpDown: a nullable int Value.
namespace Xceed.Wpf.Toolkit
{
    public class IntegerUpDown : UpDownBase<int?>
    {
    }
}
