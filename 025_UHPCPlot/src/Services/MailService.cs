/*
 * Sends a software-download notification by SMTP, using the fixed server details in
 * VALTELINMailServerDetails. SendSoftwareUpdateEmail builds the subject and body and hands them to
 * SendEmailAsync on a new background thread, so the caller does not wait on the server. Join lets
 * a caller block until the latest send ends, which matters because a background thread stops when
 * the process exits.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Mail;
using System.Threading;
using UHPC_Plot.Model;

namespace UHPC_Plot.Services
{
    internal class MailService
    {
        private static MailService instance;

        /// <summary>
        /// This holds only the thread from the latest send. A later send overwrites it, and Join
        /// then waits for that send alone.
        /// </summary>
        private Thread SendEmailThread;

        public MailServerModel VALTELINMailServerDetails = new MailServerModel()
        {
            MailServerAddress = GlobalVariables.MailServerAddress,
            MailServerPort = 25,
            MailServerUsername = "noreply@mailer.example",
            MailServerPassword = "<MAIL_SERVER_PASSWORD>",
            MailServerEnableSSL = true,
        };

        private MailService() { }

        public static MailService INSTANCE
        {
            get
            {
                if (instance == null)
                {
                    instance = new MailService();
                }
                return instance;
            }
        }

        /// <summary>
        /// Sends an email notification to the support team when a customer downloads new software
        /// </summary>
        public void SendSoftwareUpdateEmail(string companyName, string companyEmail, string downloadedVersion)
        {
            string subject = $"UHPC Plot Software Downloaded";
            string message = $"Company Name: {companyName}" +
                $"\nCompany Email: {companyEmail}" +
                $"\nSoftware: UHPC Plot" +
                $"\nCurrent version: v2.17.1" +
                $"\nDownloaded version: {downloadedVersion}";

            // The lambda captures subject and message, which are fully built before the thread
            // starts.
            SendEmailThread = new Thread(() =>
            {
                SendEmailAsync(VALTELINMailServerDetails, subject, message, new List<string>() { "downloads@mailer.example" });
            });

            // As a background thread, an unfinished send does not keep the application alive.
            SendEmailThread.IsBackground = true;
            SendEmailThread.Start();
        }

        private void SendEmailAsync(MailServerModel mailServerModel, string subject, string message, List<string> recipients)
        {
            try
            {
                string mailServerAddress = mailServerModel.MailServerAddress;
                int mailServerPort = mailServerModel.MailServerPort;
                string mailServerUsername = mailServerModel.MailServerUsername;
                string mailServerPassword = mailServerModel.MailServerPassword;

                // The using block disposes the client once Send returns or throws.
                using (SmtpClient mailClient = new SmtpClient(mailServerAddress))
                {
                    mailClient.Port = mailServerPort;
                    mailClient.Credentials = new NetworkCredential(mailServerUsername, mailServerPassword);
                    mailClient.EnableSsl = mailServerModel.MailServerEnableSSL;
                    // The timeout is in milliseconds, so 180000 / 1000 = 180 seconds.
                    mailClient.Timeout = 180000; // 3 minutes

                    var msg = new MailMessage();
                    msg.From = new MailAddress(mailServerModel.MailServerUsername);
                    foreach (var recipient in recipients)
                    {
                        // Every recipient goes in Bcc and no To address is set, so recipients do
                        // not see each other.
                        msg.Bcc.Add(recipient);
                    }
                    msg.Subject = subject;
                    msg.Body = message;

                    // Send blocks until the server takes the message or the timeout passes. Any
                    // exception is caught below and only logged, so the caller never learns of a
                    // failure.
                    mailClient.Send(msg);
                }
            }
            catch (Exception exc)
            {
                LogService.WriteToErrorLog(GetType().ToString(), "SendEmailAsync", exc.Message, exc.StackTrace);
            }
        }

        public void Join()
        {
            // Returns at once when no send has started or the latest one has already finished.
            if (SendEmailThread != null && SendEmailThread.IsAlive)
            {
                SendEmailThread.Join();
            }
        }
    }
}
