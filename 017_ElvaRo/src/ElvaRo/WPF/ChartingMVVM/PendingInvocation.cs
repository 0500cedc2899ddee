namespace ElvaRo.WPF.ChartingMVVM
{
    using global::System;

    /// <summary>
    /// Delegate together with the arguments it is to be invoked with.
    /// </summary>
    internal class PendingInvocation
    {
        /// <summary>
        /// Delegate to invoke.
        /// </summary>
        internal Delegate Method;
        /// <summary>
        /// Arguments for the invocation.
        /// </summary>
        internal object[] Arguments;

        /// <summary>
        /// Creates a new pending invocation.
        /// </summary>
        /// <param name="method">Delegate to invoke.</param>
        /// <param name="arguments">Arguments for the invocation.</param>
        internal PendingInvocation(Delegate method, object[] arguments)
        {
            // Both references are kept as given, with no null check; the arguments array is not
            // copied, so later changes to it by the caller show here.
            Method = method;
            Arguments = arguments;
        }
    }
}
