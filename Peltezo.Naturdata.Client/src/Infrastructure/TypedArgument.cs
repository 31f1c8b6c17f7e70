using System;
using System.Collections.Generic;

namespace Peltezo.Naturdata.Client.Infrastructure
{
    /// <summary>
    /// One constructor argument for the container, keyed by its type.
    /// </summary>
    public class TypedArgument<T> : Dictionary<Type, object>
    {
        public TypedArgument(T value)
        {
            Add(typeof(T), value);
        }
    }
}
