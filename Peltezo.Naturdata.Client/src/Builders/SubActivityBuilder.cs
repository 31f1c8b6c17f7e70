/*
 * Creates sub-activity view models from a sub-activity definition, then fills them through chained
 * extension calls with stored data, program, edit state and location. Build copies the
 * definition's flags and gives each model a fresh UniqueId. WithLocation reads Identifier and
 * IsEditable from the model, so it gives the intended location view only after WithData and
 * WithEditable have run.
 */
using System;
using Castle.Windsor;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Client.Infrastructure.IoC;
using Peltezo.Naturdata.Client.ViewModels;
using Peltezo.Naturdata.Domain;

namespace Peltezo.Naturdata.Client.Builders
{
    public static  class SubActivityBuilder
    {
        /// <summary>
        /// Shared by every method here, resolved once when the class is first used.
        /// </summary>
        private static readonly IWindsorContainer _container = Infrastructure.IoC.Container.Current;
        public static SubActivityViewModel Build(SubActivityDefinitionStructure sub,ActivityViewModel activityView)
        {

            // The dialog service comes from the container; each call yields a new model with a new
            // random UniqueId, even for the same definition.
            var model = new SubActivityViewModel(_container.Resolve<IDialogService>())
            {
                MultiIndicator = sub.MultiIndicator,
                SubActivityDefinitionIdentifier = sub.Id,
                SubActivityDefinition = sub,
                GeographicallyLocatedIndicator = sub.GeographicallyLocatedIndicator,
                IsLocationRequired = sub.IsLocationRequired,
                Name = sub.Name,
                ActivityView = activityView,
                UniqueId= Guid.NewGuid()
            };
            
            return model;
        }

        public static SubActivityViewModel WithData(this SubActivityViewModel model, SubActivityStructure data)
        {
            model.NoteText = data.NoteText;
            model.Id = data.Id;
            // This Identifier is later copied into the location view as FromActivityIdentifier.
            model.Identifier = data.Identifier;
            model.Order = data.Order;
            model.IsIgnoreLocationRequired = data.IsIgnoreLocationRequired;
            return model;
        }

        public static SubActivityViewModel WithProgram(this SubActivityViewModel model, ProgramStructure program)
        {
            model.Program = program;
            return model;
        }

        public static SubActivityViewModel WithEditable(this SubActivityViewModel model, bool editable)
        {
            model.IsEditable = editable;
            return model;
        }

        public static SubActivityViewModel WithLocation(this SubActivityViewModel model,SubActivityDefinitionStructure subActivityDef, LocationStructure location, int activityStatusCode)
        {
            // Without a location, or for a definition that is not geographically located, the
            // model is returned with no location view.
            if (location == null || !model.GeographicallyLocatedIndicator) return model;
            // The location is supplied as the LocationViewModel constructor argument named
            // locationData.
            var locationView = _container.Resolve<LocationViewModel>( new { locationData = location });
            locationView.ActivityStatusCode = activityStatusCode;
            // The allowed geometry kinds follow the definition passed in here, not
            // model.SubActivityDefinition.
            locationView.IsShapeSupported = subActivityDef.IsShape;
            locationView.IsLineSupported = subActivityDef.IsLine;
            locationView.IsPointSupported = subActivityDef.IsPoint;
            locationView.FromActivityIdentifier = model.Identifier;
            // Takes the model's edit state at this moment, so WithEditable needs to run before
            // this call.
            locationView.IsEditable = model.IsEditable;
            model.LocationView = locationView;

            return model;
        }

    }
}
