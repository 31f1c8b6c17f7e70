/*
 * Registers seven implementations under the one IObjectMapperRegistration service. None of them
 * names a lifestyle, so all use Windsor's default singleton lifestyle.
 */
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.SubSystems.Configuration;
using Castle.Windsor;
using Peltezo.Naturdata.Client.Infrastructure.AutoMapperRegistration;
using Peltezo.Naturdata.Domain.Services;

namespace Peltezo.Naturdata.Client.Installers
{
    public class ObjectMapperInstaller : IWindsorInstaller
    {
        public void Install(IWindsorContainer container, IConfigurationStore store)
        {
            // When a single IObjectMapperRegistration is resolved, Windsor returns the first one
            // registered, CompositeRegistration. Consumers that want all seven must take them as a
            // collection, so the order of these lines decides the default.
            container.Register(Component.For<IObjectMapperRegistration>().ImplementedBy<CompositeRegistration>());
            container.Register(Component.For<IObjectMapperRegistration>().ImplementedBy<ViewModelToDomainRegistration>());
            container.Register(Component.For<IObjectMapperRegistration>().ImplementedBy<TxtRegTypeRegistration>());
            container.Register(Component.For<IObjectMapperRegistration>().ImplementedBy<NumRegTypeRegistration>());
            container.Register(Component.For<IObjectMapperRegistration>().ImplementedBy<NatRegTypeRegistration>());
            container.Register(Component.For<IObjectMapperRegistration>().ImplementedBy<CodeRegTypeRegistration>());
            container.Register(Component.For<IObjectMapperRegistration>().ImplementedBy<SpeciesRegTypeRegistration>());            
        }
    }
}
