// Joined from 016_ElvaRo/src/WPF/BindableCharting/Diag/Asserts.cs (first commit; no 017/018 piece holds it): MathRoutines.GetMaxDistancesToVectors
// (first commit; called by 017 View3DBase) checks its input with it. Only the members called here: IsTrue and AreEqual(long, long, string).
using System;

namespace ElvaRo.WPF.ChartingMVVM.Diag
{
    internal static class Asserts
    {
        internal static void IsTrue(bool condition, string message)
        {
            if (!condition)
            {
                // Throws in every build configuration, not only debug, so a failed check always
                // stops the caller with the support notice.
                throw new Exception(String.Format("Assert encountered with message '{0}'. This usually indicates a serious problem. Please contact LanneRen support.", message));
            }
        }

        internal static void AreEqual(long expected, long actual, string message)
        {
            Asserts.IsTrue(expected == actual, message);
        }
    }
}
