/*
 * Three create sub-modes; ModeToVisibilityConverter shows Edit the same as Create.
 */
namespace CyreNia.ViewModel
{
    public enum CreateModes { Create, Record, Edit };
}
