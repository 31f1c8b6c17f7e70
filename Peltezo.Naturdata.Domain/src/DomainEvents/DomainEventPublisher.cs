/*
 * Dispatches a domain event to every handler registered for its type in a Castle Windsor
 * container. A process-wide default instance is kept in a static field: Current returns null until
 * SetDefaultPublisher has been called.
 */
using System;
using System.Linq;

using Castle.Windsor;
using Peltezo.Naturdata.Domain.DomainEventHandlers;

namespace Peltezo.Naturdata.Domain.DomainEvents
{
    public class DomainEventPublisher
    {
        #region Static

        private static DomainEventPublisher _current;

        public static DomainEventPublisher Current
        {
           get { return _current; }
        }

        #endregion

        private readonly IWindsorContainer _container;

        public DomainEventPublisher(IWindsorContainer container)
        {
            if (container == null) throw new ArgumentNullException("container");

            _container = container;
        }

        public void Raise<TDomainEvent>(TDomainEvent domainEvent) where TDomainEvent : class, IDomainEvent
        {
            if (domainEvent == null) throw new ArgumentNullException("domainEvent");

            // Resolves all registered IDomainEventHandler implementations for this exact event
            // type. If none are registered, the call throws, so every raised event type needs at
            // least one handler. Handlers run one after another, and an exception from one stops
            // the rest.
            var domainEventHandlers = _container.ResolveAll<IDomainEventHandler<TDomainEvent>>();
            if(domainEventHandlers == null || !domainEventHandlers.Any())
                throw new InvalidOperationException(String.Format("No handler registered for DomainEvent '{0}'", typeof(TDomainEvent)));

            foreach (var domainEventHandler in domainEventHandlers)
            {
                domainEventHandler.Handle(domainEvent);
            }
        }

        public static void SetDefaultPublisher(DomainEventPublisher publisher)
        {
            _current = publisher;
        }
    }
}
