/// <summary>
/// LicenseManager's view of a licence of the outside licensing library: the stored licence, the
/// key its expiry date is recorded under, and the state of its machine binding.
/// </summary>
internal class CryptoLicense : LogicNP.CryptoLicensing.CryptoLicense
{
    internal enum MachineState
    {
        Valid,
        Changed,
        Invalid,
        Unknown
    }

    /// <summary>
    /// Returns the licence stored on this machine, or null when none loads.
    /// </summary>
    internal static CryptoLicense LoadStored()
    {
        CryptoLicense license = new CryptoLicense();
        if (license.Load())
        {
            return license;
        }
        license.Dispose();
        return null;
    }

    internal string ExpiryKey
    {
        get { return "Expiry" + ProductInfo.ProductId; }
    }

    internal LogicNP.CryptoLicensing.LicenseStatus CachedStatus
    {
        get { return this.Status; }
    }

    internal MachineState GetMachineState()
    {
        if (!this.HasMachineCode)
        {
            return MachineState.Invalid;
        }
        return this.MachineCodeMatches ? MachineState.Valid : MachineState.Changed;
    }
}
