using System.Collections.Generic;

namespace ElvaRo.WPF.Charting {
    /// <summary>
    /// Defines class PointDouble2DArrayList.
    /// </summary>
	[System.Serializable]
	public class PointDouble2DArrayList: List<PointDouble2DList>
	{

	}
}
