/*
 * Exception type that adds nothing to Exception beyond a constructor taking only a message.
 */
using System;

namespace Peltezo.Naturdata.Domain.Exceptions
{
    public class DomainEntityStateValidationException : Exception
    {
        public DomainEntityStateValidationException(string message) : base(message)
        {
        }
    }
}
