namespace ElvaRo.WPF.BindableCharting
{
	/// <summary>
	/// Typed list of VerticalScrollBar; behaviour comes from ChildObjectCollection.
	/// </summary>
	public class VerticalScrollBarCollection : ChildObjectCollection<VerticalScrollBar>
	{
	}
}
