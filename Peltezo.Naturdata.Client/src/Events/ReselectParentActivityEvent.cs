/*
 * Prism event whose payload names a parent and a child activity by Guid and also carries a list of
 * int activity ids.
 */
namespace Peltezo.Naturdata.Client.Events
{
    using System;
    using System.Collections.Generic;
    using Microsoft.Practices.Prism.Events;

    public class ReselectParentActivityEventData
    {
        public Guid ParentActivityId { get; set; }

        public Guid ChildActivityId { get; set; }

        public List<int> ActivityIds { get; set; }
    }

    public class ReselectParentActivityEvent: CompositePresentationEvent<ReselectParentActivityEventData>
    {
    }
}
