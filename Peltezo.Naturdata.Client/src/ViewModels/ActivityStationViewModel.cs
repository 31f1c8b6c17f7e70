/*
 * Shows the program and read-only location of a parent activity station. A parent with a positive
 * ActivityId supplies the program id, name and activity id. Otherwise the program argument
 * supplies the program, and ActivityId stays null. A LocationViewModel is always resolved from the
 * container, from the parent's location or an empty one, and it takes its supported geometry types
 * from the program. Selecting a sted copies its ActivityId and pushes its data into that location
 * view.
 */
using System;
using Peltezo.Naturdata.Client.Events;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Client.Infrastructure.Interfaces;
using Peltezo.Naturdata.Client.Infrastructure.IoC;
using Peltezo.Naturdata.Client.Tasks;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.NaturDbService13Proxy;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.ViewModel;

namespace Peltezo.Naturdata.Client.ViewModels
{
    public class ActivityStationViewModel : EditableObject
    {
        private StedStructure _selectedSted;
        private LocationViewModel _locationView;

        public ActivityStationViewModel(ParentActivityStructure parentActivity, ProgramStructure program)
        {
            if (parentActivity == null) throw new ArgumentNullException("parentActivity");
            if (program == null) throw new ArgumentNullException("program");

            Id = parentActivity.Id;
            // An ActivityId of 0 or less takes the else branch, so the program argument is used
            // and ActivityId stays null.
            if (parentActivity.ActivityId > 0)
            {
                ProgramId = parentActivity.ProgramId;
                ProgramName = parentActivity.ProgramName;
                ActivityId = parentActivity.ActivityId;
            }
            else
            {
                ProgramId = program.Identifier;
                ProgramName = program.Name;
            }

            if (parentActivity.Location != null)
            {
                _locationView = Container.Current.Resolve<LocationViewModel>(new TypedArgument<LocationStructure>(parentActivity.Location));
            }
            else
            {
                _locationView = Container.Current.Resolve<LocationViewModel>(new TypedArgument<LocationStructure>(new LocationStructure()));

            }

            _locationView.IsShapeSupported = program.IsShape;
            _locationView.IsLineSupported = program.IsLine;
            _locationView.IsPointSupported = program.IsPoint;
            // The location is shown but cannot be edited from this view.
            _locationView.IsEditable = false;
        }

        public Guid Id { get; private set; }
        public int? ProgramId { get; set; }
        public string ProgramName { get; set; }
        public int? ActivityId { get; set; }

        public StedStructure SelectedSted
        {
            get { return _selectedSted; }
            set
            {
                _selectedSted = value;
                // A null selection leaves ActivityId and the location view unchanged but still
                // raises all three notifications.
                if (_selectedSted != null)
                {
                    ActivityId = SelectedSted.ActivityId;
                    _locationView.UpdateData(_selectedSted);
                }
                RaisePropertyChanged(() => SelectedSted);
                RaisePropertyChanged(() => LocationView);
                RaisePropertyChanged(() => ActivityId);
            }
        }

        public LocationViewModel LocationView { get { return _locationView; } }
    }
}
