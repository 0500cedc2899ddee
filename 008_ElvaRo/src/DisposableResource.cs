/*
 * The first Dispose call sets disposeCalled, suppresses finalization and runs Dispose(true), which
 * here sets disposed and zeroes Count. A later call runs Dispose(false) again only once disposed
 * is set.
 */
using System;
using System.Runtime.CompilerServices;

internal abstract class DisposableResource : IDisposable
{
	public int Count;

	private bool disposed;

	private bool disposeCalled;

	public int Index = -1;

	public bool IsDisposed => disposed;

	public bool IsDisposeCalled => disposeCalled;

	public DisposableResource()
	{
	}

	public void Dispose()
	{
		if (disposeCalled)
		{
			if (disposed)
			{
				Dispose(disposing: false);
			}
		}
		else
		{
			disposeCalled = true;
			GC.SuppressFinalize(this);
			Dispose(disposing: true);
		}
	}

	protected virtual void Dispose(bool disposing)
	{
		disposed = true;
		Count = 0;
	}
}
