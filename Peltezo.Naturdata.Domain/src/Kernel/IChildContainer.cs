/*
 * A disposable container that checks for and resolves components by generic type, key or Type. It
 * can pass extra arguments as an anonymous object and can resolve all registrations of a type into
 * an array.
 */
using System;

namespace Peltezo.Naturdata.Domain.Kernel
{
    public interface IChildContainer : IDisposable
    {
        bool HasComponent<TType>();
        bool HasComponent(string key);
        bool HasComponent(Type type);
        TType Resolve<TType>();
        TType Resolve<TType>(object argumentsAsAnonymousType);
        TType Resolve<TType>(string key);
        object Resolve(Type type);
        object Resolve(Type type, object argumentsAsAnonymousType);
        TType[] ResolveAll<TType>();
        object[] ResolveAll(Type type);
    }
}
