/*
 * Backs an edit dialog for one document's title, description and optional location. The
 * constructor copies the document's values into bindable properties and subscribes to
 * LocationChangedEvent so that SaveButtonEnabled is re-read. Saving writes the edited values back
 * into the same DocumentStructure, sends a DocumentUpdateCommand only for documents tied to a
 * local activity, publishes DocumentChangedEvent and closes the dialog by setting IsOpen to false.
 * LocationView is resolved lazily from the container, around the document's location or a new
 * empty one.
 */
using System;
using System.Windows.Input;
using Peltezo.Naturdata.Client.Events;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.Commands;
using Peltezo.Naturdata.Domain.CommandBus;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.ViewModel;
using Castle.Windsor;

namespace Peltezo.Naturdata.Client.ViewModels
{
    public class DocumentUpdateViewModel : NotificationObject
    {

        private readonly ICommandSender _commandSender;
        private readonly IEventAggregator _eventAggregator;
        private readonly ICommand _saveCommand;
        private readonly ICommand _cancelCommand;
        private readonly DocumentStructure _documentStructure;
        private readonly IWindsorContainer _container;
        private readonly ProgramStructure _program;
        /// <summary>
        /// Starts as the document's own location; the first read of LocationView replaces a null
        /// value with a new empty LocationStructure.
        /// </summary>
        private LocationStructure _location;

        private string _filename;
        private string _description;

        public DocumentUpdateViewModel(ProgramStructure program, DocumentStructure documentStructure, ICommandSender commandSender, IEventAggregator eventAggregator, IWindsorContainer container)
        {

            if (program == null) throw new ArgumentNullException("program");
            if (documentStructure == null) throw new ArgumentNullException("documentStructure");
            if (commandSender == null) throw new ArgumentNullException("commandSender");
            if (eventAggregator == null) throw new ArgumentNullException("eventAggregator");
            if (container == null) throw new ArgumentNullException("container");

            _program = program;

            _documentStructure = documentStructure;
            _eventAggregator = eventAggregator;
            _commandSender = commandSender;
            _saveCommand = new RelayCommand(DoSaveCommand);
            // Cancel only closes the dialog; nothing is written back to the document.
            _cancelCommand = new RelayCommand(_ => IsOpen = false);
            _container = container;
            // Assigned to the field rather than through IsOpen, so no PropertyChanged is raised
            // during construction.
            _isOpen = true;

            Filename = _documentStructure.TitleName;
            Description = _documentStructure.DescriptionText;
            _location = documentStructure.LocationStructure;
            HasLocation = _location != null;

            // The handler ignores the location it receives: any LocationChangedEvent makes
            // bindings re-read SaveButtonEnabled.
            _eventAggregator.GetEvent<LocationChangedEvent>().Subscribe(location => { RaisePropertyChanged(() => SaveButtonEnabled); });
        }

        private void DoSaveCommand(object obj)
        {
            _documentStructure.DescriptionText = Description;
            _documentStructure.TitleName = Filename;
            // With HasLocation true, GetData supplies the location, creating the location view
            // first if it was never read; otherwise the document's location is cleared.
            _documentStructure.LocationStructure = HasLocation ? LocationView.GetData() : null;
            // A location with an empty id gets a fresh Guid before it is sent or published.
            if (_documentStructure.LocationStructure != null && _documentStructure.LocationStructure.ID == Guid.Empty)
            {
                _documentStructure.LocationStructure.ID = Guid.NewGuid();
            }

            // Documents without a LocalActivityId send no command, but the event below is still
            // published, so listeners see the edit either way.
            if (_documentStructure.LocalActivityId != Guid.Empty)
            {
                var command = new DocumentUpdateCommand(_documentStructure.Id, _documentStructure);
                _commandSender.Send(command);
            }

            _eventAggregator.GetEvent<DocumentChangedEvent>().Publish(_documentStructure);
            IsOpen = false;
        }

        public ICommand SaveCommand
        {
            get { return _saveCommand; }
        }

        public ICommand CancelCommand
        {
            get { return _cancelCommand; }
        }


        public string Filename
        {
            get { return _filename; }
            set
            {
                // An equal value returns early, so no change notification is raised.
                if (value == _filename) return;
                _filename = value;
                RaisePropertyChanged(() => Filename);
                RaisePropertyChanged(() => SaveButtonEnabled);
            }
        }

        public string Description
        {
            get { return _description; }
            set
            {
                if (value == _description) return;
                _description = value;
                RaisePropertyChanged(() => Description);
            }
        }

        private bool _isOpen;
        public bool IsOpen
        {
            get { return _isOpen; }
            set
            {
                // Unlike Filename, this raises PropertyChanged even when the value is unchanged.
                _isOpen = value;
                RaisePropertyChanged("IsOpen");
            }
        }

        private bool _hasLocation;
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

        protected void OnLocationChange()
        {
            RaisePropertyChanged(() => SaveButtonEnabled);
        }

        private LocationViewModel _locationView;
        public LocationViewModel LocationView
        {
            get
            {
                if (_locationView == null)
                {
                    if (_location == null)
                    {
                        _location = new LocationStructure();

                    }
                    // The location is passed as a typed constructor argument, so the resolved view
                    // model edits this same LocationStructure instance.
                    _locationView = _container.Resolve<LocationViewModel>(new TypedArgument<LocationStructure>(_location));
                    _locationView.IsPointSupported = true;
                    _locationView.GeometryView.UpdateGeometryExtent();
                }

                return _locationView;
            }
        }

        public bool SaveButtonEnabled
        {
            // For example, a Filename of "  " gives false whatever the location. "Map" with
            // HasLocation false gives true. "Map" with HasLocation true depends on
            // IsConsideredAsCompleted, and reading it here may create the location view.
            get { return !string.IsNullOrWhiteSpace(Filename) && (!HasLocation || LocationView.IsConsideredAsCompleted); }
        }


    }
}
