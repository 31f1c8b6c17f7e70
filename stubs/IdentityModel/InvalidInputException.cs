// Stand-in for WIF's Microsoft.IdentityModel.Protocols.WSIdentity.InvalidInputException; own code, only the constructor the client calls.
using System;

namespace Microsoft.IdentityModel.Protocols.WSIdentity
{
    [Serializable]
    public class InvalidInputException : Exception
    {
        public InvalidInputException(string message) : base(message) { }
    }
}
