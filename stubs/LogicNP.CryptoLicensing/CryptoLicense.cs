// Stand-in for the outside licensing library's CryptoLicense, with the members that
// 006_Licensing calls. It is a licence check that always refuses: no code loads, no signature
// is valid, nothing is saved and no service is reached.
namespace LogicNP.CryptoLicensing
{
    public class CryptoLicense : System.IDisposable
    {
        private string licenseCode = "";

        public string LicenseCode
        {
            get { return this.licenseCode; }
            set { this.licenseCode = value ?? ""; }
        }

        public LicenseStatus Status
        {
            get { return LicenseStatus.SignatureInvalid; }
        }

        public bool HasMachineCode { get { return false; } }
        public bool MachineCodeMatches { get { return false; } }
        public bool IsBlocked { get { return false; } }
        public bool HasDateExpires { get { return false; } }
        public bool IsProductLicense { get { return false; } }
        public bool ActivationsAreFloating { get { return false; } }
        public bool ActivationRequired { get { return false; } }

        public bool Load()
        {
            return false;
        }

        public bool Save()
        {
            return false;
        }

        public bool Remove()
        {
            return false;
        }

        public bool ValidateSignature()
        {
            return false;
        }

        public bool IsEvaluationLicense()
        {
            return false;
        }

        public void OpenServiceSession()
        {
        }

        public void CloseServiceSession()
        {
        }

        public bool IsLicenseDisabledInService()
        {
            return false;
        }

        public string Deactivate()
        {
            return null;
        }

        public System.Exception GetStatusException(LicenseStatus status)
        {
            return new System.InvalidOperationException("No licence service is available.");
        }

        public void Dispose()
        {
        }
    }
}
