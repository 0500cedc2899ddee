using System;

namespace ElvaRo.WPF.ChartingMVVM.Debug
{
    /// <summary>
    /// Diagnostic warranty techniques
    /// </summary>
    internal static class Assert
    {

        /// <summary>
        /// Throws in every build, not only in debug builds. The message is wrapped as "Exception.
        /// Message: ...".
        /// </summary>
        internal static void IsTrue(bool bValue, string strMessage)
        {
            if (!bValue)
                throw new System.Exception(string.Format("Exception. Message: {0}", strMessage));
        }

        /// <summary>
        /// Calls compile only where LANNEREN_DEBUG is defined, and their arguments are then not
        /// evaluated. The body is empty in any case.
        /// </summary>
        [System.Diagnostics.Conditional("LANNEREN_DEBUG")]
        internal static void IsTrueDebug(bool bValue, string strMessage)
        {
        }

        internal static void AreEqual(double dValue1, double dValue2, string strMessage = "")
        {
            // A null or empty message becomes the two values, so a failure reads "Exception.
            // Message: Exception. 1 != 2". The comparison is exact, and NaN never passes.
            if (strMessage == null || strMessage.Length == 0)
            {
                strMessage = string.Format("Exception. {0} != {1}", dValue1, dValue2);
            }
            IsTrue(dValue1 == dValue2, strMessage);
        }
        [System.Diagnostics.Conditional("LANNEREN_DEBUG")]
        internal static void AreEqualDebug(double dValue1, double dValue2, string strMessage)
        {
        }
        [System.Diagnostics.Conditional("LANNEREN_DEBUG")]
        internal static void AreEqualDebug(double dValue1, double dValue2, double dDiff, string strMessage)
        {
        }
        /// <summary>
        /// This overload has no default message, so a null message is passed on unchanged.
        /// </summary>
        internal static void AreEqual(long iValue1, long iValue2, string strMessage)
        {
            IsTrue(iValue1 == iValue2, strMessage);
        }
        [System.Diagnostics.Conditional("LANNEREN_DEBUG")]
        internal static void AreEqualDebug(long iValue1, long iValue2, string strMessage)
        {
        }

        /// <summary>
        /// Nothing executed in Release build.
        /// </summary>
        internal static void Break(string strMessage)
        {
        }


    }
}
