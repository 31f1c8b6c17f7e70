/*
 * Carries a sub-activity structure for the activity named by activityId; the handler passes the
 * whole structure to ChangeSubActivityRegs, and a null structure is rejected here with
 * ArgumentNullException.
 */
using System;

namespace Peltezo.Naturdata.Domain.Commands
{
    public class ChangeSubActivityRegsCommand:CommandBase
    {
        public ChangeSubActivityRegsCommand(Guid activityId, SubActivityStructure subActivityStructure):base(activityId)
        {
            if(subActivityStructure == null)
            {
                throw new ArgumentNullException("subActivityStructure");
            }
            SubActivityStructure = subActivityStructure;
        }

        public SubActivityStructure SubActivityStructure { get; private set; }
    }
}
