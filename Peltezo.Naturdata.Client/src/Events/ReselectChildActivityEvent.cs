/*
 * Prism event whose payload holds a single Guid, ChildActivityId, naming the child activity that
 * subscribers receive.
 */
namespace Peltezo.Naturdata.Client.Events
{
    using System;
    using Peltezo.Naturdata.Domain;
    using Microsoft.Practices.Prism.Events;

    public class ReselectChildActivityEventData
    {
        public Guid ChildActivityId { get; set; }
    }
    public class ReselectChildActivityEvent : CompositePresentationEvent<ReselectChildActivityEventData>
    {
    }
}
