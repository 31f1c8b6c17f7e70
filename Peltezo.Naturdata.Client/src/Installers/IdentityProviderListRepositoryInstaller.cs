/*
 * Registers the identity provider list repository, built by a factory from a local file location
 * taken from app configuration.
 */
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.SubSystems.Configuration;
using Castle.Windsor;
using Peltezo.Naturdata.Client.Helpers;
using Peltezo.Naturdata.Domain.Repositories;

namespace Peltezo.Naturdata.Client.Installers
{
    public class IdentityProviderListRepositoryInstaller : IWindsorInstaller
    {
        public void Install(IWindsorContainer container, IConfigurationStore store)
        {
            // The path is read once, when the installer runs, and the factory captures it, so a
            // later configuration change does not reach the repository.
            var dataLocation = AppConfigManager.Instance.GetLocalIdentityProviderListFile();
            // The false argument leaves the created instance managed by Windsor rather than marked
            // as externally managed.
            container.Register(Component
                .For<IIdentityProviderListRepository>()
                .UsingFactoryMethod(() => new IdentityProviderListRepository(dataLocation), false));
        }
        
    }
}
