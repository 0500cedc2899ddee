// gtaxu: MultiList (several lists walked as one), under the name the chart's cursor pass calls (LanneRen.CursorsAndMarkersGdi: new gtaxu(list),
// bwlsj(list) = Add, foreach). Only the members that pass calls; its enumerator is ListArrayEnumerator.
using System.Collections;
using System.Collections.Generic;

internal class gtaxu : IEnumerable
{
    /// <summary>
    /// Lists are enumerated in the order they were added. A null entry is treated as an empty
    /// list by the enumerator.
    /// </summary>
    protected List<IList> m_List = new List<IList>();

    protected bool m_bReverseOrder = false;

    /// <summary>
    /// Unlike bwlsj, this constructor does not filter out a null list.
    /// </summary>
    public gtaxu(IList list)
    {
        m_List.Add(list);
    }

    public void bwlsj(IList ListItem)
    {
        if (ListItem != null)
            m_List.Add(ListItem);
    }

    public IEnumerator GetEnumerator()
    {
        // Copies the array of lists, so lists added later don't join a running enumeration.
        // The contents of the lists are not copied.
        return new ListArrayEnumerator(m_List.ToArray(), m_bReverseOrder);
    }
}
