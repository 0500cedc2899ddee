/*
 * Typed collection of Rectangle3D items, taking all its behavior from ChildObjectCollection and
 * adding no members.
 */
using System.Windows;

namespace ElvaRo.WPF.ChartingMVVM.Views.View3D
{
	/// <summary>
	/// <see cref="Rectangle3D"/> collection.
	/// </summary>
	public class Rectangle3DCollection : ChildObjectCollection<Rectangle3D>
	{
		#region Constructors

		/// <summary>
		/// The body adds nothing, so only the base constructor's setup applies.
		/// </summary>
		public Rectangle3DCollection()
		{

		}

		#endregion

		#region Properties
		#endregion

		#region Methods

		#endregion
	}
}
