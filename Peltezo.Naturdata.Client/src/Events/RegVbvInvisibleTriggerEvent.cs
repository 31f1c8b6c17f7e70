/*
 * Two Prism events, one invisible and one visible, share one payload: a VBVID int list, two bool
 * flags for the trigger's source, and an optional sub-activity Guid.
 */
using System;
using Microsoft.Practices.Prism.Events;

namespace Peltezo.Naturdata.Client.Events
{
    using System.Collections.Generic;

    public class RegVbvInvisibleTriggerEvent : CompositePresentationEvent<RegVbvTriggerEventData>
    {
    }

    public class RegVbvTriggerEventData
    {
        public List<int> VBVID { get; set; }
        public bool TriggerFromUserInteraction { get; set; }

        public bool TriggerFromDefReg { get; set; }

        public Guid? SubActivityUniqueId { get; set; }
    }

    public class RegVbvVisibleTriggerEvent : CompositePresentationEvent<RegVbvTriggerEventData>
    {
    }
}
