/*
 * Defines a child-activity aggregate root whose fields are copied from a ChildActivityStructure.
 * It is linked to its parent Activity through both the parent's numeric Identifier and its Guid
 * Id.
 */
using System;

namespace Peltezo.Naturdata.Domain.Domain
{
    #region ChildActivity aggregate root and value object

    public class ChildActivity : AggregateRoot
    {
        #region Domain Properties

        public int ActivityId { get; private set; }
        public Guid LocalActivityId { get; private set; }
        public int ChildActivityId { get; set; }
        public int ProgramId { get; set; }
        public int StatusId { get; set; }
        public DateTime StartDateTime { get; set; }
        public Guid StedObjectId { get; set; }
        public string StedNavn { get; set; }
        public Guid? LocalChildActivityId { get; set; }

        #endregion

        /// <summary>
        /// Only code in this assembly can create one. A null structure or parent throws; no
        /// empty-Guid check on id is made in this constructor.
        /// </summary>
        internal ChildActivity(Guid id, ChildActivityStructure childActivityStructure, Activity activity)
            : base(id)
        {
            if (childActivityStructure == null) throw new ArgumentNullException("childActivityStructure");
            if (activity == null) throw new ArgumentNullException("activity");

            // ActivityId takes the parent's numeric Identifier and LocalActivityId takes its Guid
            // Id, while ChildActivityId comes from the structure's own ActivityId.
            ActivityId = activity.Identifier;
            LocalActivityId = activity.Id;
            ChildActivityId = childActivityStructure.ActivityId;
            ProgramId = childActivityStructure.ProgramId;
            StatusId = childActivityStructure.StatusId;
            StartDateTime = childActivityStructure.StartDateTime;
            StedObjectId = childActivityStructure.StedObjectId;
            LocalChildActivityId = childActivityStructure.LocalChildActivityId;
            StedNavn = childActivityStructure.StedNavn;
        }
    }
    #endregion
}
