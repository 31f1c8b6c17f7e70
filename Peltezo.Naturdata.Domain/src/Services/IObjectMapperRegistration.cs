/*
 * A single parameterless Register call with no result.
 */
namespace Peltezo.Naturdata.Domain.Services
{
    public interface IObjectMapperRegistration
    {
        void Register();
    }
}
