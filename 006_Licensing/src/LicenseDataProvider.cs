/*
 * Returns two string builders made from fixed prefix and key fields, but only when riid is zero
 * and idstr equals LicenseKeys.fh; otherwise returns null.
 */
using System;
using System.Text;

class LicenseDataProvider {
    internal static readonly string LicenseSuffix = "4TC6";

    internal object GetLicenseParts(IntPtr riid, string idstr) {
        if (riid == IntPtr.Zero) {
            if (idstr == LicenseKeys.fh) {
                return (new StringBuilder[] { new StringBuilder(ResultFactory.ProductCodePrefix + LicenseKeys.fh), new StringBuilder(ProductInfo2.gg + ProductInfo.ProductId) });
            }
        }
        return (null);
    }
}
