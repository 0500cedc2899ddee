/*
 * Pairs a delegate with an argument array, both stored as given.
 */
using System;

internal class DelegateInvocation {
    internal Delegate Method;
    internal object[] Arguments;
    internal DelegateInvocation(Delegate method, object[] arguments) {
        Method = method;
        Arguments = arguments;
    }
}
