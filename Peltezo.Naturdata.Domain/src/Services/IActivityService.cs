/*
 * Activity operations: lookup, search, child listing, saving a new activity locally and returning
 * its Guid, existence checks by int ids, and export to or import from a named file.
 */
using System;
using System.Collections.Generic;
using Peltezo.Naturdata.Domain.Models;

namespace Peltezo.Naturdata.Domain.Services
{
    public interface IActivityService
    {
        ActivityStructure GetActivityStructureById(Guid id);
        IEnumerable<ActivityItemModel> Search(SearchActivityOnViewCriterion criterion);
        IEnumerable<ChildActivityItemModel> GetChildActivities(IEnumerable<Guid> parentIds);
        Guid SaveLocallyNewActivity(ActivityStructure activityStructure);
        bool ActivityExists(int activityId);
        bool ActivitiesExist(IEnumerable<int> activityIds);
        void ExportActivities(IEnumerable<ActivityStructure> activityStructures, string filename);
        void ImportActivities(string filename);
        /// <summary>
        /// Takes the same filename as ImportActivities and returns a bool about the activities in
        /// that file.
        /// </summary>
        bool CheckImportingActivitiesExist(string filename);
    }
}
