/*
 * Asks for an activity to be created from an ActivityStructure, which must be non-null and cannot
 * be replaced afterwards. FromImport is a freely settable flag.
 */
using System;

namespace Peltezo.Naturdata.Domain.Commands
{
    public class CreateActivityCommand : CommandBase
    {
        public ActivityStructure ActivityStructure { get; private set; }

        public bool FromImport { get; set; }

        public CreateActivityCommand(Guid id, ActivityStructure activityStructure) 
            : base(id)
        {
            if (activityStructure == null)
                throw new ArgumentNullException("activityStructure");

            this.ActivityStructure = activityStructure;
        }
    }
}
