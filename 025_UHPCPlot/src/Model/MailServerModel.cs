namespace UHPC_Plot.Model
{
    /// <summary>
    /// The SMTP server and account that MailService sends through.
    /// </summary>
    public class MailServerModel
    {
        public string MailServerAddress { get; set; }
        public int MailServerPort { get; set; }
        public string MailServerUsername { get; set; }
        public string MailServerPassword { get; set; }
        public bool MailServerEnableSSL { get; set; }
    }
}
