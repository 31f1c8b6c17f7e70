/*
 * Adapts a Windsor container to the domain's IChildContainer by passing each registration check
 * and resolve call straight through, so domain code never references Windsor types. The wrapper
 * owns the container it is given, and disposing the wrapper disposes that container too.
 */
using System;
using Castle.Windsor;
using Peltezo.Naturdata.Domain.Kernel;
namespace Peltezo.Naturdata.Client.Infrastructure.IoC
{
    public class ActivatorContainer : IChildContainer
    {
        private readonly IWindsorContainer _container;
        public ActivatorContainer(IWindsorContainer container)
        {
            // A null container is rejected here, so every later call can use _container without a
            // check.
            if (container == null)
                throw new ArgumentNullException("container");

            _container = container;
        }

        public bool HasComponent<TType>()
        {
            return _container.Kernel.HasComponent(typeof(TType));
        }

        public bool HasComponent(string key)
        {
            return _container.Kernel.HasComponent(key);
        }

        public bool HasComponent(Type type)
        {
            return _container.Kernel.HasComponent(type);
        }

        public TType Resolve<TType>()
        {
            return _container.Resolve<TType>();
        }

        /// <summary>
        /// Windsor reads the anonymous object's properties as named constructor arguments for the
        /// component it builds.
        /// </summary>
        public TType Resolve<TType>(object argumentsAsAnonymousType)
        {
            return _container.Resolve<TType>(argumentsAsAnonymousType);
        }

        public TType Resolve<TType>(string key)
        {
            return _container.Resolve<TType>(key);
        }

        public object Resolve(Type type)
        {
            return _container.Resolve(type);
        }

        public object Resolve(Type type, object argumentsAsAnonymousType)
        {
            return _container.Resolve(type, argumentsAsAnonymousType);
        }

        public TType[] ResolveAll<TType>()
        {
            return _container.ResolveAll<TType>();
        }

        /// <summary>
        /// Windsor returns a typed array, and array covariance lets it be viewed as object[].
        /// </summary>
        public object[] ResolveAll(Type type)
        {
            return (object[])_container.ResolveAll(type);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the explicit Dispose path releases the container; with disposing false nothing
        /// happens.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
                _container.Dispose();
        }
    }
}
