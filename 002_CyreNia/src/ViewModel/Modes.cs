/*
 * The four top-level modes held in IDataService.Mode.
 */
namespace CyreNia.ViewModel
{
    public enum Modes { Create, Test, Axes, Display };
}
