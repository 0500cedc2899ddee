/*
 * Provides shared helpers: building the initial license buffer and raising events one handler at a
 * time.
 */
using System;
using System.Windows;

internal class SignalToolsUtils
{
	internal const int LicenseFlagIndex = 14;

	internal static readonly string ResourcePrefix = rrtza.idezd(32164);

	internal static byte[] CreateLicenseBuffer()
	{
		Random random = new Random();
		// Fills 2040 bytes with random values from 2 to 254, since the upper bound of Random.Next
		// is exclusive, so no byte starts as 0 or 1.
		byte[] buffer = new byte[2040];
		for (int i = 0; i < 2040; i++)
		{
			buffer[i] = (byte)random.Next(2, 255);
		}
		return buffer;
	}

	/// <summary>
	/// Calls each handler separately, either synchronously through the target's dispatcher or by
	/// reflection on the calling thread. An exception from one handler is swallowed so the
	/// remaining handlers still run.
	/// </summary>
	internal static void InvokeHandlers(DependencyObject target, bool useDispatcher, Delegate handlers, params object[] args)
	{
		if (handlers == null)
		{
			return;
		}
		Delegate[] invocationList = handlers.GetInvocationList();
		if (useDispatcher)
		{
			foreach (Delegate handler in invocationList)
			{
				try
				{
					target.Dispatcher.Invoke(handler, args);
				}
				catch
				{
				}
			}
			return;
		}
		foreach (Delegate handler in invocationList)
		{
			try
			{
				handler.Method.Invoke(handler.Target, args);
			}
			catch
			{
			}
		}
	}
}
