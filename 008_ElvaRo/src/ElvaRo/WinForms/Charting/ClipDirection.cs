using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Clip direction.
	/// </summary>
	[DescriptionAttribute("Clip direction.")]
	public enum ClipDirection
	{
		/// <summary>
		/// None. Don't clip, disabled.
		/// </summary>
		[DescriptionAttribute("None. Don't clip, disabled.")]
		None = 0,
		/// <summary>
		/// Clip in X direction.
		/// </summary>
        [DescriptionAttribute("Clip in X direction.")]
		X = 1,
	    /// <summary>
		/// Clip in Y direction.
		/// </summary>
        [DescriptionAttribute("Clip in Y direction.")]
		Y = 2,
		AboveValueArea = X
	}
}
