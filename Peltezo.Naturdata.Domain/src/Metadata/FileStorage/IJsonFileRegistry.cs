/*
 * Adds a save variant for large lists to the base file registry.
 */
using System.Collections.Generic;

namespace Peltezo.Naturdata.Domain.Metadata.FileStorage
{
    public interface IJsonFileRegistry : IFileRegistry
    {
        void SaveListAsLargeFile<T>(List<T> list, string fileName);
    }
}
