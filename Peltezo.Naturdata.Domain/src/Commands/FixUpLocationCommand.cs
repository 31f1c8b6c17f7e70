/*
 * Carries an ActivityStructure, which must be non-null and is fixed after construction, plus an
 * optional LocalLocationId that stays null unless set. CommandBase requires the id to be
 * non-empty.
 */
using System;

namespace Peltezo.Naturdata.Domain.Commands
{
    public class FixUpLocationCommand : CommandBase
    {
        public ActivityStructure ActivityStructure { get; private set; }
        public Guid? LocalLocationId { get; set; }

        public FixUpLocationCommand(Guid id, ActivityStructure activityStructure) : base(id)
        {
            if (activityStructure == null)
                throw new ArgumentNullException("activityStructure");

            this.ActivityStructure = activityStructure;
        }
    }
}
