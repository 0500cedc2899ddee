/// <summary>
/// The prefix LicenseDataProvider puts before ProductInfo.ProductId. A placeholder like
/// ProductInfo.ProductId.
/// </summary>
internal struct ProductInfo2
{
    internal static readonly string gg = "PRODUCT_PREFIX_";
}
