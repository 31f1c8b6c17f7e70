/*
 * Keeps one activity's list of document view models in step with DocumentChangedEvent and
 * DocumentDeletedEvent on the shared event aggregator, and tracks a running document count. New
 * documents come from the DocumentCreateViewModel dialog opened by DoCreateCommand and from
 * DoTakePhotoCommand. Both only publish DocumentChangedEvent, whose handler either replaces the
 * entry with the same id or appends and counts it. Edit, delete, open and download forward to the
 * selected DocumentViewModel's own commands. Dispose must be called to release the two
 * subscriptions taken in the constructor.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Peltezo.Naturdata.Client.Events;
using Peltezo.Naturdata.Client.Helpers;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Client.Views;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.Commands;
using Peltezo.Naturdata.Domain.CommandBus;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.ViewModel;

using Microsoft.Win32;

namespace Peltezo.Naturdata.Client.ViewModels
{
    /// <summary>
    /// View model for documents tab.
    /// </summary>
    public class DocumentsViewModel : NotificationObject, IDisposable
    {
        #region Constants and Fields

        private readonly IEventAggregator _eventAggregator;
        private readonly ICommandSender _commandSender;

        private readonly ICommand _createCommand;
        private readonly ICommand _editCommand;
        private readonly ICommand _deleteCommand;
        private readonly ICommand _openAttachedFileCommand;
        private readonly ICommand _downloadCommand;
        private readonly ICommand _takePhotoCommand;
        private readonly ICommand _saveAsCommand;

        private readonly Guid _localActivityId;
        private readonly int _activityId;
        /// <summary>
        /// Has no change notification; it is passed to the create dialog, which turns null into "".
        /// </summary>
        private string _locationName;
        /// <summary>
        /// Starts from the constructor argument, rises by one for each appended document and falls
        /// by one for each removal. It numbers the create dialog's default title.
        /// </summary>
        private int _documentCount;
        private readonly ProgramStructure _program;
        /// <summary>
        /// Kept only so Dispose can unsubscribe exactly the handlers registered in the constructor.
        /// </summary>
        private readonly SubscriptionToken _documentChangedEventToken;
        private readonly SubscriptionToken _documentDeletedEventToken;

        private ObservableCollection<DocumentViewModel> _documentViewModels;
        private DocumentViewModel _selectedDocument;
        /// <summary>
        /// Assigned from outside through ActivityLocationViewModel. DoCreateCommand calls GetData
        /// on it, so it must be set before CreateCommand runs.
        /// </summary>
        private LocationViewModel _activityLocationVM;

        #endregion Constants and Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DocumentsViewModel" /> class.
        /// </summary>
        /// <param name="eventAggregator">
        /// The event aggregator.
        /// </param>
        public DocumentsViewModel(
            ProgramStructure program,
            int documentCount,
            Guid localActivityId,
            int activityId,
            IEventAggregator eventAggregator,
            ICommandSender commandSender)
        {
            if (eventAggregator == null) throw new ArgumentNullException("eventAggregator");
            if (commandSender == null) throw new ArgumentNullException("commandSender");

            _commandSender = commandSender;
            _eventAggregator = eventAggregator;
            _localActivityId = localActivityId;
            _activityId = activityId;
            _documentCount = documentCount;
            _program = program;
            // Defaults to true; setting it false disables the edit and delete forwarding, but not
            // open, download or save-as.
            IsEditable = true;
            _createCommand = new RelayCommand(DoCreateCommand);
            // Edit and delete do nothing without a selection or when IsEditable is false, checked
            // through IsEditDeleteEnabled at execution time.
            _editCommand = new RelayCommand(a =>
                                            {
                                                if (!IsEditDeleteEnabled) return;
                                                SelectedDocument.EditCommand.Execute(a);
                                            });
            _deleteCommand = new RelayCommand(a =>
                                              {
                                                  if (!IsEditDeleteEnabled) return;
                                                  SelectedDocument.DeleteCommand.Execute(a);
                                              });
            // Open and download need only a selection, not IsEditable.
            _openAttachedFileCommand = new RelayCommand(a =>
                                                        {
                                                            if (SelectedDocument == null) return;
                                                            SelectedDocument.OpenAttachedFileCommand.Execute(a);
                                                        });
            _downloadCommand = new RelayCommand(a =>
                                                {
                                                    if (SelectedDocument == null) return;
                                                    SelectedDocument.DownloadCommand.Execute(a);
                                                });
            _takePhotoCommand = new DelegateCommand(DoTakePhotoCommand);

            // Both handlers stay registered until Dispose, so this instance keeps receiving events
            // from any publisher on the aggregator.
            _documentChangedEventToken = _eventAggregator
                .GetEvent<DocumentChangedEvent>()
                .Subscribe(HandleDocumentChangedEvent);
            _documentDeletedEventToken = _eventAggregator
                .GetEvent<DocumentDeletedEvent>()
                .Subscribe(HandleDocumentDeletedEvent);

            _saveAsCommand = new DelegateCommand(DoSaveAsCommand);
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Dereferences SelectedDocument without a null check; IsSaveAsEnabled gates it in the UI.
        /// Copy failures are logged and shown in a message box instead of being thrown.
        /// </summary>
        private void DoSaveAsCommand() 
        {
            var doc = SelectedDocument.DocumentStructure;
            // Example: title "Rapport" with FileTypeName "pdf" suggests Rapport.pdf in the
            // personal folder; AddExtension appends DefaultExt when the user omits it.
            var dialog = new SaveFileDialog
                             {
                                 InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                                 AddExtension = true, 
                                 DefaultExt = doc.FileTypeName,
                                 FileName = doc.TitleName,
                                 Filter = "Alle|*.*"
                             };
            
            bool? result = dialog.ShowDialog();
            
            if (result == true)
            {
                try
                {
                    // Copies the stored local file, overwriting any file at the chosen path.
                    File.Copy(doc.LocalPathFile, dialog.FileName, true);
                }
                catch(Exception e)
                {
                    Logger.Current.Error("Document - SaveAs", e);
                    MessageBox.Show(e.Message, "NaturAppl");
                }
            }
        }


        /// <summary>
        /// Takes a photo using the webcam.
        /// </summary>
        private void DoTakePhotoCommand()
        {
            // The webcam window is modal, and its ImagePath is read only after it closes with a
            // true result.
            var takePhotoView = new TakePhotoView
                                {
                                    WindowStartupLocation = WindowStartupLocation.CenterScreen
                                };
            bool? result = takePhotoView.ShowDialog();
            if (result != true)
            {
                return;
            }

            string photoFile = takePhotoView.ImagePath;
            // A blank path or a file no longer on disk yields no document.
            if (string.IsNullOrWhiteSpace(photoFile) || !File.Exists(photoFile))
            {
                return;
            }

            // The photo file is used in place and not copied. Both title and description are the
            // capture time, e.g. "05-03-2024 14:07:09". FileTypeName keeps the dot, e.g. ".jpg",
            // unlike the create dialog, which strips it.
            var doc = new DocumentStructure
                      {
                          ActivityId = _activityId,
                          LocalActivityId = _localActivityId,
                          DescriptionText = DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss"),
                          TitleName = DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss"),
                          FileDateTime = DateTime.Now,
                          UrlTest = string.Empty,
                          LocalPathFile = photoFile,
                          FileTypeName = Path.GetExtension(photoFile),
                          Id = Guid.NewGuid()
                      };
            
            
            // Follows the same rule as the create dialog: a command only when a local activity id
            // exists, the event in every case.
            if (_localActivityId != Guid.Empty)
            {
                // NOTE: Send command that aggregate can handle.
                var createCommand = new DocumentCreateCommand(doc.Id, doc);
                _commandSender.Send(createCommand);
            }
            // This instance is subscribed too, so the photo reaches the list through
            // HandleDocumentChangedEvent.
            _eventAggregator.GetEvent<DocumentChangedEvent>().Publish(doc);
        }

        /// <summary>
        /// Matches on LocalId; an id that is not in the list is ignored and leaves the count
        /// unchanged.
        /// </summary>
        private void HandleDocumentDeletedEvent(Guid obj)
        {
            DocumentViewModel foundDocument = DocumentViewModels.FirstOrDefault(x => x.LocalId == obj);

            if (foundDocument == null)
            {
                return;
            }

            DocumentViewModels.Remove(foundDocument);
            _documentCount--;
        }

        /// <summary>
        /// Serves both create and update. A fresh DocumentViewModel is resolved each time. With
        /// three items and a match at index 1, RemoveAt(1) and Insert(1) keep the position and the
        /// count. With no match, the item is appended and the count grows by one.
        /// </summary>
        private void HandleDocumentChangedEvent(DocumentStructure obj)
        {
            DocumentViewModel documentViewModel = DocumentViewModels.FirstOrDefault(x => x.LocalId == obj.Id);
            DocumentViewModel newDocumentViewModel = IoC.Container.Current.Resolve<DocumentViewModel>(new { program = _program, documentStructure = obj });

            if (documentViewModel != null)
            {
                int index = DocumentViewModels.IndexOf(documentViewModel);
                DocumentViewModels.RemoveAt(index);
                DocumentViewModels.Insert(index, newDocumentViewModel);
                return;
            }

            _documentCount++;
            DocumentViewModels.Add(newDocumentViewModel);
        }

        /// <summary>
        /// ShowDialog blocks until the dialog closes; a saved document arrives through
        /// DocumentChangedEvent, not through a return value.
        /// </summary>
        private void DoCreateCommand(object obj)
        {
            var documentVM = IoC.Container.Current.Resolve<DocumentCreateViewModel>(
                new
                {
                    locationName = _locationName == null ? "" : _locationName,
                    documentCount = _documentCount,
                    localActivityId = _localActivityId,
                    activityId = _activityId,
                    program = _program,
                    activityLocation = _activityLocationVM.GetData()
                });
            var view = IoC.Container.Current.Resolve<IView<DocumentCreateViewModel>>();
            view.SetContext(documentVM);
            view.ShowDialog();
            
        }
        #endregion Methods

        #region Properties

        public bool IsEditable
        {
            get;
            set;
        }

        public ICommand CreateCommand
        {
            get { return _createCommand; }
        }

        public ICommand EditCommand
        {
            get { return _editCommand; }
        }

        public ICommand DeleteCommand
        {
            get { return _deleteCommand; }
        }

        public ICommand OpenAttachedFileCommand
        {
            get { return _openAttachedFileCommand; }
        }

        public ICommand DownloadCommand
        {
            get { return _downloadCommand; }
        }

        public ICommand TakePhotoCommand
        {
            get { return _takePhotoCommand; }
        }

        public ICommand SaveAsCommand
        {
            get { return _saveAsCommand; }
        }
        /// <summary>
        /// The current documents.
        /// </summary>
        public ObservableCollection<DocumentViewModel> DocumentViewModels
        {
            // Created lazily on first read, so the getter never returns null.
            get
            {
                return _documentViewModels ??
                       (_documentViewModels = new ObservableCollection<DocumentViewModel>());
            }

            set
            {
                if (value == _documentViewModels)
                {
                    return;
                }

                _documentViewModels = value;
                RaisePropertyChanged("DocumentViewModels");
            }
        }

        /// <summary>
        /// The selected document.
        /// </summary>
        public DocumentViewModel SelectedDocument
        {
            get
            {
                return _selectedDocument;
            }

            set
            {
                if (value == _selectedDocument)
                {
                    return;
                }

                // Every flag that depends on the selection is re-raised here, because none of them
                // has its own notification source.
                _selectedDocument = value;
                RaisePropertyChanged("SelectedDocument");
                RaisePropertyChanged(() => IsItemButtonsEnabled);
                RaisePropertyChanged(() => IsEditDeleteEnabled);
                RaisePropertyChanged(() => IsSaveAsEnabled);
            }
        }


        public bool IsEditMode
        {
            get;
            set;
        }

        public bool IsItemButtonsEnabled
        {
            get
            {
                return SelectedDocument != null;
            }
        }

        /// <summary>
        /// Both conditions are needed; the edit and delete commands check this same value before
        /// forwarding.
        /// </summary>
        public bool IsEditDeleteEnabled
        {
            get { return IsEditable && SelectedDocument != null; }
        }

        public bool IsCameraAvailable
        {
            get
            {
                // Queries the device on every read, and no change notification is raised when a
                // webcam is plugged in or removed.
                return DeviceHelper.HasWebcam();
            }
        }

        public bool IsSaveAsEnabled
        {
            get
            {
                // Checks the disk at read time, but it is only re-evaluated when SelectedDocument
                // changes, so a file deleted afterwards is not noticed until the selection moves.
                return SelectedDocument != null &&
                    SelectedDocument.DocumentStructure != null &&
                    !string.IsNullOrWhiteSpace(SelectedDocument.DocumentStructure.LocalPathFile) &&
                    File.Exists(SelectedDocument.DocumentStructure.LocalPathFile);
            }
        }
        #endregion Properties



        #region IDisposable Members

        /// <summary>
        /// Releases both aggregator subscriptions; without it the instance keeps handling document
        /// events.
        /// </summary>
        public void Dispose()
        {
            _eventAggregator.GetEvent<DocumentChangedEvent>().Unsubscribe(_documentChangedEventToken);
            _eventAggregator.GetEvent<DocumentDeletedEvent>().Unsubscribe(_documentDeletedEventToken);
        }

        #endregion

        public string LocationName
        {
            get { return _locationName; }
            set { _locationName = value; }
        }

        /// <summary>
        /// Read-only; it changes only through the event handlers.
        /// </summary>
        public int DocumentCount
        {
            get { return _documentCount; }
        }

        /// <summary>
        /// Must be set before CreateCommand runs, because DoCreateCommand reads the activity
        /// location from it.
        /// </summary>
        public LocationViewModel ActivityLocationViewModel
        {
            get { return _activityLocationVM; }
            set { _activityLocationVM = value; }
        }
    }
}
