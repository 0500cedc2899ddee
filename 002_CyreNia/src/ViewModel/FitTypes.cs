/*
 * Three fit choices: none, fit to screen, or fit on Y only.
 */
namespace CyreNia.ViewModel
{
    public enum FitTypes
    {
        None,
        FitToScreen,
        FitY,
    }
}
