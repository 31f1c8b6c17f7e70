/*
 * Castle Windsor helper: a fresh GUID name avoids a clash with the existing registration, and
 * IsDefault makes this component the one resolved for the service.
 */
using Castle.MicroKernel.Registration;

using System;

namespace Peltezo.Naturdata.Client.Infrastructure
{
    public static class IOCExtensions
    {
        public static ComponentRegistration<T> OverridesExistingRegistration<T>(this ComponentRegistration<T> componentRegistration)
           where T : class
        {
            return componentRegistration
                .Named(Guid.NewGuid().ToString())
                .IsDefault();
        }
    }
}
