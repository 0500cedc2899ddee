using System;

namespace ElvaRo.WPF.BindableCharting
{
	/// <summary>
	/// An event call that the chart queues while RaiseEventsAfterDraw is on and makes after the frame
	/// is drawn: the handler and its arguments.
	/// </summary>
	internal class DelegateListEntry
	{
		internal Delegate m_deleg;
		internal object[] m_aParams;

		internal DelegateListEntry(Delegate deleg, object[] aParams)
		{
			m_deleg = deleg;
			m_aParams = aParams;
		}
	}
}
