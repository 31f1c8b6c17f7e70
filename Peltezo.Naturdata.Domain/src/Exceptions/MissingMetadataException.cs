/*
 * Exception for metadata that cannot be found, built from a text or from a type and id. For
 * example, a type named X with id 7 gives "Metadata X with id 7 is missing", and a null type
 * prints "?".
 */
using System;

namespace Peltezo.Naturdata.Domain.Exceptions
{
    public class MissingMetadataException : Exception
    {
        public MissingMetadataException(string message) : base(message)
        {
        }

        public MissingMetadataException(Type type, int id)
            : base(string.Format("Metadata {0} with id {1} is missing", type == null ? "?" : type.Name, id))
        {
        }
    }
}
