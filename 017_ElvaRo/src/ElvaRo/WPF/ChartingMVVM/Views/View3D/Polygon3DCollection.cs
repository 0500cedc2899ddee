/*
 * Typed collection of Polygon3D items, taking all its behavior from ChildObjectCollection and
 * adding no members.
 */
using System.Windows;
using SharpDX;

namespace ElvaRo.WPF.ChartingMVVM.Views.View3D
{
	/// <summary>
	/// Polygon 3D collection.
	/// </summary>
	public class Polygon3DCollection : ChildObjectCollection<Polygon3D>
	{
		#region Constructors

		/// <summary>
		/// The body adds nothing, so only the base constructor's setup applies.
		/// </summary>
		public Polygon3DCollection()
		{

		}

		#endregion

		#region Properties
		#endregion

		#region Methods


		#endregion
	}
}
