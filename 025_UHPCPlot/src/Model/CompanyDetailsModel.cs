/*
 * Holds a company's name and email. Both start as empty strings, so a default instance reports
 * IsEmpty as true until a value is set.
 */
using Newtonsoft.Json;

namespace UHPC_Plot.Model
{
    internal class CompanyDetailsModel
    {
        private string companyName = string.Empty;
        private string companyEmail = string.Empty;

        public CompanyDetailsModel() { }

        public CompanyDetailsModel(string companyName, string email)
        {
            this.companyName = companyName;
            this.companyEmail = email;
        }

        public string CompanyName
        {
            get
            {
                return companyName;
            }
            set
            {
                // Assigning an equal value returns early and leaves the field as it is.
                if (companyName == value)
                    return;
                companyName = value;
            }
        }

        public string CompanyEmail
        {
            get
            {
                return companyEmail;
            }
            set
            {
                if (companyEmail == value)
                    return;
                companyEmail = value;
            }
        }

        public bool IsEmpty
        {
            get
            {
                // This is true only when both values are null or empty. For example, a name of ""
                // with any email set gives false.
                return string.IsNullOrEmpty(CompanyName) && string.IsNullOrEmpty(companyEmail);
            }
        }
    }
}
