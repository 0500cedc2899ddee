/*
 * Gives the library a resource name prefix, a random byte buffer for license validation, and a
 * helper that calls each handler of a multicast delegate, retrying the ones that throw.
 */
using System;
using System.Security.Cryptography;
using System.Threading;
using System.Windows.Forms;

internal class InternalUtils
{
    /// <summary>
    /// This equals the index that FilterRoutines.IsLicensed reads in the license buffer.
    /// </summary>
    internal const int LicenseCheckIndex = 7;

    internal static readonly string ResourcePrefix = stkic.xhmxz(26530);

    /// <summary>
    /// Creates the buffer handed to the license validation.
    /// </summary>
    internal static byte[] CreateLicenseBuffer()
    {
        byte[] buffer = new byte[2040];
        // net48 has no RandomNumberGenerator.GetInt32: random bytes outside 2..254 are drawn again.
        byte[] draw = new byte[1];
        using (RandomNumberGenerator generator = RandomNumberGenerator.Create())
            for (int index = 0; index < 2040; index++)
            {
                // Draws are repeated until a byte falls in 2..254. Each draw passes with a chance
                // of 253 in 256, so repeats are rare.
                do
                    generator.GetBytes(draw);
                while (draw[0] < 2 || draw[0] > 254);
                buffer[index] = draw[0];
            }
        return buffer;
    }

    /// <summary>
    /// Invokes every handler of the given delegate, retrying the ones that failed.
    /// </summary>
    /// <returns>true, if all handlers were invoked.</returns>
    internal static bool InvokeHandlers(Control control, bool invokeOnControl, Delegate handler, params object[] args)
    {
        // A null handler returns false.
        bool allInvoked = false;
        if (handler != null)
        {
            Delegate[] handlers = handler.GetInvocationList();
            if (handlers.Length < 1)
                return true;

            // Handlers that have already succeeded are marked, so a retry pass never calls them
            // twice.
            bool[] invoked = new bool[handlers.Length];
            // There are at most 10 passes, each failing one followed by a 5 ms sleep, so the
            // helper gives up after about 50 ms.
            int retriesLeft = 10;
            while (!allInvoked)
            {
                allInvoked = true;
                for (int index = 0; index < handlers.Length; index++)
                {
                    Delegate target = handlers[index];
                    if (invoked[index])
                        continue;
                    try
                    {
                        // control.Invoke runs the handler on the control's thread and blocks until
                        // it ends. The other branch calls the method through reflection on the
                        // current thread. Either way, a handler that throws is caught and counted
                        // as failed.
                        if (invokeOnControl)
                            control.Invoke(target, args);
                        else
                            target.Method.Invoke(target.Target, args);
                        invoked[index] = true;
                    }
                    catch
                    {
                        allInvoked = false;
                    }
                }

                if (allInvoked)
                    return true;

                Thread.Sleep(5);
                if (--retriesLeft == 0)
                    return false;
            }
        }
        return allInvoked;
    }
}
