using System;
using ElvaRo.Licensing;
using System.Windows;

namespace ElvaRo.WPF.SignalProcessing
{
    /// <summary>
    /// Shared helpers for the signal-processing controls.
    /// </summary>
    internal class StaticTools
    {
        #region Constants

        /// <summary>
        /// Assembly simple name that is used to get the correct resource names.
        /// </summary>
        internal static readonly string AssemblySimpleName = "ElvaRo.WPF.SignalProcessing";

        /// <summary>
        /// Feature number for LanneRen SignalProcessing licensing.
        /// </summary>
        internal const int FeatureNumberSignalTools = 14;

        #endregion

        #region Methods

        #region internal

        /// <summary>
        /// This method creates FeatureNumber array filled with random numbers. 
        /// </summary>
        /// <returns>Returns FeatureNumber array.</returns>
        internal static byte[] CreateFeatureNumbersArray()
        {
            // There are 255 x 8 = 2040 entries. Random.Next excludes its upper bound, so each
            // value is between 2 and 254 and never zero. This is the unlicensed marker AddSamples
            // checks for.
            byte[] data = new byte[255 * 8];

            // A new unseeded Random per call means arrays created in quick succession on .NET
            // Framework can hold identical values.
            Random r = new Random();
            for (int i = 0; i < 255 * 8; i++)
            {
                data[i] = (byte)r.Next(2, 255);
            }

            return data;
        }

        /// <summary>
        /// Raises the events.
        /// </summary>
        /// <param name="obj">The object whose dispatcher is used for synchronized calls.</param>
        /// <param name="synchronizeCall">if set to <c>true</c>, calls are made on the owner thread.</param>
        /// <param name="del">The event handlers to call.</param>
        /// <param name="parameters">The parameters of the event handlers.</param>
        internal static void FireEvent(DependencyObject obj, bool synchronizeCall, Delegate del, params object[] parameters)
        {
            if (del != null)
            {
                // Each handler is called separately, so an exception in one is swallowed and does
                // not stop the others.
                Delegate[] eventHandlers = del.GetInvocationList();

                if (synchronizeCall)
                {
                    foreach (Delegate eventHandler in eventHandlers)
                    {
                        try
                        {
                            // Dispatcher.Invoke blocks until the handler has run on the owner
                            // thread of obj.
                            obj.Dispatcher.Invoke(eventHandler, parameters);
                        }
                        catch
                        { }
                    }
                }
                else
                {
                    foreach (Delegate eventHandler in eventHandlers)
                    {
                        try
                        {
                            // Without synchronization, handlers run through reflection on the
                            // caller's thread.
                            eventHandler.Method.Invoke(eventHandler.Target, parameters);
                        }
                        catch
                        { }
                    }
                }
            }
        }

        #endregion

        #endregion
    }
}
