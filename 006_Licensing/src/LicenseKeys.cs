/// <summary>
/// The licence identifier LicenseDataProvider matches. A placeholder like ProductInfo.ProductId.
/// </summary>
internal static class LicenseKeys
{
    internal static readonly string fh = "LICENSE_ID";
}
