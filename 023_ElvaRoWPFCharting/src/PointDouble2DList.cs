using System.Collections.Generic;

namespace ElvaRo.WPF.Charting {
    /// <summary>
    /// Defines class PointDouble2DList.
    /// </summary>
	[System.Serializable]
	public class PointDouble2DList: List<PointDouble2D>
	{

	}
}
