namespace UHPC_Plot.UserControls
{
    public class ColorPaletteView
    {
    }
}
