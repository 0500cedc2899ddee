// RTK, the REST-API key query that the trader's TradingChart calls. StartLicenseCheck does the check (deployment
// key lock, salt, LicenseChecker.Validate), its error level = the feature number it reports. The licence gate stays: any
// result other than 0, or a check that could not run, returns an empty string and makes no request.
using System;

namespace ElvaRo.WPF.Charting
{
    public sealed partial class LightningChart
    {
        public string RTK(string sProvider)
        {
            int errorCode = -1;
            // A check that could not run yet (control not loaded) counts as unlicensed, so the cached 0 never passes.
            if (!StartLicenseCheck(out errorCode) || errorCode != 0)
            {
                return "";
            }

            System.Net.WebRequest request = System.Net.WebRequest.Create("https://token-service.example/getApiToken?provider=" + sProvider);
            // The request is limited to 3.5 seconds; a timeout or any other failure returns "Incorrect".
            request.Timeout = 3500;
            try
            {
                System.Net.WebResponse response = request.GetResponse();
                Console.WriteLine(((System.Net.HttpWebResponse)response).StatusDescription);
                string body = "";
                using (System.IO.Stream stream = response.GetResponseStream())
                {
                    body = new System.IO.StreamReader(stream).ReadToEnd();
                }
                response.Close();
                return body;
            }
            catch (Exception)
            {
                return "Incorrect";
            }
        }
    }
}
