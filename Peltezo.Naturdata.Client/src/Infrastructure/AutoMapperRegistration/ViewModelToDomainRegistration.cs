using Peltezo.Naturdata.Domain.Services;

namespace Peltezo.Naturdata.Client.Infrastructure.AutoMapperRegistration
{
    /// <summary>
    /// View models are turned into domain structures by the builders (ActivityBuilder), so no map is declared here.
    /// </summary>
    public class ViewModelToDomainRegistration : IObjectMapperRegistration
    {
        public void Register()
        {
        }
    }
}
