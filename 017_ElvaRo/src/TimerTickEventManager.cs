using System;
using System.Windows;
using System.Windows.Threading;

/// <summary>
/// Weak event manager for rendering timer.
/// </summary>
internal class TimerTickEventManager : WeakEventManager
{
	/// <summary>
	/// Implement single object 
	/// </summary>
	private TimerTickEventManager()
	{
	}

	/// <summary>
	/// Adds the provided listener for the provided source.
	/// </summary>
	/// <param name="source"></param>
	/// <param name="listener"></param>
	public static void AddListener(object source, IWeakEventListener listener)
	{
		// Instance looks up or creates the shared manager on every call.
		Instance.ProtectedAddListener(source, listener);
	}

	/// <summary>
	/// Removes the provided listener for the provided source
	/// </summary>
	/// <param name="source"></param>
	/// <param name="listener"></param>
	public static void RemoveListener(object source, IWeakEventListener listener)
	{
		Instance.ProtectedRemoveListener(source, listener);
	}

	/// <summary>
	/// Callback method
	/// </summary>
	/// <param name="sender"></param>
	/// <param name="e"></param>
	protected void OnTick(object sender, EventArgs e)
	{
		// DeliverEvent passes the tick to every listener still alive for this sender.
		DeliverEvent(sender, e);
	}

	/// <summary>
	/// Internal method accesses the current manager type. Creates and registers a manager of this type if none is set up.
	/// </summary>
	/// <returns></returns>
	private static TimerTickEventManager GetOrCreateManager()
	{
		TimerTickEventManager result = null;
		Type typeFromHandle = typeof(TimerTickEventManager);
		// WeakEventManager keeps one manager per type for each dispatcher, and this looks up the
		// one stored for this type.
		WeakEventManager currentManager = WeakEventManager.GetCurrentManager(typeFromHandle);
		if (currentManager == null)
		{
			result = new TimerTickEventManager();
			WeakEventManager.SetCurrentManager(typeFromHandle, result);
		}
		else
		{
			// Another manager type could have been registered under this key, so the cast is
			// checked rather than trusted.
			result = (currentManager as TimerTickEventManager);
			if (result == null)
			{
				throw new ArgumentException(jjkxj.mudtt(6646));
			}
		}
		return result;
	}

	/// <summary>
	/// Internal property returns current manager
	/// </summary>
	private static TimerTickEventManager Instance
	{
		get
		{
			// The manager is not cached here, so each access goes through GetOrCreateManager.
			return GetOrCreateManager();
		}
	}

	/// <summary>
	/// The implementation for this method needs to establish whatever connections are necessary to call DeliverEvent when the event that underlies this WeakEventManager fires.
	/// </summary>
	/// <param name="source"></param>
	protected override void StartListening(object source)
	{
		(source as DispatcherTimer).Tick += OnTick;
	}

	/// <summary>
	/// The implementation for this method needs to terminate those connections which were established within StartListening.
	/// </summary>
	/// <param name="source"></param>
	protected override void StopListening(object source)
	{
		(source as DispatcherTimer).Tick -= OnTick;
	}
}
