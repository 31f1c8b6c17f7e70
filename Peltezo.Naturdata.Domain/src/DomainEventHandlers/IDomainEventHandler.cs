/*
 * Handles domain events of type T; T is contravariant, so a handler for a base type accepts
 * derived events.
 */
namespace Peltezo.Naturdata.Domain.DomainEventHandlers
{
    public interface IDomainEventHandler<in T>
    {
        void Handle(T domainEvent);
    }
}
