/*
 * Delivers DispatcherTimer.Tick to listeners through WPF's weak event pattern, so a subscribed
 * listener such as BufferPool is not kept alive by the timer. AddListener and RemoveListener run
 * the registration on the timer's own dispatcher thread. GetManager returns the manager registered
 * for this type on the current thread. The base class calls StartListening and StopListening to
 * hook Tick, and the handler passes each tick on to the listeners' ReceiveWeakEvent.
 */
using System;

internal class TimerTickEventManager : System.Windows.WeakEventManager
{
    private TimerTickEventManager()
    {
    }

    public static void AddListener(object source, System.Windows.IWeakEventListener listener)
    {
        var inner1 = source as System.Windows.Threading.DispatcherTimer;
        var inner2 = listener;
        if (inner1 == null || inner2 == null)
        {
            return;
        }
        // WPF keeps weak event managers per thread, so registering on the timer's thread puts the
        // listener in the table the Tick handler delivers from.
        TimerTickEventManager.InvokeOnDispatcher(inner1, delegate ()
        {
            TimerTickEventManager.GetManager().ProtectedAddListener(inner1, inner2);
        }, false);
    }

    public static void RemoveListener(object source, System.Windows.IWeakEventListener listener)
    {
        var inner1 = source as System.Windows.Threading.DispatcherTimer;
        var inner2 = listener;
        if (inner1 == null || inner2 == null)
        {
            return;
        }
        // Removal passes true, so a dispatcher that is shutting down skips it silently instead of
        // throwing.
        TimerTickEventManager.InvokeOnDispatcher(inner1, delegate ()
        {
            TimerTickEventManager.GetManager().ProtectedRemoveListener(inner1, inner2);
        }, true);
    }

    protected void OnTick(object sender, EventArgs e)
    {
        this.DeliverEvent(sender, e);
    }

    private static TimerTickEventManager GetManager()
    {
        TimerTickEventManager result = null;
        // The first call on a thread creates and registers the manager; a different manager type
        // stored under this key causes an ArgumentException.
        var currentManager = System.Windows.WeakEventManager.GetCurrentManager(typeof(TimerTickEventManager));
        if (currentManager == null)
        {
            result = new TimerTickEventManager();
            System.Windows.WeakEventManager.SetCurrentManager(typeof(TimerTickEventManager), result);
        }
        else
        {
            result = (currentManager as TimerTickEventManager);
            if (result == null)
            {
                throw new ArgumentException(gtbbp.ljpln(20069));
            }
        }
        return result;
    }

    /// <summary>
    /// Runs the action at once on the dispatcher's thread, or synchronously through Invoke from
    /// another thread while the dispatcher is running. Once shutdown has started, the action is
    /// dropped when ignoreShutdown is true; otherwise InvalidOperationException is thrown.
    /// </summary>
    private static void InvokeOnDispatcher(System.Windows.Threading.DispatcherTimer timer, Action action, bool ignoreShutdown = false)
    {
        var dispatcher = timer.Dispatcher;
        Action a = action;
        if (dispatcher == null || a == null)
        {
            return;
        }
        if (dispatcher.CheckAccess())
        {
            a();
            return;
        }
        if (!dispatcher.HasShutdownStarted && !dispatcher.HasShutdownFinished)
        {
            dispatcher.Invoke(a);
            return;
        }
        if (ignoreShutdown)
        {
            return;
        }
        throw new InvalidOperationException(gtbbp.ljpln(20912));
    }

    protected override void StartListening(object source)
    {
        System.Windows.Threading.DispatcherTimer dispatcherTimer = source as System.Windows.Threading.DispatcherTimer;
        if (dispatcherTimer == null)
        {
            return;
        }
        dispatcherTimer.Tick += new EventHandler(this.OnTick);
    }

    protected override void StopListening(object source)
    {
        System.Windows.Threading.DispatcherTimer dispatcherTimer = source as System.Windows.Threading.DispatcherTimer;
        if (dispatcherTimer == null)
        {
            return;
        }
        // A new delegate for the same instance method compares equal, so this removes the handler
        // added in StartListening.
        dispatcherTimer.Tick -= new EventHandler(this.OnTick);
    }
}
