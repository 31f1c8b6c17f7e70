/*
 * The read models open a fresh context from the factory for each call and dispose it before they
 * return, so no state is kept between calls.
 */
using System;

namespace Peltezo.Naturdata.SqlDataAccess
{
    public abstract class ReadModelFacadeBase
    {
        protected readonly SqlObjectContextFactory Factory;

        protected ReadModelFacadeBase(SqlObjectContextFactory factory)
        {
            if (factory == null) throw new ArgumentNullException("factory");
            Factory = factory;
        }
    }
}
