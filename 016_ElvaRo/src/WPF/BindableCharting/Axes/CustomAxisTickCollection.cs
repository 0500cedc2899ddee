/*
 * A typed child collection of CustomAxisTick objects, adding nothing to its base.
 */
namespace ElvaRo.WPF.BindableCharting.Axes
{
	public class CustomAxisTickCollection : ChildObjectCollection<CustomAxisTick>
	{
		public CustomAxisTickCollection()
		{
		}
	}
}
