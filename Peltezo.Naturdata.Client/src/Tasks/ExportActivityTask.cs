/*
 * Task that loads the chosen local activities through the read-model facade and passes them,
 * together with the target path, to the activity service, which writes the export. It logs through
 * Logger.Current and shows its title while running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Peltezo.Naturdata.Domain.ReadModelFacades;
using Peltezo.Naturdata.Domain.Services;
using Peltezo.Naturdata.Domain.Tasks;

namespace Peltezo.Naturdata.Client.Tasks
{
    /// <summary>
    /// Writes local activities to a .nat file.
    /// </summary>
    public class ExportActivityTask : TaskBase
    {
        private readonly IList<Guid> _localActivityIds;
        private readonly string _path;
        private readonly IActivityService _activityService;
        private readonly IActivityReadModelFacade _readFacade;

        public ExportActivityTask(IList<Guid> localActivityIds, string path, IActivityService activityService, IActivityReadModelFacade readFacade)
            : base(Logger.Current, null)
        {
            if (localActivityIds == null) throw new ArgumentNullException("localActivityIds");
            if (activityService == null) throw new ArgumentNullException("activityService");
            if (readFacade == null) throw new ArgumentNullException("readFacade");
            _localActivityIds = localActivityIds;
            _path = path;
            _activityService = activityService;
            _readFacade = readFacade;
        }

        public override string Title { get { return "Eksporterer aktiviteter"; } }

        protected override void ExecuteTask()
        {
            // The whole export is a single call: whatever GetByIds returns for the id list is
            // exported as one batch to _path.
            _activityService.ExportActivities(_readFacade.GetByIds(_localActivityIds.ToList()).ToList(), _path);
        }
    }
}
