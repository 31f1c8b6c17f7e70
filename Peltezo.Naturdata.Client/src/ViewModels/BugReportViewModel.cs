/*
 * Collects a bug report (the sender's address and a message) and delivers it with the logged-in
 * user's metadata and a copy of the error log. Delivery either POSTs JSON to a configured endpoint
 * or queues a mail through a Worker. Send first reads the AppSettings keys FromEmail and
 * AdminEmail and stops if either is blank. A parsable SendMailEndpoint then selects the REST path;
 * otherwise the mail path runs. Both paths briefly switch the Error-level RollingFileAppender to
 * MinimalLock so its file can be copied, and they keep the previous model in shared fields that
 * ResetAppenderLockingModel reads. IsEnabled, FromEmail and Message feed IsSendEnabled, and IsOpen
 * turns false after a successful send or on cancel.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Mail;
using System.Text;
using System.Windows;

namespace Peltezo.Naturdata.Client.ViewModels
{
    using System;
    using System.Configuration;
    using System.IO;
    using System.Linq;
    using System.Windows.Input;

    using Peltezo.Naturdata.Client.Infrastructure;
    using Peltezo.Naturdata.Client.Tasks;

    using log4net;
    using log4net.Appender;

    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.ViewModel;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public class BugReportViewModel : NotificationObject
    {
        private readonly ICommand _sendCommand;
        private readonly ICommand _cancelCommand;

        /// <summary>
        /// The Error-level file appender found by the most recent send. Together with _lockingModel
        /// it tells ResetAppenderLockingModel what to restore.
        /// </summary>
        private RollingFileAppender _errorAppender;
        /// <summary>
        /// The locking model the appender had before it was switched to MinimalLock. It stays null
        /// until a send finds an appender.
        /// </summary>
        private log4net.Appender.FileAppender.LockingModelBase _lockingModel;

        private bool _isEnabled;
        private string _fromEmail;
        private string _message;
        private bool _isOpen;

        /// <summary>
        /// Starts open and enabled. Cancel only sets IsOpen false and sends nothing.
        /// </summary>
        public BugReportViewModel()
        {
            _isOpen = true;
            _sendCommand = new DelegateCommand(DoSendCommand);
            _cancelCommand = new DelegateCommand(() => { IsOpen = false; });
            _isEnabled = true;
        }

        /// <summary>
        /// Checks the configuration and then picks a delivery path. Any exception thrown
        /// synchronously while building or starting the send is logged here instead of reaching the
        /// command caller.
        /// </summary>
        private void DoSendCommand()
        
        {
            // The AppSettings FromEmail value is the mail sender address. The user-entered
            // FromEmail property only appears in the subject and the JSON payload.
            var from = ConfigurationManager.AppSettings["FromEmail"];
            if (string.IsNullOrWhiteSpace(from))
            {
                Logger.Current.Debug("Missing FromEmail key from configuration file");
                return;
            }

            // A blank AdminEmail ends the send without writing a log entry.
            var to = ConfigurationManager.AppSettings["AdminEmail"];
            if (string.IsNullOrWhiteSpace(to))
            {
                return;
            }

            try
            {
                var endpointUrl = ConfigurationManager.AppSettings["SendMailEndpoint"];
                Uri endpoint;
                // Any string that Uri.TryCreate accepts as absolute or relative selects the REST
                // path, and the mail path below is then skipped entirely.
                if (!string.IsNullOrWhiteSpace(endpointUrl) && Uri.TryCreate(endpointUrl, UriKind.RelativeOrAbsolute, out endpoint))
                {
                    SendByRestApi(endpoint);

                    return;
                }

                // ApplicationContext.Current.LoggedInUser must be set, or the metadata line below
                // throws into the catch block.
                var mailMessage = new MailMessage { From = new MailAddress(from) };
                mailMessage.To.Add(new MailAddress(to));
                mailMessage.Subject = "[Bug Report] from " + FromEmail;
                var bodyBuilder = new StringBuilder();
                // The body is the user's message, then a "User Information:" line, then the user's
                // metadata as indented JSON.
                bodyBuilder.AppendLine(Message);
                bodyBuilder.AppendLine("User Information:");
                bodyBuilder.AppendLine(JsonConvert.SerializeObject(ApplicationContext.Current.LoggedInUser.UserMetadata, Formatting.Indented));
                mailMessage.Body = bodyBuilder.ToString();
                // Takes the first RollingFileAppender, across all log4net repositories, whose
                // threshold is exactly Error. Appenders at other thresholds are ignored, and if
                // none is found no log is attached.
                _errorAppender = log4net.LogManager.GetAllRepositories()
                    .SelectMany(x => x.GetAppenders().OfType<RollingFileAppender>()).FirstOrDefault(x => x.Threshold == log4net.Core.Level.Error);
                if (_errorAppender != null)
                {
                    _lockingModel = _errorAppender.LockingModel;
                    // MinimalLock opens the log file only for each write. Switching to it and
                    // calling ActivateOptions releases the appender's hold so File.Copy can read
                    // the file.
                    _errorAppender.LockingModel = new log4net.Appender.FileAppender.MinimalLock();
                    _errorAppender.ActivateOptions();
                    // The copy, Error.txt next to the log, is overwritten on every send and is the
                    // file that gets attached.
                    var filename = Path.Combine(Path.GetDirectoryName(_errorAppender.File), "Error.txt");
                    File.Copy(_errorAppender.File, filename, true);
                    mailMessage.Attachments.Add(new Attachment(filename));
                }

                // The original locking model is restored only from the worker's completion or
                // failure events. Completion also sets IsOpen false.
                var worker = new Worker(new ScenarioImpl("", new SendMailTask(mailMessage)), Logger.Current);
                worker.WorkerCompleted += _ =>
                    {
                        IsOpen = false;
                        ResetAppenderLockingModel();
                    };
                worker.WorkerFailed += _ => ResetAppenderLockingModel();
                worker.Run();
            }
            catch (Exception e)
            {
                Logger.Current.Error("Send bug report", e);
            }
        }

        /// <summary>
        /// Builds the same body as the mail path, adds the error log text, and posts the result as
        /// JSON. The dialog closes only on a success status; each failure is logged and shows an
        /// error box.
        /// </summary>
        private void SendByRestApi(Uri endpoint)
        {
            var bodyBuilder = new StringBuilder();
            bodyBuilder.AppendLine(Message);
            bodyBuilder.AppendLine("User Information:");
            bodyBuilder.AppendLine(JsonConvert.SerializeObject(ApplicationContext.Current.LoggedInUser.UserMetadata, Formatting.Indented));
            // Stays empty when no error appender is found, so the payload always carries an Error
            // field.
            var error = "";
            _errorAppender = log4net.LogManager.GetAllRepositories()
                    .SelectMany(x => x.GetAppenders().OfType<RollingFileAppender>()).FirstOrDefault(x => x.Threshold == log4net.Core.Level.Error);
            if (_errorAppender != null)
            {
                _lockingModel = _errorAppender.LockingModel;
                _errorAppender.LockingModel = new log4net.Appender.FileAppender.MinimalLock();
                _errorAppender.ActivateOptions();
                var filename = Path.Combine(Path.GetDirectoryName(_errorAppender.File), "Error.txt");
                File.Copy(_errorAppender.File, filename, true);
                error = File.ReadAllText(filename);
                // The lock is restored at once here because the log text has already been read
                // into memory.
                ResetAppenderLockingModel();
            }

            // The payload keys are Subject, Body, Error and FromEmail. The configured AdminEmail
            // is checked beforehand but is not sent.
            var mailMessage = new JObject
            {
                { "Subject", "[Bug Report] from " + FromEmail },
                { "Body", bodyBuilder.ToString() },
                { "Error", error },
                { "FromEmail", FromEmail }
            };

            var json = JsonConvert.SerializeObject(mailMessage, Formatting.Indented);

            var client = new HttpClient();
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            // Disabling here makes IsSendEnabled false. The continuation sets IsEnabled back to
            // true first, whatever the outcome.
            IsEnabled = false;
            client
                .PostAsync(endpoint, new StringContent(json, Encoding.UTF8, "application/json"))
                .ContinueWith(ct =>
                    {
                        IsEnabled = true;
                        client.Dispose();
                        // A faulted or cancelled post logs the exception, shows the failure box
                        // and leaves the dialog open.
                        if (ct.IsFaulted || ct.IsCanceled)
                        {
                            Logger.Current.Error("SendMail - REST service", ct.Exception);
                            ShowSendMailFailed();
                            return;
                        }

                        var response = ct.Result;
                        if (response.IsSuccessStatusCode)
                        {
                            IsOpen = false;
                            response.Dispose();
                        }
                        else
                        {
                            // For a non-success status, the response body is read so the server's
                            // text goes into the log. The response is then disposed and the
                            // failure box shown, while IsOpen stays true.
                            response.Content.ReadAsStringAsync().ContinueWith(s =>
                            {
                                response.Dispose();
                                var responseText = s.Result;
                                Logger.Current.Error("SendMail - REST service: " + responseText);
                                ShowSendMailFailed();
                            });
                        }
                    });
        }

        private static void ShowSendMailFailed()
        {
            MessageBox.Show(
                "Afsendelse af email fejlede. Forsøg venligst igen senere eller kontakt QUABETRO's support hvis problemet vedbliver.", 
                "NaturAppl",
                MessageBoxButton.OK,
                MessageBoxImage.Error);
        }

        /// <summary>
        /// Does nothing unless a send has stored both an appender and its earlier model. Otherwise
        /// it puts that model back and reactivates the appender.
        /// </summary>
        private void ResetAppenderLockingModel()
        {
            if (_errorAppender == null || _lockingModel == null)
            {
                return;
            }

            _errorAppender.LockingModel = _lockingModel;
            _errorAppender.ActivateOptions();
        }

        public ICommand SendCommand
        {
            get
            {
                return _sendCommand;
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                return _cancelCommand;
            }
        }

        /// <summary>
        /// Each change also re-raises IsSendEnabled, as FromEmail and Message do, so the send
        /// button follows all three inputs.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }
            set
            {
                if (value == _isEnabled)
                {
                    return;
                }

                _isEnabled = value;
                RaisePropertyChanged(() => IsEnabled);
                RaisePropertyChanged(() => IsSendEnabled);
            }
        }

        public string FromEmail
        {
            get
            {
                return _fromEmail;
            }
            set
            {
                if (value == _fromEmail)
                {
                    return;
                }

                _fromEmail = value;
                RaisePropertyChanged(() => FromEmail);
                RaisePropertyChanged(() => IsSendEnabled);
            }
        }

        public string Message
        {
            get
            {
                return _message;
            }
            set
            {
                if (value == _message)
                {
                    return;
                }

                _message = value;
                RaisePropertyChanged(() => Message);
                RaisePropertyChanged(() => IsSendEnabled);
            }
        }

        /// <summary>
        /// Evaluates whether send button is enabled
        /// </summary>
        public bool IsSendEnabled
        {
            // Whitespace counts as empty. For example, a filled FromEmail with Message "   " gives
            // false, and both filled while a post is in flight also gives false.
            get { return !string.IsNullOrWhiteSpace(FromEmail) && !string.IsNullOrWhiteSpace(Message) && IsEnabled; }
        }

        public bool IsOpen
        {
            get
            {
                return _isOpen;
            }
            set
            {
                if (value == _isOpen)
                {
                    return;
                }

                _isOpen = value;
                RaisePropertyChanged(() => IsOpen);
            }
        }
    }
}
