// BarSeriesValueList: BarSeries.m_aValues in the form the chart and the axes read it (m_aValues.Count, foreach, and
// m_aValues[i].m_rectText = ... writing the label cache into the stored value): a view over the series' array,
// whose indexer hands out the stored value by reference; the series replaces the array (implicit conversions both ways).
using System.Collections;
using System.Collections.Generic;

namespace ElvaRo.WPF.BindableCharting.SeriesXY
{
	internal sealed class BarSeriesValueList : IEnumerable<BarSeriesValue>
	{
		private readonly BarSeriesValue[] m_items;

		private BarSeriesValueList(BarSeriesValue[] items)
		{
			m_items = items;
		}

		public int Count { get { return m_items.Length; } }

		public int Length { get { return m_items.Length; } }

		public ref BarSeriesValue this[int index] { get { return ref m_items[index]; } }

		public static implicit operator BarSeriesValueList(BarSeriesValue[] items)
		{
			return items == null ? null : new BarSeriesValueList(items);
		}

		public static implicit operator BarSeriesValue[](BarSeriesValueList list)
		{
			return list == null ? null : list.m_items;
		}

		public IEnumerator<BarSeriesValue> GetEnumerator()
		{
			return ((IEnumerable<BarSeriesValue>)m_items).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return m_items.GetEnumerator();
		}
	}
}
