using System;
using System.ComponentModel;

namespace ElvaRo.WPF.ChartingMVVM
{
	/// <summary>
	/// Array process info for a thread.
	/// </summary>
	[DescriptionAttribute("Array process info for a thread.")]
	public struct ArrayProcessThreadInfo
	{
		/// <summary>
		/// Start array index
		/// </summary>
		[DescriptionAttribute("Start array index")]
		public int StartIndex;

		/// <summary>
		/// Count to process within the array
		/// </summary>
		[DescriptionAttribute("Count to process within the array")]
		public int Count;

	}
}
