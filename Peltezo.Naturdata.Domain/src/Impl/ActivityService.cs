/*
 * Handles activity operations for callers, keeping reads apart from writes. Queries go to the
 * read-model facade. A new activity is sent as a CreateActivityCommand through the command sender.
 * File import and export are handed to the import/export service after the arguments and the
 * file's existence are checked. All three collaborators are required at construction.
 * CheckImportingActivitiesExist lets a caller find out, before ImportActivities, whether any
 * server identifier in a file is already known to the read model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Peltezo.Naturdata.Domain.Commands;
using Peltezo.Naturdata.Domain.CommandBus;
using Peltezo.Naturdata.Domain.Models;
using Peltezo.Naturdata.Domain.ReadModelFacades;
using Peltezo.Naturdata.Domain.Services;
using System.IO;

namespace Peltezo.Naturdata.Domain.Impl
{
    public class ActivityService : IActivityService
    {
        private readonly IActivityReadModelFacade _activityReadModelFacade;
        private readonly ICommandSender _commandSender;
        private readonly IImportExportActivityService _importExportActivityService;

        public ActivityService(IActivityReadModelFacade activityReadModelFacade, ICommandSender commandSender 
            , IImportExportActivityService importExportActivityService)
        {
            if (activityReadModelFacade == null)
            {
                throw new ArgumentNullException("activityReadModelFacade");
            }

            if (commandSender == null)
            {
                throw new ArgumentNullException("commandSender");
            }
            if (importExportActivityService == null)
            {
                throw new ArgumentNullException("importExportActivityService");
            }
            _activityReadModelFacade = activityReadModelFacade;
            _commandSender = commandSender;
            _importExportActivityService = importExportActivityService;
        }

        public ActivityStructure GetActivityStructureById(Guid id)
        {
            return _activityReadModelFacade.GetById(id);
        }

        public IEnumerable<ActivityItemModel> Search(SearchActivityOnViewCriterion criterion)
        {
            return _activityReadModelFacade.SearchCore(criterion);
        }

        public IEnumerable<ChildActivityItemModel> GetChildActivities(IEnumerable<Guid> parentIds)
        {
            return _activityReadModelFacade.GetChildActivities(parentIds);
        }

        /// <summary>
        /// A new Guid is generated as the entry id, the create command is sent with it, and the
        /// same id is returned so the caller can refer to the new activity.
        /// </summary>
        public Guid SaveLocallyNewActivity(ActivityStructure activityStructure)
        {
            if (activityStructure == null)
            {
                throw new ArgumentNullException("activityStructure");
            }
            var activityEntryId = Guid.NewGuid();
            var createActivityCommand = new CreateActivityCommand(activityEntryId, activityStructure);
            _commandSender.Send(createActivityCommand);
            
            return activityEntryId;
        }

        public bool ActivityExists(int activityId)
        {
            return _activityReadModelFacade.Exists(activityId);
        }

        public bool ActivitiesExist(IEnumerable<int> activityIds)
        {
            if (activityIds == null)
            {
                throw new ArgumentNullException("activityIds");
            }

            return _activityReadModelFacade.Exists(activityIds);
        }

        public void ExportActivities(IEnumerable<ActivityStructure> activityStructures, string filename)
        {
            if (activityStructures == null)
            {
                throw new ArgumentNullException("activityStructures");
            }

            // An empty file name is reported as ArgumentNullException, the same way as null.
            if (string.IsNullOrEmpty(filename))
            {
                throw new ArgumentNullException("filename");
            }
            _importExportActivityService.ExportActivities(activityStructures, filename);
        }

        public void ImportActivities(string filename)
        {
            if (string.IsNullOrEmpty(filename))
            {
                throw new ArgumentNullException("filename");
            }
            // The import service checks that the file exists as well, so a file removed between
            // the two checks still fails there.
            if (!File.Exists(filename))
            {
                throw new ArgumentException("The specified file doesn't exist. Path: " + filename);
            }
            _importExportActivityService.ImportActivities(filename);
      	}

        public bool CheckImportingActivitiesExist(string filename)
        {
            if (string.IsNullOrEmpty(filename))
            {
                throw new ArgumentNullException("filename");
            }
            if (!File.Exists(filename))
            {
                throw new ArgumentException("The specified file doesn't exist. Path: " + filename);
            }

            var importingActivities = _importExportActivityService.GetImportingActivities(filename);
            // Only identifiers above 0 are sent to the read model, so activities that never
            // received a server id are not compared. Example: identifiers 0, 15 and 22 lead to a
            // check of only 15 and 22.
            return _activityReadModelFacade.Exists(importingActivities.Where(a=>a.Identifier>0).Select(a=>a.Identifier));
        }
    }
}
