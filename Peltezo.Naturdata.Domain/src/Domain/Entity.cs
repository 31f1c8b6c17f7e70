/*
 * Base for entities: two are equal when their runtime types match and their ids are equal, and the
 * hash comes from the id alone, giving 0 for a null id.
 */
namespace Peltezo.Naturdata.Domain.Domain
{
    public abstract class Entity<TId>
    {
        protected Entity(TId id)
        {
            Id = id;
        }

        public TId Id { get; private set; }

        public override bool Equals(object obj)
        {
            var other = obj as Entity<TId>;
            return other != null && other.GetType() == GetType() && Equals(Id, other.Id);
        }

        public override int GetHashCode()
        {
            return Id == null ? 0 : Id.GetHashCode();
        }
    }
}
