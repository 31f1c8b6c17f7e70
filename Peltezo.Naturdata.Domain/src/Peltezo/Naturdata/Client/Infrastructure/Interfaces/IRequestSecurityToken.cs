/*
 * Token requests that run a callback once a token is held. Some overloads add a callback for a
 * cancelled login form, and one requests a new user token.
 */
using System;

namespace Peltezo.Naturdata.Client.Infrastructure.Interfaces
{
    public interface IRequestSecurityToken
    {
        void RequestNewUserToken(Action afterHavingToken, Action onCancelledLoginForm);
        void RequestToken(Action afterHavingToken);
        void RequestToken(Action afterHavingToken, Action onCancelledLoginForm);
    }
}
