/*
 * Registers object mappings by passing Register on to every registration in the supplied sequence,
 * in the order the sequence yields them.
 */
using System;
using System.Collections.Generic;
using Peltezo.Naturdata.Domain.Services;

namespace Peltezo.Naturdata.Client.Infrastructure.AutoMapperRegistration
{
    public class CompositeRegistration :IObjectMapperRegistration
    {
        private readonly IEnumerable<IObjectMapperRegistration> _registrations;

        public CompositeRegistration(IEnumerable<IObjectMapperRegistration> registrations)
        {
            if (registrations == null) throw new ArgumentNullException("registrations");
            _registrations = registrations;
        }
  
        public void Register()
        {
            // The sequence is enumerated again on each call, and an exception from one
            // registration stops the ones after it.
            foreach (var objectMapperRegistration in _registrations)
            {
                objectMapperRegistration.Register();
            }
        }
          
    }
}
