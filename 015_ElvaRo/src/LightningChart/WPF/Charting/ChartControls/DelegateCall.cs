/*
 * Pairs a delegate with the argument array to pass when it is later invoked; the constructor
 * stores both as given, without checks.
 */
using System;
using Microsoft.Win32;
using ElvaRo;
using ElvaRo.RenderingDefinitions;
namespace LightningChart.WPF.Charting.ChartControls
{
	internal class DelegateCall
	{
		internal Delegate Method;

		internal object[] Arguments;

		internal DelegateCall(Delegate method, object[] arguments)
		{
			Method = method;
			Arguments = arguments;
		}
	}
}
