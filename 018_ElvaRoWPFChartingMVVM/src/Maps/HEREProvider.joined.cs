// HEREProvider: joined from 016_ElvaRo/src/WPF/BindableCharting/Maps/HEREProvider.cs (first commit; no 017/018 file declares it), with this flavour's namespace.
namespace ElvaRo.WPF.ChartingMVVM.Maps
{
	internal struct HEREProvider
	{
		// Member vars.
		public string Name;
		/// <summary>
		/// All strings are null in a default struct. Nothing here requires Text or FullText to be
		/// set.
		/// </summary>
		public string Text;
		public string FullText;
		public string Link;
	}
}
