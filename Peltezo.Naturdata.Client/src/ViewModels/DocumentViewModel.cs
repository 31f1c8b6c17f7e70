/*
 * View model for one document attached to an activity, built around a shared DocumentStructure.
 * The constructor copies the structure's fields into notifying properties, and Filename and
 * Description write later edits back into that structure. Four relay commands drive the actions.
 * Edit opens a modal update dialog, Delete sends a delete command and publishes an event, Open
 * hands the stored local path to Process.Start, and Download fetches the content through a worker.
 * After a download the file is written under the current user's documents folder. The new path is
 * then sent as a command, stored on the structure, and the two button-visibility properties are
 * re-raised.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Input;
using Peltezo.Naturdata.Client.Events;
using Peltezo.Naturdata.Client.Helpers;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Client.Infrastructure.Interfaces;
using Peltezo.Naturdata.Client.Models;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.CommandBus;
using Peltezo.Naturdata.Domain.Commands;
using Peltezo.Naturdata.NaturDbService13Proxy;
using log4net;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.ViewModel;

namespace Peltezo.Naturdata.Client.ViewModels
{
    public class DocumentViewModel : NotificationObject
    {
        private readonly ICommandSender _commandSender;
        private readonly IRequestSecurityToken _requestSecurityToken;
        private readonly IEventAggregator _eventAggregator;
        private readonly IDialogService _dialogService;
        private readonly ILog _log;
        private readonly ICommand _editCommand;
        private readonly ICommand _deleteCommand;
        private readonly ICommand _openAttachedFileCommand;
        private readonly ICommand _downloadCommand;
        /// <summary>
        /// Only used to pass on to the update dialog in DoEditCommand.
        /// </summary>
        private readonly ProgramStructure _program;
        /// <summary>
        /// The same instance is shared with the edit dialog and exposed through DocumentStructure.
        /// TitleName, DescriptionText and LocalPathFile are written back into it from this class.
        /// </summary>
        private readonly DocumentStructure _documentStructure;

        private int _id;
        private string _filename;
        private DateTime _createdAt;
        private string _filetype;
        private string _description;

        /// <summary>
        /// Every dependency is null-checked, and each null one throws ArgumentNullException with
        /// its parameter name.
        /// </summary>
        public DocumentViewModel(ProgramStructure program, DocumentStructure documentStructure, ICommandSender commandSender, IEventAggregator eventAggregator, IDialogService dialogService, IRequestSecurityToken requestSecurityToken, ILog log)
        {
            if (program == null) throw new ArgumentNullException("program");
            if (documentStructure == null) throw new ArgumentNullException("documentStructure");
            if (commandSender == null) throw new ArgumentNullException("commandSender");
            if (eventAggregator == null) throw new ArgumentNullException("eventAggregator");
            if (dialogService == null) throw new ArgumentNullException("dialogService");
            if (log == null) throw new ArgumentNullException("log");
            if (requestSecurityToken == null) throw new ArgumentNullException("requestSecurityToken");

            _requestSecurityToken = requestSecurityToken;
            _log = log;
            _dialogService = dialogService;
            _commandSender = commandSender;
            _eventAggregator = eventAggregator;
            // This must come before the property assignments below, because the Filename and
            // Description setters write into _documentStructure.
            _documentStructure = documentStructure;

            _editCommand = new RelayCommand(DoEditCommand);
            _deleteCommand = new RelayCommand(DoDeleteCommand);
            _openAttachedFileCommand = new RelayCommand(DoOpenAttachedFileCommand);
            _downloadCommand = new RelayCommand(DoDownloadCommand);

            Id = documentStructure.Identifier;
            Filename = documentStructure.TitleName;
            Filetype = documentStructure.FileTypeName;
            Description = documentStructure.DescriptionText;
            // A missing file date falls back to the current local time, so CreatedAt is never left
            // at its default.
            CreatedAt = documentStructure.FileDateTime ?? DateTime.Now;
            IsEditable = true;
            _program = program;
        }

        private void DoDownloadCommand(object obj)
        {
            // The save warning is only shown while the document is editable, and any answer other
            // than Yes cancels the download.
            if (IsEditable)
            {
                var result = _dialogService.ShowQuestionDialog("Når du henter en fil vil denne aktivitet og alle ændringer først blive gemt.", "Hent", "Fortryd");
                if (result != MessageBoxResult.Yes)
                {
                    return;
                }
            }
            // The download runs inside the token request's callback, so whether and when it starts
            // depends on RequestToken.
            _requestSecurityToken.RequestToken(() => DownloadFile());
        }

        private void DownloadFile()
        {
            byte[] content = null;
            // The task hands the fetched bytes to this lambda, and the completion handler reads
            // them through the captured local.
            var downloadTask = new DocumentGetTask(Id, _documentStructure.ActivityId, c => content = c, _log);
            var scenario = new ScenarioImpl("", downloadTask);
            var worker = new Worker(scenario, _log);
            worker.InvokeOnCompleteCloseButtonClicked = true;
            worker.CloseDialogOnStop = true;
            worker.WorkerCompleted += a =>
            {
                // A null result is only logged, with no dialog shown, and the file and stored path
                // are left untouched.
                if (content == null)
                {
                    _log.Debug("Document content is empty. DocumentId: " + Id + "; ActivityId: " + _documentStructure.ActivityId);
                    return;
                }

                try
                {
                    // Save file
                    var folderPath = AppConfigManager.Instance.EnsureDocumentsFolderForCurrentUser();
                    var fullFilePath = _documentStructure.LocalPathFile;
                    // The stored path is reused only if it is non-blank and lies under the current
                    // user's documents folder; otherwise a new name is built from LocalId.
                    if (string.IsNullOrWhiteSpace(fullFilePath) || !fullFilePath.StartsWith(folderPath))
                    {
                        // The extension gets a leading dot if it lacks one. For example, a
                        // FileTypeName of "pdf" or ".pdf" both give the name LocalId followed by
                        // ".pdf".
                        var ext = _documentStructure.FileTypeName.StartsWith(".", StringComparison.OrdinalIgnoreCase)
                                ? _documentStructure.FileTypeName : "." + _documentStructure.FileTypeName;
                        var filename = string.Format("{0}{1}", LocalId, ext);
                        fullFilePath = Path.Combine(folderPath, filename);
                    }

                    var file = new FileInfo(fullFilePath);
                    // FileInfo.Create creates the file or overwrites an existing one, so a
                    // repeated download replaces the earlier copy.
                    using (var stream = file.Create())
                    {
                        stream.Write(content, 0, content.Length);
                    }

                    // The new path is persisted through a command before the in-memory structure
                    // is updated. The visibility properties are then re-raised so the Open button
                    // appears and the Download button hides.
                    _commandSender.Send(new DocumentUpdateDocumentLocalPathFileCommand(LocalId, fullFilePath));
                    _documentStructure.LocalPathFile = fullFilePath;
                    RaisePropertyChanged(() => DownloadButtonVisible);
                    RaisePropertyChanged(() => OpenAttachedFileButtonVisible);
                }
                catch (Exception e)
                {
                    // Any failure while creating the folder, writing the file or sending the
                    // command lands here. It is logged, and its message is shown to the user.
                    _log.Error("Error while processing document.", e);
                    _dialogService.ShowErrorDialog("Filen kunne ikke gemmes: " + e.Message);
                }
            };
            worker.Run();
        }

        private void DoOpenAttachedFileCommand(object obj)
        {
            // Uses the stored path as is; whether the file exists is only checked by
            // OpenAttachedFileButtonVisible.
            Process.Start(_documentStructure.LocalPathFile);
        }

        private void DoDeleteCommand(object obj)
        {
            // The delete command is sent first; subscribers to the event then receive the
            // document's LocalId Guid.
            _commandSender.Send(new DocumentDeleteCommand(LocalId));
            _eventAggregator.GetEvent<DocumentDeletedEvent>().Publish(LocalId);
        }

        private void DoEditCommand(object obj)
        {
            // The anonymous object supplies constructor arguments by name, so its property names
            // must match the update view model's parameter names.
            var vm = IoC.Container.Current.Resolve<DocumentUpdateViewModel>(new { program = _program, documentStructure = _documentStructure });
            var view = IoC.Container.Current.Resolve<IView<DocumentUpdateViewModel>>();
            view.SetContext(vm);
            view.ShowDialog();
        }

        public ICommand EditCommand { get { return _editCommand; } }
        public ICommand DeleteCommand { get { return _deleteCommand; } }
        public ICommand OpenAttachedFileCommand { get { return _openAttachedFileCommand; } }
        public ICommand DownloadCommand { get { return _downloadCommand; } }

        /// <summary>
        /// LocalId is the structure's Guid and is used for commands and events. Id is the integer
        /// identifier, where 0 means the document has no stored server copy.
        /// </summary>
        public Guid LocalId
        {
            get { return _documentStructure.Id; }
        }

        public int Id
        {
            get
            {
                return _id;
            }
            set
            {
                if (value == _id) return;
                _id = value;
                RaisePropertyChanged(() => Id);
                // Status and both button visibilities depend on Id, so they are re-raised whenever
                // it changes.
                RaisePropertyChanged(() => Status);
                RaisePropertyChanged(() => OpenAttachedFileButtonVisible);
                RaisePropertyChanged(() => DownloadButtonVisible);
            }
        }
        public string Filename
        {
            get
            {
                return _filename;
            }
            set
            {
                if (value == _filename) return;
                _filename = value;
                RaisePropertyChanged("Filename");
                // Also keeps the shared structure's TitleName in step with the edited name.
                _documentStructure.TitleName = _filename;
            }
        }
        public DateTime CreatedAt
        {
            get
            {
                return _createdAt;
            }
            set
            {
                if (value == _createdAt) return;
                _createdAt = value;
                RaisePropertyChanged("CreatedAt");
            }
        }
        public string Filetype
        {
            get
            {
                return _filetype;
            }
            set
            {
                // Unlike Filename and Description, Filetype and CreatedAt are not written back to
                // the structure.
                if (value == _filetype) return;
                _filetype = value;
                RaisePropertyChanged("Filetype");
            }
        }
        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                if (value == _description) return;
                _description = value;
                RaisePropertyChanged("Description");
                // Also keeps the shared structure's DescriptionText in step.
                _documentStructure.DescriptionText = _description;
            }
        }
        public string StedInfo
        {
            get
            {
                // A document without a location shows an empty string, not null.
                if (_documentStructure.LocationStructure == null)
                    return "";
                return _documentStructure.LocationStructure.Name;
            }
        }
        public string Status
        {
            get
            {
                // Status switches between two texts on whether Id is nonzero.
                return Id != 0 ? "Indleveret" : "Ikke indleveret";
            }
        }

        public bool OpenAttachedFileButtonVisible
        {
            get
            {
                // True only when a non-blank path is stored and the file exists on disk; the file
                // system is checked on every read.
                if (string.IsNullOrWhiteSpace(_documentStructure.LocalPathFile))
                    return false;
                return File.Exists(_documentStructure.LocalPathFile);
            }
        }

        /// <summary>
        /// Also reads the file system on every call. With Id 0 and no local file, neither this nor
        /// the Open button is visible.
        /// </summary>
        public bool DownloadButtonVisible
        {
            get
            {
                // Visible if has id in storage, but file is not exists
                return Id != 0
                       && (
                           string.IsNullOrWhiteSpace(_documentStructure.LocalPathFile)
                           || !File.Exists(_documentStructure.LocalPathFile)
                           );
            }
        }

        public DocumentStructure DocumentStructure
        {
            get { return _documentStructure; }
        }

        /// <summary>
        /// A plain property without change notification. It controls whether DoDownloadCommand asks
        /// for confirmation first.
        /// </summary>
        public bool IsEditable { get; set; }
    }
}
