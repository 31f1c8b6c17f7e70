/*
 * Compares the implementing object with another by its properties; T is contravariant.
 */
namespace Peltezo.Naturdata.Domain
{
    public interface IByPropertiesEqualityComparer<in T>
    {
        bool ByPropertiesEquals(T x);
    }
}
