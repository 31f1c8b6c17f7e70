/*
 * Marker interface for domain events; it declares no members.
 */
namespace Peltezo.Naturdata.Domain.DomainEvents
{
    public interface IDomainEvent
    {
    }
}
