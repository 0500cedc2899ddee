// The queue of routed-event handlers that a legend box takes while no chart is attached (LegendBoxBase is its only
// user). mtsgx / mtwpj add and remove a queued handler, mtwpk hands the queued handlers to a newly attached chart
// (SetSubNodeOwners), mtwpl takes them off the chart again when the legend box is disposed.
using System;
using System.Collections.Generic;
using System.Windows;
using LightningChart = ElvaRo.WPF.ChartingMVVM.LightningChart;

internal sealed class jjktt : IDisposable
{
	private readonly List<KeyValuePair<RoutedEvent, Delegate>> m_handlers = new List<KeyValuePair<RoutedEvent, Delegate>>();

	internal void mtsgx(RoutedEvent routedEvent, Delegate handler)
	{
		m_handlers.Add(new KeyValuePair<RoutedEvent, Delegate>(routedEvent, handler));
	}

	internal void mtwpj(RoutedEvent routedEvent, Delegate handler)
	{
		m_handlers.Remove(new KeyValuePair<RoutedEvent, Delegate>(routedEvent, handler));
	}

	internal void mtwpk(LightningChart chart)
	{
		foreach (KeyValuePair<RoutedEvent, Delegate> h in m_handlers)
			chart.AddHandler(h.Key, h.Value);
	}

	internal void mtwpl(LightningChart chart)
	{
		foreach (KeyValuePair<RoutedEvent, Delegate> h in m_handlers)
			chart.RemoveHandler(h.Key, h.Value);
	}

	public void Dispose()
	{
		m_handlers.Clear();
	}
}
