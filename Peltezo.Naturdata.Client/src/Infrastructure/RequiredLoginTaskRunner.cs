/*
 * Runs a callback once an API token is available: when ApiTokenProvider reports the token invalid,
 * the callback is handed to the token request; otherwise it runs at once on the calling thread.
 * The constructor throws if the request service is null.
 */
namespace Peltezo.Naturdata.Client.Infrastructure {
    using System;
    using Interfaces;

    public class RequiredLoginTaskRunner {
        private readonly IRequestSecurityToken _requestSecurityToken;

        private readonly Action _afterHavingToken;

        public RequiredLoginTaskRunner(IRequestSecurityToken requestSecurityToken, Action afterHavingToken) {
            if (requestSecurityToken == null) {
                throw new ArgumentNullException("requestSecurityToken");
            }

            _requestSecurityToken = requestSecurityToken;
            _afterHavingToken = afterHavingToken;
        }

        public void Run() {
            if (!Domain.ApiTokenProvider.IsValid()) {
                _requestSecurityToken.RequestToken(_afterHavingToken);
            }
            else {
                _afterHavingToken.Invoke();
            }
        }
    }
}
