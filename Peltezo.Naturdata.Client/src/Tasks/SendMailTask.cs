/*
 * Wraps one MailMessage as a task: the constructor rejects a null message, and ExecuteTask sends
 * it through a new SmtpClient, then disposes the message.
 */
using System;
using System.Net.Mail;
using Peltezo.Naturdata.Domain.Tasks;

namespace Peltezo.Naturdata.Client.Tasks
{
    /// <summary>
    /// Sends the mail with the SMTP settings of the configuration file (system.net/mailSettings).
    /// </summary>
    public class SendMailTask : TaskBase
    {
        private readonly MailMessage _mailMessage;

        public SendMailTask(MailMessage mailMessage)
            : base(Logger.Current, null)
        {
            if (mailMessage == null) throw new ArgumentNullException("mailMessage");
            _mailMessage = mailMessage;
        }

        public override string Title { get { return "Sender e-mail"; } }

        protected override void ExecuteTask()
        {
            using (var client = new SmtpClient())
            {
                client.Send(_mailMessage);
            }
            // Reached only after Send returns; an exception from Send skips this line.
            _mailMessage.Dispose();
        }
    }
}
