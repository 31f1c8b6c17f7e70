/*
 * Returns one PartnerorganisationerConfigurationSection from a parameterless Get call.
 */
namespace Peltezo.Naturdata.Domain.Repositories
{
    public interface IIdentityProviderListRepository
    {
        PartnerorganisationerConfigurationSection Get();
    }
}
