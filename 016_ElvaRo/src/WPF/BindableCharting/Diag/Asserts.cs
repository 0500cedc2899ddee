/*
 * Assertion helpers: IsTrue and the non-Dev AreEqual overloads throw a plain Exception when a
 * check fails. Every Dev method is Conditional on LANNEREN_DEBUG, so its calls are dropped unless
 * that symbol is defined.
 */
using System;
using System.Diagnostics;

namespace ElvaRo.WPF.BindableCharting.Diag
{
    internal static class Asserts
    {
        #region IsTrue
        internal static void IsTrue(bool condition, string message)
        {
            // A failed check throws System.Exception with the message inside a fixed sentence;
            // nothing here catches it.
            if (!condition)
            {
                throw new Exception(String.Format("Assert encountered with message '{0}'. This usually indicates a serious problem. Please contact LanneRen support.", message));
            }
        }

        /// <summary>
        /// Calls to this method, with their argument expressions, are removed unless LANNEREN_DEBUG
        /// is defined.
        /// </summary>
        [Conditional("LANNEREN_DEBUG")]
        internal static void IsTrueDev(bool condition, string message)
        {
        }
        #endregion IsTrue

        #region AreEqual
        internal static void AreEqual(double expected, double actual, string message = "")
        {
            // A null or empty message is replaced with one quoting both values, e.g. expected 1.5
            // and actual 2.
            if (message == null || message.Length == 0)
            {
                message = String.Format("Assert failed, expected value '{0}' does not match actual value '{1}'", expected, actual);
            }
            // Exact double comparison, so 0.1+0.2 against 0.3 fails, and NaN never equals NaN.
            Asserts.IsTrue(expected == actual , message);
        }

        [Conditional("LANNEREN_DEBUG")]
        internal static void AreEqualDev(double expected, double actual, string message)
        {
        }


        [Conditional("LANNEREN_DEBUG")]
        internal static void AreEqualDev(double expected, double actual, double delta, string message)
        {
        }

        internal static void AreEqual(long expected, long actual, string message)
        {
            Asserts.IsTrue(expected == actual, message);
        }

        [Conditional("LANNEREN_DEBUG")]
        internal static void AreEqualDev(long expected, long actual, string message)
        {
        }     
        #endregion AreEqual
        
        internal static void AssertDev(string message)
        {
        }
        
    }
}
