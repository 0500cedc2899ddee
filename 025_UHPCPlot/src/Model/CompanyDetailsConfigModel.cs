/*
 * Loads, saves and deletes company details kept as indented JSON in the single file at
 * GlobalVariables.UHPCCompanyDetailsFilePath, all through one shared instance. Each method catches
 * and logs its own exceptions, so callers never see a failure. A failed read, or JSON that
 * deserializes to null, yields a new, empty CompanyDetailsModel. A failed save or delete is only
 * logged.
 */
using Newtonsoft.Json;
using System;
using static UHPC_Plot.Enums;
using UHPC_Plot.Services;
using UHPC_Plot.Utils;

namespace UHPC_Plot.Model
{
    internal class CompanyDetailsConfigModel
    {
        /// <summary>
        /// The private constructor means code outside the class cannot create instances and must go
        /// through INSTANCE.
        /// </summary>
        private CompanyDetailsConfigModel() { }

        public static CompanyDetailsConfigModel INSTANCE = new CompanyDetailsConfigModel();

        public CompanyDetailsModel FetchCompanyDetails()
        {
            try
            {
                var configResult = FileUtils.ReadAllText(GlobalVariables.UHPCCompanyDetailsFilePath);
                // Any state other than SUCCESS returns a fresh model whose IsEmpty is true, never
                // null.
                if (configResult.state != FileActionState.SUCCESS)
                {
                    return new CompanyDetailsModel();
                }

                // The JSON text null deserializes to null, and the ?? turns that into an empty
                // model.
                return JsonConvert.DeserializeObject<CompanyDetailsModel>(configResult.text) ?? new CompanyDetailsModel();
            }
            catch (Exception exc)
            {
                LogService.WriteToErrorLog(GetType().ToString(), "FetchSavedDetails", exc.Message, exc.StackTrace);
                return new CompanyDetailsModel();
            }
        }

        public void SaveCompanyDetails(CompanyDetailsModel cdm)
        {
            try
            {
                // Newtonsoft also writes the read-only IsEmpty property, but with no setter it is
                // skipped when read back.
                string json = JsonConvert.SerializeObject(cdm, Formatting.Indented);

                FileUtils.WriteAllText(GlobalVariables.UHPCCompanyDetailsFilePath, json);
            }
            catch (Exception exc)
            {
                LogService.WriteToErrorLog(GetType().ToString(), "FetchSavedDetails", exc.Message, exc.StackTrace);
            }
        }

        public void ForgetCompanyDetails()
        {
            try
            {
                FileUtils.Delete(GlobalVariables.UHPCCompanyDetailsFilePath);
            }
            catch (Exception exc)
            {
                LogService.WriteToErrorLog(GetType().ToString(), "ForgetCompanyDetails", exc.Message, exc.StackTrace);
            }
        }
    }
}
