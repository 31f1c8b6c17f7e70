/*
 * Carries a new parent activity for the activity named by activityId; the handler turns
 * ParentActivity into a domain object with ToParentActivity.
 */
using System;

namespace Peltezo.Naturdata.Domain.Commands
{
    public class ChangeActivityStationCommand: CommandBase
    {
        public ParentActivityStructure ParentActivity { get; private set; }

        public ChangeActivityStationCommand(Guid activityId, ParentActivityStructure parentActivity):base(activityId)
        {
            ParentActivity = parentActivity;
        }
    }
}
