/*
 * Two values: None or Scroll, with no other scroll behaviour defined.
 */
namespace CyreNia.ViewModel
{
    public enum ScrollTypes
    {
        None,
        Scroll,
    }
}
