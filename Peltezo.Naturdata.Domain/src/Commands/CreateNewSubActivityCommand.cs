/*
 * Carries the structures of new sub-activities to add to the activity named by activityId.
 */
using System;
using System.Collections.Generic;

namespace Peltezo.Naturdata.Domain.Commands
{
    public class CreateNewSubActivityCommand: CommandBase
    {
         
        public CreateNewSubActivityCommand(Guid activityId, IEnumerable<SubActivityStructure> subActivityStructures):base(activityId)
        {
             if(subActivityStructures == null)
             {
                 throw new ArgumentNullException("subActivityStructures");
             }
             // The sequence is kept as given, not copied, so it is enumerated only when the
             // handler adds the sub-activities.
             SubActivityStructures = subActivityStructures;
        }
        
        public IEnumerable<SubActivityStructure> SubActivityStructures { get; private set; }

    }
}
