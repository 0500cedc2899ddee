// Stand-in for the outside licensing library's LicenseStatus (006_Licensing calls it). It holds
// only the values that 006 names or casts; the stand-in reports every licence as not valid.
namespace LogicNP.CryptoLicensing
{
    [System.Flags]
    public enum LicenseStatus
    {
        Valid = 0,
        NotValidated = 1,
        SignatureInvalid = 2
    }
}
