/*
 * Collects a file, title, description and optional location for one new document, copies the
 * chosen file into the current user's documents folder under a GUID name, and announces the
 * result. DoSelectFileCommand sets FilePath and fills an empty title and description from the
 * picked file's base name. SaveButtonEnabled is recomputed whenever the title, path, location
 * toggle or any LocationChangedEvent changes. DoSaveCommand builds a DocumentStructure, sends a
 * DocumentCreateCommand only when the local activity id is non-empty, always publishes
 * DocumentChangedEvent, and ends the dialog by setting IsOpen to false.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Input;

using Peltezo.Naturdata.Client.Events;
using Peltezo.Naturdata.Client.Helpers;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.Commands;
using Peltezo.Naturdata.Domain.CommandBus;

using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Win32;

using Castle.Windsor;


namespace Peltezo.Naturdata.Client.ViewModels
{
    public class DocumentCreateViewModel : NotificationObject
    {
        #region Constants and Fields

        private readonly ICommandSender _commandSender;
        private readonly IEventAggregator _eventAggregator;

        private readonly ICommand _saveCommand;
        private readonly ICommand _cancelCommand;
        private readonly ICommand _selectFileCommand;

        private readonly IWindsorContainer _container;
        /// <summary>
        /// Guid.Empty here means the saved document is only published as an event and no
        /// DocumentCreateCommand is sent.
        /// </summary>
        private readonly Guid _localActivityId;
        private readonly int _activityId;
        private readonly ProgramStructure _program;
        /// <summary>
        /// When non-null, its ShapeWkt becomes the shape the lazily built LocationView validates
        /// the drawn location against.
        /// </summary>
        private readonly LocationStructure _activityLocation;

        /// <summary>
        /// Number of documents that existed when the dialog opened; it numbers the default title,
        /// e.g. 3 gives "&lt;location&gt; - 4".
        /// </summary>
        public int DocumentCount;
        public string LocationName;

        private string _filename;
        /// <summary>
        /// Suggested title: "&lt;location&gt; - &lt;count+1&gt;" at first, replaced by the picked
        /// file's base name when the user has not typed a title.
        /// </summary>
        private string _fileNamePlacehoder;
        private string _description;
        private string _filepath;
        private bool _isOpen;
        private bool _hasLocation;

        private LocationViewModel _locationView;

        #endregion Constants and Fields

        #region Constructors

        public DocumentCreateViewModel(
            ProgramStructure program,
            int documentCount,
            string locationName,
            Guid localActivityId,
            int activityId,
            LocationStructure activityLocation,
            ICommandSender commandSender,
            IEventAggregator eventAggregator,
            IWindsorContainer container)
        {
            // Only the three services are checked; program and activityLocation may be null.
            if (commandSender == null) throw new ArgumentNullException("commandSender");
            if (eventAggregator == null) throw new ArgumentNullException("eventAggregator");
            if (container == null) throw new ArgumentNullException("container");

            _eventAggregator = eventAggregator;
            _localActivityId = localActivityId;
            DocumentCount = documentCount;
            // An empty name becomes the default "Sted". DocumentsViewModel passes "" instead of
            // null, so that default applies there too.
            LocationName = locationName == "" ? "Sted" : locationName;
            _activityId = activityId;
            _commandSender = commandSender;
            _saveCommand = new RelayCommand(DoSaveCommand);
            // Cancel only closes the dialog: nothing is copied, sent or published.
            _cancelCommand = new RelayCommand(_ => { IsOpen = false; });
            _selectFileCommand = new RelayCommand(DoSelectFileCommand);
            _isOpen = true;
            _container = container;
            // Example: LocationName "Myr" and DocumentCount 2 give "Myr - 3".
            _fileNamePlacehoder = LocationName + " - " + (DocumentCount + 1);

            _program = program;
            _activityLocation = activityLocation;

            // The payload is ignored and the event may come from any location view, so every
            // location change makes bindings re-read SaveButtonEnabled.
            _eventAggregator
                .GetEvent<LocationChangedEvent>()
                .Subscribe(location =>
                {
                    RaisePropertyChanged(() => SaveButtonEnabled);
                });
        }

        #endregion Constructors

        #region Methods

        private void DoSelectFileCommand(object obj)
        {
            var dlg = new OpenFileDialog();
            bool? result = dlg.ShowDialog();
            // ShowDialog returns a nullable bool, so only an explicit true counts; cancelling
            // leaves every field as it was.
            if (result == true)
            {
                FilePath = dlg.FileName;
                // Text the user already typed is kept. Otherwise "C:\data\Rapport.pdf" sets both
                // the title and the placeholder to "Rapport".
                if (string.IsNullOrEmpty(Filename))
                {
                    Filename = Path.GetFileNameWithoutExtension(FilePath);
                    FileNamePlacehoder = Path.GetFileNameWithoutExtension(FilePath);
                }
                if (string.IsNullOrEmpty(Description))
                {
                    Description = Path.GetFileNameWithoutExtension(FilePath);
                }
            }
        }

        /// <summary>
        /// Expects FilePath to name an existing file. The only guard is SaveButtonEnabled, and
        /// exceptions from File.Copy are not caught here.
        /// </summary>
        private void DoSaveCommand(object obj)
        {
            var localDocumentsId = Guid.NewGuid();
            var extension = Path.GetExtension(FilePath);

            // The same GUID becomes the document Id, so the stored copy is named after its
            // document, e.g. "<guid>.pdf".
            string fileName = localDocumentsId + extension;

            var localPathFile = Path.Combine(AppConfigManager.Instance.EnsureDocumentsFolderForCurrentUser(), fileName);
            // The copy is overwritten if present, and LocalPathFile points at this copy, not at
            // the user's original file.
            File.Copy(FilePath, localPathFile, true);

            LocationStructure ls = null;
            // LocationView is read only when the location toggle is on; otherwise the document
            // carries a null LocationStructure.
            if (HasLocation)
                ls = LocationView.GetData();
            // A location returned without an identity gets a fresh one, so it is never saved with
            // Guid.Empty.
            if (ls != null && ls.ID == Guid.Empty) ls.ID = Guid.NewGuid();

            var doc = new DocumentStructure
                      {
                          ActivityId = _activityId,
                          LocalActivityId = _localActivityId,
                          DescriptionText = Description,
                          TitleName = Filename,
                          FileDateTime = DateTime.Now,
                          UrlTest = fileName,
                          LocalPathFile = localPathFile,
                          FileTypeName = extension.Replace(".", ""),
                          Id = localDocumentsId,
                          LocationStructure = ls,
                      };

            // Without a local activity id no command is sent, and the document exists only through
            // the published event.
            if (_localActivityId != Guid.Empty)
            {
                // NOTE: Send command that aggregate can handle.
                var createCommand = new DocumentCreateCommand(doc.Id, doc);
                _commandSender.Send(createCommand);
            }
            // Published in either case; DocumentsViewModel's handler appends it or replaces the
            // entry with the same Id.
            _eventAggregator.GetEvent<DocumentChangedEvent>().Publish(doc);

            IsOpen = false;
            // The field is assigned directly, so no PropertyChanged is raised. DocumentCount is
            // unchanged, so the value equals the one set in the constructor.
            _fileNamePlacehoder = LocationName + " - " + (DocumentCount + 1);
        }

        #endregion Methods

        #region Properties

        public ICommand SaveCommand
        {
            get { return _saveCommand; }
        }

        public ICommand CancelCommand
        {
            get { return _cancelCommand; }
        }

        public ICommand SelectFileCommand
        {
            get { return _selectFileCommand; }
        }

        /// <summary>
        /// The title is one of SaveButtonEnabled's inputs, so each real change re-raises it as
        /// well.
        /// </summary>
        public string Filename
        {
            get
            {
                return _filename;
            }
            set
            {
                if (value == _filename)
                {
                    return;
                }

                _filename = value;

                RaisePropertyChanged(() => Filename);
                RaisePropertyChanged(() => SaveButtonEnabled);
            }
        }

        public string FileNamePlacehoder
        {
            get
            {
                return _fileNamePlacehoder;
            }
            set
            {
                if (value == _fileNamePlacehoder)
                {
                    return;
                }

                _fileNamePlacehoder = value;

                RaisePropertyChanged("FileNamePlacehoder");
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
                if (value == _description)
                {
                    return;
                }

                _description = value;

                RaisePropertyChanged(() => Description);
            }
        }

        /// <summary>
        /// There is no equality check, so every assignment raises both notifications, even with the
        /// same path.
        /// </summary>
        public string FilePath
        {
            get { return _filepath; }
            set
            {
                _filepath = value;

                RaisePropertyChanged(() => FilePath);
                RaisePropertyChanged(() => SaveButtonEnabled);
            }
        }

        public bool IsOpen
        {
            get
            {
                return _isOpen;
            }
            set
            {
                _isOpen = value;

                RaisePropertyChanged("IsOpen");
            }
        }

        /// <summary>
        /// Toggling decides whether a completed LocationView is required for saving.
        /// </summary>
        public bool HasLocation
        {
            get { return _hasLocation; }
            set
            {
                _hasLocation = value;
                RaisePropertyChanged("HasLocation");
                RaisePropertyChanged(() => SaveButtonEnabled);
            }
        }


        /// <summary>
        /// Has the same effect as the LocationChangedEvent subscription, for callers that signal
        /// the change directly.
        /// </summary>
        protected void OnLocationChange()
        {
            RaisePropertyChanged(() => SaveButtonEnabled);
        }

        /// <summary>
        /// Resolved from the Windsor container on first access, with an empty LocationStructure as
        /// its locationData argument. SaveButtonEnabled reaches this getter whenever HasLocation is
        /// true.
        /// </summary>
        public LocationViewModel LocationView
        {
            get
            {
                if (_locationView == null)
                {
                    _locationView = _container.Resolve<LocationViewModel>(new { locationData = new LocationStructure() });
                    if (_activityLocation != null)
                    {
                        _locationView.NeedValidateShape = true;
                        _locationView.ValidatingShapeWkt = _activityLocation.ShapeWkt;
                    }

                    _locationView.IsPointSupported = true;
                }

                return _locationView;
            }
        }

        /// <summary>
        /// Example: title "Rapport", a chosen path and no location give true; a whitespace-only
        /// title, or an incomplete location while HasLocation is on, gives false.
        /// </summary>
        public bool SaveButtonEnabled
        {
            get
            {
                // NOTE: We don't care whether location data typed are valid or not,
                //       the user should pick point or shape in the map anyway.
                //       So we just consider it as valid(otherwise button disabled)
                //       when it's in edit mode, to prevent disabling when editing.
                return 
                    !string.IsNullOrWhiteSpace(Filename) && 
                    !string.IsNullOrWhiteSpace(FilePath) &&
                    (!HasLocation || LocationView.IsConsideredAsCompleted);
            }
        }

        
        #endregion Properties
    }
}
