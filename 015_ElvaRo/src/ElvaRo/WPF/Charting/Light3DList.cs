using ElvaRo.WPF.Charting.Views.View3D;
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;
using Light3D = ElvaRo.WPF.Charting.Views.View3D.Light3D;

namespace ElvaRo.WPF.Charting
{
	/// <summary>
	/// All <see cref="Light3D"/>s located in the view.
	/// </summary>
	[System.Serializable]
	public class Light3DList : List<Light3D>
	{
        /// <summary>
        /// Starts empty and adds no members, so it acts as a List of Light3D.
        /// </summary>
        public Light3DList()
                : base()
        {
        }
    }
}
